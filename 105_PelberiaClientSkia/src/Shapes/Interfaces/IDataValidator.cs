/*
 * Generic validator that returns whether the data is valid and gives an error message through an
 * out parameter.
 */
namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IDataValidator<TData>
{
    bool Validate(TData data, out string error);
}
