namespace Pelberia.Editor.ViewModel.Dialogs
{
    /// <summary>
    /// Specifies how the right-hand panel column width is calculated.
    /// </summary>
    public enum SelectionRightPanelWidthType
    {
        /// <summary>
        /// Star takes the remaining space; Auto sizes to content.
        /// </summary>
        Star,

        Auto,

        /// <summary>
        /// The panel takes a share of the dialog's width, in proportion with its other star columns.
        /// </summary>
        PercentageOfTheDialog
    }
}
