/*
 * Provides the shared state and default behavior for shapes drawn on a Skia canvas, leaving hit
 * testing, drawing and the selectable points to subclasses. Bounds is the only stored geometry:
 * Location and Size are derived from it and write back through the virtual SetBounds, so an
 * override of SetBounds sees changes made through them. Settable properties raise ReactiveUI
 * change notifications.
 */
using ReactiveUI;
using SkiaSharp;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Skia.Shapes;

public abstract class ShapeBase<TConfiguration> : ReactiveObject, IShape, IWithShapeConfiguration
	where TConfiguration : class, IShapeConfiguration
{
	private bool _isEnabled = true;
	private bool _isVisible;
	private bool _isReadOnly;
	private TConfiguration _configuration;
	/// <summary>
	/// A 110 by 110 square at the origin until Bounds or SetBounds assigns a real rectangle.
	/// </summary>
	private SKRect _bounds = new(0f, 0f, 110f, 110f);
	private bool _isSelected;
	private bool _showOutlineSubstituteWhenTransparent;

	public abstract bool HitTest(SKPoint location, out ShapePartHit partHit);

	public abstract void Draw(SKCanvas canvas, SKImageInfo info, bool isEditing);

	public abstract IEnumerable<SKPoint> GetSelectablePoints();

	public Guid Id { get; }

	public TConfiguration Configuration
	{
		get
		{
			return _configuration;
		}
		protected set
		{
			// Observers are told before and after the swap, and OnConfigurationChanged runs only
			// after the new value is visible, receiving both the old and new configuration.
			this.RaisePropertyChanging();
			var oldConfiguration = Configuration;
			_configuration = value;
			this.RaisePropertyChanged();
			OnConfigurationChanged(oldConfiguration, Configuration);
		}
	}

	protected virtual void OnConfigurationChanged(TConfiguration oldConfiguration, TConfiguration newConfiguration)
	{
	}

	IShapeConfiguration IWithShapeConfiguration.Configuration => Configuration;

	public virtual bool IsSelectable => true;

	public virtual bool IsAlignableToGrid => true;

	public virtual bool IsCopyEnabled => true;

	public virtual bool IsDeleteEnabled => true;

	public virtual bool IsDefault => false;

	public bool IsSelected
	{
		get => _isSelected;
		set => this.RaiseAndSetIfChanged(ref _isSelected, value);
	}

	public SKRect Bounds
	{
		get => _bounds;
		set
		{
			this.RaiseAndSetIfChanged(ref _bounds, value);
			// Location and Size have no fields of their own, so their notifications are raised
			// here; they fire even when RaiseAndSetIfChanged found the rectangle unchanged.
			this.RaisePropertyChanged(nameof(Location));
			this.RaisePropertyChanged(nameof(Size));
		}
	}

	public SKPoint Location
	{
		get => Bounds.Location;
		set
		{
			// Keeps width and height: bounds (10,10,50,40) moved to (0,0) become (0,0,40,30).
			var rect = SKRect.Create(value.X, value.Y, Bounds.Width, Bounds.Height);
			SetBounds(rect);
		}
	}
	public bool IsBeingCreated
	{
		get;
		set;
	}

	public SKSize Size
	{
		get => Bounds.Size;
		set
		{
			// Keeps the top-left corner: size (5,5) on bounds (10,10,50,40) gives (10,10,15,15).
			var rect = SKRect.Create(Bounds.Location, value);
			SetBounds(rect);
		}
	}

	public virtual void SetBounds(SKRect bounds)
	{
		Bounds = bounds;
	}

	public virtual bool ShouldNormalize => true;

	public virtual bool ShouldSelectAfterCreate => true;

	public virtual SKSize MinSize => new(20f, 20f);

	public bool IsVisible
	{
		get => _isVisible;
		set => this.RaiseAndSetIfChanged(ref _isVisible, value);
	}

	public virtual bool IsEnabled
	{
		get => _isEnabled;
		set => this.RaiseAndSetIfChanged(ref _isEnabled, value);
	}

	public bool IsReadOnly
	{
		get => _isReadOnly;
		set
		{
			this.RaiseAndSetIfChanged(ref _isReadOnly, value);
		}
	}

	protected ShapeBase(TConfiguration config, Guid id)
	{
		// Sets the field directly, so no change notification or OnConfigurationChanged call
		// happens during construction.
		_configuration = config;
		Id = id;
	}

	/// <summary>
	/// Each mouse handler here does nothing and returns false unless a subclass overrides it.
	/// </summary>
	public virtual bool OnMousePressedDown(MouseEventData eventData)
	{
		return false;
	}

	public virtual bool OnMouseReleased(MouseEventData eventData) => false;

	public virtual bool OnMousePressedDoubleClick(MouseEventData eventData)
	{
		return false;
	}

	public virtual bool OnMouseMoved(MouseEventData eventData)
	{
		return false;
	}

	public virtual void OnMouseLeft(MouseEventData eventData)
	{

	}

	public void Normalize()
	{
		// A rectangle dragged up or left has negative width or height; Standardized swaps its
		// edges, so left 50 and right 10 become left 10 and right 50.
		if (Bounds.Width < 0 || Bounds.Height < 0)
		{
			// Assigns Bounds directly, so an override of SetBounds is not called.
			Bounds = Bounds.Standardized;
		}
	}

	public override string ToString()
	{
		return Bounds.ToString();
	}

	public virtual SKRect GetBoundingBox()
	{
		return Bounds;
	}

	public virtual SKRect GetSnappingBox()
	{
		return GetBoundingBox();
	}

	public bool ShowOutlineSubstituteWhenTransparent
	{
		get => _showOutlineSubstituteWhenTransparent;
		set => this.RaiseAndSetIfChanged(ref _showOutlineSubstituteWhenTransparent, value);
	}

	public virtual void Created()
	{
	}

	public event Action? InvalidateVisual;

	public void OnInvalidateVisual()
	{
		// Does nothing when no handler is subscribed.
		InvalidateVisual?.Invoke();
	}

	/// <summary>
	/// Snapping defaults to the selectable points, just as GetSnappingBox defaults to
	/// GetBoundingBox and so to Bounds.
	/// </summary>
	public virtual IEnumerable<SKPoint> GetSnappingPoints()
	{
		return GetSelectablePoints();
	}

	public virtual SkiaCursorType? GetCursor(ShapePartHit partHit) => null;
}
