// Stand-in for Unity's player: runs the frame loop and reads one command a line in place of a
// screen, a mouse and a touch display.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;

namespace UnityEngine
{
    public static class Player
    {
        static readonly HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();
        static TextWriter screen;

        /// <summary>Runs frames and commands until the input ends or the application quits.</summary>
        public static void Run(TextReader commands, TextWriter output)
        {
            screen = output;
            Frame();
            string line;
            while (!Application.quitting && (line = commands.ReadLine()) != null)
            {
                var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                try { Command(words); }
                catch (Exception e) { screen.WriteLine($"error: {e.Message}"); Frame(); }
                screen.Flush();
            }
            // Only OnApplicationQuit is sent when the input ends; objects are not disabled or
            // destroyed afterwards, so OnDisable and OnDestroy do not follow as they do when a
            // Unity player quits.
            foreach (var b in Engine.Running()) Engine.Send(b, "OnApplicationQuit");
        }

        static void Frame()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;
            Engine.RunStarts();
            Triggers();
            foreach (var b in Engine.Running()) Engine.Send(b, "Update");
            Engine.RunCoroutines();
            foreach (var b in Engine.Running()) Engine.Send(b, "LateUpdate");
            DG.Tweening.Tween.AdvanceAll(Time.deltaTime);
            foreach (var v in Object.live.OfType<VideoPlayer>().Where(v => v.isActiveAndEnabled).ToList()) v.Advance();
            Engine.RunDestroys();
        }

        /// <summary>
        /// A pair here needs only one BoxCollider with isTrigger and no Rigidbody, and
        /// OnTriggerStay is never sent; Unity needs a Rigidbody on one of the two colliders and
        /// sends OnTriggerStay each physics step while they overlap.
        /// </summary>
        static void Triggers()
        {
            var colliders = Object.live.OfType<BoxCollider>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList();
            var now = new HashSet<(BoxCollider, BoxCollider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                    if ((colliders[i].isTrigger || colliders[j].isTrigger) && colliders[i].Overlaps(colliders[j]))
                        now.Add((colliders[i], colliders[j]));
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToList())
            {
                touching.Remove(pair);
                if (colliders.Contains(pair.Item1) && colliders.Contains(pair.Item2)) Notify(pair, "OnTriggerExit");
            }
            foreach (var pair in now.Where(p => !touching.Contains(p)).ToList())
            {
                touching.Add(pair);
                Notify(pair, "OnTriggerEnter");
            }
        }

        static void Notify((BoxCollider a, BoxCollider b) pair, string message)
        {
            foreach (var c in pair.a.gameObject.components.ToList()) Engine.Send(c, message, pair.b);
            foreach (var c in pair.b.gameObject.components.ToList()) Engine.Send(c, message, pair.a);
        }

        static void Frames(float seconds)
        {
            int n = Math.Max(1, (int)Math.Round(seconds / Time.deltaTime));
            for (int i = 0; i < n && !Application.quitting; i++) Frame();
        }

        static void Command(string[] w)
        {
            switch (w[0])
            {
                case "click": Click(Find(w[1])); break;
                case "wait": Frames(float.Parse(w[1], CultureInfo.InvariantCulture)); break;
                case "drag": Drag(Number(w[1]), Number(w[2]), w.Length > 3 ? Find(w[3]) : null); break;
                case "scroll": Input.mouseScrollDelta = new Vector2(0, Number(w[1])); Frame(); Input.mouseScrollDelta = Vector2.zero; break;
                case "pinch": Pinch(Number(w[1])); break;
                case "set": Member(Find(w[1]), w[2], string.Join(" ", w.Skip(3))); Frame(); break;
                case "get": screen.WriteLine(Member(Find(w[1]), w[2], null)); Frame(); break;
                case "show": Show(); Frame(); break;
                case "quit": Application.Quit(); break;
                default: screen.WriteLine($"unknown command: {w[0]}"); Frame(); break;
            }
        }

        static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>The object at PATH from its root; NAME#N is the N-th sibling of that name.</summary>
        static GameObject Find(string path)
        {
            IEnumerable<GameObject> level = Object.live.OfType<GameObject>().Where(g => g.transform.parent == null);
            GameObject found = null;
            foreach (var part in path.Split('/'))
            {
                var name = part.Split('#')[0];
                int index = part.Contains('#') ? int.Parse(part.Split('#')[1]) - 1 : 0;
                found = level.Where(g => g.name == name && !g.destroyed).Skip(index).FirstOrDefault();
                if (found == null) throw new ArgumentException($"no object {path}");
                level = found.transform.children.Select(t => t.gameObject);
            }
            return found;
        }

        /// <summary>A Toggle flips and a Button is pressed; on a 3D object the event system calls its click handlers.</summary>
        static void Click(GameObject target)
        {
            var events = EventSystem.current;
            var selectable = target.GetComponent<Selectable>();
            if (selectable != null)
            {
                events.pointerOverUI = true;
                events.currentSelectedGameObject = target;
                if (target.activeInHierarchy && selectable.interactable && !Blocked(target))
                {
                    if (selectable is Toggle toggle) toggle.isOn = !toggle.isOn;
                    else if (selectable is Button button) button.onClick.Invoke();
                }
                Frame();
                events.pointerOverUI = false;
                return;
            }
            // No ray is cast from the pointer here: every click handler on the named object runs
            // when the main camera has an enabled PhysicsRaycaster, even if other colliders stand
            // in front, whereas Unity's event system sends the click only to the nearest object
            // the ray hits.
            var raycaster = Camera.main?.GetComponent<PhysicsRaycaster>();
            if (target.activeInHierarchy && raycaster != null && raycaster.enabled)
                foreach (var handler in target.GetComponents<IPointerClickHandler>())
                    handler.OnPointerClick(new PointerEventData { pointerPress = target });
            Frame();
        }

