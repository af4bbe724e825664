/*
 * Bit flags for which window traits to persist; 0b111 combines all three.
 */
namespace Pelberia.Editor.ViewModel.Dialogs
{
	[Flags]
	public enum WindowPersistenceMode : byte
	{
		None = 0b00000000,
		Position = 0b00000001,
		Size = 0b00000010,
		ContentScale = 0b00000100,
		PositionAndSizeAndScale = 0b00000111,
	}
}
