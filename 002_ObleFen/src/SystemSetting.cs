/*
 * Persists audio and interface settings in PlayerPrefs, keyed by the names of SYSTEMSETTYPE
 * members. On/off flags are stored as 0 or 1 from Turn, volume levels as floats and a timestamp as
 * a string. Each getter supplies its own default when its key is missing. Audio setters also push
 * the new value straight to the live sources through SoundManage.setVol.
 */
using UnityEngine;

public class SystemSetting
{
    /// <summary>
    /// Each key is the ToString of a member, so renaming a member orphans its stored value; the
    /// numeric values starting at 1 are not used here.
    /// </summary>
    public enum SYSTEMSETTYPE
    {
        BGM = 1 ,
        SE ,
        LIEUTENANT , //中尉
        TOWNBUILDBG ,
        TOWNBUILDLV,
        STORETWENTY,
        BGMVALUE,
        SEVALUE,
        LIUETANANTVALUE,
        SHOWNEWHERO,
        DOWNLOADALLLIUTENANTVOICE,
    }

    public enum Turn
    {
        off= 0 ,        
        on  = 1 ,
        name = 2 ,
    }

    public enum TurnLv
    {
        off= 0 ,        
        lv  = 1 ,
        name = 2 ,
        // Other names the town uses for these label settings.
        TurnAll = off, TurnNumber = lv, LEVEL = lv, LowLv = lv, TurnName = name, NAME = name,
    }


    #region BGM
    /// <summary>
    /// A missing key, or a stored value other than 0 or 1 (such as 2), falls through to true.
    /// </summary>
    static public bool getBGMStates()
    {
        if (PlayerPrefs.HasKey(SYSTEMSETTYPE.BGM.ToString ()))
        {
            if (PlayerPrefs.GetInt(SYSTEMSETTYPE.BGM.ToString ()) == (int)Turn.on)
                return true;
            else if (PlayerPrefs.GetInt(SYSTEMSETTYPE.BGM.ToString()) == (int)Turn.off)
                return false;
        }
        return true;
    }

    static public void setBGMStates(bool turn)
    {
        PlayerPrefs.SetInt(SYSTEMSETTYPE.BGM.ToString(), turn ? (int)Turn.on : (int)Turn.off);
        // Switching BGM on or off sets the live volume to 1 or 0 but leaves BGMVALUE untouched, so
        // the next BGM load applies the stored level again.
        SoundManage.setVol(DownLoadManage.SoundType.BGM, turn ? 1.0f : 0);
    }

    static public float getBGMValue()
    {
        if (PlayerPrefs.HasKey(SYSTEMSETTYPE.BGMVALUE.ToString()))
        {
            return PlayerPrefs.GetFloat(SYSTEMSETTYPE.BGMVALUE.ToString());
        }
        // BGM defaults to full volume.
        return 1.0f;
    }
    static public void setBGMValue(float v)
    {
        PlayerPrefs.SetFloat(SYSTEMSETTYPE.BGMVALUE.ToString(), v);
        SoundManage.setVol(DownLoadManage.SoundType.BGM, v);
    }
    #endregion
    #region SE
    static public bool getSEStates()
    {
        if (PlayerPrefs.HasKey(SYSTEMSETTYPE.SE.ToString ()))
        {
            if (PlayerPrefs.GetInt(SYSTEMSETTYPE.SE.ToString()) == (int)Turn.on)
                return true;
            else if (PlayerPrefs.GetInt(SYSTEMSETTYPE.SE.ToString()) == (int)Turn.off)
                return false;
        }
        return true;
    }

    static public void setSEStates(bool turn)
    {
        PlayerPrefs.SetInt(SYSTEMSETTYPE.SE.ToString(), turn ? (int)Turn.on : (int)Turn.off);
        // Like BGM, this changes the live effect volumes to 1 or 0 but does not change the stored
        // SE level.
        SoundManage.setVol(DownLoadManage.SoundType.SE, turn ? 1.0f : 0);
    }
    static public void setSEValue(float v)
    {
        PlayerPrefs.SetFloat(SYSTEMSETTYPE.SEVALUE.ToString(), v);
        SoundManage.setVol(DownLoadManage.SoundType.SE , v);
    }

