/*
 * Holds a whole skin in a form XmlSerializer can write and read: names, fonts, colours, images,
 * layout values, and nested serializable copies of six toolbar buttons, the status panel and the
 * tray icons. Values the serializer cannot handle directly are kept in private fields and exposed
 * as public arrays converted through Serializer: fonts as string arrays, colours and images as
 * byte arrays. The constructor flattens a Skin into this form and ToRaptorSkin rebuilds one field
 * by field. A skin is saved by constructing this struct and calling SaveRaptorSkinXml, and loaded
 * by calling LoadRaptorSkinXml and then ToRaptorSkin, both using UTF-8 files.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using System.Drawing;

using Raptor.Settings;

namespace Raptor.Core
{
    [Serializable()]
    public struct RaptorSkinXml
    {
        string _name, _about;
        /// <summary>
        /// Kept as native types; conversion to arrays happens only in the public properties that
        /// XmlSerializer uses.
        /// </summary>
        Font _statusBarFont, _mainMenuFont, _defaultFont;
        Color _statusBarColor, _mainMenuColor;
        /// <summary>
        /// These are structs, so the getters below return copies; changing a returned button does
        /// not alter this skin unless it is assigned back.
        /// </summary>
        PictureButtonXml _start, _stop, _add, _delete, _settings, _help;
        StatusPanelXml _statusBar;
        TrayIconXml _trayStatus;
        Image _separator;
        Size _separatorSize;
        Point _separator1Location, _separator2Location;
        Image _toolStripBackground;
        int _toolStripHeigth;
        Image _mainMenuBackground;

        /// <summary>
        /// The XmlElement strings fix the tags in the file; changing one means existing skin files
        /// no longer fill that property, which then keeps its default.
        /// </summary>
        [XmlElement("Name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        [XmlElement("About")]
        public string About
        {
            get { return _about; }
            set { _about = value; }
        }
        [XmlElement("Start")]
        public PictureButtonXml Start
        {
            get { return _start; }
            set { _start = value; }
        }
        [XmlElement("Stop")]
        public PictureButtonXml Stop
        {
            get { return _stop; }
            set { _stop = value; }
        }
        [XmlElement("Add")]
        public PictureButtonXml Add
        {
            get { return _add; }
            set { _add = value; }
        }
        [XmlElement("Delete")]
        public PictureButtonXml Delete
        {
            get { return _delete; }
            set { _delete = value; }
        }
        [XmlElement("Settings")]
        public PictureButtonXml Settings
        {
            get { return _settings; }
            set { _settings = value; }
        }
        [XmlElement("Help")]
        public PictureButtonXml Help
        {
            get { return _help; }
            set { _help = value; }
        }
        [XmlElement("StatusBar")]
        public StatusPanelXml StatusBar
        {
            get { return _statusBar; }
            set { _statusBar = value; }
        }
        [XmlElement("TrayStatus")]
        public TrayIconXml TrayStatus
        {
            get { return _trayStatus; }
            set { _trayStatus = value; }
        }
        [XmlElement("SeparatorSize")]
        public Size SeparatorSize
        {
            get { return _separatorSize; }
            set { _separatorSize = value; }
        }
        [XmlElement("Separator1Location")]
        public Point Separator1Location
        {
            get { return _separator1Location; }
            set { _separator1Location = value; }
        }
        [XmlElement("Separator2Location")]
        public Point Separator2Location
        {
            get { return _separator2Location; }
            set { _separator2Location = value; }
        }
        /// <summary>
        /// The tag is spelled ToolStripHeigth, matching the property, and existing files depend on
        /// that exact spelling.
        /// </summary>
        [XmlElement("ToolStripHeigth")]
        public int ToolStripHeigth
        {
            get { return _toolStripHeigth; }
            set { _toolStripHeigth = value; }
        }
        /// <summary>
        /// SerializeFont runs on every read of this property, including each read XmlSerializer
        /// makes while saving.
        /// </summary>
        [XmlElement("StatusBarFont")]
        public string[] StatusBarFont
        {
            get { return Serializer.SerializeFont(_statusBarFont); }
            set { _statusBarFont = Serializer.DeserializeFont(value); }
        }
        [XmlElement("MainMenuFont")]
        public string[] MainMenuFont
        {
            get { return Serializer.SerializeFont(_mainMenuFont); }
            set { _mainMenuFont = Serializer.DeserializeFont(value); }
        }
        [XmlElement("DefaultFont")]
        public string[] DefaultFont
        {
            get { return Serializer.SerializeFont(_defaultFont); }
            set { _defaultFont = Serializer.DeserializeFont(value); }
        }
        [XmlElement("StatusBarColor")]
        public byte[] StatusBarColor
        {
            get { return Serializer.SerializeColor(_statusBarColor); }
            set { _statusBarColor = Serializer.DeserializeColor(value); }
        }
        [XmlElement("MainMenuColor")]
        public byte[] MainMenuColor
        {
            get { return Serializer.SerializeColor(_mainMenuColor); }
            set { _mainMenuColor = Serializer.DeserializeColor(value); }
        }
        [XmlElement("Separator")]
        public byte[] Separator
        {
            get { return Serializer.SerializeImage(_separator); }
            set { _separator = Serializer.DeserializeImage(value); }
        }
        [XmlElement("ToolStripBackground")]
        public byte[] ToolStripBackground
        {
            get { return Serializer.SerializeImage(_toolStripBackground); }
            set { _toolStripBackground = Serializer.DeserializeImage(value); }
        }
        [XmlElement("MainMenuBackground")]
        public byte[] MainMenuBackground
        {
            get { return Serializer.SerializeImage(_mainMenuBackground); }
            set { _mainMenuBackground = Serializer.DeserializeImage(value); }
        }

        /// <summary>
        /// Buttons, status panel and tray icons are wrapped in their Xml structs, while fonts,
        /// colours and images are copied without conversion.
        /// </summary>
        public RaptorSkinXml(Skin source)
        {
            _about = source.About;
            _add = new PictureButtonXml(source.Add);
            _defaultFont = source.DefaultFont;
            _delete = new PictureButtonXml(source.Delete);
            _help = new PictureButtonXml(source.Help);
            _mainMenuBackground = source.MainMenuBackground;
            _mainMenuColor = source.MainMenuColor;
            _mainMenuFont = source.MainMenuFont;
            _name = source.Name;
            _separator = source.Separator;
            _separator1Location = source.Separator1Location;
            _separator2Location = source.Separator2Location;
            _separatorSize = source.SeparatorSize;
            _settings = new PictureButtonXml(source.Settings);
            _start = new PictureButtonXml(source.Start);
            _statusBar = new StatusPanelXml(source.StatusBar);
            _statusBarColor = source.StatusBarColor;
            _statusBarFont = source.StatusBarFont;
            _stop = new PictureButtonXml(source.Stop);
            _toolStripBackground = source.ToolStripBackground;
            _toolStripHeigth = source.ToolStripHeigth;
            _trayStatus = new TrayIconXml(source.TrayStatus);
        }

        /// <summary>
        /// Each field goes back to the Skin property of the same name. An element missing from a
        /// loaded file leaves its field at the default, such as a null image or Color.Empty, and
        /// that default is passed on.
        /// </summary>
        public Skin ToRaptorSkin()
        {
            Skin sk = new Skin();

            sk.About = _about;
            sk.Add = _add.ToPictureButton();
            sk.DefaultFont = _defaultFont;
            sk.Delete = _delete.ToPictureButton();
            sk.Help = _help.ToPictureButton();
            sk.MainMenuBackground = _mainMenuBackground;
            sk.MainMenuColor = _mainMenuColor;
            sk.MainMenuFont = _mainMenuFont;
            sk.Name = _name;
            sk.Separator = _separator;
            sk.Separator1Location = _separator1Location;
            sk.Separator2Location = _separator2Location;
            sk.SeparatorSize = _separatorSize;
            sk.Settings = _settings.ToPictureButton();
            sk.Start = _start.ToPictureButton();
            sk.StatusBar = _statusBar.ToStatusPanel();
            sk.StatusBarColor = _statusBarColor;
            sk.StatusBarFont = _statusBarFont;
            sk.Stop = _stop.ToPictureButton();
            sk.ToolStripBackground = _toolStripBackground;
            sk.ToolStripHeigth = _toolStripHeigth;
            sk.TrayStatus = _trayStatus.ToTrayIcon();

            return sk;
        }

        /// <summary>
        /// A missing file throws from the FileStream constructor before the try, and malformed XML
        /// surfaces as an InvalidOperationException from Deserialize. Closing the reader also
        /// closes the stream, and the second Close does nothing.
        /// </summary>
        public static RaptorSkinXml LoadRaptorSkinXml(string fileName)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(RaptorSkinXml));
            FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            TextReader reader = new StreamReader(stream, Encoding.UTF8);
            try
            {
                return (RaptorSkinXml)serializer.Deserialize(reader);
            }
            finally
            {
                reader.Close();
                stream.Close();
            }
        }

        /// <summary>
        /// FileMode.Create overwrites any existing file; the writer is closed first so its buffered
        /// text is flushed into the stream.
        /// </summary>
        public static void SaveRaptorSkinXml(string fileName, RaptorSkinXml obj)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(RaptorSkinXml));
            FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
            TextWriter writer = new StreamWriter(stream, Encoding.UTF8);
            try
            {
                serializer.Serialize(writer, obj);
            }
            finally
            {
                writer.Close();
                stream.Close();
            }
        }
    }
}
