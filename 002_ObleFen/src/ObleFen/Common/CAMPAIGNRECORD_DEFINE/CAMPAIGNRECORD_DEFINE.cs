using ObleFen.Common;

namespace ObleFen.Common.CAMPAIGNRECORD_DEFINE {
  /// <summary>
  ///  POSTのKEYを定義します。
  /// </summary>
  public class CampaignRecordPostKey {
  }


  /// <summary>
  /// サーバへのリクエストを扱うクラスです。
  /// </summary>
  public class CampaignRecordPostDomain {
    /// <summary>
    /// 領土情報を取得するAPI
    /// </summary>
    public const string CAMPAIGNRECORDGET = "campaignrecordget_.php";
  }
}
