// The stand-in platform's start: creates the app through MauiProgram.CreateMauiApp(), opens App's
// window and prints the shown page's title and texts.
namespace VelreLor.Standin
{
    public static class Program
    {
        public static async Task Main()
        {
            var appData = Environment.GetEnvironmentVariable("VELRELOR_APPDATA")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VelreLor");
            var window = await StandinPlatform.StartAsync(appData);
            Console.WriteLine(await StandinPlatform.Ui.InvokeAsync(() => Describe(window)));
        }

        /// <summary>The shown page's title and the texts of its visible labels, buttons and entries.</summary>
        public static string Describe(Window window)
        {
            var page = ((NavigationPage)window.Page!).CurrentPage;
            var lines = new List<string> { $"== {page.Title} ==" };
            foreach (var element in ((IVisualTreeElement)page).GetVisualTreeDescendants().OfType<VisualElement>().Where(e => e.IsVisible))
            {
                switch (element)
                {
                    case Label label when !string.IsNullOrEmpty(label.Text): lines.Add(label.Text); break;
                    case Button button: lines.Add($"[{button.Text}]"); break;
                    case Entry entry: lines.Add($"<{entry.Text ?? entry.Placeholder}>"); break;
                }
            }
            return string.Join(Environment.NewLine, lines);
        }
    }
}
