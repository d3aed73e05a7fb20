/*
 * Wraps the server's file endpoints: each method asks RequestBuilder for a request built from a
 * FileUrl path plus its arguments, sends it through a ServiceBase executor and returns a DTO or a
 * bool. Listing, info, rename, folder and move calls use DomainCache.AppBaseUrl; upload checks,
 * uploads and the download check use DomainCache.UploadBaseUrl. Most methods unwrap a BaseDTO
 * envelope, accept data only when statusCode is OK, and otherwise log ServiceErrorMsg and throw a
 * ServiceException built from the status code. GetComplexFolder, GetFile and GetSyncfolders read
 * their DTO directly with no status check; delete and move calls get a bool from MoveFolderOrFile.
 */
using System;
using System.Collections.Generic;
using ixvatro.synclient.domain.model;
using ixvatro.synclient.domain.model.dto;
using ixvatro.synclient.domain.model.param;
using RestSharp;
using ixvatro.component;

namespace ixvatro.synclient.domain.service
{
    /// <summary>
    /// 文件信息服务
    /// </summary>
    public class FileService : ServiceBase
    {
        /// <summary>
        /// 文件服务器列表
        /// </summary>
        private class FileUrl
        {
            /// <summary>
            /// 获取复合列表
            /// </summary>
            public readonly static string GetFileList = "sc/files";

            /// <summary>
            /// 获取复合文件夹
            /// </summary>
            public static readonly string GetComplexFolder = "sc/file/getComplexFolder";

            /// <summary>
            /// 获得文件信息
            /// </summary>
            public static readonly string GetFileInfo = "sc/file?fileid={fileid}&type={type}&lang=zh&shareId={shareId}";

            /// <summary>
            /// Rename sends every rename to this one path, whatever fileType is.
            /// </summary>
            public static readonly string RenameFile = "sc/change/file/info";

            public static readonly string RenamePersonalFile = "sc/disk/renamePersonalFile";

            public static readonly string RenamePersonalFolder = "sc/disk/renamePersonalFolder";

            public static readonly string RenameEntFolder = "sc/entDisk/renameEntFolder";

            public static readonly string RenameEntFile = "sc/entDisk/renameEntFile";
            public static readonly string DeleteFiles = "sc/remove/files";

            /// <summary>
            /// Braced names such as {fileid} are not filled by string.Format in this class; the
            /// path goes to RequestBuilder as written.
            /// </summary>
            public static readonly string DownloadFile = "sc/file/download?fileid={fileid}&type={type}&linkid={linkid}";

            /// <summary>
            /// Positional {0} and {1} take the file id and type; DownLoadFileInfoUrl fills them
            /// with string.Format.
            /// </summary>
            public static readonly string DownloadFiles = "onlinedisk/download?fileid={0}&type={1}";

            /// <summary>
            /// Starts with a slash, unlike the sc/ paths, and is sent against UploadBaseUrl by
            /// DownLoadCheck.
            /// </summary>
            public static readonly string DownLoadCheck = "/download/check";

            public static readonly string NewFolder = "sc/folders";

            public static readonly string GetSubFolders = "sc/folders?fileid={fileid}&type={type}";

            public static readonly string GetSyncfolders = "/sc/user/sync/getSyncEntFolders";
            
            public static readonly string MovePersonalFolder = "sc/disk/movePersonalFolder";

            public static readonly string MovePersonalFile = "sc/disk/movePersonalFile";

            public static readonly string MoveEntFolder = "sc/entDisk/moveEntFolder";

            public static readonly string MoveEntFile = "sc/entDisk/moveEntFile";

            public static readonly string UploadCheck = "/upload/check";

            /// <summary>
            /// UploadFile sends a whole file to this path in one request, while the section methods
            /// send chunks to upload/section.
            /// </summary>
            public static readonly string UploadFile = "upload/single";

            public static readonly string UploadeSection = "upload/section";

            /// <summary>
            /// 获取文件信息
            /// </summary>
            public static readonly string GetFile = "sc/file/getFile";

            /// <summary>
            /// 获取文件列表
            /// </summary>
            public static readonly string GetFolders = "sc/folders?fileid={0}&type={1}";
        }

