// Stand-in for the deltaDNA SDK (DeltaDNA): events go to the debug log only, no collect or engage calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DeltaDNA
{
	/// <summary>
	/// Logs events only; unlike the real SDK, it sends nothing to the collect or engage URLs.
	/// </summary>
	public class DDNA
	{
		public const string AUTO_GENERATED_USER_ID = null;

		private static DDNA instance;

		public static DDNA Instance
		{
			get
			{
				if (DDNA.instance == null)
				{
					DDNA.instance = new DDNA();
				}
				return DDNA.instance;
			}
		}

		public string ClientVersion { get; set; }

		public string UserID { get; private set; }

		public void StartSDK(string envKey, string collectURL, string engageURL, string userID)
		{
			this.UserID = userID ?? Guid.NewGuid().ToString();
			Debug.Log(string.Concat("[DDNA] StartSDK env=", envKey, " user=", this.UserID, " clientVersion=", this.ClientVersion));
		}

		public void RecordEvent(string eventName, Dictionary<string, object> eventParams)
		{
			Debug.Log(string.Concat("[DDNA] RecordEvent ", eventName, " user=", this.UserID, " {", string.Join(",", eventParams.Select((KeyValuePair<string, object> kv) => string.Concat(kv.Key, "=", kv.Value))), "}"));
		}
	}
}
