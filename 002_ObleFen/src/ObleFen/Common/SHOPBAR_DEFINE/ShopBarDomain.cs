namespace ObleFen.Common.SHOPBAR_DEFINE {
  /// <summary>
  /// サーバへのリクエストを扱うクラスです。
  /// </summary>
  public class ShopBarDomain {
    /// <summary>
    /// 採用できる兵士を探すAPI
    /// </summary>
    public const string MERCENARIESRECRUITABLESERVICE = "mercenariesrecruitable_.php";

    /// <summary>
    /// 獲得できるアイテムのAPI
    /// </summary>
    public const string STOREPURCHASEABLESERVICE = "storepruchaseable_.php";
  }
}
