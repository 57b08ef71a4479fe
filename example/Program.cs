// The start: builds the archery range scene, hosts the portal's stand-in page and runs the engine
// stand-in's loop on commands read from standard input, one a line.
using System;
using System.Globalization;
using System.Linq;
using Kongregate;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Start runs once before the loop; after that every input line becomes one command, and the
    /// loop ends when input runs out.
    /// </summary>
    public static void Main()
    {
        Commands.Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // When input is piped from a file, each command is echoed with a "> " prefix so the
            // transcript shows it next to its output.
            if (Console.IsInputRedirected)
            {
                Console.WriteLine("> " + line);
            }

            Commands.Run(line);
        }
    }
}

public static class Commands
{
    /// <summary>
    /// Every step advances the engine by this fixed 0.02, which is 50 frames per second of game
    /// time.
    /// </summary>
    private const float FrameTime = 0.02f;

    private static KongregatePage page;

    /// <summary>
    /// Registers and loads the scene in the portal's page, and runs its first frame.
    /// </summary>
    public static void Start()
    {
        page = new KongregatePage();
        // Set before LoadScene and the first Step, so the scene can reach the page from its very
        // first frame.
        Application.ExternalPage = page.Eval;
        Engine.RegisterScene(ArcheryRange.SceneName, ArcheryRange.Build);
        Engine.LoadScene(ArcheryRange.SceneName);
        Engine.Step(FrameTime);
    }

    public static void Run(string line)
    {
        // Runs of spaces count as one and leading spaces are dropped, so an empty or blank line
        // yields no words and returns at the "" case without any output.
        var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        // A missing argument throws IndexOutOfRangeException and an unreadable number throws
        // FormatException; both, like an unknown command, fall through to the usage line.
        try
        {
            switch (words.Length == 0 ? "" : words[0])
            {
                case "":
                    return;
                case "wait":
                    // The reply repeats the argument as it was typed, not the whole number of
                    // frames actually run.
                    Wait(Number(words[1]));
                    Console.WriteLine("waited " + words[1] + " s");
                    return;
                case "mouse":
                    Input.SetAxis("Mouse X", Number(words[1]));
                    Input.SetAxis("Mouse Y", Number(words[2]));
                    Wait(Number(words[3]));
                    Input.SetAxis("Mouse X", 0);
                    Input.SetAxis("Mouse Y", 0);
                    Console.WriteLine("moved the mouse by (" + words[1] + ", " + words[2] + ") for " + words[3] + " s");
                    return;
                case "down":
                case "up":
                    Press(words[1], words[0] == "down");
                    return;
                case "hold":
                    // Each Press steps a frame of its own, so "hold B 1" runs 1 + 50 + 1 = 52
                    // frames.
                    Press(words[1], true);
                    Wait(Number(words[2]));
                    Press(words[1], false);
                    return;
                case "click":
                    Click(words[1]);
                    return;
                case "slide":
                    Slide(Number(words[1]));
                    return;
                case "signin":
                    Console.WriteLine(page.SignIn(words[1], words[2]) ? "signed in" : "no registration box is shown");
                    return;
                case "show":
                    Show();
                    return;
            }
        }
        catch (IndexOutOfRangeException)
        {
        }
        catch (FormatException)
        {
        }

        Console.WriteLine("commands: wait S, mouse X Y S, down B, up B, hold B S, click NAME, slide V, signin ID NAME, show");
    }

    public static void Wait(float seconds)
    {
        // The frame count is seconds / 0.02 rounded to a whole number, e.g. 0.5 gives 25 frames;
        // zero or negative seconds run no frames.
        for (var frames = (int)Math.Round(seconds / FrameTime); frames > 0; frames--)
        {
            Engine.Step(FrameTime);
        }
    }

    private static void Press(string button, bool down)
    {
        Input.SetButton(button, down);
        // One frame is stepped right after the change, so the change lands in a frame before the
        // reply is printed.
        Engine.Step(FrameTime);
        Console.WriteLine((down ? "pressed " : "released ") + button);
    }

    /// <summary>
    /// Presses a button of the open menu, as the scene wires it, if the menu takes clicks.
    /// </summary>
    private static void Click(string name)
    {
        var menu = OpenMenu();
        // A closed menu counts as none (see OpenMenu), and a menu whose CanvasGroup is not
        // interactable ignores clicks.
        if (menu == null || !menu.GetComponent<CanvasGroup>().interactable)
        {
            Console.WriteLine("no menu takes clicks now");
        }
        else if (!ArcheryRange.Buttons[menu].ContainsKey(name) || ((name == "Save" || name == "Cancel") && !ShowsSensitivity(menu)))
        {
            // Reached for names not wired to this menu, and for Save and Cancel while the
            // sensitivity panel is hidden, even though both settings menus wire them.
            Console.WriteLine(menu.gameObject.name + " has no " + name + " button");
        }
        else
        {
            // Two frames: a scene that the click loads gets its first frame too.
            ArcheryRange.Buttons[menu][name]();
            Wait(2 * FrameTime);
            Console.WriteLine("clicked " + name + " on " + menu.gameObject.name);
        }
    }

