/*
 * Drives the first page of a freshly started app through the Ui helpers. Each test starts its own
 * window and touches controls only inside Ui.Run. It then sets the test thread's UI culture with
 * Ui.Culture, so the Lang texts it compares against are read in the language the page should show.
 * The cases covered are the default English start, picking a language, confirming with nothing
 * picked, and a confirmed choice surviving a restart.
 */
using Microsoft.Maui.Storage;
using VelreLor.Views;

namespace VelreLor.Tests;

public class MainPageTests
{
    [Fact]
    public async Task FreshStartShowsMainPageInEnglish()
    {
        var window = await Ui.Start();
        // Only the test thread's culture changes here, so Lang.TitleName below is read in English.
        Ui.Culture("en");
        Assert.IsType<MainPage>(await Ui.Run(() => Ui.Shown(window)));
        Assert.Equal(Lang.TitleName, await Ui.Run(() => Ui.Find<Label>(window, "TitleName").Text));
        Assert.Equal(Lang.ConfirmButtonText, await Ui.Run(() => Ui.Find<Button>(window, "ConfirmButton").Text));
    }

    [Fact]
    public async Task PickingPolishSelectsItAloneAndTranslatesThePage()
    {
        var window = await Ui.Start();
        var languages = await Ui.Run(() =>
        {
            var list = Ui.Find<CollectionView>(window, "LanguageCollectionView");
            var items = ((LanguagePickerViewModel)list.BindingContext).Languages;
            // Picking the second entry and then the first checks that a new pick clears the old
            // one, giving the single true that the assertion below expects.
            list.SelectedItem = items[1];
            list.SelectedItem = items[0];
            return items;
        });
        Ui.Culture("pl");
        Assert.Equal(new[] { true, false, false }, languages.Select(l => l.IsSelected));
        Assert.Equal("pl", languages[0].LanguageCode);
        Assert.Equal(Lang.SelectLanguage, await Ui.Run(() => Ui.Find<Label>(window, "SelectLanguage").Text));
        // Names in the list are translated too, so the third entry carries the Polish text for
        // German.
        Assert.Equal(Lang.LanguageGerman, languages[2].Name);
    }

    [Fact]
    public async Task ConfirmWithoutLanguageAsksForOneAndStays()
    {
        var window = await Ui.Start();
        await Ui.Click(window, "ConfirmButton");
        // Setting the culture after the click is enough, because Alerted polls until the message
        // appears.
        Ui.Culture("en");
        await Ui.Alerted(Lang.SelectLanguageFirstMessage);
        Assert.IsType<MainPage>(await Ui.Run(() => Ui.Shown(window)));
    }

    [Fact]
    public async Task ConfirmedGermanIsSavedShowsLegalPageAndOutlivesARestart()
    {
        // Both starts share this folder, so the preference saved by the first run is visible to
        // the second.
        var appData = Directory.CreateTempSubdirectory("velrelor").FullName;
        var window = await Ui.Start(appData);
        await Ui.Confirm(window, "de");
        await Ui.Until(() => Ui.Shown(window) is LegalPage);
        Assert.Equal("de", await Ui.Run(() => Preferences.Get("app_lang", "")));

        window = await Ui.Start(appData);
        Ui.Culture("de");
        Assert.Equal(Lang.TitleName, await Ui.Run(() => Ui.Find<Label>(window, "TitleName").Text));
    }
}
