using GalaSoft.MvvmLight;

namespace Evnodor.ViewModel
{
    /// <summary>
    /// An entry of the function menu. Text and Enabled change in place.
    /// </summary>
    public class FuncItem : ObservableObject
    {
        public string Key { get; set; }

        public string Text
        {
            get => _text;
            set => Set(ref _text, value);
        }

        public bool Enabled
        {
            get => _enabled;
            set => Set(ref _enabled, value);
        }

        private string _text;
        private bool _enabled;
    }
}
