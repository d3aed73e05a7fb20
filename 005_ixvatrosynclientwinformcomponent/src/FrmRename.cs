/*
 * Modal dialog that renames a local file whose name clashes in the cloud, updating the upload
 * task's path and name on success. Enter triggers OK and Escape triggers Cancel. Any close other
 * than a successful rename marks the task Failed in OnFormClosed.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ixvatro.synclient.repository.model;

namespace ixvatro.synclient.winform
{
    /// <summary>
    /// 上传冲突时重命名本地文件：确定后以新名称上传，取消则任务失败
    /// </summary>
    public class FrmRename : Form
    {
        /// <summary>
        /// The task is changed in place, so the caller sees the new path and name, or the Failed
        /// status, after the dialog returns.
        /// </summary>
        private readonly TaskEntity _task;
        private readonly TextBox txtName = new TextBox();

        public FrmRename(TaskEntity task)
        {
            _task = task;
            Text = "重命名";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(360, 100);

            Label lblName = new Label { Text = "云端有同名文件，请输入新名称：", Location = new Point(12, 12), AutoSize = true };
            // The current name is prefilled so the user only has to edit it.
            txtName.Text = task.FileName;
            txtName.SetBounds(12, 34, 336, 23);
            Button btnOk = new Button { Text = "确定", Location = new Point(192, 66) };
            // Cancel needs no handler: its DialogResult closes the modal form.
            Button btnCancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Location = new Point(273, 66) };
            btnOk.Click += btnOk_Click;
            Controls.AddRange(new Control[] { lblName, txtName, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // The new name is joined to the file's own directory, so the file stays in the same
            // folder.
            FileInfo file = new FileInfo(_task.Path);
            try
            {
                // MoveTo updates this FileInfo, which is why FullName and Name below already give
                // the new location.
                file.MoveTo(Path.Combine(file.DirectoryName, txtName.Text));
            }
            catch (Exception ex)
            {
                // On failure, such as an existing target or invalid characters, the dialog stays
                // open for another try and the task is left unchanged.
                MessageBox.Show(ex.Message, Text);
                return;
            }
            _task.Path = file.FullName;
            _task.FileName = file.Name;
            // Setting DialogResult closes the modal dialog with OK, which OnFormClosed checks.
            DialogResult = DialogResult.OK;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Closed without renaming: the upload is skipped.
            if (DialogResult != DialogResult.OK)
            {
                // This also covers the title-bar close button, which gives Cancel.
                _task.TaskStatus = TaskStatus.Failed;
            }
            base.OnFormClosed(e);
        }
    }
}
