namespace ObleFen.Common.BATTLE_DEFINE {
  /// <summary>
  ///  POSTのKEYを定義します。
  /// </summary>
  public class BattlePostKey {


    /// <summary>
    /// 戦闘時に可能性のあるマスターID(兵士)
    /// </summary>
    public const string MERCID1 = "mercid1";

    /// <summary>
    /// 戦闘時に可能性のあるマスターID(兵士)
    /// </summary>
    public const string MERCID2 = "mercid2";

    /// <summary>
    /// 戦闘時に可能性のあるマスターID(兵士)
    /// </summary>
    public const string MERCID3 = "mercid3";

    /// <summary>
    /// 戦闘時に可能性のあるマスターID(兵士)
    /// </summary>
    public const string MERCID4 = "mercid4";

    /// <summary>
    /// 戦闘時に可能性のあるマスターID(兵士)
    /// </summary>
    public const string MERCID5 = "mercid5";

    /// <summary>
    /// 何人ユニットが出たが?
    /// </summary>
    public const string MERCTROOP1 = "merctroop1";

    /// <summary>
    /// 何人ユニットが出たが?
    /// </summary>
    public const string MERCTROOP2 = "merctroop2";

    /// <summary>
    /// 何人ユニットが出たが?
    /// </summary>
    public const string MERCTROOP3 = "merctroop3";

    /// <summary>
    /// 何人ユニットが出たが?
    /// </summary>
    public const string MERCTROOP4 = "merctroop4";

    /// <summary>
    /// 何人ユニットが出たが?
    /// </summary>
    public const string MERCTROOP5 = "merctroop5";

    /// <summary>
    /// マスター経験値
    /// </summary>
    public const string MERCEXP1 = "mercexp1";

    /// <summary>
    /// マスター経験値
    /// </summary>
    public const string MERCEXP2 = "mercexp2";

    /// <summary>
    /// マスター経験値
    /// </summary>
    public const string MERCEXP3 = "mercexp3";

    /// <summary>
    /// マスター経験値
    /// </summary>
    public const string MERCEXP4 = "mercexp4";

    /// <summary>
    /// マスター経験値
    /// </summary>
    public const string MERCEXP5 = "mercexp5";

    /// <summary>
    /// 戦闘終了後, 得た食料(PVEの場合)
    /// </summary>
    public const string FOODGAIN = "foodgain";

    /// <summary>
    /// 戦闘終了後, 得た水(PVEの場合)
    /// </summary>
    public const string WATERGAIN = "watergain";

    /// <summary>
    /// 戦闘終了後, 得た木材(PVEの場合)
    /// </summary>
    public const string WOODGAIN = "woodgain";

    /// <summary>
    /// 戦闘終了後, 得た鉱石(PVEの場合)
    /// </summary>
    public const string MATERIALGAIN = "materialgain";

    /// <summary>
    /// 戦闘終了後, 得たクリスタル(PVEの場合)
    /// </summary>
    public const string CRYSTALGAIN = "crystalgain";


    /// <summary>
    /// プレイヤーが成し遂げたイベントフラグ //クエスト系
    /// </summary>
    public const string PLAYERCONQUERS = "playerconquers";

    /// <summary>
    /// 戦闘のターゲットパラメータ
    /// </summary>
    public const string TARGETPARAMS = "targetparams";

    /// <summary>
    /// 戦闘のタイプパラメータ
    /// </summary>
    public const string TYPEPARAMS = "battletype";

    /// <summary>
    /// リポート(タイトル)
    /// </summary>
    public const string REPORTTITLE = "reporttitle";

    /// <summary>
    /// リポート(詳細)
    /// </summary>
    public const string REPORTDETAILS = "reportdetails";


    /// <summary>
    /// リポート(タイトル)(自分がPVPしたときのみ必要)
    /// </summary>
    public const string REPORTENEMYTITLE = "reportdefencetitle";

    /// <summary>
    /// リポート(詳細)(自分がPVPしたときのみ必要)
    /// </summary>
    public const string REPORTENEMYDETAIL = "reportdefencedetail";

    /// <summary>
    /// 戦闘した地図ID
    /// </summary>
    public const string ARMYMERCSTRIKEMAP = "mapid";

    /// <summary>
    /// 戦闘者のマスターNoのフォーマット
    /// </summary>
    public const string MERCSTRIKEIDFORMAT = "mercid{0}";

    /// <summary>
    /// 戦闘者の人数（ユニット数）のフォーマット
    /// </summary>
    public const string MERCFIINIALUNITSFORMAT = "mercid{0}units";

    /// <summary>
    /// 戦闘者の傭兵団隊数
    /// </summary>
    public const string MERCSTRIKECOUNT = "merccount";

    /// <summary>
    /// 戦闘者のマスターNoのフォーマット
    /// </summary>
    public const string ENEMIESTRIKEIDFORMAT = "enemy{0}";

