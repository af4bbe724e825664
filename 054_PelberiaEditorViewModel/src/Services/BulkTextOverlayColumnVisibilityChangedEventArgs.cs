/*
 * Event data that carries the bulk text overlay shape configuration whose column visibility
 * changed.
 */
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using System;

namespace Pelberia.Editor.ViewModel.Services
{
    public class BulkTextOverlayColumnVisibilityChangedEventArgs : EventArgs
    {
        public BulkTextOverlayShapeConfiguration Configuration { get; }

        public BulkTextOverlayColumnVisibilityChangedEventArgs(BulkTextOverlayShapeConfiguration configuration)
        {
            Configuration = configuration;
        }
    }
}
