namespace ObleFen.Common.CHAT_DEFINE {
  /// <summary>
  ///  POSTのKEYを定義します。
  /// </summary>
  public class ChatPostKey {

    /// <summary>
    /// 送信チャネル番号
    /// </summary>
    public const string SENDCHANNELFLAG = "channel";

    /// <summary>
    /// 送信チャット語
    /// </summary>
    public const string CHATCONTENT = "content";

    /// <summary>
    /// 送信顔ID
    /// </summary>
    public const string CHATFACE = "face";
  }


  /// <summary>
  /// サーバへのリクエストを扱うクラスです。
  /// </summary>
  public class ChatPostDomain {
    /// <summary>
    /// チャットデータを取得するAPI
    /// </summary>
    public const string CHATGETSERVICE = "chatget_.php";

    /// <summary>
    /// チャット送信API
    /// </summary>
    public const string CHATSENDSERVICE = "chatsend_.php";

    /// <summary>
    /// チャット取得チェックAPI
    /// </summary>
    public const string CHATCHECKSERVICE = "chatcheck_.php";
  }
}
