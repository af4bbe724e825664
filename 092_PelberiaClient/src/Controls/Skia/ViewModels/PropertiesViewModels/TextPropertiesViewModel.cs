/*
 * Exposes the text settings of the selected shapes as editable property view models. The
 * constructor and the two Init methods each build a ConfigPropertyViewModel through the base
 * CreatePropertyViewModel. Each one pairs an editability check with a getter that reads the
 * shape's text configuration and a setter that writes to it. Text and CustomTextApplied are
 * linked: editing Text sets the flag, and changing the flag refreshes Text. The properties start
 * as null! and are assigned during construction, so nothing may read them before the constructor
 * finishes.
 */
using System;
using System.Collections.Generic;
using Pelberia.Client.Controls.Skia.ViewModels.Helpers;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Interfaces;
using SkiaSharp;

namespace Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;

public class TextPropertiesViewModel : PropertyGroupViewModel<IShapeTextConfiguration>
{
	protected Func<SKSize> GetCanvasMaxPoint { get; }

	public TextPropertiesViewModel(IObservable<IEnumerable<IShape>> selectedShapesObservable,
		IObservable<ShapeType> newShapeTypeObservable, IHistoryActionsRecorder historyActionsRecorder,
		ISchedulerProvider schedulerProvider, Func<SKSize> getCanvasMaxPoint) : base(selectedShapesObservable,
		newShapeTypeObservable, historyActionsRecorder, schedulerProvider)
	{
		GetCanvasMaxPoint = getCanvasMaxPoint;

		// Null or whitespace-only input is stored as an empty string, so a shape never keeps
		// blank-but-non-empty text. Shapes without a text configuration are skipped.
		Text = CreatePropertyViewModel(CanEditText, shape => shape.TextConfiguration()?.Text, (shape, newText) =>
		{
			if (string.IsNullOrWhiteSpace(newText))
			{
				newText = string.Empty;
			}

			if (shape.TextConfiguration() is { } configuration)
			{
				configuration.Text = newText;
				// CustomTextApplied is assigned only after this call. This line therefore depends
				// on the setter not running until the constructor has created that property.
				CustomTextApplied.Value = true;
			}
		}, propertyName: nameof(Text));

		CustomTextApplied = CreatePropertyViewModel(CanEditText,
			shape => (shape.TextConfiguration() as IShapeTextCustomText)?.CustomTextApplied,
			(shape, newCustomTextApplied) =>
			{
				// Only configurations implementing IShapeTextCustomText are touched, and a null
				// value changes nothing. Refreshing Text makes its view model re-read the shape's
				// text after the flag has changed.
				if (shape.TextConfiguration() is IShapeTextCustomText customText && newCustomTextApplied is {} applied)
				{
					customText.CustomTextApplied = applied;
					Text.RefreshValue();
				}
			});

		InitFontSettingsProperties();
		InitTextAlignmentProperties();
	}

	public ConfigPropertyViewModel<SKTextAlign?> HorizontalAlignment { get; private set; } = null!;
	public ConfigPropertyViewModel<VerticalAlignment?> VerticalAlignment { get; private set; } = null!;

	public ConfigPropertyViewModel<bool?> AutoShrinkText { get; private set; } = null!;

	public ConfigPropertyViewModel<bool?> IsBold { get; private set; } = null!;
	public ConfigPropertyViewModel<bool?> IsItalic { get; private set; } = null!;
	public ConfigPropertyViewModel<bool?> IsUnderline { get; private set; } = null!;
	public ConfigPropertyViewModel<bool?> IsStroked { get; private set; } = null!;
	public ConfigPropertyViewModel<string> Text { get; private set; } = null!;
	public ConfigPropertyViewModel<ushort?> FontSize { get; private set; } = null!;
	public ConfigPropertyViewModel<string> FamilyName { get; private set; } = null!;
	public ConfigPropertyViewModel<bool?> CustomTextApplied { get; private set; } = null!;

