/*
 * Exercises the owner app's screens. Each test builds its panels, listers and prefabs in code,
 * logs in as an owner through App.LoggedIn, shows the panel through the InterfaceManager, and then
 * checks what the screens display and what reaches the store. The tests cover the animal list and
 * its selection, the booking flow with a free type and a paid type whose first payment fails, the
 * upcoming list with cancellation, the history lists, the edit-details form, and loading a gallery
 * picture. Store rows are read directly, and for the payment case they are polled under
 * store.Sync.
 */
using System.IO;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Scene;

/// <summary>
/// O1-O6: the owner app's screens, built as the scene holds them, after an owner login against
/// the API stand-in on loopback.
/// </summary>
public class OwnerTests
{
    const string Owner = "proprietaire@vetconsult.example", OneAnimal = "un.animal@vetconsult.example",
        Clinic = " <b>Votre clinique :</b> Clinique Vétérinaire des Tilleuls. <b>Tarif :</b> ";

    /// <summary>
    /// The selection mark starts hidden; selecting an icon is what shows it.
    /// </summary>
    static GameObject Mark(GameObject parent)
    {
        var mark = Child(parent, "Selected", typeof(Image));
        mark.SetActive(false);
        return mark;
    }

    /// <summary>
    /// Every panel gets a RectTransform, an Image and a CustomPanel before the extra component
    /// types passed in.
    /// </summary>
    static CustomPanel Panel(string name, params System.Type[] types) =>
        Host.Prefab(name, new[] { typeof(RectTransform), typeof(Image), typeof(CustomPanel) }.Concat(types).ToArray()).GetComponent<CustomPanel>();

    /// <summary>An animal's icon: its name, its picture, its selection mark; a click selects it.</summary>
    static AnimalIcon AnimalIcon(GameObject go)
    {
        var icon = App.Icon(go.GetComponent<AnimalIcon>());
        icon.selectObject = Mark(go);
        // The click is wired here so that invoking the button's onClick selects the icon, as Pick
        // and the animals test do.
        go.GetComponent<Button>().onClick.AddListener(icon.OnSelected);
        return icon;
    }

    static AnimalsLister Lister(GameObject parent)
    {
        var lister = Add<AnimalsLister>(parent, "Animals");
        lister.prefab = AnimalIcon(Host.Prefab("AnimalIcon", typeof(RectTransform), typeof(Button), typeof(AnimalIcon)));
        // Starts with no listeners; SchedulePanel adds UpdateView to it.
        lister.selectCallback = new UnityEngine.Events.UnityEvent();
        return lister;
    }

    /// <summary>
    /// Logs in, opens the panel and then lets App.Show complete the switch to it by name; the
    /// default credentials are the two-animal owner's.
    /// </summary>
    static InterfaceManager Open(CustomPanel panel, string email = Owner, string password = "motdepasse3")
    {
        var manager = App.LoggedIn(true, email, password);
        manager.ShowScreen(panel);
        App.Show(manager, panel.name);
        return manager;
    }

    static AnimalIcon[] Icons(InterfaceManager manager) => manager.panelsTransform.GetComponentsInChildren<AnimalIcon>();

    /// <summary>
    /// Reads the texture the icon's displayer shows, whether that is a downloaded photo or a
    /// default picture.
    /// </summary>
    static Texture Picture(AnimalIcon icon) => icon.displayer.image.texture;

