using System.IO;
using UnityEngine;

/// <summary>
/// Tells whether the device is rooted: the su binary stands where rooted Android devices have it.
/// </summary>
public class SuperUserDetector : MonoBehaviour {
	private static readonly string[] SU_PATHS = {
		"/system/bin/su", "/system/xbin/su", "/sbin/su", "/system/su", "/system/bin/.ext/su", "/data/local/xbin/su", "/data/local/bin/su"
	};

	public bool IsSuperUser() {
		foreach (string path in SU_PATHS) {
			if (File.Exists(path)) {
				return true;
			}
		}
		return false;
	}
}
