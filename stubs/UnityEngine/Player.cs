// Stand-in for the Unity player's input side: reads the typed commands (design section 3) and runs the frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Player
    {
        private const string Usage = "commands: show | inspect NAME | point NAME [LINK] | click NAME [LINK] | type NAME TEXT | key KEYS | scroll NAME DELTA | wait SECONDS | quit";

        public static TextReader In = Console.In;
        public static TextWriter Out = Console.Out;

        public static string ReadLine() => In.ReadLine();

        public static void Run()
        {
            string line;
            while (!Host.QuitRequested && (line = ReadLine()) != null)
                Execute(line);
        }

        public static void Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0)
                return;
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).TrimStart();
            float start = Time.time;
            float seconds = 1f;
            GameObject target;
            switch (command)
            {
                case "show":
                    Show();
                    break;
                case "inspect":
                    Inspect(rest);
                    break;
                case "point":
                    if ((target = FindVisible(ref rest)) != null)
                        Point(target, rest.Length > 0 ? rest : null);
                    break;
                case "click":
                    if ((target = FindVisible(ref rest)) != null)
                        Click(target, rest.Length > 0 ? rest : null);
                    break;
                case "type":
                    if ((target = FindVisible(ref rest)) != null)
                        Type(target, rest.Replace("\\n", "\n"));
                    break;
                case "key":
                    Key(rest);
                    break;
                case "scroll":
                    target = FindVisible(ref rest);
                    if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float delta))
                        Out.WriteLine(Usage);
                    else if (target != null)
                        Scroll(target, delta);
                    break;
                case "wait":
                    if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                    {
                        Out.WriteLine(Usage);
                        seconds = 1f;
                    }
                    break;
                case "quit":
                    Host.Invoke(Application.Quit);
                    break;
                default:
                    Out.WriteLine(Usage);
                    break;
            }
            if (!Host.QuitRequested)
                Host.Run(Math.Max(0f, seconds - (Time.time - start)));
        }

        private static void Show()
        {
            string tooltip = null;
            foreach (GameObject root in Host.Roots.ToArray())
                ShowTree(root.transform, "", false, ref tooltip);
            if (tooltip != null)
                Out.WriteLine("tooltip: " + Escape(tooltip));
            Out.WriteLine("cursor: " + (Cursor.Texture != null ? "pointer" : "default"));
        }

        private static void ShowTree(Transform t, string parentPath, bool inInput, ref string tooltip)
        {
            GameObject go = t.gameObject;
            if (!go.activeSelf || UIHost.Hides(t))
                return;
            string path = parentPath.Length == 0 ? go.name : parentPath + "/" + go.name;
            TMP_InputField input = go.GetComponent<TMP_InputField>();
            if (input != null)
            {
                Out.WriteLine(path + " [" + Escape(input.text) + "]" + Disabled(input));
                inInput = true;
            }
            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null)
                Out.WriteLine(path + (toggle.isOn ? " [x]" : " [ ]") + Disabled(toggle));
            Button button = go.GetComponent<Button>();
            if (button != null)
                Out.WriteLine(path + (button.IsInteractable() ? " (button)" : " (disabled)"));
            if (!inInput)
            {
                TextMeshProUGUI tmp = go.GetComponent<TextMeshProUGUI>();
                if (tmp != null && tmp.enabled && !string.IsNullOrEmpty(tmp.text))
                    Out.WriteLine(path + ": " + Escape(tmp.text));
                Text text = go.GetComponent<Text>();
                if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
                    Out.WriteLine(path + ": " + Escape(text.text));
            }
            RawImage raw = go.GetComponent<RawImage>();
            if (raw != null && raw.enabled && raw.texture != null)
                Out.WriteLine(path + " (image " + raw.texture.width + "x" + raw.texture.height + ")");
            foreach (Component c in go.GetComponents<Component>())
                if (c != null && c.GetType().FullName == "UnityEngine.UI.Extensions.BoundTooltipItem")
                    tooltip = (c.GetType().GetField("TooltipText")?.GetValue(c) as TextMeshProUGUI)?.text ?? "";
            for (int i = 0; i < t.childCount; i++)
                ShowTree(t.GetChild(i), path, inInput, ref tooltip);
        }

        private static string Disabled(Selectable s) => s.IsInteractable() ? "" : " (disabled)";

        private static string Escape(string s) => (s ?? "").Replace("\r\n", "\n").Replace("\n", "\\n");

        private static string F(float f) => f.ToString("0.###", CultureInfo.InvariantCulture);

        private static string V(Vector3 v) => "(" + F(v.x) + ", " + F(v.y) + ", " + F(v.z) + ")";

        private static string V(Vector2 v) => "(" + F(v.x) + ", " + F(v.y) + ")";

        private static void Inspect(string name)
        {
            GameObject go = Find(name, false);
            if (go == null)
            {
                Out.WriteLine("no object named " + name);
                return;
            }
            Out.WriteLine(PathOf(go.transform));
            Out.WriteLine("  active: " + go.activeSelf + " (in hierarchy " + go.activeInHierarchy + "), visible: " + UIHost.IsVisible(go));
            float alpha = 1f, nearest = -1f;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>().Where(g => g.enabled))
                {
                    if (nearest < 0f)
                        nearest = g.alpha;
                    alpha *= g.alpha;
                }
            }
            Out.WriteLine("  alpha: " + (nearest < 0f ? "no CanvasGroup" : F(nearest)) + " (effective " + F(alpha) + ")");
            TextMeshProUGUI tmp = go.GetComponent<TextMeshProUGUI>();
            Text text = go.GetComponent<Text>();
            TMP_InputField input = go.GetComponent<TMP_InputField>();
            if (tmp != null)
            {
                Out.WriteLine("  text: " + Escape(tmp.text) + "\n  font style: " + tmp.fontStyle);
                TMP_TextInfo info = tmp.textInfo;
                for (int i = 0; i < info.linkCount; i++)
                {
                    TMP_LinkInfo link = info.linkInfo[i];
                    Color colour = info.meshInfo[0].colors32[info.characterInfo[link.linkTextfirstCharacterIndex].vertexIndex];
                    Out.WriteLine("  link " + link.GetLinkID() + ": " + colour);
                }
            }
            if (text != null)
                Out.WriteLine("  text: " + Escape(text.text));
            if (input != null)
                Out.WriteLine("  input text: " + Escape(input.text));
            Graphic graphic = go.GetComponent<Graphic>();
            if (graphic != null)
                Out.WriteLine("  colour: " + graphic.color);
            Selectable selectable = go.GetComponent<Selectable>();
            if (selectable != null)
                Out.WriteLine("  interactable: " + selectable.interactable + " (effective " + selectable.IsInteractable() + ")");
            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null)
                Out.WriteLine("  isOn: " + toggle.isOn);
            RectTransform rt = go.transform as RectTransform;
            if (rt != null)
                Out.WriteLine("  position: " + V(rt.anchoredPosition) + "  size: " + V(rt.sizeDelta) + "  scale: " + V(rt.localScale));
        }

        private static string PathOf(Transform t) => t.parent == null ? t.gameObject.name : PathOf(t.parent) + "/" + t.gameObject.name;

        // NAME#N takes the N-th visible match in show's order; a plain NAME the first, or else a hidden one when allowed.
        private static GameObject Find(string name, bool visibleOnly)
        {
            int hash = name.LastIndexOf('#'), n = 1;
            bool numbered = hash > 0 && int.TryParse(name.Substring(hash + 1), NumberStyles.None, CultureInfo.InvariantCulture, out n) && n > 0;
            if (numbered)
                name = name.Substring(0, hash);
            else
                n = 1;
            GameObject hidden = null;
            foreach (GameObject go in Host.Ordered())
            {
                string path = PathOf(go.transform);
                if (path != name && !path.EndsWith("/" + name))
                    continue;
                if (UIHost.IsVisible(go))
                {
                    if (--n == 0)
                        return go;
                }
                else if (hidden == null)
                    hidden = go;
            }
            return visibleOnly || numbered ? null : hidden;
        }

        // Takes NAME (a word, or "a quoted name") off the front of rest and finds it among the visible objects.
        private static GameObject FindVisible(ref string rest)
        {
            string name;
            int end;
            if (rest.StartsWith("\""))
            {
                end = rest.IndexOf('"', 1);
                if (end < 0)
                    end = rest.Length;
                name = rest.Substring(1, end - 1);
                end++;
            }
            else
            {
                end = rest.IndexOf(' ');
                if (end < 0)
                    end = rest.Length;
                name = rest.Substring(0, end);
            }
            rest = end + 1 < rest.Length ? rest.Substring(end + 1) : "";
            if (name.Length == 0)
            {
                Out.WriteLine(Usage);
                return null;
            }
            GameObject go = Find(name, true);
            if (go == null)
                Out.WriteLine("no visible object named " + name);
            return go;
        }

        private static PointerEventData NewEventData()
        {
            return new PointerEventData(EventSystem.current) { position = Input.mousePosition, button = PointerEventData.InputButton.Left, clickCount = 1 };
        }

        private static List<GameObject> Chain(GameObject go)
        {
            List<GameObject> chain = new List<GameObject>();
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
                chain.Add(t.gameObject);
            return chain;
        }

        private static void Point(GameObject target, string link)
        {
            GameObject old = Input.PointerTarget;
            bool moved = old != target || Input.PointerLinkId != link;
            Vector3 position = target.transform.position;
            // The code sees a move only when mousePosition changes.
            if (moved && position == Input.mousePosition)
                position.x += 0.01f;
            List<GameObject> oldChain = Chain(old), newChain = Chain(target);
            Input.PointerTarget = target;
            Input.PointerLinkId = link;
            Input.mousePosition = position;
            PointerEventData data = NewEventData();
            foreach (GameObject go in oldChain.Where(g => !newChain.Contains(g)))
                ExecuteEvents.Execute<IPointerExitHandler>(go, data, (h, d) => h.OnPointerExit((PointerEventData)d));
            foreach (GameObject go in newChain.Where(g => !oldChain.Contains(g)))
                ExecuteEvents.Execute<IPointerEnterHandler>(go, data, (h, d) => h.OnPointerEnter((PointerEventData)d));
        }

        private static void Click(GameObject target, string link)
        {
            Point(target, link);
            PointerEventData data = NewEventData();
            ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(target, data, (h, d) => h.OnPointerDown((PointerEventData)d));
            ExecuteEvents.ExecuteHierarchy<IPointerClickHandler>(target, data, (h, d) => h.OnPointerClick((PointerEventData)d));
        }

        private static void Type(GameObject target, string text)
        {
            TMP_InputField input = target.GetComponentInParent<TMP_InputField>();
            if (input == null || !input.IsInteractable())
            {
                Out.WriteLine(target.name + " is not an input that takes text");
                return;
            }
            // Selected afresh through the event system (onSelect), edited (onValueChanged), edit ended (onEndEdit).
            EventSystem es = EventSystem.current;
            if (es != null && es.currentSelectedGameObject == input.gameObject)
                es.SetSelectedGameObject(null);
            if (es != null)
                es.SetSelectedGameObject(input.gameObject);
            else
                Host.Invoke(() => input.OnSelect(null));
            Host.Invoke(() => input.text = text);
            Host.Invoke(() => input.DeactivateInputField());
        }

        private static void Scroll(GameObject target, float delta)
        {
            Point(target, null);
            Input.mouseScrollDelta = new Vector2(0f, delta);
            PointerEventData data = NewEventData();
            data.scrollDelta = Input.mouseScrollDelta;
            ExecuteEvents.ExecuteHierarchy<IScrollHandler>(target, data, (h, d) => h.OnScroll((PointerEventData)d));
            Host.Frame();
            Input.mouseScrollDelta = Vector2.zero;
        }

        private static void Key(string keys)
        {
            List<KeyCode> codes = new List<KeyCode>();
            foreach (string name in keys.ToLowerInvariant().Split(new[] { '+' }, StringSplitOptions.RemoveEmptyEntries))
            {
                KeyCode code;
                switch (name.Trim())
                {
                    case "ctrl": code = KeyCode.LeftControl; break;
                    case "shift": code = KeyCode.LeftShift; break;
                    case "alt": code = KeyCode.LeftAlt; break;
                    case "win": code = KeyCode.LeftWindows; break;
                    case "cmd": code = KeyCode.LeftCommand; break;
                    case "enter": code = KeyCode.Return; break;
                    case "esc": code = KeyCode.Escape; break;
                    case string s when s.Length == 1 && char.IsDigit(s[0]): code = KeyCode.Alpha0 + (s[0] - '0'); break;
                    case string s when !s.All(char.IsDigit) && Enum.TryParse(s, true, out code): break;
                    default:
                        Out.WriteLine("unknown key " + name);
                        return;
                }
                codes.Add(code);
            }
            if (codes.Count == 0)
            {
                Out.WriteLine(Usage);
                return;
            }
            Input.Held.UnionWith(codes);
            Input.Down.Add(codes[codes.Count - 1]);
            Host.Frame();
            Input.Down.Clear();
            Input.Held.Clear();
        }
    }
}
