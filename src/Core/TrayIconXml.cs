/*
 * Holds an XML-serializable copy of a TrayIcon's four state icons: error, downloading, offline
 * work and idle. Each Icon field is exposed to XmlSerializer as a byte array through Serializer's
 * icon methods, so values are converted whenever the serializer reads or writes them. The
 * constructor and ToTrayIcon copy the four references between the two types.
 */
using System;
using System.Xml.Serialization;
using System.Drawing;

using Raptor.Settings;

namespace Raptor.Core
{
    [Serializable()]
    public struct TrayIconXml
    {
        Icon _error, _downloading, _offlineWork, _idle;

        [XmlElement("Error")]
        public byte[] Error
        {
            get { return Serializer.SerializeIcon(_error); }
            set { _error = Serializer.DeserializeIcon(value); }
        }
        [XmlElement("Downloading")]
        public byte[] Downloading
        {
            get { return Serializer.SerializeIcon(_downloading); }
            set { _downloading = Serializer.DeserializeIcon(value); }
        }
        [XmlElement("OfflineWork")]
        public byte[] OfflineWork
        {
            get { return Serializer.SerializeIcon(_offlineWork); }
            set { _offlineWork = Serializer.DeserializeIcon(value); }
        }
        [XmlElement("Idle")]
        public byte[] Idle
        {
            get { return Serializer.SerializeIcon(_idle); }
            set { _idle = Serializer.DeserializeIcon(value); }
        }

        public TrayIconXml(TrayIcon source)
        {
            _downloading = source.Downloading;
            _error = source.Error;
            _idle = source.Idle;
            _offlineWork = source.OfflineWork;
        }

        /// <summary>
        /// Builds a new TrayIcon on each call, sharing the Icon instances held by this struct.
        /// </summary>
        public TrayIcon ToTrayIcon()
        {
            return new TrayIcon()
            {
                Downloading = _downloading,
                Error = _error,
                Idle = _idle,
                OfflineWork = _offlineWork,
            };
        }
    }
}
