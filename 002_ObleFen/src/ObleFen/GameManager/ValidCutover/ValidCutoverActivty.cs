using UnityEngine;
using ObleFen.Utilities.Common;

namespace ObleFen.GameManager.ValidCutover
{
	/// <summary>
	/// The account-transfer activity: while it exists the transfer panel (FrameValidCutover) is
	/// open; removing it closes the panel. The transfer requests carry the sign-in id, so it signs in
	/// first. A device that never signed in holds no account and is offered to enter a transfer code
	/// (VALID_CUTOVER); any other device is offered to issue one, and the server's answer decides
	/// from there.
	/// </summary>
	[AddComponentMenu("ObleFen/ValidCutover/ValidCutoverActivty")]
	public class ValidCutoverActivty : MonoBehaviour
	{
		private static ValidCutoverActivty g_CurrentExists = null;
		public static ValidCutoverActivty currentExists { get { return g_CurrentExists; } }

		private ValidCutoverResult m_FirstResult = ValidCutoverResult.VALID_CUTOVER;

		void Awake()
		{
			Unity3DTools.DestroyMonoBehaviour(g_CurrentExists);
			g_CurrentExists = this;
		}

		void Start()
		{
			if (false == string.IsNullOrEmpty(GarnorexAuthBinding_Android.getGarnorexId()))
			{
				m_FirstResult = ValidCutoverResult.AllreadyHadAccount;
			}

			OblefenSDKTools.GarnorexLogin(this.gameObject, this.onSignedIn, null);
		}

		private void onSignedIn(GarnorexSDK.AUTH_RESULT result)
		{
			if (result != GarnorexSDK.AUTH_RESULT.SUCCESS)
			{
				Message.StatusMessage(this, SQLString._STRINGDATA_.GetString(334), delegate { Unity3DTools.DestroyMonoBehaviour(this); });
				return;
			}

			DownLoadManage.LoadUI(this, GLoader.TargetLayer.Dialog, typeof(MessageValidCutover).Name, typeof(FrameValidCutover).Name, delegate(GameObject received)
			{
				received.GetComponent<FrameValidCutover>().setupDetails(null, m_FirstResult);
			}, null);
		}

		void OnDestroy()
		{
			Unity3DTools.DestroyGameObject(FrameValidCutover.currentExist);
			if (g_CurrentExists == this) g_CurrentExists = null;
		}
	}
}
