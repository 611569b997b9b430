/*
 * An autocomplete row for a line of the form "label:child1,child2". It shows the label and opens a
 * submenu of child rows on hover, and a chosen child returns "label : child" through the callback
 * received from Autocomplete. Clicking the category row itself does nothing.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class CategoryEntry : AutoCompleteEntry
{
    public GameObject viewport;
    public Transform listTransform;
    public GameObject prefabEntry;
    private Autocomplete autocomplete;
    public override void Initiate(System.Action<string> _callback, string[] _value, Autocomplete _autocomplete)
    {
        base.Initiate(_callback, _value);

        //on clean les entrées
        for (int i = listTransform.childCount - 1; i >= 0; i--)
        {

            // Children are removed from the last index down, so the remaining indexes stay valid.
            // The row can come back from SimplePool still holding an earlier list.
            Destroy(listTransform.GetChild(i).gameObject);
        }

        // _value[1] must exist, so only lines containing a ':' reach this class. For example,
        // "x,y" yields the sub-rows x and y.
        string[] labels = _value[1].Split(',');

        foreach (string child in labels)
        {
            AddEntry(new string[] { child });

        }

        autocomplete = _autocomplete;
    }

    private void AddEntry(string[] label)
    {
        GameObject obj = SimplePool.Spawn(prefabEntry, Vector3.zero, Quaternion.identity);

        obj.transform.SetParent(listTransform);
        obj.transform.localScale = Vector3.one;


        //autocomplete entry manager
        obj.GetComponent<AutoCompleteEntry>().Initiate(Concatenate, label);

    }

    void Concatenate(string sub)
    {
        callback?.Invoke($"{value} : {sub}");
    }

    public override void OnPointerClick(PointerEventData eventData)
    {

    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);

        viewport.SetActive(true);

        // Registering with Autocomplete closes any other category's submenu that is still open.
        autocomplete.Displaying(this);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);

        Debug.Log(eventData.pointerCurrentRaycast.gameObject?.name);

        // The submenu stays open when the pointer moves onto the scrollbar or its handle, matched
        // by object name; onto nothing, it closes.
        if (eventData.pointerCurrentRaycast.gameObject?.name != "Handle")
        {
            if (eventData.pointerCurrentRaycast.gameObject?.name != "Scrollbar Vertical")
                DisableViewport();
        }
    }

    public void DisableViewport()
    {
        viewport.SetActive(false);
    }
}
