/*
 * Layout flags and sizes shared by a whole column collection, raising PropertyChanged when any of
 * them changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Avalonia;

namespace Pelberia.Controls
{
    internal class DataGridColumnsState : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool _IsMeasureValid = false;
        private bool _isArrangeValid = false;
        private Size _totalAvailableSize;
        private Size _totalFinalSize;

        public bool IsMeasureValid { get => _IsMeasureValid; set => Set(ref _IsMeasureValid, value); }

        public bool IsArrangeValid { get => _isArrangeValid; set => Set(ref _isArrangeValid, value); }

        public Size TotalAvailableSize { get => _totalAvailableSize; set => Set(ref _totalAvailableSize, value); }

        public Size TotalFinalSize { get => _totalFinalSize; set => Set(ref _totalFinalSize, value); }

        /// <summary>
        /// Raises PropertyChanged under the calling property's name, and only when the value
        /// differs. Setting IsMeasureValid to false twice therefore notifies once.
        /// </summary>
        private void Set<T>(ref T member, T value, [CallerMemberName] string property = null)
        {
            if (!Equals(member, value))
            {
                member = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
            }
        }

    }
}
