/*
 * Displays one town as a list entry. Setting displayTownUnit at once writes the town's name,
 * position and population into the labels; a null unit clears them and destroys the entry's
 * object. setEventLisenter, called after the unit is set, makes a click start loading the MainTown
 * level, and clears the click handler when there is no unit.
 */
using UnityEngine;
using ObleFen.GameManager;
using ObleFen.GameManager.Town;

public class TownDetails : MonoBehaviour {
  #region 公開成員函式
  public UILabel TownName;

  public UILabel Pos;

  public UILabel People;
  #endregion

  #region 私有成員函式
  [HideInInspector]
  private TownUnit m_DisplayTownUnit;
  #endregion

  #region TownDetails 成員函式
  public TownUnit displayTownUnit {
    get { return m_DisplayTownUnit; }
    // The setter redraws on every assignment, even when the same unit is assigned again.
    set {
      m_DisplayTownUnit = value;

      this.setupDisplay();
    }
  }
  #endregion

  /////////////////////////////////////////////////////////////////////////////
  //
  // private 成員函式
  //
  /////////////////////////////////////////////////////////////////////////////
  #region 私用成員函式
  private void setupDisplay() {
    if( this.m_DisplayTownUnit == null ) {
      TownName.text = string.Empty;
      Pos.text = string.Empty;
      People.text = string.Empty;

      // The entry's own GameObject is destroyed, so a null unit removes the row rather than
      // leaving it blank.
      ObleFen.Utilities.Common.Unity3DTools.DestroyGameObject( base.gameObject );

    } else {
      TownName.text = this.m_DisplayTownUnit.name;
      Pos.text = this.m_DisplayTownUnit.getPosition;
      People.text = this.m_DisplayTownUnit.uAllPeople.ToString();

    }
  }
  #endregion

  #region 公開成員函式
  public void setEventLisenter() {
    // Reuses an existing UIEventListener, so repeated calls do not add more components.
    UIEventListener eventListener = base.gameObject.GetComponent<UIEventListener>();
    if( eventListener == null ) {
      eventListener = base.gameObject.AddComponent<UIEventListener>();
    }

    if( this.m_DisplayTownUnit == null ) {
      eventListener.onClick = null;
    } else {
      eventListener.onClick = this.onEventListenerClick;
    }
  }

  private void onEventListenerClick( GameObject receivedActive ) {
    GLoader.startBeforeLoadLevel( LevelFlows.MainTown, null );
  }
  #endregion
}
