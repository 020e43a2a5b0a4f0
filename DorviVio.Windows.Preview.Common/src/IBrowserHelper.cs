/*
 * Contract for a browser wrapper that creates its control, navigates, reads page HTML or named
 * cookies asynchronously, and raises events for loading, errors and navigation.
 */
namespace DorviVio.Windows.Preview.Common
{
    using System;
    using System.Threading.Tasks;
    using System.Windows;

    public interface IBrowserHelper
    {
        event Action<bool> LoadingChanged;

        event Action<string, Action> OnError;
        event Action<IBrowserHelper, string> Navigated;

        UIElement BrowserControl { get; }

        bool IsInitialized { get; }

        bool IsOneTimeNavigate { get; }

        void CreateBrowser();

        void DisposeBrowser();

        void Navigate(string url);

        Task<string> GetHtmlContent();

        Task<string> GetCookie(string cookieName);

        void ShowDevTools();
    }
}
