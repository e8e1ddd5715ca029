namespace ObleFen.Common.LOGIN_DEFINE {
  /// <summary>
  ///  POSTのKEYを定義します。
  /// </summary>
  public class LoginPostKey {

	/// <summary>
	/// クライアントのバージョン
	/// </summary>
    public const string VERSION = "serverversion";

    /// <summary>
    /// デバイスのタイプ
    /// </summary>
    public const string DEVICE = "runtimedevicetype";

    /// <summary>
    /// アソビモID
    /// </summary>
    public const string GARNOREXID = "garnorexauthaccid";

    /// <summary>
    /// アソビモトークン
    /// </summary>
    public const string GARNOREXTOKEN = "garnorexauthtoken";

    /// <summary>
    /// 	JSON 値と共に result 変数を返します。 0は成功です。
    /// </summary>
    public const string RESULT = "result";

    /// <summary>
    /// サーバーから返されたエラーコード
    /// </summary>
    public const string RESULTCODE = "resultcode";

    /// <summary>
    /// サーバーから返されたエラーメッセージ
    /// </summary>
	public const string RESULTMESSAGE = "resultMessage";

    /// <summary>
    /// サーバーから返されたエラーメッセージ
    /// </summary>
    public const string ERROR = "error";

    /// <summary>
    /// サーバーから返された例外
    /// </summary>
    public const string EXCEPTION = "exception";

    /// <summary>
    /// サーバーから返された例外ライン
    /// </summary>
    public const string EXCEPTIONLINE = "errorline";

	/// <summary>
	/// 許可世界地図
	/// </summary>
	public const string ALLOWWORLDMAP = "allowedWorldMap";

	/// <summary>
	/// 世界地図開始時間
	/// </summary>
	public const string WORLDMAPSTARTTIME = "worldmapstarttime";

	/// <summary>
	/// 世界地図終了時間
	/// </summary>
	public const string WORLDMAPCLOSETIME = "worldmapclosetime";

  }


  /// <summary>
  /// サーバへのリクエストを扱うクラスです。
  /// </summary>
  public class LoginPostDomain {

    /// <summary>
    /// ログインAPI
    /// </summary>
    public const string LOGINSERVICE = "serverlogin_.php";

	/// <summary>
	/// チャックログインAPI
	/// </summary>
	public const string LOGIN_CHECK_SERVER = "server_check_login_.php";
  }
}
