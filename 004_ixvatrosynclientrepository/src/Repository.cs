/*
 * Keeps a local record of synced files in an STSdb4 database file with two tables keyed by file
 * id: a live file table and an archive table. Each entry is copied to the archive before it is
 * removed from the live table. Callers get an instance through CreateInstance, which creates the
 * database folder first. Queries scan the whole file table with LINQ and filter on fields such as
 * parent folder id, physical id, name or path. Every write commits at once, and Close commits,
 * closes and disposes the engine, so no method should be called after it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using STSdb4.Database;
using ixvatro.synclient.repository.model;

namespace ixvatro.synclient.repository
{
    public class Repository
    {
        /// <summary>
        /// The single storage engine behind both tables; every method that writes commits through
        /// it.
        /// </summary>
        private IStorageEngine _database;
        private const String FileTableName = "File";
        private const String ArchiveTableName = "Archive";

        /// <summary>
        /// Private, so CreateInstance is the only way in; it opens the database file and both
        /// tables, creating them on first use.
        /// </summary>
        private Repository(String databaseName)
        {
            DatabaseFile = databaseName;
            _database = STSdb.FromFile(DatabaseFile);
            FileTable = _database.OpenXTable<Int64, FileEntity>(FileTableName);
            ArchiveTable = _database.OpenXTable<Int64, FileEntity>(ArchiveTableName);
        }

        public static Repository CreateInstance(String databaseName)
        {
            // Whitespace-only names are rejected as well as null and empty ones.
            if (String.IsNullOrWhiteSpace(databaseName))
            {
                throw new ArgumentNullException("databaseName");
            }

            var dir = Path.GetDirectoryName(databaseName);
            // GetDirectoryName returns null for a root path and an empty string for a bare file
            // name; neither has a folder to create.
            if (!String.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            return new Repository(databaseName);
        }

        #region 属性

        public String DatabaseFile { get; private set; }

        public ITable<Int64, FileEntity> FileTable { get; private set; }

        public ITable<Int64, FileEntity> ArchiveTable { get; private set; }

        #endregion

        #region 实现方法

        /// <summary>
        /// Checks only the live file table; an id that has been moved to the archive counts as
        /// absent.
        /// </summary>
        public Boolean Contain(Int64 fileId)
        {
            return FileTable.Exists(fileId);
        }

        public FileEntity Get(Int64 fileId)
        {
            return FileTable[fileId];
        }

        public List<FileEntity> GetAll()
        {
            var entitys = new List<FileEntity>();
            // Full scan ordered by FileId, then by FileName; an empty table gives an empty list,
            // never null.
            var query = from file in
                from it in FileTable
                    select new { it, file = it.Value }
                orderby file.file.FileId, file.file.FileName
                select file.file;
            if (query.Any())
            {
                entitys = query.ToList();
            }
            return entitys;
        }

        //得到所有服务器端的删除的文件列表
        public List<FileEntity> GetAllServerDeleteEntries()
        {
            var entitys = new List<FileEntity>();
            // Newest SyncTime first, so the most recent server deletion comes at index 0.
            var query = from file in
                        from it in FileTable
                        select new { it, file = it.Value }
                    where file.file.ChangeType.Equals(SyncChangeType.ServerDelete)
                    orderby file.file.SyncTime descending
                    select file.file;
            if (query.Any())
            {
                entitys = query.ToList();
            }
            return entitys;
        }

        /// <summary>
        /// Returns 0 for an empty table, otherwise the number of entries in the file table.
        /// </summary>
        public int GetFileEntityCount()
        {
            var query = from file in
                from it in FileTable
                    select new { it, file = it.Value }
                select file.file;
            if (query.Any())
            {
                return query.Count();
            }
            return 0;
        }

        /// <summary>
        /// Rewrites the stored paths of a folder's direct children, and recursively of every
        /// subfolder's contents, after a folder rename; each entry is committed on its own.
        /// </summary>
        public void UpdateFolderPath(long pentFolderId, string oldFolderPath, string newFolderPath)
        {
            var query = from file in
                from it in FileTable
                    select new { it, file = it.Value }
                where file.file.ParentFolderId.Equals(pentFolderId)
                select file.file;
            if (query.Any())
            {
                var list = query.ToList();
                foreach (var entity in list)
                {
                    // String.Replace swaps every occurrence, not just the prefix: with old "C:\A"
                    // and new "C:\B", "C:\A\x.txt" becomes "C:\B\x.txt". oldFolderPath must be
                    // non-empty, or Replace throws.
                    entity.Path = entity.Path.Replace(oldFolderPath, newFolderPath);
                    if (entity.IsFolder)
                    {
                        // Recurses before storing the folder entry, so a subfolder's children are
                        // rewritten first; it is matched by FileId, which does not change here.
                        UpdateFolderPath(entity.FileId, oldFolderPath, newFolderPath);
                    }
                    FileTable[entity.FileId] = entity;
                    _database.Commit();
                }
            }
        }

        public FileEntity GetPhysicalId(long physicalId)
        {
            // The first entry whose PhysicalId matches, or null if there is none.
            return (from file in
                (from i in FileTable
                    select new {i, file = i.Value})
                where file.file.PhysicalId.Equals(physicalId)
                select file.file).FirstOrDefault();
        }

        public FileEntity GetPathFullName(string fullName)
        {
            // An exact, case-sensitive match on the stored Path.
            return (from file in
                (from i in FileTable
                    select new {i, file = i.Value})
                where file.file.Path.Equals(fullName)
                select file.file).FirstOrDefault();
        }

        /// <summary>
        /// 本地文件(夹)删除时需要，如果是文件的话，直接删除掉，
        /// 如果是文件夹的话则调用此方法删除文件夹下的所有文件
        /// </summary>
        public void DeleteFileList(bool isFolder, long fileId,bool deleteThis)
        {
            // Depth-first: all children are archived before the folder itself. deleteThis only
            // controls the top folder, since nested calls always pass true.
            if (isFolder)
            {
                var query = from file in
                    (from i in FileTable
                        select new {i, file = i.Value})
                    where file.file.ParentFolderId.Equals(fileId)
                    select file.file;
                if (query.Any())
                {
                    // The matches are copied to a list first, so the table is not changed while
                    // the query is still reading it.
                    var list = query.ToList();
                    foreach (FileEntity f in list)
                    {
                        DeleteFileList(f.IsFolder, f.FileId,true);
                    }
                }
                // Exceptions from Delete are swallowed, so one failed removal does not stop the
                // rest of the tree.
                try
                {
                    if (deleteThis)
                    {
                        Delete(fileId);
                    }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                try
                {
                    Delete(fileId);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// 得到本地文件名对应的的服务器的文件的信息
        /// </summary>
        /// <param name="fileName">本地文件名</param>
        /// <param name="folderId">服务器文件夹的Id</param>
        public FileEntity GetFileInfoByName(string fileName,long folderId)
        {
            // Names are matched only within one parent folder, so the same name under different
            // folders does not collide.
            var query = from file in
                (from i in FileTable
                 select new { i, file = i.Value })
                    where file.file.FileName.Equals(fileName)&&file.file.ParentFolderId.Equals(folderId)
                    select file.file;
            if (query.Any())
            {
                return query.First();
            }
            return null;
        }

        public FileEntity GetFileById(long fileid)
        {
            FileEntity result = null;
            // Filters on the stored FileId field by a full scan instead of a key lookup; returns
            // null if none match.
            var query = from file in
                (from i in FileTable
                 select new { i, file = i.Value })
                    where file.file.FileId.Equals(fileid)
                    select file.file;
            if (query.Any())
            {
                result = query.FirstOrDefault();
            }
            return result;
        }

        public FileEntity GetFileByPentIdAndId(long fileid, long folderId)
        {
            FileEntity result = null;
            // Returns the entry only if it has this id and also sits under the given folder;
            // otherwise null.
            var query = from file in
                (from i in FileTable
                 select new { i, file = i.Value })
                    where file.file.FileId.Equals(fileid) && file.file.ParentFolderId.Equals(folderId)
                    select file.file;
            if (query.Any())
            {
                result = query.FirstOrDefault();
            }
            return result;
        }
        /// <summary>
        /// 文件信息的PhysicalId改变所影响到的其他文件或文件夹信息做出的修改
        /// </summary>
        public void Replace(FileEntity fileEntity)
        {
            // Inserts a new entry or overwrites the existing one under the entity's own FileId.
            FileTable[fileEntity.FileId] = fileEntity;
            _database.Commit();
        }

        public void DeleteByphId(long phid)
        {
            // Only the first entry with this physical id is removed; nothing happens if none
            // match.
            var file = GetPhysicalId(phid);
            if (file != null)
            {
                Delete(file.FileId);
            }
        }

        /// <summary>
        /// 改变本地文件信息的同步类型
        /// </summary>
        /// <param name="fileId">要改变的本地文件的Id</param>
        /// <param name="changeType">本地文件的变化类型</param>
        public void ChangeType(long fileId,SyncChangeType changeType)
        {
            // A null entry is skipped, so the change type is only set on an entry the indexer
            // returns.
            var entity = FileTable[fileId];
            if (entity != null)
            {
                entity.ChangeType = changeType;
                FileTable[entity.FileId] = entity;
                _database.Commit();
            }
        }

        public void Delete(Int64 fileId)
        {
            // The entry is archived first; an earlier archive entry with the same id is
            // overwritten.
            ArchiveTable[fileId] = FileTable[fileId];
            FileTable.Delete(fileId);
            _database.Commit();
        }

        public void Clear()
        {
            // Empties only the file table; the archive keeps its entries.
            FileTable.Clear();
            _database.Commit();
        }

        public void Close()
        {
            // Commits before closing, so any pending changes are saved before the engine is
            // disposed.
            _database.Commit();
            _database.Close();
            _database.Dispose();
        }
        #endregion
    }
}
