/*
 * Describes copying asset lookups into a destination panel at a chosen insert position. The
 * constructor sets all three properties, and each remains settable afterwards.
 */
using Pelberia.Client.Media;
using System;
using System.Collections.Generic;

namespace Pelberia.Editor.Model.Events;

public class CopyAssetsRequestEventArgs : EventArgs
{
    public PanelDescriptor Destination { get; set; }
    public InsertPosition InsertAt { get; set; }
    public IEnumerable<IAssetLookup> Selection { get; set; }

    public CopyAssetsRequestEventArgs(IEnumerable<IAssetLookup> selection, PanelDescriptor destination, InsertPosition insertPosition)
    {
        Selection = selection;
        InsertAt = insertPosition;
        Destination = destination;
    }
}
