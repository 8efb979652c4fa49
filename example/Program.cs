// The example: plays Unity's part for the game and no more. It registers the scenes (Scenes.cs), runs the frame
// loop and feeds the player's input from stdin lines; the game's own log (Debug.Log) is what it prints.
using System;
using System.Globalization;
using System.Linq;
using Assets.Scripts.GUI;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

static class Program
{
    const string Usage = "input lines: tap X Y (screen pixels, origin bottom-left) | click LABEL (a menu button) | key NAME (e.g. Escape) | wait SECONDS | look | quit";

    static void Main()
    {
        // Tap coordinates are pixels of this 1280 by 720 screen.
        Host.SetScreen(1280, 720, 96f);
        // Layer 8 gets the name GUI3, the layer Scenes puts every tap target on.
        Host.SetLayer(8, "GUI3");
        Host.DebugBuild = true;
        Scenes.Register();
        Console.WriteLine("Sellerio and the Woblings. Profile: " + Application.persistentDataPath + "\n" + Usage);
        Host.LoadScene(0);
        // Runs a tenth of a second so the splash scene's first frames happen before any input is
        // read.
        Host.Run(0.1f);
        string line;
        // Reads until input ends or the game asks to quit.
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // Text after # is a comment; the rest splits on any whitespace, with runs collapsed.
            string[] words = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            // Echoes the cleaned command so the printed log shows which input led to what.
            Console.WriteLine("> " + string.Join(" ", words));
            float x, y;
            if (words[0] == "tap" && words.Length == 3 && Num(words[1], out x) && Num(words[2], out y))
                Host.Tap(x, y);
            else if (words[0] == "click" && words.Length > 1 && Buttons().FirstOrDefault(b => Label(b).Equals(string.Join(" ", words.Skip(1)), StringComparison.OrdinalIgnoreCase)) is Button button)
                Host.Click(button);
            else if (words[0] == "key" && words.Length == 2 && Enum.TryParse(words[1], true, out KeyCode key))
            {
                // Holds the key for 0.05 s of game time so the game sees it down before it goes
                // up.
                Host.KeyDown(key);
                Host.Run(0.05f);
                Host.KeyUp(key);
            }
            else if (words[0] == "wait" && words.Length == 2 && Num(words[1], out x))
            {
                // Wait only advances time and skips the half second every other command adds.
                Host.Run(x);
                continue;
            }
            else if (words[0] == "look")
                Look();
            else if (words[0] == "quit")
                Application.Quit();
            else
                Console.WriteLine(Usage);
            // Gives each command half a second to take effect, including unknown ones that printed
            // the usage.
            Host.Run(0.5f);
        }
        // End of input quits the game just as the quit command does.
        Application.Quit();
    }

    /// <summary>
    /// Uses the invariant culture, so 1.5 parses the same under any locale.
    /// </summary>
    static bool Num(string s, out float v) { return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v); }

    /// <summary>
    /// Only buttons that are active, enabled and interactable are offered to click and to look.
    /// </summary>
    static Button[] Buttons() { return Object.FindObjectsOfType<Button>().Where(b => b.isActiveAndEnabled && b.IsInteractable()).ToArray(); }

    /// <summary>
    /// The label is the child Text, or the object's name when there is no Text or its text is
    /// empty.
    /// </summary>
    static string Label(Button b) { var t = b.GetComponentInChildren<Text>(); return t != null && t.text != "" ? t.text : b.name; }

    // What a player would see: the menu buttons, and where the level's things are on the screen.
    static void Look()
    {
        foreach (var b in Buttons())
            Console.WriteLine("  button \"" + Label(b) + "\"");
        // Things whose renderer is switched off are skipped; things with no renderer at all are
        // still shown.
        foreach (var name in Scenes.Things)
            if (GameObject.Find(name) is GameObject g && g.GetComponent<Renderer>()?.enabled != false)
                Where(name, g.transform);
        var menu = Object.FindObjectOfType<MenuInGame>();
        // The in-game menu's texts and targets are listed only while the game says the menu is
        // displayed.
        if (menu != null && GameManager.Instance.MenuDisplayed)
        {
            foreach (var text in menu.GetComponentsInChildren<TextMesh>())
                Console.WriteLine("  " + text.name + " \"" + text.text + "\"");
            // Disabled menu items are still listed, marked as disabled.
            foreach (var item in menu.GetComponentsInChildren<Gui3Object>())
                Where(item.name + (item is GUIButtonMenuItem b && !b.IsEnabled ? " (disabled)" : ""), item.transform);
        }
    }

    static void Where(string name, Transform t)
    {
        // Without a main camera there is no screen position to print.
        if (Camera.main == null)
            return;
        // Gives screen pixels with the origin at bottom-left, the same space tap takes.
        Vector3 p = Camera.main.WorldToScreenPoint(t.position);
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  {0} at screen ({1:0}, {2:0})", name, p.x, p.y));
    }
}
