// Stand-in for the Unity engine: the scene, the player loop with its coroutines, file loading,
// and the application's paths and time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		internal static List<GameObject> objects = new List<GameObject>();
		static HashSet<Component> started = new HashSet<Component>();
		// File-watcher events run on another thread, so the list takes a lock.
		static List<KeyValuePair<IEnumerator, int>> coroutines = new List<KeyValuePair<IEnumerator, int>>();
		static int frame;

		// Empties the scene and the input.
		public static void Clear()
		{
			foreach (GameObject o in objects)
				Object.Destroy(o);
			objects.Clear();
			started.Clear();
			lock (coroutines)
				coroutines.Clear();
			Input.Clear();
		}

		// Runs one frame: Start once, FixedUpdate, Update, coroutines, LateUpdate and OnGUI.
		public static void Frame()
		{
			frame++;
			List<Behaviour> behaviours = new List<Behaviour>();
			foreach (GameObject o in objects.ToArray())
				foreach (Component c in o.components)
					if (c is MonoBehaviour)
						behaviours.Add((Behaviour)c);
			foreach (Behaviour b in behaviours)
				if (Live(b) && started.Add(b))
					Call(b, "Start");
			Each(behaviours, "FixedUpdate");
			Each(behaviours, "Update");
			RunCoroutines();
			Each(behaviours, "LateUpdate");
			Each(behaviours, "OnGUI");
			Input.EndFrame();
		}

		static bool Live(Behaviour b)
		{
			return b && b.enabled && b.gameObject && b.gameObject.activeSelf;
		}

		static void Each(List<Behaviour> behaviours, string method)
		{
			foreach (Behaviour b in behaviours)
				if (Live(b) && started.Contains(b))
					Call(b, method);
		}

		// Calls a message by name, private ones too. An exception is printed and the frame goes on.
		internal static void Call(Component c, string method)
		{
			MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (m == null)
				return;
			try
			{
				m.Invoke(c, null);
			}
			catch (TargetInvocationException e)
			{
				Console.WriteLine(e.InnerException);
			}
		}

		// Runs the coroutine to its first yield at once.
		internal static void StartCoroutine(IEnumerator routine)
		{
			if (routine.MoveNext())
				lock (coroutines)
					coroutines.Add(new KeyValuePair<IEnumerator, int>(routine, frame));
		}

		// A coroutine resumes in the next frame, or, when it waits on a WWW, once that is done.
		static void RunCoroutines()
		{
			KeyValuePair<IEnumerator, int>[] due;
			lock (coroutines)
			{
				due = coroutines.ToArray();
				coroutines.Clear();
			}
			foreach (KeyValuePair<IEnumerator, int> routine in due)
			{
				WWW www = routine.Key.Current as WWW;
				bool ready = www != null ? www.isDone : routine.Value < frame;
				try
				{
					if (!ready || routine.Key.MoveNext())
						lock (coroutines)
							coroutines.Add(ready ? new KeyValuePair<IEnumerator, int>(routine.Key, frame) : routine);
				}
				catch (Exception e)
				{
					Console.WriteLine(e);
				}
			}
		}
	}

	// Reads the file named after file:// at once.
	public class WWW
	{
		public string error;
		public bool isDone;
		byte[] bytes;

		public WWW(string url)
		{
			try
			{
				bytes = File.ReadAllBytes(url.Substring("file://".Length));
			}
			catch (Exception e)
			{
				error = e.Message;
			}
			isDone = true;
		}

		public Texture2D texture { get { return Texture2D.Decode(bytes); } }
	}

	public static class Application
	{
		public static string dataPath;
	}

	public static class Time
	{
		public static float fixedDeltaTime = 0.02f;
	}
}
