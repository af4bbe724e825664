/*
 * Shows a tagging template in its own undocked window titled by the template name. Its window
 * position is kept in the tagging view model's record of opened templates, not through the base
 * dialog's position handling. Keys the base dialog does not handle are passed to the template's
 * tagging canvas.
 */
using System;
using ReactiveUI;
using Pelberia.Client.Skia.Services;
using Pelberia.Editor.Services;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Model.Configuration;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.ViewModel.Main;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;
using System.Reactive.Disposables;

// ReSharper disable ArrangeObjectCreationWhenTypeNotEvident

namespace Pelberia.Editor.ViewModel.Dialogs;

public sealed class TaggingTemplateDialogViewModel : UndockedPanelDialogViewModel<TaggingTemplateViewModel>
{
    private readonly TaggingViewModel _taggingViewModel;

    public TaggingTemplateDialogViewModel(
        string panelId,
        TaggingTemplateViewModel taggingTemplateViewModel,
        TaggingViewModel taggingViewModel,
        IPaneService paneService,
        InfrastructureBroker infrastructureBroker,
        AppBroker appBroker)
        : base(panelId, taggingTemplateViewModel, infrastructureBroker, appBroker, paneService)
    {
        _taggingViewModel = taggingViewModel;
        ViewModel = taggingTemplateViewModel;

        MinWidth = 736;
        MinHeight = 413;

        this.WhenAnyValue(x => x.ViewModel.Name)
            .Subscribe(name => Title = name)
            .DisposeWith(Disposables);
    }

    public override bool IsDuplicateInNavigation(DialogViewModel dialog)
    {
        // Two template dialogs count as duplicates when they show the same TemplateId, so
        // navigation can treat a second window for one template as a repeat.
        return dialog is TaggingTemplateDialogViewModel taggingTemplateVm && taggingTemplateVm.ViewModel.TemplateId == ViewModel.TemplateId;
    }

    public override bool Execute(ActionKeys action, HotKey key)
    {
        // The base gets the first chance at the key. The canvas sees it only when the base returns
        // false, and the canvas's result then reports whether the key was handled.
        if (base.Execute(action, key))
        {
            return true;
        }

        return ViewModel.TaggingCanvas.KeyDown(action, key);
    }

    public override WindowPositionInfo LoadPosition(string screensInfo)
    {
        // Returns null when the template has no opened-template record, which means there is no
        // stored position.
        return _taggingViewModel.GetOpenedTemplateInfo(ViewModel.TemplateId)?.TemplateWindowPositionInfo;
    }

    public override bool SavePosition(WindowPositionInfo info, string screensInfo)
    {
        var openedTemplate = _taggingViewModel.GetOpenedTemplateInfo(ViewModel.TemplateId);
        // With no record there is nowhere to store the position, yet true is still returned.
        if (openedTemplate == null)
        {
            return true;
        }

        // The with expression builds a copy holding the new position. The async save's task is not
        // awaited, so true is returned whatever the save's outcome.
        openedTemplate = openedTemplate with { TemplateWindowPositionInfo = info };
        _taggingViewModel.SaveOpenedTemplateInfoAsync(openedTemplate);
        return true;
    }
}
