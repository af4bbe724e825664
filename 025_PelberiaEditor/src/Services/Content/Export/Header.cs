/*
 * Archive header holding a version and the writer's path separator, which readers use to convert
 * asset paths.
 */
using System.IO;

namespace Pelberia.Editor.Services.Content.Export;

public class Header
{
	public Header()
	{
		DirectorySeparatorChar = new string(Path.DirectorySeparatorChar, 1);
	}

	public string Version { get; set; }

	public string DirectorySeparatorChar { get; set; }
}
