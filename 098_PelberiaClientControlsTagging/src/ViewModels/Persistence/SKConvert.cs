/*
 * Converts tagging shapes between their live configuration view models and the V2 persistence
 * DTOs, and also builds view models from legacy V1 VizElement records. Saving goes through
 * CreateShapeInfo, which fills a DTO by walking a chain of Copy overloads from the most derived
 * view model type down to CopyShapeBaseInfoData. Loading goes through
 * CreateShapeConfigurationViewModel, which returns the configuration together with the bounds
 * parsed from the DTO. Links are loaded separately, after the shapes they connect, because their
 * endpoints are resolved by id. Colors, rectangles and points are stored as dash-separated
 * strings, so negative numbers need the special splitting done in SplitSignedParts.
 */
using System.Globalization;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V1;
using Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Shapes.ViewModels;
using SkiaSharp;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;

namespace Pelberia.Client.Controls.Tagging.ViewModels.Persistence;

/// <summary>
/// Static extension helpers, so callers can write color.ToXmlString() or
/// info.CreateShapeConfigurationViewModel(...) directly on the model and DTO types.
/// </summary>
public static class SKConvert
{
	/// <summary>
	/// Writes the components in red-green-blue-alpha order, e.g. opaque red becomes "255-0-0-255";
	/// CreateColorFromXmlString reads this same order back.
	/// </summary>
	public static string ToXmlString(this SKColor color)
	{
		return $"{color.Red}-{color.Green}-{color.Blue}-{color.Alpha}";
	}

	/// <summary>
	/// Legacy CreateColorFromXmlString for old color strings. It ignores the tranaparency.
	/// </summary>
	public static SKColor CreateColorFromXmlStringV1(string text)
	{
		// Takes the second, third and fourth parts as red, green and blue and drops the first; the
		// three-argument SKColor constructor makes the result fully opaque.
		byte[]? bytes = text.Split('-').Select(t => (byte)int.Parse(t)).ToArray();
		return new SKColor(bytes[1], bytes[2], bytes[3]);
	}

	/// <summary>
	/// CreateColorFromXmlString that parses V2 Color string, with fixed handling of empty and invalid strings.
	/// </summary>
	public static SKColor CreateColorFromXmlString(string text, SKColor defaultColor)
	{
		// Null, empty or whitespace text falls back to the caller's default, so a missing
		// attribute never throws.
		if (string.IsNullOrWhiteSpace(text))
		{
			return defaultColor;
		}

		string[] parts = text.Split('-');
		// Each part must fit in a byte, so "300-0-0" or a negative part like "-1-0-0" returns the
		// default instead of failing. Only three or four parts are accepted.
		if (parts.Length < 3 || parts.Length > 4 || !parts.All(part => byte.TryParse(part, out byte _)))
		{
			return defaultColor;
		}

		// Three parts, e.g. "255-0-0", give opaque red because alpha is 255 by default; four
		// parts, e.g. "255-0-0-128", carry the alpha explicitly.
		byte[] bytes = parts.Select(byte.Parse).ToArray();
		switch (bytes.Length)
		{
			case 3:
				return new SKColor(bytes[0], bytes[1], bytes[2]);
			case 4:
				return new SKColor(bytes[0], bytes[1], bytes[2], bytes[3]);
			default:
				return defaultColor;
		}
	}

	/// <summary>
	/// Coordinates are rounded to whole numbers, so fractional bounds are not kept. A negative edge
	/// produces a double dash, e.g. "10--5-20-30", which SplitSignedParts reads back.
	/// </summary>
	public static string ToXmlString(this SKRect rect)
	{
		return $"{Round(rect.Left)}-{Round(rect.Top)}-{Round(rect.Right)}-{Round(rect.Bottom)}";
	}

	public static SKRect? CreateRectFromXmlString(string text)
	{
		try
		{
			// Any failure, such as null text or fewer than four parts, is caught, and the method
			// returns null rather than throwing.
			int[] bytes = SplitSignedParts(text).Select(ParseLegacyFloat).ToArray();
			SKRect rect = new SKRect(bytes[0], bytes[1], bytes[2], bytes[3]);
			return rect;
		}
		catch
		{
			return null;
		}
	}

