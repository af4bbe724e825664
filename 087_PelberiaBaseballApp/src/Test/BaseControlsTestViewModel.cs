/*
 * Drives a test screen for the baseball controls, with sample data and commands for lists,
 * expandable rows, search, busy state and base-state flags. The constructor fills every collection
 * and builds every command, so all of them are ready before a view binds. Several commands change
 * the same lists in different ways: appending, removing, swapping the list instance, or rewriting
 * it in place. The expandable list inserts a child row after an item when it expands and removes
 * that row when it collapses. Each base-state wrapper pushes its changes up so the derived state
 * array is read again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Pelberia.Baseball.Model.Games.Video;
using Pelberia.Baseball.Core.UIModel;
using ReactiveUI;
using Avalonia;
using System.Reactive;
using System.Reactive.Linq;
using System.Dynamic;
using Pelberia.Baseball.Video;
using Pelberia.Baseball.Controls;
using Pelberia.Common;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.App.Test
{
    /// <summary>
    /// Every property is wired in the constructor or by field initializers; callers only bind to
    /// its properties and run its commands.
    /// </summary>
    public sealed class BaseControlsTestViewModel : ViewModelBase
    {
        private readonly IVideoPlayer _videoPlayer;

        /// <summary>
        /// Filled only by the update action behind EmulateLBTemplateBugCommand, which rewrites this
        /// same instance rather than assigning a new one.
        /// </summary>
        public ReactiveList<SomeData> LBBugItems { get; } = new ReactiveList<SomeData>();

        /// <summary>
        /// Shared by every GetNextPoint call, so each new item gets the next grid position
        /// regardless of which command created it.
        /// </summary>
        private int _pointCounter;
        public BaseControlsTestViewModel(IVideoPlayer videoPlayer)
        {
            _videoPlayer = videoPlayer;

            BallTypes = Enum.GetValues(typeof(BallType)).OfType<BallType>().ToArray();

            // Twenty items with keys "0" to "19"; BallType cycles through the enum values by index
            // modulo their count.
            _objects = new ReactiveList<SomeData>(Enumerable.Range(0, 20)
                .Select(v => new SomeData
                {
                    Name = $"Name # {v}",
                    Key = $"{v}",
                    Title = $"Title {v}",
                    BallType = BallTypes[v % BallTypes.Count()],
                    Position = GetNextPoint(RelativeUnit.Absolute)
                })
            );

            BackgroundTypes = Enum.GetValues(typeof(PitchResultBackgroundType)).OfType<PitchResultBackgroundType>().ToArray();

            var i = 0;
            // The counter i is captured and advanced once per element while ToArray runs, which
            // names the five wrappers "Base 0" to "Base 4".
            PitchResultBasesStateWrappers 
                = Enumerable.Range(0, 5)
                .Select(v => new PitchResultBaseStateWrapper(PitchResultBaseState.None, $"Base {i++}"))
                .ToArray();

            foreach (var item in PitchResultBasesStateWrappers)
            {
                // PitchResultBasesState is computed from the wrappers, so a change to any one of
                // them must announce that property again.
                item.PropertyChanged += (sender, args) => { this.RaisePropertyChanged(nameof(PitchResultBasesState)); };
            }

            Switch = ReactiveCommand.Create(() =>
            {
                var second = "foo";
                // Objects1 is null before the first run, so the first run uses "foo". Later runs
                // check for the previous prefix, so the prefix alternates between "foo" and "bar".
                if (Objects1 != null && Objects1.Any(o => (o as string).Contains(second)))
                {
                    second = "bar";
                }

                Func<int, string> func = n => $"{second}#{n}";

                // Range(2, 3) gives 2, 3 and 4; adding 5 and inserting 1 at the front gives
                // "foo#1" to "foo#5" in order, e.g. "foo#1", "foo#2", ..., "foo#5".
                Objects1 = new ReactiveList<object>(Enumerable.Range(2, 3).Select(func).Cast<object>());
                Objects1.Add(func(5));
                Objects1.Insert(0, func(1));
            });

            Add = ReactiveCommand.Create(() =>
            {
                // Count is read before the add, so with 20 items the new one is "Name # 21" and
                // takes BallTypes[20 % length].
                Objects.Add(new SomeData
                {
                    Name = $"Name # {Objects.Count + 1}",
                    Key = $"{Objects.Count + 1}",
                    Title = $"Title {Objects.Count + 1}",
                    BallType = BallTypes[Objects.Count % BallTypes.Count()],
                    Position = GetNextPoint(RelativeUnit.Absolute)
                });
            });

            Remove = ReactiveCommand.Create(() =>
            {
                // Does nothing on an empty list instead of removing at index -1.
                if (Objects.Count > 0)
                {
                    Objects.RemoveAt(Objects.Count - 1);
                }
            });

            // Replaces the list instance with a reversed copy. Objects has no setter, so the
            // change is raised by hand; views bound to the old instance keep it until they re-read
            // Objects.
            Recreate = ReactiveCommand.Create(() =>
            {
                var items = Objects.Reverse().ToArray();

                _objects = new ReactiveList<SomeData>(items);

                this.RaisePropertyChanged(nameof(Objects));
            });

            // Reverses on the same instance; suppressing notifications keeps the Clear and the
            // AddRange from being reported item by item.
            ClearAndReAdd = ReactiveCommand.Create(() =>
            {
                var items = Objects.Reverse().ToArray();

                using (Objects.SuppressChangeNotifications())
                {
                    Objects.Clear();
                    Objects.AddRange(items);
                }

            });

            Back3SecCommand = ReactiveCommand.Create(() => { });

            Skip3SecCommand = ReactiveCommand.Create(() => { });

            PlayPauseCommand = ReactiveCommand.Create(() => { });

            _ExpandedObjects = new ReactiveList<ExpandObject>();

            int gen = 0;
            
            // Deferred query: every enumeration of rr builds new ExpandObject instances with new
            // subscriptions and reads gen at that moment.
            var rr = Enumerable.Range(0, 7).Select(num =>
            {
                var o = new ExpandObject()
                {
                    Name = $"obj #{num + 1}",
                    G = $"g#{gen}",
                    Index = num,
                    IsExpanded = false,
                    CanExpand = true
                };

                // WhenAny emits the current value as soon as it is subscribed; Skip(1) drops it so
                // only real toggles act.
                o.WhenAny(vv => vv.IsExpanded, c => c.Sender)
                .Skip(1)
                .Subscribe(vv =>
                {
                    var itemindex = ExpandedObjects.IndexOf(vv);
                    if (vv.IsExpanded)
                    {
                        // The child goes directly after its parent. It has Index 0 and CanExpand
                        // false, and it shares the parent's G.
                        ExpandedObjects.Insert(itemindex + 1, new ExpandObject
                        {
                            Name = $"{vv.Name}:child",
                            G = vv.G,
                            IsExpanded = false
                        });
                    }
                    else
                    {
                        // Collapse removes whatever row sits directly after the item, which is the
                        // child as long as the expand inserted it there.
                        ExpandedObjects.RemoveAt(itemindex + 1);
                    }
                });

                return o;
            });

            ExpandedObjects.AddRange(rr);

            // Clears the list and re-enumerates rr, so the rows become new objects whose G uses
            // the incremented gen, e.g. "g#1" after the first reset.
            Action next = () => 
            {
                ExpandedObjects.Clear();
                gen++;
                foreach (var item in rr)
                {
                    ExpandedObjects.Add(item);
                }
            };

            ResetExpCommand = ReactiveCommand.Create(next);

            // Returns the first row with that Index. Children also carry Index 0, but each one
            // follows its parent, so By(0) still finds the top-level row "obj #1".
            ExpandObject By(int index)
            {
                return ExpandedObjects.First(v => v.Index == index);
            };

            async Task Delay()
            {
                await Task.Delay(30);
            }

            // Runs a fixed script with 30 ms pauses: expand rows 0, 1 and 2, collapse 1, reset,
            // then repeat. After the first three steps the order is obj1, child, obj2, child,
            // obj3, child; collapsing row 1 removes the child after obj2.
            EmulateExpCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                await Delay();
                By(0).IsExpanded = true;

                await Delay();
                By(1).IsExpanded = true;

                await Delay();
                By(2).IsExpanded = true;

                await Delay();
                By(1).IsExpanded = false;

                await Delay();
                next();

                await Delay();
                By(0).IsExpanded = true;

                await Delay();
                By(1).IsExpanded = true;

                await Delay();
                By(2).IsExpanded = true;

                await Delay();
                By(1).IsExpanded = false;
            });

            // Starts true, so the first run is in descending order and later runs alternate
            // between orders.
            var orderdesc = true;
            Action update = () => 
            {

                var source = Pelberia.Common.EnumHelper.GetValues<PitchResultCategory>();

                // Each category appears three times, giving a list with repeated keys.
                var bugsitesmac = new List<PitchResultCategory>(source);
                bugsitesmac.AddRange(source);
                bugsitesmac.AddRange(source);
                if (orderdesc)
                {
                    bugsitesmac.Reverse();
                    orderdesc = false;
                }
                else
                {
                    orderdesc = true;
                }


                // Rewrites LBBugItems in place while per-item change notifications are suppressed.
                using (LBBugItems.SuppressChangeNotifications())
                {
                    LBBugItems.Clear();
                    foreach (var item in bugsitesmac.Select(v => new SomeData {Key = v.ToString(), Name = v.ToString() }))
                        LBBugItems.Add(item);
                }


            };

            EmulateLBTemplateBugCommand = ReactiveCommand.Create(() =>
            {
                update();
            });

        }

        public ICommand ResetLBTemplateBugCommand { get; }

        public ICommand EmulateLBTemplateBugCommand { get; }

        public ICommand ResetExpCommand { get; }

        public ICommand EmulateExpCommand { get; }

        public ICommand Switch { get; }

        public ICommand Add { get; }

        public ICommand Remove { get; }

        public ICommand Recreate { get; }

        public ICommand ClearAndReAdd { get; }

        public ICommand Back3SecCommand { get; }

        public ICommand Skip3SecCommand { get; }

        public ICommand PlayPauseCommand { get; }

        /// <summary>
        /// The counter is incremented before use, so the first call gives x = 1/5 + 1 = 1 and y = 1
        /// % 4 + 1 = 2, which is (50, 100) with absolute units. The fifth call gives (100, 100).
        /// </summary>
        private RelativePoint GetNextPoint(RelativeUnit unit)
        {
            _pointCounter++;

            var x = (_pointCounter / 5) + 1;
            var y = (_pointCounter % 4) + 1;

            // Relative units use a 0.15 fraction per step; absolute units use 50.
            var step = unit == RelativeUnit.Relative ? 0.15 : 50d;

            return new RelativePoint(new Point(x * step, y * step), unit);
        }

        private BallType _ballType;
        public BallType BallType
        {
            get => _ballType;
            set => this.RaiseAndSetIfChanged(ref _ballType, value);
        }

        private double _sliderPosition;
        public double SliderPosition
        {
            get { return _sliderPosition; }
            set { this.RaiseAndSetIfChanged(ref _sliderPosition, value); }
        }

        public BallType[] BallTypes { get; private set; }

        private ReactiveList<SomeData> _objects;
        /// <summary>
        /// Read-only property; only Recreate swaps the backing list and raises the change itself.
        /// </summary>
        public ReactiveList<SomeData> Objects
        {
            get { return _objects; }
        }

        private ReactiveList<Object> _objects1;
        public ReactiveList<Object> Objects1
        {
            get { return _objects1; }
            set { this.RaiseAndSetIfChanged(ref _objects1, value); }
        }

        private ReactiveList<ExpandObject> _ExpandedObjects;
        public ReactiveList<ExpandObject> ExpandedObjects
        {
            get { return _ExpandedObjects; }
            set { this.RaiseAndSetIfChanged(ref _ExpandedObjects, value); }
        }
        
        private SomeData _object;
        public SomeData Object
        {
            get { return _object; }
            set { this.RaiseAndSetIfChanged(ref _object, value); }
        }

        private IEnumerable<Point>_hitFallPositions;
        public IEnumerable<Point> HitFallPositions
        {
            get => _hitFallPositions;
            set => this.RaiseAndSetIfChanged(ref _hitFallPositions, value);
        }

        private string _hitFallPosition;
        public string HitFallPosition
        {
            get => _hitFallPosition;
            set
            {
                this.RaiseAndSetIfChanged(ref _hitFallPosition, value);

                // Expects text such as "12.5,30". Input that does not split into exactly two parts
                // leaves HitFallPositions unchanged.
                if (!string.IsNullOrEmpty(_hitFallPosition))
                {
                    var parts = _hitFallPosition.Split(',');
                    if (parts.Length == 2)
                    {
                        // A part that fails to parse becomes 0. Parsing follows the current
                        // culture's number format.
                        double.TryParse(parts[0], out var x);
                        double.TryParse(parts[1], out var y);

                        HitFallPositions = new Point[] { new Point(x, y) };
                    }
                }
            }
        }

        private PitchResultBackgroundType _backgroundType;
        public PitchResultBackgroundType BackgroundType
        {
            get => _backgroundType;
            set => this.RaiseAndSetIfChanged(ref _backgroundType, value);
        }

   
        private PitchResultBaseStateWrapper[] _pitchResultBasesStateWrappers;
        public PitchResultBaseStateWrapper[] PitchResultBasesStateWrappers
        {
            get => _pitchResultBasesStateWrappers;
            set
            {
                this.RaiseAndSetIfChanged(ref _pitchResultBasesStateWrappers, value);
                // Replacing the array changes the derived PitchResultBasesState too, so both are
                // announced.
                this.RaisePropertyChanged(nameof(PitchResultBasesState));
            }
        }
   
        /// <summary>
        /// Built again on each read from the wrappers' current State values.
        /// </summary>
        public PitchResultBaseState[] PitchResultBasesState
            => PitchResultBasesStateWrappers.Select(s => s.State).ToArray();

        public PitchResultBackgroundType[] BackgroundTypes { get; private set; }
        
        private bool _booleanValue;
        public bool BooleanValue
        {
            get => _booleanValue;
            set => this.RaiseAndSetIfChanged(ref _booleanValue, value);
        }

        private string _searchTerm;
        public string SearchTerm
        {
            get => _searchTerm;
            set
            {
                // Equal values return early, so setting the same term again raises nothing.
                if (_searchTerm == value)
                    return;

                _searchTerm = value;

                this.RaisePropertyChanged(nameof(SearchTerm));
                // SearchResults has no backing field, so views re-read it only when this is
                // raised.
                this.RaisePropertyChanged(nameof(SearchResults));
            }
        }

        /// <summary>
        /// Names "1" to "1000", created once per instance.
        /// </summary>
        private readonly SomeData[] _searchData = Enumerable.Range(1, 1000).Select(v => new SomeData { Name = v.ToString() }).ToArray();
        public IEnumerable<SomeData> SearchResults
        {
            get
            {
                // An empty or null term gives no results. Otherwise matching is by prefix, so "12"
                // matches 12 and 120 to 129: eleven items.
                return string.IsNullOrEmpty(_searchTerm) ? 
                    Enumerable.Empty<SomeData>() : 
                    _searchData.Where(v => v.Name.StartsWith(_searchTerm));
            }
        }

        public IEnumerable<SomeData> AllSearchResults
        {
            get
            {
                return _searchData;
            }
        }



        private SomeData _allSearchResultsSelected;
        public SomeData AllSearchResultsSelected
        {
            get => _allSearchResultsSelected;
            set => this.RaiseAndSetIfChanged(ref _allSearchResultsSelected, value);
        }

        private SomeData _selectedSearchResult;
        public SomeData SelectedSearchResult
        {
            get => _selectedSearchResult;
            set
            {
                // A null selection is ignored and keeps the previous item and search term.
                if (value == null)
                    return;

                if (_selectedSearchResult == value)
                    return;

                _selectedSearchResult = value;
                this.RaisePropertyChanged(nameof(SelectedSearchResult));

                // Copies the chosen item's name into SearchTerm, which narrows SearchResults to
                // names starting with it.
                SearchTerm = value?.Name;
            }
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                // Because setting true while already busy returns here, no second timer starts.
                if (_isBusy == value)
                    return;

                _isBusy = value;
                this.RaisePropertyChanged(nameof(IsBusy));

                if (value)
                {
                    // Clears the flag about two seconds later. The reset is marshalled to the
                    // Avalonia UI thread because the continuation runs on a pool thread.
                    Task.Delay(TimeSpan.FromSeconds(2)).ContinueWith(_ =>
                    {
                        return global::Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() => IsBusy = false);
                    });
                }
            }
        }

        private ISelectableModel<VideoClip> _selectedClip;

        /// <summary>
        /// SkipWhile drops Unknown only while it leads the values; an Unknown later in the sequence
        /// would be kept.
        /// </summary>
        public IEnumerable<PitchType> PitchTypes =>
            Enum.GetValues(typeof(PitchType)).Cast<PitchType>()
                .SkipWhile(pt => pt == PitchType.Unknown);

        public IEnumerable<PitchResultCategory> PitchResults =>
            Enum.GetValues(typeof(PitchResultCategory)).Cast<PitchResultCategory>()
                .SkipWhile(pt => pt == PitchResultCategory.Unknown);

        public IEnumerable<ISelectableModel<VideoClip>> Angles => null;

        public ISelectableModel<VideoClip> SelectedClip
        {
            get => _selectedClip;
            set
            {
                if (_selectedClip == value)
                {
                    return;
                }

                // Null is ignored, so the current clip stays selected.
                if (value is null)
                {
                    return;
                }

                // The new clip is marked selected before it is stored and announced.
                value.IsSelected = true;
                this.RaiseAndSetIfChanged(ref _selectedClip, value);
            }
        }
    }

    public class SomeData
    {
        public string Name { get; set; }

        public string Key { get; set; }

        public string Title { get; set; }
        public BallType BallType { get; set; }

        public RelativePoint Position { get; set; }

        /// <summary>
        /// Shows only Name and Key, e.g. "Name=Name # 3, Key=3".
        /// </summary>
        public override string ToString() => $"Name=" + Name + ", Key=" + Key;
    }

    /// <summary>
    /// Row model for the expandable list; the view model watches IsExpanded to add or remove the
    /// child row after it.
    /// </summary>
    public class ExpandObject : ViewModelBase
    {
        private string _Name;
        public string Name
        {
            get => _Name;
            set => this.RaiseAndSetIfChanged(ref _Name, value);
        }

        private bool _IsExpanded;
        public bool IsExpanded
        {
            get => _IsExpanded;
            set => this.RaiseAndSetIfChanged(ref _IsExpanded, value);
        }

        private int _Index;
        public int Index
        {
            get => _Index;
            set => this.RaiseAndSetIfChanged(ref _Index, value);
        }

        private bool _CanExpand;
        public bool CanExpand
        {
            get => _CanExpand;
            set => this.RaiseAndSetIfChanged(ref _CanExpand, value);
        }

        private string _G;
        public string G
        {
            get => _G;
            set => this.RaiseAndSetIfChanged(ref _G, value);
        }

        public override string ToString() => "ExpandObject:" + Name;
    }

    /// <summary>
    /// One base's state as flags, plus one checkbox wrapper per enum value in Details.
    /// </summary>
    public class PitchResultBaseStateWrapper : ReactiveObject
    {
        private PitchResultBaseState _state;
        public PitchResultBaseState State
        {
            get => _state;
            set => this.RaiseAndSetIfChanged(ref _state, value);
        }
   
        public PitchResultBaseStateWrapper(PitchResultBaseState state, string name)
        {
            // Sets the field directly, so construction raises no change notification.
            _state = state;
            Details = Enum.GetValues(typeof(PitchResultBaseState)).OfType<PitchResultBaseState>().Select(CreateFlagWrapper).ToArray();
            Name = name;
        }
   
        public EnumFlagsBoolWrapper<PitchResultBaseState>[] Details { get; set; }
   
        public string Name { get; set; }
   
        private EnumFlagsBoolWrapper<PitchResultBaseState> CreateFlagWrapper(PitchResultBaseState v)
        {
            // The getter reads the current flags. The setter ORs the bit in or masks it out, e.g.
            // with state A, checking B gives A | B and unchecking B returns A. It goes through
            // State, so the change is raised.
            return new EnumFlagsBoolWrapper<PitchResultBaseState>(
                () => _state,
                (s, val) => State = val 
                    ? State | s
                    : State & ~s,
                v);
        }
    
    }
   
    /// <summary>
    /// Exposes one flag of a flags enum as a bool for a checkbox; reading and writing go through
    /// delegates to the owner's state.
    /// </summary>
    public class EnumFlagsBoolWrapper<T> : ReactiveObject
    {
   
        private Enum _flag;
        private Func<Enum> _getter;
        private Action<T, bool> _setter;
   
   
        public EnumFlagsBoolWrapper(Func<Enum> getter, Action<T, bool> setter, Enum flag)
        {
            _flag = flag;
            _getter = getter;
            _setter = setter;
        }
   
        public string Name => _flag.ToString();
   
   
   
        public bool IsSelected
        {
            // HasFlag is true for a flag whose value is zero, whatever the state holds.
            get => _getter().HasFlag(_flag);
            set
            {
                // Unboxes the stored flag to T, so T must be the flag's enum type. For a zero
                // flag, unchecking masks with ~0 and leaves the state unchanged.
                _setter((T)(object)_flag, value);
                this.RaisePropertyChanged(nameof(IsSelected));
            }
        }
    }

   
}
