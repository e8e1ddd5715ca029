/*
 * Fills one guild chat row (emotion sprite, message text, send time and a speaker/target line)
 * from a GuildChatMessageUnit. Each assignment to messageUnitProcess runs the static
 * onProcessSetupDetails on this instance. That method caches two string-table entries in static
 * fields shared by every row. It then picks a format depending on whether the local member sent
 * the message, is its target, or is neither. The local member is read from GData; when it is
 * absent, only the sender's name is shown.
 */
using UnityEngine;
using System;
using ObleFen.GameManager;
using ObleFen.GameManager.Guild;
using ObleFen.GameManager.Client;
using ObleFen.Utilities.Common;
using ObleFen.GameData;
using Newtonsoft.Json.Linq;

using Debug = UnityEngine.Debug;

[AddComponentMenu(null)]
public class Guild_MessageContentUnit : MonoBehaviour
{
    public UISprite m_SpeakFace;
    public UILabel m_MessageContent;
    public UILabel m_MessageTime;
    public UILabel m_MessageTarget;

    /// <summary>
    /// Every assignment re-renders the row, even when the same unit is set again. All four UI
    /// widgets must already be wired, because the refresh writes to each of them.
    /// </summary>
    public GuildChatMessageUnit messageUnitProcess
    {
        get{ return m_MessageUnitProcess; }
        set
        {
            m_MessageUnitProcess = value;
            onProcessSetupDetails(this);
        }
    }

    private GuildChatMessageUnit m_MessageUnitProcess;
    
    /// <summary>
    /// Loaded on the first row setup and then reused by all rows. If the lookup returns null, it is
    /// retried on the next setup, and the target label falls back to an empty string meanwhile.
    /// </summary>
    private static SQLString._STRINGDATA_ g_SpeakStringData;
    /// <summary>
    /// Two-placeholder format, filled with speaker and target. The single-placeholder
    /// g_SpeakStringData is used when the message has no target name.
    /// </summary>
    private static SQLString._STRINGDATA_ g_SpeakToStringData = null;
    
    private static void onProcessSetupDetails(Guild_MessageContentUnit targetContentUnit)
    {
        if (targetContentUnit == null)
            return;
        
        if (g_SpeakToStringData == null)
            g_SpeakToStringData = SQLString._STRINGDATA_.GetData(11038);
        
        
        if (g_SpeakStringData == null)
            g_SpeakStringData = SQLString._STRINGDATA_.GetData(11039);

        // May be null. In that case the first branch below shows only the sender's name and skips
        // the self/target comparison.
        GuildMemberUnit selfMember = GData.Instance.GetParam<GuildMemberUnit>();

        targetContentUnit.m_SpeakFace.spriteName = targetContentUnit.m_MessageUnitProcess.emotionFace;
        // Resizes the sprite to the native pixel size of the newly chosen face.
        targetContentUnit.m_SpeakFace.MakePixelPerfect();

        // The message text goes through the filter table before it is shown. The unfiltered
        // content stays in the message unit.
        String capstring = SQLFilterString._FILTERSTRINGDATA_.getfilterString(targetContentUnit.messageUnitProcess.messageContext);

        targetContentUnit.m_MessageContent.text = capstring; 
        // Four-digit year and 24-hour clock, in the local representation of messageTime.
        targetContentUnit.m_MessageTime.text = targetContentUnit.m_MessageUnitProcess.messageTime.ToString("yyyy/MM/dd HH:mm:ss");

        if (selfMember == null)
        {
            targetContentUnit.m_MessageTarget.text = g_SpeakStringData == null ? String.Empty : String.Format(g_SpeakStringData.pString, targetContentUnit.m_MessageUnitProcess.userName );
        }else 
        {
            // The local member sent this message, so the self-reference string replaces their own
            // name in the speaker slot. When a target name exists, it fills the second slot.
            if (selfMember != null && selfMember.userID == targetContentUnit.m_MessageUnitProcess.userID)
            {
                SQLString._STRINGDATA_ selfSentence = SQLString._STRINGDATA_.selfData;

                if (String.IsNullOrEmpty(targetContentUnit.m_MessageUnitProcess.targetUserName))
                {
                    targetContentUnit.m_MessageTarget.text = g_SpeakStringData == null || selfSentence == null ? String.Empty : String.Format(g_SpeakStringData.pString, selfSentence.pString );
                }else 
                {
                    targetContentUnit.m_MessageTarget.text = g_SpeakToStringData == null || selfSentence == null ? String.Empty : String.Format(g_SpeakToStringData.pString, selfSentence.pString, targetContentUnit.m_MessageUnitProcess.targetUserName );
                }
            }else 
            {
                // The local member is the target, or targetUserID is 0. With no target name, only
                // the sender is shown. Otherwise the sender fills the first slot and the
                // self-reference string fills the target slot.
                if (selfMember != null && (selfMember.userID == targetContentUnit.m_MessageUnitProcess.targetUserID || targetContentUnit.m_MessageUnitProcess.targetUserID == 0))
                {
                    SQLString._STRINGDATA_ selfSentence = SQLString._STRINGDATA_.selfData;

                    if (String.IsNullOrEmpty(targetContentUnit.m_MessageUnitProcess.targetUserName))
                    {
                        targetContentUnit.m_MessageTarget.text = g_SpeakStringData == null || selfSentence == null ? String.Empty : String.Format(g_SpeakStringData.pString, targetContentUnit.m_MessageUnitProcess.userName );
                    }else 
                    {
                        targetContentUnit.m_MessageTarget.text = g_SpeakToStringData == null || selfSentence == null ? String.Empty : String.Format(g_SpeakToStringData.pString, targetContentUnit.m_MessageUnitProcess.userName, selfSentence.pString );
                    }
                }else 
                {
                    // The local member is neither sender nor target, so the raw sender and target
                    // names are used as they are.
                    if (String.IsNullOrEmpty(targetContentUnit.m_MessageUnitProcess.targetUserName))
                    {
                        targetContentUnit.m_MessageTarget.text = g_SpeakStringData == null ? String.Empty : String.Format(g_SpeakStringData.pString, targetContentUnit.m_MessageUnitProcess.userName );
                    }else 
                    {
                        targetContentUnit.m_MessageTarget.text = g_SpeakToStringData == null ? String.Empty : String.Format(g_SpeakToStringData.pString, targetContentUnit.m_MessageUnitProcess.userName, targetContentUnit.m_MessageUnitProcess.targetUserName );
                    }
                }
            }
        }
    }
}
