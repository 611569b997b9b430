/*
 * Builds the report screen's UI from code, wiring each component's fields and listeners by hand,
 * then drives it through pointer events, input text and dropdown values. MotifsPrefab assembles a
 * suggestion field: its Autocomplete fills a list from a text asset, and its DisplayedList keeps
 * the entries the user picks. ReportPrefab assembles a report's texts, care-action dropdown and
 * pictures around a CompteRenduSaver. Host.Frame advances the loop between steps, so that deferred
 * work such as destroying rows settles before the checks run.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Scene;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// L7: the report's fields with suggestions (Autocomplete, AutoCompleteEntry, CategoryEntry,
/// DisplayedList, SelectedEntry), care actions (CATManager, CATentry), CompteRenduSaver.
/// </summary>
public class ReportFieldsTests
{
    /// <summary>
    /// Reads the visible text of every suggestion row under a list, in child order. CategoryEntry
    /// rows are included because they are AutoCompleteEntry too.
    /// </summary>
    static string[] Shown(Transform list) =>
        list.GetComponentsInChildren<AutoCompleteEntry>().Select(e => e.text.text).ToArray();

    /// <summary>
    /// A fresh pointer event bound to EventSystem.current, which the test must create before
    /// calling this.
    /// </summary>
    static PointerEventData Pointer() => new PointerEventData(EventSystem.current);

    /// <summary>The motifs field: one Autocomplete with its DisplayedList, and their prefabs.</summary>
    internal static GameObject MotifsPrefab(string suggestions, string name = "Motifs")
    {
        // This entry template is shared by the field's own list and by each category's sub-list.
        GameObject entry = Host.Prefab("Entry", typeof(RectTransform), typeof(Image), typeof(AutoCompleteEntry));
        entry.GetComponent<AutoCompleteEntry>().text = Add<TextMeshProUGUI>(entry, "Text");

        GameObject category = Host.Prefab("Category", typeof(RectTransform), typeof(Image), typeof(CategoryEntry));
        var categoryEntry = category.GetComponent<CategoryEntry>();
        categoryEntry.text = Add<TextMeshProUGUI>(category, "Text");
        // The category's viewport starts hidden and opens on pointer enter, as the first test
        // checks.
        categoryEntry.viewport = Child(category, "Viewport");
        categoryEntry.viewport.SetActive(false);
        categoryEntry.listTransform = Child(categoryEntry.viewport, "List").transform;
        categoryEntry.prefabEntry = entry;

        GameObject selected = Host.Prefab("Selected", typeof(RectTransform), typeof(SelectedEntry));
        // Child order matters here: the test reads the label as child 1, so Remove has to be added
        // before Label.
        Add<Button>(selected, "Remove");
        Add<TextMeshProUGUI>(selected, "Label");

        GameObject field = Host.Prefab(name, typeof(RectTransform), typeof(Autocomplete), typeof(DisplayedList));
        var autocomplete = field.GetComponent<Autocomplete>();
        autocomplete.prefabEntry = entry;
        autocomplete.prefabCategory = category;
        autocomplete.viewport = Add<ScrollRect>(field, "Viewport").GetComponent<RectTransform>();
        autocomplete.listTransform = Child(autocomplete.viewport.gameObject, "List").transform;
        // Suggestions come one per line. A line with a colon is a category whose comma-separated
        // parts become its sub-entries, so "Boiterie:antérieure,postérieure" shows as the category
        // Boiterie.
        autocomplete.textAsset = new TextAsset(suggestions);
        autocomplete.inputField = Add<TMP_InputField>(field, "Input");
        // Typing reaches Autocomplete only through this listener; without it, setting the input
        // text would show no suggestions.
        autocomplete.inputField.onValueChanged.AddListener(autocomplete.TextChanged);
        // With a minimum length of 2, the three-letter query "OTI" is long enough; the test also
        // shows that matching ignores case.
        autocomplete.minLength = 2;
        autocomplete.maxChildrenCount = 8;

        var list = field.GetComponent<DisplayedList>();
        list.expandedList = Child(field, "Expanded");
        list.expansionStatusIndicator = Add<TextMeshProUGUI>(field, "Indicator");
        list.layoutToRefresh = field.GetComponent<RectTransform>();
        list.templatePrefab = selected;
        return field;
    }

    [Fact]
    public void SuggestionsFromTheTextAssetBecomeEntriesAndCategoriesOpenTheirSubEntries()
    {
        App.FreshStart();
        // Pointer() reads EventSystem.current, so the event system has to exist before any pointer
        // event is sent.
        new GameObject("EventSystem", typeof(EventSystem));
        GameObject motifs = Object.Instantiate(MotifsPrefab("Otite\nOtite externe\nBoiterie:antérieure,postérieure\nVomissements"));
        var autocomplete = motifs.GetComponent<Autocomplete>();
        var list = motifs.GetComponent<DisplayedList>();
        // One frame lets the instantiated field run its start-up before any text is typed.
        Host.Frame();

        autocomplete.inputField.text = "OTI";
        // Only the two lines that begin with Otite match; Vomissements and the Boiterie category
        // do not.
        Assert.Equal(new[] { "Otite", "Otite externe" }, Shown(autocomplete.listTransform));

        autocomplete.listTransform.GetComponentsInChildren<AutoCompleteEntry>()[1].OnPointerClick(Pointer());
        Host.Frame();
        // Clicking a suggestion adds it to the picked list, opens the expanded list with a "-"
        // indicator, and clears the input.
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
        category.OnPointerExit(Pointer()); // onto empty space: the raycast hits nothing
        Assert.False(category.viewport.activeSelf);

        autocomplete.inputField.onSubmit.Invoke("Fièvre");
        Host.Frame();
        // A sub-entry picked inside a category is labelled "category : sub-entry". Text submitted
        // from the input is added as typed, even though it matches no suggestion.
        Assert.Equal(new[] { "Otite externe", "Boiterie : postérieure", "Fièvre" }, list.entries.Select(e => e.label));

        list.entries[0].RemoveEntry();
        Host.Frame();
        // Two frames let the removed row finish being destroyed before the rows are counted.
        Host.Frame();
        Assert.Equal(new[] { "Boiterie : postérieure", "Fièvre" }, list.entries.Select(e => e.label));
        Assert.Equal(2, list.expandedList.GetComponentsInChildren<SelectedEntry>().Length);
        Assert.True(list.expandedList.activeSelf);
        // Anything collected in Host.Errors during the steps above fails the test here.
        Assert.Empty(Host.Errors);
    }

    /// <summary>Texts, care actions (a dropdown; rows with a remove button), pictures, and their saver.</summary>
    static CompteRenduSaver ReportPrefab(bool load)
    {
        var action = Host.Prefab("Action", typeof(RectTransform), typeof(CATentry)).GetComponent<CATentry>();
        action.text = Add<TextMeshProUGUI>(action.gameObject, "Text");
        // The row's remove button calls RequestDelete; CATManager only ever gets this row through
        // entryPrefab.
        Add<Button>(action.gameObject, "Remove").onClick.AddListener(action.RequestDelete);
        GameObject report = Host.Prefab("Report", typeof(RectTransform), typeof(CompteRenduSaver), typeof(CATManager), typeof(PicturesRoaster));
        var saver = report.GetComponent<CompteRenduSaver>();
        // The test builds one saver with loadOnAwake off, to save, and a second with it on, to
        // read the saved report back.
        saver.loadOnAwake = load;
        saver.examenText = Add<TMP_InputField>(report, "Examen");
        saver.diagnosticText = Add<TMP_InputField>(report, "Diagnostic");
        saver.recommendationsText = Add<TMP_InputField>(report, "Recommandations");
        var cat = saver.catManager = report.GetComponent<CATManager>();
        cat.dropdown = Add<TMP_Dropdown>(report, "Dropdown");
        cat.dropdown.options = new[] { "Conduite à tenir", "Repos", "Radiographie" }.Select(t => new TMP_Dropdown.OptionData(t)).ToList();
        // Each dropdown choice reaches CATManager.AddEntry only through this listener.
        cat.dropdown.onValueChanged.AddListener(cat.AddEntry);
        // Rows are added directly under the report, so GetComponentsInChildren on the report finds
        // them.
        cat.entriesTransform = report.transform;
        cat.entryPrefab = action;
        saver.picturesRoaster = report.GetComponent<PicturesRoaster>();
        return saver;
    }

    [Fact]
    public void CareActionsAreAddedOnceAndRemovedAndTheSaverLoadsTheReportBack()
    {
        App.FreshStart();
        CompteRenduSaver saver = Object.Instantiate(ReportPrefab(false));
        Host.Frame();
        foreach (var input in saver.GetComponentsInChildren<TMP_InputField>())
            input.text = input.name;
        CATManager cat = saver.catManager;
        // Choosing option 1 a second time adds no second Repos row, so the expected list holds
        // each care action once.
        foreach (int option in new[] { 1, 2, 1 })
            cat.dropdown.value = option;
        Assert.Equal(new[] { "Repos", "Radiographie" }, cat.GetEntriesList());
        // Removes the first row, Repos. Choosing option 2 again afterwards still leaves a single
        // Radiographie row.
        cat.GetComponentInChildren<CATentry>().GetComponentInChildren<Button>().onClick.Invoke();
        cat.dropdown.value = 2;
        Host.Frame();
        Assert.Equal("Radiographie", cat.GetComponentsInChildren<CATentry>().Single().text.text);
        saver.Save();
        // The saved report has to outlive the destroyed object, because the second saver, built
        // with loading on, reads it back.
        Object.Destroy(saver.gameObject);

        saver = Object.Instantiate(ReportPrefab(true));
        Host.Frame();
        Assert.All(saver.GetComponentsInChildren<TMP_InputField>(), input => Assert.Equal(input.name, input.text));
        Assert.Equal("Radiographie", saver.GetComponentInChildren<CATentry>().text.text);
        Assert.Empty(Host.Errors);
    }
}
