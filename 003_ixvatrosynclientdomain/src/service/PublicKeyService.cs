/*
 * Fetches the server's public key from the getpublickey path under UploadBaseUrl and returns it as
 * a string; any failure, including a reply with no data, is logged and turned into an empty
 * string.
 */
using System;
using ixvatro.synclient.domain.model.dto;
using ixvatro.component;

namespace ixvatro.synclient.domain.service
{
    /// <summary>
    /// 公钥服务
    /// </summary>
    public class PublicKeyService : ServiceBase
    {
        private class PublicKeyUrl
        {
            /// <summary>
            /// 获取公钥
            /// </summary>
            public static readonly string GetPublicKey = "getpublickey";
        }

        public string PublicKey()
        {
            try
            {
                var request = RequestBuilder.CreateGetRequest(PublicKeyUrl.GetPublicKey);

                // ExecuteTo40 is the executor used here, and the reply is read as a
                // BaseDTO<PublicKeyDTO> without any statusCode check.
                var response = this.ExecuteTo40<BaseDTO<PublicKeyDTO>>(request, DomainCache.UploadBaseUrl);

                return response.data.publicKey;
            }
            catch (Exception ex)
            {
                LogHelper.WriterLog(ixvatro.component.LogHelper.LogType.Error, "VersionService_GetVersion", "连接服务器异常:获取接口版本失败" + ex.Message);
                // Every exception ends here, so callers must treat an empty result as failure
                // rather than as a key.
                return string.Empty;
            }
        }
    }
}
