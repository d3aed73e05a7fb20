namespace ixvatro.synclient.domain.model.dto
{
    /// <summary>
    /// 服务返回的统一结构：statusCode 为 "OK" 时 data 有效
    /// </summary>
    public class BaseDTO<T>
    {
        public string statusCode { get; set; }
        public string error { get; set; }
        public T data { get; set; }
    }
}
