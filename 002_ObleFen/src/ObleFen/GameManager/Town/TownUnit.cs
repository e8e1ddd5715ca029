/*
 * Reads one town from JSON and works out its live resources and how many soldiers it can
 * conscript. Each resource getter takes the stored amount and, when game records are loaded,
 * passes it with the output, the town maximum and a rate type to GameRecordsParams to get the
 * value at the current server time. The label methods hand those values to the interface and clear
 * GameRecordUnit's update-by-button flags. The conscription methods return the smallest of three
 * limits: what resources or reward points pay for, the free people room and the troop room.
 */
using System;
using Newtonsoft.Json.Linq;
using ObleFen.GameData.SQLUnit;
using ObleFen.GameManager.Client;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.User;
using ObleFen.InterfaceManager;

namespace ObleFen.GameManager.Town
{
    /// <summary>
    /// One town of the player; keys are the TOWNPARAMS names. The resource values count the
    /// production since the last resource update up to ClientParams.NOWSERVERUTCTIME.
    /// </summary>
    public class TownUnit : BaseParams, ParamsCallBackInterface
    {
        public TownUnit() : base() { }
        public TownUnit(JObject receivedJSONObject) : base(receivedJSONObject) { }

        /// <summary>
        /// Keys are the enum member names, so renaming a TOWNPARAMS member changes which key is
        /// read.
        /// </summary>
        private static string K(TOWNPARAMS key) { return key.ToString(); }

        public int uId { get { return getInt(K(TOWNPARAMS.id)); } }
        public int wId { get { return getInt(K(TOWNPARAMS.wid)); } }
        public string name { get { return getString(K(TOWNPARAMS.name)); } }
        public bool isDefault { get { return getBool(K(TOWNPARAMS.isDefault)); } }
        public int nWorldX { get { return getInt(K(TOWNPARAMS.worldX)); } }
        public int nWorldY { get { return getInt(K(TOWNPARAMS.worldY)); } }
        /// <summary>
        /// Formats as "(x, y)", for example "(12, -3)".
        /// </summary>
        public string getPosition { get { return string.Format("({0}, {1})", getInt(K(TOWNPARAMS.worldX)), getInt(K(TOWNPARAMS.worldY))); } }
        public uint uAllPeople { get { return getUInt(K(TOWNPARAMS.allPeople)); } }
        public uint uMaxPeople { get { return getUInt(K(TOWNPARAMS.maxPeople)); } }
        public int nMaxResource { get { return getInt(K(TOWNPARAMS.maxResource)); } }

        public int nFood { get { return currentResource(TOWNPARAMS.foodCurrent, TOWNPARAMS.foodOutput, GAMERECORDTYPEPARAMS.townproducefoodrateup); } }
        public int nWater { get { return currentResource(TOWNPARAMS.waterCurrent, TOWNPARAMS.waterOutput, GAMERECORDTYPEPARAMS.townproducewaterrateup); } }
        public int nWood { get { return currentResource(TOWNPARAMS.woodCurrent, TOWNPARAMS.woodOutput, GAMERECORDTYPEPARAMS.townproducewoodrateup); } }
        public int nMaterial { get { return currentResource(TOWNPARAMS.materialCurrent, TOWNPARAMS.materialOutput, GAMERECORDTYPEPARAMS.townproducematerialrateup); } }

        public int nFoodOutput { get { return getInt(K(TOWNPARAMS.foodOutput)); } }
        public int nWaterOutput { get { return getInt(K(TOWNPARAMS.waterOutput)); } }
        public int nWoodOutput { get { return getInt(K(TOWNPARAMS.woodOutput)); } }
        public int nMaterialOutput { get { return getInt(K(TOWNPARAMS.materialOutput)); } }

        private int currentResource(TOWNPARAMS current, TOWNPARAMS output, GAMERECORDTYPEPARAMS rateType)
        {
            int nCurrent = getInt(K(current));
            GameRecordsParams records = GData.Instance.GetParam<GameRecordsParams>();
            // Without game records the stored amount is returned as it is, with no production
            // added.
            if (records == null) return nCurrent;
            return records.outputValueWithRecord(getInt(K(output)), nCurrent, nMaxResource, rateType, ClientParams.NOWSERVERUTCTIME);
        }

        #region Label texts (each clears the matching update-button flag of GameRecordUnit)
        /// <summary>
        /// Reading a label clears its flag as a side effect, so calling one only to get the number
        /// also resets the flag.
        /// </summary>
        public string labelfoodCurrent() { GameRecordUnit.SetUpdateFoodByBtn(false); return nFood.ToString(); }
        public string labelwaterCurrent() { GameRecordUnit.SetUpdateWaterByBtn(false); return nWater.ToString(); }
        public string labelwoodCurrent() { GameRecordUnit.SetUpdateWoodByBtn(false); return nWood.ToString(); }
        public string labelmaterialCurrent() { GameRecordUnit.SetUpdateMaterialByBtn(false); return nMaterial.ToString(); }
        #endregion

        /// <summary>
        /// Free room for people: the town's people plus the soldiers counted elsewhere against the
        /// maximum.
        /// </summary>
        private uint peopleRoom(uint uOtherSoldiers)
        {
            // Summed as ulong so that two large uint counts cannot wrap before the comparison.
            ulong used = (ulong)uAllPeople + uOtherSoldiers;
            // A full or over-full town gives 0 instead of a wrapped large number; for example,
            // with a maximum of 100 and 15 other soldiers, 90 people give 0 and 80 people give 5.
            return used >= uMaxPeople ? 0 : (uint)(uMaxPeople - used);
        }

        /// <summary>
        /// How many soldiers of this unit the town's resources pay for, limited by the free people
        /// and the room left in the troop.
        /// </summary>
        public uint MaxConscriptCalculate(_UNITDATA_ data, uint uOtherSoldiers, uint uTroopRoom)
        {
            // No unit data or no resource cost gives 0.
            if (data == null || data.resource == null) return 0;
            uint uCount = data.resource.UnitCalculate(new ResoucePackage(nFood, nWood, nWater, nMaterial));
            // For example, if resources pay for 40, the people room is 25 and the troop room is
            // 30, the result is 25.
            return Math.Min(uCount, Math.Min(peopleRoom(uOtherSoldiers), uTroopRoom));
        }

        /// <summary>
        /// As MaxConscriptCalculate, paid with the user's reward points.
        /// </summary>
        public uint MaxConscriptRewardCaculate(_UNITDATA_ data, uint uOtherSoldiers, uint uTroopRoom)
        {
            if (data == null || data.reward == null) return 0;
            UserParams user = GData.Instance.GetParam<UserParams>();
            // Missing user data counts as 0 points.
            int nReward = user == null ? 0 : user.nReward;
            // A cost of 0 or less counts as unlimited, so only the room limits apply; otherwise
            // integer division is used, so 250 points at a cost of 60 give 4, and negative points
            // give 0.
            uint uCount = data.reward.rewards <= 0 ? uint.MaxValue : (uint)Math.Max(0, nReward / data.reward.rewards);
            // The same three-way minimum as MaxConscriptCalculate, with points in place of
            // resources.
            return Math.Min(uCount, Math.Min(peopleRoom(uOtherSoldiers), uTroopRoom));
        }
    }
}
