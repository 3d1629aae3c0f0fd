/*
 * Lets the user pick a display language, relabels the page in that language as the choice changes,
 * and on confirmation saves the language code under "app_lang" and opens the legal page. The saved
 * code is read back when the page is built. Each language change sets the thread's UI culture
 * before ApplyLocalization reads the Lang strings.
 */
using System;
using System.Linq;
using VelreLor.Resources.Strings;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using System.Threading;
using System.Globalization;
using VelreLor.Views;

namespace VelreLor
{
    public partial class MainPage : ContentPage
    {
        private LanguagePickerViewModel viewModel;

        public MainPage()
        {
            InitializeComponent();
            
            // With nothing saved yet, the page starts in "en".
            string lang = Preferences.Get("app_lang", "en");
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(lang);
            
            viewModel = new LanguagePickerViewModel();
            BindingContext = viewModel;
            ApplyLocalization();
        }

        private void ApplyLocalization()
        {
            TitleName.Text = Lang.TitleName;
            SelectLanguage.Text = Lang.SelectLanguage;
            ConfirmButton.Text = Lang.ConfirmButtonText;
        }

        private async void OnConfirmLanguageClicked(object sender, EventArgs e)
        {
            // Stays null until an item is tapped, so confirming too early only shows an alert and
            // saves nothing.
            if (viewModel.SelectedLanguage == null)
            {
                await DisplayAlert(Lang.infoTitle, Lang.SelectLanguageFirstMessage, Lang.OK);
                return;
            }

            // An item with a null code is saved and applied as "en".
            string lang = viewModel.SelectedLanguage.LanguageCode ?? "en";
            Preferences.Set("app_lang", lang);

            Thread.CurrentThread.CurrentUICulture = new CultureInfo(lang);
            ApplyLocalization();

            // Navigate to Legal Page
            await Navigation.PushAsync(new LegalPage());
        }

        private void OnLanguageSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Deselect all other items to simulate radio button behavior
            foreach (var lang in viewModel.Languages)
            {
                lang.IsSelected = false;
            }
            
            var selected = e.CurrentSelection.FirstOrDefault() as LanguageItem;
            if (selected != null)
            {
                selected.IsSelected = true;
                string lang = selected.LanguageCode ?? "en";
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(lang);
                ApplyLocalization();
                // Runs only after IsSelected and the culture have been updated.
                viewModel.UpdateLanguages();
            }
        }
    }
}
