/*
 * Shows a collapsible list of removable text entries built from a template prefab. AddEntry and
 * RemoveEntry report the label to listeners, change the entry list and the expanded flag, and set
 * shouldSwitch. Update then flips expanded once, applies it to the list and the +/- indicator, and
 * rebuilds the layout. Because Update always flips the flag, callers set expanded to the opposite
 * of the state they want.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DisplayedList : MonoBehaviour
{
    public GameObject expandedList;
    public TMP_Text expansionStatusIndicator;
    public RectTransform layoutToRefresh;
    public GameObject templatePrefab;

    public List<SelectedEntry> entries;

    private bool shouldSwitch = false;
    private bool expanded = true;

    public System.Action<string> addedEntry;
    public System.Action<string> removedEntry;

    private void Awake()
    {
        entries = new List<SelectedEntry>();
    }

    void RemoveEntry(SelectedEntry entry)
    {
        removedEntry?.Invoke(entry.label);
        entries.Remove(entry);
        Destroy(entry.gameObject);
        // Pre-flipped so that Update's flip restores it, which keeps the list open or closed as it
        // was after a removal.
        expanded = !expanded;
        shouldSwitch = true;
    }

    public void AddEntry(string entryText)
    {
        addedEntry?.Invoke(entryText);
        var newEntry = Instantiate(templatePrefab, expandedList.transform);
        var script = newEntry.GetComponent<SelectedEntry>();
        script.Initiate(RemoveEntry, entryText);
        entries.Add(script);
        // Set to false so that Update's flip turns it to true, opening the list to show the new
        // entry.
        expanded = false;
        shouldSwitch = true;
    }

    public void ToggleList()
    {
        shouldSwitch = true;
    }

    private void Update()
    {
        if (shouldSwitch)
        {
            expanded = !expanded;
            expansionStatusIndicator.text = expanded ? "-" : "+";
            expandedList.SetActive(expanded);
            Canvas.ForceUpdateCanvases();
            LayoutRebuilder.ForceRebuildLayoutImmediate(layoutToRefresh);
            LayoutRebuilder.ForceRebuildLayoutImmediate(layoutToRefresh);
            LayoutRebuilder.ForceRebuildLayoutImmediate(expandedList.GetComponent<RectTransform>());
            shouldSwitch = false;
        }
    }

}
