/*
 * A removable label: Initiate sets its text, shown on the second child's TMP_Text, and the
 * callback that RemoveEntry calls with this entry.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SelectedEntry : MonoBehaviour
{
    public Action<SelectedEntry> removeFeedback;
    public string label;

    public void RemoveEntry()
    {
        if(removeFeedback!=null)
            removeFeedback(this);
    }

    internal void Initiate(Action<SelectedEntry> p, string entryText)
    {
        removeFeedback = p;
        label = entryText;
        transform.GetChild(1).GetComponent<TMP_Text>().text = entryText;
    }
}