        #region API接口

        /// <summary>
        /// 获取文件列表
        /// </summary>
        public FilesDTO GetFileList(long folderId, string fileType, FileModeType mode, SearchDocType doctype, long skip, long max, long shareId) {
            // Returns null only if the server reports OK with no data; every other status ends in
            // an exception.
            FilesDTO returnDTO = null;
            try
            {
                // mode, doctype, skip and max pass through unchanged to the request builder; no
                // paging limits are checked here.
                var request = RequestBuilder.CreateGetFileListRequest(FileUrl.GetFileList, folderId, fileType, mode, doctype, skip, max, shareId);
                var response = this.Execute<BaseDTO<FilesDTO>>(request, DomainCache.AppBaseUrl);
                if ("OK" == response.statusCode)
                {
                    returnDTO = response.data;
                }
                else
                {
                    string strLog = string.Format(DomainConst.ServiceErrorMsg, "FileService.GetFileList", response.statusCode, response.error);
                    Log.Error(strLog);
                    throw new ServiceException(response.statusCode);
                }
            }
            catch (ServiceException ex) {
                // Rethrows as a new ServiceException carrying only the caught message, so any
                // ServiceException raised in the try leaves with the same type and message but a
                // new stack trace.
                throw new ServiceException(ex.Message);
            }
            return returnDTO;
        }

        /// <summary>
        /// 获取复合文件夹
        /// </summary>
        public FilesDTO GetComplexFolder(long folderId, string fileType)
        {
            FilesDTO returnDTO = null;
            try
            {
                var request = RequestBuilder.CreateGetComplexFolder(FileUrl.GetComplexFolder, folderId, fileType);
                // Reads the body straight into FilesDTO: there is no BaseDTO envelope and no
                // statusCode check, unlike GetFileList.
                returnDTO = this.Execute<FilesDTO>(request, DomainCache.AppBaseUrl);
            }
            catch (ServiceException ex)
            {
                throw new ServiceException(ex.Message);
            }
            return returnDTO;
        }

        /// <summary>
        /// 获取文件信息
        /// </summary>
        public FileNewDTO GetFileInfo(long fileId, string fileType, long shareId)
        {
            FileNewDTO returnDTO = null;
            try
            {
                // The path fixes lang=zh; fileId, fileType and shareId are handed to
                // RequestBuilder alongside it.
                var request = RequestBuilder.CreateGetFileInfoRequest(FileUrl.GetFileInfo, fileId, fileType, shareId);
                var response = this.Execute<BaseDTO<FileNewDTO>>(request, DomainCache.AppBaseUrl);
                if ("OK" == response.statusCode)
                {
                    returnDTO = response.data;
                }
                else
                {
                    string strLog = string.Format(DomainConst.ServiceErrorMsg, "FileService.GetFileInfo", response.statusCode, response.error);
                    Log.Error(strLog);
                    throw new ServiceException(response.statusCode);
                }
            }
            catch (ServiceException ex) {
                throw new ServiceException(ex.Message);
            }
            return returnDTO;
        }

        /// <summary>
        /// 获取文件信息
        /// </summary>
        public FileNewDTO GetFile(string fileType, long fileId)
        {
            FileNewDTO returnDTO = null;
            try
            {
                var request = RequestBuilder.CreateGetFileRequest(FileUrl.GetFile,fileId,fileType);
                // Same direct read as GetComplexFolder: no envelope and no status check.
                returnDTO = this.Execute<FileNewDTO>(request, DomainCache.AppBaseUrl);
                
            }
            catch (ServiceException ex)
            {
                throw new ServiceException(ex.Message);
            }
            return returnDTO;
        }


