/*
 * Adds a single nullable result string to sports content.
 */
namespace Pelberia.Editor.Services.Sport
{
    public interface IResultSportsContent
    {
        string? Result { get; }
    }
}
