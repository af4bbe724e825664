/*
 * Avalonia user control typed to SendFilmExchangeInviteViewModel; its constructor builds the
 * visual tree from the matching XAML markup.
 */
using System.Reactive.Linq;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using Pelberia.VideoExpress.Core.ViewModels;

namespace Pelberia.VideoExpress.App.Views
{
    public class SendFilmExchangeInviteView : ReactiveUserControl<SendFilmExchangeInviteViewModel>
    {
        public SendFilmExchangeInviteView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Loads this control's XAML definition into the instance, so it must run during
        /// construction.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
