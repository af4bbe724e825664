using ReactiveUI;
using ReactiveUI.SourceGenerators;

namespace Pelberia.Editor.ViewModel.ViewModel.Tools;

public sealed partial class DraggableControlViewModel : ReactiveObject
{
  /// <summary>
  /// Usually only one horizontal edge and one vertical edge are set, and the other two stay null.
  /// The factories below keep to that.
  /// </summary>
  [Reactive] public partial double? Left { get; set; }
  [Reactive] public partial double? Top { get; set; }
  [Reactive] public partial double? Bottom { get; set; }
  [Reactive] public partial double? Right { get; set; }

  /// <summary>
  /// Kept apart from the edge distances, so the view can hold a position the user dragged to.
  /// </summary>
  [Reactive] public partial (double X, double Y)? UserPreferredPosition { get; set; }

  /// <summary>
  /// Private so that every instance comes from a factory naming exactly two edges.
  /// </summary>
  private DraggableControlViewModel(double? left = null, double? top = null, double? right = null, double? bottom = null)
  {
    Left = left;
    Top = top;
    Right = right;
    Bottom = bottom;
  }

  /// <summary>
  /// Creates a position using distance from Left and Top edges
  /// </summary>
  public static DraggableControlViewModel CreateFromLeftTop(double? left, double? top)
  {
    return new DraggableControlViewModel(left: left, top: top);
  }

  /// <summary>
  /// Creates a position using distance from Left and Bottom edges
  /// </summary>
  public static DraggableControlViewModel CreateFromLeftBottom(double? left, double? bottom)
  {
    return new DraggableControlViewModel(left: left, bottom: bottom);
  }

  /// <summary>
  /// Creates a position using distance from Right and Top edges
  /// </summary>
  public static DraggableControlViewModel CreateFromRightTop(double? right, double? top)
  {
    return new DraggableControlViewModel(right: right, top: top);
  }

  /// <summary>
  /// Creates a position using distance from Right and Bottom edges
  /// </summary>
  public static DraggableControlViewModel CreateFromRightBottom(double? right, double? bottom)
  {
    return new DraggableControlViewModel(right: right, bottom: bottom);
  }
}
