/*
 * Builds the RestSharp requests for the sync client's file, folder, upload, feedback and logon
 * calls; the requests are then run by the ServiceBase execution methods. Most builders fill a
 * parameter object, often inside a BaseParam data envelope, and add it as a JSON body written by
 * PelrafenSerializer. GET and DELETE builders instead fill {name} placeholders in the resource
 * path with AddUrlSegment. The upload builders send a multipart form with a JSON "param" field and
 * a "file" part. Several builders read the shared DomainCache (user, enterprise, logon token), so
 * these must be filled in by a logon first.
 */
using System;
using System.Collections.Generic;
using ixvatro.synclient.domain.status;
using RestSharp;
using RestSharp.Deserializers;
using ixvatro.synclient.domain.model.param;
using ixvatro.synclient.domain.model.dto;
using System.IO;
using ixvatro.synclient.domain.common;
using ixvatro.synclient.domain.parameter;
using ixvatro.synclient.domain;
using RestSharp.Serializers;
namespace ixvatro.synclient.domain.service
{
    /// <summary>
    /// 服务请求参数创建帮助
    /// </summary>
    public static class RequestBuilder
    {

        /// <summary>
        /// Strips every leading '/' and '\' so the resource is a path relative to the client's base
        /// URL; for example "/sc/entinfo" becomes "sc/entinfo" and "//a/b" becomes "a/b". A null
        /// resource throws NullReferenceException.
        /// </summary>
        public static string CheckResource(string resource)
        {
           return resource.TrimStart(new[] { '/', '\\' });
        }

        public static Uri CheckBaseUrl(string urlString)
        {
           if(urlString.EndsWith("/"))
              return new Uri(urlString);
           else
             return new Uri(urlString+"/");
    
        }
        /// <summary>
        /// mode and docType are sent as their enum member names through ToString(). skip and max
        /// page the listing and go to the server unchanged.
        /// </summary>
        public static RestRequest CreateGetFileListRequest(string url,long folderId,string fileType,FileModeType mode,SearchDocType docType,long skip,long max,long shareId)
        {

            var queryParam = new BaseParam<FileQueryParam>()
            {
                data = new FileQueryParam()
                {
                     folderId = folderId,
                     type = fileType,
                     docType = docType.ToString(),
                     mode = mode.ToString(),
                     max = max,
                     skip = skip,
                     shareId = shareId
                }
            };
            // RequestFormat and JsonSerializer are set in the initializer, before AddBody runs.
            // AddBody serializes the object at the moment it is called, using the request's
            // current format and serializer. Setting them afterwards would not change a body that
            // has already been written. Every JSON builder below keeps this order.
            var request = new RestRequest(Method.POST)
            {
                RequestFormat = DataFormat.Json,
                JsonSerializer=new PelrafenSerializer(),
                Resource = CheckResource(url)
            };
            request.AddBody(queryParam);
            return request;
        }

        /// <summary>
        /// 获取资料复合文件夹信息
        /// </summary>
        /// <param name="url"></param>
        /// <param name="folderId"></param>
        /// <param name="fileType"></param>
        /// <returns></returns>
        public static RestRequest CreateGetComplexFolder(string url, long folderId, string fileType)
        {
            // Unlike the list request, this body is not wrapped in BaseParam. The folder id goes
            // into the fileId field, and docType "all" and lang "zh" are fixed.
            FileQueryParam p = new FileQueryParam();
            p.fileId = folderId;
            p.type = fileType;
            p.docType=SearchDocType.all.ToString();
            p.lang="zh";
            var request = new RestRequest(Method.POST)
            {
                RequestFormat = DataFormat.Json,
                JsonSerializer = new PelrafenSerializer(),
                Resource = CheckResource(url)
            };
            request.AddBody(p);
            return request;
        }

