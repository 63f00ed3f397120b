/*
 * Collects everything a skin defines: name and description, three fonts, two colors, six toolbar
 * buttons, a status panel, tray icons, and separator and background images with their sizes and
 * positions. Every member is a plain get/set property, and setting one stores the given reference
 * without copying it. Clone builds a separate skin by cloning every font, image and nested struct,
 * which requires each of them to be set first.
 */
using System;
using System.Drawing;
using Raptor.Settings;
using Raptor.Shared;

namespace Raptor.Core
{
    /// <summary>
    /// Параметры скина. Клонируемый и неклонируемый класс работы со скинами.
    /// </summary>
    public class Skin : IComponentInfo, ICloneable
    {
        private string _name;
        private string _about;

        // Fonts
        private Font _statusBarFont;
        private Font _mainMenuFont;
        private Font _defaultFont;

        // Color
        private Color _statusBarColor;
        private Color _mainMenuColor;

        // Buttons
        private PictureButton _start;
        private PictureButton _stop;
        private PictureButton _add;
        private PictureButton _delete;
        private PictureButton _settings;
        private PictureButton _help;

        // Panels
        private StatusPanel _statusBar;

        // Tray
        private TrayIcon _trayStatus;

        // Any Other
        private Image _separator;
        private Size _separatorSize;
        private Point _separator1Location;
        private Point _separator2Location;
        private Image _toolStripBackground;
        private int _toolStripHeigth;
        private Image _mainMenuBackground;

        #region Public properties

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string About
        {
            get { return _about; }
            set { _about = value; }
        }

        public Font StatusBarFont
        {
            get { return _statusBarFont; }
            set { _statusBarFont = value; }
        }

        public Font MainMenuFont
        {
            get { return _mainMenuFont; }
            set { _mainMenuFont = value; }
        }

        public Font DefaultFont
        {
            get { return _defaultFont; }
            set { _defaultFont = value; }
        }

        public Color StatusBarColor
        {
            get { return _statusBarColor; }
            set { _statusBarColor = value; }
        }

        public Color MainMenuColor
        {
            get { return _mainMenuColor; }
            set { _mainMenuColor = value; }
        }

        /// <summary>
        /// PictureButton is a struct, so this getter returns a copy; changing a property of the
        /// result does not change the skin, and the whole button must be assigned back.
        /// </summary>
        public PictureButton Start
        {
            get { return _start; }
            set { _start = value; }
        }

        public PictureButton Stop
        {
            get { return _stop; }
            set { _stop = value; }
        }

        public PictureButton Add
        {
            get { return _add; }
            set { _add = value; }
        }

        public PictureButton Delete
        {
            get { return _delete; }
            set { _delete = value; }
        }

        public PictureButton Settings
        {
            get { return _settings; }
            set { _settings = value; }
        }

        public PictureButton Help
        {
            get { return _help; }
            set { _help = value; }
        }

        /// <summary>
        /// Has the same copy semantics as the buttons; the same holds for TrayStatus.
        /// </summary>
        public StatusPanel StatusBar
        {
            get { return _statusBar; }
            set { _statusBar = value; }
        }

        public TrayIcon TrayStatus
        {
            get { return _trayStatus; }
            set { _trayStatus = value; }
        }

        public Image Separator
        {
            get { return _separator; }
            set { _separator = value; }
        }

        public Size SeparatorSize
        {
            get { return _separatorSize; }
            set { _separatorSize = value; }
        }

        public Point Separator1Location
        {
            get { return _separator1Location; }
            set { _separator1Location = value; }
        }

        public Point Separator2Location
        {
            get { return _separator2Location; }
            set { _separator2Location = value; }
        }

        public Image ToolStripBackground
        {
            get { return _toolStripBackground; }
            set { _toolStripBackground = value; }
        }

        public int ToolStripHeigth
        {
            get { return _toolStripHeigth; }
            set { _toolStripHeigth = value; }
        }

        public Image MainMenuBackground
        {
            get { return _mainMenuBackground; }
            set { _mainMenuBackground = value; }
        }

        #endregion

        #region Clone

        /// <summary>
        /// Returns null for a null source instead of throwing, unlike the instance method.
        /// </summary>
        public static Skin Clone(Skin source)
        {
            if (source == null)
            {
                return null;
            }
            else
            {
                return (Skin)source.Clone();
            }
        }

        /// <summary> Клонирование и обнуление. </summary>
        public object Clone()
        {
            Skin s = new Skin();
            // string.Copy throws ArgumentNullException on null, so Name and About must be set
            // before cloning.
            s._about = string.Copy(_about);
            s._name = string.Copy(_name);
            // Each PictureButton clone needs all four of its images; a button that was never
            // assigned holds only null images and makes this call throw.
            s._add = (PictureButton)_add.Clone();
            s._delete = (PictureButton)_delete.Clone();
            s._help = (PictureButton)_help.Clone();
            s._settings = (PictureButton)_settings.Clone();
            s._start = (PictureButton)_start.Clone();
            s._stop = (PictureButton)_stop.Clone();
            // StatusPanel and TrayIcon clones likewise need every image and icon to be set.
            s._statusBar = (StatusPanel)_statusBar.Clone();
            s._trayStatus = (TrayIcon)_trayStatus.Clone();
            // Fonts and images are cloned so that each skin owns its own objects; any one left
            // null throws here.
            s._defaultFont = (Font)_defaultFont.Clone();
            s._mainMenuFont = (Font)_mainMenuFont.Clone();
            s._statusBarFont = (Font)_statusBarFont.Clone();
            s._mainMenuBackground = (Image)_mainMenuBackground.Clone();
            s._separator = (Image)_separator.Clone();
            s._toolStripBackground = (Image)_toolStripBackground.Clone();
            // Colors, points, sizes and the height are value types and are copied directly.
            s._mainMenuColor = _mainMenuColor;
            s._statusBarColor = _statusBarColor;
            s._separator1Location = _separator1Location;
            s._separator2Location = _separator2Location;
            s._separatorSize = _separatorSize;
            s._toolStripHeigth = _toolStripHeigth;

            return s;
        }

        #endregion
    }
}
