namespace ObleFen.Common.MAIL_DEFINE {
  /// <summary>
  ///  POSTのKEYを定義します。
  /// </summary>
  public class MailPostKey {
	/// <summary>
	/// メールID
	/// </summary>
	public const string MAILID = "mailid";

	/// <summary>
	/// メール受信者
	/// </summary>
	public const string MAILRECEIVER = "receiver";

	/// <summary>
	/// メールタイトル
	/// </summary>
	public const string MAILSUBJECT= "subject";

	/// <summary>
	/// メール状態
	/// </summary>
	public const string MAILSTATE = "state";

	/// <summary>
	/// メール内容
	/// </summary>
	public const string MAILCONTENT = "content";

	/// <summary>
	/// 顔ID
	/// </summary>
	public const string MAILFACE = "face";
  }

  /// <summary>
  /// サーバへのリクエストを扱うクラスです。
  /// </summary>
  public class MailPostDomain {
    /// <summary>
    /// メール状態更改API
    /// </summary>
    public const string MAILSTATEUPDATESERVICE = "mailstateupdate_.php";

    /// <summary>
    /// メール取得API
    /// </summary>
    public const string MAILGETSERVICE = "mailget_.php";

    /// <summary>
    /// メール送信API
    /// </summary>
    public const string MAILSENDSERVICE = "mailsend_.php";

    /// <summary>
    /// メール削除API
    /// </summary>
    public const string MAILDELETESERVICE = "maildelete_.php";
  }
}
