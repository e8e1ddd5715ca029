namespace ObleFen.Common.TOWN_DEFINE {
  /// <summary>
  ///  POSTのKEYを定義します。
  /// </summary>
  public class TownPostKey {

    /// <summary>
    /// 交換資源タイプ
    /// </summary>
    public const string MARKETFROMRESORCE = "exchangetype";

    /// <summary>
    /// 交換資源額
    /// </summary>
    public const string MARKETFROMRESORCEVALUE = "exchangevalue";

    /// <summary>
    /// 交換先資源タイプ
    /// </summary>
    public const string MARKETTORESORCE = "exchangetargettype";
  }


  /// <summary>
  /// サーバへのリクエストを扱うクラスです。
  /// </summary>
  public class TownPostDomain {

    /// <summary>
    /// 食料増加の生産API
    /// </summary>
    public const string TOWNRESOURCEINCSERVICE = "townresourceinc_.php";

    /// <summary>
    /// 市場交換のAPI
    /// </summary>
    public const string TOWNMARKETSERVICE = "marketexchange_.php";

  }   
}
