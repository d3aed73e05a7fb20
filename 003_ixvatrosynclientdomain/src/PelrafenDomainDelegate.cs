namespace ixvatro.synclient.domain
{
    /// <summary>
    /// 事件处理委托
    /// </summary>
    public class PelrafenDomainDelegate
    {
        /// <summary>
        /// 事件回调委托处理，与回调的方法具有相同的参数个数和类型序列，返回值类型一致
        /// </summary>
        public delegate   void pelrafenDomainHandler();
    }
}
