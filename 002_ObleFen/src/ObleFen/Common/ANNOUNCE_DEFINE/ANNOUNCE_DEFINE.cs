using UnityEngine;

namespace ObleFen.Common.ANNOUNCE_DEFINE {
  /// <summary>
  ///  POSTのKEYを定義します。
  /// </summary>
  public class AnnouncePostKey {

  }


  /// <summary>
  /// サーバへのリクエストを扱うクラスです。
  /// </summary>
  public class AnnouncePostDomain {
    /// <summary>
    /// アナウンスのAPI
    /// </summary>
    public const string SERVERANNOUNCESERVICE = "serverannounce_.php";
  }
}
