using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Finds or creates a unique tracker for the given transform.
    /// transformPath = just used if the target wasn't determined during migration and therefore has to be found by name from the component's parent.
    /// targetTransform used if the context already knows the component to which the target belongs, e.g. components of a certain asset. It can be used inside the editor or when processing blender files.
    /// It's a delegate, because it would be unnecessary overhead to import JsonEditor source if only components, and not JsonEditor, are used.  
    /// </summary>
    public delegate TypeInstanceTracker TargetCreator(string transformPath, Transform targetTransform);
}
