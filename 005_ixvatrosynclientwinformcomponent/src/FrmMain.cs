using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ixvatro.synclient.domain;
using ixvatro.synclient.domain.model.dto;
using ixvatro.synclient.domain.service;
using ixvatro.synclient.repository.model;
using ixvatro.synclient.winform.component;
using ixvatro.synclient.winform.component.UserContrl;

namespace ixvatro.synclient.winform
{
    /// <summary>
    /// 主窗口: signs in with the account saved in ClientUser.ini, fills the sync-folder table,
    /// shows the task queue and runs a sync at start and every AutoSyncTime minutes. 同步 starts a
    /// sync, pauses the running transfers, or resumes them.
    /// </summary>
    public class FrmMain : Form
    {
        private readonly TaskGrid taskGrid = new TaskGrid { Dock = DockStyle.Fill };
        private readonly FrmBtnNoFocus syncButton = new FrmBtnNoFocus { Text = "同步", Dock = DockStyle.Top };
        private readonly Timer syncTimer = new Timer();
        private readonly Timer workTimer = new Timer { Interval = 500 };

        public MainHelper Helper { get; private set; }

        public FrmMain()
        {
            Text = "synclient - " + MySetting.GetAccount();
            ClientSize = new Size(760, 480);
            Controls.Add(taskGrid);
            Controls.Add(syncButton);
            syncButton.Click += (s, a) => SyncCommand();
            workTimer.Tick += (s, a) => StartClickedWork();
            Load += FrmMain_Load;
            FormClosing += FrmMain_FormClosing;
        }

        void FrmMain_Load(object sender, EventArgs e)
        {
            try
            {
                StartClient();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "登录失败：" + ex.Message, Text);
                Close();
                return;
            }
            syncTimer.Interval = Math.Max(1, MySetting.GetAutoSyncTime()) * 60000;
            syncTimer.Tick += (s, a) => StartSync();
            syncTimer.Start();
            workTimer.Start();
            StartSync();
        }

        /// <summary>
        /// 登录, 同步目录, 创建同步引擎
        /// </summary>
        public void StartClient()
        {
            DomainCache.pelrafenDomainEvent += DomainCache_pelrafenDomainEvent;
            DomainCache.ServerName = MySetting.GetServerName();
            var userService = new UserService();
            DomainCache.LogonDTO = userService.Logon(MySetting.GetAccount(), MySetting.GetPassword(), false, null, MyCache.isPublic);
            DomainCache.UserInfo = userService.GetCurrentUserInfo();
            DomainCache.EnterpriseInfo = userService.GetEnterpriseInfo();

            // 个人根目录 is FolderId 2; the enterprise sync folders come from the server.
            var folders = new List<SyncFolderEntity>
            {
                new SyncFolderEntity { FolderId = 2, FolderName = MyCache.GetPersonalFolder().Name, fileType = FileEntityType.PersonalFile }
            };
            SyncFoldersDTO syncFolders = new FileService().GetSyncfolders();
            if (syncFolders != null && syncFolders.folders != null)
            {
                folders.AddRange(syncFolders.folders.ConvertAll(DtoConverter.ToSyncFolderEntity));
            }
            MyCache.GetTaskQueue().ReplaceAllSyncFolder(folders);

            Helper = new MainHelper { MainForm = this };
            Helper.SyncScanWorker.RunWorkerCompleted += (s, a) => ShowTasks();
            Helper.CommandUpSyncWorker.RunWorkerCompleted += (s, a) => ShowTasks();
            Helper.CommandDownSyncWorker.RunWorkerCompleted += (s, a) => ShowTasks();
        }

        /// <summary>
        /// 定时同步: each pass starts from an empty task table; a paused space waits for 同步.
        /// </summary>
        private void StartSync()
        {
            if (!Helper.workerRun() && !IsPaused())
            {
                MyCache.GetTaskQueue().TaskCler();
                Helper.StartSyncScan();
            }
        }

        private bool IsPaused()
        {
            return Helper.GetPersonalSyncStatus() == SyncStatus.Pause || Helper.GetEnterpriseSyncStatus() == SyncStatus.Pause;
        }

        /// <summary>
        /// 同步: resumes the paused spaces; otherwise a start-all request, which scans and runs the
        /// queue when idle and pauses both spaces while transfers run.
        /// </summary>
        public void SyncCommand()
        {
            if (IsPaused())
            {
                if (Helper.GetPersonalSyncStatus() == SyncStatus.Pause)
                    Helper.SetPersonalSyncStatus(SyncStatus.Runing);
                if (Helper.GetEnterpriseSyncStatus() == SyncStatus.Pause)
                    Helper.SetEnterpriseSyncStatus(SyncStatus.Runing);
                return;
            }
            MyCache.isAllStarSync = true;
            if (!Helper.workerRun())
            {
                MyCache.GetTaskQueue().TaskCler();
            }
            Helper.StartSyncScan();
        }

        /// <summary>
        /// Starts the queue worker that a click on a task row asked for (TaskGrid.SetRunWork).
        /// </summary>
        private void StartClickedWork()
        {
            if (MyCache.isDeleteWork && !Helper.CommandDeleteSyncWorker.IsBusy)
            {
                MyCache.isDeleteWork = false;
                Helper.CommandDeleteSyncWorker.RunWorkerAsync();
            }
            if (MyCache.isDownWork && !Helper.CommandDownSyncWorker.IsBusy)
            {
                MyCache.isDownWork = false;
                Helper.CommandDownSyncWorker.RunWorkerAsync();
            }
            if (MyCache.isRunUpWork && !Helper.CommandUpSyncWorker.IsBusy)
            {
                MyCache.isRunUpWork = false;
                Helper.CommandUpSyncWorker.RunWorkerAsync();
            }
        }

        private void ShowTasks()
        {
            taskGrid.ShowTaskList(MyCache.GetTaskQueue().GetAllTaskList());
        }

        /// <summary>
        /// 服务器踢出: stop the queues and tell the user.
        /// </summary>
        void DomainCache_pelrafenDomainEvent()
        {
            if (!DomainCache.SysIsOutClose)
                return;
            BeginInvoke((Action)(() =>
            {
                syncTimer.Stop();
                MyCache.isUpStop = MyCache.isDownStop = MyCache.isDeleteStop = true;
                MessageBox.Show(this, "您已退出登录，同步已停止。", Text);
            }));
        }

        void FrmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            syncTimer.Stop();
            workTimer.Stop();
            MyCache.isUpStop = MyCache.isDownStop = MyCache.isDeleteStop = true;
            if (Helper != null)
            {
                MyCache.GetTaskQueue().Close();
                MyCache.GetPersonalRepo().Close();
                MyCache.GetEnterpriseRepo().Close();
            }
            MySetting.Save();
        }
    }
}
