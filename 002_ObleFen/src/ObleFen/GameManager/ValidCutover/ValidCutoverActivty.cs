using UnityEngine;
using ObleFen.Utilities.Common;

namespace ObleFen.GameManager.ValidCutover
{
	/// <summary>
	/// The account-transfer activity: while it exists the transfer panel (FrameValidCutover) is
	/// open, offering to enter a transfer code; removing it closes the panel.
	/// </summary>
	[AddComponentMenu("ObleFen/ValidCutover/ValidCutoverActivty")]
	public class ValidCutoverActivty : MonoBehaviour
	{
		private static ValidCutoverActivty g_CurrentExists = null;
		public static ValidCutoverActivty currentExists { get { return g_CurrentExists; } }

		void Awake()
		{
			Unity3DTools.DestroyMonoBehaviour(g_CurrentExists);
			g_CurrentExists = this;
		}

		void Start()
		{
			DownLoadManage.LoadUI(this, GLoader.TargetLayer.Dialog, typeof(MessageValidCutover).Name, typeof(FrameValidCutover).Name, delegate(GameObject received)
			{
				received.GetComponent<FrameValidCutover>().setupDetails(null, ValidCutoverResult.VALID_CUTOVER);
			}, null);
		}

		void OnDestroy()
		{
			Unity3DTools.DestroyGameObject(FrameValidCutover.currentExist);
			if (g_CurrentExists == this) g_CurrentExists = null;
		}
	}
}
