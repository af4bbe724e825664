/*
 * Adds no behaviour: the empty class body exposes the inherited ClickOperationsProvider under the
 * ITaggingClickOperationsProvider interface.
 */
using Pelberia.Client.Skia.Operations;
using Pelberia.Client.Skia.Shapes.Abstraction.ShotChart;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Shapes.ViewModels;
using SkiaSharp;

namespace Pelberia.Client.Controls.Tagging.ViewModels;

public class TaggingClickOperationsProvider : ClickOperationsProvider, ITaggingClickOperationsProvider;
