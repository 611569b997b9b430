/*
 * Drives the live consultation end to end in a scene built by hand. The static helpers assemble
 * what the inspector would normally hold: the clinic dashboard and its cards, and the live panel
 * with its call screen, screenshot roaster, report, video library, pointer and camera switch.
 * Start logs the clinic in and presses a card's start button. Peer puts a second CallApp in the
 * same room, so each test can act on one side and check the other side, the store's timestamps and
 * the UI state. Every test begins with App.FreshStart, and the clinic side must be started before
 * the peer joins.
 */
using System.Collections.Generic;
using System.Linq;
using Byn.Awrtc;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using Xunit;
using static Scene;

/// <summary>
/// L1-L6: the live consultation, started from a scheduled consultation's card on the clinic's
/// dashboard, with the owner's side of the call a second CallApp in the same room.
/// </summary>
public class LiveCallTests
{
    /// <summary>
    /// Searches inactive children as well, because the report, editor and library are hidden when
    /// the lookup runs. First throws when no child has the name, and the first match in hierarchy
    /// order wins.
    /// </summary>
    static GameObject Named(Component root, string name) =>
        root.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;

    /// <summary>A consultation's card with its animal icon.</summary>
    static RDVCard Card(RDVCard card)
    {
        // Gives the card an animal icon child, so both the clinic's and the owner's card prefabs
        // carry one.
        card.icon = App.Icon(Add<AnimalIcon>(card.gameObject, "Icon"));
        return card;
    }

    static RDVCard CardPrefab() => Card(Host.Prefab("RDVCard", typeof(RectTransform), typeof(RDVCard)).GetComponent<RDVCard>());

    /// <summary>The dashboard's lister on the true panel, its cards with a start button.</summary>
    static void Dashboard(InterfaceManager manager)
    {
        // Both lists get the same card prefab, so a consultation can be found by id whether it
        // lands among the scheduled cards or the requests. Start later reaches this card's Button
        // child through GetComponentInChildren.
        RDVCard card = CardPrefab();
        card.ownerTextObject = Text(card.gameObject, "Owner");
        Child(card.gameObject, "Start", typeof(Image), typeof(Button));
        var lister = Add<ClinicConsultationLister>(manager.truePanel.gameObject, "Dashboard");
        lister.futureRDVPrefab = lister.RDVrequestPrefab = card;
        lister.futureRDVTransform = Child(lister.gameObject, "Scheduled").transform;
        lister.RDVrequestTransform = Child(lister.gameObject, "Requests").transform;
    }

    /// <summary>One side's call screen: the call, both videos, the camera.</summary>
    static CallApp Call(GameObject root)
    {
        // The call app, its UI and the camera share one GameObject. The app and its UI reference
        // each other both ways, so a call made through either one reaches the other.
        GameObject go = Child(root, "Call", typeof(GalraVoCallApp), typeof(CallAppUi), typeof(CameraGalraVo));
        var app = go.GetComponent<GalraVoCallApp>();
        app.ui = go.GetComponent<CallAppUi>();
        app.ui.app = app;
        app.ui.cameraGalraVo = go.GetComponent<CameraGalraVo>();
        app.ui.uLocalVideoImage = Add<RawImage>(go, "Local");
        app.ui.uRemoteVideoImage = Add<RawImage>(go, "Remote");
        return app;
    }

