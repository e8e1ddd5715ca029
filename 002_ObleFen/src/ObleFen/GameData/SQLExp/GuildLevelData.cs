/*
 * Wraps one experience-table row as guild level data and reaches the following level on demand.
 * NextLevel fetches row uLv + 1 through _EXPDATA_.GetData, caches it in m_NextLVData and returns
 * null when that row is missing or has a zero guild column. Each NextLv* property returns 0 in
 * that case.
 */
using ObleFen.InterfaceManager;
namespace ObleFen.GameData.SQLExp
{
    /// <summary>
    /// 公會等級資料
    /// </summary>
    public class GuildLevelData
    {
        public readonly uint uLv;

        /// <summary>
        /// 升級所需經驗
        /// </summary>
        public readonly uint uExp;

        /// <summary>
        /// 目前經驗
        /// </summary>
        public readonly uint uTotalExp;

        /// <summary>
        /// 成員總數
        /// </summary>
        public readonly uint uTotalMember;

        /// <summary>
        /// 下一級等級
        /// </summary>
        protected uint uNextLv;

        private _EXPDATA_ m_NextLVData;

        public GuildLevelData(_EXPDATA_ target)
        {
            uLv = target.uLv;
            uExp = target.uGuildExp;
            uTotalExp = target.uGuildTotalExp;
            uTotalMember = target.uGuildTotalMember;
            uNextLv = target.uLv + 1;
        }

        public GuildLevelData NextLevel
        {
            get
            {
                // Queries again only when nothing is cached or the cached row is for another
                // level. A null lookup leaves the cache empty, so later reads query again.
                if (m_NextLVData == null || m_NextLVData.uLv != uNextLv) m_NextLVData = _EXPDATA_.GetData(uNextLv);

                if (m_NextLVData == null || m_NextLVData.uGuildExp == 0 || m_NextLVData.uGuildTotalExp == 0 || m_NextLVData.uGuildTotalMember == 0) return null;

                GuildLevelData gld;
                m_NextLVData.Instance(out gld);
                return gld;
            }
        }

        public uint NextLvNeedExp
        {
            get
            {
                var nextLv = NextLevel;
                // Takes uExp from this level; the next row is only checked for existence.
                return (uint)(nextLv == null ? 0 :uExp);
            }
        }

        public uint NextLvTotalExp
        {
            get
            {
                var nextLv = NextLevel;
                return (uint)(nextLv == null ? 0 : uExp + uTotalExp);
            }
        }

        public uint NextLvTotalMember
        {
            get
            {
                var nextLv = NextLevel;
                return (uint)(nextLv == null ? 0 : nextLv.uTotalMember);
            }
        }
    }
}
