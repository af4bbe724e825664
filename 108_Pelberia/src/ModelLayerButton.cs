/*
 * Holds the UI parts of one model layer row and exposes them read-only. Two helpers switch
 * interactivity together with the matching visuals.
 */
using Common.CVI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

public class ModelLayerButton : MonoBehaviour
{
    [SerializeField] private Toggle _toggle = default;
    [SerializeField] private RawImage _image = default;
    [SerializeField] private TextMeshProUGUI _description = default;
    [SerializeField] private OverlayButtonMeshHolder _overlayButton = default;
    [SerializeField] private Button _invisiblePopupButton = default;
    [SerializeField] private StylableImage _toggleBackground = default;

    public Toggle Toggle { get { return _toggle; } }
    public RawImage Image { get { return _image; } }
    public TextMeshProUGUI Description { get { return _description; } }
    public OverlayButtonMeshHolder OverlayButton { get { return _overlayButton; } }
    public Button InvisiblePopupButton { get { return _invisiblePopupButton; } }

    public void SetToggleInteractable(bool interactable)
    {
        _toggle.interactable = interactable;

        // The toggle background shows the regular panel color while interactive and the disabled
        // color otherwise.
        _toggleBackground.Color = interactable ? StylableComponent.CviColor.PanelColorRegular : StylableComponent.CviColor.ComponentColorDisabled;
    }

    public void SetPopupButtonInteractable(bool interactable)
    {
        _invisiblePopupButton.interactable = interactable;

        var image = _invisiblePopupButton.GetComponent<UnityEngine.UI.Image>();

        if (image != null)
        {
            // Turning off raycastTarget also lets pointer events pass through the invisible
            // button's image while it is disabled.
            image.raycastTarget = interactable;
        }
    }
}
