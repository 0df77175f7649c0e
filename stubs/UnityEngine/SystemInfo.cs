// Stand-in for the Unity engine's SystemInfo: only the members the game calls.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	/// <summary>Facts about the machine. Processor and memory come from the runtime; there is
	/// no graphics device, so the graphics entries describe a null device that supports nothing.</summary>
	public sealed class SystemInfo
	{
		public static string operatingSystem
		{
			get { return RuntimeInformation.OSDescription; }
		}

		public static string processorType
		{
			get { return RuntimeInformation.ProcessArchitecture.ToString(); }
		}

		public static int processorCount
		{
			get { return Environment.ProcessorCount; }
		}

		/// <summary>Memory in megabytes.</summary>
		public static int systemMemorySize
		{
			get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
		}

		public static string graphicsDeviceVendor
		{
			get { return "None"; }
		}

		public static string graphicsDeviceName
		{
			get { return "Null Device"; }
		}

		public static string graphicsDeviceVersion
		{
			get { return "NULL 1.0"; }
		}

		/// <summary>Video memory in megabytes.</summary>
		public static int graphicsMemorySize
		{
			get { return 0; }
		}

		public static bool supportsImageEffects
		{
			get { return false; }
		}

		public static bool supportsRenderTextures
		{
			get { return false; }
		}

		public static bool supportsShadows
		{
			get { return false; }
		}

		public static bool supportsVertexPrograms
		{
			get { return false; }
		}
	}
}
