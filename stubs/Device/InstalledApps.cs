// Stand-in for the device's list of installed apps; a plain stand-in, not a device: the host tells it
// which apps are installed (kept for this process).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Which app packages the device has installed.
/// </summary>
public static class InstalledApps
{
	private static readonly HashSet<string> _packages = new HashSet<string>();

	/// <summary>
	/// The device now has the app with this package name.
	/// </summary>
	public static void Install(string package)
	{
		_packages.Add(package);
		Debug.Log("[Device] installed " + package);
	}

	public static bool IsInstalled(string package)
	{
		return package != null && _packages.Contains(package);
	}
}
