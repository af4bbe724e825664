// Stand-in for uGUI's scroll view, layout components and canvas scaler (com.unity.ugui, namespace UnityEngine.UI).
// Layout is not computed (nothing is drawn): the components keep their settings. ScrollRect moves its content by the
// normalized position; CanvasScaler works out the canvas scale factor each frame from the screen as uGUI's does.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;

        public RectTransform content
        {
            get => m_Content;
            set => m_Content = value;
        }

        public RectTransform viewport
        {
            get => m_Viewport;
            set => m_Viewport = value;
        }

        public bool horizontal
        {
            get => m_Horizontal;
            set => m_Horizontal = value;
        }

        public bool vertical
        {
            get => m_Vertical;
            set => m_Vertical = value;
        }

        private RectTransform viewRect => m_Viewport != null ? m_Viewport : (RectTransform)transform;

        /// <summary>
        /// 1 with the content's top at the view's top, 0 with its bottom at the view's bottom (content anchored at the top,
        /// so scrolling down raises its anchored y).
        /// </summary>
        public float verticalNormalizedPosition
        {
            // Reads only anchoredPosition.y and the rect heights, where uGUI compares the
            // content's and view's bounds, so content laid out otherwise than the summary assumes
            // can give other values. Example: content 500 high in a 200 view hides 300, and y 150
            // gives 0.5.
            get
            {
                if (m_Content == null)
                    return 0f;
                float hidden = m_Content.rect.height - viewRect.rect.height;
                if (hidden <= 0f)
                    return m_Content.anchoredPosition.y > 0f ? 0f : 1f;
                return 1f - m_Content.anchoredPosition.y / hidden;
            }
            set
            {
                if (m_Content == null)
                    return;
                float hidden = Mathf.Max(0f, m_Content.rect.height - viewRect.rect.height);
                Vector2 position = m_Content.anchoredPosition;
                position.y = (1f - Mathf.Clamp01(value)) * hidden;
                m_Content.anchoredPosition = position;
            }
        }

        /// <summary>The content's scrolling speed (nothing scrolls by itself here, so it moves only when set).</summary>
        public Vector2 velocity { get; set; }

        public virtual void StopMovement()
        {
            velocity = Vector2.zero;
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();

        public RectOffset padding
        {
            get => m_Padding;
            set => m_Padding = value;
        }

        /// <summary>Layout is not computed by the stand-in, so the children keep their rects.</summary>
        public virtual void SetLayoutHorizontal()
        {
        }

        /// <summary>Layout is not computed by the stand-in, so the children keep their rects.</summary>
        public virtual void SetLayoutVertical()
        {
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    /// <summary>
    /// Has no fit modes and never resizes its rect, where uGUI's sets the rect to the content's
    /// minimum or preferred size.
    /// </summary>
    public class ContentSizeFitter : UIBehaviour
    {
    }

    public class AspectRatioFitter : UIBehaviour
    {
        [SerializeField] private float m_AspectRatio = 1f;

        public float aspectRatio
        {
            get => m_AspectRatio;
            set => m_AspectRatio = value;
        }
    }

    public class LayoutElement : UIBehaviour
    {
        [SerializeField] private float m_MinWidth = -1f;
        [SerializeField] private float m_PreferredWidth = -1f;

        public virtual float minWidth
        {
            get => m_MinWidth;
            set => m_MinWidth = value;
        }

        public virtual float preferredWidth
        {
            get => m_PreferredWidth;
            set => m_PreferredWidth = value;
        }
    }

    public static class LayoutRebuilder
    {
        /// <summary>Layout is not computed by the stand-in, so there is nothing to rebuild.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }

    /// <summary>
    /// Finds no hits, where uGUI's raycasts against the graphics of its canvas.
    /// </summary>
    public class GraphicRaycaster : BaseRaycaster
    {
    }

    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }

        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }

        [SerializeField] private ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField] protected float m_ReferencePixelsPerUnit = 100;
        [SerializeField] protected float m_ScaleFactor = 1;
        [SerializeField] protected Vector2 m_ReferenceResolution = new Vector2(800, 600);
        [SerializeField] protected ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        [SerializeField] protected float m_MatchWidthOrHeight;
        [SerializeField] protected float m_FallbackScreenDPI = 96;
        [SerializeField] protected float m_DefaultSpriteDPI = 96;

        private Canvas m_Canvas;
        private float m_PrevScaleFactor = 1;
        private float m_PrevReferencePixelsPerUnit = 100;

        public ScaleMode uiScaleMode
        {
            get => m_UiScaleMode;
            set => m_UiScaleMode = value;
        }

        public Vector2 referenceResolution
        {
            get => m_ReferenceResolution;
            set => m_ReferenceResolution = value;
        }

        public ScreenMatchMode screenMatchMode
        {
            get => m_ScreenMatchMode;
            set => m_ScreenMatchMode = value;
        }

        /// <summary>
        /// There is no OnDisable override, so the canvas keeps the last scale factor; uGUI's resets
        /// it to 1 and pixels per unit to 100 when the scaler is disabled.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            m_Canvas = GetComponent<Canvas>();
            Handle();
        }

        protected virtual void Update() => Handle();

        /// <summary>
        /// There is no world-space branch here, where uGUI's handles a world-space canvas
        /// separately (dynamic pixels per unit) before it looks at the scale mode.
        /// </summary>
        protected virtual void Handle()
        {
            if (m_Canvas == null || !m_Canvas.isRootCanvas)
                return;
            switch (m_UiScaleMode)
            {
                case ScaleMode.ConstantPixelSize: HandleConstantPixelSize(); break;
                case ScaleMode.ScaleWithScreenSize: HandleScaleWithScreenSize(); break;
                case ScaleMode.ConstantPhysicalSize: HandleConstantPhysicalSize(); break;
            }
        }

        protected virtual void HandleConstantPixelSize()
        {
            SetScaleFactor(m_ScaleFactor);
            SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit);
        }

        protected virtual void HandleScaleWithScreenSize()
        {
            var screenSize = new Vector2(Screen.width, Screen.height);
            float scaleFactor = 0;
            switch (m_ScreenMatchMode)
            {
                case ScreenMatchMode.MatchWidthOrHeight:
                    float logWidth = (float)System.Math.Log(screenSize.x / m_ReferenceResolution.x, 2);
                    float logHeight = (float)System.Math.Log(screenSize.y / m_ReferenceResolution.y, 2);
                    float logWeightedAverage = Mathf.Lerp(logWidth, logHeight, m_MatchWidthOrHeight);
                    scaleFactor = (float)System.Math.Pow(2, logWeightedAverage);
                    break;
                case ScreenMatchMode.Expand:
                    scaleFactor = Mathf.Min(screenSize.x / m_ReferenceResolution.x, screenSize.y / m_ReferenceResolution.y);
                    break;
                case ScreenMatchMode.Shrink:
                    scaleFactor = Mathf.Max(screenSize.x / m_ReferenceResolution.x, screenSize.y / m_ReferenceResolution.y);
                    break;
            }
            SetScaleFactor(scaleFactor);
            SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit);
        }

        /// <summary>Scales for points (72 per inch) at the screen's DPI, or the fallback DPI when the screen gives none.</summary>
        protected virtual void HandleConstantPhysicalSize()
        {
            float currentDpi = Screen.dpi;
            float dpi = currentDpi == 0 ? m_FallbackScreenDPI : currentDpi;
            // The physical unit is fixed to points here, where uGUI's lets it be centimetres,
            // millimetres, inches, points or picas.
            const float targetDPI = 72;
            SetScaleFactor(dpi / targetDPI);
            SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit * targetDPI / m_DefaultSpriteDPI);
        }

        protected void SetScaleFactor(float scaleFactor)
        {
            if (scaleFactor == m_PrevScaleFactor)
                return;
            m_Canvas.scaleFactor = scaleFactor;
            m_PrevScaleFactor = scaleFactor;
        }

        protected void SetReferencePixelsPerUnit(float referencePixelsPerUnit)
        {
            if (referencePixelsPerUnit == m_PrevReferencePixelsPerUnit)
                return;
            m_Canvas.referencePixelsPerUnit = referencePixelsPerUnit;
            m_PrevReferencePixelsPerUnit = referencePixelsPerUnit;
        }
    }
}
