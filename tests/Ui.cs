using System.Globalization;
using VelreLor.Standin;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VelreLor.Tests;

/// <summary>Starts the app through the stand-in platform and drives it on its UI thread.</summary>
static class Ui
{
    public static async Task<Window> Start(string? appData = null)
    {
        while (StandinPlatform.Alerts.TryDequeue(out _)) { }
        StandinPlatform.AnswerNo = false;
        return await StandinPlatform.StartAsync(appData ?? Directory.CreateTempSubdirectory("velrelor").FullName);
    }

    public static Task<T> Run<T>(Func<T> work) => StandinPlatform.Ui.InvokeAsync(work);

    public static Task Run(Action work) => StandinPlatform.Ui.InvokeAsync(() => { work(); return 0; });

    public static Page Shown(Window window) => ((NavigationPage)window.Page!).CurrentPage;

    public static T Find<T>(Window window, string name) where T : Element => Shown(window).FindByName<T>(name);

    /// <summary>Waits, up to the given seconds, until the condition holds on the UI thread.</summary>
    public static async Task Until(Func<bool> condition, int seconds = 20)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!await Run(condition))
        {
            Assert.True(DateTime.UtcNow < end, "timed out");
            await Task.Delay(50);
        }
    }

    public static Task Alerted(string message) => Until(() => StandinPlatform.Alerts.Any(a => a.Message == message));

    /// <summary>Picks the language on MainPage and confirms it.</summary>
    public static Task Confirm(Window window, string code) => Run(() =>
    {
        var list = Find<CollectionView>(window, "LanguageCollectionView");
        list.SelectedItem = ((LanguagePickerViewModel)list.BindingContext).Languages.Single(l => l.LanguageCode == code);
        Find<Button>(window, "ConfirmButton").SendClicked();
    });

    /// <summary>Tells LegalPage's WebView that its document was read to the end.</summary>
    public static Task ScrolledToEnd(Window window) => Run(() =>
        ((IWebViewController)Find<WebView>(window, "LegalWebView")).SendNavigating(
            new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, "scrolled:end")));

    /// <summary>From MainPage through both legal documents to RegistrationPage.</summary>
    public static async Task ToRegistration(Window window)
    {
        await Confirm(window, "en");
        foreach (var button in new[] { "AcceptPrivacyButton", "AcceptEULAButton" })
        {
            await Until(() => Find<Button>(window, button).IsVisible && Html(window).Contains("scrolled:end"));
            await ScrolledToEnd(window);
            await Run(() => Find<Button>(window, button).SendClicked());
        }
        await Until(() => Shown(window) is Views.RegistrationPage);
    }

    public static string Html(Window window) => (Find<WebView>(window, "LegalWebView").Source as HtmlWebViewSource)?.Html ?? "";

    /// <summary>Reads Lang's texts in the given language on the calling thread.</summary>
    public static void Culture(string code) => CultureInfo.CurrentUICulture = new CultureInfo(code);
}
