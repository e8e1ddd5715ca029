namespace ObleFen.Common.GOLDSTOREITEM_DEFINE {
  /// <summary>
  ///  POSTのKEYを定義します。
  /// </summary>
  public class GoldStoreItemPostKey {

    /// <summary>
    /// アイテム購入で使う
    /// </summary>
    public const string GOLDSTOREID = "goldstoreid";

    /// <summary>
    /// どっち通貨で購入する
    /// </summary>
    public const string CURRENCYTYPE = "currencytype";

    /// <summary>
    /// 購入できたアイテム
    /// </summary>
    public const string RECEIVEDGOLDSTOREITEMS = "dataallitem";

  }


  /// <summary>
  /// サーバへのリクエストを扱うクラスです。
  /// </summary>
  public class GoldStoreItemPostDomain {
    /// <summary>
    /// アイテムを購入するAPI
    /// </summary>
    public const string GOLDSTOREITEM_SERVICE = "itempurchase_GoldStore_.php";
  }

}
