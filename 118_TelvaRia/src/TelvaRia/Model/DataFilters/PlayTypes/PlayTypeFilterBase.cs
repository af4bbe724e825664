/*
 * Models a layered play-type filter: ordered groups of facets, where each group's play types
 * refine parents from the group before, plus one overall play type whose selection replaces the
 * individual facet choices. PopulateFilter rebuilds the groups from models, and every change to
 * the selection runs a deselection cascade and then UpdateIsEnabled. UpdateIsEnabled walks the
 * groups in order and carries forward the play types selected so far, starting from the overall
 * type. The selection is persisted as the overall flag plus facet unique ids. CloneFilter rebuilds
 * a fresh TFilter from the same groups and copies each facet's state across.
 */
using Pelberia;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using ReactiveUI;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Utils;
using Pelberia.Common;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;
#pragma warning disable CS0618 // Type or member is obsolete

namespace TelvaRia.Model.DataFilters.PlayTypes
{
	/// <summary>
	/// TFilter is the concrete subclass; its parameterless constructor lets CloneFilter create a
	/// new instance of the same type.
	/// </summary>
	[DataFilterConverterOverrideAttribute(typeof(IPlayTypeFilter))]
	public abstract class PlayTypeFilterBase<TFilter> : DataFilterValueFacetGroup<TFilter, DisplayFiltrationPlayType>, IPlayTypeFilter
		where TFilter : DataFilterValueFacetGroup<TFilter, DisplayFiltrationPlayType>, IPlayTypeFilter, new()
	{
		private bool _isOverallSelected;

		private FiltrationPlayType _overallPlayType;

		private ReactiveList<IReadOnlyCollection<PlayTypeFilterFacet>> _facetsGroups = new ReactiveList<IReadOnlyCollection<PlayTypeFilterFacet>>();

		public bool IsOverallSelected
		{
			get
			{
				return _isOverallSelected;
			}
			set
			{
				this.RaiseAndSetIfChanged(ref _isOverallSelected, value);
			}
		}

		public string OverallName => BuildOverallName(OverallPlayType);

		public FiltrationPlayType OverallPlayType
		{
			get
			{
				return _overallPlayType;
			}
			private set
			{
				this.RaiseAndSetIfChanged(ref _overallPlayType, value);
			}
		}

		public IReadOnlyCollection<IReadOnlyCollection<PlayTypeFilterFacet>> FacetsGroups => _facetsGroups;

		public override bool IsServerFilter => true;

		public override string Summary => BuildSummary();

		public override bool IsEmpty => !IsOverallSelected && base.IsEmpty;

		protected PlayTypeFilterBase()
			: base(CreateModelComparer())
		{
			InitDefault(null, null);
			// On each selection change, children left without a selected parent are cleared first,
			// so the enabled pass then sees the corrected selection.
			Selected.Changed.Subscribe(delegate (NotifyCollectionChangedEventArgs args)
			{
				OnFacetsSelectionChange(args);
				UpdateIsEnabled();
			});
			// IsEmpty is computed, so its change must be raised whenever IsOverallSelected
			// changes.
			this.WhenAnyValue((PlayTypeFilterBase<TFilter> f) => f.IsOverallSelected).Subscribe(delegate
			{
				this.RaisePropertyChanged("IsEmpty");
			});
			this.WhenAnyValue((PlayTypeFilterBase<TFilter> f) => f.OverallPlayType).Subscribe(delegate
			{
				this.RaisePropertyChanged("OverallName");
			});
		}

		public void PopulateFilter(FiltrationPlayType overallPlayType, IReadOnlyCollection<IReadOnlyCollection<DisplayFiltrationPlayType>> playTypesGroups)
		{
			// Both lists are cleared so that repeated population replaces the facets instead of
			// adding to them; OverallPlayType is set before UpdateIsEnabled because it seeds the
			// parent chain.
			_allFacets.Clear();
			_facetsGroups.Clear();
			OverallPlayType = overallPlayType;
			foreach (IReadOnlyCollection<DisplayFiltrationPlayType> playTypes in playTypesGroups)
			{
				// Each group's facets go into the flat facet list through AddFacets and are also
				// kept per group, which preserves the layer order UpdateIsEnabled relies on.
				PlayTypeFilterFacet[] facets = AddFacets(playTypes).OfType<PlayTypeFilterFacet>().ToArray();
				_facetsGroups.Add(facets);
			}
			UpdateIsEnabled();
		}

		/// <inheritdoc />
		public override IEnumerable<IValueFilterFacet<HeatMapShot, DisplayFiltrationPlayType>> AddFacets(IEnumerable<DisplayFiltrationPlayType> models)
		{
			if (models == null)
			{
				throw new ArgumentNullException("models");
			}
			// Each facet holds this filter and its ValuePredicate.
			PlayTypeFilterFacet[] facets = models.Select((DisplayFiltrationPlayType model) => new PlayTypeFilterFacet(this, model, ValuePredicate)).ToArray();
			_allFacets.AddRange(facets);
			RefreshState();
			return facets;
		}

		IPlayTypeFilter IPlayTypeFilter.CloneFilter()
		{
			return CloneFilter();
		}

		public override TFilter CloneFilter()
		{
			// The overall flag and availability are set on the copy before it is populated.
			TFilter newFilter = new TFilter
			{
				IsOverallSelected = IsOverallSelected
			};
			(newFilter).IsAvailable = IsAvailable;
			TFilter filter = newFilter;
			// The groups are reduced to their models so the copy builds its own facets rather than
			// sharing these.
			DisplayFiltrationPlayType[][] facetGroups = FacetsGroups.Select((IReadOnlyCollection<PlayTypeFilterFacet> facetGroup) => facetGroup.Select((PlayTypeFilterFacet f) => f.Model).ToArray()).ToArray();
			filter.PopulateFilter(OverallPlayType, facetGroups);
			// ToDictionary throws if two facets share an equal model.
			Dictionary<DisplayFiltrationPlayType, ISelectableModel<DisplayFiltrationPlayType>> modelToSourceFacetMap = base.AllFacets.OfType<ISelectableModel<DisplayFiltrationPlayType>>().ToDictionary((ISelectableModel<DisplayFiltrationPlayType> facet) => facet.Model, (ISelectableModel<DisplayFiltrationPlayType> facet) => facet);
			foreach (ISelectableModel<DisplayFiltrationPlayType> targetFacet in filter.AllFacets.OfType<ISelectableModel<DisplayFiltrationPlayType>>().Select((ISelectableModel<DisplayFiltrationPlayType> facet) => facet))
			{
				// Every target model has a source entry, because the copy was populated from these
				// same models.
				CopyFacetProperties(modelToSourceFacetMap[targetFacet.Model], targetFacet);
			}
			return filter;
		}

		public IReadOnlyCollection<FiltrationPlayType> GetSelectedPlayTypes()
		{
			// When overall is selected, it stands for the whole selection and the individual facet
			// choices are ignored.
			if (IsOverallSelected)
			{
				return new FiltrationPlayType[1] { OverallPlayType };
			}
			return PlayTypeFilterExtensions.GetSelectedPlayTypes(this);
		}

		protected override void CopyFacetProperties(ISelectableModel<DisplayFiltrationPlayType> sourceFacet, ISelectableModel<DisplayFiltrationPlayType> targetFacet)
		{
			base.CopyFacetProperties(sourceFacet, targetFacet);
			// The cast holds because AddFacets creates only PlayTypeFilterFacet instances.
			PlayTypeFilterFacet src = (PlayTypeFilterFacet)sourceFacet;
			((PlayTypeFilterFacet)targetFacet).IsEnabled = src.IsEnabled;
		}

		public override ISelectionState GetFilterSelectionState(DataFiltersSelectionState filtersState)
		{
			return filtersState.PlayTypes;
		}

		protected override void LoadSelection(DataFiltersSelectionState source)
		{
			PlayTypesFilterSelectionState savedState = source.PlayTypes;
			// Both the overall choice and the saved ids are applied, so the restored state matches
			// what was saved.
			IsOverallSelected = savedState.IsOverallSelected;
			// Saved ids are matched against each facet model's UniqueId.
			SelectFrom(savedState.UniqueIds, (DisplayFiltrationPlayType pt) => pt.UniqueId);
		}

		protected override void TrueSaveSelectionState(DataFiltersSelectionState selectionState)
		{
			string[] uniqueIds = Selected.Select((DisplayFiltrationPlayType st) => st.UniqueId).ToArray();
			selectionState.PlayTypes = new PlayTypesFilterSelectionState
			{
				IsOverallSelected = IsOverallSelected,
				UniqueIds = uniqueIds
			};
		}

		private void OnFacetsSelectionChange(NotifyCollectionChangedEventArgs args)
		{
			// Only removals can orphan children, so additions are ignored here.
			if (args.Action == NotifyCollectionChangedAction.Remove)
			{
				DisplayFiltrationPlayType[] facetsToCheck = args.OldItems.OfType<DisplayFiltrationPlayType>().ToArray();
				DeselectFacetsWithNotSelectedParents(facetsToCheck);
			}
		}

		private void DeselectFacetsWithNotSelectedParents(IReadOnlyCollection<DisplayFiltrationPlayType> itemsToCheck)
		{
			IEnumerable<PlayTypeFilterFacet> facetsToCheck = (from m in itemsToCheck
				select GetFacet(m)).OfType<PlayTypeFilterFacet>();
			// For each removed play type, its selected children are found; any child that no
			// remaining selected facet is a parent of gets deselected.
			Helpers.DoNow(from f in facetsToCheck.SelectMany((PlayTypeFilterFacet f) => GetSelectedChildren(f))
				where !IsParentSelected(f.Model)
				select f, delegate(PlayTypeFilterFacet f)
			{
				f.IsSelected = false;
			});
		}

		private void UpdateIsEnabled()
		{
			// Before PopulateFilter there are no groups, so there is nothing to update.
			if (!FacetsGroups.Any())
			{
				return;
			}
			Helpers.DoNow(FacetsGroups.First(), delegate(PlayTypeFilterFacet f)
			{
				f.IsEnabled = true;
			});
			// A single group has no parent layer, so all of its facets stay enabled.
			if (FacetsGroups.Count() == 1)
			{
				return;
			}
			// Example with groups A, B and C: A's facets are enabled if they descend from the
			// overall type. The A selections then give the parent list for B, and B's selections
			// give it for C. If nothing is selected in A, the list becomes empty and every facet
			// in B and C is disabled. Because the loop also covers the first group, it overrides
			// the blanket enable above.
			List<FiltrationPlayType> selectedParentPlayTypes = new List<FiltrationPlayType> { OverallPlayType };
			foreach (IReadOnlyCollection<PlayTypeFilterFacet> playTypesGroup in FacetsGroups)
			{
				Helpers.DoNow(playTypesGroup, delegate(PlayTypeFilterFacet facet)
				{
					facet.IsEnabled = selectedParentPlayTypes.Any((FiltrationPlayType parentPlay) => facet.Model.ContainsParent(parentPlay));
				});
				selectedParentPlayTypes = GetSelectedParentPlayTypesForGroup(playTypesGroup, selectedParentPlayTypes);
			}
		}

		private List<FiltrationPlayType> GetSelectedParentPlayTypesForGroup(IReadOnlyCollection<PlayTypeFilterFacet> playTypesGroup, List<FiltrationPlayType> selectedParentPlayTypesForParentGroup)
		{
			// Each selected facet gives one play type per parent in the previous list that it
			// contains, resolved with GetPlayType; a facet under two selected parents therefore
			// adds two entries.
			return (from f in playTypesGroup
				where f.IsSelected
				select f).SelectMany((PlayTypeFilterFacet selectedPlayType) => from parentPlayType in selectedParentPlayTypesForParentGroup
				where selectedPlayType.Model.ContainsParent(parentPlayType)
				select selectedPlayType.Model.GetPlayType(parentPlayType)).ToList();
		}

		private bool IsParentSelected(DisplayFiltrationPlayType facetModel)
		{
			// True when any play type of any selected facet is a parent of the given model.
			return (from facet in base.AllFacets.OfType<PlayTypeFilterFacet>()
				where facet.IsSelected
				select facet).SelectMany((PlayTypeFilterFacet facet) => facet.Model.FiltrationPlayTypes).Any((FiltrationPlayType playType) => facetModel.ContainsParent(playType));
		}

		private IEnumerable<PlayTypeFilterFacet> GetSelectedChildren(PlayTypeFilterFacet facet)
		{
			// Selected facets other than the given one; the sequence is lazy and only runs when
			// the caller enumerates it.
			IEnumerable<PlayTypeFilterFacet> unselectedFacets = Helpers.Except(this.AllFacets.OfType<PlayTypeFilterFacet>(), new PlayTypeFilterFacet[] { facet }).Where((PlayTypeFilterFacet f) => f.IsSelected);
			using IEnumerator<PlayTypeFilterFacet> enumerator = unselectedFacets.GetEnumerator();
			while (enumerator.MoveNext())
			{
				PlayTypeFilterFacet selectedFacet = enumerator.Current;
				// A selected facet counts as a child when one of the given facet's play types is
				// among its parents.
				if (facet.Model.FiltrationPlayTypes.Any((FiltrationPlayType pt) => selectedFacet.Model.ContainsParent(pt)))
				{
					yield return selectedFacet;
				}
			}
		}

		private string BuildSummary()
		{
			IReadOnlyCollection<FiltrationPlayType> playTypes = GetSelectedPlayTypes();
			// With overall selected this is only the overall name; an empty selection gives an
			// empty string.
			return string.Join(" OR ", playTypes.Select((FiltrationPlayType playType) => playType.GetName()));
		}

		private string BuildOverallName(FiltrationPlayType playType)
		{
			return playType.GetName() + " (Overall)";
		}

		private static IComparer<DisplayFiltrationPlayType> CreateModelComparer()
		{
			// Facet models are ordered by their Label.
			return new EntityComparer<DisplayFiltrationPlayType>((DisplayFiltrationPlayType entity) => entity.Label, false);
		}
	}
}
