using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// One choice of the RadioButtonGroup above it. A click selects it in that group; the group then
/// calls Activate on every button to show the state.
/// </summary>
public abstract class RadioButton : MonoBehaviour, IPointerClickHandler
{
    public string value;

    public abstract void Activate(bool v);

    public void OnPointerClick(PointerEventData eventData)
    {
        GetComponentInParent<RadioButtonGroup>().Select(this);
    }
}
