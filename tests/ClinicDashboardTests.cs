/*
 * Drives the clinic's dashboard end to end. Dashboard builds the tab menu and, under one content
 * object, a child for each tab that holds the components, prefabs and named buttons its scripts
 * use; it then logs a clinic in and shows the true panel. Each test starts from App.FreshStart and
 * acts through Click, which finds a button by name under a component, invokes its onClick and runs
 * the host until idle. The test then checks both what the panels show and what the Store holds.
 * Some tests edit the Store directly under its Sync lock, as a change made elsewhere, then let
 * frames pass so the dashboard's poll picks it up.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using GalraVoApi;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Scene;

/// <summary>
/// C1-C10: the clinic's dashboard (its tabs, the consultation columns, vets, prices, clients,
/// history and account), built on the true panel as the scene holds it, against the API stand-in.
/// </summary>
public class ClinicDashboardTests
{
    /// <summary>
    /// These are the two clinic logins the tests use, with passwords motdepasse1 and motdepasse2.
    /// Clinic already has consultations, vets and clients. NewClinic has no vet and only zero
    /// prices, as the first-vet and price tests expect.
    /// </summary>
    const string Clinic = "clinique@vetconsult.example", NewClinic = "nouvelle.clinique@vetconsult.example";
    /// <summary>
    /// The order matters in three ways. Dashboard pairs Tabs[i] with contents[i], the i-th child of
    /// dashboardContent is that tab's content, and Open finds that content by Array.IndexOf.
    /// Historique at index 3 is therefore what GetChild(3) reaches in the last test.
    /// </summary>
    static readonly string[] Tabs = { "Consultations", "Tarifs", "Clients", "Historique", "Compte" };

    static GameObject Button(GameObject parent, string name, UnityEngine.Events.UnityAction click)
    {
        GameObject go = Child(parent, name, typeof(Image), typeof(Button));
        go.GetComponent<Button>().onClick.AddListener(click);
        return go;
    }

    /// <summary>Clicks the button of that name under the component, and runs until its requests are done.</summary>
    static void Click(Component under, string name)
    {
        Named(under, name).GetComponent<Button>().onClick.Invoke();
        // Waits for the answers to any requests the click started, so the assertions see the
        // settled state. Checking Host.Errors here makes the test fail at the click that logged an
        // error, not at a later assertion.
        Host.RunUntilIdle();
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// The option index is the dropdown value. For the hours list built below, value 9 is option
    /// 09; for the minutes list, value 2 is 30.
    /// </summary>
    static TMP_Dropdown Dropdown(GameObject parent, string name, params string[] options)
    {
        TMP_Dropdown dropdown = Add<TMP_Dropdown>(parent, name);
        dropdown.options = options.Select(o => new TMP_Dropdown.OptionData(o)).ToList();
        return dropdown;
    }

    /// <summary>A consultation card: a prefab when parent is null.</summary>
    static RDVCard Card(GameObject parent, string name)
    {
        // With no parent the card becomes a prefab that the listers instantiate. With a parent it
        // is a live card inside that panel, as for AssignConsultation.
        GameObject go = parent == null ? Host.Prefab(name, typeof(RectTransform), typeof(Image), typeof(RDVCard)) : Child(parent, name, typeof(Image), typeof(RDVCard));
        RDVCard card = go.GetComponent<RDVCard>();
        // Each name plus TextObject names a public field of RDVCard; for example, owner gives
        // ownerTextObject. GetField with no binding flags finds only public members, so renaming
        // or hiding one of these fields makes SetValue throw on a null FieldInfo.
        foreach (string text in new[] { "type", "date", "vet", "clinic", "price", "owner", "ownerPhone" })
            typeof(RDVCard).GetField(text + "TextObject").SetValue(card, Text(go, text));
        card.icon = App.Icon(Add<AnimalIcon>(go, "Animal"));
        card.refundGameObject = Child(go, "Refund");
        // Cancel, Report and Prescription are the names the tests click on a card; only Cancel's
        // GameObject is kept, as cancelButton.
        card.cancelButton = Button(go, "Cancel", card.CancelAppointment);
        Button(go, "Report", card.OpenCR);
        Button(go, "Prescription", card.OpenOrdonnance);
        return card;
    }

    static void ConsultationsTab(GameObject tab)
    {
        ClinicConsultationLister lister = Add<ClinicConsultationLister>(tab, "Lister");
        lister.futureRDVTransform = Child(tab, "Scheduled").transform;
        lister.RDVrequestTransform = Child(tab, "Requests").transform;
        lister.futureRDVPrefab = Card(null, "ScheduledCard");
        // The accordion sits only on the scheduled-card prefab. Only Scheduled cards therefore
        // have the Toggle button and the extra date and description texts that the first test
        // counts.
        GameObject card = lister.futureRDVPrefab.gameObject;
        Accordion accordion = card.AddComponent<Accordion>();
        accordion.dateTextObject = Text(card, "AccordionDate");
        accordion.descriptionTextObject = Text(card, "Description");
        accordion.plusGO = Child(card, "Plus");
        accordion.moinsGO = Child(card, "Moins");
        // Plus shown, with Moins and Details hidden, is the closed state that the first test
        // toggles open and then closed again.
        accordion.moinsGO.SetActive(false);
        accordion.objectsToToggle = new() { Child(card, "Details") };
        accordion.objectsToToggle[0].SetActive(false);
        Button(card, "Toggle", accordion.Toggle);
        // Only request cards get Assign, which opens the AssignConsultation panel for that card.
        lister.RDVrequestPrefab = Card(null, "RequestCard");
        Button(lister.RDVrequestPrefab.gameObject, "Assign", lister.RDVrequestPrefab.RequestAssignScreen);

        AssignConsultation assign = Add<AssignConsultation>(tab, "AssignConsultation");
        assign.card = Card(assign.gameObject, "Card");
        assign.hours = Dropdown(assign.gameObject, "Hours", Enumerable.Range(0, 24).Select(h => h.ToString("00")).ToArray());
        assign.minutes = Dropdown(assign.gameObject, "Minutes", "00", "15", "30", "45");
        // Left empty here; the assign test expects it to list Hugo Bernard once a request is
        // opened.
        assign.vets = Dropdown(assign.gameObject, "Vets");
        assign.calendar = Add<Paroxe.SuperCalendar.Calendar>(assign.gameObject, "Calendar");
        // Once a request is opened, the assign test expects these to read Contact : Mme Martin and
        // Tél : +33-612345678.
        assign.contactNameTextObject = Text(assign.gameObject, "Contact", "Contact : {0}");
        assign.contactPhoneTextObject = Text(assign.gameObject, "ContactPhone", "Tél : {0}");
        Button(assign.gameObject, "Valider", assign.AssignConsult);
        assign.gameObject.SetActive(false);
        lister.assignConsultation = assign;
    }

    static ConfirmPassword Confirm(GameObject parent)
    {
        // The Tarifs and Compte tabs each get their own hidden confirmation; the tests click its
        // Confirmer button after filling pw1 and pw2.
        ConfirmPassword confirm = Add<ConfirmPassword>(parent, "ConfirmPassword");
        confirm.pw1 = Input(confirm.gameObject, "Password");
        confirm.pw2 = Input(confirm.gameObject, "Repeat");
        Button(confirm.gameObject, "Confirmer", confirm.Confirm);
        confirm.gameObject.SetActive(false);
        return confirm;
    }

    static void TarifsTab(GameObject tab)
    {
        EditTarifs tarifs = Add<EditTarifs>(tab, "EditTarifs");
        tarifs.modulesDictionary = new();
        // One module per consultation type, keyed by that type's API price field from
        // Store.PriceFields. For example, priceConsultation is the key the price test uses to
        // reach an input.
        foreach (ConsultationType.TYPE type in Enum.GetValues<ConsultationType.TYPE>())
        {
            TarifModule module = Add<TarifModule>(tarifs.gameObject, type.ToString());
            module.consultType = type;
            module.inputfield = Input(module.gameObject, "Input");
            tarifs.modulesDictionary[Store.PriceFields[type.ToString()]] = module;
        }
        tarifs.passwordConfirm = Confirm(tab);
        Button(tab, "Enregistrer", tarifs.UpdateTarifs);
        CheckTarifs check = Add<CheckTarifs>(tab, "CheckTarifs");
        // Warning is the object the price test expects to be shown while every price is zero.
        check.tarifsWarning = Child(check.gameObject, "Warning");
    }

    static void ClientsTab(GameObject tab)
    {
        ClientsManager clients = Add<ClientsManager>(tab, "ClientsManager");
        clients.fields["lastname"] = Input(tab, "lastname");
        clients.fields["phone"] = Input(tab, "phone");
        clients.listTransform = Child(tab, "Rows").transform;
        // In this RowContact prefab, Chien and Chat are the two icons; the client test reads a row
        // as a dog when only Chien is active.
        GameObject row = Host.Prefab("RowContact", typeof(RectTransform), typeof(RowContact));
        RowContact contact = clients.rowContactPrefab = row.GetComponent<RowContact>();
        contact.nomTextObject = Text(row, "Nom");
        contact.telTextObject = Text(row, "Tel");
        contact.animalTextObject = Text(row, "Animal");
        contact.chien = Child(row, "Chien");
        contact.chat = Child(row, "Chat");
        Button(tab, "Filtrer", clients.Filter);
    }

    static void HistoryTab(GameObject tab)
    {
        HistoriqueInformations history = Add<HistoriqueInformations>(tab, "Historique");
        // rdvPrefab and rdvListTransform are non-public instance fields, so they are set by
        // reflection with these flags; renaming either leaves GetField null and the test throws
        // here.
        foreach (var (field, value) in new (string, object)[] { ("rdvPrefab", Card(null, "HistoryCard")), ("rdvListTransform", Child(tab, "Cards").transform) })
            typeof(HistoriqueInformations).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(history, value);
        FilterModule filter = history.filterModule = Add<FilterModule>(tab, "FilterModule");
        filter.from = Add<Paroxe.SuperCalendar.Calendar>(tab, "From");
        filter.to = Add<Paroxe.SuperCalendar.Calendar>(tab, "To");
        // The history test expects filter.selectInstances to list the clinic's three vets, built
        // from the VetoSelect prefab below.
        filter.selectListTransform = Child(tab, "Vets").transform;
        GameObject select = Host.Prefab("VetoSelect", typeof(RectTransform), typeof(Image), typeof(VetoSelect));
        filter.selectPrefab = select.GetComponent<VetoSelect>();
        filter.selectPrefab.vetName = Text(select, "Name");
        filter.selectPrefab.displayer = App.Displayer(select);
        filter.selectPrefab.tick = Child(select, "Tick");
        // Clients and Historique both have a Filtrer button; Click searches under the tab passed
        // to it, so each tab finds its own.
        Button(tab, "Filtrer", history.Refresh);
    }

    static void AccountTab(GameObject tab)
    {
        EditClinic edit = Add<EditClinic>(tab, "EditClinic");
        // The fields are keyed by their API names; the account test reads name, phone and email
        // from them and writes name and phone.
        foreach (string field in new[] { "name", "phone", "address_1", "city", "email" })
            edit.inputsKeys[field] = Input(edit.gameObject, field);
        edit.passwordConfirm = Confirm(tab);
        EditPassword password = edit.passwordEdit = Add<EditPassword>(tab, "EditPassword");
        password.oldPw = Input(password.gameObject, "Old");
        password.newPw1 = Input(password.gameObject, "New");
        password.newPw2 = Input(password.gameObject, "Repeat");
        Button(password.gameObject, "Valider", password.Confirm);
        password.gameObject.SetActive(false);
        // Enregistrer only starts the save. The account test expects it to open the password
        // confirmation, and the request goes out after Confirmer.
        Button(tab, "Enregistrer", edit.PrepareRequest);
        Button(tab, "MotDePasse", edit.EditPassword);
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
        menu.dashboardContent = Child(panel, "DashboardContent").transform;
        Action<GameObject>[] contents = { ConsultationsTab, TarifsTab, ClientsTab, HistoryTab, AccountTab };
        for (int i = 0; i < Tabs.Length; i++)
        {
            DashboardButton button = Add<DashboardButton>(menu.gameObject, Tabs[i]);
            // The tab's Button is named after the tab, so Click(menu, tab) reaches it and runs
            // DashboardButton.Callback.
            button.gameObject.AddComponent<Button>().onClick.AddListener(button.Callback);
            button.isSelectedObject = Child(button.gameObject, "Selected");
            contents[i](Child(menu.dashboardContent.gameObject, Tabs[i]));
            // Child just added the i-th child of dashboardContent, so GetChild(i) is this tab's
            // content; only the first, Consultations, starts visible.
            menu.dashboardContent.GetChild(i).gameObject.SetActive(i == 0);
        }
        // Logs in only after every tab is wired, then shows the true panel.
        App.LogIn(manager, email, password);
        App.Show(manager, "TruePanel");
        return manager;
    }

    /// <summary>
    /// The true argument includes inactive objects, such as hidden panels, and the component's own
    /// transform. First throws when no object has that name and otherwise takes the first in
    /// hierarchy order, so pass the narrowest component that holds the button.
    /// </summary>
    static Transform Named(Component under, string name) => under.GetComponentsInChildren<Transform>(true).First(t => t.name == name);

    /// <summary>Starts afresh, logs the clinic in with the dashboard and clicks that tab of its menu.</summary>
    static (Store, InterfaceManager, Transform) Open(string tab, string email = Clinic, string password = "motdepasse1")
    {
        Store store = App.FreshStart();
        InterfaceManager manager = Dashboard(email, password);
        DashboardMenu menu = manager.GetComponentInChildren<DashboardMenu>();
        Click(menu, tab);
        return (store, manager, menu.dashboardContent.GetChild(Array.IndexOf(Tabs, tab)));
    }

    /// <summary>
    /// GetComponentsInChildren without true leaves out inactive cards, while the column itself is
    /// found by Named whether it is active or not.
    /// </summary>
    static RDVCard[] Cards(InterfaceManager manager, string column) => Named(manager, column).GetComponentsInChildren<RDVCard>();

    /// <summary>
    /// The ids are sorted, so the assertions don't depend on the order in which the lister places
    /// the cards.
    /// </summary>
    static int[] Ids(InterfaceManager manager, string column) => Cards(manager, column).Select(c => c.consultationData.id).OrderBy(i => i).ToArray();

    /// <summary>
    /// Single throws unless exactly one shown card in the column has that id.
    /// </summary>
    static RDVCard CardOf(InterfaceManager manager, string column, int id) => Cards(manager, column).Single(c => c.consultationData.id == id);

    /// <summary>
    /// Returns only the active texts, in hierarchy order, so a card's list follows the order in
    /// which Card and ConsultationsTab created them.
    /// </summary>
    static string[] Texts(Component card) => card.GetComponentsInChildren<TMP_Text>().Select(t => t.text).ToArray();

    [Fact]
    public void DashboardColumnsCardsAndTabsAndThePollRebuildsOnlyOnAChange()
    {
        Store store = App.FreshStart();
        InterfaceManager manager = Dashboard(Clinic, "motdepasse1");

        // In the seeded store, 102 to 106 are scheduled and 100 and 101 are requests for this
        // clinic.
        Assert.Equal(new[] { 102, 103, 104, 105, 106 }, Ids(manager, "Scheduled"));
        Assert.Equal(new[] { 100, 101 }, Ids(manager, "Requests"));
        RDVCard card = CardOf(manager, "Scheduled", 102);
        // The card is expected to show scheduldedAt (the store's key, spelled as is) in the fr-FR
        // full-date, short-time pattern. The same text appears twice: once on the card and once in
        // the accordion.
        string date = DateTime.Parse((string)store.Consultations[102]["scheduldedAt"]).ToString("f", new CultureInfo("fr-FR"));
        Assert.Equal(new[] { "Médecine générale.", date, "Sophie Laurent.", "Clinique Vétérinaire des Tilleuls.", "30€.", "Mme Martin Claire", "+33-612345678", "Mimi", date, "Médecine générale - Mimi" },
            Texts(card));
        Accordion accordion = card.GetComponent<Accordion>();
        Click(card, "Toggle");
        Assert.True(accordion.moinsGO.activeSelf && accordion.objectsToToggle[0].activeSelf && !accordion.plusGO.activeSelf);
        Click(card, "Toggle");
        Assert.False(accordion.moinsGO.activeSelf || accordion.objectsToToggle[0].activeSelf);

        // After thirty frames with no change, card still compares unequal to null. Under
        // UnityEngine.Object's destroyed-object comparison, that means the poll kept the old
        // cards.
        Host.Frame(30);
        Host.RunUntilIdle();
        Assert.True(card != null);
        // A cancellation made behind the dashboard's back, under the store's Sync lock, which only
        // the poll can bring in.
        lock (store.Sync) store.Consultations[101]["canceledAt"] = Store.Date(DateTimeOffset.UtcNow);
        Host.Frame(30);
        Host.RunUntilIdle();
        // Even card 102, whose consultation did not change, is now destroyed, so a changed poll
        // rebuilds the columns. 101 has left Requests, and Scheduled keeps its five.
        Assert.True(card == null);
        Assert.Equal(new[] { 100 }, Ids(manager, "Requests"));
        Assert.Equal(5, Ids(manager, "Scheduled").Length);

        DashboardMenu menu = manager.GetComponentInChildren<DashboardMenu>();
        Click(menu, "Clients");
        // Showing a tab hides the other contents and disables that tab's own button.
        Assert.Equal(new[] { "Clients" }, menu.dashboardContent.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
        Assert.False(Named(menu, "Clients").GetComponent<Button>().interactable);
    }

    [Fact]
    public void AssigningARequestSendsVetDayAndTimeWithItsUtcOffsetAndMovesItToTheScheduledColumn()
    {
        Store store = App.FreshStart();
        // Pins the local zone to Paris for this test. ClearCachedData drops the cached local zone
        // so the change applies, and the finally block undoes both for the other tests.
        Environment.SetEnvironmentVariable("TZ", "Europe/Paris");
        TimeZoneInfo.ClearCachedData();
        try
        {
            InterfaceManager manager = Dashboard(Clinic, "motdepasse1");
            Click(CardOf(manager, "Requests", 100), "Assign");
            AssignConsultation assign = manager.GetComponentInChildren<AssignConsultation>();
            Assert.Equal(new[] { "Contact : Mme Martin", "Tél : +33-612345678" }, new[] { assign.contactNameTextObject.text, assign.contactPhoneTextObject.text });
            assign.vets.value = assign.vets.options.FindIndex(o => o.text == "Hugo Bernard");
            // Worked case: 20 January 2027 with hours value 9 and minutes value 2 is 09:30 in
            // Paris. Paris is UTC+1 in winter, so the store gets 2027-01-20T08:30:00+00:00, with
            // vet 4.
            assign.calendar.DateTime = new DateTime(2027, 1, 20);
            assign.hours.value = 9;
            assign.minutes.value = 2;
            Click(assign, "Valider");

            Assert.Equal("2027-01-20T08:30:00+00:00", (string)store.Consultations[100]["scheduldedAt"]);
            Assert.Equal(4, (int)store.Consultations[100]["vet"]);
            Assert.False(assign.gameObject.activeSelf);
            Assert.Equal("Hugo Bernard.", CardOf(manager, "Scheduled", 100).vetTextObject.text);
            Assert.Equal(new[] { 101 }, Ids(manager, "Requests"));
            Click(CardOf(manager, "Requests", 101), "Assign");
            // Opening another request refills the contact from that request.
            Assert.Equal("Contact : Mr Leroy", assign.contactNameTextObject.text);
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
        Click(CardOf(manager, "Scheduled", 103), "Cancel");
        // Cancel on the card only asks. The popup's Cancel button then dismisses the question, and
        // the store keeps canceledAt null.
        Assert.Equal("Confirmer l'annulation de la consultation ?", manager.genericPopUp.titleTextObject.text);
        Click(manager.genericPopUp, "Cancel");
        Assert.Null(store.Consultations[103]["canceledAt"]);
        Assert.Contains(103, Ids(manager, "Scheduled"));

        Click(CardOf(manager, "Scheduled", 103), "Cancel");
        // Valid is what sends the cancellation: canceledAt is set, the card leaves Scheduled and
        // the popup closes.
        Click(manager.genericPopUp, "Valid");
        Assert.NotNull(store.Consultations[103]["canceledAt"]);
        Assert.DoesNotContain(103, Ids(manager, "Scheduled"));
        Assert.False(manager.genericPopUp.gameObject.activeSelf);
    }

    [Fact]
    public void AVetAddedFromTheFirstVetPopUpIsInTheClinicsListBeforeSuccessFires()
    {
        Store store = App.FreshStart();
        // NewClinic has no vet, so after its login VetPopUp is found among the active objects,
        // without the true argument.
        InterfaceManager manager = App.LoggedIn(false, NewClinic, "motdepasse2");
        VetPopUp popUp = manager.GetComponentInChildren<VetPopUp>();
        string[] vets = null;
        // Records the vet list at the moment success fires, which proves the new vet is already in
        // ClinicManager's list when the listeners run.
        popUp.addForm.success.AddListener(() => vets = ClinicManager.Instance.GetVets().Select(v => v.GetFormattedName()).ToArray());
        foreach (var (field, value) in new[] { ("firstname", "Léa"), ("lastname", "Moreau"), ("councilNumber", "44-5678") })
            popUp.addForm.inputsKeys[field].text = value;
        Click(popUp.addForm, "Submit");

        Assert.Equal(new[] { "Dr. Léa Moreau" }, vets);
        Assert.False(popUp.gameObject.activeSelf);
        // The vet is stored under clinic 2, with the council number as typed.
        Assert.Equal("44-5678", (string)store.Vets[store.VetsOf(2).Single()]["councilNumber"]);
    }

    [Fact]
    public void EditingAVetFillsTheFormFromItAndSendsOnlyTheChangedFields()
    {
        Store store = App.FreshStart();
        InterfaceManager manager = App.LoggedIn(false, Clinic, "motdepasse1");
        // The true argument is needed here because, for a clinic that already has vets, the popup
        // is not active after login.
        VetPopUp popUp = manager.GetComponentInChildren<VetPopUp>(true);
        string[] fields = { "firstname", "lastname", "councilNumber" };

        popUp.Activate(ClinicManager.Instance.GetVets().Single(v => v.id == 4), false);
        Assert.Equal(new[] { "Hugo", "Bernard", "75-20345" }, fields.Select(f => popUp.editForm.inputsKeys[f].text));
        // The stored first name changes while the form still shows Hugo, and only lastname is
        // edited. After Submit the store still holds Hugues, so the unchanged first name was not
        // sent.
        lock (store.Sync) store.Vets[4]["firstname"] = "Hugues";
        popUp.editForm.inputsKeys["lastname"].text = "Bernard-Roux";
        Click(popUp.editForm, "Submit");
        Assert.Equal(new[] { "Hugues", "Bernard-Roux", "75-20345" }, fields.Select(f => (string)store.Vets[4][f]));
        Assert.False(popUp.gameObject.activeSelf);

        // Reopening fills the form from the vet as the store now holds it; changing only the first
        // name then sends just that field.
        popUp.Activate(ClinicManager.Instance.GetVets().Single(v => v.id == 4), false);
        Assert.Equal(new[] { "Hugues", "Bernard-Roux", "75-20345" }, fields.Select(f => popUp.editForm.inputsKeys[f].text));
        popUp.editForm.inputsKeys["firstname"].text = "Hugo";
        Click(popUp.editForm, "Submit");
        Assert.Equal("Hugo", (string)store.Vets[4]["firstname"]);
    }

    [Fact]
    public void EditingTheClinicWaitsForTheConfirmedPasswordThatTheServerChecks()
    {
        var (store, manager, tab) = Open("Compte");
        EditClinic edit = tab.GetComponentInChildren<EditClinic>();
        ConfirmPassword confirm = edit.passwordConfirm;
        // The form shows phone 145678900 while the store keeps +33-145678900. After saving
        // 145678901 the store holds +33-145678901, so the prefix is dropped for display and added
        // back for the request.
        Assert.Equal(new[] { "Clinique Vétérinaire des Tilleuls", "145678900", Clinic }, new[] { "name", "phone", "email" }.Select(f => edit.inputsKeys[f].text));
        edit.inputsKeys["name"].text = "Clinique des Tilleuls";
        edit.inputsKeys["phone"].text = "145678901";
        Click(tab, "Enregistrer");
        Assert.True(confirm.gameObject.activeSelf);
        (confirm.pw1.text, confirm.pw2.text) = ("motdepasse1", "autre");
        Click(confirm, "Confirmer");
        // Different passwords are caught before any request and shown with this popup title.
        Assert.Equal("Les mots de passe ne sont pas identiques", manager.genericPopUp.titleTextObject.text);
        confirm.pw1.text = confirm.pw2.text = "faux";
        Click(confirm, "Confirmer");
        // A wrong password reaches the server, whose refusal appears in the error panel with its
        // JSON quotes, and nothing is saved.
        Assert.Equal("\"Mot de passe incorrect\"", manager.errorPanel.errorMessage.text);
        Assert.Equal("+33-145678900", (string)store.Clinics[1]["phone"]);

        Click(tab, "Enregistrer");
        confirm.pw1.text = confirm.pw2.text = "motdepasse1";
        Click(confirm, "Confirmer");
        // With the right password the fields are saved, the cached clinic name follows, and a
        // confirmation popup is shown.
        Assert.Equal(new[] { "Clinique des Tilleuls", "+33-145678901" }, new[] { "name", "phone" }.Select(f => (string)store.Clinics[1][f]));
        Assert.Equal("Clinique des Tilleuls", ClinicManager.Instance.GetClinicName());
        Assert.True(manager.genericPopUp.gameObject.activeSelf);
        Assert.Equal("Vos modifications ont bien été enregistrées.", manager.genericPopUp.titleTextObject.text);

        // A third save, with only the name changed back, shows the edit can be repeated and
        // restores the seeded name.
        edit.inputsKeys["name"].text = "Clinique Vétérinaire des Tilleuls";
        Click(tab, "Enregistrer");
        confirm.pw1.text = confirm.pw2.text = "motdepasse1";
        Click(confirm, "Confirmer");
        Assert.Equal("Clinique Vétérinaire des Tilleuls", (string)store.Clinics[1]["name"]);
    }

    [Fact]
    public void ChangingThePasswordChecksTheRepeatAndTheOldOneAndTheNewOneLogsIn()
    {
        var (store, manager, tab) = Open("Compte");
        Click(tab, "MotDePasse");
        EditPassword panel = tab.GetComponentInChildren<EditPassword>();
        (panel.oldPw.text, panel.newPw1.text, panel.newPw2.text) = ("motdepasse1", "nouveau1", "nouveau2");
        Click(panel, "Valider");
        // A repeat that differs from the new password stops at a popup.
        Assert.Equal("Les mots de passe ne sont pas identiques", manager.genericPopUp.titleTextObject.text);
        (panel.oldPw.text, panel.newPw2.text) = ("faux", "nouveau1");
        Click(panel, "Valider");
        // The server refuses a wrong old password; the panel stays open and the stored password is
        // unchanged.
        Assert.Equal("\"Ancien mot de passe incorrect\"", manager.errorPanel.errorMessage.text);
        Assert.True(panel.gameObject.activeSelf);
        Assert.Equal("motdepasse1", (string)store.Users[1]["password"]);

        panel.oldPw.text = "motdepasse1";
        Click(panel, "Valider");
        Assert.False(panel.gameObject.activeSelf);
        // Logging out and back in with nouveau1 checks that the new password was stored.
        ClinicManager.Instance.LogOut(null);
        Host.RunUntilIdle();
        App.LoggedIn(false, Clinic, "nouveau1");
    }

    [Fact]
    public void PricesShowWithTaxAreSentWithoutAndTheWarningShowsWhileAllAreZero()
    {
        var (store, manager, tab) = Open("Tarifs", NewClinic, "motdepasse2");
        EditTarifs tarifs = tab.GetComponentInChildren<EditTarifs>();
        GameObject warning = tab.GetComponentInChildren<CheckTarifs>().tarifsWarning;
        // Every price of NewClinic is zero at first, so the warning is shown.
        Assert.True(warning.activeSelf);
        // A value that is not a number stops at a popup and never opens the password confirmation.
        tarifs.modulesDictionary["priceConsultation"].inputfield.text = "abc";
        Click(tab, "Enregistrer");
        Assert.Equal("Valeur non valide", manager.genericPopUp.titleTextObject.text);
        Assert.False(tarifs.passwordConfirm.gameObject.activeSelf);

        tarifs.modulesDictionary["priceConsultation"].inputfield.text = "60";
        tarifs.modulesDictionary["pricePrevention"].inputfield.text = "12,50";
        Click(tab, "Enregistrer");
        tarifs.passwordConfirm.pw1.text = tarifs.passwordConfirm.pw2.text = "motdepasse2";
        Click(tarifs.passwordConfirm, "Confirmer");
        // Worked case: prices are entered with tax and stored without it. 60 / 1.2 = 50, and 12,50
        // (the comma is accepted) / 1.2 = 10.4166, rounded to 10.42; the untouched types stay 0.
        Assert.Equal(new[] { 50, 0, 10.42, 0 }, Store.PriceFields.Values.Select(f => (double)store.Clinics[2][f]));
        // The inputs then show the prices with tax again, using a dot decimal.
        Assert.Equal(new[] { "60", "0", "12.5", "0" }, Store.PriceFields.Values.Select(f => tarifs.modulesDictionary[f].inputfield.text));
        Assert.False(warning.activeSelf);
    }

    [Fact]
    public void ClientsShowOneRowPerAnimalWithItsIconAndAFilterKeepsTheMatchingOnes()
    {
        var (_, _, tab) = Open("Clients");
        // Each row becomes its texts plus chien when only the Chien icon is active, or chat
        // otherwise; rows are joined in hierarchy order.
        string Rows() => string.Join(" | ", tab.GetComponentsInChildren<RowContact>().Select(r => string.Join(" ", Texts(r).Append(r.chien.activeSelf && !r.chat.activeSelf ? "chien" : "chat"))));
        // There is one row per animal, so the Martin contact, who owns Rex and Mimi, appears
        // twice.
        Assert.Equal("Mme Martin Claire +33-612345678 Rex chien | Mme Martin Claire +33-612345678 Mimi chat | Mr Leroy Marc +33-698765432 Max chien", Rows());
        tab.GetComponentInChildren<ClientsManager>().fields["lastname"].text = "Leroy";
        Click(tab, "Filtrer");
        Assert.Equal("Mr Leroy Marc +33-698765432 Max chien", Rows());
    }

    [Fact]
    public void HistoryShowsWhatFinishedBetweenTheTwoDaysForThePickedVetsOrAll()
    {
        var (store, _, tab) = Open("Historique");
        FilterModule filter = tab.GetComponentInChildren<FilterModule>();
        DateTime Day(int id) => DateTime.Parse((string)store.Consultations[id]["finishedAt"]).Date;
        RDVCard[] Shown() => Named(tab, "Cards").GetComponentsInChildren<RDVCard>().OrderBy(c => c.consultationData.id).ToArray();
        Assert.Equal(new[] { "Dr. Sophie Laurent", "Dr. Hugo Bernard", "Dr. Inès Petit" }, filter.selectInstances.Select(s => s.vetName.text));

        (filter.from.DateTime, filter.to.DateTime) = (Day(107), Day(108));
        // From the finishedAt day of 107 to that of 108, with no vet picked, both are shown, so no
        // pick means all vets.
        Click(tab, "Filtrer");
        Assert.Equal(new[] { 107, 108 }, Shown().Select(c => c.consultationData.id));
        // Clicking the third select picks that vet and shows its tick; the filter then keeps only
        // 108.
        filter.selectInstances[2].OnPointerClick(null);
        Click(tab, "Filtrer");
        RDVCard card = Shown().Single();
        Assert.Equal(108, card.consultationData.id);
        // Card 108 shows its price and its refund object.
        Assert.Equal("12€.", card.priceTextObject.text);
        Assert.True(card.refundGameObject.activeSelf && filter.selectInstances[2].tick.activeSelf);
    }

    [Fact]
    public void AFinishedCardInTheHistoryOpensItsPapersAndAnUnfinishedOneShowsTheServersError()
    {
        App.FreshStart();
        InterfaceManager manager = Dashboard(Clinic, "motdepasse1");
        // Report on a scheduled, unfinished consultation gets the server's refusal in the error
        // panel.
        Click(CardOf(manager, "Scheduled", 106), "Report");
        Assert.Equal("\"La consultation n'est pas terminée\"", manager.errorPanel.errorMessage.text);

        DashboardMenu menu = manager.GetComponentInChildren<DashboardMenu>();
        Click(menu, "Historique");
        Transform tab = menu.dashboardContent.GetChild(3);
        FilterModule filter = tab.GetComponentInChildren<FilterModule>();
        (filter.from.DateTime, filter.to.DateTime) = (DateTime.Today.AddDays(-10), DateTime.Today);
        Click(tab, "Filtrer");
        // Over the last ten days, the first card in Cards is expected to be 107, as the file names
        // below show.
        RDVCard card = Named(tab, "Cards").GetComponentInChildren<RDVCard>();
        Click(card, "Report");
        Click(card, "Prescription");
        string data = Application.persistentDataPath;
        // The two documents opened, saved under persistentDataPath and named with GV-000107.
        string[] opened = App.Opened(2);
        Assert.Equal(new[] { data + "/Compte-rendu GV-000107.pdf", data + "/Ordonnance GV-000107.pdf" }, opened);
        // The prescription file is read as Latin-1 to find the treatment text.
        Assert.Contains("(Repos strict 10 jours)", System.IO.File.ReadAllText(opened[1], System.Text.Encoding.Latin1));
    }
}
