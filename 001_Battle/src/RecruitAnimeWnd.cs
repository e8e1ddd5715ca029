/*
 * Plays the reveal animation after a recruit draw of one, ten or eleven mercenaries, then replaces
 * itself with the RecruitedBox screen. The caller first passes the draw results to
 * SetRecruitBoxData, which keeps them for the hand-off and flattens them into m_MercenariesDatas.
 * It then calls SetDataInformation, where the result count picks the mode and starts asynchronous
 * loads of the card and reel prefabs. Update and LateUpdate wait until every card reports loaded,
 * then play an opening sound and remove the interlude object. A press on the touch button starts
 * the matching reveal coroutine, and the multi-draw coroutines end in OnExitClick, which destroys
 * this window and opens RecruitedBox with the stored lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ObleFen.GameData;
using static ObleFen.GameManager.GLoader;
using ObleFen.Utilities.Common;
using Newtonsoft.Json;
using UnityEngine;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.Post;

/* * 리쿠르트 버튼(오브젝트) 
 * 리쿠르트 되어나오는 설명 설명화면 
 * 시간 내 : 한개 - 한개 벌어짐 / 클릭
 * 시간 내 : 10개 - 10개 벌어짐 / 클릭 
 * 시간 내 : 바뀌는 시점 : 스프링 타일,TweenPosition 클래스 
 **/
public class RecruitAnimeWnd : MonoBehaviour
{
    /// <summary>
    /// Folder passed to DownLoadManage.LoadUI when loading the RecruitReel prefab, both for the
    /// touch reel and for the per-result reels.
    /// </summary>
    public const string m_FolderName = "RecruitAnime";

    /* * UI 경로 주소 
     **/
    public const string m_AnimeSource = "BarAnime";
    /// <summary>
    /// Combined with m_AnimeSource to form the cache key for the first atlas in SetDataInformation,
    /// e.g. "BarAnime,BarAnime01,BarAnime01". That atlas supplies the background, the magic circle
    /// and its frame animation.
    /// </summary>
    public const string m_AtlasAnime01 = "BarAnime01";
    /// <summary>
    /// Second atlas, looked up the same way. It supplies the touch button picture and the rank
    /// banner sprites, and it is handed to every RecruitReel.
    /// </summary>
    public const string m_AtlasAnime02 = "BarAnime02";
    /// <summary>
    /// Mode chosen in SetDataInformation from the result count: one for 1, ten for 10, tenAdd for
    /// 11. Any other count leaves it unchanged, so on a fresh window it stays none and no animation
    /// starts.
    /// </summary>
    private enum RECRUITTYPE { one, ten, tenAdd, none };
    /* * 턴수가 증가할수록 작아짐, 위치 변경
     **/
    private List<Vector3> m_ReelPositionList = new List<Vector3>();
    /// <summary>
    /// Scale for each slot, indexed like m_ReelPositionList. Both lists must stay the same length
    /// because the coroutines read them with one shared index.
    /// </summary>
    private List<Vector3> m_ReelScaleList = new List<Vector3>();
    /// <summary>
    /// Cards in result order. CheckLoad reads their LoadFinish flags, and the coroutines index this
    /// list with the same i as m_MercenariesDatas.
    /// </summary>
    private List<MercenaryCardSimple> m_CardSimpleList = new List<MercenaryCardSimple>();
    /// <summary>
    /// Flattened results that drive everything here. The count picks the mode and the order is the
    /// card order; SetRecruitBoxData builds it.
    /// </summary>
    private List<SQLMercenary._MERCENARYDATA_> m_MercenariesDatas = new List<SQLMercenary._MERCENARYDATA_>();
    /// <summary>
    /// One small reel per result in the ten and eleven modes. The LoadMercenaryReel callbacks fill
    /// it in the order they finish, and the coroutines index it alongside the cards.
    /// </summary>
    private List<RecruitReel> m_MercenaryReelList = new List<RecruitReel>();
    public UISprite m_MagicPic;

    /* * 배경 이미지
     **/
    public UISprite m_BG;

    /* * 버튼이 활성화 될 때 보여줄 텍스쳐
     **/
    public UISprite m_TouchBtnPic;
    public UISprite m_MagicAnimePic;
    public UISpriteAnimation m_MagicAnime;

    /// <summary>
    /// Rank sprite and background of the banner; SetBannerImage sets both from a rarity.
    /// </summary>
    public UISprite m_BannerRank;
    public UISprite m_BannerBackground;

    /* * 배너 오브젝트
     **/
    public GameObject m_Banner;
    /// <summary>
    /// Optional exit button; Start wires it to OnExitClick only when it is assigned.
    /// </summary>
    public GameObject m_Exit;

    /* 1개 뽑기
     * * 루트 리빌 오브젝트
     **/
    public GameObject m_RecruitOne;

    /* * 루트 리빌 용병
     **/
    public GameObject m_RecruitOne_Mercenary;

    /* * 탭에서 설정한 화폐가 무엇인지 받는다.
     **/
    private CurrencyType m_CurrentType;

    /// <summary>
    /// Hidden in SetDataInformation and shown again only once the touch reel has loaded, so it
    /// cannot be pressed before m_TouchReel is set.
    /// </summary>
    public GameObject m_TouchButton;
    /// <summary>
    /// The large reel the player taps to start. In tenAdd mode it also carries the eleventh result
    /// and is revealed last.
    /// </summary>
    private RecruitReel m_TouchReel;

    /* 10개 뽑기 
     * * 루트 리빌 오브젝트
     **/
    public GameObject m_RecruitTenReel;
    /// <summary>
    /// Parent of the multi-draw cards. OnSimpleCardTenLoadFinish moves it next to the loaded
    /// prefab, which is why OnExitClick destroys it separately from this window.
    /// </summary>
    public GameObject m_RecruitTenMercenary;
    private RECRUITTYPE m_RecruitType = RECRUITTYPE.none;

    /// <summary>
    /// Two-stage flag pair. A card load callback sets bNeedUpdate; Update clears it once CheckLoad
    /// passes and sets bNeedLateUpdate; LateUpdate acts once and clears that.
    /// </summary>
    private bool bNeedLateUpdate;
    private bool bNeedUpdate;

    /* * 배너 아틀라스
    **/
    private UIAtlas m_BarAnimeAtlas01;
    private UIAtlas m_BarAnimeAtlas02;
    /// <summary>
    /// Raw draw results, kept unchanged for OnExitClick, which passes them to
    /// RecruitedBox.startBoxProcess.
    /// </summary>
    private List<PostUnit> m_RecruitBoxPostList = new List<PostUnit>();
    private List<PostUnit> m_RecruitBoxSPPostList = new List<PostUnit>();
    private List<MercenaryUnit> m_RecruitBoxNewMercenaries = new List<MercenaryUnit>();
    private List<MercenaryUnit> m_RecruitBoxNerSPMercenaries = new List<MercenaryUnit>();
    private CurrencyType m_RecruitBoxCurrencyType;
    private RecruitSellType m_RecruitBoxSellType;

