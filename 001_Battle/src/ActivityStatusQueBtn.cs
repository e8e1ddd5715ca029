/*
 * Shows one activity package as a list row with a name, a description and a countdown, and keeps
 * that row in step with ActivitiesManager every frame. The package can be assigned only once,
 * through currentActivitiesPackage. If the package or the manager is gone, the row destroys
 * itself. If the manager's recordList no longer holds the package, the row also asks its grid to
 * reposition first. When a package that is neither returning nor in continuing production
 * finishes, the countdown is cleared and frozen. From then on, each frame swaps the button text
 * and flags the matching world map unit for a late update while that unit is in WorldMapUnitList.
 */
using UnityEngine;

using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.Utilities.Common;

using STRINGDATA = ObleFen.GameData.SQLString._STRINGDATA_;

[AddComponentMenu("ObleFen/World/ActivityStatusQueBtn")]
public class ActivityStatusQueBtn : MonoBehaviour {
    /// <summary>
    /// Package shown by this row, or null. Any null set through the property makes the next Update
    /// destroy the row.
    /// </summary>
    private ActivitiesManager.ActivitiesPackage m_CurrentActivitiesPackage;
    /// <summary>
    /// Becomes true on the first assignment of currentActivitiesPackage. It blocks later
    /// assignments and keeps Update idle until then.
    /// </summary>
    private bool m_bSetUp = false;

    public GameObject m_StatusQueBtn;
    public UILabel Name;
    public UILabel Status;
    public UILabel Reciprocal;

    public UILabel m_LabelBtnQueBtn;

    /// <summary>
    /// Set once a finished package stops its countdown. After that, Update skips the countdown
    /// refresh and retries the button swap each frame.
    /// </summary>
    private bool m_bIsFinish = false;
    private bool m_bChangeBtnMessage = false;

    /// <summary>
    /// Only the first set takes effect, and later sets are ignored even if they differ. A first set
    /// of null clears the labels, and the next Update then destroys the row.
    /// </summary>
    public ActivitiesManager.ActivitiesPackage currentActivitiesPackage {
        get { return m_CurrentActivitiesPackage; }
        set
        {
            if (m_bSetUp == true) {
                return;
            }
            m_CurrentActivitiesPackage = value;
            setLabel();
            m_bSetUp = true;
        }
    }

    /// <summary>
    /// Rebuilds the static labels and always empties the countdown. Update calls it again on
    /// finish, which clears the countdown text.
    /// </summary>
    private void setLabel()
    {
        Reciprocal.text = string.Empty;
        if (m_CurrentActivitiesPackage == null) {
            Name.text = string.Empty;
            Status.text = string.Empty;
        } else {
            Name.text = m_CurrentActivitiesPackage.activityLeaderTitle;
            Status.text = m_CurrentActivitiesPackage.activityDescription;

            WorldParams worldParams = GData.Instance.GetParam<WorldParams>();
            // For continuing production, the name gets the tile coordinates of the world whose ID,
            // as a string, equals targetID. For example, "Leader ( 12, 7 )". If several worlds
            // match, the last one wins, and if none match the plain title stays.
            if (m_CurrentActivitiesPackage.type == MercenariesActivities.MERCENARYSTATE.CONTINUING_PRODUCTION)
            {
                foreach (WorldUnit World in worldParams.GetAll()) {
                    if (System.String.Equals(World.ID.ToString(), m_CurrentActivitiesPackage.targetID)) {
                        Name.text = System.String.Format("{0} ( {1}, {2} )", m_CurrentActivitiesPackage.activityLeaderTitle, World.TileX.ToString(), World.TileY.ToString());
                    }
                }
            }

            if (m_LabelBtnQueBtn != null) {
                m_LabelBtnQueBtn.text = STRINGDATA.GetString(5238);
            }
        }
    }

	// Update is called once per frame
	void Update () {
        // Nothing runs until a package has been assigned.
        if (!m_bSetUp) {
            return;
        }

        // This runs before the removal checks, so the button text is swapped on every frame the
        // target unit exists, even on the frame the row is destroyed.
        if (m_bIsFinish && WorldMapManager.self != null)
        {
            WorldMapUnit OutParam = null;
            if (WorldMapManager.self.WorldMapUnitList.TryGetValue(currentActivitiesPackage.uTargetID, out OutParam))
            {
                UpdateBtnMessage();
                OutParam.setNeedToLateUpdate();
            }
        }

        ActivitiesManager currentActivitiesManager = ActivitiesManager.self;
        if (m_CurrentActivitiesPackage == null || currentActivitiesManager == null) {
            Unity3DTools.DestroyGameObject(this.gameObject);
            return;
        }

        // The package has left the manager's list, so the row asks the parent grid to lay out
        // again and then removes itself. This assumes a UIDragPanelContents with a panel that
        // holds a UIGrid.
        if (currentActivitiesManager.recordList.Contains(m_CurrentActivitiesPackage) == false) {
            UIDragPanelContents draggerElement = this.gameObject.GetComponent<UIDragPanelContents>();
            UIGrid parent = draggerElement.draggablePanel.GetComponentInChildren<UIGrid>();
            parent.repositionNow = true;
            Unity3DTools.DestroyGameObject(this.gameObject);
            return;
        }

        // Finished rows keep their cleared countdown and stop here.
        if (m_bIsFinish) {
            return;
        }

        //When mercenary backed.
        if (m_CurrentActivitiesPackage.type == MercenariesActivities.MERCENARYSTATE.GOBACKING)
        {
            Reciprocal.text = string.Empty;
        }
        else if(m_CurrentActivitiesPackage.type == MercenariesActivities.MERCENARYSTATE.CONTINUING_PRODUCTION)
        {
            Reciprocal.text = m_CurrentActivitiesPackage.formatTimeContinue;
        }
        else if (m_CurrentActivitiesPackage.type != MercenariesActivities.MERCENARYSTATE.GOBACKING)
        {
            Reciprocal.text = m_CurrentActivitiesPackage.formatTimeMaxHour;
        }


        //When the contract mercenary finished and will be recall soon.
        if (m_CurrentActivitiesPackage.finished)
        {
            //continual label is special.can not leave..
            if ((m_CurrentActivitiesPackage.type == MercenariesActivities.MERCENARYSTATE.GOBACKING || m_CurrentActivitiesPackage.type == MercenariesActivities.MERCENARYSTATE.CONTINUING_PRODUCTION) == false)
            {
                // setLabel clears the countdown and restores the default button text. From the
                // next frame, the block above replaces that text.
                setLabel();
                m_bIsFinish = true;
                //Update Back Message.
                m_bChangeBtnMessage = true;
            }
        }

    }

    /// <summary>
    /// Puts string 8512 on the button label when a package and a label are present.
    /// </summary>
    void UpdateBtnMessage()
    {
        if (m_bChangeBtnMessage == false)
        {
            m_bChangeBtnMessage = false;
        }

        if (m_CurrentActivitiesPackage == null)
        {
            return;
        }

        if (m_LabelBtnQueBtn != null)
        {
            m_LabelBtnQueBtn.text = STRINGDATA.GetString(8512);
        }

    }
}
