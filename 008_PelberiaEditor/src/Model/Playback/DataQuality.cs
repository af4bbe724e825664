/*
 * Quality levels from Super (0) to VeryLow (7), so a lower value means higher quality.
 */
namespace Pelberia.Editor.Model.Playback;

public enum DataQuality { Super, VeryHigh, High, HighMedium, Medium, LowMedium, Low, VeryLow }
