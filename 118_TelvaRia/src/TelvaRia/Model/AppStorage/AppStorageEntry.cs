/*
 * Read-only record of one stored item: an id, its data string and its update time, set once in the
 * constructor.
 */
using System;

namespace TelvaRia.Model.AppStorage;

public class AppStorageEntry
{
    public AppStorageEntry( string id, string data, DateTime updated )
    {
        Id = id;
        Data = data;
        Updated = updated;
    }

    public string Id { get; }

    public string Data { get; }

    public DateTime Updated { get; }
}
