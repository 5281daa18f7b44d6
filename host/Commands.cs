/*
 * Splits each typed line into a command word and the rest as its argument, then runs the matching
 * action against the live scene, stepping the engine by fixed frames where a press or a call must
 * take effect. Click finds a Type.Method by reflection over the game's and the engine's
 * assemblies, converts the typed words into its parameters and invokes it on a scene component;
 * any other click text goes to GUILayout.Press as a button label. Tap turns coordinates, a UI
 * object or a world object into a one-frame touch. Anything a command throws is printed as a
 * message and does not escape to the input loop.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host;

// The player's hands: typed commands that press buttons, touch the screen and let time pass.
public static class Commands
{
    /// <summary>
    /// Needs at least one dot between identifiers: "A.B" and "A.B.C" match, while "Play" or "Start
    /// Game" do not and are clicked as OnGUI labels.
    /// </summary>
    static readonly Regex typeMethod = new Regex(@"^[A-Za-z_]\w*(\.[A-Za-z_]\w*)+$");
    /// <summary>
    /// Parsing with the invariant culture reads "0.5" as a half whatever the machine's locale.
    /// </summary>
    static readonly CultureInfo invariant = CultureInfo.InvariantCulture;

    /// <summary>
    /// With the 1080 by 1920 screen the engine starts with, this is (540, 960); down, up and UI
    /// taps all press here.
    /// </summary>
    static Vector3 Centre { get { return new Vector3(Screen.width / 2f, Screen.height / 2f, 0f); } }

    public static void Execute(string line)
    {
        line = line.Trim();

        // Blank lines and lines starting with # are comments in a command script and do nothing.
        if (line.Length == 0 || line.StartsWith("#"))
            return;

        // Only the first space separates: "click A.B 3" gives command "click" and argument "A.B
        // 3", and a line without a space gets an empty argument.
        int space = line.IndexOf(' ');
        string command = space < 0 ? line : line.Substring(0, space);
        string argument = space < 0 ? "" : line.Substring(space + 1).Trim();

        try
        {
            switch (command)
            {
                case "click": Click(argument); break;
                case "tap": Tap(argument); break;
                case "down": Input.SetMouse(Centre, true); break;
                case "up": Input.SetMouse(Centre, false); break;
                // The typed amount goes straight to Engine.Run; text that is not a number throws,
                // and the catch below prints its message.
                case "wait": Engine.Run(float.Parse(argument, invariant)); break;
                // Sends a false then a true focus event, in that order.
                case "refocus": Engine.SendFocus(false); Engine.SendFocus(true); break;
                case "screen": PrintScreen(); break;
                default: Print("unknown command: " + line); break;
            }
        }
        catch (Exception e)
        {
            // Exceptions from a method invoked by Click arrive wrapped in
            // TargetInvocationException; unwrapping prints the game's own message instead of the
            // wrapper's.
            while (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;

            Print(e.Message);
        }
    }

    /// <summary>
    /// With no Output handler set, printed text is dropped.
    /// </summary>
    static void Print(string text) { Engine.Output?.Invoke(text); }

    /// <summary>
    /// One fixed engine step, taken after each press or call so its effect is processed before the
    /// next command.
    /// </summary>
    static void Frame() { Engine.Step(Engine.fixedStep); }

    // click Type.Method [args]: a button wired to that public method (missing optional arguments take their defaults);
    // click LABEL: an OnGUI button
    static void Click(string argument)
    {
        string[] words = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);

        // A first word that is not a dotted name sends the whole argument, spaces included, to
        // GUILayout.Press, so "click Start Game" presses the label "Start Game".
        if (words.Length == 0 || !typeMethod.IsMatch(words[0]))
        {
            GUILayout.Press(argument);
            Frame();
            return;
        }

        // Splitting at the last dot lets nested or namespaced types through: "A.B.M" gives type
        // "A.B" and method "M".
        int dot = words[0].LastIndexOf('.');
        string typeName = words[0].Substring(0, dot), methodName = words[0].Substring(dot + 1);
        string[] values = words.Skip(1).ToArray();
        // A type matches by short name, full name, or full name with the nested-type '+' written
        // as '.'; the game's assembly is searched before the engine's, and the first match is
        // used.
        var type = new[] { typeof(GameManager).Assembly, typeof(GameObject).Assembly }.SelectMany(a => a.GetTypes())
            .FirstOrDefault(t => t.Name == typeName || t.FullName == typeName || t.FullName.Replace('+', '.') == typeName);

        if (type == null)
        {
            Print("unknown type: " + typeName);
            return;
        }

        // Candidates are public methods of that name with no fewer parameters than typed values
        // and only optional ones left over; the fewest parameters wins. With one value, M(int)
        // beats M(int, bool b = false), and M(int, bool) without a default is skipped.
        var method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
            .Where(m => m.Name == methodName && values.Length <= m.GetParameters().Length && m.GetParameters().Skip(values.Length).All(p => p.IsOptional))
            .OrderBy(m => m.GetParameters().Length).FirstOrDefault();

        if (method == null)
        {
            Print("unknown method: " + words[0]);
            return;
        }

        // Static methods run with a null target; instance ones need a component of that type in
        // the scene.
        object target = method.IsStatic ? null : FindComponent(type);

        if (!method.IsStatic && target == null)
        {
            Print("no object of type " + typeName);
            return;
        }

        // Untyped trailing parameters take their declared defaults. Enum values parse by name
        // ignoring case, so "easy" binds to a member Easy; everything else goes through
        // Convert.ChangeType with the invariant culture, so "1.5" becomes 1.5f for a float. A
        // value that does not convert throws into the catch of Execute.
        object[] arguments = method.GetParameters().Select((p, i) => i >= values.Length ? p.DefaultValue
            : p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, values[i], true) : Convert.ChangeType(values[i], p.ParameterType, invariant)).ToArray();
        method.Invoke(target, arguments);
        Frame();
    }

    // the scene's object of that type: an active one first, else an inactive one
    static Component FindComponent(Type type)
    {
        // Holds the first inactive match, returned only when no active one is found.
        Component inactive = null;

        foreach (GameObject go in Engine.SceneObjects(true))
        {
            foreach (Component c in go.GetComponents<Component>())
            {
                // Null entries and components of other types are skipped; subclasses of the type
                // match too.
                if (c == null || !type.IsInstanceOfType(c))
                    continue;

                if (go.activeInHierarchy)
                    return c;

                inactive = inactive ?? c;
            }
        }

        return inactive;
    }

    // tap X Y, or tap NAME (the first active object of that name): a touch for one frame, released the next;
    // on UI, the release presses the button the object is in
    static void Tap(string argument)
    {
        // Exactly two numbers are screen coordinates, as in "tap 540 960"; anything else, a single
        // number included, is taken whole as an object name.
        string[] words = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float x, y;

        if (words.Length == 2 && float.TryParse(words[0], NumberStyles.Float, invariant, out x) && float.TryParse(words[1], NumberStyles.Float, invariant, out y))
        {
            Touch(new Vector3(x, y, 0f));
            return;
        }

        var go = Engine.SceneObjects(false).FirstOrDefault(o => o.name == argument);

        if (go == null)
        {
            Print("no active object: " + argument);
            return;
        }

        // a UI object: the touch lands on it, so the pointer is over UI
        if (go.transform is RectTransform)
        {
            Action onClick = null;

            // Climbs from the object through its parents and stops at the nearest one registered
            // in Scenes.Buttons; with none found the touch still happens but presses nothing.
            for (Transform t = go.transform; t != null && onClick == null; t = t.parent)
                Scenes.Buttons.TryGetValue(t.gameObject, out onClick);

            // Set only for the length of the touch; the finally clears it even when a frame
            // throws.
            EventSystem.pointerOverUI = true;

            try
            {
                // The touch goes to the screen centre, not to the object's rectangle; the button
                // is pressed through the release callback, not by position.
                Touch(Centre, onClick);
            }
            finally
            {
                EventSystem.pointerOverUI = false;
            }

            return;
        }

        var point = GameplayCamera().WorldToScreenPoint(go.transform.position);

        // A z of zero or less means the object lies behind the camera plane, where the projected x
        // and y would come out mirrored.
        if (point.z <= 0f)
            Print(argument + " is behind the camera");
        else
            Touch(new Vector3(point.x, point.y, 0f));
    }

    /// <summary>
    /// Press, one frame, release, then the callback before the second frame, so a UI button fires
    /// in the same frame as the release.
    /// </summary>
    static void Touch(Vector3 point, Action released = null)
    {
        Input.SetMouse(point, true);
        Frame();
        Input.SetMouse(point, false);
        released?.Invoke();
        Frame();
    }

    // the camera the player looks through: local mode's, the AR one, else the main camera
    static Camera GameplayCamera()
    {
        // Local mode's camera wins only while its object is active in the hierarchy, the AR camera
        // likewise, and Camera.main is the last resort, which may be null.
        var local = UnityEngine.Object.FindObjectOfType<LocalModeCamera>();

        if (local != null && local.cam != null && local.cam.gameObject.activeInHierarchy)
            return local.cam;

        var ar = UnityARCameraManager.GetCamera();
        return ar != null && ar.gameObject.activeInHierarchy ? ar : Camera.main;
    }

    // screen: the texts a player can read, one a line, after their object's name
    static void PrintScreen()
    {
        foreach (GameObject go in Engine.SceneObjects(false))
        {
            foreach (Text text in go.GetComponents<Text>())
            {
                // Disabled Text components are skipped; trailing newlines are trimmed and inner
                // ones become " | ", so "Score\n12\n" prints as "NAME: Score | 12".
                if (text.enabled)
                    Print(go.name + ": " + text.text.TrimEnd('\n').Replace("\n", " | "));
            }
        }
    }
}
