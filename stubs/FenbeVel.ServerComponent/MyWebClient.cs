// Stand-in for FenbeVel.ServerComponent's MyWebClient, written for this project from its one caller
// (ixvatro.synclient.domain.common.ServiceUtil). Everything that caller uses is System.Net.WebClient's.
using System.Net;

namespace FenbeVel.ServerComponent
{
    /// <summary>
    /// The HTTP client ServiceUtil sends its calls with.
    /// </summary>
    public class MyWebClient : WebClient
    {
    }
}