	/// <summary>
	/// A null point is written as null, so a link with no curve point keeps no value.
	/// </summary>
	public static string? ToXmlString(this SKPoint? point)
	{
		if (point is {} v)
		{
			return $"{Round(v.X)}-{Round(v.Y)}";
		}

		return null;
	}

	public static SKPoint? CreatePointFromXmlString(string text)
	{
		if (string.IsNullOrWhiteSpace(text))
		{
			return null;
		}
		
		// This method has no catch, so a non-empty string with fewer than two parts throws on the
		// index. Parts that do not parse become 0 through ParseLegacyFloat.
		string[] bytes = SplitSignedParts(text);
		return new SKPoint(ParseLegacyFloat(bytes[0]), ParseLegacyFloat(bytes[1]));
	}

	/// <summary>
	/// Example: "10--5-20-30" splits into "10", "", "5", "20", "30" and is rejoined as "10", "-5",
	/// "20", "30". A leading minus, as in "-5-3", gives "-5", "3". A trailing empty part has
	/// nothing after it to join, so it is kept as "".
	/// </summary>
	private static string[] SplitSignedParts(string text)
	{
		// An empty part comes from a minus sign, so it joins the next part as a negative value.
		List<string> parts = new();
		string[] raw = text.Split('-');
		for (int i = 0; i < raw.Length; i++)
		{
			if (raw[i].Length == 0 && i + 1 < raw.Length)
			{
				parts.Add("-" + raw[++i]);
			}
			else
			{
				parts.Add(raw[i]);
			}
		}

		return parts.ToArray();
	}

	/// <summary>
	/// The switch picks the DTO class from the shape type, and Copy fills it. The casts choose the
	/// Copy overload that matches both the view model and the DTO level. The VizElement type is
	/// rejected, and an unknown type throws NotImplementedException.
	/// </summary>
	internal static ShapeBaseInfo CreateShapeInfo(this ExtendedShapeConfigurationViewModel info, IShape shape,
		ShapeType type)
	{
		ShapeBaseInfo shapeBaseInfo;
		switch (type)
		{
			case ShapeType.VizElement:
				// unsupported legacy type
				throw new InvalidOperationException("Obsolete, should not be used");
			case ShapeType.Unirect:
				shapeBaseInfo = new Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2.TextBoxShape();
				Copy(shape, info, (Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2.TextBoxShape)shapeBaseInfo);
				break;
			case ShapeType.AutoClip:
				shapeBaseInfo = new Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2.AutoClipShape();
				Copy(shape, info, (Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2.AutoClipShape)shapeBaseInfo);
				break;
			case ShapeType.ManualClip:
				shapeBaseInfo = new Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2.ManualClipShape();
				Copy(shape, (ManualClipShapeConfigurationViewModel)info, (Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2.ManualClipShape)shapeBaseInfo);
				break;
			case ShapeType.Shell:
				shapeBaseInfo = new Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2.ShellShape();
				Copy(shape, info, (Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2.ShellShape)shapeBaseInfo);
				break;
			case ShapeType.Link:
				shapeBaseInfo = new Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2.LinkShape();
				break;
			case ShapeType.ShotChart:
				shapeBaseInfo = new ShotChartShapeInfo();
				break;
			case ShapeType.Image:
				shapeBaseInfo = new ImageShapeInfo();
				break;
			default:
				throw new NotImplementedException($"Unknown shape tpe {type}");
		}

		return shapeBaseInfo;
	}

	/// <summary>
	/// Endpoints are stored as the string form of their shape ids.
	/// CreateLinkShapeConfigurationViewModel matches them the same way on load.
	/// </summary>
	internal static ShapeBaseInfo CreateShapeInfo(this LinkShapeConfigurationViewModel configuration, IShape linkShape)
	{
		var linkShapeInfo = new Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2.LinkShape()
		{
			FromShapeId = configuration.FromShape.Id.ToString(),
			ToShapeId = configuration.ToShape.Id.ToString(),
			CurvePoint = configuration.CurvePoint.ToXmlString(),
			LinkType = configuration.LinkType
		};
		CopyShapeBaseInfoData(linkShape, configuration, linkShapeInfo);
		return linkShapeInfo;
	}

