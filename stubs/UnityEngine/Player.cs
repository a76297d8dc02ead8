// Stand-in for Unity's player: runs a scene in frames of game time and gives a text console in
// place of the screen and the input. Commands, one a line: show [PATH], click PATH,
// type PATH = TEXT, wait SECONDS. PATH is object names joined by '/', each an ancestor of the next.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// Drives a scene from text. Execute takes the first word as the command and sends any
    /// exception to Engine.Report, then runs one frame. So a blank line, or one whose first word is
    /// #, still advances time, and wait itself runs one frame fewer: a wait of S seconds takes S /
    /// Engine.FrameLength frames, rounded, and at least one. Find walks the roots in order, depth
    /// first, skipping inactive objects. Each name of a path matches an object's name or its Text's
    /// text, at any depth under the previous match. Click acts on the nearest Button or Toggle at
    /// or above the found object, and it leaves an on toggle on when its group forbids switching
    /// off.
    /// </summary>
    public sealed class Player
    {
        /// <summary>Ends any scene that ran before; the console goes to output, the log to log.</summary>
        public Player(TextWriter output, TextWriter log = null)
        {
            Engine.Reset();
            Engine.Out = output;
            Engine.LogOut = log ?? Console.Error;
        }

        /// <summary>Exceptions printed so far (messages, listeners, coroutines, clicks).</summary>
        public int ExceptionCount
        {
            get { return Engine.ExceptionCount; }
        }

        /// <summary>Activates the scene built under an inactive root, as a scene load does.</summary>
        public void Play(GameObject scene)
        {
            scene.SetActive(true);
            Engine.Frame();
        }

        /// <summary>Runs the commands until the input ends, then saves PlayerPrefs.</summary>
        public void Run(TextReader input)
        {
            string line;
            while ((line = input.ReadLine()) != null) Execute(line);
            PlayerPrefs.Save();
        }

        /// <summary>Runs one command, then one frame.</summary>
        public void Execute(string line)
        {
            line = line.Trim();
            var space = line.IndexOf(' ');
            var command = space < 0 ? line : line.Substring(0, space);
            var arg = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            try
            {
                switch (command)
                {
                    case "":
                    case "#":
                        break;
                    case "show":
                        Show(arg);
                        break;
                    case "click":
                        Click(arg);
                        break;
                    case "type":
                        Type(arg);
                        break;
                    case "wait":
                        var frames = (int)Math.Round(float.Parse(arg, CultureInfo.InvariantCulture) / Engine.FrameLength);
                        for (var i = 1; i < frames; i++) Engine.Frame();
                        break;
                    default:
                        Engine.Out.WriteLine("Unknown command: " + line + " (show [PATH], click PATH, type PATH = TEXT, wait SECONDS)");
                        break;
                }
            }
            catch (Exception e)
            {
                Engine.Report(e);
            }

            Engine.Frame();
        }

        /// <summary>
        /// The first active object that PATH names (by its name, or by the text its label shows)
        /// and that accept takes, or null.
        /// </summary>
        public GameObject Find(string path, Func<GameObject, bool> accept = null)
        {
            var names = path.Split('/').Select(n => n.Trim()).ToArray();
            foreach (var root in Engine.roots.ToList())
            {
                var found = Search(root, names, 0, accept ?? (go => true));
                if (found != null) return found;
            }

            return null;
        }

        private static GameObject Search(GameObject go, string[] names, int index, Func<GameObject, bool> accept)
        {
            if (!go.activeInHierarchy) return null;
            var label = go.GetComponent<Text>();
            var match = go.name == names[index] || (label != null && label.text == names[index]);
            if (match && index == names.Length - 1 && accept(go)) return go;
            foreach (var child in go.transform.children.ToList())
            {
                var found = (match && index < names.Length - 1 ? Search(child.gameObject, names, index + 1, accept) : null)
                            ?? Search(child.gameObject, names, index, accept);
                if (found != null) return found;
            }

            return null;
        }

        private void Show(string path)
        {
            if (path.Length == 0)
            {
                foreach (var root in Engine.roots.Where(r => r.activeInHierarchy).ToList()) Print(root, 0);
                return;
            }

            var go = Find(path);
            if (go == null) Engine.Out.WriteLine("Nothing at " + path);
            else Print(go, 0);
        }

        private static void Print(GameObject go, int depth)
        {
            var parts = go.components.Select(Describe).Where(p => p != null).ToList();
            Engine.Out.WriteLine(new string(' ', depth * 2) + go.name + (parts.Count > 0 ? "  " + string.Join("  ", parts) : string.Empty));
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) Print(child.gameObject, depth + 1);
        }

        private static string Describe(Component c)
        {
            switch (c)
            {
                case Text text when text.enabled:
                    return "\"" + text.text.Replace("\n", "\\n") + "\"" + Effects(text);
                case Image image when image.enabled:
                    var sprite = image.sprite == null ? "none"
                        : image.sprite.name.Length > 0 ? image.sprite.name
                        : image.sprite.texture.width + "x" + image.sprite.texture.height;
                    var fill = image.type == Image.Type.Filled ? " fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) : string.Empty;
                    return "image " + sprite + " " + Hex(image.color) + fill + Effects(image);
                case Button button:
                    return button.IsInteractable() ? "[button]" : "[button, dimmed]";
                case Toggle toggle:
                    return (toggle.isOn ? "[x]" : "[ ]") + (toggle.IsInteractable() ? string.Empty : " dimmed");
                case InputField input:
                    return "input \"" + input.text + "\"";
                case Slider slider:
                    return "slider " + slider.value.ToString("0.00", CultureInfo.InvariantCulture);
                case CanvasGroup group when group.alpha < 1f:
                    return "alpha " + group.alpha.ToString("0.00", CultureInfo.InvariantCulture);
                case AudioSource audio:
                    return "sound played " + audio.PlayCount + (audio.mute ? " (muted)" : string.Empty);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The renderer's part: the graphic's quad (its size from sizeDelta) in its colour, passed
        /// through its mesh effects; the colours they give its top and bottom edges.
        /// </summary>
        private static string Effects(Graphic graphic)
        {
            var effects = graphic.gameObject.components.OfType<BaseMeshEffect>().ToList();
            if (effects.Count == 0) return string.Empty;
            var size = ((RectTransform)graphic.transform).sizeDelta;
            var helper = new VertexHelper();
            foreach (var corner in new[] { new Vector2(-1, -1), new Vector2(-1, 1), new Vector2(1, 1), new Vector2(1, -1) })
                helper.AddVert(new UIVertex { position = new Vector3(corner.x * size.x / 2, corner.y * size.y / 2, 0), color = graphic.color });
            foreach (var effect in effects) effect.ModifyMesh(helper);
            UIVertex bottom = default, top = default;
            helper.PopulateUIVertex(ref bottom, 0);
            helper.PopulateUIVertex(ref top, 1);
            return " gradient top " + Hex(top.color) + " bottom " + Hex(bottom.color);
        }

        private static string Hex(Color32 c)
        {
            return "#" + c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2");
        }

        private void Click(string path)
        {
            var go = Find(path, g => Target(g) != null);
            if (go == null)
            {
                Engine.Out.WriteLine("Nothing to click at " + path);
                return;
            }

            var selectable = Target(go);
            if (!selectable.IsInteractable())
            {
                Engine.Out.WriteLine("Not interactable: " + path);
                return;
            }

            if (selectable is Toggle toggle)
            {
                if (!(toggle.isOn && toggle.group != null && !toggle.group.allowSwitchOff)) toggle.isOn = !toggle.isOn;
            }
            else
            {
                ((Button)selectable).onClick.Invoke();
            }
        }

        /// <summary>The button or toggle a tap on go reaches: its own, or the nearest above it.</summary>
        private static Selectable Target(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                var selectable = (Selectable)t.gameObject.GetComponent<Button>() ?? t.gameObject.GetComponent<Toggle>();
                if (selectable != null) return selectable;
            }

            return null;
        }

        private void Type(string arg)
        {
            var equals = arg.IndexOf(" = ", StringComparison.Ordinal);
            var path = equals < 0 ? arg.TrimEnd('=', ' ') : arg.Substring(0, equals);
            var text = equals < 0 ? string.Empty : arg.Substring(equals + 3);
            var go = Find(path, g => g.GetComponent<InputField>() != null);
            if (go == null) Engine.Out.WriteLine("No input field at " + path);
            else go.GetComponent<InputField>().text = text;
        }
    }
}
