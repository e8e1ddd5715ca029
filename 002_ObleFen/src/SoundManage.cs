/*
 * Plays background music, sound effects and voice lines, pairing each SoundManage component with
 * an AudioSource on the GUI camera. Every Load call funnels into LoadSound. LoadSound gets or
 * creates a manager through Instance, then asks DownLoadManage to fetch the clip. Its callback
 * sets up the source, applies the stored volume from SystemSetting, plays the clip and notifies
 * the listener. BGM and voice each share one static manager, while every sound-effect load gets a
 * new component, tracked in a static list so setVol can reach it. Components destroy themselves in
 * Update once a non-looping clip stops, and OnDestroy removes their audio source.
 */
using SoundType = DownLoadManage.SoundType;
using SoundPath = DownLoadManage.SoundPath;
using SoundEffect = DownLoadManage.SoundEffect;
using ObleFen.GameManager;
using ObleFen.Utilities.Common;
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("ObleFen/Tools/SoundManage")]
public class SoundManage : MonoBehaviour
{
    /// <summary>
    /// Holds the BGM value saved before voice ducking, with -1 meaning nothing is saved. Example:
    /// BGM is 0.8 and a voice plays, so this becomes 0.8 and BGM drops to 0.2; ResetBGMAfterTalk
    /// writes 0.8 back and resets this to -1.
    /// </summary>
    static private float m_OldBGM = -1;

    [HideInInspector]
    static private SoundManage g_BGMSoundManage = null;
    [HideInInspector]
    static private List<SoundManage> g_SESoundManageList = new List<SoundManage>() ;
    [HideInInspector]
    static private SoundManage g_VOICESoundManage = null;

    static public void LoadBGM(SoundPath loadType, GLoader.voidListenerByAudioClip Listener_LoadFinsish)
    {
        // Enum.GetName turns the SoundPath member into its name, which DownLoadManage receives as
        // the target. BGM always loops and is attached to the GUI camera.
        LoadSound(SoundType.BGM, true, string.Empty, System.Enum.GetName(typeof(SoundPath), loadType), GLoader.GameGUICamera, Listener_LoadFinsish);
    }

    static public void LoadBGM(string ploadTarget, GLoader.voidListenerByAudioClip Listener_LoadFinsish)
    {
        LoadSound(SoundType.BGM, true, string.Empty, ploadTarget, GLoader.GameGUICamera, Listener_LoadFinsish);
    }

    static public void LoadBGM(SoundPath loadType, string pFloaderName, GLoader.voidListenerByAudioClip Listener_LoadFinsish)
    {
        LoadSound(SoundType.BGM, true, pFloaderName, System.Enum.GetName(typeof(SoundPath), loadType), GLoader.GameGUICamera, Listener_LoadFinsish);
    }

    static public void LoadBGM(string ploadTarget, string pFloaderName, GLoader.voidListenerByAudioClip Listener_LoadFinsish)
    {
        LoadSound(SoundType.BGM, true, pFloaderName, ploadTarget, GLoader.GameGUICamera, Listener_LoadFinsish);
    }

    static public void stopCurrentBGM()
    {
        if (g_BGMSoundManage != null)
        {
            // Stops coroutines running on the manager before clearing its source, as LoadSound
            // also does before starting a new load.
            g_BGMSoundManage.StopAllCoroutines();
            g_BGMSoundManage.StopSound();
        }
    }

    static public void LoadSE(SoundEffect effect, GameObject target) { LoadSE(effect, target, null); }

    static public void LoadSE(SoundEffect effect, GameObject target, GLoader.voidListenerByAudioClip Listener_LoadFinish)
    {
        // GetSEName maps the effect to a name; this overload never loops.
        LoadSound(SoundType.SE, false, string.Empty, DownLoadManage.GetSEName(effect), target, Listener_LoadFinish);
    }

    static public void LoadSE(SoundEffect effect, GameObject target, GLoader.voidListenerByAudioClip Listener_LoadFinish, bool bRepeat)
    {
        // Same as the overload above, except that bRepeat decides whether the effect loops.
        LoadSound(SoundType.SE, bRepeat, string.Empty, DownLoadManage.GetSEName(effect), target, Listener_LoadFinish);
    }

