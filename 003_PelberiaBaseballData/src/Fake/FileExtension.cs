/*
 * Lists three file extensions: Json, Csv and Ecs.
 */
namespace Pelberia.Baseball.Data.Fake
{
    public enum FileExtension
    {
        Json,
        Csv,
        Ecs
    }
}
