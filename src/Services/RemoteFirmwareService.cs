/*
 * Downloads, verifies and loads online firmware releases for the "GD-T8" model, and pairs each
 * with support images from the factory firmware folder. DownloadLatestAsync fetches a JSON release
 * record with the session token, accepts it only if it passes Valid and is newer than
 * GetCurrentVersionAsync reports, then streams the binary under a size cap and checks its SHA-256.
 * It saves the record beside the binary as release.json and finishes through LoadAsync, which
 * checks both files on disk again. Failures come back as short result codes rather than
 * exceptions.
 */
using VelreLor.Models;
using Microsoft.Maui.Storage;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace VelreLor.Services;

public sealed class RemoteFirmwareService
{
    /// <summary>
    /// 32 MiB, that is 33,554,432 bytes; Valid rejects any release that claims a larger size.
    /// </summary>
    private const long MaximumFirmwareBytes = 32L * 1024 * 1024;

    private readonly string _remoteDirectory = Path.Combine(FileSystem.AppDataDirectory, "Firmware", "Remote");
    private readonly string _factoryDirectory = Path.Combine(AppContext.BaseDirectory, "Resources", "Firmware");
    private static readonly JsonSerializerOptions JsonOptions = new() { PropertyNameCaseInsensitive = true };
    /// <summary>
    /// Limits a release Id to 1 to 80 letters, digits, underscores or hyphens, so combining it with
    /// _remoteDirectory always names one direct child folder.
    /// </summary>
    private static readonly Regex SafeId = new("^[A-Za-z0-9_-]{1,80}$", RegexOptions.CultureInvariant);
    /// <summary>
    /// Takes the first dotted number with two to four parts from a factory file name, for example
    /// "fw-v1.4.2" gives "1.4.2"; a name like "build7" does not match.
    /// </summary>
    private static readonly Regex VersionPattern = new(@"v?(\d+(?:\.\d+){1,3})", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

    private sealed record RemoteRelease(string Id, string Version, string Model, long SizeBytes, string Sha256);
    private sealed record FactoryVersionManifest(string Version);

    /// <summary>
    /// Result codes include "manifest_" or "firmware_" plus the HTTP status, "firmware_current"
    /// when nothing newer is offered, and, from the catch, the exception type name, such as
    /// InvalidDataException from an oversized download or a cancellation exception.
    /// </summary>
    public async Task<RemoteFirmwareResult> DownloadLatestAsync(CancellationToken cancellationToken)
    {
        try
        {
            using var client = UpdateCatalog.CreateClient();
            // The signed-in session's own token, read from secure storage at run time; no
            // credential is built into the app.
            var token = await AppSessionStore.GetAsync();
            using var manifestRequest = Authorized(HttpMethod.Get, UpdateCatalog.FirmwareManifestUrl, token);
            using var response = await client.SendAsync(manifestRequest, cancellationToken);
            if (!response.IsSuccessStatusCode)
                return RemoteFirmwareResult.Failure($"manifest_{(int)response.StatusCode}");
            var release = await response.Content.ReadFromJsonAsync<RemoteRelease>(JsonOptions, cancellationToken);
            if (!Valid(release)) return RemoteFirmwareResult.Failure("firmware_missing");
            // A release equal to the newest known version counts as current, so downloading the
            // same version again gives "firmware_current".
            if (CompareVersions(release!.Version, await GetCurrentVersionAsync(cancellationToken)) <= 0)
                return RemoteFirmwareResult.Failure("firmware_current");
            var directory = Path.Combine(_remoteDirectory, release.Id);
            Directory.CreateDirectory(directory);
            var firmwarePath = Path.Combine(directory, "firmware.bin");
            using var firmwareRequest = Authorized(HttpMethod.Get, UpdateCatalog.FirmwareFileUrl(release.Id), token);
            // ResponseHeadersRead streams the body instead of buffering it, so CopyBoundedAsync
            // applies the size cap while the bytes arrive.
            using var firmwareResponse = await client.SendAsync(firmwareRequest, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            if (!firmwareResponse.IsSuccessStatusCode)
                return RemoteFirmwareResult.Failure($"firmware_{(int)firmwareResponse.StatusCode}");
            await using (var input = await firmwareResponse.Content.ReadAsStreamAsync(cancellationToken))
            await using (var output = File.Create(firmwarePath))
                await CopyBoundedAsync(input, output, release.SizeBytes, cancellationToken);
            // A truncated download also lands here, because the hash of fewer bytes does not match
            // the declared one.
            if (!await HashMatchesAsync(firmwarePath, release.Sha256, cancellationToken))
            {
                File.Delete(firmwarePath);
                return RemoteFirmwareResult.Failure("firmware_integrity_failed");
            }
            await File.WriteAllTextAsync(Path.Combine(directory, "release.json"), JsonSerializer.Serialize(release, new JsonSerializerOptions { WriteIndented = true }), cancellationToken);
            // Every other saved release directory is deleted only once the new release is verified
            // and saved, so at most one remote release stays on disk, and a failed download keeps
            // the earlier one to fall back on.
            foreach (var staleDirectory in Directory.EnumerateDirectories(_remoteDirectory).Where(value => !Path.GetFullPath(value).Equals(Path.GetFullPath(directory), StringComparison.Ordinal)))
                Directory.Delete(staleDirectory, true);
            // The returned selection is built by reading release.json back and hashing the binary
            // again, the same checks any saved directory goes through.
            return await LoadAsync(directory, _factoryDirectory, cancellationToken);
        }
        catch (Exception ex)
        {
            return RemoteFirmwareResult.Failure(ex.GetType().Name);
        }
    }

    /// <summary>
    /// Returns an empty sequence, not an exception, before the first download creates the remote
    /// folder.
    /// </summary>
    public IEnumerable<string> InstalledDirectories()
    {
        return Directory.Exists(_remoteDirectory)
            ? Directory.EnumerateDirectories(_remoteDirectory)
            : [];
    }

    /// <summary>
    /// Static and given the factory path explicitly, so a saved directory can be loaded without
    /// calling DownloadLatestAsync. The binary must match the recorded length and hash, and the
    /// result fails unless all three factory support images are found.
    /// </summary>
    public static async Task<RemoteFirmwareResult> LoadAsync(string directory, string factoryDirectory, CancellationToken cancellationToken)
    {
        var releasePath = Path.Combine(directory, "release.json");
        var firmwarePath = Path.Combine(directory, "firmware.bin");
        if (!File.Exists(releasePath) || !File.Exists(firmwarePath))
            return RemoteFirmwareResult.Failure("firmware_missing");

        var release = JsonSerializer.Deserialize<RemoteRelease>(await File.ReadAllTextAsync(releasePath, cancellationToken), JsonOptions);
        if (!Valid(release) || new FileInfo(firmwarePath).Length != release!.SizeBytes
            || !await HashMatchesAsync(firmwarePath, release.Sha256, cancellationToken))
            return RemoteFirmwareResult.Failure("firmware_integrity_failed");

        var support = await FactorySupportAsync(factoryDirectory, cancellationToken);
        if (support is null)
            return RemoteFirmwareResult.Failure("factory_support_missing");

        var selection = new FirmwareSelection(
            $"remote-{release.Id}",
            $"VelreLor {release.Version} (online)",
            release.Version,
            [
                support.Value.Bootloader,
                support.Value.Partitions,
                support.Value.BootApp0,
                new FirmwareSelectionImage(firmwarePath, 65536, release.SizeBytes, release.Sha256)
            ],
            true,
            directory);
        return RemoteFirmwareResult.Success(selection);
    }

    /// <summary>
    /// Returns the highest version known locally, using CompareVersions. The factory manifest.json
    /// version is used when that file exists; only without it are versions parsed from the factory
    /// .bin names, skipping the three support images. Every valid release.json under the remote
    /// folder is also counted. If nothing is found the result is "0.0.0".
    /// </summary>
    private async Task<string> GetCurrentVersionAsync(CancellationToken cancellationToken)
    {
        var versions = new List<string>();

        var manifestPath = Path.Combine(_factoryDirectory, "manifest.json");
        if (File.Exists(manifestPath))
        {
            var manifest = JsonSerializer.Deserialize<FactoryVersionManifest>(
                await File.ReadAllTextAsync(manifestPath, cancellationToken),
                JsonOptions);
            if (!string.IsNullOrWhiteSpace(manifest?.Version)) versions.Add(manifest.Version);
        }
        else if (Directory.Exists(_factoryDirectory))
        {
            versions.AddRange(Directory.EnumerateFiles(_factoryDirectory, "*.bin")
                .Where(path => !path.Contains("-bootloader", StringComparison.OrdinalIgnoreCase)
                    && !path.Contains("-partition-table", StringComparison.OrdinalIgnoreCase)
                    && !path.Contains("-boot-app0", StringComparison.OrdinalIgnoreCase))
                .Select(path => VersionPattern.Match(Path.GetFileNameWithoutExtension(path)))
                .Where(match => match.Success)
                .Select(match => match.Groups[1].Value));
        }

        if (Directory.Exists(_remoteDirectory))
        {
            foreach (var path in Directory.EnumerateFiles(_remoteDirectory, "release.json", SearchOption.AllDirectories))
            {
                var release = JsonSerializer.Deserialize<RemoteRelease>(await File.ReadAllTextAsync(path, cancellationToken), JsonOptions);
                if (Valid(release)) versions.Add(release!.Version);
            }
        }

        // FirstOrDefault gives null on an empty list, which becomes "0.0.0", so any valid remote
        // version other than zero counts as newer.
        return versions.OrderByDescending(value => value, Comparer<string>.Create(CompareVersions)).FirstOrDefault() ?? "0.0.0";
    }

    /// <summary>
    /// Returns null if the folder or any one of the three images is missing. When several files
    /// match a pattern, whichever EnumerateFiles yields first is used. Sizes and hashes are read
    /// from disk on every call.
    /// </summary>
    private static async Task<(FirmwareSelectionImage Bootloader, FirmwareSelectionImage Partitions, FirmwareSelectionImage BootApp0)?> FactorySupportAsync(
        string directory,
        CancellationToken cancellationToken)
    {
        if (!Directory.Exists(directory)) return null;
        var bootloader = Directory.EnumerateFiles(directory, "*-bootloader.bin").FirstOrDefault();
        var partitions = Directory.EnumerateFiles(directory, "*-partition-table.bin").FirstOrDefault();
        var bootApp0 = Directory.EnumerateFiles(directory, "*-boot-app0.bin").FirstOrDefault();
        if (bootloader is null || partitions is null || bootApp0 is null) return null;
        return (
            new FirmwareSelectionImage(bootloader, 0x1000, new FileInfo(bootloader).Length, await Sha256Async(bootloader, cancellationToken)),
            new FirmwareSelectionImage(partitions, 0x8000, new FileInfo(partitions).Length, await Sha256Async(partitions, cancellationToken)),
            new FirmwareSelectionImage(bootApp0, 0xE000, new FileInfo(bootApp0).Length, await Sha256Async(bootApp0, cancellationToken)));
    }

    /// <summary>
    /// Every field must pass: an Id matching SafeId, a non-blank Version of at most 64 characters,
    /// the exact model string, a size from 1 byte to MaximumFirmwareBytes, and a SHA-256 of 64 hex
    /// digits in either case.
    /// </summary>
    private static bool Valid(RemoteRelease? release) =>
        release is not null && SafeId.IsMatch(release.Id ?? "")
        && !string.IsNullOrWhiteSpace(release.Version) && release.Version.Length <= 64
        && release.Model == "GD-T8" && release.SizeBytes is > 0 and <= MaximumFirmwareBytes
        && release.Sha256?.Length == 64 && release.Sha256.All(Uri.IsHexDigit);

    /// <summary>
    /// The token is set on each request message, not on the client, and is sent with both the
    /// manifest request and the binary request.
    /// </summary>
    private static HttpRequestMessage Authorized(HttpMethod method, string path, string token) =>
        new(method, path) { Headers = { Authorization = new AuthenticationHeaderValue("Bearer", token) } };

    /// <summary>
    /// Throws before writing the chunk that would pass expectedBytes, so the file on disk never
    /// grows past the declared size; checked turns a counter overflow into OverflowException. A
    /// short stream ends without error here and is left for the hash check.
    /// </summary>
    private static async Task CopyBoundedAsync(Stream source, Stream target, long expectedBytes, CancellationToken cancellationToken)
    {
        var buffer = new byte[81920];
        long total = 0;
        int read;
        while ((read = await source.ReadAsync(buffer, cancellationToken)) > 0)
        {
            total = checked(total + read);
            if (total > expectedBytes) throw new InvalidDataException("firmware_too_large");
            await target.WriteAsync(buffer.AsMemory(0, read), cancellationToken);
        }
    }

    /// <summary>
    /// Gives lowercase hex, 64 characters for the 32-byte digest.
    /// </summary>
    private static async Task<string> Sha256Async(string path, CancellationToken cancellationToken)
    {
        await using var input = File.OpenRead(path);
        var hash = await SHA256.HashDataAsync(input, cancellationToken);
        return Convert.ToHexString(hash).ToLowerInvariant();
    }

    /// <summary>
    /// The format check returns false instead of letting Convert.FromHexString throw on bad input;
    /// FromHexString accepts either letter case. FixedTimeEquals compares the two 32-byte digests
    /// in constant time.
    /// </summary>
    private static async Task<bool> HashMatchesAsync(string path, string expected, CancellationToken cancellationToken)
    {
        if (expected.Length != 64 || !expected.All(Uri.IsHexDigit)) return false;
        await using var input = File.OpenRead(path);
        var hash = await SHA256.HashDataAsync(input, cancellationToken);
        return CryptographicOperations.FixedTimeEquals(hash, Convert.FromHexString(expected));
    }

    /// <summary>
    /// Strips a leading v, splits on '-', '+', '.', '_' and compares part by part. When both parts
    /// parse as different numbers they compare numerically, so "1.10" beats "1.9" (10 &gt; 9).
    /// Otherwise they compare ordinally, and a missing part is "". So "1.0.0" ranks above "1.0",
    /// because "0" sorts after "", and "1.2-beta" ranks above "1.2".
    /// </summary>
    private static int CompareVersions(string? left, string? right)
    {
        var leftParts = (left ?? "").Trim().TrimStart('v', 'V').Split(['-', '+', '.', '_']);
        var rightParts = (right ?? "").Trim().TrimStart('v', 'V').Split(['-', '+', '.', '_']);
        for (var index = 0; index < Math.Max(leftParts.Length, rightParts.Length); index++)
        {
            var leftPart = index < leftParts.Length ? leftParts[index] : "";
            var rightPart = index < rightParts.Length ? rightParts[index] : "";
            if (long.TryParse(leftPart, out var leftValue) && long.TryParse(rightPart, out var rightValue) && leftValue != rightValue)
                return leftValue.CompareTo(rightValue);
            var comparison = string.Compare(leftPart, rightPart, StringComparison.Ordinal);
            if (comparison != 0) return comparison;
        }
        return 0;
    }
}
