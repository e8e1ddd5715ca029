using Newtonsoft.Json.Linq;
using ObleFen.GameManager.GameRecord;
using ObleFen.GameManager.User;

namespace ObleFen.GameManager.Friend
{
    /// <summary>
    /// Reply of a friend request, answer, break-off or gift: the changed relations, records and
    /// user.
    /// </summary>
    public class FriendDataResponseParams : ComplexUserResponseParams
    {
        public FriendDataResponseParams() : base() { }
        public FriendDataResponseParams(JObject receivedJSONObject) : base(receivedJSONObject) { }

        /// <summary>
        /// Writes the reply into the stored friends, game records and user.
        /// </summary>
        public static void updateAllResponse(FriendDataResponseParams response)
        {
            if (response == null) return;
            FriendDataSetParams changed = new FriendDataSetParams(response.jsonObject);
            FriendUnitsParams friends = GData.Instance.GetParam<FriendUnitsParams>();
            if (friends == null)
            {
                friends = new FriendUnitsParams();
                GData.Instance.SetParam<FriendUnitsParams>(friends);
            }
            friends.replace(changed.dataAllFriendes);

            GameRecordsParams records = GData.Instance.GetParam<GameRecordsParams>();
            if (records != null) records.replace(response.effectGameRecords);
            response.updateAboutUserParams(GData.Instance.GetParam<UserParams>());
        }
    }
}
