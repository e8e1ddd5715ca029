/*
 * Shows one world-broadcast entry as a single label line. The owning list passes a broadcast
 * record to InitializeData, which names the game object after the record id, loads three message
 * templates and writes the composed text with the update time.
 */
using UnityEngine;
using Newtonsoft.Json;
using ObleFen.GameData;
using ObleFen.GameManager.Client;
using ObleFen.Utilities.Common;
using Newtonsoft.Json.Linq;
using ObleFen.GameManager;
using System;

public class WorldBroadCastListUnit : MonoBehaviour {

    public UILabel m_Context;

    /// <summary>
    /// Set only by InitializeData; while it is null, GetBroadCastString returns an empty string.
    /// </summary>
    private WorldBroadcastUnit m_CurrentWorldBroadCast;
    string pMessage01 = string.Empty;
    string pMessage02 = string.Empty;
    string pMessage03 = string.Empty;

	// Use this for initialization
    void Start()
    {
        
    }

    public void InitializeData(WorldBroadcastUnit currentWorldBroadCast)
    {
        m_CurrentWorldBroadCast = currentWorldBroadCast;
        if (m_CurrentWorldBroadCast != null ||
            string.IsNullOrEmpty(pMessage01) ||
            string.IsNullOrEmpty(pMessage02) ||
            string.IsNullOrEmpty(pMessage03))
        {
            gameObject.name = "broadcast_" + m_CurrentWorldBroadCast.uID.ToString();
            pMessage01 = SQLString._STRINGDATA_.GetString(5142u, pMessage01);
            pMessage02 = SQLString._STRINGDATA_.GetString(5144u, pMessage02);
            pMessage03 = SQLString._STRINGDATA_.GetString(5145u, pMessage03);
            if (m_Context != null)
                m_Context.text = string.Format("{0} {1}", GetBroadCastString(), m_CurrentWorldBroadCast.lastUpdateTime.ToString("HH:mm:ss"));
        }
    }

    string GetBroadCastString()
    {
        if (m_CurrentWorldBroadCast == null)
            return string.Empty;
        // Context parts by position: 0 is the map name, 1 is a nickname wrapped in the first
        // template, 2 is a target nickname; later parts are ignored.
        string[] args = m_CurrentWorldBroadCast.pContext.Split(new char[] { ',' });
        string targetNickName = string.Empty;
        string mapName = string.Empty;
        string toNickName = string.Empty;
        var content = pMessage01;
        for (int i = 0; i < args.Length; i++)
        {
            if (i == 0)
                mapName = args[i];
            if (i == 1)
                toNickName = string.Format(content, args[i]);
            if (i == 2)
                targetNickName = args[i];
        }
        // For "North,Ann" the target is empty, so the second template gets the map and the wrapped
        // "Ann". For "North,Ann,Bob" the third template gets the map, "Bob" and the wrapped "Ann".
        var context = string.IsNullOrEmpty(targetNickName)
            ? pMessage02
            : pMessage03;
        return string.IsNullOrEmpty(targetNickName)
            ? string.Format(context, mapName, toNickName)
            : string.Format(context, mapName, targetNickName, toNickName);
    }

}
