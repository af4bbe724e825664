#region Usings

using UnityEngine;
using UnityEngine.UI;

#endregion

namespace Pelberia.Common
{
    public class SingleButtonDisplay : SingleElementDisplay<SingleButtonData>
    {
        [SerializeField]
        private Button _button;

        /// <summary>
        /// A display can be reused for other entries. The click listener is replaced on every call,
        /// but the interactable handler is added again each time and never removed.
        /// </summary>
        public override void AssignValues(SingleButtonData data, bool first = true)
        {
            base.AssignValues(data);

            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(data.Callback);

            _button.interactable = data.Interactable;
            data.InteractableChanged += () => _button.interactable = data.Interactable;
        }
    }
}