	internal static ShapeBaseInfo CreateShapeInfo(this ShotChartShapeConfigurationViewModel configuration,
		IShape shotChartShape)
	{
		var shotChartShapeInfo = new ShotChartShapeInfo()
		{
			Court = configuration.ShotChartCourtType,
			ShowZones = configuration.ShowZones,
			CourtRotationQuarters = configuration.CourtRotationQuarters,
		};
		CopyShapeBaseInfoData(shotChartShape, configuration, shotChartShapeInfo);
		return shotChartShapeInfo;
	}

	/// <summary>
	/// Embedded image bytes are stored as Base64. Both alignments are written only when data is
	/// present, so a path-only image keeps the DTO's default alignment values.
	/// </summary>
	internal static ShapeBaseInfo CreateShapeInfo(this ImageShapeConfigurationViewModel configuration,
		IShape imageShape)
	{
		var imageShapeInfo = new ImageShapeInfo()
		{
			ImagePath = configuration.ImagePath
		};
		if (configuration.ImageData != null)
		{
			imageShapeInfo.ImageData = Convert.ToBase64String(configuration.ImageData);
			imageShapeInfo.ImageAlignment = configuration.ImageAlignment.ToString();
			imageShapeInfo.ImageVerticalAlignment = configuration.ImageVerticalAlignment.ToString();
		}

		CopyShapeBaseInfoData(imageShape, configuration, imageShapeInfo);
		return imageShapeInfo;
	}

	/// <summary>
	/// Copies the ManualClip-only exclusive link ids after delegating to the linkable level. The
	/// chain runs ManualClip to Extended to Actionable to the shared base data.
	/// </summary>
	private static void Copy(IShape shape, ManualClipShapeConfigurationViewModel src,
		Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2.ManualClipShape dest)
	{
		Copy(shape, (ExtendedShapeConfigurationViewModel)src, (Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2.LinkableShapeInfo)dest);
		dest.ExclusiveLinkIds = src.ExclusiveLinkIds;
	}

	private static void Copy(IShape shape, ExtendedShapeConfigurationViewModel src,
		Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2.LinkableShapeInfo dest)
	{
		// Fills text, style, image and tag data first, then the timing, hotkey and activation
		// links of linkable shapes.
		Copy(shape, (ActionableShapeConfigurationViewModel)src, (Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2.BorderedTextShapeInfo)dest);
		dest.LeadTime = src.LeadTime;
		dest.LagTime = src.LagTime;
		dest.ShowHotkey = src.ShowHotkey;
		dest.Hotkey = src.Hotkey.ToV1();
		dest.ActivationLinkIds = src.ActivationLinkIds;
		dest.DeactivationLinkIds = src.DeactivationLinkIds;
	}

	private static void Copy(IShape shape, ActionableShapeConfigurationViewModel src,
		Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2.BorderedTextShapeInfo dest)
	{
		dest.Text = src.Text;
		dest.AutoShrinkText = src.AutoShrinkText;
		dest.HorizontalAlignment = src.HorizontalAlignment.ToString();
		dest.VerticalAlignment = src.VerticalAlignment.ToString();
		dest.Color = src.Color.ToXmlString();
		dest.FamilyName = src.FamilyName;
		dest.Size = src.FontSize;
		dest.IsBold = src.IsBold;
		dest.IsItalic = src.IsItalic;
		dest.IsUnderline = src.IsUnderline;
		dest.ImagePath = src.ImagePath;
		dest.CustomTextApplied = src.CustomTextApplied;
		if (src.ImageData != null)
		{
			dest.ImageData = Convert.ToBase64String(src.ImageData);
			dest.ImageAlignment = src.ImageAlignment.ToString();
			dest.ImageVerticalAlignment = src.ImageVerticalAlignment.ToString();
		}
		// Each tag is saved under its OriginalId when one is set, otherwise under its own Id.
		// FillBasicProperties matches saved ids against OriginalId on load. A null tag list is
		// saved as an empty list.
		dest.Tags = src.Tags?.Select(x => new SerializedTagData() {EditableSubText = x.EditableSubTag, Id = x.OriginalId == null ? x.Id : x.OriginalId, CategoryId = x.Category.Id}).ToList() ?? new();
		dest.IsSustained = src.IsSustained;
		CopyShapeBaseInfoData(shape, src, dest);
	}