        /// <summary>
        /// 一个简单的GET请求
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static RestRequest CreateGetRequest(string url)
        {
            // A bare GET with no body or URL segments; callers put any query string in url
            // themselves.
            return new RestRequest(Method.GET)
            {
                Resource = CheckResource(url),
            };
        }
        /// <summary>
        /// 获取文件元数据
        /// </summary>
        /// <param name="url"></param>
        /// <param name="fileId"></param>
        /// <param name="fileType"></param>
        /// <returns></returns>
        public static RestRequest CreateGetFileInfoRequest(string url, long fileId, string fileType,long shareId)
        {
            RestRequest request = new RestRequest()
            {
                Resource = CheckResource(url),
                Method = Method.GET
            };
            // AddUrlSegment fills the {fileid}, {type} and {shareId} placeholders in url, with the
            // names taken from ServiceHelp. If url lacks a placeholder, that value is simply not
            // sent.
            request.AddUrlSegment(ServiceHelp.FileId, fileId.ToString());
            request.AddUrlSegment(ServiceHelp.FileType, fileType);
            request.AddUrlSegment(ServiceHelp.ShareId, shareId.ToString());
            return request;           
        }
        /// <summary>
        /// 获取下载文件URL
        /// </summary>
        public static RestRequest CreateGetFileRequest(string url, long fileId, string fileType)
        {
            // The enterprise id comes from DomainCache.EnterpriseInfo and the user id from
            // DomainCache.UserInfo. Both must already be loaded, or building the request throws
            // NullReferenceException.
            GetFileParam param = new GetFileParam()
            {
                entId = DomainCache.EnterpriseInfo.entId,
                fileId = fileId,
                fileType = fileType,
                userId = DomainCache.UserInfo.userId
            };
            RestRequest request = new RestRequest()
            {
                Resource = CheckResource(url),
                Method = Method.POST,
                JsonSerializer = new PelrafenSerializer(),
                RequestFormat = DataFormat.Json
            };
            request.AddBody(param);
            return request;
        }

        /// <summary>
        /// 重命名文件
        /// </summary>
        public static RestRequest CreateRenameRequest(string url, long fileId, string newName, long version, string fileType,long shareId)
        {
            BaseParam<RenameFileParam> param = new BaseParam<RenameFileParam>()
            {
                data = new RenameFileParam()
                {
                    name = newName,
                    fileId = fileId,
                    version = version,
                    type=fileType,
                    shareId = shareId
                }
               
            };

            RestRequest request = new RestRequest()
            {
                Resource = CheckResource(url),
                JsonSerializer = new PelrafenSerializer(),
                RequestFormat = DataFormat.Json,
                Method = Method.POST
            };
            request.AddBody(param);
            return request;
        }
        /// <summary>
        /// 重命名个人文件
        /// </summary>
        /// <param name="url"></param>
        /// <param name="fileId"></param>
        /// <param name="newNaem"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        public static RestRequest RenamePersonalFile(string url, long fileId, long folderid,string newNaem, long entId, long userId, long version)
        {
            // The personal-file rename sends RenameFileParam without the BaseParam envelope. The
            // caller supplies entId, userId and folderId, and nothing is read from DomainCache.
            RenameFileParam param = new RenameFileParam()
            {
                name = newNaem,
                entId = entId,
                userId = userId,
                fileId = fileId,
                version = version,
                folderId= folderid
            };
            RestRequest request = new RestRequest()
            {
                Resource = CheckResource(url),
                JsonSerializer = new PelrafenSerializer(),
                RequestFormat = DataFormat.Json,
                Method = Method.POST
            };
            request.AddBody(param);
            return request;
        }
     
        /// <summary>
        /// 删除文件
        /// </summary>
        public static RestRequest CreateDeleteRequest(string url, long fileId, string fileType, long version)
        {
            // The file is identified only by the {fileid}, {type} and {v} segments in the path,
            // and the DELETE has no body.
            RestRequest request = new RestRequest()
            {
                Method = Method.DELETE,
                Resource = CheckResource(url)
            };
            request.AddUrlSegment(ServiceHelp.FileId, Convert.ToString(fileId));
            request.AddUrlSegment(ServiceHelp.FileType, fileType);
            request.AddUrlSegment(ServiceHelp.FileVersion, Convert.ToString(version));
            return request;

        }

