/*
 * Runs the start of both apps through App.Load, where true is used for the owner app and false for
 * the clinic app, and the string names the panel expected on screen. The tests then exercise
 * login, the version check, the error panel, the modal buttons, the header fade, password reset
 * and logout. Assertions read what the code leaves behind: the PlayerPrefs keys clinicId, ownerId
 * and AuthToken, the manager singletons, and the store's tokens and reset mails.
 */
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// S1-S4: the start and the account, in both apps, from the scene root the start builds, against
/// the API stand-in on loopback.
/// </summary>
public class StartAndAccountTests
{
    /// <summary>
    /// Three accounts of the test store: a clinic that has vets, a clinic without vets, and an
    /// owner.
    /// </summary>
    const string Clinic = "clinique@vetconsult.example", ClinicWithoutVets = "nouvelle.clinique@vetconsult.example", Owner = "proprietaire@vetconsult.example";

    [Fact]
    public void AfterALoginTheNextStartLoadsTheAccountAndAClinicWithoutVetsGetsTheAddVetPopUp()
    {
        App.FreshStart();
        // LoggedIn leaves a saved token, so the next Load starts already signed in and lands on
        // TruePanel.
        App.LoggedIn(false, ClinicWithoutVets, "motdepasse2");

        InterfaceManager manager = App.Load(false, "TruePanel");
        VetPopUp popUp = manager.GetComponentInChildren<VetPopUp>();
        Assert.True(popUp.addForm.gameObject.activeInHierarchy);
        // While the clinic has no vet, the pop-up's close button is expected to stay hidden.
        Assert.False(popUp.closeButton.activeSelf);
        Assert.Equal(2, PlayerPrefs.GetInt("clinicId"));
    }

    [Fact]
    public void OwnerAppWhoseServerVersionDiffersShowsUpdateRequiredOverTheLoadingPanel()
    {
        App.FreshStart();
        // The server reports version 1.0.0 (see the GetVersion test), so 0.9.0 differs, and the
        // start stops on LoadingPanel with the update notice shown.
        Application.version = "0.9.0";
        InterfaceManager manager = App.Load(true, "LoadingPanel");
        Assert.True(manager.updateRequired.activeSelf);
    }

    [Fact]
    public void RightCredentialsStoreTheTokenAndTheSavedIdAndShowTheTruePanelInBothApps()
    {
        GalraVoApi.Store store = App.FreshStart();
        InterfaceManager manager = App.LoggedIn(false, Clinic, "motdepasse1");
        // A clinic that already has vets keeps the pop-up inactive.
        Assert.False(manager.GetComponentInChildren<VetPopUp>(true).gameObject.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("clinicId"));
        // The saved token must map back to user 1 in the store, which shows it is the token that
        // was issued at login.
        Assert.Equal(1, store.UserOfToken(PlayerPrefs.GetString("AuthToken")));

        // The owner login runs in the same test after the clinic one; the assertions below expect
        // AuthToken to now belong to user 10.
        manager = App.LoggedIn(true, Owner, "motdepasse3");
        Assert.Equal(10, PlayerPrefs.GetInt("ownerId"));
        Assert.Equal(10, store.UserOfToken(PlayerPrefs.GetString("AuthToken")));
        Assert.Equal("Madame Martin Claire", OwnerManager.Instance.GetOwnerName());
    }

    [Fact]
    public void AWrongPasswordShowsTheServersMessageOnTheErrorPanel()
    {
        App.FreshStart();
        InterfaceManager manager = App.Load(true, "FirstPanel");
        App.LogIn(manager, Owner, "faux");
        Assert.True(manager.errorPanel.gameObject.activeSelf);
        // The error panel shows the raw HTTP status line, and the server's message still wrapped
        // in its JSON quotes.
        Assert.Equal("HTTP/1.1 401 Unauthorized", manager.errorPanel.errorCode.text);
        Assert.Equal("\"Email ou mot de passe incorrect\"", manager.errorPanel.errorMessage.text);
        // A failed login leaves only FirstPanel on screen and saves no owner id.
        Assert.Equal("FirstPanel(Clone)", Scene.Panels(manager));
        Assert.False(PlayerPrefs.HasKey("ownerId"));
    }

    [Fact]
    public void ASuccessCallbackThatThrowsDoesNotHoldUpTheRequestsAfterIt()
    {
        App.FreshStart();
        string version = null;
        // This callback throws, yet the request after it must still complete and deliver the
        // version.
        OwnerRequests.GetVersion(v => throw new System.FormatException(v));
        OwnerRequests.GetVersion(v => version = v);
        Host.RunUntilIdle();
        Assert.Equal("1.0.0", version);
    }