	/// <summary>
	/// Bottom of the Copy chain, shared by every shape kind. The id and bounds come from the live
	/// shape, while colors and border settings come from the configuration.
	/// </summary>
	private static void CopyShapeBaseInfoData(IShape shape, BorderedShapeConfigurationViewModel config,
		ShapeBaseInfo dest)
	{
		dest.Id = shape.Id.ToString();
		dest.Fill = config.Fill.ToXmlString();
		dest.FillStyle = config.FillStyle;
		dest.BorderThickness = config.BorderThickness;
		dest.Bounds = shape.Bounds.ToXmlString();
		dest.BorderColor = config.BorderColor.ToXmlString();
		dest.BorderColorTransparency = config.BorderColorTransparency;
	}

	/// <summary>
	/// Link, VizElement and unknown types return (null, null). Links are restored separately
	/// through CreateLinkShapeConfigurationViewModel, because their endpoints must already exist as
	/// shapes.
	/// </summary>
	internal static (BorderedShapeConfigurationViewModel? Cfg, SKRect? Rect) CreateShapeConfigurationViewModel(
		this ShapeBaseInfo info, IEnumerable<TagHierarchyViewModel> tagHierarchy)
	{
		switch (info.ShapeType)
		{
			case ShapeType.Unirect:
			case ShapeType.AutoClip:
			case ShapeType.Shell:
				{
					var extended = CreateExtendedShapeConfigurationViewModel((LinkableShapeInfo)info, tagHierarchy);
					return (extended.Cfg, extended.Rect);
				}

			case ShapeType.ShotChart:
				{
					var shotChart = CreateShotChartShapeConfigurationViewModel((ShotChartShapeInfo)info);
					return (shotChart.Cfg, shotChart.Rect);
				}

			case ShapeType.ManualClip:
				{
					var manualClip = CreateManualClipShapeConfigurationViewModel((Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2.ManualClipShape)info, tagHierarchy);
					return (manualClip.Cfg, manualClip.Rect);
				}

			case ShapeType.Image:
				{
					var image = CreateImageShapeConfigurationViewModel((ImageShapeInfo)info);
					return (image.Cfg, image.Rect);
				}
			default:
				return (null, null);
		}
	}

	public static LinkShapeConfigurationViewModel? CreateLinkShapeConfigurationViewModel(
		this Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2.LinkShape linkShapeDto,
		IEnumerable<IShape> allAvailableshapes)
	{
		// Only shapes that implement ILinkableShape can be endpoints. Ids are compared as strings,
		// matching what CreateShapeInfo wrote.
		var linkableShapes = allAvailableshapes.OfType<ILinkableShape>().ToList();
		var fromShape = linkableShapes.FirstOrDefault(k => k.Id.ToString() == linkShapeDto.FromShapeId);
		var toShape = linkableShapes.FirstOrDefault(k => k.Id.ToString() == linkShapeDto.ToShapeId);
		// If either endpoint is missing, the link is dropped and null is returned, so callers must
		// skip null results.
		if (fromShape == null || toShape == null) return null;
		
		var viewModel = new LinkShapeConfigurationViewModel(fromShape, toShape);
		viewModel.CurvePoint = CreatePointFromXmlString(linkShapeDto.CurvePoint);
		viewModel.LinkType = linkShapeDto.LinkType;
		FillConfigurationWithShapeBaseInfoData(linkShapeDto, viewModel);
		return viewModel;
	}

	private static (ManualClipShapeConfigurationViewModel Cfg, SKRect? Rect)
		CreateManualClipShapeConfigurationViewModel(this Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2.ManualClipShape info,
			IEnumerable<TagHierarchyViewModel> tagHierarchy)
	{
		var cfg = new ManualClipShapeConfigurationViewModel();
		FillBasicProperties(info, cfg, tagHierarchy);
		FillExtendedProperties(info, cfg);
		cfg.ExclusiveLinkIds = info.ExclusiveLinkIds;
		// A malformed bounds string gives null bounds, and the configuration is still returned.
		SKRect? bounds = CreateRectFromXmlString(info.Bounds);
		return (cfg, bounds);
	}

