/*
 * Base for components reused across actions. It hands out a live instance of a given type on a
 * GameObject, or adds a new one, and skips instances already flagged for destruction.
 */
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class ReuseableController: MonoBehaviour
    {
        protected bool HasBeenDestroyed;
        
        /// <summary>
        /// Returns the first enabled, unflagged instance of T on the object. If none exists, it
        /// adds a new one.
        /// </summary>
        public static T EnsureNonDisabledComponent<T>(GameObject go) where T : ReuseableController
        {
            var components = go.GetComponents<T>();
            foreach (var component in components)
            {
                if (component != null && component.enabled && !component.HasBeenDestroyed)
                {
                    return component;
                }
            }
            
            return go.AddComponent<T>();
        }
        
        
        
        protected void MarkAndDestroy()
        {
            // Unity's Destroy takes effect later, so the flag keeps EnsureNonDisabledComponent
            // from reusing this instance in the meantime.
            HasBeenDestroyed = true;
            Destroy(this);
        }
        
        protected void Mark()
        {
            HasBeenDestroyed = true;
        }
    }
}
