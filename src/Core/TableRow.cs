/*
 * Keeps one download's state both as typed values and as an 11-cell string array ready for
 * display. Each property setter stores its value and writes formatted text into the cell chosen by
 * TableColumns, so the array reflects only properties that have been set. GetRow hands that live
 * array out. The static Convert helpers format sizes, speeds and durations, and Clone rebuilds a
 * copy through the setters.
 */
using System;
using Raptor.Shared;

namespace Raptor.Core
{
    [Serializable()]
    public class TableRow : System.ICloneable
    {
        /// <summary>
        /// Cells start null and stay null until their property is assigned.
        /// </summary>
        string[] _row = new string[11];
        string _fileName;
        TableRowState _status;
        long _fileSize, _received, _elapsed, _remaining;
        float _percentage;
        double _speed;
        string _link, _folder;
        string _comment;
        bool _cloned;

        public string FileName 
        { 
            get { return _fileName; }
            set { _fileName = value; _row[(int)TableColumns.FileName] = value; }
        }
        public TableRowState Status 
        { 
            get { return _status; }
            // GetName yields the member name, or null for a value not defined in TableRowState.
            set { _status = value; _row[(int)TableColumns.Status] = System.Enum.GetName(typeof(TableRowState), value); }
        }
        public long FileSize
        {
            get { return _fileSize; }
            set { _fileSize = value; _row[(int)TableColumns.FileSize] = ConvertSize(value); }
        }
        public long Received
        {
            get { return _received; }
            set { _received = value; _row[(int)TableColumns.Received] = ConvertSize(value); }
        }
        public float Percentage
        {
            get { return _percentage; }
            // The % in the format multiplies by 100, so values are fractions: 0.256 becomes "25.60
            // %".
            set { _percentage = value; _row[(int)TableColumns.Percentage] = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.00  %}", value); }
        }
        public double Speed
        {
            get { return _speed; }
            set { _speed = value; _row[(int)TableColumns.Speed] = ConvertSpeed(value); }
        }
        /// <summary>
        /// Elapsed and Remaining hold seconds and are shown through ConvertTime.
        /// </summary>
        public long Elapsed
        {
            get { return _elapsed; }
            set { _elapsed = value; _row[(int)TableColumns.Elapsed] = ConvertTime(value); }
        }
        public long Remaining
        {
            get { return _remaining; }
            set { _remaining = value; _row[(int)TableColumns.Remaining] = ConvertTime(value); }
        }
        public string Link
        {
            get { return _link; }
            set { _link = value; _row[(int)TableColumns.URL] = value; }
        }
        public string Folder
        {
            get { return _folder; }
            set { _folder = value; _row[(int)TableColumns.Folder] = value; }
        }
        public string Comment
        {
            get { return _comment; }
            set { _comment = value; _row[(int)TableColumns.Comment] = value; }
        }
        public bool Cloned
        {
            get { return _cloned; }
            set { _cloned = value; }
        }

        /// <summary>
        /// Units step at 1024 and 1048576 bytes: 512 gives "512.00  B", 1536 gives "1.50 KB" and
        /// 3145728 gives "3.00 MB". Negative values such as -1 fall into the byte branch, and the
        /// unit letters in the formats are literal text.
        /// </summary>
        public static string ConvertSize(long bytes)
        {
            if (bytes < 1024)
            {
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.00  B}", bytes);
            }
            else if (bytes >= 1024 && bytes < 1048576)
            {
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.00 KB}", bytes / 1024d);
            }
            else
            {
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.00 MB}", bytes / 1048576d);
            }
        }

        /// <summary>
        /// Uses the same thresholds as ConvertSize, applied to bytes per second: 2048 gives "2.00
        /// KB/s".
        /// </summary>
        public static string ConvertSpeed(double speed)
        {
            if (speed < 1024)
            {
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.00  B/s}", speed);
            }
            else if (speed >= 1024 && speed < 1048576)
            {
                speed = speed / 1024;
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.00 KB/s}", speed);
            }
            else
            {
                speed = speed / 1048576;
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.00 MB/s}", speed);
            }
        }

        /// <summary>
        /// Produces TimeSpan text: 3725 gives "01:02:05" and 90061 gives "1.01:01:01". A count
        /// beyond TimeSpan's range gives an empty string instead of throwing.
        /// </summary>
        public static string ConvertTime(long seconds)
        {
            string loc;
            try
            {
                loc = TimeSpan.FromSeconds(seconds).ToString();
            }
            catch (System.OverflowException)
            {
                loc = "";
            }
            return loc;
        }

        #region ICloneable Members

        /// <summary>
        /// Assigning through the setters gives the copy its own freshly formatted cell array rather
        /// than sharing this one; Cloned is set only on the copy and has no cell.
        /// </summary>
        public object Clone()
        {
            TableRow t = new TableRow();
            t.Comment = this._comment;
            t.FileName = this._fileName;
            t.Folder = this._folder;
            t.Link = this._link;
            t.Elapsed = this._elapsed;
            t.FileSize = this._fileSize;
            t.Percentage = this._percentage;
            t.Received = this._received;
            t.Remaining = this._remaining;
            t.Speed = this._speed;
            t.Status = this._status;
            t.Cloned = true;
            return t;
        }

        /// <summary>
        /// Returns the internal array itself, so later property changes show through it, and edits
        /// made to it bypass the typed fields.
        /// </summary>
        public string[] GetRow()
        {
            return _row;
        }

        #endregion
    }
}
