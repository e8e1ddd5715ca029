namespace ObleFen.Common.POST_DEFINE {
  /// <summary>
  ///  POSTのKEYを定義します。
  /// </summary>
  public class PostPostKey {

	/// <summary>
	/// PostID
	/// </summary>
    public const string POSTID = "postid"; 

	/// <summary>
	/// 誰がメールをだもらうかパラメーター
	/// </summary>
    public const string POSTEXISTTYPE = "posttype";    
}


  /// <summary>
  /// サーバへのリクエストを扱うクラスです。
  /// </summary>
  public class PostPostDomain {

    /// <summary>
    /// Post更新API investicodereceived
    /// </summary>
    public const string POSTDATAGETSERVICE = "postdataget_.php";

    /// <summary>
    /// Post削除API
    /// </summary>
    public const string POSTDATADELSERVICE = "postdatadel_.php";

    /// <summary>
    /// Post物件獲得API(自分に来たもの)
    /// </summary>
    public const string POSTOBJECTGETONESERVICE = "postobjectgetone_.php";

    /// <summary>
    /// Post物件全部獲得API(全部んなから送ってきたもの)
    /// </summary>
    public const string POSTOBJECTGETALLSERVICE = "postobjectgetall_.php";

  }
}
