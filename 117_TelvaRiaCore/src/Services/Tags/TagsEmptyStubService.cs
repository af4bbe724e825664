/*
 * Implements ITagsStubService with an AddTags that adds nothing.
 */
namespace TelvaRia.Core.Services.Tags;

public class TagsEmptyStubService : ITagsStubService
{
    public void AddTags()
    {
    }
}
