/*
 * On Start, sets the territory and working-people heading labels once from the string table, using
 * ids 10013u and 10015u.
 */
using UnityEngine;

[AddComponentMenu("")]
public class ProfileTownTitles : MonoBehaviour {
  #region 公開成員變數

  public UILabel m_TerritoryLabel;

  public UILabel m_WorkPeopleLabel;
  #endregion

  #region MonoBehaviour 成員函式
  void Start() {
    this.setLabel();
  }
  #endregion

  /////////////////////////////////////////////////////////////////////////////
  //
  // private 成員函式
  //
  /////////////////////////////////////////////////////////////////////////////
  #region 私用的成員函式
  private void setLabel() {
    this.m_TerritoryLabel.text = ObleFen.GameData.SQLString._STRINGDATA_.GetData( 10013u ).pString;
    this.m_WorkPeopleLabel.text = ObleFen.GameData.SQLString._STRINGDATA_.GetData( 10015u ).pString;
  }
  #endregion
}
