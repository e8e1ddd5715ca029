/*
 * Lists the player's guild members so that one can be picked. GetGuildMembers posts the request,
 * keeps the member array and stores the guild unit and the player's own member detail in GData. It
 * then loads the Guild_MemberBtn prefab, whose callback clones one row per member. A row click
 * sends the member's name to m_MessageTarget and destroys the list. Exit plays the closing effect
 * and then sends an empty string. OnEnable sets the column titles, binds Exit and loads the
 * lieutenant portrait.
 */
using ObleFen.GameData;
using ObleFen.GameData.SQLString;
using ObleFen.GameManager;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.Guild;
using ObleFen.GameManager.User;
using ObleFen.Utilities.Common;
using System;
using System.Collections.Generic;
using UnityEngine;
#region MailGuildMembers
[AddComponentMenu(null)]
public class MailGuildMembers : MonoBehaviour
{
    /// <summary>
    /// Written in the request callback just before UpdateRank; the prefab load callback is the only
    /// place that builds rows from it.
    /// </summary>
    private ArrayParams<GuildUserMemberUnit> m_receivedMembers;

    public UIDraggablePanel m_Darg;
    public UISprite LieutenantFace;

    #region 使用参数
    [HideInInspector]
    public GameObject m_MessageTarget = null;

    [HideInInspector]
    public String m_MessageMethod = null;

    public UIEventListener m_ExitButton;

    public UILabel m_MemberNameTitle;
    public UILabel m_MemberLevelTitle;
    public UILabel m_MemberRaceTitle;
    public UILabel m_MemberArmyTitle;
    public UILabel m_MemberContributeTitle;
    #endregion

    public void GetGuildMembers()
    {
        RequestFlowManager.postRequest(
            "guildjoinedmembersget_.php",
            ClientParams.pushSID(),
            (receivedParams) =>
            {
                GuildUserMembersParams guildUserMembersParams = new GuildUserMembersParams(receivedParams.jsonObject);

                m_receivedMembers = guildUserMembersParams.responseMembers;

                GData.Instance.SetParam(guildUserMembersParams.guildUnit);

                GData.Instance.SetParam(guildUserMembersParams.selfMemberDetail);

                UpdateRank();

                // The processing message is closed right after the prefab load is started, not
                // after the rows are built.
                Message.destroyCurrent();
            });
    }

    private void UpdateRank()
    {
        DownLoadManage.LoadUI(
            this, GLoader.TargetLayer.MessageLayerOne, "Guild",
            typeof(Guild_MemberBtn).Name,
            onGuild_MemberBtnLoadFinish);

    }

    private void onGuild_MemberBtnLoadFinish(GameObject receivedActive)
    {
        UIGrid grid = m_Darg.GetComponentInChildren<UIGrid>();

        // The loaded object serves only as a hidden template for the clones.
        Unity3DTools.SetGameObjectActive(receivedActive, false);

        // 有成員才顯示
        if (m_receivedMembers != null && m_receivedMembers.Count > 0)
        {
            List<GuildUserMemberUnit> tempGuildUserMemberUnitList = m_receivedMembers.GetAll();
            // ToArray iterates a copy of the list that GetAll returns, so the loop does not depend
            // on that list staying unchanged.
            foreach (GuildUserMemberUnit tempGuildUserUnit in tempGuildUserMemberUnitList.ToArray())
            {
                GameObject tempGObj = Instantiate(receivedActive) as GameObject;
                {
                    tempGObj.transform.parent = grid.transform;
                    tempGObj.transform.localPosition = Vector3.zero;

                    UIDragPanelContents tempUIDragPanelContent = tempGObj.AddComponent<UIDragPanelContents>();
                    tempUIDragPanelContent.draggablePanel = m_Darg;

                    UIEventListener tempUIEventListener = tempGObj.AddComponent<UIEventListener>();
                    tempUIEventListener.onClick = onMailMemberButtonClick;
                    Unity3DTools.SetGameObjectActive(tempGObj);

                    Guild_MemberBtn tempGuild_MemberBtn = tempGObj.GetComponent<Guild_MemberBtn>();
                    tempGuild_MemberBtn.guildUser = tempGuildUserUnit;
                }
            }
        }
        // The template is destroyed even when there are no members, which leaves an empty grid.
        Unity3DTools.DestroyGameObject(receivedActive);

        grid.repositionNow = true;
    }

    private void onMailMemberButtonClick(GameObject receivedActive)
    {
        Unity3DTools.SetGameObjectActive(m_MessageTarget);

        if (m_MessageTarget != null && !String.IsNullOrEmpty(m_MessageMethod))
        {
            Guild_MemberBtn tempGuild_MemberBtn = receivedActive.GetComponent<Guild_MemberBtn>();

            // Unlike the exit path, the name is sent at once and the list destroys itself right
            // away; DontRequireReceiver keeps a missing method silent.
            m_MessageTarget.SendMessage(
                m_MessageMethod, tempGuild_MemberBtn.guildUser.pUesrName,
                SendMessageOptions.DontRequireReceiver);
        }

        Unity3DTools.DestroyGameObject(this.gameObject);
    }

    private void OnEnable()
    {
        m_ExitButton.onClick = onExitButtonClick;

        {
            _STRINGDATA_ data = _STRINGDATA_.GetData(11024U);
            m_MemberNameTitle.text = data == null ? string.Empty : data.pString;
        }
        {
            _STRINGDATA_ data = _STRINGDATA_.GetData(11025U);
            m_MemberLevelTitle.text = data == null ? string.Empty : data.pString;
        }
        {
            _STRINGDATA_ data = _STRINGDATA_.GetData(11027U);
            m_MemberRaceTitle.text = data == null ? string.Empty : data.pString;
        }
        {
            _STRINGDATA_ data = _STRINGDATA_.GetData(11028U);
            m_MemberArmyTitle.text = data == null ? string.Empty : data.pString;
        }
        {
            _STRINGDATA_ data = _STRINGDATA_.GetData(11029U);
            m_MemberContributeTitle.text = data == null ? string.Empty : data.pString;
        }

        UserParams tempUserParams = GData.Instance.GetParam<UserParams>();
        // lieutenant is cast to Byte and its decimal text names the atlas, so 3 gives
        // Lieutenant_3. The sprite named "0" in that atlas is then shown at pixel-perfect size.
        var Lieutenant = (Byte)tempUserParams.lieutenant;
        DownLoadManage.LoadUnit(LieutenantFace, DownLoadManage.ResourceType.UISprite, typeof(FrameCreateUser.CreateUser).Name, string.Format("Lieutenant_{0}", Lieutenant.ToString()), "select",
            (receivedAtlas) =>
            {
                LieutenantFace.atlas = receivedAtlas.GetComponent<UIAtlas>();
                LieutenantFace.spriteName = "0";
                LieutenantFace.MakePixelPerfect();
            });
    }

    private void onExitButtonClick(GameObject receivedActive)
    {
        // The exit handler clears itself. The target is reactivated and notified only inside the
        // callback passed to CloseUISoundEffect.
        UIEventListener.Get(receivedActive).onClick = null;

        StartCoroutine(DownLoadManage.CloseUISoundEffect(this.gameObject, new Action(() =>
        {
            Unity3DTools.SetGameObjectActive(m_MessageTarget);

            if (m_MessageTarget != null && !String.IsNullOrEmpty(m_MessageMethod))
            {
                m_MessageTarget.SendMessage(m_MessageMethod, String.Empty,
                    SendMessageOptions.DontRequireReceiver);
            }
        })));
    }
}
#endregion
