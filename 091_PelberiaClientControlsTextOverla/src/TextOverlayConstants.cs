namespace Pelberia.Client.Controls.TextOverlay.Legacy.GraphicLayer
{
    /// <summary>
    /// TextOverlay consants
    /// </summary>
    public class TextOverlayConstants
    {
        #region Constants
        /// <summary>
        /// Const variable: size of image files that could be added to TextOverlayControl
        /// </summary>
        public static readonly int ImageFileSizeLimit = 2097152;

        /// <summary>
        /// Const variable: interval between TEXT ELEMENTS sending to webserver
        /// </summary>
        public static readonly int SaveFileInterval = 5;

        /// <summary>
        /// Const variable: shift for pasted data
        /// </summary>
        public static readonly int PasteShift = 15;

        /// <summary>
        /// Const variable: text elment font size coefficient
        /// </summary>
        public static readonly double TextElementFontSizeCoef = 2;
        #endregion
    }
}
