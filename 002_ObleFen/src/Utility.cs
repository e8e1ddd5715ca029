/*
 * Static helpers that compute MD5 hex digests of byte arrays and files, and append tagged lines to
 * daily log files under the app's persistent data path.
 */
using UnityEngine;

using System;

using System.IO;
using System.Security.Cryptography;
using System.Text;

public class Utility
{
    #region String to MD5
    public static string md5_Encode( byte[] bytes )
    {
        MD5CryptoServiceProvider cryptoServiceProvider = new MD5CryptoServiceProvider();

        byte[] hash = cryptoServiceProvider.ComputeHash( bytes );
        string signStr = string.Empty;
        for( int i = 0; i < hash.Length; i++ )
        {
            // Each byte becomes two lowercase hex digits, e.g. 10 gives "a", padded to "0a". The
            // 16 hash bytes yield 32 characters, so the final pad adds nothing.
            signStr += Convert.ToString( hash[i], 16 ).PadLeft( 2, '0' );
        }
        return signStr.PadLeft( 32, '0' );
    }

    public static string md5_Encode( System.IO.FileStream file )
    {
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] retVal = md5.ComputeHash( file );
        StringBuilder sb = new StringBuilder();
        for( int i = 0; i < retVal.Length; i++ )
        {
            sb.Append( Convert.ToString( retVal[i], 16 ).PadLeft( 2, '0' ) );
        }
        return sb.ToString();
    }

    public static string Md5( string path )
    {
        // Returns an empty string when the file is absent; otherwise the stream is closed after
        // hashing.
        if( File.Exists( path ) )
        {
            using( FileStream file = new FileStream( path, FileMode.Open ) )
            {
                return md5_Encode( file );
            }
        }
        else
        {
            return string.Empty;
        }
    }
    #endregion

    #region Log
    const string LOGFLODER = "Log";
    const string LOGINFO = "Info";
    const string LOGWARRING = "Warring";
    const string LOGERROR = "Error";

    public static void LogInfo( string pTag, string pContent )
    {
        ClientLog( LOGINFO, pTag, pContent );
    }
    public static void LogWarring( string pTag, string pContent )
    {
        ClientLog( LOGWARRING, pTag, pContent );
    }
    public static void LogError( string pTag, string pContent )
    {
        ClientLog( LOGERROR, pTag, pContent );
    }

    static private void ClientLog( string pType , string pTag, string pContent )
    {
        string thefloder = Application.persistentDataPath + "/" + LOGFLODER;
        if( !Directory.Exists( thefloder ) )
        {
            Directory.CreateDirectory( thefloder );
        }
        // One file per day and level: an error line goes to the day's yyyy_MM_dd stamp followed by
        // LogError.txt, opened in append mode.
        string fileName = thefloder + "/" + System.DateTime.Now.ToString( "yyyy_MM_dd" ) + LOGFLODER + pType + ".txt";
        StreamWriter sw = new StreamWriter( fileName, true );
        try
        {
            // Fields are tab-separated: level, tag, content, then the local time of the write.
            sw.WriteLine( string.Format( "{0}\t{1}\t{2}\t{3}", pType, pTag, pContent, System.DateTime.Now.ToString() ) );
        }
        finally
        {
            if( sw != null ) { ( (System.IDisposable)sw ).Dispose(); }
        }
    }


    #endregion
}
