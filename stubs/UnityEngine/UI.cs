// Stand-in for Unity's UI, event system, UnityEvent and TextMeshPro types (not Unity's code): nothing is
// drawn; the host moves the pointer onto objects and clicks them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class StandIn
    {
        internal static GameObject s_Pointer;

        /// <summary> Moves the pointer onto target (null: onto nothing): the old object gets OnPointerExit, the new one OnPointerEnter. </summary>
        public static void MovePointer(GameObject target)
        {
            if (ReferenceEquals(target, s_Pointer))
            {
                return;
            }
            var eventData = new PointerEventData(EventSystem.current);
            foreach (IPointerExitHandler handler in Handlers<IPointerExitHandler>(s_Pointer))
            {
                Invoke(() => handler.OnPointerExit(eventData));
            }
            s_Pointer = target;
            foreach (IPointerEnterHandler handler in Handlers<IPointerEnterHandler>(s_Pointer))
            {
                Invoke(() => handler.OnPointerEnter(eventData));
            }
        }

        /// <summary> Clicks the object under the pointer: its Button's onClick. </summary>
        public static void Click()
        {
            foreach (Button button in Handlers<Button>(s_Pointer))
            {
                Invoke(button.onClick.Invoke);
            }
        }

        private static IEnumerable<T> Handlers<T>(GameObject target) => target != null && target.activeInHierarchy
            ? target.m_Components.OfType<T>().Where(c => c is not Behaviour b || b.enabled).ToArray() : new T[0];

        private static void Invoke(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        [SerializeField] private List<UnityAction> m_Listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => m_Listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in m_Listeners.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }
    }

    public class EventSystem : MonoBehaviour
    {
        /// <summary> The enabled event system. </summary>
        public static EventSystem current => StandIn.ActiveComponents<EventSystem>().FirstOrDefault(e => e.enabled);

        /// <summary> True while the pointer is on an active UI object. </summary>
        public bool IsPointerOverGameObject() => StandIn.s_Pointer != null && StandIn.s_Pointer.activeInHierarchy;
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = new Color(1f, 1f, 1f);
    }

    public class Button : MonoBehaviour
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.MonoBehaviour
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
