namespace Pelberia.Common.Procedures
{
	/// <summary>
	/// Default layers and optional Teleport layers or ignore collisions layers are set as Physics Layers.
	/// </summary>
	public enum LayerType
	{
		/// <summary>
		/// The display titles are what the JSON editor shows, while the member names are what gets
		/// stored.
		/// </summary>
		[Pelberia.Common.JsonEditor.DisplayTitle("Standard collision")]
		Default,
		[Pelberia.Common.JsonEditor.DisplayTitle("Teleport surface")]
		Teleport,
		[Pelberia.Common.JsonEditor.DisplayTitle("Ignore collisions")]
		IgnoreCollisions
	}
}
