using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// O1-O6: the owner app's screens, built as the scene holds them, after an owner login against
/// the API stand-in on loopback.
/// </summary>
public class OwnerTests
{
    const string Owner = "proprietaire@vetconsult.example", OneAnimal = "un.animal@vetconsult.example";

    static GameObject Go(GameObject parent, string name, params System.Type[] types) =>
        Host.Child(parent, name, new[] { typeof(RectTransform) }.Concat(types).ToArray());

    static T Child<T>(GameObject parent, string name) where T : Component => Go(parent, name, typeof(T)).GetComponent<T>();

    static CustomPanel Panel(string name, params System.Type[] types) =>
        Host.Prefab(name, new[] { typeof(RectTransform), typeof(Image), typeof(CustomPanel) }.Concat(types).ToArray()).GetComponent<CustomPanel>();

    static Button Button(GameObject parent, string name, UnityEngine.Events.UnityAction click)
    {
        Button button = Child<Button>(parent, name);
        Child<TextMeshProUGUI>(button.gameObject, "Text");
        button.onClick.AddListener(click);
        return button;
    }

    /// <summary>An animal's icon: its name, its picture, its selection mark; a click selects it.</summary>
    static AnimalIcon AnimalIconPrefab()
    {
        GameObject go = Host.Prefab("AnimalIcon", typeof(RectTransform), typeof(Button), typeof(AnimalIcon));
        AnimalIcon icon = go.GetComponent<AnimalIcon>();
        icon.name = Child<TextMeshProUGUI>(go, "Name");
        icon.displayer = Go(go, "Picture", typeof(RawImage), typeof(ImageDisplayer)).GetComponent<ImageDisplayer>();
        icon.displayer.image = icon.displayer.GetComponent<RawImage>();
        icon.selectObject = Go(go, "Selected", typeof(Image));
        icon.selectObject.SetActive(false);
        go.GetComponent<Button>().onClick.AddListener(icon.OnSelected);
        return icon;
    }

    static AnimalsLister Lister(GameObject parent)
    {
        AnimalsLister lister = Child<AnimalsLister>(parent, "Animals");
        lister.prefab = AnimalIconPrefab();
        return lister;
    }

    static AnimalIcon[] Icons(InterfaceManager manager) => manager.panelsTransform.GetComponentsInChildren<AnimalIcon>();

    static Texture Picture(AnimalIcon icon) => icon.displayer.image.texture;

    [Fact]
    public void AnimalsShowTheirNameAndFetchedPhotoKeptForTheSessionOrTheDefaultPictureAndALoneAnimalIsSelected()
    {
        App.FreshStart();
        InterfaceManager manager = App.LoggedIn(true, Owner, "motdepasse3");
        CustomPanel animals = Panel("Animals");
        Lister(animals.gameObject);
        // The consultations polled at login fetched the photos: the session's copies show at once.
        manager.ShowScreen(animals);
        AnimalIcon[] icons = Icons(manager);
        Assert.Equal(new[] { "Rex", "Mimi" }, icons.Select(i => i.name.text));
        Assert.Equal((2, 2), (Picture(icons[0]).width, Picture(icons[0]).height));
        Assert.Equal("defaultCat", Picture(icons[1]).name);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "20.png")));
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "21.png")));
        icons[1].GetComponent<Button>().onClick.Invoke();
        Assert.Equal(new[] { false, true }, icons.Select(i => i.selectObject.activeSelf));
        Assert.Equal("Mimi", manager.GetComponentInChildren<AnimalsLister>().GetCurrentAnimal().name);

        App.FreshStart();
        manager = App.LoggedIn(true, OneAnimal, "motdepasse4");
        manager.ShowScreen(animals);
        Assert.True(Icons(manager).Single().selectObject.activeSelf);
        Assert.Equal("defaultDog", Picture(Icons(manager)[0]).name);
        Assert.Equal("Max", manager.GetComponentInChildren<AnimalsLister>().GetCurrentAnimal().name);
        App.Show(manager, "Animals");
    }
}
