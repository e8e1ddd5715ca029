namespace ObleFen.Common.REPORT_DEFINE {
  /// <summary>
  ///  POSTのKEYを定義します。
  /// </summary>
  public class ReportPostKey {

    /// <summary>
    /// レポートの種類
    /// </summary>
    public const string REPORTTYPE = "type";

	/// <summary>
	/// 読んだ戦闘レポートID一覧
	/// </summary>
    public const string READBATTLEREPORT = "readbattleids";

	/// <summary>
	/// 読んだ冒険レポートID一覧
	/// </summary>
	public const string READADVENTUREREPORT = "readadventureids";

	/// <summary>
	/// 削除する戦闘レポートID一覧
	/// </summary>
	public const string DELBATTLEREPORT = "delbattleids";

	/// <summary>
	/// 削除する冒険レポートID一覧
	/// </summary>
	public const string DELADVENTUREREPORT = "deladventureids";

	
	/// <summary>
	/// どっちページ
	/// </summary>
	public const string REPORTPAGE = "reportpage";
  }

  /// <summary>
  /// サーバへのリクエストを扱うクラスです。
  /// </summary>
  public class ReportPostDomain {

    /// <summary>
    /// レポートALL取得API
    /// </summary>
    public const string REPORTALLGETSERVICE = "reportallget_.php";

	/// <summary>
	/// レポート取り扱いAPI
	/// </summary>
	public const string REPORTDEALSERVICE = "reportdeal_.php";
  }
}
