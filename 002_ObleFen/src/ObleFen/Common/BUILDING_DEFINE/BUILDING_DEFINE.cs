namespace ObleFen.Common.BUILDING_DEFINE {
  /// <summary>
  ///  POSTのKEYを定義します。
  /// </summary>
  public class BuildingPostKey {

    /// <summary>
    /// 建物を作る1-2
    /// </summary>
    public const string BUILDINQACTION = "qaction";

    /// <summary>
    /// 建物を作る2
    /// </summary>
    public const string BUILDINGTYPE = "buildingtype";

    /// <summary>
    /// 建物を作る2
    /// </summary>
    public const string BUILDINGTILEX = "buildingtilex";

    /// <summary>
    /// 建物を作る2
    /// </summary>
    public const string BUILDINGTILEY = "buildingtiley";

  }


  /// <summary>
  /// サーバへのリクエストを扱うクラスです。
  /// </summary>
  public class BuildingPostDomain {
    /// <summary>
    /// 建物追加API
    /// </summary>
    public const string BUILDINGADDSERVICE = "buildingqadd_.php";

    /// <summary>
    /// 構築キャンセルAPI
    /// </summary>
    public const string BUILDINGCANCELSERVICE = "buildingqcancel_.php";

    /// <summary>
    /// 構築可能チェック
    /// </summary>
    public const string BUILDINGCHECKSERVICE = "buildingqchk_.php";

    /// <summary>
    /// 建物構築完了API
    /// </summary>
    public const string BUILDINGDONESERVICE = "buildingqdone_.php";
  }

}
