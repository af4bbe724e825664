namespace Pelberia.Common.Procedures
{
	/// <summary>
	/// Tells which layer the surface should be set to and with which material transparent or opaque shader it should be applied.
	/// </summary>
	public enum SurfaceType
	{
		/// <summary>
		/// Selects the layer and the shader kind.
		/// </summary>
		Opaque,
		Transparent
	}
}
