// Stand-in for Unity's frame, time, coroutines, logging and scene loading (not Unity's code), written
// from the calls that the game scripts make and from Unity's documented behaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Every frame advances exactly 1/60 s here, and fixed steps follow that clock in 0.02 s
        /// units. Unity measures the real time between frames.
        /// </summary>
        public static float deltaTime { get; internal set; } = StandIn.k_FrameTime;
        public static float fixedDeltaTime => StandIn.k_FixedTime;
        /// <summary>
        /// Read inside FixedUpdate this still gives the frame's time, whereas Unity then returns
        /// Time.fixedTime.
        /// </summary>
        public static float time => (float)StandIn.s_Time;
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_WaitFrame;
        internal int m_WaitEndOfFrame;
        internal double m_WaitUntil;
        internal bool m_Done;
    }

    /// <summary>
    /// Log writes to standard output, and the two error calls write to standard error and the
    /// Errors list. Unity sends all three to its console and log file.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
            StandIn.Errors.Add(message.ToString());
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine(exception);
            StandIn.Errors.Add(exception.ToString());
        }
    }

    public static class Application
    {
        /// <summary>
        /// Only sets the flag for the host, whereas Unity closes the running player and ignores the
        /// call in the Editor.
        /// </summary>
        public static void Quit() => StandIn.QuitRequested = true;
    }

    public static partial class StandIn
    {
        internal const float k_FrameTime = 1f / 60f;
        internal const float k_FixedTime = 0.02f;

        internal static double s_Time;
        private static int s_Frame;
        private static int s_FixedSteps;
        private static int s_EndOfFrames;
        private static string s_PendingScene;
        private static readonly HashSet<string> s_BuildScenes = new HashSet<string>();

        /// <summary> Set by Application.Quit; the host stops when it sees it. </summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary> Puts a scene on the build list, so that SceneManager.LoadScene takes its name. </summary>
        public static void AddBuildScene(string name) => s_BuildScenes.Add(name);

        internal static void LoadScene(string name)
        {
            if (!s_BuildScenes.Contains(name))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            s_PendingScene = name;
        }

        /// <summary> Runs one frame: the fixed steps that are due, Update, coroutines, then the end of the frame. </summary>
        public static void RunFrame()
        {
            s_Frame++;
            s_Time = s_Frame * (double)k_FrameTime;
            while ((s_FixedSteps + 1) * (double)k_FixedTime <= s_Time + 1e-9)
            {
                s_FixedSteps++;
                Time.deltaTime = k_FixedTime;
                Pass("Start");
                Pass("FixedUpdate");
                Physics.Step(k_FixedTime);
            }
            Time.deltaTime = k_FrameTime;
            Pass("Start");
            Pass("Update");
            foreach (Coroutine coroutine in s_Coroutines.ToArray())
            {
                if (!coroutine.m_Done && IsReady(coroutine))
                {
                    Run(coroutine);
                }
            }

            s_EndOfFrames++;
            foreach (Coroutine coroutine in s_Coroutines.ToArray())
            {
                if (!coroutine.m_Done && coroutine.m_Wait is WaitForEndOfFrame && coroutine.m_WaitEndOfFrame < s_EndOfFrames)
                {
                    Run(coroutine);
                }
            }
            foreach ((Object obj, double due) in s_PendingDestroys.ToArray())
            {
                if (due <= s_Time + 1e-9)
                {
                    s_PendingDestroys.Remove((obj, due));
                    DestroyNow(obj);
                }
            }
            if (s_PendingScene != null)
            {
                string scene = s_PendingScene;
                s_PendingScene = null;
                foreach (GameObject go in s_Objects.Where(go => go.transform.m_Parent is null && !go.m_KeepOnLoad).ToArray())
                {
                    DestroyNow(go);
                }
                SceneManager.s_ActiveScene = new Scene(scene);
                SceneManager.sceneLoaded?.Invoke(SceneManager.s_ActiveScene, LoadSceneMode.Single);
            }
        }

        /// <summary> Clears every object, coroutine, clock, log, scene and input state, as a new start. </summary>
        public static void Reset()
        {
            foreach (GameObject go in s_Objects.Where(go => go.transform.m_Parent is null).ToArray())
            {
                DestroyNow(go);
            }
            s_Objects.Clear();
            s_Coroutines.Clear();
            s_PendingDestroys.Clear();
            s_BuildScenes.Clear();
            s_PendingScene = null;
            s_Time = 0;
            s_Frame = s_FixedSteps = s_EndOfFrames = 0;
            Time.deltaTime = k_FrameTime;
            Errors.Clear();
            QuitRequested = false;
            SceneManager.s_ActiveScene = default;
            SceneManager.sceneLoaded = null;
            s_Controls.Clear();
            s_Pointer = null;
            Random.InitState(0);
        }

        private static void Pass(string message)
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                foreach (Component component in go.m_Components.ToArray())
                {
                    if (component is MonoBehaviour behaviour && !behaviour.m_Destroyed && behaviour.m_OnEnableCalled
                        && behaviour.m_Started != (message == "Start"))
                    {
                        behaviour.m_Started = true;
                        Send(behaviour, message);
                    }
                }
            }
        }

        private static bool IsReady(Coroutine coroutine) => coroutine.m_Wait switch
        {
            WaitForEndOfFrame => false,
            Coroutine other => other.m_Done,
            WaitForSeconds => s_Frame > coroutine.m_WaitFrame && s_Time + 1e-9 >= coroutine.m_WaitUntil,
            _ => s_Frame > coroutine.m_WaitFrame,
        };

        /// <summary> Runs the coroutine up to its next yield; a yielded IEnumerator runs nested at once. </summary>
        internal static void Run(Coroutine coroutine)
        {
            while (!coroutine.m_Done)
            {
                IEnumerator routine = coroutine.m_Stack.Peek();
                bool more;
                try
                {
                    more = routine.MoveNext();
                }
                catch (Exception e)
                {
                    // As in Unity, the exception is logged and the whole coroutine ends.
                    Debug.LogException(e);
                    more = false;
                    coroutine.m_Stack.Clear();
                    coroutine.m_Stack.Push(routine);
                }
                if (coroutine.m_Done)
                {
                    return;
                }
                if (!more)
                {
                    coroutine.m_Stack.Pop();
                    if (coroutine.m_Stack.Count == 0)
                    {
                        coroutine.m_Done = true;
                        s_Coroutines.Remove(coroutine);
                    }
                    continue;
                }
                if (routine.Current is IEnumerator nested)
                {
                    coroutine.m_Stack.Push(nested);
                    continue;
                }
                coroutine.m_Wait = routine.Current;
                coroutine.m_WaitFrame = s_Frame;
                coroutine.m_WaitEndOfFrame = s_EndOfFrames;
                coroutine.m_WaitUntil = s_Time + ((routine.Current as WaitForSeconds)?.m_Seconds ?? 0f);
                return;
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in s_Coroutines.Where(c => ReferenceEquals(c.m_Owner, owner)).ToArray())
            {
                coroutine.m_Done = true;
                s_Coroutines.Remove(coroutine);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public readonly struct Scene
    {
        /// <summary>
        /// Holds only a name, whereas Unity's Scene also reports build index, path, load state and
        /// root objects.
        /// </summary>
        public Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    public static class SceneManager
    {
        internal static Scene s_ActiveScene;

        /// <summary>
        /// A plain Action field here, so any caller may assign or invoke it. Unity declares it as
        /// an event of UnityAction&lt;Scene, LoadSceneMode&gt;.
        /// </summary>
        public static Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => s_ActiveScene;

        public static void LoadScene(string sceneName) => StandIn.LoadScene(sceneName);
    }
}
