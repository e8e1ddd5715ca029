
namespace ObleFen.GameManager.GameRecord
{
	/// <summary>
	/// Values count up implicitly from NonDefine = 0; each member's number is its position, so
	/// inserting anywhere shifts every later key.
	/// </summary>
	public enum GAMERECORDTYPEPARAMS
	{
		NonDefine = 0,

		/// <summary>
		/// The current, total and failure counters come in repeating groups per feature; a new
		/// group goes at the end so earlier numbers stay put.
		/// </summary>
		packageslot,						//存在於背包的持有道具量（目前找不到呼叫)

		packageslotadd,						// 當下可使用的道具上限量
		packageslotbuycount,					// 當次可使用的道具上限量購買次數

		mercenariesslot,						// 存在於任務中心的持有傭兵量
		mercenariesslotadd,					// 當下可使用的傭兵上限量
		mercenariesslotbuycount,				// 當次可使用的傭兵上限量購買次數

		purchaseadventurecount,				// 冒險量購買次數（目前無資料)
		purchasetotaladventurecount,			// 冒險量可使用次數（目前無資料)

		adventurecount,						// 當下可冒險次數
		totaladventurecount,					// 完成冒險次數
		maxadventurecount,					// 當下最大冒險次數

		crusaderecover,						// 當下軍備量
		maxcrusadecount,						// 當下最大軍備量
		purchasecrusaderecovercount,			// 當次軍備量購買次數

		recruitgoldcount,						// 當次黃金召集可召集次數
		recruitgoldtencount,					// 當次黃金召集可召集十連次數
		recruitgoldtenaddcount,				// 當次黃金召集可召集十加一次數
		recruitgoldtotalcount,				// 當次黃金召集已召集次數
		recruitgoldtentotalcount,				// 當次黃金召集已召集十連次數
		recruitgoldtenaddtotalcount,			// 當次黃金召集已召集十加一次數

		recruitgoldexcount,					// 當次黃金Ex召集可召集次數
		recruitgoldextencount,				// 當次黃金Ex召集可召集十連次數
		recruitgoldextenaddcount,				// 當次黃金Ex召集可召集十加一次數
		recruitgoldextotalcount,				// 當次黃金Ex召集已召集次數
		recruitgoldextentotalcount,			// 當次黃金Ex召集已召集十連次數
		recruitgoldextenaddtotalcount,			// 當次黃金Ex召集已召集十加一次數

		recruitcrystalcount,					// 當次水晶召集可召集次數
		recruitcrystaltencount,				// 當次水晶召集可召集十連次數
		recruitcrystaltenaddcount,			// 當次水晶召集可召集十加一次數
		recruitcrystaltotalcount,				// 當次水晶召集已召集次數
		recruitcrystaltentotalcount,			// 當次水晶召集已召集十連次數
		recruitcrystaltenaddtotalcount,		// 當次水晶召集已召集十加一次數

		recruitrewardcount,					// 當次獎勵召集可召集次數
		recruitrewardtencount,				// 當次獎勵召集可召集十連次數
		recruitrewardtenaddcount,				// 當次獎勵召集可召集十加一次數
		recruitrewardtotalcount,				// 當次獎勵召集已召集次數
		recruitrewardtentotalcount,			// 當次獎勵召集已召集十連次數
		recruitrewardtenaddtotalcount,		// 當次獎勵召集已召集十加一次數

		recruitvippointcount,					// 當次VIP召集可召集次數
		recruitvippointtencount,				// 當次VIP召集可召集十連次數
		recruitvippointtenaddcount,			// 當次VIP召集可召集十加一次數
		recruitvippointtotalcount,			// 當次VIP召集已召集次數
		recruitvippointtentotalcount,			// 當次VIP召集已召集十連次數
		recruitvippointtenaddtotalcount,		// 當次VIP召集已召集十加一次數

