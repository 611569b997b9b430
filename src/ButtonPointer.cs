/*
 * A toggle label: each click flips active, fires clickEvent and rewrites the text as ON or OFF.
 * Hovering raises the icon and text alpha to 1, and leaving drops them back to 0.5.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class ButtonPointer : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public Image icon;
    public TMP_Text text;

    public UnityEngine.Events.UnityEvent clickEvent;

    private bool active;

    public void OnPointerClick(PointerEventData eventData)
    {
        active = !active;

        if (clickEvent != null)
            clickEvent.Invoke();

        if (active)
        {
            text.text = "<b>Pointeur : <color=red>ON</color></b>";
        }
        else
        {
            text.text = $"Pointeur : OFF";
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Color c = icon.color;
        c.a = 1;
        icon.color = c;

        c = text.color;
        c.a = 1;
        text.color = c;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Color c = icon.color;
        c.a = 0.5f;
        icon.color = c;

        // While the toggle is on the text keeps full alpha, so on exit only the icon fades.
        if (!active)
        {
            c = text.color;
            c.a = 0.5f;
            text.color = c;
        }
    }
}
