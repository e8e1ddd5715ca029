/*
 * Shows one icon in the territory-battle buff grid, for stigmata protection, attack-up or
 * defence-up, with a short countdown and a tooltip while pressed. SetBuffInformation picks the
 * sprite, or destroys the object for None. UpdateData, which OnEnable runs after stopping
 * coroutines, reads GameRecordsParams and starts the coroutine for the chosen buff. The attack and
 * defence coroutines poll every frame until the record marks the buff finished, then destroy the
 * object, and OnDestroy repositions the grid so the remaining icons close up.
 */
using UnityEngine;
using System.Collections;

using ObleFen.GameData;
using ObleFen.Utilities.Common;
using Mercenary = ObleFen.GameManager.Mercenary;
using ObleFen.GameManager;
using static ObleFen.GameManager.GData;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Client;
using ObleFen.Utilities.Text;

public class TerritoryBattleBuffUnit : MonoBehaviour
{
    public enum BuffType
    {
        None,
        STIGMATAPROTECTOR,
        TERRITORYBATTLEATKUP,
        TERRITORYBATTLEDEFUP,
    }

    public UISprite m_Pic;
    public UILabel m_Seconds;

    /// <summary>
    /// Starts as None, the enum default, until SetBuffInformation assigns it.
    /// </summary>
    BuffType m_Buff;
    /// <summary>
    /// Remaining buff time, taken as the record's end time minus the current server UTC time; it
    /// turns negative once the end time has passed.
    /// </summary>
    System.TimeSpan m_LeftTimeSecconds = System.TimeSpan.Zero;
    uint m_StigmataProtectTime;

    /// <summary>
    /// Pressing shows the text for the current buff, and releasing clears the tooltip with an empty
    /// string; None shows an empty tooltip.
    /// </summary>
    void OnPress(bool bReceived)
    {
        GameRecordsParams recordData = GData.Instance.GetParam<GameRecordsParams>();
        if (!bReceived)
            UITooltip.ShowText(string.Empty);
        else
        {
            string atkstring = string.Empty;
            switch (m_Buff)
            {
                case BuffType.STIGMATAPROTECTOR:
                    // The protector value is inserted as stored, with no percent conversion.
                    atkstring = string.Format(SQLString._STRINGDATA_.GetString((uint)TEXTLIST.StigmataAttackTimeBuff), recordData.stigmataProtector);
                    break;
                case BuffType.TERRITORYBATTLEATKUP:
                    // The buff is stored as a fraction: 0.25 becomes 25 and is shown as "25%".
                    float fBuff = recordData.territoryBattleAtkUpBuff * 100;
                    string fBuffString = string.Format("{0}{1}", fBuff, "%");
                    atkstring = string.Format(SQLString._STRINGDATA_.GetString((uint)TEXTLIST.StigmataBuffForAttackUp), fBuffString);
                    break;
                case BuffType.TERRITORYBATTLEDEFUP:
                    float fBuffDef = recordData.territoryBattleDefUpBuff * 100;
                    string defBuffString = string.Format("{0}{1}", fBuffDef, "%");
                    atkstring = string.Format(SQLString._STRINGDATA_.GetString((uint)TEXTLIST.StigmataBuffForDefenceUp), defBuffString);
                    break;
                default:
                    break;
            }
            UITooltip.ShowText(atkstring);
        }
    }

    /// <summary>
    /// The countdown starts only once UpdateData runs after this. If OnEnable runs first, it still
    /// finds None, so only the sprite is cleared and no coroutine starts.
    /// </summary>
    public void SetBuffInformation(BuffType buff)
    {
        if (buff == BuffType.None)
        {
            Unity3DTools.DestroyGameObject(gameObject);
            return;
        }
        m_Buff = buff;
        switch (m_Buff)
        {
            case BuffType.STIGMATAPROTECTOR:
                m_Pic.spriteName = "stigmataprotect";
                break;
            case BuffType.TERRITORYBATTLEATKUP:
                m_Pic.spriteName = "attackup";
                break;
            case BuffType.TERRITORYBATTLEDEFUP:
                m_Pic.spriteName = "defenceup";
                break;
            default:
                // Reached only by a BuffType value outside the listed members, since None returns
                // above.
                m_Pic.spriteName = "AP";
                break;
        }
    }

