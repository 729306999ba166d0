using System.Collections.Generic;

using UnityEngine;
using System.Threading;
using Ionic.Zip;

using System;



/**
 * Class for serializing the attackData into compressed bytes on a background thread
 */
public class AttackRecordParser
{
	/// <summary>
	/// Compressed bytes are appended here; readers should lock it like Parse does.
	/// </summary>
	public static List<byte> result = new List<byte>();

	/// <summary>
	/// Serializes to JSON, compresses, and appends under the lock. Each thread is handed its own record.
	/// </summary>
	private static void Parse(AttackRecordManager.RecordData attackData)
	{
		lock (attackData)
		{
			String json = NetworkManager.objectToJSONString(attackData);
			byte[] bytes = AttackRecordManager.Compress(json);

			lock (result)
				result.AddRange(bytes);
		}
	}

	public static void StartParsing(AttackRecordManager.RecordData attackData)
	{
		Thread t = new Thread(() => Parse(attackData));
		t.Start();
	}
}
