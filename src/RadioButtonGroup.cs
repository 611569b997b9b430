using System;
using UnityEngine;

/// <summary>
/// Single choice among the RadioButtons under this object. Only a click raises
/// newSelectedString; SetValue changes the choice silently.
/// </summary>
public class RadioButtonGroup : MonoBehaviour
{
    public Action<string> newSelectedString;

    RadioButton selected;
    bool disabled = false;

    /// <summary>
    /// A value that no button carries leaves every button off.
    /// </summary>
    public void SetValue(string value)
    {
        selected = null;
        foreach (RadioButton button in GetComponentsInChildren<RadioButton>(true))
        {
            if (button.value == value)
                selected = button;
        }
        ShowSelected();
    }

    /// <summary>
    /// Null when no button is selected.
    /// </summary>
    public string GetValue()
    {
        return selected != null ? selected.value : null;
    }

    /// <summary>
    /// Clears the choice and ignores every later click.
    /// </summary>
    public void Disable()
    {
        disabled = true;
        selected = null;
        ShowSelected();
    }

    /// <summary>
    /// Clicking the button already selected changes nothing and raises nothing.
    /// </summary>
    internal void Select(RadioButton button)
    {
        if (disabled || button == selected) return;
        selected = button;
        ShowSelected();
        newSelectedString?.Invoke(button.value);
    }

    void ShowSelected()
    {
        foreach (RadioButton button in GetComponentsInChildren<RadioButton>(true))
        {
            button.Activate(button == selected);
        }
    }
}
