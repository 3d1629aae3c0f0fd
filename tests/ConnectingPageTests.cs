using System.Text.Json;
using VelreLor.Standin;
using VelreLor.Views;

namespace VelreLor.Tests;

public class ConnectingPageTests : IDisposable
{
    private static readonly string Firmware = Path.Combine(AppContext.BaseDirectory, "Resources", "Firmware");
    private static readonly string DeviceFlash = Path.Combine(AppContext.BaseDirectory, "Tools", "Python", "device-flash.bin");
    /// <summary>
    /// xUnit builds a new instance for each test, so each test starts its own server in a fresh
    /// temporary state folder, and Dispose stops it.
    /// </summary>
    private readonly StandinServer server = new(Directory.CreateTempSubdirectory("velrelor").FullName);

    public ConnectingPageTests()
    {
        Ui.Culture("en");
        // The firmware folder is removed recursively; File.Delete does nothing when the flash file
        // is already missing.
        if (Directory.Exists(Firmware)) Directory.Delete(Firmware, true);
        File.Delete(DeviceFlash);
    }

    public void Dispose() => server.Dispose();

    /// <summary>Registers a new address through the app and verifies its mailed code.</summary>
    private async Task<Window> Connecting(string email = "device@example.com")
    {
        var window = await Ui.Start();
        await Ui.ToRegistration(window);
        await Ui.Send(window, email);
        await Ui.Until(() => Ui.Find<Entry>(window, "CodeEntry").IsVisible);
        await Ui.Type(window, "CodeEntry", Ui.MailedCode(server, email));
        await Ui.Click(window, "VerifyCodeButton");
        await Ui.Until(() => Ui.Shown(window) is ConnectingPage);
        StandinPlatform.Alerts.Clear();
        return window;
    }



    private static Task<string> Text(Window window, string label) => Ui.Run(() => Ui.Find<Label>(window, label).Text);

    private static Task<bool> Enabled(Window window, string button) => Ui.Run(() => Ui.Find<Button>(window, button).IsEnabled);

    private static Task<List<string>> Files(Window window) => Ui.Run(() => Ui.Find<Picker>(window, "FirmwarePicker").Items.ToList());

    private static async Task Check(Window window, string port)
    {
        await Ui.Type(window, "PortNameEntry", port);
        await Ui.Click(window, "CheckConnectionButton");
        await Ui.Until(() => !Ui.Find<ActivityIndicator>(window, "SpinnerCheck").IsVisible);
    }

    private static void Write(string name, byte[] data)
    {
        Directory.CreateDirectory(Firmware);
        File.WriteAllBytes(Path.Combine(Firmware, name), data);
    }

    [Fact]
    public async Task CheckConnectionAcceptsOnlyAPortNameAndOnlyTheDeviceAnswers()
    {
        var window = await Connecting();
        // Both an empty name and one with spaces and an ampersand count as no valid port name, and
        // both get the same prompt.
        foreach (var port in new[] { "", "COM5 & del" })
        {
            await Ui.Type(window, "PortNameEntry", port);
            await Ui.Click(window, "CheckConnectionButton");
            await Ui.Alerted(Lang.enterComPortPrompt);
            StandinPlatform.Alerts.Clear();
        }

        await Check(window, "COM9");
        Assert.Equal(Lang.ChipInfoLabel, await Text(window, "ChipInfoLabel"));
        Assert.False(await Enabled(window, "DownloadButton"));
        Assert.False(await Enabled(window, "UploadButton"));

        // 460800, 4 and this MAC are the values the test expects the COM5 device to report.
        await Check(window, "COM5");
        Assert.Equal(string.Format(Lang.baudrateCheckLabel, 460800), await Text(window, "BaudrateLabel"));
        Assert.Equal(string.Format(Lang.flashSizeCheckLabel, 4), await Text(window, "FlashSizeLabel"));
        Assert.Equal(string.Format(Lang.MacCheckLabel, "24:0a:c4:12:34:56"), await Text(window, "MacLabel"));
        Assert.Equal(Lang.ChipInfoCheckLabel, await Text(window, "ChipInfoLabel"));
        Assert.Equal(Lang.deviceDetectedLabel, await Text(window, "ConnectionStatusLabel"));
        Assert.True(await Enabled(window, "DownloadButton") && await Enabled(window, "UploadButton"));

        // A port that does not answer after one that did keeps nothing of that check.
        await Check(window, "COM9");
        Assert.False(await Enabled(window, "DownloadButton") || await Enabled(window, "UploadButton"));
        Assert.False(await Ui.Run(() => Ui.Find<Label>(window, "CheckConnectionLabel").IsVisible));
    }

