/*
 * Builds tagging shapes and their configuration view models from a ShapeType. Create takes the
 * configuration it is given, or the type's defaults from GetDefaultConfiguration, picks the shape
 * class for the type, then runs SetupNewShape on the result. CreateConfiguration builds per-type
 * defaults from the GetDefault* colour and thickness helpers, so those helpers decide the starting
 * look of every new shape. CopyConfiguration uses CreateConfiguration as its base when settings
 * move to another type. Clone makes a new shape with a fresh Guid and a configuration built from
 * the source shape's configuration.
 */
using Pelberia.Client.Controls.ShotChart;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes;
using Pelberia.Client.Skia.Shapes.Interfaces;
using SkiaSharp;
using System;
using System.Linq;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.History;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Shapes.Abstraction.Link;

namespace Pelberia.Client.Controls.Tagging.ViewModels
{
    public class ShapeFactory : ITaggingShapeFactory
    {
        /// <summary>
        /// Default auto-clip lead and lag times, applied only to Action and AutoClip configurations; units are
        /// whatever LeadTime and LagTime use.
        /// </summary>
        public const ushort AutoClipDefaultLeadTime = 10;
        public const ushort AutoClipDefaultLagTime = 2;

        /// <summary>
        /// Every shape except LinkShape receives the bounds. The configuration is cast with as, so
        /// one that does not implement the interface the chosen shape needs reaches its constructor
        /// as null.
        /// </summary>
        public IResizableShape Create( ShapeType type, Guid shapeId, IShapeConfiguration? shapeConfiguration = null, SKRect? bounds = null )
        {
            // With no configuration given, an Action shape, for example, starts with lead time 10
            // and lag time 2 from CreateConfiguration.
            var configuration = shapeConfiguration ?? GetDefaultConfiguration( type );
            IResizableShape shape;

            switch ( type )
            {
                // When no configuration is given, LegacyText has already thrown inside
                // GetDefaultConfiguration (in GetDefaultFillColor), before this switch is reached.
                case ShapeType.LegacyText:
                    throw new InvalidOperationException( "Obsolete, should not be used" );
                // These five types all share ButtonShape; the type is passed along and later read
                // back as ShapeType by Clone.
                case ShapeType.ActionMaster:
                case ShapeType.Action:
                case ShapeType.AutoClip:
                case ShapeType.Label:
                case ShapeType.ManualClip:
                    shape = new ButtonShape( configuration as IExtendedShapeConfiguration, shapeId, type, bounds );
                    break;
                case ShapeType.Shell:
                    shape = new ShellShape( configuration as IExtendedShapeConfiguration, shapeId, bounds );
                    break;
                case ShapeType.ShapeLink:
                    shape = new LinkShape<ILinkShapeConfiguration>( configuration as ILinkShapeConfiguration, shapeId );
                    break;
                case ShapeType.ShotChart:
                    shape = new ShotChartShape( configuration as IShotChartShapeConfiguration, shapeId, bounds );
                    break;
                case ShapeType.Image:
                    shape = new ImageShape( configuration as IImageShapeConfiguration, shapeId, bounds );
                    break;
                default:
                    throw new NotSupportedException();
            }

            // Runs after the switch, so every shape built here, whatever its type, goes through
            // the same post-construction setup.
            SetupNewShape( type, shape );
            
            return shape;
        }