    private static void Slide(float value)
    {
        var menu = OpenMenu();
        // ShowsSensitivity is false for a null menu or one that is not an ArcheryMenu, so the cast
        // below only runs on an ArcheryMenu.
        if (!ShowsSensitivity(menu))
        {
            Console.WriteLine("no sensitivity slider is shown");
            return;
        }

        var slider = ((ArcheryMenu)menu).SensitivitySlider;
        // The value printed is read back from the slider, not the one typed.
        slider.value = value;
        Console.WriteLine("slider at " + slider.value);
    }

    /// <summary>
    /// Prints what the screen shows.
    /// </summary>
    private static void Show()
    {
        var menu = OpenMenu();
        Console.WriteLine("menu: " + (menu == null ? "none" : menu.gameObject.name));
        // Only texts on active objects are listed, because GetComponentsInChildren skips inactive
        // ones.
        foreach (var text in menu == null ? new Text[0] : menu.GetComponentsInChildren<Text>())
        {
            Console.WriteLine("  " + text.gameObject.name + ": " + text.text);
        }

        if (ShowsSensitivity(menu))
        {
            var slider = ((ArcheryMenu)menu).SensitivitySlider;
            Console.WriteLine("  sensitivity slider: " + slider.value + " (" + slider.minValue + ".." + slider.maxValue + ")");
        }

        var hud = menu as ArcheryHud;
        if (hud != null)
        {
            var crosshair = hud.CrosshairPanel;
            Console.WriteLine("crosshair: " + (crosshair.activeSelf ? "shown, size " + ((RectTransform)crosshair.transform).sizeDelta.x.ToString("0.0") : "hidden"));
        }

        var view = ArcheryRange.Rig.transform.localEulerAngles;
        Console.WriteLine("view: pitch " + Signed(view.x) + ", yaw " + Signed(view.y) + ", field of view " + Camera.main.fieldOfView.ToString("0.0")
            + "; bow " + ArcheryRange.Bow.GetCurrentBowState());
        foreach (var target in ArcheryRange.Targets.Where(t => t.IsActive))
        {
            Console.WriteLine("target " + target.gameObject.name + " up at " + target.transform.position);
        }

        foreach (var label in ArcheryRange.Pool.GetComponentsInChildren<FlyingScore>().Where(l => l.renderer.enabled))
        {
            Console.WriteLine("label \"" + label.GetComponent<TextMesh>().text + "\" at " + label.transform.position + ", scale " + label.transform.localScale.x.ToString("0.00"));
        }

        foreach (var arrow in ArcheryRange.Pool.GetComponentsInChildren<ArrowProjectile>())
        {
            Console.WriteLine("arrow in flight at " + arrow.transform.position);
        }

        // Arrow props count as stuck when they sit under a target or obstacle root, and each one
        // is named by its direct parent.
        foreach (var prop in ArcheryRange.TargetHolders.SelectMany(t => t.GetComponentsInChildren<PooledGameObject>()))
        {
            Console.WriteLine("arrow stuck in " + prop.transform.parent.gameObject.name + " at " + prop.transform.position);
        }

        Console.WriteLine("cursor: " + (Screen.showCursor ? "visible" : "hidden") + (Screen.lockCursor ? ", locked" : ", not locked"));
    }

    private static Menu OpenMenu()
    {
        var menu = ArcheryRange.MenuManager.CurrentMenu;
        // A current menu that is not open counts as none, so every command treats it as having no
        // menu.
        return menu != null && menu.IsOpen ? menu : null;
    }

    private static bool ShowsSensitivity(Menu menu)
    {
        return menu is ArcheryMenu && ((ArcheryMenu)menu).ShowsSensitivity;
    }

    private static string Signed(float angle)
    {
        // DeltaAngle maps 0..360 to −180..180, e.g. 350 prints -10.0; adding 0f turns an exact
        // negative zero into positive zero, so it prints as 0.0.
        return (Mathf.DeltaAngle(0, angle) + 0f).ToString("0.0");
    }

    private static float Number(string word)
    {
        // Invariant culture, so "0.5" parses with a dot whatever the machine's locale.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }
}
