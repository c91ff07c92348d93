using GalaSoft.MvvmLight;

namespace Evnodor.ViewModel
{
    /// <summary>
    /// A row of the test-item grid. Value and Result change while the row is shown.
    /// </summary>
    public class TestItem : ObservableObject
    {
        public string Item { get; set; }
        public string Lsl { get; set; }
        public string Usl { get; set; }

        public string Value
        {
            get => _value;
            set => Set(ref _value, value);
        }

        public int Result
        {
            get => _result;
            set => Set(ref _result, value);
        }

        public string Errcode { get; set; }

        private string _value;
        private int _result;
    }
}
