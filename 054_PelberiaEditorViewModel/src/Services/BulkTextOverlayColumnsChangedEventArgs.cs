/*
 * Signals that the bulk text overlay columns changed; it carries no data.
 */
using System;

namespace Pelberia.Editor.ViewModel.Services
{
    public class BulkTextOverlayColumnsChangedEventArgs : EventArgs
    {
    }
}
