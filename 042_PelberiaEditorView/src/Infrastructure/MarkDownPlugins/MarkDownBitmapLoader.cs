/*
 * Resolves image paths in rendered Markdown to streams read from application assets.
 */
extern alias MdAv;
using Avalonia.Platform;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using MdAv::Markdown.Avalonia;

namespace Pelberia.Editor.View.Infrastructure.MarkDownPlugins
{
    public class MarkDownBitmapLoader : IPathResolver
    {
        public string AssetPathRoot { private get; set; }
        public string OverridePathRoot { private get; set; }

        public IEnumerable<string> CallerAssemblyNames { private get; set; }

        public async Task<Stream> ResolveImageResource(string relativeOrAbsolutePath)
        {
            if (Uri.TryCreate(new Uri(OverridePathRoot ?? AssetPathRoot), relativeOrAbsolutePath, out var requestedUrl))
            {
                return OpenStream( requestedUrl );
            }

            throw new NotImplementedException();
        }

        private static Stream OpenStream( Uri url )
        {
            if (AssetLoader.Exists( url ))
            {
                return AssetLoader.Open( url );
            }

            // A URI with no matching asset yields null.
            return null;
        }
    }
}
