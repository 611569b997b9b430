// The start: `dotnet run --project example -- clinic|owner [email password]`. Loads the scene root,
// runs the frame loop in real time and prints the screen stand-in each time it changes. An email and
// password are typed into the first panel's login form, as the keyboard would, once it is alone on screen.
using System;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length == 0 || (args[0] != "clinic" && args[0] != "owner"))
        {
            Console.Error.WriteLine("usage: example clinic|owner [email password]");
            return 2;
        }
        Application.version = typeof(Program).Assembly.GetName().Version.ToString(3);
        InterfaceManager manager = Scene.Load(args[0] == "owner");
        bool typed = args.Length < 3;
        string shown = null;
        while (true)
        {
            Host.Frame();
            if (!typed && Scene.Panels(manager) == "FirstPanel(Clone)")
            {
                Scene.LogIn(manager, args[1], args[2]);
                typed = true;
            }
            string screen = Scene.Describe(manager);
            if (screen != shown)
                Console.WriteLine(shown = screen);
            Thread.Sleep(20);
        }
    }
}
