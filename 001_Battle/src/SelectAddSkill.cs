/*
 * Lists the skills of operateFromMercenary as rows and, after the player confirms one, posts a
 * skill fusion that teaches it to operateToMercenary. The caller must set both mercenaries and, if
 * wanted, m_TargetObject and m_TargetMethod before calling StartCode. The reply updates the
 * locally stored skills, mercenaries and records, then destroys the window. The window's OnDestroy
 * sends m_TargetMethod whether it was closed by exit or by a reply.
 */
using System.Collections.Generic;
using UnityEngine;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.MercenarySkills;
using ObleFen.Utilities.Common;

/// <summary>
/// Teaches the target mercenary a skill of the source mercenary, spending the source: one row
/// per source skill with its odds; a confirmed row posts the fusion. Closing the window, by exit
/// or after the reply, calls m_TargetMethod on m_TargetObject.
/// </summary>
[AddComponentMenu("ObleFen/Mercenary/SelectAddSkill")]
public class SelectAddSkill : MonoBehaviour
{
	public UIDraggablePanel m_Drag;
	public UIEventListener m_ExitBtn;
	[HideInInspector] public GameObject m_TargetObject;
	[HideInInspector] public string m_TargetMethod = string.Empty;
	[HideInInspector] public MercenaryUnit operateToMercenary;
	[HideInInspector] public MercenaryUnit operateFromMercenary;

	public void StartCode()
	{
		// Exit only destroys the window, and OnDestroy still notifies the target.
		if (m_ExitBtn != null) m_ExitBtn.onClick = delegate(GameObject go) { Unity3DTools.DestroyGameObject(gameObject); };
		DownLoadManage.LoadUI(this, GLoader.TargetLayer.LAYER_SUB_3D, "MercenaryPrefab", typeof(SelectAddSkillBtn).Name, onSkillBtnLoadFinish, null);
	}

	void onSkillBtnLoadFinish(GameObject template)
	{
		// m_Drag must contain a UIGrid child, or the rows have no parent.
		UIGrid grid = m_Drag.GetComponentInChildren<UIGrid>();
		Unity3DTools.SetGameObjectActive(template, false);
		int sort = 0;
		foreach (MercenarySkill skill in GData.Instance.GetParam<MercenarySkillsParams>().getTargetMercenarySkills(operateFromMercenary.uId))
		{
			GameObject row = Instantiate(template) as GameObject;
			row.transform.parent = grid.transform;
			row.transform.localPosition = Vector3.zero;
			row.AddComponent<UIDragPanelContents>().draggablePanel = m_Drag;
			Unity3DTools.SetGameObjectActive(row, true);
			SelectAddSkillBtn btn = row.GetComponent<SelectAddSkillBtn>();
			// skillSort is each row's position in the source's skill list, starting at 0.
			btn.skillSort = sort++;
			btn.operateFromMercenary = operateFromMercenary;
			btn.currentSkillData = skill.skillData;
			// Every row shares the current fusion record from Mercenary.self, so Mercenary.self
			// must exist when the rows are built.
			btn.recordSkillFusionUnit = Mercenary.self.recordSkillStates.skillFusion;
			btn.currencyType = CurrencyType.Gold;
			UIEventListener.Get(row).onClick = delegate(GameObject go)
			{
				// The prompt reads the row's own name and percent labels, so it shows whatever the
				// row displays, such as "Name (35%)".
				Message.ChooseMessage(this, string.Format("{0} ({1})", btn.SkillName.text, btn.PercentLabel.text), delegate { postAdd(skill); }, false);
			};
		}
		Unity3DTools.DestroyGameObject(template);
		grid.repositionNow = true;
	}

	void postAdd(MercenarySkill skill)
	{
		Dictionary<string, string> postData = ClientParams.pushSID();
		// Both mercenary ids and the skill data id go with the session, and the currency is always
		// gold, sent as its integer value.
		postData.Add("tomercid", operateToMercenary.uId.ToString());
		postData.Add("frommercid", operateFromMercenary.uId.ToString());
		postData.Add("skilldatanum", skill.skillData.uId.ToString());
		postData.Add("currencytype", ((int)CurrencyType.Gold).ToString());
		RequestFlowManager.postRequest("merccompoundskilladd_.php", postData, onCompoundFinish);
	}

	/// <summary>
	/// The learnt skill joins the target's skills; the source mercenary and its skills are gone.
	/// </summary>
	void onCompoundFinish(BaseParams receivedParams)
	{
		CompoundSkillResult result = new CompoundSkillResult(receivedParams.jsonObject);
		MercenarySkillsParams skills = GData.Instance.GetParam<MercenarySkillsParams>();
		// The new skill is added even on failure; the result's addSkill is null then, and the
		// sound chosen below tells the two cases apart.
		skills.Add(result.addSkill);
		// The source mercenary's skills are removed and then the mercenary itself, so no stored
		// skill still points to a removed mercenary.
		skills.removeWithMercenaryID(operateFromMercenary.uId);
		GData.Instance.GetParam<MercenariesParams>().Remove(operateFromMercenary.uId);
		GData.Instance.GetParam<GameRecordsParams>().replace(result.effectGameRecords);
		SoundManage.LoadSE(result.addSkill != null ? DownLoadManage.SoundEffect.skillmergesuccess : DownLoadManage.SoundEffect.skillmergefailed, gameObject, null);
		Message.destroyCurrent();
		// Destroying the window runs OnDestroy, which notifies m_TargetObject.
		Unity3DTools.DestroyGameObject(gameObject);
	}

	void OnDestroy()
	{
		if (m_TargetObject != null && !string.IsNullOrEmpty(m_TargetMethod))
			m_TargetObject.SendMessage(m_TargetMethod, SendMessageOptions.DontRequireReceiver);
	}
}
