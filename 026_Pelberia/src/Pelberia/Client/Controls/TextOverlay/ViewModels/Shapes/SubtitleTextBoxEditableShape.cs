/*
 * A text box editable shape that differs from its base only in allowing a stroke to be drawn; its
 * constructor passes all arguments through unchanged.
 */
using System;
using SkiaSharp;
using Pelberia.Client.History;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Shapes;

public class SubtitleTextBoxEditableShape : TextBoxEditableShape
{
	protected override bool CanDrawStroke => true;

	public SubtitleTextBoxEditableShape(IEditableTextBoxConfiguration config, Guid shapeId, SKRect? bounds = null, IMultiLevelHistory? history = null)
		: base(config, shapeId, bounds, history)
	{
	}
}
