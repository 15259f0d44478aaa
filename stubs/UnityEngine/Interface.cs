// Stand-in for the Unity engine (not Unity): the UI components, their events and the input that the host sets.
// Layout rebuilds and drawing do nothing; values, events and rectangles behave as in Unity.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, MiddleLeft = 3, MiddleCenter, MiddleRight }
    public enum FontStyle { Normal }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal }

        internal Vector2 ancreMin = new Vector2(.5f, .5f), ancreMax = new Vector2(.5f, .5f), pivotR = new Vector2(.5f, .5f);
        internal Vector2 positionAncree, taille = new Vector2(100f, 100f);

        public Vector2 anchorMin { get => ancreMin; set => ancreMin = value; }
        public Vector2 anchorMax { get => ancreMax; set => ancreMax = value; }
        public Vector2 pivot { get => pivotR; set => pivotR = value; }
        public Vector2 anchoredPosition { get => positionAncree; set => positionAncree = value; }
        public Vector2 sizeDelta { get => taille; set => taille = value; }

        Vector2 Etendue => parentT is RectTransform p ? Vector2.Scale(p.rect.size, ancreMax - ancreMin) : Vector2.zero;

        // Where the pivot stands in the parent's rectangle before anchoredPosition is added.
        Vector2 Reference
        {
            get
            {
                if (!(parentT is RectTransform p)) return Vector2.zero;
                Rect r = p.rect;
                Vector2 a = ancreMin + Vector2.Scale(ancreMax - ancreMin, pivotR);
                return new Vector2(r.x + r.width * a.x, r.y + r.height * a.y);
            }
        }

        internal override Vector3 PositionLocale
        {
            get { Vector2 p = Reference + positionAncree; return new Vector3(p.x, p.y, posLocale.z); }
            set { positionAncree = (Vector2)value - Reference; posLocale.z = value.z; }
        }

        public Rect rect
        {
            get
            {
                Vector2 s = taille + Etendue;
                return new Rect(-pivotR.x * s.x, -pivotR.y * s.y, s.x, s.y);
            }
        }

        public Vector2 offsetMin
        {
            get => positionAncree - Vector2.Scale(taille, pivotR);
            set
            {
                Vector2 ecart = value - offsetMin;
                taille = taille - ecart;
                positionAncree = positionAncree + Vector2.Scale(ecart, Vector2.one - pivotR);
            }
        }

        public Vector2 offsetMax
        {
            get => positionAncree + Vector2.Scale(taille, Vector2.one - pivotR);
            set
            {
                Vector2 ecart = value - offsetMax;
                taille = taille + ecart;
                positionAncree = positionAncree + Vector2.Scale(ecart, pivotR);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) taille.x = size - Etendue.x;
            else taille.y = size - Etendue.y;
        }
    }

    public sealed class Canvas : Behaviour
    {
        public Canvas rootCanvas
        {
            get
            {
                Canvas racine = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                    if (t.GetComponent<Canvas>() is Canvas c) racine = c;
                return racine;
            }
        }

        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true, blocksRaycasts = true;
    }

    public static class RectTransformUtility
    {
        // A null camera means a screen-space overlay canvas, whose world space is the screen.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera argument is ignored and true is always returned: the screen point is
            // mapped through the rectangle's inverse transform at the rectangle's own depth. In
            // Unity, a non-null camera casts a ray from that camera, and the method returns false
            // when the ray misses the rectangle's plane.
            localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            return true;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> ecouteurs = new List<UnityAction>();
        public void AddListener(UnityAction call) => ecouteurs.Add(call);
        internal void Invoquer() { foreach (UnityAction a in ecouteurs.ToArray()) a(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> ecouteurs = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => ecouteurs.Add(call);
        internal void Invoquer(T0 valeur) { foreach (UnityAction<T0> a in ecouteurs.ToArray()) a(valeur); }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
    public interface ISelectHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler { void OnDeselect(BaseEventData eventData); }

    // The host has no event system: EventSystem.current stays null, as in a scene without one.
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current => null;
        /// <summary>
        /// This only empties the list and adds no hit. Unity's RaycastAll fills the list with the
        /// hits that the scene's raycasters find under the pointer.
        /// </summary>
        public void RaycastAll(PointerEventData eventDataCurrentPointer, List<RaycastResult> raycastResults) => raycastResults.Clear();
    }

    public class BaseEventData
    {
        internal BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        /// <summary>
        /// This is always null here. In Unity it is the event camera of the raycaster that the
        /// pointer entered, which is null for a screen-space overlay canvas.
        /// </summary>
        public Camera enterEventCamera => null;
    }

    public struct RaycastResult
    {
        internal GameObject objet;
        public GameObject gameObject => objet;
    }
}

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
    }

    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Text : Graphic
    {
        public string text = "";
        public Font font;
        public int fontSize = 14, resizeTextMinSize = 10, resizeTextMaxSize = 40;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public HorizontalWrapMode horizontalOverflow;
        public VerticalWrapMode verticalOverflow;
        public bool resizeTextForBestFit, supportRichText = true;
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Sliced }
        public Sprite sprite;
        public Type type;
        public bool preserveAspect;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
    }

    public class Selectable : UIBehaviour
    {
        public enum Transition { None }
        public bool interactable = true;
        public Transition transition;
        public Graphic targetGraphic;
        public ColorBlock colors = new ColorBlock
        {
            normalColor = Color.white, highlightedColor = new Color(.96f, .96f, .96f), pressedColor = new Color(.78f, .78f, .78f),
            selectedColor = new Color(.96f, .96f, .96f), disabledColor = new Color(.78f, .78f, .78f, .5f), colorMultiplier = 1f, fadeDuration = .1f
        };

        // Interactable unless a CanvasGroup above says otherwise.
        public bool IsInteractable()
        {
            if (!interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
                if (t.GetComponent<CanvasGroup>() is CanvasGroup g && g.enabled && !g.interactable) return false;
            return true;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> bascules = new List<Toggle>();
        public bool allowSwitchOff;

        internal void Allumee(Toggle allumee, bool notifier)
        {
            foreach (Toggle t in bascules.ToArray())
                if (t != allumee)
                {
                    if (notifier) t.isOn = false;
                    else t.SetIsOnWithoutNotify(false);
                }
        }
    }

    public class Toggle : Selectable
    {
        bool coche;
        ToggleGroup groupe;
        public Graphic graphic;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public bool isOn { get => coche; set => Poser(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Poser(value, false);

        public ToggleGroup group
        {
            get => groupe;
            set
            {
                groupe?.bascules.Remove(this);
                groupe = value;
                if (groupe == null) return;
                groupe.bascules.Add(this);
                if (coche && IsActive()) groupe.Allumee(this, true);
            }
        }

        // A group that forbids switching off keeps its last toggle on.
        void Poser(bool valeur, bool notifier)
        {
            if (coche == valeur) return;
            coche = valeur;
            if (groupe != null && groupe.isActiveAndEnabled && IsActive())
            {
                bool encoreUne = groupe.bascules.Exists(t => t.coche);
                if (coche || (!encoreUne && !groupe.allowSwitchOff))
                {
                    coche = true;
                    groupe.Allumee(this, notifier);
                }
            }
            if (notifier) onValueChanged.Invoquer(coche);
        }
    }

    public class InputField : Selectable
    {
        string contenu = "";
        public Text textComponent;
        public Graphic placeholder;
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();

        public string text
        {
            get => contenu;
            set
            {
                contenu = value ?? "";
                if (textComponent != null) textComponent.text = contenu;
                if (placeholder != null) placeholder.enabled = contenu.Length == 0;
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        /// <summary>
        /// This is a plain field: setting it moves no content, and reading it gives back only the
        /// last value set. In Unity it is a property that is read from the content's position and
        /// that moves the content when set.
        /// </summary>
        public float verticalNormalizedPosition = 1f;
        public void StopMovement() { }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }

    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode { FitInParent = 3 }
        public AspectMode aspectMode;
        public float aspectRatio = 1f;
    }

    public class Shadow : UIBehaviour
    {
        public Color effectColor = new Color(0f, 0f, 0f, .5f);
        public Vector2 effectDistance = new Vector2(1f, -1f);
    }

    public class Outline : Shadow { }

    public class RectMask2D : UIBehaviour { }
}

namespace UnityEngine.InputSystem
{
    using UnityEngine.InputSystem.Controls;

    public class InputControl<TValue>
    {
        readonly Func<TValue> lecture;
        internal InputControl(Func<TValue> lecture) { this.lecture = lecture; }
        public TValue ReadValue() => lecture();
    }

    public class Pointer
    {
        public InputControl<Vector2> position { get; } = new InputControl<Vector2>(() => Moteur.PositionSouris);
    }

    // The host sets the pointer's position, and the wheel and the release of the left button for one frame.
    public class Mouse : Pointer
    {
        static readonly Mouse souris = new Mouse();
        /// <summary>
        /// This always returns the same instance, so it is never null. The Input System's
        /// Mouse.current is null when no mouse is present.
        /// </summary>
        public static Mouse current => souris;
        /// <summary>
        /// The horizontal part of the wheel is always 0 here, while the Input System also reports
        /// sideways scrolling in x.
        /// </summary>
        public InputControl<Vector2> scroll { get; } = new InputControl<Vector2>(() => new Vector2(0f, Moteur.moletteCourante));
        public ButtonControl leftButton { get; } = new ButtonControl();
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
        public bool wasReleasedThisFrame => Moteur.relacheCourant;
    }
}
