/*
 * View model for a test station window: bindable properties raise change notification through Set,
 * and public methods run their UI updates by handing a lambda to InvokeEx with the application
 * dispatcher. Test rows, log lines and menu items live in observable collections that those
 * methods add to, look up by name or key, and reset. Config maps string key/value pairs onto
 * properties, falling back to reflection for any key without its own case. StartLoop raises
 * MuStartLoop on a background task, then restores the serial number box. A one-second timer counts
 * ElapseTime while IsBusy is true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Newtonsoft.Json;
using GalaSoft.MvvmLight;
using StationNetCore;
using Xceed.Wpf.Toolkit.Core.Utilities;

namespace Evnodor.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        public MainViewModel()
        {
            // Reads the public property names of Colors and converts each name back to a Color,
            // keying the table by lowercase name, e.g. "AliceBlue" becomes "aliceblue", so
            // UpdatePromptMsg can match color names without regard to case.
            var colorNames = typeof(Colors).GetMembers().Where(color => color.MemberType == MemberTypes.Property).Select(color => color.Name);

            var systemColors = colorNames.Select(name =>
                                                new
                                                {
                                                    name,
                                                    color = (Color)TypeDescriptor.GetConverter(typeof(Color)).ConvertFromInvariantString(name)
                                                }).Select(c => new {name = c.name.ToLowerInvariant(), c.color});

            foreach (var systemColor in systemColors)
            {
                // Indexer assignment rather than Add, so a repeated lowercase name overwrites the
                // earlier entry instead of throwing.
                _systemColors[systemColor.name] = systemColor.color;
            }
            ObservableCollection = new ObservableCollection<TestItem>();
            MsgLogItems = new ObservableCollection<LogItem>();
            FuncList = new ObservableCollection<FuncItem>();

            // Level 1 log lines draw in DeepSkyBlue and level 2 in red; StartLoop logs caught
            // exceptions at level 2.
            LogItem.LevelBrushes.Add(1, Brushes.DeepSkyBlue);
            LogItem.LevelBrushes.Add(2, Brushes.Red);

            PromptBrush = Brushes.Yellow;
            IsActive = true;
            IsStartLoopFromKeyboard = true;

            // Fires every 1000 ms repeatedly until stopped; only Config's "IsBusy" key starts or
            // stops it.
            _timer = new Timer
                     {
                         Interval = 1000,
                         AutoReset = true
                     };

            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the increment is
            // handed to the dispatcher before it touches the bound property.
            _timer.Elapsed += (sender, args) => AgCustomHelperEx.InvokeEx(Application.Current.Dispatcher, () => ElapseTime += 1);
            ElapseTime = 0;
            // In the designer the window gets two sample rows and a title so the layout can be
            // previewed without a running test.
            if (IsInDesignMode)

            {
                ObservableCollection.Add(new TestItem
                                         {
                                             Item = "TEST001",
                                             Lsl = "1",
                                             Usl = "100",
                                             Errcode = "00001"
                                         });
                ObservableCollection.Add(new TestItem
                                         {
                                             Item = "TEST001",
                                             Lsl = "1",
                                             Usl = "100",
                                             Errcode = "00001"
                                         });

                SwTitle = "OMI测试系统";
                ShowLogin = true;
                IsExpEnabled = false;

                IsStartLoopFromKeyboard = true;
            }
            else
            {
                ShowLogin = false;
                IsExpEnabled = false;
                IsStartLoopFromKeyboard = true;
            }
        }

        public ObservableCollection<TestItem> ObservableCollection { get; set; }
        public ObservableCollection<LogItem> MsgLogItems { get; set; }

        /// <summary>
        /// Flags that gate interaction with the window; Config writes IsActive under key "Active"
        /// and IsExpEnabled under key "IsEnabled".
        /// </summary>
        public bool IsStartLoopFromKeyboard
        {
            get => _isStartLoopFromKeyboard;
            set => Set(ref _isStartLoopFromKeyboard, value);
        }

        public bool IsActive
        {
            get => _isActive;
            set => Set(ref _isActive, value);
        }

        public string SwTitle
        {
            get => _swTitle;
            set => Set(ref _swTitle, value);
        }

        /// <summary>
        /// Serial number typed or scanned into the box; StartLoop passes its value to MuStartLoop
        /// handlers.
        /// </summary>
        public string SerialNumber
        {
            get => _serialNumber;
            set => Set(ref _serialNumber, value);
        }

        public bool IsScanCodeAutomatically
        {
            get => _isScanCodeAutomatically;
            set => Set(ref _isScanCodeAutomatically, value);
        }

        public bool IsExpEnabled
        {
            get => _isExpEnabled;
            set => Set(ref _isExpEnabled, value);
        }

        public bool IsUsrLogin
        {
            get => _isUsrLogin;
            set => Set(ref _isUsrLogin, value);
        }

        public string VersionData
        {
            get => _versionData;
            set => Set(ref _versionData, value);
        }

        public string FinalResult
        {
            get => _finalResult;
            set => Set(ref _finalResult, value);
        }

        public string ResultMsg
        {
            get => _resultMsg;
            set => Set(ref _resultMsg, value);
        }

        public string ResultMsgEx
        {
            get => _resultMsgEx;
            set => Set(ref _resultMsgEx, value);
        }

        public double FinalResultFontSize
        {
            get => _finalResultFontSize;
            set => Set(ref _finalResultFontSize, value);
        }

        public double ResultMsgFontSize
        {
            get => _resultMsgFontSize;
            set => Set(ref _resultMsgFontSize, value);
        }

        public double ResultMsgExFontSize
        {
            get => _resultMsgExFontSize;
            set => Set(ref _resultMsgExFontSize, value);
        }

        public SolidColorBrush ResultMsgExColor
        {
            get => _resultMsgExForeground;
            set => Set(ref _resultMsgExForeground, value);
        }

        public string ResultMsgExA
        {
            get => _resultMsgExA;
            set => Set(ref _resultMsgExA, value);
        }

        public double ResultMsgExAFontSize
        {
            get => _resultMsgExAFontSize;
            set => Set(ref _resultMsgExAFontSize, value);
        }

        public SolidColorBrush ResultMsgExAColor
        {
            get => _resultMsgExAForeground;
            set => Set(ref _resultMsgExAForeground, value);
        }

        /// <summary>
        /// Result display properties with no dedicated Config case; they are set through Config's
        /// reflection path by passing the exact property name as key.
        /// </summary>
        public double ResultMsgExADiameter
        {
            get => _resultMsgExADiameter;
            set => Set(ref _resultMsgExADiameter, value);
        }

        public SolidColorBrush ResultMsgExBgColor
        {
            get => _resultMsgExBgColor;
            set => Set(ref _resultMsgExBgColor, value);
        }

        public SolidColorBrush ResultMsgExABgColor
        {
            get => _resultMsgExABgColor;
            set => Set(ref _resultMsgExABgColor, value);
        }

        public SolidColorBrush FinalResultBgColor
        {
            get => _finalResultBgColor;
            set => Set(ref _finalResultBgColor, value);
        }

        public SolidColorBrush ResultMsgBgColor
        {
            get => _resultMsgBgColor;
            set => Set(ref _resultMsgBgColor, value);
        }
        public string MsgTR
        {
            get => _msgTr;
            set => Set(ref _msgTr, value);
        }

        public SolidColorBrush MsgTrBackground
        {
            get => _msgTrBackground;
            set => Set(ref _msgTrBackground, value);
        }

        public string PromptMsg
        {
            get => _promptMsg;
            set => Set(ref _promptMsg, value);
        }
        /// <summary>
        /// Seconds counted by the timer since IsBusy was last set to true through Config.
        /// </summary>
        public int ElapseTime
        {
            get => _elapseTime;
            set => Set(ref _elapseTime, value);
        }

        public Brush PromptBrush
        {
            get => _promptBrush;
            set => Set(ref _promptBrush, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => Set(ref _isBusy, value);
        }

        /// <summary>
        /// True while StartLoop's background task runs; cleared on the dispatcher when the task
        /// ends, even after an exception.
        /// </summary>
        public bool IsUnderTesting
        {
            get => _isUnderTesting;
            set => Set(ref _isUnderTesting, value);
        }

        public bool ShowWorkOrder
        {
            get => _showWorkOrder;
            set => Set(ref _showWorkOrder, value);
        }

        public string WorkOrder
        {
            get => _workOrder;
            set => Set(ref _workOrder, value);
        }

        public bool ShowLogin
        {
            get => _showLogin;
            set => Set(ref _showLogin, value);
        }
     
        public string Hint
        {
            get => _hint;
            set => Set(ref _hint, value);
        }

        public bool EasyLogout
        {
            get => _easyLogout;
            set => Set(ref _easyLogout, value);
        }

        #region method

        #region sw interface

        /// <summary>
        /// Adds a row only when no row has the same Item name; an existing row keeps its limits and
        /// error code, so repeated calls cannot change them.
        /// </summary>
        public void UpdateTestItem(string itemName, string lsl, string usl, string errcode)
        {
            AgCustomHelperEx.InvokeEx(Application.Current.Dispatcher, () =>
            {
                if (ObservableCollection != null && ObservableCollection.All(c => c.Item != itemName))
                {
                    ObservableCollection.Add(new TestItem
                    {
                        Item = itemName,
                        Errcode = errcode,
                        Lsl = lsl,
                        Usl = usl,
                        Value = String.Empty
                    });
                }
            });

        }

        /// <summary>
        /// Expects a JSON array of TestItem; any Value in the JSON is dropped. A name repeated
        /// within the array is added once, because the check sees the row added for its first
        /// occurrence.
        /// </summary>
        public void UpdateTestItem(string jsonList)
        {
            AgCustomHelperEx.InvokeEx(Application.Current.Dispatcher, () =>
            {
                var testItems = JsonConvert.DeserializeObject<IEnumerable<TestItem>>(jsonList);
                foreach (var item in testItems)
                {
                    if (ObservableCollection != null && ObservableCollection.All(c => c.Item != item.Item))
                    {
                        ObservableCollection.Add(new TestItem
                        {
                            Item = item.Item,
                            Errcode = item.Errcode,
                            Lsl = item.Lsl,
                            Usl = item.Usl,
                            Value = String.Empty
                        });
                    }
                }
            });
        }

        /// <summary>
        /// Updates the first row whose Item matches; an unknown name changes nothing.
        /// </summary>
        public void UpdateTestValue(string itemName, string value, int result)
        {
            AgCustomHelperEx.InvokeEx(Application.Current.Dispatcher, () =>
            {
                var item = ObservableCollection.FirstOrDefault(c => c.Item == itemName);
                if (item != null)
                {
                    item.Value = value;
                    item.Result = result;
                }
            });
        }

        /// <summary>
        /// Brush names match case-insensitively against the Colors table; null or unknown names
        /// fall back to AliceBlue. For example "RED" is lowered to "red", found, and a new
        /// SolidColorBrush of that color is assigned.
        /// </summary>
        public void UpdatePromptMsg(string msg, string brush)
        {
            AgCustomHelperEx.InvokeEx(Application.Current.Dispatcher, () =>
            {
                PromptMsg = msg;
                brush = brush?.ToLowerInvariant();
                if (brush == null || !_systemColors.ContainsKey(brush))
                {
                    brush = "AliceBlue".ToLowerInvariant();
                }
                PromptBrush = new SolidColorBrush(_systemColors[brush]);
            });
        }

        /// <summary>
        /// Clears each row's Value and sets Result to 0 while keeping the rows and their limits,
        /// ready for the next unit.
        /// </summary>
        public void InitialiseTestValue()
        {
            AgCustomHelperEx.InvokeEx(Application.Current.Dispatcher, () =>
            {
                foreach (var test in ObservableCollection)
                {
                    test.Value = string.Empty;
                    test.Result = 0;
                }
            });
        }

        /// <summary>
        /// Reports a count of 0 to LogMsgChangedEvent after clearing, so listeners see the empty
        /// log.
        /// </summary>
        public void ClearTestLogs()
        {
            AgCustomHelperEx.InvokeEx(Application.Current.Dispatcher, () =>
            {
                MsgLogItems.Clear();
                LogMsgChangedEvent?.Invoke(0);
            });
        }

        /// <summary>
        /// Level defaults to 0; LogMsgChangedEvent receives the count after the add, e.g. 3
        /// existing lines give 4.
        /// </summary>
        public void UpdateTestLogs(string message, int level = 0)
        {
            AgCustomHelperEx.InvokeEx(Application.Current.Dispatcher, () =>
            {
                MsgLogItems.Add(new LogItem
                {
                    Info = message,
                    DateTime = DateTime.Now,
                    Level = level
                });

                LogMsgChangedEvent?.Invoke(MsgLogItems.Count);
            });
        }

        /// <summary>
        /// Applies each pair in dictionary order; continue moves straight to the next pair.
        /// Boolean.Parse in the explicit cases accepts only "true" or "false" (any case); other
        /// text throws, and pairs after it are not applied.
        /// </summary>
        public void Config(Dictionary<string, string> dict)
        {
            AgCustomHelperEx.InvokeEx(Application.Current.Dispatcher, () =>
            {
                foreach (var keyValue in dict)
                {
                    switch (keyValue.Key)
                    {
                        case "IsBusy":
                            {
                                IsBusy = Boolean.Parse(keyValue.Value);
                                // Reads the field just set by IsBusy: starting resets the counter
                                // to 0, stopping leaves the last count on display.
                                if (_isBusy)
                                {
                                    ElapseTime = 0;
                                    _timer.Start();
                                }
                                else
                                {
                                    _timer.Stop();
                                }

                                continue;
                            }
                        case "WorkOrder":
                            {
                                WorkOrder = keyValue.Value;
                                continue;
                            }
                        case "Hint":
                            {
                                Hint = keyValue.Value;
                                continue;
                            }
                        case "MsgTr":
                            {
                                MsgTR = keyValue.Value;
                                continue;
                            }
                        case "MsgTrColor":
                            {
                                try
                                {
                                    // BrushConverter accepts color names or hex strings such as
                                    // "#FF00FF00"; text it cannot convert gives a transparent
                                    // background.
                                    MsgTrBackground = (SolidColorBrush)new BrushConverter().ConvertFromString(keyValue.Value);
                                }
                                catch (Exception)
                                {
                                    MsgTrBackground = Brushes.Transparent;
                                }
                              
                                continue;
                            }
                        case "VersionData":
                        {
                            VersionData = keyValue.Value;
                            continue;
                        }
                        case "ShowWorkOrder":
                            {
                                ShowWorkOrder = Boolean.Parse(keyValue.Value);
                                continue;
                            }
                        case "SN":
                            {
                                SerialNumber = keyValue.Value;
                                continue;
                            }
                        case "SwTitle":
                            {
                                SwTitle = keyValue.Value;
                                continue;
                            }
                        case "Active":
                            {
                                IsActive = bool.Parse(keyValue.Value);
                                continue;
                            }
                        case "IsEnabled":
                            {
                                IsExpEnabled = bool.Parse(keyValue.Value);
                                continue;
                            }
                        case "EasyLogout":
                            {
                                EasyLogout = bool.Parse(keyValue.Value);
                                continue;
                            }
                        default:
                            {
                                // Any other key is looked up as a public property with exactly
                                // that name; keys with no such property are ignored.
                                var prop = GetNamedProperty(keyValue.Key);
                                if (prop != null)
                                {
                                    // Only string, double, bool and SolidColorBrush properties are
                                    // set; properties of other types are skipped.
                                    if (prop.PropertyType == typeof(string))
                                    {
                                        prop.SetValue(this, keyValue.Value);
                                    }
                                    else if (prop.PropertyType == typeof(double))
                                    {
                                        // Unparsable numbers or booleans leave the property
                                        // unchanged, unlike the Parse calls above; double.TryParse
                                        // uses the current culture, so "36.5" may fail where the
                                        // decimal separator is a comma.
                                        if (double.TryParse(keyValue.Value, out var rs))
                                        {
                                            prop.SetValue(this, rs);
                                        }
                                    }
                                    else if (prop.PropertyType == typeof(bool))
                                    {
                                        if (bool.TryParse(keyValue.Value, out var rs))
                                        {
                                            prop.SetValue(this, rs);
                                        }
                                    }
                                    else if (prop.PropertyType == typeof(SolidColorBrush))
                                    {
                                        // A brush string that fails to convert still sets the
                                        // property, to Transparent, rather than leaving the old
                                        // brush.
                                        var color = Brushes.Transparent;
                                        try
                                        {
                                            color = (SolidColorBrush) new BrushConverter().ConvertFromString(keyValue.Value);
                                        }
                                        catch (Exception)
                                        {
                                        }

                                        // SetValue goes through the property setter, so change
                                        // notification fires just as for the named cases, e.g.
                                        // {"ResultMsgExFontSize","36"} sets 36.0 and refreshes the
                                        // binding.
                                        prop.SetValue(this, color);
                                    }

                                }

                                continue;  
                            }
                    }
                    
                }
            });
        }

        /// <summary>
        /// Nothing happens if the main window has no descendant named "tbSerialNumber" or it is not
        /// a TextBox.
        /// </summary>
        public void MovFocusToSn()
        {
            AgCustomHelperEx.InvokeEx(Application.Current.Dispatcher, () =>
            {
                if (VisualTreeHelperEx.FindDescendantByName(Application.Current.MainWindow, "tbSerialNumber") is TextBox element)
                    Keyboard.Focus(element);
            });
        }

        /// <summary>
        /// Handlers receive the serial number at the moment StartLoop runs and execute on a task,
        /// not the UI thread; the update methods in this class marshal themselves, so handlers can
        /// call them directly.
        /// </summary>
        public event Action<string> MuStartLoop;

        public void StartLoop()
        {
            // Set on the calling thread before the task starts, so the flag is already true when
            // StartLoop returns.
            IsUnderTesting = true;
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    // If a handler throws, handlers after it in the invocation list do not run;
                    // the exception is logged in red.
                    MuStartLoop?.Invoke(SerialNumber);
                }
                catch (Exception e)
                {
                    UpdateTestLogs($"Exception message {e.Message}", 2);
                }
                finally
                {
                    // Runs on the dispatcher whether or not the loop failed: clears IsUnderTesting
                    // and selects and focuses the serial box, so the next scan replaces the old
                    // serial number.
                    AgCustomHelperEx.InvokeEx(Application.Current.Dispatcher, () =>
                    {
                        IsUnderTesting = false;
                        if (VisualTreeHelperEx.FindDescendantByName(Application.Current.MainWindow, "tbSerialNumber") is TextBox element)
                        {
                            element.SelectAll();
                            element.Focus();
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Updates the item with a matching key in place, keeping its position, or appends a new
        /// item when the key is new.
        /// </summary>
        public void UpdateMenuItem(string key, bool enabled, string content)
        {
            AgCustomHelperEx.InvokeEx(Application.Current.Dispatcher, () =>
            {
                if (FuncList.Any(c => c.Key == key))
                {
                    var item = FuncList.FirstOrDefault(c => c.Key == key);
                    item.Text = content;
                    item.Enabled = enabled;
                }
                else
                {
                    FuncList.Add(new FuncItem
                                     {
                                         Key = key,
                                         Text = content,
                                         Enabled = enabled
                                     });
                }
            });

        }
        #endregion
        #endregion

        #region non sw interface method
        /// <summary>
        /// Returns null for a null or empty name; otherwise GetProperty finds only a public
        /// property whose name matches exactly, including case, or returns null.
        /// </summary>
        public PropertyInfo GetNamedProperty(string propertyName)
        {
            if (!String.IsNullOrEmpty(propertyName))
            {
                return typeof(MainViewModel).GetProperty(propertyName);
            }

            return null;
        }
        #endregion

        #region pro
        
        /// <summary>
        /// Menu entries keyed by Key; UpdateMenuItem keeps one entry per key.
        /// </summary>
        public ObservableCollection<FuncItem> FuncList { get; set; }
        #endregion

        #region filed

        private bool _isStartLoopFromKeyboard;
        private bool _isScanCodeAutomatically;
        private string _versionData;
        private string _finalResult;
        private string _resultMsg;
        /// <summary>
        /// Default font sizes used until Config sets other values.
        /// </summary>
        private double _resultMsgExFontSize = 40d;
        private double _finalResultFontSize = 50d;
        private double _resultMsgFontSize = 20d;
        private bool _isBusy;
        private bool _showWorkOrder;
        private string _workOrder;
        private string _hint;
        private string _serialNumber;
        private string _swTitle;
        private bool _isActive;
        /// <summary>
        /// Filled once by the constructor; keys are lowercase color names, which UpdatePromptMsg
        /// relies on.
        /// </summary>
        private readonly Dictionary<string, Color> _systemColors = new Dictionary<string, Color>();

        private SolidColorBrush _resultMsgExForeground = Brushes.Transparent;
        private SolidColorBrush _resultMsgExBgColor = Brushes.Transparent;
        private SolidColorBrush _finalResultBgColor = Brushes.Transparent;
        private SolidColorBrush _resultMsgBgColor = Brushes.Transparent;
        private string _resultMsgEx;
        private string _resultMsgExA;
        private double _resultMsgExAFontSize = 40d;
        private SolidColorBrush _resultMsgExAForeground = Brushes.Transparent;
        private SolidColorBrush _resultMsgExABgColor = Brushes.Transparent;
        private double _resultMsgExADiameter = 40d;
        private Timer _timer;
        /// <summary>
        /// Public field rather than an event; called on the dispatcher with the log count after
        /// each add or clear.
        /// </summary>
        public Action<int> LogMsgChangedEvent;
        private string _promptMsg;
        private Brush _promptBrush;
        private int _elapseTime;
        private bool _isUnderTesting;
        private bool _isExpEnabled;
        private bool _showLogin;
        private bool _easyLogout;
        private bool _isUsrLogin;
        private string _msgTr;
        /// <summary>
        /// Starts null, unlike the transparent brushes above, until Config receives "MsgTrColor".
        /// </summary>
        private SolidColorBrush _msgTrBackground;

        #endregion
    }
}
