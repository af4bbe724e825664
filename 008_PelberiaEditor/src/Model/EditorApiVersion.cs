namespace Pelberia.Editor.Model
{
	/// <summary>
	/// Defines an enumerated resource containing the current editor Api version.
	/// </summary>
	public enum EditorApiVersion
	{
		/// <summary>
		/// The new version of the API.
		/// </summary>
		New,

		/// <summary>
		/// The legacy version of the API.
		/// </summary>
		Legacy,

		/// <summary>
		/// The debug version of the API
		/// </summary>
		Debug
	}
}
