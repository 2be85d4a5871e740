/*
 * Asks for an authorization code for one course material and submits it to CommonService with the
 * current user's session token. Only a MaterialAuthStatus.Passed answer sets DialogResult.OK and
 * closes the dialog. An empty code, any other answer or a failed call shows a message and leaves
 * the dialog open for another try. Cancel or Escape closes it with DialogResult.Cancel.
 */
using System;
using System.Windows.Forms;
using LearningCenter.CommonSvr;

namespace LearningCenter
{
    /// <summary>
    /// 课件授权：输入授权码并提交服务器验证
    /// </summary>
    public class BindCourseAuth : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblMaterial;
        private System.Windows.Forms.TextBox txtCode;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private string material;

        /// <summary>
        /// name is used only in the prompt; material is the value sent to the server.
        /// </summary>
        public BindCourseAuth(string material, string name, int addCount)
        {
            InitializeComponent();
            this.material = material;
            this.lblMaterial.Text = "课件 " + name + " 需要授权，请输入授权码：";
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (txtCode.Text.Trim() == string.Empty)
            {
                MessageBox.Show("请输入授权码", this.Text);
                return;
            }
            try
            {
                using (CommonService service = new CommonService())
                {
                    // The integer reply is cast to MaterialAuthStatus, so a value that no case
                    // names falls to default.
                    switch ((WinContext.MaterialAuthStatus)service.SetStuMaterialAuth(WinContext.CurrentUser.SessionToken, material, txtCode.Text.Trim()))
                    {
                        case WinContext.MaterialAuthStatus.Passed:
                            this.DialogResult = DialogResult.OK;
                            break;
                        case WinContext.MaterialAuthStatus.CodeError:
                            MessageBox.Show("授权码错误", this.Text);
                            break;
                        case WinContext.MaterialAuthStatus.Used:
                            MessageBox.Show("授权码已被使用", this.Text);
                            break;
                        case WinContext.MaterialAuthStatus.Submited:
                            MessageBox.Show("授权申请已提交，请等待审核", this.Text);
                            break;
                        default:
                            MessageBox.Show("授权失败，请与管理员联系", this.Text);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from creating or calling the service lands here. It is logged
                // before the message is shown, and the dialog stays open.
                WinContext.LogClientError(ex);
                MessageBox.Show("服务器连接失败，请与管理员联系", this.Text);
            }
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.lblMaterial = new System.Windows.Forms.Label();
            this.txtCode = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblMaterial
            // 
            this.lblMaterial.Location = new System.Drawing.Point(20, 20);
            this.lblMaterial.Name = "lblMaterial";
            this.lblMaterial.Size = new System.Drawing.Size(300, 20);
            // 
            // txtCode
            // 
            this.txtCode.Location = new System.Drawing.Point(20, 50);
            this.txtCode.Name = "txtCode";
            this.txtCode.Size = new System.Drawing.Size(300, 21);
            this.txtCode.TabIndex = 0;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(150, 90);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 25);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "确定";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(245, 90);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 25);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "取消";
            // 
            // BindCourseAuth
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(340, 130);
            this.Controls.Add(this.lblMaterial);
            this.Controls.Add(this.txtCode);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BindCourseAuth";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "课件授权";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
