using System;

namespace ObleFen.GameData.SQLEvent
{
    /// <summary>
    /// Flag set. Bits 0 to 11 are individual steps, bits 24 to 27 are phases, and bits 12 to 23 are
    /// unused, so new steps fit there without touching the phases.
    /// </summary>
    [FlagsAttribute]
    public enum EventsFlows
    { 
        /// <summary>
        /// Initialization combines Finish, DisableUICameraCheck, SetControllActive and
        /// EnableSelectUICameraCheck: 33554432 + 4 + 16 + 32 = 33554484.
        /// </summary>
        None = 0,
        #region -

        /// <summary>
        /// 關閉鏡頭
        /// </summary>
        DisableCameraObject = 1 << 0,
        /// <summary>
        /// 開啟鏡頭
        /// </summary>
        EnableCameraObject = 1 << 1,
	    /// <summary>
        /// 關閉本無視鏡頭背景陰影
	    /// </summary>
	    DisableUICameraCheck = 1 << 2,
	    /// <summary>
        /// 開啟本無視鏡頭背景陰影
	    /// </summary>
	    EnableUICameraCheck = 1 << 3,
        /// <summary>
        /// 開啟
        /// </summary>
        SetControllActive = 1 << 4,
	    /// <summary>
        /// 開啟本無視鏡頭背景陰影
	    /// </summary>
	    EnableSelectUICameraCheck = 1 << 5,
	    /// <summary>
        /// 隨機碰撞
	    /// </summary>
	    RandomTouch = 1 << 6,
	    /// <summary>
        /// 任選碰撞
	    /// </summary>
	    TatgetTouch = 1 << 7,
        /// <summary>
        /// 設定物件可見
        /// </summary>
        SetObjectActive = 1 << 8,
	    /// <summary>
        /// 等待開啟
	    /// </summary>
	    WaitForOpen = 1 << 9,
        /// <summary>
        /// 標記物件
        /// </summary>
        MarkObjects = 1 << 10,
	    /// <summary>
        /// 特有處理
	    /// </summary>
        SPActive = 1 << 11,

        #endregion
        #region *

        /// <summary>
        /// 準備
        /// </summary>
        Ready = 1 << 24,
	    /// <summary>
	    /// 結束
	    /// </summary>
	    Finish = 1 << 25,
	    /// <summary>
        /// 銷毀
	    /// </summary>
	    Destroy = 1 << 26,
        /// <summary>
        /// 更新
        /// </summary>
        Actives = 1 << 27,

        #endregion
        #region Part *

        /// <summary>
        /// 初始
        /// </summary>
        Initialization = Finish | DisableUICameraCheck | SetControllActive | EnableSelectUICameraCheck,

        #endregion
        #region Other names

        /// <summary>
        /// 副官對話 (the step a lieutenant talk window ends), in the unused bits
        /// </summary>
        Event_Flows_LieutenantTalk = 1 << 12,

        // Names the event manager and its steps use for the flags above.
        NONE = None, Null = None,
        CAMERA_IN_INVALID = DisableUICameraCheck, CAMERA_IN_VALID = EnableUICameraCheck,
        CAMERA_OUT_INVALID = DisableCameraObject, CAMERA_OUT_VALID = EnableCameraObject,
        CONTROLL_ACTIVE = SetControllActive, MainControllType = SetControllActive,
        CONTROLDO_CONTROLLDONE = SetControllActive, CAMERA_SELECT = EnableSelectUICameraCheck,
        RANDOMTOUCH = RandomTouch, TATGETTOUCH = TatgetTouch, WAITFOROPEN = WaitForOpen, ERROR = WaitForOpen,
        OBJECTACTIVECHANGE = SetObjectActive, MARKOBJECTSACTIVE = MarkObjects, SPCHANGE = SPActive,
        PlayTargetTouch = SPActive, EVENTSTATE = Ready, RUNNING = Actives, RECOVERCONTROLL = Finish,
        SELFDESTROY = Destroy,

        #endregion
    }
}
