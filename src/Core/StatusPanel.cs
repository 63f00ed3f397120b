/*
 * Holds a status panel's size, location and one image for each of four states: error, downloading,
 * offline work and idle. Copies of the struct share the same images, while Clone gives the copy
 * its own.
 */
using System;
using System.Drawing;

namespace Raptor.Core
{
    /// <summary>
    /// Статус панель представляет собой список из 3-х картинок с указанием координат.
    /// </summary>
    public struct StatusPanel : ICloneable
    {
        private Size _size;
        private Point _location;

        private Image _error;
        private Image _downloading;
        private Image _offlineWork;
        private Image _idle;

        public Size Size
        {
            get { return _size; }
            set { _size = value; }
        }

        public Point Location
        {
            get { return _location; }
            set { _location = value; }
        }

        public Image Error
        {
            get { return _error; }
            set { _error = value; }
        }

        public Image Downloading
        {
            get { return _downloading; }
            set { _downloading = value; }
        }

        public Image OfflineWork
        {
            get { return _offlineWork; }
            set { _offlineWork = value; }
        }

        public Image Idle
        {
            get { return _idle; }
            set { _idle = value; }
        }

        /// <summary> Создает полностью независимый объект. </summary>
        public object Clone()
        {
            // Reads Size through the property, which returns the same value as the field. Every
            // image is cloned, so all four must be non-null or a NullReferenceException is thrown.
            return new StatusPanel
                       {
                           _location = _location,
                           _size = Size,
                           _error = (Image)_error.Clone(),
                           _downloading = (Image)_downloading.Clone(),
                           _offlineWork = (Image)_offlineWork.Clone(),
                           _idle = (Image)_idle.Clone()
                       };
        }
    }
}
