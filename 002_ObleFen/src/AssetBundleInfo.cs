/*
 * Describes one remote asset bundle entry: version, file name, byte size and MD5 text, plus the
 * local read path, download type and loaded AssetBundle. Parse reads one tab-separated list line,
 * and ToString writes the same four fields back in that order. The version is held both as dotted
 * text and as an integer, and each setter rewrites the other; Unity's cache is checked against the
 * integer. Once a bundle is assigned, the get methods load named assets from it, and assigning a
 * different bundle unloads the old one.
 */
using UnityEngine;

public class AssetBundleInfo
{
    public enum AsyncTo : byte
    {
        UNITYOBJECT,
        UNITYSOUND,
        XMLDATA,
        SQLITESCRIPTABLE,
    }

    public enum DOWNLOADTYPE : int
    {
        WhenNeed,
        SqliteNeed,
        OnceAllAtAtime,
    }

    private DOWNLOADTYPE m_CurrentDownLoadType;

    /// <summary>
    /// Parse accepts a line only when splitting on tabs gives exactly this many fields.
    /// </summary>
    public const int versionLength = 4;
    public const string versionName = "version.tsv";
    /// <summary>
    /// Stripping the dots from this text gives "01000", which parses to 1000, so the two defaults
    /// describe the same version.
    /// </summary>
    private const string g_pBaseVersion = "0.1.0.0.0";
    private const int g_nBaseVersionNumber = 1000;

    [HideInInspector]
    private string m_pVersionString = g_pBaseVersion;
    [HideInInspector]
    private int m_nVersionNumber = g_nBaseVersionNumber;
    [HideInInspector]
    private string m_pFilePath = string.Empty;
    [HideInInspector]
    private string m_pFileName = string.Empty;
    [HideInInspector]
    private long m_lFileSize;
    [HideInInspector]
    private string m_pMd5Encode = string.Empty;
    [HideInInspector]
    private AssetBundle m_SelfAssetBundle;

