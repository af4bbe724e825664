/*
 * Maps a SpotlightTypes value to a ready-made vector icon for display. Each geometry is parsed
 * once from path markup when the type is initialized, and every instance and every conversion then
 * returns the same two shared StreamGeometry objects. Conversion runs one way only.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Pelberia.Client.Skia.Shapes.Abstraction;
namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Converters;

public class SpotlightTypeToGeometryConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A value that is not a SpotlightTypes, including null, skips the switch and yields null,
        // so the bound target shows no geometry.
        if (value is SpotlightTypes spotlightType)
        {
            // Only Cone and Circle have icons. Any other member throws NotSupportedException
            // instead of returning null, so a new SpotlightTypes member needs its own arm here.
            return spotlightType switch
            {
                SpotlightTypes.Cone => ConeGeometry,
                SpotlightTypes.Circle => CircleGeometry,
                _ => throw new NotSupportedException($"Unsupported spotlight type: {spotlightType}")
            };
        }

        return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The converter suits one-way bindings only, because writing back through it throws.
        throw new NotImplementedException();
    }

    /// <summary>
    /// Static readonly means the path string is parsed a single time. The resulting object is
    /// handed out by reference to every binding that asks for a cone.
    /// </summary>
    private static readonly StreamGeometry ConeGeometry = StreamGeometry
        .Parse("M 8,0 A 0.5,0.5 0 0 0 7.566,0.25 l -7.109,12.324 -0.002,0.002 c -0.256,0.235 -0.437,0.522 -0.453,0.873 a 0.5,0.5 0 0 0 0,0.008 C 0.001,13.472 0,13.485 0,13.5 a 8,2.5 0 0 0 0.002,0.045 c 0.021,0.506 0.384,0.881 0.82,1.156 C 1.271,14.984 1.859,15.207 2.568,15.396 3.987,15.775 5.893,16 8,16 c 2.107,0 4.013,-0.225 5.432,-0.604 0.709,-0.189 1.297,-0.412 1.746,-0.695 0.436,-0.275 0.8,-0.65 0.82,-1.156 A 8,2.5 0 0 0 16,13.5 c 0,-0.015 -0.001,-0.028 -0.002,-0.043 a 0.5,0.5 0 0 0 0,-0.008 c -0.016,-0.351 -0.197,-0.638 -0.453,-0.873 -0.001,-0.001 -0.001,-0.001 -0.002,-0.002 L 8.434,0.25 A 0.5,0.5 0 0 0 8,0 Z m 0,1.502 5.906,10.24 c -0.152,-0.048 -0.31,-0.095 -0.475,-0.139 C 12.013,11.225 10.107,11 8,11 5.893,11 3.987,11.225 2.568,11.604 2.403,11.648 2.245,11.694 2.094,11.742 Z M 8,12 c 2.035,0 3.878,0.223 5.174,0.568 0.648,0.173 1.161,0.381 1.471,0.576 C 14.945,13.334 14.997,13.471 15,13.5 v 0.002 c -0.003,0.029 -0.055,0.164 -0.355,0.354 -0.31,0.195 -0.823,0.403 -1.471,0.576 C 11.878,14.777 10.035,15 8,15 5.965,15 4.122,14.777 2.826,14.432 2.178,14.259 1.665,14.051 1.355,13.855 1.055,13.666 1.003,13.529 1,13.5 V 13.498 C 1.003,13.469 1.055,13.334 1.355,13.144 1.665,12.949 2.178,12.741 2.826,12.568 4.122,12.223 5.965,12 8,12 Z");

    /// <summary>
    /// This geometry is built the same way as the cone one and is shared by every circle binding.
    /// </summary>
    private static readonly StreamGeometry CircleGeometry =
        StreamGeometry.Parse(
            "M 0,0 M 8,11 C 5.893,11 3.987,11.225 2.568,11.604 1.859,11.793 1.271,12.016 0.822,12.299 0.373,12.582 0,12.971 0,13.5 c 0,0.529 0.373,0.918 0.822,1.201 0.449,0.283 1.037,0.506 1.746,0.695 C 3.987,15.775 5.893,16 8,16 c 2.107,0 4.013,-0.225 5.432,-0.604 0.709,-0.189 1.297,-0.412 1.746,-0.695 C 15.627,14.418 16,14.029 16,13.5 16,12.971 15.627,12.582 15.178,12.299 14.729,12.016 14.141,11.793 13.432,11.604 12.013,11.225 10.107,11 8,11 Z m 0,1 c 2.035,0 3.878,0.223 5.174,0.568 0.648,0.173 1.161,0.381 1.471,0.576 0.31,0.196 0.355,0.333 0.355,0.356 0,0.023 -0.045,0.16 -0.355,0.355 -0.31,0.195 -0.823,0.403 -1.471,0.576 C 11.878,14.777 10.035,15 8,15 5.965,15 4.122,14.777 2.826,14.432 2.178,14.259 1.665,14.051 1.355,13.855 1.045,13.66 1,13.523 1,13.5 1,13.477 1.045,13.34 1.355,13.145 1.665,12.949 2.178,12.741 2.826,12.568 4.122,12.223 5.965,12 8,12 Z m 8,4");
}
