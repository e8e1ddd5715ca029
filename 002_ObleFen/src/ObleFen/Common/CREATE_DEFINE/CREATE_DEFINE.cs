namespace ObleFen.Common.CREATE_DEFINE {
  /// <summary>
  ///  POSTのKEYを定義します。
  /// </summary>
  public class CreatePostKey {

    /// <summary>
    /// ユーザ名.
    /// </summary>
    public const string PLAYERNAME = "username";

    /// <summary>
    /// 砦の名前.
    /// </summary>
    public const string TOWNNAME = "townname";

    /// <summary>
    /// 種族
    /// </summary>
    public const string SELECTRACE = "race";

    /// <summary>
    /// リエンtナン
    /// </summary>
    public const string SELECTLIENTENANT = "lientenant";


    /// <summary>
    /// 兵選んだ1
    /// </summary>
    public const string SELECTMERC = "merc";

    /// <summary>
    /// 金選んだ
    /// </summary>
    public const string SELECTMON = "mon";

    /// <summary>
    /// 日を選んだ
    /// </summary>
    public const string SELECTDATE = "day";

  }


  /// <summary>
  /// サーバへのリクエストを扱うクラスです。
  /// </summary>
  public class CreatePostDomain {

    /// <summary>
    /// 新規のAPI
    /// </summary>
    public const string CREATESERVICE = "createuser_.php";

    /// <summary>
    /// 神様の地図からプレイヤーネーム作りチェックのAPI
    /// </summary>
    public const string CREATECHECKSERVICE = "createuserchk_.php";
  }

}
