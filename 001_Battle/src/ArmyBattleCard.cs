/*
 * Shows one normal campaign as a clickable card that opens the army map for that campaign.
 * Assigning campaignData sets the title text and loads the card atlas. The click handler is
 * attached only after the atlas has loaded. A click detaches the handler, hides the army window's
 * main object and loads ArmyMap. The handler is attached again only after that load finishes and
 * the map has been given this campaign.
 */
using UnityEngine;
using ObleFen.GameManager.UserBattle;
using static ObleFen.GameManager.GLoader;

[AddComponentMenu("")]
//出かける画面のマップ
//次の画面に進む　battleCardを変数としてもち
public class ArmyBattleCard : MonoBehaviour
{
    [HideInInspector]   private CampaignNormalUnit  m_CampaignData;
    [HideInInspector]   private UIEventListener      m_ClickListener;

    public  UISprite battleCard;
    public  UILabel battleName;

    public CampaignNormalUnit campaignData
    {
        get
        {
            return m_CampaignData;
        }

        set
        {
            m_CampaignData = value;
            if (null == m_ClickListener)
            {
                m_ClickListener = base.gameObject.AddComponent<UIEventListener>();
            }
            if (m_CampaignData != null)
            {
                // uGroup values 21 to 40 show the full name; any other value drops the last four
                // characters, e.g. "ABCDEFGH" becomes "ABCD".
                string str = (m_CampaignData.uGroup > 20 && m_CampaignData.uGroup <= 40)
                    ? m_CampaignData.pName
                    : m_CampaignData.pName.Substring(0, m_CampaignData.pName.Length - 4);

                // The name goes on the first line and the mode title on the second.
                battleName.text = string.Format("{0}\n {1} ", str, m_CampaignData.CAMPAIN_MODE_CARD_TITLE);
                // The image path is used as the folder and "Card" as the asset name, which is why
                // the loaded sprite is always named "Card".
                DownLoadManage.LoadUnit(battleCard, true, DownLoadManage.ResourceType.ABD, "Events", m_CampaignData.imagePicPath, "Card", onCardAtlasLoadFinish);
            }
            else
            {
                battleName.text = string.Empty;
                battleCard.atlas = null;
                battleCard.spriteName = string.Empty;

                battleCard.MakePixelPerfect();
                // Clearing the data also removes click handling.
                m_ClickListener.onClick = null;
            }
        }
    }
    // クリック可能に
    private void onCardAtlasLoadFinish(GameObject receivedActives)
    {
        battleCard.atlas = receivedActives.GetComponent<UIAtlas>();
        battleCard.spriteName = "Card";
        battleCard.MakePixelPerfect();

        // カードのロード終了してからクリックを付ける
        m_ClickListener.onClick = onSelfClick;
    }
    // リスナー登録
    // クリックイベント(voidにダミー)
    // まずarmyエリアを閉じる
    // 次の画面のマップをだす
    private void onSelfClick(GameObject receivedActive)
    {
        // ロード完了のためのやつ
        m_ClickListener.onClick = null;

        // The handler was cleared just before this, so repeat clicks do nothing until
        // onArmyMapLoadFinish restores it.
        ArmyWND armyWND = ArmyWND.self;
        DownLoadManage.LoadUI(armyWND, TargetLayer.Bottom, "Army", typeof(ArmyMap).Name, onArmyMapLoadFinish, null);

        armyWND.mainGameObjectActive(false);
    }
    // ロード終了
    // ArmyMapに　this.m_CampaignData変数を代入
    private void onArmyMapLoadFinish(GameObject receivedActive)
    {
        ArmyMap armyMap = receivedActive.GetComponent<ArmyMap>();
        // The handler is restored only here, after the map holds this campaign, so the card cannot
        // be clicked again while the map is loading.
        armyMap.armyNormalMap = m_CampaignData;
        //もとに戻す。ロードができなくなるから
        m_ClickListener.onClick = onSelfClick;
    }
}
