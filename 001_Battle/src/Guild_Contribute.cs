/*
 * Shows the guild's name, level, prestige, rank, member count and total contribution, along with
 * the player's own contributed resources, all read from the GuildUnit and GuildMemberUnit entries
 * in GData. The contribute button loads a ContributeWND as a child of this panel and hands it this
 * panel. After a contribution succeeds the window calls SetGuild again, so the labels are refilled
 * from the new GData entries. Re-wiring the button then replaces its listener rather than adding a
 * second one.
 */
using UnityEngine;
using ObleFen.GameData;
using ObleFen.GameData.SQLExp;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Guild;

[AddComponentMenu("")]
public class Guild_Contribute : MonoBehaviour
{

	public UILabel m_GuildName;
	public UILabel m_Level;
	
	public UILabel m_Prestige;
	
	public UILabel m_Rank;
	
	public UILabel m_Membercount;
	
	public UILabel m_NowGuildContribute;
	
	public UILabel m_NextLVContribute;
	
	public UILabel m_Food;
	
	public UILabel m_Water;
	
	public UILabel m_Wood;
	
	public UILabel m_Material;
	
	public UILabel m_UserContributeNum;
	public UIEventListener ContributeBtn;

	void SetListener(){
		if(ContributeBtn!=null){
			ContributeBtn.onClick = delegate(GameObject Open) {
				DownLoadManage.LoadUI(this, GLoader.TargetLayer.UIPanel_Small, "Guild",typeof(ContributeWND).Name, delegate(GameObject WND) {
					ContributeWND getWnd	= WND.GetComponent<ContributeWND> ();
					WND.transform.parent = this.transform;
					// The window sits at this panel's position with a z offset of -40.
					WND.transform.position = this.transform.position + new Vector3(0,0,-40);
					// Lets the window call SetGuild after a successful contribution.
					getWnd.Contribute = this;
					});
			};
		}
		
	}

	public void SetGuild(){


		GuildUnit Guildvalue = GData.Instance.GetParam<GuildUnit> (); 
				
			m_GuildName.text = Guildvalue.pName;
		// The next-level target comes from the row for level+1: a level 3 guild shows
		// uGuildTotalExp from row 4.
		var NowGuildLV = _EXPDATA_.GetData ((uint) Guildvalue.nLevel+1);
			m_Level.text = Guildvalue.nLevel.ToString();
			m_Prestige.text = Guildvalue.Prestige.ToString();
			m_Rank.text = Guildvalue.nRank.ToString();
			m_Membercount.text = Guildvalue.nMembercount.ToString () + "/" + Guildvalue.nMaxmember.ToString ();
			m_NowGuildContribute.text = Guildvalue.totalContribution.ToString();
		GuildMemberUnit Membervalue = GData.Instance.GetParam<GuildMemberUnit> (); 
			m_Food.text = Membervalue.currentContributedFood.ToString ();
			m_Water.text = Membervalue.currentContributedWater.ToString ();
			m_Wood.text = Membervalue.currentContributedWood.ToString ();
			m_Material.text = Membervalue.currentContributedMaterial.ToString ();
			m_UserContributeNum.text = Membervalue.currentContribution.ToString ();
			m_NextLVContribute.text = NowGuildLV.uGuildTotalExp.ToString();

			SetListener ();

		
	}


	void Start()
	{
		// Runs once at start; later refreshes come from ContributeWND.
		SetGuild ();
	}
}
