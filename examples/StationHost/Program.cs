/*
 * Runs a serial-number test station on top of the Evnodor operator window. On startup it shows the
 * window, configures the main view model, loads three items with limits and subscribes RunTest to
 * the start event. RunTest measures each item on the entered serial number and marks it pass or
 * fail. It then reports OK, or NG with the error code of the first item that failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evnodor;
using Evnodor.ViewModel;
using Newtonsoft.Json;

namespace StationHost
{
    /// <summary>
    /// The station software's part in short: it starts the window, loads the items and runs a
    /// test of each serial number that the operator enters.
    /// </summary>
    public static class Program
    {
        // Each item: its row, and the value that it measures on the serial number.
        private static readonly (TestItem Row, Func<string, int> Measure)[] Items =
        {
            (new TestItem { Item = "SnLength", Lsl = "8", Usl = "16", Errcode = "E001" }, sn => sn.Length),
            (new TestItem { Item = "SnDigits", Lsl = "4", Usl = "12", Errcode = "E002" }, sn => sn.Count(char.IsDigit)),
            (new TestItem { Item = "SnLetters", Lsl = "1", Usl = "4", Errcode = "E003" }, sn => sn.Count(char.IsLetter))
        };

        [STAThread]
        public static void Main()
        {
            var app = new App();
            app.Startup += (sender, args) =>
            {
                var window = new MainWindow();
                window.Show();
                var main = ViewModelLocator.Instance.Main;
                main.Config(new Dictionary<string, string>
                {
                    ["SwTitle"] = "Station host example",
                    ["VersionData"] = "1.0.0",
                    ["ShowWorkOrder"] = "True",
                    ["WorkOrder"] = "WO-0001",
                    ["Hint"] = "Serial number:",
                    ["IsEnabled"] = "True"
                });
                // The first row goes through the four-field overload and the remaining rows
                // through the JSON overload, serialized as an array of TestItem rows.
                var first = Items[0].Row;
                main.UpdateTestItem(first.Item, first.Lsl, first.Usl, first.Errcode);
                main.UpdateTestItem(JsonConvert.SerializeObject(Items.Skip(1).Select(item => item.Row)));
                main.UpdateMenuItem("Retest", true, "Retest");
                main.MuStartLoop += serialNumber => RunTest(main, serialNumber);
                main.MovFocusToSn();
            };
            app.Run();
        }

        /// <summary>
        /// Runs on StartLoop's background task. An empty serial number throws, and StartLoop logs
        /// the exception in red.
        /// </summary>
        private static void RunTest(MainViewModel main, string serialNumber)
        {
            if (string.IsNullOrEmpty(serialNumber))
            {
                throw new ArgumentException("No serial number was entered.");
            }

            main.Config(new Dictionary<string, string> { ["IsBusy"] = "True" });
            main.ClearTestLogs();
            main.InitialiseTestValue();
            main.UpdatePromptMsg($"Testing {serialNumber}", "Yellow");

            string failedErrcode = null;
            foreach (var (row, measure) in Items)
            {
                var value = measure(serialNumber);
                // Both limits are inclusive and are parsed from their strings on each check. For
                // example, "ABC12345678" gives length 11 (limits 8 to 16), 8 digits (4 to 12) and
                // 3 letters (1 to 4), so all three items pass.
                var passed = value >= int.Parse(row.Lsl) && value <= int.Parse(row.Usl);
                // Level 1 marks a pass and level 2 a fail, both for the grid row and for the log
                // line.
                main.UpdateTestValue(row.Item, value.ToString(), passed ? 1 : 2);
                main.UpdateTestLogs($"{row.Item} = {value}, limits {row.Lsl} to {row.Usl}", passed ? 1 : 2);
                // Every item is still measured and logged after a failure, but only the first
                // failing item's error code is kept.
                if (!passed && failedErrcode == null)
                {
                    failedErrcode = row.Errcode;
                }
            }

            // OK only when no item failed, and then ResultMsg is set to an empty string.
            var finalResult = failedErrcode == null ? "OK" : "NG";
            main.Config(new Dictionary<string, string>
            {
                ["FinalResult"] = finalResult,
                ["ResultMsg"] = failedErrcode ?? string.Empty,
                ["IsBusy"] = "False"
            });
            main.UpdatePromptMsg($"{serialNumber}: {finalResult}", failedErrcode == null ? "LimeGreen" : "Red");
        }
    }
}
