// Stand-in for the Unity engine's API, written from this project's calls: the device, the phone settings, full-screen
// movies and the bridge to Java classes, which reaches C# stand-ins registered by Java class name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum iPhoneGeneration { Unknown = 0, iPhone = 1, iPhone3G = 2, iPhone3GS = 3, iPodTouch1Gen = 4, iPodTouch2Gen = 5, iPodTouch3Gen = 6, iPad1Gen = 7, iPhone4 = 8, iPodTouch4Gen = 9, iPad2Gen = 10, iPhone4S = 11, iPad3Gen = 12, iPhoneUnknown = 10001, iPadUnknown = 10002, iPodTouchUnknown = 10003 }
	public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }
	public enum FullScreenMovieScalingMode { None = 0, AspectFit = 1, AspectFill = 2, Fill = 3 }

	public static class SystemInfo
	{
		static string Setting(string key, string fallback)
		{
			string v;
			return Engine.DeviceSettings.TryGetValue(key, out v) ? v : fallback;
		}
		public static string deviceUniqueIdentifier { get { return Setting("deviceUniqueIdentifier", "0123456789abcdef"); } }
		public static string deviceModel { get { return Setting("deviceModel", "Android Tablet"); } }
		public static string deviceName { get { return Setting("deviceName", "Tablet"); } }
		public static string operatingSystem { get { return Setting("operatingSystem", "Android OS 4.0.4 / API-15"); } }
		public static string graphicsDeviceVendor { get { return Setting("graphicsDeviceVendor", "ARM"); } }
		public static string graphicsDeviceName { get { return Setting("graphicsDeviceName", "Mali-400 MP"); } }
	}

	public static class iPhoneSettings
	{
		public static bool screenCanDarken = true;
		public static iPhoneGeneration generation { get { return iPhoneGeneration.Unknown; } }
	}

	public static class Handheld
	{
		// The app is paused while the movie plays and resumed after it, as on a phone: after the frame that asked for it.
		public static bool PlayFullScreenMovie(string path) { return PlayFullScreenMovie(path, Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit); }
		public static bool PlayFullScreenMovie(string path, Color bgColor) { return PlayFullScreenMovie(path, bgColor, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit); }
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) { return PlayFullScreenMovie(path, bgColor, controlMode, FullScreenMovieScalingMode.AspectFit); }
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Engine.Log("[movie] " + path);
			Engine.moviePending = true;
			return true;
		}
	}

	// A Java object: calls go to the C# stand-in's method of the same name.
	public class AndroidJavaObject : IDisposable
	{
		// Stand-ins for Java classes by class name: each is a C# object whose methods the Java calls reach.
		public static readonly Dictionary<string, object> JavaClasses = new Dictionary<string, object>();
		internal object target;
		internal AndroidJavaObject() { }
		public AndroidJavaObject(string className, params object[] args)
		{
			object cls;
			if (!JavaClasses.TryGetValue(className, out cls)) throw new Exception("java.lang.ClassNotFoundException: " + className);
			target = cls;
		}
		internal static object Call(object target, string methodName, object[] args)
		{
			if (args == null) args = new object[0];
			foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
			{
				if (m.Name != methodName || m.GetParameters().Length != args.Length) continue;
				object r = m.Invoke(m.IsStatic ? null : target, args);
				return r;
			}
			throw new Exception("java.lang.NoSuchMethodError: " + methodName);
		}
		static T Convert<T>(object r)
		{
			if (typeof(T) == typeof(AndroidJavaObject))
			{
				if (r == null) return default(T);
				if (r is AndroidJavaObject) return (T)r;
				AndroidJavaObject o = new AndroidJavaObject();
				o.target = r;
				return (T)(object)o;
			}
			return r == null ? default(T) : (T)r;
		}
		public void Call(string methodName, params object[] args) { Call(target, methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return Convert<T>(Call(target, methodName, args)); }
		public void CallStatic(string methodName, params object[] args) { Call(target, methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return Convert<T>(Call(target, methodName, args)); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
