// Stand-in for UnityEngine (Unity's engine API): Rect as a plain value (position and size) with its
// derived edges, and Bounds (centre and size).
using System;

namespace UnityEngine
{
    public struct Rect
    {
        private float _x;
        private float _y;
        private float _width;
        private float _height;

        public Rect(float x, float y, float width, float height)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y)
        {
        }

        public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax)
        {
            return new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
        }

        public float x
        {
            get { return _x; }
            set { _x = value; }
        }

        public float y
        {
            get { return _y; }
            set { _y = value; }
        }

        public float width
        {
            get { return _width; }
            set { _width = value; }
        }

        public float height
        {
            get { return _height; }
            set { _height = value; }
        }

        public Vector2 size
        {
            get { return new Vector2(_width, _height); }
        }

        public Vector2 center
        {
            get { return new Vector2(_x + _width / 2f, _y + _height / 2f); }
        }

        public Vector2 min
        {
            get { return new Vector2(xMin, yMin); }
        }

        public Vector2 max
        {
            get { return new Vector2(xMax, yMax); }
        }

        /// <summary>
        /// xMin, yMin, xMax and yMax take the smaller or larger edge, so Rect(10, 0, -4, 1) gives
        /// xMin 6 and xMax 10. Unity instead returns x as xMin and x + width as xMax, which gives
        /// 10 and 6. The min, max and Overlaps members follow these edges.
        /// </summary>
        public float xMin
        {
            get { return Math.Min(_x, _x + _width); }
        }

        public float yMin
        {
            get { return Math.Min(_y, _y + _height); }
        }

        public float xMax
        {
            get { return Math.Max(_x, _x + _width); }
        }

        public float yMax
        {
            get { return Math.Max(_y, _y + _height); }
        }

        public bool Overlaps(Rect other)
        {
            return other.xMax > xMin && other.xMin < xMax && other.yMax > yMin && other.yMin < yMax;
        }

        public override string ToString()
        {
            return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", _x, _y, _width, _height);
        }
    }

    public struct Bounds
    {
        private Vector3 _center;
        private Vector3 _size;

        public Bounds(Vector3 center, Vector3 size)
        {
            _center = center;
            _size = size;
        }

        public Vector3 center
        {
            get { return _center; }
        }

        public Vector3 size
        {
            get { return _size; }
        }
    }
}
