using UnityEngine;
using UnityEngine.UI;

namespace Common.CVI
{
    /// <summary>An image (an icon, a highlight) coloured by its role in the style sheet.</summary>
    [RequireComponent(typeof(Image))]
    public class StylableImage : StylableComponent
    {
        [SerializeField] private CviColor _color = CviColor.White;

        public CviColor Color
        {
            get => _color;
            set
            {
                _color = value;
                ApplyStyle();
            }
        }

        public override void ApplyStyle()
        {
            Image image = GetComponent<Image>();
            if (image != null) image.color = GetCviColor(_color);
        }
    }
}
