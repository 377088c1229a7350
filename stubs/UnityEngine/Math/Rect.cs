// Stand-in for UnityEngine.Rect (Unity engine stand-in): 2D rectangle in GUI coordinates, only the members the scripts call.
using System;
using System.Globalization;

namespace UnityEngine
{
    // x/y is the top-left corner (GUI space, y grows downwards); width/height extend right and down.
    public struct Rect
    {
        private float m_x;
        private float m_y;
        private float m_width;
        private float m_height;

        public Rect(float x, float y, float width, float height)
        {
            m_x = x;
            m_y = y;
            m_width = width;
            m_height = height;
        }

        public float x { get { return m_x; } set { m_x = value; } }
        public float y { get { return m_y; } set { m_y = value; } }
        public float width { get { return m_width; } set { m_width = value; } }
        public float height { get { return m_height; } set { m_height = value; } }

        // Setting xMin/yMin moves that edge and keeps the opposite edge in place.
        public float xMin
        {
            get { return m_x; }
            set { float oldMax = xMax; m_x = value; m_width = oldMax - m_x; }
        }

        public float yMin
        {
            get { return m_y; }
            set { float oldMax = yMax; m_y = value; m_height = oldMax - m_y; }
        }

        public float xMax
        {
            get { return m_x + m_width; }
            set { m_width = value - m_x; }
        }

        public float yMax
        {
            get { return m_y + m_height; }
            set { m_height = value - m_y; }
        }

        // Left and top edges are inside, right and bottom edges are not.
        public bool Contains(Vector2 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        public override bool Equals(object other)
        {
            if (!(other is Rect)) return false;
            Rect r = (Rect)other;
            return m_x.Equals(r.m_x) && m_y.Equals(r.m_y) && m_width.Equals(r.m_width) && m_height.Equals(r.m_height);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(m_x, m_y, m_width, m_height);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_x, m_y, m_width, m_height);
        }
    }
}