		/// <summary>
		/// The A and B recruit groups reuse the gold recruit comments but are separate keys with
		/// their own values.
		/// </summary>
		recruitgoldacount,						// 當次黃金召集可召集次數
		recruitgoldatencount,					// 當次黃金召集可召集十連次數
		recruitgoldatenaddcount,				// 當次黃金召集可召集十加一次數
		recruitgoldatotalcount,				// 當次黃金召集已召集次數
		recruitgoldatentotalcount,				// 當次黃金召集已召集十連次數
		recruitgoldatenaddtotalcount,			// 當次黃金召集已召集十加一次數

		recruitgoldbcount,						// 當次黃金召集可召集次數
		recruitgoldbtencount,					// 當次黃金召集可召集十連次數
		recruitgoldbtenaddcount,				// 當次黃金召集可召集十加一次數
		recruitgoldbtotalcount,				// 當次黃金召集已召集次數
		recruitgoldbtentotalcount,				// 當次黃金召集已召集十連次數
		recruitgoldbtenaddtotalcount,			// 當次黃金召集已召集十加一次數

		/// <summary>
		/// The comment names a recruit while the name says discount record; go by the name when
		/// looking it up.
		/// </summary>
		discountrecordcount,					// 當次黃金F召集可召集次數
		discountrecordtotalcount,				// 當次黃金F召集已召集次數

		friendparamsmaxcount,					// 當次可使用的好友數量上限
		friendsendgiftcount,					// 當次可使用的好友贈禮次數

		friendsendgifttotalcount,				// 總共可使用的好友贈禮次數

		mercenaryskillgoldenhcount,							// 當次傭兵技能黃金強化可使用的次數
		mercenaryskillgoldenhfailurecount,						// 當次傭兵技能黃金強化失敗次數

		mercenaryskillgoldenhtotalcount,						// 總共傭兵技能黃金強化的使用次數
		mercenaryskillgoldenhtotalfailurecount,				// 總共傭兵技能黃金強化失敗的使用次數

		mercenaryskillcrystalenhcount,							// 當次水晶技能黃金強化可使用的次數
		mercenaryskillcrystalenhfailurecount,					// 當次水晶技能黃金強化失敗次數

		mercenaryskillcrystalenhtotalcount,					// 總共傭兵技能水晶強化的使用次數
		mercenaryskillcrystalenhtotalfailurecount,				// 總共傭兵技能水晶強化失敗的使用次數

		mercenaryskillgoldaddcount,							// 當次傭兵技能黃金覺醒可使用的次數
		mercenaryskillgoldaddfailurecount,						// 當次傭兵技能黃金覺醒失敗次數

		mercenaryskillgoldaddtotalcount,						// 總共傭兵技能黃金覺醒的使用次數
		mercenaryskillgoldaddtotalfailurecount,				// 總共傭兵技能黃金覺醒失敗的使用次數

		mercenaryskillcrystaladdcount,							// 當次水晶技能黃金覺醒可使用的次數
		mercenaryskillcrystaladdfailurecount,					// 當次水晶技能黃金覺醒失敗次數

		mercenaryskillcrystaladdtotalcount,					// 總共傭兵技能水晶覺醒的使用次數
		mercenaryskillcrystaladdtotalfailurecount,				// 總共傭兵技能水晶覺醒失敗的使用次數

		mercenaryskilldelcount,								// 當次傭兵技能消去可使用的次數
		mercenaryskilldeltotalcount,							// 總共傭兵技能消去的使用次數		

		mercenaryrankupcount,									// 當次傭兵等級開放次數
		mercenaryrankuptotalcount,							// 總共傭兵等級開放的使用次數		

		mercenaryrankupcancelcount,							// 當次傭兵等及開放取消次數
		mercenaryrankupcanceltotalcount,						// 總共傭兵等及開放取消的使用次數	


		crusadebattlecount,									// 當次軍團戰可使用的次數
		crusadebattlefailurecount,								// 當次軍團戰失敗次數

		crusadebattletotalcount,								// 總共軍團戰的使用次數
		crusadebattletotalfailurecount,						// 總共軍團戰失敗的使用次數

