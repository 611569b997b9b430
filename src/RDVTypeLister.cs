/*
 * Keeps a single selected Icon. Selecting one turns off the previous icon's feedback, except on
 * the first call when there is none, then copies the icon's Value and invokes selectCallback.
 */
using UnityEngine;

public class RDVTypeLister : MonoBehaviour
{
    private string _value = "";

    public string Value { get => _value; set => _value = value; }

    Icon currentlySelected;

    public UnityEngine.Events.UnityEvent selectCallback;

    public void Select(Icon i)
    {
        currentlySelected?.SelectedFeedback(false);
        currentlySelected = i;
        currentlySelected.SelectedFeedback(true);
        this.Value = currentlySelected.Value;
        selectCallback?.Invoke();

    }
}
