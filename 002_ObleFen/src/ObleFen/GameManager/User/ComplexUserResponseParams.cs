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

        /// <summary>
        /// Writes the reply's user fields into the stored user.
        /// </summary>
        public void updateAboutUserParams(UserParams target) { mergeInto(target, DATAUSER); }
    }
}