    public void UpdateData()
    {
        GameRecordsParams recordData = GData.Instance.GetParam<GameRecordsParams>();

        switch (m_Buff)
        {
            case BuffType.STIGMATAPROTECTOR:
                m_StigmataProtectTime = recordData.stigmataProtector;
                StartCoroutine(BuffCheck_StigmataProtector());
                break;
            case BuffType.TERRITORYBATTLEATKUP:
                // The first remaining time is computed here; the coroutine then keeps it up to
                // date.
                m_LeftTimeSecconds = recordData.territoryBattleAtkUpBuffEndTime - ClientParams.NOWSERVERUTCTIME;
                StartCoroutine(BuffCheck_TerritoryBattleAtkUp());
                break;
            case BuffType.TERRITORYBATTLEDEFUP:
                m_LeftTimeSecconds = recordData.territoryBattleDefUpBuffEndTime - ClientParams.NOWSERVERUTCTIME;
                StartCoroutine(BuffCheck_TerritoryBattleDefUp());
                break;
            default:
                m_Pic.spriteName = string.Empty;
                break;
        }
    }

    /// <summary>
    /// Stopping first keeps re-enabling the icon from running two countdown loops at once.
    /// </summary>
    void OnEnable()
    {
        StopAllCoroutines();
        UpdateData();
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Shows the stored protector value once; this buff has no live countdown.
    /// </summary>
    IEnumerator BuffCheck_StigmataProtector()
    {
        m_Seconds.text = m_StigmataProtectTime.ToString();
        yield break;
    }

    IEnumerator BuffCheck_TerritoryBattleAtkUp()
    {
        GameRecordsParams gamerecord = GData.Instance.GetParam<GameRecordsParams>();

        while (!gamerecord.territoryBattleAtkUpBuffFinished)
        {
            // Over 60 seconds the label stays blank; otherwise it shows the seconds part, e.g.
            // 45.7 s shows "45". The value shown is from the previous pass, because the recompute
            // comes after it.
            if (m_LeftTimeSecconds.TotalSeconds > 60)
            {
                m_Seconds.text = string.Empty;
            }
            else
            {
                m_Seconds.text = (m_LeftTimeSecconds.Seconds).ToString();
            }
            m_LeftTimeSecconds = gamerecord.territoryBattleAtkUpBuffEndTime - ClientParams.NOWSERVERUTCTIME;
            // One pass per frame until the record's finished flag becomes true.
            yield return new WaitForEndOfFrame();
        }
        // After the loop ends, the icon removes itself; OnDestroy then repositions the grid.
        if (gamerecord.territoryBattleAtkUpBuffFinished)
        {
            Unity3DTools.DestroyGameObject(gameObject);
        }
        yield break;
    }

    /// <summary>
    /// Same countdown as the attack-up coroutine, but using the defence-up end time and finished
    /// flag.
    /// </summary>
    IEnumerator BuffCheck_TerritoryBattleDefUp()
    {
        GameRecordsParams gamerecord = GData.Instance.GetParam<GameRecordsParams>();

        while (!gamerecord.territoryBattleDefUpBuffFinished)
        {
            if (m_LeftTimeSecconds.TotalSeconds > 60)
            {
                m_Seconds.text = string.Empty;
            }
            else
            {
                m_Seconds.text = (m_LeftTimeSecconds.Seconds).ToString();
            }
            m_LeftTimeSecconds = gamerecord.territoryBattleDefUpBuffEndTime - ClientParams.NOWSERVERUTCTIME;
            yield return new WaitForEndOfFrame();
        }
        if (gamerecord.territoryBattleDefUpBuffFinished)
        {
            Unity3DTools.DestroyGameObject(gameObject);
        }
        yield break;
    }

    /// <summary>
    /// Repositions the grid only when the manager and its user info UI still exist, for example not
    /// while the scene is being torn down.
    /// </summary>
    private void OnDestroy()
    {
        if (WorldMapManager.self != null && WorldMapManager.self.UserInfoUI != null)
            WorldMapManager.self.UserInfoUI.m_TerritoryBattleBuffGrid.Reposition();
    }
}
