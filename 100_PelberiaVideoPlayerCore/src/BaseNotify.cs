/*
 * Base for change-notifying objects: Set compares a backing field with the new value using the
 * type's default equality, stores it and raises PropertyChanged only when they differ, and returns
 * whether it did.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Pelberia.VideoPlayer.Core
{
    public class BaseNotify : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                RaisePropertyChanged(propertyName);
                return true;
            }
            return false;
        }
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Has no effect when nobody has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