        /// <summary>
        /// Checks run in order: link, shot chart, image; anything else that is not a ButtonShape
        /// becomes a ShellShape, and buttons split on ManualClip. Each result gets a new Guid and a
        /// configuration built from the source's. No bounds are passed and SetupNewShape is not
        /// called, and only the link branch copies IsVisible.
        /// </summary>
        public IResizableShape Clone( IShape other )
        {
            if ( other is ILinkShape )
            {
                var cloned = new LinkShape<LinkShapeConfigurationViewModel>( new LinkShapeConfigurationViewModel(other.Configuration as LinkShapeConfigurationViewModel), Guid.NewGuid() );
                cloned.IsVisible = other.IsVisible;
                return cloned;
            }

            if ( other is ShotChartShape shotChartShape )
            {
                return new ShotChartShape( new ShotChartShapeConfigurationViewModel(shotChartShape.Configuration ), Guid.NewGuid()  );
            }

            if ( other is ImageShape imageShape )
            {
                return new ImageShape( new ImageShapeConfigurationViewModel(imageShape.Configuration), Guid.NewGuid()  );
            }

            // Every remaining shape that is not a button, such as a Shell, is cloned as a
            // ShellShape.
            if ( other is not ButtonShape buttonShape )
            {
                return new ShellShape( new ExtendedShapeConfigurationViewModel(other.Configuration as ExtendedShapeConfigurationViewModel), Guid.NewGuid()  );
            }

            // ManualClip copies go through their own configuration class; every other button type
            // is built through ExtendedShapeConfigurationViewModel with its original ShapeType
            // kept.
            if ( buttonShape.ShapeType == ShapeType.ManualClip )
            {
                return new ButtonShape( new ManualClipShapeConfigurationViewModel(buttonShape.Configuration as ManualClipShapeConfigurationViewModel), Guid.NewGuid(), ShapeType.ManualClip );
            }

            return new ButtonShape( new ExtendedShapeConfigurationViewModel(buttonShape.Configuration as ExtendedShapeConfigurationViewModel), Guid.NewGuid(), buttonShape.ShapeType );
        }

        public IShapeConfiguration GetDefaultConfiguration( ShapeType type )
        {
            var configuration = CreateConfiguration( type );
            return configuration;
        }

