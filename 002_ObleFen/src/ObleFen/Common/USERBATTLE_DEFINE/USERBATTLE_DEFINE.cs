namespace ObleFen.Common.USERBATTLE_DEFINE {
  /// <summary>
  ///  POSTのKEYを定義します。
  /// </summary>
  public class UserBattlePostKey {

	/// <summary>
	/// ユーザID
	/// </summary>
	public const string USERID = "userid";

	/// <summary>
	/// ユーザを襲撃する日時
	/// </summary>
	public const string USERBATTLETIME  = "time";

	/// <summary>
	/// PVPタイプ
	/// </summary>
	public const string USERBATTLETYPE  = "type";

	/// <summary>
	/// 戦闘地図
	/// </summary>
	public const string USERBATTLEMAP  = "map";

	/// <summary>
	/// 使用傭兵1(ユーザ)
	/// </summary>
	public const string USERBATTLEUSERMERC1 = "usermerc1";

	/// <summary>
	/// 使用傭兵2(ユーザ)
	/// </summary>
	public const string USERBATTLEUSERMERC2 = "usermerc2";

	/// <summary>
	/// 使用傭兵3(ユーザ)
	/// </summary>
	public const string USERBATTLEUSERMERC3 = "usermerc3";

	/// <summary>
	/// 使用傭兵4(ユーザ)
	/// </summary>
	public const string USERBATTLEUSERMERC4 = "usermerc4";

	/// <summary>
	/// 使用傭兵5(ユーザ)
	/// </summary>
	public const string USERBATTLEUSERMERC5 = "usermerc5";
  }


  /// <summary>
  /// サーバへのリクエストを扱うクラスです。
  /// </summary>
  public class UserBattlePostDomain {
    /// <summary>
    /// ユーザ戦闘追加を追加するAPI
    /// </summary>
    public const string USERBATTLEBATTLEADDSERVICE = "userbattleadd_.php";

    /// <summary>
    /// ユーザ戦闘追加を削除するAPI
    /// </summary>
    public const string USERBATTLEBATTLEDELSERVICE = "userbattledel_.php";
    
	/// <summary>
    /// ユーザ戦闘追加を取得するAPI
    /// </summary>
    public const string USERBATTLEBATTLEGETSERVICE = "userbattleget_.php";

  }

}
