using UnityEngine;
using UnityEngine.UI;

namespace Common.CVI
{
    /// <summary>A panel background coloured by its role in the style sheet; None leaves it clear.</summary>
    [RequireComponent(typeof(Image))]
    public class StylablePanel : StylableComponent
    {
        [SerializeField] private CviColor _panelColor = CviColor.PanelColorRegular;

        public CviColor PanelColor
        {
            get => _panelColor;
            set
            {
                _panelColor = value;
                ApplyStyle();
            }
        }

        public override void ApplyStyle()
        {
            Image image = GetComponent<Image>();
            if (image != null) image.color = GetCviColor(_panelColor);
        }
    }
}
