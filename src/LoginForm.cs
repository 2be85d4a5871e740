/*
 * Signs a user in through CommonService, either with the typed account and password or, when
 * WinContext.WebLogin_ST is non-empty, with that ticket as soon as the form is shown. A successful
 * sign-in fills WinContext.CurrentUser, CurrentStudent and CurrentClass, sends the login info and
 * closes with DialogResult.OK. A null user counts as a failed try, and once tryCount reaches
 * WinContext.MaxLoginTryCount the form closes with Cancel.
 */
using System;
using System.Windows.Forms;
using LearningCenter.CommonSvr;

namespace LearningCenter
{
    /// <summary>
    /// 登录窗口：帐号密码登录，或用网页登录票据登录
    /// </summary>
    public class LoginForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblAccount;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox txtAccount;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        /// <summary>
        /// Counts null-user answers over the life of the form; connection errors do not add to it.
        /// </summary>
        private int tryCount = 0;

        public LoginForm()
        {
            InitializeComponent();
        }

        private void LoginForm_Shown(object sender, EventArgs e)
        {
            // 网页登录时用票据取得用户，不需要密码
            if (WinContext.WebLogin_ST != null && WinContext.WebLogin_ST != string.Empty)
            {
                Login(null, null);
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (txtAccount.Text.Trim() == string.Empty)
            {
                MessageBox.Show("请输入帐号", this.Text);
                return;
            }
            Login(txtAccount.Text.Trim(), txtPassword.Text);
        }

        private void Login(string account, string password)
        {
            try
            {
                using (CommonService service = new CommonService())
                {
                    // A null account selects the ticket path, so the password is ignored there.
                    // btnOK_Click always passes a non-empty account.
                    User user = account == null ? service.GetUserInfo(WinContext.WebLogin_ST) : service.UserLogin(account, password);
                    if (user == null)
                    {
                        tryCount++;
                        MessageBox.Show("帐号或密码错误", this.Text);
                        // Example: with a limit of 3, the third wrong answer first shows the
                        // message and then closes the form with Cancel.
                        if (tryCount >= WinContext.MaxLoginTryCount)
                        {
                            this.DialogResult = DialogResult.Cancel;
                        }
                        return;
                    }
                    WinContext.CurrentUser = user;
                    WinContext.CurrentStudent = service.GetStudentInfo(user.SessionToken);
                    WinContext.CurrentClass = service.GetClassInfo(user.SessionToken);
                }
                // Runs only after all three WinContext values are set. If it throws, the catch
                // shows the connection message and DialogResult stays unset, so the form stays
                // open.
                WinContext.SendLoginInfo();
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                WinContext.LogClientError(ex);
                MessageBox.Show("服务器连接失败，请与管理员联系", this.Text);
            }
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.lblAccount = new System.Windows.Forms.Label();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtAccount = new System.Windows.Forms.TextBox();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblAccount
            // 
            this.lblAccount.Location = new System.Drawing.Point(30, 30);
            this.lblAccount.Name = "lblAccount";
            this.lblAccount.Size = new System.Drawing.Size(60, 20);
            this.lblAccount.Text = "帐号：";
            // 
            // lblPassword
            // 
            this.lblPassword.Location = new System.Drawing.Point(30, 65);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(60, 20);
            this.lblPassword.Text = "密码：";
            // 
            // txtAccount
            // 
            this.txtAccount.Location = new System.Drawing.Point(95, 27);
            this.txtAccount.Name = "txtAccount";
            this.txtAccount.Size = new System.Drawing.Size(170, 21);
            this.txtAccount.TabIndex = 0;
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(95, 62);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(170, 21);
            this.txtPassword.TabIndex = 1;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(95, 105);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 25);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "登录";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(190, 105);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 25);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "取消";
            // 
            // LoginForm
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(300, 150);
            this.Controls.Add(this.lblAccount);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.txtAccount);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "LoginForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "新理念大学英语学习大厅";
            this.Shown += new System.EventHandler(this.LoginForm_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
