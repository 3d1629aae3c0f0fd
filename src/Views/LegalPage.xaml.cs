/*
 * Shows two legal documents in a WebView, one after the other, and allows each to be accepted only
 * after it has been scrolled to the end. LoadLegalText uses AcceptPrivacyCheck to pick the privacy
 * policy or the licence. It downloads the chosen page through one of two matching fetch helpers
 * that rewrite the HTML, then hooks the WebView's Navigating event to catch an end-of-scroll
 * signal from an injected script. The downloadError flag is cleared only after a successful load,
 * and both accept handlers check it. Accepting the privacy policy sets AcceptPrivacyCheck and
 * reloads with the licence; accepting the licence opens RegistrationPage with both flags.
 */
using VelreLor.Resources.Strings;
using Microsoft.Maui.Controls;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace VelreLor.Views;

public partial class LegalPage : ContentPage
{
    /// <summary>
    /// Starts true so that neither accept handler acts before the first download succeeds.
    /// </summary>
    bool downloadError = true;
    /// <summary>
    /// Decides which document LoadLegalText fetches and which button the scroll signal unlocks;
    /// false means the privacy step.
    /// </summary>
    bool AcceptPrivacyCheck = false;
    bool AcceptEULACheck = false;
    public LegalPage()
    {
        InitializeComponent();

        LegalLabel.Text = Lang.LegalLabel;
        LegalInfo.Text = Lang.LegalInfo;
        AcceptPrivacyButton.Text = Lang.AcceptPrivacyButton;
        AcceptEULAButton.Text = Lang.AcceptEULAButton;

        // Not awaited, so the constructor returns while the download is still running; failures
        // are handled inside LoadLegalText.
        LoadLegalText();
    }
    /// <summary>
    /// Downloads the privacy policy for the stored language, defaulting to "en". It returns HTML
    /// with only that language's section visible, a font style added, the back link removed and a
    /// scroll script appended. Network and HTTP failures propagate to LoadLegalText.
    /// </summary>
    async Task<string> PrivacyFetchAndCleanHtmlAsync()
    {
        string lang = Microsoft.Maui.Storage.Preferences.Get("app_lang", "en");
        string url = $"https://legal.example/legal/privacy.html?lang={lang}";
        using var client = new HttpClient();
        string rawHtml = await client.GetStringAsync(url);

        // Ustawienie wyświetlania tekstu na wybranym języku
        string replacedHtml = System.Text.RegularExpressions.Regex.Replace(
    rawHtml,
    @"<div[^>]*id\s*=\s*[""']content-(pl|en|de)[""'][^>]*>",
    m =>
    {
        // Each matched opening div is replaced whole, so its other attributes are dropped. For
        // example, with lang "de", content-de gets display:block while content-pl and content-en
        // get display:none. A stored language other than pl, en or de hides all three.
        string divLang = m.Groups[1].Value.ToLower();
        return divLang == lang.ToLower()
            ? $"<div id=\"content-{divLang}\" style=\"display:block;\">"
            : $"<div id=\"content-{divLang}\" style=\"display:none;\">";
    },
    System.Text.RegularExpressions.RegexOptions.IgnoreCase
);
        // Wstrzyknięcie CSS
        string style = @"<style>
                            body { font-family: 'Open Sans', sans-serif; }
                            ul { margin-left: 20px; }
                            </style>";
        // string.Replace affects every "</head>"; if the page has none, no style is added.
        string withStyle = replacedHtml.Replace("</head>", style + "</head>");

        // Usuwanie przycisku "Powrót"
        string cleaned = System.Text.RegularExpressions.Regex.Replace(withStyle,
            @"<a id=""back-button"" href=""/"" class=""back-button"">&#8592; Powrót</a>",
            "",
            System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
        // The script signals once the bottom of the viewport is within 10 pixels of the page end.
        // With scrollHeight 2000 and innerHeight 800, that happens at scrollY 1190 or more. It
        // signals again on every further scroll event there.
        string finalHtml = cleaned.Replace("</body>", @"
            <script>
              document.addEventListener('scroll', function() {
                var scrollY = window.scrollY || window.pageYOffset;
                var visible = window.innerHeight;
                var totalHeight = document.body.scrollHeight;

                if (scrollY + visible >= totalHeight - 10) {
                  location.href = 'scrolled:end';
                }
              });
            </script>
            </body>"
            );

            return finalHtml;

    }
    /// <summary>
    /// Same pipeline as the privacy helper, including the language switch, style, back-link removal
    /// and scroll script, but it fetches the licence document.
    /// </summary>
    async Task<string> EULAFetchAndCleanHtmlAsync()
    {
        string lang = Microsoft.Maui.Storage.Preferences.Get("app_lang", "en");
        string url = $"https://legal.example/legal/eula.html?lang={lang}";
        using var client = new HttpClient();
        string rawHtml = await client.GetStringAsync(url);

        // Ustawienie wyświetlania tekstu na wybranym języku
        string replacedHtml = System.Text.RegularExpressions.Regex.Replace(
    rawHtml,
    @"<div[^>]*id\s*=\s*[""']content-(pl|en|de)[""'][^>]*>",
    m =>
    {
        string divLang = m.Groups[1].Value.ToLower();
        return divLang == lang.ToLower()
            ? $"<div id=\"content-{divLang}\" style=\"display:block;\">"
            : $"<div id=\"content-{divLang}\" style=\"display:none;\">";
    },
    System.Text.RegularExpressions.RegexOptions.IgnoreCase
);
        // Wstrzyknięcie CSS
        string style = @"<style>
                            body { font-family: 'Open Sans', sans-serif; }
                            ul { margin-left: 20px; }
                            </style>";
        string withStyle = replacedHtml.Replace("</head>", style + "</head>");

        // Usuwanie przycisku "Powrót"
        string cleaned = System.Text.RegularExpressions.Regex.Replace(withStyle,
            @"<a id=""back-button"" href=""/"" class=""back-button"">&#8592; Powrót</a>",
            "",
            System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
        string finalHtml = cleaned.Replace("</body>", @"
            <script>
              document.addEventListener('scroll', function() {
                var scrollY = window.scrollY || window.pageYOffset;
                var visible = window.innerHeight;
                var totalHeight = document.body.scrollHeight;

                if (scrollY + visible >= totalHeight - 10) {
                  location.href = 'scrolled:end';
                }
              });
            </script>
            </body>"
            );

            return finalHtml;

    }
    private async void LoadLegalText()
    {
        // Locked again while each document downloads, so the document still shown unlocks nothing.
        downloadError = true;
        try
        {
           string css;
            // The privacy policy comes first; after it is accepted, this same method loads the
            // licence.
            if (AcceptPrivacyCheck == false)
            {
               css = await PrivacyFetchAndCleanHtmlAsync();
            }
            else
            {
               css = await EULAFetchAndCleanHtmlAsync();
            }
           // Despite its name, css holds the whole rewritten page, which the WebView renders
           // directly.
           LegalWebView.Source = new HtmlWebViewSource { Html = css };

            // The scroll script signals the end of a document by navigating to "scrolled:end";
            // cancelling that navigation keeps the page shown. Which button unlocks depends on
            // AcceptPrivacyCheck at the time the event fires, so after the privacy step the same
            // signal enables the licence button, once the licence has loaded.
            LegalWebView.Navigating += (s, e) =>
            {
                if (e.Url == "scrolled:end")
                {
                    if (AcceptPrivacyCheck == false)
                    {
                        AcceptPrivacyButton.IsEnabled = true;
                    }
                    else if (downloadError == false)
                    {
                        AcceptEULAButton.IsEnabled = true;
                    }
                
                    e.Cancel = true;
                }
            };
            // Set only after the download and the WebView source both succeed; the accept buttons
            // and the licence's unlock check this flag before moving on.
            downloadError = false;
        }
        catch
        {
            // Any failure while fetching or rewriting ends up here; the buttons stay disabled and
            // the accept handlers ignore clicks.
            LegalWebView.Source = new HtmlWebViewSource
            {
                Html = $"<p style='color:red;'>{Lang.DownloadLegalError}</p>"
            };
            downloadError = true;
        }
    }
    private void AcceptPrivacyButton_Clicked(object sender, EventArgs e)
    {
        // Ignored while the current document has failed or is still loading.
        if (downloadError == false)
        {
            AcceptPrivacyCheck = true;
            AcceptPrivacyButton.IsVisible = false;
            AcceptEULAButton.IsVisible = true;
            // Reloads with AcceptPrivacyCheck true, so the licence is fetched and downloadError
            // stays set until it arrives.
            LoadLegalText();
        }
    }
    private async void AcceptEULAButton_Clicked(object sender, EventArgs e)
    {
        // Both flags are set before the download check, so they remain true even when navigation
        // is skipped.
        AcceptPrivacyCheck = true;
        AcceptEULACheck = true;
        if (downloadError == false)
        {
            // RegistrationPage receives both acceptance flags, each of which is true at this
            // point.
            await Navigation.PushAsync(new RegistrationPage(AcceptPrivacyCheck, AcceptEULACheck));
        }
    }
}
