/*
 * Describes one toolbar button as a size, a location and one image for each of four visual states.
 * Plain copies of this struct share the same Image objects, while Clone gives a copy with its own
 * images.
 */
using System;
using System.Drawing;

namespace Raptor.Core
{
    /// <summary>
    /// Кнопка для тулбара заданная частями.
    /// </summary>
    public struct PictureButton : ICloneable
    {
        private Size _size;
        private Point _location;

        private Image _active;
        private Image _unactive;
        private Image _pushed;
        private Image _over;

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

        public Image Active
        {
            get { return _active; }
            set { _active = value; }
        }

        public Image Unactive
        {
            get { return _unactive; }
            set { _unactive = value; }
        }

        public Image Pushed
        {
            get { return _pushed; }
            set { _pushed = value; }
        }

        public Image Over
        {
            get { return _over; }
            set { _over = value; }
        }

        public object Clone()
        {
            // Calls Clone on every image, so all four must be non-null or a NullReferenceException
            // is thrown; Size and Point are copied by value.
            return new PictureButton
                       {
                           _active = (Image)_active.Clone(),
                           _unactive = (Image)_unactive.Clone(),
                           _pushed = (Image)_pushed.Clone(),
                           _over = (Image)_over.Clone(),
                           _location = _location,
                           _size = _size,
                       };
        }
    }
}
