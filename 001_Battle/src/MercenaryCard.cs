/*
 * Renders one mercenary card. Setting currentMercUnit restarts CardUpdate, which clears the labels
 * when the unit is null and otherwise fills in the stats, rarity and rent sprites, the new mark
 * and the activity tag, and then fetches the portrait atlas. The portrait comes from
 * AtlasPreLoader's cache when preloading is in use and the cached atlas is already loaded, and
 * from DownLoadManage otherwise. Child BoxColliders are switched off in Awake and back on only
 * when the portrait arrives, and the Loading label is shown in between. isSelect fades a selection
 * mask in or out.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


using ObleFen.Utilities.Common;
using ObleFen.GameManager;




using ObleFen.GameManager.Client;

using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.MercenariesActivities;
using ObleFen.GameManager.MercenarySkills;

using ObleFen.GameManager.User;


using ObleFen.GameManager.Town;


using ObleFen.GameData;
using ObleFen.GameData.SQLMercenary;
using ObleFen.GameData.SQLString;


using ObleFen.GameData.SQLItem;
using ObleFen.GameData.SQLBuilding;

[AddComponentMenu(null)]
public class MercenaryCard : MonoBehaviour
{
	#region varables
	/// <summary>
	/// Duration of the selection-mask colour tween, used by isSelect.
	/// </summary>
	private const float COLORDURATION = 0.5f;
	public UISprite Mercenary;

	public UILabel AttackLabel;
	public UILabel DefenseLabel;
	public UISprite ForceMark;
	public UILabel ForceMarkLabel;
	public UILabel HP;
	public UILabel Name;
	public UISprite Rarity;

	public UISlider HPBar;
	public UISprite ForceRank;
	public UISprite selectedMask;
	public UISprite m_Activity;
	public UISprite m_CardBG;
	public UISprite m_Border;
	public UISprite m_New;

	public UILabel Loading;
	
	/// <summary>
	/// Refreshed in UpdateData from the mercenary's uId; null means the card shows no activity tag.
	/// </summary>
	public ActivitiesManager.ActivitiesPackage m_CurrentActivityPackage;
	[HideInInspector]
	private MercenaryUnit m_CurrentMercUnit;
	[HideInInspector]
	private bool m_bIsSelect;
	public List<MercenaryAbility> m_AbliitysPoints = new List<MercenaryAbility>();
	#endregion

	#region property
	public MercenaryUnit currentMercUnit {

		get { return m_CurrentMercUnit;}
		// StopAllCoroutines discards any earlier update. CardUpdate does all its work before its
		// only yield, so StartCoroutine completes the refresh within this setter.
		set {

			m_CurrentMercUnit = value;
			StopAllCoroutines();
			StartCoroutine(CardUpdate());

		}

	}


	public bool isSelect {

		get { return m_bIsSelect;}
		set {

			m_bIsSelect = value;
			if(m_bIsSelect) {
				TweenColor.Begin(selectedMask.gameObject, COLORDURATION, SELECTCOLOR);
			}
			else {
				TweenColor.Begin(selectedMask.gameObject, COLORDURATION, UNSELECTCOLOR);
			}

		}
	}

	public SQLMercenary.MERCENARYRARITY mercenaryRarity {
		get {
			return m_CurrentMercUnit == null ? SQLMercenary.MERCENARYRARITY.UNKNOW : m_CurrentMercUnit.mercenaryRarity;
		}
	}

	/// <summary>
	/// Both colours are white; the mask fades to alpha 0 when unselected and to 0.5 when selected.
	/// </summary>
	private Color UNSELECTCOLOR = new Color(1f, 1f, 1f, 0f);
	private Color SELECTCOLOR = new Color(1f, 1f, 1f, 0.5f);
	#endregion


	#region unity_templete_function
	/// <summary>
	/// Switches off every child collider, including inactive ones, so the card cannot be tapped
	/// before its portrait has loaded.
	/// </summary>
	private void Awake() {

		foreach(BoxCollider childLayer in gameObject.GetComponentsInChildren<BoxCollider>(true)) {

			childLayer.SetMonoBehaviourActive(false);

		}

	}

	#endregion



	public IEnumerator CardUpdate() {
		CleandUpData();
		UpdateData();

		yield break;
	}


	/// <summary>
	/// Acts only for a null unit, blanking the labels and sprites so that a cleared card shows no
	/// stale data.
	/// </summary>
	private void CleandUpData() {

		if(m_CurrentMercUnit != null)
			return;

		if(m_CurrentMercUnit == null) {
			Name.text = string.Empty;
			AttackLabel.text = string.Empty;
			DefenseLabel.text = string.Empty;
			ForceMarkLabel.text = string.Empty;
			HP.text = string.Empty;
			HPBar.sliderValue = float.NaN;
			ForceMark.spriteName = string.Empty;
			Rarity.spriteName = string.Empty;
		}

	}

	private void UpdateData() {

		if(m_CurrentMercUnit == null) {
			return;
		}

		m_CurrentActivityPackage = ActivitiesManager.getActivityPackageWithMercenaryID(m_CurrentMercUnit.uId);

		#region derived_from_mercunit
		SQLMercenary._MERCENARYDATA_ mercenaryData = m_CurrentMercUnit.mercenaryData;
		Name.text = mercenaryData.pName;
		AttackLabel.text = m_CurrentMercUnit.uAttack.ToString();
		DefenseLabel.text = m_CurrentMercUnit.uDefence.ToString();
		// A rented mercenary shows its maximum military count, and an owned one shows its current
		// count.
		ForceMarkLabel.text = m_CurrentMercUnit.mercenaryData.bIsRent ? m_CurrentMercUnit.uMaxMilitaryCount.ToString () :  m_CurrentMercUnit.uMilitaryCount.ToString ();
		HP.text = m_CurrentMercUnit.nHP.ToString();
		HPBar.sliderValue = m_CurrentMercUnit.fHPProportion;
		ForceMark.spriteName = mercenaryData.force.ToString();
		ForceMark.MakePixelPerfect();
		Rarity.spriteName = m_CurrentMercUnit.mercenaryRarity.ToString();
		Rarity.MakePixelPerfect();
		// Rented cards use the RentCard background and RendEdge border. Other cards use the rarity
		// enum's name as the sprite name for both.
		m_CardBG.spriteName = mercenaryData.bIsRent ? "RentCard" : m_CurrentMercUnit.mercenaryRarity.ToString();
		m_CardBG.MakePixelPerfect();
		m_Border.spriteName = mercenaryData.bIsRent ? "RendEdge" : m_CurrentMercUnit.mercenaryRarity.ToString();
		m_Border.MakePixelPerfect();
		// The new mark appears only in the MainMercenary scene, and only for units whose
		// createTime ticks are at least MainMercenary.LastOpenTime.
		m_New.SetGameObjectActive(m_CurrentMercUnit.createTime.Ticks >= MainMercenary.LastOpenTime && GLoader.g_CurrentSceneLevel == LevelFlows.MainMercenary);
		// A card without a task hides the tag; a card with one shows it.
		if(m_CurrentActivityPackage != null) {
			m_Activity.SetGameObjectActive(true);
			m_Activity.spriteName = getActivitySpriteName();
			m_Activity.MakePixelPerfect();
		}
		else {
			m_Activity.SetGameObjectActive(false);
		}
		#endregion

		Loading.SetGameObjectActive(true);
		if(ForceRank != null) {
			UIAtlas.Sprite rankSprite = ForceRank.GetAtlasSprite();
			// The rank bar's width is the sprite's outer width times nForceRank; for example, a
			// width of 20 and a rank of 3 gives 60, while the height stays at the sprite's own
			// height.
			ForceRank.transform.localScale = new Vector3(rankSprite.outer.width  * m_CurrentMercUnit.nForceRank, rankSprite.outer.height, ForceRank.transform.localScale.z);
		}

		// Downloads directly when there is no BaseFlow or preloading is off; otherwise it tries
		// the preloader's cache first.
		if(BaseFlow.self == null || AtlasPreLoader.bUse == false) {

			DownLoadManage.LoadUnit(Mercenary, DownLoadManage.ResourceType.AtlasCharacter, "Mercenaries", mercenaryData.MercenariesImageFloader, "image", onCardAtlasLoadFinish);

		}
		else {

			AtlasData targetAtlas = null;

			// Cache keys join the three load arguments with commas, in the form
			// "Mercenaries,<folder>,image".
			if(AtlasPreLoader.AtlasDataList.TryGetValue(string.Format("{0},{1},{2}", "Mercenaries", mercenaryData.MercenariesImageFloader, "image"), out targetAtlas)) {

				// An entry can exist before its atlas has loaded; in that case the portrait falls
				// back to a download.
				if(targetAtlas.Atlas != null ) {
					onCardAtlasLoadFinish(targetAtlas.Atlas);
				}
				else {
					DownLoadManage.LoadUnit(Mercenary, DownLoadManage.ResourceType.AtlasCharacter, "Mercenaries", mercenaryData.MercenariesImageFloader, "image", onCardAtlasLoadFinish);
				}

			}
			else {

				DownLoadManage.LoadUnit(Mercenary, DownLoadManage.ResourceType.AtlasCharacter, "Mercenaries", mercenaryData.MercenariesImageFloader, "image", onCardAtlasLoadFinish);

			}

		}




	}

	/// <summary>
	/// Maps each activity type to its tag sprite; any other type yields an empty name.
	/// </summary>
	private string getActivitySpriteName() {
		string result = string.Empty;
		
		if(m_CurrentActivityPackage != null) {
			switch(m_CurrentActivityPackage.type) {
			case MERCENARYSTATE.ADVENTURE:
				result = "CardTagAdventure";
				break;
			case MERCENARYSTATE.OCCUPY:
				result = "CardTagOccupy";
				break;
			case MERCENARYSTATE.SCROLL:
				result = "CardTagRankup";
				break;
			case MERCENARYSTATE.GARRISION:
				result = "CardTagGarrison";
				break;
			default:
				break;
			}
		}
		
		return result;
	}

	/// <summary>
	/// Completion path for a download, taking the atlas from the loaded object. Like the cache
	/// overload below, it sets sprite "c", turns the colliders back on and hides Loading.
	/// </summary>
	private void onCardAtlasLoadFinish(GameObject receivedActive) {
		Mercenary.atlas = receivedActive.GetComponent<UIAtlas>();
		Mercenary.spriteName = "c";
		Mercenary.MakePixelPerfect();
		foreach(BoxCollider childLayer in gameObject.GetComponentsInChildren<BoxCollider>(true)) {

			childLayer.SetMonoBehaviourActive(true);

		}
		Loading.SetGameObjectActive(false);
	}

	/// <summary>
	/// Completion path for an atlas already held by the preloader's cache.
	/// </summary>
	private void onCardAtlasLoadFinish(UIAtlas atlas) {
		
		Mercenary.atlas = atlas;

		Mercenary.spriteName = "c";
		Mercenary.MakePixelPerfect();
		foreach(BoxCollider childLayer in gameObject.GetComponentsInChildren<BoxCollider>(true)) {
			
			childLayer.SetMonoBehaviourActive(true);
			
		}
		Loading.SetGameObjectActive(false);
	}

}
