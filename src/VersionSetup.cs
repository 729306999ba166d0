/*
 * Reads the bundle version from the version text resource, falling back to 0.1.
 */
using UnityEngine;

public class VersionSetup
{
	public static string GetBundleVersion()
	{
		var versionAsset = Resources.Load("version") as TextAsset;
		if (versionAsset == null)
			return "0.1";
		return versionAsset.text;
	}
}
