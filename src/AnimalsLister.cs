/*
 * Rebuilds icons for the owner's animals when the object wakes and tracks the selected icon,
 * invoking selectCallback after each selection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class AnimalsLister : MonoBehaviour
{
    public AnimalIcon prefab;

    private AnimalIcon currentlySelected;

    public UnityEvent selectCallback;

    private void Awake()
    {
        // Removes existing children first, iterating backwards so indices stay valid while
        // destroying.
        for (int i = transform.childCount - 1; i >= 0; --i)
            Destroy(transform.GetChild(i).gameObject);

        List<Animal> anims = OwnerManager.Instance.GetAnimals();

        foreach (Animal animal in anims)
        {
            AnimalIcon icon = Instantiate(prefab, Vector3.zero, Quaternion.identity, transform);
            icon.Init(animal, this);

            // With exactly one animal, it is selected at once.
            if (anims.Count == 1)
                Select(icon);
        }
    }

    public void Select(AnimalIcon i)
    {
        currentlySelected?.SelectedFeedback(false);
        currentlySelected = i;
        currentlySelected.SelectedFeedback(true);

        selectCallback?.Invoke();
    }

    public Animal GetCurrentAnimal()
    {
        // Null until some icon has been selected.
        if (!currentlySelected)
            return null;

        return currentlySelected.animalData;
    }
}
