/*
 * Shows the active state by setting each listed graphic's alpha to 1, or to 0.5 when inactive,
 * while keeping its colour.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OpacityRadioButton : RadioButton
{
    public List<Graphic> images;
    public override void Activate(bool v)
    {
        foreach(var image in images)
        {
            var col = image.color;
            col.a = v ? 1 : 0.5f;
            image.color = col;
        }
    }
}
