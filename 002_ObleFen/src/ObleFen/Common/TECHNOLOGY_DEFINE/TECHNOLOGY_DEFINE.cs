namespace ObleFen.Common.TECHNOLOGY_DEFINE {
  /// <summary>
  ///  POSTのKEYを定義します。
  /// </summary>
  public class TechnologyPostKey {

	/// <summary>
	/// 研究タイプ1-1
	/// </summary>
	public const string TECHNOLOGYTYPE = "technologytype";
	

	/// <summary>
	/// 研究タイプ1-2(移動とか物理を研究するのかの部分)
	/// </summary>
	public const string TYPE = "type";


	/// <summary>
	/// 研究ユニットを研究する場合、ユニットのタイプを指定する
	/// </summary>
	public const string UNITTYPE = "unittype";

	/// <summary>
	/// POST key for an end time in technology requests. The value is sent under the field name
	/// "endtime", so changing the string changes what the server receives.
	/// </summary>
	public const string ENDTIME = "endtime";
  }


  /// <summary>
  /// サーバへのリクエストを扱うクラスです。
  /// </summary>
  public class TechnologyPostDomain {
    /// <summary>
    /// 科学技術アップグレードを取得するAPI
    /// </summary>
    public const string TECHNOLOGYFORBUILDUPSERVICE = "technologyforbuildup_.php";

    /// <summary>
    /// 科学技術アップグレードできるか確認するAPI
    /// </summary>
    public const string TECHNOLOGYFORBUILDCHKSERVICE = "technologyforbuildchk_.php";

    /// <summary>
    /// 科学技術アップグレードが安定かとうか
    /// </summary>
    public const string TECHNOLOGYFORBUILDDONESERVICE = "technologyforbuilddone_.php";

  }

}
