/*
 * App settings for one network, matched by Type in Integration.
 */
using UnityEngine;

[System.Serializable]
public class SocialNetworkAppData {
	public SocialNetworkType Type;
	public string AppId;
	public string AppKey;
	public string PublicKey;
	public string LoginPermissions;
}
