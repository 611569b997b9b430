/*
 * Shows one captured picture as a selectable tile. FeedPicture sets the texture and the callback
 * that a click passes this tile to. The outline's alpha marks state: full when selected, half on
 * hover, none otherwise. Hover changes are skipped while the tile is selected, so they never undo
 * the selection mark.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

public class TakenPicture : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public RawImage rawImage;
    public ProceduralImage contourImage;
    bool isSelected = false;
    public GameObject tick;
    public string annotation;
    public int[] zones;
    Action<TakenPicture> callbackSelect;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (callbackSelect != null)
            callbackSelect(this);
    }
    public void ShowSelect(bool _selected)
    {
        isSelected = _selected;
        Color c = contourImage.color;
        c.a = isSelected ? 1f : 0f;
        contourImage.color = c;
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (isSelected == false)
        {
            Color c = contourImage.color;
            c.a = .5f;
            contourImage.color = c;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (isSelected == false)
        {
            Color c = contourImage.color;
            c.a = 0f;
            contourImage.color = c;
        }
    }

    internal void FeedPicture(Texture2D picture, Action<TakenPicture> _callback)
    {
        rawImage.texture = picture;
        callbackSelect = _callback;
    }

    internal void ShowTick()
    {
        // Each call flips the tick's current state rather than setting it.
        tick.SetActive(!tick.activeSelf);
    }
}
