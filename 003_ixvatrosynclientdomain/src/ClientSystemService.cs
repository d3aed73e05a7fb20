using System;
using ixvatro.synclient.domain.service;

namespace ixvatro.synclient.domain
{
    public class ClientSystemService : ServiceBase
    {
        public string GetUnsupportType(string serviceUrl)
        {
            var request = RequestBuilder.CreateGetRequest(FileUrl.GetFileList);
            var re = ExecuteReContent(request, serviceUrl);
            var arr = re.Split(':');
            // Takes the third ':'-separated piece, skips its first character and keeps
            // LastIndexOf(',') - 3 characters, so the piece "ab"}, yields ab; a reply with fewer
            // pieces throws.
            return arr[2].Substring(1, arr[2].LastIndexOf(',') - 3);
        }

        public string GetService(string ip)
        {
            ip = ip.Trim();

            if (ip == string.Empty)
            {
                return string.Empty;
            }

            try
            {
                return this.GetUnsupportType("http://" + ip + "/");
            }
            catch (Exception)
            {
                return string.Empty;
            }

        }

        private class FileUrl
        {
            public static readonly string GetFileList = "unsupporttype";
        }
    }
}