	private static (ExtendedShapeConfigurationViewModel Cfg, SKRect? Rect) CreateExtendedShapeConfigurationViewModel(
		this Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2.LinkableShapeInfo info, IEnumerable<TagHierarchyViewModel> tagHierarchy)
	{
		var cfg = new ExtendedShapeConfigurationViewModel();
		FillBasicProperties(info, cfg, tagHierarchy);
		FillExtendedProperties(info, cfg);
		SKRect? bounds = CreateRectFromXmlString(info.Bounds);
		return (cfg, bounds);
	}

	private static void FillExtendedProperties(Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2.LinkableShapeInfo info,
		ExtendedShapeConfigurationViewModel vm)
	{
		vm.LeadTime = info.LeadTime;
		vm.LagTime = info.LagTime;
		vm.ShowHotkey = info.ShowHotkey;
		vm.DeactivationLinkIds = info.DeactivationLinkIds;
		vm.ActivationLinkIds = info.ActivationLinkIds;
		// A missing hotkey leaves the view model's own default in place instead of clearing it.
		if (info.Hotkey != null)
		{
			vm.Hotkey = info.Hotkey.ToHotKey();
		}
	}

	private static (ShotChartShapeConfigurationViewModel Cfg, SKRect? Rect) CreateShotChartShapeConfigurationViewModel(
		this ShotChartShapeInfo info)
	{
		var cfg = new ShotChartShapeConfigurationViewModel();
		cfg.ShotChartCourtType = info.Court;
		cfg.ShowZones = info.ShowZones;
		cfg.CourtRotationQuarters = info.CourtRotationQuarters;
		FillConfigurationWithShapeBaseInfoData(info, cfg);
		SKRect? bounds = CreateRectFromXmlString(info.Bounds);
		return (cfg, bounds);
	}

