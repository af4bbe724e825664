/*
 * Dockable window that shows tagging properties for one opened template, identified by its
 * template id. Its title follows an observable with a fixed prefix, and the docked state is copied
 * into the canvas view model's IsPropertiesDocked. The window position is read from, and written
 * back to, the opened-template info held by TaggingViewModel.
 */
using Pelberia.Editor.Model.Model.Configuration;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.ViewModel.Main;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using ReactiveUI;

namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs.Tagging;

public class TaggingPropertiesDockableDialogViewModel : DockableDialogViewModelBase<SharedHotkeyTaggingCanvasViewModel>
{
    private readonly string _templateId;
    private readonly TaggingViewModel _taggingViewModel;
    
    public override WindowPersistenceMode PersistenceMode => WindowPersistenceMode.PositionAndSizeAndScale;

    /// <summary>
    /// The lambda given to the base copies each docked/undocked state into the canvas view model's
    /// IsPropertiesDocked.
    /// </summary>
    public TaggingPropertiesDockableDialogViewModel(
        SharedHotkeyTaggingCanvasViewModel unDockableViewModel,
        IObservable<string> titleObservable,
        string templateId,
        TaggingViewModel taggingViewModel,
        InfrastructureBroker infrastructureBroker,
        AppBroker appBroker)
        : base(unDockableViewModel, (vm, isDocked) => vm.IsPropertiesDocked = isDocked, 
            infrastructureBroker, appBroker)
    {
        _templateId = templateId;
        _taggingViewModel = taggingViewModel;

        // Each emitted value becomes the title, so "Match" yields "Tagging Properties (Match)";
        // the subscription is registered in Disposables.
        titleObservable
            .Select(o => $"Tagging Properties ({o})")
            .Subscribe(o => Title = o)
            .DisposeWith(Disposables);
    }

    /// <summary>
    /// Two dialogs count as duplicates only when both are this type and share a template id; a
    /// different template opens a separate window.
    /// </summary>
    public override bool IsDuplicateInNavigation(DialogViewModel dialog)
    {
        if (dialog is not TaggingPropertiesDockableDialogViewModel otherDialog)
        {
            return false;
        }

        return otherDialog._templateId == _templateId;
    }

    /// <summary>
    /// Returns null when the template is not in the opened-template info, so no stored position is
    /// applied.
    /// </summary>
    public override WindowPositionInfo LoadPosition(string screensInfo)
    {
        var templateInfo = _taggingViewModel.GetOpenedTemplateInfo(_templateId);
        return templateInfo?.PropertiesWindowPositionInfo;
    }

    /// <summary>
    /// With no opened-template info there is nothing to update, yet true is still returned;
    /// otherwise a copy of the record carrying the new position is saved.
    /// </summary>
    public override bool SavePosition(WindowPositionInfo info, string screensInfo)
    {
        var templateInfo = _taggingViewModel.GetOpenedTemplateInfo(_templateId);
        if (templateInfo == null)
        {
            return true;
        }
        
        templateInfo = templateInfo with {
            PropertiesWindowPositionInfo = info
        };

        _taggingViewModel.SaveOpenedTemplateInfoAsync(templateInfo);
        return true;
    }
}
