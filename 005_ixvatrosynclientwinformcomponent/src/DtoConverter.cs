/*
 * Maps between the server's file and sync-folder DTOs and the local repository entities, and
 * builds download task entities from file DTOs. Timestamps on file records pass through DateHelper
 * to convert between the Java-style server form and local time. File type strings and
 * FileEntityType values are translated by the two switch methods, which each mapper calls. The
 * mappings are not exact inverses: each direction copies a different set of fields.
 */
using System;
using ixvatro.synclient.domain.model.dto;
using ixvatro.synclient.repository.model;
using ixvatro.component;

namespace ixvatro.synclient.winform.component
{
    public class DtoConverter
    {

        /// <summary>
        /// The parent folder comes from the folderId argument, not from dto.parentId, so the caller
        /// chooses where the entry sits locally. dto.Path fills both ServicePath and Path, and
        /// fileId is reused as PhysicalId. LastWriteTime is seeded from the server's update time.
        /// </summary>
        public static FileEntity ToFileEntry(FileNewDTO dto, long folderId)
        {
            return new FileEntity
            {
                FileType = ToFileEntryType(dto.fileType),
                FileId = dto.fileId,
                EntId = dto.entId,
                UserId = dto.userId,
                ParentFolderId = folderId,
                FileName = dto.fileName,
                FileGuid = dto.fileGuid,
                FileSize = dto.fileSize,
                Thumb = dto.thumb,
                Remark = dto.remark,
                ServicePath = dto.Path,
                Path = dto.Path,
                Md5 = dto.MD5,
                Version = dto.version,
                IsFolder = dto.folder,
                IsSystem = dto.sysFolder,
                CreaterName = dto.createrName,
                CreateTime = DateHelper.JavaDateToLocaTime(dto.createTime),
                UpadteUserName = dto.upadteUserName,
                UpdateTime = DateHelper.JavaDateToLocaTime(dto.updateTime),
                PhysicalId = dto.fileId,
                LastWriteTime = DateHelper.JavaDateToLocaTime(dto.updateTime)
            };
        }



        /// <summary>
        /// Fields with no DTO counterpart are dropped: ServicePath, PhysicalId and LastWriteTime.
        /// parentId is taken from ParentFolderId, so a record built by ToFileEntry reports the
        /// folderId it was given.
        /// </summary>
        public static FileNewDTO ToFileNewDto(FileEntity entity)
        {
            return new FileNewDTO
            {
                fileType = ToFileType(entity.FileType),
                fileId = entity.FileId,
                entId = entity.EntId,
                userId = entity.UserId,
                parentId = entity.ParentFolderId,
                fileName = entity.FileName,
                fileGuid = entity.FileGuid,
                fileSize = entity.FileSize,
                thumb = entity.Thumb,
                remark = entity.Remark,

                Path = entity.Path,
                MD5 = entity.Md5,
                version = entity.Version,
                folder = entity.IsFolder,
                sysFolder = entity.IsSystem,
                createrName = entity.CreaterName,
                createTime = DateHelper.LocaTimeTojavaDate(entity.CreateTime),
                upadteUserName = entity.UpadteUserName,
                updateTime = DateHelper.LocaTimeTojavaDate(entity.UpdateTime)
            };
        }


        /// <summary>
        /// Unlike ToFileEntry, the parent folder comes straight from dto.parentId. No timestamps
        /// are set here. Fields not listed keep their defaults.
        /// </summary>
        public static TaskEntity ToTaskEntry(FileNewDTO dto)
        {
            return new TaskEntity
            {
                FileId = dto.fileId,
                EnterpriseId = dto.entId,
                FileName = dto.fileName,
                ParentFolderId = dto.parentId,
                FileSize = dto.fileSize,
                Path = dto.Path,
                FileGuid = dto.fileGuid,
                FileMd5 = dto.MD5,
                FileType = ToFileEntryType(dto.fileType),
                Version = dto.version,



            };
        }


