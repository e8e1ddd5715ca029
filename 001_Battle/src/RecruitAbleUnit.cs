/*
 * Shows one recruitable mercenary as a list entry. Assigning currentMercenary fills the name label
 * and the race, army and rarity sprites. A click hands that mercenary to the RecruitMercenaryShow
 * registered through SetRecuitMercenaryShow. That show reference has to be set before any click,
 * since onButtonClick uses it without a check.
 */
using ObleFen.GameData.SQLMercenary;
using ObleFen.GameManager.Mercenary;
using ObleFen.Utilities.Common;
using UnityEngine;

[AddComponentMenu("ObleFen/Recruit/AbleUnit")]
public class RecruitAbleUnit : MonoBehaviour 
{
    /// <summary>
    /// 이름 라벨.
    /// </summary>
    public UILabel m_NameLabel;
    /// <summary>
    /// 인종 이미지.
    /// </summary>
    public UISprite m_RaceSprite;
    /// <summary>
    /// 군 이미지.
    /// </summary>
    public UISprite m_ArmySprite;
    /// <summary>
    /// 레어 이미지.
    /// </summary>
    public UISprite m_RaritySprite;
    /// <summary>
    /// 모집하는 창.
    /// </summary>
    private RecruitMercenaryShow m_RecruitMercenaryShow;

    /// <summary>
    /// 현재 등록된 용병.
    /// </summary>
    [HideInInspector]
    private _MERCENARYDATA_ m_CurrentMercenary;

    /// <summary>
    /// Setting this refreshes the entry at once; a null value clears the visuals and destroys the
    /// entry.
    /// </summary>
    public _MERCENARYDATA_ currentMercenary
    {
        get { return m_CurrentMercenary; }
        set
        {
            m_CurrentMercenary = value;
            setListener();
        }
    }

    /// <summary>
    /// 리스너 설정.
    /// </summary>
    private void setListener()
    {
        if (m_CurrentMercenary == null)
        {
            m_NameLabel.text = string.Empty;
            m_ArmySprite.atlas = null;
            m_ArmySprite.spriteName = string.Empty;
            m_RaritySprite.atlas = null;
            m_RaritySprite.spriteName = string.Empty;

            // An entry without a mercenary has nothing to show, so it is passed to
            // Unity3DTools.DestroyGameObject and the refresh stops here.
            Unity3DTools.DestroyGameObject(this);
            return;
        }

		m_NameLabel.text = m_CurrentMercenary.pName;

        if (m_RaceSprite != null)
        {
            // 인종 String 테이블용 검색어.
			var iconCountryString = MercenaryUnit.GetIconCountry((byte)m_CurrentMercenary.race);
            if (!string.IsNullOrEmpty(iconCountryString))
            {
                m_RaceSprite.spriteName = iconCountryString;
                m_RaceSprite.MakePixelPerfect();
            }
            // The race icon's game object is hidden when GetIconCountry returns null or empty, so
            // an unknown race leaves no icon on the entry.
            Unity3DTools.SetGameObjectActive(m_RaceSprite, !string.IsNullOrEmpty(iconCountryString));
        }

        if (m_ArmySprite != null)
        {
            // Sprite names are the text form of the force and rarity values, so the atlas must
            // hold sprites named that way; MakePixelPerfect then resizes each sprite to its native
            // size.
            m_ArmySprite.spriteName = System.Convert.ToString(m_CurrentMercenary.force);
            m_ArmySprite.MakePixelPerfect();
        }

        if (m_RaritySprite != null)
        {
            m_RaritySprite.spriteName = System.Convert.ToString(m_CurrentMercenary.rarity);
            m_RaritySprite.MakePixelPerfect();
        }
    }

    /// <summary>
    /// 버튼 클릭시 발생.
    /// </summary>
    /// <param name="receivedActive"></param>
    public void onButtonClick(GameObject receivedActive)
    {
        m_RecruitMercenaryShow.SetCurrentMercenary(m_CurrentMercenary);
    }

    /// <summary>
    /// RecruitMercenaryShow를 등록합니다.
    /// </summary>
	public void SetRecuitMercenaryShow(RecruitMercenaryShow recruitMercenaryShow){
		m_RecruitMercenaryShow = recruitMercenaryShow;
	}
}
