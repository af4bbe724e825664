namespace Pelberia.Editor.ViewModel.Panels
{
    using Pelberia.Data;
    using Pelberia.Editor.Infrastructure.Composition;
    using Pelberia.Editor.Infrastructure.Events;
    using Pelberia.Editor.Model;
    using Pelberia.Editor.Model.Events;
    using Pelberia.Editor.ViewModel.Dialogs;
    using LanvaLix.Tagging;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// This class provides the View model for the matrix composite content pane.
    /// </summary>
    public class CompositeMatrixContentViewViewModel : MatrixContentViewViewModel
    {
        #region Private Member


        /// <summary>
        /// Edits whose clips are merged into this pane; each title becomes one line of the parent
        /// pane's header tooltip.
        /// </summary>
        private readonly CustomerEditState[] _inputEdits;

        #endregion

        #region Constructor


        /// <summary>
        /// Instantiates the <see cref="CompositeMatrixContentViewViewModel"/> class.
        /// </summary>
        /// <param name="playlistType">The playlist type that should be presented.</param>
        /// <param name="placement">The panel placement.</param>
        /// <param name="edit">The customer edit state.</param>
        /// <param name="clips">The clips states.</param>
        /// <param name="inputEdits">All customer edit states from which the input is generated.</param>
        /// <param name="container">The dependency injection container.</param>
        /// <param name="eventManager">The event manager.</param>
        /// <param name="infoDialogProvider">The info dialog provider.</param>
        /// <param name="parentPane">The parent pane.</param>
        public CompositeMatrixContentViewViewModel(PlaylistType playlistType, PanelPlacement placement,
            CustomerEditState edit, IEnumerable<CustomerClipState> clips, CustomerEditState[] inputEdits,
            IDependencyInjectionContainer container, IEventManager eventManager,
            IInfoDialogProvider infoDialogProvider, DynamicPaneViewModel parentPane)
            : base(playlistType,placement,edit,clips,container,eventManager,infoDialogProvider)
        {
            _inputEdits = inputEdits;

            // The base constructor has already run the overridden InitializePanel, which does
            // nothing here, so the composite panel must be created at this point; _inputEdits is
            // only assigned just above, so the panel could not be built earlier.
            MatrixPanel = _diContainer.CreateInstance<CompositeMatrixPanelViewModel>(playlistType, placement, _inputEdits);
            // One title per line in input order; an edit with null Data gives an empty line. A
            // null parentPane or inputEdits throws here.
            parentPane.Header.TitleToolTip = string.Join(Environment.NewLine, _inputEdits.Select(e => e.Data?.Title));
        }


        #endregion
        #region Public Members


        /// <summary>
        /// Initializes the mosaic panel.
        /// </summary>
        /// <param name="playlistType">The given playlist type.</param>
        /// <param name="placement">The given presentation placement.</param>
        protected override void InitializePanel(PlaylistType playlistType, PanelPlacement placement)
        {
            // do nothing
        }


        #endregion

        /// <summary>
        /// Unlike the base version, this also lists the tags of every clip in the pane, not just
        /// the selected ones.
        /// </summary>
        public override PrintEditData GetEditPrintData()
        {
            // ToDictionary throws on a duplicate key, so each clip and each selected item's model
            // must occur only once.
            return new PrintEditData()
            {
                Edit = _edit.Data,
                EditTags = _clips.ToDictionary(c => c, c => c.Data.Tags.ToArray()),
                SelectedTags = MatrixPanel.Bridge.GetSelectedItems().ToDictionary(c => c.GetModel(), c => c.Tags.ToArray()),
            };
        }
    }
}
