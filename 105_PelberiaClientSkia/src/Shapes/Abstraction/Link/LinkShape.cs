using System;
using System.Reactive.Disposables;
using ReactiveUI;
using SkiaSharp;
using Pelberia.Client.Skia.Shapes.Abstraction.Line;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Skia.Shapes.Abstraction.Link;

/// <summary>
/// The line drawn for a link: from the centre of the shape it starts at to the centre of the shape
/// it points at, or to the pointer while the link is being drawn. It follows both shapes as they
/// move, and it registers itself in their Links.
/// </summary>
public class LinkShape<TConfiguration> : LineShape<TConfiguration>, ILinkShape
    where TConfiguration : class, ILinkShapeConfiguration
{
    private readonly SerialDisposable _endsSubscription = new();
    private SKPoint? _destinationPointOnCreation;
    private bool _isSelectable = true;

    public LinkShape(TConfiguration config, Guid id)
        : base(config, id)
    {
        // A changed end (e.g. the target set when the drawing ends) is followed at once.
        config.WhenAnyValue(c => c.FromShape, c => c.ToShape)
              .Subscribe(_ => Resubscribe());
    }

    public ILinkableShape FromShape => Configuration.FromShape;

    public ILinkableShape ToShape => Configuration.ToShape;

    public SKPoint? DestinationPointOnCreation
    {
        get => _destinationPointOnCreation;
        set
        {
            _destinationPointOnCreation = value;
            UpdateBoundsFromEnds();
        }
    }

    public override bool IsSelectable => _isSelectable;

    bool ILinkShape.IsSelectable
    {
        get => _isSelectable;
        set => _isSelectable = value;
    }

    public override bool IsAlignableToGrid => false;

    public void Resubscribe()
    {
        var subscriptions = new CompositeDisposable();
        foreach (var end in new[] { FromShape, ToShape })
        {
            if (end == null)
            {
                continue;
            }

            if (!end.Links.Contains(this))
            {
                end.Links.Add(this);
            }

            end.WhenAnyValue(s => s.Bounds)
               .Subscribe(_ => UpdateBoundsFromEnds())
               .DisposeWith(subscriptions);
        }

        _endsSubscription.Disposable = subscriptions;
        UpdateBoundsFromEnds();
    }

    private void UpdateBoundsFromEnds()
    {
        if (FromShape == null)
        {
            return;
        }

        var start = Center(FromShape.Bounds);
        var end = ToShape != null ? Center(ToShape.Bounds) : DestinationPointOnCreation ?? start;
        // Not normalized: the start stays at Location and the end at the opposite corner.
        Bounds = new SKRect(start.X, start.Y, end.X, end.Y);
        OnInvalidateVisual();
    }

    private static SKPoint Center(SKRect rect) => new(rect.MidX, rect.MidY);
}
