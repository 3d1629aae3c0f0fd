/*
 * Keeps a single session token in platform secure storage under one fixed key, with read, write
 * and remove.
 */
using Microsoft.Maui.Storage;

namespace VelreLor.Services;

public static class AppSessionStore
{
    private const string Key = "velrelor_app_session_v1";

    public static async Task<string?> GetAsync()
    {
        try
        {
            return await SecureStorage.Default.GetAsync(Key);
        }
        catch
        {
            // Any storage exception is reported as a missing token, so callers cannot tell the two
            // apart.
            return null;
        }
    }

    public static Task SetAsync(string token)
    {
        return SecureStorage.Default.SetAsync(Key, token);
    }

    public static void Clear()
    {
        SecureStorage.Default.Remove(Key);
    }
}
