using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class CATManager : MonoBehaviour
{
    public Transform entriesTransform;
    public TMP_Dropdown dropdown;
    public CATentry entryPrefab;

    /// <summary>
    /// La clé string est le texte de l'option choisie dans la liste déroulante. On vérifie qu'il n'est pas dans la liste avant d'ajouter.
    /// </summary>
    Dictionary<string, CATentry> currentEntries;

    private void Awake()
    {
        currentEntries = new Dictionary<string, CATentry>();
    }

    public List<string> GetEntriesList()
    {
        List<string> list = new List<string>();

        foreach (var v in currentEntries)
        {
            list.Add(v.Key);
        }

        return list;
    }

    /// <summary>
    /// Méthode de chargement. Append les entrées à la liste
    /// automatiquement.
    /// </summary>
    /// <param name="index"></param>
    public void AddEntry(int index)
    {
        string entryText = dropdown.options[index].text;

        // Resetting without notification lets the same option be picked again later and still fire
        // the change event.
        dropdown.SetValueWithoutNotify(0);

        AddEntryFromString(entryText);
    }

    public void AddEntryFromString(string entryText)
    {
        // Duplicate texts are ignored, so each text has at most one row.
        if (!currentEntries.ContainsKey(entryText))
        {
            var obj = Instantiate(entryPrefab, entriesTransform);
            obj.FeedInstantiate(entryText, RemoveEntry);

            currentEntries.Add(entryText, obj);
        }
    }

    public void RemoveEntry(CATentry entry)
    {
        // The key is the row's displayed text, so that text must still match the one it was added
        // with.
        currentEntries.Remove(entry.text.text);
        Destroy(entry.gameObject);
    }
}
