/*
 * Shows one quest as a button. The questData property holds the quest record, and the static
 * setupLabel writes its name, explanation and state into the button's labels. The state comes from
 * QuestCheckPackage.allQuestAccomplishCheck run against the given user, mercenary, town and build
 * data. When the check passes, the complete text is shown and the label and background turn
 * yellow.
 */
using UnityEngine;
using ObleFen.GameManager;
using ObleFen.GameManager.User;
using ObleFen.GameManager.Build;
using ObleFen.GameManager.Town;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameData;
using ObleFen.GameData.SQLQuest;
using System.Collections.Generic;

[AddComponentMenu("ObleFen/Quest/QuestButton")]
public class QuestButton : MonoBehaviour {

  #region 公開成員函式
  public UILabel QuestName;

  public UILabel QuestCondition;

  public UILabel QuestStateLabel;

  public UISprite m_QuestBtnBG;
  #endregion

  #region 私有成員函式
  [HideInInspector]
  private _QUESTDATA_ m_QuestData;

  /// <summary>
  /// Both state texts are read from the string table once, when the class is initialized, not on
  /// each call.
  /// </summary>
  static private string g_Activaing = SQLString._STRINGDATA_.GetString(15215u);
  static private string g_Complete = SQLString._STRINGDATA_.GetString(15216u);
  #endregion

  #region QuestButton 成員函式
  public _QUESTDATA_ questData {
    get { return m_QuestData; }
    set { m_QuestData = value; }
  }
  #endregion

  /////////////////////////////////////////////////////////////////////////////
  //
  // public static 成員函式
  //
  /////////////////////////////////////////////////////////////////////////////
  #region 公開的靜態成員函式
  static public void setupLabel( QuestButton theButton, UserParams currentUserData, MercenariesParams mercenariesData,
                                 TownParams townsData, List<BuildUnit> buildsData ) {
    // A null button is ignored; a button without questData gets blank name, explanation and state
    // labels.
    if( theButton == null ) {
      return;
    }

    if( theButton.questData != null ) {
      theButton.QuestName.text = theButton.questData.pName;
      theButton.QuestCondition.text = theButton.questData.pExplain;

    } else {
      theButton.QuestName.text = string.Empty;
      theButton.QuestCondition.text = string.Empty;

    }

    if( theButton.questData != null ) {
      if( QuestCheckPackage.allQuestAccomplishCheck( theButton.questData,
                                                     currentUserData, mercenariesData, (MercenaryUnit)null, townsData, buildsData ) ) {
        theButton.QuestStateLabel.text = g_Complete;
        theButton.QuestStateLabel.color = Color.yellow;
        theButton.m_QuestBtnBG.color = Color.yellow;
      } else {
        theButton.QuestStateLabel.text = g_Activaing;
      }
    } else {
      theButton.QuestStateLabel.text = string.Empty;
    }
  }
  #endregion
}