    static public void LoadSE ( SoundPath loadType, GameObject seTargetObject, GLoader.voidListenerByAudioClip Listener_LoadFinsish )
    {
        LoadSound(SoundType.SE, false, string.Empty, System.Enum.GetName(typeof(SoundPath), loadType), seTargetObject, Listener_LoadFinsish);
    }

    static public void LoadSE ( string ploadTarget, GameObject seTargetObject, GLoader.voidListenerByAudioClip Listener_LoadFinsish )
    {
        LoadSound(SoundType.SE, false, string.Empty, ploadTarget, seTargetObject, Listener_LoadFinsish);
    }

    static public void LoadSE ( SoundPath loadType , string pFloaderName , GameObject seTargetObject , GLoader.voidListenerByAudioClip Listener_LoadFinsish )
    {
        LoadSound(SoundType.SE, false, pFloaderName, System.Enum.GetName(typeof(SoundPath), loadType), seTargetObject, Listener_LoadFinsish);
    }

    static public void LoadSE ( string ploadTarget , string pFloaderName , GameObject seTargetObject , GLoader.voidListenerByAudioClip Listener_LoadFinsish )
    {
        LoadSound(SoundType.SE, false, pFloaderName, ploadTarget, seTargetObject, Listener_LoadFinsish);
    }

    static public void stopCurrentSE(GameObject seTargetObject)
    {
        if (null == seTargetObject)
            return;

        // The true argument includes inactive children. Every manager found is stopped and
        // destroyed, without the check LoadSound makes to spare the BGM and voice managers.
        SoundManage[] theSoundManageArray = seTargetObject.GetComponentsInChildren<SoundManage>(true);

        foreach (SoundManage eachSoundManage in theSoundManageArray)
        {
            eachSoundManage.StopSound();
            Unity3DTools.DestroyMonoBehaviour(eachSoundManage);
        }
    }

    static public void LoadVOICE(SoundPath loadType, GameObject seTargetObject, GLoader.voidListenerByAudioClip Listener_LoadFinsish)
    {
        LoadSound(SoundType.VOICE, false, string.Empty, System.Enum.GetName(typeof(SoundPath), loadType), seTargetObject, Listener_LoadFinsish);
    }

    static public void LoadVOICE ( string ploadTarget, GameObject seTargetObject, GLoader.voidListenerByAudioClip Listener_LoadFinsish)
    {
        LoadSound(SoundType.VOICE, false, string.Empty, ploadTarget, seTargetObject, Listener_LoadFinsish);
    }

    static public void LoadVOICE(SoundPath loadType, string pFloaderName, GameObject seTargetObject, GLoader.voidListenerByAudioClip Listener_LoadFinsish)
    {
        LoadSound(SoundType.VOICE, false, pFloaderName, System.Enum.GetName(typeof(SoundPath), loadType), seTargetObject, Listener_LoadFinsish);
    }

	static public void LoadVOICE(string ploadTarget, string pFloaderName, GameObject seTargetObject, GLoader.voidListenerByAudioClip Listener_LoadFinsish)
	{
		LoadSound(SoundType.VOICE, false, pFloaderName, ploadTarget, seTargetObject, Listener_LoadFinsish);
	}

    static public void stopCurrentVOICE()
    {
        if (g_VOICESoundManage != null)
        {
            g_VOICESoundManage.StopAllCoroutines();
            g_VOICESoundManage.StopSound();
        }


        // Stopping the voice also restores any BGM level that was lowered while it played.
        ResetBGMAfterTalk();
    }

    static public void ResetBGMAfterTalk()
    {
        if (m_OldBGM != -1)
        {
            // setBGMValue both stores the saved level in PlayerPrefs and applies it to the live
            // BGM source.
            SystemSetting.setBGMValue(m_OldBGM);
            m_OldBGM = -1;
        }
    }

