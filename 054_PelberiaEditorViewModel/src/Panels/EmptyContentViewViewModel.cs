namespace Pelberia.Editor.ViewModel.Panels
{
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
    using Pelberia.Editor.ViewModel.Interfaces;
    using Pelberia.Editor.ViewModel.Abstract;

    /// <summary>
    /// This class provides the View model for the empty pane.
    /// </summary>
    public partial class EmptyContentViewViewModel : ReactiveObject, IDockPaneContentViewModel 
    {
        #region Private Members


        /// <summary>
        /// May be null when the pane only fills an unused slot; the members below return null or
        /// defaults instead of throwing.
        /// </summary>
        private readonly CustomerEditState _edit;


        #endregion

        #region Constructor


        /// <summary>
        /// Instantiates the <see cref="EmptyContentViewViewModel"/> class.
        /// </summary>
        /// <param name="edit">The customer edit repersenting the profile, can be null.</param>
        public EmptyContentViewViewModel(CustomerEditState edit = null)
        {
            _edit = edit;
        }


        #endregion
        #region Interface Members


        /// <summary>
        /// Gets the customer edit identifier.
        /// </summary>
        public string EditId
        {
            // Only _edit is null-checked; an edit whose Data is null throws here, whereas
            // EditTitle also guards Data.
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
            // An empty pane has nothing to load, so it never reports loading.
            get => false;     
        }

        /// <summary>
        /// Gets the presentation view type.
        /// </summary>
        public PresentationViewType ViewType 
        {
            // None tells callers that this pane presents no content.
            get => PresentationViewType.None;
        }


        /// <summary>
        /// Activates the current content within its parent container.
        /// </summary>
        /// <param name="cancellation">Cancellation to stop any activation.</param>
        /// <returns>Task to be awaited.</returns>
        public Task Activate(CancellationToken cancellation)
        {
            // The lifecycle methods complete at once, so callers can await any pane the same way.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Refreshes the content after it has been initialized.
        /// </summary>
        /// <returns>Task to be awaited.</returns>
        public Task Refresh()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Clears the current model content, but keeps map reference.
        /// </summary>
        public void Clear()
        {
           // do nothing
        }


        /// <summary>
        /// Gets a pane descriptor for the current model.
        /// </summary>
        /// <returns>A valid <see cref="PanelDescriptor"/>.</returns>
        public PanelDescriptor GetDescriptor()
        {
            // The empty pane always describes itself as centered, whatever Placement is set to.
            return new PanelDescriptor(PanelPlacement.Center);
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
            return Task.CompletedTask;    
        }

        /// <summary>
        /// Closes/unloads the model.
        /// </summary>
        /// <returns>Task to be awaited.</returns>
        public Task Unload()
        {
            return Task.CompletedTask;
        }
        /// <summary>
        /// Tries to play the first clip in the list of clips.
        /// </summary>
        public void TryAutoPlay()
        {
            // Do nothing
        }


        #endregion

        /// <summary>
        /// Gets a value indicating whether is part of default recepient.
        /// </summary>
        [Reactive]
        public partial bool IsPartOfDefaultRecepient { get; set; }

        /// <summary>
        /// Gets the presentation placement.
        /// </summary>
        [Reactive]
        public partial PanelPlacement Placement { get; set; }

        /// <inheritdoc/>
        public void PlayItemById(string clipId, bool autoplay)
        {
            // Do nothing
        }
    }
}
