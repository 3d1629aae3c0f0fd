/*
 * Sealed positional record of path, offset, size and Sha256; equality compares all four values.
 */
namespace VelreLor.Models
{
    public sealed record FirmwareSelectionImage(
        string Path,
        long Offset,
        long Size,
        string Sha256);
}
