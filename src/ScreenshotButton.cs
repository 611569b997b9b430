/*
 * Acts as a hover-aware button. A click invokes the clickEvent set in the inspector. Entering
 * raises both icon and label to full opacity, and leaving drops them to half.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class ScreenshotButton : MonoBehaviour, IPointerClickHandler,IPointerEnterHandler,IPointerExitHandler
{
    public Image icon;
    public TMP_Text text;
    public UnityEvent clickEvent;
    public void OnPointerClick(PointerEventData eventData)
    {
        if(clickEvent!=null)
            clickEvent.Invoke();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Color c = icon.color;
        // Only the alpha changes, so the tint set in the editor is kept.
        c.a = 1f;
        icon.color = c;
        c = text.color;
        c.a = 1f;
        text.color = c;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Color c = icon.color;
        c.a = 0.5f;
        icon.color = c;
        c = text.color;
        c.a = 0.5f;
        text.color = c;
    }
}