	/// <summary>
	/// Restores text, style, image and tag settings, and then the shared base data. Tags must be
	/// set before CustomTextApplied is computed, because the backward-compatible check compares the
	/// text with the name derived from those tags.
	/// </summary>
	private static void FillBasicProperties(Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2.BorderedTextShapeInfo info,
		ActionableShapeConfigurationViewModel vm, IEnumerable<TagHierarchyViewModel> tagHierarchy)
	{
		// Missing or invalid text color falls back to white.
		vm.Color = CreateColorFromXmlString(info.Color, SKColors.White);
		vm.FamilyName = info.FamilyName;
		vm.FontSize = info.Size;
		vm.IsBold = info.IsBold;
		vm.IsItalic = info.IsItalic;
		vm.IsUnderline = info.IsUnderline;
		FillImageProperties(info, vm);
		if (Enum.TryParse<SKTextAlign>(info.HorizontalAlignment, out var hAlign))
		{
			vm.HorizontalAlignment = hAlign;
		}

		if (Enum.TryParse<VerticalAlignment>(info.VerticalAlignment, out var vAlign))
		{
			vm.VerticalAlignment = vAlign;
		}

		vm.AutoShrinkText = info.AutoShrinkText;
		vm.IsSustained = info.IsSustained;
		// Each saved tag is matched to a category in the current hierarchy. A visible match is
		// reselected; a hidden category or hidden tag is moved to the "Other" category. Saved tags
		// that match nothing and have no editable sub-text are dropped.
		if (info.Tags != null)
		{
			List<TagDefinitionViewModel> tagDefinitionViewModels = new();
			foreach (var tag in info.Tags)
			{
				var category = tagHierarchy.FirstOrDefault(category => category.Id == tag.CategoryId);
				bool isOutOfTemplate = false;
				TagDefinitionViewModel? assignedTag = null;
				if (category != null)
				{
					// Saved tag ids are stored ids, so they are compared with OriginalId rather
					// than the live Id.
					assignedTag = category.AllTags?.FirstOrDefault(t => t.OriginalId == tag.Id);

					// The tag check is true only when the tag exists and is hidden. A null
					// assignedTag in a visible category goes on to the editable branch.
					if (!category.Model.IsVisible || assignedTag?.Model.IsVisible == false)
					{
						isOutOfTemplate = true;
					}
					else
					{
						if (assignedTag != null)
						{
							// select all the correlated tags too
							assignedTag.SetIsSelectedDirectly(true);
							// Child tags whose ids also appear among the saved tags are selected
							// as well, so a saved tag group comes back fully selected.
							var correlatedTags = assignedTag.Tags.Where(corrTag => info.Tags.Any(serializedTag => serializedTag.Id == corrTag.Id));
							foreach (var correlatedTag in correlatedTags)
							{
								correlatedTag.SetIsSelectedDirectly(true);
							}
							tagDefinitionViewModels.Add(new TagDefinitionViewModel(assignedTag) {EditableSubTag = tag.EditableSubText?.TrimEnd()});
						}
						else if (category.IsEditable)
						{
							// A free-text entry in an editable category with no matching
							// predefined tag is rebuilt from the category's name and id plus the
							// saved sub-text.
							tagDefinitionViewModels.Add(new TagDefinitionViewModel(new TagDefinition(category.Name, category.Id){EditableSubTag = tag.EditableSubText}, category));
						}

						continue;
					}
				}

				// Reached when no category matched, or when the category or tag is hidden. An
				// unmatched tag survives only if it carries sub-text.
				if (isOutOfTemplate || !string.IsNullOrWhiteSpace(tag.EditableSubText))
				{
					// Falls back to TagHierarchyViewModel.Dummy when the hierarchy has no category
					// named by OtherKey.
					var category1 = tagHierarchy.FirstOrDefault(category => category.Name == TaggingCanvasHierarchyUpdater.OtherKey) ?? TagHierarchyViewModel.Dummy;
					var subText = tag.EditableSubText;
					// A hidden tag without sub-text keeps its former name as the sub-text, so the
					// label is not lost when it moves to "Other".
					if (isOutOfTemplate && subText == null)
					{
						subText = assignedTag?.Name;
					}
					tagDefinitionViewModels.Add(new TagDefinitionViewModel(new TagDefinition(category1.Name, category1.Id){EditableSubTag = subText}, category1));
				}
			}
			vm.Tags = tagDefinitionViewModels;
		}
		else
		{
			// A null tag list becomes an empty sequence, so later code that reads tags never sees
			// null.
			vm.Tags = Enumerable.Empty<TagDefinitionViewModel>();
		}
		// Must run after vm.Tags is assigned and before vm.Text, because it reads the tag-based
		// display name.
		vm.CustomTextApplied = GetCustomTextAppliedBackwardCompatible(info, vm);
		vm.Text = info.Text;
		FillConfigurationWithShapeBaseInfoData(info, vm);
	}

	private static (ImageShapeConfigurationViewModel Cfg, SKRect? Rect) CreateImageShapeConfigurationViewModel(
		this ImageShapeInfo info)
	{
		var cfg = new ImageShapeConfigurationViewModel();
		FillImageProperties(info, cfg);
		cfg.ImagePath = info.ImagePath;
		cfg.ImageData = ResolveSerializedImageData(info);
		if (Enum.TryParse<Alignment>(info.ImageAlignment, out var hAlign))
		{
			cfg.ImageAlignment = hAlign;
		}

		if (Enum.TryParse<VerticalAlignment>(info.ImageVerticalAlignment, out var vAlign))
		{
			cfg.ImageVerticalAlignment = vAlign;
		}
		FillConfigurationWithShapeBaseInfoData(info, cfg);
		SKRect? bounds = CreateRectFromXmlString(info.Bounds);
		return (cfg, bounds);
	}

