/*
 * Builds a TaskGrid inside a shown form, hands it two Processing tasks with the child listed
 * before its parent folder, and reads the results through the inner RadGridView and its first
 * child DataGridView. It then clears the grid and checks that no rows remain. A blank icon file is
 * written at the path the status column loads, and the finally block removes it afterwards.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ixvatro.synclient.repository.model;
using ixvatro.synclient.winform.component.UserContrl;
using Telerik.WinControls.UI;
using Xunit;

namespace ixvatro.Tests
{
    public class TaskGridTests
    {
        // The child task comes first in the list; the grid must show it under its parent folder task,
        // with the Processing icon (taskStatus\111.png under the working directory) in the status
        // column, and GridClear must leave no rows.
        [Fact]
        public void ShowTaskListNestsTasksWithStatusIconsAndGridClearEmptiesIt()
        {
            // Checked before CreateDirectory, so the finally block deletes the folder only if this
            // test created it and leaves an existing folder alone.
            bool madeFolder = !Directory.Exists("taskStatus");
            string icon = Path.Combine("taskStatus", "111.png");
            Directory.CreateDirectory("taskStatus");
            // Any readable image will do, because the asserts only check that the status cells got
            // some image.
            using (var bitmap = new Bitmap(16, 16))
                bitmap.Save(icon);
            try
            {
                using (var form = new Form())
                {
                    var taskGrid = new TaskGrid { Dock = DockStyle.Fill };
                    form.Controls.Add(taskGrid);
                    form.Show();
                    var grid = (RadGridView)taskGrid.Controls["radTaskGrid"];
                    // Row order and the cleared count are read from this DataGridView, not from
                    // the Telerik row collection.
                    var view = (DataGridView)grid.Controls[0];
                    var icons = new List<Image>();
                    // The handler is attached before ShowTaskList so it sees every formatting pass
                    // on StatusIma. A cell whose Image stayed null would fail Assert.All below.
                    grid.CellFormatting += (s, e) => { if (e.Column.Name == "StatusIma") icons.Add(e.CellElement.Image); };

                    taskGrid.ShowTaskList(new List<TaskEntity>
                    {
                        new TaskEntity { FileName = "a.txt", FileId = 10, ParentFolderId = 2, TaskStatus = TaskStatus.Processing },
                        new TaskEntity { FileName = "个人文件", FileId = 2, ParentFolderId = 0, TaskStatus = TaskStatus.Processing },
                    });
                    // Pumps pending window messages so the formatting and layout work queued by
                    // ShowTaskList runs before the asserts read the grid.
                    Application.DoEvents();

                    // The parent (FileId 2) must come first, then a.txt, whose ParentFolderId is
                    // 2, even though the input list has them the other way round.
                    Assert.Equal(new object[] { "个人文件", "a.txt" }, view.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["FileName"].Value));
                    Assert.NotEmpty(icons);
                    Assert.All(icons, Assert.NotNull);

                    taskGrid.GridClear();
                    Assert.Equal(0, view.RowCount);
                }
            }
            finally
            {
                File.Delete(icon);
                if (madeFolder)
                    Directory.Delete("taskStatus");
            }
        }
    }
}