    /// <summary>
    /// 戦闘者の人数（ユニット数）のフォーマット
    /// </summary>
    public const string ENEMIESFIINIALUNITSFORMAT = "enemy{0}units";


    /// <summary>
    /// 戦闘の敵傭兵団隊数
    /// </summary>
    public const string ENEMIESSTRIKECOUNT = "enemycount";

	/// <summary>
	/// 兵士補充時全ての足りない人数を補充するかどうか
	/// </summary>
    public const string CONSCRIPTALL = "conscriptall";

  }


  /// <summary>
  /// サーバへのリクエストを扱うクラスです。
  /// </summary>
  public class BattlePostDomain {
    /// <summary>
    /// 戦争時にユニットの強さ修正して、帰還したらアイテム(PVE)
    /// 
    /// </summary>
    public const string ARMYBATTLECONSUMESERVICE = "atkarmybattleconsume_.php";

    /// <summary>
    /// 戦争時にユニットを出撃するAPI(PVE)
    /// </summary>
    public const string ARMYBATTLESTARTSERVICE = "atkarmybattlestart_.php";

    /// <summary>
    /// 出撃したユニットを帰還することを試すAPI
    /// </summary>
    public const string ARMYBATTLECHKSERVICE = "atkarmybattlechk_.php";

    /// <summary>
    /// 出撃したユニットを帰還することを試すAPI
    /// </summary>
    public const string WORLDBATTLECHKSERVICE = "worldbattlechk_.php";

    /// <summary>
    /// 世界地図戦闘時間の短縮
    /// </summary>
    public const string WORLDBATTLESPEEDUPSERVICE = "worldbattlespeedup_.php";

    /// <summary>
    /// 世界地図戦闘軍の撤退
    /// </summary>
    public const string WORLDBATTLECANCELSERVICE = "worldbattlecancel_.php";

    /// <summary>
    /// 出撃したユニット帰還することDBに反映するAPI
    /// </summary>
    public const string WORLDBATTLESTARTSERVICE = "worldbattlestart_.php";


    /// <summary>
    /// 撤退時の処理のAPI
    /// </summary>
    public const string WORLDBATTLECONFIRMSERVICE = "worldbattleconfirm_.php";

    /// <summary>
    /// Parallels WORLDBATTLECHKSERVICE for the occupy flow. Only the identifier may be renamed
    /// freely; the string value is the server endpoint name and must match it exactly.
    /// </summary>
    public const string OCCUPYBATTLECHKSERVICE = "occupybattlechk_.php";

    /// <summary>
    /// Speed-up for an occupy battle, the counterpart of WORLDBATTLESPEEDUPSERVICE. Use the
    /// identifier spelling as it stands, since callers reference this exact name.
    /// </summary>
    public const string OCCUPYBATTLESPEEDIUPSERVICE = "occupybattlespeedup_.php";
    /// <summary>
    /// Withdraws an occupy battle, like WORLDBATTLECANCELSERVICE does for world-map battles.
    /// </summary>
    public const string OCCUPYBATTLECANCELSERVICE = "occupybattlecancel_.php";


    /// <summary>
    /// Starts an occupy battle. It follows the same chk, speedup, cancel, start and confirm set as
    /// the WORLDBATTLE endpoints above.
    /// </summary>
    public const string OCCUPYBATTLESTARTSERVICE = "occupybattlestart_.php";


    /// <summary>
    /// Confirms an occupy battle, the counterpart of WORLDBATTLECONFIRMSERVICE.
    /// </summary>
    public const string OCCUPYBATTLECONFIRMSERVICE = "occupybattleconfirm_.php";

    /// <summary>
    /// Speeds up the return trip to town. It is not tied to either the world or the occupy prefix.
    /// </summary>
    public const string BACKTOWNSPEEDUPSERVICE = "backtownspeedup_.php";

    /// <summary>
    /// ユニットの配置API
    /// </summary>
    public const string OCCUPYMERCCONSCRIPTTERRITORY = "occupymercconscriptterritory_.php";

    /// <summary>
    /// Occupation status check. This is separate from OCCUPYBATTLECHKSERVICE, which checks the
    /// battle rather than the occupation itself.
    /// </summary>
    public const string OCCUPYCHKSERVICE = "occupychk_.php";

    /// <summary>
    /// Completes an occupation. Its value sits beside OCCUPYCHKSERVICE and OCCUPYCANCELSERVICE as a
    /// chk, done, cancel trio.
    /// </summary>
    public const string OCCUPYDONESERVICE = "occupydone_.php";

    /// <summary>
    /// Cancels an occupation. Keep this distinct from OCCUPYBATTLECANCELSERVICE, which withdraws
    /// the battle.
    /// </summary>
    public const string OCCUPYCANCELSERVICE = "occupycancel_.php";





  }

}
