/*
 * Describes requests to create content rows, the rows created in answer, and a request to append
 * an asset to an edit. A request holds an array of RequestCreateContentRow items and the template
 * id used. The answer holds CreatedContentRow items, which extend the request rows with times, an
 * event, a duration type and a panel. The button shape given to each row's constructor is fixed,
 * and IsAutoClip tests it.
 */
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Interfaces;
using LanvaLix.Assets;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using Pelberia.Client.Skia.Primitives;
using System;
using System.Collections.Generic;

namespace Pelberia.Editor.Model.Events
{
    public class CreateContentRowRequestEventArgs : EventArgs
    {
        public RequestCreateContentRow[] Rows { get; }
        public string UsedTemplateId { get; }

        public CreateContentRowRequestEventArgs(RequestCreateContentRow[] rows, string usedTemplateId) => (Rows, UsedTemplateId) = (rows, usedTemplateId);
    }


    public class RequestCreateContentRow
    {
        /// <summary>
        /// Lead and Lag are plain doubles with no unit fixed here.
        /// </summary>
        public double Lead { get; set; }
        public double Lag { get; set; }
        public string Title { get; set; }
        public string Color { get; set; }
        public IMediaSource MediaSource { get; set; }
        public PanelDescriptor TargetPanel { get; set; }
        public MediaContentType ContentType { get; set; }
        public IEnumerable<EventTag> Tags { get; set; }
        /// <summary>
        /// Get-only and set only by the constructor, so a row's shape cannot change after it is
        /// built.
        /// </summary>
        public ShapeType ButtonShapeType { get; }
        public string RequesterId { get; set; }
        public bool EndTimeIsDuration { get; set; }

        public RequestCreateContentRow(ShapeType buttonShapeType) => ButtonShapeType = buttonShapeType;
    }

    public static class RequestCreateContentRowExtensions
    {
        /// <summary>
        /// True only for ShapeType.AutoClip; any other shape returns false.
        /// </summary>
        public static bool IsAutoClip(this RequestCreateContentRow row)
        {
            return row.ButtonShapeType == ShapeType.AutoClip;
        }
    }

    public class CreateContentRowEventArgs : EventArgs
    {
        public CreatedContentRow[] Rows { get; }
        public string UsedTemplateId { get; }

        public CreateContentRowEventArgs(CreatedContentRow[] rows, string usedTemplateId) => (Rows, UsedTemplateId) = (rows, usedTemplateId);
    }

    /// <summary>
    /// Inherits every request member, so a created row also carries the requested Lead, Lag, tags
    /// and target panel alongside its own timing.
    /// </summary>
    public class CreatedContentRow : RequestCreateContentRow
    {
        /// <summary>
        /// The times are nullable and unsigned, so null marks a missing time rather than 0.
        /// </summary>
        public ulong? StartTime { get; set; }
        public ulong? EndTime { get; set; }
        public ulong? RequestedEndTime { get; set; }
        public LocalCaptureEvent CustomerEvent { get; set; }
        public EventTimingDurationType? DurationType { get; set; }
        public PanelDescriptor Panel { get; set; }

        public CreatedContentRow(ShapeType buttonShapeType) : base(buttonShapeType) { }
    }

    public class AppendMediaToEditEvent : PubSubEvent<AppendMediaToEditEventArgs>
    {
    }

    /// <summary>
    /// Does not derive from EventArgs. AutoPlay starts true and has to be set to false explicitly.
    /// </summary>
    public class AppendMediaToEditEventArgs
    {
        public string EditId { get; set; }
        public string AssetId { get; set; }
        public string AssetTitle { get; set; }
        public bool AutoPlay { get; set; } = true;
    }
}
