using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Evnodor.ViewModel
{
    /// <summary>
    /// A line of the test log.
    /// </summary>
    public class LogItem
    {
        /// <summary>
        /// The brush of each level. It starts empty: MainViewModel adds its levels.
        /// </summary>
        public static Dictionary<int, Brush> LevelBrushes { get; } = new Dictionary<int, Brush>();

        public string Info { get; set; }
        public DateTime DateTime { get; set; }
        public int Level { get; set; }

        /// <summary>
        /// The brush for this line's level, or null (the view's default) for a level with none.
        /// </summary>
        public Brush LevelBrush => LevelBrushes.TryGetValue(Level, out var brush) ? brush : null;
    }
}
