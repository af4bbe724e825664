/*
 * Accepts a text overlay order only when it is non-null and a valid index into the shape list
 * given to the constructor.
 */
using Pelberia.Client.Skia.Shapes.Interfaces;
using System.Collections.Generic;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels;

public class OrderValidator : IDataValidator<int?>
{
    private readonly IList<IShape> _shapes;

    public OrderValidator(IList<IShape> shapes)
    {
        this._shapes = shapes;
    }

    /// <summary>
    /// The first failing check sets error. With 3 shapes, orders 0 to 2 pass and 3 fails; an empty
    /// list rejects every value.
    /// </summary>
    public bool Validate(int? data, out string error)
    {
        error = null;

        if (data == null)
        {
            error = "Cannot set text overlay order to a null value";
        }
        else if (data.Value < 0)
        {
            error = "Order cannot be negative";
        }
        else if (data.Value > _shapes.Count - 1)
        {
            error = "Order cannot exceed number of shapes";
        }

        return error == null;
    }
}
