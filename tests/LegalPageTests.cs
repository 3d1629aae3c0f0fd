using VelreLor.Standin;
using VelreLor.Views;

namespace VelreLor.Tests;

public class LegalPageTests
{
    [Fact]
    public async Task PrivacyDocumentShowsOnlyTheSavedLanguage()
    {
        using var server = new StandinServer(Directory.CreateTempSubdirectory("velrelor").FullName);
        var window = await Ui.Start();
        await Ui.Confirm(window, "de");
        await Ui.Until(() => Ui.Html(window).Contains("Datenschutz"));
        var html = await Ui.Run(() => Ui.Html(window));
        Assert.Contains("<div id=\"content-de\" style=\"display:block;\">", html);
        Assert.Contains("<div id=\"content-pl\" style=\"display:none;\">", html);
        Assert.Contains("<div id=\"content-en\" style=\"display:none;\">", html);
        Assert.Contains("<style>", html);
        Assert.Contains("location.href = 'scrolled:end'", html);
        Assert.DoesNotContain("back-button", html);
    }

    [Fact]
    public async Task EachDocumentUnlocksItsButtonAtItsEndAndTheLicenceLeadsToRegistration()
    {
        using var server = new StandinServer(Directory.CreateTempSubdirectory("velrelor").FullName);
        var window = await Ui.Start();
        await Ui.Confirm(window, "en");
        await Ui.Until(() => Ui.Html(window).Contains("Privacy policy"));
        Assert.False(await Ui.Run(() => Ui.Find<Button>(window, "AcceptPrivacyButton").IsEnabled));
        await Ui.ScrolledToEnd(window);
        var eula = await Ui.Run(() => Ui.Find<Button>(window, "AcceptEULAButton"));
        // While the licence downloads, the privacy policy's end, still shown, unlocks nothing.
        await Ui.Run(() =>
        {
            // These three steps run together while the licence downloads. The scroll event and the
            // licence click that follow the privacy click must leave the licence button disabled.
            Ui.Find<Button>(window, "AcceptPrivacyButton").SendClicked();
            Ui.Scrolled(window);
            eula.SendClicked();
        });

        await Ui.Until(() => Ui.Html(window).Contains("Licence agreement"));
        Assert.True(await Ui.Run(() => eula.IsVisible && !eula.IsEnabled));
        await Ui.ScrolledToEnd(window);
        Assert.True(await Ui.Run(() => eula.IsEnabled));
        await Ui.Run(() => eula.SendClicked());
        await Ui.Until(() => Ui.Shown(window) is RegistrationPage);
    }

    [Fact]
    public async Task WithTheServerDownTheErrorShowsAndNeitherButtonLeadsOn()
    {
        // Disposing the server kills its process but leaves HttpClient.DefaultProxy pointing at
        // its port, so every download fails.
        new StandinServer(Directory.CreateTempSubdirectory("velrelor").FullName).Dispose();
        var window = await Ui.Start();
        await Ui.Confirm(window, "en");
        Ui.Culture("en");
        await Ui.Until(() => Ui.Html(window).Contains(Lang.DownloadLegalError));
        await Ui.ScrolledToEnd(window);
        await Ui.Click(window, "AcceptPrivacyButton");
        await Ui.Click(window, "AcceptEULAButton");
        await Task.Delay(500);
        Assert.IsType<LegalPage>(await Ui.Run(() => Ui.Shown(window)));
        // The licence button stays hidden, so accepting the privacy policy over the error page did
        // not move on.
        Assert.False(await Ui.Run(() => Ui.Find<Button>(window, "AcceptEULAButton").IsVisible));
    }
}
