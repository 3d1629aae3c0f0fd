/*
 * Holds the three fixed language entries, in the order pl, en, de, and the current selection. The
 * constructor copies their display names from Lang. Because the names are copied strings rather
 * than bindings, they change only when UpdateLanguages runs again. Setting SelectedLanguage does
 * not change any item's IsSelected.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using VelreLor.Resources.Strings;

namespace VelreLor
{
    /// <summary>
    /// The languages MainPage offers; the codes pick Lang's culture and LegalPage's content-pl/en/de.
    /// </summary>
    public class LanguagePickerViewModel : INotifyPropertyChanged
    {
        private LanguageItem? selectedLanguage;

        public event PropertyChangedEventHandler? PropertyChanged;

        public LanguagePickerViewModel()
        {
            UpdateLanguages();
        }

        public ObservableCollection<LanguageItem> Languages { get; } = new()
        {
            new LanguageItem("pl"),
            new LanguageItem("en"),
            new LanguageItem("de")
        };

        public LanguageItem? SelectedLanguage
        {
            get => selectedLanguage;
            set
            {
                selectedLanguage = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedLanguage)));
            }
        }

        /// <summary>
        /// The indexes 0, 1 and 2 must follow the pl, en, de order of Languages; reordering that
        /// list without changing these lines would put the wrong name on each entry.
        /// </summary>
        public void UpdateLanguages()
        {
            Languages[0].Name = Lang.LanguagePolish;
            Languages[1].Name = Lang.LanguageEnglish;
            Languages[2].Name = Lang.LanguageGerman;
        }
    }
}
