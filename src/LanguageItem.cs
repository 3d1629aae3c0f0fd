/*
 * A bindable entry for one picker language. LanguageCode is fixed when the item is built, while
 * Name and IsSelected raise PropertyChanged on every set, even when the new value equals the old
 * one.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace VelreLor
{
    /// <summary>
    /// One language of the picker; Name is re-read from Lang when the culture changes.
    /// </summary>
    public class LanguageItem : INotifyPropertyChanged
    {
        private string name = "";
        private bool isSelected;

        public LanguageItem(string languageCode)
        {
            LanguageCode = languageCode;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public string LanguageCode { get; }

        public string Name
        {
            get => name;
            set { name = value; OnPropertyChanged(); }
        }

        public bool IsSelected
        {
            get => isSelected;
            set { isSelected = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// CallerMemberName fills in the calling setter's property name, so each setter can call
        /// this with no argument.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
