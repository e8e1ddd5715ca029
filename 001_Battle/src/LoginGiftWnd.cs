/*
 * Runs the daily login bonus window. tryStart stores a callback target and method, registers the
 * button listeners and requests the player's login record. The response is copied into the shared
 * GameRecordParams. GetAllLoginGift then fills up to nine day buttons and marks the days already
 * received. GetLoginGift picks the current day's gift, shows it and writes the talk text; if the
 * gift has not been accepted, it posts the claim request at once. GetSuccess applies the returned
 * items and plays the mark animation. Clicking a day previews it and shows the receive button only
 * for the next claimable day. When the window is destroyed, the stored method is sent to the
 * target.
 */
using UnityEngine;
using ObleFen.Utilities.Common;
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Post;
using ObleFen.GameManager.Item;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.LoginGift;

[AddComponentMenu("")]
public class LoginGiftWnd : MonoBehaviour
{
    /// <summary>
    /// Also shown as the background text when string 14001 is not found.
    /// </summary>
    public const string TARGETFLODER = "LoginGift";
    //オフを0 再ログインオンを1 ログインボーナのログインオンを2にしている
    public enum LOGINGIFTSTATE : int
    {
        NOTACCEPTGIFT_FIRST_LOGINGIFT = 0,
        NOTACCEPTGIFT_EACHDAY_RESET = 1,
        HAD_ACCEPTED_LOGINGIFT = 2,
    }

    public UILabel DailyGiftTitle;
    public UIEventListener ExitBtn;
    
    public UILabel CurrentLoginCount;
    public UISprite CurrentGiftIcon;
    public UILabel CurrentGiftName;
    public UILabel LoginBGLabel;
    public UILabel m_TalkLabel;
    public UIEventListener ReceiveBtn;

    /// <summary>
    /// Index i holds day i + 1. SetListener reads indices 0 to 8, so the array needs at least nine
    /// entries, each with a UIEventListener.
    /// </summary>
    public LoginGiftItemBtn[] m_ItemList;
    
    //上に出てくるボックス
    // >>アニメーション実行中のボックスは外部で動かないように
    //ボタンを処理中にボタンを押したらとごっちゃになるから
    private bool m_ButtonLock = false ;
    //背景には「ログインしたからあげるよ」というもの
    SQLString._STRINGDATA_ m_BGcontext;

    /// <summary>
    /// Both IDs are 1-based day numbers into SQLLoginGift. The next ID wraps from 9 back to 1.
    /// </summary>
    private uint m_CurrentLoginGiftDataID;
    private uint m_NextLoginGiftDataID;

    //callback
    [HideInInspector]
    public GameObject m_Target = null;
    [HideInInspector]
    public string m_TargetMethod = string.Empty;

    private void SetListener ()
    {
        this.ExitBtn.onClick = this.onExitButtonClick;
        // The count is fixed at nine, no matter how many days GetAllLoginGift fills.
        for (int targetIndex = 0; targetIndex < 9; targetIndex++)
        {
            // リスナーの登録
            m_ItemList[targetIndex].gameObject.GetComponent<UIEventListener>().onClick = this.OnButtonClick;
        }
    }

    private void onExitButtonClick(GameObject receivedActive)
    {
        // 連打防止
        if (this.m_ButtonLock == true)
        {
            return;
        }
        this.m_ButtonLock = true;

        // The close coroutine runs on this object, and closing the window leads to OnDestroy and
        // the callback.
        StartCoroutine(DownLoadManage.CloseUISoundEffect(this.gameObject, null));
    }

    //デイリー
    private void ReceiveGift(GameObject receivedActive)
    {
        // The exit button stays hidden while the claim is in flight; only GetSuccess shows it
        // again, and only after item data has been applied.
        Unity3DTools.SetGameObjectActive(this.ExitBtn, false);
        //itemType
        System.Collections.Generic.Dictionary<string, string> param = ClientParams.pushSID();
        param.Add("getitemtype", 3.ToString());
        param.Add("parameter" , "0");
        // The request is built on the session parameters from pushSID and stamped by pushNewTime;
        // the response goes to GetSuccess.
        RequestFlowManager.postRequest ("getitem_.php", PostsSetParams.pushNewTime(param), this.GetSuccess);
    }

