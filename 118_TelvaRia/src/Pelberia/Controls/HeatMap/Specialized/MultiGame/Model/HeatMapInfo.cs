/*
 * Adds zone-level filtering on top of the shot filters inherited from HeatMapZone. Zone predicates
 * are kept in named groups. A zone passes when every non-empty group has at least one predicate
 * that accepts it: predicates within a group are ORed and groups are ANDed. The first zone filter
 * also installs a shot filter that keeps a shot only if the zone holding it passes. That zone is
 * looked up in a shot-to-zone map that ProcessFilteredShots builds once from AllHeatMapZones.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;

public class HeatMapInfo : HeatMapZone
{
    #region Fields

    public const string ShotFilteredFromZoneFilterKey = "__ShotFilteredFromZone__";

    /// <summary>
    /// Built on the first ProcessFilteredShots call and never rebuilt afterwards. If a shot appears
    /// in several zones, the last zone enumerated wins.
    /// </summary>
    private Dictionary<HeatMapShot, HeatMapZone>? _shotToZoneRelations;

    private Dictionary<string, HashSet<Func<HeatMapZone, bool>>> _zonesFilters = [];
    #endregion


    #region Interfaces

    public IEnumerable<HeatMapZone> AllHeatMapZones { get; set; }

    public IEnumerable<HeatMapZone> HeatMapZones => AllHeatMapZones;

    public IEnumerable<HeatMapZone> LiveFilteredHeatMapZones =>
                        AllHeatMapZones.Where(z => IsZoneNotFiltered(z));

    public IEnumerable<HeatMapShotGame> Games { get; set; }
    #endregion

    public bool Offensive { get; set; }

    #region Implemented and overriden members

    protected override void ProcessFilteredShots()
    {
        if (_shotToZoneRelations is null)
        {
            _shotToZoneRelations = [];
            foreach (var zone in AllHeatMapZones)
            {
                foreach (var shot in zone.AllShots)
                {
                    _shotToZoneRelations[shot] = zone;
                }
            }
        }
    }

    /// <summary>
    /// Adding the same delegate instance to one group twice has no effect, because groups are
    /// HashSets. The shot filter is registered only once, under ShotFilteredFromZoneFilterKey.
    /// </summary>
    public void AddZoneFilter(Func<HeatMapZone, bool> filter, string filterGroup)
    {
        if (!_zonesFilters.TryGetValue(filterGroup, out var group))
        {
            group = [];
            _zonesFilters.Add(filterGroup, group);
        }

        group.Add(filter);

        if (!AppliedFilters.ContainsKey(ShotFilteredFromZoneFilterKey))
        {
            AddFilter(IsHeatMapShotNotFilteredFromZone, ShotFilteredFromZoneFilterKey, false);
        }
    }

    /// <summary>
    /// Depends on the map already existing. A shot with no mapped zone is filtered out.
    /// </summary>
    private bool IsHeatMapShotNotFilteredFromZone(HeatMapShot shot)
    {
        _shotToZoneRelations!.TryGetValue(shot, out HeatMapZone? zone);

        return zone is not null && IsZoneNotFiltered(zone);
    }

    /// <summary>
    /// Removes a whole group by key. Once no groups remain, the shot filter is removed too.
    /// </summary>
    public virtual void RemoveZoneFilter(string filterKey)
    {
        _zonesFilters.Remove(filterKey);

        if (_zonesFilters.Count == 0)
        {
            RemoveFilter(ShotFilteredFromZoneFilterKey, false);
        }
    }

    public void ZonesFilterChanged()
    {
        RaisePropertyChanged(nameof(HeatMapZones));
    }

    public bool IsZoneNotFiltered(HeatMapZone zone)
    {
        if (!_zonesFilters.Any())
        {
            return true;
        }

        // For example, with groups "A" = {p1, p2} and "B" = {t1}, a zone passes only when (p1 or
        // p2) and t1 both hold. Empty groups are ignored.
        return _zonesFilters.All(f => !f.Value.Any() || f.Value.Any(fv => fv(zone)));
    }
    #endregion
}
