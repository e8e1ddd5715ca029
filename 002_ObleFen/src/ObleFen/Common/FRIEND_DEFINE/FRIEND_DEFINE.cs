using UnityEngine;

namespace ObleFen.Common.FRIEND_DEFINE {
  /// <summary>
  ///  POSTのKEYを定義します。
  /// </summary>
  public class FriendPostKey {
    /// <summary>
    /// 検索フレンド名前.
    /// </summary>
    public const string REQUESTFRIENDNAMETYPE = "friendname";

  }


  /// <summary>
  /// サーバへのリクエストを扱うクラスです。
  /// </summary>
  public class FriendPostDomain {
    /// <summary>
    /// フレンと申請情報を取得するAPI
    /// </summary>
    public const string FRIENDREQUESTGETSERVICE = "usersfrienddataget_.php";

    /// <summary>
    /// フレンド申請するAPI
    /// </summary>
    public const string FRIENDREQUESTSERVICE = "userfriendrequest_.php";

    /// <summary>
    /// フレンド申請を承認するAPI
    /// </summary>
    public const string FRIENDREQUESTACCEPTSERVICE = "userfriendrequestaccept_.php";

    /// <summary>
    /// フレンド申請を拒否するAPI
    /// </summary>
    public const string FRIENDREQUESTREFUSALSERVICE = "userfriendrequestrefusal_.php";

    /// <summary>
    /// フレンドの関係を断つAPI
    /// </summary>
    public const string FRIENDRELATIONSBREAKOFFSERVICE = "userfriendrelationsbreakoffservice_.php";

    /// <summary>
    /// プレゼントを送るAPI
    /// </summary>
    public const string FRIENDSENDGIFTSERVICE = "userfriendsendgiftservice_.php";
  }
}
