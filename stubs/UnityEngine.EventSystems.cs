// Stand-in for UnityEngine.EventSystems: the pointer data and click handler the game implements, and an
// EventSystem that reports whether the pointer is on a UI object: the host's current tap on one, or an active
// graphic stretched over its canvas (a screen's full-screen background) in front of the world.
using System.Linq;
using UnityEngine;

namespace UnityEngine.EventSystems {
    public class UIBehaviour : MonoBehaviour {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
    }

    public class BaseEventData {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData {
        public Vector2 position;
        public GameObject pointerPress;
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public struct RaycastResult {
        public GameObject gameObject;
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class EventSystem : UIBehaviour {
        static EventSystem instance;
        /// <summary>The scene's EventSystem, made on first use where the scene has none.</summary>
        public static EventSystem current => instance ? instance : instance = FindObjectOfType<EventSystem>() ?? new GameObject("EventSystem").AddComponent<EventSystem>();
        public bool IsPointerOverGameObject() => Engine.PointerOnUI || FindObjectsOfType<UI.Graphic>().Any(g => g.enabled && g.raycastTarget
            && g.rectTransform.anchorMin == Vector2.zero && g.rectTransform.anchorMax == Vector2.one);
        public bool IsPointerOverGameObject(int pointerId) => IsPointerOverGameObject();
    }
}
