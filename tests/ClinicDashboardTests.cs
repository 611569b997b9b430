using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using GalraVoApi;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// C1-C10: the clinic's dashboard (its tabs, the consultation columns, vets, prices, clients,
/// history and account), built on the true panel as the scene holds it, against the API stand-in.
/// </summary>
public class ClinicDashboardTests
{
    const string Clinic = "clinique@vetconsult.example";
    static readonly string[] Tabs = { "Consultations", "Tarifs", "Clients", "Historique", "Compte" };

    static GameObject Go(GameObject parent, string name, params Type[] types) =>
        Host.Child(parent, name, new[] { typeof(RectTransform) }.Concat(types).ToArray());

    static T Add<T>(GameObject parent, string name) where T : Component => Go(parent, name, typeof(T)).GetComponent<T>();

    static TMP_Text Text(GameObject parent, string name, string text = "")
    {
        TMP_Text label = Add<TextMeshProUGUI>(parent, name);
        label.text = text;
        return label;
    }

    static TMP_InputField Input(GameObject parent, string name)
    {
        TMP_InputField input = Add<TMP_InputField>(parent, name);
        input.textComponent = Text(input.gameObject, "Text");
        return input;
    }

    static GameObject Button(GameObject parent, string name, UnityEngine.Events.UnityAction click)
    {
        GameObject go = Go(parent, name, typeof(Image), typeof(Button));
        go.GetComponent<Button>().onClick.AddListener(click);
        return go;
    }

    /// <summary>Clicks the button of that name under the component.</summary>
    static void Click(Component under, string name)
    {
        Named(under, name).GetComponent<Button>().onClick.Invoke();
        Host.RunUntilIdle();
    }

    static TMP_Dropdown Dropdown(GameObject parent, string name, params string[] options)
    {
        TMP_Dropdown dropdown = Add<TMP_Dropdown>(parent, name);
        dropdown.options = options.Select(o => new TMP_Dropdown.OptionData(o)).ToList();
        return dropdown;
    }

    /// <summary>A consultation card: a prefab when parent is null.</summary>
    static RDVCard Card(GameObject parent, string name)
    {
        GameObject go = parent == null ? Host.Prefab(name, typeof(RectTransform), typeof(Image), typeof(RDVCard)) : Go(parent, name, typeof(Image), typeof(RDVCard));
        RDVCard card = go.GetComponent<RDVCard>();
        card.typeTextObject = Text(go, "Type");
        card.dateTextObject = Text(go, "Date");
        card.vetTextObject = Text(go, "Vet");
        card.clinicTextObject = Text(go, "Clinic");
        card.priceTextObject = Text(go, "Price");
        card.ownerTextObject = Text(go, "Owner");
        card.ownerPhoneTextObject = Text(go, "Phone");
        card.icon = Add<AnimalIcon>(go, "Animal");
        card.icon.name = Text(card.icon.gameObject, "Name");
        card.icon.displayer = Go(card.icon.gameObject, "Picture", typeof(RawImage), typeof(ImageDisplayer)).GetComponent<ImageDisplayer>();
        card.icon.displayer.image = card.icon.displayer.GetComponent<RawImage>();
        card.refundGameObject = Go(go, "Refund");
        card.cancelButton = Button(go, "Cancel", card.CancelAppointment);
        return card;
    }

