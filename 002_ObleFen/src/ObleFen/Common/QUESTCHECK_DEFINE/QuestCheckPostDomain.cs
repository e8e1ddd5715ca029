namespace ObleFen.Common.QUESTCHECK_DEFINE {
  /// <summary>
  /// サーバへのリクエストを扱うクラスです。
  /// </summary>
  public class QuestCheckPostDomain {

    /// <summary>
    /// ゲーム中のクエストで使う値
    /// </summary>
    public const string QUESTCHECK = "getRecordForQuest_.php";
  }
}
