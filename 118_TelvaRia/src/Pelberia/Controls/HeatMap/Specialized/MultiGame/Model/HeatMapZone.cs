/*
 * Holds a zone's shots and keeps a filtered view, shooting totals and per-player totals in step
 * with named filter groups. Filters are added into AppliedFilters, then FilterAppliedShots or
 * FilterShots rebuilds Shots from AllShots, recomputes the totals in ProcessFilteredShots and
 * raises change notifications. CopyFiltersFrom lets zones share one filter dictionary. Custom
 * fields are computed lazily from registered functions and cached by name, and HeatMapZoneRanges
 * derives a rounded percentage from attempt and made counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Controls.HeatMap.Specialized.MultiGame.Model
{
	public class HeatMapZone : HeatMapZoneBase
	{
		private HeatMapZone _shootingZone;
		private string _previousFilterKey;

		private HeatMapZonePlayerStats[] _playerStats;

		private readonly Dictionary<string, object> _metadata = new Dictionary<string, object>();

		private readonly HashSet<HeatMapZone> _childFilteredZones = new HashSet<HeatMapZone>();

		private Dictionary<string, HashSet<Func<HeatMapShot, bool>>> _appliedFilters = new();
		private int _preFilterCount = -1;

		private Dictionary<string, Func<HeatMapZone, object>> _customFieldsDefinitions = new();
		private Dictionary<string, object> _customFieldValues = new();
		
		public HeatMapZone() : base()
		{
			AllShots = new List<HeatMapShot>();
			// Shots starts as the same list instance as AllShots, so shots added before any
			// filtering are visible through both.
			Shots = AllShots;

		}

		public HeatMapZone ShootingZone
		{
			get { return _shootingZone; }
			set
			{
				_shootingZone = value;
				RaisePropertyChanged(nameof(ShootingZone));
			}
		}

		public Dictionary<string, object> Metadata => _metadata;

		public HeatMapZone FiltersZone { get; private set; }

		public HashSet<HeatMapZone> ChildFilteredZones => _childFilteredZones;

		public Dictionary<string, HashSet<Func<HeatMapShot, bool>>> AppliedFilters => _appliedFilters;

		/// <summary>
		/// Filters are grouped by key, and the HashSet ignores adding an equal delegate twice to
		/// the same group.
		/// </summary>
		public virtual void AddFilter(Func<HeatMapShot, bool> filter, string filterGroup, bool raisePropertyChanged)
		{
			if (!AppliedFilters.TryGetValue(filterGroup, out var filtersCollection))
			{
				filtersCollection = new HashSet<Func<HeatMapShot, bool>>();
				AppliedFilters.Add(filterGroup, filtersCollection);
			}

			filtersCollection.Add(filter);
		}

		public event EventHandler<EventArgs> FilterAppliedShotsExecuted;

		public void CopyFiltersFrom(HeatMapZone zone)
		{
			if(zone != null)
			{
				// This takes the other zone's dictionary instance rather than a copy, so a later
				// AddFilter, RemoveFilter or ClearFilters on either zone affects both. If the
				// source has its own FiltersZone, this zone points there and registers as its
				// child; otherwise it points at the source itself.
				_appliedFilters = zone.AppliedFilters;
				if(zone.FiltersZone != null)
				{
					FiltersZone = zone.FiltersZone;
					FiltersZone.ChildFilteredZones.Add(this);
				}
				else
				{
					FiltersZone = zone;
				}
				
			}
		}

		public bool IsShotNotFiltered(HeatMapShot shot)
		{
			if (!AppliedFilters.Any())
			{
				return true;
			}

			// Groups combine with AND, filters inside a group combine with OR, and an empty group
			// passes. Example: with groups Player {id 1, id 2} and Type {three}, a three by player
			// 2 passes but a two by player 1 does not.
			return AppliedFilters.All(f => !f.Value.Any() || f.Value.Any(fv => fv(shot)));
			

		}

		public bool IsShotNotFilteredExcludeFilters(HeatMapShot shot, IEnumerable<string> excludedFilters)
		{
			if (!AppliedFilters.Any())
			{
				return true;
			}

			// Uses the same rule, but ignores any group whose key is in excludedFilters.
			return AppliedFilters.Where(f=>!excludedFilters.Contains(f.Key)).All(f => !f.Value.Any() || f.Value.Any(fv => fv(shot)));
		}

		public bool FilterAppliedShots(bool raisePropertyChanged)
		{
			var wasFiltered = FilterShots(
				s =>
				     {
					     return IsShotNotFiltered(s);
				     }, null, raisePropertyChanged);

			if(FilterAppliedShotsExecuted != null)FilterAppliedShotsExecuted(this,new EventArgs());

			return wasFiltered;
		}

		public virtual void RemoveFilter(string filterKey, bool raisePropertyChanged)
		{
			AppliedFilters.Remove(filterKey);
		}

		public virtual void ClearFilters(bool raisePropertyChanged)
		{
			AppliedFilters.Clear();
		}


		public bool HasFilters => AppliedFilters.Any();
		
		public virtual bool FilterShots(Func<HeatMapShot, bool> filter, string filterKey = null)
		{
			return FilterShots(filter, filterKey, true);
		}

		private int PrefilterCount
		{
			set
			{
				_preFilterCount = -1;
			}
			get { return _preFilterCount; }
		}


		public virtual bool FilterShots(Func<HeatMapShot, bool> filter, string filterKey, bool raisePropertyChanged)
		{
			// A repeated non-null key returns false without filtering again, while a null key
			// always filters again.
			if (filterKey != null && _previousFilterKey == filterKey)
			{
				return false;
			}

			// Clearing the cache makes PlayerStats rebuild from the new Shots the next time it is
			// read.
			_playerStats = null;
			_previousFilterKey = filterKey;

			PrefilterCount = ShotsCount;
			if (filter == null)
			{
				Shots = AllShots;
			}
			else
			{
				// ToArray takes a snapshot of the matches, so shots added to AllShots later stay
				// out of Shots until the next filter run. LiveFilteredShots, by contrast, is
				// evaluated again on each enumeration.
				Shots = AllShots.Where(filter).ToArray();
			}

			ProcessFilteredShots();


			var shotsWhereChanged = ShotsCount != PrefilterCount;

			if (raisePropertyChanged)
			{
				RaiseShotsChangedIfNeed();
			}

			return shotsWhereChanged;
		}

		protected virtual void ProcessFilteredShots()
		{
			if (Shots.Any())
			{
				// FGA counts any nonzero iFGAttempt, while FGM needs a positive attempt and a made
				// shot. FGP is a percentage to one decimal: 7 of 20 gives 35.0, 2 of 3 gives 66.7,
				// and no attempts gives 0.
				FGA = Shots.Where(s => s.iFGAttempt != 0).Count();
				FGM = Shots.Where(s => s.iFGAttempt > 0 && s.bShotMade).Count();
				FGP = FGA != 0 ? Math.Round(((FGM/(double) FGA)*100), 1): 0;
				ShotsCount = Shots.Count();
			}
			else
			{
				FGM = 0;
				FGP = 0;
				FGA = 0;
				ShotsCount = 0;
			}
		}

		public void RaiseShotsChangedIfNeed()
		{
			if (ShotsCount != PrefilterCount)
			{
				RaiseShotsChanged();
				PrefilterCount = ShotsCount;
			}
		}

		public virtual void RaiseShotsChanged()
		{
			RaisePropertyChanged(nameof(Shots));
			RaisePropertyChanged(nameof(ShotsCount));
			RaisePropertyChanged(nameof(MadeVsCountDescription));
			RaisePropertyChanged(nameof(FGM));
			RaisePropertyChanged(nameof(FGP));
			RaisePropertyChanged(nameof(FGA));
			RaisePropertyChanged(nameof(HasShots));
			RaisePropertyChanged(nameof(PlayerStats));
		}


		public IList<HeatMapShot> AllShots { get; private set; }

		public IEnumerable<HeatMapShot> Shots { get; private set; }

		public IEnumerable<HeatMapShot> LiveFilteredShots
		{
			get { return AllShots.Where(s => IsShotNotFiltered(s)); }
		}

		public override bool HasShots
		{
			get { return ShotsCount>0; }
		}
		public override int AllShotsCount
		{
			get { return AllShots.Count; }
		}

		public override double FGP
		{
			get
			{
				return base.FGP;
			}
			protected set
			{
				base.FGP = value;
			}
		}

		public IEnumerable<HeatMapZonePlayerStats> PlayerStats
		{
			get
			{

				// The list is built once and cached until FilterShots clears it. Only shots with a
				// nonzero attempt are grouped, so every group has at least one attempt and FGP
				// never divides by zero. FGM here counts made shots without the positive-attempt
				// check used for the zone totals. Rows sort by attempts descending and then by
				// name, and each name comes from the group's first shot.
				if (_playerStats == null)
				{
					var plStats = new List<HeatMapZonePlayerStats>();

					var groups =
						Shots.Where(s => s.iFGAttempt != 0).GroupBy(s => s.iPlayerId).ToArray();

					foreach (var group in groups)
					{
						var item = new HeatMapZonePlayerStats()
						           	{
						           		iPlayerId = group.Key,
						           		FGA = group.Count(),
						           		FGM = group.Count(s => s.bShotMade),
						           	};

						item.FGP = Math.Round((item.FGM*100.0/item.FGA), 1);
						item.strPlayerName = group.First().strPlayerName;

						plStats.Add(item);
					}

					_playerStats = plStats.OrderByDescending(t => t.FGA).ThenBy(t => t.strPlayerName).ToArray();

				}

				return _playerStats;

			}
		}

		public V GetCustomFieldValue<V>(string name)
		{
			// A cached value takes priority. Otherwise the registered function runs once, and its
			// result stays cached until ClearCustomFieldValue removes it. A value of another type
			// throws InvalidCastException, and an unknown name gives default(V).
			object valueObj = null;
			if(_customFieldValues.TryGetValue(name, out valueObj)){
				return (V) valueObj;
			}
			Func<HeatMapZone, object> field;
			if (_customFieldsDefinitions.TryGetValue(name, out field)){
				valueObj = field(this);
				_customFieldValues[name] = valueObj;
				return (V) valueObj;
			}
			return default(V);
		}

		public void SetCustomFieldValue<V>(string name, V value){
			_customFieldValues[name] = value;
		}

		public bool HasCustomFieldDefinition(string name){
			return _customFieldsDefinitions.ContainsKey(name);

		}

		/// <summary>
		/// Only registers or replaces the function, so a value already cached under this name keeps
		/// being returned until ClearCustomFieldValue removes it.
		/// </summary>
		public void SetCustomFieldValue(string name, Func<HeatMapZone, object> func){
			_customFieldsDefinitions[name] = func;
		}

		public void ClearCustomFieldValue(string name){
			_customFieldValues.Remove(name);
		}


		/// <summary>The grid cell the zone stands on, its cell type and group, and its logical point.</summary>
		public Pelberia.Controls.HeatMap.Contracts.HeatMapPossitionGridCell Cell { get; set; }

		public string Type { get; set; }

		public string Group { get; set; }

		public Avalonia.Point Point { get; set; }

		/// <summary>Whether the zone's container is shown on the zoomed layer.</summary>
		public bool IsZoneVisible { get; set; } = true;

		bool _isSelected;

		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				// Notifies and calls OnIsSelectedChanged only when the value actually changes, so
				// setting the same value twice does nothing.
				if (_isSelected != value)
				{
					_isSelected = value;
					RaisePropertyChanged(nameof(IsSelected));
					OnIsSelectedChanged();
				}
			}
		}

		protected virtual void OnIsSelectedChanged()
		{
		}

		bool _IsInHighlightRect = true;

		public bool IsInHighlightRect
		{
			get { return _IsInHighlightRect; }
			set
			{
				if (_IsInHighlightRect != value)
				{
					_IsInHighlightRect = value;
					RaisePropertyChanged(nameof(IsInHighlightRect));
				}
			}
		}
	}

	public class HeatMapZonePlayerStats
	{
		public string strPlayerName { get; set; }

		public uint iPlayerId { get; set; }

		public int FGA { get; set; }

		public int FGM { get; set; }

		public double FGP { get; set; }
	}

	public class HeatMapZoneRanges
	{
		public HeatMapZoneRanges(int fga, int fgm)
		{
			FGA = fga;
			FGM = fgm;
			// A zero or negative attempt count gives 0. Otherwise the result is a percentage to
			// one decimal, for example 5 of 12 gives 41.7.
			FGP = Math.Round(fga > 0 ? ((double)fgm) / fga * 100 : 0, 1);
		}

		public string ZoneName { get; set; }
		public string ZoneRangeType { get; set; }
		public double v0 { get; set; }
		public double v1 { get; set; }
		public double v2 { get; set; }
		public double v3 { get; set; }
		public double v4 { get; set; }
		public double FGP { get; private set; }
		public int FGA { get; private set; }
		public int FGM { get; private set; }
	}

}
