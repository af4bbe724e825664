/*
 * HotKey validator with a Setup method that receives a collection of shapes.
 */
using Pelberia.Client.Skia.Services;
using System.Collections.Generic;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface IHotKeyValidator : IDataValidator<HotKey>
{
    void Setup(IEnumerable<IShape> shapes);
}
