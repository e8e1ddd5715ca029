/*
 * Asks the server for event virtual items and applies the reply to shared game data.
 * PostRequestForEventItem posts the session parameters, and the response callback parses the reply
 * and updates the user's points. When posts come back, it also copies the mailbox counters and the
 * post list into the stored PostParams.
 */
using ObleFen.GameManager;
using ObleFen.GameManager.Account;
using static ObleFen.GameManager.GLoader;
using ObleFen.GameManager.Post;
using ObleFen.GameManager.User;
using System;
using System.Collections.Generic;
using UnityEngine;
using ObleFen.GameManager.Item;


public class EventVirtualItemHandler : MonoBehaviour {

    #region Function
    public static void PostRequestForEventItem()
    {
        // The session parameters pass through PostsSetParams.pushNewTime before posting, and the
        // reply goes to ResponseEventVirtualItemSucess.
        Dictionary<String, String> postParams = ObleFen.GameManager.Client.ClientParams.pushSID();
        //CALL REQUEST
        RequestFlowManager.postRequest("geteventvirtualitem_.php", PostsSetParams.pushNewTime(postParams), ResponseEventVirtualItemSucess);
    }

    private static void ResponseEventVirtualItemSucess(ObleFen.GameManager.BaseParams receivedParams)
    {
        ComplexPointResponseWithItemParams mComParams = new ComplexPointResponseWithItemParams(receivedParams.jsonObject);
        UserParams mRecordUserParams = GData.Instance.GetParam<UserParams>();

        //Update Point
        mComParams.updateAboutUserParams(mRecordUserParams);

        //Update Post
        PostsSetParams receivedPosts = mComParams.receivedPosts;
        // If the reply holds no posts, the stored PostParams is left as it was.
        if (receivedPosts.receivedPosts != null)
        {
            PostParams mRecordParams = GData.Instance.GetParam<PostParams>();
            PostParams tempPostParams = receivedPosts.receivedPosts;
            // Values are copied into the instance held by GData instead of replacing it, so
            // anything holding that instance sees the new counts.
            mRecordParams.uMaxNormalCount = tempPostParams.uMaxNormalCount;
            mRecordParams.uWarningNormalCount = tempPostParams.uWarningNormalCount;
            mRecordParams.uMaxSpecialCount = tempPostParams.uMaxSpecialCount;
            mRecordParams.uWarningSpecialCount = tempPostParams.uWarningSpecialCount;
            mRecordParams.uNormalCount = tempPostParams.uNormalCount;
            mRecordParams.uSpecialCount = tempPostParams.uSpecialCount;

            mRecordParams.allPosts.Replace(tempPostParams.allPosts);
        }
    }
    #endregion function
}
