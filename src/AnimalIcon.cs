/*
 * Shows one animal's name and photo as a list tile and forwards taps to its lister, which drives
 * the selection highlight.
 */
using TMPro;
using UnityEngine;

public class AnimalIcon : MonoBehaviour
{
    public Animal animalData;
    public TMP_Text name;
    public GameObject selectObject;
    public ImageDisplayer displayer;

    AnimalsLister lister;

    public void Init(Animal data, AnimalsLister _lister = null)
    {
        animalData = data;
        name.text = data.name;
        lister = _lister;

        // Without a loaded photo, shows the species default (cat for "CAT", dog for anything else)
        // and swaps in the real photo when the animal's load event fires.
        if (data.photoTexture == null)
        {
            displayer.Display(data.species == "CAT" ? AnimalPicturesManager.DefaultCat : AnimalPicturesManager.DefaultDog);
            data.doneLoadingPhoto += () => displayer.Display(data.photoTexture);
        }
        else
        {
            displayer.Display(data.photoTexture);
        }
    }

    public void OnSelected()
    {
        // Needs Init to have received a lister; the parameter defaults to null.
        lister.Select(this);
    }

    public void SelectedFeedback(bool a)
    {
        selectObject.SetActive(a);
    }
}
