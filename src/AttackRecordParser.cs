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
	/// Only one job at a time: a new StartParsing replaces this before the previous thread may have
	/// read it.
	/// </summary>
	private static AttackRecordManager.RecordData lAttackData;
	/// <summary>
	/// Compressed bytes are appended here; readers should lock it like Parse does.
	/// </summary>
	public static List<byte> result = new List<byte>();

	/// <summary>
	/// Serializes to JSON, compresses, and appends under the lock, then clears the input.
	/// </summary>
	private static void Parse()
	{
		lock (lAttackData)
		{
			String data = NetworkManager.objectToJSONString(lAttackData);
			byte[] bytes = AttackRecordManager.Compress(data);

			lock (result)
				result.AddRange(bytes);
			lAttackData = null;
		}
	}

	public static void StartParsing(AttackRecordManager.RecordData attackData)
	{
		lAttackData = attackData;
		Thread t = new Thread(Parse);
		t.Start();
	}
}