    static void ConsultationsTab(GameObject tab)
    {
        ClinicConsultationLister lister = Add<ClinicConsultationLister>(tab, "Lister");
        lister.futureRDVTransform = Go(tab, "Scheduled").transform;
        lister.RDVrequestTransform = Go(tab, "Requests").transform;
        lister.futureRDVPrefab = Card(null, "ScheduledCard");
        GameObject card = lister.futureRDVPrefab.gameObject;
        Accordion accordion = card.AddComponent<Accordion>();
        accordion.dateTextObject = Text(card, "AccordionDate");
        accordion.descriptionTextObject = Text(card, "Description");
        accordion.plusGO = Go(card, "Plus");
        accordion.moinsGO = Go(card, "Moins");
        accordion.moinsGO.SetActive(false);
        accordion.objectsToToggle = new() { Go(card, "Details") };
        accordion.objectsToToggle[0].SetActive(false);
        Button(card, "Toggle", accordion.Toggle);
        lister.RDVrequestPrefab = Card(null, "RequestCard");
        Button(lister.RDVrequestPrefab.gameObject, "Assign", lister.RDVrequestPrefab.RequestAssignScreen);

        AssignConsultation assign = Add<AssignConsultation>(tab, "AssignConsultation");
        assign.card = Card(assign.gameObject, "Card");
        assign.hours = Dropdown(assign.gameObject, "Hours", Enumerable.Range(0, 24).Select(h => h.ToString("00")).ToArray());
        assign.minutes = Dropdown(assign.gameObject, "Minutes", "00", "15", "30", "45");
        assign.vets = Dropdown(assign.gameObject, "Vets");
        assign.calendar = Add<Paroxe.SuperCalendar.Calendar>(assign.gameObject, "Calendar");
        assign.contactNameTextObject = Text(assign.gameObject, "Contact", "Contact : {0}");
        assign.contactPhoneTextObject = Text(assign.gameObject, "ContactPhone", "Tél : {0}");
        Button(assign.gameObject, "Valider", assign.AssignConsult);
        assign.gameObject.SetActive(false);
        lister.assignConsultation = assign;
    }

    /// <summary>
    /// Logs the clinic in with the dashboard on its true panel: a menu of one button a tab, over
    /// one content a tab (the first shown).
    /// </summary>
    static InterfaceManager Dashboard(string email, string password)
    {
        InterfaceManager manager = App.Load(false, "FirstPanel");
        GameObject panel = manager.truePanel.gameObject;
        DashboardMenu menu = Add<DashboardMenu>(panel, "DashboardMenu");
        menu.dashboardContent = Go(panel, "DashboardContent").transform;
        foreach (string tab in Tabs)
        {
            GameObject button = Go(menu.gameObject, tab, typeof(Image), typeof(Button), typeof(DashboardButton));
            button.GetComponent<Button>().onClick.AddListener(button.GetComponent<DashboardButton>().Callback);
            button.GetComponent<DashboardButton>().isSelectedObject = Go(button, "Selected");
            Go(menu.dashboardContent.gameObject, tab).SetActive(tab == Tabs[0]);
        }
        ConsultationsTab(menu.dashboardContent.GetChild(0).gameObject);
        App.LogIn(manager, email, password);
        App.Show(manager, "TruePanel");
        return manager;
    }

    static Transform Named(Component under, string name) => under.GetComponentsInChildren<Transform>(true).First(t => t.name == name);

    static RDVCard[] Cards(InterfaceManager manager, string column) => Named(manager, column).GetComponentsInChildren<RDVCard>();

    static string[] Texts(Component card) => card.GetComponentsInChildren<TMP_Text>().Select(t => t.text).ToArray();