    private void GetSuccess(BaseParams receivedParams)
    {
        //title外したので感想受け取るシーンが更新されないから手動
        AllItemsParams itemData = GData.Instance.GetParam<AllItemsParams>();
        Newtonsoft.Json.Linq.JToken itemDataToken = null;
        // Goes on only when the response holds the item list and an AllItemsParams is already
        // cached; the cached items are then replaced in place.
        if (true == receivedParams.tryGetValue(AllItemsParams.PARAMETER_NAMES[(int)AllItemsParams.PARAMETERS.dataitem], out itemDataToken)
            && null != itemData)
        {
            AllItemsParams now_Itemdata = new AllItemsParams(itemDataToken);
            itemData.Replace(now_Itemdata);
        }
        else
        {
            return;
        }

        //演出を行う 
        GameRecordParams gameData = GData.Instance.GetParam<GameRecordParams>();
        // Marks today's gift as claimed (HAD_ACCEPTED_LOGINGIFT), so a later OnButtonClick will
        // not show the receive button.
        gameData.isGetGift = 2;
        // At this count, special gift 1 is announced, every received mark is cleared and the slot
        // at LOGIN_MODE.ONE is animated, which restarts the visual cycle.
        if (gameData.KeepLogin == (uint)LoginGiftParams.LOGIN_MODE.SEVEN + 1)
        {
            //９以上を行ったとき　回数をリセット
            SQLLoginSpecialGift._LOGINSPECILGIFTDATA_ SpecialGiftData = SQLLoginSpecialGift._LOGINSPECILGIFTDATA_.GetData(1);

            if (SpecialGiftData != null)
            {
                SQLString._STRINGDATA_ data = SQLString._STRINGDATA_.GetData(14009);
                // If string 14009 is missing, a fixed " Bonus : " prefix is used; otherwise the
                // string is formatted with the login count and the item name.
                string statusMessage = (data == null) ? " Bonus : " + SpecialGiftData.itemData.pName : string.Format(data.pString, gameData.KeepLogin.ToString(), SpecialGiftData.itemData.pName);
                Message.StatusMessage(this, statusMessage, this.ExitReceivedBonus);
            }

            foreach (LoginGiftItemBtn button in m_ItemList)
            {
                button.m_GetIcon.gameObject.SetActive(false);
            }
            m_ItemList[(uint)LoginGiftParams.LOGIN_MODE.ONE].StartMarkAnim();
        }
        else if (!gameData.isFirstLoginGift)
        {
            //受け取ったやつのm_CurrentLoginGichi < gameData.KeepLoginしたやつがアニメーションを行う
            //演出を見れなかったら_KeepLoginが教えてくれる
            m_ItemList[gameData.KeepLogin].StartMarkAnim();
        }
        else
        {
            // On a first-login claim, the slot at LOGIN_MODE.SIX is animated.
            m_ItemList[(uint)LoginGiftParams.LOGIN_MODE.SIX].StartMarkAnim();
        }
        Unity3DTools.SetGameObjectActive(this.ExitBtn, true);
    }

    private void ExitReceivedBonus()
    {
    }

    private void OnDestroy()
    {
        // 閉じる直前に
        // Closeよりも呼ばれることが保証されているらしい
        if (null != this.m_Target && false == string.IsNullOrEmpty(this.m_TargetMethod))
        {
            // DontRequireReceiver means a target without that method is ignored and raises no
            // error.
            this.m_Target.SendMessage(this.m_TargetMethod, SendMessageOptions.DontRequireReceiver);
        }
    }

