/*
 * Pairs a recent image slide record with its add-to-selection and remove commands, all of which
 * the creator must supply at initialization.
 */
using System.Reactive;
using Pelberia.Editor.ViewModel.Abstract;
using ReactiveUI;
using Pelberia.Editor.Model.Configuration;

namespace Pelberia.Editor.ViewModel.Dialogs
{
    public class RecentImageSlideViewModel : ReactiveViewModel
    {
        public required RecentImageSlide RecentImageSlide { get; init; }
    
        public required ReactiveCommand<Unit, Unit> AddToSelectedCommand { get; init; }
 
        public required ReactiveCommand<Unit, Unit> RemoveCommand { get; init; } 
    }
}