        static bool Blocked(GameObject target)
        {
            for (var t = target.transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && (!group.interactable || !group.blocksRaycasts)) return true;
            }
            return false;
        }

        /// <summary>Button 0 held over a few frames, moving fast in the middle and slowly at the ends, as a hand does;
        /// the pointer is over UI while the drag starts on a UI object.</summary>
        static void Drag(float dx, float dy, GameObject start)
        {
            float[] steps = { 1, 2, 3, 4, 3, 2, 1 };
            EventSystem.current.pointerOverUI = start != null && start.transform is RectTransform;
            Input.mouseButton = true;
            Frame();
            foreach (var s in steps)
            {
                Input.mousePosition += new Vector3(dx * s / 16, dy * s / 16, 0);
                Frame();
            }
            Input.mouseButton = false;
            Frame();
            EventSystem.current.pointerOverUI = false;
        }

        /// <summary>Two touches moving apart by PIXELS over a few frames.</summary>
        static void Pinch(float pixels)
        {
            float[] steps = { 1, 2, 3, 4, 3, 2, 1 };
            float spread = 100;
            foreach (var s in steps)
            {
                float move = pixels * s / 16 / 2;
                spread += move;
                Input.touches = new[]
                {
                    new Touch { fingerId = 0, position = new Vector2(500 - spread, 300), deltaPosition = new Vector2(-move, 0), phase = TouchPhase.Moved },
                    new Touch { fingerId = 1, position = new Vector2(500 + spread, 300), deltaPosition = new Vector2(move, 0), phase = TouchPhase.Moved },
                };
                Frame();
            }
            Input.touches = new Touch[0];
            Frame();
        }

        /// <summary>What the inspector does: reads or writes a field or property of a component.</summary>
        static string Member(GameObject target, string spec, string value)
        {
            var parts = spec.Split('.');
            var component = target.components.FirstOrDefault(c => c.GetType().Name == parts[0])
                ?? throw new ArgumentException($"no component {parts[0]} on {target.name}");
            for (var t = component.GetType(); t != null; t = t.BaseType)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                var field = t.GetField(parts[1], flags);
                var property = t.GetProperty(parts[1], flags);
                if (field == null && property == null) continue;
                var type = field?.FieldType ?? property.PropertyType;
                if (value == null) return $"{spec} = {field?.GetValue(component) ?? property.GetValue(component)}";
                object converted = type.IsEnum ? Enum.Parse(type, value) : type == typeof(string) ? value : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                if (field != null) field.SetValue(component, converted); else property.SetValue(component, converted);
                return null;
            }
            throw new ArgumentException($"no member {spec}");
        }

        /// <summary>One line per active object, in hierarchy order, with what a screen would show.</summary>
        static void Show()
        {
            foreach (var root in Object.live.OfType<GameObject>().Where(g => g.transform.parent == null && g.activeSelf).ToList())
                Show(root, root.name);
        }

        static void Show(GameObject g, string path)
        {
            var line = new StringBuilder(path);
            foreach (var c in g.components)
            {
                switch (c)
                {
                    case Text t: line.Append($" text=\"{t.text}\""); break;
                    case TMPro.TextMeshProUGUI t: line.Append($" text=\"{t.text}\""); break;
                    case Toggle t: line.Append(t.isOn ? " on" : " off"); break;
                    case Slider s: line.Append($" value={s.value:0.00}"); break;
                    case Animator a:
                        var bools = a.bools.Where(p => p.Value).Select(p => p.Key).ToList();
                        if (bools.Count > 0) line.Append($" anim=[{string.Join(",", bools)}]");
                        if (a.lastTrigger != null) line.Append($" trigger={a.lastTrigger}");
                        if (a.state != null) line.Append($" state={a.state}");
                        break;
                    case VideoPlayer v: line.Append($" video={Path.GetFileName(v.url)} frame={v.frame}{(v.isPlaying ? " playing" : "")}"); break;
                    case Collider or Camera or Cinemachine.CinemachineVirtualCamera: line.Append($" pos={g.transform.position}"); break;
                    case RectTransform r when r.anchoredPosition.x != 0 || r.anchoredPosition.y != 0: line.Append($" anchored={r.anchoredPosition}"); break;
                }
                if (c is Selectable sel && !sel.interactable) line.Append(" disabled");
            }
            screen.WriteLine(line.ToString());
            var names = new Dictionary<string, int>();
            foreach (var child in g.transform.children.ToList())
            {
                names[child.name] = names.TryGetValue(child.name, out var n) ? n + 1 : 1;
                if (child.gameObject.activeSelf)
                    Show(child.gameObject, path + "/" + child.name + (names[child.name] > 1 ? "#" + names[child.name] : ""));
            }
        }
    }
}
