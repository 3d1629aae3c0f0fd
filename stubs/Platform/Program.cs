// The stand-in platform's start: starts the stand-in server, creates the app through
// MauiProgram.CreateMauiApp(), opens App's window and prints the shown page's title and texts.
// Each line of input then acts on the shown page as a user would, and the page is printed again:
//   click NAME | type NAME TEXT | pick NAME INDEX | scrolled NAME | answer yes|no
using System.Net;
using System.Text.RegularExpressions;

namespace VelreLor.Standin
{
    public static class Program
    {
        public static async Task Main()
        {
            var local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var appData = Environment.GetEnvironmentVariable("VELRELOR_APPDATA") ?? Path.Combine(local, "VelreLor");
            using var server = new StandinServer(Path.Combine(local, "VelreLor-standin"));
            var window = await StandinPlatform.StartAsync(appData);
            Console.WriteLine(await StandinPlatform.Ui.InvokeAsync(() => Describe(window)));
            string? line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                await StandinPlatform.Ui.InvokeAsync(() => Act(window, words));
                await Task.Delay(1000);
                Console.WriteLine(await StandinPlatform.Ui.InvokeAsync(() => Describe(window)));
            }
        }

        private static bool Act(Window window, string[] words)
        {
            var element = words.Length > 1 ? StandinPlatform.Shown(window).FindByName<Element>(words[1]) : null;
            var index = words.Length > 2 && int.TryParse(words[2], out var number) ? number : -1;
            switch (words[0], element)
            {
                case ("click", Button button): button.SendClicked(); break;
                case ("type", Entry entry): entry.Text = words.Length > 2 ? words[2] : ""; break;
                case ("pick", Picker picker): picker.SelectedIndex = index; break;
                case ("pick", CollectionView list): list.SelectedItem = list.ItemsSource.Cast<object>().ElementAtOrDefault(index); break;
                // A real WebView raises Navigating only when its page loads a new address; here
                // the event is raised directly with scrolled:end, so no page script runs and the
                // app gets the navigation its document's script would cause.
                case ("scrolled", WebView web):
                    ((IWebViewController)web).SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, "scrolled:end"));
                    break;
                // Sets AnswerNo for every later alert until it is changed again, instead of
                // answering a single dialog.
                case ("answer", _): StandinPlatform.AnswerNo = words.Length > 1 && words[1] == "no"; break;
                default: Console.WriteLine("? click NAME | type NAME TEXT | pick NAME INDEX | scrolled NAME | answer yes|no"); return false;
            }
            return true;
        }

        /// <summary>The shown page's title and the texts of its visible elements, with their names.</summary>
        public static string Describe(Window window)
        {
            var page = StandinPlatform.Shown(window);
            var lines = new List<string> { $"== {page.Title} ==" };
            foreach (var element in ((IVisualTreeElement)page).GetVisualTreeDescendants().OfType<VisualElement>().Where(e => e.IsVisible))
            {
                var name = element.StyleId is { Length: > 0 } id ? id + ": " : "";
                switch (element)
                {
                    case Label label when !string.IsNullOrEmpty(label.Text): lines.Add(name + label.Text); break;
                    case Button button: lines.Add($"{name}[{button.Text}]{(button.IsEnabled ? "" : " (disabled)")}"); break;
                    case Entry entry: lines.Add($"{name}<{entry.Text ?? entry.Placeholder}>"); break;
                    case Picker picker: lines.Add($"{name}{string.Join(" | ", picker.Items.Select((item, i) => $"{i}{(i == picker.SelectedIndex ? "*" : "")} {item}"))}"); break;
                    case CollectionView list: lines.Add($"{name}{string.Join(" | ", list.ItemsSource.OfType<LanguageItem>().Select((item, i) => $"{i}{(item.IsSelected ? "*" : "")} {item.Name}"))}"); break;
                    case WebView { Source: HtmlWebViewSource html }: lines.Add(name + ShownText(html.Html)); break;
                }
            }
            return string.Join(Environment.NewLine, lines);
        }

        private static string ShownText(string html)
        {
            html = Regex.Replace(html, @"<(script|style|title)[^>]*>.*?</\1>|<div[^>]*display:none;[^>]*>.*?</div>", "", RegexOptions.Singleline);
            return Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]+>", " ")), @"\s+", " ").Trim();
        }
    }
}
