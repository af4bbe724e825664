/*
 * Carries requests to share or export edits. ShareContentEventArgs collects edit details through a
 * chainable AddEdit. Its two empty subclasses let subscribers pick the channel by payload type.
 * ShareEditRequestEventArgs names a panel and an operation, and ExportEditRequestEventArgs adds
 * export options to it.
 */
using Pelberia.Editor.Infrastructure.Events;
using System;
using System.Collections.Generic;

namespace Pelberia.Editor.Model.Events
{
    public class ShareContentEvent : PubSubEvent<ShareContentEventArgs>
    {
    }

    public class ShareContentEventArgs
    {
        /// <summary>
        /// One list for the payload's lifetime. AddEdit appends to it and Edits returns this same
        /// list, so an edit added after Edits was read still shows up on the next enumeration.
        /// </summary>
        private readonly List<EditDetails> _edits = new List<EditDetails>();
        
        public IEnumerable<EditDetails> Edits => _edits;

        /// <summary>
        /// Returns the same instance so calls chain, as in args.AddEdit("a", "A").AddEdit("b", "B",
        /// ids). Duplicate ids are not checked, and ClipIds stays null when clipIds is omitted.
        /// </summary>
        public ShareContentEventArgs AddEdit(string editId, string editTitle, IEnumerable<string> clipIds = null)
        {
            _edits.Add(new EditDetails { Id = editId, Title = editTitle, ClipIds = clipIds });

            return this;
        }

        public class EditDetails
        {
            public string Id { get; set; }
            public string Title { get; set; }
            public IEnumerable<string> ClipIds { get; set; }
        }
    }

    /// <summary>
    /// Adds no members; only the payload type marks the chosen channel.
    /// </summary>
    public class ShareContentViaSynergyEventArgs : ShareContentEventArgs
    {
    }

    public class ShareContentViaEmailEventArgs : ShareContentEventArgs
    {
    }


    public class ShareEditRequestEvent : PubSubEvent<ShareEditRequestEventArgs>
    {
    }

    public class ShareEditRequestEventArgs : EventArgs
    {
        public ShareEditRequestEventArgs(PanelDescriptor panel, OperationType type)
        {
            Panel = panel;
            Type = type;
        }
        public PanelDescriptor Panel { get; }
        public OperationType Type { get; }

        public enum OperationType
        {
            Synergy,
            Email,
            ExportLocal,
            Csv,
            Export,
            ExportAndShareViaSynergy,
            // The panes' Share (send in the Editor) and Create Link (by e-mail) requests, which the
            // content panels handle as Synergy and Email.
            Send = Synergy,
            Link = Email
        }
    }

    /// <summary>
    /// canExportFullEdit defaults to true, so only callers that pass false turn it off.
    /// </summary>
    public class ExportEditRequestEventArgs : ShareEditRequestEventArgs
    {
        public bool ForceSelectionAsDefault { get; }
        public bool CanExportFullEdit { get; }

        public ExportEditRequestEventArgs(PanelDescriptor panel, OperationType type, bool forceSelectionAsDefault, bool canExportFullEdit = true) : base(panel, type)
        {
            ForceSelectionAsDefault = forceSelectionAsDefault;
            CanExportFullEdit = canExportFullEdit;
        }
    }
}
