/*
 * Carries the outcome of a firmware lookup: a success holds a selection and no error code, and a
 * failure holds an error code and no selection.
 */
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using VelreLor.Models;

namespace VelreLor.Services;

public sealed record RemoteFirmwareResult(bool IsSuccess, FirmwareSelection? Firmware, string? ErrorCode)
{
    public static RemoteFirmwareResult Success(FirmwareSelection value)
    {
        return new RemoteFirmwareResult(true, value, null);
    }

    public static RemoteFirmwareResult Failure(string code)
    {
        return new RemoteFirmwareResult(false, null, code);
    }
}
