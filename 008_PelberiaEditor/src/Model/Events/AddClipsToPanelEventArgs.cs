/*
 * Carries a request to add clips to a panel: the target panel, the selected rows and whichever
 * trigger raised it. Each of the four constructors sets Panel and SelectedRows and fills only its
 * own trigger field, leaving Action at '\0', Key at HotKey.None and ActionKey at its default
 * unless that constructor supplies them.
 */
using Pelberia.Client.Skia.Services;
using Pelberia.Data;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Interfaces;
using System;
using System.Collections.Generic;

namespace Pelberia.Editor.Model.Events;
public class AddClipsToPanelEventArgs : EventArgs
{
    public char Action;
    public HotKey Key;
    public ActionKeys ActionKey;
    /// <summary>
    /// Stored as the reference passed in, with no null check.
    /// </summary>
    public List<CustomerClipState> SelectedRows;
    /// <summary>
    /// No constructor sets Source, Context or ShouldAutoTitle, so they stay null or false until a
    /// caller assigns them.
    /// </summary>
    public IAppActionTarget Source;
    public object Context;
    public PanelDescriptor Panel;
    public bool ShouldAutoTitle { get; set; }
    
    public AddClipsToPanelEventArgs(PanelDescriptor panel, List<CustomerClipState> selectedRows)
    {
        Panel = panel;
        Action = '\0';
        Key = HotKey.None;
        SelectedRows = selectedRows;
    }
    public AddClipsToPanelEventArgs(char action, PanelDescriptor panel, List<CustomerClipState> selectedRows)
    {
        Panel = panel;
        Action = action;
        Key = HotKey.None;
        SelectedRows = selectedRows;
    }
    /// <summary>
    /// Only this constructor sets ActionKey; the other three leave it at the enum's default value.
    /// </summary>
    public AddClipsToPanelEventArgs(ActionKeys actionKey, PanelDescriptor panel, List<CustomerClipState> selectedRows)
    {
        Panel = panel;
        ActionKey = actionKey;
        Key = HotKey.None;
        Action = '\0';
        SelectedRows = selectedRows;
    }
    public AddClipsToPanelEventArgs(HotKey key, PanelDescriptor panel, List<CustomerClipState> selectedRows)
    {
        Panel = panel;
        Action = '\0';
        Key = key;
        SelectedRows = selectedRows;
    }
}
