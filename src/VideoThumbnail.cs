/*
 * Shows one clip as a selectable tile. FeedVideo fills the picture, title, data and select
 * callback, and a click passes the tile to that callback. Selecting sets the outline fully opaque
 * and hides the obscur overlay. Unselected tiles keep the overlay and show a half outline on
 * hover. Hover is ignored while selected, so it cannot clear the mark.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using TMPro;

public class VideoThumbnail : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public RawImage rawImage;
    public TMP_Text text;
    public ProceduralImage contourImage;
    public VideoData data;
    public GameObject obscur;

    Action<VideoThumbnail> callbackSelect;
    bool isSelected = false;

    public void OnPointerClick(PointerEventData eventData)
    {
        Debug.Log("click");
        if (callbackSelect != null)
            callbackSelect(this);
    }


    public void ShowSelect(bool _selected)
    {
        isSelected = _selected;
        Color c = contourImage.color;
        c.a = isSelected ? 1f : 0f;
        contourImage.color = c;
        // obscur is active exactly when the tile is not selected.
        obscur.SetActive(isSelected == false);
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

    internal void FeedVideo(VideoData v, Action<VideoThumbnail> _callback)
    {
        data = v;
        rawImage.texture = v.thumbnail;
        callbackSelect = _callback;
        text.text = v.title;
    }
}
