// Stand-in for Unity (UnityEngine): the log, the keyboard, the screen and the value types that the plug-in uses.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("[Warning] " + message);
        }
    }

    public enum KeyCode
    {
        Q,
        RightShift,
        LeftShift,
        RightControl,
        LeftControl,
        RightAlt,
        LeftAlt,
    }

    public static class Input
    {
        // ホストが押しているキー
        public static HashSet<KeyCode> heldKeys = new HashSet<KeyCode>();

        /// <summary>
        /// Reads only heldKeys, which the host fills, where Unity reads the real keyboard.
        /// </summary>
        public static bool GetKey(KeyCode key)
        {
            return heldKeys.Contains(key);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920x1080 in this stub, where Unity reports the current resolution.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    // 拡大縮小だけを持つ行列
    public struct Matrix4x4
    {
        public float m00;
        public float m11;
        public float m22;
        public float m33;

        public static Matrix4x4 identity
        {
            get { return Scale(new Vector3(1f, 1f, 1f)); }
        }

        public static Matrix4x4 Scale(Vector3 vector)
        {
            return new Matrix4x4 { m00 = vector.x, m11 = vector.y, m22 = vector.z, m33 = 1f };
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color yellow { get { return new Color(1f, 1f, 0f, 1f); } }
        public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
    }
}
