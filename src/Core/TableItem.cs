/*
 * Represents one row of the file table as its cell texts, plus back and fore colors, a font and a
 * selection flag.
 */
using System.Drawing;

namespace Raptor.Core
{
    /// <summary>
    /// Класс - элемент таблицы файлов.
    /// </summary>
    public class TableItem
    {
        private string[] _row;
        private Color _backColor;
        private Color _foreColor;
        private Font _textFont;
        private bool _selected;

        public TableItem(string[] row)
        {
            // Keeps the caller's array itself, not a copy.
            _row = row;
        }

        /// <summary> Возвращает строки таблицы в формете масива текста. </summary>
        public string[] GetRow()
        {
            // Returns that same array, so changes made to it show up in this item.
            return _row;
        }

        public Color BackColor
        {
            get { return _backColor; }
            set { _backColor = value; }
        }

        public Color ForeColor
        {
            get { return _foreColor; }
            set { _foreColor = value; }
        }

        public Font TextFont
        {
            get { return _textFont; }
            set { _textFont = value; }
        }

        public bool IsSelected
        {
            get { return _selected; }
            set { _selected = value; }
        }
    }
}
