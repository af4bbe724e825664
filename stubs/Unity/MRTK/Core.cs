// Stand-in for the Mixed Reality Toolkit 2 core (namespaces Microsoft.MixedReality.Toolkit, .Utilities, .Physics):
// the enums and value types the scripts use (Handedness, AxisFlags, TransformFlags, AxisType, TrackingState,
// MixedRealityTransform, FocusDetails), ComponentExtensions, GameObjectExtensions, VectorExtensions and CoreServices with the input system. No XR device is read: the input
// system keeps the handlers registered with it and the input sources detected.
using System;
using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Microsoft.MixedReality.Toolkit
{
    public enum TrackingState
    {
        NotApplicable = 0,
        NotTracked,
        Tracked,
    }

    public static class ComponentExtensions
    {
        /// <summary>The object's component of that type, added if it has none.</summary>
        public static T EnsureComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            return component != null ? component : gameObject.AddComponent<T>();
        }

        public static T EnsureComponent<T>(this Component component) where T : Component => component.gameObject.EnsureComponent<T>();
    }

    public static class GameObjectExtensions
    {
        /// <summary>Puts the object and everything under it on the layer.</summary>
        public static void SetLayerRecursively(this GameObject root, int layer)
        {
            root.layer = layer;
            foreach (Transform child in root.transform)
                child.gameObject.SetLayerRecursively(layer);
        }
    }

    public static class VectorExtensions
    {
        /// <summary>Component-wise division.</summary>
        public static Vector3 Div(this Vector3 value, Vector3 divisor) => new Vector3(value.x / divisor.x, value.y / divisor.y, value.z / divisor.z);
    }

    public static class CoreServices
    {
        private static readonly MixedRealityInputSystem s_InputSystem = new MixedRealityInputSystem();

        /// <summary>
        /// This stub always has one input system, created once in a static field, so InputSystem is
        /// never null; in the toolkit the input system is the service registered by the configured
        /// toolkit instance, and it is null when none is set up.
        /// </summary>
        public static IMixedRealityInputSystem InputSystem => s_InputSystem;
    }
}

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    [Flags]
    public enum Handedness : byte
    {
        None = 0,
        Left = 1 << 0,
        Right = 1 << 1,
        Both = Left | Right,
        Other = 1 << 2,
        Any = Other | Left | Right,
    }

    [Flags]
    public enum AxisFlags
    {
        XAxis = 1 << 0,
        YAxis = 1 << 1,
        ZAxis = 1 << 2,
    }

    [Flags]
    public enum TransformFlags
    {
        Move = 1 << 0,
        Rotate = 1 << 1,
        Scale = 1 << 2,
    }

    /// <summary>
    /// The toolkit's AxisType also has further members, such as DualAxis and the position, rotation
    /// and pose kinds. This stub defines only None, Digital and SingleAxis.
    /// </summary>
    [Flags]
    public enum AxisType
    {
        None = 0,
        Digital = 1 << 1,
        SingleAxis = 1 << 2,
    }

    [Flags]
    public enum ManipulationHandFlags
    {
        OneHanded = 1 << 0,
        TwoHanded = 1 << 1,
    }

    /// <summary>Shows an enum field as flags in the inspector.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EnumFlagsAttribute : PropertyAttribute
    {
    }

    /// <summary>A position, rotation and scale, as the manipulation code passes them to the constraints.</summary>
    public class MixedRealityTransform
    {
        public MixedRealityTransform(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            Position = position;
            Rotation = rotation;
            Scale = scale;
        }

        public MixedRealityTransform(Transform transform) : this(transform.position, transform.rotation, transform.localScale)
        {
        }

        public Vector3 Position { get; set; }
        public Quaternion Rotation { get; set; }
        public Vector3 Scale { get; set; }

        public static MixedRealityTransform NewTranslate(Vector3 position) => new MixedRealityTransform(position, Quaternion.identity, Vector3.one);

        public static MixedRealityTransform NewRotate(Quaternion rotation) => new MixedRealityTransform(Vector3.zero, rotation, Vector3.one);

        public override string ToString() => $"Position: {Position} | Rotation: {Rotation} | Scale: {Scale}";
    }

    /// <summary>Light that follows a hand or pointer for the toolkit's shaders; nothing is lit.</summary>
    public class HoverLight : MonoBehaviour
    {
    }
}