    [Fact]
    public void DashboardListsScheduledAndRequestedConsultationsAndThePollRebuildsOnlyOnAChange()
    {
        Store store = App.FreshStart();
        InterfaceManager manager = Dashboard(Clinic, "motdepasse1");

        RDVCard[] scheduled = Cards(manager, "Scheduled"), requests = Cards(manager, "Requests");
        Assert.Equal(new[] { 102, 103, 104, 105, 106 }, scheduled.Select(c => c.consultationData.id).OrderBy(i => i));
        Assert.Equal(new[] { 100, 101 }, requests.Select(c => c.consultationData.id).OrderBy(i => i));
        RDVCard card = scheduled.Single(c => c.consultationData.id == 102);
        string date = DateTime.Parse((string)store.Consultations[102]["scheduldedAt"]).ToString("f", new CultureInfo("fr-FR"));
        Assert.Equal(new[] { "Médecine générale.", date, "Sophie Laurent.", "Clinique Vétérinaire des Tilleuls.", "30€.", "Mme Martin Claire", "+33-612345678", "Mimi", date, "Médecine générale - Mimi" },
            Texts(card));
        Accordion accordion = card.GetComponent<Accordion>();
        Click(card, "Toggle");
        Assert.True(accordion.moinsGO.activeSelf && accordion.objectsToToggle[0].activeSelf && !accordion.plusGO.activeSelf);
        Click(card, "Toggle");
        Assert.False(accordion.moinsGO.activeSelf || accordion.objectsToToggle[0].activeSelf);

        Host.Frame(30);
        Host.RunUntilIdle();
        Assert.True(card != null);
        lock (store.Sync) store.Consultations[101]["canceledAt"] = Store.Date(DateTimeOffset.UtcNow);
        Host.Frame(30);
        Host.RunUntilIdle();
        Assert.True(card == null);
        Assert.Equal(new[] { 100 }, Cards(manager, "Requests").Select(c => c.consultationData.id));
        Assert.Equal(5, Cards(manager, "Scheduled").Length);

        DashboardMenu menu = manager.GetComponentInChildren<DashboardMenu>();
        Click(menu, "Clients");
        Assert.Equal(new[] { "Clients" }, menu.dashboardContent.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
        Assert.False(Named(menu, "Clients").GetComponent<Button>().interactable);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AssigningARequestSendsTheVetAndTheDayAndTimeWithTheirUtcOffsetAndMovesItToTheScheduledColumn()
    {
        Store store = App.FreshStart();
        Environment.SetEnvironmentVariable("TZ", "Europe/Paris");
        TimeZoneInfo.ClearCachedData();
        try
        {
            InterfaceManager manager = Dashboard(Clinic, "motdepasse1");
            Click(Cards(manager, "Requests").Single(c => c.consultationData.id == 100), "Assign");
            AssignConsultation assign = manager.GetComponentInChildren<AssignConsultation>();
            Assert.Equal(new[] { "Contact : Mme Martin", "Tél : +33-612345678" }, new[] { assign.contactNameTextObject.text, assign.contactPhoneTextObject.text });
            assign.vets.value = assign.vets.options.FindIndex(o => o.text == "Hugo Bernard");
            assign.calendar.DateTime = new DateTime(2027, 1, 20);
            assign.hours.value = 9;
            assign.minutes.value = 2;
            Click(assign, "Valider");

            Assert.Equal("2027-01-20T08:30:00+00:00", (string)store.Consultations[100]["scheduldedAt"]);
            Assert.Equal(4, (int)store.Consultations[100]["vet"]);
            Assert.False(assign.gameObject.activeSelf);
            Assert.Equal("Hugo Bernard.", Cards(manager, "Scheduled").Single(c => c.consultationData.id == 100).vetTextObject.text);
            Assert.Equal(new[] { 101 }, Cards(manager, "Requests").Select(c => c.consultationData.id));
            Assert.Empty(Host.Errors);
        }
        finally
        {
            Environment.SetEnvironmentVariable("TZ", null);
            TimeZoneInfo.ClearCachedData();
        }
    }

    [Fact]
    public void CancellingAScheduledConsultationAsksFirstAndClosingTheModalKeepsIt()
    {
        Store store = App.FreshStart();
        InterfaceManager manager = Dashboard(Clinic, "motdepasse1");
        Click(Cards(manager, "Scheduled").Single(c => c.consultationData.id == 103), "Cancel");
        Assert.Equal("Confirmer l'annulation de la consultation ?", manager.genericPopUp.titleTextObject.text);
        Click(manager.genericPopUp, "Cancel");
        Assert.Null(store.Consultations[103]["canceledAt"]);
        Assert.Contains(103, Cards(manager, "Scheduled").Select(c => c.consultationData.id));

        Click(Cards(manager, "Scheduled").Single(c => c.consultationData.id == 103), "Cancel");
        Click(manager.genericPopUp, "Valid");
        Assert.NotNull(store.Consultations[103]["canceledAt"]);
        Assert.DoesNotContain(103, Cards(manager, "Scheduled").Select(c => c.consultationData.id));
        Assert.False(manager.genericPopUp.gameObject.activeSelf);
        Assert.Empty(Host.Errors);
    }
}
