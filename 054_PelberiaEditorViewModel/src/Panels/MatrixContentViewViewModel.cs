namespace Pelberia.Editor.ViewModel.Panels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Threading;
    using System.Threading.Tasks;
    using ReactiveUI;
    using ReactiveUI.SourceGenerators;
    using Pelberia.Data;
    using Pelberia.Editor.Infrastructure.Composition;
    using Pelberia.Editor.Infrastructure.Events;
    using Pelberia.Editor.Infrastructure.Mvvm;
    using Pelberia.Editor.Model;
    using Pelberia.Editor.Model.Events;
    using Pelberia.Editor.ViewModel.Abstract;
    using Pelberia.Editor.ViewModel.Dialogs;
    using Pelberia.Editor.ViewModel.Interfaces;
    using Pelberia.Themes;

    /// <summary>
    /// This class provides the View model for the matrix content pane.
    /// </summary>
    public partial class MatrixContentViewViewModel : ReactiveViewModelWithEvents, ITimelineDockPaneActionContentViewModel, IDockPaneActionContentViewModel, IComponentWithParentDialog, ICustomPrintableContent
    {
        #region Private Members


        /// <summary>
        /// Gets the given edit.
        /// </summary>
        protected readonly CustomerEditState _edit;

        /// <summary>
        /// Gets the given clips.
        /// </summary>
        protected readonly IEnumerable<CustomerClipState> _clips;

        /// <summary>
        /// Gets the dependency injection container.
        /// </summary>
        protected readonly IDependencyInjectionContainer _diContainer;

        /// <summary>
        /// Gets the matrix panel vm.
        /// </summary>
        private MatrixPanelViewModel _matrixPanel;


        #endregion

        #region Interface Members


        /// <summary>
        /// Gets the matrix panel vm.
        /// </summary>
        public MatrixPanelViewModel MatrixPanel
        {
            // Assigned through the setter so bound views see the panel created by InitializePanel
            // or by a derived constructor.
            get => _matrixPanel;
            protected set => this.RaiseAndSetIfChanged(ref _matrixPanel, value);
        }

        /// <summary>
        /// Gets the info dialog provider.
        /// </summary>
        public IInfoDialogProvider InfoDialogProvider { get; }

        /// <summary>
        /// Gets the customer edit identifier.
        /// </summary>
        public string EditId
        {
            get => _edit?.Data.Id;
        }

        /// <summary>
        /// Gets the customer edit title.
        /// </summary>
        public string EditTitle
        {
            get => _edit?.Data?.Title;
        }

        /// <summary>
        /// Gets whether the model is loading.
        /// </summary>
        public bool IsLoading
        {
            get => false;     
        }

        /// <summary>
        /// Gets the presentation view type.
        /// </summary>
        public PresentationViewType ViewType { get => PresentationViewType.Matrix; }


        #endregion

        #region Constructor


        /// <summary>
        /// Instantiates the <see cref="MatrixContentViewViewModel"/> class.
        /// </summary>
        /// <param name="playlistType">The playlist type that should be presented.</param>
        /// <param name="placement">The panel placement.</param>
        /// <param name="edit">The customer edit state.</param>
        /// <param name="clips">The clips states.</param>
        /// <param name="container">The dependency injection container.</param>
        /// <param name="eventManager">The event manager.</param>
        /// <param name="infoDialogProvider">The info dialog provider.</param>
        public MatrixContentViewViewModel(PlaylistType playlistType, PanelPlacement placement, CustomerEditState edit, IEnumerable<CustomerClipState> clips, IDependencyInjectionContainer container, IEventManager eventManager, IInfoDialogProvider infoDialogProvider)
            : base(eventManager)
        {
            // Only this dependency is checked; the container, edit and clips are stored as given.
            InfoDialogProvider = infoDialogProvider ?? throw new ArgumentNullException(nameof(infoDialogProvider));


            // define private members
            _edit = edit;
            // Stored as given and passed to the panel in Init, so a lazy sequence is enumerated
            // again by whoever reads it.
            _clips = clips;
            // Must be assigned before InitializePanel, because the default implementation resolves
            // the panel from it.
            _diContainer = container;

            // initialize the panels
            InitializePanel(playlistType,placement);
        }


        #endregion
        #region Public Members


        /// <summary>
        /// Initializes the mosaic panel.
        /// </summary>
        /// <param name="playlistType">The given playlist type.</param>
        /// <param name="placement">The given presentation placement.</param>
        protected virtual void InitializePanel(PlaylistType playlistType, PanelPlacement placement)
        {
            // Called from the base constructor, so an override runs before the derived constructor
            // body; derived fields are not yet set at that point.
            MatrixPanel = _diContainer.CreateInstance<MatrixPanelViewModel>(playlistType, placement);
        }

        /// <summary>
        /// Initializes the model.
        /// <b>Implementation is optional.</b>
        /// </summary>
        /// <param name="isBackgroundInitialization">Indicates whether the initialization is asynchronous in the background.</param>
        /// <param name="cancellation">Cancellation token to cancel the initialization.</param>
        /// <returns>Task to be awaited.</returns>
        public Task Init(bool isBackgroundInitialization, CancellationToken cancellation)
        {
            // The panel gets a clone of the edit, so its changes do not reach _edit, which
            // GetEditPrintData still reports. A null edit throws here.
            return MatrixPanel.InitViewModel((Pelberia.Data.CustomerEditState)_edit.Clone(resetIds: false), _clips, cancellation);
        }

        /// <summary>
        /// Activates the current content within its parent container.
        /// </summary>
        /// <param name="cancellation">Cancellation to stop any activation.</param>
        /// <returns>Task to be awaited.</returns>
        public Task Activate(CancellationToken cancellation)
        {
            // activate mosaic panel
            _matrixPanel.Activate();
            // Activation is synchronous; the task only satisfies the interface.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Refreshes the content after it has been initialized.
        /// </summary>
        /// <returns>Task to be awaited.</returns>
        public Task Refresh()
        {
            // Refresh reloads the panel content and assumes Init has already run.
            return MatrixPanel.LoadContent();
        }

        /// <summary>
        /// Clears the current model content, but keeps map reference.
        /// </summary>
        public void Clear()
        {
            // Empties the panel but keeps the panel object itself, so Refresh can fill it again.
            MatrixPanel.Clear(false);
        }

        /// <summary>
        /// Closes/unloads the model.
        /// </summary>
        /// <returns>Task to be awaited.</returns>
        public Task Unload()
        {
            // Unloading is delegated entirely to the panel.
            return MatrixPanel.Unload();
        }


        #endregion

        /// <summary>
        /// Saving has no effect here; selections are kept through SaveAsCustomEdit.
        /// </summary>
        public Task SaveEdit()
        {
            // Completes at once, so callers can await it like any other save.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Gets a pane descriptor for the current model.
        /// </summary>
        /// <returns>A valid <see cref="PanelDescriptor"/>.</returns>
        public PanelDescriptor GetDescriptor()
        {
            // Derived from the panel, so it reflects the panel's own placement rather than the
            // Placement property.
            return MatrixPanel.GetDescriptor();
        }

        /// <summary>
        /// Gets the transient identifier for an edit. 
        /// Used for relating export jobs to matrix content.
        /// </summary>
        public Guid EditTransientId => MatrixPanel.Edit.TransientId;

        /// <summary>
        /// Save the current selection as a custom edit.
        /// </summary>
        /// <returns>Task to be awaited.</returns>
        public Task SaveAsCustomEdit()
        {
            // Storing the selection as a custom edit is left entirely to the panel.
            return MatrixPanel.SaveAsCustomEdit();
        }

        /// <summary>
        /// Tries to play the first clip in the list of clips.
        /// </summary>
        public void TryAutoPlay()
        {
            // not supported
        }

        /// <inheritdoc/>
        public void PlayItemById(string clipId, bool autoplay)
        {
            // Unlike the empty pane, which ignores this call, the matrix pane throws, so callers
            // must not route playback requests here.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Sets the parent dialog model.
        /// </summary>
        /// <param name="parent">The parent dialog.</param>
        public void SetParentDialog(DialogViewModel parent)
        {
            // Only stored here; this class does not read it.
            ParentDialog = parent;
        }


        #region Properties


        /// <summary>
        /// Gets the presentation placement.
        /// </summary>
        [Reactive]
        public partial PanelPlacement Placement { get; set; }

        /// <summary>
        /// Gets a value indicating whether is part of default recepient.
        /// </summary>
        [Reactive]
        public partial bool IsPartOfDefaultRecepient { get; set; }


        /// <summary>
        /// Gets the parent dialog.
        /// </summary>
        public DialogViewModel ParentDialog { get; set; }


        #endregion

        /// <inheritdoc/>
        public virtual PrintEditData GetEditPrintData()
        {
            // Holds only the selected items' tags; each item's model must be a CustomerClipState,
            // or the cast throws.
            return new PrintEditData()
            {
                Edit = _edit.Data,
                SelectedTags = MatrixPanel.Bridge.GetSelectedItems().ToDictionary(c => c.GetModel(), c => c.Tags.ToArray()),
            };
        }
    }
}
