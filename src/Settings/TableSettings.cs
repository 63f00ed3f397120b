using System;
using System.Collections.Generic;
using System.Globalization;
using Raptor.Settings;
using Raptor.Shared;
using System.Windows.Forms;
using System.Drawing;

namespace Raptor.Settings
{
    /// <summary>
    /// Table layout options in the "Table" group. Column and row-state lookups fall back to the
    /// arrays below. These are indexed by the numeric value of the named TableColumns or
    /// TableRowState member.
    /// </summary>
    public class TableSettings : SettingsBase
    {
        /// <summary>
        /// Holds one entry per row-state value, five in all. The color and font arrays must stay in
        /// enum order.
        /// </summary>
        private readonly Color[] BackColorDefaults = new Color[] { Color.FromArgb(204, 255, 204), Color.FromArgb(255, 236, 204), Color.FromArgb(242, 226, 255), Color.FromArgb(204, 232, 255), Color.FromArgb(255, 204, 204) };
        private readonly Color[] ForeColorDefaults = new Color[] { Color.FromArgb(44, 44, 44), Color.FromArgb(44, 44, 44), Color.FromArgb(44, 44, 44), Color.FromArgb(44, 44, 44), Color.FromArgb(44, 44, 44) };
        /// <summary>
        /// These Font objects are created once per instance. The same object is returned on every
        /// fallback call.
        /// </summary>
        private readonly Font[] TextFontDefaults = new Font[] { new Font("Tahoma", 8.25f, FontStyle.Bold), new Font("Tahoma", 8.25f, FontStyle.Regular), new Font("Tahoma", 8.25f, FontStyle.Regular), new Font("Tahoma", 8.25f, FontStyle.Regular), new Font("Tahoma", 8.25f, FontStyle.Italic) };
        /// <summary>
        /// Indexed by TableColumns value. This array and WidthDefaults hold 11 entries each; a
        /// member beyond that throws IndexOutOfRangeException.
        /// </summary>
        private readonly HorizontalAlignment[] AlignDefaults = new HorizontalAlignment[] { HorizontalAlignment.Left, HorizontalAlignment.Left, HorizontalAlignment.Right, HorizontalAlignment.Right, HorizontalAlignment.Right, HorizontalAlignment.Right, HorizontalAlignment.Center, HorizontalAlignment.Center, HorizontalAlignment.Left, HorizontalAlignment.Left, HorizontalAlignment.Left };
        /// <summary>
        /// For example, a column whose enum value is 8 falls back to a width of 130.
        /// </summary>
        private readonly int[] WidthDefaults = new int[] { 200, 100, 70, 70, 70, 70, 70, 70, 130, 100, 70 };
        #region Constructors and Destructor
        /// <summary>
        /// Default constructor sets table setting chapter
        /// </summary>
        public TableSettings(ISettingsSource source)
            : base(source, "Table")
        { }
        #endregion
        #region Properties
        /// <summary>
        /// Turns grid on
        /// </summary>
        public bool Grid
        {
            get { return Convert.ToBoolean(GetSetting("Grid", false, true), CultureInfo.InvariantCulture); }
            set { SetSetting("Grid", value); }
        }
        public string ListFileName
        {
            // Read-only lookup with the default "List.xml". There is no setter.
            get { return (string)GetSetting ("ListFileName", true , "List.xml"); }
        }
        /// <summary>
        /// Returns default column width for the given column
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public int GetColumnWidth(string columnName)
        {
            // The null default keeps the array fallback out of the store. columnName must match a
            // TableColumns member exactly, or Enum.Parse throws ArgumentException.
            object val = GetSetting(columnName + "_Width", false, null);
                // if val is null return default value
            if (val==null)
                return WidthDefaults[(int) Enum.Parse(typeof(TableColumns), columnName)];
            // The stored value may be an int or its invariant text, such as "130".
            return Convert.ToInt32(val,CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Sets given columns width
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="width"></param>
        public void SetColumnWidth(string columnName, int width)
        {
            SetSetting(columnName + "_Width", width);
        }
        /// <summary>
        /// Returns the given columns visible state
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public bool GetColumnVisible(string columnName)
        {
            // Columns are visible unless false has been stored.
            return Convert.ToBoolean(GetSetting(columnName + "_Visible", false, true), CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Sets the given columns visible state
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="visible"></param>
        public void SetColumnVisible(string columnName, bool visible)
        {
            SetSetting(columnName + "_Visible", visible);
        }
        /// <summary>
        /// Returns the given column text alignment
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public HorizontalAlignment GetColumnAlign(string columnName)
        {
            object val = GetSetting(columnName + "_Align", true, null);
                // if val is null return default value
            if (val == null)
                return AlignDefaults[(int) Enum.Parse(typeof(TableColumns), columnName)];
            // Parsed by name, so "Center" maps to HorizontalAlignment.Center. An unknown name
            // throws ArgumentException.
            return (HorizontalAlignment)Enum.Parse(typeof(HorizontalAlignment), Convert.ToString(val,CultureInfo.InvariantCulture));
        }
        /// <summary>
        /// Returns back color for the given row state
        /// </summary>
        /// <param name="rowState"></param>
        /// <returns></returns>
        public Color GetRowBackColor(string rowState)
        {
            // rowState must name a TableRowState member. The same holds for the fore color and
            // font lookups.
            object val = GetSetting(rowState + "_BackColor", true, null);
                // if val is null return default value
            if (val == null)
                return BackColorDefaults[(int)Enum.Parse(typeof(TableRowState), rowState)];

            // Stored colors must be byte arrays; any other stored type makes this cast throw
            // InvalidCastException.
            return Serializer.DeserializeColor((byte[])val);
        }
        /// <summary>
        /// Returns fore color for the given row state
        /// </summary>
        /// <param name="rowState"></param>
        /// <returns></returns>
        public Color GetRowForeColor(string rowState)
        {
            object val = GetSetting(rowState + "_ForeColor", true, null);
            // if val is null return default value
            if (val == null)
                return ForeColorDefaults[(int)Enum.Parse(typeof(TableRowState), rowState)];

            return Serializer.DeserializeColor((byte[])val);
        }
        /// <summary>
        /// Returns font for the given row state
        /// </summary>
        /// <param name="rowState"></param>
        /// <returns></returns>
        public Font GetRowFont(string rowState)
        {
            object val = GetSetting(rowState + "_TextFont", true, null);
            // if val is null return default value
            if (val == null)
                return TextFontDefaults[(int)Enum.Parse(typeof(TableRowState), rowState)];
            
            // Stored fonts must be string arrays for this cast to succeed.
            return Serializer.DeserializeFont((string[])val);
        }
        #endregion
    }
}
