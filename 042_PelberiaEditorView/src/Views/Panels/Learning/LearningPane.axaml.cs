/*
 * A dockable pane that shows a bundled Markdown document: the view-model constructor sets the data
 * context and registers the pane for app actions, and initialization points the Markdown viewer at
 * an embedded resource.
 */
extern alias MdAv;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System;
using Pelberia.Controls.Interfaces;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.View.Views.Panels.Learning;

public partial class LearningPane : DockPane, IAppActionTarget, IDockPaneSupportsActivation
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public LearningPaneViewModel ViewModel { get; }

    /// <summary>
    /// Looks the viewer up by name on each access, so it only resolves after InitializeComponent
    /// has loaded the XAML.
    /// </summary>
    private MdAv::Markdown.Avalonia.MarkdownScrollViewer MarkdownScrollViewer => this.FindControl<MdAv::Markdown.Avalonia.MarkdownScrollViewer>("MarkdownScrollViewer")!;

    public LearningPane()
    {
        InitializeComponent();
        // The pane type is set in the parameterless constructor so the design-time path gets
        // it too.
        DockPaneType = DockPaneType.LearningPane;
    }

    public LearningPane(LearningPaneViewModel viewModel, IAppActionService appActionService) : this()
    {
        // In design mode this returns early, leaving ViewModel null and the pane unregistered.
        if (global::Avalonia.Controls.Design.IsDesignMode)
            return;
        DataContext = ViewModel = viewModel;
            
        appActionService.Register(this);
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
           
        // The avares URI reads the document from Avalonia's embedded assets.
        MarkdownScrollViewer.Source = new Uri("avares://Pelberia/042_PelberiaEditorView/src/Views/Panels/Learning/Content/Changelog.md");
    }
}
