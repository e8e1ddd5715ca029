namespace ObleFen.Common.LOGINGIFTDEFINE {
  /// <summary>
  ///  POSTのKEYを定義します。
  /// </summary>
  public class LoginGiftPostKey {


  }


  /// <summary>
  /// サーバへのリクエストを扱うクラスです。
  /// </summary>
  public class LoginGiftDomain {
    /// <summary>
    /// ログインギフトのAPI
    /// </summary>
    public const string SERVERGETLOGINGIFTDATA = "getlogingiftrecord_.php";
  }

}