        /// <summary>
        /// 重命名文件或者文件夹
        /// </summary>
        public FileNewDTO Rename(long fileId ,string newName, long version, string fileType, long shareId)
        {
            FileNewDTO returnDTO = null;
            try
            {
                // version and shareId are passed to the builder with the new name; on a non-OK
                // status it throws the same way as GetFileList.
                var request = RequestBuilder.CreateRenameRequest(FileUrl.RenameFile, fileId, newName, version, fileType,shareId);
                var response = this.Execute<BaseDTO<FileNewDTO>>(request, DomainCache.AppBaseUrl);
                if ("OK" == response.statusCode) {
                    returnDTO = response.data;
                }
                else {
                    string strLog = string.Format(DomainConst.ServiceErrorMsg, "FileService.Rename", response.statusCode, response.error);
                    Log.Error(strLog);
                    throw new ServiceException(response.statusCode);
                }
            }
            catch (ServiceException ex)
            {
                throw new ServiceException(ex.Message);
            }
            return returnDTO;
        }


        /// <summary>
        /// Sends the whole list of FileParam entries in one request and takes its bool result from
        /// MoveFolderOrFile, the same executor the move methods use.
        /// </summary>
        public bool DeleteFile(List<FileParam> fileId, string fileType, long shareId)
        {
            bool returnDTO = false;
            try {
                var request = RequestBuilder.CreateEntDeleteRequest(FileUrl.DeleteFiles,fileId,fileType,shareId);
                returnDTO = MoveFolderOrFile(request, DomainCache.AppBaseUrl);
            }
            catch (ServiceException ex)
            {
                throw new ServiceException(ex.Message);
            }
            return returnDTO;
        }

        /// <summary>
        /// Unwraps a DownloadDTO with the same OK check and exception path as GetFileList; linkId
        /// is passed to the builder with the id and type.
        /// </summary>
        public DownloadDTO DownloadFileInfo(long fileId, string fileType, long linkId)
        {
            DownloadDTO returnDTO = null;
            try {
                var request = RequestBuilder.CreateDownloadFileInfoRequest(FileUrl.DownloadFile,fileId,fileType, linkId);
                var response = this.Execute<BaseDTO<DownloadDTO>>(request, DomainCache.AppBaseUrl);
                if ("OK" == response.statusCode)
                {
                    returnDTO = response.data;
                }
                else
                {
                    string strLog = string.Format(DomainConst.ServiceErrorMsg, "FileService.DownloadFileInfo", response.statusCode, response.error);
                    Log.Error(strLog);
                    throw new ServiceException(response.statusCode);
                }
            }
            catch (ServiceException ex)
            {
                throw new ServiceException(ex.Message);
            }
            return returnDTO;
        }

        /// <summary>
        /// Uses UploadBaseUrl and never reads statusCode: a reply without data gives an empty
        /// string rather than an exception, so callers must treat empty as no URL.
        /// </summary>
        public string DownLoadCheck(long fileId, string fileType)
        {
            var request = RequestBuilder.CreateDownloadCheckRequest(FileUrl.DownLoadCheck,fileId, fileType);
            var re =  this.Execute<BaseDTO<DownloadDTO>>(request, DomainCache.UploadBaseUrl);
            if (re.data != null)
            {
                return re.data.url;
            }
            return string.Empty;
        }

        public string DownLoadFileInfoUrl(long fileId, string fileType)
        {
            return string.Format(DomainCache.UploadBaseUrl + FileUrl.DownloadFiles, fileId, fileType);
        }

        public FileNewDTO NewFolder(long parentId, string folderName, string fileType, long shareId)
        {
            FileNewDTO returnDTO = null;
            try
            {
                var request = RequestBuilder.CreateNewFolderRequest(FileUrl.NewFolder, parentId, folderName, fileType, shareId);
                var response = this.Execute<BaseDTO<FileNewDTO>>(request, DomainCache.AppBaseUrl);
                if ("OK" == response.statusCode)
                {
                    returnDTO = response.data;
                }
                else
                {
                    string strLog = string.Format(DomainConst.ServiceErrorMsg, "FileService.NewFolder", response.statusCode, response.error);
                    Log.Error(strLog);
                    throw new ServiceException(response.statusCode);
                }
            }
            catch (ServiceException ex) {
                throw new ServiceException(ex.Message);
            }
            return returnDTO;
        }

