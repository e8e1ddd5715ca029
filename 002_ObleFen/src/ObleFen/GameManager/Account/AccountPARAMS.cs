/*
 * Account field names, numbered by position from email at 0.
 */
namespace ObleFen.GameManager.Account
{
    /// <summary>
    /// 帳號參數
    /// </summary>
    public enum ACCOUNTPARAMS
    {
        /// <summary>
        /// No member has an explicit value, so reordering or inserting changes every later number,
        /// and ToString gives the lowercase field name.
        /// </summary>
        email,
        bind,
        regtime,
        lastlogin,
        lastlogout,
        logip,
        logserv,
        points,
        cumpoints,
        cumspend,
        freepoints,
        cumfreepoints,
        cumfreespend,
        spendcount,
        vippoints,
        cumvippoints,
        cumvipspend,
        vipspendcount,
        mute,
        lang,
        bantime,
        worldmappoints,
        cumworldmappoints,
        cumworldmappointspend,
        cumworldmappointspendcount,
        isgm,
    }
}
