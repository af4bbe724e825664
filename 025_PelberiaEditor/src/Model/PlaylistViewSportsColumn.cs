/*
 * Defines a read-only playlist view column for sports content, whose selectors read from the
 * sports data that a row hosts rather than from the row itself.
 */
using System;
using System.Linq.Expressions;
using Pelberia.Client.Validation;
using Pelberia.Editor.Services.Sport;

namespace Pelberia.Editor.Model;

public class PlaylistViewSportsColumn<TSportsContent> : BasePlaylistViewColumn<TSportsContent> where TSportsContent : ISportsContent
{
    public PlaylistViewSportsColumn(
        string id,
        string header,
        Expression<Func<TSportsContent, object>> valueSelector,
        Expression<Func<TSportsContent, object>> sortSelector = null,
        Expression<Func<TSportsContent, object>> alternateDisplayInFilterSelector = null) :
        base(id, header, valueSelector, sortSelector, alternateDisplayInFilterSelector)
    {
        IsReadOnly = true;
    }

    public override IPlaylistViewColumnSelectorSource GetSelectorSource(IPlaylistViewColumnContent row)
    {
        // Each row must implement ISportsContentHost and hold SportsData of type TSportsContent,
        // or a cast here throws InvalidCastException.
        return (TSportsContent)((ISportsContentHost)row).SportsData;
    }
}
