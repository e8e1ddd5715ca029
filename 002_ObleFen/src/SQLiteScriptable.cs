/*
 * Holds path constants for SQLite data assets; combineFileName turns "x" into
 * "Assets/Resources/SQLiteData/x.asset", and FloderName is also the bundle key SQLiteActives looks
 * up.
 */
using UnityEngine;

public class SQLiteScriptable : ScriptableObject
{
    public const string SubName = ".asset";
    public const string FloderPath = "Assets/Resources";
    public const string FloderName = "SQLiteData";

    public static string combineFileName(string pTargetName)
    {
        return string.Format("{0}/{1}/{2}{3}"
            , FloderPath, FloderName, pTargetName, SubName);
    }
}
