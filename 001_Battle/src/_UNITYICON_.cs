using UnityEngine;

/// <summary>
/// A picture the game ships as a resource under UnityIcon/, by its number; the picture's name
/// also names the sound played with it.
/// </summary>
public class _UNITYICON_
{
	private const string FOLDER = "UnityIcon/";

	public readonly uint uId;
	public readonly Texture pIcon;

	private _UNITYICON_(uint uid, Texture icon) { uId = uid; pIcon = icon; }

	/// <summary>
	/// Null when the game has no such picture.
	/// </summary>
	public static _UNITYICON_ GetIconWithUID(uint uid)
	{
		Texture icon = Resources.Load(FOLDER + uid, typeof(Texture)) as Texture;
		return icon == null ? null : new _UNITYICON_(uid, icon);
	}
}
