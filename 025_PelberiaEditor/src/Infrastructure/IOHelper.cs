/*
 * Path helpers that create the folder for a directory or file path, switch a path's separators to
 * the platform one, and compare two paths by full form, ignoring case.
 */
using System;
using System.IO;
using Serilog;

namespace Pelberia.Editor.Infrastructure;

public class IOHelper
{
    public static bool EnsureDirectoryExists(string path)
    {
	    if (string.IsNullOrEmpty(path))
		    return false;

	    try
	    {
		    // A path with an extension is treated as a file path, so its parent folder is created
		    // instead; a folder named like "data.v2" is handled the same way.
		    if (!string.IsNullOrEmpty(Path.GetExtension(path)))
		    {
			    path = Path.GetDirectoryName(path);
		    }
		    
		    if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
			    Directory.CreateDirectory(path);

		    // Reports whether the folder exists after the attempt, so an already existing folder
		    // also yields true.
		    return Directory.Exists(path);
	    }
	    catch (Exception e)
	    {
		    Log.Warning(e, "Error while creating a folder");
		    return false;
	    }
    }

    /// <summary>
    /// On Unix both separator properties are '/', so this returns '\\' and NormalizePath turns
    /// backslashes into '/'; on Windows it returns '/' and slashes become '\\'.
    /// </summary>
    private static char AltSeparator
    {
	    get
	    {
		    // Dont't swap when we have a single alt separator.
		    // http://stackoverflow.com/a/25970770/44386    
		    if (Path.DirectorySeparatorChar == Path.AltDirectorySeparatorChar)
			    return '\\';
		    
		    return Path.AltDirectorySeparatorChar;
	    }
    }

    public static string NormalizePath(string path)
    {
	    return path?.Replace(AltSeparator, Path.DirectorySeparatorChar);
    }

    
    public static bool PathsEquals(string path1, string path2)
    {
	    // Both paths are made absolute and stripped of trailing separators first, so "C:\\a\\" and
	    // "c:/A" compare equal.
	    return string.Equals(
		    Path.GetFullPath(path1).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar),
		    Path.GetFullPath(path2).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar),
		    StringComparison.InvariantCultureIgnoreCase);
    }
}
