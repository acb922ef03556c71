using System.IO;
using UnityEngine;

/// <summary>
/// The device's internal and external storage folders. On this build both are folders under
/// Application.persistentDataPath, made when first asked for.
/// </summary>
public static class StoragePath
{
	public static string GetInternalStoragePath()
	{
		return GetFolder("internal");
	}

	public static string GetExternalStoragePath()
	{
		return GetFolder("external");
	}

	static string GetFolder(string name)
	{
		string path = Path.Combine(Application.persistentDataPath, name);
		Directory.CreateDirectory(path);
		return path;
	}
}
