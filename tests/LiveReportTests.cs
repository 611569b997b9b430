/*
 * Drives the clinic-side report flow end to end. It builds a live consultation panel and dashboard
 * cards in code, logs in as a clinic, and opens a hung-up consultation from its card. The tests
 * then check the report screen's prices, the PDF previews, the half-tariff refund on finishing,
 * the files written by OpenCR, and the prescription fetched by GetOrdo. Every test starts with
 * App.FreshStart, then LoggedIn, which sets the static live panel that Report later hands to the
 * card.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Scene;

/// <summary>The inspector's GameObject.SetActive(true), bound to its object as Instantiate needs.</summary>
static class Inspector
{
    /// <summary>
    /// Written as an extension method so that `screen.Show` can be passed as a UnityAction bound to
    /// that object, which a plain SetActive(bool) call cannot be.
    /// </summary>
    public static void Show(this GameObject go) => go.SetActive(true);
}

/// <summary>L8-L11 after a clinic login: a hung-up consultation's report from its card, OpenCR, GetOrdo; L11 past papers.</summary>
public class LiveReportTests
{
    /// <summary>
    /// Set by LoggedIn on every login and handed by Report to StartConsultation, so Report must
    /// only be called after LoggedIn.
    /// </summary>
    static CustomPanel live;
    /// <summary>
    /// The folder where the report and prescription PDFs are written and read back by Pdf.
    /// </summary>
    static string data => Application.persistentDataPath;

    /// <summary>
    /// Finds the first descendant button with that name, which throws if there is none, then runs
    /// the host until idle so the work started by the click finishes before the test asserts.
    /// </summary>
    static void Click(Component root, string name)
    {
        root.GetComponentsInChildren<Button>().First(b => b.name == name).onClick.Invoke();
        Host.RunUntilIdle();
    }

    /// <summary>
    /// Parents the autocomplete prefab under the panel so that Typed can later find it by name
    /// among the panel's children.
    /// </summary>
    static DisplayedList Field(GameObject panel, string name, string suggestions)
    {
        GameObject field = ReportFieldsTests.MotifsPrefab(suggestions, name);
        field.transform.SetParent(panel.transform);
        return field.GetComponent<DisplayedList>();
    }

    static TakenPicture Picture()
    {
        var picture = Host.Prefab("Picture", typeof(RectTransform), typeof(TakenPicture)).GetComponent<TakenPicture>();
        picture.rawImage = Add<RawImage>(picture.gameObject, "Image");
        picture.tick = Text(picture.gameObject, "Tick").gameObject;
        // Every picture starts unticked; the OpenCR test ticks one by hand to choose which picture
        // gets written.
        picture.tick.SetActive(false);
        return picture;
    }

    /// <summary>
    /// Builds the panel that StartConsultation opens. It holds the call and report managers and
    /// OpenCR, all sharing one set of fields and texts, plus the report screen that stays hidden
    /// until hang-up.
    /// </summary>
    static CustomPanel LivePanel(InterfaceManager manager)
    {
        GameObject go = Host.Prefab("LivePanel", typeof(RectTransform), typeof(CustomPanel), typeof(CallManager), typeof(CompteRenduManager), typeof(OpenCR));
        var crm = go.GetComponent<CompteRenduManager>();
        crm.motifs = Field(go, "Motifs", "Otite");
        crm.diasgnostics = Field(go, "Hypotheses", "Otite externe");
        crm.CAT = Field(go, "CAT", "Repos\r\nRadiographie");
        // This name and video pair with the "Repos" suggestion, and the report PDF must show them
        // as "(Repos|repos.mp4)".
        crm.namesCAT = new List<string> { "Repos" };
        crm.videosCAT = new List<string> { "repos.mp4" };
        var cr = go.GetComponent<OpenCR>();
        crm.examen = Add<TMP_InputField>(go, "Examen");
        // One text component serves both as the input's display and as OpenCR's field, so whatever
        // is typed into examen is what OpenCR reads.
        crm.examen.textComponent = cr.examenClinique = Text(go, "ExamenText");
        crm.recommandations = Add<TMP_InputField>(go, "Recommandations");
        crm.recommandations.textComponent = cr.recommandations = Text(go, "RecommandationsText");
        // The report template is read from CR.json next to the test binaries, so that file must
        // ship with the tests.
        crm.assetCR = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "CR.json")));
        var back = Add<CustomButton>(go, "Back");
        back.panelPrefab = manager.truePanel;
        crm.successCallback = new UnityEvent();
        // A successful finish loads the true panel through the Back button, which is why the first
        // test can go back to the dashboard and look for the cards.
        crm.successCallback.AddListener(back.LoadScreen);
        cr.roaster = Add<PicturesRoaster>(go, "Pictures");
        cr.roaster.roasterTransform = crm.roaster = cr.roaster.transform;
        cr.roaster.picturePrefab = Picture();
        cr.motifPrecision = Text(go, "Precision", "Oreille gauche");
        cr.diagnostique = Text(go, "Diagnostic");
        cr.informationsSup = Text(go, "Informations");
        Button(go, "OpenCR", "", cr.Open);

        var report = Add<FindCompteRenduManager>(go, "Report");
        GameObject screen = report.gameObject;
        report.typeTextObject = Text(screen, "Type");
        report.durationTextObject = Text(screen, "Duration");
        report.priceTextObject = Text(screen, "Price");
        report.fullTextObject = Text(screen, "Full", "Plein tarif : {0}");
        report.halfTextObject = Text(screen, "Half", "Demi-tarif : {0}");
        report.discountRadioGroup = Add<RadioButtonGroup>(screen, "Discount");
        // The radios are created in the order FULL, HALF, FREE, so index 1 is HALF and index 2 is
        // FREE when the first test clicks them.
        foreach (string value in new[] { "FULL", "HALF", "FREE" })
        {
            var radio = Add<ToggleRadioButton>(report.discountRadioGroup.gameObject, value);
            radio.value = value;
            radio.activeObject = Text(radio.gameObject, "On").gameObject;
        }
        Button(screen, "ReportPreview", "", report.ReportPreview);
        Button(screen, "PrescriptionPreview", "", report.PrescriptionPreview);
        Button(screen, "Finish", "", crm.FinishCall);
        // The screen starts hidden and only hang-up shows it.
        screen.SetActive(false);

        var call = go.GetComponent<CallManager>();
        call.hangUpEvent = new UnityEvent();
        call.hangUpEvent.AddListener(call.HangUp);
        // Listeners run in the order they were added, so HangUp runs before the report screen is
        // shown.
        call.hangUpEvent.AddListener(screen.Show);
        return go.GetComponent<CustomPanel>();
    }

    static RDVCard CardPrefab()
    {
        var card = Host.Prefab("Card", typeof(RectTransform), typeof(RDVCard)).GetComponent<RDVCard>();
        card.icon = App.Icon(Add<AnimalIcon>(card.gameObject, "Animal"));
        card.editGameObject = Text(card.gameObject, "Edit").gameObject;
        card.startText = Text(card.gameObject, "Start");
        Button(card.gameObject, "Report", "", card.OpenCR);
        Button(card.gameObject, "Prescription", "", card.OpenOrdonnance);
        return card;
    }

    /// <summary>The clinic app with the dashboard's cards in its true panel, logged in.</summary>
    static InterfaceManager LoggedIn()
    {
        InterfaceManager manager = App.Load(false, "FirstPanel");
        live = LivePanel(manager);
        var lister = Add<ClinicConsultationLister>(manager.truePanel.gameObject, "Dashboard");
        // Future cards and request cards share one prefab and one parent, so Card finds either
        // kind by id alone.
        lister.futureRDVPrefab = lister.RDVrequestPrefab = CardPrefab();
        lister.futureRDVTransform = lister.RDVrequestTransform = lister.transform;

        new GameObject("EventSystem", typeof(EventSystem));
        App.LogIn(manager, "clinique@vetconsult.example", "motdepasse1");
        App.Show(manager, "TruePanel");
        return manager;
    }

    /// <summary>
    /// Returns null when no card carries the id, which lets the first test assert that a finished
    /// consultation's card is gone.
    /// </summary>
    static RDVCard Card(InterfaceManager manager, int id) =>
        manager.panelsTransform.GetComponentsInChildren<RDVCard>().FirstOrDefault(c => c.consultationData.id == id);

    static FindCompteRenduManager Report(InterfaceManager manager, int id)
    {
        RDVCard card = Card(manager, id);
        // Only a hung-up consultation's card is expected to offer this label, so the check fails
        // early if the data is not in that state.
        Assert.Equal("Finaliser la consultation", card.startText.text);
        card.StartConsultation(live);
        App.Show(manager, "LivePanel");
        // GetComponentInChildren skips inactive objects, so this finds the report only once the
        // hang-up has shown its screen.
        return manager.GetComponentInChildren<FindCompteRenduManager>();
    }

    static CompteRenduManager Typed(FindCompteRenduManager report)
    {
        // Submitting one suggestion into each autocomplete stands for a choice made from the list.
        foreach (var (field, entry) in new[] { ("Motifs", "Otite"), ("Hypotheses", "Otite externe"), ("CAT", "Repos") })
            report.transform.parent.GetComponentsInChildren<Autocomplete>().First(a => a.name == field).inputField.onSubmit.Invoke(entry);
        var crm = report.GetComponentInParent<CompteRenduManager>();
        crm.examen.text = "Conduit auditif rouge";
        // The newline makes two lines, which the prescription PDF renders as separate text lines:
        // "(Nettoyage) Tj T*\n(Gouttes)".
        crm.recommandations.text = "Nettoyage\nGouttes";
        return crm;
    }

    /// <summary>
    /// Latin1 maps every byte to one char, so binary parts of the PDF never fail to decode and the
    /// text operators can be searched as strings.
    /// </summary>
    static string Pdf(string name) => File.ReadAllText(Path.Combine(data, name), System.Text.Encoding.Latin1);

    [Fact]
    public void HungUpReportPreviewsAndFinishesWithTheDiscountUnlessFree()
    {
        GalraVoApi.Store store = App.FreshStart();
        // Marking 104 as hung up now as well lets the same login later open its report, which
        // shows a 0€ price.
        store.Consultations[104]["hungUpAt"] = GalraVoApi.Store.Date(DateTimeOffset.UtcNow);
        InterfaceManager manager = LoggedIn();
        FindCompteRenduManager report = Report(manager, 106);
        // For 106 the full price is 60€, so the half tariff is 30€; both are filled into the "{0}"
        // templates set on the texts.
        Assert.Equal(new[] { "Urgence", "15min 0sec", "60€", "Plein tarif : 60€", "Demi-tarif : 30€" },
            new[] { report.typeTextObject, report.durationTextObject, report.priceTextObject, report.fullTextObject, report.halfTextObject }.Select(t => t.text));
        Typed(report);
        Click(report, "ReportPreview");
        Click(report, "PrescriptionPreview");
        Assert.Equal(new[] { data + "/report.pdf", data + "/prescription.pdf" }, App.Opened(2));
        Assert.Contains("(Repos|repos.mp4)", Pdf("report.pdf"));
        Assert.Contains("(Nettoyage) Tj T*\n(Gouttes)", Pdf("prescription.pdf"));

        // Index 1 is HALF, and finishing with it stores a refund of 30 on the consultation.
        report.discountRadioGroup.GetComponentsInChildren<RadioButton>()[1].OnPointerClick(null);
        Click(report, "Finish");
        App.Show(manager, "TruePanel");
        Assert.NotNull(Card(manager, 105));
        Assert.Null(Card(manager, 106));
        Assert.Equal(30, (double)store.Consultations[106]["paymentRefundAmount"]);

        report = Report(manager, 104);
        Assert.Equal("0€", report.priceTextObject.text);
        report.discountRadioGroup.GetComponentsInChildren<RadioButton>()[2].OnPointerClick(null);
        // Clicking FREE on a 0€ consultation leaves no radio active and the discount at FULL.
        Assert.All(report.discountRadioGroup.GetComponentsInChildren<ToggleRadioButton>(), r => Assert.False(r.activeObject.activeSelf));
        Assert.Equal("FULL", report.GetComponentInParent<CompteRenduManager>().discountValue);
    }

    [Fact]
    public void OpenCRWritesFieldsAndTickedPicturesBesideItsPages()
    {
        App.FreshStart();
        string assets = Application.streamingAssetsPath;
        CompteRenduManager crm = Typed(Report(LoggedIn(), 106));
        var roaster = crm.GetComponentInChildren<PicturesRoaster>();
        var photo = new Texture2D(3, 1);
        roaster.DisplayPicture(new Texture2D(2, 2));
        roaster.DisplayPicture(photo);
        // Ticks only the second picture, the 3x1 photo; the first stays unticked.
        roaster.GetComponentsInChildren<TakenPicture>()[1].tick.SetActive(true);
        Click(crm, "OpenCR");

        Assert.Equal(new[] { assets + "/CR.html", assets + "/Ordonnance.html" }, App.Opened(2));
        // Only ticked pictures are written, numbered from 0, so the photo becomes 0.png and
        // nothing is written as 1.png.
        Assert.Equal(photo.EncodeToPNG(), File.ReadAllBytes(assets + "/0.png"));
        Assert.False(File.Exists(assets + "/1.png"));
        // config.json holds the precision from the panel and the typed examination, in this order.
        Assert.Contains("\"motifPrecision\":\"Oreille gauche\",\"examenClinique\":\"Conduit auditif rouge\"", File.ReadAllText(assets + "/config.json"));
    }

    [Fact]
    public void GetOrdoSendsTheTemplateAndOpensThePrescription()
    {
        App.FreshStart();
        CompteRenduManager crm = Typed(Report(LoggedIn(), 106));
        crm.GetOrdo();
        Host.RunUntilIdle();
        Assert.Equal(new[] { data + "/prescription.pdf" }, App.Opened(1));
        // The date is printed with the sortable "s" format of the consultation's start date.
        Assert.Contains($"(Date : {crm.startDate:s})", Pdf("prescription.pdf"));
        Assert.Contains("(Nettoyage)", Pdf("prescription.pdf"));
    }
}