    /// <summary>
    /// Returns false with a null output when the field count is wrong, so a blank line (one field)
    /// is rejected; a non-numeric size field makes long.Parse throw instead. Setting versionString
    /// also fills the integer version, e.g. "1.0.2.0.3" gives 10203.
    /// </summary>
    public static bool Parse(string pTheTargetString, out AssetBundleInfo theOutput)
    {
        theOutput = null;

        string[] spliter = pTheTargetString.Split(new char[] { '\t' });
        if (spliter != null && spliter.Length == versionLength)
        {
            theOutput = new AssetBundleInfo();
            
            theOutput.versionString = spliter[0];
            theOutput.fileName      = spliter[1];
            theOutput.size          = long.Parse(spliter[2]);
            theOutput.md5Encode     = spliter[3];
            
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only the four list fields are copied, through the property setters, so the version number is
    /// recomputed; read path, download type and loaded bundle keep their defaults in the copy.
    /// </summary>
    public static AssetBundleInfo CopyAssetBundleInfo(AssetBundleInfo received)
    {
        return new AssetBundleInfo()
        {
            versionString   = received.versionString,
            fileName        = received.fileName,
            size            = received.size,
            md5Encode       = received.md5Encode,
        };
    }

    public static string getVersionFilePath(string targetPath)
    {
        return targetPath + "/" + versionName;
    }

    public DOWNLOADTYPE currentDownLoadType
    {
        get { return m_CurrentDownLoadType; }
        set { m_CurrentDownLoadType = value; }
    }


    public string versionString
    {
        get { return m_pVersionString; }
        set
        {
            m_pVersionString = value;
            // Empty text falls back to 1000; otherwise all dots are removed and the digits parsed,
            // so "0.1.0.0.0" gives 1000, while a two-digit part shifts the rest, e.g. "1.10.0.0.0"
            // gives 110000.
            m_nVersionNumber = string.IsNullOrEmpty(m_pVersionString) ? g_nBaseVersionNumber : int.Parse(m_pVersionString.Replace(".", string.Empty));
        }
    }

    public int versionNumber
    {
        get { return m_nVersionNumber; }
        set
        {
            m_nVersionNumber = value;

            m_pVersionString = g_pBaseVersion;

            // Splits the integer into five dotted parts, highest first. Tracing 12345:
            // 12345/10000=1, 2345/1000=2, 345/100=3, 45/10=4, 45%10=5, giving "1.2.3.4.5". Only
            // the first part can exceed 9, so 123456 becomes "12.3.4.5.6".
            m_pVersionString = (m_nVersionNumber / 10000) + ".";

            long remainder = m_nVersionNumber % 10000;
            m_pVersionString += (remainder / 1000) + ".";

            remainder = m_nVersionNumber % g_nBaseVersionNumber;
            m_pVersionString += (remainder / 100) + ".";

            remainder = m_nVersionNumber % 100;
            m_pVersionString += (remainder / 10) + ".";

            m_pVersionString += (remainder % 10);
        }
    }

    public string readTarget
    {
        // Path and name are joined with no separator, so readPath has to end with one when the
        // target is a path.
        get { return m_pFilePath + m_pFileName; }
    }

    public string readPath
    {
        get { return m_pFilePath; }
        set { m_pFilePath = value; }
    }

    public string fileName
    {
        get { return m_pFileName; }
        set { m_pFileName = value; }
    }

    public long size
    {
        get { return m_lFileSize; }
        set { m_lFileSize = value; }
    }

    public string md5Encode
    {
        get { return m_pMd5Encode; }
        set { m_pMd5Encode = value; }
    }

    /// <summary>
    /// Returns null without a loaded bundle, for an empty asset name, or for a value outside
    /// AsyncTo; otherwise starts an asynchronous load filtered by the matching type, with XMLDATA
    /// accepting any UnityEngine.Object.
    /// </summary>
    public AssetBundleRequest getAsync( AsyncTo theType, string pAssetName )
    {
        if( m_SelfAssetBundle == null 
            || string.IsNullOrEmpty( pAssetName ) 
            || !System.Enum.IsDefined( typeof( AsyncTo ), theType ) )
        {
            return null;
        }

        switch (theType)
        {
            case AsyncTo.UNITYOBJECT:
                return m_SelfAssetBundle.LoadAsync(pAssetName, typeof(GameObject));

            case AsyncTo.UNITYSOUND:
                return m_SelfAssetBundle.LoadAsync(pAssetName, typeof(AudioClip));

            case AsyncTo.XMLDATA:
                return m_SelfAssetBundle.LoadAsync(pAssetName, typeof(Object));

            case AsyncTo.SQLITESCRIPTABLE:
                return m_SelfAssetBundle.LoadAsync(pAssetName, typeof(SQLiteScriptable));
            default:
                {
                    return null;
                }
        }
    }

    public AudioClip getSound( string pAssetName )
    {
        if (m_SelfAssetBundle == null || string.IsNullOrEmpty(pAssetName))
        {
            return null;
        }

        return m_SelfAssetBundle.Load(pAssetName, typeof(AudioClip)) as AudioClip;
    }

    public GameObject getObject( string pAssetName )
    {
        if (m_SelfAssetBundle == null || string.IsNullOrEmpty(pAssetName))
        {
            return null;
        }

        return m_SelfAssetBundle.Load(pAssetName, typeof(GameObject)) as GameObject;
    }

    public AssetBundle selfAssetBundle
    {
        get { return m_SelfAssetBundle; }
        set
        {
            // The old bundle is unloaded with false, keeping objects already loaded from it, only
            // when null or a different bundle replaces a non-null one; reassigning the same
            // bundle, or filling an empty slot, unloads nothing.
            if (value == null || m_SelfAssetBundle != null)
            {
                if (m_SelfAssetBundle != value )
                {
                    m_SelfAssetBundle.Unload(false);
                }
            }

            m_SelfAssetBundle = value;
        }
    }

    public bool isVersionCaching
    {
        // True when Unity's cache holds the bundle at readTarget under the current integer
        // version.
        get { return Caching.IsVersionCached(readTarget, m_nVersionNumber); }
    }

    public override string ToString()
    {
        // Uses the field order and tab separators Parse expects, so the result is a valid version
        // list line.
        return string.Format("{0}\t{1}\t{2}\t{3}"
            , m_pVersionString
            , m_pFileName
            , m_lFileSize
            , m_pMd5Encode);
    }

}
