/*
 * A value type for a point with its own brightness and RGB values. Its arithmetic operators change
 * only x, y and z, and leave Brightness and R, G, B as they were. Each operator works on its copy
 * of the left operand and returns that copy.
 */
using Microsoft.Xna.Framework;

namespace Catch_A_Cold
{
    struct Pixel3D
    {
        public float x, y, z, Brightness;
        public float R, G, B;

        public static Pixel3D operator *(Pixel3D d, float m)
        {
            // Scalar operators apply the same value to all three axes; for example, (1, 2, 3) + 1
            // gives (2, 3, 4).
            d.x *= m; d.y *= m; d.z *= m; return d;
        }
        public static Pixel3D operator /(Pixel3D d, float m)
        {
            d.x /= m; d.y /= m; d.z /= m;
            return d;
        }
        public static Pixel3D operator +(Pixel3D d, float m)
        {
            d.x += m; d.y += m; d.z += m;
            return d;
        }
        public static Pixel3D operator -(Pixel3D d, float m)
        {
            d.x -= m; d.y -= m; d.z -= m;
            return d;
        }
        public static Pixel3D operator -(Pixel3D d, Pixel3D m)
        {
            d.x -= m.x; d.y -= m.y; d.z -= m.z;
            return d;
        }
        public static Pixel3D operator +(Pixel3D d, Pixel3D m)
        {
            d.x += m.x; d.y += m.y; d.z += m.z;
            return d;
        }
    }
}
