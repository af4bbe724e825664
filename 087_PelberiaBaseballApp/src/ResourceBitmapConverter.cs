/*
 * Converts a value into a Bitmap loaded from a PNG embedded in the "Pelberia" assembly. A
 * caller-supplied function picks the image name, and an empty name or a missing resource yields
 * null. The one-type variant simply ignores the parameter.
 */
using Avalonia.Media.Imaging;
using System;
using System.IO;
using System.Reflection;

namespace Pelberia.Baseball.App
{
    internal sealed class ResourceBitmapConverter<T> : ResourceBitmapConverter<T, object?>
    {
        /// <summary>
        /// Wraps the single-argument name getter so that it fits the two-argument base and discards
        /// the parameter.
        /// </summary>
        public ResourceBitmapConverter(Func<T, string> imageNameGetter) : base((arg1, o) => imageNameGetter.Invoke(arg1))
        {

        }
    }

    internal class ResourceBitmapConverter<T, TParameter> : Converters.FuncParamValueConverter<T, TParameter, Bitmap?>
    {
        internal ResourceBitmapConverter(Func<T, TParameter, string> imageNameGetter)
            : base(Convert(imageNameGetter), null)
        {
        }

        private static Func<T, TParameter, Bitmap?> Convert(Func<T, TParameter, string> imageNameGetter)
        {
            return new Func<T, TParameter, Bitmap?>((T arg, TParameter param) =>
            {
                var imageName = imageNameGetter.Invoke(arg, param);

                if (string.IsNullOrEmpty(imageName))
                    return null;

                // For example, the name Ball maps to
                // "Pelberia.Baseball.App.Resources.Images.Ball.png". The stream is disposed when
                // the lambda returns.
                using var manifestResourceStream = AppAssembly.GetManifestResourceStream("Pelberia.Baseball.App.Resources.Images." + imageName + ".png");

                if (manifestResourceStream is null || manifestResourceStream == Stream.Null)
                {
                    return null;
                }

                return new Bitmap(manifestResourceStream);
            });
        }

        /// <summary>
        /// Loaded once and shared by every converter with the same type arguments.
        /// </summary>
        private static readonly Assembly AppAssembly = Assembly.Load(new AssemblyName("Pelberia"));
    }
}
