/*
 * Holds an XML-serializable copy of a PictureButton: its size, location and four state images.
 * XmlSerializer sees only public properties, so each Image field is exposed as a byte array that
 * Serializer converts on every get and set, while Size and Location serialize as they are. The
 * constructor and ToPictureButton copy the six values between the two types.
 */
using System;
using System.Xml.Serialization;
using System.Drawing;

using Raptor.Settings;

namespace Raptor.Core
{
    [Serializable()]
    public struct PictureButtonXml
    {
        Size _size;
        Point _location;

        Image _active, _unactive, _pushed, _over;

        [XmlElement("Size")]
        public Size Size
        {
            get { return _size; }
            set { _size = value; }
        }
        [XmlElement("Location")]
        public Point Location
        {
            get { return _location; }
            set { _location = value; }
        }
        [XmlElement("Active")]
        public byte[] Active
        {
            get { return Serializer.SerializeImage(_active); }
            set { _active = Serializer.DeserializeImage(value); }
        }
        [XmlElement("Unactive")]
        public byte[] Unactive
        {
            get { return Serializer.SerializeImage(_unactive); }
            set { _unactive = Serializer.DeserializeImage(value); }
        }
        [XmlElement("Pushed")]
        public byte[] Pushed
        {
            get { return Serializer.SerializeImage(_pushed); }
            set { _pushed = Serializer.DeserializeImage(value); }
        }
        [XmlElement("Over")]
        public byte[] Over
        {
            get { return Serializer.SerializeImage(_over); }
            set { _over = Serializer.DeserializeImage(value); }
        }

        /// <summary>
        /// Copies image references, not pixel data; conversion to bytes happens only when the
        /// serializer reads the properties.
        /// </summary>
        public PictureButtonXml(PictureButton source)
        {
            _active = source.Active;
            _location = source.Location;
            _over = source.Over;
            _pushed = source.Pushed;
            _size = source.Size;
            _unactive = source.Unactive;
        }

        public PictureButton ToPictureButton()
        {
            return new PictureButton()
            {
                Active = _active,
                Location = _location,
                Over = _over,
                Pushed = _pushed,
                Size = _size,
                Unactive = _unactive,
            };
        }
    }
}
