/*
 * Keeps one tray icon for each state: error, downloading, offline work and idle. Copies of the
 * struct share the same Icon objects, while Clone gives the copy independent ones.
 */
using System;
using System.Drawing;

namespace Raptor.Core
{
    /// <summary>
    /// Иконка в трее с набором состояний.
    /// </summary>
    public struct TrayIcon : ICloneable
    {
        private Icon _error;
        private Icon _downloading;
        private Icon _offlineWork;
        private Icon _idle;

        public Icon Error
        {
            get { return _error; }
            set { _error = value; }
        }

        public Icon Downloading
        {
            get { return _downloading; }
            set { _downloading = value; }
        }

        public Icon OfflineWork
        {
            get { return _offlineWork; }
            set { _offlineWork = value; }
        }

        public Icon Idle
        {
            get { return _idle; }
            set { _idle = value; }
        }

        /// <summary> Создает полностью независимый объект. </summary>
        public object Clone()
        {
            // Each icon is cloned, so all four must be non-null or a NullReferenceException is
            // thrown.
            return new TrayIcon
                       {
                           _error = (Icon)_error.Clone(),
                           _downloading = (Icon)_downloading.Clone(),
                           _offlineWork = (Icon)_offlineWork.Clone(),
                           _idle = (Icon)_idle.Clone()
                       };
        }
    }
}
