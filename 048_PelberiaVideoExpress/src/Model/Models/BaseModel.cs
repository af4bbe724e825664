/*
 * Base for bindable models: subclasses call OnPropertyChanged after changing a value, so
 * subscribers learn which property changed.
 */
using System.ComponentModel;

namespace Pelberia.VideoExpress.Model.Models
{
    public abstract class BaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        
        protected virtual void OnPropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
    }
}
