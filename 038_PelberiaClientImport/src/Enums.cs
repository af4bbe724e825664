/*
 * Enums for fill, image fill, stroke, line ending, shape and text alignment choices. Each member
 * of the first three carries a Display name key, while the others are bare lists.
 */
using System.ComponentModel.DataAnnotations;

namespace Pelberia.Client.Import;

public enum SCFillType
{
	[Display(Name = "FillType_No")]
	None,
	[Display(Name = "FillType_Color")]
	Color,
	[Display(Name = "FillType_Image")]
	Image,
	[Display(Name = "FillType_Gradient")]
	Gradient,
}
public enum SCImageFillType
{
	[Display(Name = "ImageFillType_Original")]
	Original,
	[Display(Name = "ImageFillType_ScaleToFit")]
	ScaleToFit,
	[Display(Name = "ImageFillType_ScaleToFill")]
	ScaleToFill,
	[Display(Name = "ImageFillType_Stretch")]
	Stretch
}
public enum StrokeType
{
	[Display(Name = "StrokeType_Solid")]
	Solid,
	[Display(Name = "StrokeType_Dashed")]
	Dashed,
	[Display(Name = "StrokeType_Dash_and_dots")]
	DashAndDots,
	[Display(Name = "StrokeType_Dotted")]
	Dotted,
}
/// <summary>
/// Backed by byte, so the values take one byte when stored or cast.
/// </summary>
public enum LineEnding : byte
{
	None, SimpleArrow, FilledArrow, Romb, Club, Termination
}

/// <summary>
/// These two have no access modifier, so they are internal to the assembly.
/// </summary>
enum SCShapedObjectType
{
	Rectangle, RoundedRectangle, Ellipse, Image
}
enum SCTextAlignment
{
	Left, Right, Center, Justified
}
