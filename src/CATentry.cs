/*
 * Holds a displayed text and a removal callback. RequestDelete hands the entry itself to that
 * callback, which has no null check, so FeedInstantiate must run first.
 */
using UnityEngine;
using TMPro;

public class CATentry : MonoBehaviour
{
    public TMP_Text text;

    private System.Action<CATentry> deleteCallback;
    public void FeedInstantiate(string entryText,System.Action<CATentry> _deleteCallback)
    {
        text.text = entryText;
        deleteCallback = _deleteCallback;
    }

    public void RequestDelete()
    {
        deleteCallback.Invoke(this);
    }
}
