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

        private SingleButtonData _data;

        /// <summary>
        /// A display can be reused for other entries. The click listener is replaced on every call,
        /// and the interactable handler is removed from the previous entry before it is added again.
        /// </summary>
        public override void AssignValues(SingleButtonData data, bool first = true)
        {
            base.AssignValues(data);

            if (_data != null)
                _data.InteractableChanged -= OnInteractableChanged;
            _data = data;

            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(data.Callback);

            _button.interactable = data.Interactable;
            data.InteractableChanged += OnInteractableChanged;
        }

        private void OnInteractableChanged()
        {
            _button.interactable = _data.Interactable;
        }
    }
}