    /* * 미리 값을 셋팅 해 둔다.
     **/
    public void SetRecruitBoxData(List<MercenaryUnit> mercenaries, List<PostUnit> posts, List<MercenaryUnit> mercenariesSP, List<PostUnit> postsSP, CurrencyType recordRecruitType, RecruitSellType recordButtonActive)
    {
        // Every list is cleared first, so a second call replaces the data rather than appending to
        // it. m_MercenariesDatas is filled in this order: new mercenaries, then posts, then
        // special mercenaries, then special posts.
        m_RecruitBoxNewMercenaries.Clear();
        m_RecruitBoxNerSPMercenaries.Clear();
        m_RecruitBoxPostList.Clear();
        m_RecruitBoxSPPostList.Clear();
        m_MercenariesDatas.Clear();
        foreach (var mercenary in mercenaries)
        {
            m_RecruitBoxNewMercenaries.Add(mercenary);
            m_MercenariesDatas.Add(mercenary.mercenaryData);
        }
        foreach (var post in posts)
        {
            m_RecruitBoxPostList.Add(post);
            // Post numbers are looked up as mercenary data. A post with no match stays in the post
            // list for the hand-off but adds no card. For example, three new mercenaries plus
            // seven posts with one unknown number give a count of 9, and SetDataInformation then
            // picks no mode.
            SQLMercenary._MERCENARYDATA_ temp = SQLMercenary._MERCENARYDATA_.GetData(post.uPostNumber);
            if (temp == null)
            {
            }
            else
            {
                m_MercenariesDatas.Add(temp);
            }
        }
        foreach (var mercenary in mercenariesSP)
        {
            m_RecruitBoxNerSPMercenaries.Add(mercenary);
            m_MercenariesDatas.Add(mercenary.mercenaryData);
        }
        foreach (var post in postsSP)
        {
            m_RecruitBoxSPPostList.Add(post);
            SQLMercenary._MERCENARYDATA_ temp = SQLMercenary._MERCENARYDATA_.GetData(post.uPostNumber);
            if (temp == null)
            {
            }
            else
            {
                m_MercenariesDatas.Add(temp);
            }
        }
        // Currency and sell type are only stored here; they are forwarded to RecruitedBox on exit.
        m_RecruitBoxCurrencyType = recordRecruitType;
        m_RecruitBoxSellType = recordButtonActive;
    }
    /// <summary>
    /// Builds the eleven reel slots as matched position and scale pairs. Slot 0 is at the front,
    /// (0,-220). Slots 1 to 9 go up the left to the top at (0,45) and down the right, with scale
    /// shrinking from 0.4 to 0.3 at the top and growing back. Their z runs from -8 to -2 on the
    /// left and -9 to -12 on the right. Slot 10, at (0,-70), is used only for the eleventh reel in
    /// tenAdd mode.
    /// </summary>
    void Awake()
    {
        //Position Set
        m_ReelPositionList.Add(new Vector3(0, -220, -8));
        m_ReelScaleList.Add(new Vector3(0.4f, 0.4f, 1));

        m_ReelPositionList.Add(new Vector3(-150, -200, -6));
        m_ReelScaleList.Add(new Vector3(0.38f, 0.38f, 1));

        m_ReelPositionList.Add(new Vector3(-270, -150, -5));
        m_ReelScaleList.Add(new Vector3(0.36f, 0.36f, 1));

        m_ReelPositionList.Add(new Vector3(-250, -35, -4));
        m_ReelScaleList.Add(new Vector3(0.34f, 0.34f, 1));

        m_ReelPositionList.Add(new Vector3(-140, 30, -3));
        m_ReelScaleList.Add(new Vector3(0.32f, 0.32f, 1));

        m_ReelPositionList.Add(new Vector3(0, 45, -2));
        m_ReelScaleList.Add(new Vector3(0.3f, 0.3f, 1));

        m_ReelPositionList.Add(new Vector3(140, 30, -9));
        m_ReelScaleList.Add(new Vector3(0.32f, 0.32f, 1));

        m_ReelPositionList.Add(new Vector3(250, -35, -10));
        m_ReelScaleList.Add(new Vector3(0.34f, 0.34f, 1));

        m_ReelPositionList.Add(new Vector3(270, -150, -11));
        m_ReelScaleList.Add(new Vector3(0.36f, 0.36f, 1));

        m_ReelPositionList.Add(new Vector3(150, -200, -12));
        m_ReelScaleList.Add(new Vector3(0.38f, 0.38f, 1));

        m_ReelPositionList.Add(new Vector3(0, -70, -7));
        m_ReelScaleList.Add(new Vector3(0.36f, 0.36f, 1));
    }
    void Start()
    {
        if (m_Exit != null)
        {
            UIEventListener.Get(m_Exit).onClick = OnExitClick;
        }
    }
    /// <summary>
    /// Single-draw setup: picks the magic circle sprite for the currency, shows the banner for the
    /// only result, then loads its card.
    /// </summary>
    private void UpdateRecruitOne()
    {
        m_MagicPic.atlas = m_BarAnimeAtlas01;
        // Gold, Crystal, Goldex and GoldA share the gold circle, Reward gets silver and VipPoint
        // red. None and any other value keep whatever sprite is already set.
        switch (m_CurrentType)
        {
            case CurrencyType.Gold:
            case CurrencyType.Crystal:
            case CurrencyType.Goldex:
            case CurrencyType.GoldA:
                if (m_MagicPic != null)
                {
                    m_MagicPic.spriteName = "MagicGold";
                }
                break;
            case CurrencyType.Reward:
                if (m_MagicPic != null)
                {
                    m_MagicPic.spriteName = "MagicSilver";
                }
                break;
            case CurrencyType.VipPoint:
                if (m_MagicPic != null)
                {
                    m_MagicPic.spriteName = "MagicRed";
                }
                break;
            case CurrencyType.None:
            default:
                break;
        }
        // Index 0 exists because SetDataInformation reaches this method only when the count is 1.
        SetBannerImage(m_MercenariesDatas[0].rarity);
        m_CardSimpleList.Clear();
        LoadMercenayOne();
    }
    private void LoadMercenayOne()
    {
        // Returns on an empty result list. Otherwise the card prefab loads asynchronously and the
        // card is built in OnSimpleCardOneLoadFinish.
        if (m_MercenariesDatas.Count <= 0)
        {
            return;
        }
        DownLoadManage.LoadUI(this, TargetLayer.CACHE, "MercenaryPrefab", typeof(MercenaryCardSimple).Name, OnSimpleCardOneLoadFinish, null);
    }
    /// <summary>
    /// Clones one card from the loaded prefab and parents it under m_RecruitOne_Mercenary. A click
    /// on the card exits to RecruitedBox. The touch reel is then loaded for the same data.
    /// </summary>
    void OnSimpleCardOneLoadFinish(GameObject receivedActive)
    {
        GameObject clone = (GameObject)Instantiate(receivedActive);
        SQLMercenary._MERCENARYDATA_ data = m_MercenariesDatas[0];
        // A null entry tears down both the clone and the whole window, so no animation is shown.
        if (data == null)
        {
            Unity3DTools.DestroyGameObject(clone);
            Unity3DTools.DestroyGameObject(gameObject);
            return;
        }
        clone.name = SQLMercenary._MERCENARYDATA_.getCardFormatName(data, 1);
        Unity3DTools.SetGameObjectActive(clone, true);
        var script = clone.GetComponent<MercenaryCardSimple>();
        script.currentMercData = data;
        UIEventListener.Get(clone).onClick = OnExitClick;
        // The instance passed in serves only as a template and is destroyed once it has been
        // cloned.
        Unity3DTools.DestroyGameObject(receivedActive);
        script.CardUpdataRecruitAnime(m_RecruitOne_Mercenary.transform, new Vector3(0, 40, -20));
        m_CardSimpleList.Add(script);
        LoadTouchReel(data);
        // Lets Update start polling the card's LoadFinish flag.
        bNeedUpdate = true;
    }
    private void UpdateRecruitTen()
    {
        m_MagicPic.atlas = m_BarAnimeAtlas01;
        // With 10 results the touch reel carries no mercenary. With 11 it gets the extra result at
        // index 10, which EffectMercenaryTenAdd reveals last.
        if (m_MercenariesDatas.Count == 10)
        {
            LoadTouchReel(null);
        }
        else
        {
            LoadTouchReel(m_MercenariesDatas[10]);
        }
        switch (m_CurrentType)
        {
            case CurrencyType.Gold:
            case CurrencyType.Crystal:
            case CurrencyType.Goldex:
            case CurrencyType.GoldA:
                if (m_MagicPic != null)
                {
                    m_MagicPic.spriteName = "MagicGold";
                }
                break;
            case CurrencyType.Reward:
                if (m_MagicPic != null)
                {
                    m_MagicPic.spriteName = "MagicSilver";
                }
                break;
            case CurrencyType.VipPoint:
                if (m_MagicPic != null)
                {
                    m_MagicPic.spriteName = "MagicRed";
                }
                break;
            case CurrencyType.None:
            default:
                break;
        }
        // Cleared before the async load so that CheckLoad cannot see cards from an earlier run.
        m_CardSimpleList.Clear();
        LoadMercenaryTen();
    }
    private void LoadMercenaryTen()
    {
        if (m_MercenariesDatas.Count <= 0)
        {
            return;
        }
        DownLoadManage.LoadUI(this, TargetLayer.WEB, "MercenaryPrefab", typeof(MercenaryCardSimple).Name, OnSimpleCardTenLoadFinish, null);
    }
    void OnSimpleCardTenLoadFinish(GameObject receivedActive)
    {
        // i is the result index; the reel for result i is given the 1-based index i + 1.
        int i = 0;
        m_MercenaryReelList.Clear();
        // The card root joins the loaded prefab's parent and takes its layer, so the cards built
        // under it render on that layer.
        m_RecruitTenMercenary.transform.parent = receivedActive.transform.parent.transform;
        m_RecruitTenMercenary.transform.localPosition = Vector3.zero;
        m_RecruitTenMercenary.layer = receivedActive.layer;
        foreach (SQLMercenary._MERCENARYDATA_ temp in m_MercenariesDatas)
        {
            GameObject clone = (GameObject)Instantiate(receivedActive);
            SQLMercenary._MERCENARYDATA_ data = temp;
            clone.name = SQLMercenary._MERCENARYDATA_.getCardFormatName(data, 1);
            Unity3DTools.SetGameObjectActive(clone, true);
            var script = clone.GetComponent<MercenaryCardSimple>();
            script.currentMercData = data;
            UIEventListener.Get(clone).onClick = OnExitClick;
            // Each card gets its own x offset of 300 + i * 300: 300 for the first and 3000 for the
            // tenth. The reveal later resets the card to (0,40,-20) before showing it.
            script.CardUpdataRecruitAnime(m_RecruitTenMercenary.transform, new Vector3(300 + (i * 300), 40, -20));
            m_CardSimpleList.Add(script);
            // A small reel is loaded for each result as well. These loads are asynchronous and
            // fill m_MercenaryReelList in callback order.
            LoadMercenaryReel(data, i + 1);
            i++;
        }
        // Destroyed only after the loop, because every card is cloned from it.
        Unity3DTools.DestroyGameObject(receivedActive);
        bNeedUpdate = true;
    }
    /// <summary>
    /// Ten-draw reveal, started by OnTouchButtonClick. The touch reel lifts, flashes and shrinks
    /// away upward, and the ten reels fly into the slots one by one. Each reel is then pulled to
    /// the centre and flipped into its card with a rank banner, from the last result to the first.
    /// The window exits at the end.
    /// </summary>
    IEnumerator EffectMercenaryTen()
    {
        // Removes any SoundManage already on m_MagicPic, such as the opening sound from
        // LateUpdate. The wait below can then detect the new effect: it loops until the load
        // callback finds a fresh SoundManage there.
        SoundManage so = m_MagicPic.gameObject.GetComponent<SoundManage>();
        Unity3DTools.DestroyMonoBehaviour(so);
        SpringPosition.Begin(m_TouchReel.gameObject, new Vector3(0, 50, -11), 5);
        // Waits for the spring to carry the reel up to y = 50. The loop relies on the reel
        // starting below that, at y = -100 as placed by LoadTouchReel.
        while (m_TouchReel.transform.localPosition.y < 50)
        {
            yield return new WaitForEndOfFrame();
        }
        DownLoadManage.SoundEffect se = DownLoadManage.SoundEffect.SE_0028;
        SoundManage.LoadSE(se, m_MagicPic.gameObject, (x) =>
            {
                so = m_MagicPic.gameObject.GetComponent<SoundManage>();
            });
        while (so == null)
        {
            yield return new WaitForEndOfFrame();
        }
        // Shows two light frames from the reel's ReelLightName list, 0.1 s apart.
        m_TouchReel.m_ReelLight.spriteName = m_TouchReel.ReelLightName[1];
        m_TouchReel.m_ReelLight.MakePixelPerfect();
        yield return new WaitForSeconds(0.1f);
        m_TouchReel.m_ReelLight.spriteName = m_TouchReel.ReelLightName[2];
        m_TouchReel.m_ReelLight.MakePixelPerfect();
        yield return new WaitForSeconds(0.1f);
        // Moves the reel to y = 250 over half a second and shrinks it to 0.2, keeping z. The wait
        // below ends when the reel reaches 250.
        TweenPosition.Begin(m_TouchReel.gameObject, 0.5f, new Vector3(0, 250, m_TouchReel.transform.localPosition.z));
        TweenScale.Begin(m_TouchReel.gameObject, 0.5f, new Vector3(0.2f, 0.2f, 1.0f));
        while (m_TouchReel.transform.localPosition.y < 250)
        {
            yield return new WaitForEndOfFrame();
        }

        // When reel i arrives, every reel j so far moves to slot i - j. With i = 2, reel 0 goes to
        // slot 2, reel 1 to slot 1, and the new reel 2 to the front slot 0. Each j gets its own
        // sound, its own tweens and a one-frame pause, so the reels shift one per frame.
        for (int i = 0; i < m_MercenariesDatas.Count; i++)
        {
            Unity3DTools.SetGameObjectActive(m_MercenaryReelList[i].gameObject, true);
            Unity3DTools.SetGameObjectActive(m_MercenaryReelList[i].m_ReelPic, true);
            for (int j = 0; j <= i; j++)
            {
                se = DownLoadManage.SoundEffect.SE_0028;
                SoundManage.LoadSE(se, m_MercenaryReelList[j].gameObject);
                TweenScale.Begin(m_MercenaryReelList[j].gameObject, 0.1f, m_ReelScaleList[i - j]);
                TweenPosition.Begin(m_MercenaryReelList[j].gameObject, 0.1f, m_ReelPositionList[i - j]);
                yield return null;
            }
            // Waits until the newest reel reaches the front slot before the next one arrives. This
            // uses Vector3 equality, which Unity treats as approximate.
            while (m_MercenaryReelList[i].transform.localPosition != m_ReelPositionList[0])
            {
                yield return new WaitForEndOfFrame();
            }
            yield return null;
        }

        // Centre point for each reel before it turns into its card, and the final card scale.
        Vector3 reelPosition = new Vector3(0, 40, -13);
        Vector3 cardScale = new Vector3(1.2f, 1.2f, 1);
        // The touch reel is no longer needed in this mode, since all ten results come from the
        // slot reels.
        Unity3DTools.DestroyGameObject(m_TouchReel.gameObject);

        // Reveals from the last result down to the first. After the loop above the last reel sits
        // in front slot 0, so the front reel is revealed first.
        for (int i = m_MercenariesDatas.Count - 1; i >= 0; i--)
        {
            TweenScale.Begin(m_MercenaryReelList[i].gameObject, 0.1f, new Vector3(0.8f, 0.8f, 1));
            SpringPosition.Begin(m_MercenaryReelList[i].gameObject, reelPosition, 30);
            while (m_MercenaryReelList[i].transform.localPosition != reelPosition)
            {
                yield return new WaitForEndOfFrame();
            }
            // The reel is switched off and on at the centre before its flip.
            Unity3DTools.SetGameObjectActive(m_MercenaryReelList[i].gameObject, false);
            Unity3DTools.SetGameObjectActive(m_MercenaryReelList[i].gameObject, true);
            // The card starts at zero width and becomes active behind the reel. The reel then
            // narrows to zero width, so the pair reads as one card flip.
            m_CardSimpleList[i].transform.localScale = new Vector3(0, 1, 1);
            Unity3DTools.SetGameObjectActive(m_CardSimpleList[i].gameObject, true);
            se = DownLoadManage.SoundEffect.SE_0030;
            SoundManage.LoadSE(se, m_CardSimpleList[i].gameObject);
            TweenScale.Begin(m_MercenaryReelList[i].gameObject, 0.3f, new Vector3(0, 0.8f, 1));
            while (m_MercenaryReelList[i].transform.localScale.x > 0)
            {
                yield return new WaitForEndOfFrame();
            }
            Unity3DTools.DestroyGameObject(m_MercenaryReelList[i].gameObject);

            // The card moves from its offset to the centre and widens to 1.2; the wait on x < 1.2
            // ends when the tween reaches its target.
            m_CardSimpleList[i].transform.localPosition = new Vector3(0, 40, -20);
            TweenScale.Begin(m_CardSimpleList[i].gameObject, 0.1f, cardScale);
            while (m_CardSimpleList[i].transform.localScale.x < 1.2f)
            {
                yield return new WaitForEndOfFrame();
            }

            // The card's name, force mark label and portrait are each switched off and on again
            // now that the card is visible.
            Unity3DTools.SetGameObjectActive(m_CardSimpleList[i].Name.gameObject, false);
            Unity3DTools.SetGameObjectActive(m_CardSimpleList[i].Name.gameObject, true);

            Unity3DTools.SetGameObjectActive(m_CardSimpleList[i].ForceMarkLabel.gameObject, false);
            Unity3DTools.SetGameObjectActive(m_CardSimpleList[i].ForceMarkLabel.gameObject, true);

            Unity3DTools.SetGameObjectActive(m_CardSimpleList[i].Mercenary.gameObject, false);
            Unity3DTools.SetGameObjectActive(m_CardSimpleList[i].Mercenary.gameObject, true);

            // The banner slides in to x = 0, holds for two seconds, then slides out to -1000.
            // After the card narrows away it is put back at 1000, so each result's banner comes in
            // from the same side. The wait for x > 0 relies on the banner starting to the right.
            SetBannerImage(m_MercenariesDatas[i].rarity);
            TweenPosition.Begin(m_Banner, 0.1f, new Vector3(0, m_Banner.transform.localPosition.y, m_Banner.transform.localPosition.z));
            while (m_Banner.transform.localPosition.x > 0)
            {
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForSeconds(2);
            TweenPosition.Begin(m_Banner, 0.1f, new Vector3(-1000, m_Banner.transform.localPosition.y, m_Banner.transform.localPosition.z));
            while (m_Banner.transform.localPosition.x > -1000)
            {
                yield return new WaitForEndOfFrame();
            }
            TweenScale.Begin(m_CardSimpleList[i].gameObject, 0.1f, new Vector3(0, 1.2f, 1));
            while (m_CardSimpleList[i].transform.localScale.x > 0)
            {
                yield return new WaitForEndOfFrame();
            }
            m_Banner.transform.localPosition = new Vector3(1000, m_Banner.transform.localPosition.y, m_Banner.transform.localPosition.z);
            Unity3DTools.SetGameObjectActive(m_CardSimpleList[i].gameObject, false);
            Unity3DTools.DestroyGameObject(m_CardSimpleList[i].gameObject);
            yield return null;
        }
        // All cards are gone, so the window exits to RecruitedBox without waiting for a click.
        OnExitClick(null);
        yield break;
    }
    /// <summary>
    /// Eleven-result reveal. The opening matches EffectMercenaryTen, but the eleventh step sends
    /// the touch reel itself into slot 10. That touch reel is revealed last, as card 10, after the
    /// other ten.
    /// </summary>
    IEnumerator EffectMercenaryTenAdd()
    {
        SoundManage so = m_MagicPic.gameObject.GetComponent<SoundManage>();
        Unity3DTools.DestroyMonoBehaviour(so);
        SpringPosition.Begin(m_TouchReel.gameObject, new Vector3(0, 50, -11), 5);
        while (m_TouchReel.transform.localPosition.y < 50)
        {
            yield return new WaitForEndOfFrame();
        }
        DownLoadManage.SoundEffect se = DownLoadManage.SoundEffect.SE_0028;
        SoundManage.LoadSE(se, m_MagicPic.gameObject, (x) =>
        {
            so = m_MagicPic.gameObject.GetComponent<SoundManage>();
        });
        while (so == null)
        {
            yield return new WaitForEndOfFrame();
        }
        m_TouchReel.m_ReelLight.spriteName = m_TouchReel.ReelLightName[1];
        m_TouchReel.m_ReelLight.MakePixelPerfect();
        yield return new WaitForSeconds(0.1f);
        m_TouchReel.m_ReelLight.spriteName = m_TouchReel.ReelLightName[2];
        m_TouchReel.m_ReelLight.MakePixelPerfect();
        yield return new WaitForSeconds(0.1f);
        TweenPosition.Begin(m_TouchReel.gameObject, 0.5f, new Vector3(0, 250, m_TouchReel.transform.localPosition.z));
        TweenScale.Begin(m_TouchReel.gameObject, 0.5f, new Vector3(0.2f, 0.2f, 1.0f));
        while (m_TouchReel.transform.localPosition.y < 250)
        {
            yield return new WaitForEndOfFrame();
        }

        for (int i = 0; i < m_MercenariesDatas.Count; i++)
        {
            Unity3DTools.SetGameObjectActive(m_MercenaryReelList[i].gameObject, true);
            Unity3DTools.SetGameObjectActive(m_MercenaryReelList[i].m_ReelPic, true);
            // The first ten steps fill the slots as in the ten-draw reveal, but with one sound per
            // arriving reel rather than one per moved reel.
            if (i < 10)
            {
                se = DownLoadManage.SoundEffect.SE_0028;
                SoundManage.LoadSE(se, m_MercenaryReelList[i].gameObject);
                for (int j = 0; j <= i; j++)
                {
                    TweenScale.Begin(m_MercenaryReelList[j].gameObject, 0.1f, m_ReelScaleList[i - j]);
                    TweenPosition.Begin(m_MercenaryReelList[j].gameObject, 0.1f, m_ReelPositionList[i - j]);
                    yield return null;
                }
                while (m_MercenaryReelList[i].transform.localPosition != m_ReelPositionList[0])
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            else
            {
                // so is cleared so that the wait below detects the new SE_0029 component on the
                // touch reel.
                so = null;
                se = DownLoadManage.SoundEffect.SE_0029;
                SoundManage.LoadSE(se, m_TouchReel.gameObject, (x) =>
                {
                    so = m_TouchReel.gameObject.GetComponent<SoundManage>();
                });
                while (so == null)
                {
                    yield return new WaitForEndOfFrame();
                }
                float length = 1.5f;
                // The touch reel first takes slot 10's z. It then travels to (0,-70,-7) over 1.5
                // s, its width blinking between zero and full every 0.1 s until it arrives.
                m_TouchReel.transform.localPosition = new Vector3(m_TouchReel.transform.localPosition.x, m_TouchReel.transform.localPosition.y, m_ReelPositionList[i].z);
                TweenPosition.Begin(m_TouchReel.gameObject,
                    length, m_ReelPositionList[i]);
                while (m_TouchReel.gameObject.transform.localPosition != m_ReelPositionList[i])
                {
                    TweenScale.Begin(m_TouchReel.gameObject, 0.1f, new Vector3(0, m_ReelScaleList[i].y, m_ReelScaleList[i].z));
                    yield return new WaitForSeconds(0.1f);
                    TweenScale.Begin(m_TouchReel.gameObject, 0.1f, m_ReelScaleList[i]);
                    yield return new WaitForSeconds(0.1f);
                }
                // Its scale is set exactly because the blink loop may stop partway through a
                // tween. Its light is then hidden and its picture shown.
                m_TouchReel.gameObject.transform.localScale = m_ReelScaleList[i];
                Unity3DTools.SetGameObjectActive(m_TouchReel.m_ReelLight.gameObject, false);
                Unity3DTools.SetGameObjectActive(m_TouchReel.m_ReelPic.gameObject, true);
                Unity3DTools.SetGameObjectActive(m_MercenaryReelList[9].gameObject, false);
                Unity3DTools.SetGameObjectActive(m_MercenaryReelList[9].gameObject, true);
            }
            yield return null;
        }

        Vector3 reelPosition = new Vector3(0, 40, -13);
        Vector3 cardScale = new Vector3(1.2f, 1.2f, 1);

        // Starts at Count - 2, index 9, because index 10 belongs to the touch reel, which is
        // revealed after this loop.
        for (int i = m_MercenariesDatas.Count - 2; i >= 0; i--)
        {
            TweenScale.Begin(m_MercenaryReelList[i].gameObject, 0.1f, new Vector3(0.8f, 0.8f, 1));
            SpringPosition.Begin(m_MercenaryReelList[i].gameObject, reelPosition, 30);
            while (m_MercenaryReelList[i].transform.localPosition != reelPosition)
            {
                yield return new WaitForEndOfFrame();
            }
            Unity3DTools.SetGameObjectActive(m_MercenaryReelList[i].gameObject, false);
            Unity3DTools.SetGameObjectActive(m_MercenaryReelList[i].gameObject, true);
            // Unlike the ten-draw reveal, the card already starts at height 1.2, so only its width
            // changes.
            m_CardSimpleList[i].transform.localScale = new Vector3(0, 1.2f, 1);
            Unity3DTools.SetGameObjectActive(m_CardSimpleList[i].gameObject, true);
            se = DownLoadManage.SoundEffect.SE_0030;
            SoundManage.LoadSE(se, m_CardSimpleList[i].gameObject);
            TweenScale.Begin(m_MercenaryReelList[i].gameObject, 0.3f, new Vector3(0, 0.8f, 1));
            while (m_MercenaryReelList[i].transform.localScale.x > 0)
            {
                yield return new WaitForEndOfFrame();
            }
            Unity3DTools.DestroyGameObject(m_MercenaryReelList[i].gameObject);

            m_CardSimpleList[i].transform.localPosition = new Vector3(0, 40, -20);
            TweenScale.Begin(m_CardSimpleList[i].gameObject, 0.1f, cardScale);
            while (m_CardSimpleList[i].transform.localScale.x < 1.2f)
            {
                yield return new WaitForEndOfFrame();
            }

            Unity3DTools.SetGameObjectActive(m_CardSimpleList[i].Name.gameObject, false);
            Unity3DTools.SetGameObjectActive(m_CardSimpleList[i].Name.gameObject, true);

            Unity3DTools.SetGameObjectActive(m_CardSimpleList[i].ForceMarkLabel.gameObject, false);
            Unity3DTools.SetGameObjectActive(m_CardSimpleList[i].ForceMarkLabel.gameObject, true);

            Unity3DTools.SetGameObjectActive(m_CardSimpleList[i].Mercenary.gameObject, false);
            Unity3DTools.SetGameObjectActive(m_CardSimpleList[i].Mercenary.gameObject, true);

            SetBannerImage(m_MercenariesDatas[i].rarity);
            TweenPosition.Begin(m_Banner, 0.1f, new Vector3(0, m_Banner.transform.localPosition.y, m_Banner.transform.localPosition.z));
            while (m_Banner.transform.localPosition.x > 0)
            {
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForSeconds(2);
            TweenPosition.Begin(m_Banner, 0.1f, new Vector3(-1000, m_Banner.transform.localPosition.y, m_Banner.transform.localPosition.z));
            while (m_Banner.transform.localPosition.x > -1000)
            {
                yield return new WaitForEndOfFrame();
            }
            TweenScale.Begin(m_CardSimpleList[i].gameObject, 0.1f, new Vector3(0, 1.2f, 1));
            while (m_CardSimpleList[i].transform.localScale.x > 0)
            {
                yield return new WaitForEndOfFrame();
            }
            m_Banner.transform.localPosition = new Vector3(1000, m_Banner.transform.localPosition.y, m_Banner.transform.localPosition.z);
            Unity3DTools.SetGameObjectActive(m_CardSimpleList[i].gameObject, false);
            Unity3DTools.DestroyGameObject(m_CardSimpleList[i].gameObject);
            yield return null;
        }

        // The touch reel now does what each slot reel did: it springs to the centre at 0.8 scale,
        // then narrows, widens again and narrows once more before card 10 appears.
        TweenScale.Begin(m_TouchReel.gameObject, 0.1f, new Vector3(0.8f, 0.8f, 1));
        SpringPosition.Begin(m_TouchReel.gameObject, reelPosition, 30);
        while (m_TouchReel.gameObject.transform.localPosition != reelPosition)
        {
            yield return new WaitForEndOfFrame();
        }
        Unity3DTools.SetGameObjectActive(m_TouchReel.gameObject.gameObject, false);
        Unity3DTools.SetGameObjectActive(m_TouchReel.gameObject.gameObject, true);
        // Card 10 is shown at zero width behind the reel. Its sound is attached to m_MagicPic,
        // which outlives the touch reel destroyed below.
        m_CardSimpleList[10].transform.localScale = new Vector3(0, 1.2f, 1);
        Unity3DTools.SetGameObjectActive(m_CardSimpleList[10].gameObject, true);
        se = DownLoadManage.SoundEffect.SE_0030;
        SoundManage.LoadSE(se, m_MagicPic.gameObject);
        TweenScale.Begin(m_TouchReel.gameObject, 0.3f, new Vector3(0, 0.8f, 1));
        while (m_TouchReel.gameObject.transform.localScale.x > 0)
        {
            yield return new WaitForEndOfFrame();
        }
        TweenScale.Begin(m_TouchReel.gameObject, 0.3f, new Vector3(0.8f, 0.8f, 1));
        while (m_TouchReel.gameObject.transform.localScale.x < 0.8f)
        {
            yield return new WaitForEndOfFrame();
        }
        TweenScale.Begin(m_TouchReel.gameObject, 0.3f, new Vector3(0, 0.8f, 1));
        while (m_TouchReel.gameObject.transform.localScale.x > 0)
        {
            yield return new WaitForEndOfFrame();
        }
        Unity3DTools.DestroyGameObject(m_TouchReel.gameObject);

        m_CardSimpleList[10].transform.localPosition = new Vector3(0, 40, -20);
        TweenScale.Begin(m_CardSimpleList[10].gameObject, 0.1f, cardScale);
        while (m_CardSimpleList[10].transform.localScale.x < 1.2f)
        {
            yield return new WaitForEndOfFrame();
        }

        Unity3DTools.SetGameObjectActive(m_CardSimpleList[10].Name.gameObject, false);
        Unity3DTools.SetGameObjectActive(m_CardSimpleList[10].Name.gameObject, true);

        Unity3DTools.SetGameObjectActive(m_CardSimpleList[10].ForceMarkLabel.gameObject, false);
        Unity3DTools.SetGameObjectActive(m_CardSimpleList[10].ForceMarkLabel.gameObject, true);

        Unity3DTools.SetGameObjectActive(m_CardSimpleList[10].Mercenary.gameObject, false);
        Unity3DTools.SetGameObjectActive(m_CardSimpleList[10].Mercenary.gameObject, true);

        SetBannerImage(m_MercenariesDatas[10].rarity);
        TweenPosition.Begin(m_Banner, 0.1f, new Vector3(0, m_Banner.transform.localPosition.y, m_Banner.transform.localPosition.z));
        while (m_Banner.transform.localPosition.x > 0)
        {
            yield return new WaitForEndOfFrame();
        }
        // For this last card the banner holds for 0.5 s, and a further 0.5 s passes after it
        // leaves, instead of the two-second hold used for the others.
        yield return new WaitForSeconds(0.5f);
        TweenPosition.Begin(m_Banner, 0.1f, new Vector3(-1000, m_Banner.transform.localPosition.y, m_Banner.transform.localPosition.z));
        while (m_Banner.transform.localPosition.x > -1000)
        {
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(0.5f);
        TweenScale.Begin(m_CardSimpleList[10].gameObject, 0.1f, new Vector3(0, 1.2f, 1));
        while (m_CardSimpleList[10].transform.localScale.x > 0)
        {
            yield return new WaitForEndOfFrame();
        }
        m_Banner.transform.localPosition = new Vector3(1000, m_Banner.transform.localPosition.y, m_Banner.transform.localPosition.z);
        while (m_Banner.transform.localPosition.x != 1000)
        {
            yield return new WaitForEndOfFrame();
        }
        Unity3DTools.SetGameObjectActive(m_CardSimpleList[10].gameObject, false);
        Unity3DTools.DestroyGameObject(m_CardSimpleList[10].gameObject);
        OnExitClick(null);
        yield break;
    }
    /// <summary>
    /// Once a card load has started, polls every frame. When every card reports LoadFinish, it
    /// hands over to LateUpdate exactly once.
    /// </summary>
    void Update()
    {
        if (!bNeedUpdate)
        {
            return;
        }
        if (CheckLoad() && bNeedUpdate)
        {
            bNeedUpdate = false;
            bNeedLateUpdate = true;
        }
    }
    /// <summary>
    /// Runs once per load. If the interlude object still exists, it plays the opening sound and
    /// removes the object. For a single draw the sound goes on the touch reel; for a multi-draw it
    /// goes on m_MagicPic, where the reveal coroutines later destroy it before attaching their own.
    /// </summary>
    void LateUpdate()
    {
        if (!bNeedLateUpdate)
        {
            return;
        }
        if (bNeedLateUpdate)
        {
            bNeedLateUpdate = false;
            if (BaseFlow.interLudeObject != null)
            {
                //여기서는 오프닝 배너 소리를 출력해보자.
                if (m_MercenariesDatas.Count == 1 && m_TouchReel != null)
                {
                    SoundManage.LoadSE(DownLoadManage.SoundEffect.SE_0027, m_TouchReel.gameObject, null, true);
                }
                else if (m_MercenariesDatas.Count > 1 && m_MagicPic != null)
                {
                    SoundManage.LoadSE(DownLoadManage.SoundEffect.SE_0027, m_MagicPic.gameObject, null, true);
                }

                Unity3DTools.DestroyGameObject(BaseFlow.interLudeObject);

            }
            return;
        }
    }
    /// <summary>
    /// Sets the banner background and rank sprite for a rarity from the second atlas. SS_PLUS, SS
    /// and S share the SSS background, with ssRank for SS and sRank for the other two. A_PLUS gives
    /// aRank and A gives bRank on the AB background. B_PLUS gives cRank; B, C_PLUS, C and any other
    /// rarity give dRank on the CD background.
    /// </summary>
    private void SetBannerImage(SQLMercenary.MERCENARYRARITY rarity)
    {
        m_BannerBackground.atlas = m_BarAnimeAtlas02;
        m_BannerRank.atlas = m_BarAnimeAtlas02;
        switch (rarity)
        {
            case SQLMercenary.MERCENARYRARITY.RARITY_SS_PLUS:
            case SQLMercenary.MERCENARYRARITY.RARITY_SS:
            case SQLMercenary.MERCENARYRARITY.RARITY_S:
                if (m_BannerBackground != null)
                {
                    m_BannerBackground.spriteName = "RANK Banner_SSS";
                }
                if (m_BannerRank != null)
                {
                    if (rarity == SQLMercenary.MERCENARYRARITY.RARITY_SS)
                    {
                        m_BannerRank.spriteName = "ssRank";
                    }
                    else
                    {
                        m_BannerRank.spriteName = "sRank";
                    }
                }
                break;
            case SQLMercenary.MERCENARYRARITY.RARITY_A_PLUS:
            case SQLMercenary.MERCENARYRARITY.RARITY_A:
                if (m_BannerBackground != null)
                {
                    m_BannerBackground.spriteName = "RANK Banner_AB";
                }
                if (m_BannerRank != null)
                {
                    if (rarity == SQLMercenary.MERCENARYRARITY.RARITY_A_PLUS)
                    {
                        m_BannerRank.spriteName = "aRank";
                    }
                    else
                    {
                        m_BannerRank.spriteName = "bRank";
                    }
                }
                break;
            case SQLMercenary.MERCENARYRARITY.RARITY_B_PLUS:
            case SQLMercenary.MERCENARYRARITY.RARITY_B:
            case SQLMercenary.MERCENARYRARITY.RARITY_C_PLUS:
                if (m_BannerBackground != null)
                {
                    m_BannerBackground.spriteName = "RANK Banner_CD";
                }
                if (m_BannerRank != null)
                {
                    if (rarity == SQLMercenary.MERCENARYRARITY.RARITY_B_PLUS)
                    {
                        m_BannerRank.spriteName = "cRank";
                    }
                    else
                    {
                        m_BannerRank.spriteName = "dRank";
                    }
                }
                break;
            case SQLMercenary.MERCENARYRARITY.RARITY_C:
            default:
                if (m_BannerBackground != null)
                {
                    m_BannerBackground.spriteName = "RANK Banner_CD";
                }
                if (m_BannerRank != null)
                {
                    if (rarity == SQLMercenary.MERCENARYRARITY.RARITY_B_PLUS)
                    {
                        m_BannerRank.spriteName = "cRank";
                    }
                    else
                    {
                        m_BannerRank.spriteName = "dRank";
                    }
                }
                break;
        }
        // Resizes both sprites to the native size of their new images.
        if (m_BannerBackground != null)
        {
            m_BannerBackground.MakePixelPerfect();
        }
        if (m_BannerRank != null)
        {
            m_BannerRank.MakePixelPerfect();
        }
    }
    /// <summary>
    /// Entry point after SetRecruitBoxData. It returns at once when there are no results or no
    /// currency. Otherwise it hides the touch button, picks the mode from the count, applies the
    /// preloaded atlases and starts the matching setup.
    /// </summary>
    public void SetDataInformation(CurrencyType currentType)
    {
        if (m_MercenariesDatas.Count <= 0 || currentType == CurrencyType.None)
        {
            return;
        }
        if (m_TouchButton != null)
        {
            m_TouchButton.SetActive(false);
        }

        // A count of 1 gives one, 10 gives ten and 11 gives tenAdd. A count of 5 on a fresh window
        // leaves the mode at none, so the switch below starts nothing.
        if (m_MercenariesDatas.Count == 1)
        {
            m_RecruitType = RECRUITTYPE.one;
        }
        else if (m_MercenariesDatas.Count == 10)
        {
            m_RecruitType = RECRUITTYPE.ten;
        }
        else if (m_MercenariesDatas.Count == 11)
        {
            m_RecruitType = RECRUITTYPE.tenAdd;
        }
        m_CurrentType = currentType;


        // Keys have the form source, atlas, atlas. Atlases are only read from AtlasPreLoader's
        // cache here, never loaded.
        string atlasKey01 = string.Format("{0},{1},{2}", m_AnimeSource, m_AtlasAnime01, m_AtlasAnime01);
        string atlasKey02 = string.Format("{0},{1},{2}", m_AnimeSource, m_AtlasAnime02, m_AtlasAnime02);

        AtlasData data = null;
        // If an atlas is missing from the cache, its field stays null and the sprites that use it
        // are not set.
        if (AtlasPreLoader.AtlasDataList.TryGetValue(atlasKey01, out data))
        {
            m_BarAnimeAtlas01 = data.Atlas;
            m_BG.atlas = m_BarAnimeAtlas01;
            m_BG.spriteName = "BarBG";
            m_BG.MakePixelPerfect();
            m_MagicAnimePic.atlas = m_BarAnimeAtlas01;
            m_MagicAnimePic.spriteName = "MagicEffect01";
            m_MagicAnimePic.MakePixelPerfect();
            // The magic effect animates the frames whose names start with MagicEffect at six
            // frames per second, restarted by Reset.
            m_MagicAnime.namePrefix = "MagicEffect";
            m_MagicAnime.framesPerSecond = 6;
            m_MagicAnime.SpeedTime = 1;
            m_MagicAnime.Reset();
        }
        if (AtlasPreLoader.AtlasDataList.TryGetValue(atlasKey02, out data))
        {
            m_BarAnimeAtlas02 = data.Atlas;
            m_TouchBtnPic.atlas = m_BarAnimeAtlas02;
            m_TouchBtnPic.spriteName = "pic_touch";
            m_TouchBtnPic.MakePixelPerfect();
        }

        // ten and tenAdd share this setup; they differ later, in LoadTouchReel and in the
        // coroutine that OnTouchButtonClick starts.
        switch (m_RecruitType)
        {
            case RECRUITTYPE.one:
                UpdateRecruitOne();
                break;
            case RECRUITTYPE.ten:
            case RECRUITTYPE.tenAdd:
                UpdateRecruitTen();
                break;
            default:
                break;
        }

    }
    /// <summary>
    /// Loads the large reel the player taps. It goes under m_RecruitOne for a single draw, at
    /// (0,0,-11), or under m_RecruitTenReel otherwise, at (0,-100,-11). It is filled with data
    /// according to the count and given a 10-unit ping-pong bob. Only then is the touch button
    /// wired and shown.
    /// </summary>
    private void LoadTouchReel(SQLMercenary._MERCENARYDATA_ mercenaryData)
    {
        DownLoadManage.LoadUI(this, TargetLayer.CACHE, m_FolderName, typeof(RecruitReel).Name,
            (receivedActive) =>
            {
                RecruitReel reel = receivedActive.GetComponent<RecruitReel>();
                if (reel != null)
                {
                    m_TouchReel = reel;
                    reel.gameObject.SetActive(false);
                    reel.gameObject.transform.parent = m_MercenariesDatas.Count <= 1 ? m_RecruitOne.transform : m_RecruitTenReel.transform;
                    reel.transform.localPosition = m_MercenariesDatas.Count > 1 ? new Vector3(0, -100, -11) : new Vector3(0, 0, -11);
                    reel.gameObject.SetActive(true);
                    if (mercenaryData != null && m_MercenariesDatas.Count == 1)
                    {
                        reel.SetDataRecruitOne(mercenaryData, m_CurrentType, m_BarAnimeAtlas02);
                    }
                    else if (m_MercenariesDatas.Count > 1)
                    {
                        // With eleven results the reel gets the extra mercenary; with ten it gets
                        // no mercenary and index 0. Multi-draw touch reels show their light and
                        // hide their picture until the reveal.
                        if (m_MercenariesDatas.Count == 11)
                        {
                            reel.SetDataReelRecruitTenAdd(mercenaryData, m_CurrentType, m_BarAnimeAtlas02);
                        }
                        else if (m_MercenariesDatas.Count == 10)
                        {
                            reel.SetDataReelRecruitTen(null, m_CurrentType, 0, m_BarAnimeAtlas02);
                        }
                        Unity3DTools.SetGameObjectActive(reel.m_ReelLight, true);
                        Unity3DTools.SetGameObjectActive(reel.m_ReelPic, false);
                    }
                }
                else
                {
                    Unity3DTools.DestroyGameObject(receivedActive);
                }
                // The bob moves linearly between the placed position and 10 units above it.
                TweenPosition tweenEffect = reel.gameObject.AddComponent<TweenPosition>();
                tweenEffect.method = UITweener.Method.Linear;
                tweenEffect.style = UITweener.Style.PingPong;
                tweenEffect.from = reel.transform.localPosition;
                tweenEffect.to = reel.transform.localPosition + new Vector3(0, 10, 0);
                tweenEffect.Reset();
                //Reel 위치를 틀어 버린다.
                if (m_TouchButton != null)
                {
                    // The click stops the bob before OnTouchButtonClick starts moving the reel.
                    UIEventListener.Get(m_TouchButton).onClick = (x) =>
                    {
                        Unity3DTools.SetMonoBehaviourActive(tweenEffect, false);
                        OnTouchButtonClick(x);
                    };
                    Unity3DTools.SetGameObjectActive(m_TouchButton, true);
                }
            },
            LoadTouchReelFailed);
    }
    /// <summary>
    /// Loads one small reel for a ten or eleven draw. It waits out of sight at (0,400,0), scaled to
    /// 0.01 with its light off, until a reveal coroutine activates it and tweens it into a slot.
    /// Its name is the mercenary's pName followed by the 1-based index. No failure callback is
    /// given.
    /// </summary>
    private void LoadMercenaryReel(SQLMercenary._MERCENARYDATA_ mercenaryData, int index)
    {
        DownLoadManage.LoadUI(this, TargetLayer.CACHE, m_FolderName, typeof(RecruitReel).Name,
            (receivedActive) =>
            {
                RecruitReel reel = receivedActive.GetComponent<RecruitReel>();
                if (reel != null)
                {
                    reel.gameObject.name = string.Format("{0}{1}", mercenaryData.pName, index.ToString());
                    Unity3DTools.SetGameObjectActive(reel.m_ReelLight.gameObject, false);
                    reel.gameObject.transform.parent = m_RecruitTenReel.transform;
                    reel.transform.localPosition = new Vector3(0, 400, 0);
                    reel.transform.localScale = new Vector3(0.01f, 0.01f, 1);
                    m_MercenaryReelList.Add(reel);
                    reel.SetDataReelRecruitTen(mercenaryData, m_CurrentType, index, m_BarAnimeAtlas02);
                }
                else
                {
                    Unity3DTools.DestroyGameObject(receivedActive);
                }
            }, null);
    }
    /// <summary>
    /// Failure callback for the touch reel load; it deactivates m_TouchReel.
    /// </summary>
    private void LoadTouchReelFailed()
    {
        m_TouchReel.gameObject.SetActive(false);
    }
    /// <summary>
    /// Leaves the reveal for the results box. It is called by card clicks, by the exit button and
    /// at the end of both multi-draw coroutines. It destroys the card root and this window, then
    /// loads RecruitedBox with the current patch manager as host instead of this window, passing it
    /// the lists stored by SetRecruitBoxData.
    /// </summary>
    private void OnExitClick(GameObject receivedAcitve)
    {
        //제거 할 리스트를 제거한다.
        Unity3DTools.DestroyGameObject(m_RecruitTenMercenary);

        Unity3DTools.DestroyGameObject(gameObject);

        InternetManager patchManage = InternetManager.currentPatchManage;
        DownLoadManage.LoadUI(patchManage, TargetLayer.LAYER_UI, "Recruit", typeof(RecruitedBox).Name, (receivedActive) =>
            {
                // When the box is ready, the current message is closed and the recruit bar hidden
                // before the box starts processing.
                Message.destroyCurrent();
                Unity3DTools.SetGameObjectActive(RecruitBar.self, false);
                RecruitedBox screen = receivedActive.GetComponent<RecruitedBox>();
                screen.startBoxProcess(m_RecruitBoxNewMercenaries, m_RecruitBoxPostList, m_RecruitBoxNerSPMercenaries, m_RecruitBoxSPPostList, m_RecruitBoxCurrencyType, m_RecruitBoxSellType);
            },
            null);
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// True only when at least one card exists and every card's LoadFinish is true; an empty list
    /// counts as not loaded. The loop stops at the first card that has not finished.
    /// </summary>
    private bool CheckLoad()
    {
        bool loadSuccess = true;
        if (m_CardSimpleList.Count < 1)
        {
            return false;
        }
        foreach (MercenaryCardSimple card in m_CardSimpleList)
        {
            if (!loadSuccess)
            {
                break;
            }
            loadSuccess = card.LoadFinish;
        }
        return loadSuccess;
    }
    /// <summary>
    /// Starts the reveal for the current count. If any card is still loading, it shows status
    /// string 259 and leaves the button in place so the player can tap again.
    /// </summary>
    private void OnTouchButtonClick(GameObject receivedActive)
    {
        if (!CheckLoad())
        {
            Message.StatusMessage(this, TargetLayer.NONE, (SQLString._STRINGDATA_.GetString(259)), null);
            return;
        }
        // The button is removed so the reveal cannot be started twice.
        receivedActive.gameObject.SetActive(false);
        Unity3DTools.DestroyGameObject(receivedActive);
        if (m_MercenariesDatas.Count == 10)
        {
            StartCoroutine(EffectMercenaryTen());
        }
        else if (m_MercenariesDatas.Count == 11)
        {
            StartCoroutine(EffectMercenaryTenAdd());
        }
        else if (m_MercenariesDatas.Count == 1)
        {
            // A single draw runs the reel's own ReelTouchEffect with the banner and the card,
            // while m_RecruitOne springs up to y = 50. This path does not exit by itself; the
            // card's click handler does.
            m_TouchReel.StartCoroutine(m_TouchReel.ReelTouchEffect(m_Banner, m_CardSimpleList[0].gameObject));
            SpringPosition.Begin(m_RecruitOne, new Vector3(0, 50, 0), 5);
        }
        else
        {
            // Any other count has no reveal and closes the window.
            Unity3DTools.DestroyGameObject(gameObject);
        }
    }
}
