/*
 * Stores and restores a default presentation view type per pane in application settings. The key
 * is built from a fixed prefix, the pane's edit kind and its placement. Loading parses the stored
 * string back into the enum, and saving writes the enum name. Both directions pass the value
 * through IsAllowedToPersist, so only permitted combinations are written or returned. Any
 * exception in either direction is logged and swallowed, so callers never see a failure, and a
 * failed load yields the enum default.
 */
using System;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Interfaces.Dialog;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Content;

public class DefaultViewTypeRepository(ISettings settings)
    : IDefaultViewTypeRepository
{
    private static readonly string PersistencePrefix
        = Pelberia.Editor.Model.Constants.Storage.ConfigurationDefaultViewType;

    private readonly ISettings _settings = settings;

    private Serilog.ILogger _logger;

    protected Serilog.ILogger Logger => _logger ?? (_logger = Serilog.Log.ForContext(GetType()));

    /// <summary>
    /// Every edit type other than Custom is folded into "SourceEdit", so all non-custom panes at
    /// the same placement share one key; a Custom pane at placement P yields
    /// "{prefix}.CustomEdit.P".
    /// </summary>
    private string GetPersistenceKey(DynamicPaneViewModel panel)
    {
        var editType = panel.EditType == LanvaLix.Editor.EditType.Custom ? "CustomEdit" : "SourceEdit";
        return $"{PersistencePrefix}.{editType}.{panel.Placement}";
    }

    /// <summary>
    /// Returns the enum default when the key is missing, the string does not parse, or an exception
    /// is thrown. Returns Unknown instead when a value parses but is not allowed for this pane's
    /// edit type.
    /// </summary>
    public PresentationViewType LoadDefaultViewType(DynamicPaneViewModel panel)
    {
        try
        {
            var key = GetPersistenceKey(panel);
            if (_settings.TryGetValue(key, out string viewTypeString)
                && Enum.TryParse<PresentationViewType>(viewTypeString, out var viewTypeEnum))
            {
                if (IsAllowedToPersist(panel.EditType, viewTypeEnum))
                {
                    Logger.Debug("Found {ViewTypeEnum} for {Key}", viewTypeEnum, key);
                }
                else
                {
                    Logger.Debug("Found {ViewTypeEnum} for {Key}, but ignoring because this type is not allowed to load", viewTypeEnum, key);
                    viewTypeEnum = PresentationViewType.Unknown;
                }
                return viewTypeEnum;
            }
        }
        catch (Exception e)
        {
            Logger.Error(e, "Cannot load default view type for {ViewType}", panel?.View?.ViewType);
        }
        return default;
    }

    public void SaveDefaultViewType(DynamicPaneViewModel pane)
    {
        try
        {
            var key = GetPersistenceKey(pane);
            if (IsAllowedToPersist(pane.EditType, pane.View.ViewType))
            {
                _settings.Set(key, pane.View.ViewType.ToString());
                Logger.Debug("Saved {ViewType} for {Key}", pane.View.ViewType, key);
            }
            else
            {
                Logger.Debug("Ignoring to saved {ViewType} for {Key}, because this type is not allowed to save", pane.View.ViewType, key);
            }
        }
        catch (Exception e)
        {
            Logger.Error(e, "Cannot save default view {ViewType}", pane?.View?.ViewType);
        }
    }

    /// <summary>
    /// Only a Custom pane with Playlist, Timeline or Sequencer passes. Playlist and
    /// AutomaticPlaylist fall out of the switch to the final false, as do unlisted and null edit
    /// types; Document, Transient and AssetClipEdit return false directly.
    /// </summary>
    private bool IsAllowedToPersist(LanvaLix.Editor.EditType? paneEditType, PresentationViewType viewType)
    {
        switch (paneEditType)
        {
            case LanvaLix.Editor.EditType.Playlist:
            case LanvaLix.Editor.EditType.AutomaticPlaylist:
                break;
            case LanvaLix.Editor.EditType.Custom:
                return viewType is PresentationViewType.Playlist
                    or PresentationViewType.Timeline
                    or PresentationViewType.Sequencer;
            case LanvaLix.Editor.EditType.Document:
            case LanvaLix.Editor.EditType.Transient:
            case LanvaLix.Editor.EditType.AssetClipEdit:
                return false;
        }

        return false;
    }
}