    /// <summary>The clinic's live panel: patient fields, call, start and hang-up, and the report screen it opens.</summary>
    static CustomPanel LivePanel()
    {
        // Built as a prefab that the card's StartConsultation receives. The instance actually
        // shown is the clone found later under the manager.
        GameObject panel = Host.Prefab("LivePanel", typeof(RectTransform), typeof(Image), typeof(CustomPanel), typeof(CallManager));
        var live = panel.GetComponent<CallManager>();
        live.app = Call(panel);
        live.ui = live.app.ui;
        // Reflection creates one text child for each public TMP_Text field, named after that
        // field. The first test reads the patient details back from these fields.
        foreach (var field in typeof(CallManager).GetFields().Where(f => f.FieldType == typeof(TMP_Text)))
            field.SetValue(live, Text(panel, field.Name));
        live.loader = Child(panel, "Loader", typeof(Image));
        live.startButton = Child(panel, "Start", typeof(Image), typeof(Button)).GetComponent<Button>();
        // Starts disabled. The first test expects it to become interactable only after the owner
        // has joined the room.
        live.startButton.interactable = false;
        live.startButton.onClick.AddListener(live.HideLoader);
        var hangUp = Child(panel, "HangUp", typeof(Image), typeof(Button)).GetComponent<Button>();
        hangUp.onClick.AddListener(live.HangUp);
        // Listeners run in the order they were added, so the call is hung up before the panel
        // switches to the report.
        hangUp.onClick.AddListener(live.SwitchToCompteRendu);
        Roaster(panel, live.app);
        Library(panel, live.app, true);
        var pointer = Add<ButtonPointer>(panel, "Pointer");
        pointer.text = Text(pointer.gameObject, "Label");
        pointer.clickEvent = new UnityEvent();
        // The CallManager is looked up when the click happens rather than captured here, so the
        // click reaches the instance that is live at that moment, not the prefab.
        pointer.clickEvent.AddListener(() => ((GalraVoCallApp)Object.FindObjectOfType<CallManager>().app).SendPointer(Vector2.zero));
        Child(panel, "Switch", typeof(Button)).GetComponent<Button>().onClick.AddListener(live.ui.cameraGalraVo.NextCamera);
        live.hangUpEvent = new UnityEvent();
        // Like the pointer, this finds the live CallManager only when the event fires. The Report
        // child is created inactive just below, and Named can still find it because it searches
        // inactive objects.
        live.hangUpEvent.AddListener(() => Named(Object.FindObjectOfType<CallManager>(), "Report").SetActive(true));
        Child(panel, "Report", typeof(Image)).SetActive(false);
        return panel.GetComponent<CustomPanel>();
    }

    /// <summary>The screenshot taken of the remote video, the roaster of pictures with its editor, and the report that gathers them.</summary>
    static void Roaster(GameObject panel, CallApp app)
    {
        TakenPicture picture = Host.Prefab("Picture", typeof(RectTransform), typeof(RawImage), typeof(TakenPicture)).GetComponent<TakenPicture>();
        picture.rawImage = picture.GetComponent<RawImage>();
        picture.contourImage = Add<ProceduralImage>(picture.gameObject, "Contour");
        picture.tick = Child(picture.gameObject, "Tick", typeof(Image));
        // The tick starts hidden. Only a picture validated in the editor shows it, and only ticked
        // pictures go into the report.
        picture.tick.SetActive(false);
        var roaster = Add<PicturesRoaster>(panel, "Roaster");
        roaster.roasterTransform = roaster.transform;
        roaster.picturePrefab = picture;
        roaster.editor = Add<PictureEditor>(panel, "Editor");
        roaster.editor.preview = Add<RawImage>(roaster.editor.gameObject, "Preview");
        roaster.editor.annotationField = Add<TMP_InputField>(roaster.editor.gameObject, "Annotation");
        roaster.editor.gameObject.SetActive(false);
        // The clinic's taker is attached to the remote video's object with local set, so a shot
        // captures the owner's frame. The third test sees each shot arrive in both the clinic's
        // roaster and the owner's.
        app.screenshotTaker = app.ui.uRemoteVideoImage.gameObject.AddComponent<ScreenshotTaker>();
        app.screenshotTaker.local = true;
        app.screenshotTaker.callApp = app;
        app.screenshotTaker.picturesRoaster = roaster;
        var button = Add<ScreenshotButton>(panel, "Screenshot");
        button.clickEvent = new UnityEvent();
        button.clickEvent.AddListener(app.screenshotTaker.Screenshot);

        var report = panel.AddComponent<CompteRenduManager>();
        report.roaster = roaster.transform;
        // One DisplayedList backs motifs, diagnostics and CAT, and one input field backs both
        // examen and recommandations. The two CAT string lists are also the same list object.
        report.motifs = report.diasgnostics = report.CAT = Add<DisplayedList>(panel, "Entries");
        report.examen = report.recommandations = Add<TMP_InputField>(panel, "Text");
        report.namesCAT = report.videosCAT = new List<string>();
    }

    /// <summary>
    /// Static, so every Library call, on either side and in every test, shares this asset. Each
    /// call replaces its list, which keeps both sides' catalogues identical.
    /// </summary>
    static readonly VideoDataLibrary Videos = ScriptableObject.CreateInstance<VideoDataLibrary>();