	/// <summary>
	/// Shared by shape and image configurations. Alignment strings that do not parse as enum names
	/// leave the configuration's existing values.
	/// </summary>
	private static void FillImageProperties(IImageInfo info, IShapeImageBackgroundConfiguration config)
	{
		config.ImagePath = info.ImagePath;
		config.ImageData = ResolveSerializedImageData(info);
		if (Enum.TryParse<Alignment>(info.ImageAlignment, out var hAlign))
		{
			config.ImageAlignment = hAlign;
		}

		if (Enum.TryParse<VerticalAlignment>(info.ImageVerticalAlignment, out var vAlign))
		{
			config.ImageVerticalAlignment = vAlign;
		}
	}

	/// <summary>
	/// Embedded Base64 data wins over the path. A path is read from disk only if the file exists,
	/// and otherwise the result is null. Invalid Base64 makes Convert.FromBase64String throw.
	/// </summary>
	private static byte[]? ResolveSerializedImageData(IImageInfo info)
	{
		if (!string.IsNullOrEmpty(info.ImageData))
		{
			return Convert.FromBase64String(info.ImageData);
		}
		if (!string.IsNullOrEmpty(info.ImagePath))
		{
			if (File.Exists(info.ImagePath))
			{
				return File.ReadAllBytes(info.ImagePath);
			}
		}
		return null;
	}

	/// <summary>
	/// Files without the flag treat text as custom when the saved text differs from the display
	/// name derived from the restored tags. When the flag is present, its stored value is used as
	/// is.
	/// </summary>
	private static bool GetCustomTextAppliedBackwardCompatible(Pelberia.Client.Controls.Tagging.ViewModels.Persistence.V2.BorderedTextShapeInfo info,
		ActionableShapeConfigurationViewModel vm)
	{
		if (info.CustomTextApplied == null)
			return info.Text != vm.GetDisplayNameFromTagsOrDefault();

		return info.CustomTextApplied.Value;
	}

	/// <summary>
	/// Missing or invalid colors fall back to black fill and gray border.
	/// </summary>
	private static void FillConfigurationWithShapeBaseInfoData(ShapeBaseInfo fromDtoShape,
		BorderedShapeConfigurationViewModel toConfig)
	{
		toConfig.Fill = CreateColorFromXmlString(fromDtoShape.Fill, SKColors.Black);
		toConfig.FillStyle = fromDtoShape.FillStyle;
		toConfig.BorderThickness = fromDtoShape.BorderThickness;
		toConfig.BorderColor = CreateColorFromXmlString(fromDtoShape.BorderColor, SKColors.Gray);
		toConfig.BorderColorTransparency = fromDtoShape.BorderColorTransparency;
	}

	/// <summary>
	/// Legacy V1 path: only the basic text and style properties are filled, with no timing or
	/// hotkey.
	/// </summary>
	internal static (ActionableShapeConfigurationViewModel Cfg, SKRect? Rect) CreateBorderedTextShapeConfigurationViewModel(
		this VizElement info, float? x, float? y)
	{
		SKRect bounds = info.GetBounds(x, y);
		var cfg = new ActionableShapeConfigurationViewModel();
		info.FillBasicProperties(cfg);
		return (cfg, bounds);
	}

	internal static (ManualClipShapeConfigurationViewModel Cfg, SKRect? Rect) CreateManualClipShapeConfigurationViewModel(
		this VizElement info, float? x, float? y)
	{
		var cfg = new ManualClipShapeConfigurationViewModel();
		info.FillBasicProperties(cfg);
		info.FillExtendedProperties(cfg);
		var bounds = info.GetBounds(x, y);
		return (cfg, bounds);
	}

	internal static (ExtendedShapeConfigurationViewModel Cfg, SKRect? Rect) CreateExtendedShapeConfigurationViewModel(
		this VizElement info, float? x, float? y)
	{
		SKRect bounds = info.GetBounds(x, y);
		var cfg = new ExtendedShapeConfigurationViewModel();
		info.FillBasicProperties(cfg);
		info.FillExtendedProperties(cfg);
		return (cfg, bounds);
	}

