/*
 * Payload naming which of five top-right panels of the main window to select. The nested enum
 * lists the panels, and the choice is fixed at construction.
 */
using System;

namespace Pelberia.Editor.Model.Events;
public class SelectMainWindowTopRightPanelEventArgs : EventArgs
{
    public enum MainWindowTopRightPanels
    {
        CustomEdits,
        SourceEdits,
        TaggingTemplates,
        Videos,
        Cameras
    }
    public SelectMainWindowTopRightPanelEventArgs(MainWindowTopRightPanels panel)
    {
        Panel = panel;
    }

    public MainWindowTopRightPanels Panel { get; }
}