		//可控城兵種與全域兵種的控制

		militarysaberownedcount,								// 持有劍兵隊長數量
		militarylancerownedcount,								// 持有槍兵隊長數量
		militaryriderownedcount,								// 持有騎兵隊長數量
		militaryarcherownedcount,								// 持有弓兵隊長數量
		militarycasterownedcount,								// 持有枪兵隊長數量
		militarysaberconscriptcount,							// 當次可使用的劍兵隊長上限數量
		militarylancerconscriptcount,							// 當次可使用的槍兵隊長上限數量
		militaryriderconscriptcount,							// 當次可使用的騎兵隊長上限數量
		militaryarcherconscriptcount,							// 當次可使用的弓兵隊長上限數量
		militarycasterconscriptcount,							// 當次可使用的枪兵隊長上限數量
		militarysaberconscripttotalcount,						// 總共可使用的劍兵隊長上限數量
		militarylancerconscripttotalcount,						// 總共可使用的槍兵隊長上限數量
		militaryriderconscripttotalcount,						// 總共可使用的騎兵隊長上限數量
		militaryarcherconscripttotalcount,						// 總共可使用的弓兵隊長上限數量
		militarycasterconscripttotalcount,						// 總共可使用的枪兵隊長上限數量
		//世界地圖相關資訊

		attackworldwildemptylevelcount,						// 當次可攻打空地的次數
		attackworldwildemptylevelcancelcount,					// 當次可取消的攻打空地次數
		attackworldwildemptylevelfailurecount,					// 當次可攻打空地失敗的次數

		attackworldwildemptyleveltotalcount,					// 總共可攻打空地的次數
		attackworldwildemptylevelcanceltotalcount,				// 總共可取消的攻打空地次數
		attackworldwildemptylevelfailuretotalcount,			// 總共攻打空地失敗的次數

		attackworldwildfoodlevelcount,							// 當次可攻打農產地的次數
		attackworldwildfoodlevelcancelcount,					// 當次可取消的攻打農產地次數
		attackworldwildfoodlevelfailurecount,					// 當次可攻打農產地失敗的次數

		attackworldwildfoodleveltotalcount,					// 總共可攻打農產地的次數
		attackworldwildfoodlevelcanceltotalcount,				// 總共可取消的攻打農產地次數
		attackworldwildfoodlevelfailuretotalcount, 			// 總共攻打農產地失敗的次數

		attackworldwildwaterlevelcount,						// 當次可攻打水資地的次數
		attackworldwildwaterlevelcancelcount,					// 當次可取消的攻打水資地次數
		attackworldwildwaterlevelfailurecount,					// 當次可攻打水資地失敗的次數

		attackworldwildwaterleveltotalcount,					// 總共可攻打水資地的次數
		attackworldwildwaterlevelcanceltotalcount,				// 總共可取消的攻打水資地次數
		attackworldwildwaterlevelfailuretotalcount, 			// 總共攻打水資地失敗的次數

		attackworldwildwoodlevelcount,							// 當次可攻打林場的次數
		attackworldwildwoodlevelcancelcount,					// 當次可取消的攻打林場次數
		attackworldwildwoodlevelfailurecount,					// 當次可攻打林場失敗的次數

		attackworldwildwoodleveltotalcount,					// 總共可攻打林場的次數
		attackworldwildwoodlevelcanceltotalcount,				// 總共可取消的攻打林場次數
		attackworldwildwoodlevelfailuretotalcount, 			// 總共攻打林場失敗的次數

		attackworldwildmateriallevelcount,						// 當次可攻打工業園的次數
		attackworldwildmateriallevelcancelcount,				// 當次可取消的攻打工業園次數
		attackworldwildmateriallevelfailurecount,				// 當次可攻打工業園失敗的次數

