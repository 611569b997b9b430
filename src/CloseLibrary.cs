/*
 * A "Fermer X" text link: hovering underlines "Fermer", leaving restores it, and a click restores
 * the plain label and then invokes callback.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class CloseLibrary : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    TMP_Text text;

    public UnityEngine.Events.UnityEvent callback;

    void Awake()
    {
        text = GetComponent<TMP_Text>();

    }

    void Update()
    {

    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The label is reset before the callback, so it does not stay underlined after the click.
        text.text = "Fermer X";
        if(callback != null)
        {
            callback.Invoke();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        text.text = "<u>Fermer</u> X";
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        text.text = "Fermer X";
    }
}
