// Stand-in for the Unity engine: facts about the device.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static bool supportsAccelerometer { get { return Input.s_HasAccelerometer; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static string deviceModel { get { return Environment.OSVersion.Platform + " PC"; } }

		// Stable for this machine and user.
		public static string deviceUniqueIdentifier
		{
			get
			{
				var h = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
				return Convert.ToHexString(h).ToLowerInvariant();
			}
		}
	}
}
