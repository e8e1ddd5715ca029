/*
 * Shows one enemy mercenary row from a three-int list, indexed by LISTEXISTS: the mercenary number
 * is looked up for its name and force sprite, and two troop counts are shown as text.
 */
using UnityEngine;
using System.Collections.Generic;
using SQL_Merc=ObleFen.GameData.SQLMercenary;

public class EnemyMercInfo : MonoBehaviour {
	public UILabel mercName;
	public UILabel mercFromTroops;
	public UILabel mercToTroops;
	public UISprite mercForce;
	public enum LISTEXISTS{MercNumber,MercFromTroops,MercToTroops};	
	[HideInInspector] private List<int> m_MercInfoList = new List<int>();

	public List<int> mercInfoList{
		get{return m_MercInfoList;}
		set{
			m_MercInfoList = value;
			// A list of any other length hides the row instead of filling it.
			if(m_MercInfoList.Count == 3){
				SetInfo();
			}else
				NGUITools.SetActive(gameObject,false);
		}
	}

	public void SetInfo(){
		SQL_Merc._MERCENARYDATA_ sql_merc = SQL_Merc._MERCENARYDATA_.GetData((uint)m_MercInfoList[(int)LISTEXISTS.MercNumber]);
		// The force value's string form is used directly as the sprite name.
		mercForce.spriteName = sql_merc.force.ToString();
		mercName.text = sql_merc.pName;
		mercFromTroops.text = m_MercInfoList[(int)LISTEXISTS.MercFromTroops].ToString();
		mercToTroops.text = m_MercInfoList[(int)LISTEXISTS.MercToTroops].ToString();
	}
}
