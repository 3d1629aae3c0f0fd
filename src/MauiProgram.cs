namespace VelreLor
{
    public static partial class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder.UseMauiApp<App>();
            ConfigurePlatform(builder);
            return builder.Build();
        }

        // The host platform's services; on net10.0 the stand-in in stubs/ supplies them.
        static partial void ConfigurePlatform(MauiAppBuilder builder);
    }
}