    /// <summary>The video library, hidden until asked for, with its thumbnails' prefab and the player beside it.</summary>
    static VideoLibrary Library(GameObject root, CallApp app, bool local)
    {
        GameObject go = Child(root, "Library");
        // Hidden until ToggleVideoLibrary shows it.
        go.SetActive(false);
        var library = go.AddComponent<VideoLibrary>();
        VideoThumbnail thumbnail = Host.Prefab("Thumbnail", typeof(RectTransform), typeof(RawImage), typeof(VideoThumbnail)).GetComponent<VideoThumbnail>();
        thumbnail.rawImage = thumbnail.GetComponent<RawImage>();
        thumbnail.text = Text(thumbnail.gameObject, "Title");
        thumbnail.contourImage = Add<ProceduralImage>(thumbnail.gameObject, "Contour");
        thumbnail.obscur = Child(thumbnail.gameObject, "Obscur");
        library.thumbnailPrefab = thumbnail;
        library.videosObjectChien = Child(go, "Chien");
        library.videosObjectChat = Child(go, "Chat");
        library.videosTransformChien = library.videosObjectChien.transform;
        library.videosTransformChat = library.videosObjectChat.transform;
        library.buttonSelectorChien = Add<Button>(go, "SelectChien");
        library.buttonSelectorChat = Add<Button>(go, "SelectChat");
        library.button = Add<Button>(go, "Play");
        library.button.onClick.AddListener(library.PlayCurrent);
        // The player sits on the root rather than under the library, so hiding the library when a
        // video starts leaves the player visible.
        library.videoPlayer = Add<UnityEngine.Video.VideoPlayer>(root, "Player");
        library.videoPlayer.gameObject.SetActive(false);
        library.libraryData = Videos;
        // Two dog videos and one cat video, because isChien defaults to false for Griffes. The
        // library test expects Otite and Vaccins under the dog group, and expects Griffes as the
        // only cat thumbnail.
        Videos.library = new List<VideoData> {
            new VideoData { title = "Otite", clipPath = "otite.mp4", isChien = true },
            new VideoData { title = "Griffes", clipPath = "griffes.mp4" },
            new VideoData { title = "Vaccins", clipPath = "vaccins.mp4", isChien = true } };
        library.callApp = app;
        library.local = local;
        return app.videoLibrary = library;
    }

    /// <summary>Logs the clinic in, presses the start button of this consultation's card, runs until the live panel is up.</summary>
    static CallManager Start(int id, out InterfaceManager manager)
    {
        // The dashboard lister is added to the true panel before logging in and showing that
        // panel.
        manager = App.Load(false, "FirstPanel");
        Dashboard(manager);
        App.LogIn(manager, "clinique@vetconsult.example", "motdepasse1");
        App.Show(manager, "TruePanel");
        CustomPanel livePanel = LivePanel();
        // Single throws unless exactly one card on the dashboard carries this consultation id.
        RDVCard card = manager.GetComponentsInChildren<RDVCard>().Single(c => c.consultationData.id == id);
        // The start button's call with the live panel as its argument, as the inspector holds it.
        card.GetComponentInChildren<Button>().onClick.AddListener(() => card.StartConsultation(livePanel));
        card.GetComponentInChildren<Button>().onClick.Invoke();
        App.Show(manager, "LivePanel");
        // Returns the CallManager of the panel now shown under the manager. The first test finds
        // that panel named LivePanel(Clone).
        return manager.GetComponentInChildren<CallManager>();
    }

    /// <summary>The other side of the call, joined to the consultation's room.</summary>
    static CallApp Peer(string room)
    {
        // The owner's root gets a RectTransform, like the UI objects on the clinic's side.
        CallApp owner = Call(new GameObject("Owner", typeof(RectTransform)));
        owner.ui.JoinButtonPressed(room);
        return owner;
    }

