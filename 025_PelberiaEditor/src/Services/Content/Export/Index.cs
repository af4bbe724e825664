/*
 * Root object serialized as the archive's index, holding the header, media assets, clips, playlist
 * type and the edit.
 */
using System.Collections.Generic;
using Pelberia.Editor.Model;
using LanvaLix.Editor;

namespace Pelberia.Editor.Services.Content.Export;

public class Index
{
	public Header Header { get; set; }

	/// <summary>
	/// Starts empty so AddMedia can append to it; deserialization replaces it.
	/// </summary>
	public List<AssetFile> Assets { get; set; } = new();

	public List<EditorClip> Clips { get; set; }

	public PlaylistType PlaylistType { get; set; }

	public CustomerEdit Edit { get; set; }
}
