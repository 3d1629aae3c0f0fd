/*
 * Immutable description of one selectable firmware, its images, and whether it can be deleted.
 */
using System.Collections.Generic;

namespace VelreLor.Models;

/// <summary>
/// Record equality compares Images by list reference, not by element contents.
/// </summary>
public sealed record FirmwareSelection(
    string Id,
    string DisplayName,
    string Version,
    IReadOnlyList<FirmwareSelectionImage> Images,
    bool CanDelete,
    string? OwnedDirectory = null);
