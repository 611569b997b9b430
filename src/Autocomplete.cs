/*
 * Builds a searchable list from a text asset and shows matches under a TMP input field. Awake
 * reads one entry per line into a trie keyed by trimmed lowercase text. TextChanged queries the
 * trie, and SetEntries rebuilds the pooled rows and resizes the viewport. A chosen row or a
 * submitted text is added to the DisplayedList on the same GameObject, and then the field is
 * cleared and loses focus. Category rows report through Displaying, so only one submenu stays
 * open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Gma.DataStructures.StringSearch;
using UnityEngine.EventSystems;
public class Autocomplete : MonoBehaviour
{
    public GameObject prefabEntry;
    public GameObject prefabCategory;

    public Transform listTransform;
    public RectTransform viewport;
    private ScrollRect scrollRect;

    public int maxChildrenCount;

    public TextAsset textAsset;
    public string[] liste;
    private UkkonenTrie<string> trie;

    public TMP_InputField inputField;

    public int minLength;

    public bool showAll;

    private AutoCompleteEntry current;

    private void Awake()
    {
        scrollRect = viewport.GetComponent<ScrollRect>();

        // Each line becomes one entry. A line such as "A:x,y" later splits on ':' into a category
        // row with sub-entries x and y.
        liste = textAsset.text.Split('\n');

        trie = new UkkonenTrie<string>();

        foreach (var v in liste)
        {

            // TextChanged trims and lowercases the query the same way, so matching ignores case
            // and surrounding spaces. The stored value keeps the raw line.
            trie.Add(v.Trim().ToLower(), v);
        }

        inputField.onSubmit.AddListener(Submit);


    }

    private void Start()
    {



    }
    //permet d'afficher ou de cacher la fenêtre d'édition.
    public void EnableViewport(bool enabled)
    {
        if (enabled)
        {
            TextChanged(inputField.text);

            scrollRect.CalculateLayoutInputVertical();

            scrollRect.verticalNormalizedPosition = 0;

        }

        viewport.gameObject.SetActive(enabled);
    }

    //valider la soumission ! :)
    public void Submit(string text)
    {
        if (!string.IsNullOrEmpty(text))
        {
            inputField.text = "";

            //Remove focus
            EventSystem.current.SetSelectedGameObject(null, null);

            GetComponent<DisplayedList>().AddEntry(text);
        }
    }

    public void TextChanged(string text)
    {
        // Below minLength characters the trie is skipped, and showAll chooses between listing
        // every line and showing an empty list.
        if (!string.IsNullOrEmpty(text) && text.Length >= minLength)
        {
            SetEntries(trie.Retrieve(text.Trim().ToLower()));
        }
        else
        {
            if (showAll)
            {
                SetEntries(liste);
            }
            else
            {
                SetEntries(null);
            }
        }

    }
    public void SetEntries(IEnumerable<string> entries)
    {
        // Old rows go back to SimplePool instead of being destroyed, so rows are reused from one
        // keystroke to the next.
        foreach (Transform t in listTransform)
        {
            SimplePool.Despawn(t.gameObject);
        }

        int no = 0;
        if (entries != null)
        {
            foreach (string ent in entries)
            {
                AddEntry(ent.Split(':'));
                no++;
            }
        }

        // Each row is 45 units tall, and the height is capped at maxChildrenCount rows: with a cap
        // of 5, three results give 135 and eight give 225.
        if (no < maxChildrenCount)
        {
            viewport.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 45 * no);
        }
        else
        {
            viewport.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 45 * maxChildrenCount);
        }
    }

    private void SelectValue(string value)
    {
        GetComponent<DisplayedList>().AddEntry(value);

        inputField.text = "";

        //Remove focus
        EventSystem.current.SetSelectedGameObject(null, null);
    }
    private void AddEntry(string[] label)
    {
        GameObject obj = SimplePool.Spawn((label.Length == 1) ? prefabEntry : prefabCategory, Vector3.zero, Quaternion.identity);

        obj.transform.SetParent(listTransform);
        obj.transform.localScale = Vector3.one;


        //autocomplete entry manager
        obj.GetComponent<AutoCompleteEntry>().Initiate(SelectValue, label, this);

    }

    public void Displaying(AutoCompleteEntry displayer)
    {
        //s'il y avait une catégorie avant, il ferme la page
        if (current != null && current != displayer)
        {
            (current as CategoryEntry).DisableViewport();
        }

        current = displayer;
    }
}
