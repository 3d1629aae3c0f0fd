/*
 * Exercises the registration page against a StandinServer that each test gets in its own temporary
 * folder and disposes afterwards. Every test first reaches the page with Ui.ToRegistration, which
 * confirms English and accepts both legal documents. Submissions go through Send, which fills in
 * the name "Anna" and the given address. The codes the server mails are read back from per-address
 * files in its Outbox. Because Ui.Start clears the recorded alerts, each Alerted check only sees
 * alerts raised since the latest start.
 */
using VelreLor.Standin;
using VelreLor.Views;

namespace VelreLor.Tests;

public class RegistrationPageTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets a fresh server and an empty
    /// outbox.
    /// </summary>
    private readonly StandinServer server = new(Directory.CreateTempSubdirectory("velrelor").FullName);

    public RegistrationPageTests() => Ui.Culture("en");

    public void Dispose() => server.Dispose();

    private async Task<Window> Registration()
    {
        var window = await Ui.Start();
        await Ui.ToRegistration(window);
        return window;
    }



    private async Task<Window> Send(string email)
    {
        var window = await Registration();
        await Ui.Send(window, email);
        return window;
    }

    [Fact]
    public async Task IncompleteEntriesAreRefused()
    {
        // The page is checked in this order: an email without a name gives EntryError, a name with
        // the address "anna@example" gives EmailError, and verifying with no code gives CodeError.
        var window = await Registration();
        await Ui.Type(window, "EmailAddress", "anna@example.com");
        await Ui.Click(window, "SendActivationCode");
        await Ui.Alerted(Lang.EntryError);
        await Ui.Type(window, "NameOrCompany", "Anna");
        await Ui.Type(window, "EmailAddress", "anna@example");
        await Ui.Click(window, "SendActivationCode");
        await Ui.Alerted(Lang.EmailError);
        await Ui.Click(window, "VerifyCodeButton");
        await Ui.Alerted(Lang.CodeError);
        // No file for the refused address shows that nothing was mailed.
        Assert.False(File.Exists(Path.Combine(server.Outbox, "anna@example.txt")));
    }

    [Fact]
    public async Task NewAddressRegistersAndOnlyItsMailedCodeOpensConnectingPage()
    {
        var window = await Send("new@example.com");
        await Ui.Alerted(Lang.SendSuccess);
        await Ui.Until(() => Ui.Find<Entry>(window, "CodeEntry").IsVisible);
        Assert.True(await Ui.Run(() => Ui.Find<Button>(window, "VerifyCodeButton").IsVisible));
        Assert.True(await Ui.Run(() => Ui.Find<ActivityIndicator>(window, "Spinner").IsVisible));
        // After a send, the send button is disabled and its text starts with the "again" label
        // followed by a space and more text.
        Assert.False(await Ui.Run(() => Ui.Find<Button>(window, "SendActivationCode").IsEnabled));
        Assert.StartsWith(Lang.SendActivationCodeAgain + " ", await Ui.Run(() => Ui.Find<Button>(window, "SendActivationCode").Text));

        var code = Ui.MailedCode(server, "new@example.com");
        // This chooses a wrong code that is sure to differ from the mailed one. If the mailed code
        // is 000000 it types 111111, otherwise 000000. The wrong code must raise CodeExpired and
        // leave the page in place.
        await Ui.Type(window, "CodeEntry", code == "000000" ? "111111" : "000000");
        await Ui.Click(window, "VerifyCodeButton");
        await Ui.Alerted(Lang.CodeExpired);
        Assert.IsType<RegistrationPage>(await Ui.Run(() => Ui.Shown(window)));

        await Ui.Type(window, "CodeEntry", code);
        await Ui.Click(window, "VerifyCodeButton");
        await Ui.Alerted(Lang.CodeCorrect);
        await Ui.Until(() => Ui.Shown(window) is ConnectingPage);
    }

    [Fact]
    public async Task UnverifiedAddressGetsANewCodeAndAVerifiedOneGoesStraightOn()
    {
        await Send("again@example.com");
        await Ui.Alerted(Lang.SendSuccess);
        var first = Ui.MailedCode(server, "again@example.com");

        // A second send to an address that has not been verified is answered with SendSuccessAgain
        // and a new code, which must differ from the first.
        var window = await Send("again@example.com");
        await Ui.Alerted(Lang.SendSuccessAgain);
        var second = Ui.MailedCode(server, "again@example.com");
        await Ui.Type(window, "CodeEntry", second);
        await Ui.Click(window, "VerifyCodeButton");
        await Ui.Alerted(Lang.CodeCorrect);
        Assert.True(first != second, "the same code was mailed twice");

        // Once verified, a third send skips the code step and moves straight to ConnectingPage.
        window = await Send("again@example.com");
        await Ui.Alerted(Lang.ActivationCodeActivated);
        await Ui.Until(() => Ui.Shown(window) is ConnectingPage);
    }

    [Fact]
    public async Task WithTheServerDownSendFailsToConnect()
    {
        var window = await Registration();
        server.Dispose();
        await Ui.Send(window, "down@example.com");
        // StartsWith is used because the alert carries more text after Lang.FailedConnect, so the
        // exact match in Alerted would fail.
        await Ui.Until(() => StandinPlatform.Alerts.Any(a => a.Message.StartsWith(Lang.FailedConnect)));
    }
}
