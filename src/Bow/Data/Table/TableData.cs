using ProtoBuf;
using UnityEngine;

namespace Bow.Data.Table
{
    /// <summary>
    /// 表格基类.
    /// </summary>
    public abstract class TableData
    {
        /// <summary>
        /// 表格数据转换.
        /// </summary>
        public abstract void TransforListData();
    }
}
