namespace ObleFen.Common.USER_DEFINE {
  /// <summary>
  ///  POSTのKEYを定義します。
  /// </summary>
  public class UserPostKey {

    /// <summary>
    /// 個人紹介
    /// </summary>
    public const string USERINTRODUCTION = "introduction";
  }


  /// <summary>
  /// サーバへのリクエストを扱うクラスです。
  /// </summary>
  public class UserPostDomain {
    /// <summary>
    /// ユーザ情報更新API
    /// </summary>
    public const string USERINTRODUCTIONSETSERVICE = "userintroductionset_.php";


	/// <summary>
	/// ユーザ名前検索APIのパラメータ
	/// </summary>
	public const string USEFRIENDDATASEARCHSERVICE = "userfrienddatasearch_.php";

	/// <summary>
	/// 全ての士官が称号合ってるかどうかのAPI異常か?
	/// </summary>
	public const string LIEUTENANTRECORDDATASSERVICE = "lieutenantrecorddatas_.php";
  }
}
