/*
 * Pairs a string key with a brush array, copied once from the given sequence at construction.
 */
using System.Collections.Generic;
using System.Linq;
using Avalonia.Media;

namespace Pelberia.Baseball.Core.Services;

public class BrushSet
{
  public BrushSet(string key, IEnumerable<IBrush> brushes)
  {
    Key = key;
    Brushes = brushes.ToArray();
  }

  public string Key { get; }
  public IBrush[] Brushes { get; }
}
