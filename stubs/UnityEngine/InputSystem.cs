// Stand-in for Unity's Input System package (not Unity's code): the project-wide actions asset read from
// its JSON, actions read through their bindings, and controls that the host sets by path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public static partial class StandIn
    {
        internal static readonly Dictionary<string, Vector2> s_Controls = new Dictionary<string, Vector2>();

        /// <summary> Sets a control, such as "&lt;Keyboard&gt;/w" (1 pressed, 0 released) or "&lt;Mouse&gt;/position" in pixels. </summary>
        public static void SetControl(string path, Vector2 value) => s_Controls[path] = value;
    }
}

namespace UnityEngine.InputSystem
{
    public sealed class InputActionAsset
    {
        internal readonly List<InputAction> m_Actions = new List<InputAction>();

        public InputAction FindAction(string actionNameOrId) => m_Actions.FirstOrDefault(a => a.name == actionNameOrId);
    }

    public sealed class InputAction
    {
        /// <summary> Each binding as the control paths it reads: one path, or a 2DVector's up, down, left and right. </summary>
        internal readonly List<Dictionary<string, string>> m_Bindings = new List<Dictionary<string, string>>();

        public string name { get; internal set; }

        private static float Read(Dictionary<string, string> parts, string part) =>
            parts.TryGetValue(part, out string path) && StandIn.s_Controls.TryGetValue(path, out Vector2 value) ? value.magnitude : 0f;

        private IEnumerable<Vector2> Values() => m_Bindings.Select(parts => parts.TryGetValue("", out string path)
            ? StandIn.s_Controls.GetValueOrDefault(path)
            : new Vector2(Read(parts, "right") - Read(parts, "left"), Read(parts, "up") - Read(parts, "down")));

        /// <summary> The value of the most actuated binding. </summary>
        public TValue ReadValue<TValue>() where TValue : struct =>
            (TValue)(object)Values().OrderByDescending(v => v.sqrMagnitude).FirstOrDefault();

        public bool IsPressed() => Values().Any(v => v.magnitude >= 0.5f);
    }

    public static class InputSystem
    {
        private static InputActionAsset s_Actions;

        /// <summary> The project-wide actions, loaded from InputSystem_Actions.inputactions beside the build. </summary>
        public static InputActionAsset actions => s_Actions ??= Load(Path.Combine(AppContext.BaseDirectory, "InputSystem_Actions.inputactions"));

        private static InputActionAsset Load(string file)
        {
            var asset = new InputActionAsset();
            using JsonDocument json = JsonDocument.Parse(File.ReadAllText(file));
            foreach (JsonElement map in json.RootElement.GetProperty("maps").EnumerateArray())
            {
                foreach (JsonElement action in map.GetProperty("actions").EnumerateArray())
                {
                    asset.m_Actions.Add(new InputAction { name = action.GetProperty("name").GetString() });
                }
                foreach (JsonElement binding in map.GetProperty("bindings").EnumerateArray())
                {
                    InputAction action = asset.FindAction(binding.GetProperty("action").GetString());
                    string path = binding.GetProperty("path").GetString();
                    if (binding.GetProperty("isComposite").GetBoolean())
                    {
                        action.m_Bindings.Add(new Dictionary<string, string>());
                    }
                    else if (binding.GetProperty("isPartOfComposite").GetBoolean())
                    {
                        action.m_Bindings[^1][binding.GetProperty("name").GetString()] = path;
                    }
                    else
                    {
                        action.m_Bindings.Add(new Dictionary<string, string> { [""] = path });
                    }
                }
            }
            return asset;
        }
    }

    public sealed class Vector2Control
    {
        private readonly string m_Path;

        internal Vector2Control(string path)
        {
            m_Path = path;
        }

        public Vector2 value => StandIn.s_Controls.GetValueOrDefault(m_Path);
    }

    public sealed class Mouse
    {
        public static Mouse current { get; } = new Mouse();

        public Vector2Control position { get; } = new Vector2Control("<Mouse>/position");
    }

    public sealed class Gamepad
    {
        /// <summary> Null until the host has set a gamepad control. </summary>
        public static Gamepad current => StandIn.s_Controls.Keys.Any(path => path.StartsWith("<Gamepad>")) ? new Gamepad() : null;
    }
}
