namespace ObleFen.Common.INVITECODE_DEFINE {
  /// <summary>
  ///  POSTのKEYを定義します。
  /// </summary>
  public class InviteCodePostKey {

	/// <summary>
	/// 招待したユーザのデータを取得するAPIのKEY
	/// </summary>
	public const string GETINVITECODERECEVIED = "datainvitecode";
	

	/// <summary>
	/// 紹介されたユーザの人数を取得するAPIのKEY
	/// </summary>
	public const string GETBEINPUTCOUNT = "beInputCount";

	/// <summary>
	/// 紹介されたユーザの最大人数(アイテムもらえる人数)を取得するAPIのKEY
	/// </summary>
	public const string GETBEINPUTMAX = "beInputMax";

	/// <summary>
	/// 紹介したユーザのデータを取得するAPIのKEY
	/// </summary>
	public const string GETFRIENDCODERECEVIED = "datafriendcode";
	

	/// <summary>
	/// 紹介コードを入力したかチェックするAPIのKEY
	/// </summary>
	public const string GETIPUTEDCHECK = "inputInviteCodeCheck";

	/// <summary>
	/// 紹介コードを入力するときのパラメータ
	/// </summary>	
	public const string INPUTFRIENDCODEPARAMS = "friendcode";

	/// <summary>
	/// 貰ったアイテムデータAPIのKEY
	/// </summary>	
	public const string RECEIVEDITEMBYINVITED = "dataitems";
  }


  /// <summary>
  /// サーバへのリクエストを扱うクラスです。
  /// </summary>
  public class InviteCodePostDomain {
    /// <summary>
    /// 紹介コードを取得するAPI
    /// </summary>
    public const string INVITECODEGETSERVICE = "invitecodeget_.php";

    /// <summary>
    /// 紹介コードを入力するAPI
    /// </summary>
    public const string INVITECODEINPUTSERVICE = "invitecodeinput_.php";

    /// <summary>
    /// 紹介したユーザから紹介方法してアイテムもらう
    /// </summary>
    public const string INVOTECODERECEIVEDBYINVITED = "invitecodecountcheck_.php";

  }


}
