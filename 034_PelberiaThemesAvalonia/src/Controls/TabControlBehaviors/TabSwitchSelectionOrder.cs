namespace Pelberia.Themes.Avalonia.Controls.TabControlBehaviors
{
    /// <summary>
    /// Chooses which tab gets selected when switching: the first, the last, or the one next to the selected tab.
    /// </summary>
    public enum TabSwitchSelectionOrder
    {
        SelectFirst,
        SelectLast,
        // The first usable tab after the selected one, else the nearest usable one before it.
        NextThenPrevious
    }
}
