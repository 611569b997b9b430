using System;
using System.IO;
using GalraVoApi;
using UnityEngine;

/// <summary>
/// What the tests share: a fresh API stand-in on loopback (on the one port RequestsManager was
/// pointed at), fresh saved data, the scene root the start builds, and the picture objects
/// several screens hold.
/// </summary>
static class App
{
    static ApiServer api;
    static int port;

    static App()
    {
        string stubs = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs"));
        Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
    }

    /// <summary>What stubs/xdg-open was asked to open since the last FreshStart, one a line, once there are
    /// that many (the opener runs as its own process), or after 5 s.</summary>
    public static string[] Opened(int count)
    {
        string log = Environment.GetEnvironmentVariable("XDG_OPEN_LOG");
        string[] Lines() => File.Exists(log) ? File.ReadAllLines(log) : new string[0];
        System.Threading.SpinWait.SpinUntil(() => Lines().Length >= count, 5000);
        return Lines();
    }

    /// <summary>Ends the previous test's work and scene, then starts the stand-in anew from its seed.</summary>
    public static Store FreshStart()
    {
        Host.RunUntilIdle();
        Host.Reset();
        api?.Dispose();
        api = ApiServer.Start(port);
        port = new Uri(api.BaseUrl).Port;
        Environment.SetEnvironmentVariable("GALRAVO_API_URL", api.BaseUrl);
        string data = Path.Combine(Path.GetTempPath(), "galravo-tests", Guid.NewGuid().ToString());
        Directory.CreateDirectory(data);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", data);
        Environment.SetEnvironmentVariable("XDG_OPEN_LOG", Path.Combine(data, "opened.log"));
        Application.version = "1.0.0";
        return api.Store;
    }

    /// <summary>Loads the scene root as the start does, and runs until its first screen is up.</summary>
    public static InterfaceManager Load(bool isOwner, string panel)
    {
        Host.Reset();
        InterfaceManager manager = Scene.Load(isOwner);
        Show(manager, panel);
        return manager;
    }

    /// <summary>Runs the frame loop until that panel alone is on screen and the requests are done.</summary>
    public static void Show(InterfaceManager manager, string panel)
    {
        Host.RunUntil(() => Scene.Panels(manager) == panel + "(Clone)");
        Host.RunUntilIdle();
        Host.RunUntil(() => Scene.Panels(manager) == panel + "(Clone)");
        Xunit.Assert.Equal(panel + "(Clone)", Scene.Panels(manager));
        Xunit.Assert.Empty(Host.Errors);
    }

    public static void LogIn(InterfaceManager manager, string email, string password)
    {
        Scene.LogIn(manager, email, password);
        Host.RunUntilIdle();
    }

    /// <summary>Starts the app, logs in through the first panel's form and runs until the true panel is up.</summary>
    public static InterfaceManager LoggedIn(bool isOwner, string email, string password)
    {
        InterfaceManager manager = Load(isOwner, "FirstPanel");
        LogIn(manager, email, password);
        Show(manager, "TruePanel");
        return manager;
    }

    /// <summary>A picture (RawImage) shown through an ImageDisplayer, under the parent.</summary>
    public static ImageDisplayer Displayer(GameObject parent)
    {
        ImageDisplayer displayer = Scene.Add<ImageDisplayer>(parent, "Picture", typeof(UnityEngine.UI.RawImage));
        displayer.image = displayer.GetComponent<UnityEngine.UI.RawImage>();
        return displayer;
    }

    /// <summary>Gives an animal's icon its name and its picture.</summary>
    public static AnimalIcon Icon(AnimalIcon icon)
    {
        icon.name = Scene.Text(icon.gameObject, "Name");
        icon.displayer = Displayer(icon.gameObject);
        return icon;
    }
}
