/*
 * Describes content that is taggable, playable over a range and placed in a sports context, and
 * that stores one shot location with an optional court; it is identified by a nullable edit id and
 * a transient Guid.
 */
using System;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Client.Skia.Shapes.Abstraction.ShotChart;
using LanvaLix.Sport;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.ShotChart.Adapters
{
    public interface IShotChartContent: ITaggableContent, IPlaybackContent, IPlaybackRange, ISportsContextContent
    {
        string?  EditId { get; }
        Guid     TransientId { get; }

        void SetShotLocation(ShotLocation point, ShotChartCourt? court);
        void ClearShotLocation();
        ShotLocation  GetShotLocation();
        ShotChartCourt? GetCourtType();
        GameRef GetGame();
    }
}
