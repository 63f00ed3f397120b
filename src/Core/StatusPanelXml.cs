/*
 * Holds an XML-serializable copy of a StatusPanel: its size, its location, and one image for each
 * of four states (error, downloading, offline work and idle). The images are kept as Image values
 * and exposed to XmlSerializer as byte arrays, converted by Serializer each time a property is
 * read or written. The constructor and ToStatusPanel move all six values between the two types.
 */
using System;
using System.Xml.Serialization;
using System.Drawing;

using Raptor.Settings;

namespace Raptor.Core
{
    [Serializable()]
    public struct StatusPanelXml
    {
        Size _size;
        Point _location;
        Image _error, _downloading, _offlineWork, _idle;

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
        [XmlElement("Error")]
        public byte[] Error
        {
            get { return Serializer.SerializeImage(_error); }
            set { _error = Serializer.DeserializeImage(value); }
        }
        [XmlElement("Downloading")]
        public byte[] Downloading
        {
            get { return Serializer.SerializeImage(_downloading); }
            set { _downloading = Serializer.DeserializeImage(value); }
        }
        [XmlElement("OfflineWork")]
        public byte[] OfflineWork
        {
            get { return Serializer.SerializeImage(_offlineWork); }
            set { _offlineWork = Serializer.DeserializeImage(value); }
        }
        [XmlElement("Idle")]
        public byte[] Idle
        {
            get { return Serializer.SerializeImage(_idle); }
            set { _idle = Serializer.DeserializeImage(value); }
        }

        public StatusPanelXml(StatusPanel source)
        {
            _downloading = source.Downloading;
            _error = source.Error;
            _idle = source.Idle;
            _location = source.Location;
            _offlineWork = source.OfflineWork;
            _size = source.Size;
        }

        /// <summary>
        /// If an element was absent from the XML, its setter never ran, so the matching image stays
        /// null in the panel built here.
        /// </summary>
        public StatusPanel ToStatusPanel()
        {
            return new StatusPanel()
            {
                Downloading = _downloading,
                Error = _error,
                Idle = _idle,
                Location = _location,
                OfflineWork = _offlineWork,
                Size = _size,
            };
        }
    }
}
