// The host: does Unity's part for the game scripts. It loads the scenes that Scenes.cs builds, runs
// frames, takes typed commands one a line and prints the screen after each wait.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PixelPlay.OffScreenIndicator;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Reads until input ends or the game asks to quit. QuitRequested is tested before each
    /// ReadLine, so no line is read after a quit, and the last message tells which of the two ended
    /// the loop.
    /// </summary>
    public static void Main()
    {
        Scenes.Start();
        Console.WriteLine("Commands: wait N, click LABEL, hover LABEL, leave, press PATH, release PATH, mouse X Y, stick PATH X Y");
        string line;
        while (!StandIn.QuitRequested && (line = Console.ReadLine()) != null)
        {
            Execute(line, Console.Out);
        }
        Console.WriteLine(StandIn.QuitRequested ? "Application.Quit: the game has ended." : "End of input.");
    }

    /// <summary> Carries out one typed command. </summary>
    public static void Execute(string line, TextWriter output)
    {
        // Splitting on spaces with empty entries removed tolerates extra spaces: "click  How   To
        // Play" gives the words click, How, To and Play, and rest becomes "How To Play".
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # return before the echo, so they leave no trace in
        // the output.
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return;
        }
        string rest = string.Join(" ", words.Skip(1));
        output.WriteLine("> " + line.Trim());
        // Each case has a guard on word count or parsing. A line that has a known command word but
        // fails its guard leaves the switch and is reported as unknown, like a wrong word.
        switch (words[0])
        {
            case "wait" when words.Length == 2 && int.TryParse(words[1], out int frames):
                // Frames run one at a time and stop early once a quit is requested. An N of zero
                // or less runs no frames, but the screen is still printed.
                for (int i = 0; i < frames && !StandIn.QuitRequested; i++)
                {
                    StandIn.RunFrame();
                }
                PrintScreen(output);
                return;
            case "click" or "hover" when words.Length > 1:
                // A match on the shown label wins over a match on the object's name, and both
                // ignore case. Among several matches, the first in ActiveObjects order is taken.
                GameObject target = PointerTargets().FirstOrDefault(t => string.Equals(Label(t), rest, StringComparison.OrdinalIgnoreCase))
                    ?? PointerTargets().FirstOrDefault(t => string.Equals(t.name, rest, StringComparison.OrdinalIgnoreCase));
                if (target == null)
                {
                    output.WriteLine($"No active button or pointer target '{rest}'.");
                    return;
                }
                StandIn.MovePointer(target);
                if (words[0] == "click")
                {
                    StandIn.Click();
                }
                return;
            case "leave" when words.Length == 1:
                StandIn.MovePointer(null);
                return;
            case "press" or "release" when words.Length == 2:
                // press writes (1, 0) and release writes (0, 0), so the X component carries the
                // button state.
                StandIn.SetControl(words[1], new Vector2(words[0] == "press" ? 1f : 0f, 0f));
                return;
            case "mouse" when words.Length == 3 && TryVector(words[1], words[2], out Vector2 pixels):
                // Clears any pointer target set by click or hover, as leave does, before the mouse
                // position is set in pixels.
                StandIn.MovePointer(null);
                StandIn.SetControl("<Mouse>/position", pixels);
                return;
            case "stick" when words.Length == 4 && TryVector(words[2], words[3], out Vector2 stick):
                StandIn.SetControl(words[1], stick);
                return;
        }
        output.WriteLine($"Unknown command '{line.Trim()}'.");
    }

    private static bool TryVector(string x, string y, out Vector2 value)
    {
        // The non-short-circuit & runs both parses, which the compiler needs before both out
        // values can be used. value is assigned even when a parse fails, and only the returned
        // flag says to ignore it.
        bool ok = float.TryParse(x, out float vx) & float.TryParse(y, out float vy);
        value = new Vector2(vx, vy);
        return ok;
    }

    /// <summary>
    /// Inactive roots, such as the Assets root built in Scenes, are skipped, and so are inactive
    /// children. Each root comes with its active descendants, and the order of the roots is
    /// unspecified.
    /// </summary>
    private static IEnumerable<GameObject> ActiveObjects() =>
        SceneRoots().SelectMany(root => root.GetComponentsInChildren<Transform>()).Select(t => t.gameObject);

    private static IEnumerable<GameObject> SceneRoots() =>
        UnityEngine.Object.FindObjectsByType<Transform>(FindObjectsInactive.Exclude, FindObjectsSortMode.None)
            .Where(t => t.parent == null).Select(t => t.gameObject);

    /// <summary>
    /// A pointer target is any active object with a Button or with a component that handles pointer
    /// enter.
    /// </summary>
    private static IEnumerable<GameObject> PointerTargets() =>
        ActiveObjects().Where(go => go.GetComponent<Button>() != null || go.GetComponent<IPointerEnterHandler>() != null);

    /// <summary>
    /// The first active TMP_Text on the object or its children gives the label; without one, the
    /// object's name is used.
    /// </summary>
    private static string Label(GameObject go) => go.GetComponentInChildren<TMP_Text>()?.text ?? go.name;

    private static void PrintScreen(TextWriter output)
    {
        // Prints one block per wait: time and scene, then UI, previews, ships, spawned objects,
        // audio, charge bars, vignette, camera and reticle. Parts whose objects are absent are
        // left out.
        output.WriteLine($"--- time {Time.time:F2} s, scene {SceneManager.GetActiveScene().name}");
        var ui = new List<string>();
        foreach (GameObject go in ActiveObjects())
        {
            // Each object adds at most one UI entry. A button is shown by its label; otherwise
            // non-empty text whose parent is not a button, so button labels are not shown twice;
            // otherwise an image with a sprite.
            if (go.GetComponent<Button>() != null)
            {
                ui.Add($"[{Label(go)}]");
            }
            else if (go.GetComponent<TMP_Text>() is TMP_Text text && go.transform.parent.GetComponent<Button>() == null && text.text != "")
            {
                ui.Add($"\"{text.text}\"");
            }
            else if (go.GetComponent<Image>() is Image image && image.sprite != null)
            {
                ui.Add($"<picture {image.sprite.name}>");
            }
        }
        if (ui.Count > 0)
        {
            output.WriteLine("ui: " + string.Join(" ", ui));
        }
        // Previews are listed only for ship buttons that hold an instance, with that instance's
        // turn about the vertical axis.
        foreach (ShipButtonController button in UnityEngine.Object.FindObjectsByType<ShipButtonController>(FindObjectsInactive.Exclude, FindObjectsSortMode.None))
        {
            if (button.m_ShipInstance != null)
            {
                output.WriteLine($"preview {button.m_ShipInstance.name}, turned to {button.m_ShipInstance.eulerAngles.y:F0} deg");
            }
        }

        SessionManager session = UnityEngine.Object.FindAnyObjectByType<SessionManager>();
        // With a SessionManager, its AllShips list is used; without one, every active Ship is
        // found directly.
        IEnumerable<Ship> ships = session?.AllShips
            ?? (IEnumerable<Ship>)UnityEngine.Object.FindObjectsByType<Ship>(FindObjectsInactive.Exclude, FindObjectsSortMode.None);
        foreach (Ship ship in ships)
        {
            Vector3 position = ship.m_Transform.position;
            // Dead takes precedence over alert, and alert can appear only for ships driven by
            // ShipBrainAI.
            string state = ship.IsDead ? ", dead" : ship.Brain is ShipBrainAI ai && ai.IsAlert ? ", alert" : "";
            IndicatorTarget indicator = ship.GetComponentInChildren<IndicatorTarget>();
            output.WriteLine($"ship {ship.name} at ({position.x:F1}, {position.z:F1}) heading {ship.m_Transform.eulerAngles.y:F0}, "
                + $"health {ship.Health:F0}/{ship.m_MaxHealth:F0}{state}{(indicator != null && indicator.enabled ? ", indicator" : "")}");
        }

        // Counts copies by name with "(Clone)" removed, so two live Explosion copies print
        // "Explosion 2". Ships, objects parented directly to a Hardpoint, and buttons are left
        // out.
        var counts = ActiveObjects()
            .Where(go => go.name.EndsWith("(Clone)") && go.GetComponent<Ship>() == null && go.transform.parent?.GetComponent<Hardpoint>() == null
                && go.GetComponent<Button>() == null)
            .GroupBy(go => go.name.Replace("(Clone)", "")).Select(g => $"{g.Key} {g.Count()}");
        output.WriteLine("objects: " + string.Join(", ", counts));

        var sounds = UnityEngine.Object.FindObjectsByType<AudioSource>(FindObjectsInactive.Exclude, FindObjectsSortMode.None)
            .Where(source => source.isPlaying).Select(source => $"{source.clip.name} {source.volume:F2}");
        output.WriteLine("audio: " + string.Join(", ", sounds));

        // Charge bars are read back from each renderer's property block as two colours, named
        // through ColorName, plus a charge level.
        if (session?.PlayerShip != null)
        {
            var block = new MaterialPropertyBlock();
            foreach (Hardpoint hardpoint in session.PlayerShip.Hardpoints.Where(h => h.m_ChargeBar != null))
            {
                hardpoint.m_ChargeBar.GetPropertyBlock(block);
                output.WriteLine($"charge {hardpoint.name}: {ColorName(block.GetColor("_ColorNegative"))}/{ColorName(block.GetColor("_ColorPositive"))} "
                    + $"at {block.GetFloat("_ChargeLevel"):F2}");
            }
        }
        Volume volume = UnityEngine.Object.FindAnyObjectByType<Volume>();
        if (volume != null && volume.profile.TryGet(out Vignette vignette))
        {
            output.WriteLine($"vignette {vignette.intensity.value:F2}");
        }
        if (Camera.main != null)
        {
            output.WriteLine($"camera at {Camera.main.transform.position}");
        }
        MouseReticle reticle = UnityEngine.Object.FindAnyObjectByType<MouseReticle>();
        if (reticle != null)
        {
            output.WriteLine($"reticle at {reticle.TargetPosition}{(reticle.m_ModelRoot.gameObject.activeSelf ? "" : ", hidden")}");
        }
    }

    /// <summary> The charge configuration's name for a colour, as the screen shows it. </summary>
    public static string ColorName(Color color)
    {
        // Compares the colour exactly with the six configured colours in order, so the first equal
        // one gives the name. With no match, the default tuple has a null name and Color.ToString
        // is printed instead.
        WeaponChargeConfiguration config = Scenes.ChargeConfig;
        var names = new (Color, string)[]
        {
            (config.m_ColorReady, "ready"), (config.m_ColorChargeCold, "charge-cold"), (config.m_ColorChargeHot, "charge-hot"),
            (config.m_ColorFiring, "firing"), (config.m_ColorReloadHot, "reload-hot"), (config.m_ColorReloadCold, "reload-cold"),
        };
        return names.FirstOrDefault(pair => pair.Item1.Equals(color)).Item2 ?? color.ToString();
    }
}
