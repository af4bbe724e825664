/*
 * Declares the tagging canvas view model's base class and interfaces, the services it is given,
 * and the backing fields behind the properties raised in the other part of the class. Derived
 * values such as side bar visibility, style tab visibility and tagging-mode permission are held in
 * ObservableAsPropertyHelper fields and read through their Value.
 */
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData.Binding;
using ReactiveUI;
using Serilog;
using SkiaSharp;
using Splat;
using Pelberia;
using Pelberia.Client.Controls.Operations;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Controls.Skia.ViewModels.PropertiesViewModels;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels.Persistence;
using Pelberia.Client.Extensions;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.ViewModels;

namespace Pelberia.Client.Controls.Tagging.ViewModels;

public partial class TaggingCanvasViewModel : CanvasViewModel, ITaggingElement, ITaggingCanvas, IScrollContext
{
  /// <summary>
  /// Padding added to both scaled dimensions in LayoutSize, so even an empty canvas reports 40 by
  /// 40.
  /// </summary>
  private const float LayoutSizeOffset = 40;

  private readonly ITagPicker _tagPicker;
  private readonly ITagHierarchyRepository _tagHierarchyRepository;
  protected readonly IClipboardProvider _clipboardProvider;
  protected readonly IFileSystemHelper _fileSystemHelper;

  /// <summary>
  /// Indicates to which state the canvas should be forced to.
  /// </summary>
  private ForceDisabledState? _forceDisabledState;

  /// <summary>
  /// Read-only derived value; the property's setter has no effect on it.
  /// </summary>
  private readonly ObservableAsPropertyHelper<bool> _isSideBarVisible;

  private bool _isGeneralGroupExpanded;
  private bool _isCanvasGroupExpanded;
  private bool _isGridGroupExpanded;
  private bool _isDialogPinned;
  private string _openTagHierarchyToolTip;
  private string _toggleTaggingEditModeShortcut;
  private bool _isDialogOpened;
  /// <summary>
  /// Read through StyleTabVisible, which has no setter, so it changes only as the underlying
  /// observable does.
  /// </summary>
  private readonly ObservableAsPropertyHelper<bool> _styleTabVisible;
  private int _selectedTaggingPropertiesColorTab;
  private bool _isLoading;
  private bool _initializing;
  /// <summary>
  /// Backs CanUseTaggingMode, the license check for tagging mode; read through its Value.
  /// </summary>
  private readonly ObservableAsPropertyHelper<bool> canUseTaggingMode;
  private SKColor _backgroundColor;
  private bool _isDisplayHotkeyEnabled;

  private bool _enforceLabelBehavior;
  private bool _isTagsHierarchyVisible;
  private TagHierarchyContainerViewModel _taggingHierarchy;
}
