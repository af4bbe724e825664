/*
 * Points at a target by its string reference, with optional position, rotation, scale and layer
 * that may each be absent.
 */
using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
public class TargetReference
{
    [CustomReadOnly(CustomReadOnlyFormat.None)]
    public string Target;

    public Vector3? Position;

    public Vector3? Rotation;

    public Vector3? Scale;

    public LayerType? Layer;

    [ToBeDeletedPlaceHolderFlag]
    [HideInEditor]
    public bool? IsTempPlaceHolder;
}
}
