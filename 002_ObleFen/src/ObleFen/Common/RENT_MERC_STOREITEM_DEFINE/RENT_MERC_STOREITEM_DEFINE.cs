namespace ObleFen.Common.RENT_MERC_STOREITEM_DEFINE {
  /// <summary>
  /// POST keys for the mercenary rental store, used with MERCENARYRENTSTORE_SERVICE.
  /// </summary>
  public class RentMercItemPostKey {
    /// <summary>
    /// 購入したいアイテムID
    /// </summary>
    public const string RENCMERCSTOREID = "rentmercstoreid";
  }


  /// <summary>
  /// サーバへのリクエストを扱うクラスです。
  /// </summary>
  public class RentMercPostDomain {
    /// <summary>
    /// 傭兵レンタルストアのAPI
    /// </summary>
    public const string MERCENARYRENTSTORE_SERVICE = "mercenaryrentstore_.php";
  }
}
