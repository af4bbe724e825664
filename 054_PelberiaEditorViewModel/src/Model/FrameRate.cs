namespace Pelberia.Editor.ViewModel.Model;

/// <summary>
/// One reading of the frame rate calculator: the frames rendered in the last second.
/// </summary>
public readonly record struct FrameRate(int Frames);
