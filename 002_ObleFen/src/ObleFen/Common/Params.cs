/*
 * Kinds of parameter set, from none through world data, each numbered by its position.
 */
namespace ObleFen.Common
{
    public enum Params
    {
        /// <summary>
        /// Values follow declaration order from NoneParams at 0, so inserting a member shifts every
        /// later value.
        /// </summary>
        NoneParams,
        ClientParams,
        AccountParams,
        UserParams,
        GameRecordParams,
        TechnologyForBuildParams,
        TownParams,
        BuildParams,
        GuildDetail,
        GuildParams,
        GuildUserParams,
        GuildJoinRequestUserParams,
        GuildJoinReq,
        MercenariesParams, 
        MercenarySkillsParams,
        MercenariesActivitiesParams,
        RecruitParams,
        RecruitMercUnit,
        AllItemsParams,
        QuestsParams,
        ChatLastParam,
        ChatParams,
        WorldParams
    }

}