	/// <summary>
	/// In every setter below, a null value leaves the shapes unchanged. The non-null configuration
	/// is only assumed, not checked, after the value test.
	/// </summary>
	private void InitFontSettingsProperties()
	{
		IsBold = CreatePropertyViewModel(
			CanEditMultipleShapesProperties,
			shape => shape.TextConfiguration()?.IsBold,
			(shape, isBold) =>
			{
				if (isBold.HasValue)
				{
					shape.TextConfiguration()!.IsBold = isBold.Value;
				}
			}, shouldRefresh: true, propertyName: nameof(IsBold));
		IsItalic = CreatePropertyViewModel(CanEditMultipleShapesProperties, shape => shape.TextConfiguration()?.IsItalic,
			(shape, isItalic) =>
			{
				if (isItalic.HasValue)
				{
					shape.TextConfiguration()!.IsItalic = isItalic.Value;
				}
			}, shouldRefresh: true, propertyName: nameof(IsItalic));
		IsUnderline = CreatePropertyViewModel(CanEditMultipleShapesProperties,
			shape => shape.TextConfiguration()?.IsUnderline,
			(shape, isUnderline) =>
			{
				if (isUnderline.HasValue)
				{
					shape.TextConfiguration()!.IsUnderline = isUnderline.Value;
				}
			}, shouldRefresh: true, propertyName: nameof(IsUnderline));
		IsStroked = CreatePropertyViewModel(CanEditIsStroked, shape => shape.TextConfiguration()?.IsStroked,
			(shape, isStroked) =>
			{
				if (isStroked.HasValue)
				{
					shape.TextConfiguration()!.IsStroked = isStroked.Value;
				}
			}, shouldRefresh: true, propertyName: nameof(IsStroked));
		FamilyName = CreatePropertyViewModel(CanEditMultipleShapesProperties, shape => shape.TextConfiguration()?.FamilyName,
			(shape, font) =>
			{
				// Both an empty string and null are ignored, so clearing the font name keeps the
				// previous family.
				if (!string.IsNullOrEmpty(font))
				{
					shape.TextConfiguration()!.FamilyName = font;
				}
			}, shouldRefresh: true, propertyName: nameof(FamilyName));
		FontSize = CreatePropertyViewModel(CanEditMultipleShapesProperties, shape => shape.TextConfiguration()?.FontSize,
			(shape, size) =>
			{
				if (size.HasValue)
				{
					shape.TextConfiguration()!.FontSize = size.Value;
				}
			}, null, null, null, null, null, true, nameof(FontSize), "FontSize");
		AutoShrinkText = CreatePropertyViewModel(CanEditMultipleShapesProperties, shape => shape.TextConfiguration()?.AutoShrinkText,
			(shape, autoShrinkText) =>
			{
				if (autoShrinkText.HasValue)
				{
					shape.TextConfiguration()!.AutoShrinkText = autoShrinkText.Value;
				}
			}, shouldRefresh: true, propertyName: nameof(AutoShrinkText));
	}

	/// <summary>
	/// The predicate yields false for any configuration that is not an ITextBoxConfiguration.
	/// Otherwise it returns that configuration's IsStrokeEditable flag. IsStroked alone uses this
	/// check instead of CanEditMultipleShapesProperties.
	/// </summary>
	private bool CanEditIsStroked(IEnumerable<IShape> shapes, ShapeType newShapeType)
	{
		return AllShapesMatch<IShape, IShapeTextConfiguration>(shapes, newShapeType, (_, configuration) =>
			(configuration as ITextBoxConfiguration)?.IsStrokeEditable ?? false);
	}

	/// <summary>
	/// Both alignment setters ignore null, leaving the shapes' current alignment in place.
	/// </summary>
	private void InitTextAlignmentProperties()
	{
		HorizontalAlignment = CreatePropertyViewModel(CanEditMultipleShapesProperties,
			shape => shape.TextConfiguration()?.HorizontalAlignment, (shape, alignment) =>
			{
				if (alignment.HasValue)
				{
					shape.TextConfiguration()!.HorizontalAlignment = alignment.Value;
				}
			}, shouldRefresh: true, propertyName: nameof(HorizontalAlignment));

		VerticalAlignment = CreatePropertyViewModel(CanEditMultipleShapesProperties,
			shape => shape.TextConfiguration()?.VerticalAlignment, (shape, alignment) =>
			{
				if (alignment.HasValue)
				{
					shape.TextConfiguration()!.VerticalAlignment = alignment.Value;
				}
			}, shouldRefresh: true, propertyName: nameof(VerticalAlignment));
	}

	/// <summary>
	/// Text and CustomTextApplied use this check. It tests each configuration as an
	/// ITextBoxConfiguration and requires IsTextEditable, which is stricter than the check used for
	/// the font settings.
	/// </summary>
	private bool CanEditText(IEnumerable<IShape> shapes, ShapeType newShapeType)
	{
		return AllShapesMatch<IShape, ITextBoxConfiguration>(shapes, newShapeType,
			(_, configuration) => configuration.IsTextEditable);
	}
}
