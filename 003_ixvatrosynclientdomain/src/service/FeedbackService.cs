/*
 * Sends a text as user feedback: the text is wrapped in a FeedbackParam, sent to the pub/feed path
 * under DomainCache.AppBaseUrl, and the string inside the returned envelope is handed back.
 */
using System;
using ixvatro.synclient.domain.model.dto;
using ixvatro.synclient.domain.model.param;
using ixvatro.synclient.domain.model;
using RestSharp;

namespace ixvatro.synclient.domain.service
{
    /// <summary>
    /// Declared at namespace level as internal, so any class in this assembly can read this path,
    /// not only FeedbackService.
    /// </summary>
    internal class FeedbackURL
    {
        /// <summary>
        /// 用户反馈
        /// </summary>
        public static readonly string InserFeedback = "pub/feed";
    }

   public class FeedbackService : ServiceBase 
    {
       /// <summary>
       /// 用户反馈
       /// </summary>
       /// <param name="objErr">日志信息</param>
       /// <returns>成功：True  错误 ：ErrMsg</returns>
       public string InserFeedback(string objErr) {
           FeedbackParam feedbackParam = new FeedbackParam();
           feedbackParam.content = objErr;
           string returnDTO = string.Empty;
           var request = RequestBuilder.CreateInserFeedbackRequest(FeedbackURL.InserFeedback,feedbackParam);
           var response = this.Execute<BaseDTO<string>>(request, DomainCache.AppBaseUrl);
           // On OK the result is response.data, which replaces the empty default even when it is
           // null; any other status is logged and thrown as ApplicationException.
           if ("OK" == response.statusCode)
           {
               returnDTO = response.data;
           }
           else
           {
               string strLog = string.Format(DomainConst.ServiceErrorMsg, "FeedbackService.InserFeedback", response.statusCode, response.error);
               Log.Error(strLog);
               throw new ApplicationException(strLog);
           }
           return returnDTO;
       }
    }
}
