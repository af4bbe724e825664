namespace Pelberia.Themes.Avalonia.Controls.TabControlBehaviors
{
    /// <summary>
    /// Chooses which tab gets selected when switching, either the first or the last.
    /// </summary>
    public enum TabSwitchSelectionOrder
    {
        SelectFirst,
        SelectLast
    }
}
