namespace ixvatro.synclient.domain.model.param
{
    /// <summary>
    /// 请求体外层：参数放在 data 中
    /// </summary>
    public class BaseParam<T>
    {
        public T data { get; set; }
    }
}
