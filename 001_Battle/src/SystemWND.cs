/*
 * A settings window that shows localized labels, reflects and edits the on/off states and volumes
 * of background music, sound effects and voice through SystemSetting, and offers a download of
 * voice asset bundles. Awake keeps one referenced instance in the static g_Self by destroying any
 * earlier one, and wires the download button. Start then calls setListener, which reads the
 * current settings into sprites and sliders and binds the handlers. Toggle clicks, and the BGM
 * slider crossing zero, call setListener again so the captured states are rebuilt. Downloads run
 * as a coroutine that feeds the patch manager in batches while a loading overlay stays visible.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ObleFen.GameManager;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.User;
using ObleFen.GameData;
using ObleFen.Utilities.Common;

[AddComponentMenu("")]
public class SystemWND : MonoBehaviour
{
	public UIEventListener exitBtn;
	//背景音乐开关(通过状态变换来实现)
	public UILabel label_Title;//标题
	public UIEventListener turnBtn_BGM;
	public UISprite btnState_BGM; //开关状态
	public UILabel btnLabel_BGM;//开关左边Label
	public UISprite btnBackGround_BGM;//开关外框
	public UISlider m_SliderBGM;//滑动条
	//背景音效开关(通过状态变换来实现)
	public UIEventListener turnBtn_SE;
	public UISprite btnState_SE; //开关状态
	public UILabel btnLabel_SE;//开关左边Label
	public UISprite btnBackGround_SE;//开关外框
	public UISlider m_SliderSE;//滑动条
	//背景语音开关(通过状态变换来实现)
	public UIEventListener turnBtn_LIEUTENANT;
	public UISprite btnState_LIEUTENANT; //开关状态
	public UILabel btnLabel_LIEUTENANT;//开关左边Label
	public UISprite btnBackGround_LIEUTENANT;//开关外框
	public UISlider m_SliderVOICE;//滑动条
		
	//动态下载按钮
	public GameObject m_DownLoadBtn;
	
	/// <summary>
	/// Holds the latest instance. Awake destroys any earlier one before replacing it, and the
	/// static self property exposes it.
	/// </summary>
	static SystemWND g_Self = null;
	/// <summary>
	/// Labels are refreshed on every enable. A missing string id gives an empty label instead of a
	/// null dereference.
	/// </summary>
	void OnEnable()
	{
		SQLString._STRINGDATA_ fData = null;
		
		fData = SQLString._STRINGDATA_.GetData(15501);
		label_Title.text = fData == null ? string.Empty : fData.pString;
		
		fData = SQLString._STRINGDATA_.GetData(15503);
		btnLabel_BGM.text = fData == null ? string.Empty : fData.pString;
		fData = SQLString._STRINGDATA_.GetData(15502);
		btnLabel_SE.text = fData == null ? string.Empty : fData.pString;
		fData = SQLString._STRINGDATA_.GetData(15504);
		btnLabel_LIEUTENANT.text = fData == null ? string.Empty : fData.pString;
	}
	/// <summary>
	/// Each call assigns onClick and onValueChange with "=" rather than adding to them, so repeated
	/// calls leave one handler per control.
	/// </summary>
	public void setListener()
	{
		exitBtn.onClick = tryDestroySelf;
		
		if (turnBtn_BGM != null)
		{
			bool turn = SystemSetting.getBGMStates();
			btnState_BGM.spriteName = turn ? "on" : "off";
			btnBackGround_BGM.spriteName = turn ? "quest_button_01" : "quest_button_02";
			m_SliderBGM.sliderValue = SystemSetting.getBGMValue();
			// The closure captures turn as it was read on this call. The setListener call at its
			// end rebinds the handler with the new state, so the next click flips back instead of
			// repeating. Example: with the state true, a click sets false and the slider to 0, the
			// rebind captures false, and the next click sets true and the slider to 1.
			turnBtn_BGM.onClick = (click) =>
			{
				SystemSetting.setBGMStates(!turn);
				m_SliderBGM.sliderValue = !turn ? 1f : 0f;
				setListener();
			};
			m_SliderBGM.onValueChange = OnBGMChange;
		}
		
		if (turnBtn_SE != null)
		{
			bool turn = SystemSetting.getSEStates();
			btnState_SE.spriteName = turn ? "on" : "off";
			btnBackGround_SE.spriteName = turn ? "quest_button_01" : "quest_button_02";
			m_SliderSE.sliderValue = SystemSetting.getSEValue();
			turnBtn_SE.onClick = (click) =>
			{
				SystemSetting.setSEStates(!turn);
				m_SliderSE.sliderValue = !turn ? 1f : 0f;
				setListener();
			};
			m_SliderSE.onValueChange = OnSEChange;
		}

		// With an ALBUM connection the voice controls are hidden and none of their handlers are
		// bound.
		if (InternetManager.currentPatchManage.connectType == InternetManager.SERVERTYPE.ALBUM)
		{
			Unity3DTools.SetGameObjectActive(turnBtn_LIEUTENANT, false);
			Unity3DTools.SetGameObjectActive(btnBackGround_LIEUTENANT, false);
			Unity3DTools.SetGameObjectActive(btnLabel_LIEUTENANT, false);
			Unity3DTools.SetGameObjectActive(btnState_LIEUTENANT, false);
		}
		else
		{
			if (turnBtn_LIEUTENANT != null)
			{
				bool turn = SystemSetting.getLIEUTENANTStates();
				btnState_LIEUTENANT.spriteName = turn ? "on" : "off";
				btnBackGround_LIEUTENANT.spriteName = turn ? "quest_button_01" : "quest_button_02";
				m_SliderVOICE.sliderValue = SystemSetting.getLIEUTENANTValue();
				turnBtn_LIEUTENANT.onClick = (click) =>
					{
						SystemSetting.setLIEUTENANTStates(!turn);
						m_SliderVOICE.sliderValue = !turn ? 1f : 0f;
						setListener();
					};
			}

			// This is bound even when the voice toggle button is missing, so m_SliderVOICE must be
			// assigned outside ALBUM connections.
			m_SliderVOICE.onValueChange = OnVOICEChange;
		}
	}

	static public SystemWND self
	{
		get { return g_Self; }
	}
	void Awake()
	{
		// Destroys the previous window, if there is one, so that g_Self refers to a single
		// instance.
		Unity3DTools.DestroyGameObject(g_Self);
		g_Self = this;

		UIEventListener.Get(m_DownLoadBtn).onClick = OnDownLoadBtnClick;
	}
	void Start()
	{
		setListener();
	}
	
	//选择自毁与关掉窗口
	public void tryDestroySelf(GameObject receivedActive)
	{
		// The handler is cleared first so repeated clicks cannot start the close coroutine again.
		// The main frame is set back to SHOW only after the close effect finishes.
		UIEventListener.Get(receivedActive).onClick = null;
		Action<float> tResult = (x) =>
		{
			MainControll_Frame.setStatus(MainControll_Frame.STATUS.SHOW);
		};
		StartCoroutine(DownLoadManage.CloseUISoundEffect(gameObject, () => tResult(1)));
	}
	/// <summary>
	/// A volume of 0 counts as off and any positive value as on. The state is written and the
	/// listeners are rebuilt only when that on/off value changes. For example, dragging from 0.3 to
	/// 0 turns BGM off once.
	/// </summary>
	void OnBGMChange(float v)
	{
		bool b = SystemSetting.getBGMStates();
		bool turn = v>0;
		
		btnState_BGM.spriteName = turn ? "on" : "off";
		
		SystemSetting.setBGMValue(v);
		if (turn != b)
		{
			SystemSetting.setBGMStates(turn);
			setListener();
		}
	}
	
	/// <summary>
	/// Uses the same zero-means-off rule as BGM, but the listeners are not rebuilt here.
	/// </summary>
	void OnSEChange(float v)
	{
		bool b = SystemSetting.getSEStates();
		bool turn =v>0;
		
		btnState_SE.spriteName = turn ? "on" : "off";
		
		SystemSetting.setSEValue(v);
		if (turn != b)
		{
			btnState_SE.spriteName = turn ? "on" : "off";
			SystemSetting.setSEStates(turn);
		}
	}
	
	/// <summary>
	/// Uses the same zero-means-off rule. The volume is written before the sprite and the state.
	/// </summary>
	void OnVOICEChange(float v)
	{
		bool b = SystemSetting.getLIEUTENANTStates();
		bool turn = v > 0;

		SystemSetting.setLIEUTENANTValue(v);
		btnState_LIEUTENANT.spriteName = turn ? "on" : "off";
		if (turn != b)
		{
			btnState_LIEUTENANT.spriteName = turn ? "on" : "off";
			SystemSetting.setLIEUTENANTStates(turn);
		}
	}

	//动态下载
	void OnDownLoadBtnClick(GameObject receivedActive)
	{
		// The button is disabled while a dialog is open. The cancel and empty-list paths restore
		// it, and a completed download restores it at the end of DownloadFinish.
		UIEventListener.Get(m_DownLoadBtn).onClick = null;
		UserParams tData = GData.Instance.GetParam<UserParams>();

		List<AssetBundleInfo> list = AssetsBundlesLoader.SearchAllLieutenantVoiceAssetBundle(tData);
		// When no voice bundles are found, a status message is shown and the button is re-enabled
		// once it closes.
		if (list.Count <= 0)
		{
			Action<float> tAction = (x) =>
			{
				UIEventListener.Get(m_DownLoadBtn).onClick = OnDownLoadBtnClick;
			};
			Message.StatusMessage(this, SQLString._STRINGDATA_.GetString(19011), () => tAction(1));
			return;
		}

		Action<float> tResult1 = (x) =>
		{
			DownLoadVoice(list);
		};

		Action<float> tResult = (x) =>
		{
			UIEventListener.Get(m_DownLoadBtn).onClick = OnDownLoadBtnClick;
		};
		Message.ChooseMessage(this, SQLString._STRINGDATA_.GetString(343), () => tResult1(1), () => tResult(1));
	}

    /// <summary>
    /// Reuses the shared interlude overlay if it exists. Otherwise it loads the Interlude UI on the
    /// SYSTEM layer and stores it in BaseFlow.interLudeObject before starting the coroutine, so the
    /// overlay is present while batches run.
    /// </summary>
    void DownLoadVoice(List<AssetBundleInfo> list)
    {
		if (null != BaseFlow.interLudeObject)
		{
			Unity3DTools.SetGameObjectActive(BaseFlow.interLudeObject,true);
			StartCoroutine(DownloadFinish(list));
		}
		else
		{
			Action<float> tResult = (x) =>
			{
				StartCoroutine(DownloadFinish(list));
			};
			Action<GameObject> tResult1 = (x) =>
			{
				BaseFlow.interLudeObject = x;
				tResult(1);
			};
			DownLoadManage.LoadUI(this, true, TargetLayer.SYSTEM, "Interlude", "Loading", (x) => tResult1(x), null);
		}
    }
		
	/// <summary>
	/// Runs the same search, overlay and download steps as the click handler, but without the
	/// confirmation dialog.
	/// </summary>
	void DownLoadVoice()
	{
		UIEventListener.Get(m_DownLoadBtn).onClick = null;
		UserParams tData = GData.Instance.GetParam<UserParams>();
		
		List<AssetBundleInfo> list = AssetsBundlesLoader.SearchAllLieutenantVoiceAssetBundle(tData);
		if (list.Count <= 0)
		{
			Action<float> tAction = (x) =>
			{
				UIEventListener.Get(m_DownLoadBtn).onClick = OnDownLoadBtnClick;
			};
			Message.StatusMessage(this, SQLString._STRINGDATA_.GetString(19011),() => tAction(1));
			return;
		}

		if (null != BaseFlow.interLudeObject)
		{
			Unity3DTools.SetGameObjectActive(BaseFlow.interLudeObject,true);
			StartCoroutine(DownloadFinish(list));
		}
		else
		{
			Action<float> tResult = (x) =>
				{
					StartCoroutine(DownloadFinish(list));
				};
			Action<GameObject> tResult1 = (x)=>
				{
					BaseFlow.interLudeObject = x;
					tResult(1);
				};
			DownLoadManage.LoadUI(this,true,TargetLayer.SYSTEM,"Interlude","Loading",(x)=>tResult1(x),null);
		}
	}
	
	IEnumerator DownloadFinish(List<AssetBundleInfo> list)
	{
		if (InternetManager.currentPatchManage == null)
		{
			yield break;
		}

		List<AssetBundleInfo> targetList = new List<AssetBundleInfo>();
		for (int i = 0; i < list.Count; i++)
		{
			targetList.Add(list[i]);

			// Batches are flushed at i = 0, 20, 40 and so on, and at the last item. The first
			// batch therefore holds one bundle and later ones up to twenty. For example, 45 items
			// give batches of 1, 20, 20 and 4.
			if (i == (list.Count - 1) || i % 20 == 0)
			{
				InternetManager.currentPatchManage.requestForDownload(targetList);
				// Waits until the patch manager reports no pending work before releasing this
				// batch's bundle references and moving on.
				while (InternetManager.currentPatchManage.processCount > 0)
				{
					yield return new WaitForEndOfFrame();
				}

				foreach (AssetBundleInfo target in targetList)
				{
					// Drops the bundle reference held by each info object before the batch list is
					// cleared.
					target.selfAssetBundle = null;
				}
				
				targetList.Clear();
			}
			
			yield return new WaitForEndOfFrame();
		}
		
		// This final wait covers any work still pending after the loop. Only then is the caller's
		// list cleared, unused assets unloaded, the button re-enabled and the overlay destroyed.
		while (InternetManager.currentPatchManage.processCount > 0)
		{
			yield return new WaitForEndOfFrame();
		}

		list.Clear();
			
		Resources.UnloadUnusedAssets();
		UIEventListener.Get(m_DownLoadBtn).onClick = OnDownLoadBtnClick;
		Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);
	}
}