        /// <summary>
        /// 删除文件-资料
        /// </summary>
        /// <param name="url"></param>
        /// <param name="fileId"></param>
        /// <param name="folderId"></param>
        /// <param name="entId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public static RestRequest CreateSyncDeleteRequest(string url, List<long> fileId,List<long> folderId,long entId,long userId)
        {
             // Sends the ids of the files and folders to delete as two separate lists in one
             // unwrapped body, together with the caller's enterprise and user ids.
             FileDeleteParam param=new FileDeleteParam();
             param.entId = entId;
             param.userId = userId;
             param.fileList = fileId;
             param.folderList = folderId;
             RestRequest request = new RestRequest()
            {
                Resource = CheckResource(url),
                JsonSerializer = new PelrafenSerializer(),
                RequestFormat = DataFormat.Json,
                Method = Method.POST
            };
            request.AddBody(param);
            return request;
        }

        /// <summary>
        /// 删除文件-资讯
        /// </summary>
        /// <returns></returns>
        public static RestRequest CreateEntDeleteRequest(string url, List<FileParam> files, string fileType,long shareId)
        {
            var param = new BaseParam<DeleteFilesParam>()
            {
                data = new DeleteFilesParam()
                {
                    type = fileType,
                    files = files,
                    shareId = shareId
                }
               
            };
            RestRequest request = new RestRequest()
            {
                Resource = CheckResource(url),
                JsonSerializer = new PelrafenSerializer(),
                RequestFormat = DataFormat.Json,
                Method = Method.POST
            };
            request.AddBody(param);
            return request;
        }

        /// <summary>
        /// 获取下载文件信息
        /// </summary>
        public static RestRequest CreateDownloadFileInfoRequest(string url, long fileId, string fileType,long linkId)
        {
            // Fills the {fileid}, {type} and {linkid} placeholders; linkId is converted to text
            // like the file id.
            RestRequest request = new RestRequest()
            {
                Method = Method.GET,
                Resource = CheckResource(url)
            };
            request.AddUrlSegment(ServiceHelp.FileId, Convert.ToString(fileId));
            request.AddUrlSegment(ServiceHelp.FileType, fileType);
            request.AddUrlSegment(ServiceHelp.LinkId, Convert.ToString(linkId));
            return request;
        }

        /// <summary>
        /// 创建文件夹的请求
        /// </summary>
        public static RestRequest CreateNewFolderRequest(string url, long parentId, string folderName, string fileType,long shareId)
        {
            var param = new BaseParam<CreateFolderParam>()
            {
                data = new CreateFolderParam()
                {
                    parentId = parentId,
                    name = folderName,
                    type=fileType,
                    shareId = shareId
                }
                
            };
            RestRequest request = new RestRequest()
            {
                Resource = CheckResource(url),
                JsonSerializer = new PelrafenSerializer(),
                RequestFormat = DataFormat.Json,
                Method = Method.POST
            };
            request.AddBody(param);
            return request;
        }
        
        /// <summary>
        /// 创建下载检测的请求-20150624
        /// </summary>
        /// <param name="url"></param>
        /// <param name="fileId"></param>
        /// <param name="fileType"></param>
        /// <returns></returns>
        public static RestRequest  CreateDownloadCheckRequest(string url, long fileId, string fileType)
        {
            var param = new BaseParam<DownloadCheck>()
            {
                data = new DownloadCheck()
                {
                    fileId = fileId,
                    type = fileType
                }

            };
            RestRequest request = new RestRequest()
            {
                Resource = CheckResource(url),
                JsonSerializer = new PelrafenSerializer(),
                RequestFormat = DataFormat.Json,
                Method = Method.POST
            };
            request.AddBody(param);
            return request;
        }

        /// <summary>
        /// 移动文件夹
        /// </summary>
        /// <param name="url"></param>
        /// <param name="fileId"></param>
        /// <param name="folderId"></param>
        /// <param name="toFolderId"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        public static RestRequest CreateMoveFolder(string url, long fileId, long folderId, long toFolderId, long version)
        {
            // entID is read from DomainCache.UserInfo.entId, not from EnterpriseInfo as in
            // CreateGetFileRequest. The UserInfo cache therefore has to be loaded. The body goes
            // unwrapped.
            var param = new MoveFolderParam
            {
                entID = DomainCache.UserInfo.entId,
                userId = DomainCache.UserInfo.userId,
                toFolderId = toFolderId
            };
            param.fileId = fileId;
            param.version = version;
            param.folderId = folderId;
            RestRequest request = new RestRequest()
            {
                Resource = CheckResource(url),
                JsonSerializer = new PelrafenSerializer(),
                RequestFormat = DataFormat.Json,
                Method = Method.POST
            };
            request.AddBody(param);
            return request;
        }

