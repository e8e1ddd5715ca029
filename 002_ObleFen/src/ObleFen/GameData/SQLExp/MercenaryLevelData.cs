/*
 * Does for mercenary levels what GuildLevelData does for guilds, reading the mercenary columns of
 * an experience row. NextLevel loads row uLv + 1, and re-queries only when the cache is empty or
 * holds another level. A missing row or a zero mercenary exp column counts as the last level,
 * which makes both NextLv* properties return 0.
 */
using ObleFen.InterfaceManager;
namespace ObleFen.GameData.SQLExp
{
    /// <summary>
    /// 佣兵等级数据
    /// </summary>
    public class MercenaryLevelData
    {
        public readonly uint uLv;

        /// <summary>
        /// 升级所需经验
        /// </summary>
        public readonly uint uExp;

        /// <summary>
        /// 目前经验
        /// </summary>
        public readonly uint uTotalExp;

        /// <summary>
        /// 下一级等级
        /// </summary>
        protected uint uNextLv;

        private _EXPDATA_ m_NextLVData;

        public MercenaryLevelData(_EXPDATA_ target)
        {
            uLv = target.uLv;
            uExp = target.uMercenaryExp;
            uTotalExp = target.uMercenaryTotalExp;
            uNextLv = target.uLv + 1;
        }

        public MercenaryLevelData NextLevel
        {
            get
            {
                if (m_NextLVData == null || m_NextLVData.uLv != uNextLv) m_NextLVData = _EXPDATA_.GetData(uNextLv);

                if (m_NextLVData == null || m_NextLVData.uMercenaryExp == 0 || m_NextLVData.uMercenaryTotalExp == 0) return null;

                MercenaryLevelData mld;
                m_NextLVData.Instance(out mld);
                return mld;
            }
        }

        public uint NextLvNeedExp
        {
            get
            {
                var nextLv = NextLevel;
                return (uint)(nextLv == null ? 0 : uExp);
            }
        }

        public uint NextLvTotalExp
        {
            get
            {
                var nextLv = NextLevel;
                // For example, uExp 300 and uTotalExp 1200 give 1500; the uint sum wraps above
                // uint.MaxValue in an unchecked context.
                return (uint)(nextLv == null ? 0 : uExp + uTotalExp);
            }
        }
    }
}
