/*
 * Shows a title sprite for a quest type tab. Setting mainType clears the sprite for Main and
 * EveryDays and otherwise loads the word atlas. onTitleLoadFinish then uses the enum name as the
 * sprite name, so GrowUp shows sprite "GrowUp".
 */
using UnityEngine;
using ObleFen.GameData.SQLQuest;
[AddComponentMenu("ObleFen/Quest/QuestTypeBtn")]
public class QuestTypeBtn  : MonoBehaviour
{
	[HideInInspector]
	private QuestType m_MainType;
	public UISprite m_FontBackGround;
	public GameObject m_PointRoot;
	public QuestType mainType
	{
		set {
			this.m_MainType = value;
			m_FontBackGround.StopAllCoroutines();
			if (value == QuestType.Main || value == QuestType.EveryDays) {
				m_FontBackGround.spriteName = string.Empty;
				m_FontBackGround.atlas = null;
			} else {
				DownLoadManage.LoadUnit(m_FontBackGround,
				                                true,
				                                DownLoadManage.ResourceType.otherAssets,
				                                "PictureFont",
				                                QuestWND.TargetFloder,
				                                "Word",
				                                onTitleLoadFinish);
			}

		}

		get { return this.m_MainType; }
	}
	/// <summary>
	/// Reads m_MainType when the atlas arrives, so the latest assigned type is used.
	/// </summary>
	public void onTitleLoadFinish(GameObject receivedActive) {
		m_FontBackGround.atlas = receivedActive.GetComponent<UIAtlas>();
		m_FontBackGround.spriteName = System.Enum.GetName(typeof(QuestType),m_MainType);
		m_FontBackGround.MakePixelPerfect();
	}

}