        /// <summary>
        /// The match is exact and case-sensitive. Any string not listed, including null, falls back
        /// to EnterpriseFile. For example, "entlogo" gives EnterpriseFile, not EnterpriseLogo.
        /// </summary>
        public static FileEntityType ToFileEntryType(string fileType)
        {
            FileEntityType fileEntryType = FileEntityType.EnterpriseFile;
            switch (fileType)
            {
                case "onlinedisk":
                    fileEntryType = FileEntityType.PersonalFile;
                    break;
                case "conferenceDoc":
                    fileEntryType = FileEntityType.ConferenceDoc;
                    break;
                case "icon":
                    fileEntryType = FileEntityType.UserIcon;
                    break;
                case "sharedisk":
                    fileEntryType = FileEntityType.EnterpriseFile;
                    break;
                case "EntLogo":
                    fileEntryType = FileEntityType.EnterpriseLogo;
                    break;
                case "sendfile":
                    fileEntryType = FileEntityType.SendFile;
                    break;
                case "sendvoice":
                    fileEntryType = FileEntityType.SendVoice;
                    break;
                case "backup_ent_file":
                    fileEntryType = FileEntityType.BackupEntFile;
                    break;
                case "groupfile":
                    fileEntryType = FileEntityType.GroupFile;
                    break;
            }
            return fileEntryType;
        }



        /// <summary>
        /// This is the reverse of ToFileEntryType for the nine listed values; any other enum value
        /// gives an empty string. An unknown server type read in earlier became EnterpriseFile, so
        /// it goes back out as "sharedisk".
        /// </summary>
        public static string ToFileType(FileEntityType entryType)
        {
            string fileType = "";
            switch (entryType)
            {
                case FileEntityType.EnterpriseFile:
                    fileType = "sharedisk";
                    break;
                case FileEntityType.PersonalFile:
                    fileType = "onlinedisk";
                    break;
                case FileEntityType.ConferenceDoc:
                    fileType = "conferenceDoc";
                    break;
                case FileEntityType.UserIcon :
                    fileType = "icon";
                    break;
                case FileEntityType.EnterpriseLogo:
                    fileType = "EntLogo";
                    break;
                case FileEntityType.SendFile:
                    fileType = "sendfile";
                    break;
                case FileEntityType.SendVoice:
                    fileType = "sendvoice";
                    break;
                case FileEntityType.BackupEntFile:
                    fileType = "backup_ent_file";
                    break;
                case FileEntityType.GroupFile:
                    fileType = "groupfile";
                    break;
            }
            return fileType;
        }



        /// <summary>
        /// shareId, shareOperation and fileType on the entity are not carried into the DTO.
        /// </summary>
        public static SyncFolderDTO ToSyncFolderDto(SyncFolderEntity entity)
        {
            return new SyncFolderDTO
            {
                syncId = entity.SyncId,
                folderId = entity.FolderId,
                folderName = entity.FolderName,
                folderPath = entity.FolderPath,
                createrName = entity.CreaterName,
                createrTime = entity.CreaterTime,
                parentId = entity.ParentId,
                downOnly = entity.DownOnly,
                syncType = entity.SyncType,
            };
        }

        /// <summary>
        /// createTime is copied as it is, without the DateHelper conversion that ToFileEntry
        /// applies. SyncId, DownOnly and SyncType are not set, so they keep the entity's defaults.
        /// </summary>
        public static SyncFolderEntity ToSyncFolderEntity(FileNewDTO dto)
        {
            return new SyncFolderEntity
            {
                FolderId = dto.fileId,
                FolderName = dto.fileName,
                FolderPath = dto.Path,
                CreaterName = dto.createrName,
                CreaterTime = dto.createTime,
                ParentId = dto.parentId,
                shareId = dto.shareId,
                shareOperation = dto.shareOperation,
                fileType = ToFileEntryType(dto.fileType)
            };
        }
    }
}
