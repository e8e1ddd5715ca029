/*
 * Fills a level-up summary row from a list of eight integers indexed by LISTEXISTS: mercenary id,
 * hp and troops before and after, experience, and level before and after. Assigning mercInfoList
 * calls SetInfo only when the list has exactly eight entries, and otherwise hides the row.
 */
using UnityEngine;
using System.Collections.Generic;
using ObleFen.Utilities.Common;
using ObleFen.GameData;
/// <summary>
/// 用于查看武将升级时数据提示时用的脚本
/// </summary>
[AddComponentMenu("")]
public class UserMercInfo : MonoBehaviour {

    public UILabel mercName;
    public UILabel mercFromHp;
    public UILabel mercToHp;
    public UILabel mercFromTroops;
    public UILabel mercToTroops;
    public UILabel mercExp;
    public UILabel mercFromLv;
    public UILabel mercToLv;
    public UISprite mercForce;
    public GameObject LvArrow;
    [HideInInspector]
    private List<int> m_MercInfoList = new List<int>();
    /// <summary>
    /// Index of each value in mercInfoList; SetInfo reads the list by casting these members to int.
    /// </summary>
    public enum LISTEXISTS
    {
        MercId = 0,
        MercFromHp = 1,
        MercToHp = 2,
        MercFromTroops = 3,
        MercToTroops = 4,
        MercExp = 5,
        MercFromLv = 6,
        MercToLv = 7,
    }
    public List<int> mercInfoList
    {
        set
        {
            m_MercInfoList = value;
            if (m_MercInfoList.Count == 8)
            {
                SetInfo();
            }
            else
            {
                // Hiding does not clear the labels, so they keep whatever an earlier valid list
                // set.
                Unity3DTools.SetGameObjectActive(gameObject, false);
            }
        }
        get { return m_MercInfoList; }
    
    }
    /// <summary>
    /// Public and without a count check, so calling it directly with fewer than eight entries
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    public void SetInfo()
    {
        // The id is cast to uint. When no mercenary record is found, the force sprite and name are
        // left empty while the numbers still show.
        SQLMercenary._MERCENARYDATA_ mercenaryData = SQLMercenary._MERCENARYDATA_.GetData((uint)m_MercInfoList[(int)LISTEXISTS.MercId]);
        mercForce.spriteName = mercenaryData == null ? string.Empty : mercenaryData.force.ToString();
        mercName.text = mercenaryData == null ? string.Empty : mercenaryData.pName;
        mercFromHp.text = m_MercInfoList[(int)LISTEXISTS.MercFromHp].ToString();
        mercToHp.text = m_MercInfoList[(int)LISTEXISTS.MercToHp].ToString();
        mercFromTroops.text = m_MercInfoList[(int)LISTEXISTS.MercFromTroops].ToString();
        mercToTroops.text = m_MercInfoList[(int)LISTEXISTS.MercToTroops].ToString();
        mercExp.text = m_MercInfoList[(int)LISTEXISTS.MercExp].ToString();
         // When the level did not go up the second level label and arrow are hidden and only the
         // first level is shown.
         if (m_MercInfoList[(int)LISTEXISTS.MercFromLv] >= m_MercInfoList[(int)LISTEXISTS.MercToLv])
         {
             mercFromLv.text = m_MercInfoList[(int)LISTEXISTS.MercFromLv].ToString();
             // Vector3.back places the single level label at local position (0, 0, -1).
             mercFromLv.gameObject.transform.localPosition = Vector3.back;
             Unity3DTools.SetGameObjectActive(LvArrow, false);
             Unity3DTools.SetGameObjectActive(mercToLv, false);

         }
         else
         {
             // For levels 5 and 6 both labels are filled, with 5 in mercFromLv and 6 in mercToLv.
             mercFromLv.text = m_MercInfoList[(int)LISTEXISTS.MercFromLv].ToString();
             mercToLv.text = m_MercInfoList[(int)LISTEXISTS.MercToLv].ToString();
         }


    }


}
