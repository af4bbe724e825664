/*
 * Holds a list of integer values with comma-separated titles and a selected sub-range of it, and
 * raises change notifications so the values and range can be data-bound. Assigning Value rebuilds
 * Values, ValuesTitles and one state object per position, then either selects the full range or
 * clamps the previous selection. Changing MinValueIndex or MaxValueIndex recomputes MinValue,
 * MaxValue and the enabled flag of each position, so those three always follow the two indexes.
 * Reset, UpdateStateFrom and AreValuesSame let a caller restore the full range, copy a selection
 * or compare two instances by their titles.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TelvaRia.Controls.HeatMap
{
    public class AttempsOptionsInfoEx : INotifyPropertyChanged
    {
        /// <summary>
        /// One entry per position in Values. UpdateMinMaxValueFromIndexChanges writes its enabled
        /// flag, and each entry raises its own change event so it can be bound on its own.
        /// </summary>
        public class AttemptsOptionIndexState : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            private void RaisePropertyChanged(string propName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
            }

            /// <summary>
            /// Index is 1-based as assigned in Initialize, so the entry at array position 0 has Key
            /// "1".
            /// </summary>
            public string Key => Index.ToString();
            public int Index { get; set; }
            
            private bool _IsEnabled;

            public bool IsEnabled
            {
                get => _IsEnabled;
                set
                {
                    if (_IsEnabled != value)
                    {
                        _IsEnabled = value;
                        RaisePropertyChanged(nameof(IsEnabled));
                    }
                }
            }
        }

        private AttemptsOptionIndexState[] _IndexesState;
        public AttemptsOptionIndexState[] IndexesState
        {
            get => _IndexesState;
            set
            {
                if (_IndexesState != value)
                {
                    _IndexesState = value;
                    RaisePropertyChanged(nameof(IndexesState));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void RaisePropertyChanged(string propName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }

        private KeyValuePair<string, int[]> _Value;
        public KeyValuePair<string, int[]> Value
        {
            get => _Value;
            set
            {
                // KeyValuePair equality compares the key string and the array reference, so
                // assigning a new array with the same titles still reinitializes.
                if (!_Value.Equals(value))
                {
                    _Value = value;
                    // Initialize runs before the Value notification, so listeners see Values,
                    // titles and range already rebuilt.
                    Initialize();
                    RaisePropertyChanged(nameof(Value));
                }
            }
        }

        private string[] _ValuesTitles;
        public string[] ValuesTitles
        {
            get => _ValuesTitles;
            set
            {
                if (_ValuesTitles != value)
                {
                    _ValuesTitles = value;
                    RaisePropertyChanged(nameof(ValuesTitles));
                }
            }
        }

        private int[] _Values;
        public int[] Values
        {
            get => _Values;
            set
            {
                if (_Values != value)
                {
                    _Values = value;
                    RaisePropertyChanged(nameof(Values));
                }
            }
        }

        private void Initialize()
        {
            Values = Value.Value;
            ValuesTitles = Value.Key.Split(',');
            // The counter starts at 1, so each Index is one more than the entry's array position.
            int iiv = 1;
            this.IndexesState = Values.Select(v => new AttemptsOptionIndexState() {

                 Index = iiv++
                ,IsEnabled = true
            }).ToArray();

            // MinIndex and MaxIndex are both 0 before the first initialization, and also after a
            // single-value list. Either case is taken as having no earlier selection to keep.
            bool isResetted = MinIndex == MaxIndex && MaxIndex == 0;

            MinIndex = 0;
            MaxIndex = Values.Length - 1;
            if (isResetted)
            {
                // Going through the setters triggers the recalculation of the bound values and
                // enabled flags.
                MinValueIndex = 0;
                MaxValueIndex = Values.Length - 1;
            }
            else
            {
                // Keeps the earlier selection but clamps it to the new last position; for example,
                // a selection of 2..5 on a new 4-element list becomes 2..3. The fields are written
                // directly so the recalculation runs only once below, followed by both
                // notifications.
                _MinValueIndex = System.Math.Min(_MinValueIndex, MaxIndex);
                _MaxValueIndex = System.Math.Min(_MaxValueIndex, MaxIndex);
                UpdateMinMaxValueFromIndexChanges();
                RaisePropertyChanged(nameof(MinValueIndex));
                RaisePropertyChanged(nameof(MaxValueIndex));
            }
        }

        private int? _MinValue;
        public int? MinValue
        {
            get => _MinValue;
            set
            {
                if (_MinValue != value)
                {
                    _MinValue = value;
                    RaisePropertyChanged(nameof(MinValue));
                }
            }
        }
        private int? _MaxValue;
        public int? MaxValue
        {
            get => _MaxValue;
            set
            {
                if (_MaxValue != value)
                {
                    _MaxValue = value;
                    RaisePropertyChanged(nameof(MaxValue));
                }
            }
        }
        private int _MinIndex;
        public int MinIndex
        {
            get => _MinIndex;
            set
            {
                if (_MinIndex != value)
                {
                    _MinIndex = value;
                    RaisePropertyChanged(nameof(MinIndex));
                }
            }
        }
        private int _MaxIndex;
        public int MaxIndex
        {
            get => _MaxIndex;
            set
            {
                if (_MaxIndex != value)
                {
                    _MaxIndex = value;
                    RaisePropertyChanged(nameof(MaxIndex));
                }
            }
        }
        private int _MinValueIndex;
        public int MinValueIndex
        {
            get => _MinValueIndex;
            set
            {
                if (_MinValueIndex != value)
                {
                    _MinValueIndex = value;
                    UpdateMinMaxValueFromIndexChanges();
                    RaisePropertyChanged(nameof(MinValueIndex));
                }
            }
        }
        private int _MaxValueIndex;
        public int MaxValueIndex
        {
            get => _MaxValueIndex;
            set
            {
                if (_MaxValueIndex != value)
                {
                    _MaxValueIndex = value;
                    UpdateMinMaxValueFromIndexChanges();
                    RaisePropertyChanged(nameof(MaxValueIndex));
                }
            }
        }

        private void UpdateMinMaxValueFromIndexChanges()
        {
            // Position 0 is the bottom of the list and is treated as no lower limit, so MinValue
            // is null there. For Values [5,10,20,40], MinValueIndex 1 gives MinValue 10.
            if (MinValueIndex > 0)
            {
                MinValue = Value.Value[MinValueIndex];
            }
            else
            {
                MinValue = null;
            }

            // The last position likewise means no upper limit. On that four-element list,
            // MaxValueIndex 3 gives a null MaxValue and 2 gives 20.
            if (MaxValueIndex < Value.Value.Length - 1)
            {
                MaxValue = Value.Value[(MaxValueIndex)];
            }
            else
            {
                MaxValue = null;
            }

            // Enables the positions inside the inclusive selected range; for 1..2 on four values,
            // positions 1 and 2 are enabled and 0 and 3 are disabled. This method reads
            // Value.Value and IndexesState, so Value must be set before the index setters run.
            for (int iiv = 0; iiv < IndexesState.Length; iiv++)
            {
                IndexesState[iiv].IsEnabled = (iiv >= MinValueIndex && iiv <= MaxValueIndex);
            }
        }

        private bool _IsExpanded;
        public bool IsExpanded
        {
            get => _IsExpanded;
            set
            {
                if (_IsExpanded != value)
                {
                    _IsExpanded = value;
                    RaisePropertyChanged(nameof(IsExpanded));
                }
            }
        }

        /// <summary>
        /// Restores the full range MinIndex..MaxIndex, which sets both MinValue and MaxValue to
        /// null and enables every position.
        /// </summary>
        public void Reset()
        {
            IsExpanded = false;
            MinValueIndex = MinIndex;
            MaxValueIndex = MaxIndex;
        }

        /// <summary>
        /// Copies only the selection, not Value, and sets MinValueIndex first. Each setter reruns
        /// the recalculation against this instance's own list.
        /// </summary>
        public void UpdateStateFrom(AttempsOptionsInfoEx v)
        {
            MinValueIndex = v.MinValueIndex;
            MaxValueIndex = v.MaxValueIndex;
        }

        /// <summary>
        /// Compares only the title strings, so two lists with the same titles but different numbers
        /// count as the same.
        /// </summary>
        public bool AreValuesSame(AttempsOptionsInfoEx v)
        {
            return Value.Key == v.Value.Key;
        }
    }
}
