using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// L7: the report's fields with suggestions (Autocomplete, AutoCompleteEntry, CategoryEntry,
/// DisplayedList, SelectedEntry), built as the scene holds them and run on the frame loop.
/// </summary>
public class ReportFieldsTests
{
    static T Child<T>(GameObject parent, string name) where T : Component =>
        Host.Child(parent, name, typeof(RectTransform), typeof(T)).GetComponent<T>();

    static string[] Shown(Transform list) =>
        list.GetComponentsInChildren<AutoCompleteEntry>().Select(e => e.text.text).ToArray();

    static PointerEventData Pointer() => new PointerEventData(EventSystem.current);

    /// <summary>The motifs field: one Autocomplete with its DisplayedList, and their prefabs.</summary>
    static GameObject MotifsPrefab(string suggestions)
    {
        GameObject entry = Host.Prefab("Entry", typeof(RectTransform), typeof(Image), typeof(AutoCompleteEntry));
        entry.GetComponent<AutoCompleteEntry>().text = Child<TextMeshProUGUI>(entry, "Text");

        GameObject category = Host.Prefab("Category", typeof(RectTransform), typeof(Image), typeof(CategoryEntry));
        var categoryEntry = category.GetComponent<CategoryEntry>();
        categoryEntry.text = Child<TextMeshProUGUI>(category, "Text");
        categoryEntry.viewport = Host.Child(category, "Viewport", typeof(RectTransform));
        categoryEntry.viewport.SetActive(false);
        categoryEntry.listTransform = Host.Child(categoryEntry.viewport, "List", typeof(RectTransform)).transform;
        categoryEntry.prefabEntry = entry;

        GameObject selected = Host.Prefab("Selected", typeof(RectTransform), typeof(SelectedEntry));
        Child<Button>(selected, "Remove");
        Child<TextMeshProUGUI>(selected, "Label");

        GameObject field = Host.Prefab("Motifs", typeof(RectTransform), typeof(Autocomplete), typeof(DisplayedList));
        var autocomplete = field.GetComponent<Autocomplete>();
        autocomplete.prefabEntry = entry;
        autocomplete.prefabCategory = category;
        autocomplete.viewport = Child<ScrollRect>(field, "Viewport").GetComponent<RectTransform>();
        autocomplete.listTransform = Host.Child(autocomplete.viewport.gameObject, "List", typeof(RectTransform)).transform;
        autocomplete.textAsset = new TextAsset(suggestions);
        autocomplete.inputField = Child<TMP_InputField>(field, "Input");
        autocomplete.inputField.onValueChanged.AddListener(autocomplete.TextChanged);
        autocomplete.minLength = 2;
        autocomplete.maxChildrenCount = 8;

        var list = field.GetComponent<DisplayedList>();
        list.expandedList = Host.Child(field, "Expanded", typeof(RectTransform));
        list.expansionStatusIndicator = Child<TextMeshProUGUI>(field, "Indicator");
        list.layoutToRefresh = field.GetComponent<RectTransform>();
        list.templatePrefab = selected;
        return field;
    }

    [Fact]
    public void SuggestionsFromTheTextAssetBecomeEntriesAndCategoriesOpenTheirSubEntries()
    {
        Host.Reset();
        new GameObject("EventSystem", typeof(EventSystem));
        GameObject motifs = Object.Instantiate(MotifsPrefab("Otite\nOtite externe\nBoiterie:antérieure,postérieure\nVomissements"));
        var autocomplete = motifs.GetComponent<Autocomplete>();
        var list = motifs.GetComponent<DisplayedList>();
        Host.Frame();

        autocomplete.inputField.text = "OTI";
        Assert.Equal(new[] { "Otite", "Otite externe" }, Shown(autocomplete.listTransform));

        autocomplete.listTransform.GetComponentsInChildren<AutoCompleteEntry>()[1].OnPointerClick(Pointer());
        Host.Frame();
        Assert.Equal(new[] { "Otite externe" }, list.entries.Select(e => e.label));
        Assert.Equal("Otite externe", list.expandedList.GetComponentInChildren<SelectedEntry>().transform.GetChild(1).GetComponent<TMP_Text>().text);
        Assert.True(list.expandedList.activeSelf);
        Assert.Equal("-", list.expansionStatusIndicator.text);
        Assert.Equal("", autocomplete.inputField.text);

        autocomplete.inputField.text = "boit";
        var category = (CategoryEntry)autocomplete.listTransform.GetComponentsInChildren<AutoCompleteEntry>().Single();
        Assert.Equal("Boiterie", category.text.text);
        category.OnPointerEnter(Pointer());
        Assert.True(category.viewport.activeSelf);
        Assert.Equal(new[] { "antérieure", "postérieure" }, Shown(category.listTransform));
        category.listTransform.GetComponentsInChildren<AutoCompleteEntry>()[1].OnPointerClick(Pointer());

        autocomplete.inputField.onSubmit.Invoke("Fièvre");
        Host.Frame();
        Assert.Equal(new[] { "Otite externe", "Boiterie : postérieure", "Fièvre" }, list.entries.Select(e => e.label));

        list.entries[0].RemoveEntry();
        Host.Frame();
        Host.Frame();
        Assert.Equal(new[] { "Boiterie : postérieure", "Fièvre" }, list.entries.Select(e => e.label));
        Assert.Equal(2, list.expandedList.GetComponentsInChildren<SelectedEntry>().Length);
        Assert.True(list.expandedList.activeSelf);
        Assert.Empty(Host.Errors);
    }
}
