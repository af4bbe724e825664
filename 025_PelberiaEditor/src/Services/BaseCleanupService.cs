/*
 * Gives derived cleanup services best-effort deletion of a file or a whole directory tree,
 * skipping absent targets and swallowing IOException.
 */
using System.IO;

namespace Pelberia.Editor.Services;

public class BaseCleanupService
{
	protected void TryDelete(FileInfo file)
	{
		try
		{
			file.Refresh();
			if (file.Exists)
			{
				file.Delete();
			}
		}
		catch (IOException)
		{
		}
	}

	protected void TryDelete(DirectoryInfo dir)
	{
		try
		{
			dir.Refresh();
			if (dir.Exists)
			{
				dir.Delete(true);
			}
		}
		catch (IOException)
		{
		}
	}
}
