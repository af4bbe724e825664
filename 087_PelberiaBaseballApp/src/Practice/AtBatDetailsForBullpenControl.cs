/*
 * Supplies a bindable refresh command and static converters for a bullpen at-bat details view. The
 * multi-value converter picks a strike-zone background image from the view point and the batter
 * hand, and falls back to the batting hands of the at-bat's pitches when no hand is bound. Other
 * converters turn a flag into a highlight or white brush and the view point into a scale of 1 or
 * -1. A text function builds pitcher text, preferring the selected pitch's hand over the at-bat.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Pelberia.Baseball.Core.ViewModels;
using Pelberia.Baseball.Core.ViewModels.Games;
using Pelberia.Baseball.Model.Games;
using Uri = System.Uri;
using Pelberia.Baseball.App.Resources;
namespace Pelberia.Baseball.App.Practice
{
	public partial class AtBatDetailsForBullpenControl : UserControl
	{
		public static readonly DirectProperty<AtBatDetailsForBullpenControl, ICommand> RefreshCommandProperty =
			AvaloniaProperty.RegisterDirect<AtBatDetailsForBullpenControl, ICommand>(
				nameof(RefreshCommand),
				o => o.RefreshCommand,
				(o, v) => o.RefreshCommand = v);

		public static readonly FuncMultiValueConverter<object, Bitmap> StrikeZoneBackgroundConverter =
			new FuncMultiValueConverter<object, Bitmap>(values =>
			{
				// A null input becomes an empty array, so every index check below fails and the
				// defaults apply.
				var items = values != null ? values.ToArray() : new object[0];
				var viewPoint = PitchViewPoint.Pitcher;
				var hand = Hand.Unknown;
				AtBat atBat = null;
				var handFound = false;

				if (items.Length > 0 && items[0] is PitchViewPoint itemViewPoint)
				{
					viewPoint = itemViewPoint;
				}

				if (items.Length > 1 && items[1] is Hand itemHand)
				{
					hand = itemHand;
					handFound = true;
				}

				// The at-bat at index 2 is consulted only when no hand was bound at index 1.
				if (!handFound)
				{
					if (items.Length > 2 && items[2] is AtBat itemAtBat)
					{
						atBat = itemAtBat;
					}

					if (atBat != null)
					{
						var batHands = atBat.Pitches.Select(x => x.BatHand).Distinct().ToArray();
						var allLeft = batHands.All(h => h == Hand.Left);
						var allRight = batHands.All(h => h == Hand.Right);
						// Pitches batted Left, Left give Left; Left, Right give Unknown; with no
						// pitches both All checks are true, so the result is Left.
						hand = allLeft ? Hand.Left : allRight ? Hand.Right : Hand.Unknown;
					}
				}

				var side = viewPoint == PitchViewPoint.Pitcher ? "Pitcher" : "Catcher";
				// A new bitmap is decoded on each conversion; the stream is disposed once the
				// bitmap has been read from it.
				using (var stream = AssetLoader.Open(new Uri(string.Format(ApplicationIcons.BullpenStrikeZoneBkViewHand, side, hand)), null))
				{
					return new Bitmap(stream);
				}
			});

		public static readonly FuncValueConverter<bool, IBrush> ZoneHighlightBrushConverter =
			new FuncValueConverter<bool, IBrush>(value => new SolidColorBrush(value ? ZoneHighlightColor : Colors.White, 1d));

		public static readonly FuncValueConverter<PitchViewPoint, double> ViewPointScaleConverter =
			new FuncValueConverter<PitchViewPoint, double>(value => value == PitchViewPoint.Pitcher ? 1 : -1);

		public static readonly Func<string, PitchViewModel, AtBat, string> PitcherWithHandText =
			(player, pitchvm, atBat) =>
			{
				if (atBat == null)
				{
					return null;
				}

				// The selected pitch's hand is used when present; otherwise the at-bat overload
				// decides.
				if (pitchvm?.Model != null)
				{
					return ConstructPitcherWithHand(player, (Hand?)pitchvm.Model.PitchHand);
				}

				return ConstructPitcherWithHand(player, atBat);
			};
	}
}
