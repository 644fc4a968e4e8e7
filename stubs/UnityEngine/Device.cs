// Stand-in for the Unity engine: SystemInfo (this machine's values, the data folder's device id), Profiler (this process's memory), the on-screen keyboard.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	/// <summary>Kinds of device.</summary>
	public enum DeviceType
	{
		Unknown = 0,
		Handheld = 1,
		Console = 2,
		Desktop = 3
	}

	/// <summary>This machine: the data folder's device id, its model, OS, memory and processors. There is no graphics device (nothing is drawn).</summary>
	public static class SystemInfo
	{
		static string Read(string path)
		{
			try
			{
				return File.Exists(path) ? File.ReadAllText(path).Trim() : "";
			}
			catch (Exception)
			{
				return "";
			}
		}

		/// <summary>This device's id: each data folder (persistentDataPath) is one device, its id made once and kept there in device-id.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, "device-id");
				string id = Read(path);
				if (id.Length == 0)
				{
					id = Guid.NewGuid().ToString("N");
					File.WriteAllText(path, id);
				}
				return id;
			}
		}

		public static string deviceModel
		{
			get
			{
				string product = Read("/sys/devices/virtual/dmi/id/product_name"), vendor = Read("/sys/devices/virtual/dmi/id/sys_vendor");
				return product.Length == 0 ? Environment.MachineName : vendor.Length == 0 ? product : product + " (" + vendor + ")";
			}
		}

		public static string deviceName { get { return Environment.MachineName; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }

		/// <summary>Memory in megabytes.</summary>
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }

		public static string processorType
		{
			get
			{
				foreach (string line in Read("/proc/cpuinfo").Split('\n'))
					if (line.StartsWith("model name"))
						return line.Substring(line.IndexOf(':') + 1).Trim();
				return RuntimeInformation.ProcessArchitecture.ToString();
			}
		}

		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static string graphicsDeviceName { get { return "Null Device"; } }
		public static string graphicsDeviceVendor { get { return ""; } }
		public static string graphicsDeviceVersion { get { return "NULL 1.0"; } }
		public static int graphicsMemorySize { get { return 0; } }
		public static int graphicsPixelFillrate { get { return -1; } }
		public static int maxTextureSize { get { return 4096; } }
		public static bool supportsAccelerometer { get { return false; } }
	}

	/// <summary>Memory figures of this process's managed heap.</summary>
	public static class Profiler
	{
		public static bool enabled;
		public static uint GetTotalAllocatedMemory() { return (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue); }
		public static uint GetTotalReservedMemory() { return (uint)Math.Min(GC.GetGCMemoryInfo().HeapSizeBytes, uint.MaxValue); }
		public static uint GetTotalUnusedReservedMemory() { return GetTotalReservedMemory() - Math.Min(GetTotalAllocatedMemory(), GetTotalReservedMemory()); }
		public static int GetRuntimeMemorySize(Object o) { return 0; }
	}

	/// <summary>The on-screen keyboard: holds its text; the host sets done (or text) as the user would.</summary>
	public class TouchScreenKeyboard
	{
		public string text;
		public bool done, wasCanceled;
		public bool active;
		public static bool hideInput;
		public static bool isSupported { get { return true; } }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
		{
			return new TouchScreenKeyboard { text = text ?? "", active = true };
		}
	}

	/// <summary>Keyboard layouts.</summary>
	public enum TouchScreenKeyboardType
	{
		Default = 0,
		ASCIICapable = 1,
		NumbersAndPunctuation = 2,
		URL = 3,
		NumberPad = 4,
		PhonePad = 5,
		NamePhonePad = 6,
		EmailAddress = 7
	}
}