namespace Microsoft.MixedReality.Toolkit.Physics
{
    /// <summary>What a pointer's ray currently hits.</summary>
    public struct FocusDetails
    {
        public Vector3 Point { get; set; }
        public GameObject Object { get; set; }
        public RaycastHit LastRaycastHit { get; set; }
    }
}

namespace Microsoft.MixedReality.Toolkit.Input
{
    public interface IMixedRealityEventSystem
    {
        void RegisterHandler<T>(IEventSystemHandler handler) where T : IEventSystemHandler;
        void UnregisterHandler<T>(IEventSystemHandler handler) where T : IEventSystemHandler;
    }

    public interface IMixedRealityInputSystem : IMixedRealityEventSystem
    {
        MixedRealityInputSystemProfile InputSystemProfile { get; }
        HashSet<IMixedRealityInputSource> DetectedInputSources { get; }
        void RaiseSourceDetected(IMixedRealityInputSource source, IMixedRealityController controller = null);
        void RaiseSourceLost(IMixedRealityInputSource source, IMixedRealityController controller = null);
    }

    public class MixedRealityPointerProfile
    {
        public LayerMask[] PointingRaycastLayerMasks { get; set; } = { (LayerMask)(-5) };
    }

    public class MixedRealityInputSystemProfile
    {
        public MixedRealityPointerProfile PointerProfile { get; } = new MixedRealityPointerProfile();
    }

    /// <summary>
    /// The input system: handlers registered for all input, and the detected sources, whose detection and loss is told
    /// to the registered IMixedRealitySourceStateHandlers.
    /// </summary>
    internal class MixedRealityInputSystem : IMixedRealityInputSystem
    {
        private readonly List<(Type type, IEventSystemHandler handler)> m_Handlers = new List<(Type, IEventSystemHandler)>();

        public MixedRealityInputSystemProfile InputSystemProfile { get; } = new MixedRealityInputSystemProfile();

        public HashSet<IMixedRealityInputSource> DetectedInputSources { get; } = new HashSet<IMixedRealityInputSource>();

        public void RegisterHandler<T>(IEventSystemHandler handler) where T : IEventSystemHandler
        {
            if (handler != null && !m_Handlers.Contains((typeof(T), handler)))
                m_Handlers.Add((typeof(T), handler));
        }

        public void UnregisterHandler<T>(IEventSystemHandler handler) where T : IEventSystemHandler
            => m_Handlers.Remove((typeof(T), handler));

        public void RaiseSourceDetected(IMixedRealityInputSource source, IMixedRealityController controller = null)
        {
            if (!DetectedInputSources.Add(source))
                return;
            var eventData = new SourceStateEventData(EventSystem.current);
            eventData.Initialize(source, controller);
            foreach (IMixedRealitySourceStateHandler handler in Handlers<IMixedRealitySourceStateHandler>())
                handler.OnSourceDetected(eventData);
        }

        public void RaiseSourceLost(IMixedRealityInputSource source, IMixedRealityController controller = null)
        {
            if (!DetectedInputSources.Remove(source))
                return;
            var eventData = new SourceStateEventData(EventSystem.current);
            eventData.Initialize(source, controller);
            foreach (IMixedRealitySourceStateHandler handler in Handlers<IMixedRealitySourceStateHandler>())
                handler.OnSourceLost(eventData);
        }

        private IEnumerable<T> Handlers<T>()
        {
            foreach ((Type type, IEventSystemHandler handler) in m_Handlers.ToArray())
                if (type == typeof(T) && handler is T typed)
                    yield return typed;
        }
    }
}
