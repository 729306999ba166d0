using UnityEngine;

public class VersionSetup
{
	/// <summary>
	/// Reads the "version" text resource; falls back to "0.1" when it is absent.
	/// </summary>
	public static string GetBundleVersion()
	{
		var obj = Resources.Load("version") as TextAsset;
		if (obj == null)
			return "0.1";
		return obj.text;
	}
}
