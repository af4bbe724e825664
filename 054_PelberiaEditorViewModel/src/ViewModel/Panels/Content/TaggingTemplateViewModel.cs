using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.ViewModel.Main;
using ReactiveUI;
using Pelberia.Editor.Infrastructure.Composition;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Content;

/// <summary>
/// A tagging template open in a panel for tagging and editing: its canvas, over the content it tags.
/// </summary>
public class TaggingTemplateViewModel : global::Pelberia.Editor.ViewModel.Abstract.PanelBaseViewModel
{
    public TaggingTemplateViewModel(PanelPlacement placement, AppBroker appBroker, InfrastructureBroker infrastructureBroker,
        IPlaybackContent content, PanelDescriptor contentPanel, StreamPlaybackMode playbackMode,
        string templateId, string templateName, SharedHotkeyTaggingCanvasViewModel taggingCanvas, TaggingViewModel tagging)
        : base(placement, appBroker, infrastructureBroker)
    {
        Content = content;
        ContentPanel = contentPanel;
        PlaybackMode = playbackMode;
        TemplateId = templateId;
        Name = templateName;
        TaggingCanvas = taggingCanvas;
        Header = new TaggingTemplateHeaderViewModel(templateName, taggingCanvas);
        // The canvas's save (Ctrl+S) stores its shapes as the template's data.
        taggingCanvas.SaveCommand = ReactiveCommand.CreateFromTask(() => tagging.SaveTemplateAsync(this));
        // The header's Undock (the canvas's undock command, shown while the canvas is docked) moves the
        // pane out of its group into a tagging template window, as an undocked template opens.
        taggingCanvas.UndockPanelCommand = ReactiveCommand.Create(Undock);
        Disposables.Add(this.WhenAnyValue(x => x.IsDocked).Subscribe(isDocked => taggingCanvas.IsDocked = isDocked));
    }

    private void Undock()
    {
        ParentGroup?.RemovePanel(this);
        SetDocked(false);
        var dialog = InfrastructureBroker.Container.CreateInstance<TaggingTemplateDialogViewModel>(PanelId.ToString(), this);
        ParentDialogViewModel = dialog;
        DialogService.NavigateTo(() => dialog);
    }

    public override TaggingTemplateHeaderViewModel Header { get; }

    // Announced as the other panes do, so its area becomes the last active one (where Ctrl+W closes).
    public override void Activate()
    {
        base.Activate();
        RaiseActivePanelChangedEvent(false);
    }

    public IPlaybackContent Content { get; }

    public PanelDescriptor ContentPanel { get; }

    public StreamPlaybackMode PlaybackMode { get; }

    public string TemplateId { get; }

    public string Name { get; }

    public SharedHotkeyTaggingCanvasViewModel TaggingCanvas { get; }

    public DialogViewModel? ParentDialogViewModel { get; set; }

    public bool HasTemplateId(string templateId) => TemplateId == templateId;
}
