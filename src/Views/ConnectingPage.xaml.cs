/*
 * Finds a serial port that appears after the page opens, then probes the chip on that port through
 * esptool, run by a bundled Python. It can then read the whole flash into a backup file or write a
 * chosen image back, and it reports each successful write to a web endpoint. The connection check
 * fills SelectedPortName, SelectedBaudRate, FlashSize and MACDevice, and the download and upload
 * handlers reuse these fields. It also enables the download and upload buttons, so it has to run
 * first. Progress bars are estimated on timers from byte counts and baud rate, not from tool
 * output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Timers;
using System.Security.Principal;
using VelreLor.Models;
using System.Management;
using VelreLor.Resources.Strings;

namespace VelreLor.Views;

public partial class ConnectingPage : ContentPage
{
    /// <summary>
    /// Sent with the device MAC in the report after a successful upload.
    /// </summary>
    private readonly string _email;
    private readonly string _name;

    /// <summary>
    /// Labels are translated before the scan starts, so the scan's status texts are not overwritten
    /// by the default texts; the firmware list is independent of both.
    /// </summary>
    public ConnectingPage(string name, string email)
    {
        InitializeComponent();
        _email = email;
        _name = name;
        Translation();
        StartDetectingNewComPort();
        LoadFirmwareList();
    }

    /// <summary>
    /// Fills every visible text from the localized resources; the three step labels share one
    /// resource string.
    /// </summary>
    private void Translation()
    {
        DeleteFirmwareButton.Text = Lang.DeleteSelectedFile;
        UploadButton.Text = Lang.UploadFirmware;
        RefreshFirmwareList.Text = Lang.RefreshFirmwareList;
        FirmwarePicker.Title = Lang.FirmwarePicker;
        SelectFirmwareLabel.Text = Lang.SelectFirmwareLabel;
        DownloadButton.Text = Lang.DownloadButton;
        BaudrateLabel.Text = Lang.BaudrateLabel;
        FlashSizeLabel.Text = Lang.FlashSizeLabel;
        ChipInfoLabel.Text = Lang.ChipInfoLabel;
        MacLabel.Text = Lang.MacLabel;
        CheckConnectionButton.Text = Lang.CheckConnectionButton;
        PortNameEntry.Placeholder = Lang.PortNameEntry;
        RetryScanButton.Text = Lang.RetryScanButton;
        ConnectionStatusLabel.Text = Lang.ConnectionStatusLabel;
        uploadFirmwareToDeviceLabel.Text = Lang.uploadFirmwareToDeviceLabel;
        BackupFirmware.Text = Lang.BackupFirmware;
        StepButtonLabel1.Text = Lang.StepButtonLabel;
        StepButtonLabel2.Text = Lang.StepButtonLabel;
        StepButtonLabel3.Text = Lang.StepButtonLabel;
    }
    
    /// <summary>
    /// Estimates read time as FlashSize*8 bits at 80% of the baud rate, e.g. 4 MB = 4194304 bytes
    /// at 460800 baud gives 33554432 / 368640 ≈ 91 s. With no flash size known, no timer starts and
    /// the bar keeps the caller's 0.01 until StopVirtualProgress sets it to 1.0.
    /// </summary>
    private void StartVirtualProgress(int baudRate)
    {
        if (FlashSize <= 0)
            return;

        virtualProgressCancellation = new CancellationTokenSource();
        virtualProgressStartTime = DateTime.UtcNow;

        firmwareDownloadCompleted = false;
        extraMinuteAdded = false;

        // The 0.8 factor allows for protocol overhead, so the estimate runs longer than raw line
        // speed.
        double expectedDataRate = baudRate * 0.8;
        double estimatedTotalSeconds = (FlashSize * 8) / expectedDataRate;
        virtualProgressDuration = estimatedTotalSeconds;

        // Dispatcher timer ticking every 100 ms on the UI thread; returning false ends it, so a
        // cancel takes effect on the next tick.
        Microsoft.Maui.Controls.Application.Current.Dispatcher.StartTimer(TimeSpan.FromMilliseconds(100), () =>
        {
            if (virtualProgressCancellation.IsCancellationRequested)
                return false;

            var elapsed = (DateTime.UtcNow - virtualProgressStartTime).TotalSeconds;
            double progress = Math.Min(elapsed / virtualProgressDuration, 1.0);

            // Once the bar reaches 90% while the read is still running, the duration is stretched
            // by 60 s, but only once per run: the 91 s example becomes 151 s.
            if (progress >= 0.9 && !extraMinuteAdded && !firmwareDownloadCompleted)
            { virtualProgressDuration += 60; extraMinuteAdded = true; }

            double remainingSeconds = Math.Max(virtualProgressDuration - elapsed, 0);
            // Rounded up, so 91 s left shows as 2 minutes and only a finished estimate shows 0.
            int remainingMinutes = (int)Math.Ceiling(remainingSeconds / 60.0);

            MainThread.BeginInvokeOnMainThread(() =>
            {
                DownloadProgress.Progress = progress;
                DownloadProgressPercentLabel.Text = string.Format(Lang.DownloadProgressTemplate, (int)(progress * 100), remainingMinutes);
            });
            return true;
        });
    }
    
    /// <summary>
    /// Setting the completion flag first keeps a pending tick from adding the extra minute; the
    /// null-conditional cancel also covers a run where StartVirtualProgress returned early.
    /// </summary>
    private void StopVirtualProgress()
    {
        firmwareDownloadCompleted = true;
        virtualProgressCancellation?.Cancel();
        MainThread.BeginInvokeOnMainThread(() => { DownloadProgress.Progress = 1.0; DownloadProgressPercentLabel.Text = Lang.DownloadProgressFinish; });
    }

    private async void OnCheckConnectionClicked(object sender, EventArgs e)
    {
        if (string.IsNullOrWhiteSpace(PortNameEntry.Text)) { await DisplayAlert(Lang.Error, Lang.enterComPortPrompt, Lang.OK); return; }

        // The port name is placed unquoted into esptool's command line, so only letters, digits
        // and _ . / - are accepted; a space or quote would split or break the arguments.
        if (!System.Text.RegularExpressions.Regex.IsMatch(PortNameEntry.Text.Trim(), @"^[A-Za-z0-9_./-]+$")) { await DisplayAlert(Lang.Error, Lang.enterComPortPrompt, Lang.OK); return; }

        try
        {
            SelectedPortName = PortNameEntry.Text.Trim();
            // Each check starts with no answering baud rate and the buttons locked, so nothing of
            // an earlier check stands for this port.
            SelectedBaudRate = 0; DownloadButton.IsEnabled = false; UploadButton.IsEnabled = false; CheckConnectionLabel.IsVisible = false;
            
            // Stops the automatic port scan so its timer cannot change the port entry or status
            // label during the check.
            cancellationTokenSource?.Cancel();
            ConnectionSpinner.IsRunning = false; ConnectionSpinner.IsVisible = false;
            RetryScanButton.IsVisible = true;

            SpinnerCheck.IsRunning = true;
            SpinnerCheck.IsVisible = true;

            string pythonExePath = Path.Combine(AppContext.BaseDirectory, "Tools", "Python", "python.exe");

            // Tried from fastest to slowest, and the first rate whose flash_id output names a
            // manufacturer or device wins. For example, if 460800 fails and 230400 answers, 115200
            // is never tried.
            int[] baudRates = { 460800, 230400, 115200 };
            foreach (var baud in baudRates)
            {
                BaudrateLabel.Text = string.Format(Lang.BaudrateCheckingTemplate, baud);
                var psiFlash = new ProcessStartInfo
                {
                    FileName = pythonExePath,
                    Arguments = $"-m esptool --chip esp32 --port {SelectedPortName} --baud {baud} flash_id",
                    WorkingDirectory = Path.Combine(AppContext.BaseDirectory, "Tools", "Python"),
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };

                using var process = new Process();
                process.StartInfo = psiFlash;
                // Each probe waits for esptool to exit, so a port that does not answer costs that
                // process's full timeout before the next rate is tried.
                process.Start();
                string output = await process.StandardOutput.ReadToEndAsync();
                await process.WaitForExitAsync();

                if (output.Contains("Manufacturer") || output.Contains("Device"))
                {
                    SelectedBaudRate = baud;
                    BaudrateLabel.Text = string.Format(Lang.baudrateCheckLabel, baud);

                    if (output.Contains("Detected flash size"))
                    {
                        // For a line such as "Detected flash size: 4MB", the text after the last
                        // colon is "4MB", giving 4 and FlashSize 4194304. A value without "MB"
                        // leaves FlashSize at its earlier value, and a non-integer number throws
                        // into the catch below.
                        var flashLine = output.Split('\n').FirstOrDefault(x => x.Contains("Detected flash size"));
                        if (flashLine != null)
                        {
                            var flashSizeStr = flashLine.Split(':').LastOrDefault()?.Trim();
                            if (flashSizeStr != null && flashSizeStr.EndsWith("MB"))
                            {
                                int flashSizeMB = int.Parse(flashSizeStr.Replace("MB", "").Trim());
                                FlashSize = flashSizeMB * 1024 * 1024;
                                FlashSizeLabel.Text = string.Format(Lang.flashSizeCheckLabel, flashSizeMB);
                            }
                        }
                    }

                    break;
                }
            }

            // With no baud rate answering there is no chip to read a MAC or report from.
            if (SelectedBaudRate == 0) { SpinnerCheck.IsRunning = false; SpinnerCheck.IsVisible = false; return; }

            // Reads the MAC at the rate that just answered; --no-stub talks to the chip's ROM
            // loader directly instead of uploading esptool's stub.
            var psiMac = new ProcessStartInfo
            {
                FileName = pythonExePath,
                Arguments = $"-m esptool --chip esp32 --port {SelectedPortName} --baud {SelectedBaudRate} --no-stub read_mac",
                WorkingDirectory = Path.Combine(AppContext.BaseDirectory, "Tools", "Python"),
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                CreateNoWindow = true
            };

            using var macProcess = new Process();
            macProcess.StartInfo = psiMac;
            macProcess.Start();
            string macOutput = await macProcess.StandardOutput.ReadToEndAsync();
            await macProcess.WaitForExitAsync();

            if (macOutput.Contains("MAC:"))
            {
                // Takes the text after "MAC:" on the first line that has it, e.g.
                // "aa:bb:cc:dd:ee:ff", which becomes "AABBCCDDEEFF" in MACDevice. When no MAC line
                // is found, MACDevice keeps its earlier value, which starts as empty.
                string macAddress = macOutput.Split('\n')
                    .FirstOrDefault(x => x.Contains("MAC:"))?
                    .Split("MAC:")[1].Trim() ?? "Nieznany MAC";

                MACDevice = macAddress.Replace(":", "").ToUpperInvariant();
                MacLabel.Text = string.Format(Lang.MacCheckLabel, macAddress);
            }

            ChipInfoLabel.Text = Lang.ChipInfoCheckLabel;

            SpinnerCheck.IsRunning = false;
            SpinnerCheck.IsVisible = false;
            // Enabling these buttons is the gate that OnDownloadFirmwareClicked checks before
            // reading the flash.
            if (SelectedBaudRate > 0)
            {
                ConnectionStatusLabel.Text = Lang.deviceDetectedLabel;
                ConnectionStatusLabel.TextColor = Colors.Green;
                CheckConnectionLabel.IsVisible = true; CheckConnectionLabel.Text = Lang.CheckConnectionLabel; CheckConnectionLabel.TextColor = Colors.Green;
                DownloadButton.IsEnabled = true; UploadButton.IsEnabled = true;
            }
        }
        catch(Exception ex)
        {
            SpinnerCheck.IsRunning = false;
            SpinnerCheck.IsVisible = false;

            await DisplayAlert(Lang.Error, string.Format(Lang.errorDuringCheckingText, ex.Message), Lang.OK);
        }
    }

    /// <summary>
    /// Snapshot of port names taken when a scan starts; only ports that differ from it count as the
    /// device.
    /// </summary>
    private string[] initialPorts = Array.Empty<string>();
    /// <summary>
    /// Uppercase hex without separators; it prefixes backup file names and goes into the upload
    /// report.
    /// </summary>
    private string MACDevice = "";
    private string SelectedPortName = "";

    /// <summary>
    /// Lists the *.bin images in Resources/Firmware and leaves out bootloader and partition-table
    /// companions, which are only found again by name during upload. Files with a product marker in
    /// their name show their plain name; others show the name plus creation time through a
    /// template. Upload and selection cut the display text at the localized "added" fragment to
    /// recover the file name, so that template and fragment have to agree. Any exception leaves the
    /// picker as it was.
    /// </summary>
    private void LoadFirmwareList()
    {
        try
        {
            string firmwareFolderPath = Path.Combine(AppContext.BaseDirectory, "Resources", "Firmware");
            if (!Directory.Exists(firmwareFolderPath))
            {
                // A single message item stands in for an empty list; the selection handler
                // recognizes this text and disables deletion.
                FirmwarePicker.ItemsSource = new System.Collections.Generic.List<string> { Lang.NoFilesFoundMessage };
                return;
            }

            var firmwareFiles = Directory.GetFiles(firmwareFolderPath, "*.bin")
                .Where(file =>
                    !Path.GetFileName(file).Contains("-bootloader", StringComparison.OrdinalIgnoreCase) &&
                    !Path.GetFileName(file).Contains("-partition-table", StringComparison.OrdinalIgnoreCase))
                .Select(file =>
                {
                    var fileInfo = new FileInfo(file);
                    return new
                    {
                        FileName = Path.GetFileName(file),
                        DisplayName = Path.GetFileName(file).Contains("VelreLor", StringComparison.OrdinalIgnoreCase) ||
                                      Path.GetFileName(file).Contains("GrillEye", StringComparison.OrdinalIgnoreCase)
                                      ? Path.GetFileName(file)
                                      : string.Format(Lang.firmwareFileAddedTextTemplate, Path.GetFileName(file), fileInfo.CreationTime.ToString("yyyy-MM-dd HH:mm"))
                    };
                }).ToList();

            if (firmwareFiles.Count == 0)
            {
                FirmwarePicker.ItemsSource = new System.Collections.Generic.List<string> { Lang.NoFilesFoundMessage };
                return;
            }

            // The first file with this marker is moved to the top and preselected, so the usual
            // image is ready for upload without choosing.
            var velreLorFile = firmwareFiles.FirstOrDefault(f => f.FileName.Contains("VelreLor", StringComparison.OrdinalIgnoreCase));
            if (velreLorFile != null)
            {
                firmwareFiles.Remove(velreLorFile);
                firmwareFiles.Insert(0, velreLorFile);
            }

            FirmwarePicker.ItemsSource = firmwareFiles.Select(f => f.DisplayName).ToList();

            if (velreLorFile != null)
                FirmwarePicker.SelectedIndex = 0;
        }
        catch (Exception)
        {
        }
    }

    private void OnRefreshFirmwareClicked(object sender, EventArgs e)
    {
        LoadFirmwareList();
    }

    /// <summary>
    /// Reads the whole flash of the checked device into a new file in the firmware folder, then
    /// reloads the picker so the backup can be chosen for upload.
    /// </summary>
    private async void OnDownloadFirmwareClicked(object sender, EventArgs e)
    {
        if (string.IsNullOrWhiteSpace(SelectedPortName)) { await DisplayAlert(Lang.Error, Lang.enterComPortPrompt, Lang.OK); return; }

        // The button is enabled only after a successful connection check, so this guards against
        // reading with no answering baud rate.
        if (!DownloadButton.IsEnabled)
        {
            await DisplayAlert(Lang.Error, Lang.checkConnectionFirstWarning, Lang.OK);
            return;
        }

        try
        {
            DownloadProgress.IsVisible = true;
            DownloadProgress.Progress = 0.01;
            DownloadSpinner.IsRunning = true;
            DownloadSpinner.IsVisible = true;
            DownloadProgressPercentLabel.IsVisible = true;

            string firmwareFolderPath = Path.Combine(AppContext.BaseDirectory, "Resources", "Firmware");
            if (!Directory.Exists(firmwareFolderPath))
            {
                Directory.CreateDirectory(firmwareFolderPath);
            }

            string timestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
            // Named as the MAC, an underscore and a local timestamp to the second, so repeated
            // backups of one device get distinct names.
            string firmwareFileName = MACDevice + "_" + timestamp + ".bin";
            string firmwarePath = Path.Combine(firmwareFolderPath, firmwareFileName);

            string pythonExePath = Path.Combine(AppContext.BaseDirectory, "Tools", "Python", "python.exe");
            // "read_flash 0 ALL" reads from address 0 to the detected end of flash; the path is
            // quoted because the application folder may contain spaces.
            string arguments = $"-m esptool --chip esp32 --port {SelectedPortName} --baud {SelectedBaudRate} read_flash 0 ALL \"{firmwarePath}\"";

            var psi = new ProcessStartInfo
            {
                FileName = pythonExePath,
                Arguments = arguments,
                WorkingDirectory = Path.Combine(AppContext.BaseDirectory, "Tools", "Python"),
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                CreateNoWindow = true
            };

            using var process = new Process();
            process.StartInfo = psi;
            // The estimate starts before the process so the bar moves from the first tick.
            StartVirtualProgress(SelectedBaudRate);
            process.Start();
            // Asynchronous reading drains the redirected pipes; without it esptool could block
            // once a pipe buffer filled. The lines themselves are not used here.
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            
            await process.WaitForExitAsync();
            StopVirtualProgress();

            if (process.ExitCode == 0)
            {
                DownloadProgress.Progress = 1;
                DownloadProgressPercentLabel.Text = "100%";
                await DisplayAlert(Lang.Success, string.Format(Lang.firmwareSavedMessageTemplate, firmwareFileName), Lang.OK);
                // A backup name carries no product marker, so it appears in the list with its
                // creation time.
                LoadFirmwareList();
            }
            else
            {
                await DisplayAlert(Lang.Error, Lang.firmwareDownloadErrorMessage, Lang.OK);
            }

            DownloadSpinner.IsRunning = false;
            DownloadSpinner.IsVisible = false;
            DownloadProgressPercentLabel.IsVisible = false;
        }
        catch (Exception ex)
        {
            DownloadSpinner.IsRunning = false;
            DownloadSpinner.IsVisible = false;
            DownloadProgressPercentLabel.IsVisible = false;
            await DisplayAlert(Lang.Error, string.Format(Lang.firmwareDownloadErrorTemplate, ex.Message), Lang.OK);
        }
    }

    /// <summary>
    /// Writes the selected image to the port chosen in the check and reports a success to the web
    /// endpoint. Unlike download, it only requires a port name and a selection.
    /// </summary>
    private async void OnUploadFirmwareClicked(object sender, EventArgs e)
    {
        if (string.IsNullOrWhiteSpace(SelectedPortName))
        {
            await DisplayAlert(Lang.Error, Lang.enterComPortPrompt, Lang.OK);
            return;
        }

        if (FirmwarePicker.SelectedIndex == -1)
        {
            await DisplayAlert(Lang.Error, Lang.selectFirmwareToUploadMessage, Lang.OK);
            return;
        }

        string fileName = FirmwarePicker.SelectedItem?.ToString();

        if (string.IsNullOrEmpty(fileName))
        {
            await DisplayAlert(Lang.Error, Lang.selectFirmwareToUploadMessage, Lang.OK);
            return;
        }

        // Cuts the display text back to the file name, as in OnFirmwareSelectedIndexChanged.
        fileName = fileName.Split(Lang.addedLabelFragmentacLabel, StringSplitOptions.None)[0].Trim();

        // Companion files are found by the same base name with -bootloader and -partition-table
        // suffixes, the ones LoadFirmwareList hides.
        string firmwarePath = Path.Combine(AppContext.BaseDirectory, "Resources", "Firmware", Path.GetFileNameWithoutExtension(fileName) + ".bin");
        string bootloaderPath = Path.Combine(AppContext.BaseDirectory, "Resources", "Firmware", Path.GetFileNameWithoutExtension(fileName) + "-bootloader.bin");
        string partitionTablePath = Path.Combine(AppContext.BaseDirectory, "Resources", "Firmware", Path.GetFileNameWithoutExtension(fileName) + "-partition-table.bin");

        // Missing files add nothing, so with none present the total stays 0.
        long totalBytesToSend = 0;
        if (File.Exists(firmwarePath)) totalBytesToSend += new FileInfo(firmwarePath).Length;
        if (File.Exists(bootloaderPath)) totalBytesToSend += new FileInfo(bootloaderPath).Length;
        if (File.Exists(partitionTablePath)) totalBytesToSend += new FileInfo(partitionTablePath).Length;

        try
        {
            UploadProgress.IsVisible = true;
            UploadProgress.Progress = 0.01;
            UploadSpinner.IsRunning = true;
            UploadSpinner.IsVisible = true;
            UploadProgressPercentLabel.IsVisible = true;

            string pythonExePath = Path.Combine(AppContext.BaseDirectory, "Tools", "Python", "python.exe");

            string arguments;
            // With both companions present, the three parts go to their usual offsets: bootloader
            // 0x1000, partition table 0x8000, application 0x10000. Otherwise the single file is
            // written from address 0, which fits a full-flash backup made by the download handler.
            if (File.Exists(bootloaderPath) && File.Exists(partitionTablePath))
            {
                arguments = $"-m esptool --chip esp32 --port {SelectedPortName} --baud {SelectedBaudRate} write_flash " +
                            $"0x1000 \"{bootloaderPath}\" " +
                            $"0x8000 \"{partitionTablePath}\" " +
                            $"0x10000 \"{firmwarePath}\"";
            }
            else
            {
                arguments = $"-m esptool --chip esp32 --port {SelectedPortName} --baud {SelectedBaudRate} write_flash 0x0000 \"{firmwarePath}\"";
            }

            var psi = new ProcessStartInfo
            {
                FileName = pythonExePath,
                Arguments = arguments,
                WorkingDirectory = Path.Combine(AppContext.BaseDirectory, "Tools", "Python"),
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                CreateNoWindow = true
            };

            using var process = new Process();
            process.StartInfo = psi;
            StartVirtualProgressUpload(totalBytesToSend, SelectedBaudRate); // ⏱️ – szacuj
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            await process.WaitForExitAsync();
            StopVirtualProgressUpload();

            if (process.ExitCode == 0)
            {
                UploadProgress.Progress = 1;
                UploadProgressPercentLabel.Text = "100%";
                // The report runs only after esptool exits with 0, and its own failures stay
                // inside it, so the success alert still follows.
                await UploadFirmwareAsync(_email, MACDevice, Path.GetFileNameWithoutExtension(fileName));
                await DisplayAlert(Lang.Success, Lang.firmwareUploadedMessage, Lang.OK);

                UploadSuccess.IsVisible = true;
                UploadSuccess.Text = Lang.Success;
                UploadSuccess.TextColor = Colors.Green;
            }
            else
            {
                await DisplayAlert(Lang.Error, Lang.firmwareUploadErrorMessage, Lang.OK);

                UploadSuccess.IsVisible = true;
                UploadSuccess.Text = Lang.firmwareUploadErrorMessage;
                UploadSuccess.TextColor = Colors.Red;
            }

            UploadSpinner.IsRunning = false;
            UploadSpinner.IsVisible = false;
            UploadProgressPercentLabel.IsVisible = false;
        }
        catch (Exception ex)
        {
            UploadSpinner.IsRunning = false;
            UploadSpinner.IsVisible = false;
            UploadProgressPercentLabel.IsVisible = false;

            await DisplayAlert(Lang.Error, string.Format(Lang.firmwareUploadErrorTemplate, ex.Message), Lang.OK);
        }
    }

    /// <summary>
    /// Estimates upload time as totalBytesToSend*8 bits at the full baud rate, with no overhead
    /// factor. For example, 1000000 bytes at 460800 baud gives about 17.4 s.
    /// </summary>
    private void StartVirtualProgressUpload(long totalBytesToSend, int baudRate)
    {
        uploadStartTime = DateTime.Now;
        UploadProgress.Progress = 0.01;

        double secondsPerByte = (totalBytesToSend * 8.0) / baudRate;
        TimeSpan estimatedTotal = TimeSpan.FromSeconds(secondsPerByte);

        // System.Timers.Timer fires on a pool thread, so every read of the clock and every UI
        // update is moved to the main thread.
        uploadTimer = new System.Timers.Timer(1000);
        uploadTimer.Elapsed += (s, e) =>
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                var elapsed = DateTime.Now - uploadStartTime;
                double progress = elapsed.TotalSeconds / estimatedTotal.TotalSeconds;

                // Each tick at 110% or more of the estimate adds a minute; in the 17.4 s example
                // that first happens near 19.1 s, making the estimate 77.4 s.
                if (progress >= 1.10)
                {
                    estimatedTotal = estimatedTotal.Add(TimeSpan.FromMinutes(1));
                }

                UploadProgress.Progress = Math.Min(1.0, progress);
                // Percent is capped at 100 and the remaining time never shows below 1 minute.
                UploadProgressPercentLabel.Text = $"{Math.Min(100, (int)(progress * 100))}% ({Math.Max(1, (int)(estimatedTotal - elapsed).TotalMinutes)} min)";
            });
        };
        uploadTimer.Start();
    }

    /// <summary>
    /// Stops, disposes and clears the timer so a later upload starts a fresh one; the
    /// null-conditionals cover a call with no timer running.
    /// </summary>
    private void StopVirtualProgressUpload()
    {
        uploadTimer?.Stop();
        uploadTimer?.Dispose();
        uploadTimer = null;
    }

    /// <summary>
    /// Cancels the port scan; it is replaced on each scan start.
    /// </summary>
    private CancellationTokenSource cancellationTokenSource;
    private DateTime scanStartTime;
    /// <summary>
    /// After this many seconds without a port change the scan gives up and offers a retry.
    /// </summary>
    private const int ScanTimeoutSeconds = 30;
    private int SelectedBaudRate = 0;
    private int FlashSize = 0;
    private CancellationTokenSource virtualProgressCancellation;
    private DateTime virtualProgressStartTime;
    private bool firmwareDownloadCompleted = false;
    /// <summary>
    /// Overwritten by StartVirtualProgress on each run.
    /// </summary>
    private double virtualProgressDuration= 4 * 60;
    private bool extraMinuteAdded = false;
    /// <summary>
    /// Plain file name of the picker selection, or null for none or for the empty-list message;
    /// used only for deletion.
    /// </summary>
    private string SelectedFirmwareFile = null;

    private System.Timers.Timer uploadTimer;
    private DateTime uploadStartTime;

    /// <summary>
    /// When the driver looks missing, the scan is not started at all: the user is offered an
    /// install, and only the retry button starts a new scan. Otherwise the current ports are
    /// recorded and checked every 2 s, and the first change fills the port entry.
    /// </summary>
    private void StartDetectingNewComPort()
    {

        if (IsCp210xDriverMissing())
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                bool installDriver = await DisplayAlert(
                    Lang.Cp210xDriverTitle,
                    Lang.Cp210xDriverNotDetectedMessage,
                    Lang.YesButtonText,
                    Lang.NoButtonText
                );
                if (installDriver)
                {
                    InstallCp210xDriver();
                    cancellationTokenSource?.Cancel();
                    ConnectionSpinner.IsRunning = false;
                    ConnectionSpinner.IsVisible = false;
                    RetryScanButton.IsVisible = true;
                    ConnectionStatusLabel.Text = Lang.DriverInstalledRescanMessage;
                }
            });
            return;
        }

        // A device already attached at this point is part of the snapshot and is never reported as
        // new, so it has to be plugged in after the scan starts.
        initialPorts = SerialPort.GetPortNames();
        cancellationTokenSource = new CancellationTokenSource();
        var token = cancellationTokenSource.Token;
        scanStartTime = DateTime.Now;

        RetryScanButton.IsVisible = false;
        ConnectionStatusLabel.Text = Lang.ScanningReconnectThermometerMessage;
        ConnectionStatusLabel.TextColor = Colors.DarkOrange;
        ConnectionSpinner.IsVisible = true;
        ConnectionSpinner.IsRunning = true;

        // Runs on the UI dispatcher, so labels are written directly; returning false ends the
        // polling.
        Application.Current.Dispatcher.StartTimer(TimeSpan.FromSeconds(2), () =>
        {
            if (token.IsCancellationRequested)
                return false;

            if ((DateTime.Now - scanStartTime).TotalSeconds > ScanTimeoutSeconds)
            {
                ConnectionStatusLabel.Text = Lang.Cp210xDeviceNotDetectedMessage;
                ConnectionStatusLabel.TextColor = Colors.OrangeRed;
                ConnectionSpinner.IsRunning = false;
                ConnectionSpinner.IsVisible = false;
                RetryScanButton.IsVisible = true;
                cancellationTokenSource.Cancel();
                return false;
            }

            var currentPorts = SerialPort.GetPortNames();
            var newPorts = currentPorts.Except(initialPorts).ToArray();

            // The first name not in the snapshot is taken when several appear together.
            if (newPorts.Length > 0)
            {
                PortNameEntry.Text = newPorts.First();
                ConnectionStatusLabel.Text = Lang.deviceDetectedLabel;
                ConnectionStatusLabel.TextColor = Colors.Green;
                AnimateSpinnerSuccess();
                cancellationTokenSource.Cancel();
                return false;
            }
            else
            {
                // Catches a single port disappearing. For example, a snapshot {COM3, COM4} and
                // current {COM3} give no new port, but one changed port, COM4, which is put in the
                // entry.
                if (currentPorts.Length != initialPorts.Length)
                {
                    var changedPorts = currentPorts.Except(initialPorts).Concat(initialPorts.Except(currentPorts)).ToArray();
                    if (changedPorts.Length == 1)
                    {
                        PortNameEntry.Text = changedPorts.First();

                        ConnectionStatusLabel.Text = Lang.deviceDetectedLabel;
                        ConnectionStatusLabel.TextColor = Colors.Green;
                        AnimateSpinnerSuccess();
                        cancellationTokenSource.Cancel();
                        return false;
                    }
                }
            }

            return true;
        });
    }

    /// <summary>
    /// Pulses the spinner to 1.5, 1.0, 1.2 and back to 1.0 over 1000 ms in total, then hides it; as
    /// async void it returns to the scan timer at once.
    /// </summary>
    private async void AnimateSpinnerSuccess()
    {
        try
        {
            ConnectionSpinner.Color = Colors.Green;

            await ConnectionSpinner.ScaleTo(1.5, 300, Easing.CubicInOut);
            await ConnectionSpinner.ScaleTo(1.0, 300, Easing.CubicInOut);
            await ConnectionSpinner.ScaleTo(1.2, 200, Easing.CubicInOut);
            await ConnectionSpinner.ScaleTo(1.0, 200, Easing.CubicInOut);

            ConnectionSpinner.IsRunning = false;
            ConnectionSpinner.IsVisible = false;
        }
        catch (Exception ex)
        {

        }
    }

    /// <summary>
    /// Resets the status before restarting, and the restart checks the driver again and takes a new
    /// port snapshot.
    /// </summary>
    private void OnRetryScanClicked(object sender, EventArgs e)
    {
        ConnectionStatusLabel.Text = Lang.ConnectionStatusLabel;
        ConnectionStatusLabel.TextColor = Colors.Red;
        ConnectionSpinner.IsVisible = true;
        ConnectionSpinner.IsRunning = true;
        RetryScanButton.IsVisible = false;

        StartDetectingNewComPort();
    }

    /// <summary>
    /// The runas verb asks Windows for elevation, and it requires UseShellExecute. The process is
    /// not awaited, which is why the caller asks the user to rescan. Declining the elevation prompt
    /// throws an exception that ends here.
    /// </summary>
    private void InstallCp210xDriver()
    {
        try
        {
            string driverFolder = Path.Combine(AppContext.BaseDirectory, "Resources", "Drivers", "Cp210x");
            string infPath = Path.Combine(driverFolder, "silabser.inf");

            var psi = new ProcessStartInfo
            {
                FileName = "pnputil.exe",
                Arguments = $@"/add-driver ""{infPath}"" /install",
                UseShellExecute = true,
                Verb = "runas"
            };

            Process.Start(psi);
        }
        catch (Exception ex)
        {
        }
    }

    /// <summary>
    /// Queries all Plug and Play devices through WMI. A driver counts as missing when a device
    /// named with the chip family reports a status other than OK, or when a device with that vendor
    /// marker in its ID is listed as unknown. If the query fails, the result is false, so scanning
    /// goes ahead.
    /// </summary>
    private static bool IsCp210xDriverMissing()
    {
        try
        {
            using var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity");
            foreach (var device in searcher.Get())
            {
                string caption = device["Name"]?.ToString() ?? "";
                string deviceId = device["PNPDeviceID"]?.ToString() ?? "";
                string status = device["Status"]?.ToString() ?? "";

                if (caption.Contains("CP210", StringComparison.OrdinalIgnoreCase) &&
                    !status.Equals("OK", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                if (deviceId.Contains("VID_10C4", StringComparison.OrdinalIgnoreCase) &&
                    caption.Contains("Unknown", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
        }
        catch (Exception)
        {
        }

        return false;
    }

    /// <summary>
    /// Deletes the selected firmware file after confirmation and reloads the list; files with a
    /// product marker are refused before the existence check.
    /// </summary>
    private async void OnDeleteFirmwareClicked(object sender, EventArgs e)
    {
        if (SelectedFirmwareFile == null)
        {
            await DisplayAlert(Lang.Error, Lang.NoFileSelectedForDeletionMessage, Lang.OK);
            return;
        }

        string firmwareFolderPath = Path.Combine(AppContext.BaseDirectory, "Resources", "Firmware");
        string fullPath = Path.Combine(firmwareFolderPath, SelectedFirmwareFile);

        // Product images are protected from deletion, matched without regard to case as when
        // listing.
        if (SelectedFirmwareFile.Contains("VelreLor", StringComparison.OrdinalIgnoreCase) || SelectedFirmwareFile.Contains("GrillEye", StringComparison.OrdinalIgnoreCase))
        {
            await DisplayAlert(Lang.DeniedTitle, Lang.CannotDeleteSystemFileMessage, Lang.OK);
            return;
        }

        // The file can vanish after listing, so existence is checked again here.
        if (File.Exists(fullPath))
        {
            bool confirmDelete = await DisplayAlert(
                Lang.ConfirmationTitle,
                string.Format(Lang.ConfirmFileDeletionTemplate, SelectedFirmwareFile),
                Lang.YesButtonText,
                Lang.NoButtonText
            );

            if (confirmDelete)
            {
                try
                {
                    File.Delete(fullPath);
                    await DisplayAlert(Lang.Success, Lang.FileDeletedMessage, Lang.OK);
                    LoadFirmwareList();
                }
                catch (Exception ex)
                {
                    await DisplayAlert(Lang.Error, string.Format(Lang.FileDeletionErrorTemplate, ex.Message), Lang.OK);
                }
            }
        }
        else
        {
            await DisplayAlert(Lang.Error, Lang.FileDoesNotExistMessage, Lang.OK);
        }
    }

    /// <summary>
    /// Keeps SelectedFirmwareFile and the delete button in step with the picker; no selection or
    /// the empty-list message clears both.
    /// </summary>
    private void OnFirmwareSelectedIndexChanged(object sender, EventArgs e)
    {
        var picker = (Picker)sender;
        int selectedIndex = picker.SelectedIndex;

        if (selectedIndex != -1)
        {
            string selectedItem = picker.Items[selectedIndex];

            if (!string.IsNullOrEmpty(selectedItem) && !selectedItem.Contains(Lang.NoFilesFoundMessage))
            {
                // The same cut at the localized fragment as in upload gives the plain file name.
                string selectedFile = selectedItem.Split(Lang.addedLabelFragmentacLabel, StringSplitOptions.None)[0].Trim();
                SelectedFirmwareFile = selectedFile;
                DeleteFirmwareButton.IsEnabled = true;
            }
            else
            {
                SelectedFirmwareFile = null;
                DeleteFirmwareButton.IsEnabled = false;
            }
        }
        else
        {
            SelectedFirmwareFile = null;
            DeleteFirmwareButton.IsEnabled = false;
        }
    }

    /// <summary>
    /// Posts the email, MAC and image base name as JSON to the firmware endpoint. Neither an error
    /// status nor an exception reaches the caller.
    /// </summary>
    public async Task UploadFirmwareAsync(string email, string macAddress, string firmwareFileName)
    {
        try
        {
            // Serialized with default options, so the property names go out exactly as written
            // here.
            var payload = new
            {
                Email = email,
                MacAddress = macAddress,
                FirmwareFileName = firmwareFileName
            };

            var content = new StringContent(System.Text.Json.JsonSerializer.Serialize(payload), System.Text.Encoding.UTF8, "application/json");

            using HttpClient client = new HttpClient();

            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(
                "Bearer",
                "YOUR_API_TOKEN");

            var response = await client.PostAsync("https://firmware-api.example/api/upload", content);

            if (response.IsSuccessStatusCode)
            {
                var responseBody = await response.Content.ReadAsStringAsync();
            }
            else
            {
                var errorBody = await response.Content.ReadAsStringAsync();
            }
        }
        catch (Exception ex)
        {
        }
    }
}
