/*
 * Holds one public key string returned by the server.
 */
namespace ixvatro.synclient.domain.model.dto
{
    /// <summary>
    /// 公钥
    /// </summary>
    public class PublicKeyDTO
    {
        public string publicKey { get; set; }
    }
}
