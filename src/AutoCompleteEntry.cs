/*
 * A clickable row of an autocomplete list: Initiate stores a label and a callback, pointer events
 * switch the Image color between default, highlighted and pressed, and a click passes the stored
 * value to the callback and clears the EventSystem selection.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
public class AutoCompleteEntry : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{

    public TMP_Text text;

    public Color defaultColor;
    public Color highlightedColor;
    public Color pressedColor;

    private Image image;

    protected string value;

    protected System.Action<string> callback;

    /// <summary>
    /// Only the first element of _value is kept and shown. The Image is fetched here, so Initiate
    /// must run before any pointer event, because the color handlers use it.
    /// </summary>
    public virtual void Initiate(System.Action<string> _callback, string[] _value, Autocomplete _autocomplete = null)
    {
        image = GetComponent<Image>();

        callback = _callback;

        value = _value[0];

        text.text = value;
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        Selected();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        image.color = pressedColor;
    }

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        image.color = highlightedColor;
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        image.color = defaultColor;
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        image.color = defaultColor;
    }
    public void Selected()
    {
        Debug.Log("oui");
        callback?.Invoke(value);

        //Remove focus
        EventSystem.current.SetSelectedGameObject(null);
    }
}
