/*
 * Drives the game from text. Start calls Host.End, sets the prefs file, registers the scenes built
 * in Scenes and starts Main. Each Execute call then turns one command line into host mouse, key,
 * focus or pause input, or runs frames. Objects are found by name through a depth-first walk of
 * the active hierarchy. Taps and drags aim at the screen projection of a named object's box
 * collider through Camera.main. PrintScreen writes a report of GameController's dialogs, texts,
 * buttons, tutorial finger, castle, camera, cells and launchers to the same writer that gets the
 * error lines.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the host's part for the game: builds the scenes, runs frames and passes the player's typed
/// commands (click, drag, tap, key, wait, focus, pause, screen, quit).
/// </summary>
public class ConsolePlayer
{
    /// <summary>
    /// Every line this class prints goes to this writer, error messages and screen reports alike.
    /// </summary>
    readonly TextWriter output;

    public ConsolePlayer(TextWriter output)
    {
        this.output = output;
    }

    /// <summary>
    /// Program's read loop stops once this turns true.
    /// </summary>
    public bool Ended { get { return Host.QuitRequested; } }

    /// <summary>Starts the game on the given prefs file, as a launch does.</summary>
    public void Start(string prefsFile)
    {
        Host.End();
        Host.SetPrefsFile(prefsFile);
        Scenes.Register();
        Host.Start("Main");
        // Runs the game for 1 before any command is read, in the same unit that the wait command
        // passes to Host.Run.
        Host.Run(1);
    }

    public void Execute(string line)
    {
        // Empty entries are dropped, so repeated spaces between words do no harm. A blank line, or
        // one whose first word starts with #, is skipped without output.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
            return;
        switch (words[0])
        {
            case "click":
                // The optional third word picks the nth matching button, counting from 1. For
                // example, "click btnShop 2" presses the second active object named btnShop that
                // has a Button.
                Click(words[1], words.Length > 2 ? int.Parse(words[2]) : 1);
                break;
            case "drag":
                // Every word after "drag" is an object name, passed on in the order typed.
                Drag(words[1..]);
                break;
            case "tap":
                Vector3? point = ScreenPoint(words[1]);
                // A null point means the name was not found and ScreenPoint has already printed
                // why, so no press is sent.
                if (point == null)
                    break;
                Host.MouseDown(point.Value);
                Host.MouseUp();
                Host.Run(0.2f);
                break;
            case "key":
                // The word must name a KeyCode member with exact casing, for example "Escape",
                // because this Enum.Parse overload is case-sensitive.
                Host.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                break;
            case "wait":
                // The invariant culture makes "0.5" parse the same way under any system locale.
                Host.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "focus":
                Host.Focus(bool.Parse(words[1]));
                // A short run after the focus or pause change lets the game handle it before the
                // next command is read.
                Host.Run(0.2f);
                break;
            case "pause":
                Host.Pause(bool.Parse(words[1]));
                Host.Run(0.2f);
                break;
            case "screen":
                PrintScreen();
                break;
            case "quit":
                Host.Quit();
                break;
            default:
                output.WriteLine("unknown command: " + words[0]);
                break;
        }
    }

    /// <summary>Active objects in hierarchy order.</summary>
    static IEnumerable<GameObject> Active()
    {
        // Pre-order depth-first walk with an explicit stack. Roots and children are pushed in
        // reverse so they pop in their own order. An inactive object is skipped together with its
        // whole subtree, because its children are never pushed. Example: roots A (children A1, A2)
        // and B yield A, A1, A2, B; if A is inactive, only B.
        Stack<Transform> stack = new Stack<Transform>();
        GameObject[] roots = Host.Roots();
        for (int i = roots.Length - 1; i >= 0; i--)
            stack.Push(roots[i].transform);
        while (stack.Count > 0)
        {
            Transform t = stack.Pop();
            if (!t.gameObject.activeSelf)
                continue;
            yield return t.gameObject;
            for (int i = t.childCount - 1; i >= 0; i--)
                stack.Push(t.GetChild(i));
        }
    }

    static GameObject Find(string name)
    {
        // Returns the first match in walk order, so with duplicate names the one nearest the top
        // of the hierarchy wins. Returns null when nothing matches.
        foreach (GameObject go in Active())
            if (go.name == name)
                return go;
        return null;
    }

    void Click(string name, int n)
    {
        foreach (GameObject go in Active())
        {
            Button button = go.GetComponent<Button>();
            // n only counts down on objects that both match the name and have a Button, so it
            // reaches zero at the nth such object. An n of 0 or less never reaches zero and ends
            // in "no button".
            if (go.name == name && button != null && --n == 0)
            {
                // The press is reported as locked when Press returns false. Frames run in either
                // case.
                if (!button.Press())
                    output.WriteLine(name + " is locked");
                Host.Run(0.2f);
                return;
            }
        }
        output.WriteLine("no button " + name);
    }

    /// <summary>A shown object's point on the screen: the centre of its collider, else its position; else a line and null.</summary>
    Vector3? ScreenPoint(string name)
    {
        GameObject go = Find(name);
        if (go == null)
        {
            output.WriteLine("nothing named " + name + " is shown");
            return null;
        }
        // GetComponentInChildren also checks the object itself. For example, "Cell3" has no
        // collider of its own but its Pad child does, so a tap on Cell3 aims at the pad's centre.
        BoxCollider box = go.GetComponentInChildren<BoxCollider>();
        // The world point is projected through Camera.main, which is the camera that Scenes tags
        // "MainCamera".
        return Camera.main.WorldToScreenPoint(box != null ? box.WorldCenter : go.transform.position);
    }

    /// <summary>Presses at the first object, moves through each next one in turn, releases at the last.</summary>
    void Drag(string[] names)
    {
        // Each missing name prints its own line. Any null then cancels the drag before the mouse
        // is pressed.
        Vector3?[] points = Array.ConvertAll(names, ScreenPoint);
        if (Array.IndexOf(points, null) >= 0)
            return;
        Host.MouseDown(points[0].Value);
        // Each leg sends 10 moves at fractions 0.1 to 1.0, so every leg ends exactly on its target
        // point. Three names give 20 moves; one name gives a press and a release with no moves.
        for (int leg = 1; leg < points.Length; leg++)
            for (int i = 1; i <= 10; i++)
                Host.MouseMove(Vector3.Lerp(points[leg - 1].Value, points[leg].Value, i / 10f));
        Host.MouseUp();
        Host.Run(0.5f);
    }

    void PrintScreen()
    {
        GameController gc = GameController.inst;
        string dialog = "none";
        // If several dialogs are active, the last one in the list is reported. If none is, the
        // report says "none".
        foreach (GameObject d in gc.DialogManager.m_dialogsPortrait.Dialogs)
            if (d.activeInHierarchy)
                dialog = d.name;
        output.WriteLine("dialog: " + dialog);
        if (gc.DialogManager.m_waitScreen.activeInHierarchy)
            output.WriteLine("wait screen");

        Transform finger = null;
        output.WriteLine("texts:");
        foreach (GameObject go in Active())
        {
            // A Text component is read first and a TextMeshProUGUI only when there is none.
            // Objects with empty text are left out.
            string text = go.GetComponent<Text>()?.text ?? go.GetComponent<TextMeshProUGUI>()?.text;
            if (!string.IsNullOrEmpty(text))
                output.WriteLine("  " + go.name + ": " + text);
            // If more than one object is named Finger, the last one in walk order is used.
            if (go.name == "Finger")
                finger = go.transform;
        }
        output.WriteLine("buttons:");
        Button nearest = null;
        foreach (GameObject go in Active())
        {
            Button button = go.GetComponent<Button>();
            if (button == null)
                continue;
            output.WriteLine("  " + go.name + (button.IsInteractable() ? "" : " (locked)"));
            // Keeps the button whose world position lies closest to the finger. The search only
            // runs when a finger was seen in the text pass.
            if (finger != null && (nearest == null || Vector3.Distance(go.transform.position, finger.position) < Vector3.Distance(nearest.transform.position, finger.position)))
                nearest = button;
        }
        if (finger != null)
            output.WriteLine("finger: at " + (nearest != null && Vector3.Distance(nearest.transform.position, finger.position) < 60 ? nearest.name : finger.position.ToString()));

        Castle castle = gc.GetCastle();
        if (castle != null)
            output.WriteLine("castle: Level" + gc.GetCastleManager().buildingIndex + ", phase " + (castle.currentPhase + 1) + " of " + castle.phases.Length);
        CinemachineBrain brain = Camera.main.GetComponent<CinemachineBrain>();
        // The dolly is read from whichever virtual camera is live; Scenes builds one, "CM vcam".
        CinemachineTrackedDolly dolly = brain.ActiveVirtualCamera.VirtualCameraGameObject.GetComponent<CinemachineTrackedDolly>();
        output.WriteLine("camera: dolly " + dolly.m_PathPosition.ToString("0.00", CultureInfo.InvariantCulture) + ", field of view " + Camera.main.fieldOfView.ToString("0", CultureInfo.InvariantCulture));

        output.WriteLine("cells:");
        for (int i = 0; i < gc.cells.Length; i++)
        {
            // Cells whose place is inactive in the hierarchy are left out of the report.
            if (!gc.cells[i].gameObject.activeInHierarchy)
                continue;
            Cell cell = gc.cells[i].cell;
            // An occupied cell shows its rocket data name, plus the launcher name when a launcher
            // is linked to it.
            output.WriteLine("  " + gc.cells[i].name + ": " + (cell.Empty ? "empty" : cell.rocketData.name + (cell.LinkedLauncher != null ? " (in " + cell.LinkedLauncher.name + ")" : "")));
        }
        output.WriteLine("launchers:");
        foreach (Launcher launcher in gc.launchers)
            if (launcher.gameObject.activeInHierarchy)
                output.WriteLine("  " + launcher.name + ": " + (launcher.IsEmpty() ? "empty" : launcher.rocketData.name));
    }
}
