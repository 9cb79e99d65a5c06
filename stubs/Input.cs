// Stand-in for the Unity engine: input and the immediate-mode GUI. The example sets the input;
// anything that lasts one frame is cleared after that frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Space, Tab, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, B, D, F, G, H, Q, R, S,
		LeftArrow, RightArrow, LeftShift, RightShift, LeftControl, RightControl, Mouse0, Mouse1, Mouse2
	}

	public struct Touch
	{
		public Vector2 position;
		public Vector2 deltaPosition;
	}

	public static class Input
	{
		static HashSet<KeyCode> held = new HashSet<KeyCode>();
		static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		static HashSet<KeyCode> released = new HashSet<KeyCode>();
		static Dictionary<string, float> axes = new Dictionary<string, float>();
		public static Touch[] touches = new Touch[0];
		// Screen pixels from the bottom left.
		public static Vector3 mousePosition;
		// A click and typed text, in GUI coordinates from the top left.
		internal static Vector2? click, typedAt;
		internal static string typed;

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
		public static bool GetKeyDown(string name) { return GetKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), name, true)); }
		public static bool GetKeyUp(KeyCode key) { return released.Contains(key); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }

		public static float GetAxis(string name)
		{
			float value;
			axes.TryGetValue(name, out value);
			return value;
		}

		public static int touchCount { get { return touches.Length; } }
		/// <summary>
		/// True only while touches are set in this stub, unlike Unity, where it is a setting for
		/// whether the system handles several touches.
		/// </summary>
		public static bool multiTouchEnabled { get { return touches.Length > 0; } }
		public static Touch GetTouch(int index) { return touches[index]; }

		public static void Press(KeyCode key)
		{
			if (held.Add(key))
				pressed.Add(key);
		}

		public static void Release(KeyCode key)
		{
			if (held.Remove(key))
				released.Add(key);
		}

		public static void SetAxis(string name, float value)
		{
			axes[name] = value;
		}

		// The mouse follows the click and stays there.
		public static void Click(float x, float y)
		{
			click = new Vector2(x, y);
			mousePosition = new Vector3(x, 768f - y, 0f);
		}

		public static void Type(float x, float y, string text)
		{
			typedAt = new Vector2(x, y);
			typed = text;
		}

		internal static void EndFrame()
		{
			pressed.Clear();
			released.Clear();
			axes.Clear();
			touches = new Touch[0];
			click = typedAt = null;
			typed = null;
		}

		internal static void Clear()
		{
			EndFrame();
			held.Clear();
			mousePosition = new Vector3();
		}
	}

	public class GUISkin : Object
	{
	}

	// The first control under a click takes it.
	public static class GUI
	{
		public static GUISkin skin;
		public static Color color;

		static bool Clicked(Rect position)
		{
			if (Input.click == null || !position.Contains(Input.click.Value))
				return false;
			Input.click = null;
			return true;
		}

		/// <summary>
		/// Draws nothing in this stub, unlike Unity, which draws the text. DrawTexture below
		/// likewise draws no image.
		/// </summary>
		public static void Label(Rect position, string text)
		{
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect)
		{
		}

		public static bool Button(Rect position, string text)
		{
			return Clicked(position);
		}

		public static bool Toggle(Rect position, bool value, string text)
		{
			return Clicked(position) ? !value : value;
		}

		// Min at the left edge, max at the right.
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			Vector2? at = Input.click;
			return Clicked(position) ? leftValue + (rightValue - leftValue) * Mathf.Clamp01((at.Value.x - position.x) / position.width) : value;
		}

		public static string TextField(Rect position, string text)
		{
			return Input.typedAt != null && position.Contains(Input.typedAt.Value) ? Input.typed : text;
		}
	}
}