    [Fact]
    public void AnimalsShowNameAndSessionPhotoOrDefaultPictureAndALoneOneIsSelected()
    {
        App.FreshStart();
        var manager = App.LoggedIn(true, Owner, "motdepasse3");
        var animals = Panel("Animals");
        Lister(animals.gameObject);
        // Rex's photo comes inline with the owner's animals; the consultations polled at login fetched it by id and wrote it.
        manager.ShowScreen(animals);
        AnimalIcon[] icons = Icons(manager);
        Assert.Equal(new[] { "Rex", "Mimi" }, icons.Select(i => i.name.text));
        // The first animal shows a 2x2 photo written as 20.png, while the second falls back to the
        // picture named defaultCat.
        Assert.Equal((2, 2), (Picture(icons[0]).width, Picture(icons[0]).height));
        Assert.Equal("defaultCat", Picture(icons[1]).name);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "20.png")));
        icons[1].GetComponent<Button>().onClick.Invoke();
        // Clicking the second icon shows its mark, hides the first one's, and makes it the
        // lister's current animal.
        Assert.Equal(new[] { false, true }, icons.Select(i => i.selectObject.activeSelf));
        Assert.Equal("Mimi", manager.GetComponentInChildren<AnimalsLister>().GetCurrentAnimal().name);

        App.FreshStart();
        manager = App.LoggedIn(true, OneAnimal, "motdepasse4");
        manager.ShowScreen(animals);
        // An owner with a single animal gets it selected without a click, with the defaultDog
        // picture.
        Assert.True(Icons(manager).Single().selectObject.activeSelf);
        Assert.Equal("defaultDog", Picture(Icons(manager)[0]).name);
        Assert.Equal("Max", manager.GetComponentInChildren<AnimalsLister>().GetCurrentAnimal().name);
        App.Show(manager, "Animals");
    }

    /// <summary>
    /// Returns the texts in the order Animal, Type, Clinic, Price, which matches the deconstruction
    /// targets of both ConfirmRendezVous and ScheduleConsultation.
    /// </summary>
    static (TMP_Text, TMP_Text, TMP_Text, TMP_Text) Summary(GameObject p) => (Text(p, "Animal"), Text(p, "Type"), Text(p, "Clinic"), Text(p, "Price"));

    /// <summary>The last booking step (or the urgency warning before it).</summary>
    static CustomPanel ConfirmPanel(string name, CustomPanel ok)
    {
        var panel = Panel(name, typeof(ConfirmRendezVous), typeof(GalraVoPayment));
        var confirm = panel.GetComponent<ConfirmRendezVous>();
        (confirm.animalTextObject, confirm.consultationTypeTextObject, confirm.clinicTextObject, confirm.priceTextObject) = Summary(panel.gameObject);
        // The submit button's label is the confirm screen's button text, which reads "Envoyer ma
        // demande de rendez-vous" for a free type and "Procéder au paiement" for a paid one in the
        // booking test.
        confirm.button = Button(panel.gameObject, "Submit", "", confirm.SubmitConsultation).GetComponentInChildren<TMP_Text>();
        confirm.consultOKPanel = ok;
        return panel;
    }

    static CustomPanel SchedulePanel()
    {
        var panel = Panel("Schedule", typeof(ScheduleConsultation));
        var schedule = panel.GetComponent<ScheduleConsultation>();
        schedule.animalsLister = Lister(panel.gameObject);
        // Both listers call UpdateView on selection, so the summary and the Next button follow
        // every change of animal or type.
        schedule.animalsLister.selectCallback.AddListener(schedule.UpdateView);
        schedule.typeLister = Add<RDVTypeLister>(panel.gameObject, "Types");
        schedule.typeLister.selectCallback = new UnityEngine.Events.UnityEvent();
        schedule.typeLister.selectCallback.AddListener(schedule.UpdateView);
        foreach (string type in new[] { "CONSLT", "POSTOP", "PREVNT", "URGNCY" })
        {
            var icon = Child(schedule.typeLister.gameObject, type, typeof(Button), typeof(Icon)).GetComponent<Icon>();
            icon.Value = type;
            // The type icons get no click handler here, which is why Pick selects a type through
            // the lister.
            icon.selectObject = Mark(icon.gameObject);
        }
        (schedule.animalTextObject, schedule.consultationTypeTextObject, schedule.clinicTextObject, schedule.priceTextObject) = Summary(panel.gameObject);
        schedule.nextButton = Button(panel.gameObject, "Next", "", schedule.CheckConsultationTypeAndPrepareRequest);
        var ok = Panel("ConsultOK");
        schedule.confirmScreen = ConfirmPanel("Confirm", ok);
        // The confirm screen and the urgency warning both lead to the same ConsultOK panel.
        schedule.urgencyWarningScreen = ConfirmPanel("UrgencyWarning", ok);
        return panel;
    }

    /// <summary>Picks an animal and a type (the type icon's click, wired in the inspector with its Icon, selects it in its lister).</summary>
    static ScheduleConsultation Pick(InterfaceManager manager, string animal, string type)
    {
        var schedule = manager.GetComponentInChildren<ScheduleConsultation>();
        // A null argument skips that pick, so a test can change the animal or the type alone and
        // keep the other selection.
        if (type != null) schedule.typeLister.Select(schedule.typeLister.GetComponentsInChildren<Icon>().Single(i => i.Value == type));
        if (animal != null) Icons(manager).Single(i => i.name.text == animal).GetComponent<Button>().onClick.Invoke();
        return schedule;
    }

    /// <summary>
    /// Joins every text in child order, so EndsWith checks the summary and the button label at the
    /// end of the panel.
    /// </summary>
    static string Texts(CustomPanel panel) => string.Join(" ", panel.GetComponentsInChildren<TMP_Text>().Select(t => t.text));

    /// <summary>
    /// The panel shown is taken to be the first child of panelsTransform.
    /// </summary>
    static CustomPanel Current(InterfaceManager manager) => manager.panelsTransform.GetChild(0).GetComponent<CustomPanel>();

    /// <summary>
    /// string.Join writes a null value as empty, so a consultation with no awaitingPayment gives a
    /// trailing space, as in "POSTOP 20 0 ".
    /// </summary>
    static string Row(GalraVoApi.Store store, int id) => string.Join(" ", new[] { "type", "animal", "price", "awaitingPayment" }.Select(k => store.Consultations[id][k]));

    static void Next(InterfaceManager manager, ScheduleConsultation schedule, string panel)
    {
        // Next opens either the confirm screen or the urgency warning, and App.Show is given the
        // one expected.
        schedule.nextButton.onClick.Invoke();
        App.Show(manager, panel);
    }

    [Fact]
    public void BookingSendsAFreeTypeAndAPaidOneOnlyOnceTheTestMarksItPaid()
    {
        var store = App.FreshStart();
        var schedulePanel = SchedulePanel();
        var manager = Open(schedulePanel);
        var schedule = Pick(manager, null, "CONSLT");
        // A type without an animal keeps Next disabled.
        Assert.False(schedule.nextButton.interactable);
        Pick(manager, "Rex", null);
        Assert.True(schedule.nextButton.interactable);
        // The general consultation type shows 30.00€ after the clinic text.
        Assert.EndsWith("<b>Animal concerné :</b> Rex. <b>Type de consultation :</b> Médecine générale." + Clinic + "30.00€. ", Texts(Current(manager)));

        Pick(manager, null, "POSTOP");
        Next(manager, schedule, "Confirm");
        Assert.EndsWith("Suivi." + Clinic + "0.00€. Envoyer ma demande de rendez-vous", Texts(Current(manager)));
        Current(manager).GetComponentInChildren<Button>().onClick.Invoke();
        App.Show(manager, "ConsultOK");
        // The free POSTOP booking is stored as 111 with price 0 and no awaitingPayment.
        Assert.Equal("POSTOP 20 0 ", Row(store, 111));

        manager.ShowScreen(schedulePanel);
        App.Show(manager, "Schedule");
        // After the screen is shown again, picking an animal alone leaves Next disabled.
        Assert.False(Pick(manager, "Mimi", null).nextButton.interactable);
        Next(manager, Pick(manager, null, "URGNCY"), "UrgencyWarning");
        var pay = Current(manager).GetComponentInChildren<Button>();
        Assert.EndsWith("Mimi. <b>Type de consultation :</b> Urgence." + Clinic + "60.00€. Procéder au paiement", Texts(Current(manager)));
        pay.onClick.Invoke();
        Host.RunUntilIdle();
        // A refused payment shows the 402 reason in the popup title and hides the loading modal.
        Assert.Equal(("Paiement échoué pour raison : 402 - Paiement refusé", false), (manager.genericPopUp.titleTextObject.text, manager.loadingModal.activeSelf));
        // Even the failed try leaves row 112 stored with awaitingPayment true.
        Assert.Equal("URGNCY 21 50 true", Row(store, 112));

        // The answer to the second try comes on the next frame: the test pays before the page loads.
        pay.onClick.Invoke();
        // Polls for up to 5000 ms, taking store.Sync on each check, until the second try's
        // consultation 113 exists, then marks it paid.
        Assert.True(SpinWait.SpinUntil(() => { lock (store.Sync) return store.Consultations.ContainsKey(113); }, 5000));
        store.MarkPaid(113);
        App.Show(manager, "ConsultOK");
        // Once paid, 113 has no awaitingPayment and the loading modal is hidden.
        Assert.Equal(("URGNCY 21 50 ", false), (Row(store, 113), manager.loadingModal.activeSelf));
    }

    static RDVCard Card(GameObject go)
    {
        var card = go.GetComponent<RDVCard>();
        (card.dateTextObject, card.typeTextObject, card.vetTextObject, card.clinicTextObject, card.priceTextObject) = (Text(go, "Date"), Text(go, "Type"), Text(go, "Vet"), Text(go, "Clinic"), Text(go, "Price"));
        card.icon = AnimalIcon(Child(go, "Icon", typeof(Button), typeof(AnimalIcon)));
        // Cancel calls CancelAppointment, which asks for confirmation through the generic popup
        // before the store is changed.
        card.cancelButton = Button(go, "Cancel", "", card.CancelAppointment).gameObject;
        return card;
    }

    static RDVCard CardPrefab() => Card(Host.Prefab("Card", typeof(RectTransform), typeof(RDVCard)));

    static int[] Ids(Component list) => list.GetComponentsInChildren<RDVCard>().Select(c => c.consultationData.id).ToArray();

    static ConsultationLister Upcoming(string email, string password)
    {
        var panel = Panel("Upcoming");
        var lister = Add<ConsultationLister>(panel.gameObject, "List");
        lister.prefab = CardPrefab();
        // The next-consultation card is a separate child of the panel rather than a list entry, so
        // Ids on the lister does not count it.
        lister.nextConsult = Card(Child(panel.gameObject, "Next", typeof(RDVCard)));
        lister.startConsultButton = Add<Button>(panel.gameObject, "Start");
        return Open(panel, email, password).GetComponentInChildren<ConsultationLister>();
    }

    [Fact]
    public void UpcomingShowsTheEarliestAsNextStartableFrom15MinutesBeforeAndCancelRemovesOne()
    {
        var store = App.FreshStart();
        var lister = Upcoming(Owner, "motdepasse3");
        Assert.Equal(new[] { 100, 102, 104, 105 }, Ids(lister));
        // The next consultation is 105, and its start button is enabled.
        Assert.Equal((105, true), (lister.nextConsult.consultationData.id, lister.startConsultButton.interactable));

        // Owner 11's hung-up consultation is finished since: only a request and one in 2 days are left.
        store = App.FreshStart();
        // Marking 106 finished now leaves the second owner with only 101 and 103.
        store.Consultations[106]["finishedAt"] = GalraVoApi.Store.Date(System.DateTimeOffset.UtcNow);
        lister = Upcoming(OneAnimal, "motdepasse4");
        Assert.Equal(new[] { 101, 103 }, Ids(lister));
        // The first two texts of the list read as the pending-request marker followed by the type.
        Assert.Equal("(en attente de validation) Urgence.", string.Join(" ", lister.GetComponentsInChildren<TMP_Text>().Take(2).Select(t => t.text)));
        // 103 is the next consultation but cannot be started yet.
        Assert.Equal((103, "Hugo Bernard.", false), (lister.nextConsult.consultationData.id, lister.nextConsult.vetTextObject.text, lister.startConsultButton.interactable));
        // Child 1 of the list is 103's card.
        lister.transform.GetChild(1).GetComponent<RDVCard>().cancelButton.GetComponent<Button>().onClick.Invoke();
        Assert.Equal("Confirmer l'annulation de la consultation ?", InterfaceManager.Instance.genericPopUp.titleTextObject.text);
        // Confirming the popup sends the cancel request; RunUntilIdle waits for it before the
        // store and list are checked.
        InterfaceManager.Instance.genericPopUp.ValidModal();
        Host.RunUntilIdle();
        Assert.NotNull(store.Consultations[103]["canceledAt"]);
        Assert.Equal(new[] { 101 }, Ids(lister));
        // With only a pending request left, the next card is hidden and start stays disabled.
        Assert.False(lister.nextConsult.gameObject.activeSelf || lister.startConsultButton.interactable);
        // Cancelling must not log any error on the host.
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void HistoryPutsPastAndUpcomingConsultationsInTheirTwoLists()
    {
        App.FreshStart();
        var panel = Panel("History", typeof(ConsultationsHistory));
        var history = panel.GetComponent<ConsultationsHistory>();
        history.pastConsultations = Child(panel.gameObject, "Past").transform;
        history.futureConsultations = Child(panel.gameObject, "Future").transform;
        // Both lists share one card prefab; only the parent transform tells past from future.
        history.pastConsultationPrefab = history.futureConsultationPrefab = CardPrefab();
        history = Open(panel).GetComponentInChildren<ConsultationsHistory>();
        // The asserted orders are 107 then 105 for the past list and 109, 104, 102, 100 for the
        // upcoming list.
        Assert.Equal(new[] { 107, 105 }, Ids(history.pastConsultations));
        Assert.Equal(new[] { 109, 104, 102, 100 }, Ids(history.futureConsultations));
    }

    [Fact]
    public void EditDetailsShowsPhoneWithoutPrefixSendsChangedFieldsWithItAndReloads()
    {
        var store = App.FreshStart();
        var panel = Panel("EditInfo", typeof(EditInformations));
        var form = panel.GetComponent<EditInformations>();
        foreach (string key in new[] { "lastname", "firstname", "phone", "email" })
            form.inputsKeys[key] = Input(panel.gameObject, key);
        Button(panel.gameObject, "Save", "", form.PrepareRequest);
        form = Open(panel).GetComponentInChildren<EditInformations>();
        // The phone is shown without its prefix, as 612345678.
        Assert.Equal("Martin Claire 612345678 " + Owner, string.Join(" ", form.inputsKeys.Values.Select(i => i.text)));
        // Changing the store after the form loaded checks that an unedited field is not sent back,
        // since the saved lastname must stay Dupont.
        store.Owners[10]["lastname"] = "Dupont"; // changed elsewhere meanwhile: the form leaves it
        form.inputsKeys["firstname"].text = "Camille";
        form.inputsKeys["phone"].text = "699999999";
        form.GetComponentInChildren<Button>().onClick.Invoke();
        Host.RunUntilIdle();
        // The edited phone is saved with the +33- prefix added in front.
        Assert.Equal("Dupont Camille +33-699999999", string.Join(" ", new[] { "lastname", "firstname", "phone" }.Select(k => store.Owners[10][k])));
        // The owner's displayed name is reloaded after saving, using the store's new lastname.
        Assert.Equal("Madame Dupont Camille", OwnerManager.Instance.GetOwnerName());
    }

    [Fact]
    public void APictureFromTheGalleryIsShownAndAGalleryErrorShowsTheModal()
    {
        App.FreshStart();
        string gallery = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "gallery")).FullName;
        // The gallery is read from the directory named by this environment variable.
        System.Environment.SetEnvironmentVariable("EASYMOBILE_GALLERY", gallery);
        File.WriteAllBytes(Path.Combine(gallery, "photo.png"), new Texture2D(3, 2).EncodeToPNG());
        var panel = Panel("Photo", typeof(AndroidImageLoader));
        var loader = panel.GetComponent<AndroidImageLoader>();
        loader.displayer = App.Displayer(panel.gameObject);
        Button(panel.gameObject, "Pick", "", loader.AskForImage);
        var manager = Open(panel);
        var pick = manager.panelsTransform.GetComponentInChildren<Button>();
        pick.onClick.Invoke();
        Host.RunUntilIdle();
        var picture = manager.GetComponentInChildren<RawImage>().texture;
        // The 3x2 picture is shown and the loading modal is hidden again.
        Assert.Equal((3, 2, false), (picture.width, picture.height, manager.loadingModal.activeSelf));

        // Unreadable image bytes still leave the loading modal hidden afterward.
        File.WriteAllText(Path.Combine(gallery, "photo.png"), "not a picture");
        pick.onClick.Invoke();
        Host.RunUntilIdle();
        Assert.False(manager.loadingModal.activeSelf);

        // With no picture left, the popup shows the gallery error and the image keeps its previous
        // texture.
        File.Delete(Path.Combine(gallery, "photo.png"));
        pick.onClick.Invoke();
        Host.RunUntilIdle();
        Assert.True(manager.genericPopUp.gameObject.activeSelf);
        Assert.Equal("No picture in the gallery.", manager.genericPopUp.titleTextObject.text);
        Assert.Same(picture, manager.GetComponentInChildren<RawImage>().texture);
    }
}
