/*
 * Holds the tunable look of each highlight kind and works out its colour and scale at a given
 * time. HighlightSetting blends between two colours and between unit scale and SizeFactor along
 * curves that repeat every AnimationDuration. HighlightSettings groups five such settings with the
 * prefabs for the line, progress marker and placement indicator, and SetColors pushes the chosen
 * colours into all five settings at once.
 */
using System;
using UnityEngine;

namespace Pelberia.Common.Highlighting
{
    [Serializable]
    public class HighlightSetting
    {
        /// <summary>
        /// Color takes 0 to 1 components, so these byte levels are given through Color32.
        /// </summary>
        public Color MainColor = new Color32(0, 210, 20, 170);
        public Color SecondaryColor = new Color32(0, 210, 20, 70);
        public bool AnimateColor = true;
        public AnimationCurve ColorTransitionCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
        public float AnimationDuration = 1;
        public AnimationCurve SizeTransitionCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
        public Vector3 SizeFactor = Vector3.one;
        /// <summary>
        /// Which of the two materials gets used is decided outside this class.
        /// </summary>
        public Material DepthTestMaterial;
        public Material NoDepthTestMaterial;
        public bool AnimateScale;

        public Color GetColor(float time)
        {
            if (!AnimateColor)
            {
                return MainColor;
            }
            // Mathf.Repeat wraps time into one cycle: with duration 1, time 1.5 gives phase 0.5,
            // the default curve reaches 1 there and the result is MainColor, falling back to
            // SecondaryColor at the start and end of each cycle.
            return Color.Lerp(SecondaryColor, MainColor, ColorTransitionCurve.Evaluate(Mathf.Repeat(time / AnimationDuration, 1)));
        }

        public Vector3 GetScale(float time)
        {
            if (!AnimateScale)
            {
                return SizeFactor;
            }
            // Blends from unit scale towards SizeFactor on the same cycle as the colour; a
            // SizeFactor of one leaves the size unchanged.
            return Vector3.Lerp(Vector3.one, SizeFactor, SizeTransitionCurve.Evaluate(Mathf.Repeat(time / AnimationDuration, 1)));
        }

        public void SetColor(Color col)
        {
            MainColor = col;

            var altColor = col;
            // The secondary colour is the same hue at half opacity, so alpha 0.8 gives 0.4 for the
            // dimmer phase of the pulse.
            altColor.a *= 0.5f;

            SecondaryColor = altColor;
        }

        /// <summary>
        /// A copy whose colours and size can change without changing this setting; curves and
        /// materials stay shared.
        /// </summary>
        public HighlightSetting Clone()
        {
            return (HighlightSetting)MemberwiseClone();
        }
    }


    public class HighlightSettings : MonoBehaviour
    {

        public InteractivePlacementIndicator InteractivePlacementIndicatorPrefab;
        public HighlightLineRenderer HighlightLineRendererPrefab;
        public HighlightProgressIndicator HighlightProgressIndicatorPrefab;
        public HighlightSetting Regular = new HighlightSetting();
        public HighlightSetting Socket = new HighlightSetting();
        public HighlightSetting Outline = new HighlightSetting();
        public HighlightSetting Hover = new HighlightSetting();
        public HighlightSetting CoordinateReady = new HighlightSetting();

        /// <summary>
        /// These three hold the last colours passed to SetColors and are not saved with the scene.
        /// </summary>
        [NonSerialized]
        public Color SelectColor;

        [NonSerialized]
        public Color CoordinateReadyColor;

        [NonSerialized]
        public Color FocusColor;

        public void SetColors(Color select, Color focus, Color coordinateReady)
        {
            this.SelectColor = select;
            this.FocusColor = focus;
            this.CoordinateReadyColor = coordinateReady;

            // Selection colour goes to Regular, Socket and Hover, focus to Outline, and the ready
            // colour to CoordinateReady; each also gets its own half-alpha secondary colour.
            Regular.SetColor(select);
            Socket.SetColor(select);
            Outline.SetColor(focus);
            Hover.SetColor(select);
            CoordinateReady.SetColor(coordinateReady);
        }

    }
}
