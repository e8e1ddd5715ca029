namespace ObleFen.Common.ANDROIDNOTIFY_DEFINE {
  /// <summary>
  ///  プッシュトークンのKEY
  /// </summary>
  public class AndroidNotufyPostKey {

    /// <summary>
    /// Androidのデバイストークン
    /// </summary>
    public const string REGISTARTIONID = "registrationid";

  }


  /// <summary>
  /// サーバへのリクエストを扱うクラスです。
  /// </summary>
  public class AndroidNotufyPostDomain {
    /// <summary>
    /// アンドロイドにdeviceTokenを登録に使うAPI
    /// </summary>
    public const string ANDROIDNOTIFYTOKENCHK = "androidnotifytokenchk_.php";
  }

}
