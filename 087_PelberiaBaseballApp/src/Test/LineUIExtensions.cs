/*
 * Defines an attached StrokeDashArray property on Line whose changes are copied onto the line's
 * own StrokeDashArray.
 */
using System;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls.Shapes;
using Avalonia.Media;

namespace Pelberia.Baseball.App.Test;

public class LineUIExtensions : AvaloniaObject
{
	public static readonly AttachedProperty<object> StrokeDashArrayProperty =
		AvaloniaProperty.RegisterAttached<LineUIExtensions, Line, object>("StrokeDashArray");

	public LineUIExtensions()
	{

	}

	public static object GetStrokeDashArray(AvaloniaObject obj)
	{
		return obj.GetValue(StrokeDashArrayProperty);
	}

	public static void SetStrokeDashArray(AvaloniaObject obj, object value)
	{
		obj.SetValue(StrokeDashArrayProperty, value);
	}

	static LineUIExtensions()
	{
		// Registered once in the static constructor, so it handles changes on every Line; a value
		// that is not an AvaloniaList<double> is assigned as null, clearing the dash pattern.
		StrokeDashArrayProperty.Changed.Subscribe(s =>
		{
			AvaloniaList<double> res = s.NewValue.Value as AvaloniaList<double>;
			Line _line1 = s.Sender as Line;
			_line1.StrokeDashArray = res;
		});
	}
}
