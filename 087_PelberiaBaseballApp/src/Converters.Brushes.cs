/*
 * Supplies the brushes that the Converters partial class paints with, as private static getters in
 * three groups. Apart from ContrastWhite and TabViewTabHeaderForegroundPointerOver, each getter
 * builds a new ImmutableSolidColorBrush from RGB bytes every time it is read, so two reads never
 * return the same instance.
 */
using Avalonia.Media;
using Avalonia.Media.Immutable;

namespace Pelberia.Baseball.App;

/// <summary>
/// The brushes the converters paint with: pitch type colours, pitch result colours and the timeline
/// and tab colours, each a plain colour that fits its name. They are getters rather than stored
/// values so that the converters' own static initializers (in the other parts) never read them unset.
/// </summary>
public static partial class Converters
{
	/// <summary>
	/// Because these brushes are immutable, one brush from any getter can be shared by several
	/// controls, and no control can change it for the others.
	/// </summary>
	private static IBrush PitchType0Color => new ImmutableSolidColorBrush(Color.FromRgb(128, 128, 128));
	private static IBrush PitchType1Color => new ImmutableSolidColorBrush(Color.FromRgb(169, 169, 169));
	private static IBrush PitchType2Color => new ImmutableSolidColorBrush(Color.FromRgb(220, 20, 60));
	private static IBrush PitchType3Color => new ImmutableSolidColorBrush(Color.FromRgb(34, 139, 34));
	private static IBrush PitchType4Color => new ImmutableSolidColorBrush(Color.FromRgb(30, 144, 255));
	private static IBrush PitchType5Color => new ImmutableSolidColorBrush(Color.FromRgb(255, 165, 0));
	private static IBrush PitchType6Color => new ImmutableSolidColorBrush(Color.FromRgb(148, 0, 211));
	private static IBrush PitchType7Color => new ImmutableSolidColorBrush(Color.FromRgb(139, 69, 19));
	private static IBrush PitchType8Color => new ImmutableSolidColorBrush(Color.FromRgb(0, 206, 209));
	private static IBrush PitchType9Color => new ImmutableSolidColorBrush(Color.FromRgb(255, 105, 180));
	private static IBrush PitchType10Color => new ImmutableSolidColorBrush(Color.FromRgb(154, 205, 50));

	/// <summary>
	/// Some result brushes repeat a pitch type colour: Hit matches PitchType4Color and Swinging
	/// matches PitchType2Color. Changing one of a pair leaves the other as it was.
	/// </summary>
	private static IBrush StikeoutSwinging => new ImmutableSolidColorBrush(Color.FromRgb(178, 34, 34));
	private static IBrush StikeoutLooking => new ImmutableSolidColorBrush(Color.FromRgb(205, 92, 92));
	private static IBrush Ball => new ImmutableSolidColorBrush(Color.FromRgb(46, 139, 87));
	private static IBrush Hit => new ImmutableSolidColorBrush(Color.FromRgb(30, 144, 255));
	private static IBrush Homerun => new ImmutableSolidColorBrush(Color.FromRgb(0, 0, 205));
	private static IBrush Swinging => new ImmutableSolidColorBrush(Color.FromRgb(220, 20, 60));
	private static IBrush FoulBall => new ImmutableSolidColorBrush(Color.FromRgb(255, 215, 0));
	private static IBrush Looking => new ImmutableSolidColorBrush(Color.FromRgb(255, 140, 0));
	private static IBrush ExitCommandColor => new ImmutableSolidColorBrush(Color.FromRgb(105, 105, 105));
	private static IBrush InPlay => new ImmutableSolidColorBrush(Color.FromRgb(65, 105, 225));

	/// <summary>
	/// The three timeline greys go from light to dark: the item fill at 240 on each channel is
	/// lightest, the bar at 224 sits between, and the background fill at 200 is darkest.
	/// </summary>
	private static IBrush TimelineBarColor => new ImmutableSolidColorBrush(Color.FromRgb(224, 224, 224));
	private static IBrush TimelineItemLostMouse => new ImmutableSolidColorBrush(Color.FromRgb(240, 240, 240));
	private static IBrush TimelineBackgrounItemLostMouse => new ImmutableSolidColorBrush(Color.FromRgb(200, 200, 200));
	/// <summary>
	/// Unlike the getters above, this returns Avalonia's predefined white brush. The pointer-over
	/// tab foreground likewise returns the predefined Brushes.Black.
	/// </summary>
	private static IBrush ContrastWhite => Brushes.White;
	/// <summary>
	/// The tab header text is a mid grey, 96 on each channel, and turns black under the pointer, so
	/// hovering only darkens it.
	/// </summary>
	private static IBrush TabViewTabHeaderForeground => new ImmutableSolidColorBrush(Color.FromRgb(96, 96, 96));
	private static IBrush TabViewTabHeaderForegroundPointerOver => Brushes.Black;
	private static IBrush VisibilityContentCellBackground => new ImmutableSolidColorBrush(Color.FromRgb(235, 242, 250));
}
