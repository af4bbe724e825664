/*
 * Base view model for editing one LinkType of links between the selected shapes and other linkable
 * shapes. It turns the shared _allShapes list and the selection into ShapeLinkItemViewModel rows,
 * each with a check box. Checking a row adds link shapes to _allShapes, and unchecking removes
 * them; both then write the checked target ids to Value. Removal notifications from the notifier
 * detach deleted links and delete links of removed linkable shapes. GetShapeChangeState records
 * which links a change added, removed or replaced, and Undo and Redo replay those lists;
 * subclasses say how links are read, written, found and tested.
 */
namespace Pelberia.Client.Controls.Tagging.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;

    using DynamicData;
    using DynamicData.Binding;

    using ReactiveUI;

    using Serilog;

    using Pelberia.Client.Controls.Skia.ViewModels;
    using Pelberia.Client.Skia.Helpers;
    using Pelberia.Client.Skia.Primitives;
    using Pelberia.Client.Skia.Shapes.Abstraction;
    using Pelberia.Client.Skia.Shapes.Abstraction.Link;
    using Pelberia.Client.Skia.Shapes.Interfaces;

    public abstract class LinkBaseConfigPropertyViewModel : ConfigPropertyViewModel<string[]>
    {
        private string _selectionText;

        /// <summary>
        /// Backs SelectedShapes and is updated on the main thread. It is null until the selection
        /// observable first emits.
        /// </summary>
        private readonly ObservableAsPropertyHelper<IEnumerable<IShape>> _selectedShapes;

        private readonly SourceListExt<IShape> _allShapes;
        /// <summary>
        /// Copy of _allShapes taken in OnSelectionChanged before any link is added or removed.
        /// GetShapeChangeState looks up replaced links in it. It stays null until the first
        /// check-state change.
        /// </summary>
        private List<IShape> _allShapesBeforeChange;

        private readonly ITaggingShapeFactory _shapeFactory;

        private readonly AddOrRemoveCollectionChangedNotifier<IShape> _allShapesNotifier;

        public LinkBaseConfigPropertyViewModel(
            LinkType linkType,
            IHistoryActionsRecorder historyActionsRecorder,
            IObservable<IEnumerable<IShape>> selectedShapesObservable,
            IObservable<ShapeType> newShapeTypeObservable,
            SourceListExt<IShape> allShapes,
            ITaggingShapeFactory shapeFactory,
            AddOrRemoveCollectionChangedNotifier<IShape> allShapesNotifier,
            Func<IEnumerable<IShape>, ShapeType, bool> isEditableSelector,
            ISchedulerProvider schedulerProvider,
            string shapeConfigPropertyChangeName,
            string description = null)
            : base(
                historyActionsRecorder,
                schedulerProvider,
                selectedShapesObservable,
                newShapeTypeObservable,
                isEditableSelector: isEditableSelector,
                valueSelector: null,
                updateShapeAction: null,
                valueComparer: new StringArrayComparer(),
                shapeConfigPropertyChangedName: shapeConfigPropertyChangeName,
                description: description)
        {
            _allShapes = allShapes;
            _shapeFactory = shapeFactory;
            _allShapesNotifier = allShapesNotifier;

            LinkType = linkType;
            _selectedShapes = selectedShapesObservable
                .ToProperty(this, x => x.SelectedShapes, false, schedulerProvider.MainThread)
                .DisposeWith(Disposables);
            // Rows are edited on this source list and mirrored to the UI through
            // AvailableShapesObservable.
            AvailableShapes = new SourceList<ShapeLinkItemViewModel>();
            AvailableShapes.Connect()
                .ObserveOnUI()
                .Bind(out var availableShapes)
                .Subscribe()
                .DisposeWith(Disposables);
            AvailableShapesObservable = availableShapes;

            // Recomputes the rows whenever _allShapes or SelectedShapes changes. A null selection
            // gives no rows.
            IObservable<IEnumerable<ShapeLinkItemViewModel>> availableShapesObservable = this.WhenAnyValue(
                k => k._allShapes,
                k => k.SelectedShapes,
                (all, selected) =>
            {
                // A candidate must be linkable, pass CanShapeBeLinked and not be selected, and
                // rows are sorted by text. A row starts checked only if every selected shape is
                // already linked to it: with A and B selected and C linked from A only, C's row is
                // unchecked.
                return all.Where(k => k is ILinkableShape && CanShapeBeLinked(k) && selected != null && !selected.Contains(k))
                    .OrderBy(k => k.TextConfiguration().Text)
                    .Select(k => new ShapeLinkItemViewModel(selected.OfType<ILinkableShape>().ToArray(), (ILinkableShape)k, selected.All(ss => GetAreShapesLinked(ss, k))));
            });
            // A burst of selection changes collapses into one rebuild, made after 250 ms without a
            // new change.
            if (schedulerProvider.IsThrottlingEnabled)
            {
                availableShapesObservable = availableShapesObservable.Throttle(TimeSpan.FromMilliseconds(250));
            }

            // The lazy sequence is materialised by ToList on the task pool, so the link tests and
            // row creation run off the UI thread; the list is then applied on the main thread.
            availableShapesObservable.ObserveOn(schedulerProvider.TaskPool)
                .Select(o => o.ToList())
                .ObserveOn(schedulerProvider.MainThread)
                .Subscribe(OnShapesChanged)
                .DisposeWith(Disposables);

            // The initial value is not notified, so rows added with IsChecked already set do not
            // count as toggles; only later check-state changes reach OnSelectionChanged.
            AvailableShapes.Connect()
                .ObserveOn(schedulerProvider.MainThread)
                .WhenPropertyChanged(k => k.IsChecked, false)
                .Subscribe(OnSelectionChanged)
                .DisposeWith(Disposables);

            // Only removed link shapes of this view model's LinkType are handled, and batches with
            // none are dropped.
            _allShapesNotifier.ItemsRemovedObservable.Select(k =>
                {
                    return k.OfType<ILinkShape>().Where(ls => ls.LinkConfiguration().LinkType == LinkType);
                })
                .Where(k => k.Count() > 0)
                .ObserveOn(schedulerProvider.MainThread)
                .Subscribe(OnLinksDeleted)
                .DisposeWith(Disposables);
            // Removed linkable shapes with linking enabled have their links of this type deleted
            // in OnLinkableShapesDeleted.
            _allShapesNotifier.ItemsRemovedObservable.Select(k => k.OfType<ILinkableShape>()
                    .Where(ls => ls.IsLinkingEnabled))
                .Where(k => k.Count() > 0)
                .ObserveOn(schedulerProvider.MainThread)
                .Subscribe(OnLinkableShapesDeleted)
                .DisposeWith(Disposables);
        }

        public LinkType LinkType { get; }

        public IEnumerable<IShape> SelectedShapes => _selectedShapes.Value;

        public ISourceList<ShapeLinkItemViewModel> AvailableShapes { get; }

        public ReadOnlyObservableCollection<ShapeLinkItemViewModel> AvailableShapesObservable { get; }

        public string SelectionText
        {
            get => _selectionText;
            set => this.RaiseAndSetIfChanged(ref _selectionText, value);
        }

        /// <summary>
        /// Installs the value selector and shape update that the constructor passed to the base as
        /// null.
        /// </summary>
        protected override void TryOverrideParameters()
        {
            ValueSelector = GetValue;
            UpdateShapeAction = UpdateValue;
        }

        /// <summary>
        /// SelectionText is recomputed only when the base reports that the value changed.
        /// </summary>
        protected override bool SetValue(string[] newValue)
        {
            bool value = base.SetValue(newValue);
            if (value)
            {
                SelectionText = GetSelectionText();
            }

            return value;
        }

        /// <summary>
        /// Rebuilds the rows at once, with no throttling and no IsEditable check. Snapshots of both
        /// lists are taken first, and the rebuild happens inside one Edit, so subscribers see a
        /// single change.
        /// </summary>
        public override void RefreshValue()
        {
            base.RefreshValue();
            var localAllShapes = _allShapes.ToList();
            var localSelectedShapes = SelectedShapes?.OfType<ILinkableShape>().ToArray();
            AvailableShapes.Edit(a =>
            {
                a.Clear();
                a.AddRange(localAllShapes
                    .Where(k => CanShapeBeLinked(k) && localSelectedShapes != null && !localSelectedShapes.Contains(k))
                    .OrderBy(k => k.TextConfiguration().Text)
                    .Select(k => new ShapeLinkItemViewModel(localSelectedShapes, (ILinkableShape)k, localSelectedShapes.All(ss => GetAreShapesLinked(ss, k)))));
            });

            SelectionText = GetSelectionText();
        }

        /// <summary>
        /// Returns the ids linked from the shape, keeping only ids of shapes still in the
        /// collection that are not selected. Example: links to "1", "2" and "3", with "2" selected
        /// and "3" gone, give ["1"]. A null result from GetLinkedShapeIds passes through as null.
        /// </summary>
        private string[] GetValue(IShape shape)
        {
            var linkedIds = GetLinkedShapeIds(shape);
            if (linkedIds == null)
            {
                return null;
            }

            var filteredIds = linkedIds.Intersect(_allShapes.Except(SelectedShapes ?? Enumerable.Empty<IShape>())
                .Select(s => s.Id.ToString()));

            return filteredIds == null ? null : filteredIds.ToArray();
        }

        protected abstract void UpdateValue(IShape shape, string[] newValue);

        protected abstract string[] GetLinkedShapeIds(IShape shape);

        /// <summary>
        /// Hook for link types that also store the id at the target. The base version does nothing.
        /// </summary>
        protected virtual void TryAddIdAtOtherEndOfLink(IShape shapeAtOtherEndOfLink, string[] shapeIdsToLink)
        {
        }

        /// <summary>
        /// Counterpart of TryAddIdAtOtherEndOfLink, called when a row is unchecked. The base
        /// version does nothing.
        /// </summary>
        protected virtual void TryRemoveIdFromOtherEndOfLink(IShape shapeAtOtherEndOfLink, string[] shapeIdsToUnlink)
        {
        }

        /// <summary>
        /// Tags the new link configuration with this view model's LinkType.
        /// </summary>
        protected virtual LinkShapeConfigurationViewModel CreateLinkConfiguration(ILinkableShape fromShape, ILinkableShape toShape)
        {
            return new LinkShapeConfigurationViewModel(fromShape, toShape) { LinkType = LinkType };
        }

        protected abstract bool GetAreShapesLinked(IShape fromShape, IShape toShape);

        protected abstract bool CanShapeBeLinked(IShape shape);

        protected abstract ILinkShape TryGetLinkBetweenShapes(IEnumerable<IShape> allShapes, string fromShapeId, string toShapeId);

        /// <summary>
        /// Clears the ids each deleted link wrote into shape configs, then detaches the link from
        /// whichever end shapes are still set.
        /// </summary>
        private void OnLinksDeleted(IEnumerable<ILinkShape> linkShapesDeleted)
        {
            foreach (var linkShape in linkShapesDeleted)
            {
                linkShape.LinkConfiguration().RemoveIdsFromShapeConfigs();
                if (linkShape.ToShape != null)
                {
                    linkShape.ToShape.Links.Remove(linkShape);
                }

                if (linkShape.FromShape != null)
                {
                    linkShape.FromShape.Links.Remove(linkShape);
                }
            }
        }

        /// <summary>
        /// Writes ids back into shape configs for links that Undo or Redo put back into the
        /// collection.
        /// </summary>
        private void UpdateConfigsOnLinksAdded(IEnumerable<ILinkShape> linkShapesAdded)
        {
            foreach (var linkShape in linkShapesAdded)
            {
                linkShape.LinkConfiguration().AddIdsToShapeConfigs();
            }
        }

        /// <summary>
        /// Joins the texts of the checked rows, e.g. "Door, Window". A missing text gives an empty
        /// entry between commas.
        /// </summary>
        private string GetSelectionText()
        {
            return string.Join(", ",
                AvailableShapes.Items.Where(ss => ss.IsChecked)
                    .Select(ss => ss.ToShape.TextConfiguration()?.Text));
        }

        /// <summary>
        /// First throws if the row's target is no longer in _allShapes. The snapshot must be taken
        /// before any link is added or removed, so that GetShapeChangeState can find replaced
        /// links.
        /// </summary>
        private void OnSelectionChanged(PropertyValue<ShapeLinkItemViewModel, bool> e)
        {
            var toShape = _allShapes.First(k => k == e.Sender.ToShape);
            var selectedShapesIds = SelectedShapes.Select(k => k.Id.ToString()).ToArray();

            _allShapesBeforeChange = _allShapes.ToList();
            if (e.Sender.IsChecked)
            {
                // Checked path: the target's own id list is updated before one new link is created
                // from each selected linkable shape.
                TryAddIdAtOtherEndOfLink(toShape, selectedShapesIds);

                foreach (var fromShape in e.Sender.FromShapes)
                {
                    // Each link gets a fresh Guid and a configuration tagged with this LinkType.
                    var linkShape = (ILinkShape)_shapeFactory.Create(ShapeType.Link, Guid.NewGuid(), CreateLinkConfiguration(fromShape, e.Sender.ToShape));
                    // Links that overlap the new one are found before it is added, and removed
                    // after it is added.
                    var removedLinks = _allShapes.TryGetOverlappingLinksBetweenShapes(fromShape.Id.ToString(), e.Sender.ToShape.Id.ToString(), linkShape);
                    _allShapes.Add(linkShape);
                    removedLinks.ForEach(l => _allShapes.Remove(l));
                }

                // Value becomes the ids of all checked rows, not just the toggled one.
                Value = AvailableShapes.Items.Where(ss => ss.IsChecked).Select(ss => ss.ToShape.Id.ToString()).ToArray();
            }
            else
            {
                // Materialised here, before the Value assignment and
                // TryRemoveIdFromOtherEndOfLink have run.
                var shapesToRemove = e.Sender.FromShapes
                    .Select(k => TryGetLinkBetweenShapes(_allShapes, k.Id.ToString(), e.Sender.ToShape.Id.ToString()))
                    .Where(k => k is not null)
                    .ToList();

                // Unchecked path: Value is assigned, then the target's id list is updated, and
                // only then are the links removed.
                Value = AvailableShapes.Items.Where(ss => ss.IsChecked).Select(ss => ss.ToShape.Id.ToString()).ToArray();

                TryRemoveIdFromOtherEndOfLink(toShape, selectedShapesIds);

                _allShapes.RemoveAll(shapesToRemove);
            }
        }

        /// <summary>
        /// When the property is not editable, the list is left empty; SelectionText is still
        /// recomputed from the rows.
        /// </summary>
        private void OnShapesChanged(IList<ShapeLinkItemViewModel> newAvailableShapes)
        {
            AvailableShapes.Clear();
            if (IsEditable)
            {
                AvailableShapes.AddRange(newAvailableShapes);
            }

            SelectionText = GetSelectionText();
        }

        private void OnLinkableShapesDeleted(IEnumerable<ILinkableShape> linkableShapes)
        {
            foreach (var deletedLinkableShape in linkableShapes.Where(k => k.IsLinkingEnabled))
            {
                // ToList copies the matching links so _allShapes can be changed while looping.
                // Links of other types stay.
                foreach (var linkShape in _allShapes.OfType<ILinkShape>().Where(k => k.LinkConfiguration().LinkType == LinkType && (k.FromShape == deletedLinkableShape || k.ToShape == deletedLinkableShape)).ToList())
                {
                    _allShapes.Remove(linkShape);
                }
            }
        }

        /// <summary>
        /// After the base redo, removed and replaced links leave the collection and added links
        /// return. Each added link is resubscribed and its ids are written back into the shape
        /// configs. Every state must be a LinkShapeChangeState, or Cast throws.
        /// </summary>
        protected override void Redo(List<ShapeChangeState> selectedShapesOldState, string[] newValue)
        {
            base.Redo(selectedShapesOldState, newValue);

            foreach (var linkStateShape in selectedShapesOldState.Cast<LinkShapeChangeState>())
            {
                _allShapes.RemoveAll(linkStateShape.RemovedLinks.Concat(linkStateShape.ReplacedLinks));
                _allShapes.AddRange(linkStateShape.AddedLinks);
                linkStateShape.AddedLinks.ForEach(k => k.Resubscribe());
                UpdateConfigsOnLinksAdded(linkStateShape.AddedLinks);
            }
        }

        /// <summary>
        /// Mirror of Redo: added links leave, removed and replaced links return, and those are
        /// resubscribed and their ids rewritten.
        /// </summary>
        protected override void Undo(List<ShapeChangeState> selectedShapesOldState, string[] newValue)
        {
            base.Undo(selectedShapesOldState, newValue);

            foreach (var linkStateShape in selectedShapesOldState.Cast<LinkShapeChangeState>())
            {
                _allShapes.RemoveAll(linkStateShape.AddedLinks);
                _allShapes.AddRange(linkStateShape.RemovedLinks.Concat(linkStateShape.ReplacedLinks));
                linkStateShape.RemovedLinks.Concat(linkStateShape.ReplacedLinks).ForEach(k => k.Resubscribe());
                UpdateConfigsOnLinksAdded(linkStateShape.RemovedLinks.Concat(linkStateShape.ReplacedLinks));
            }
        }

        /// <summary>
        /// Compares old and new id lists. Old ["1","2"] and new ["2","3"] give added ["3"] and
        /// removed ["1"]; the replaced ids are worked out the same way as added.
        /// </summary>
        protected override ShapeChangeState GetShapeChangeState(IShape shape, string[] newValue)
        {
            var oldValue = ValueSelector(shape);

            var addedShapeIds = newValue?.Except(oldValue ?? Enumerable.Empty<string>()) ?? Enumerable.Empty<string>();
            var removedShapeIds = oldValue?.Except(newValue ?? Enumerable.Empty<string>()) ?? Enumerable.Empty<string>();
            var replacedShapeIds = newValue?.Except(oldValue ?? Enumerable.Empty<string>()) ?? Enumerable.Empty<string>();

            // Added and removed links are looked up in the current collection; ids with no link
            // are skipped.
            var addedLinks = addedShapeIds.Select(k => TryGetLinkBetweenShapes(_allShapes, shape.Id.ToString(), k))
                .Where(k => k is not null).ToList();
            var removedLinks = removedShapeIds.Select(k => TryGetLinkBetweenShapes(_allShapes, shape.Id.ToString(), k))
                .Where(k => k is not null).ToList();
            // Replaced links come from the pre-change snapshot and exclude added links. Each must
            // either disallow mutual links of the same type or have a different LinkType;
            // duplicates are dropped.
            var replacedLinks = replacedShapeIds.SelectMany(value => _allShapesBeforeChange.TryGetLinksBetweenShapes(shape.Id.ToString(), value))
                .Where(s =>
                    !addedLinks.Contains(s)
                    && (!s.LinkConfiguration().AllowsMutualLinkOfSameType || (s.LinkConfiguration().AllowsMutualLinkOfSameType && !(s.LinkConfiguration().LinkType == LinkType))))
                .Distinct()
                .ToList();

            return new LinkShapeChangeState(shape, oldValue, addedLinks, removedLinks, replacedLinks);
        }

        /// <summary>
        /// Per-shape undo record that adds the three link lists to the base shape state.
        /// </summary>
        private class LinkShapeChangeState : ShapeChangeState
        {
            public LinkShapeChangeState(IShape shape, string[] oldValue, List<ILinkShape> addedLinks, List<ILinkShape> removedLinks, List<ILinkShape> replacedLinks)
                : base(shape, oldValue)
            {
                AddedLinks = addedLinks;
                RemovedLinks = removedLinks;
                ReplacedLinks = replacedLinks;
            }

            public List<ILinkShape> AddedLinks { get; }

            public List<ILinkShape> RemovedLinks { get; }

            public List<ILinkShape> ReplacedLinks { get; }
        }
    }
}
