namespace Pelberia.Client.Security
{
    /// <summary>
    /// The identity server's sign-in window as the login flow drives it: it navigates to the
    /// authorize address, reports each address it reaches, and shows loading and error states.
    /// </summary>
    public interface ILoginDialog
    {
        Action<Uri> NavigatedTo { get; set; }

        bool IsInteractionEnabled { get; set; }

        string Title { get; set; }

        bool IsLoading { set; }

        bool HasError { set; }

        string ErrorMessage { set; }

        Action Retry { set; }

        bool IsLoginInProgress { get; set; }

        event EventHandler Closed;

        void Close();

        void Navigate(string url);

        void ShowDialog();
    }
}
