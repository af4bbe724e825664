/*
 * An attached string property, Data, for Path that turns path markup text into Path.Data whenever
 * the value changes. The static constructor registers both the property and a class handler, so
 * the conversion runs for every Path on which the value is set.
 */
using Avalonia.Controls.Shapes;
using Path = Avalonia.Controls.Shapes.Path;
using Avalonia.Reactive;

namespace Avalonia.Media
{
    public class PathHelper : AvaloniaObject
    {
        public static readonly AttachedProperty<string> DataProperty;

        static PathHelper()
        {
            DataProperty = AvaloniaProperty.RegisterAttached<PathHelper, Path, string>("Data");
            DataProperty.Changed.AddClassHandler<Path>((s, e) => OnDataChanged(s, e));
        }

        private static void OnDataChanged(Path path, AvaloniaPropertyChangedEventArgs e)
        {
            string? pathData = e.NewValue as string;
            // Null or empty text clears the geometry instead of being parsed.
            if (string.IsNullOrEmpty(pathData))
            {
                path.Data = null;
            }
            else
            {
                path.Data = PathGeometry.Parse(pathData!);
            }
        }

        public static string? GetData(Path path) => path.GetValue(DataProperty);

        public static void SetData(Path path, string value) => path.SetValue(DataProperty, value);
    }
}
