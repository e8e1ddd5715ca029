namespace ObleFen.Common.QUEST_DEFINE {
  /// <summary>
  ///  POSTのKEYを定義します。
  /// </summary>
  public class QuestPostKey {


    /// <summary>
    /// 申し込んだ1
    /// </summary>
    public const string QUESTACCEPTNUMBER = "datanumber";


    /// <summary>
    /// 完了だ1
    /// </summary>
    public const string QUESTCOMPLETENUMBER = "completenumber";

	/// <summary>
	/// 完了だ1
	/// </summary>
    public const string QUESTMERCUID = "questmercuid";
  }


  /// <summary>
  /// サーバへのリクエストを扱うクラスです。
  /// </summary>
  public class QuestPostDomain {

    /// <summary>
    /// クエスト完了するAPI
    /// </summary>
    public const string QUESTCOMPLETESERVICE = "questcomplete_.php";
  }

}
