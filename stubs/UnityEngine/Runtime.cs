// Stand-in for the Unity engine: time, application, log, random numbers, input and screen.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Set by Engine.RunFrame.
	/// </summary>
	public static class Time
	{
		internal static float s_DeltaTime;
		internal static float s_Time;

		/// <summary>
		/// Scaled seconds of this frame.
		/// </summary>
		public static float deltaTime { get { return s_DeltaTime; } }

		/// <summary>
		/// Scaled seconds since the start.
		/// </summary>
		public static float time { get { return s_Time; } }

		/// <summary>
		/// 0 stops scaled time.
		/// </summary>
		public static float timeScale { get; set; } = 1.0f;
	}

	public static class Application
	{
		internal static string s_PersistentDataPath = Environment.CurrentDirectory;

		public static bool isPlaying { get { return true; } }

		/// <summary>
		/// The folder for saves, set by Engine.SetPersistentDataPath.
		/// </summary>
		public static string persistentDataPath { get { return s_PersistentDataPath; } }
	}

	/// <summary>
	/// Writes to Engine.LogWriter.
	/// </summary>
	public static class Debug
	{
		public static void Log(object _message)
		{
			Engine.LogWriter.WriteLine(_message);
		}

		public static void LogError(object _message)
		{
			Engine.LogWriter.WriteLine("Error: " + _message);
		}
	}

	/// <summary>
	/// Xorshift128; the same seed gives the same numbers.
	/// </summary>
	public static class Random
	{
		private static uint s_X;
		private static uint s_Y;
		private static uint s_Z;
		private static uint s_W;

		static Random()
		{
			InitState(Environment.TickCount);
		}

		public static void InitState(int _seed)
		{
			s_X = (uint)_seed;
			s_Y = unchecked(s_X * 1812433253u + 1u);
			s_Z = unchecked(s_Y * 1812433253u + 1u);
			s_W = unchecked(s_Z * 1812433253u + 1u);
		}

		/// <summary>
		/// In 0 .. 1, both included.
		/// </summary>
		public static float value { get { return (Next() & 0x7FFFFFu) / (float)0x7FFFFFu; } }

		/// <summary>
		/// In _min .. _max, both included.
		/// </summary>
		public static float Range(float _min, float _max)
		{
			return _min + (_max - _min) * value;
		}

		/// <summary>
		/// In _min .. _max - 1; _min when the range is empty.
		/// </summary>
		public static int Range(int _min, int _max)
		{
			return _max <= _min ? _min : _min + (int)(Next() % (uint)(_max - _min));
		}

		private static uint Next()
		{
			uint t = s_X ^ (s_X << 11);
			s_X = s_Y;
			s_Y = s_Z;
			s_Z = s_W;
			s_W = s_W ^ (s_W >> 19) ^ t ^ (t >> 8);
			return s_W;
		}
	}

	public enum KeyCode
	{
		S = 115
	}

	/// <summary>
	/// Set by Engine.PressKey and Engine.SetMousePosition.
	/// </summary>
	public static class Input
	{
		internal static Vector3 s_MousePosition;
		internal static HashSet<KeyCode> s_PressedSet = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> s_DownSet = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get { return s_MousePosition; } }

		/// <summary>
		/// True during the one frame after the key was pressed.
		/// </summary>
		public static bool GetKeyDown(KeyCode _key)
		{
			return s_DownSet.Contains(_key);
		}
	}

	public static class Screen
	{
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }
	}
}
