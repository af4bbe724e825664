/*
 * What triggered a shape's execution: a user click or one of three link kinds.
 */
namespace Pelberia.Client.Skia.Primitives;
public enum ShapeExecutionSource
{
    UserClick,
    ActivationLink,
    DeactivationLink,
    ExclusiveLink
}