		attackworldwildmaterialleveltotalcount,				// 總共可攻打工業園的次數
		attackworldwildmateriallevelcanceltotalcount,			// 總共可取消的攻打工業園次數
		attackworldwildmateriallevelfailuretotalcount,			// 總共攻打工業園失敗的次數

		//Occupy  代表可操控RIDE攻下後可派兵佔領的地圖資訊

		attackoccupyworldwildemptylevelcount,						// 當次可佔領RIDE空地的次數
		attackoccupyworldwildemptylevelcancelcount,					// 當次佔領RIDE空地取消的次數
		attackoccupyworldwildemptylevelfailurecount,				// 當次可佔領RIDE空地失敗的次數

		attackoccupyworldwildemptyleveltotalcount,					// 總共可佔領RIDE空地的次數
		attackoccupyworldwildemptylevelcanceltotalcount,			// 總共可佔領RIDE空地取消的次數
		attackoccupyworldwildemptylevelfailuretotalcount, 			// 總共可佔領RIDE空地失敗的次數

		attackoccupyworldwildfoodlevelcount,						// 當次可佔領RIDE農產地的次數
		attackoccupyworldwildfoodlevelcancelcount,					// 當次可佔領RIDE農產地取消的次數
		attackoccupyworldwildfoodlevelfailurecount,					// 當次可佔領RIDE農產地失敗的次數

		attackoccupyworldwildfoodleveltotalcount,					// 總共可佔領RIDE農產地的次數
		attackoccupyworldwildfoodlevelcanceltotalcount,				// 總共可佔領RIDE農產地取消的次數
		attackoccupyworldwildfoodlevelfailuretotalcount,			// 總共可佔領RIDE農產地失敗的次數

		attackoccupyworldwildwaterlevelcount, 						// 當次可佔領RIDE水資地的次數
		attackoccupyworldwildwaterlevelcancelcount,					// 當次可佔領RIDE水資地取消的次數
		attackoccupyworldwildwaterlevelfailurecount,				// 當次可佔領RIDE水資地失敗的次數

		attackoccupyworldwildwaterleveltotalcount, 					// 總共可佔領RIDE水資地的次數
		attackoccupyworldwildwaterlevelcanceltotalcount,			// 總共可佔領RIDE水資地取消的次數
		attackoccupyworldwildwaterlevelfailuretotalcount,			// 總共可佔領RIDE水資地失敗的次數

		attackoccupyworldwildwoodlevelcount,						// 當次可佔領RIDE林場的次數
		attackoccupyworldwildwoodlevelcancelcount,					// 當次可佔領RIDE林場取消的次數
		attackoccupyworldwildwoodlevelfailurecount, 				// 當次可佔領RIDE林場失敗的次數

		attackoccupyworldwildwoodleveltotalcount,					// 總共可佔領RIDE林場的次數
		attackoccupyworldwildwoodlevelcanceltotalcount,				// 總共可佔領RIDE林場取消的次數
		attackoccupyworldwildwoodlevelfailuretotalcount,			// 總共可佔領RIDE林場失敗的次數

		attackoccupyworldwildmateriallevelcount,					// 當次可佔領RIDE工業園的次數
		attackoccupyworldwildmateriallevelcancelcount,				// 當次可佔領RIDE工業園取消的次數
		attackoccupyworldwildmateriallevelfailurecount,				// 當次可佔領RIDE工業園失敗的次數

		attackoccupyworldwildmaterialleveltotalcount,				// 總共可佔領RIDE工業園的次數
		attackoccupyworldwildmateriallevelcanceltotalcount,			// 總共可佔領RIDE工業園取消的次數
		attackoccupyworldwildmateriallevelfailuretotalcount,		// 總共可佔領RIDE工業園失敗的次數

		attackoccupyworldtownlevelcount,							// 當次可佔領RIDE城鎮的次數
		attackoccupyworldtownlevelcancelcount,						// 當次可佔領RIDE城鎮取消的次數
		attackoccupyworldtownlevelfailurecount,						// 當次可佔領RIDE城鎮失敗的次數

