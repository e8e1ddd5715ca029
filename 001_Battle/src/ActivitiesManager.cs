/*
 * Keeps the player's running mercenary activities, grouped into ActivitiesPackage objects by state
 * and target, and drives the dialogs and server requests that finish, speed up, cancel or start
 * each one. The component is a lazily created singleton. Records from the shared
 * MercenariesActivitiesParams store are indexed into several lookup maps, and the static push and
 * remove helpers keep that store and the maps in step. A package's selfMessageActive picks a
 * dialog by the package's state; the chosen button posts to an endpoint, and the matching response
 * handler updates the shared game data, replaces or drops the package and refreshes the world map.
 * LateUpdate drops elapsed return trips every frame and loads, moves or destroys the queue button
 * by how many packages remain.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using ObleFen.GameData;
using ObleFen.GameManager;
using ObleFen.GameManager.MercenariesActivities;
using ObleFen.GameManager.Mercenary;
using ObleFen.GameManager.User;
using ObleFen.GameManager.UserBattle;
using ObleFen.GameManager.Town;
using ObleFen.GameManager.Item;
using ObleFen.GameManager.NewRequest;
using ObleFen.GameManager.Post;
using ObleFen.GameManager.Convenience;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.Account;
using ObleFen.GameManager.RefreshWorld;
using ObleFen.GameManager.Report;

using ObleFen.Utilities.Common;

#pragma warning disable 0219
#pragma warning disable 618


/// <summary>
/// Singleton MonoBehaviour: reach it through self, which creates it on demand, or onlyGet, which
/// does not. The nested ActivitiesPackage holds the per-activity logic and calls back into the
/// static helpers below to replace itself after each server response.
/// </summary>
[AddComponentMenu( null )]
public class ActivitiesManager : MonoBehaviour
{
	/****************************************
	 * 
	 * 組合型態
	 * 
	 ****************************************/
	public class ActivitiesPackage
    {
        /// <summary>
        /// A package groups the activity records that share one target ID and one state. The type,
        /// target, start and finish values are fixed from the first record. Later records are
        /// accepted by pushActivity only when their target and type match, so these four values
        /// stay valid for every member.
        /// </summary>
        [HideInInspector]
        private readonly MERCENARYSTATE m_Type = MERCENARYSTATE.NONE;

		[HideInInspector]
        private readonly string m_pTargetID = string.Empty;

		[HideInInspector]
		private readonly DateTime m_StartTime = DateTime.MinValue;

		[HideInInspector]
		private readonly DateTime m_FinishTime = DateTime.MinValue;

        /// <summary>
        /// Maps each member mercenary's ID to that record's uParam1; read back through
        /// GetParam1ByMercenaryUID.
        /// </summary>
        private Dictionary<uint, uint> m_Param1List = new Dictionary<uint, uint>();

		/// <summary>
		/// Member records in arrival order. The first one supplies firstMercenaryID, so it decides
		/// whose name goes into leader titles and whose ID goes into adventure and rank-up
		/// requests.
		/// </summary>
		private List<MercenaryActivityParams> m_Activities = new List<MercenaryActivityParams>();

		public ActivitiesPackage( MercenaryActivityParams pushTarget )
        {
			m_Activities.Add( pushTarget );

            m_pTargetID = pushTarget.pTargetID;
            m_StartTime = pushTarget.startTime;
            m_FinishTime = pushTarget.finishTime;
            m_Type = pushTarget.type;

            // Param1List
            m_Param1List.Remove( pushTarget.uMid );
            // Same remove-then-add as pushActivity uses: Dictionary.Add throws on an existing key,
            // so removing first turns the add into an overwrite.
            m_Param1List.Add( pushTarget.uMid, pushTarget.uParam1 );
        }

        /*************************************************
         * 
         * To return script variable
         * 
         *************************************************/
        public string targetID
        {
            get
            {
                return m_pTargetID;
            }
        }

        /// <summary>
        /// Parses the whole target string as one number. It throws FormatException when the ID is
        /// not a single unsigned number, for example a multi-part ID that uTargetIDArray would
        /// split, and OverflowException above uint.MaxValue.
        /// </summary>
        public uint uTargetID
		{
			get
			{
				return uint.Parse( m_pTargetID );
			}
		}

		/// <summary>
		/// Splits the target string with the shared game-data splitter and converts each piece;
		/// Convert.ToUInt32 throws on a non-numeric piece. The map and campaign branches of
		/// activityStatusContents read element 0, so an empty split makes them throw.
		/// </summary>
		public List<uint> uTargetIDArray
		{
			get
			{
				List<string> stringList = SQLBase._GAMEDATA_.splitString( m_pTargetID );

				List<uint> retUInt = new List<uint>( stringList.Count );

				foreach( string currentString in stringList )
				{
					retUInt.Add( System.Convert.ToUInt32( currentString ) );
				}

				return retUInt;
			}
		}

		/// <summary>
		/// Display name of the target, looked up by state: the adventure table for ADVENTURE, the
		/// world map for world states, the map table for campaign and money-making states. Any
		/// other state, or a world unit or map row that is not found, leaves the empty string.
		/// </summary>
		public string activeTargetName
		{
			get
			{
				string retString = string.Empty;

				switch( type )
				{
				case MERCENARYSTATE.ADVENTURE:
					SQLAdventure._ADVENTUREDATA_ AdventureData = SQLAdventure._ADVENTUREDATA_.GetData( uTargetID );
					retString = AdventureData.pMapName;
					break;

				case MERCENARYSTATE.OCCUPY_MOVING:
				case MERCENARYSTATE.ATK_OCCUPY:
				case MERCENARYSTATE.OCCUPY_ACTIVITY:
				case MERCENARYSTATE.MAP_MOVING:
				case MERCENARYSTATE.ATK_WORLDBATTLE:
				case MERCENARYSTATE.OCCUPY_RETURN:
				case MERCENARYSTATE.MAP_RETURN:
				case MERCENARYSTATE.OCCUPY_BATTLE:
				case MERCENARYSTATE.WORLDBATTLE:
				case MERCENARYSTATE.WORLDBACK:
					// World states treat the target as one world unit ID, and the unit's
					// coordinate text is appended straight after the wild-map name.
					WorldParams worldData = GData.Instance.GetParam<WorldParams>();
					WorldUnit theWorld = worldData.GetWorldMap( uTargetID );

					if( theWorld != null )
						retString = SQLWildMap._WILDMAPUNITDATA_.getWildMapName( theWorld.WildMapUnitData ) + theWorld.Coord;
					break;

				case MERCENARYSTATE.MAPMONEYMAKING:
				case MERCENARYSTATE.CAMPAIGN_MOVING:
				case MERCENARYSTATE.CAMPAIGN_BATTLE:
				case MERCENARYSTATE.ATK_MAPMONEYMAKING:
				case MERCENARYSTATE.ATK_CAMPAIGN_MOVING:
				case MERCENARYSTATE.ATK_CAMPAIGN_BATTLE:
					SQLMap._MAPDATA_ mapData = SQLMap._MAPDATA_.GetData( uTargetID );

					if( mapData != null )
						retString = mapData.pName;
					break;
				}

				return retString;
			}
		}

		public string battleReportTitle
		{
			get
			{
				UserParams userData = GData.Instance.GetParam<UserParams>();
				string retString = string.Empty;

				// Format 15017, filled with the player's name and activeTargetName, is the default
				// title. The switch below replaces it only for world-battle and map or campaign
				// battle states; the occupy cases rebuild the same default.
				retString = string.Format( SQLString._STRINGDATA_.GetData( 15017 ).pString, userData.pName, activeTargetName );

				switch( m_Type )
				{
				case MERCENARYSTATE.ATK_OCCUPY:
				case MERCENARYSTATE.OCCUPY_BATTLE:
					retString = string.Format( SQLString._STRINGDATA_.GetData( 15017 ).pString, userData.pName, activeTargetName );
					break;

				case MERCENARYSTATE.ATK_WORLDBATTLE:
				case MERCENARYSTATE.WORLDBATTLE:
					retString = string.Format( SQLString._STRINGDATA_.GetData( 15015 ).pString, userData.pName, activeTargetName );
					break;

				case MERCENARYSTATE.MAPMONEYMAKING:
				case MERCENARYSTATE.CAMPAIGN_BATTLE:
				case MERCENARYSTATE.ATK_MAPMONEYMAKING:
				case MERCENARYSTATE.ATK_CAMPAIGN_BATTLE:
					retString = string.Format( SQLString._STRINGDATA_.GetData( 15018 ).pString, userData.pName, activeTargetName );
					break;

				default:
					break;
				}

				return retString;
			}
		}

		/// <summary>
		/// Area type of the battle field. World battle states are always BattleArea. Normal
		/// campaign states read the campaign unit of the target map from CampaignNormalUnitsParams,
		/// and the ATK_ variants read it from CampaignEventUnitsParams. A missing map row falls
		/// back to BattleArea, and every other state, including ADVENTURE and UNIT_RANKUP, stays
		/// TownArea.
		/// </summary>
		public SQLMap.AreaType mapAreaType
		{
			get
			{
				SQLMap.AreaType retValue = SQLMap.AreaType.TownArea;

				switch( type )
				{
				case MERCENARYSTATE.ATK_OCCUPY:
				case MERCENARYSTATE.OCCUPY_ACTIVITY:
				case MERCENARYSTATE.ATK_WORLDBATTLE:
				case MERCENARYSTATE.OCCUPY_BATTLE:
				case MERCENARYSTATE.WORLDBATTLE:
				case MERCENARYSTATE.WORLDBACK:
					retValue = SQLMap.AreaType.BattleArea;
					break;

				case MERCENARYSTATE.MAPMONEYMAKING:
				case MERCENARYSTATE.CAMPAIGN_MOVING:
				case MERCENARYSTATE.CAMPAIGN_BATTLE:
					SQLMap._MAPDATA_ normalMap = SQLMap._MAPDATA_.GetData( uTargetID );

					if( normalMap == null )
					{
						retValue = SQLMap.AreaType.BattleArea;
						break;
					}

					CampaignNormalUnitsParams normalCampaign = GData.Instance.GetParam<CampaignNormalUnitsParams>();

					CampaignNormalUnit normalUnit = normalCampaign.getTargetUnit( normalMap.uMapCampagin );

					retValue = normalUnit.mapCampagin;
					break;

				case MERCENARYSTATE.ATK_MAPMONEYMAKING:
				case MERCENARYSTATE.ATK_CAMPAIGN_MOVING:
				case MERCENARYSTATE.ATK_CAMPAIGN_BATTLE:
					SQLMap._MAPDATA_ eventMap = SQLMap._MAPDATA_.GetData( uTargetID );

					if( eventMap == null )
					{
						retValue = SQLMap.AreaType.BattleArea;
						break;
					}

					CampaignEventUnitsParams eventCampaign = GData.Instance.GetParam<CampaignEventUnitsParams>();

					CampaignEventUnit eventUnit = eventCampaign.getTargetUnit( eventMap.uMapCampagin );

					retValue = eventUnit.mapCampagin;
					break;

				default:
					break;
				}

				return retValue;
			}
		}

		public DateTime startTime
		{
			get
			{
				return m_StartTime;
			}
		}

		public DateTime finishTime
		{
			get
			{
				return m_FinishTime;
			}
		}

        /// <summary>
        /// Linear scan of the ID-to-uParam1 map. An unknown mercenary returns 0, which cannot be
        /// told apart from a stored 0.
        /// </summary>
        public uint GetParam1ByMercenaryUID( uint mercID )
        {
            foreach( KeyValuePair<uint, uint> kp in m_Param1List )
            {
                if( kp.Key == mercID )
                    return kp.Value;
            }

            return 0;
        }

		/// <summary>
		/// Remaining time of the first still-running record for this mercenary, as
		/// hours:minutes:seconds. Hours include whole days and nothing is zero-padded, so 1 day 2 h
		/// 3 min 4 s gives "26:3:4". Records already past their finish time are skipped, and the
		/// empty string means none is running.
		/// </summary>
		public string GetFinishTimeInListByID( uint mercID )
		{
			foreach( MercenaryActivityParams component in activities )
			{
				if( component.uMid == mercID )
				{
					DateTime now = ClientParams.NOWSERVERUTCTIME;

					if( now < component.finishTime )
					{
						TimeSpan subtimes = component.finishTime - now;

						return string.Format( "{0:D1}:{1:D1}:{2:D1}", subtimes.Days * 24 + subtimes.Hours, subtimes.Minutes, subtimes.Seconds );
					}
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// The first record for this mercenary decides. A mercenary with no record in this package
		/// counts as finished (true). The comparison is strict, so the exact finish instant is not
		/// yet finished.
		/// </summary>
		public bool CheckFinishTimeByID( uint mercID )
		{
			foreach( MercenaryActivityParams component in activities )
			{
				if( component.uMid == mercID )
				{
					return ClientParams.NOWSERVERUTCTIME > component.finishTime;
				}
			}

			return true;
		}

		/// <summary>
		/// Package-level finish test used by every dialog branch. A server clock still at
		/// DateTime.MinValue never counts as finished. A package whose finish time is MinValue
		/// always does. Otherwise the finish time must be strictly earlier than the server clock.
		/// </summary>
		public bool finished
		{
			get
			{
				DateTime nowTime = ClientParams.NOWSERVERUTCTIME;

				if( nowTime == DateTime.MinValue )
					return false;

				if( m_FinishTime == DateTime.MinValue )
					return true;

				return m_FinishTime < nowTime;
			}
		}

		/// <summary>
		/// Countdown for the whole package in the same unpadded form as GetFinishTimeInListByID.
		/// Testing finished first returns "0:0:0" once the finish time has passed, instead of
		/// formatting a negative span.
		/// </summary>
		public string formatTimeMaxHour
		{
			get
			{
				if( finished )
					return "0:0:0";

				DateTime now = ClientParams.NOWSERVERUTCTIME;
				TimeSpan subtimes = m_FinishTime - now;

				return string.Format( "{0:D1}:{1:D1}:{2:D1}", subtimes.Days * 24 + subtimes.Hours, subtimes.Minutes, subtimes.Seconds );
			}
		}

		/// <summary>
		/// Elapsed time since the package started, in the same form. It has no finished check, so
		/// it keeps counting after the finish time.
		/// </summary>
		public string formatTimeContinue
		{
			get
			{
				DateTime now = ClientParams.NOWSERVERUTCTIME;
				TimeSpan subtimes = now - m_StartTime;

				return string.Format( "{0:D1}:{1:D1}:{2:D1}", subtimes.Days * 24 + subtimes.Hours, subtimes.Minutes, subtimes.Seconds );
			}
		}

        public MERCENARYSTATE type
        {
            get
            {
                return m_Type;
            }
        }

		/// <summary>
		/// ID of the first member record, or 0 when the package is empty.
		/// </summary>
		public uint firstMercenaryID
		{
			get
			{
				MercenaryActivityParams pFirstParams = GetFirstMercenaryActivityParams();

				if( pFirstParams != null )
					return pFirstParams.uMid;

				return 0;
			}
		}

        /*************************************************
         * 
         * Script variable feedback
         * 
         *************************************************/
		public void battleRequestParams( ref Dictionary<string, string> theReturnParams )
		{
			// Adds the raw target string under "targetparams", the package-specific field that
			// every request body built in this class carries. Dictionary.Add throws if the key is
			// already present, so call it once per parameter set.
			theReturnParams.Add( "targetparams", m_pTargetID );
		}

        /// <summary>
        /// Request body for the adventure done, cancel and check endpoints: the first mercenary's
        /// ID under "activitymercid". Returns null for any other state.
        /// </summary>
        public Dictionary<string,string> adventureFinishParams
		{
			get
			{
				if( type != MERCENARYSTATE.ADVENTURE )
					return null;

				Dictionary<string,string> returnValue = new Dictionary<string, string>();
				returnValue.Add( "activitymercid", firstMercenaryID.ToString() );

				return returnValue;
			}
		}

		/// <summary>
		/// Same body for the rank-up endpoints; null unless the state is UNIT_RANKUP.
		/// </summary>
		public Dictionary<string,string> rankupFinishParams
		{
			get
			{
				if( type != MERCENARYSTATE.UNIT_RANKUP )
					return null;

				Dictionary<string,string> returnValue = new Dictionary<string, string>();
				returnValue.Add( "activitymercid", firstMercenaryID.ToString() );

				return returnValue;
			}
		}

		/// <summary>
		/// Fresh list of member mercenary IDs in arrival order. removePackage uses it to drop each
		/// one from the manager's mercenary map.
		/// </summary>
		public List<uint> activityMercenaries
		{
			get
			{
				List<uint> retValue = new List<uint>();

				foreach( MercenaryActivityParams activity in m_Activities )
				{
					retValue.Add( activity.uMid );
				}

				return retValue;
			}
		}

		public MercenaryActivityParams GetFirstMercenaryActivityParams()
		{
			if( m_Activities.Count > 0 )
				return m_Activities[0];

			return null;
		}

		/// <summary>
		/// Resolves member IDs to mercenary units and skips IDs the mercenary store does not know.
		/// An absent store gives an empty list.
		/// </summary>
		public List<MercenaryUnit> allactivitiesMercenaries()
		{
			MercenariesParams mercenariesData = GData.Instance.GetParam<MercenariesParams>();
			List<MercenaryUnit> returnData = new List<MercenaryUnit>();

            if( mercenariesData == null )
                return returnData;

			foreach( MercenaryActivityParams component in m_Activities )
			{
				MercenaryUnit currentMercenary = mercenariesData.GetMercenary( component.uMid );

				if( currentMercenary != null )
					returnData.Add( currentMercenary );
			}

			return returnData;
		}

		public List<MercenaryActivityParams> activities
		{
			get
			{
				return m_Activities;
			}
		}

		/// <summary>
		/// Joins a record to this package only when its target and type both match and the record
		/// is not already a member; otherwise the call does nothing.
		/// </summary>
		public void pushActivity( MercenaryActivityParams pushTarget )
		{
			if( m_pTargetID != pushTarget.pTargetID || m_Type != pushTarget.type )
				return;

			if( m_Activities.Contains( pushTarget ) )
				return;

			m_Activities.Add( pushTarget );

			// Param1List
			m_Param1List.Remove( pushTarget.uMid );
			// Overwrites any earlier uParam1 for this mercenary, because Dictionary.Add alone
			// would throw on a repeated key.
			m_Param1List.Add( pushTarget.uMid, pushTarget.uParam1 );
		}

		/// <summary>
		/// Short state label from the string table. WORLDBACK and states without a case yield the
		/// empty string.
		/// </summary>
		public string activityDescription
        {
			get
            {
                SQLString._STRINGDATA_ stringData = null;

                switch( m_Type )
                {
                case MERCENARYSTATE.UNIT_RANKUP:
                    stringData = SQLString._STRINGDATA_.GetData( 8502 );
                    break;

                case MERCENARYSTATE.ADVENTURE:
                    stringData = SQLString._STRINGDATA_.GetData( 8503 );
                    break;

                case MERCENARYSTATE.OCCUPY_MOVING:
                    stringData = SQLString._STRINGDATA_.GetData( 8510 );
                    break;

                case MERCENARYSTATE.MAP_MOVING:
                    stringData = SQLString._STRINGDATA_.GetData( 8509 );
                    break;

                case MERCENARYSTATE.ATK_OCCUPY:
                case MERCENARYSTATE.OCCUPY_BATTLE:
                    stringData = SQLString._STRINGDATA_.GetData( 8513 );
                    break;

                case MERCENARYSTATE.ATK_WORLDBATTLE:
                case MERCENARYSTATE.WORLDBATTLE:
                    stringData = SQLString._STRINGDATA_.GetData( 8512 );
                    break;

                case MERCENARYSTATE.MAPMONEYMAKING:
                case MERCENARYSTATE.CAMPAIGN_MOVING:
                case MERCENARYSTATE.CAMPAIGN_BATTLE:
                case MERCENARYSTATE.ATK_MAPMONEYMAKING:
                case MERCENARYSTATE.ATK_CAMPAIGN_MOVING:
                case MERCENARYSTATE.ATK_CAMPAIGN_BATTLE:
                    stringData = SQLString._STRINGDATA_.GetData( 8517 );
                    break;

                case MERCENARYSTATE.OCCUPY_ACTIVITY:
                    stringData = SQLString._STRINGDATA_.GetData( 8504 );
                    break;

                case MERCENARYSTATE.WORLDBACK:
                    stringData = null;
                    break;

                case MERCENARYSTATE.OCCUPY_RETURN:
                case MERCENARYSTATE.MAP_RETURN:
                    stringData = SQLString._STRINGDATA_.GetData( 8511 );
                    break;

                default:
                    break;
                }

                return stringData == null ? string.Empty : stringData.pString;
            }
		}

		/// <summary>
		/// Wraps activityDescription in one of two format strings, chosen by whether the package
		/// has finished.
		/// </summary>
		public string activityDescriptionAll
        {
			get
            {
                SQLString._STRINGDATA_ stringData = finished ? SQLString._STRINGDATA_.GetData( 8515 ) : SQLString._STRINGDATA_.GetData( 8516 );

                return string.Format( stringData.pString, activityDescription );
            }
		}

		/// <summary>
		/// Leader line for dialogs. For ADVENTURE and UNIT_RANKUP it formats the first mercenary's
		/// name, which needs that mercenary to exist in the store. Group states use one fixed
		/// string and WORLDBACK another. Other states give the empty string.
		/// </summary>
		public string activityLeaderTitle
        {
            get
            {
                string retString = string.Empty;

                switch( m_Type )
                {
                case MERCENARYSTATE.ADVENTURE:
                case MERCENARYSTATE.UNIT_RANKUP:
                    MercenariesParams mercParam = GData.Instance.GetParam<MercenariesParams>();
                    MercenaryUnit mercdata = mercParam.GetMercenary( firstMercenaryID );

                    SQLString._STRINGDATA_ stringData1 = SQLString._STRINGDATA_.GetData( 8501 );

                    retString = string.Format( stringData1.pString, mercdata.mercenaryData.pName );
                    break;

                case MERCENARYSTATE.MAPMONEYMAKING:
                case MERCENARYSTATE.OCCUPY_MOVING:
                case MERCENARYSTATE.ATK_OCCUPY:
                case MERCENARYSTATE.OCCUPY_ACTIVITY:
                case MERCENARYSTATE.MAP_MOVING:
                case MERCENARYSTATE.ATK_WORLDBATTLE:
                case MERCENARYSTATE.OCCUPY_RETURN:
                case MERCENARYSTATE.MAP_RETURN:
                case MERCENARYSTATE.CAMPAIGN_MOVING:
                case MERCENARYSTATE.CAMPAIGN_BATTLE:
                case MERCENARYSTATE.OCCUPY_BATTLE:
                case MERCENARYSTATE.WORLDBATTLE:
                case MERCENARYSTATE.ATK_MAPMONEYMAKING:
                case MERCENARYSTATE.ATK_CAMPAIGN_MOVING:
                case MERCENARYSTATE.ATK_CAMPAIGN_BATTLE:
                    SQLString._STRINGDATA_ stringData2 = SQLString._STRINGDATA_.GetData( 8505 );

                    retString = stringData2.pString;
                    break;

                case MERCENARYSTATE.WORLDBACK:
                    SQLString._STRINGDATA_ stringData3 = SQLString._STRINGDATA_.GetData( 5136 );

                    retString = stringData3.pString;
                    break;

                default:
                    break;
                }

                return retString;
            }
		}

		/// <summary>
		/// Status sentence for dialogs. bAll picks activityDescriptionAll, which carries the
		/// finished or running wrapper, over the bare activityDescription. Map and campaign states
		/// name the first map of the target, ADVENTURE names the adventure map, and world states
		/// show the target tile's X and Y through format 8514. Each branch then fills its own outer
		/// format, and yields the empty string where it finds a format or row missing.
		/// </summary>
		public string activityStatusContents( bool bAll )
        {
            string retString = string.Empty;
			
			switch( m_Type )
			{
			case MERCENARYSTATE.MAPMONEYMAKING:
			case MERCENARYSTATE.CAMPAIGN_MOVING:
			case MERCENARYSTATE.CAMPAIGN_BATTLE:
			case MERCENARYSTATE.ATK_MAPMONEYMAKING:
			case MERCENARYSTATE.ATK_CAMPAIGN_MOVING:
			case MERCENARYSTATE.ATK_CAMPAIGN_BATTLE:
				// Only the first ID of a multi-part target names the map.
				uint mapid = uTargetIDArray[0];
				SQLMap._MAPDATA_ normalMap = SQLMap._MAPDATA_.GetData( mapid );
				SQLString._STRINGDATA_ mapmovingFormat1 = SQLString._STRINGDATA_.GetData( 8508 );

				retString = mapmovingFormat1 == null || normalMap == null ? string.Empty : 
					string.Format( mapmovingFormat1.pString, normalMap.pName, bAll ? activityDescriptionAll : activityDescription );
				break;
			
			case MERCENARYSTATE.UNIT_RANKUP:
				retString = bAll ? activityDescriptionAll : activityDescription;
				break;

			case MERCENARYSTATE.ADVENTURE:
				SQLAdventure._ADVENTUREDATA_ adventureData = SQLAdventure._ADVENTUREDATA_.GetData( uTargetID );
				SQLString._STRINGDATA_ adventureFormat = SQLString._STRINGDATA_.GetData( 8508 );

				retString = adventureFormat == null || adventureData == null ? string.Empty :
					string.Format( adventureFormat.pString, adventureData.pMapName, bAll ? activityDescriptionAll : activityDescription );
				break;

			case MERCENARYSTATE.OCCUPY_ACTIVITY:
				WorldParams actworldData = GData.Instance.GetParam<WorldParams>();
				WorldUnit actworldTargetData = actworldData.GetWorldMap( uTargetID );

				// Occupation in progress: the tile's X and Y go through format 8514 and are
				// wrapped by 8536. No description is added, so bAll has no effect in this branch.
				string actpositionString = string.Format( SQLString._STRINGDATA_.GetString( 8514 ), actworldTargetData.TileX, actworldTargetData.TileY );

				retString = string.Format( SQLString._STRINGDATA_.GetString( 8536 ), actpositionString );
				break;
			
			case MERCENARYSTATE.ATK_OCCUPY:
			case MERCENARYSTATE.ATK_WORLDBATTLE:
			case MERCENARYSTATE.OCCUPY_BATTLE:
			case MERCENARYSTATE.WORLDBATTLE:
			case MERCENARYSTATE.WORLDBACK:
				WorldParams worldData = GData.Instance.GetParam<WorldParams>();
				WorldUnit worldTargetData = worldData.GetWorldMap( uTargetID );

				SQLString._STRINGDATA_ positionTitle = SQLString._STRINGDATA_.GetData( 8514 );
				string positionString = positionTitle != null ?  string.Format( positionTitle.pString, worldTargetData.TileX, worldTargetData.TileY ) : string.Empty;

				SQLString._STRINGDATA_ mapmovingFormat2 = SQLString._STRINGDATA_.GetData( 8508 );

				retString = mapmovingFormat2 == null ? string.Empty : string.Format( mapmovingFormat2.pString, positionString, bAll ? activityDescriptionAll : activityDescription );
				break;

			case MERCENARYSTATE.OCCUPY_MOVING:
			case MERCENARYSTATE.MAP_MOVING:
				WorldParams occworldData = GData.Instance.GetParam<WorldParams>();
				WorldUnit occworldTargetData = occworldData.GetWorldMap( uTargetID );

				SQLString._STRINGDATA_ occpositionTitle = SQLString._STRINGDATA_.GetData( 8514 );
				string occpositionString = occpositionTitle != null ?  string.Format( occpositionTitle.pString, occworldTargetData.TileX, occworldTargetData.TileY ) : string.Empty;

				SQLString._STRINGDATA_ occmapTitle = SQLString._STRINGDATA_.GetData( 8506 );

				retString = occmapTitle == null ? string.Empty : string.Format( occmapTitle.pString, occpositionString, bAll ? activityDescriptionAll : activityDescription );
				break;
				
			case MERCENARYSTATE.OCCUPY_RETURN:
			case MERCENARYSTATE.MAP_RETURN:
				WorldParams recworldData = GData.Instance.GetParam<WorldParams>();
				WorldUnit recworldTargetData = recworldData.GetWorldMap( uTargetID );

				SQLString._STRINGDATA_ recpositionTitle = SQLString._STRINGDATA_.GetData( 8514 );
				string recpositionString = recpositionTitle != null ?  string.Format( recpositionTitle.pString, recworldTargetData.TileX, recworldTargetData.TileY ) : string.Empty;

				SQLString._STRINGDATA_ recmapTitle = SQLString._STRINGDATA_.GetData( 8507 );

				retString = recmapTitle == null ? string.Empty : string.Format( recmapTitle.pString, recpositionString, bAll ? activityDescriptionAll : activityDescription );
				break;

			default:
				break;
			}

			return retString;
		}

        /// <summary>
        /// Applies an occupy done, cancel or check response. Town, user, mercenary, game-record and
        /// world-unit data are refreshed first. This package is then removed before the server's
        /// activity list is pushed, because pushActivity merges records into any package already
        /// held for the same target, and the old package would absorb them. Finally the world-map
        /// tile is redrawn with its mercenary list cleared, the user info panel shows a fresh area
        /// count, and the back-to-town check runs.
        /// </summary>
        private void finishOccupyUpdate( BaseParams receivedParams )
        {
			OccupyResultParams theData = new OccupyResultParams( receivedParams.jsonObject );

			TownParams townData = GData.Instance.GetParam<TownParams>();
			TownUnit townOne = townData.GetDefaultTown();
			theData.updateAboutTownParams( townOne );

			UserParams userData = GData.Instance.GetParam<UserParams>();
			theData.updateAboutUserParams( userData );

			if( theData.effectMercs != null )
			{
				MercenariesParams mercenariesData = GData.Instance.GetParam<MercenariesParams>();
				mercenariesData.replace( theData.effectMercs );
			}

			GameRecordsParams gameRecordData = GData.Instance.GetParam<GameRecordsParams>();
			gameRecordData.replace( theData.effectGameRecords );

			WorldParams worldData = GData.Instance.GetParam<WorldParams>();

			if( worldData != null )
				worldData.replaceOne( theData.processWorldUnit );

			// 移除屬於自己的 ActivityPackage
			ActivitiesManager.removeActivityPackage( this );

			ActivitiesManager.pushActivityPackageWith( theData.allActivities );

			ActivitiesManager.clearAndDestroyCurrentWnd();

			if( WorldMapManager.self != null && worldData != null )
			{
				// Search a worldmapunit
				WorldMapUnit theUnit = null;
				if( WorldMapManager.self.WorldMapUnitList.TryGetValue( theData.processWorldUnit.ID, out theUnit ) )
				{
					// The tile takes the server's world unit, and its cached mercenary list is
					// emptied before the late update redraws it.
					theUnit.worldUnit = theData.processWorldUnit;
					theUnit.m_CurrentMercenaryList.Clear();
					theUnit.setNeedToLateUpdate();
				}
			}

			if( WorldMapManager.self != null && WorldMapManager.self.UserInfoUI != null )
			{
				Unity3DTools.SetGameObjectActive( WorldMapManager.self.UserInfoUI, true );
				WorldMapManager.self.UserInfoUI.UpdateAreaCount();
			}

			WorldMapCheckBackToTown();
        }

		/// <summary>
		/// Applies an adventure or rank-up response. The first member mercenary is updated in
		/// place, then records, town and user data. The package is removed with no replacement, and
		/// the queue list is cleared while its window stays. The world-map tile whose ID equals the
		/// numeric target is marked for a late update. If the mercenary details screen is open, the
		/// response's adventure report is shown there.
		/// </summary>
		private void finishActivityBaseUpdate( BaseParams receivedParams )
        {
			ActivityResponseParams responseData = new ActivityResponseParams( receivedParams.jsonObject );

			// for update mercenaryUnit
			MercenariesParams mercenariesData = GData.Instance.GetParam<MercenariesParams>();
			MercenaryUnit mercData = mercenariesData.GetMercenary( firstMercenaryID );

			responseData.updateMercenary( mercData );

			GameRecordsParams gameRecordData = GData.Instance.GetParam<GameRecordsParams>();
			gameRecordData.replace( responseData.effectGameRecords );

			TownParams townData = GData.Instance.GetParam<TownParams>();
			TownUnit townOne = townData.GetDefaultTown();
			responseData.updateAboutTownParams( townOne );

			UserParams userData = GData.Instance.GetParam<UserParams>();
			responseData.updateAboutUserParams( userData );

			// Convert.ToUInt32 throws when the target string is not a single number, and this
			// happens before the package is removed.
			uint worldID = System.Convert.ToUInt32( m_pTargetID );

			ActivitiesManager.removeActivityPackage( this );

			ActivitiesManager.clear();

			if( WorldMapManager.self != null )
			{
				// Search a worldmapunit
				WorldMapUnit theUnit = null;
				if( WorldMapManager.self.WorldMapUnitList.TryGetValue( worldID, out theUnit ) )
				{
					theUnit.setNeedToLateUpdate();
				}
			}

			ReportParam reportData = new ReportParam( receivedParams.jsonObject );

			if( MercenaryDetails.self != null )
				ReportAdventure.OpenInMercenaryDetailShow( RequestFlowManager.staticInstance, MercenaryDetails.awakeSelf, reportData.adventureReport );
        }

		/// <summary>
		/// Applies a speed-up response for an occupy or world march. User and record data come
		/// first; then this package is swapped for the server's activity list, the queue list is
		/// cleared and the target tile is marked for a late update. When the response says no
		/// battle started, status 5121 replaces the waiting dialog.
		/// </summary>
		private void worldActivitiesSpeedupProcess( BaseParams receivedParams )
        {
            WorldBattleChangeResponseParams respData = new WorldBattleChangeResponseParams( receivedParams.jsonObject );

			UserParams userData = GData.Instance.GetParam<UserParams>();
			respData.updateAboutUserParams( userData );

			GameRecordsParams gameRecordData = GData.Instance.GetParam<GameRecordsParams>();
			gameRecordData.replace( respData.effectGameRecords );

            Message.destroyCurrent();
			uint worldID = System.Convert.ToUInt32( m_pTargetID );

			ActivitiesManager.removeActivityPackage( this );

			ActivitiesManager.pushActivityPackageWith( respData.activitiesParams );

			ActivitiesManager.clear();

			if( WorldMapManager.self != null )
			{
				// Search a worldmapunit
				WorldMapUnit theUnit = null;
				if( WorldMapManager.self.WorldMapUnitList.TryGetValue( worldID, out theUnit ) )
				{
					theUnit.setNeedToLateUpdate();
				}
			}

			if( !respData.startBattle )
			{
				Message.destroyCurrent();

				Message.StatusMessage( ActivitiesManager.self, SQLString._STRINGDATA_.GetString( 5121 ) );
			}

			WorldMapCheckBackToTown();
		}

        /// <summary>
        /// Cancel response for the same marches. Records are updated and the package is dropped
        /// with no replacement. Then the whole world state is requested again through
        /// RequestLatestWorldData, whose handler rebuilds every package from the store.
        /// </summary>
        private void worldActivitiesCancelProcess( BaseParams receivedParams )
        {
            WorldBattleChangeResponseParams respData = new WorldBattleChangeResponseParams( receivedParams.jsonObject );

			GameRecordsParams gameRecordData = GData.Instance.GetParam<GameRecordsParams>();
			gameRecordData.replace( respData.effectGameRecords );

            Message.destroyCurrent();
			uint worldID = System.Convert.ToUInt32( m_pTargetID );

			ActivitiesManager.removeActivityPackage( this );

			ActivitiesManager.clear();

			if( WorldMapManager.self != null )
			{
				// Search a worldmapunit
				WorldMapUnit theUnit = null;
				if( WorldMapManager.self.WorldMapUnitList.TryGetValue( worldID, out theUnit ) )
				{
					theUnit.setNeedToLateUpdate();
				}
			}

			if( ActivitiesManager.self != null )
				ActivitiesManager.self.RequestLatestWorldData();

			WorldMapCheckBackToTown();
        }

		/// <summary>
		/// Starts a manual campaign battle from the server's response. Mercenaries and their rates
		/// are prepared, the package is replaced, and the battle scene is loaded. The scene
		/// callback hands the enemies, the mercenaries and the newly pushed package to
		/// BattleManager.
		/// </summary>
		private void armybattleUpdate( MonoBehaviour caller, BaseParams receivedParams )
		{
			ArmyBattleResponseParams theParam = new ArmyBattleResponseParams( receivedParams.jsonObject );

			MercenariesParams mercenariesData = GData.Instance.GetParam<MercenariesParams>();

			// Removing before adding replaces any local copies with the server's, and the IDs
			// returned by AddArray then select the units that fight.
			mercenariesData.RemoveArray( theParam.mercenariesInBattle );
			List<uint> addedList = mercenariesData.AddArray( theParam.mercenariesInBattle );

			List<MercenaryUnit> battleMercenaries = mercenariesData.getMercenariesList( addedList );
			List<EnemyMercenaryUnit> battleEnemies = theParam.enemiesInBattle.getAllEnemyMercenaryUnit();

			List<EnemyDataParams> allEnemyRefardData = theParam.enemiesInBattle.GetAll();

			// Becomes true as soon as any enemy entry reports a force count above zero; later
			// entries are skipped once it is set.
			bool bFoundForces = false;
			foreach( EnemyDataParams getData in allEnemyRefardData )
			{
				if( bFoundForces )
					continue;
				else if( getData.uEnemyForceCount > 0 )
					bFoundForces = true;
			}

			GameRecordsParams gameRecordData = GData.Instance.GetParam<GameRecordsParams>();

			// With enemy forces present, every mercenary takes the server's continue-win rate and
			// the territory attack and defence buffs, or its defaults when the game records mark
			// those buffs finished. Without forces, the rate resets to its default and the
			// territory buffs apply only for a world attack. Rented mercenaries are refilled to
			// their maximum military count.
			foreach( MercenaryUnit mercenaryData in battleMercenaries )
			{
				if( bFoundForces )
				{
					mercenaryData.fAttackContinueRate = theParam.attackPlayerContinueWinRate;
					mercenaryData.fAttackUpBuffRate = !gameRecordData.territoryBattleAtkUpBuffFinished ? gameRecordData.territoryBattleAtkUpBuff : mercenaryData.fDefaultAttackUpBuffRate;
					mercenaryData.fDefenceUpBuffRate = !gameRecordData.territoryBattleDefUpBuffFinished ?  gameRecordData.territoryBattleDefUpBuff : mercenaryData.fDefaultDefenceUpBuffRate;
				}
				else
				{
					mercenaryData.fAttackContinueRate = mercenaryData.fDefaultContunueWinRate;

				    if( theParam.attackWorld )
				    {
					    mercenaryData.fAttackUpBuffRate = !gameRecordData.territoryBattleAtkUpBuffFinished ?  gameRecordData.territoryBattleAtkUpBuff : mercenaryData.fDefaultAttackUpBuffRate;
				        mercenaryData.fDefenceUpBuffRate = !gameRecordData.territoryBattleDefUpBuffFinished ? gameRecordData.territoryBattleDefUpBuff : mercenaryData.fDefaultDefenceUpBuffRate;
				    }
				    else
				    {
					    mercenaryData.fAttackUpBuffRate = mercenaryData.fDefaultAttackUpBuffRate;
				        mercenaryData.fDefenceUpBuffRate = mercenaryData.fDefaultDefenceUpBuffRate;
				    }
				}

				if( mercenaryData.mercenaryData.bIsRent )
					mercenaryData.uMilitaryCount = mercenaryData.uMaxMilitaryCount;
			}

			uint worldid = System.Convert.ToUInt32( m_pTargetID );

			ActivitiesManager.removeActivityPackage( this );

			// The returned package is the one built for the last pushed record, or null for an
			// empty list; the scene callback captures it.
			ActivitiesManager.ActivitiesPackage theBattlePackage = ActivitiesManager.pushActivityPackageWith( theParam.activitiesParams );

			ActivitiesManager.clearAndDestroyCurrentWnd();

			if( WorldMapManager.self != null )
			{
				// Search a worldmapunit
				WorldMapUnit theUnit = null;
				if( WorldMapManager.self.WorldMapUnitList.TryGetValue( worldid, out theUnit ) )
				{
					theUnit.setNeedToLateUpdate();
				}
			}

			// Runs after the battle level has loaded. If the manager's object has been destroyed
			// by then, Unity's overloaded null check treats g_Self as null and instantiateSelf
			// creates a new one, whose Awake rebuilds the packages from the store. Both flags are
			// turned off either way.
			GLoader.startAfterLoadLevel( LevelFlows.MainBattle, delegate()
			{
                ActivitiesManager.instantiateSelf( false, false );
                RequestFlowManager requestBehavior = RequestFlowManager.currentPatchManage;
                BattleManager.battleManagerPrepare( requestBehavior, battleEnemies, battleMercenaries, theBattlePackage );
			} );

			Message.destroyCurrent();
		}

		private void worldBackSpeedupProcess( BaseParams receivedParams )
		{
			BaseAccountPointResponseParams respData = new BaseAccountPointResponseParams( receivedParams.jsonObject );

			UserParams userData = GData.Instance.GetParam<UserParams>();
			respData.updateAboutUserParams( userData );

			Message.destroyCurrent();
			uint worldID = System.Convert.ToUInt32( m_pTargetID );

			ActivitiesManager.removeActivityPackage( this );

			ActivitiesManager.clear();

			if( WorldMapManager.self != null )
			{
				// Search a worldmapunit
				WorldMapUnit theUnit = null;
				if( WorldMapManager.self.WorldMapUnitList.TryGetValue( worldID, out theUnit ) )
				{
					theUnit.setNeedToLateUpdate();
				}
			}

			WorldMapCheckBackToTown();
		}

		/// <summary>
		/// Handles an occupy or world battle start once the player has picked manual or auto play;
		/// enemy buff levels are reset first. If the server did not start a battle, the package is
		/// replaced, the battle-process dialogs are cleaned up and status 5121 is shown. Otherwise
		/// mercenaries are prepared as in armybattleUpdate and the package is replaced. bAuto then
		/// runs the auto battle on the new package; otherwise the battle scene is loaded.
		/// </summary>
		private void worldbattleStart( MonoBehaviour caller, BaseParams receivedParams, bool bAuto, GLoader.voidListener finishListener )
		{
			if( WorldMapUnitUI.Self != null )
				if( WorldMapUnitUI.Self.CurrentCheckBox.isChecked )
					WorldMapUnitUI.Self.CurrentCheckBox.isChecked = false;

			WorldBattleResponseParams theParam = new WorldBattleResponseParams( receivedParams.jsonObject );

			BattleBuffManager.ResetBuffUp( theParam.enemyAtkBuffUp, theParam.enemyDefBuffUp, theParam.enemyTerritoryCombine );

			if( !theParam.startBattle )
			{
				ActivitiesManager.removeActivityPackage( this );
				ActivitiesManager.pushActivityPackageWith( theParam.activitiesParams );

				ActivitiesManager.clearAndDestroyCurrentWnd();

				if( WorldMapManager.self != null )
				{
					uint worldID = System.Convert.ToUInt32( m_pTargetID );
					WorldMapUnit theUnit = null;
					if( WorldMapManager.self.WorldMapUnitList.TryGetValue( worldID, out theUnit ) )
					{
						theUnit.setNeedToLateUpdate();
					}
				}

				Message.CleanUpBattleProcessMessageList();

				Message.StatusMessage( ActivitiesManager.self, SQLString._STRINGDATA_.GetString( 5121 ) );
			}
			else
			{
				MercenariesParams mercenariesData = GData.Instance.GetParam<MercenariesParams>();

				mercenariesData.RemoveArray( theParam.mercenariesInBattle );
				List<uint> addedList = mercenariesData.AddArray( theParam.mercenariesInBattle );

				List<MercenaryUnit> battleMercenaries = mercenariesData.getMercenariesList( addedList );
				List<EnemyMercenaryUnit> battleEnemies = theParam.enemiesInBattle.getAllEnemyMercenaryUnit();

				List<EnemyDataParams> allEnemyRefardData = theParam.enemiesInBattle.GetAll();

				bool bFoundForces = false;
				foreach( EnemyDataParams getData in allEnemyRefardData )
				{
					if( bFoundForces )
						continue;
					else if( getData.uEnemyForceCount > 0 )
						bFoundForces = true;
				}

				GameRecordsParams gameRecordData = GData.Instance.GetParam<GameRecordsParams>();

				foreach( MercenaryUnit mercenaryData in battleMercenaries )
				{
					if( bFoundForces )
					{
						mercenaryData.fAttackContinueRate = theParam.attackPlayerContinueWinRate;
						mercenaryData.fAttackUpBuffRate = !gameRecordData.territoryBattleAtkUpBuffFinished ? gameRecordData.territoryBattleAtkUpBuff : mercenaryData.fDefaultAttackUpBuffRate;
						mercenaryData.fDefenceUpBuffRate = !gameRecordData.territoryBattleDefUpBuffFinished ?  gameRecordData.territoryBattleDefUpBuff : mercenaryData.fDefaultDefenceUpBuffRate;
					}
					else
					{
						mercenaryData.fAttackContinueRate = mercenaryData.fDefaultContunueWinRate;

					    if( theParam.attackWorld )
					    {
						    mercenaryData.fAttackUpBuffRate = !gameRecordData.territoryBattleAtkUpBuffFinished ?  gameRecordData.territoryBattleAtkUpBuff : mercenaryData.fDefaultAttackUpBuffRate;
					        mercenaryData.fDefenceUpBuffRate = !gameRecordData.territoryBattleDefUpBuffFinished ? gameRecordData.territoryBattleDefUpBuff : mercenaryData.fDefaultDefenceUpBuffRate;
					    }
					    else
					    {
						    mercenaryData.fAttackUpBuffRate = mercenaryData.fDefaultAttackUpBuffRate;
					        mercenaryData.fDefenceUpBuffRate = mercenaryData.fDefaultDefenceUpBuffRate;
					    }
					}

					if( mercenaryData.mercenaryData.bIsRent )
						mercenaryData.uMilitaryCount = mercenaryData.uMaxMilitaryCount;
				}

				uint worldid = System.Convert.ToUInt32( m_pTargetID );

				ActivitiesManager.removeActivityPackage( this );

				ActivitiesManager.ActivitiesPackage theBattlePackage = ActivitiesManager.pushActivityPackageWith( theParam.activitiesParams );

				ActivitiesManager.clearAndDestroyCurrentWnd();

				if( WorldMapManager.self != null )
				{
					// Search a worldmapunit
					WorldMapUnit theUnit = null;
					if( WorldMapManager.self.WorldMapUnitList.TryGetValue( worldid, out theUnit ) )
					{
						theUnit.setNeedToLateUpdate();
					}
				}

				if( bAuto )
				{
					// Runs on the replacement package, so the auto-battle request carries the
					// target and state the server just returned.
					theBattlePackage.selfAutoBattle( caller, battleMercenaries, battleEnemies, finishListener );
				}
				else
				{
					GLoader.startAfterLoadLevel( LevelFlows.MainBattle, delegate()
					{
                        ActivitiesManager.instantiateSelf( false, false );
                        RequestFlowManager requestBehavior = RequestFlowManager.currentPatchManage;
                        BattleManager.battleManagerPrepare( requestBehavior, battleEnemies, battleMercenaries, theBattlePackage );
					} );
				}
			}
		}

		/// <summary>
		/// Response to a battle start from a joined occupation, joined world battle or money-making
		/// state. When the battle starts, mercenaries are prepared as in armybattleUpdate and the
		/// auto battle runs on this same package, which is kept. Otherwise the package is replaced
		/// with the server's list and status 5121 is shown.
		/// </summary>
		private void finishbattleAutoProcessUpdate( MonoBehaviour caller, BaseParams receivedParams, GLoader.voidListener finishListener )
        {
			ArmyBattleResponseParams theParam = new ArmyBattleResponseParams( receivedParams.jsonObject );

			if( theParam.startBattle )
			{
				MercenariesParams mercenariesData = GData.Instance.GetParam<MercenariesParams>();

				mercenariesData.RemoveArray( theParam.mercenariesInBattle );
				List<uint> addedList = mercenariesData.AddArray( theParam.mercenariesInBattle );

				List<MercenaryUnit> battleMercenaries = mercenariesData.getMercenariesList( addedList );
				List<EnemyMercenaryUnit> battleEnemies = theParam.enemiesInBattle.getAllEnemyMercenaryUnit();

				List<EnemyDataParams> allEnemyRefardData = theParam.enemiesInBattle.GetAll();

				bool bFoundForces = false;
				foreach( EnemyDataParams getData in allEnemyRefardData )
				{
					if( bFoundForces )
						continue;
					else if( getData.uEnemyForceCount > 0 )
						bFoundForces = true;
				}

				GameRecordsParams gameRecordData = GData.Instance.GetParam<GameRecordsParams>();

				foreach( MercenaryUnit mercenaryData in battleMercenaries )
				{
					if( bFoundForces )
					{
						mercenaryData.fAttackContinueRate = theParam.attackPlayerContinueWinRate;
						mercenaryData.fAttackUpBuffRate = !gameRecordData.territoryBattleAtkUpBuffFinished ? gameRecordData.territoryBattleAtkUpBuff : mercenaryData.fDefaultAttackUpBuffRate;
						mercenaryData.fDefenceUpBuffRate = !gameRecordData.territoryBattleDefUpBuffFinished ?  gameRecordData.territoryBattleDefUpBuff : mercenaryData.fDefaultDefenceUpBuffRate;
					}
					else
					{
						mercenaryData.fAttackContinueRate = mercenaryData.fDefaultContunueWinRate;

					    if( theParam.attackWorld )
					    {
						    mercenaryData.fAttackUpBuffRate = !gameRecordData.territoryBattleAtkUpBuffFinished ?  gameRecordData.territoryBattleAtkUpBuff : mercenaryData.fDefaultAttackUpBuffRate;
					        mercenaryData.fDefenceUpBuffRate = !gameRecordData.territoryBattleDefUpBuffFinished ? gameRecordData.territoryBattleDefUpBuff : mercenaryData.fDefaultDefenceUpBuffRate;
					    }
					    else
					    {
						    mercenaryData.fAttackUpBuffRate = mercenaryData.fDefaultAttackUpBuffRate;
					        mercenaryData.fDefenceUpBuffRate = mercenaryData.fDefaultDefenceUpBuffRate;
					    }
					}
			
					if( mercenaryData.mercenaryData.bIsRent )
						mercenaryData.uMilitaryCount = mercenaryData.uMaxMilitaryCount;
				}

				selfAutoBattle( caller, battleMercenaries, battleEnemies, finishListener );

				ActivitiesManager.clearAndDestroyCurrentWnd();
			}
			else
			{
				ActivitiesManager.removeActivityPackage( this );
				ActivitiesManager.pushActivityPackageWith( theParam.activitiesParams );

				ActivitiesManager.clearAndDestroyCurrentWnd();

				if( WorldMapManager.self != null )
				{
					uint worldID = System.Convert.ToUInt32( m_pTargetID );
					WorldMapUnit theUnit = null;
					if( WorldMapManager.self.WorldMapUnitList.TryGetValue( worldID, out theUnit ) )
					{
						theUnit.setNeedToLateUpdate();
					}
				}

				Message.destroyCurrent();

				Message.StatusMessage( ActivitiesManager.self, SQLString._STRINGDATA_.GetString( 5121 ) );
			}
        }

		/// <summary>
		/// Shared handling of every battle-result response. It returns the server's result flag,
		/// and the callers use it to pick the outcome shown. It refreshes user, mercenary, record,
		/// town and world data and swaps this package for the server's activity list. It also
		/// stores stigmata data when present, sets the protection text and refreshes the world-map
		/// unit and panel. Items and posts are merged when an item was won, a trace event is sent
		/// when a "passMetaps" key exists, and the battle report is queued.
		/// </summary>
		private bool finishConnectToServerBase( BaseParams receivedParams )
		{
			BattleResultParams theBattleResult = new BattleResultParams( receivedParams.ToString() );

			UserParams userData = GData.Instance.GetParam<UserParams>();
			theBattleResult.updateAboutUserParams( userData );

			MercenariesParams mercenariesData = GData.Instance.GetParam<MercenariesParams>();
			mercenariesData.replace( theBattleResult.allMercenaries );

			GameRecordsParams gameRecordsData = GData.Instance.GetParam<GameRecordsParams>();
			gameRecordsData.replace( theBattleResult.effectGameRecords );

			TownParams townData = GData.Instance.GetParam<TownParams>();
			TownUnit townOne = townData.GetDefaultTown();
			theBattleResult.updateAboutTownParams( townOne );

			WorldParams worldData = GData.Instance.GetParam<WorldParams>();

			if( worldData != null )
				worldData.replaceOne( theBattleResult.processWorldUnit );

			NewRequestesParams newRequestData = theBattleResult.newRequest;

			AllNewRequestParams allNewRequestData = newRequestData.dataAllNewRequest;

			// Skipped for a null or empty set, so the stored requests are kept rather than
			// replaced with nothing.
			if( allNewRequestData != null && allNewRequestData.Count > 0 )
			{
				AllNewRequestParams allNewRequestDataInPropertyManager = GData.Instance.GetParam<AllNewRequestParams>();
				allNewRequestDataInPropertyManager.replace( allNewRequestData );
			}

			// 移除屬於自己的 ActivityPackage
			ActivitiesManager.removeActivityPackage( this );

			ActivitiesManager.pushActivityPackageWith( theBattleResult.allActivities );

			WorldParamsData respData = new WorldParamsData( receivedParams.ToString() );

			if( respData != null && respData.DATASTIGMATA != null )
			{
				GData.Instance.SetParam<StigmataParams>( respData.DATASTIGMATA );
			}

			// Set on every result: the protection text, or the empty string when the stigmata was
			// not protected, so no earlier text stays.
			UserTownPos.m_StigmataBattleString = theBattleResult.bStigMataBeProtect ? SQLString._STRINGDATA_.GetString( 5178 ) : string.Empty;

			if( WorldMapManager.self != null )
			{
				if( worldData != null )
				{
					// Search a worldmapunit
					WorldMapUnit theUnit = null;
					if( WorldMapManager.self.WorldMapUnitList.TryGetValue( theBattleResult.processWorldUnit.ID, out theUnit ) )
					{
						theUnit.worldUnit = theBattleResult.processWorldUnit;
					}
				}

				if( WorldMapManager.self.UserInfoUI != null )
				{
					WorldMapManager.self.UserInfoUI.UpdateUI();
					WorldMapManager.self.ResetBroadcastList();
				}
			}

			// Item and post data come in the same response and are parsed only when an item was
			// won. Stored items and posts are replaced only from the sets the response actually
			// carries.
			if( theBattleResult.bGetItem )
			{
				ItemUsedResponse responseData = new ItemUsedResponse( receivedParams.jsonObject );

				AllItemsParams allitemsData = GData.Instance.GetParam<AllItemsParams>();
				AllItemsParams allitemReceived = responseData.allItemsNeedToUpdate;

				if( allitemReceived != null )
					allitemsData.Replace( allitemReceived );

				PostsSetParams postsSetData = responseData.receivedLastPost;

				PostParams postData = postsSetData.receivedPosts;

				if( postData != null )
				{
					PostParams retData = GData.Instance.GetParam<PostParams>();
					retData.allPosts.Replace( postData.allPosts );
				}
			}

			JToken passMetapsToken = null;
			// Only the key's presence matters; its value is not read.
			if( receivedParams.jsonObject.TryGetValue( "passMetaps", out passMetapsToken ) )
			{
				OblefenSDKTools.MetapsTraceEvent( "CampaignEvent", userData.pName, 510 );
			}

			ReportParam reportData = new ReportParam( receivedParams.jsonObject );

			if( reportData.battleReport != null )
			{
				ReportBattle.AddReportList( reportData.battleReport );
			}

			return theBattleResult.battleresult;
		}

		private void finishConnectToServerSystemAuto( BaseParams receivedParams, List<MercenaryUnit> mercenariesList, List<EnemyMercenaryUnit> enemiesList )
		{
			BattleResultParams theBattleResult = new BattleResultParams( receivedParams.ToString() );

			bool battleResult = finishConnectToServerBase( receivedParams );

			GameRecordParams gameRecordsData = GData.Instance.GetParam<GameRecordParams>();

			if( gameRecordsData.theTutorialsSteps >= 59 )
			{
				string getReportString = string.Empty;

				if( !theBattleResult.bStigMataBeProtect && theBattleResult.allActivities != null )
				{
					WorldParams worldData = GData.Instance.GetParam<WorldParams>();
					// The first activity in the result picks the world unit; uint.Parse requires
					// its target to be a single number.
					WorldUnit worldUnit = worldData.GetWorldMap( uint.Parse( theBattleResult.allActivities.GetAll()[0].pTargetID ) );

					string worldMapType = worldUnit.Type != WorldUnit.MAPTYPE.CASTLE ? SQLString._STRINGDATA_.GetString( 5102 ) : SQLString._STRINGDATA_.GetString( 5101 );

					getReportString = string.Format( SQLString._STRINGDATA_.GetString( battleResult ? 4330u : 4331 ), worldMapType );

					getReportString = string.Format( "{0}\n{1}", getReportString, SQLString._STRINGDATA_.GetString( 15051 ) );
				}
				else
				{
					getReportString = SQLString._STRINGDATA_.GetString( 15051 );
				}

				Message.CleanUpBattleProcessMessageList();
				Message.destroyCurrent();

				Message.ChooseMessage( RequestFlowManager.staticInstance, getReportString,
									   delegate()
										{
											ReportBattle.OpenReportBattleWnd( RequestFlowManager.staticInstance, WorldMapCheckBackToTown );
										},
									   WorldMapCheckBackToTown,
									   true );
			}
		}


		/// <summary>
		/// Result handler for an auto battle played as animation. On a win it passes Enemy then
		/// Assault to LoadAutoBattleAnim, on a loss Assault then Enemy. It then shows the command
		/// frame again if it was hidden.
		/// </summary>
		private void finishConnectToServerAuto( BaseParams receivedParams, List<MercenaryUnit> mercenariesList, List<EnemyMercenaryUnit> enemiesList )
		{
			bool battleResult = finishConnectToServerBase( receivedParams );

			BattleManager battleSelf = BattleManager.self;
			battleSelf.LoadAutoBattleAnim( mercenariesList, enemiesList, battleResult ? BattleAutoShow.Assailant.Enemy : BattleAutoShow.Assailant.Assault, battleResult ? BattleAutoShow.Assailant.Assault : BattleAutoShow.Assailant.Enemy );

			if( MainControll_Frame.currentStatus == MainControll_Frame.STATUS.HIDE )
				MainControll_Frame.setControllStatus( MainControll_Frame.MAINTYPE.Command, MainControll_Frame.STATUS.SHOW );

			WorldMapCheckBackToTown();
		}

		/// <summary>
		/// Manual battle result handler: shared handling, then BattleManager plays the finishing
		/// animation for the result. The command frame is shown again if hidden, and the
		/// back-to-town check runs.
		/// </summary>
		private void finishConnectToServerWithAnimation( BaseParams receivedParams )
		{
			bool battleResult = finishConnectToServerBase( receivedParams );

			BattleManager battleSelf = BattleManager.self;
			battleSelf.finishAnimation( battleResult );

			if( MainControll_Frame.currentStatus == MainControll_Frame.STATUS.HIDE )
				MainControll_Frame.setControllStatus( MainControll_Frame.MAINTYPE.Command, MainControll_Frame.STATUS.SHOW );

			WorldMapCheckBackToTown();
		}

		/// <summary>
		/// Scene to load after a battle. Campaign battles go to the main map. Occupy and world
		/// battles go to the world battle scene, or to town when the world map may not be opened.
		/// Other states load nothing.
		/// </summary>
		public void returnScenes()
		{
			switch( m_Type )
			{
			case MERCENARYSTATE.CAMPAIGN_BATTLE:
			case MERCENARYSTATE.ATK_CAMPAIGN_BATTLE:
				GLoader.startAfterLoadLevel( LevelFlows.MainMap );
				break;

			case MERCENARYSTATE.OCCUPY_BATTLE:
			case MERCENARYSTATE.WORLDBATTLE:
				if( !RequestFlowManager.bAllowedOpenWorldMap )
				{
					GLoader.startAfterLoadLevel( LevelFlows.MainTown );
				}

				else
				{
					GLoader.startAfterLoadLevel( LevelFlows.MainWorldBattle );
				}
				break;

			default:
				break;
			}
		}

		/// <summary>
		/// Closes the current message. Then, when the world map may not be opened and a world map
		/// is present, shows status 5138, whose close action loads the town. The manager has its
		/// own copy that hosts the message on the request flow object instead.
		/// </summary>
		private void WorldMapCheckBackToTown()
		{
			Message.destroyCurrent();

			if( !RequestFlowManager.bAllowedOpenWorldMap && WorldMapManager.self != null )
			{
				string title = SQLString._STRINGDATA_.GetString( 5138 );

				Message.StatusMessage( WorldMapManager.self, title, LoadTown );
			}
		}

		/// <summary>
		/// Skips the load when the town is already the current level, so repeated checks cannot
		/// reload it.
		/// </summary>
		private void LoadTown()
		{
			if( GLoader.g_CurrentSceneLevel != LevelFlows.MainTown )
			{
				GLoader.startBeforeLoadLevel( "MainTown" );
				MainControll_Frame.setStatus( MainControll_Frame.STATUS.DISAPPEAR );
			}
		}

		/// <summary>
		/// Sends an auto-resolved battle to the server. MercenaryAutoCombats supplies the base
		/// body, and the target and report title are added to it. The endpoint is chosen by state,
		/// and money-making states also push a time stamp through PostsSetParams. A null argument
		/// or any other state returns without a request. On success the listener runs first, then
		/// the result handling, then the queue button is torn down; a failure goes to the
		/// back-to-town check.
		/// </summary>
		public void selfAutoBattle( MonoBehaviour activeWith,
						  List<MercenaryUnit> mercenariesList,
						  List<EnemyMercenaryUnit> enemiesList,
						  GLoader.voidListener finishListener )
		{
			if( activeWith == null || mercenariesList == null || enemiesList == null )
				return;

			ObleFen.ScriptTools.Battle.MercenaryAutoCombats battlReport = new ObleFen.ScriptTools.Battle.MercenaryAutoCombats( mercenariesList, enemiesList );

			Dictionary<string, string> postDataList = battlReport.autoBattlePostParams;

			battleRequestParams( ref postDataList );
			postDataList.Add( "reporttitle", battleReportTitle );

			string requestURLString = string.Empty;

			switch( m_Type )
            {
			case MERCENARYSTATE.OCCUPY_BATTLE:
			case MERCENARYSTATE.ATK_OCCUPY:
				requestURLString = "occupybattlechk_.php";
				break;

			case MERCENARYSTATE.WORLDBATTLE:
			case MERCENARYSTATE.ATK_WORLDBATTLE:
				requestURLString = "worldbattlechk_.php";
				break;

			case MERCENARYSTATE.MAPMONEYMAKING:
			case MERCENARYSTATE.ATK_MAPMONEYMAKING:
				PostsSetParams.pushNewTime( postDataList );
				requestURLString = "atkarmybattlechk_.php";
				break;

			default:
				break;
			}

			// No endpoint means the state has no auto-battle path, so nothing is shown or sent.
			if( string.IsNullOrEmpty( requestURLString ) )
				return;

			Message.processMessage( RequestFlowManager.staticInstance, SQLString._STRINGDATA_.GetString( 259 ), null );

			RequestFlowManager.postRequest( requestURLString, ObleFen.GameManager.Client.ClientParams.pushSID( postDataList ), delegate( BaseParams receivedParams )
			{
				if( finishListener != null )
				{
					finishListener();
				}

				finishConnectToServerSystemAuto( receivedParams, mercenariesList, enemiesList );

				ActivitiesManager theInstance = ActivitiesManager.self;

				// 結束紅色按損清單
                if( theInstance != null && theInstance.queueButton != null )
                {
                    theInstance.queueButton.OnDestroy();
                }

			}, WorldMapCheckBackToTown );
		}

		/// <summary>
		/// Same request as selfAutoBattle for a battle that is already under way. It uses a
		/// different state-to-endpoint table: OCCUPY_BATTLE, WORLDBATTLE and both campaign battle
		/// states. It shows no process message, and the response plays the auto animation through
		/// finishConnectToServerAuto.
		/// </summary>
		public void selfBattleAutoFinish( MonoBehaviour activeWith,
						  List<MercenaryUnit> mercenariesList,
						  List<EnemyMercenaryUnit> enemiesList )
		{
			if( activeWith == null || mercenariesList == null || enemiesList == null )
				return;

			ObleFen.ScriptTools.Battle.MercenaryAutoCombats battlReport = new ObleFen.ScriptTools.Battle.MercenaryAutoCombats( mercenariesList, enemiesList );

			Dictionary<string, string> postDataList = battlReport.autoBattlePostParams;

			battleRequestParams( ref postDataList );
			postDataList.Add( "reporttitle", battleReportTitle );

			string requestURLString = string.Empty;

			switch( m_Type )
            {
			case MERCENARYSTATE.OCCUPY_BATTLE:
				requestURLString = "occupybattlechk_.php";
				break;

			case MERCENARYSTATE.WORLDBATTLE:
				requestURLString = "worldbattlechk_.php";
				break;

			case MERCENARYSTATE.CAMPAIGN_BATTLE:
			case MERCENARYSTATE.ATK_CAMPAIGN_BATTLE:
				PostsSetParams.pushNewTime( postDataList );
				requestURLString = "atkarmybattlechk_.php";
				break;

			default:
				break;
			}

			if( string.IsNullOrEmpty( requestURLString ) )
				return;

			RequestFlowManager.postRequest( requestURLString, ObleFen.GameManager.Client.ClientParams.pushSID( postDataList ), delegate( BaseParams receivedParams )
			{
				finishConnectToServerAuto( receivedParams, mercenariesList, enemiesList );

			}, WorldMapCheckBackToTown );
		}

		/// <summary>
		/// Posts a manually fought battle. The body holds the session ID, the target, the report
		/// title, the encoded report details and both sides' result fields from their UI managers.
		/// Each known state shows the process message before posting, and the campaign branch
		/// passes no failure callback. Unknown states send nothing.
		/// </summary>
		public void selfBattleFinish( MonoBehaviour activeWith,
						  MercenariesManagerUI mercenariesManager,
						  MercenariesManagerUI enemiesManager,
						  ObleFen.ScriptTools.Battle.BattleReportDetails allReportDetails )
		{
			if( activeWith == null || mercenariesManager == null || enemiesManager == null || allReportDetails == null )
				return;

			// Starts from pushSID's session body, and the package's fields are added to it below.
			Dictionary<string, string> postDataList = ObleFen.GameManager.Client.ClientParams.pushSID();

			battleRequestParams( ref postDataList );
			postDataList.Add( "reporttitle", battleReportTitle );
			postDataList.Add( "reportdetails", allReportDetails.jsonenCode );

			mercenariesManager.mercenariesBattleResultParams( ref postDataList );
			enemiesManager.enemiesBattleResultParams( ref postDataList );

			switch( m_Type )
            {
			case MERCENARYSTATE.OCCUPY_BATTLE:
				Message.processMessage( RequestFlowManager.staticInstance, SQLString._STRINGDATA_.GetString( 259 ), null );

				RequestFlowManager.postRequest( "occupybattlechk_.php", postDataList, finishConnectToServerWithAnimation, WorldMapCheckBackToTown );
				break;

			case MERCENARYSTATE.WORLDBATTLE:
				Message.processMessage( RequestFlowManager.staticInstance, SQLString._STRINGDATA_.GetString( 259 ), null );

				RequestFlowManager.postRequest( "worldbattlechk_.php", postDataList, finishConnectToServerWithAnimation, WorldMapCheckBackToTown );
				break;

			case MERCENARYSTATE.CAMPAIGN_BATTLE:
			case MERCENARYSTATE.ATK_CAMPAIGN_BATTLE:
				Message.processMessage( RequestFlowManager.staticInstance, SQLString._STRINGDATA_.GetString( 259 ), null );
				PostsSetParams.pushNewTime( postDataList );
				RequestFlowManager.postRequest( "atkarmybattlechk_.php", postDataList, finishConnectToServerWithAnimation );
				break;

			default:
				break;
			}
		}

		/// <summary>
		/// Opens the state's dialog with no extra listener.
		/// </summary>
		public void selfMessageActive( MonoBehaviour activeWith )
        {
			selfMessageActive( activeWith, null );
        }

		/// <summary>
		/// Main entry when the player taps a package. It picks a dialog by state and by whether the
		/// package has finished. Each button posts one endpoint, and the response handler updates
		/// the data and then replaces or removes this package. Branches that break rather than
		/// return fall through to the queue clear at the end.
		/// </summary>
		public void selfMessageActive( MonoBehaviour activeWith, GLoader.voidListener finishListener )
        {
			// Closing path that runs the caller's listener and then the back-to-town check;
			// destroyFinishListener below also closes the current message between the two.
			GLoader.voidListener baseFinishListener = delegate()
			{
				if( finishListener != null )
				{
					finishListener();
				}
				WorldMapCheckBackToTown();
			};

			GLoader.voidListener destroyFinishListener = delegate()
			{
				if( finishListener != null )
				{
					finishListener();
				}
				Message.destroyCurrent();
				WorldMapCheckBackToTown();
			};

            switch( m_Type )
            {
                case MERCENARYSTATE.WORLDBACK:
				if( ActivitiesManager.self != null )
				{
					ActivitiesManager.self.RefreshWorldData();
				}
				baseFinishListener();
                break;

            /*****************************************************************
                 * 
                 * 佔領
                 * 
                 *****************************************************************/
            case MERCENARYSTATE.OCCUPY_ACTIVITY:
                if( !finished )
                {
                    Message.QuickMessage(
                        activeWith,
                        activityLeaderTitle + " " + activityStatusContents(true),
                        delegate()
                        {
                            // Checked again at press time: if the activity finished while the
                            // dialog was open, the dialog closes and no request is sent. The same
                            // guard opens the other button callbacks in this method.
                            if (finished) { destroyFinishListener(); return; }
                            Dictionary<string, string> postParams = ObleFen.GameManager.Client.ClientParams.pushSID();

						    battleRequestParams( ref postParams );

						    RequestFlowManager.postRequest( "occupydone_.php", postParams, delegate( BaseParams receivedParams )
						     {
                                finishOccupyUpdate(receivedParams);
                                destroyFinishListener();
						     }, baseFinishListener  );
                        },
                        delegate()
                        {
                            if (finished) { destroyFinishListener(); return; }
                            Dictionary<string, string> postParams = ObleFen.GameManager.Client.ClientParams.pushSID();

						    battleRequestParams( ref postParams );

						    RequestFlowManager.postRequest( "occupycancel_.php", postParams, delegate( BaseParams receivedParams )
						     {
                                finishOccupyUpdate(receivedParams);
                                destroyFinishListener();
						     } );
                        },
                        baseFinishListener, false );
				}
				else
				{
					// Finished occupation: a single confirm posts occupychk_.php, and the response
					// goes through finishOccupyUpdate like done and cancel.
					SQLString._STRINGDATA_ stringData = SQLString._STRINGDATA_.GetData( 8518 );

					Message.ChooseMessage(
						activeWith,
						string.Format( stringData.pString, activityLeaderTitle + " " + activityStatusContents( false ) ),
						delegate()
						{
							Dictionary<string, string> postParams = ObleFen.GameManager.Client.ClientParams.pushSID();

							battleRequestParams( ref postParams );

							RequestFlowManager.postRequest( "occupychk_.php", postParams, delegate( BaseParams receivedParams )
							 {
                                finishOccupyUpdate(receivedParams);
                                destroyFinishListener();
							 } );
						},
						baseFinishListener, false );
				}
			return;

			/*****************************************************************
             * 
             * 冒險
             * 
             *****************************************************************/
            case MERCENARYSTATE.ADVENTURE:
                if( !finished )
                {
					ConvenienceParams convenienceData = GData.Instance.GetParam<ConvenienceParams>();
					// Price for finishing the adventure now, read once when the dialog opens and
					// shown in the confirm step of the first button.
					int nPrice = ConvenienceParams.GetPrice( ConvenienceType.ADVENTUREMONEYMAKING, convenienceData.currentConvenienceParams );

					Message.QuickMessage(
						activeWith,
						SQLString._STRINGDATA_.GetString( 8528u ),
						delegate()
						{
							if (finished) { destroyFinishListener(); return; }
							// Two steps: the first button asks for confirmation with the price,
							// and only that confirm posts the done request. Refusal or a failed
							// request closes through destroyFinishListener.
							Dictionary<string, string> postData1 = adventureFinishParams;

							Message.ChooseMessage( activeWith,
								string.Format( SQLString._STRINGDATA_.GetString( 8530u ), nPrice ),
								delegate()
								{
									RequestFlowManager.postRequest( "mercadventuredone_.php", ObleFen.GameManager.Client.ClientParams.pushSID( postData1 ), delegate( BaseParams receivedParams )
									{
										finishActivityBaseUpdate( receivedParams );
										Message.destroyCurrent();
									}, destroyFinishListener );
								}, destroyFinishListener, false );
							},
						delegate()
						{
							if (finished) { destroyFinishListener(); return; }
							// Cancelling also goes through a confirmation (8529) before the
							// request is posted.
							Dictionary<string, string> postData2 = adventureFinishParams;

							Message.ChooseMessage( activeWith,
								SQLString._STRINGDATA_.GetString( 8529u ),
								delegate()
								{
									RequestFlowManager.postRequest( "mercadventurecancel_.php", ObleFen.GameManager.Client.ClientParams.pushSID( postData2 ), delegate( BaseParams receivedParams )
									{
										finishActivityBaseUpdate( receivedParams );
										Message.destroyCurrent();
									}, destroyFinishListener );
								}, destroyFinishListener, false );
							},
						baseFinishListener, false );
				}
				else
				{
					// Finished adventure: one confirm posts the check endpoint, and
					// finishActivityBaseUpdate applies the result.
					SQLString._STRINGDATA_ stringData = ObleFen.GameData.SQLString._STRINGDATA_.GetData( 8518u );

					string compare = string.Format( "{0} {1}", activityLeaderTitle, activityStatusContents( false ) );
					Message.ChooseMessage( activeWith,
						string.Format( stringData.pString, compare ),
						delegate()
						{
							Dictionary<string, string> postParams = adventureFinishParams;

							RequestFlowManager.postRequest( "mercadventurechk_.php", ObleFen.GameManager.Client.ClientParams.pushSID( postParams ), delegate( BaseParams receivedParams )
							{
								finishActivityBaseUpdate( receivedParams );
								Message.destroyCurrent();
							}, destroyFinishListener );
							 },
						baseFinishListener, false );
				}
            return;

            /*****************************************************************
             * 
             * 傭兵升級
             * 
             *****************************************************************/
            case MERCENARYSTATE.UNIT_RANKUP:
                if( finished )
                {
					SQLString._STRINGDATA_ stringData = SQLString._STRINGDATA_.GetData( 8515u );

					// A finished rank-up goes straight to a process message whose callback posts
					// the check; the player is not offered a way to decline.
					Message.processMessage( activeWith,
						string.Format( "{0} {1}", activityLeaderTitle, stringData == null ? activityStatusContents( false ) : string.Format( stringData.pString, activityStatusContents( false ) ) ),
                        delegate()
						{
							Dictionary<string, string> postParams = rankupFinishParams;

							RequestFlowManager.postRequest( "mercunitrankupchk_.php", ObleFen.GameManager.Client.ClientParams.pushSID( postParams ), delegate( BaseParams receivedParams )
							 {
                                finishActivityBaseUpdate( receivedParams );
                                destroyFinishListener();
                             } );
						});
				}
				else
				{
					ConvenienceParams convenienceData = GData.Instance.GetParam<ConvenienceParams>();
					int nPrice = ConvenienceParams.GetPrice( ConvenienceType.RANKUP, convenienceData.currentConvenienceParams );

					MercenariesParams mercenariesData = GData.Instance.GetParam<MercenariesParams>();

					MercenaryUnit target = mercenariesData.GetMercenary( firstMercenaryID );

					// Without the mercenary in the store the dialog text is empty, but both
					// buttons still work.
					string subject = target == null ? string.Empty : string.Format( SQLString._STRINGDATA_.GetString( 8535u ), target.mercenaryData.pName );

                    Message.QuickMessage(
                        activeWith,
						subject,
						delegate()
						{
							if (finished) { destroyFinishListener(); return; }
							Message.destroyCurrent();
							Dictionary<string, string> postRankup = rankupFinishParams;

							Message.ChooseMessage(activeWith, string.Format(SQLString._STRINGDATA_.GetString(8530u), nPrice),
								delegate()
								{
									RequestFlowManager.postRequest( "mercunitrankupdone_.php", ObleFen.GameManager.Client.ClientParams.pushSID( postRankup ), delegate( BaseParams receivedParams )
									{
										finishActivityBaseUpdate( receivedParams );
										destroyFinishListener();
									} );
								}, baseFinishListener, false );
							},
						delegate()
						{
							if (finished) { destroyFinishListener(); return; }
							Dictionary<string, string> postRankup = rankupFinishParams;

							RequestFlowManager.postRequest( "mercunitrankupcancel_.php", ObleFen.GameManager.Client.ClientParams.pushSID( postRankup ), delegate( BaseParams receivedParams )
							{
								finishActivityBaseUpdate( receivedParams );
                                 destroyFinishListener();
							});
							}, baseFinishListener, false );
					}
			break;

            /*****************************************************************
             * 
             * 返回城市
             * 
             *****************************************************************/
            case MERCENARYSTATE.OCCUPY_RETURN:
            case MERCENARYSTATE.MAP_RETURN:
				string messageString = string.Empty;
				ConvenienceParams backConvenienceData = GData.Instance.GetParam<ConvenienceParams>();

				if( backConvenienceData != null )
				{
					// The speed-up price depends on which kind of return this is. Without
					// convenience data the dialog text stays empty.
					int nPrice = m_Type == MERCENARYSTATE.MAP_RETURN ? ConvenienceParams.GetPrice( ConvenienceType.MAPRETURN_MONEYMAKING, backConvenienceData.currentConvenienceParams )
						: ConvenienceParams.GetPrice( ConvenienceType.BACKWORLD, backConvenienceData.currentConvenienceParams );

					messageString = string.Format( SQLString._STRINGDATA_.GetString( 8537u ), nPrice );
				}

                // Only a running return trip opens a dialog. A finished one breaks to the final
                // clear, and autoFinishes removes it.
                if( !finished )
                {
                    Message.ChooseMessage(
                        activeWith,
                        messageString,
                        delegate()
                        {
                            if (finished) { destroyFinishListener(); return; }
							Dictionary<string, string> postParams= ObleFen.GameManager.Client.ClientParams.pushSID();

							battleRequestParams( ref postParams );

							RequestFlowManager.postRequest( "backtownspeedup_.php", postParams, delegate( BaseParams receivedParams )
								{
                                    worldBackSpeedupProcess( receivedParams );
                                    baseFinishListener();
								} );
                        }, destroyFinishListener, false );
					// Returns so the running case skips the final clear.
					return;
				}
                break;

            /*****************************************************************
             * 
             * 出發佔領（開戰）
             * 
             *****************************************************************/
            case MERCENARYSTATE.OCCUPY_MOVING:
                // Occupation march. When it has arrived, a process message posts
                // occupybattlestart_.php, and a failed request fetches the world again.
                if( finished )
                {
                    SQLString._STRINGDATA_ stringData = SQLString._STRINGDATA_.GetData( 8525 );

					Message.processMessage( activeWith,
						string.Format( stringData.pString, activityLeaderTitle + " " + activityStatusContents( false ) ),
                        delegate()
                        {
							Dictionary<string, string> postParams = ObleFen.GameManager.Client.ClientParams.pushSID();
							battleRequestParams( ref postParams );

							RequestFlowManager.postRequest( "occupybattlestart_.php", postParams, delegate( BaseParams receivedParams )
								{
									WorldBattleResponseParams responseData = new WorldBattleResponseParams( receivedParams.jsonObject );

									// No battle: the server returns the package's new records, and
									// they replace this package.
									if( !responseData.startBattle )
									{
										ActivitiesManager.removeActivityPackage( this );
										ActivitiesManager.pushActivityPackageWith( responseData.activitiesParams );

										ActivitiesManager.clearAndDestroyCurrentWnd();

										if( WorldMapManager.self != null )
										{
											uint worldID = System.Convert.ToUInt32( m_pTargetID );

											WorldMapUnit theUnit = null;
											if( WorldMapManager.self.WorldMapUnitList.TryGetValue( worldID, out theUnit ) )
											{
												theUnit.setNeedToLateUpdate();
											}
										}

										Message.StatusMessage( activeWith, SQLString._STRINGDATA_.GetString( 5121 ) );
									}
									else
									{
										SQLString._STRINGDATA_ stringDataA = SQLString._STRINGDATA_.GetData( 8524 );
										SQLString._STRINGDATA_ stringDataB = SQLString._STRINGDATA_.GetData( 8512 );

										string stringBUpfix = string.Format( stringDataA.pString, stringDataB.pString );

										// for close BattleReadiness
										if( WorldMapManager.self != null && BattleReadiness.self != null )
											BattleReadiness.self.DestroySelfWithGameObject(BattleReadiness.self.exitButton.gameObject);

										// The battle readiness screen is closed first. The dialog
										// then offers manual play on the first button and auto
										// play on the second.
										Message.ChooseMessage( activeWith,
											activityLeaderTitle + " " + activityStatusContents( true ) + "\n" + stringBUpfix,
											delegate()
											{
											    worldbattleStart( activeWith, receivedParams, false, baseFinishListener );
											},
											delegate()
											{
											    worldbattleStart( activeWith, receivedParams, true, baseFinishListener );
											}, false );

										// Registers the choice dialog just opened, so
										// CleanUpBattleProcessMessageList can close it later.
										Message.m_BattleProcessMessageList.Add( Message.currentExist );
									}
								}, ActivitiesManager.self.RequestLatestWorldData );
						});
				}
				else
				{
					string message = string.Empty;

					// 50,000,000 ticks is 5 seconds. With less than that left, the speed-up is
					// refused with status 8540 and no dialog opens.
					if( finishTime.Ticks - ClientParams.NOWSERVERUTCTIME.Ticks < 50000000 )
					{
						Message.destroyCurrent();

						Message.StatusMessage( ActivitiesManager.self, SQLString._STRINGDATA_.GetString( 8540u ) );

						return;
					}

					ConvenienceParams convenienceData = GData.Instance.GetParam<ConvenienceParams>();

					WorldParams worldData = GData.Instance.GetParam<WorldParams>();

					// The price text is built only when convenience data, world data and the
					// target's world unit all exist; otherwise the dialog opens with an empty
					// message.
					if( convenienceData != null && worldData != null )
					{
						WorldUnit targetWorld = worldData.GetWorldMap( uTargetID );

						if( targetWorld != null )
						{
							int nPrice = ConvenienceParams.GetPrice( ConvenienceType.OCCUPYMOVING, convenienceData.currentConvenienceParams );

							message = string.Format( SQLString._STRINGDATA_.GetString( 8538u ), nPrice );
						}
					}

					Message.QuickMessage(
						activeWith,
						message,
						delegate()
						{
							if( finished ) { destroyFinishListener(); return; }
							Dictionary<string, string> postParams = ObleFen.GameManager.Client.ClientParams.pushSID();

							battleRequestParams( ref postParams );

							RequestFlowManager.postRequest( "occupybattlespeedup_.php", postParams, delegate( BaseParams receivedParams )
							{
								worldActivitiesSpeedupProcess( receivedParams );
								baseFinishListener();
							} );
						},
						delegate()
						{
							if( finished ) { destroyFinishListener(); return; }
							Dictionary<string, string> postParams = ObleFen.GameManager.Client.ClientParams.pushSID();

							battleRequestParams( ref postParams );

							RequestFlowManager.postRequest( "occupybattlecancel_.php", postParams, delegate( BaseParams receivedParams ) {
								worldActivitiesCancelProcess( receivedParams );
								baseFinishListener();
							}, WorldMapCheckBackToTown );

							},
						baseFinishListener, false );
				}
                return;

            /*****************************************************************
             * 
             * 傭兵委託 初次（開戰）
             * 
             *****************************************************************/
            case MERCENARYSTATE.MAP_MOVING:
                // Map march: same flow as the occupation march, but with the world-battle
                // endpoints.
                if( finished )
                {
                    SQLString._STRINGDATA_ stringData = SQLString._STRINGDATA_.GetData( 8525 );

					Message.processMessage( activeWith,
						string.Format( stringData.pString, activityLeaderTitle + " " + activityStatusContents( false ) ),
                        delegate()
                        {
                            Dictionary<string, string> postParams = ObleFen.GameManager.Client.ClientParams.pushSID();

							battleRequestParams( ref postParams );

							RequestFlowManager.postRequest( "worldbattlestart_.php", postParams, delegate( BaseParams receivedParams ) {
								SQLString._STRINGDATA_ stringDataA = SQLString._STRINGDATA_.GetData( 8524 );
								SQLString._STRINGDATA_ stringDataB = SQLString._STRINGDATA_.GetData( 8512 );

								string stringBUpfix = string.Format( stringDataA.pString, stringDataB.pString );

								// for close BattleReadiness
								if( WorldMapManager.self != null && BattleReadiness.self != null )
									BattleReadiness.self.DestroySelfWithGameObject(BattleReadiness.self.exitButton.gameObject);

								Message.ChooseMessage( activeWith,
									activityLeaderTitle + " " + activityStatusContents( true ) + "\n" + stringBUpfix,
									delegate()
									{
										worldbattleStart( activeWith, receivedParams, false, baseFinishListener );
									},
									delegate()
									{
										worldbattleStart( activeWith, receivedParams, true, baseFinishListener );
									}, false );
							}, ActivitiesManager.self.RequestLatestWorldData );

							// Runs right after the post is sent, so the message registered is
							// whichever is current at that moment, before the response opens the
							// choice dialog.
							Message.m_BattleProcessMessageList.Add( Message.currentExist );
						});
				}
				else
				{
					Message.QuickMessage(
						activeWith,
						activityLeaderTitle + " " + activityStatusContents( true ),
						delegate()
						{
							if (finished) { destroyFinishListener(); return; }
							Dictionary<string, string> postParams = ObleFen.GameManager.Client.ClientParams.pushSID();

							battleRequestParams( ref postParams );

							RequestFlowManager.postRequest( "worldbattlespeedup_.php", postParams, delegate( BaseParams receivedParams )
							{
								worldActivitiesSpeedupProcess( receivedParams );
                                baseFinishListener();
							}, WorldMapCheckBackToTown );
						},
						delegate()
						{
							if (finished) { destroyFinishListener(); return; }
							Dictionary<string, string> postParams = ObleFen.GameManager.Client.ClientParams.pushSID();

							battleRequestParams( ref postParams );

							RequestFlowManager.postRequest( "worldbattlecancel_.php", postParams, delegate( BaseParams receivedParams )
							{
								worldActivitiesCancelProcess( receivedParams );
								baseFinishListener();
							} );
						},
						baseFinishListener, false );
				}
			return;

			/*****************************************************************
             * 
             * 參與國家攻勢
             * 
             *****************************************************************/
			case MERCENARYSTATE.CAMPAIGN_MOVING:
			case MERCENARYSTATE.ATK_CAMPAIGN_MOVING:
                // Campaign march: one process message posts atkarmybattlestart_.php, and
                // armybattleUpdate loads the battle scene. No failure callback is passed.
                SQLString._STRINGDATA_ armyBattleString = SQLString._STRINGDATA_.GetData( 8525 );

                Message.processMessage( activeWith,
					string.Format( armyBattleString.pString, activityLeaderTitle + activityStatusContents( false ) ),
                    delegate()
                    {
                        Dictionary<string, string> postParams = ObleFen.GameManager.Client.ClientParams.pushSID();

						battleRequestParams( ref postParams );

						RequestFlowManager.postRequest( "atkarmybattlestart_.php", postParams, delegate( BaseParams receivedParams )
						{
							armybattleUpdate( activeWith, receivedParams );
						} );
					});
                return;

			/*****************************************************************
             * 
             * 參與據點重地攻佔（開戰）
             * 
             *****************************************************************/
			case MERCENARYSTATE.ATK_OCCUPY:
                // Joined occupation battle: finishbattleAutoProcessUpdate handles the start
                // response and plays the battle automatically.
                SQLString._STRINGDATA_ currentString_A = SQLString._STRINGDATA_.GetData( 8526u );

                Message.processMessage( activeWith,
					string.Format( currentString_A.pString, activityStatusContents( false ) ),
                    delegate()
                    {
                        Dictionary<string, string> postParams = ObleFen.GameManager.Client.ClientParams.pushSID();

						battleRequestParams( ref postParams );

						RequestFlowManager.postRequest( "occupybattlestart_.php", postParams, delegate( BaseParams receivedParams )
							{
								finishbattleAutoProcessUpdate( activeWith, receivedParams, baseFinishListener );
							}, ActivitiesManager.self.RequestLatestWorldData );
					});
				return;

			/*****************************************************************
             * 
             * 參與無限戰役攻佔（開戰）
             * 
             *****************************************************************/
            case MERCENARYSTATE.ATK_WORLDBATTLE:
                // Joined world battle, handled like the joined occupation. This branch breaks
                // instead of returning, so the queue clear runs after the process message opens.
                SQLString._STRINGDATA_ currentString_B = SQLString._STRINGDATA_.GetData( 8526u );

                Message.processMessage( activeWith,
					string.Format( currentString_B.pString, activityStatusContents( false ) ),
                    delegate()
                    {
                        Dictionary<string, string> postParams = ObleFen.GameManager.Client.ClientParams.pushSID();

						battleRequestParams( ref postParams );

						RequestFlowManager.postRequest( "worldbattlestart_.php", postParams, delegate( BaseParams receivedParams )
							{
								finishbattleAutoProcessUpdate( activeWith, receivedParams, baseFinishListener );
							}, ActivitiesManager.self.RequestLatestWorldData );
					});
				break;

						/*****************************************************************
							 * 
							 * 參與據點國家攻佔（開戰）
							 * 
							 *****************************************************************/
			case MERCENARYSTATE.MAPMONEYMAKING:
			case MERCENARYSTATE.ATK_MAPMONEYMAKING:
                // Money-making battle, started through the campaign endpoint and played
                // automatically; it also breaks to the final clear.
                SQLString._STRINGDATA_ AC_BACK_Strig = SQLString._STRINGDATA_.GetData( 8526u );

                Message.processMessage( activeWith,
					string.Format( AC_BACK_Strig.pString, activityStatusContents( false ) ),
                    delegate()
                    {
                        Dictionary<string, string> postParams = ObleFen.GameManager.Client.ClientParams.pushSID();

						battleRequestParams( ref postParams );

						RequestFlowManager.postRequest( "atkarmybattlestart_.php", postParams, delegate( BaseParams receivedParams )
							{
								finishbattleAutoProcessUpdate( activeWith, receivedParams, baseFinishListener );
							} );
					});
				break;

			default:
				// Unknown states only run the closing path and skip the final clear.
				baseFinishListener();
				return;
			}

			// Reached only by branches that break. It runs the queue button's clearSelf without
			// closing its window.
			ActivitiesManager.clear();
        }
	}

    /*************************************************
     * 
     * 自訂函示
     * 
     *************************************************/
    [HideInInspector]
	private static ActivitiesManager g_Self = null;

	/// <summary>
	/// g_Self holds the single instance. A new GameObject named after the class is made at the
	/// origin only when none exists; a destroyed one counts as none under Unity's null check.
	/// AddComponent runs Awake straight away, which registers the instance and loads the packages.
	/// The two flags are overwritten on every call, even for an existing instance.
	/// </summary>
	public static ActivitiesManager instantiateSelf( bool bDisplayButton, bool bAutoMessage )
    {
		if( g_Self == null )
        {
			g_Self = new GameObject( typeof( ActivitiesManager ).Name ) { transform = { position = Vector3.zero } }
				.AddComponent<ActivitiesManager>();
		}

		g_Self.displayButton = bDisplayButton;
		g_Self.autoMessage = bAutoMessage;

		return g_Self;
	}

	/// <summary>
	/// Creates the instance on first use; use onlyGet to look without creating one.
	/// </summary>
	public static ActivitiesManager self
	{
		get
		{
			if( g_Self == null )
			{
				instantiateSelf( false, false );
			}

			return g_Self;
		}
	}

    public static ActivitiesManager onlyGet
    {
        get
        {
            return g_Self;
        }
    }

    /// <summary>
    /// Lookup through the mercenary map. Null when the mercenary is unknown, and also when its
    /// record's state builds no package.
    /// </summary>
    public static ActivitiesManager.ActivitiesPackage getActivityPackageWithMercenaryID( uint uMercenaryID )
    {
		ActivitiesManager theSelf = self;

		if( theSelf == null )
			return null;

		ActivitiesManager.ActivitiesPackage retValue = null;
		theSelf.m_RecordMercenaryMap.TryGetValue( uMercenaryID, out retValue );

		return retValue;
    }

	/// <summary>
	/// Searches only the list for the given state and compares target strings exactly.
	/// </summary>
	public static ActivitiesManager.ActivitiesPackage getActivityPackageWithTargetIDAndState( string pTargetID, MERCENARYSTATE nowstate )
    {
        ActivitiesManager theSelf = self;

        if( theSelf == null )
            return null;

        ActivitiesManager.ActivitiesPackage retValue = null;

        List<ActivitiesManager.ActivitiesPackage> updateList = null;
        if( theSelf.m_RecordUpdateMap.TryGetValue( nowstate, out updateList ) )
        {
            retValue = updateList.Find( delegate( ActivitiesManager.ActivitiesPackage x )
            {
                return x.targetID == pTargetID;
            } );
        }

        return retValue;
    }


    /// <summary>
    /// Looks only at world-related states and returns the first package whose target matches.
    /// Dictionary enumeration order is not defined, so when several states match, which one wins is
    /// not fixed.
    /// </summary>
    public static ActivitiesManager.ActivitiesPackage getActivityPackageWithWorldActiveTargetID(string pTargetString)
    {
        ActivitiesManager theSelf = self;

        if (theSelf == null)
            return null;

        foreach( KeyValuePair<MERCENARYSTATE, List<ActivitiesManager.ActivitiesPackage>> kp in theSelf.m_RecordUpdateMap )
        {
            if( kp.Key != MERCENARYSTATE.OCCUPY_MOVING &&
                kp.Key != MERCENARYSTATE.ATK_OCCUPY &&
                kp.Key != MERCENARYSTATE.OCCUPY_BATTLE &&
                kp.Key != MERCENARYSTATE.MAP_RETURN &&
                kp.Key != MERCENARYSTATE.MAP_MOVING &&
                kp.Key != MERCENARYSTATE.ATK_WORLDBATTLE &&
                kp.Key != MERCENARYSTATE.WORLDBATTLE &&
                kp.Key != MERCENARYSTATE.OCCUPY_RETURN &&
                kp.Key != MERCENARYSTATE.WORLDBACK ) continue;

            ActivitiesManager.ActivitiesPackage theTarget = kp.Value.Find( delegate(ActivitiesManager.ActivitiesPackage x)
            {
                return x.targetID == pTargetString;
            });

            if( theTarget != null )
     			return theTarget;
        }

		return null;
    }

	/// <summary>
	/// Pushes a whole activity set. Each record is first added to the shared
	/// MercenariesActivitiesParams store, and the record the store returns is the one indexed.
	/// Returns the package of the last record, or null for an empty set or when the last record's
	/// state builds no package.
	/// </summary>
	public static ActivitiesManager.ActivitiesPackage pushActivityPackageWith( MercenariesActivitiesParams thePushTarget )
    {
		if( thePushTarget == null )
			return null;

		ActivitiesManager theSelf = self;

		if( theSelf == null )
			return null;

		MercenariesActivitiesParams currentActivitiesData = GData.Instance.GetParam<MercenariesActivitiesParams>();

        ActivitiesManager.ActivitiesPackage retPack = null;

		foreach( MercenaryActivityParams component in thePushTarget.GetAll() )
		{
			/****************************************
             * 
             * for duplicated clear extra data
             * 
             ****************************************/
			MercenaryActivityParams currentData = currentActivitiesData.Add( component );

            retPack = theSelf.pushActivity( currentData );
			// **************************************/
		}

		// A single late-update flag for the whole set.
		theSelf.setNeedLateUpdate();

        return retPack;
	}

	/// <summary>
	/// Single-record version of the push above, with the same store-then-index order.
	/// </summary>
	public static ActivitiesManager.ActivitiesPackage pushActivityPackageWith( MercenaryActivityParams thePushTarget )
    {
		if( thePushTarget == null )
			return null;

		ActivitiesManager theSelf = self;

		if( theSelf == null )
			return null;

		MercenariesActivitiesParams currentActivitiesData = GData.Instance.GetParam<MercenariesActivitiesParams>();

		MercenaryActivityParams currentData = currentActivitiesData.Add( thePushTarget );

		ActivitiesManager.ActivitiesPackage retPack = theSelf.pushActivity( currentData );

		theSelf.setNeedLateUpdate();

        return retPack;
	}

	/// <summary>
	/// Removes the whole package that holds this mercenary, including every other member.
	/// </summary>
	public static void removeActivityPackageWithMercenaryID( uint uMercenaryID )
	{
		ActivitiesManager.ActivitiesPackage currentTarget = getActivityPackageWithMercenaryID( uMercenaryID );

		if( currentTarget == null )
			return;

		ActivitiesManager.removeActivityPackage( currentTarget );
	}

	/// <summary>
	/// For each package, its records leave the shared store and the package leaves every map. A
	/// late update is flagged once at the end.
	/// </summary>
	public static void removeActivityPackage( List<ActivitiesPackage> removeLists )
	{
        ActivitiesManager theSelf = self;

        if( theSelf == null || removeLists == null )
            return;

		MercenariesActivitiesParams currentActivitiesData = GData.Instance.GetParam<MercenariesActivitiesParams>();
		
		foreach( ActivitiesManager.ActivitiesPackage component in removeLists )
		{
			// Records leave the shared store before the package leaves the maps, so the store and
			// the maps stay in step.
			currentActivitiesData.removeArray( component.activities );

			theSelf.removePackage( component );
		}

		theSelf.setNeedLateUpdate();
	}

	/// <summary>
	/// Single-package version of the removal above.
	/// </summary>
	public static void removeActivityPackage( ActivitiesManager.ActivitiesPackage removeTarget )
	{
        ActivitiesManager theSelf = self;

        if( theSelf == null || removeTarget == null )
            return;

		MercenariesActivitiesParams currentActivitiesData = GData.Instance.GetParam<MercenariesActivitiesParams>();

		currentActivitiesData.removeArray( removeTarget.activities );

		theSelf.removePackage( removeTarget );

		theSelf.setNeedLateUpdate();
	}

	/// <summary>
	/// Clears the queue button's list and also closes its open queue window; clear below keeps the
	/// window. Both do nothing before the button has loaded.
	/// </summary>
	public static void clearAndDestroyCurrentWnd()
	{
		ActivitiesManager theSelf = self;

		if( theSelf == null )
			return;

		MercenariesQueues queueBtn = theSelf.queueButton;

		if( queueBtn == null )
			return;

		queueBtn.clearSelf();

		queueBtn.destroyCurrentQueWND();
	}

	public static void clear()
	{
		ActivitiesManager theSelf = self;

		if( theSelf == null )
			return;

		MercenariesQueues queueBtn = theSelf.queueButton;

		if( queueBtn == null )
			return;

		queueBtn.clearSelf();
	}

	/// <summary>
	/// Acts only while a world map is present: loads the town and hides the main control frame.
	/// </summary>
	public static void CloseMapAndBackToTown()
	{
		if( WorldMapManager.self != null )
		{
			GLoader.startBeforeLoadLevel( "MainTown" );
			MainControll_Frame.setStatus( MainControll_Frame.STATUS.DISAPPEAR );
		}
	}

	/// <summary>
	/// Label for the queue list. A few states have their own string, and all others share the
	/// default one.
	/// </summary>
	public static string GetActivityStatusStringByActivityType( ActivitiesPackage activities )
	{
		string retString = string.Empty;

		switch( activities.type )
		{
		// 攻打卡司特
		case MERCENARYSTATE.ADVENTURE:
			retString = SQLString._STRINGDATA_.GetString( 4208 );
			break;

		// 佔領據點
		case MERCENARYSTATE.OCCUPY_MOVING:
			retString = SQLString._STRINGDATA_.GetString( 4206 );
			break;

		case MERCENARYSTATE.MAP_RETURN:
			retString = SQLString._STRINGDATA_.GetString( 4207 );
			break;

		case MERCENARYSTATE.WORLDBACK:
			retString = SQLString._STRINGDATA_.GetString( 4210 );
			break;

		case MERCENARYSTATE.UNIT_RANKUP:
			retString = SQLString._STRINGDATA_.GetString( 4209 );
			break;


		case MERCENARYSTATE.OCCUPY_ACTIVITY:
			retString = SQLString._STRINGDATA_.GetString( 4212 );
			break;
			

			// 一般
			default :
			retString = SQLString._STRINGDATA_.GetString( 4205 );
			break;
		}

		return retString;
	}

	/*************************************************
	 * 
	 * 變數區
	 * 
	 *************************************************/
	[HideInInspector]
    private bool m_bDisplayButton = true;

	/// <summary>
	/// Read by sendAutoMessages, where false makes it return null; m_bDisplayButton does the same
	/// for needConfirmByClient. Every instantiateSelf call sets both.
	/// </summary>
	[HideInInspector]
	private bool m_bAutoMessage = true;

	/// <summary>
	/// State to packages. Keys exist only for states with at least one package, because
	/// removePackage drops emptied lists.
	/// </summary>
	private Dictionary<MERCENARYSTATE, List<ActivitiesPackage>> m_RecordUpdateMap = new Dictionary<MERCENARYSTATE, List<ActivitiesPackage>>();
	/// <summary>
	/// Target ID to package, for the grouped world and map states only. ADVENTURE and UNIT_RANKUP
	/// packages never enter it.
	/// </summary>
	private Dictionary<string, ActivitiesPackage> m_RecordTargetMap = new Dictionary<string, ActivitiesPackage>();
    /// <summary>
    /// Mercenary ID to package. The latest pushed record wins, and the value is null for states
    /// that build no package.
    /// </summary>
    private Dictionary<uint, ActivitiesPackage> m_RecordMercenaryMap = new Dictionary<uint, ActivitiesPackage>();
	/// <summary>
	/// Every package once, in creation order; the finish scans run over this list.
	/// </summary>
	private List<ActivitiesPackage> m_RecordList = new List<ActivitiesPackage>();
	/// <summary>
	/// Queue UI component, loaded asynchronously by LateUpdate and null until then.
	/// </summary>
	private MercenariesQueues m_QueueButton;
	
	/// <summary>
	/// m_bNeedLateUpdate asks LateUpdate to check again whether the queue button should exist;
	/// m_bLoading blocks a second load while one is pending.
	/// </summary>
	private bool m_bNeedLateUpdate = false;
	private bool m_bLoading = false;

	/// <summary>
	/// Local positions for the queue button: the first is used when at least one MAP_RETURN or
	/// OCCUPY_MOVING package exists, the second otherwise.
	/// </summary>
	private Vector3 m_QueBtnShowPos = new Vector3( 420, 50, 0 ); 
	private Vector3 m_QueBtnHidePos = new Vector3( 920, 50, 0 ); 

    public MercenariesQueues queueButton
    {
        get
        {
            return m_QueueButton;
        }
    }

	public bool displayButton
	{
		get
		{
			return m_bDisplayButton;
		}
		set
		{
			m_bDisplayButton = value;
		}
	}
	
	public bool autoMessage
	{
		get
		{
			return m_bAutoMessage;
		}
		set
		{
			m_bAutoMessage = value;
		}
	}
	
	public Dictionary<MERCENARYSTATE, List<ActivitiesPackage>> recordUpdateMap
	{
		get
		{
			return m_RecordUpdateMap;
		}
	}
	
	public List<ActivitiesPackage> recordList
	{
		get
		{
			return m_RecordList;
		}
	}
	
	public void setNeedLateUpdate()
	{
		m_bNeedLateUpdate = true;
	}

	/*************************************************
	 * 
	 * 系統監聽
	 * 
	 *************************************************/
	void Awake()
	{
		// Takes over as the single instance and destroys any previous one. Without the shared
		// activity store it destroys itself and loads nothing. Otherwise the maps are emptied and
		// rebuilt from a copy of the store's records. Elapsed return trips are then dropped and a
		// queue check is flagged.
		Unity3DTools.DestroyGameObject( g_Self );

		g_Self = this;

		MercenariesActivitiesParams activitiesData = GData.Instance.GetParam<MercenariesActivitiesParams>();

		if( activitiesData == null )
		{
			Unity3DTools.DestroyGameObject( g_Self );
			return;
		}

		List<MercenaryActivityParams> nActivitiesList = activitiesData.GetAll();

		/****************************************
         * 
         * for clear
         * 
         ****************************************/
		foreach( KeyValuePair<MERCENARYSTATE, List<ActivitiesPackage>> kp in m_RecordUpdateMap )
		{
			kp.Value.Clear();
		}
		// **************************************/

        m_RecordUpdateMap.Clear();
        m_RecordTargetMap.Clear();
		m_RecordList.Clear();

		foreach( MercenaryActivityParams currentItem in nActivitiesList.ToArray() )
		{
			pushActivity( currentItem );
		}

		autoFinishes();

		setNeedLateUpdate();
	}

	void LateUpdate()
	{
		// Runs every frame and removes elapsed return trips first. Because autoFinishes also flags
		// a late update, only a pending load holds back the queue check below.
		autoFinishes();

        /**********************************
         * 
         * Queue button target pos
         * 
         **********************************/
        if( m_QueueButton != null && WorldMapManager.self == null )
        {
            // The button is moved only outside the world map, to its show or hide position
            // depending on the count of return and occupy-march packages.
            m_QueueButton.transform.localPosition = getActivitQueueBtnTotalCount() > 0 ? m_QueBtnShowPos : m_QueBtnHidePos;
        }
        // **********************************/

		if( !m_bNeedLateUpdate || m_bLoading )
			return;

		// Cleared before acting, so a request flagged while the load is pending is kept for a
		// later frame.
		m_bNeedLateUpdate = false;
		
		// Grouped packages sit in both m_RecordList and m_RecordTargetMap and are counted twice;
		// only whether the sum is above zero matters. The first package loads the Queues UI on
		// layer 3, and an empty manager destroys the button.
		int listsCount = m_RecordList.Count + m_RecordTargetMap.Count;
		if( m_QueueButton == null && listsCount > 0 )
		{
			m_bLoading = true;

            DownLoadManage.LoadUI(this,
                                  true,
								  ObleFen.GameManager.GLoader.TargetLayer.LAYER3,
                                  "Queues",
                                  typeof( MercenariesQueues ).Name,
                                  delegate(GameObject receivedObject)
                                  {
                                      // The load has finished: the component is stored and the
                                      // next load is allowed.
                                      m_QueueButton = receivedObject.GetComponent<MercenariesQueues>();

                                      m_bLoading = false;
                                  } );
		}
		else if( listsCount <= 0 )
		{
			// Uses the button's own destroy call when the button exists.
			if( m_QueueButton != null )
				m_QueueButton.CallDestroy();
			else
				Unity3DTools.DestroyGameObject( m_QueueButton );

		}
	}

    /// <summary>
    /// Counts MAP_RETURN and OCCUPY_MOVING packages. Both states are grouped, so each such package
    /// is found in both collections and counts twice: one return trip gives 2. Only the comparison
    /// with zero uses the result.
    /// </summary>
    int getActivitQueueBtnTotalCount()
    {
        int totalCount = 0;

        foreach( ActivitiesManager.ActivitiesPackage component in m_RecordList )
        {
            if( component.type == MERCENARYSTATE.MAP_RETURN ||
                component.type == MERCENARYSTATE.OCCUPY_MOVING )
                totalCount++;
        }

        foreach( ActivitiesManager.ActivitiesPackage component in m_RecordTargetMap.Values )
        {
            if( component.type == MERCENARYSTATE.MAP_RETURN ||
                component.type == MERCENARYSTATE.OCCUPY_MOVING )
                totalCount++;
        }

        return totalCount;
    }

	/// <summary>
	/// Return-trip packages are dropped here, from the store and from the maps, as soon as their
	/// finish time passes or is unset. No server request is made.
	/// </summary>
	void autoFinishes()
	{
		DateTime nowServerTime = ClientParams.NOWSERVERUTCTIME;

		List<ActivitiesPackage> finishedList = m_RecordList.FindAll( delegate( ActivitiesPackage obj )
		{
			switch( obj.type )
			{
			case MERCENARYSTATE.OCCUPY_RETURN:
			case MERCENARYSTATE.MAP_RETURN:
				// A return trip with no finish time counts as elapsed.
				return obj.finishTime < nowServerTime || obj.finishTime == DateTime.MinValue;

			default:
				return false;
			}
		} );

		removeActivityPackage( finishedList );

		setNeedLateUpdate();
	}

	/// <summary>
	/// First battle-start package, in m_RecordList order, whose finish time has passed or is unset.
	/// The linked list keeps finishedList's order, so its first node is the first match. Null when
	/// auto messages are off or nothing has arrived.
	/// </summary>
	public ActivitiesManager.ActivitiesPackage sendAutoMessages()
	{
		if( !m_bAutoMessage )
			return null;

		DateTime nowServerTime = ClientParams.NOWSERVERUTCTIME;

		List<ActivitiesManager.ActivitiesPackage> finishedList = m_RecordList.FindAll( delegate( ActivitiesManager.ActivitiesPackage obj )
	    {
			switch( obj.type )
			{
			case MERCENARYSTATE.MAPMONEYMAKING:
			case MERCENARYSTATE.OCCUPY_MOVING:
			case MERCENARYSTATE.ATK_OCCUPY:
			case MERCENARYSTATE.MAP_MOVING:
			case MERCENARYSTATE.ATK_WORLDBATTLE:
			case MERCENARYSTATE.CAMPAIGN_MOVING:
			case MERCENARYSTATE.ATK_MAPMONEYMAKING:
			case MERCENARYSTATE.ATK_CAMPAIGN_MOVING:
				return obj.finishTime < nowServerTime || obj.finishTime == DateTime.MinValue;

			default:
				return false;
			}
		} );
	
		if( finishedList.Count > 0 )
		{
			LinkedList<ActivitiesManager.ActivitiesPackage> SortedList = new LinkedList<ActivitiesManager.ActivitiesPackage>( finishedList );
			LinkedListNode<ActivitiesManager.ActivitiesPackage> createTarget = SortedList.First;
	
			return createTarget.Value;
		}
	
		return null;
	}
	
	/// <summary>
	/// Number of arrived adventures and marches waiting for the player; 0 when display is off.
	/// </summary>
	public int needConfirmByClient()
	{
		if( !m_bDisplayButton )
			return 0;

		DateTime nowServerTime = ClientParams.NOWSERVERUTCTIME;

		List<ActivitiesManager.ActivitiesPackage> finishedList = m_RecordList.FindAll( delegate( ActivitiesManager.ActivitiesPackage obj )
	    {
			switch( obj.type )
			{
			case MERCENARYSTATE.ADVENTURE:
			case MERCENARYSTATE.OCCUPY_MOVING:
			case MERCENARYSTATE.MAP_MOVING:
				return obj.finishTime < nowServerTime || obj.finishTime == DateTime.MinValue;

			default:
				return false;
			}
		} );

		return finishedList.Count;
	}

    /// <summary>
    /// Removes a package from every map; a state whose list becomes empty loses its key. Mercenary
    /// entries are removed by ID.
    /// </summary>
    public void removePackage( ActivitiesManager.ActivitiesPackage removeTarget )
    {
        m_RecordList.Remove( removeTarget );
        m_RecordTargetMap.Remove( removeTarget.targetID );

        // Remove UpdateMap
        List<ActivitiesManager.ActivitiesPackage> updateList = null;
        if( m_RecordUpdateMap.TryGetValue( removeTarget.type, out updateList ) )
        {
            updateList.Remove( removeTarget );

            if( updateList.Count <= 0 )
                m_RecordUpdateMap.Remove( removeTarget.type );
        }

        // Foreach removeList
        foreach( uint mercID in removeTarget.activityMercenaries )
        {
            m_RecordMercenaryMap.Remove( mercID );
        }
    }

	/// <summary>
	/// Indexes one record. ADVENTURE and UNIT_RANKUP get a package of their own for each record.
	/// The grouped states reuse the package held for the target ID, or create and register one.
	/// Other states build no package. The mercenary map is updated in every case, so the mercenary
	/// points at the returned package, which may be null.
	/// </summary>
	public ActivitiesManager.ActivitiesPackage pushActivity( MercenaryActivityParams thePushTarget )
    {
        ActivitiesManager.ActivitiesPackage newActivity = null;

        switch( thePushTarget.type )
        {
            // Creat ActivityPackage
            case MERCENARYSTATE.ADVENTURE:
            case MERCENARYSTATE.UNIT_RANKUP:
                newActivity = new ActivitiesManager.ActivitiesPackage( thePushTarget );

                List<ActivitiesManager.ActivitiesPackage> updateList = null;

                // Creates the state's list on first use, so every state key maps to a list.
                if( !m_RecordUpdateMap.TryGetValue( thePushTarget.type, out updateList ) )
                {
                    updateList = new List<ActivitiesManager.ActivitiesPackage>();
                    m_RecordUpdateMap.Add( thePushTarget.type, updateList );
                }

                updateList.Add( newActivity );
                m_RecordList.Add( newActivity );
                break;

            // Push ActivityPackage
            case MERCENARYSTATE.MAPMONEYMAKING:
            case MERCENARYSTATE.OCCUPY_MOVING:
            case MERCENARYSTATE.ATK_OCCUPY:
            case MERCENARYSTATE.OCCUPY_ACTIVITY:
            case MERCENARYSTATE.MAP_MOVING:
            case MERCENARYSTATE.ATK_WORLDBATTLE:
            case MERCENARYSTATE.OCCUPY_RETURN:
            case MERCENARYSTATE.MAP_RETURN:
            case MERCENARYSTATE.CAMPAIGN_MOVING:
            case MERCENARYSTATE.CAMPAIGN_BATTLE:
            case MERCENARYSTATE.OCCUPY_BATTLE:
            case MERCENARYSTATE.WORLDBATTLE:
            case MERCENARYSTATE.ATK_MAPMONEYMAKING:
            case MERCENARYSTATE.ATK_CAMPAIGN_MOVING:
            case MERCENARYSTATE.ATK_CAMPAIGN_BATTLE:
            case MERCENARYSTATE.WORLDBACK:
                // Grouped states share one package per target ID. A later record for the same
                // target joins it through the package's pushActivity, which ignores records of a
                // different type.
                if( !m_RecordTargetMap.TryGetValue(thePushTarget.pTargetID, out newActivity ) )
                {
                    newActivity = new ActivitiesManager.ActivitiesPackage( thePushTarget );
                    m_RecordTargetMap.Add(thePushTarget.pTargetID, newActivity);

                    List<ActivitiesManager.ActivitiesPackage> updateListAA = null;

                    if( !m_RecordUpdateMap.TryGetValue( thePushTarget.type, out updateListAA ) )
                    {
                        updateListAA = new List<ActivitiesManager.ActivitiesPackage>();
                        m_RecordUpdateMap.Add( thePushTarget.type, updateListAA );
                    }

                    updateListAA.Add( newActivity );
                    m_RecordList.Add( newActivity );
                }
                else
                {
                    newActivity.pushActivity( thePushTarget );
                }
                break;

            default:
                break;
        }

        // Push Mercenary find
        ActivitiesManager.ActivitiesPackage pTarget = null;

        if( m_RecordMercenaryMap.TryGetValue( thePushTarget.uMid, out pTarget ) )
        {
            m_RecordMercenaryMap.Remove( thePushTarget.uMid );
        }

        // After the removal above, the mercenary is mapped to this record's package even if an
        // earlier record put it elsewhere.
        m_RecordMercenaryMap.Add( thePushTarget.uMid, newActivity );

        return newActivity;
	}

	/// <summary>
	/// Closes the current message and the queue window, then asks for confirmation before fetching
	/// the world.
	/// </summary>
	public void RefreshWorldData()
	{
		Message.destroyCurrent();

		if( m_QueueButton != null )
			m_QueueButton.destroyCurrentQueWND();

		Message.ChooseMessage( this, SQLString._STRINGDATA_.GetString( 5136u ) + "?", RequestLatestWorldData );
	}

	/// <summary>
	/// Posts the client's stored WORLDUPDATETIME under "updatetime" together with the session ID;
	/// OnRefreshWorldServiceFinish handles the response.
	/// </summary>
	public void RequestLatestWorldData()
	{
		ClientParams theUser = GData.Instance.GetParam<ClientParams>();
		int currentTime = theUser.WORLDUPDATETIME;

		Dictionary<string,string> postParams = ObleFen.GameManager.Client.ClientParams.pushSID();
		postParams.Add( "updatetime", currentTime.ToString() );

		RequestFlowManager.postRequest( "refreshworld_.php", postParams, OnRefreshWorldServiceFinish );
	}

	/// <summary>
	/// Rebuilds all maps from the store and skips records whose mercenary ID is 0. Unlike Awake it
	/// does not run autoFinishes, so LateUpdate drops elapsed return trips on the next frame.
	/// </summary>
	public void CleanUpAndResetActivities()
	{
		m_RecordMercenaryMap.Clear();
		m_RecordList.Clear();
		m_RecordUpdateMap.Clear();
		m_RecordTargetMap.Clear();

		List<MercenaryActivityParams> listGetA = GData.Instance.GetParam<MercenariesActivitiesParams>().GetAll();

		foreach( MercenaryActivityParams A in listGetA )
		{
			// Records with mercenary ID 0 are left out of the maps.
			if( A.uMid != 0 )
				pushActivity( A );
		}
	}

    /// <summary>
    /// The order matters. The response updates the shared world data first, the packages are
    /// rebuilt from it, and only then are the world-map tiles, the battle markers and the queue
    /// button refreshed.
    /// </summary>
    void OnRefreshWorldServiceFinish(BaseParams receivedParams)
    {
        RefreshWorldParams refreshData = new RefreshWorldParams( receivedParams.jsonObject );

		refreshData.UpdateAllWorldMapInformation();

        CleanUpAndResetActivities();

        if( WorldMapManager.self != null )
        {
			if( WorldMapManager.self.UserInfoUI != null )
				WorldMapManager.self.UserInfoUI.UpdateUI();

			UpdateAllWorldMapUnit();
			UpdateAllWorldMapUnitOnBattle();
		}

        setNeedLateUpdate();
		clearAndDestroyCurrentWnd();

		WorldMapCheckBackToTown();
    }

	/// <summary>
	/// Points each shown world-map tile at its updated world unit. Tiles without a unit in the data
	/// keep the one they had.
	/// </summary>
	void UpdateAllWorldMapUnit()
	{
		if( WorldMapManager.self != null )
		{
			WorldParams worldData = GData.Instance.GetParam<WorldParams>();

			List<WorldUnit> worldList = worldData.GetAll();

			foreach( WorldUnit worldItem in worldList )
			{
				// Search a worldmapunit
				WorldMapUnit theUnit = null;
				if( WorldMapManager.self.WorldMapUnitList.TryGetValue( worldItem.ID, out theUnit ) )
				{
					theUnit.worldUnit = worldItem;
				}
			}
		}
	}

	/// <summary>
	/// Triggers the battle display for every tile listed in ActivityAllWorldParams.
	/// </summary>
	void UpdateAllWorldMapUnitOnBattle()
	{
		if( WorldMapManager.self == null )
			return;

		ActivityAllWorldParams activiesWorld = GData.Instance.GetParam<ActivityAllWorldParams>();

		if( activiesWorld == null )
			return;

		List<ActivityAllWorldUnit> listOnBattle = activiesWorld.GetAll();

		foreach( ActivityAllWorldUnit unit in listOnBattle )
		{
			// Search a worldmapunit
			WorldMapUnit theUnit = null;
			if( WorldMapManager.self.WorldMapUnitList.TryGetValue( unit.uWID, out theUnit ) )
			{
				theUnit.CallBattleWorldMap();
			}
		}
	}

	void WorldMapCheckBackToTown()
	{
		Message.destroyCurrent();

			// 被 PC 強制下線回主城
			if( !RequestFlowManager.bAllowedOpenWorldMap && RequestFlowManager.staticInstance != null )
			{
				// Status 5138 with LoadTown as its close action. Unlike the package's copy, this
				// one does not need a world map to be present.
				string title = SQLString._STRINGDATA_.GetString( 5138u );

				Message.StatusMessage( RequestFlowManager.staticInstance, title, LoadTown );
			}
	}

	void LoadTown()
	{
		// Same guard as the package's LoadTown: no reload while the town is the current level.
		if( GLoader.g_CurrentSceneLevel != LevelFlows.MainTown )
		{
			GLoader.startBeforeLoadLevel( "MainTown" );
			MainControll_Frame.setStatus( MainControll_Frame.STATUS.DISAPPEAR );
		}
	}

	void OnDestroy()
	{
        // Destroys the queue button together with the manager so it is not left behind in the
        // scene.
        Unity3DTools.DestroyGameObject( m_QueueButton );
	}
}
