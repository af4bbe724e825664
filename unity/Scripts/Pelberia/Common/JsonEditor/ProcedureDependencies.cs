namespace Pelberia.Common.JsonEditor
{
    /// <summary>
    /// What refers to what in a procedure, by the kind of entry referred to: the JSON editor's
    /// entries (images, videos, sounds, instances, events) show how often they are used.
    /// </summary>
    public static class ProcedureDependencies
    {
        public enum DepClass
        {
            Audio,
            Events,
            Image,
            Instance,
            Video,
        }
    }
}
