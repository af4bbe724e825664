using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Common.CVI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Pelberia.UnityHost
{
    /// <summary>
    /// The player's part: loads the start scene (its objects, scripts and serialized fields, then
    /// activates them, which sends Awake and OnEnable), gives loaded scenes their content, and
    /// delivers typed input to the UI.
    /// </summary>
    public static class ScenePlayer
    {
        private static SynchronizationContext _loopContext;

        private static readonly Assembly[] ScriptAssemblies =
        {
            typeof(Synergy.StateManager.SynergyStateManager).Assembly,
            typeof(GameObject).Assembly,
        };

        /// <summary>
        /// Loads the start scene during the first frame, as the player does, so the scripts' Awake
        /// and OnEnable run on the main thread's loop. Returns the scripts the scene holds that the
        /// build lacks (each also logged, as the player does for a missing script).
        /// </summary>
        public static List<string> LoadStartScene()
        {
            PlayerLoop.BuildScenes.Clear();
            PlayerLoop.BuildScenes.AddRange(StartScene.BuildScenes);
            SceneManager.sceneLoaded += OnSceneLoaded;
            var loader = new GameObject("[Host] scene loader").AddComponent<SceneLoader>();
            PlayerLoop.RunFrame();
            return loader.Missing;
        }

        private sealed class SceneLoader : MonoBehaviour
        {
            public List<string> Missing;

            private void Start()
            {
                _loopContext = SynchronizationContext.Current;
                Missing = BuildObjects();
                Destroy(gameObject);
            }
        }

        private static List<string> BuildObjects()
        {
            var missing = new List<string>();
            var objects = new Dictionary<string, GameObject>();
            var placed = new List<(SceneObject Entry, Component Script)>();
            foreach (var entry in StartScene.Objects)
            {
                var go = GetOrCreate(objects, entry.Path);
                if (!entry.Active) go.SetActive(false);
                if (entry.Script == null) continue;
                var type = FindScriptType(entry.Script);
                if (type == null)
                {
                    Debug.LogWarning($"The referenced script ({entry.Script}) on '{entry.Path}' is missing: not in the build yet");
                    missing.Add(entry.Script);
                    continue;
                }
                placed.Add((entry, go.GetComponent(type) ?? go.AddComponent(type)));
            }
            foreach (var (entry, script) in placed)
            {
                foreach (var (field, value) in entry.Fields)
                {
                    SetField(script, field, value, objects);
                }
            }
            foreach (var root in objects.Where(o => !o.Key.Contains('/')).Select(o => o.Value))
            {
                if (StartScene.Objects.FirstOrDefault(e => e.Path == root.name)?.Active ?? true) root.SetActive(true);
            }
            return missing;
        }

        // The basic lighting scene brings its baked light probes.
        private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (scene.path != StartScene.BasicLightScene) return;
            var probes = new SphericalHarmonicsL2[StartScene.BasicLightProbes];
            for (int i = 0; i < probes.Length; i++)
            {
                for (int rgb = 0; rgb < 3; rgb++)
                {
                    for (int coefficient = 0; coefficient < 9; coefficient++) probes[i][rgb, coefficient] = 0.5f / (coefficient + 1);
                }
            }
            LightmapSettings.lightProbes = new LightProbes { bakedProbes = probes };
        }

        private static GameObject GetOrCreate(Dictionary<string, GameObject> objects, string path)
        {
            if (objects.TryGetValue(path, out var go)) return go;
            int slash = path.LastIndexOf('/');
            go = new GameObject(path.Substring(slash + 1));
            if (slash < 0) go.SetActive(false);
            else go.transform.SetParent(GetOrCreate(objects, path.Substring(0, slash)).transform, false);
            return objects[path] = go;
        }

        /// <summary>The build's class of that name; for an abstract class, the build's concrete one.</summary>
        public static Type FindScriptType(string name)
        {
            var types = ScriptAssemblies.SelectMany(a => a.GetTypes()).Where(t => typeof(Component).IsAssignableFrom(t)).ToList();
            var type = types.FirstOrDefault(t => t.FullName == name || t.Name == name);
            if (type != null && type.IsAbstract) type = types.FirstOrDefault(t => !t.IsAbstract && type.IsAssignableFrom(t));
            return type;
        }

        private static void SetField(Component script, string name, object value, Dictionary<string, GameObject> objects)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            FieldInfo field = null;
            for (var t = script.GetType(); t != null && field == null; t = t.BaseType) field = t.GetField(name, flags | BindingFlags.DeclaredOnly);
            var property = field == null ? script.GetType().GetProperty(name, flags) : null;
            var type = field?.FieldType ?? property?.PropertyType;
            if (type == null) throw new InvalidOperationException($"{script.GetType().Name} has no field {name}");
            if (value is SceneCall call)
            {
                // A persistent listener, which a copy of the object (a prefab's instance) keeps, aimed at the copy.
                var target = objects[call.Path].GetComponent(FindScriptType(call.Script));
                ((UnityEngine.Events.UnityEventBase)(field != null ? field.GetValue(script) : property.GetValue(script))).AddPersistentListener(target, call.Method);
                return;
            }
            var converted = Convert(value, type, objects);
            if (field != null) field.SetValue(script, converted);
            else property.SetValue(script, converted);
        }

        private static object Convert(object value, Type type, Dictionary<string, GameObject> objects)
        {
            switch (value)
            {
                case SceneRef reference:
                    var go = objects[reference.Path];
                    return type == typeof(GameObject) ? go : go.GetComponent(type);
                case SceneRef[] or SceneAsset[]:
                    var itemType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                    var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
                    foreach (var item in (object[])value) list.Add(Convert(item, itemType, objects));
                    return type.IsArray ? list.GetType().GetMethod("ToArray").Invoke(list, null) : list;
                case SceneAsset asset:
                    // An asset of a ScriptableObject's type, or a serializable class's value kept in the field.
                    var instance = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : Activator.CreateInstance(type);
                    foreach (var (name, fieldValue) in asset.Fields) type.GetField(name).SetValue(instance, Convert(fieldValue, type.GetField(name).FieldType, objects));
                    return instance;
                case string text when type.IsEnum:
                    return Enum.Parse(type, text);
                default:
                    return value;
            }
        }

        /// <summary>
        /// Runs one typed command: press PATH, type PATH TEXT, pick PATH ITEM (index or text),
        /// list. Returns what to print.
        /// </summary>
        public static string Execute(string line)
        {
            // The player hands input to the scripts within a frame, so what they await goes on in the player loop.
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(_loopContext);
            try
            {
                return Deliver(line);
            }
            catch (Exception e)
            {
                // As the player's event system does, a script's exception is logged and the app goes on.
                Debug.LogException(e);
                return $"{line.Trim()}: {e.GetType().Name}: {e.Message}";
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        private static string Deliver(string line)
        {
            var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return "";
            switch (parts[0])
            {
                case "list":
                    return ListActiveUi();
                case "press" when parts.Length >= 2:
                    // The path is the rest of the line (popup buttons are named "Button (1)", ...).
                    var pressed = line.Trim().Substring(parts[0].Length).Trim();
                    var target = Find(pressed);
                    var clickable = target?.GetComponent<IPointerClickHandler>();
                    var inputField = target?.GetComponent<TMP_InputField>();
                    if (clickable == null && inputField == null) return $"No button at {pressed}";
                    if (FadedOut(target)) return $"{pressed} is faded out";
                    var cover = CoveredBy(target);
                    if (cover != null) return $"{pressed} is covered by {PathOf(cover)}";
                    var click = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
                    // A click on an input field selects it as the pointer goes down, which gives it the focus.
                    inputField?.OnPointerDown(click);
                    clickable?.OnPointerClick(click);
                    return $"Pressed {pressed}";
                case "type" when parts.Length >= 2:
                    // The path may hold spaces, like press's: it is the longest run of words that names an object; the rest is the text.
                    var typeWords = line.Trim().Split(' ');
                    var typedPath = parts[1];
                    var text = parts.Length > 2 ? parts[2] : "";
                    for (int n = typeWords.Length - 1; n > 1; n--)
                    {
                        if (Find(string.Join(" ", typeWords.Skip(1).Take(n))) == null) continue;
                        typedPath = string.Join(" ", typeWords.Skip(1).Take(n));
                        text = string.Join(" ", typeWords.Skip(1 + n));
                        break;
                    }
                    if (Find(typedPath)?.GetComponent<Vuplex.WebView.CanvasWebViewPrefab>() is { } page)
                    {
                        // A web page takes the keys typed once it is clicked.
                        page.OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });
                        Input.TypeText(text);
                        return $"Typed into {typedPath}";
                    }
                    var field = Find(typedPath)?.GetComponent<TMP_InputField>();
                    if (field == null) return $"No input field at {typedPath}";
                    field.OnSelect(new BaseEventData(EventSystem.current));
                    field.text = text;
                    return $"Typed into {typedPath}";
                case "pick" when parts.Length >= 3:
                    // The path may hold spaces, like type's: the longest run of words that names an object; the rest is the item.
                    var pickWords = line.Trim().Split(' ');
                    var pickedPath = Enumerable.Range(2, Math.Max(0, pickWords.Length - 2)).Reverse()
                        .Select(n => string.Join(" ", pickWords.Skip(1).Take(n))).FirstOrDefault(p => Find(p) != null) ?? parts[1];
                    var item = line.Trim().Substring(parts[0].Length).Trim().Substring(pickedPath.Length).Trim();
                    var dropdown = Find(pickedPath)?.GetComponent<TMP_Dropdown>();
                    if (dropdown == null) return $"No dropdown at {pickedPath}";
                    int index = int.TryParse(item, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number)
                        ? number
                        : dropdown.options.FindIndex(o => o.text == item);
                    if (index < 0 || index >= dropdown.options.Count) return $"No item {item} in {pickedPath}";
                    dropdown.value = index;
                    return $"Picked {dropdown.options[index].text} in {pickedPath}";
                case "choose" when parts.Length >= 2:
                    // The open file dialog's pick: one path, or several separated by '|'.
                    return SimpleFileBrowser.FileBrowser.Submit(line.Trim().Substring(parts[0].Length).Trim().Split('|', StringSplitOptions.RemoveEmptyEntries));
                case "dismiss":
                    if (!SimpleFileBrowser.FileBrowser.IsOpen) return "No file dialog is open";
                    SimpleFileBrowser.FileBrowser.HideDialog(true);
                    return "Dismissed the file dialog";
                case "key" when parts.Length >= 2:
                    return XrInput.Key(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries).Skip(1).ToArray());
                case "mouse" when parts.Length >= 3:
                    return XrInput.Mouse(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries).Skip(1).ToArray());
                case "scroll" when parts.Length >= 2:
                    return XrInput.Scroll(new[] { parts[1] });
                case "drag" when parts.Length >= 3 && line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries).Length >= 5:
                    // The path is all but the last three words (the move), and may hold spaces like press's.
                    var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    var dragged = string.Join(" ", words.Skip(1).Take(words.Length - 4));
                    return XrInput.Drag(Find(dragged), dragged, words.Skip(words.Length - 3).ToArray());
                case "open" when parts.Length >= 2:
                    // A link the system hands the running app (a deep link or a scanned code's address).
                    Application.OpenDeepLink(parts[1]);
                    return $"Opened {parts[1]}";
                case "where" when parts.Length >= 2:
                    var at = line.Trim().Substring(parts[0].Length).Trim();
                    return XrInput.Where(Find(at), at);
                default:
                    return "Commands: list | press PATH | type PATH TEXT | pick PATH ITEM | choose FILE[|FILE] | dismiss | key KEY [SECONDS] | mouse X Y | scroll STEPS | drag PATH X Y Z | where PATH | open URL | wait SECONDS | quit";
            }
        }

        /// <summary>
        /// The full-screen graphic taking the pointer (a popup's blocking background) drawn over the object, which
        /// the player's UI raycast would hit instead of it; null when nothing covers it.
        /// </summary>
        private static GameObject CoveredBy(GameObject target)
        {
            var drawn = Roots().SelectMany(Descendants).Where(go => go.activeInHierarchy).ToList();
            (int Sorting, int Order) DrawOrder(GameObject go) => (go.GetComponentInParent<Canvas>()?.rootCanvas.sortingOrder ?? 0, drawn.IndexOf(go));
            var targetOrder = DrawOrder(target);
            return drawn.FirstOrDefault(go => go.GetComponent<Graphic>() is { raycastTarget: true } &&
                go.transform is RectTransform { anchorMin: { x: 0f, y: 0f }, anchorMax: { x: 1f, y: 1f } } &&
                !target.transform.IsChildOf(go.transform) && DrawOrder(go).CompareTo(targetOrder) > 0);
        }

        /// <summary>Whether a canvas group over the object has faded it out and lets the pointer through (a closed menu page).</summary>
        private static bool FadedOut(GameObject go)
        {
            return go.GetComponentsInParent<CanvasGroup>().Any(group => group.alpha <= 0f && !group.blocksRaycasts);
        }

        /// <summary>
        /// The active game object at that path (names from its root down, separated by '/'); "PATH[N]" names the
        /// Nth, from 1, of the active objects at that path (siblings may share a name, as a list's tiles do).
        /// </summary>
        public static GameObject Find(string path)
        {
            var numbered = System.Text.RegularExpressions.Regex.Match(path, @"^(.*)\[(\d+)\]$");
            int skip = numbered.Success ? int.Parse(numbered.Groups[2].Value, CultureInfo.InvariantCulture) - 1 : 0;
            if (numbered.Success) path = numbered.Groups[1].Value;
            return Roots().SelectMany(Descendants).Where(go => go.activeInHierarchy && PathOf(go) == path).Skip(skip).FirstOrDefault();
        }

        /// <summary>
        /// Every active object that shows something of the UI: buttons, toggles, fields and
        /// dropdowns with their texts, texts of their own, web views and drawn strokes.
        /// </summary>
        public static string ListActiveUi()
        {
            var text = new StringBuilder();
            foreach (var go in Roots().SelectMany(Descendants).Where(go => go.activeInHierarchy && !FadedOut(go)))
            {
                var line = Describe(go);
                if (line != null) text.AppendLine($"{PathOf(go)}: {line}");
            }
            if (SimpleFileBrowser.FileBrowser.IsOpen)
            {
                text.AppendLine($"[file dialog] \"{SimpleFileBrowser.FileBrowser.Title}\" (choose FILE or dismiss)");
            }
            return text.ToString().TrimEnd();
        }

        private static string Describe(GameObject go)
        {
            var label = go.GetComponentsInChildren<TMP_Text>().FirstOrDefault()?.text;
            if (go.GetComponent<TMP_InputField>() is { } field)
            {
                var placeholder = (field.placeholder as TMP_Text)?.text;
                return $"input field \"{(field.contentType == TMP_InputField.ContentType.Password ? new string('*', field.text.Length) : field.text)}\"" +
                       (placeholder != null ? $" (placeholder \"{placeholder}\")" : "") + (field.interactable ? "" : " disabled");
            }
            if (go.GetComponent<Vuplex.WebView.CanvasWebViewPrefab>()?.WebView is Vuplex.WebView.HeadlessWebView page)
            {
                return $"web view \"{page.Url}\" scrolled {page.ScrollOffset.y} px" + (page.TypedText.Length > 0 ? $", typed \"{page.TypedText}\"" : "");
            }
            if (go.GetComponent<LineRenderer>() is { } stroke)
            {
                return $"stroke of {stroke.positionCount} points";
            }
            if (go.GetComponent<TMP_Dropdown>() is { } dropdown)
            {
                return $"dropdown \"{(dropdown.value >= 0 && dropdown.options.Count > dropdown.value ? dropdown.options[dropdown.value].text : "")}\"";
            }
            if (go.GetComponent<Toggle>() is { } toggle)
            {
                return $"toggle {(toggle.isOn ? "on" : "off")} \"{label}\"" + (toggle.interactable ? "" : " disabled");
            }
            if (go.GetComponent<Button>() is { } button)
            {
                return $"button \"{label}\"" + (button.interactable ? "" : " disabled") + StyleColor(go);
            }
            if (go.GetComponent<TMP_Text>() is { } own && go.GetComponentInParent<Selectable>() == null)
            {
                return $"text \"{own.text}\"" + StyleColor(go);
            }
            return null;
        }

        /// <summary>The colour the style sheet gave a stylable control: a button's background, else its text's.</summary>
        private static string StyleColor(GameObject go)
        {
            Color? color = go.GetComponent<StylableButton>() != null ? go.GetComponent<Button>().targetGraphic?.color
                : go.GetComponentInChildren<StylableText>() is { } text ? text.GetComponent<TMP_Text>().color : null;
            return color is { } c ? $" #{(int)Math.Round(c.r * 255):X2}{(int)Math.Round(c.g * 255):X2}{(int)Math.Round(c.b * 255):X2}" : "";
        }

        private static IEnumerable<GameObject> Roots()
        {
            return UnityEngine.Object.FindObjectsOfType<Transform>(true).Where(t => t.parent == null).Select(t => t.gameObject).OrderBy(go => go.GetInstanceID());
        }

        private static IEnumerable<GameObject> Descendants(GameObject go)
        {
            yield return go;
            for (int i = 0; i < go.transform.childCount; i++)
            {
                foreach (var child in Descendants(go.transform.GetChild(i).gameObject)) yield return child;
            }
        }

        private static string PathOf(GameObject go)
        {
            return go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
        }
    }
}
