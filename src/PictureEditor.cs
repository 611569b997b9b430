using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Edits the annotation and the zone of one TakenPicture. The zone is drawn by pressing and
/// releasing the pointer on the editor: press gives x1,y1 and release x2,y2, in screen pixels.
/// </summary>
public class PictureEditor : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public RawImage preview;
    public TMP_InputField annotationField;

    TakenPicture picture;
    int[] zones = new int[4];

    /// <summary>
    /// Starts from the picture's current annotation and zone.
    /// </summary>
    public void Edit(TakenPicture _picture)
    {
        picture = _picture;
        gameObject.SetActive(true);
        preview.texture = picture.rawImage.texture;
        annotationField.text = picture.annotation;
        zones = picture.zones != null && picture.zones.Length == 4 ? (int[])picture.zones.Clone() : new int[4];
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        zones[0] = Mathf.RoundToInt(eventData.position.x);
        zones[1] = Mathf.RoundToInt(eventData.position.y);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        zones[2] = Mathf.RoundToInt(eventData.position.x);
        zones[3] = Mathf.RoundToInt(eventData.position.y);
    }

    /// <summary>
    /// Writes annotation and zone to the picture and ticks it for the report, then closes.
    /// Validating an already ticked picture keeps it ticked.
    /// </summary>
    public void Validate()
    {
        picture.annotation = annotationField.text;
        picture.zones = zones;
        if (!picture.tick.activeSelf)
            picture.ShowTick();
        Close();
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
