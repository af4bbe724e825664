/*
 * Pairs a view model with the view that shows it and owns the disposables tied to that pairing.
 * Hashing follows the view model alone, so two pairs holding the same view model share a hash
 * code.
 */
using Pelberia.Client.Skia.Layout;
using System.Reactive.Disposables;
namespace Pelberia.Client.Controls.Timeline;
internal class ViewBind<TViewModel>(TViewModel viewModel, View view) : IDisposable where TViewModel : class
{
    public TViewModel ViewModel { get; private set; } = viewModel;
    public View AssociatedView { get; private set; } = view;
    public CompositeDisposable Disposables { get; } = [];
    public override int GetHashCode() =>
        ViewModel.GetHashCode();
    public void Dispose() =>
        Disposables.Dispose();
}
