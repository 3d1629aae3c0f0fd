/*
 * Compile-time API token and base URL; const values are inlined into callers.
 */
namespace VelreLor.Config
{
    public static class AppConstants
    {
        public const string ApiToken = "YOUR_API_TOKEN";
        public const string ApiBaseUrl = "https://velrelor.example/api/";
    }
}
