/*
 * Fills the five profile heading labels once, on Start, with text looked up from the string table
 * by fixed id. Each label gets the pString of its own id, and later changes to the table are not
 * picked up.
 */
using UnityEngine;

[AddComponentMenu("")]
public class ProfileTitles : MonoBehaviour {
  #region 公開成員變數

  public UILabel m_LvLabel;

  public UILabel m_RaceLabel;

  public UILabel m_PeopleLabel;

  public UILabel m_ExpLabel;

  public UILabel m_PrestigeLabel;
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
    // The ids run in field order, from 10001u for m_LvLabel through 10005u for m_PrestigeLabel.
    this.m_LvLabel.text = ObleFen.GameData.SQLString._STRINGDATA_.GetData( 10001u ).pString;
    this.m_RaceLabel.text = ObleFen.GameData.SQLString._STRINGDATA_.GetData( 10002u ).pString;
    this.m_PeopleLabel.text = ObleFen.GameData.SQLString._STRINGDATA_.GetData( 10003u ).pString;
    this.m_ExpLabel.text = ObleFen.GameData.SQLString._STRINGDATA_.GetData( 10004u ).pString;
    this.m_PrestigeLabel.text = ObleFen.GameData.SQLString._STRINGDATA_.GetData( 10005u ).pString;
  }
  #endregion
}
