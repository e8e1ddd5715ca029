namespace ObleFen.Common.MERCENARY_DEFINE {
  /// <summary>
  ///  POSTのKEYを定義します。
  /// </summary>
  public class MercenaryPostKey {
		/// <summary>
		/// 徴兵したい兵士ID
		/// </summary>
		public const string CONSCRIPTMERCID = "conscriptmercid";
		
		/// <summary>
		/// 追加したい兵士の数
		/// </summary>
		public const string CONSCRIPTMERCCOUNT = "conscriptcount";


		/// <summary>
		/// リクルート兵士の隊数
		/// </summary>
		public const string CONSCRIPTMERCUNITNUM = "conscriptunitnum";
		
		/// <summary>
		/// リクルート兵士の種類
		/// </summary>
		public const string CONSCRIPTTYPE = "conscripttype";
		
		/// <summary>
		/// 採用したい兵士ID
		/// </summary>
		public const string MERCRECRUITTYPE = "recruittype";
		
		/// <summary>
		/// 通貨種類
		/// </summary>
		public const string MERCRECRUITCURRENCYTYPE = "currencytype";

		/// <summary>
		/// クビしたい兵士IDのKEY
		/// </summary>
		public const string MERCDISMISSID = "dismissmercid";

		/// <summary>
		/// クエストキャンセルしたい兵士IDのKEY
		/// </summary>
		public const string CANCELMERCID = "cancelmercid";

		/// <summary>
		/// クエスト (完成/訓練完了/クビ)したい兵士IDのKEY
		/// </summary>
		public const string DONEMERCID = "donemercid";

		/// <summary>
		/// リクエット1金処理IDのKEY
		/// </summary>
		public const string DONEGOLD = "donegold";

		/// <summary>
		/// 親密度兵士のKEY(いつも軍をすること)
		/// </summary>
		public const string TOMERCID = "tomercid";

		/// <summary>
		/// 親密度兵士のKEY(いつも軍をすること)
		/// </summary>
		public const string FROMMERCID = "frommercid";

		/// <summary>
		/// 兵スぅ習得スキル数のKEY
		/// </summary>
		public const string SKILLDATANUM = "skilldatanum";

		/// <summary>
		/// 兵スぅ習得スキルID
		/// </summary>
		public const string SKILLID = "msid";

		/// <summary>
		/// スキルe所有ID
		/// </summary>
		public const string SKILLOWNERID = "mid";

		/// <summary>
		/// クリスタルタイプ
		/// </summary>
		public const string CURRENCYTYPE = "currencytype";

		/// <summary>
		/// 上昇データID
		/// </summary>
		public const string RATEADDID = "ratedataid";

		/// <summary>
		/// Lock兵士ID
		/// </summary>
		public const string MERCLOCK = "merclock";

        /// <summary>
        /// おかしい hidden ID
        /// </summary>
        public const string ACTIVITYMERCID = "activitymercid";

        /// <summary>
        /// 兵士チェック
        /// </summary>
        public const string ACTIVECOUNTCHECK = "mercCountClient";

		/// <summary>
		/// 兵士隊派遣グループ
		/// </summary>
		public const string ADVENTUREGROUP = "adventuregroup";

		/// <summary>
		/// 戦争時生産した食料
		/// </summary>
		public const string FOODGAIN = "foodgain";

		/// <summary>
		/// 戦争時生産した水
		/// </summary>
		public const string WATERGAIN = "watergain";

		/// <summary>
		/// 戦争時生産した木材
		/// </summary>
		public const string WOODGAIN = "woodgain";

		/// <summary>
		/// 戦争時生産した鉱石
		/// </summary>
		public const string MATERIALGAIN = "materialgain";

		/// <summary>
		/// 戦争時生産したクリスタル
		/// </summary>
		public const string CRYSTALGAIN = "crystalgain";

		/// <summary>
		/// 戦争時増加したお気に入り度
		/// </summary>
		public const string MERCNICEGAIN = "mercnicegain";

		/// <summary>
		/// 戦争時増加した兵士隊に経験値
		/// </summary>
		public const string MERCEXPGAIN = "mercexpgain";

		/// <summary>
		/// 戦争時減少する兵士隊のHP
		/// </summary>
		public const string MERCHPCOST = "merchpcost";

		/// <summary>
		/// 戦争時増加した天国に経験値
		/// </summary>
		public const string PLAYEREXPGAIN = "playerexpgain";
		/// <summary>

		/// 揮う指揮ポイントID
		/// </summary>
		public const string POINTSETMERCID = "mercid";

		/// <summary>
		/// 揮う指揮ポイント攻撃力
		/// </summary>
		public const string POINTATK = "atkpoints";

		/// <summary>
		/// 揮う指揮ポイントプレイヤー
		/// </summary>
		public const string POINTDEF = "defpoints";

		/// <summary>
		/// 揮う指揮ポイント命令
		/// </summary>
		public const string POINTLEADERSHIP = "leadershippoints";
	}


  /// <summary>
  /// サーバへのリクエストを扱うクラスです。
  /// </summary>
  public class MercenaryPostDomain {

    /// <summary>
    /// 兵士追加と状態情報を取得するAPI
    /// </summary>
    public const string MERCRECRUITSTATESSERVICE = "mercrecruitstates_.php";

	/// <summary>
	/// 兵士を募集できるかのチェックのAPI
	/// (同じAPIはweatherの部分も使っているが、)
	/// </summary>
	public const string MERCCOMPLEXRECRUITABLESERVICE = "merccomplexrecruitable_.php";

    /// <summary>
    /// 兵士を雇うAPI
    /// </summary>
    public const string MERCRECRUITSERVICE = "mercrecruit_.php";

	/// <summary>
	/// 指定した兵士獲得API
	/// </summary>
	public const string MERCCOMPLEXRECRUITSERVICE = "merccomplexrecruit_.php";
	
	/// <summary>
	/// 兵士を首にするAPI
	/// </summary>
	public const string MERCDISMISSSERVICE = "mercdismiss_.php";

    /// <summary>
    /// 兵士を任務に行かせるAPI
    /// </summary>
    public const string MERCADVENTURESERVICE = "mercadventure_.php";

    /// <summary>
    /// 任務をキャンセルするAPI
    /// </summary>
    public const string MERCADVENTURECANCELSERVICE = "mercadventurecancel_.php";

    /// <summary>
    /// 任務達成できるかどうかをチェックするAPI
    /// </summary>
    public const string MERCADVENTURECHKSERVICE = "mercadventurechk_.php";

    /// <summary>
    /// 任務を完了するAPI
    /// </summary>
    public const string MERCADVENTUREDONESERVICE = "mercadventuredone_.php";

    /// <summary>
    /// 兵士を強化できるAPI
    /// </summary>
    public const string MERCCONSCRIPTSERVICE = "mercconscript_.php";

    /// <summary>
    /// 傭兵団部隊の訓練ができるAPI
    /// </summary>
    public const string MERCUNITRANKUPSERVICE = "mercunitrankup_.php";

    /// <summary>
    /// ユニットのランクアップキャンセルAPI
    /// </summary>
    public const string MERCUNITRANKUPCANCELSERVICE = "mercunitrankupcancel_.php";

    /// <summary>
    /// 傭兵訓練できているかのチックのAPI
    /// </summary>
    public const string MERCUNITRANKUPCHKSERVICE = "mercunitrankupchk_.php";


    /// <summary>
    /// 傭兵訓練完了するAPI
    /// </summary>
    public const string MERCUNITRANKUPDONESERVICE = "mercunitrankupdone_.php";

    /// <summary>
    /// 兵士スキル習得APIの実装
    /// </summary>
    public const string MERCCOMPOUNDSKILLADDSERVICE = "merccompoundskilladd_.php";

    /// <summary>
    /// 兵士スキル強化APIの実装
    /// </summary>
    public const string MERCCOMPOUNDSKILLENHSERVICE = "merccompoundskillenh_.php";

    /// <summary>
    /// 兵士スキル削除APIの実装
    /// </summary>
    public const string MERCCOMPOUNDSKILLDELSERVICE = "merccompoundskilldel_.php";

    /// <summary>
    /// 兵士スキル状態確認APIの実装
    /// </summary>
    public const string MERCCOMPOUNDSKILLSTATESSERVICE = "merccompoundskillstates_.php";

	/// <summary>
	/// 兵士ポイント上昇用のAPI
	/// </summary>
    public const string MERCPOINTADDSERVICE = "mercpointadd_.php";

    /// <summary>
    /// 兵士ポインLock設定APIの実装
    /// </summary>
    public const string MERCCHANGELOCKSETSERVICE = "mercchangelock_.php";

    /// <summary>
    /// 親密度ランク取得API
    /// </summary>
    public const string MERCRANKGETSETSERVICE = "mercrankget_.php";

    /// <summary>
    /// クビ成功できるかどうかのチックのAPI
    /// </summary>
    public const string MERCCOUNTCHECKSERVICE = "merc_dismiss_check_.php";

  }


}