    static private void LoadSound(SoundType soundType, bool bRepeat, string pFloaderName, string pTargetName, GameObject seTargetObject, GLoader.voidListenerByAudioClip Listener_LoadFinsish)
    {
        // Before an SE load, earlier SoundManage components on the same object are destroyed,
        // except the shared BGM and voice managers, so one object plays one effect at a time.
        if (soundType == SoundType.SE)
        {
            foreach (SoundManage theOldSE in seTargetObject.GetComponents<SoundManage>())
            {
                if (theOldSE != g_BGMSoundManage && theOldSE != g_VOICESoundManage)
                    Unity3DTools.DestroyMonoBehaviour(theOldSE);
            }
        }
      

        SoundManage theSoundManageReturn = Instance(soundType, seTargetObject);

        // Instance returns null when the target is null or, for SE, when effects are switched off;
        // then no clip is requested and the listener is never called.
        if (theSoundManageReturn == null)
            return;

        theSoundManageReturn.StopAllCoroutines();
        DownLoadManage.LoadSound(theSoundManageReturn, soundType, pFloaderName, pTargetName, delegate(AudioClip receivedAudio)
        {
                // Runs when DownLoadManage delivers the clip. The source is created or stopped
                // first, so the volume set next lands on it.
                theSoundManageReturn.setAudioSource();

			if (soundType == SoundType.BGM){
                setVol(soundType, SystemSetting.getBGMValue());
			}else if (soundType == SoundType.SE){
                // Reading the stored SE level here also resets every tracked effect to that level,
                // not just the new one.
                setVol(soundType, SystemSetting.getSEValue());
			}else if (soundType == SoundType.VOICE){
                setVol(soundType, SystemSetting.getLIEUTENANTValue());
            }              

            theSoundManageReturn.PlaySound(bRepeat, receivedAudio);

            // The listener runs after playback has started and receives the same clip.
            if (null != Listener_LoadFinsish)
                Listener_LoadFinsish(receivedAudio);
        });
    }

    /// <summary>
    /// BGM and VOICE return a static singleton, created on targetAddTo only the first time, so
    /// later calls with another object reuse the first one. SE adds a new component each time, but
    /// only while effects are enabled. A null target or an unknown type returns null.
    /// </summary>
    static public SoundManage Instance(SoundType targetType, GameObject targetAddTo)
    {
        if (targetAddTo == null)
            return null;

        SoundManage theSoundManageReturn = null;

        switch (targetType)
        {
            case SoundType.BGM:
                {
                    if (g_BGMSoundManage == null)
                    {
                        g_BGMSoundManage = targetAddTo.AddComponent<SoundManage>();
                    }

                    theSoundManageReturn = g_BGMSoundManage;
                    break;
                }

            case SoundType.SE:
                {
                    if (SystemSetting.getSEStates())
                    {
                        theSoundManageReturn = targetAddTo.AddComponent<SoundManage>();
                        g_SESoundManageList.Add(theSoundManageReturn);
                    }
                    break;
                }
            case SoundType.VOICE:
                {
                    if (g_VOICESoundManage == null)
                    {
                        g_VOICESoundManage = targetAddTo.AddComponent<SoundManage>();
                    }

                    theSoundManageReturn = g_VOICESoundManage;
                    break;
                }
            default:
                {
                    theSoundManageReturn = null;
                    break;
                }
        }

        return theSoundManageReturn;
    }

     /// <summary>
     /// Reuses the object's existing manager or adds one. The volume is v times the SE setting,
     /// e.g. v 0.8 with SE 0.5 gives 0.4. This manager is not added to the SE list, so setVol(SE)
     /// leaves it unchanged.
     /// </summary>
     static public void UIButtonSoundClick(AudioClip audioclip, GameObject receivedActive, float v)
     {
         if (!SystemSetting.getSEStates()) return;
         SoundManage soundManageClass = receivedActive.GetComponent<SoundManage>();
         if (soundManageClass == null)
         {
             soundManageClass = receivedActive.AddComponent<SoundManage>();
         }

         soundManageClass.setAudioSource();

         soundManageClass.m_CurrentAudioSource.volume = v * SystemSetting.getSEValue();

         soundManageClass.PlaySound(false, audioclip);
     }

