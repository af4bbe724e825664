/*
 * Turns a bound path into just its file name for display, showing "None" for a null or empty path
 * and "Invalid" if extracting the name throws; converting back is refused.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using System;
using System.Globalization;
using System.IO;

namespace Pelberia.Client.Controls.Tagging.Avalonia.Converters;

internal class PathToFileNameConverter : IValueConverter
{
  public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
  {
    // The cast sits outside the try, so a non-string value throws here instead of producing
    // "Invalid".
    var path = (string?)value;
    
    if (string.IsNullOrEmpty(path))
      return "None";

    try
    {
      return Path.GetFileName(path);
    }
    catch (Exception)
    {
      return "Invalid";
    }
  }

  public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
  {
    throw new NotImplementedException("Cannot convert back to file path");
  }
}
