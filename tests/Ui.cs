using System.Globalization;
using System.Text.RegularExpressions;
using VelreLor.Standin;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VelreLor.Tests;

/// <summary>Starts the app through the stand-in platform and drives it on its UI thread.</summary>
static class Ui
{
    public static async Task<Window> Start(string? appData = null)
    {
        StandinPlatform.Alerts.Clear();
        StandinPlatform.AnswerNo = false;
        return await StandinPlatform.StartAsync(appData ?? Directory.CreateTempSubdirectory("velrelor").FullName);
    }

    public static Task<T> Run<T>(Func<T> work) => StandinPlatform.Ui.InvokeAsync(work);

    public static Task Run(Action work) => StandinPlatform.Ui.InvokeAsync(() => { work(); return 0; });

    public static Page Shown(Window window) => StandinPlatform.Shown(window);

    public static T Find<T>(Window window, string name) where T : Element => Shown(window).FindByName<T>(name);

    public static Task Click(Window window, string button) => Run(() => Find<Button>(window, button).SendClicked());

    public static Task Type(Window window, string entry, string text) => Run(() => { Find<Entry>(window, entry).Text = text; });

    /// <summary>Fills in RegistrationPage and sends it.</summary>
    public static async Task Send(Window window, string email)
    {
        await Type(window, "NameOrCompany", "Anna");
        await Type(window, "EmailAddress", email);
        await Click(window, "SendActivationCode");
    }

    /// <summary>The activation code that the stand-in server last mailed to the address.</summary>
    public static string MailedCode(StandinServer server, string email) =>
        Regex.Match(File.ReadAllText(Path.Combine(server.Outbox, email + ".txt")), @"\b\d{6}\b").Value;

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

    /// <summary>Waits for the alert; Lang's fallback "[name]" as the expected text means a key that the resx files lack.</summary>
    public static Task Alerted(string message)
    {
        Assert.DoesNotMatch(@"^\[[^\]]*\]$", message);
        return Until(() => StandinPlatform.Alerts.Any(a => a.Message == message));
    }

    /// <summary>Picks the language on MainPage and confirms it.</summary>
    public static Task Confirm(Window window, string code) => Run(() =>
    {
        var list = Find<CollectionView>(window, "LanguageCollectionView");
        list.SelectedItem = ((LanguagePickerViewModel)list.BindingContext).Languages.Single(l => l.LanguageCode == code);
        Find<Button>(window, "ConfirmButton").SendClicked();
    });

    /// <summary>Tells LegalPage's WebView that its document was read to the end.</summary>
    public static Task ScrolledToEnd(Window window) => Run(() => Scrolled(window));

    /// <summary>ScrolledToEnd, on the UI thread.</summary>
    public static void Scrolled(Window window) =>
        ((IWebViewController)Find<WebView>(window, "LegalWebView")).SendNavigating(
            new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, "scrolled:end"));

    /// <summary>From MainPage through both legal documents to RegistrationPage.</summary>
    public static async Task ToRegistration(Window window)
    {
        await Confirm(window, "en");
        foreach (var (button, document) in new[] { ("AcceptPrivacyButton", "Privacy policy"), ("AcceptEULAButton", "Licence agreement") })
        {
            await Until(() => Html(window).Contains(document));
            await ScrolledToEnd(window);
            await Click(window, button);
        }
        await Until(() => Shown(window) is Views.RegistrationPage);
    }

    public static string Html(Window window) => (Find<WebView>(window, "LegalWebView").Source as HtmlWebViewSource)?.Html ?? "";

    /// <summary>Reads Lang's texts in the given language on the calling thread.</summary>
    public static void Culture(string code) => CultureInfo.CurrentUICulture = new CultureInfo(code);
}
