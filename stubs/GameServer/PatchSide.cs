// Stands in for the patch server: GET <anything>/Android/version.tsv (the list AssetBundleInfo.Parse
// reads: version, file name, size, md5, tab-separated, no header), the bundles it lists, and the game
// data file (any *.sqlite or *.db name: SQLiteActives.dataBaseName is the player's setting). The
// bundles carry placeholder bytes: the engine stand-in's AssetBundle resolves names as Resources does.
// Listed: SQLiteData (the bundle that gates the data download, SQLiteScriptable.FloderName) and the
// lieutenant voice bundles, named as the client asks for them: <lieutenant>_<sound> of each
// lieutenantTalk row with a sound (create-user voices, tutorial voices).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

internal sealed class PatchSide
{
	public const string PLATFORM = "Android";
	public const string VERSIONLIST = "version.tsv";
	public const string DATABUNDLE = "SQLiteData";

	readonly DataFile m_Data;
	readonly SortedDictionary<string, byte[]> m_Bundles = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);
	readonly string m_Version;

	public PatchSide(DataFile data)
	{
		m_Data = data;
		// The list's version follows the data: new data gives a new version, so the client's
		// cache (keyed by version) fetches it again. Five dotted digits, as AssetBundleInfo reads.
		string digits = (BitConverter.ToUInt32(MD5.HashData(data.Bytes), 0) % 100000).ToString("D5");
		m_Version = string.Join(".", digits.ToCharArray());

		m_Bundles[DATABUNDLE] = Placeholder(DATABUNDLE);
		foreach (var talk in data.Rows("lieutenantTalk"))
		{
			string lieutenant, sound;
			if (talk.TryGetValue("col_4", out lieutenant) && talk.TryGetValue("col_14", out sound))
				m_Bundles[lieutenant + "_" + sound] = Placeholder(lieutenant + "_" + sound);
		}
	}

	static byte[] Placeholder(string name) { return Encoding.UTF8.GetBytes("AssetBundle stand-in: " + name + "\n"); }

	/// <summary>Null when the path is not a patch file this server has.</summary>
	public byte[] Get(string[] segments)
	{
		int at = Array.LastIndexOf(segments, PLATFORM);
		if (at < 0 || at != segments.Length - 2) return null;
		string name = segments[at + 1];
		if (name == VERSIONLIST) return Encoding.UTF8.GetBytes(VersionList());
		if (name.EndsWith(".sqlite", StringComparison.Ordinal) || name.EndsWith(".db", StringComparison.Ordinal)) return m_Data.Bytes;
		byte[] bundle;
		return m_Bundles.TryGetValue(name, out bundle) ? bundle : null;
	}

	string VersionList()
	{
		var text = new StringBuilder();
		foreach (var bundle in m_Bundles)
			text.Append(m_Version).Append('\t').Append(bundle.Key).Append('\t').Append(bundle.Value.Length)
				.Append('\t').Append(Convert.ToHexString(MD5.HashData(bundle.Value)).ToLowerInvariant()).Append('\n');
		return text.ToString();
	}
}
