/*
 * Describes copying asset lookups into the custom edit whose id is given.
 */
using Pelberia.Client.Media;
using System;
using System.Collections.Generic;

namespace Pelberia.Editor.Model.Events;

public class CopyAssetsToCustomEditRequestEventArgs : EventArgs
{
    public string DestinationCustomEditId { get; }
    /// <summary>
    /// Fixed at AfterAll; neither the constructor nor any setter can change it.
    /// </summary>
    public InsertPosition InsertAt => InsertPosition.AfterAll;
    public IEnumerable<IAssetLookup> Selection { get; set; }

    public CopyAssetsToCustomEditRequestEventArgs(IEnumerable<IAssetLookup> selection, string destinationCustomEditId)
    {
        Selection = selection;
        DestinationCustomEditId = destinationCustomEditId;
    }
}
