namespace ObleFen.Common.ITEM_DEFINE {
  /// <summary>
  ///  POSTのKEYを定義します。
  /// </summary>
  public class ItemPostKey {
    /// <summary>
    /// アイテム
    /// </summary>
    public const string ITEMSPECDATANUM = "itemspecdatanum";

    /// <summary>
    /// アイテム
    /// </summary>
    public const string DATANUMBER = "datanumber";

    /// <summary>
    /// アイテム装備API(KEY1: アイテムId)
    /// </summary>
    public const string EQUIPITEMID = "itemid";

    /// <summary>
    /// アイテム装備API(KEY2: 傭兵団Id)
    /// </summary>
    public const string EQUIPMERCID = "mercid";

    /// <summary>
    /// アイテムネーム
    /// </summary>
    public const string NAME = "name";

	/// <summary>
	/// アイテムストアID(マスタ)
	/// </summary>
	public const string ITEMSTOREID = "itemstoreid";

	/// <summary>
	/// アイテム拡張パラメータIDのゲットするアイテムTYPE
	/// </summary>
	public const string ITEMSTOREEXPARAM = "exparam";
	
	/// <summary>
	/// ゲットするアイテムTYPE
	/// </summary>
	public const string GETITEMTYPE = "getitemtype";
	
	/// <summary>
	/// ゲットするアイテムパラメータ
	/// </summary>
	public const string PARAMETER = "parameter";

	/// <summary>
	/// マスターID
	/// </summary>
	public const string MERCID = "mercid";

	/// <summary>
	/// シリアルコード
	/// </summary>
	public const string SERIALCODE = "serialcode";
  }


  /// <summary>
  /// サーバへのリクエストを扱うクラスです。
  /// </summary>
  public class ItemPostDomain {

    /// <summary>
    /// アイテム購入API
    /// </summary>
    public const string ITEMPURSERVICE = "itempurchase_.php";

	/// <summary>
	/// アイテムストアから購入等API
	/// </summary>
	public const string ITEMSTOREBUYSERVICE = "itemstorebuy_.php";
	
	/// <summary>
	/// アイテム削除API
	/// </summary>
	public const string ITEMEDELSERVICE = "itemdel_.php";

	/// <summary>
	/// アイテムを使うAPI
	/// </summary>
	public const string ITEMEUSESERVICE = "itemuse_.php";

	/// <summary>
	/// アイテムをゲットするAPI
	/// </summary>
	public const string GETITEMSERVICE = "getitem_.php";
	
	/// <summary>
	/// シリアルコードAPI
	/// </summary>
    public const string SERIALCODEINPUTSERVICE = "serialcodeinput_.php";

    /// <summary>
    /// 名前変更フラグ変更API
    /// </summary>
    public const string ITEMCHANGENAME = "changename_.php";
  }

}
