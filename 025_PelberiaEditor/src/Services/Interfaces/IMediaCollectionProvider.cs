/*
 * Stores start and end time strings by possession event id and reads back the start time.
 */
namespace Pelberia.Editor.Services.Interfaces;

public interface IMediaCollectionProvider
{   
    void SetTime(uint possessionEventId, string iStartTime, string iEndTime);
    string GetStartTime(uint possessiontEventId);
}