    [Fact]
    public void TheModalsCancelButtonRunsItsCancelActionAndTheValidButtonItsValidActionAlone()
    {
        App.FreshStart();
        InterfaceManager manager = App.Load(false, "FirstPanel");
        var ran = new System.Collections.Generic.List<string>();
        foreach (TMP_Text button in new[] { manager.genericPopUp.cancelButtonTextObject, manager.genericPopUp.validButtonTextObject })
        {
            // Each pass opens a new modal, so the button order gives the expected result: cancel
            // first, then valid. Each click must run only its own action and close the modal.
            manager.RequestModal("Confirmer ?", () => ran.Add("valid"), () => ran.Add("cancel"));
            button.GetComponentInParent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.False(manager.genericPopUp.gameObject.activeSelf);
        }
        Assert.Equal(new[] { "cancel", "valid" }, ran);
    }

    [Fact]
    public void TheHeaderShownAgainWhileItFadesOutStaysShown()
    {
        App.FreshStart();
        InterfaceManager manager = App.Load(false, "FirstPanel");
        manager.headerGO.Activate(false);
        // Hiding starts a fade. Showing again 0.1 s in must override it, so that a second later
        // every graphic is active and fully opaque.
        Host.Frame(0.1f);
        manager.headerGO.Activate(true);
        Host.Frame(0.5f);
        Host.Frame(0.5f);
        Assert.All(manager.headerGO.graphics, g => Assert.True(g.gameObject.activeSelf && g.color.a == 1));
    }

    static BaseRequestInterface ResetForm<T>(InterfaceManager manager, string email) where T : BaseRequestInterface
    {
        // Both reset form types derive from BaseRequestInterface, so this one helper fills the
        // email and submits either kind, then runs the loop until the request has answered.
        var form = Scene.Add<T>(manager.gameObject, "ResetPassword");
        form.inputsKeys["email"] = Scene.Input(form.gameObject, "email");
        form.inputsKeys["email"].text = email;
        form.Submit();
        Host.RunUntilIdle();
        return form;
    }

    [Fact]
    public void BothResetFormsSayTheEmailWasSentAndAnUnknownEmailShowsTheError()
    {
        GalraVoApi.Store store = App.FreshStart();
        InterfaceManager manager = App.Load(true, "FirstPanel");
        bool done = false;
        // The listener is added after the request has already answered, and done only becomes true
        // once the pop-up's valid button is clicked.
        ResetForm<ReinitialiserMDP>(manager, Owner).success.AddListener(() => done = true);
        Assert.Equal("Email de réinitialisation envoyé", manager.genericPopUp.titleTextObject.text);
        manager.genericPopUp.validButtonTextObject.GetComponentInParent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.True(done);
        Assert.False(manager.genericPopUp.gameObject.activeSelf);

        manager = App.Load(false, "FirstPanel");
        ResetForm<ReinitialiserMDPClinic>(manager, Clinic);
        Assert.True(manager.genericPopUp.gameObject.activeSelf);
        // Each successful reset records one mail in the store, in request order: the owner, then
        // the clinic.
        Assert.Equal(new[] { Owner, Clinic }, store.ResetMails);

        ResetForm<ReinitialiserMDPClinic>(manager, "personne@vetconsult.example");
        Assert.Equal("\"Aucun compte n'est associé à cet email\"", manager.errorPanel.errorMessage.text);
        // The unknown email adds no mail.
        Assert.Equal(2, store.ResetMails.Count);
    }

    [Fact]
    public void LoggingOutForgetsTheSavedIdAndTheManagerInBothAppsAndTheNextStartShowsTheFirstPanel()
    {
        GalraVoApi.Store store = App.FreshStart();
        InterfaceManager manager = App.LoggedIn(false, Clinic, "motdepasse1");
        ClinicManager clinic = ClinicManager.Instance;
        string token = PlayerPrefs.GetString("AuthToken");
        // LogOut takes the action to run once it is done; here that action shows the first panel.
        clinic.LogOut(() => manager.ShowScreen(manager.firstPanel));
        App.Show(manager, "FirstPanel");
        Assert.False(PlayerPrefs.HasKey("clinicId"));
        // Unity's overloaded equality makes a destroyed object compare equal to null, so this
        // checks that the manager was destroyed.
        Assert.True(clinic == null);
        // Logging out also removes the token from the store, not just from the saved preferences.
        Assert.Null(store.UserOfToken(token));
        // Starting again with no saved id is expected to land on FirstPanel.
        App.Load(false, "FirstPanel");

        manager = App.LoggedIn(true, Owner, "motdepasse3");
        OwnerManager owner = OwnerManager.Instance;
        owner.Logout(() => manager.ShowScreen(manager.firstPanel));
        App.Show(manager, "FirstPanel");
        Assert.False(PlayerPrefs.HasKey("ownerId"));
        Assert.True(owner == null);
        App.Load(true, "FirstPanel");
    }
}
