/*
 * Maps rows of the niceTalk table to a name, a list of friendliness thresholds and eight texts.
 * friendlyGroup turns a friendliness value into an index into the thresholds. friendlyTalk uses
 * that index to pick one of the eight texts, so the threshold list and the texts must line up
 * position by position.
 */
using UnityEngine;
using System.Collections.Generic;
using ObleFen.GameData.SQLBase;

namespace ObleFen.GameData.SQLNiceTalk {
public class _NICETALKDATA_ : _GAMEDATA_<_NICETALKDATA_> {
    private const string SQLITE = "niceTalk";
    
    private const string SQLITEUID = "col_1";
    private const string SQLITENAME = "col_2";
    private const string SQLITEGroup = "col_3";
    private const string SQLITETEXT1 = "col_4";
    private const string SQLITETEXT2 = "col_5";
    private const string SQLITETEXT3 = "col_6";
    private const string SQLITETEXT4 = "col_7";
    private const string SQLITETEXT5 = "col_8";
    private const string SQLITETEXT6 = "col_9";
    private const string SQLITETEXT7 = "col_10";
    private const string SQLITETEXT8 = "col_11";

    public readonly string pName = GetString(SQLITENAME);
    /// <summary>
    /// Thresholds read from col_3 as a list of ints; friendlyGroup only gives meaningful bands when
    /// they are in ascending order.
    /// </summary>
    private readonly List<int> nGroup = GetArrayInt32(SQLITEGroup);
    private readonly string pText1 = GetString(SQLITETEXT1);
    private readonly string pText2 = GetString(SQLITETEXT2);
    private readonly string pText3 = GetString(SQLITETEXT3);
    private readonly string pText4 = GetString(SQLITETEXT4);
    private readonly string pText5 = GetString(SQLITETEXT5);
    private readonly string pText6 = GetString(SQLITETEXT6);
    private readonly string pText7 = GetString(SQLITETEXT7);
    private readonly string pText8 = GetString(SQLITETEXT8);

    public _NICETALKDATA_()
    {
    }

    public static _NICETALKDATA_ GetData(uint uIndex)
    {
        SQLSELECTCommand command = new SQLSELECTCommand();
        command.pushConditionAND(SQLITEUID, uIndex.ToString());
        return popOutData(command.getSQLiteCommand(SQLITE));
    }

    /// <summary>
    /// Group 0 to 7 selects pText1 to pText8; -1 (no thresholds) or any group of 8 or more gives an
    /// empty string.
    /// </summary>
    public string friendlyTalk( uint uFriendlyValue )
    {
        int nFriendlyGroup = this.friendlyGroup(uFriendlyValue);
        string pRetText = string.Empty;
        switch (nFriendlyGroup) 
        {
            case 0 :
                pRetText = pText1;
                break;

            case 1 :
                pRetText = pText2;
                break;

            case 2 :
                pRetText = pText3;
                break;

            case 3 :
                pRetText = pText4;
                break;

            case 4 :
                pRetText = pText5;
                break;

            case 5 :
                pRetText = pText6;
                break;

            case 6 :
                pRetText = pText7;
                break;

            case 7 :
                pRetText = pText8;
                break;

            default :
                pRetText = string.Empty;
                break;
        }
        
        return pRetText;

    }

    /// <summary>
    /// Returns the index of the last threshold not above the value, clamped to the ends. With
    /// thresholds [0, 30, 60, 100]: 45 gives 1, 30 gives 1, -5 or 0 gives 0, and 150 gives 3. An
    /// empty list gives -1.
    /// </summary>
    public int friendlyGroup(uint uFriendlyValue)
    {
        if (nGroup.Count == 0)
            return -1;

        // The cast is unchecked, so a value above int.MaxValue becomes negative and then lands in
        // group 0, unless the first threshold is lower still.
        int
            nFriendlyValue = (int)uFriendlyValue,
            nStart = nGroup[0],
            nEnd = nGroup[nGroup.Count-1];
                

        if (nFriendlyValue <= nStart)
            return 0;

        if (nFriendlyValue >= nEnd)
            return nGroup.Count - 1;

        int nReturn = 0;
        // Scans for the first threshold greater than the value; for 45 and [0, 30, 60, 100] it
        // stops at index 2, and one step back gives 1.
        for (; nReturn < nGroup.Count; nReturn++ )
        {
            if (nGroup[nReturn] > nFriendlyValue)
                break;
        }

        return nReturn - 1;
    }

};


}