    [Fact]
    public async Task BackupIsListedAndWrittenBackToTheDeviceAndReported()
    {
        // Random bytes let the later byte-for-byte comparisons show that the whole flash was
        // copied.
        var flash = new byte[4 * 1024 * 1024];
        Random.Shared.NextBytes(flash);
        File.WriteAllBytes(DeviceFlash, flash);
        var window = await Connecting();
        // The button is forced on before any check, so the click reaches the download handler,
        // which must answer with the port prompt and create no Firmware folder.
        await Ui.Run(() => { Ui.Find<Button>(window, "DownloadButton").IsEnabled = true; });
        await Ui.Click(window, "DownloadButton");
        await Ui.Alerted(Lang.enterComPortPrompt);
        Assert.False(Directory.Exists(Firmware));

        // A backup that esptool fails, here on a port with no device, is reported as failed.
        await Check(window, "COM9");
        // The failed COM9 check disables the button again, so it is forced on once more.
        await Ui.Run(() => { Ui.Find<Button>(window, "DownloadButton").IsEnabled = true; });
        await Ui.Click(window, "DownloadButton");
        await Ui.Alerted(Lang.firmwareDownloadErrorMessage);
        // GetFiles would throw if the folder were missing, so this asserts that the folder now
        // exists but holds no partial backup.
        Assert.Empty(Directory.GetFiles(Firmware));

        await Check(window, "COM5");
        await Ui.Click(window, "DownloadButton");
        await Ui.Until(() => StandinPlatform.Alerts.Any(a => a.Title == Lang.Success));
        var backup = Assert.Single(Directory.GetFiles(Firmware));
        // The name starts with the MAC from the COM5 check: 24:0a:c4:12:34:56, upper-cased without
        // colons, gives 240AC4123456. After it come eight digits, an underscore and six digits.
        Assert.Matches(@"^240AC4123456_\d{8}_\d{6}\.bin$", Path.GetFileName(backup));
        Assert.Equal(flash, File.ReadAllBytes(backup));
        var shown = Assert.Single(await Files(window));
        // Only the start is compared: the file name followed by Lang.addedLabelFragmentacLabel.
        Assert.StartsWith(Path.GetFileName(backup) + Lang.addedLabelFragmentacLabel, shown);

        // Zeroing the flash first means the equality below can hold only if the upload wrote the
        // backup back.
        File.WriteAllBytes(DeviceFlash, new byte[flash.Length]);
        await Ui.Run(() => { Ui.Find<Picker>(window, "FirmwarePicker").SelectedIndex = 0; });
        await Ui.Click(window, "UploadButton");
        await Ui.Until(() => Ui.Find<Label>(window, "UploadSuccess").Text == Lang.Success);
        Assert.Equal(flash, File.ReadAllBytes(DeviceFlash));
        // Single requires exactly one report line, and the file name in it carries no .bin
        // extension.
        var report = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadLines(Path.Combine(server.StateDirectory, "uploads.jsonl")).Single());
        Assert.Equal("device@example.com", report!["Email"]);
        Assert.Equal("240AC4123456", report["MacAddress"]);
        Assert.Equal(Path.GetFileNameWithoutExtension(backup), report["FirmwareFileName"]);
    }

    [Fact]
    public async Task ListHidesCompanionsPutsVelreLorFirstAndWritesItsThreeParts()
    {
        // The -bootloader and -partition-table files belong to VelreLor_2.bin and must not be
        // listed. VelreLor_2.bin comes first under its bare name, and other.bin follows with the
        // added suffix.
        Write("other.bin", new byte[] { 1 });
        Write("VelreLor_2.bin", new byte[] { 2, 2 });
        Write("VelreLor_2-bootloader.bin", new byte[] { 3, 3 });
        Write("VelreLor_2-partition-table.bin", new byte[] { 4, 4 });
        var window = await Connecting();
        var files = await Files(window);
        Assert.Equal("VelreLor_2.bin", files[0]);
        Assert.StartsWith("other.bin" + Lang.addedLabelFragmentacLabel, Assert.Single(files.Skip(1)));
        Assert.Equal(0, await Ui.Run(() => Ui.Find<Picker>(window, "FirmwarePicker").SelectedIndex));

        Write("new.bin", new byte[] { 5 });
        await Ui.Click(window, "RefreshFirmwareList");
        Assert.Equal(3, (await Files(window)).Count);

        await Check(window, "COM5");
        await Ui.Click(window, "UploadButton");
        await Ui.Until(() => Ui.Find<Label>(window, "UploadSuccess").Text == Lang.Success);
        var flash = File.ReadAllBytes(DeviceFlash);
        // With the preselected VelreLor_2.bin, one upload must put the bootloader file at 0x1000,
        // the partition table at 0x8000 and the main file at 0x10000. Each checked range is the
        // file's two bytes followed by one 0xFF byte.
        Assert.Equal(new byte[] { 3, 3, 0xFF }, flash[0x1000..0x1003]);
        Assert.Equal(new byte[] { 4, 4, 0xFF }, flash[0x8000..0x8003]);
        Assert.Equal(new byte[] { 2, 2, 0xFF }, flash[0x10000..0x10003]);
        Assert.Contains("\"VelreLor_2\"", File.ReadAllText(Path.Combine(server.StateDirectory, "uploads.jsonl")));
    }

    [Fact]
    public async Task DeleteRefusesProductFilesAndDeletesOthersOnlyAfterYes()
    {
        Write("GrillEye_1.bin", new byte[] { 1 });
        Write("old.bin", new byte[] { 2 });
        var window = await Connecting();
        var picker = await Ui.Run(() => Ui.Find<Picker>(window, "FirmwarePicker"));
        // IndexOf on the bare name only works because GrillEye_1.bin is listed without the suffix;
        // old.bin has the suffix and needs StartsWith below.
        await Ui.Run(() => { picker.SelectedIndex = picker.Items.IndexOf("GrillEye_1.bin"); });
        await Ui.Click(window, "DeleteFirmwareButton");
        await Ui.Until(() => StandinPlatform.Alerts.Any(a => a.Title == Lang.DeniedTitle));
        Assert.True(File.Exists(Path.Combine(Firmware, "GrillEye_1.bin")));

        await Ui.Run(() => { picker.SelectedIndex = picker.Items.ToList().FindIndex(i => i.StartsWith("old.bin")); });
        StandinPlatform.AnswerNo = true;
        await Ui.Click(window, "DeleteFirmwareButton");
        await Ui.Alerted(string.Format(Lang.ConfirmFileDeletionTemplate, "old.bin"));
        // An answered no gives nothing to wait for, so the delay gives a wrong deletion time to
        // happen before the file is checked.
        await Task.Delay(300);
        Assert.True(File.Exists(Path.Combine(Firmware, "old.bin")));

        StandinPlatform.AnswerNo = false;
        await Ui.Click(window, "DeleteFirmwareButton");
        await Ui.Alerted(Lang.FileDeletedMessage);
        Assert.False(File.Exists(Path.Combine(Firmware, "old.bin")));
        Assert.Single(await Files(window));
    }

    [Fact]
    public async Task ScanGivesUpAfter30SecondsAndRetryScansAgain()
    {
        var window = await Connecting();
        // Right after reaching the page the status shows scanning. The retry button appears only
        // once the scan gives up and the status switches to not detected.
        Assert.Equal(Lang.ScanningReconnectThermometerMessage, await Text(window, "ConnectionStatusLabel"));
        await Ui.Until(() => Ui.Find<Button>(window, "RetryScanButton").IsVisible, 40);
        Assert.Equal(Lang.Cp210xDeviceNotDetectedMessage, await Text(window, "ConnectionStatusLabel"));
        await Ui.Click(window, "RetryScanButton");
        // Retry restarts the scan at once: the scanning message is back and the button is hidden
        // again.
        Assert.Equal(Lang.ScanningReconnectThermometerMessage, await Text(window, "ConnectionStatusLabel"));
        Assert.False(await Ui.Run(() => Ui.Find<Button>(window, "RetryScanButton").IsVisible));
    }
}
