using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// One vet of the history filter. A click toggles whether the vet is in the filter.
/// </summary>
public class VetoSelect : MonoBehaviour, IPointerClickHandler
{
    public Veterinary veterinaryData;
    public bool selected;
    public TMP_Text vetName;
    public ImageDisplayer displayer;
    public GameObject tick;

    /// <summary>
    /// A vet without a photo shows the default vet picture.
    /// </summary>
    public void FeedData(Veterinary data)
    {
        veterinaryData = data;
        vetName.text = data.GetFormattedName();
        displayer.Display(data.photoTexture != null ? data.photoTexture : AnimalPicturesManager.DefaultVeto);
        tick.SetActive(selected);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        selected = !selected;
        tick.SetActive(selected);
    }
}
