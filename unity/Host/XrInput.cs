using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Physics;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Pelberia.UnityHost
{
    /// <summary>
    /// The player's input beyond the UI: a key held for a while, the mouse pointer and wheel, and a hand (the
    /// toolkit's pointer) that grabs an object, moves it and lets go; and where an object is.
    /// </summary>
    public static class XrInput
    {
        private const int DragSteps = 10;

        /// <summary>key KEY [SECONDS]: holds the key (a Unity key name) for that long, 0.2 s by default.</summary>
        public static string Key(string[] arguments)
        {
            if (!Enum.TryParse(arguments[0], true, out KeyCode key))
            {
                return $"No key {arguments[0]}";
            }
            float seconds = arguments.Length > 1 ? float.Parse(arguments[1], CultureInfo.InvariantCulture) : 0.2f;
            Input.PressKey(key);
            Runner.Instance.StartCoroutine(ReleaseAfter(key, seconds));
            return $"Holding {key} for {seconds.ToString(CultureInfo.InvariantCulture)} s";
        }

        private static IEnumerator ReleaseAfter(KeyCode key, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            Input.ReleaseKey(key);
        }

        /// <summary>mouse X Y: moves the mouse pointer to that screen point (in pixels from the bottom left).</summary>
        public static string Mouse(string[] arguments)
        {
            Input.mousePosition = new Vector3(float.Parse(arguments[0], CultureInfo.InvariantCulture), float.Parse(arguments[1], CultureInfo.InvariantCulture), 0f);
            return $"Mouse at {Input.mousePosition}";
        }

        /// <summary>scroll STEPS: turns the mouse wheel (positive up).</summary>
        public static string Scroll(string[] arguments)
        {
            float steps = float.Parse(arguments[0], CultureInfo.InvariantCulture);
            Input.ScrollWheel(new Vector2(0f, steps));
            return $"Scrolled {steps.ToString(CultureInfo.InvariantCulture)}";
        }

        /// <summary>
        /// drag PATH X Y Z: a hand grabs the object where it is, moves by that many metres over a
        /// few frames and lets go. The grab goes to the object's pointer handlers and up its
        /// parents until one takes it, as the toolkit sends it.
        /// </summary>
        public static string Drag(GameObject target, string path, string[] arguments)
        {
            if (target == null)
            {
                return $"No object at {path}";
            }
            var move = new Vector3(
                float.Parse(arguments[0], CultureInfo.InvariantCulture),
                float.Parse(arguments[1], CultureInfo.InvariantCulture),
                float.Parse(arguments[2], CultureInfo.InvariantCulture));
            if (target.GetComponentsInParent<IMixedRealityPointerHandler>().Length == 0)
            {
                return $"Nothing at {path} can be grabbed";
            }
            Runner.Instance.StartCoroutine(DragRoutine(target, move));
            return $"Dragging {path} by {move}";
        }

        private static IEnumerator DragRoutine(GameObject target, Vector3 move)
        {
            var hand = new GameObject("[Host] hand");
            var pointer = hand.AddComponent<LinePointer>();
            var start = target.transform.position;
            hand.transform.position = start;
            pointer.Result = new PointerResult { Details = new FocusDetails { Object = target, Point = start } };
            Send(target, pointer, (handler, data) => handler.OnPointerDown(data));
            for (int step = 1; step <= DragSteps; step++)
            {
                yield return null;
                hand.transform.position = start + move * step / DragSteps;
                Send(target, pointer, (handler, data) => handler.OnPointerDragged(data));
            }
            yield return null;
            Send(target, pointer, (handler, data) => handler.OnPointerUp(data));
            UnityEngine.Object.Destroy(hand);
            Debug.Log($"[Host] Let go of {target.name} at {target.transform.position}");
        }

        private static void Send(GameObject target, IMixedRealityPointer pointer, Action<IMixedRealityPointerHandler, MixedRealityPointerEventData> send)
        {
            var data = new MixedRealityPointerEventData(EventSystem.current);
            data.Initialize(pointer, MixedRealityInputAction.None, Handedness.Right);
            for (var current = target.transform; current != null && !data.used; current = current.parent)
            {
                foreach (var handler in current.GetComponents<IMixedRealityPointerHandler>().ToList())
                {
                    send(handler, data);
                }
            }
        }

        /// <summary>where PATH: the object's position, facing (yaw) and scale.</summary>
        public static string Where(GameObject target, string path)
        {
            if (target == null)
            {
                return $"No object at {path}";
            }
            var t = target.transform;
            return string.Format(CultureInfo.InvariantCulture, "{0}: position ({1:0.##}, {2:0.##}, {3:0.##}) yaw {4:0.#} scale ({5:0.##}, {6:0.##}, {7:0.##})",
                path, t.position.x, t.position.y, t.position.z, t.eulerAngles.y, t.localScale.x, t.localScale.y, t.localScale.z);
        }

        /// <summary>Runs the input's coroutines on the player loop.</summary>
        private sealed class Runner : MonoBehaviour
        {
            private static Runner _instance;

            public static Runner Instance
            {
                get
                {
                    if (_instance == null)
                    {
                        var go = new GameObject("[Host] input");
                        UnityEngine.Object.DontDestroyOnLoad(go);
                        _instance = go.AddComponent<Runner>();
                    }
                    return _instance;
                }
            }
        }
    }
}
