using System.Reflection;

namespace Synergy.StateManager
{
    /// <summary>
    /// A group of state fields that one script owns and publishes; other scripts get it from
    /// SynergyStateManager by its type and subscribe to its fields.
    /// </summary>
    public abstract class StateHolderBase
    {
        public bool IsPublished => SynergyStateManager.IsPublished(this);

        /// <summary>
        /// Makes this state reachable through GetSingleton and hands it to the scripts waiting for
        /// its type. With replaceExisting, states of the same type published earlier are withdrawn
        /// first; otherwise the newest published one is the one GetSingleton returns.
        /// </summary>
        public void Publish(bool replaceExisting = false)
        {
            SynergyStateManager.Publish(this, replaceExisting);
        }

        public void UnPublish()
        {
            SynergyStateManager.UnPublish(this);
        }

        /// <summary>
        /// The public state field of this holder with the given name, or null.
        /// </summary>
        public StateFieldBase GetField(string fieldName)
        {
            if (string.IsNullOrEmpty(fieldName))
            {
                return null;
            }
            var field = GetType().GetField(fieldName, BindingFlags.Public | BindingFlags.Instance);
            if (field != null && typeof(StateFieldBase).IsAssignableFrom(field.FieldType))
            {
                return (StateFieldBase)field.GetValue(this);
            }
            var property = GetType().GetProperty(fieldName, BindingFlags.Public | BindingFlags.Instance);
            if (property != null && typeof(StateFieldBase).IsAssignableFrom(property.PropertyType))
            {
                return (StateFieldBase)property.GetValue(this);
            }
            return null;
        }
    }

    /// <summary>
    /// Base of the app's state holders; T is the holder itself.
    /// </summary>
    public abstract class StateHolder<T> : StateHolderBase where T : StateHolder<T>
    {
    }
}
