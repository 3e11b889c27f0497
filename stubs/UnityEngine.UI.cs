// Stand-in for UnityEngine.UI: graphics and controls that hold their values (nothing is drawn), buttons
// and toggles that call their events when clicked, and a raycaster that finds the graphics under a point.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget = true;
        public Material material;
        public RectTransform rectTransform => (RectTransform)transform;

        /// <summary>Whether the point (screen = world) lies on this graphic's rectangle.</summary>
        internal bool Holds(Vector2 p) {
            // Rotation and anchors are ignored, and the box is the scaled size laid around the
            // pivot, whereas Unity tests the rotated rectangle.
            var rt = rectTransform; var s = rt.lossyScale; var c = (Vector2)rt.position;
            float w = rt.sizeDelta.x * s.x, h = rt.sizeDelta.y * s.y;
            float x0 = c.x - w * rt.pivot.x, y0 = c.y - h * rt.pivot.y;
            return p.x >= x0 && p.x <= x0 + w && p.y >= y0 && p.y <= y0 + h;
        }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class RawImage : MaskableGraphic {
        public Texture texture;
    }

    public class Text : MaskableGraphic {
        public virtual string text { get; set; } = "";
        public int fontSize = 14;
        public Font font;
    }

    public class Selectable : UIBehaviour {
        public bool interactable = true;
        public Graphic targetGraphic;
        public ColorBlock colors = ColorBlock.defaultColorBlock;
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
        public bool IsInteractable() => interactable && isActiveAndEnabled;
    }

    public struct ColorBlock {
        public Color normalColor, pressedColor;
        public static ColorBlock defaultColorBlock => new ColorBlock { normalColor = Color.white, pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f) };
    }

    public class Button : Selectable, IPointerClickHandler {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData) {
            if (IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on;
        public bool isOn { get => on; set { if (on == value) return; on = value; onValueChanged.Invoke(on); } }

        public virtual void OnPointerClick(PointerEventData eventData) {
            if (IsInteractable()) isOn = !isOn;
        }
    }

    public class InputField : Selectable {
        public class SubmitEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit = new SubmitEvent();
        string value = "";
        public string text { get => value; set => this.value = value ?? ""; }
    }

    /// <summary>
    /// Layout groups here only keep their settings and never place their children, unlike Unity's,
    /// which arrange them.
    /// </summary>
    public abstract class LayoutGroup : UIBehaviour { }
    public class GridLayoutGroup : LayoutGroup {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
    }
    public class VerticalLayoutGroup : LayoutGroup {
        public float spacing;
    }

    /// <summary>Finds the raycast-target graphics under its canvas that hold the pointer.</summary>
    public class GraphicRaycaster : UIBehaviour {
        /// <summary>
        /// Results come in hierarchy order, parents before children, whereas Unity's raycaster
        /// sorts them by depth so the topmost graphic comes first.
        /// </summary>
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) {
            foreach (var g in GetComponentsInChildren<Graphic>())
                if (g.raycastTarget && g.Holds(eventData.position)) resultAppendList.Add(new RaycastResult { gameObject = g.gameObject });
        }
    }
}
