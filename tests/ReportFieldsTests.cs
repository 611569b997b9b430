using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// L7: the report's fields with suggestions (Autocomplete, AutoCompleteEntry, CategoryEntry,
/// DisplayedList, SelectedEntry), its care actions (CATManager, CATentry) and their saver
/// (CompteRenduSaver), built as the scene holds them and run on the frame loop.
/// </summary>
public class ReportFieldsTests
{
    static T Child<T>(GameObject parent, string name) where T : Component =>
        Host.Child(parent, name, typeof(RectTransform), typeof(T)).GetComponent<T>();

    static string[] Shown(Transform list) =>
        list.GetComponentsInChildren<AutoCompleteEntry>().Select(e => e.text.text).ToArray();

    static PointerEventData Pointer() => new PointerEventData(EventSystem.current);

    /// <summary>The motifs field: one Autocomplete with its DisplayedList, and their prefabs.</summary>
    internal static GameObject MotifsPrefab(string suggestions)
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

    /// <summary>The report's texts, care actions (a dropdown, rows with a remove button) and pictures, with their saver.</summary>
    static CompteRenduSaver ReportPrefab(bool loadOnAwake)
    {
        GameObject row = Host.Prefab("Action", typeof(RectTransform), typeof(CATentry));
        var action = row.GetComponent<CATentry>();
        action.text = Child<TextMeshProUGUI>(row, "Text");
        Child<Button>(row, "Remove").onClick.AddListener(action.RequestDelete);

        GameObject picture = Host.Prefab("Picture", typeof(RectTransform), typeof(TakenPicture));
        var taken = picture.GetComponent<TakenPicture>();
        taken.rawImage = Child<RawImage>(picture, "Image");
        taken.contourImage = Child<ProceduralImage>(picture, "Contour");
        taken.tick = Host.Child(picture, "Tick", typeof(RectTransform));

        GameObject report = Host.Prefab("Report", typeof(RectTransform), typeof(CompteRenduSaver), typeof(CATManager), typeof(PicturesRoaster));
        var saver = report.GetComponent<CompteRenduSaver>();
        saver.loadOnAwake = loadOnAwake;
        saver.examenText = Child<TMP_InputField>(report, "Examen");
        saver.diagnosticText = Child<TMP_InputField>(report, "Diagnostic");
        saver.recommendationsText = Child<TMP_InputField>(report, "Recommandations");
        var actions = saver.catManager = report.GetComponent<CATManager>();
        actions.dropdown = Child<TMP_Dropdown>(report, "Dropdown");
        actions.dropdown.options = new[] { "Conduite à tenir", "Repos", "Radiographie" }.Select(t => new TMP_Dropdown.OptionData(t)).ToList();
        actions.dropdown.onValueChanged.AddListener(actions.AddEntry);
        actions.entriesTransform = Host.Child(report, "Actions", typeof(RectTransform)).transform;
        actions.entryPrefab = action;
        saver.picturesRoaster = report.GetComponent<PicturesRoaster>();
        saver.picturesRoaster.roasterTransform = Host.Child(report, "Pictures", typeof(RectTransform)).transform;
        saver.picturesRoaster.picturePrefab = taken;
        return saver;
    }

    [Fact]
    public void CareActionsAreAddedOnceAndRemovedAndTheSaverLoadsTheFieldsBackOnTheNextScreen()
    {
        Host.Reset();
        CompteRenduSaver saver = Object.Instantiate(ReportPrefab(false));
        Host.Frame();
        saver.examenText.text = "Douleur au carpe";
        saver.diagnosticText.text = "Entorse";
        saver.recommendationsText.text = "Repos strict";
        TMP_Dropdown dropdown = saver.catManager.dropdown;
        dropdown.value = 1;
        dropdown.value = 2;
        dropdown.value = 1;
        Assert.Equal(new[] { "Repos", "Radiographie" }, saver.catManager.entriesTransform.GetComponentsInChildren<CATentry>().Select(e => e.text.text));
        saver.catManager.entriesTransform.GetChild(0).GetComponentInChildren<Button>().onClick.Invoke();
        dropdown.value = 2;
        Host.Frame();
        Assert.Equal(new[] { "Radiographie" }, saver.catManager.GetEntriesList());
        Assert.Single(saver.catManager.entriesTransform.GetComponentsInChildren<CATentry>());
        var photo = new Texture2D(4, 4);
        saver.picturesRoaster.DisplayPicture(photo);
        saver.Save();
        Object.Destroy(saver.gameObject);

        saver = Object.Instantiate(ReportPrefab(true));
        Host.Frame();
        Assert.Equal(new[] { "Douleur au carpe", "Entorse", "Repos strict" }, new[] { saver.examenText.text, saver.diagnosticText.text, saver.recommendationsText.text });
        Assert.Equal("Radiographie", saver.catManager.entriesTransform.GetComponentInChildren<CATentry>().text.text);
        Assert.Same(photo, saver.picturesRoaster.roasterTransform.GetComponentInChildren<TakenPicture>().rawImage.texture);
        Assert.Empty(Host.Errors);
    }
}
