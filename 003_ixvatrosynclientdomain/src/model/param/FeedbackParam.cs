/*
 * Request body for user feedback with context about the page and module.
 */
namespace ixvatro.synclient.domain.model.param
{
    /// <summary>
    /// 用户反馈参数
    /// </summary>
    public class FeedbackParam
    {
        public string content { get; set; }
        public string agent { get; set; }
        public string module { get; set; }
        public string page { get; set; }
        public int userid { get; set; }
    }
}
