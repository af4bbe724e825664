using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Synergy.StateManager
{
    /// <summary>
    /// The app's shared state: scripts publish state holders, others get them by type (at once, or
    /// by waiting until they are published) and subscribe callbacks to their fields.
    /// Runs on the main thread, like the scripts that use it.
    /// </summary>
    public static class SynergyStateManager
    {
        internal sealed class Subscription
        {
            public object Owner;
            public Action Callback;
            public StateFieldBase[] Fields;
            public bool Removed;
        }

        private sealed class Waiter
        {
            public Type Type;
            public object Owner;
            public Action<StateHolderBase> OnPublished;
        }

        private static readonly Dictionary<Type, List<StateHolderBase>> Published = new Dictionary<Type, List<StateHolderBase>>();
        private static readonly List<Waiter> Waiters = new List<Waiter>();
        private static readonly List<Subscription> AllSubscriptions = new List<Subscription>();
        private static readonly List<Subscription> PendingCallbacks = new List<Subscription>();
        private static int _batchDepth;

        /// <summary>
        /// The published state of type T (the newest if several are). When none is published, an
        /// expected state is an error (it throws); with expectedToExist false the result is null.
        /// </summary>
        public static T GetSingleton<T>(bool expectedToExist = true) where T : StateHolderBase
        {
            var state = Find(typeof(T)) as T;
            if (state == null && expectedToExist)
            {
                throw new InvalidOperationException($"State {typeof(T).Name} is not published yet");
            }
            return state;
        }

        /// <summary>
        /// As GetSingleton, for an owner that expects the state to exist.
        /// </summary>
        public static T GetSingleton<T>(object owner) where T : StateHolderBase
        {
            var state = Find(typeof(T)) as T;
            if (state == null)
            {
                throw new InvalidOperationException($"State {typeof(T).Name} is not published yet ({owner})");
            }
            return state;
        }

        /// <summary>
        /// Completes with the state of type T once it is published (at once if it already is).
        /// </summary>
        public static Task<T> GetSingletonAsync<T>(object owner) where T : StateHolderBase
        {
            var state = Find(typeof(T)) as T;
            if (state != null)
            {
                return Task.FromResult(state);
            }
            var completion = new TaskCompletionSource<T>();
            Waiters.Add(new Waiter { Type = typeof(T), Owner = owner, OnPublished = published => completion.TrySetResult((T)published) });
            return completion.Task;
        }

        /// <summary>
        /// Calls the callback once the state of type T is published: now if it already is, else
        /// when it is. The callback runs once; an owner destroyed meanwhile is not called.
        /// </summary>
        public static void WaitForSingleton<T>(object owner, Action callback) where T : StateHolderBase
        {
            if (Find(typeof(T)) != null)
            {
                callback();
                return;
            }
            Waiters.Add(new Waiter { Type = typeof(T), Owner = owner, OnPublished = _ => callback() });
        }

        /// <summary>
        /// Calls the callback whenever one of the fields changes. When all fields already hold a
        /// value, the callback is also called once right away, so the subscriber starts from the
        /// current state. Each call adds a subscription; Unsubscribe or ClearAllSubscriptions
        /// removes them.
        /// </summary>
        public static void Subscribe<TOwner>(this TOwner owner, Action callback, params StateFieldBase[] fields) where TOwner : class
        {
            var subscribed = fields?.Where(field => field != null).ToArray() ?? Array.Empty<StateFieldBase>();
            if (callback == null || subscribed.Length == 0)
            {
                return;
            }
            var subscription = new Subscription { Owner = owner, Callback = callback, Fields = subscribed };
            AllSubscriptions.Add(subscription);
            foreach (var field in subscribed)
            {
                field.Subscriptions.Add(subscription);
            }
            if (subscribed.All(field => field.Valid))
            {
                Invoke(subscription);
            }
        }

        /// <summary>
        /// Removes the owner's subscriptions of this callback.
        /// </summary>
        public static void Unsubscribe<TOwner>(TOwner owner, Action callback) where TOwner : class
        {
            RemoveWhere(s => ReferenceEquals(s.Owner, owner) && s.Callback == callback);
        }

        /// <summary>
        /// Removes every subscription of the owner and the waits it still has open.
        /// </summary>
        public static void ClearAllSubscriptions<TOwner>(this TOwner owner) where TOwner : class
        {
            RemoveWhere(s => ReferenceEquals(s.Owner, owner));
            Waiters.RemoveAll(w => ReferenceEquals(w.Owner, owner));
        }

        /// <summary>
        /// Runs the changes as one: subscribers are called after the action, once each, however
        /// many of their fields it changed, so none sees a half-applied combination.
        /// </summary>
        public static void CallbackAsOne(Action changes)
        {
            _batchDepth++;
            try
            {
                changes();
            }
            finally
            {
                _batchDepth--;
                if (_batchDepth == 0)
                {
                    FlushPending();
                }
            }
        }

        internal static void FieldChanged(StateFieldBase field)
        {
            var subscriptions = field.Subscriptions.ToArray();
            if (_batchDepth > 0)
            {
                foreach (var subscription in subscriptions)
                {
                    if (!PendingCallbacks.Any(p => ReferenceEquals(p.Owner, subscription.Owner) && p.Callback == subscription.Callback))
                    {
                        PendingCallbacks.Add(subscription);
                    }
                }
                return;
            }
            foreach (var subscription in subscriptions)
            {
                Invoke(subscription);
            }
        }

        internal static void Publish(StateHolderBase state, bool replaceExisting)
        {
            var types = KeyTypes(state.GetType()).ToList();
            if (replaceExisting)
            {
                foreach (var previous in types.SelectMany(t => Published.TryGetValue(t, out var list) ? list : new List<StateHolderBase>())
                             .Where(s => s.GetType() == state.GetType() && !ReferenceEquals(s, state)).Distinct().ToList())
                {
                    UnPublish(previous);
                }
            }
            foreach (var type in types)
            {
                if (!Published.TryGetValue(type, out var list))
                {
                    Published[type] = list = new List<StateHolderBase>();
                }
                list.Remove(state);
                list.Add(state);
            }
            Debug.Log($"[SynergyStateManager] Published {state.GetType().Name}");

            var ready = Waiters.Where(w => types.Contains(w.Type)).ToList();
            foreach (var waiter in ready)
            {
                Waiters.Remove(waiter);
                if (waiter.Owner is UnityEngine.Object unityOwner && unityOwner == null)
                {
                    continue;
                }
                try
                {
                    waiter.OnPublished(state);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static void UnPublish(StateHolderBase state)
        {
            foreach (var list in Published.Values)
            {
                list.Remove(state);
            }
        }

        internal static bool IsPublished(StateHolderBase state)
        {
            return Published.Values.Any(list => list.Contains(state));
        }

        private static StateHolderBase Find(Type type)
        {
            return Published.TryGetValue(type, out var list) && list.Count > 0 ? list[list.Count - 1] : null;
        }

        // A state is found by its own type and by the state types it derives from.
        private static IEnumerable<Type> KeyTypes(Type type)
        {
            for (var t = type; t != null && t != typeof(StateHolderBase); t = t.BaseType)
            {
                if (!t.IsGenericType || t.GetGenericTypeDefinition() != typeof(StateHolder<>))
                {
                    yield return t;
                }
            }
        }

        private static void RemoveWhere(Func<Subscription, bool> match)
        {
            foreach (var subscription in AllSubscriptions.Where(match).ToList())
            {
                subscription.Removed = true;
                AllSubscriptions.Remove(subscription);
                PendingCallbacks.Remove(subscription);
                foreach (var field in subscription.Fields)
                {
                    field.Subscriptions.Remove(subscription);
                }
            }
        }

        private static void FlushPending()
        {
            while (PendingCallbacks.Count > 0)
            {
                var pending = PendingCallbacks.ToArray();
                PendingCallbacks.Clear();
                foreach (var subscription in pending)
                {
                    Invoke(subscription);
                }
            }
        }

        private static void Invoke(Subscription subscription)
        {
            if (subscription.Removed)
            {
                return;
            }
            try
            {
                subscription.Callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
