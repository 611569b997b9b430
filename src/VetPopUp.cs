using UnityEngine;

/// <summary>
/// Pop-up holding the add and edit vet forms; only one of them is shown.
/// </summary>
public class VetPopUp : MonoBehaviour
{
    public AddVeterinaire addForm;
    public EditVeterinaire editForm;
    public GameObject closeButton;

    /// <summary>
    /// A null vet opens the add form, any other the edit form filled with it. The first vet of a
    /// clinic is mandatory, so its pop-up has no close button.
    /// </summary>
    public void Activate(Veterinary vet, bool isFirstVet)
    {
        gameObject.SetActive(true);
        addForm.gameObject.SetActive(vet == null);
        editForm.gameObject.SetActive(vet != null);
        if (vet != null)
            editForm.FeedFields(vet);
        closeButton.SetActive(!isFirstVet);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