    [HideInInspector]
    private AudioSource m_CurrentAudioSource;
    public AudioSource currentAudioSource { get { return m_CurrentAudioSource; } }

    /// <summary>
    /// The AudioSource goes on the GUI camera, not on the object holding this component, and each
    /// manager creates it at most once. If there is no camera it stays null, and PlaySound then
    /// plays nothing.
    /// </summary>
    private void setAudioSource()
    {
        GameObject cameraObject = GLoader.GameGUICamera;

        if (m_CurrentAudioSource == null && null != cameraObject)
            m_CurrentAudioSource = cameraObject.AddComponent<AudioSource>();

        // Makes a reused source silent and empty before a new clip is assigned.
        StopSound();
    }

    public void StopSound()
    {
        if (m_CurrentAudioSource != null)
        {
            m_CurrentAudioSource.Stop();
            m_CurrentAudioSource.clip = null;
            m_CurrentAudioSource.playOnAwake = false;
        }

    }

    /// <summary>
    /// Applies a volume only to sources that already exist and stores nothing. BGM and VOICE change
    /// their singleton; SE changes every tracked effect.
    /// </summary>
    static public void setVol(SoundType targetType, float vol)
    {
        switch (targetType)
        {
            case SoundType.BGM:
                {
                    if (g_BGMSoundManage == null)
                        return;
                    if (g_BGMSoundManage.m_CurrentAudioSource == null)
                        return;

                    g_BGMSoundManage.m_CurrentAudioSource.volume = vol;
                    break;
                }

            case SoundType.SE:
                {
                    if (g_SESoundManageList.Count <= 0)
                        return;

                    foreach (SoundManage eachSE in g_SESoundManageList)
                    {
                        if (null == eachSE.m_CurrentAudioSource)
                            continue;

                        eachSE.m_CurrentAudioSource.volume = vol;
                    }
                    break;
                }
            case SoundType.VOICE:
                {
                    if (g_VOICESoundManage == null)
                        return;
                    if (g_VOICESoundManage.m_CurrentAudioSource == null)
                        return;
                    g_VOICESoundManage.m_CurrentAudioSource.volume = vol;
                    break;
                }
            default:
                break;
        }
    }

    private void Update()
    {
        // A manager with no source, or one still playing, stays alive. Only a finished,
        // non-looping source removes the component, so a null clip passed to PlaySound leads to
        // removal on the next frame.
        if (m_CurrentAudioSource == null || m_CurrentAudioSource.isPlaying)
        {
            return;
        }

        if (m_CurrentAudioSource.loop)
        {
            return;
        }

        Unity3DTools.DestroyMonoBehaviour(this);
    }

    private void OnDestroy()
    {
        // Leaving the SE list keeps setVol from reaching a destroyed manager, and the camera's
        // AudioSource is destroyed along with it.
        g_SESoundManageList.Remove(this);

        Unity3DTools.DestroyMonoBehaviour(m_CurrentAudioSource);
    }

    public void PlaySound(bool bTryLoop, AudioClip audio)
    {
		// The BGM value is read before any ducking, so the saved level is the user's own.
		float bgmOldVal = SystemSetting.getBGMValue();
		// The test checks whether a voice manager exists, not which manager is playing. After any
		// voice load, BGM and SE playback also record and lower the BGM level.
		if(g_VOICESoundManage != null) /* only for  voice playing */
			if(m_OldBGM == -1)
				m_OldBGM = bgmOldVal;

        if (m_CurrentAudioSource != null && audio != null)
        {
		    // Lowering goes through setBGMValue, so 0.2 is also written to PlayerPrefs until
		    // ResetBGMAfterTalk restores the saved level. Levels at or below 0.2 are left as they
		    // are.
		    if(g_VOICESoundManage != null && bgmOldVal>0.2f) /* only for BGM */
                SystemSetting.setBGMValue (0.2f);

            // Update reads loop to keep a looping manager alive after this call.
            m_CurrentAudioSource.loop = bTryLoop;
            m_CurrentAudioSource.clip = audio;
            m_CurrentAudioSource.Play();
        }
    }
}
