/*
 * Reads a manifest resource embedded in this assembly as one string, and returns null when no
 * resource has the given path.
 */
using System.IO;
using System.Reflection;

namespace Pelberia.Media.Formats.Common
{
	public static class ResourceReader
	{
		public static string? ReadResource(string path)
		{
			var assembly = typeof(ResourceReader).GetTypeInfo().Assembly;
			if (assembly != null)
			{
				using (var stream = assembly.GetManifestResourceStream(path))
				{
					if (stream != null)
					{
						using (StreamReader reader = new StreamReader(stream))
						{
							return reader.ReadToEnd();
						}
					}
				}
			}
			return null;
		}
	}
}