        /// <summary>
        /// 创建检查上传请求
        /// </summary>
        public static RestRequest CreateUploadCheckRequest(string url, FileInfo localFileInfo, long folderId, string fileMd5, string fileType, bool ignoreSame,long version,long fileId,string fileName,long shareId)
        {
            // FileInfo.Length is read here, so the local file must exist when the check is built,
            // or FileNotFoundException is thrown. The length is written to both size and fileSize,
            // and fileType to both fileType and type.
            var param = new BaseParam<UploadCheckParam>()
            {
                data = new UploadCheckParam()
                {
                    fileId = fileId,
                    folderId = folderId,
                    fileSize = localFileInfo.Length,
                    size = localFileInfo.Length,
                    name = fileName,
                    fileType = fileType,
                    md5 = fileMd5,
                    type = fileType,
                    ignoreSame = ignoreSame,
                    version = version,
                    shareId = shareId
                }

            };
            RestRequest request = new RestRequest()
            {
                Resource = CheckResource(url),
                RequestFormat = DataFormat.Json,
                JsonSerializer = new PelrafenSerializer(),
                Method = Method.POST
            };
            request.AddBody(param);
            return request;
        }


        /// <summary>
        /// 创建上传文件的请求
        /// </summary>
        public static RestRequest CreateUploadFileRequest(string url, FileInfo localFileInfo, long folderId, string fileType, bool ignoreSame, string fileMd5,long fileId,string fileName,long shareId,long version)
        {
            // Resource takes url unchanged, without CheckResource, unlike the JSON builders above.
            // The RequestFormat setting does not affect the sent data, because no body is added.
            RestRequest request = new RestRequest()
            {
                Method = Method.POST,
                Resource = url,
                RequestFormat = DataFormat.Json
            };
            var param = new UploadSectionParam()
            {
                fileId = fileId,
                type = fileType,
                name = fileName,
                folderId = folderId,
                size = localFileInfo.Length,
                ignoreSame = ignoreSame,
                md5 = fileMd5,
                shareId = shareId,
                version = version
            };
            PelrafenSerializer js = new PelrafenSerializer();
            // The parameters are serialized by hand into the form field named "param", since in a
            // multipart request they travel as a text field, not as a JSON body.
            request.AddParameter(ServiceHelp.UploadParam, js.Serialize(param));
            request.AddFile(ServiceHelp.UploadFile, localFileInfo.FullName);
            // Forces multipart/form-data, so the "param" field and the "file" part go together in
            // one POST.
            request.AlwaysMultipartFormData = true;
            return request;
        }

        public static RestRequest CreateUploadSectionRequest(string url,UploadSectionParam uploadSectionParam,byte[] sectionBytes)
        {
            RestRequest request = new RestRequest()
            {
                Method = Method.POST,
                Resource = url,
                RequestFormat = DataFormat.Json
            };
            PelrafenSerializer js = new PelrafenSerializer();
            request.AddParameter(ServiceHelp.UploadParam, js.Serialize(uploadSectionParam));
            // Sends the chunk held in memory as the "file" part. The part's file name is
            // uploadSectionParam.name, so that field must be set by the caller.
            request.AddFile(ServiceHelp.UploadFile, sectionBytes, uploadSectionParam.name);
            request.AlwaysMultipartFormData = true;
            return request;
        }

