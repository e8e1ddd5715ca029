/*
 * Stores a serialized resource type plus a record folder and name for a frame object, in edit mode
 * as well as play mode. Assigning frameType raises a dirty flag that other code reads and clears
 * through needForUpdate, and SetDisable resets the type to none and destroys the object.
 */
using UnityEngine;
using ObleFen.Utilities.Common;
using ObleFen.GameManager;
using ObleFen.GameManager.Town;

[ExecuteInEditMode]
public class FrameUnitBase : MonoBehaviour {
	[SerializeField][HideInInspector]
	RESOURCE	m_FrameType;
	public RESOURCE frameType {
		get { return m_FrameType; }
		// Only this setter raises the flag; writing m_FrameType directly, as SetDisable does,
		// leaves needForUpdate as it was.
		set { m_FrameType = value;
			m_bNeedForUpdate = true;
		}
	}
	
	[HideInInspector][SerializeField]
	bool		m_bNeedForUpdate;
	
	[SerializeField][HideInInspector]
	string		m_RecordNameFloder = string.Empty;
	public string recordFloder {
		get { return m_RecordNameFloder; }
		set { m_RecordNameFloder = value; }
	}
	
	[SerializeField][HideInInspector]
	string		m_RecordName = string.Empty;
	public string recordName {
		get { return m_RecordName; }
		set { m_RecordName = value; }
	}

	public void SetDisable() {
		m_FrameType = RESOURCE.none;
		Unity3DTools.DestroyGameObject(gameObject);
	}
	
	public bool needForUpdate {
		get { return m_bNeedForUpdate; }
		set { m_bNeedForUpdate = value; }
	}
}
