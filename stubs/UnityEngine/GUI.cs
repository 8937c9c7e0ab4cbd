// Stand-in for Unity's IMGUI (UnityEngine.GUI, GUILayout): a text renderer that prints what is drawn on the console.
using System;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperCenter,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public int fontSize;
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyleState hover = new GUIStyleState();

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize;
            alignment = other.alignment;
            normal.textColor = other.normal.textColor;
            hover.textColor = other.hover.textColor;
        }
    }

    public class GUISkin
    {
        public GUIStyle box = new GUIStyle();
        public GUIStyle button = new GUIStyle();
        public GUIStyle label = new GUIStyle();
    }

    public class GUILayoutOption
    {
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static GUISkin skin = new GUISkin();
        public static Matrix4x4 matrix = Matrix4x4.identity;

        // タイトル、位置、大きさ、倍率を表示し、中身を描く
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style)
        {
            // Prints the title, rect and x scale, then runs the window function at once; unlike
            // Unity, the returned rect is never moved by a drag.
            Console.WriteLine("== {0} == at {1},{2} size {3}x{4} scale {5}", text, clientRect.x, clientRect.y, clientRect.width, clientRect.height, matrix.m00);
            func(id);
            return clientRect;
        }

        public static void DragWindow()
        {
        }
    }

    public static class GUILayout
    {
        // ホストがクリックするボタンの文字列
        public static string clickedButton;

        public static void Label(string text, params GUILayoutOption[] options)
        {
            Console.WriteLine("  " + text);
        }

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            // 文字色を持つスタイルはその色も表示する
            Color color = style.normal.textColor;
            Console.WriteLine(color.a > 0f ? String.Format("  [{0}] color {1},{2},{3}", text, color.r, color.g, color.b) : "  [" + text + "]");
            // Only the button whose text equals clickedButton returns true, and clickedButton is
            // then cleared, where Unity reports real mouse clicks.
            if (text != clickedButton)
            {
                return false;
            }
            clickedButton = null;
            return true;
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void Space(float pixels)
        {
        }

        public static void FlexibleSpace()
        {
        }

        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption();
        }

        public static GUILayoutOption MaxHeight(float maxHeight)
        {
            return new GUILayoutOption();
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            return scrollPosition;
        }

        public static void EndScrollView()
        {
        }
    }
}