    // サーバーから値を受けとって　ログインボーナスの上のボタンにかかれているログインをきめる
    // GetAllGiftload で決まった値を更新していく <=しょぼすぎ
    private void GetLoginGift()
    {
        GameRecordParams gameData = GData.Instance.GetParam<GameRecordParams>();

        // States 0 and 1 both lead to a claim later in this method; state 2 only displays today's
        // gift.
        if (gameData.isGetGift == (uint)LOGINGIFTSTATE.NOTACCEPTGIFT_FIRST_LOGINGIFT
            || gameData.isGetGift == (uint)LOGINGIFTSTATE.NOTACCEPTGIFT_EACHDAY_RESET)  //1日1回
        {
            // Checks that the next day still fits in the nine slots; e.g. KeepLogin 9 gives 10, so
            // the cycle wraps to day 1.
            if (gameData.KeepLogin + 1 <= 9)
            {
                // A first-login claim always starts at day 1, whatever KeepLogin holds.
                if (gameData.isGetGift == (uint)LOGINGIFTSTATE.NOTACCEPTGIFT_FIRST_LOGINGIFT)
                {
                    // 投下用
                    if (m_ItemList[0] == null) return;
                    // アイコンデータの読み込み
                    SetIconDetail(1);
                    //投下用アイコンを有効
                    m_ItemList[0].m_PushIcon.gameObject.SetActive(true);

                    //これから受け取るボーナスを記録
                    m_CurrentLoginGiftDataID = 1;
                }
                else
                {
                    // The next day is KeepLogin + 1, which sits at index KeepLogin; e.g. KeepLogin
                    // 3 shows day 4 at index 3.
                    if (m_ItemList[gameData.KeepLogin] == null) return;
                    //次次におくるボーナス
                    SetIconDetail(gameData.KeepLogin + 1);
                    m_ItemList[gameData.KeepLogin].m_PushIcon.gameObject.SetActive(true);

                    m_CurrentLoginGiftDataID = gameData.KeepLogin + 1;
                }
            }
            else
            {
                //モード変更
                if (m_ItemList[0] == null) return;
                //次次におくるボーナス
                SetIconDetail(1);
                m_ItemList[0].m_PushIcon.gameObject.SetActive(true);

                m_CurrentLoginGiftDataID = 1;
            }
        }
        else
        {
            // Already claimed: today's gift is day KeepLogin at index KeepLogin - 1; e.g.
            // KeepLogin 4 marks index 3.
            if (m_ItemList[gameData.KeepLogin - 1] == null) return;
            SetIconDetail(gameData.KeepLogin);
            m_ItemList[gameData.KeepLogin - 1].m_PushIcon.gameObject.SetActive(true);

            m_CurrentLoginGiftDataID = gameData.KeepLogin;
        }
        //コンティニューしているボーナスと次のボーナスを記録
        SQLLoginGift._LOGINGIFTDATA_ C_LoginGiftData = SQLLoginGift._LOGINGIFTDATA_.GetData(m_CurrentLoginGiftDataID);

        // e.g. current 4 gives next 5, and current 9 wraps to 1.
        m_NextLoginGiftDataID = (m_CurrentLoginGiftDataID + 1 > 9) ? 1 : m_CurrentLoginGiftDataID + 1;
        SQLLoginGift._LOGINGIFTDATA_ N_LoginGiftData = SQLLoginGift._LOGINGIFTDATA_.GetData(m_NextLoginGiftDataID);

        // String 3416 is used as a format, with the current item name as {0} and the next item
        // name as {1}.
        m_TalkLabel.text = string.Format(SQLString._STRINGDATA_.GetString(3416), C_LoginGiftData.itemData.pName, N_LoginGiftData.itemData.pName);

        // The claim is posted automatically; the receive button is not needed for today's gift.
        if (gameData.isGetGift != (uint)LOGINGIFTSTATE.HAD_ACCEPTED_LOGINGIFT)
        {
            //日別のボーナスがあったのならば
            ReceiveGift(null);
        }
    }

    //DRの画面起動の大本　このシーンをロードして始める
    //___________________________________________________
    // コールバック登録も　受け取りにコールバックを提供して
    // 受け取ったら戻るように処理付け
    public void tryStart (GameObject messageTarget, string messageTargetMethod)
    {
        // Stored before any request, so OnDestroy can notify the caller even if the window closes
        // early.
        this.m_Target = messageTarget;
        this.m_TargetMethod = messageTargetMethod;

        this.SetListener();

        RequestFlowManager.postRequest("getlogingiftrecord_.php", ClientParams.pushSID(), this.OnReceivedLoginGiftData);
    }

    private void OnReceivedLoginGiftData(BaseParams receivedParams)
    {
        LoginGiftParams checkLoginGiftData = new LoginGiftParams(receivedParams.jsonObject);
        GameRecordParams gameData = GData.Instance.GetParam<GameRecordParams>();

        // These values must be in GameRecordParams before the two calls below, because both read
        // them from there.
        gameData.KeepLogin = checkLoginGiftData.KeepLoginCount;
        gameData.isGetGift = checkLoginGiftData.IsGetLoginGift;
        //初回ログインボーナスを取得したか、再接続ログインボーナスを取得したか
        gameData.isFirstLoginGift = checkLoginGiftData.IsFirstLogin;
        //1日1回のログインボーナスを取得できるか
        gameData.DailyLoginGiftRange = checkLoginGiftData.LoginRange;

        GetAllLoginGift();
        GetLoginGift();
    }

