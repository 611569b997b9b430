// The host's part of the Unity player: builds InterfaceManager's scene root as the scene holds it
// (canvas, panels as prefabs, error panel, pop-up, loading modal, header, return, update-required)
// and describes what the screen stand-in shows. Its UI builders (Child, Add, Text, Input, Button)
// build the tests' screens too.
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>A UI object (RectTransform and those components) under the parent, as the scene holds them.</summary>
    public static GameObject Child(GameObject parent, string name, params System.Type[] types) =>
        Host.Child(parent, name, new[] { typeof(RectTransform) }.Concat(types).ToArray());

    public static T Add<T>(GameObject parent, string name, params System.Type[] more) where T : Component =>
        Child(parent, name, new[] { typeof(T) }.Concat(more).ToArray()).GetComponent<T>();

    public static TMP_Text Text(GameObject parent, string name, string text = "")
    {
        TMP_Text label = Add<TextMeshProUGUI>(parent, name);
        label.text = text;
        return label;
    }

    public static TMP_InputField Input(GameObject parent, string name)
    {
        TMP_InputField input = Add<TMP_InputField>(parent, name);
        input.textComponent = Text(input.gameObject, "Text");
        return input;
    }

    public static Button Button(GameObject parent, string name, string text, UnityEngine.Events.UnityAction click = null)
    {
        GameObject go = Child(parent, name, typeof(Image), typeof(Button));
        Text(go, "Text", text);
        if (click != null) go.GetComponent<Button>().onClick.AddListener(click);
        return go.GetComponent<Button>();
    }

    static CustomPanel Panel(string name, string title, bool hasHeader = false)
    {
        GameObject go = Host.Prefab(name, typeof(RectTransform), typeof(Image), typeof(CustomPanel));
        go.GetComponent<CustomPanel>().hasHeader = hasHeader;
        Text(go, "Title", title);
        return go.GetComponent<CustomPanel>();
    }

    static T Form<T>(GameObject parent, string name, params string[] fields) where T : BaseRequestInterface
    {
        T form = Add<T>(parent, name);
        foreach (string field in fields) form.inputsKeys[field] = Input(form.gameObject, field);
        return form;
    }

    /// <summary>The dashboard (clinic) or home (owner) panel; the clinic's opens the add-vet pop-up for a clinic with no vets.</summary>
    static CustomPanel TruePanel(bool isOwner)
    {
        if (isOwner) return Panel("TruePanel", "Accueil", true);
        CustomPanel panel = Panel("TruePanel", "Tableau de bord", true);
        GameObject popUpObject = Child(panel.gameObject, "VetPopUp", typeof(Image), typeof(VetPopUp));
        VetPopUp popUp = popUpObject.GetComponent<VetPopUp>();
        Text(popUpObject, "Title", "Vétérinaire");
        popUp.addForm = Form<AddVeterinaire>(popUpObject, "AddVeterinaire", "firstname", "lastname", "councilNumber");
        Button(popUp.addForm.gameObject, "Submit", "Ajouter", popUp.addForm.Submit);
        popUp.addForm.success.AddListener(popUp.Close);
        popUp.editForm = Form<EditVeterinaire>(popUpObject, "EditVeterinaire", "firstname", "lastname", "councilNumber");
        Button(popUp.editForm.gameObject, "Submit", "Modifier", popUp.editForm.PrepareRequest);
        popUp.editForm.success.AddListener(popUp.Close);
        popUp.closeButton = Button(popUpObject, "Close", "Fermer", popUp.Close).gameObject;
        popUpObject.SetActive(false);
        panel.gameObject.AddComponent<AddFirstVet>().vetPopUp = popUp;
        return panel;
    }

    /// <summary>Builds the scene root and loads it: InterfaceManager wakes, and starts on the first frame.</summary>
    public static InterfaceManager Load(bool isOwner)
    {
        GameObject root = Host.Prefab("Canvas", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster), typeof(InterfaceManager));
        InterfaceManager manager = root.GetComponent<InterfaceManager>();
        manager.isOwner = isOwner;
        manager.panelsTransform = Child(root, "Panels").transform;

        manager.loadingPanel = Panel("LoadingPanel", "Chargement");
        manager.firstPanel = Panel("FirstPanel", "Connexion");
        Connexion login = Form<Connexion>(manager.firstPanel.gameObject, "Connexion", "email", "password");
        Button(login.gameObject, "Submit", "Se connecter", login.Submit);
        manager.truePanel = TruePanel(isOwner);
        manager.addVetPanel = Panel("AddVetPanel", "Ajouter un vétérinaire", true);

        GameObject header = Child(root, "Header", typeof(Image), typeof(FadingObject));
        Text(header, "Title", "GalraVo");
        manager.headerGO = header.GetComponent<FadingObject>();
        manager.headerGO.duration = 0.3f;
        GameObject back = Child(root, "Return", typeof(Image), typeof(FadingObject));
        Text(back, "Label", "Retour");
        manager.returnGO = back.GetComponent<FadingObject>();
        manager.returnGO.duration = 0.3f;

        GameObject error = Child(root, "ErrorPanel", typeof(Image), typeof(ErrorPanel));
        manager.errorPanel = error.GetComponent<ErrorPanel>();
        manager.errorPanel.errorCode = Text(error, "Code");
        manager.errorPanel.errorMessage = Text(error, "Message");
        Button(error, "Close", "Fermer", () => error.SetActive(false));
        error.SetActive(false);

        GameObject modal = Child(root, "GenericPopUp", typeof(Image), typeof(GenericPopUp));
        manager.genericPopUp = modal.GetComponent<GenericPopUp>();
        manager.genericPopUp.titleTextObject = Text(modal, "Title");
        manager.genericPopUp.validButtonTextObject = Button(modal, "Valid", "", manager.genericPopUp.ValidModal).GetComponentInChildren<TMP_Text>();
        manager.genericPopUp.cancelButtonTextObject = Button(modal, "Cancel", "", manager.genericPopUp.CloseModal).GetComponentInChildren<TMP_Text>();
        modal.SetActive(false);

        manager.loadingModal = Child(root, "LoadingModal", typeof(Image));
        Text(manager.loadingModal, "Text", "Chargement...");
        manager.loadingModal.SetActive(false);
        manager.updateRequired = Child(root, "UpdateRequired", typeof(Image));
        Text(manager.updateRequired, "Text", "Une mise à jour est nécessaire");
        manager.updateRequired.SetActive(false);

        return Object.Instantiate(root).GetComponent<InterfaceManager>();
    }

    /// <summary>The panels on screen: a new one sits behind the old until it has faded.</summary>
    public static string Panels(InterfaceManager manager) =>
        string.Join(" + ", manager.panelsTransform.Cast<Transform>().Select(t => t.name));

    /// <summary>Types an email and password into the first panel's login form, as the keyboard would, and submits it.</summary>
    public static void LogIn(InterfaceManager manager, string email, string password)
    {
        Connexion form = manager.GetComponentInChildren<Connexion>();
        form.inputsKeys["email"].text = email;
        form.inputsKeys["password"].text = password;
        form.GetComponentInChildren<Button>().onClick.Invoke();
    }

    /// <summary>The panels on screen and every active text, in order.</summary>
    public static string Describe(InterfaceManager manager)
    {
        var screen = new StringBuilder("== ").Append(Panels(manager));
        foreach (TMP_Text text in manager.GetComponentsInChildren<TMP_Text>().Where(t => t.text != ""))
            screen.Append("\n   ").Append(text.name).Append(": ").Append(text.text);
        return screen.ToString();
    }
}
