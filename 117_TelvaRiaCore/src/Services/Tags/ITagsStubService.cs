/*
 * Adds tags through one parameterless, synchronous call that returns nothing.
 */
namespace TelvaRia.Core.Services.Tags;

public interface ITagsStubService
{
    void AddTags();
}
