using JetBrains.Annotations;
using UnityEngine;

namespace Pelberia.Common.JsonEditor
{
    /// <summary>
    /// All validation uses a specific interface.
    /// The editor might have to query validation in different stages of the editing process, so it can't select a parameter itself. Also, the used validation changes if content is edited for a training, remote support or planner.  
    /// </summary>
    public interface IJsonValidationHandler
    {
        /// <summary>
        /// Even though it has an Invalidate method, the parameter can change e.g. if a content file name is added or deleted. Therefore the cache should be deleted on "content changed" and an extra method was added instead of making it implicit.  
        /// Altough less used the validation is also static, because the editor requires it in many places (PropertiesPanel, list, ...) without knowing which validation is used.  
        /// </summary>
        (ValidationErrorLevel level, string description)
            GetCachedErrorDescriptions(TypeInstanceTracker tracker);

        /// <summary>
        /// Must be called when content changes so that stale results are not returned.
        /// </summary>
        void DeleteCachedErrors(TypeInstanceTracker tracker);
    }

    /// <summary>
    /// Error Messages can be shown and filtered depending on how serious they are.
    /// </summary>
    public enum ValidationErrorLevel
    {
        /// <summary>
        /// Levels are ordered by seriousness, so filtering can compare them by their numeric value.
        /// </summary>
        None,

        Warning,

        Error,
    }
}