        /// <summary>
        /// ShotChart and Image return early with their own configuration classes. Every other type
        /// starts from one ManualClip configuration filled in by the default helpers. The switch
        /// then adjusts it and, except for ManualClip and ShapeLink, passes it to a new
        /// ExtendedShapeConfigurationViewModel. Because GetDefaultFillColor runs while that base is
        /// built, LegacyText throws there before the switch.
        /// </summary>
        public IShapeConfiguration CreateConfiguration( ShapeType type )
        {
            if ( type == ShapeType.ShotChart )
            {
                // Shot charts start fully transparent with no border, which matches the outline
                // handling in SetupNewShape.
                return new ShotChartShapeConfigurationViewModel()
                {
                    BorderThickness = 0,
                    Fill = SKColors.Transparent,
                    BorderColor = SKColors.Transparent
                };
            }

            if ( type == ShapeType.Image )
            {
                return new ImageShapeConfigurationViewModel()
                {
                    BorderThickness = GetDefaultBorderThickness( type ),
                    Fill = GetDefaultFillColor( type ),
                    BorderColor = GetDefaultBorderColor( type )
                };
            }

            // Shared base: centred text and image, auto-shrinking text, font size 12, the first
            // available font, and no exclusive links.
            var configuration = new ManualClipShapeConfigurationViewModel
            {
                BorderThickness = GetDefaultBorderThickness( type ),
                HorizontalAlignment = SKTextAlign.Center,
                VerticalAlignment = VerticalAlignment.Center,
                AutoShrinkText = true,
                ImageAlignment = Alignment.Center,
                ImageVerticalAlignment = VerticalAlignment.Center,
                FamilyName = VariantsViewModel.TextFontsAvailable.First(),
                FontSize = 12,
                Fill = GetDefaultFillColor( type ),
                BorderColor = GetDefaultBorderColor( type ),
                Color = GetDefaultTextColor( type ),
                ExclusiveLinkIds = null
            };

            switch ( type )
            {
                case ShapeType.LegacyText:
                    throw new InvalidOperationException( "Obsolete, should not be used" );
                case ShapeType.ManualClip:
                    return configuration;
                // Worked case for Action: border 0, fill from its fixed hex colour, white text,
                // lead 10, lag 2, then it jumps to ActionMaster to be wrapped. AutoClip takes the
                // same path but gets Black fill from GetDefaultFillColor's default branch.
                case ShapeType.Action:
                case ShapeType.AutoClip:
                    configuration.LagTime = AutoClipDefaultLagTime;
                    configuration.LeadTime = AutoClipDefaultLeadTime;
                    goto case ShapeType.ActionMaster;
                // Shell already has border 2, transparent fill and a fixed grey-hex border from
                // the helpers. Here the text moves to top-left before it is wrapped like
                // ActionMaster.
                case ShapeType.Shell:
                    configuration.BorderThickness = 2;
                    configuration.HorizontalAlignment = SKTextAlign.Left;
                    configuration.VerticalAlignment = VerticalAlignment.Top;
                    configuration.FamilyName = VariantsViewModel.TextFontsAvailable.First();
                    configuration.ImageAlignment = Alignment.Center;
                    goto case ShapeType.ActionMaster;
                // The prepared base configuration is dropped; links get a fresh configuration of
                // their own.
                case ShapeType.ShapeLink:
                    return new LinkShapeConfigurationViewModel();
                case ShapeType.ActionMaster:
                case ShapeType.Label:
                    return new ExtendedShapeConfigurationViewModel( configuration );
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Starts from the target type's defaults and overwrites text, appearance, hotkey, command
        /// and link settings from the source. Any field not copied keeps the target's default.
        /// </summary>
        public IShapeConfiguration CopyConfiguration( ShapeType sourceType, IExtendedShapeConfiguration sourceConfiguration, ShapeType targetType )
        {
            // Only targets whose default configuration is an ExtendedShapeConfigurationViewModel
            // can receive a copy; LegacyText and unknown types throw earlier, inside
            // CreateConfiguration.
            if ( CreateConfiguration( targetType ) is not ExtendedShapeConfigurationViewModel targetConfiguration )
            {
                throw new InvalidOperationException();
            }

            if ( sourceConfiguration is IShapeTextCustomText customTextSourceConfiguration )
            {
                targetConfiguration.CustomTextApplied = customTextSourceConfiguration.CustomTextApplied;
            }

            targetConfiguration.Text = sourceConfiguration.Text;
            targetConfiguration.Color = sourceConfiguration.Color;
            targetConfiguration.Fill = sourceConfiguration.Fill;
            targetConfiguration.FillStyle = sourceConfiguration.FillStyle;
            targetConfiguration.BorderColor = sourceConfiguration.BorderColor;
            targetConfiguration.FontSize = sourceConfiguration.FontSize;
            targetConfiguration.BorderThickness = sourceConfiguration.BorderThickness;
            targetConfiguration.FamilyName = sourceConfiguration.FamilyName;
            targetConfiguration.Hotkey = sourceConfiguration.Hotkey;
            targetConfiguration.IsUnderline = sourceConfiguration.IsUnderline;
            targetConfiguration.IsItalic = sourceConfiguration.IsItalic;
            targetConfiguration.HorizontalAlignment = sourceConfiguration.HorizontalAlignment;
            targetConfiguration.VerticalAlignment = sourceConfiguration.VerticalAlignment;
            targetConfiguration.AutoShrinkText = sourceConfiguration.AutoShrinkText;
            targetConfiguration.IsBold = sourceConfiguration.IsBold;
            targetConfiguration.ShowHotkey = sourceConfiguration.ShowHotkey;
            targetConfiguration.ImageAlignment = sourceConfiguration.ImageAlignment;
            targetConfiguration.ImageVerticalAlignment = sourceConfiguration.ImageVerticalAlignment;
            targetConfiguration.ImagePath = sourceConfiguration.ImagePath;
            targetConfiguration.ElementActionCommand = sourceConfiguration.ElementActionCommand;
            targetConfiguration.EnforceLabelBehavior = sourceConfiguration.EnforceLabelBehavior;
            targetConfiguration.IsSustained = sourceConfiguration.IsSustained;
            targetConfiguration.HotkeyValidator = sourceConfiguration.HotkeyValidator;

            // A source that lacks these link interfaces sets the target's link ids and commands to
            // null instead of leaving the defaults.
            targetConfiguration.ActivationLinkIds = (sourceConfiguration as IActivationLinkableShapeConfiguration)?.ActivationLinkIds;
            targetConfiguration.DeactivationLinkIds = (sourceConfiguration as IDeactivationSourceLinkableShapeConfiguration)?.DeactivationLinkIds;
            targetConfiguration.ActivationLinkActionCommand = (sourceConfiguration as IActivationLinkableShapeConfiguration)?.ActivationLinkActionCommand;
            targetConfiguration.DeactivationLinkActionCommand = (sourceConfiguration as IDeactivationSourceLinkableShapeConfiguration)?.DeactivationLinkActionCommand;

            // Timing is copied only within the same type. For example, ManualClip turned into
            // Action keeps Action's defaults of lead 10 and lag 2 rather than the source's values.
            if ( sourceType == targetType )
            {
                targetConfiguration.LagTime = sourceConfiguration.LagTime;
                targetConfiguration.LeadTime = sourceConfiguration.LeadTime;
            }

            // The exclusive-link command is copied only when both sides implement the
            // exclusive-link interface.
            if ( targetConfiguration is IExclusiveLinkableShapeConfiguration targetExclusive && sourceConfiguration is IExclusiveLinkableShapeConfiguration sourceExclusive )
            {
                targetExclusive.ExclusiveLinkActionCommand = sourceExclusive.ExclusiveLinkActionCommand;
            }

            if ( sourceConfiguration is ExtendedShapeConfigurationViewModel configuration )
            {
                // Each tag becomes a new TagDefinitionViewModel in a new list, so the copy does
                // not share the source's list; null tags stay null.
                targetConfiguration.Tags = configuration.Tags?.Select( x => new TagDefinitionViewModel( x ) ).ToList();
            }

            return targetConfiguration;
        }

        /// <summary>
        /// ActionMaster, ManualClip and Action get fixed hex colours, parsed on each call. Shell is
        /// transparent. Every other type, including AutoClip, Label and Image, falls to Black.
        /// </summary>
        public SKColor GetDefaultFillColor( ShapeType type )
        {
            switch ( type )
            {
                case ShapeType.LegacyText:
                    throw new InvalidOperationException( "Obsolete, should not be used" );
                case ShapeType.ActionMaster:
                    return SKColor.Parse( "#7B6EB8" );
                case ShapeType.ManualClip:
                    return SKColor.Parse( "#15499E" );
                case ShapeType.Action:
                    return SKColor.Parse( "#1E5F30" );
                case ShapeType.Shell:
                    return SKColors.Transparent;
                default:
                    return SKColors.Black;
            }
        }

        /// <summary>
        /// Only Shell gets a fixed hex border colour; every other type gets Black.
        /// </summary>
        public SKColor GetDefaultBorderColor( ShapeType type )
        {
            if ( type == ShapeType.Shell )
            {
                return SKColor.Parse( "#7F7F7F" );
            }
            else
            {
                return SKColors.Black;
            }
        }

        public SKColor GetDefaultTextColor( ShapeType type )
        {
            if ( type == ShapeType.ActionMaster )
            {
                //only action master has black text
                return SKColors.Black;
            }

            return SKColors.White;
        }

        public IMultiLevelHistory? History { get; set; }
        /// <summary>
        /// Shell gets a border of 2, every other type 0. The cast is needed because the conditional
        /// yields an int.
        /// </summary>
        public ushort GetDefaultBorderThickness( ShapeType type ) => (ushort)( type == ShapeType.Shell ? 2 : 0 );

        /// <summary>
        /// Virtual so that derived factories can add setup. Only Create calls it, so cloned shapes
        /// skip it.
        /// </summary>
        protected virtual void SetupNewShape( ShapeType type, IResizableShape shape )
        {
            shape.IsVisible = true;
            var shot = type == ShapeType.ShotChart;
            if ( shot )
            {
                // Shot charts default to transparent fill and border, so the substitute outline
                // that would otherwise mark a transparent shape is turned off.
                shape.ShowOutlineSubstituteWhenTransparent = false;
            }
        }
    }
}
