using Newtonsoft.Json.Linq;
using ObleFen.GameManager.GameRecord;

namespace ObleFen.GameManager.User
{
    /// <summary>
    /// Reply that changes the user (points, crystals, experience, ...) besides game records.
    /// </summary>
    public class ComplexUserResponseParams : GameRecordsResponseParams
    {
        public const string DATAUSER = nameof(Client.ClientParams.CLIENT_PARAM.datauser);

        public ComplexUserResponseParams() : base() { }
        public ComplexUserResponseParams(string receivedJSONCode) : base(receivedJSONCode) { }
        public ComplexUserResponseParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

        public const string DATAGAMERECORD = nameof(Client.ClientParams.CLIENT_PARAM.datagamerecord);

        /// <summary>
        /// Writes the reply's user fields into the stored user, and the fields of the user's record it
        /// carries (the panels a finished work opens, as the login's record names them) into the stored record.
        /// </summary>
        public void updateAboutUserParams(UserParams target) { mergeInto(target, DATAUSER); mergeInto(GData.Instance.GetParam<GameRecord.GameRecordParams>(), DATAGAMERECORD); }
    }
}
