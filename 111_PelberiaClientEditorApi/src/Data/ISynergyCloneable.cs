/*
 * Contract for making a new copy of an object, or for copying its state into an existing instance
 * derived from Base.
 */
namespace Pelberia.Client.Editor.Api.Data
{
    public interface ISynergyCloneable<Base>
    {
        T Clone<T>() where T : Base,new();
        T Copy<T>(T clone) where T : Base;
    }
}