        public static RestRequest CreateInserFeedbackRequest(string url, FeedbackParam feed)
        {
            // The caller's FeedbackParam is changed in place: agent, module and page are
            // overwritten, and fixed text is appended to content. Passing the same object twice
            // therefore appends that text twice.
            feed.agent = UserAgent.desktop;
            feed.module = "文件下载MD5错误";
            feed.content = feed.content + "下载本地文件MD5与云端文件数据库文件MD5值不一致";
            feed.page = "DownloadFile";
            //标识不需要返回邮箱字段
            feed.userid = -1;
            var param = new BaseParam<FeedbackParam>()
            {
                data = feed
            };
            RestRequest request = new RestRequest()
            {
                Resource = CheckResource(url),
                RequestFormat = DataFormat.Json,
                JsonSerializer = new PelrafenSerializer(),
                Method = Method.POST
            };
            request.AddBody(param);
            return request;
        }
        public static RestRequest CreateGetDisksise(string url)
        {
            RestRequest request = new RestRequest()
            {
                Method = Method.GET,
                Resource = CheckResource(url)

            };
            // The user token is put into a {ut} placeholder in the path. DomainCache.LogonDTO must
            // be non-null here, or this line throws.
            request.AddUrlSegment(ServiceHelp.UserTokenKey, DomainCache.LogonDTO.ut);
            return request;
        }
        /// <summary>
        /// 创建登录请求
        /// </summary>
        public static RestRequest CreateLogonRequest(string url, string userName, string password,  bool isQuick, long clientTime, string ocid,bool isPublic)
        {  //用户名和密码凭借上随机数再拷贝给密码中
           // The logon body carries the 6-character string from Security.RandomCharString as
           // nonce. hashKey is the SHA256 of userName, password and that nonce concatenated in
           // this order.
           string randomStr = Security.RandomCharString(6);
           
           BaseParam<LogonParam> param = new BaseParam<LogonParam>() 
           {
               data  =new LogonParam()
               {
                    account = userName,
                    agent =UserAgent.desktop,
                    clientTime = clientTime,
                    nonce = randomStr,
                    hashKey = Security.SHA256(userName+password+randomStr)
              }
           };
           // The flag passed to EncryptPassword is always true when isPublic is set; otherwise it
           // is !isQuick. For example, isPublic false with isQuick true passes false.
           if (!isPublic)
            {
                param.data.password = Security.EncryptPassword(password, !isQuick);
            }
            else
            {
                param.data.password = Security.EncryptPassword(password, true);
            }
            // passwordV3 is the hex text of the bytes from CodeDecode. These bytes are made from
            // the nonce already stored in the body and the plain password.
            string decodeStr = Security.ByteStringToHexString(new Security().CodeDecode(param.data.nonce, password));
            param.data.passwordV3 = decodeStr;
            if (isQuick)
            {
                param.data.mode = "Ldap";
            }
            else
            {
                param.data.mode = "Quick";
            }
            // No JsonSerializer is set here, so AddBody uses the request's default RestSharp
            // serializer rather than PelrafenSerializer. The same holds for the auto-logon
            // CreateRequest below.
            RestRequest request = new RestRequest()
            {
                Resource = CheckResource(url),
                RequestFormat = DataFormat.Json,
                Method = Method.POST
            };
            // The client's ocid goes as a cookie on the logon request, not as a header.
            request.AddCookie("ocid", ocid);
            request.AddBody(param);
            return request;
        }

        /// <summary>
        /// A JSON-format POST with no body, left for the caller to fill.
        /// </summary>
        public static RestRequest CreateRequest(string url)
        {
            RestRequest request = new RestRequest()
            {
                Resource = CheckResource(url),
                RequestFormat = DataFormat.Json,
                Method = Method.POST
            };
            return request;
        }

        /// <summary>
        /// 自动登录创建请求
        /// </summary>
        public static RestRequest CreateRequest(string url, string userName, long clienTime)
        {
            // Only account is filled in the LogonParam, and the body is sent without the BaseParam
            // envelope.
            LogonParam param = new LogonParam();
            param.account = userName;
            RestRequest request = new RestRequest()
            {
                Resource = CheckResource(url),
                RequestFormat = DataFormat.Json,
                Method = Method.POST
            };
            request.AddBody(param);
            return request;
        }

        /// <summary>
        /// A POST with no body and no request format, used where the server needs only the path and
        /// the headers.
        /// </summary>
        public static RestRequest CreatePostRequest(string url)
        {
            return new RestRequest()
            {
                Resource = CheckResource(url),
                Method = Method.POST
            };
        }

        public static RestRequest CreateGetSyncFoldersRequest(string url)
        {
            // The envelope is sent with its data left unset; only the BaseParam defaults reach the
            // server.
            BaseParam<string> param = new BaseParam<string>();

            RestRequest request = new RestRequest()
            {
                Resource = CheckResource(url),
                RequestFormat = DataFormat.Json,
                JsonSerializer = new PelrafenSerializer(),
                Method = Method.POST
            };
            request.AddBody(param);
            return request;
        }
    }
}