    static public float getSEValue()
    {
        if (PlayerPrefs.HasKey(SYSTEMSETTYPE.SEVALUE.ToString()))
        {
            return PlayerPrefs.GetFloat(SYSTEMSETTYPE.SEVALUE.ToString());
        }
        // SE defaults to half volume, unlike BGM and voice.
        return 0.5f;
    }
    #endregion
    #region LIEUTENANT
    static public bool getLIEUTENANTStates()
    {
        bool theReturnBool = false;

        if (PlayerPrefs.HasKey(SYSTEMSETTYPE.LIEUTENANT.ToString()))
        {
            if (PlayerPrefs.GetInt(SYSTEMSETTYPE.LIEUTENANT.ToString()) == (int)Turn.on)
                theReturnBool = true;
            else if (PlayerPrefs.GetInt(SYSTEMSETTYPE.LIEUTENANT.ToString()) == (int)Turn.off)
                theReturnBool = false;
        }
        else
        {
            // A missing key is written as off, which also mutes any live voice source through
            // setVol.
            setLIEUTENANTStates(false);
            theReturnBool = false;
        }

        return theReturnBool;
    }

    static public void setLIEUTENANTStates(bool turn)
    {
        PlayerPrefs.SetInt(SYSTEMSETTYPE.LIEUTENANT.ToString(), turn ? (int)Turn.on : (int)Turn.off);
        SoundManage.setVol(DownLoadManage.SoundType.VOICE, turn ? 1.0f : 0);
    }

    static public void setLIEUTENANTValue(float v)
    {
        PlayerPrefs.SetFloat(SYSTEMSETTYPE.LIUETANANTVALUE.ToString(), v);
        SoundManage.setVol(DownLoadManage.SoundType.VOICE, v);
    }

    static public float getLIEUTENANTValue()
    {
        if (PlayerPrefs.HasKey(SYSTEMSETTYPE.LIUETANANTVALUE.ToString()))
        {
            return PlayerPrefs.GetFloat(SYSTEMSETTYPE.LIUETANANTVALUE.ToString());
        }
        // Voice defaults to full volume, although the on/off flag above defaults to off.
        return 1.0f;
    }
    #endregion
    #region TownBuild
    static public bool getTownBuildBgStates()
    {
        if (PlayerPrefs.HasKey(SYSTEMSETTYPE.TOWNBUILDBG.ToString()))
        {
            if (PlayerPrefs.GetInt(SYSTEMSETTYPE.TOWNBUILDBG.ToString()) == (int)Turn.on)
                return true;
            else if (PlayerPrefs.GetInt(SYSTEMSETTYPE.TOWNBUILDBG.ToString()) == (int)Turn.off)
                return false;
        }
        return true;
    }

    static public void setTownBuildBgStates(bool turn)
    {
        PlayerPrefs.SetInt(SYSTEMSETTYPE.TOWNBUILDBG.ToString(), turn ? (int)Turn.on : (int)Turn.off);
    }

    static public TurnLv getTownBuildLvStates()
    {
        // GetInt returns 0 for a missing key, so an unset value reads as TurnLv.off.
        return (TurnLv)PlayerPrefs.GetInt(SYSTEMSETTYPE.TOWNBUILDLV.ToString());
    }

    static public void setTownBuildLvStates(TurnLv turn)
    {
        PlayerPrefs.SetInt(SYSTEMSETTYPE.TOWNBUILDLV.ToString(), (int)turn);
    }
    #endregion
    #region StoreTwenty
    static public bool getStoreTwentyStates()
    {
        if (PlayerPrefs.HasKey(SYSTEMSETTYPE.STORETWENTY.ToString()))
        {
            if (PlayerPrefs.GetInt(SYSTEMSETTYPE.STORETWENTY.ToString()) == (int)Turn.on)
                return true;
        }
        // Unlike the other flags, this one defaults to off.
        return false;
    }

    static public void setStoreTwentyStates(bool turn)
    {
        PlayerPrefs.SetInt(SYSTEMSETTYPE.STORETWENTY.ToString(), turn ? (int)Turn.on : (int)Turn.off);
    }
    #endregion

    static public long getMercenaryDetailOpenUITime()
    {
        long theReturn = 0;
        if (PlayerPrefs.HasKey(SYSTEMSETTYPE.SHOWNEWHERO.ToString()))
        {
            // Stored as a string because PlayerPrefs has no 64-bit integer type; 0 means nothing
            // was saved.
            theReturn = System.Convert.ToInt64(PlayerPrefs.GetString(SYSTEMSETTYPE.SHOWNEWHERO.ToString()));
        }
        return theReturn;
    }

    static public void setMercenaryDetailOpenUITime(long lVal)
    {
        PlayerPrefs.SetString(SYSTEMSETTYPE.SHOWNEWHERO.ToString(), lVal.ToString());
    }
}
