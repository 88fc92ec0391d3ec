// Stand-in for the NativeShare plugin (a device's share sheet; not rebuilt): logs what would be shared
// ("NativeShare: <text> | file <name> | to <address>") and keeps it for the host in LastText / LastRecipient.
using UnityEngine;

public static class NativeShare
{
	public static string LastText, LastRecipient;

	public static void ShareAreaScreenshot(string fileName, string text, string subject, string chooserTitle, MonoBehaviour host, Rect screenRect, string header)
	{
		Share(fileName, text, null);
	}

	public static void ShareTexture2D(string fileName, string text, string subject, string chooserTitle, MonoBehaviour host, Texture2D texture, string header, string emailAddress)
	{
		Share(fileName, text, emailAddress);
	}

	static void Share(string fileName, string text, string recipient)
	{
		LastText = text; LastRecipient = recipient;
		Debug.Log("NativeShare: " + text + " | file " + fileName + (string.IsNullOrEmpty(recipient) ? "" : " | to " + recipient));
	}
}
