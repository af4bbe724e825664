/*
 * An immutable name with an optional path: a non-empty Path makes it a link, and an empty Name
 * marks it empty.
 */
namespace Pelberia.Editor.ViewModel.Panels;
public record Location(string Name, string? Path)
{
	public static readonly Location Empty = new Location("", null);


	public bool IsEmpty => string.IsNullOrEmpty(Name);

	public bool IsLink => !string.IsNullOrEmpty(Path);

	public static Location Info(string name)
	{
		return new Location(name, null);
	}

	public static Location Link(string name, string path)
	{
		return new Location(name, path);
	}
}