		attackoccupyworldtownleveltotalcount,						// 總共可佔領RIDE城鎮的次數
		attackoccupyworldtownlevelcanceltotalcount,					// 總共可佔領RIDE城鎮取消的次數
		attackoccupyworldtownlevelfailuretotalcount,				// 總共可佔領RIDE城鎮失敗的次數		

		/// <summary>
		/// Here the third counter is disable instead of failure; the six-counter layout is
		/// otherwise unchanged.
		/// </summary>
		occupyworldwildemptylevelcount,						// 當次佔領空地後可操控的次數
		occupyworldwildemptylevelcancelcount,					// 當次佔領空地操控取消的次數
		occupyworldwildemptyleveldisablecount,					// 當次佔領空地失敗的次數

		occupyworldwildemptyleveltotalcount,					// 總共佔領空地後可操控的次數
		occupyworldwildemptylevelcanceltotalcount,				// 總共佔領空地操控取消的次數
		occupyworldwildemptyleveldisabletotalcount,			// 總共佔領空地失敗的次數

		occupyworldwildfoodlevelcount,							// 當次佔領農產地後可操控的次數
		occupyworldwildfoodlevelcancelcount,					// 當次佔領農產地操控取消的次數
		occupyworldwildfoodleveldisablecount,					// 當次佔領農產地失敗的次數

		occupyworldwildfoodleveltotalcount,					// 總共佔領農產地後可操控的次數
		occupyworldwildfoodlevelcanceltotalcount,				// 總共佔領農產地操控取消的次數
		occupyworldwildfoodleveldisabletotalcount,				// 總共佔領農產地失敗的次數

		occupyworldwildwaterlevelcount,						// 當次佔領水資地後可操控的次數
		occupyworldwildwaterlevelcancelcount,					// 當次佔領水資地操控取消的次數
		occupyworldwildwaterleveldisablecount,					// 當次佔領水資地失敗的次數

		occupyworldwildwaterleveltotalcount,					// 總共佔領水資地後可操控的次數
		occupyworldwildwaterlevelcanceltotalcount,				// 總共佔領水資地操控取消的次數
		occupyworldwildwaterleveldisabletotalcount,			// 總共佔領水資地失敗的次數

		occupyworldwildwoodlevelcount,							// 當次佔領林場後可操控的次數
		occupyworldwildwoodlevelcancelcount,					// 當次佔領林場操控取消的次數
		occupyworldwildwoodleveldisablecount,					// 當次佔領林場失敗的次數

		occupyworldwildwoodleveltotalcount,					// 總共佔領林場後可操控的次數
		occupyworldwildwoodlevelcanceltotalcount,				// 總共佔領林場操控取消的次數
		occupyworldwildwoodleveldisabletotalcount,				// 總共佔領林場失敗的次數

		occupyworldwildmateriallevelcount,						// 當次佔領工業園後可操控的次數
		occupyworldwildmateriallevelcancelcount,				// 當次佔領工業園操控取消的次數
		occupyworldwildmaterialleveldisablecount,				// 當次佔領工業園失敗的次數

		occupyworldwildmaterialleveltotalcount,				// 總共佔領工業園後可操控的次數
		occupyworldwildmateriallevelcanceltotalcount,			// 總共佔領工業園操控取消的次數
		occupyworldwildmaterialleveldisabletotalcount,			// 總共佔領工業園失敗的次數

		territorymaxcount,										// 當次領地最大容量
		territorymaxtotalcount,								// 總共領地最大容量


		territorycountrymaxcount,								// 當次領國最大容量
		territorycountrymaxtotalcount,							// 總共領國最大容量

		stigmatamaxcount,										// 當次烙印最大容量
		stigmatamaxtotalcount,									// 總共烙印最大容量

		stigmatacountrymaxcount,								// 當次烙印領國最大容量
		stigmatacountrymaxtotalcount,							// 總共烙印領國最大容量

