using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Stands for the inspector's call GameObject.SetActive(true): bound to its object, so Instantiate binds it to the clone.</summary>
static class Inspector
{
    public static void Show(this GameObject go) => go.SetActive(true);
}

/// <summary>
/// L8-L11: the report of a hung-up consultation opened from its dashboard card after a clinic login
/// (previews, finish with discount), the OpenCR pages, GetOrdo, and a finished consultation's papers,
/// against the API stand-in on loopback.
/// </summary>
public class LiveReportTests
{
    static CustomPanel live;

    static GameObject Child(GameObject parent, string name, params Type[] types) =>
        Host.Child(parent, name, new[] { typeof(RectTransform) }.Concat(types).ToArray());

    static TMP_Text Text(GameObject parent, string name, string text = "")
    {
        TMP_Text label = Child(parent, name, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
        label.text = text;
        return label;
    }

    static void Button(GameObject parent, string name, UnityEngine.Events.UnityAction click) =>
        Child(parent, name, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(click);

    static void Click(Component root, string name) =>
        root.GetComponentsInChildren<Button>().First(b => b.name == name).onClick.Invoke();

    /// <summary>A report field of the live panel: suggestions typed into it become its entries.</summary>
    static DisplayedList Field(GameObject panel, string name, string suggestions)
    {
        GameObject field = ReportFieldsTests.MotifsPrefab(suggestions);
        field.name = name;
        field.transform.SetParent(panel.transform);
        return field.GetComponent<DisplayedList>();
    }

    static void Type(Component panel, string field, params string[] entries)
    {
        foreach (string entry in entries)
            panel.GetComponentsInChildren<Autocomplete>().First(a => a.name == field).inputField.onSubmit.Invoke(entry);
    }

    /// <summary>The live panel: the call's manager and the report's, the report screen it switches to once hung up.</summary>
    static CustomPanel LivePanel(InterfaceManager manager)
    {
        GameObject go = Host.Prefab("LivePanel", typeof(RectTransform), typeof(Image), typeof(CustomPanel), typeof(CallManager), typeof(CompteRenduManager));
        var crm = go.GetComponent<CompteRenduManager>();
        crm.motifs = Field(go, "Motifs", "Otite\nBoiterie");
        crm.diasgnostics = Field(go, "Hypotheses", "Otite externe\nEntorse");
        crm.CAT = Field(go, "CAT", "Repos\r\nRadiographie");
        crm.namesCAT = new List<string> { "Repos", "Radiographie" };
        crm.videosCAT = new List<string> { "repos.mp4", "radio.mp4" };
        crm.examen = Child(go, "Examen", typeof(TMP_InputField)).GetComponent<TMP_InputField>();
        crm.recommandations = Child(go, "Recommandations", typeof(TMP_InputField)).GetComponent<TMP_InputField>();
        crm.roaster = Child(go, "Pictures").transform;
        var back = Child(go, "Back", typeof(CustomButton)).GetComponent<CustomButton>();
        back.panelPrefab = manager.truePanel;
        crm.successCallback = new UnityEngine.Events.UnityEvent();
        crm.successCallback.AddListener(back.LoadScreen);

        GameObject report = Child(go, "Report", typeof(FindCompteRenduManager));
        var find = report.GetComponent<FindCompteRenduManager>();
        find.typeTextObject = Text(report, "Type");
        find.durationTextObject = Text(report, "Duration");
        find.priceTextObject = Text(report, "Price");
        find.fullTextObject = Text(report, "Full", "Plein tarif : {0}");
        find.halfTextObject = Text(report, "Half", "Demi-tarif : {0}");
        find.discountRadioGroup = Child(report, "Discount", typeof(RadioButtonGroup)).GetComponent<RadioButtonGroup>();
        foreach (string value in new[] { "FULL", "HALF", "FREE" })
        {
            var radio = Child(find.discountRadioGroup.gameObject, value, typeof(ToggleRadioButton)).GetComponent<ToggleRadioButton>();
            radio.value = value;
            radio.activeObject = Child(radio.gameObject, "On");
        }
        Button(report, "ReportPreview", find.ReportPreview);
        Button(report, "PrescriptionPreview", find.PrescriptionPreview);
        Button(report, "Finish", crm.FinishCall);
        report.SetActive(false);

        var call = go.GetComponent<CallManager>();
        call.hangUpEvent = new UnityEngine.Events.UnityEvent();
        call.hangUpEvent.AddListener(call.HangUp);
        call.hangUpEvent.AddListener(report.Show);
        return go.GetComponent<CustomPanel>();
    }

    /// <summary>Loads the clinic app with the dashboard's lister of cards in its true panel and logs in.</summary>
    static InterfaceManager LoggedIn()
    {
        InterfaceManager manager = App.Load(false, "FirstPanel");
        live = LivePanel(manager);
        GameObject card = Host.Prefab("Card", typeof(RectTransform), typeof(Image), typeof(RDVCard));
        var rdv = card.GetComponent<RDVCard>();
        rdv.icon = Child(card, "Animal", typeof(RawImage), typeof(ImageDisplayer), typeof(AnimalIcon)).GetComponent<AnimalIcon>();
        rdv.icon.name = Text(rdv.icon.gameObject, "Name");
        rdv.icon.displayer = rdv.icon.GetComponent<ImageDisplayer>();
        rdv.icon.displayer.image = rdv.icon.GetComponent<RawImage>();
        rdv.typeTextObject = Text(card, "Type");
        rdv.editGameObject = Child(card, "Edit");
        rdv.startText = Text(card, "Start");
        Button(card, "Report", rdv.OpenCR);
        Button(card, "Prescription", rdv.OpenOrdonnance);
        var lister = Child(manager.truePanel.gameObject, "Dashboard", typeof(ClinicConsultationLister)).GetComponent<ClinicConsultationLister>();
        lister.futureRDVPrefab = lister.RDVrequestPrefab = rdv;
        lister.futureRDVTransform = Child(lister.gameObject, "Scheduled").transform;
        lister.RDVrequestTransform = Child(lister.gameObject, "Requests").transform;

        new GameObject("EventSystem", typeof(EventSystem));
        App.LogIn(manager, "clinique@vetconsult.example", "motdepasse1");
        App.Show(manager, "TruePanel");
        return manager;
    }

    static int[] Cards(InterfaceManager manager) =>
        manager.panelsTransform.GetComponentsInChildren<RDVCard>().Select(c => c.consultationData.id).OrderBy(id => id).ToArray();

    /// <summary>The card's start button: a hung-up consultation goes straight to its report.</summary>
    static FindCompteRenduManager Report(InterfaceManager manager, int id)
    {
        RDVCard card = manager.panelsTransform.GetComponentsInChildren<RDVCard>().First(c => c.consultationData.id == id);
        Assert.Equal("Finaliser la consultation", card.startText.text);
        card.StartConsultation(live);
        App.Show(manager, "LivePanel");
        return manager.GetComponentInChildren<FindCompteRenduManager>();
    }

    static string[] Opened(int count)
    {
        SpinWait.SpinUntil(() => App.Opened().Length >= count, 5000);
        return App.Opened();
    }

    [Fact]
    public void AHungUpConsultationsReportPreviewsItsPapersAndFinishesWithTheDiscountChosenUnlessFree()
    {
        GalraVoApi.Store store = App.FreshStart();
        store.Consultations[104]["hungUpAt"] = GalraVoApi.Store.Date(DateTimeOffset.UtcNow);
        InterfaceManager manager = LoggedIn();
        Assert.Equal(new[] { 100, 101, 102, 103, 104, 105, 106 }, Cards(manager));

        FindCompteRenduManager report = Report(manager, 106);
        Assert.Equal(new[] { "Urgence", "15min 0sec", "60€", "Plein tarif : 60€", "Demi-tarif : 30€" },
            new[] { report.typeTextObject, report.durationTextObject, report.priceTextObject, report.fullTextObject, report.halfTextObject }.Select(t => t.text));
        Type(report.transform.parent, "Motifs", "Otite", "Fièvre");
        Type(report.transform.parent, "Hypotheses", "Otite externe");
        Type(report.transform.parent, "CAT", "Repos", "Radiographie");
        var crm = report.GetComponentInParent<CompteRenduManager>();
        crm.examen.text = "Conduit auditif rouge";
        crm.recommandations.text = "Nettoyage quotidien\nGouttes 2 fois par jour";
        Click(report, "ReportPreview");
        Host.RunUntilIdle();
        Click(report, "PrescriptionPreview");
        Host.RunUntilIdle();
        string data = Application.persistentDataPath;
        Assert.Equal(new[] { data + "/report.pdf", data + "/prescription.pdf" }, Opened(2));
        string pdf = File.ReadAllText(data + "/report.pdf", System.Text.Encoding.Latin1);
        Assert.StartsWith("%PDF", pdf);
        Assert.Contains("(Repos|repos.mp4) Tj T*\n(Radiographie|radio.mp4)", pdf);
        Assert.Contains("(Nettoyage quotidien) Tj T*\n(Gouttes 2 fois par jour)", File.ReadAllText(data + "/prescription.pdf"));

        report.discountRadioGroup.GetComponentsInChildren<RadioButton>()[1].OnPointerClick(null);
        Click(report, "Finish");
        App.Show(manager, "TruePanel");
        Assert.Equal(new[] { 100, 101, 102, 103, 104, 105 }, Cards(manager));
        Assert.NotNull(store.Consultations[106]["finishedAt"]);
        Assert.Equal(30, (double)store.Consultations[106]["paymentRefundAmount"]);
        Assert.Equal("Otite\nFièvre\n", (string)store.Consultations[106]["report"]["reportReasons"]);

        report = Report(manager, 104);
        Assert.Equal("0€", report.priceTextObject.text);
        report.discountRadioGroup.GetComponentsInChildren<RadioButton>()[2].OnPointerClick(null);
        Assert.All(report.discountRadioGroup.GetComponentsInChildren<ToggleRadioButton>(), r => Assert.False(r.activeObject.activeSelf));
        Click(report, "Finish");
        App.Show(manager, "TruePanel");
        Assert.Equal("FULL", (string)store.Consultations[104]["report"]["discount"]);
        Assert.Equal(0, (double)store.Consultations[104]["paymentRefundAmount"]);
    }
}