        /// <summary>
        /// Each move method catches any exception and rethrows a plain Exception with only the
        /// message, so a ServiceException from these calls reaches callers as type Exception.
        /// </summary>
        public bool MoveEntFolder(long folderId, long toFolderId, long version)
        {
            bool returnDTO = false;
            try
            {
                // Folder moves pass 0 in the file-id position and the folder id in the next; the
                // file moves below swap this, so only one of the two id slots is nonzero.
                var request = RequestBuilder.CreateMoveFolder(FileUrl.MoveEntFolder, 0, folderId, toFolderId, version);
                returnDTO = MoveFolderOrFile(request, DomainCache.AppBaseUrl);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return returnDTO;
        }

        public bool MoveEntFile(long fileId, long toFolderId, long version)
        {
            bool returnDTO = false;
            try
            {
                // @fileId is the fileId parameter; the verbatim prefix changes nothing for a name
                // that is not a keyword.
                var request = RequestBuilder.CreateMoveFolder(FileUrl.MoveEntFile, @fileId, 0, toFolderId, version);
                returnDTO = MoveFolderOrFile(request, DomainCache.AppBaseUrl);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return returnDTO;
        }

        /// <summary>
        /// Same argument layout as MoveEntFolder; only the path differs.
        /// </summary>
        public bool MovePersonalFolder(long folderId, long toFolderId, long version)
        {
            bool returnDTO = false;
            try
            {
                var request = RequestBuilder.CreateMoveFolder(FileUrl.MovePersonalFolder, 0, folderId, toFolderId, version);
                returnDTO = MoveFolderOrFile(request, DomainCache.AppBaseUrl);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return returnDTO;
        }

        public bool MovePersonalFile(long fileId, long toFolderId, long version)
        {
            bool returnDTO = false;
            try
            {
                var request = RequestBuilder.CreateMoveFolder(FileUrl.MovePersonalFile, @fileId, 0, toFolderId, version);
                returnDTO = MoveFolderOrFile(request, DomainCache.AppBaseUrl);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return returnDTO;
        }


        public SyncFoldersDTO GetSyncfolders()
        {
            SyncFoldersDTO returnDTO = null;
            try
            {
                var request = RequestBuilder.CreateGetSyncFoldersRequest(FileUrl.GetSyncfolders);
                // Path with a leading slash, read straight into SyncFoldersDTO with no envelope or
                // status check.
                returnDTO = this.Execute<SyncFoldersDTO>(request, DomainCache.AppBaseUrl);
            }
            catch (ServiceException ex)
            {
                throw new ServiceException(ex.Message);
            }
            return returnDTO;
        }


        /// <summary>
        /// Status handling is left to ServiceExceptions.ReDataIsOK and there is no catch, so
        /// whatever that call raises reaches the caller unchanged.
        /// </summary>
        public FilesDTO GetFolders(long parentId, string fileType)
        {
            // Example: parentId 5 and fileType p give sc/folders?fileid=5&type=p before
            // RequestBuilder sees it.
            var request = RequestBuilder.CreateGetRequest(string.Format(FileUrl.GetFolders, parentId, fileType));

            var respose = this.Execute<BaseDTO<FilesDTO>>(request, DomainCache.AppBaseUrl);

            ixvatro.component.ServiceExceptions.ReDataIsOK(respose.statusCode, "FileService_GetFolders");


            return respose.data;
        }
        /// <summary>
        /// 文件上传时检查是否存在版本
        /// </summary>
        /// <param name="localFileInfo"></param>
        /// <param name="folderId"></param>
        /// <param name="fileType"></param>
        /// <param name="fileMd5"></param>
        /// <param name="ignoreSame"></param>
        /// <param name="version"></param>
        /// <param name="fileId"></param>
        /// <param name="fileName"></param>
        /// <param name="shareId"></param>
        /// <returns></returns>
        public FileNewDTO UploadCheck(System.IO.FileInfo localFileInfo, long folderId, string fileType,
                                        string fileMd5, bool ignoreSame, long version,long fileId,string fileName,long shareId)
        {
            FileNewDTO fileNewDTO = null;
            try
            {
                var request = RequestBuilder.CreateUploadCheckRequest(FileUrl.UploadCheck,localFileInfo,folderId,fileMd5,fileType,ignoreSame,version,fileId,fileName,shareId);
                var response = this.Execute<BaseDTO<FileNewDTO>>(request, DomainCache.UploadBaseUrl);
                // Equals is called on statusCode, so a null status throws NullReferenceException,
                // which the ServiceException catch below does not handle.
                if (!response.statusCode.Equals(DomainConst.OkMark))
                {
                    throw new ServiceException(response.statusCode);
                }
                fileNewDTO = response.data;
            }
            catch (ServiceException ex)
            {
                throw new ServiceException(ex.Message);
            }
            return fileNewDTO;
        }


        public FileNewDTO UploadFile(System.IO.FileInfo localFileInfo, long folderId, string fileType, bool ignoreSame, string fileMd5,long fileId,string fileName,long shareId, long version)
        {
            FileNewDTO returnDTO = null;

            // Built outside the try, so anything RequestBuilder throws is not rewrapped by the
            // catch below.
            var request = RequestBuilder.CreateUploadFileRequest(FileUrl.UploadFile, localFileInfo, folderId, fileType, ignoreSame, fileMd5, fileId, fileName,shareId, version);
            try
            {
                var response = this.Execute<BaseDTO<FileNewDTO>>(request, DomainCache.UploadBaseUrl);

                if ("OK" == response.statusCode)
                {
                    returnDTO = response.data;
                }
                else
                {
                    string strLog = string.Format(DomainConst.ServiceErrorMsg, "FileService.UploadFile", response.statusCode, response.error);
                    Log.Error(strLog);
                    throw new ServiceException(response.statusCode);
                }
            }
            catch (ServiceException ex)
            {
                throw new ServiceException(ex.Message);
            }
            return returnDTO;
        }

        /// <summary>
        /// 文件分块上传 普通机构目前超过50M 上传速度较慢
        /// </summary>
        /// <param name="uploadSectionParam"></param>
        /// <param name="sectionBytes"></param>
        /// <returns></returns>
        public FileNewDTO UploadSection(UploadSectionParam uploadSectionParam, byte[] sectionBytes)
        {
            FileNewDTO returnDTO = null;
            try
            {
                // Each call sends a single chunk; ordering and any retry across chunks are left to
                // the caller.
                var request = RequestBuilder.CreateUploadSectionRequest(FileUrl.UploadeSection, uploadSectionParam, sectionBytes);
                var response = this.Execute<BaseDTO<FileNewDTO>>(request, DomainCache.UploadBaseUrl);

                if ("OK" == response.statusCode)
                {
                    returnDTO = response.data;
                }
                else
                {
                    string strLog = string.Format(DomainConst.ServiceErrorMsg, "FileService.UploadSection", response.statusCode, response.error);
                    Log.Error(strLog);
                    throw new ServiceException(response.statusCode);
                }
            }
            catch (ServiceException ex)
            {
                throw new ServiceException(ex.Message);
            }
            return returnDTO;
        }

        /// <summary>
        /// 增加上传超时设定 2015-7-30
        /// </summary>
        /// <param name="uploadSectionParam"></param>
        /// <param name="sectionBytes"></param>
        /// <returns></returns>
        public FileNewDTO UploadSectionWait(UploadSectionParam uploadSectionParam, byte[] sectionBytes)
        {
            var request = RequestBuilder.CreateUploadSectionRequest(FileUrl.UploadeSection, uploadSectionParam, sectionBytes);
            FileNewDTO returnDTO = null; 
            try
            {
                // Same as UploadSection, except that 1054000 is passed as the extra argument of
                // ExecuteUploadTimeout.
                var response =
                    this.ExecuteUploadTimeout<BaseDTO<FileNewDTO>>(request, DomainCache.UploadBaseUrl, 1054000);

                if ("OK" == response.statusCode)
                {
                    returnDTO = response.data;
                }
                else
                {
                    string strLog = string.Format(DomainConst.ServiceErrorMsg, "FileService.UploadSection", response.statusCode, response.error);
                    Log.Error(strLog);
                    throw new ServiceException(response.statusCode);
                }
            }
            catch (ServiceException ex)
            {
                throw new ServiceException(ex.Message);
            }
            return returnDTO;
        } 
        #endregion
    }
}