		stigmataattackwinmaxcount,								// 當次烙印攻擊勝利最大容量
		stigmataattackwinmaxtotalcount,						// 總共烙印攻擊勝利最大容量

		stigmatadefencewinmaxcount,							// 當次烙印防禦勝利最大容量
		stigmatadefencewinmaxtotalcount,						// 總共烙印防禦勝利最大容量

		recordpointdaymaxcount,								// 當次日報最大容量
		recordpointdaymaxtotalcount,							// 總共日報最大容量

		recordpointmonthmaxcount,								// 當次月報最大容量
		recordpointmonthmaxtotalcount,							// 總共月報最大容量

		recordpointcountrymaxcount,							// 當次敵國情報最大容量
		recordpointcountrymaxtotalcount,						// 總共敵國情報最大容量

		/// <summary>
		/// From here on, single keys rather than counter groups.
		/// </summary>
		resourcelastupdatetime,								// 領地資源最後更新的時間

		builgingqueuesbasecount,								// 提升當次建築工程隊伍的數量

		towncountrybelong,

		occupyactivevalue, 									// 統率值

		occupybattlecontinuewincount,							// 當次連勝中

		stigmataprotector,										// 最大保護	
		stigmataprotectorbuycount,								// 最大保護已經購買的次數

		worldmapterritorybattleatkup,							// 戰盤效應：攻擊力
		worldmapterritorybattledefup,							// 戰盤效應：防禦力

		worldmapstigmatainformation,							// 烙印情報

		townproducefoodrateup,									// 領地生產效應 Food
		townproducewaterrateup,								// 領地生產效應 Water 
		townproducewoodrateup,									// 領地生產效應 Wood
		townproducematerialrateup,								// 領地生產效應 Material
		mercenariesgetexprateup,								// 傭兵獲得經驗值效應
		mercenariesgetnicepointrateup,							// 傭兵獲得人氣值效應
		mercenarieshprecoverrateup,							// 傭兵回復體力效應
		playergetexprateup,									// 玩家獲得經驗值效應
		buildingmaxvalueup,									// 領地建築物容量效應

		// Other names the quest checks and the stores use for the records above: the daily and
		// total territory, stigmata and report records, and the discount-use record that stores
		// read by discount row.
		dailycontrolterritorycount = territorymaxcount, gameoverwincontrolterritorycount = territorymaxtotalcount,
		occupystigmacount = stigmatamaxcount, occupystigmagewinplot = stigmatamaxtotalcount,
		occupycountryterritorycount = territorycountrymaxcount,
		occupywincountryterritorycount = territorycountrymaxtotalcount,
		occupycountrystigmacount = stigmatacountrymaxcount,
		occupywincountrystigmacount = stigmatacountrymaxtotalcount,
		dailycontrolstigmaattack = stigmataattackwinmaxcount, totalcontrolstigmaattack = stigmataattackwinmaxtotalcount,
		dailycontrolstigmadefence = stigmatadefencewinmaxcount,
		totalcontrolstigmadefence = stigmatadefencewinmaxtotalcount,
		maxdailycontrolterritorycount = recordpointdaymaxcount, maxwincontrolterritorycount = recordpointdaymaxtotalcount,
		maxdailyoccupycount = recordpointmonthmaxcount, maxdailyoccupywincount = recordpointmonthmaxtotalcount,
		maxdailycountryoccupycount = recordpointcountrymaxcount,
		maxdailycountryoccupywincount = recordpointcountrymaxtotalcount,
		USEDPRUCHASEIDS = discountrecordcount, DISCOUNTRENTMERC = discountrecordcount,
		GAMERECORDTYPEPARAMS_STOREDISCOUNTUSE = discountrecordcount, COMMEND_COMSUME_GOLD_SHOP_ID = discountrecordcount,
		PURCHASE_DISCOUNT = discountrecordcount, FIXED_RANDOM_SUCCESSCOUNTFIVEFIFTY = discountrecordcount,
		STOREDISCOUNT = discountrecordcount,
	}
}
