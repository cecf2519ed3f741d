namespace Bow.Data
{
    /// <summary>
    /// One sentry tower placed in battle; ScenesData keys these by PosIndex.
    /// </summary>
    public class GuardInfo
    {
        public GuardInfo()
        {
        }

        /// <summary>
        /// 阵营信息
        /// </summary>
        public int Team { get; set; }
        /// <summary>
        /// 哨塔ID
        /// </summary>
        public int GuardId { get; set; }
        /// <summary>
        /// 哨塔位置
        /// </summary>
        public int PosIndex { get; set; }
        /// <summary>
        /// 哨塔的活体ID
        /// </summary>
        public int LivingId { get; set; }
    }
}
