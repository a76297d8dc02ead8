// Stand-in for Unity's UI components and events (UnityEngine.UI, UnityEngine.Events), written from
// the scripts' calls. Not Unity: nothing is drawn; the player's console shows their state instead.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    /// <summary>
    /// UI components and events cut down to the state the scripts read and write. Events call a
    /// copy of their listener list, so a listener added or removed during Invoke does not change
    /// that call. Graphics hold colour, sprite, fill and text, Selectable reports whether a tap
    /// would reach it, and VertexHelper hands mesh effects a vertex list to recolour.
    /// </summary>
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
    }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            _listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        public void Invoke()
        {
            foreach (var listener in _listeners.ToList()) listener();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            _listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        public void Invoke(T0 arg0)
        {
            foreach (var listener in _listeners.ToList()) listener(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public class Image : Graphic
    {
        public enum Type
        {
            Simple, Sliced, Tiled, Filled
        }

        public enum FillMethod
        {
            Horizontal, Vertical, Radial90, Radial180, Radial360
        }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Type m_Type;
        [SerializeField] private FillMethod m_FillMethod;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Type type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        public FillMethod fillMethod
        {
            get { return m_FillMethod; }
            set { m_FillMethod = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = string.Empty;
        [SerializeField] private TextAnchor m_Alignment;
        [SerializeField] private bool m_RichText = true;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public TextAnchor alignment
        {
            get { return m_Alignment; }
            set { m_Alignment = value; }
        }

        public bool supportRichText
        {
            get { return m_RichText; }
            set { m_RichText = value; }
        }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        /// <summary>Interactable itself and under no CanvasGroup that is not (what a tap needs).</summary>
        internal bool IsInteractable()
        {
            if (!interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var group = t.gameObject.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.interactable) return false;
            }

            return true;
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;

        public bool allowSwitchOff
        {
            get { return m_AllowSwitchOff; }
            set { m_AllowSwitchOff = value; }
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get { return m_Group; }
            set { m_Group = value; }
        }

        /// <summary>
        /// Listeners run on a change only. Switched on in a group, it first switches the group's
        /// other toggles off, whose listeners run before its own.
        /// </summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                // Unity forces a grouped toggle back on when it is switched off while its group
                // forbids switching off and no other toggle of the group is on; this setter turns
                // it off regardless, so Player.Click guards that case itself.
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (value && group != null)
                {
                    foreach (var other in FindObjectsOfType<Toggle>().Where(t => t != this && t.group == group && t.isOn))
                        other.isOn = false;
                }

                onValueChanged.Invoke(value);
            }
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] private string m_Text = string.Empty;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }

    public class Slider : Selectable
    {
        [SerializeField] private float m_Value;

        /// <summary>Clamped to 0..1.</summary>
        public float value
        {
            get { return m_Value; }
            // Unity clamps to the slider's minValue..maxValue, 0 and 1 by default; this stub has
            // no such bounds and always uses 0..1.
            set { m_Value = Mathf.Clamp01(value); }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
    }

    public class LayoutElement : MonoBehaviour
    {
        public float minWidth;
        public float minHeight;
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }

    /// <summary>The vertices of one graphic's mesh, as mesh effects see them.</summary>
    public class VertexHelper
    {
        private readonly List<UIVertex> _vertices = new List<UIVertex>();

        public int currentVertCount
        {
            get { return _vertices.Count; }
        }

        internal void AddVert(UIVertex vertex)
        {
            _vertices.Add(vertex);
        }

        /// <summary>The triangle stream: two triangles for each quad of four vertices.</summary>
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            for (var q = 0; q + 3 < _vertices.Count; q += 4)
                foreach (var i in new[] { 0, 1, 2, 2, 3, 0 })
                    stream.Add(_vertices[q + i]);
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i)
        {
            vertex = _vertices[i];
        }

        public void SetUIVertex(UIVertex vertex, int i)
        {
            _vertices[i] = vertex;
        }
    }

    public abstract class BaseMeshEffect : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }

        public abstract void ModifyMesh(VertexHelper vh);
    }
}