    private void GetAllLoginGift()
    {
        Unity3DTools.SetGameObjectActive(this.ReceiveBtn, false);

        GameRecordParams gameData = GData.Instance.GetParam<GameRecordParams>();
        // A range of 0 fills all nine slots; any other value fills that many.
        uint num = (gameData.DailyLoginGiftRange == 0) ? 9 : gameData.DailyLoginGiftRange;
        // Clears both the selection and the received marks before marking days again from
        // KeepLogin.
        ResetAllBtnInitialize(true);

        for (uint targetNum = 0; targetNum < num; targetNum++)
        {
            // Gift data IDs are 1-based, so slot targetNum shows day targetNum + 1.
            SQLLoginGift._LOGINGIFTDATA_ LoginGiftData = SQLLoginGift._LOGINGIFTDATA_.GetData(targetNum+1);
            if (LoginGiftData != null && m_ItemList[targetNum] != null)
            {
                m_ItemList[targetNum].SetDailyItemData(LoginGiftData.itemData, targetNum + 1);

                //１に戻る前に受け取った分を指定する
                if (targetNum < gameData.KeepLogin)
                {
                    m_ItemList[targetNum].m_GetIcon.gameObject.SetActive(true);
                }
            }
        }

        //まだ受け取っていないときはこんにちは
        //受け取ったあとも翌日に戻るまでこんにちは
        m_BGcontext = SQLString._STRINGDATA_.GetData(14001);
        LoginBGLabel.text = (m_BGcontext == null) ? TARGETFLODER : m_BGcontext.pString;
    }

    private void OnButtonClick (GameObject receivedActive)
    {
        // 連打防止
        if (this.m_ButtonLock == true)
        {
            return;
        }
        this.m_ButtonLock = true;

        GameRecordParams gameData = GData.Instance.GetParam<GameRecordParams>();

        // Only the selection marks are cleared here; the received marks stay.
        ResetAllBtnInitialize(false);

        LoginGiftItemBtn button = receivedActive.GetComponent<LoginGiftItemBtn>();

        if (button != null && button.itemData != null)
        {
            Unity3DTools.SetGameObjectActive(button.m_PushIcon, true);
            if (button != null)
            {
                //送ってきた値を代入して表示
                SetIconDetail(button.m_Index);
            }

            // Once today's gift is claimed, no day can be received from this window.
            if (gameData.isGetGift == (uint)LOGINGIFTSTATE.HAD_ACCEPTED_LOGINGIFT)
            {
                Unity3DTools.SetGameObjectActive(this.ReceiveBtn, false);
            }
            else
            {
                // Otherwise, only the next day can be received; e.g. KeepLogin 2 enables the
                // button on the slot whose index is 3.
                Unity3DTools.SetGameObjectActive(this.ReceiveBtn, gameData.KeepLogin + 1 == button.m_Index);
            }
        }
        // Released at the end, so a click that is still being handled cannot be interleaved with
        // another one.
        this.m_ButtonLock = false;
    }

    private void ResetAllBtnInitialize(bool resetGet)
    {
        foreach (LoginGiftItemBtn button in m_ItemList)
        {
            Unity3DTools.SetGameObjectActive(button.m_PushIcon, false);
            if (resetGet)
            {
                Unity3DTools.SetGameObjectActive(button.m_GetIcon, false);
            }
        }
    }

    /// <summary>
    /// keep_login is a 1-based day number. The count text uses string 14002 as its format. The icon
    /// is loaded asynchronously, so the name and count appear before the icon does.
    /// </summary>
    private void SetIconDetail(uint keep_login)
    {
        SQLLoginGift._LOGINGIFTDATA_ CurrentLoginGiftData = SQLLoginGift._LOGINGIFTDATA_.GetData(keep_login);

        CurrentLoginCount.text = string.Format(SQLString._STRINGDATA_.GetData(14002).pString, keep_login.ToString());
        CurrentGiftName.text = CurrentLoginGiftData.itemData.pName;

        DownLoadManage.LoadUnit(this, DownLoadManage.ResourceType.ABD, "Item", CurrentLoginGiftData.itemData.pAtlasName, "icon",
        delegate (GameObject CurrentIconAtlas)
        {
            // The item's pColor value is used as the sprite name inside the loaded atlas.
            this.CurrentGiftIcon.atlas = CurrentIconAtlas.GetComponent<UIAtlas>();
            CurrentGiftIcon.spriteName = CurrentLoginGiftData.itemData.pColor;
        });
    }
}
