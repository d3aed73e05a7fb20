namespace ixvatro.synclient.winform.component
{
    /// <summary>
    /// 创建对象的委托
    /// </summary>
    internal delegate T Creator<T>();
}
