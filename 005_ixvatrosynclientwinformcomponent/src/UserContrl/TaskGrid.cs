/*
 * A WinForms user control that lists sync tasks in a Telerik grid, formats their cells and turns a
 * click on a task row into a work flag in MyCache. ShowTaskList copies the given tasks into a
 * BindingList, binds it, nests rows through a FileId/ParentFolderId self-reference and keeps four
 * named columns visible, while GridClear empties that same list. A two-second timer, started by
 * the constructor, refreshes the grid so cell formatting, including each status icon, runs again
 * on the current task values. ViewCellFormatting draws borders on data cells, CellFormatting loads
 * the icon path NewMethod picks, and CellClick passes the task's mode to SetRunWork.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using ixvatro.component;
using ixvatro.synclient.winform.component;
using ixvatro.synclient.repository.model;
using ixvatro.synclient.domain;

namespace ixvatro.synclient.winform.component.UserContrl
{
    /// <summary>
    /// 列表视图控件
    /// </summary>
    public partial class TaskGrid : UserControl
    {
        public TaskGrid()
        {
            InitializeComponent();
            // Init has to run after InitializeComponent, because it adds the timer to components,
            // which InitializeComponent creates; before that call components is null.
            Init();
        }

        /// <summary>
        /// 显示队列状态刷新定时器
        /// </summary>
        private System.Windows.Forms.Timer showSyncStatus = new System.Windows.Forms.Timer();

        private void Init()
        {
            // Added to components, so disposing the control stops and disposes the timer.
            components.Add(showSyncStatus);
            showSyncStatus.Tick += new EventHandler(ShowSyncStatus_Tick);
            // Interval is in milliseconds, so the grid refreshes about every 2 seconds.
            showSyncStatus.Interval = 2000;
            showSyncStatus.Start();
        }
        private void ShowSyncStatus_Tick(object sender, EventArgs e)
        {
            try
            {
                // The timer stops for the refresh and starts again at the end, even after an
                // exception, so the next two-second wait counts from the end of this refresh.
                showSyncStatus.Stop();
                if (this.radTaskGrid.Rows.Count > 0)
                {
                    // The vertical scroll position is saved before Refresh and written back after
                    // it, so the view stays at the same rows while the grid redraws.
                    int scrollValue = this.radTaskGrid.TableElement.VScrollBar.Value;
                    this.radTaskGrid.MasterTemplate.Refresh();
                    this.radTaskGrid.TableElement.VScrollBar.Value = scrollValue;
                }
            }
            catch (Exception)
            {

            }
            showSyncStatus.Start();
        }

        /// <summary>
        /// The list the grid is bound to; null until ShowTaskList runs and replaced by a new list
        /// on each call.
        /// </summary>
        private BindingList<TaskEntity> bindTaskList;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        /// <summary>
        /// 加载上传下载队列
        /// </summary>
        /// <param name="taskList">任务列表</param>
        public void ShowTaskList(List<TaskEntity> taskList)
        {
            try
            {
                LogHelper.WriterLog(LogHelper.LogType.INFO, "TaskGrid_ShowTaskList", "加载队列列表开始.....");
                // A fresh list on each call drops the previous tasks; a null taskList leaves the
                // grid bound to an empty list.
                bindTaskList = new BindingList<TaskEntity>();

                if (taskList != null)
                {
                    foreach (TaskEntity task in taskList)
                    {
                        bindTaskList.Add(task);
                    }
                }
                this.radTaskGrid.AllowAddNewRow = false;
                this.radTaskGrid.TableElement.RowHeight = 31;
                this.radTaskGrid.ReadOnly = true;
                this.radTaskGrid.MasterTemplate.AutoSizeColumnsMode = GridViewAutoSizeColumnsMode.Fill;//列宽度自动变化
                this.radTaskGrid.BeginUpdate();
                #region 数据绑定
                this.radTaskGrid.DataSource = bindTaskList;
                // The self-reference relation is added only on the first call and reused after
                // that; it shows a task as a child row of the task whose FileId equals its
                // ParentFolderId.
                if (this.radTaskGrid.Relations.Count == 0)
                {
                    this.radTaskGrid.Relations.AddSelfReference(this.radTaskGrid.MasterTemplate, "FileId", "ParentFolderId");
                }
                #endregion
                #region 设置表格列格式
                // Of the columns the binding produces, only FileName, ShowFileSize, GetSyncType
                // and StatusIma stay visible, each with a Chinese header; every other column is
                // hidden. With Fill mode the widths 401, 98, 153 and 100 (752 in all) act as
                // shares of the grid width.
                foreach (var item in radTaskGrid.Columns)
                {
                    switch (item.Name)
                    {
                        case "FileName":
                            item.HeaderText = "文件名";
                            item.Width = 401;
                            break;
                        case "ShowFileSize":
                            item.HeaderText = "大小";
                            item.TextAlignment = ContentAlignment.MiddleCenter;
                            item.Width = 98;
                            break;
                        case "GetSyncType":
                            item.HeaderText = "动作";
                            item.TextAlignment = ContentAlignment.MiddleCenter;
                            item.Width = 153;
                            break;
                        case "StatusIma":
                            item.HeaderText = "状态";
                            item.Width = 100;
                            break;
                        default:
                            item.IsVisible = false;
                            break;
                    }
                }
                #endregion
                this.radTaskGrid.EndUpdate();
                // ExpandAll opens every parent row, so child tasks show without a click.
                this.radTaskGrid.MasterTemplate.ExpandAll();
                System.Drawing.Font font = new System.Drawing.Font("微软雅黑", 12.0F, System.Drawing.GraphicsUnit.Pixel);
                this.radTaskGrid.Font = font;
                this.radTaskGrid.ForeColor = Color.FromArgb(102, 102, 102);
                LogHelper.WriterLog(LogHelper.LogType.INFO, "TaskGrid_ShowTaskList", "加载队列列表结束.....");
            }
            catch (Exception ex)
            {
                LogHelper.WriterLog(LogHelper.LogType.ERROR, "TaskGrid_ShowTaskList", "加载差异列表失败：" + ex.Message);
            }
        }

        /// <summary>
        /// 清除列表
        /// </summary>
        public void GridClear()
        {
            // With no list yet, or an empty one, nothing happens; otherwise the bound list is
            // emptied and set again as the data source.
            if (bindTaskList != null && bindTaskList.Count > 0)
            {
                bindTaskList.Clear();
                this.radTaskGrid.DataSource = bindTaskList;
            }
        }

        /// <summary>
        /// 事件：下载队列中的行发生重绘事件-用来改变神boder颜色
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radTaskGrid_ViewCellFormatting(object sender, CellFormattingEventArgs e)
        {
            try
            {
                // Only data rows get the drawn borders; header and other rows keep the theme's
                // look. The style value of DrawBorder is reset first so the values set below take
                // effect.
                if (e.Row is GridViewDataRowInfo)
                {
                    e.CellElement.ResetValue(LightVisualElement.DrawBorderProperty, ValueResetFlags.Style);
                    var cell = e.CellElement as GridDataCellElement;

                    cell.DrawFill = false;
                    cell.DrawBorder = true;
                    cell.BorderBoxStyle = BorderBoxStyle.FourBorders;
                    cell.BorderDrawMode = BorderDrawModes.LeftOverTop;
                    cell.ZIndex = 2;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriterLog(LogHelper.LogType.ERROR, "TaskGrid_radTaskGrid_ViewCellFormatting", "加载队列列表列失败：" + ex.Message);
            }
        }

        /// <summary>
        /// 事件：单元格格式化-状态列显示任务状态图标
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radTaskGrid_CellFormatting(object sender, CellFormattingEventArgs e)
        {
            try
            {
                // The status column shows the icon NewMethod picks for the task's state. A missing
                // icon file throws and the cell stays without an image.
                if (e.Column.Name == "StatusIma")
                {
                    TaskEntity task = (TaskEntity)e.Row.DataBoundItem;
                    // TaskStatus is passed in its string form, which NewMethod matches against
                    // names such as "Processing"; StatusIma is the path used when no name matches.
                    string imaPath = NewMethod(task.StatusIma, task.TaskStatus.ToString());
                    // Backslashes in the path are turned into the platform's directory separator
                    // before the file is loaded.
                    e.CellElement.Image = Image.FromFile(imaPath.Replace('\\', System.IO.Path.DirectorySeparatorChar));
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriterLog(LogHelper.LogType.ERROR, "TaskGrid_radTaskGrid_CellFormatting", "加载任务状态图标失败：" + ex.Message);
            }
        }

        /// <summary>
        /// 事件：点击任务行-设置该任务类型的执行标志
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radTaskGrid_CellClick(object sender, GridViewCellEventArgs e)
        {
            // A click on a task row raises the work flag for the task's mode (Download, Upload or
            // Delete).
            if (e.Row is GridViewDataRowInfo)
            {
                // The bound item behind a data row is the TaskEntity added in ShowTaskList.
                TaskEntity task = (TaskEntity)e.Row.DataBoundItem;
                SetRunWork(task.SyncType.ToString());
            }
        }

        /// <summary>
        /// imgPath is empty, so icon paths are relative and resolve against the process's current
        /// directory, e.g. "taskStatus\114.png" for a waiting task.
        /// </summary>
        String imgPath = string.Empty;
        /// <summary>
        /// Returns the icon path for a task state; Cancel and Failed share one icon, and any state
        /// not listed returns opPath unchanged.
        /// </summary>
        private string NewMethod(string opPath, string state)
        {
            switch (state)
            {
                case "NewTask":
                    opPath = imgPath + "taskStatus\\116.png";
                    break;
                case "Wait":
                    opPath = imgPath + "taskStatus\\114.png";
                    break;
                case "Processing":
                    opPath = imgPath + "taskStatus\\111.png";
                    break;
                case "Complete":
                    opPath = imgPath + "taskStatus\\113.png";
                    break;
                case "Pause":
                    opPath = imgPath + "taskStatus\\112.png";
                    break;
                case "Cancel":
                case "Failed":
                    opPath = imgPath + "taskStatus\\115.png";
                    break;

            }

            return opPath;

        }

        /// <summary>
        /// 设置传输任务的执行标志
        /// </summary>
        /// <param name="taskChangeType">任务类型：下载：Download，上传：Upload，删除：Delete</param>
        private void SetRunWork(string taskChangeType)
        {
            // For each mode the work flag is set only while the matching sync flag in MyCache is
            // false; an unknown mode changes nothing, and this method never clears a flag.
            switch (taskChangeType)
            {
                case "Delete":
                    if (!MyCache.isDeleteSync)
                    {
                        MyCache.isDeleteWork = true;
                    }
                    break;
                case "Download":
                    if (!MyCache.isDownSync)
                    {
                        MyCache.isDownWork = true;
                    }
                    break;
                case "Upload":
                    if (!MyCache.isUpSync)
                    {
                        MyCache.isRunUpWork = true;
                    }
                    break;
            }
        }


    }
}
