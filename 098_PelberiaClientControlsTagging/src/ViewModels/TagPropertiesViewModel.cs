/*
 * Edits the tag list of one selected shape as a property group. Tags is a config property whose
 * value is read from the shape's IShapeTagConfiguration on selection and written back to it in
 * OnValueChanged. The handler stays attached to EditableSubtagChanged on the current tags, so an
 * edit to a sub-tag calls OnPropertySet. AppendNewTag and RemoveTag assign a new sequence to
 * Tags.Value instead of changing the old one, and each new value re-raises TagDefinitions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows.Input;
using ReactiveUI;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Controls.Tagging.ViewModels.ViewModels;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.Tagging.ViewModels
{
    public class TagPropertiesViewModel : PropertyGroupViewModel<IShapeTagConfiguration>,
        ITagDefinitionsContainerViewModel, INotifyPropertyChanged
    {
        public override bool CanEditMultipleShapes => false;
        public ICommand RemoveTagCommand { get; }
        public OtherTagCreatorViewModel OtherTagCreator { get; }

        public ConfigPropertyViewModel<IEnumerable<TagDefinitionViewModel>> Tags { get; }

        public IEnumerable<TagDefinitionViewModel> TagDefinitions => Tags.Value;

        public TagPropertiesViewModel(IObservable<IEnumerable<IShape>> selectedShapesObservable,
            IObservable<ShapeType> newShapeTypeObservable, IHistoryActionsRecorder historyActionsRecorder,
            ISchedulerProvider schedulerProvider)
            : base(selectedShapesObservable, newShapeTypeObservable, historyActionsRecorder, schedulerProvider)
        {
            // The comparer decides when a new tag list counts as different: the lists must have
            // the same length and the same elements in the same order to be equal.
            Tags = CreatePropertyViewModel(CanEditMultipleShapesProperties, OnSelectedShapeChanged, OnValueChanged,
                new TagDefinitionsComparer(), propertyName: nameof(Tags));
            // The subscription lives as long as Disposables.
            Tags.WhenAnyValue(x => x.Value).Subscribe(OnTagDefinitionsChanged).DisposeWith(Disposables);
            RemoveTagCommand = ReactiveCommand.Create<TagDefinitionViewModel>(RemoveTag);
            // The canvas hands the tag hierarchy over once it has loaded it.
            OtherTagCreator = new OtherTagCreatorViewModel(this, null);
        }

        private void Resubscribe(IEnumerable<TagDefinitionViewModel> tags)
        {
            // Removing the handler first keeps a tag that is already subscribed from getting it
            // twice, which would call OnPropertySet twice per edit.
            Unsubscribe(tags);
            Subscribe(tags);
        }

        private void Subscribe(IEnumerable<TagDefinitionViewModel> tags)
        {
            tags.ForEach(t => t.EditableSubtagChanged += Tag_EditableSubtagChanged);
        }

        private void Unsubscribe(IEnumerable<TagDefinitionViewModel> tags)
        {
            tags.ForEach(t => t.EditableSubtagChanged -= Tag_EditableSubtagChanged);
        }

        private void Tag_EditableSubtagChanged(object sender, EditableSubtagChangedEventArgs e)
        {
            OnPropertySet();
        }

        public void AppendNewTag(TagDefinitionViewModel newDefinition)
        {
            Tags.Value = Tags.Value.Concat(new[] { newDefinition }).ToList();
        }

        private class TagDefinitionsComparer : IEqualityComparer<IEnumerable<TagDefinitionViewModel>>
        {
            private EqualityComparer<TagDefinitionViewModel> _comparer =
                EqualityComparer<TagDefinitionViewModel>.Default;

            /// <summary>
            /// Comparison depends on order: [A, B] and [B, A] are unequal. Elements use the default
            /// equality of TagDefinitionViewModel.
            /// </summary>
            public bool Equals(IEnumerable<TagDefinitionViewModel> x, IEnumerable<TagDefinitionViewModel> y)
            {
                if (x == null && y == null)
                    return true;
                if (x == null || y == null)
                    return false;

                // Copying to arrays enumerates each sequence only once and allows indexed access.
                var a = x.ToArray();
                var b = y.ToArray();
                if (a.Length != b.Length)
                    return false;

                for (var i = 0; i < a.Length; i++)
                    if (!_comparer.Equals(a[i], b[i]))
                        return false;

                return true;
            }

            public int GetHashCode(IEnumerable<TagDefinitionViewModel> obj)
            {
                // XOR ignores order, so [A, B] and [B, A] share a hash even though Equals calls
                // them unequal; equal lists always hash alike. Duplicates cancel each other: [A,
                // A] hashes to 0.
                var result = 0;
                if (obj != null)
                    foreach (var tag in obj)
                        result ^= tag.GetHashCode();

                return result;
            }
        }

        private IEnumerable<TagDefinitionViewModel> OnSelectedShapeChanged(IShape shape)
        {
            // A shape whose configuration is not a tag configuration gives an empty list.
            var tags = (shape.Configuration as IShapeTagConfiguration)?.Tags ?? Enumerable.Empty<TagDefinitionViewModel>();
            Resubscribe(tags);
            return tags;
        }

        private void OnValueChanged(IShape shape, IEnumerable<TagDefinitionViewModel> tags)
        {
            // The cast throws if the configuration is not an IShapeTagConfiguration. The old tags
            // lose the handler before the new ones get it, so a removed tag no longer triggers
            // OnPropertySet.
            var previousTags = ((IShapeTagConfiguration)shape.Configuration).Tags ?? Enumerable.Empty<TagDefinitionViewModel>();
            Unsubscribe(previousTags);
            Resubscribe(tags);

            ((IShapeTagConfiguration)shape.Configuration).Tags = tags;
        }

        private void RemoveTag(TagDefinitionViewModel tag)
        {
            // The tag's selected tags are removed if it has any, otherwise the tag itself.
            // Ancestors are then added in the order GetAllParents yields them, up to the first one
            // the user can select. For C under a non-selectable B, the walk adds B and stops at a
            // selectable A.
            var removed = (tag.SelectedTags.Any() ? tag.SelectedTags.ToList() : new List<TagDefinitionViewModel> { tag })
                .ToList();
            foreach (var parent in tag.GetAllParents().OfType<TagDefinitionViewModel>())
            {
                if (parent.Model.CanUserSelect)
                    break;
                removed.Add(parent);
            }

            // Except compares by default equality and also drops duplicates from what remains.
            var all = Tags.Value.Except(removed).ToArray();

            // Any remaining tag that has one of the removed tag's selected tags among its own
            // selected tags gets that tag deselected directly.
            foreach (var toUnselect in all.SelectMany(x => x.SelectedTags)
                         .Where(x => tag.SelectedTags.Contains(x)))
                toUnselect.SetIsSelectedDirectly(false);

            Tags.Value = all;
        }

        private void OnTagDefinitionsChanged(IEnumerable<TagDefinitionViewModel> a)
        {
            this.RaisePropertyChanged(nameof(TagDefinitions));
        }
    }
}
