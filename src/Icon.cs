/*
 * Holds a string value and shows or hides a selection marker object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Icon : MonoBehaviour
{
    public GameObject selectObject;

    public String Value;

    public void SelectedFeedback(bool a)
    {
        selectObject.SetActive(a);
    }
}
