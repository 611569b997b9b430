/*
 * A radio button whose activation just shows or hides activeObject.
 */
using UnityEngine;

public class ToggleRadioButton : RadioButton
{
    public GameObject activeObject;

    public override void Activate(bool v)
    {
        activeObject.SetActive(v);
    }
}
