using System;
using UnityEngine;

namespace BelvoTo.Synergy.Shared.Tools
{
    /// <summary>Base of the tools a user can pick up; everyone hears when any tool is grabbed or released.</summary>
    public abstract class ToolWrapperBase : MonoBehaviour
    {
        public static event Action OnToolGrabbed;
        public static event Action OnToolReleased;

        protected void ToolGrabbed()
        {
            OnToolGrabbed?.Invoke();
        }

        protected void ToolReleased()
        {
            OnToolReleased?.Invoke();
        }
    }
}
