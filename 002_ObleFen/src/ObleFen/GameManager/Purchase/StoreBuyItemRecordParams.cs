/*
 * Holds the store purchase history sent by the server, with one entry per store type and data
 * number and its purchase count. The list type finds the first entry matching a store type and
 * data number.
 */
using UnityEngine;
using System;
using Newtonsoft.Json.Linq;

using ObleFen.Utilities.Common;

namespace ObleFen.GameManager.Purchase
{
    public class StoreBuyItemRecordsParams : ArrayParams<StoreBuyItemRecordUnit>
    {
        public StoreBuyItemRecordsParams() : base()
        {
        }

        public StoreBuyItemRecordsParams(JToken receivedJSONToken) : base(receivedJSONToken as JArray)
        {
        }

        public StoreBuyItemRecordsParams(string receivedJSONArrayCode) : base(receivedJSONArrayCode)
        {
        }

        /// <summary>
        /// Both the data number and the store type must match; the first matching record in list
        /// order is returned.
        /// </summary>
        public StoreBuyItemRecordUnit GetStoreBuyRecordByDataNumberAndType(uint uDataNumber, StoreType type)
        {
            StoreBuyItemRecordUnit buyRecord = Find(delegate (StoreBuyItemRecordUnit searchdata){
                return (searchdata.datanumber == uDataNumber && searchdata.type == type);
            });
            
            return buyRecord;
        }

    }

    /// <summary>
    /// 상점 구매 기록 정보 포멧
    /// </summary>
    public class StoreBuyItemRecordUnit : BaseParams
    {
        private const string IDPARAMS = "id";
        private const string TYPEPARAMS = "type";
        private const string DATANUMBERPARAMS = "datanumber";
        private const string BUYCOUNTPARAMS = "buycount";

        public StoreBuyItemRecordUnit() : base()
        {
        }

        /// <summary>
        /// Stored as a number and cast to StoreType; a missing key gives the enum value 0.
        /// </summary>
        public StoreType type
        {
            get
            {
                JToken pToken = null;
                return (StoreType)((CheckIsExist(TYPEPARAMS, out pToken)) ? Convert.ToUInt32(pToken.ToString()) : 0);
            }
        }

        public uint datanumber
        {
            get
            {
                JToken pToken = null;
                return (CheckIsExist(DATANUMBERPARAMS, out pToken)) ? Convert.ToUInt32(pToken.ToString()) : 0;
            }
        }

        public uint buycount
        {
            get
            {
                JToken pToken = null;
                return (CheckIsExist(BUYCOUNTPARAMS, out pToken)) ? Convert.ToUInt32(pToken.ToString()) : 0;
            }
        }
    }
}