	/// <summary>
	/// Lag and lead times are copied only when their enabled flags are set, so disabled values
	/// leave the view model's defaults. Missing shortcut keys give HotKey.None.
	/// </summary>
	private static void FillExtendedProperties(this VizElement info, ExtendedShapeConfigurationViewModel vm)
	{
		if (info.LagTimeEnabled)
		{
			vm.LagTime = info.LagTimeSeconds;
		}

		if (info.LeadTimeEnabled)
		{
			vm.LeadTime = info.LeadTimeSeconds;
		}
		var keys = info.Shortcuts?.UniShortcut?.Keys;
		vm.Hotkey = keys != null ? HotKeyMap.ToHotKey(keys) : HotKey.None;
	}

	/// <summary>
	/// Optional x and y shift the element's stored position; width and height are then added to
	/// give the right and bottom edges.
	/// </summary>
	private static SKRect GetBounds(this VizElement info, float? x, float? y)
	{
		float left = info.X;
		if (x.HasValue)
		{
			left += (ushort)x.Value;
		}

		float top = info.Y;
		if (y.HasValue)
		{
			top += (byte)y.Value;
		}

		SKRect bounds = new(left, top, left + info.Width, top + info.Height);
		return bounds;
	}

	private static void FillBasicProperties(this VizElement info, ActionableShapeConfigurationViewModel vm)
	{
		// The V1 parser always returns alpha 255, so the tint here depends only on each color
		// channel.
		SKColor color = TintColor(CreateColorFromXmlStringV1(info.BackColor));
		vm.Fill = color;
		vm.FamilyName = "Arial";
		vm.Color = CreateColorFromXmlStringV1(info.ForeColor);
		// The legacy stroke size is widened by one to become the border thickness.
		vm.BorderThickness = Convert.ToUInt16(info.StrokeSize + 1);
		vm.FontSize = info.FontSize;
		vm.BorderColor = CreateColorFromXmlStringV1(info.StrokeColor);
		vm.HorizontalAlignment = SKTextAlign.Center;
		vm.VerticalAlignment = VerticalAlignment.Center;
		vm.Text = info.Title;
		vm.ImageAlignment = Alignment.Center;
		if (Enum.TryParse<SKTextAlign>(info.TextHorizontalAlignment, out var hAlign))
		{
			vm.HorizontalAlignment = hAlign;
		}

		if (Enum.TryParse<VerticalAlignment>(info.TextVerticalAlignment, out var vAlign))
		{
			vm.VerticalAlignment = vAlign;
		}
	}

	/// <summary>
	/// Maps each channel into the range 230 to 255, giving a light pastel version of the legacy
	/// background and an opaque result.
	/// </summary>
	private static SKColor TintColor(SKColor backColorOriginal)
	{
		byte r = TintColorComponent(backColorOriginal.Red, backColorOriginal.Alpha);
		byte g = TintColorComponent(backColorOriginal.Green, backColorOriginal.Alpha);
		byte b = TintColorComponent(backColorOriginal.Blue, backColorOriginal.Alpha);
		return new SKColor(r, g, b);
	}

	private static byte TintColorComponent(byte component, byte alpha)
	{
		// Example: a component of 128 with alpha 255 gives 230 + 0.502 × 1 × 25 ≈ 242.55, which
		// Convert.ToByte rounds to 243. A component of 0 gives 230, and 255 gives 255.
		return Convert.ToByte(230f + component / 255f * (alpha / 255f) * 25f);
	}

	/// <summary>
	/// AwayFromZero makes 2.5 become 3 and -2.5 become -3, where the default rounding would give 2
	/// and -2.
	/// </summary>
	private static int Round(float f)
	{
		return (int)Math.Round(f, MidpointRounding.AwayFromZero);
	}

	/// <summary>
	/// Accepts integers first, then decimals in the current culture, then decimals in the invariant
	/// culture; anything else, including "", becomes 0.
	/// </summary>
	private static int ParseLegacyFloat(string s)
	{
		if (int.TryParse(s, out int intResult))
		{
			return intResult;
		}

		// Example: in a culture that uses a comma as the decimal mark, "12.6" fails here because
		// thousands separators are not allowed, then parses in the invariant culture and rounds to
		// 13.
		if (float.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out float floatResult))
		{
			return Round(floatResult);
		}

		// try with invariant culture (to parse '.' in strings)
		if (float.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out floatResult))
		{
			return Round(floatResult);
		}

		return 0;
	}
}
