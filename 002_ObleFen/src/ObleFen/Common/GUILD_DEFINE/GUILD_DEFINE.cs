namespace ObleFen.Common.GUILD_DEFINE {
  /// <summary>
  ///  POSTのKEYを定義します。
  /// </summary>
  public class GuildPostKey {

    /// <summary>
    /// POST key for the guild announcement text, sent with GUILDANNOUNCESERVICE. Keys here are
    /// plain field names read by the server, so changing a value breaks the request. Several keys
    /// in this class, such as "food" or "wood", are generic words that other request classes may
    /// also use.
    /// </summary>
    public const string GUILDANNOUNCE = "announce";

    /// <summary>
    /// ギルド取替文(食料)
    /// </summary>
    public const string GUILDFOODCONTRIB = "food";

    /// <summary>
    /// ギルド取替文(水)
    /// </summary>
    public const string GUILDWATERCONTRIB = "water";

    /// <summary>
    /// ギルド取替文(木材)
    /// </summary>
    public const string GUILDWOODCONTRIB = "wood";

    /// <summary>
    /// ギルド取替文(鉱石)
    /// </summary>
    public const string GUILDMATERIALCONTRIB = "material";

	/// <summary>
	/// ギルド推放するユーザーID
	/// </summary>
	public const string KICKUSERID = "kickuserid";
	
	/// <summary>
	/// ギルド状態変更するユーザーID
	/// </summary>
    public const string MEMBERNAME = "membername";

	/// <summary>
	/// ギルド状態変更するステータス
	/// </summary>
	public const string RANKOPERATE = "rankoperate";
	
	/// <summary>
	/// ギルド名前(answer オブジェクト)
	/// </summary>
	public const string GUILDNAME = "guildname";
	
	/// <summary>
	/// 初回加入申請処理のステータス
	/// </summary>
	public const string PROCESSSTATES = "processstates";
	
	/// <summary>
	/// 初回加入申請処理するユーザー
	/// </summary>
	public const string PROCESSUSERNAME = "processname";
	
	/// <summary>
	/// 初回加入申請処理するメッセージID一覧
	/// </summary>
	public const string PROCESSMESSAGEIDS = "processmessageid";
	
	/// <summary>
	/// 最後に招待を見た時間
	/// </summary>
	public const string FINALREQUESTTIME = "finalrequesttime";
	

	/// <summary>
	/// 送信フェイスID
	/// </summary>
	public const string MESSAGEFACE = "messageface";

	/// <summary>
	/// 送信ターゲット
	/// </summary>
	public const string MESSAGETARGET = "messagetarget";

	/// <summary>
	/// 送信コンテント
	/// </summary>
	public const string MESSAGECONTENTTARGET = "messagecontent";

  }


  /// <summary>
  /// サーバへのリクエストを扱うクラスです。
  /// </summary>
  public class GuildPostDomain {

    /// <summary>
    /// ユーザーが既に加入申請しております
    /// </summary>
    public const string GUILDALLREADYJOINEDSERVICE = "guildallreadyjoined_.php";

    /// <summary>
    /// 新規ギルド作成する
    /// </summary>
    public const string GUILDCREATESERVICE = "guildcreate_.php";

    /// <summary>
    /// ギルド加入ユーザーリストを取得するAPI
    /// </summary>
    public const string GUILDJOINMEMBERSERVICE = "guildjoinedmembersget_.php";

    /// <summary>
    /// ユーザーが加入申請したデータリストを取得するAPI
    /// </summary>
    public const string GUILDJOINREGUESTGETSERVICE = "guildjoinrequestget_.php";

    /// <summary>
    /// ユーザーが加入申請処理するAPI
    /// </summary>
    public const string GUILDJOINREGUESTPROCESSSERVICE = "guildjoinrequestprocess_.php";

    /// <summary>
    /// ユーザー加入申請(ギルド)リストを取得するAPI
    /// </summary>
    public const string GUILDUSERJOINREQUESTGETSERVICE = "guilduserjoinrequestget_.php";

    /// <summary>
    /// ユーザー加入申請(ギルド)を処理するAPI
    /// </summary>
    public const string GUILDUSERJOINREGUESTPROCESSSERVICE = "guilduserjoinrequestprocess_.php";

    /// <summary>
    /// 検索ギルド詳細(名前)を取得するAPI
    /// </summary>
    public const string GUILDSEARCHDETAILSWITHNAMESERVICE = "guildsearchdetailwithname_.php";

    /// <summary>
    /// ギルドへの貢献処理ができるAPI	
    /// </summary>
    public const string GUILDCONTRIBUTESERVICE = "guildcontribute_.php";

    /// <summary>
    /// ギルド削除
    /// </summary>
    public const string GUILDDELETESERVICE = "guilddelete_.php";

    /// <summary>
    /// ギルド案内の更改
    /// </summary>
    public const string GUILDANNOUNCESERVICE = "guildannounce_.php";

    /// <summary>
    /// ギルドメンバー詳細情報を取得するAPI
    /// </summary>
    public const string GUILDCOMBINEMEMBERDETAILSERVICE = "guildcombinememberdetial_.php";

    /// <summary>
    /// ギルドメッセージ取得
    /// </summary>
    public const string GUILDMESSAGEGETSERVICE = "guildmessageget_.php";

    /// <summary>
    /// ギルドメッセージ送信
    /// </summary>
    public const string GUILDMESSAGESENDSERVICE = "guildmessagesend_.php";

    /// <summary>
    /// ギルドメッセージ削除
    /// </summary>
	public const string GUILDMESSAGEDELETESERVICE = "guildmessagedelete_.php";

    /// <summary>
    /// ギルドメンバー推放
    /// </summary>
	public const string GUILDKICKSERVICE = "guildkick_.php";

    /// <summary>
    /// ギルドメンバー状態変更
    /// </summary>
	public const string GUILDRANKOPERATESERVICE = "guildrankoperate_.php";
  }
}
