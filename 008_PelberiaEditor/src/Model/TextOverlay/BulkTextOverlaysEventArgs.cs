/*
 * Event arguments holding one CustomerEditState, set once by the constructor and read-only after
 * that.
 */
using System;
using Pelberia.Data;

namespace Pelberia.Editor.Model.TextOverlay
{
    public class BulkTextOverlaysEventArgs : EventArgs
    {
        public CustomerEditState Edit { get; }

        public BulkTextOverlaysEventArgs(CustomerEditState edit)
        {
            Edit = edit;
        }
    }
}