    [Fact]
    public void StartingFromTheCardConnectsJoinsTheOwnersRoomCallsAndHangsUpToTheReport()
    {
        // Consultation 102 in the fresh store has not been started yet. Starting it must stamp
        // startedAt, then calledAt after the call is placed, then hungUpAt after hanging up.
        var store = App.FreshStart();
        CallManager live = Start(102, out InterfaceManager manager);
        Assert.NotNull(store.Consultations[102]["startedAt"]);
        Assert.Equal("Martin Claire 0612345678 Mimi Européen - Tigré Femelle 5 ans 4.2kg Oui",
            string.Join(" ", new[] { live.clientLastname, live.clientFirstname, live.clientPhone, live.animalName, live.animalBreed, live.animalSex, live.animalAge, live.animalPoids, live.animalSterilized }.Select(t => t.text)));
        Host.Frame(1);
        Host.Frame();
        // After two frames with nobody else in the room, the clinic still cannot place the call.
        Assert.False(live.startButton.interactable);
        CallApp owner = Peer("room-102");
        bool ownerHungUp = false;
        // Subscribed before the call starts, so the owner's end of the call is recorded when the
        // clinic hangs up.
        owner.callProperlyEnded += () => ownerHungUp = true;
        Host.RunUntil(() => live.startButton.interactable);
        Assert.True(live.startButton.interactable);

        live.startButton.onClick.Invoke();
        Host.RunUntilIdle();
        // The start button's listener set up in LivePanel hides the loader, and the owner now sees
        // the clinic's video.
        Assert.False(live.loader.activeSelf);
        Assert.True(owner.ui.uRemoteVideoImage.enabled);
        Assert.NotNull(store.Consultations[102]["calledAt"]);
        Assert.Null(store.Consultations[102]["hungUpAt"]);

        Named(live, "HangUp").GetComponent<Button>().onClick.Invoke();
        Host.RunUntilIdle();
        Assert.NotNull(store.Consultations[102]["hungUpAt"]);
        Assert.True(ownerHungUp);
        Assert.True(Named(live, "Report").activeSelf);
        Assert.Equal("LivePanel(Clone)", Scene.Panels(manager));

        // Consultation 106 is already hung up in the fresh store. Starting it goes straight to the
        // report without opening the local camera, and leaves hungUpAt unchanged.
        store = App.FreshStart();
        string hungUpAt = store.Consultations[106]["hungUpAt"].ToString();
        live = Start(106, out manager);
        Assert.True(Named(live, "Report").activeSelf);
        Assert.Null(live.app.ui.uLocalVideoImage.texture);
        Assert.Equal(hungUpAt, store.Consultations[106]["hungUpAt"].ToString());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void OnTheOwnersSideAllowShowShowsTheVetsVideoAndHangUpBringsBackTheTruePanel()
    {
        // The owner's side logs in with the owner's account, and its upcoming lister must choose
        // consultation 105 as the next one and enable joining it.
        App.FreshStart();
        InterfaceManager manager = App.Load(true, "FirstPanel");
        GameObject home = manager.truePanel.gameObject;
        var lister = Add<ConsultationLister>(home, "Upcoming");
        lister.prefab = CardPrefab();
        lister.nextConsult = Card(Add<RDVCard>(home, "Next"));
        lister.startConsultButton = Child(home, "Join", typeof(Image), typeof(Button)).GetComponent<Button>();
        App.LogIn(manager, "proprietaire@vetconsult.example", "motdepasse3");
        App.Show(manager, "TruePanel");
        CustomPanel livePanel = LivePanel();
        lister = manager.GetComponentInChildren<ConsultationLister>();
        Assert.Equal(105, lister.nextConsult.consultationData.id);
        Assert.True(lister.startConsultButton.interactable);
        lister.startConsultButton.onClick.AddListener(() => lister.nextConsult.StartConsultation(livePanel));
        lister.startConsultButton.onClick.Invoke();
        App.Show(manager, "LivePanel");
        CallManager live = manager.GetComponentInChildren<CallManager>();
        Host.Frame(1);
        Host.Frame();
        CallApp vet = Peer("room-105");
        Host.RunUntilIdle();
        // The owner sees no vet video until the vet allows it.
        Assert.False(live.ui.uRemoteVideoImage.enabled);

        // Control messages take the form name|payload, and these two have an empty payload. One
        // frame after allowShow the remote video turns on, and after hangUp the true panel can be
        // shown again.
        vet.Send("allowShow|");
        Host.Frame();
        Assert.True(live.ui.uRemoteVideoImage.enabled);
        vet.Send("hangUp|");
        App.Show(manager, "TruePanel");
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// Builds opaque pixels whose red channel holds the given values, casting each to a byte, in
    /// the order given. Unity stores pixels row by row from the bottom-left, so for a 2x3 texture
    /// the values 0 10 | 20 30 | 40 50 form rows from bottom to top.
    /// </summary>
    static Color32[] Pixels(params int[] red) => red.Select(r => new Color32((byte)r, 0, 0, 255)).ToArray();

    [Fact]
    public void TheRemoteScreenshotIsTurnedAndMirroredIntoTheRoasterAndOnlyTheTickedOneGoesToTheReportWithItsZone()
    {
        var store = App.FreshStart();
        CallManager live = Start(102, out _);
        Host.Frame(1);
        CallApp owner = Peer("room-102");
        // The owner gets its own taker and roaster, which count the shots that reach its side.
        owner.screenshotTaker = owner.ui.uLocalVideoImage.gameObject.AddComponent<ScreenshotTaker>();
        owner.screenshotTaker.picturesRoaster = Add<PicturesRoaster>(owner.gameObject, "Roaster");
        owner.ui.uLocalVideoImage.texture = new Texture2D(2, 3); // the owner's own frame as the call shows it
        Host.RunUntilIdle();
        live.startButton.onClick.Invoke();
        // The owner's camera frame as the call shows it: 2 wide, 3 high.
        var frame = new Texture2D(2, 3);
        frame.SetPixels32(Pixels(0, 10, 20, 30, 40, 50));
        live.ui.uRemoteVideoImage.texture = frame;
        var click = new PointerEventData(null);
        var shoot = Named(live, "Screenshot").GetComponent<ScreenshotButton>();
        // Two clicks make two shots, and the second one, pictures[1], is the one checked.
        shoot.OnPointerClick(click);
        shoot.OnPointerClick(click);
        Host.RunUntilIdle();
        Assert.Equal(2, owner.screenshotTaker.picturesRoaster.GetPictures().Count);
        TakenPicture[] pictures = Named(live, "Roaster").GetComponentsInChildren<TakenPicture>();
        Assert.Equal(2, pictures.Length);
        var shot = (Texture2D)pictures[1].rawImage.texture;
        Assert.Equal((3, 2), (shot.width, shot.height));
        // The 2x3 frame becomes 3x2. This matches rotating the frame Right, which gives 10 30 50 |
        // 0 20 40, and then reversing each row, which gives 50 30 10 | 40 20 0.
        Assert.Equal(Pixels(50, 30, 10, 40, 20, 0), shot.GetPixels32());

        pictures[1].OnPointerClick(click);
        var editor = Named(live, "Editor").GetComponent<PictureEditor>();
        Assert.True(editor.gameObject.activeSelf);
        Assert.Same(shot, editor.preview.texture);
        editor.annotationField.text = "Plaie";
        editor.OnPointerDown(new PointerEventData(null) { position = new Vector2(10, 20) });
        // The zone runs from where the press went down to where it was released. The report
        // expects 30.4 and 40.6 stored as 30 and 41, so each value is rounded to the nearest
        // integer.
        editor.OnPointerUp(new PointerEventData(null) { position = new Vector2(30.4f, 40.6f) });
        editor.Validate();
        Assert.False(editor.gameObject.activeSelf);
        // Only the picture that was validated is ticked.
        Assert.True(pictures[1].tick.activeSelf);
        Assert.False(pictures[0].tick.activeSelf);

        Named(live, "HangUp").GetComponent<Button>().onClick.Invoke();
        // After hanging up, the report is finished directly from its manager, and this sends the
        // report to the store.
        live.GetComponent<CompteRenduManager>().FinishCall();
        Host.RunUntilIdle();
        // Single proves that only the ticked shot was sent.
        var examShot = store.Consultations[102]["report"]["examShots"].AsArray().Single();
        Assert.Equal("Plaie 10 20 30 41", string.Join(" ", new[] { "annotation", "zoneX1", "zoneY1", "zoneX2", "zoneY2" }.Select(k => examShot[k].ToString())));
        var sent = new Texture2D(1, 1);
        // LoadImage resizes the 1x1 texture to the decoded image. Equal pixels show that the shot
        // survives encoding without change.
        sent.LoadImage(System.Convert.FromBase64String(examShot["data"].ToString()));
        Assert.Equal(Pixels(50, 30, 10, 40, 20, 0), sent.GetPixels32());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void RotatingATextureLeftOrRightSwapsItsWidthAndHeight()
    {
        var rotated = new List<string>();
        foreach (var rotation in new[] { Texture2DExtensions.Rotation.Left, Texture2DExtensions.Rotation.Right })
        {
            var texture = new Texture2D(2, 3);
            texture.SetPixels32(Pixels(0, 10, 20, 30, 40, 50));
            texture.Rotate(rotation);
            rotated.Add(texture.width + "x" + texture.height + ": " + string.Join(" ", texture.GetPixels32().Select(p => p.r)));
        }
        // The input is the 2x3 texture 0 10 | 20 30 | 40 50. Left turns each source column, read
        // from top to bottom, into a row: column 0 gives 40 20 0 and column 1 gives 50 30 10.
        // Right reads the columns from bottom to top in reverse order: column 1 gives 10 30 50 and
        // column 0 gives 0 20 40.
        Assert.Equal(new[] { "3x2: 40 20 0 50 30 10", "3x2: 10 30 50 0 20 40" }, rotated);
    }

    [Fact]
    public void ThePointerButtonTogglesOnAndOffAndSendsPointerEachTime()
    {
        App.FreshStart();
        CallManager live = Start(102, out _);
        var sent = new List<string>();
        using ICall owner = Byn.Awrtc.Unity.UnityCallFactory.Instance.Create();
        // Records the content of each message, and null for any event that is not a message.
        owner.CallEvent += (sender, e) => sent.Add((e as MessageEventArgs)?.Content);
        owner.Join("room-102");
        Host.Frame(1);
        Host.RunUntilIdle();
        var pointer = Named(live, "Pointer").GetComponent<ButtonPointer>();
        pointer.OnPointerClick(null);
        Assert.Equal("<b>Pointeur : <color=red>ON</color></b>", pointer.text.text);
        pointer.OnPointerClick(null);
        // The label alternates between the two states, and a pointer message goes out on both
        // clicks.
        Assert.Equal("Pointeur : OFF", pointer.text.text);
        Host.Frame();
        // The room produces one event that is not a message, followed by a pointer|test message
        // for each click.
        Assert.Equal(new[] { null, "pointer|test", "pointer|test" }, sent);
    }

    [Fact]
    public void TheCatsLibraryPlaysTheChosenVideoOnBothSidesUntilItEnds()
    {
        App.FreshStart();
        CallManager live = Start(102, out _);
        Host.Frame(1);
        CallApp owner = Peer("room-102");
        // The owner's library is not local, so it plays whatever the clinic's library chooses.
        VideoLibrary peerLibrary = Library(owner.gameObject, owner, false);
        Host.RunUntilIdle();
        var library = Named(live, "Library").GetComponent<VideoLibrary>();
        library.ToggleVideoLibrary();
        Assert.Equal(new[] { "Otite", "Vaccins" }, library.videosTransformChien.GetComponentsInChildren<VideoThumbnail>(true).Select(t => t.text.text));
        // The library opens on the cat group. The cat selector is disabled because that group is
        // already shown, and the dog group is hidden while its thumbnails are built (true includes
        // inactive objects).
        Assert.True(library.videosObjectChat.activeSelf && !library.videosObjectChien.activeSelf && !library.buttonSelectorChat.interactable);

        library.videosTransformChat.GetComponentInChildren<VideoThumbnail>().OnPointerClick(null);
        // Choosing a thumbnail enables the play button.
        Assert.True(library.button.interactable);
        library.button.onClick.Invoke();
        Host.Frame();
        Assert.False(library.gameObject.activeSelf);
        // Griffes is the only cat video, so its URL uses the cat folder.
        Assert.Equal("http://videos.vetconsult.example/chat/griffes.mp4", library.videoPlayer.url);
        Assert.Equal(library.videoPlayer.url, peerLibrary.videoPlayer.url);
        Assert.True(library.videoPlayer.isPlaying && peerLibrary.videoPlayer.gameObject.activeSelf);
        Host.Frame(10);
        // After ten more frames the video has ended and both players are hidden again.
        Assert.False(library.videoPlayer.gameObject.activeSelf || peerLibrary.videoPlayer.gameObject.activeSelf);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SwitchingTheCameraCyclesThroughTheDevicesAndWrapsToTheFirst()
    {
        App.FreshStart();
        CallManager live = Start(102, out _);
        Host.Frame(1);
        Host.Frame();
        // The local image shows the camera device's texture, and the switch button changes that
        // same texture's device.
        var camera = (WebCamTexture)live.ui.uLocalVideoImage.texture;
        var names = new List<string> { camera.deviceName };
        for (int i = 0; i < 2; i++)
        {
            Named(live, "Switch").GetComponent<Button>().onClick.Invoke();
            names.Add(camera.deviceName + camera.isPlaying);
        }
        // With two devices, the first switch moves to Back and the second wraps back to Front.
        // Each switch leaves the camera playing, which the True suffix records (the first entry
        // has no suffix).
        Assert.Equal(new[] { "Front", "BackTrue", "FrontTrue" }, names);
    }
}
