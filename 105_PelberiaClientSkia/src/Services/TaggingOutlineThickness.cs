namespace Pelberia.Client.Skia.Services;

/// <summary>
/// Tagging selection outline uses discrete step indices.
/// </summary>
public static class TaggingOutlineThickness
{
	/// <summary>Upper bound for UI outline step indices (inclusive).</summary>
	public const ushort MaxUiOutlineStep = 5;

	/// <summary>
	/// Clamps UI step indices to <see cref="MaxUiOutlineStep"/>.
	/// </summary>
	public static ushort ClampUiOutlineStep(ushort value) =>
		value > MaxUiOutlineStep ? MaxUiOutlineStep : value;
}
