/*
 * Runs the student's main window: an embedded browser shows course units, assist resources, tests
 * and server pages, while the form times study and reports it through CommonService and the static
 * WinContext. Menu handlers point the browser at a page, flush the previous learn info and switch
 * the stat record. Navigated rebuilds that state for pages reached by other means. Timers count
 * study seconds and idle time, upload progress every 30 seconds and send a heartbeat each minute.
 * A machine test runs an external client and waits for it; a paper test loads in the browser under
 * a countdown until it is submitted.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using LearningCenter.CommonSvr;
using Microsoft.Win32;
using System.Web;

namespace LearningCenter
{
    /// <summary>
    /// Summary description for MainForm.
    /// </summary>
    public class MainForm : System.Windows.Forms.Form
    {
        System.Windows.Forms.StatusStrip SysStatus;
        System.Windows.Forms.MenuStrip SysMenu;
        System.Windows.Forms.ToolStripStatusLabel lblAccount;
        System.Windows.Forms.ToolStripStatusLabel lblClass;
        System.Windows.Forms.ToolStripStatusLabel lblLearnTime;
        System.Windows.Forms.ToolStripStatusLabel lblSpace;
        System.Windows.Forms.ToolStripStatusLabel lblWarning;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStripStatusLabel lblSpace2;
        /// <summary>
        /// Study clock. Each one-second tick runs newtTimer_Tick, which counts LearnTime and idle
        /// time. Handlers stop it while they swap the current learn-info objects.
        /// </summary>
        private System.Windows.Forms.Timer tTimer;
        /// <summary>
        /// Fires every 30 seconds to upload learn info, the stat record and client info. It is kept
        /// off during tests and when the class has no grade.
        /// </summary>
        private System.Windows.Forms.Timer tInfoUploader;
        private System.Windows.Forms.ToolStrip SysTools;
        private System.Windows.Forms.ToolStripButton btnTest;
        private System.Windows.Forms.ToolStripSeparator split0;
        /// <summary>
        /// Paper-test countdown at one tick per second. Besides timing the test, its Enabled flag
        /// is what Navigated, InitTestButton, Navigating, PreviewKeyDown and btnSubmitTest_Click
        /// read to tell that a paper test is running.
        /// </summary>
        private System.Windows.Forms.Timer tTesting;
        private System.Windows.Forms.ToolStripButton btnSubmitTest;
        /// <summary>
        /// Flashes the test button every 500 ms. ShowButtonAction starts it and stores the button
        /// in its Tag.
        /// </summary>
        private System.Windows.Forms.Timer tButtonAction;
        private WebBrowser SysBrowser;
        /// <summary>
        /// Sends the heartbeat through updateAlive once a minute.
        /// </summary>
        private System.Windows.Forms.Timer tAlive;

        /// <summary>
        /// Fills the menus, opens a study-time record when the student has a graded class, hooks
        /// the fixed menu items and sends the first heartbeat. Each submenu click lands on a
        /// handler in this form: miSwitchClass, miLearnUnit or miViewAssistResource.
        /// </summary>
        public MainForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            try
            {
                MenuHelper.LoadMenuStrip(this.SysMenu);
            }
            catch (Exception ex)
            {
                WinContext.LogClientError(ex);
                System.Windows.Forms.MessageBox.Show("服务器连接失败，请与管理员联系", this.Text);
                // Application.Exit does not leave the constructor, so the steps below still run
                // after this failure.
                System.Windows.Forms.Application.Exit();
            }

            try
            {
                MenuHelper.LoadSwitchMenu(new EventHandler(miSwitchClass));
                MenuHelper.LoadCourseMenu(new EventHandler(miLearnUnit));
                MenuHelper.LoadAssistResourceMenu(new EventHandler(miViewAssistResource));
                // Without a class or a grade name there is nothing to time. The assist entries
                // after the separator are removed, and the study clock, the uploader and the
                // heartbeat timer are stopped. Activated later keeps the uploader off under the
                // same condition.
                if (WinContext.CurrentClass == null || WinContext.CurrentClass.GradeName == null)
                {
                    MenuHelper.RemoveMenuAfterSeparator(MenuHelper.MENU_ASSIST);
                    tAlive.Enabled = false;
                    tTimer.Enabled = false;
                    tInfoUploader.Enabled = false;
                }
                else
                {
                    using (CommonService commonSvr = new CommonService())
                    {
                        // A CurrentStudyTimeInfoID of -1 means no stat record is open. Only then
                        // is one added for the current stat type with empty material and unit
                        // names, and the server's ID is kept in WinContext.
                        if (WinContext.CurrentStudyTimeInfoID == -1)
                        {

                            WinContext.CurrentStudyTimeInfoID = commonSvr.AddStudentStutyTimeInfo(
                                        WinContext.CurrentUser.SessionToken,
                                        WinContext.CurrentClass.ClassNo,
                                        (int)WinContext.CurrentStatType,
                                        string.Empty,
                                        string.Empty
                                    );
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WinContext.LogClientError(ex);
                // A message containing the server's user-not-found text is taken to mean the
                // account signed in on another machine. FormCloseWithoutCheck makes FormClosing,
                // Deactivate and Activated skip their bookkeeping before the application exits.
                // SetMaterialAuth, miSwitchClass, FormClosing and tInfoUploader_Tick handle the
                // same message the same way.
                if (ex.Message.IndexOf("用户不存在") > 0)
                {
                    WinContext.FormCloseWithoutCheck = true;
                    System.Windows.Forms.MessageBox.Show("您的帐号在其他机器上登录");
                    WinContext.AllowClose = WinContext.AllowCloseType.Exit;
                    System.Windows.Forms.Application.Exit();
                }
                else
                {
                    // Any other failure is only shown, and the form still opens. It opens without
                    // a stat record if adding one was the step that failed.
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            }

            MenuHelper.AttachEvent(MenuHelper.MENU_PREV, new EventHandler(this.miPrev_Click));
            MenuHelper.AttachEvent(MenuHelper.MENU_NEXT, new EventHandler(this.miNext_Click));
            MenuHelper.AttachEvent(MenuHelper.MENU_REFRESH, new EventHandler(this.miRefresh_Click));
            MenuHelper.AttachEvent(MenuHelper.MENU_EXIT, new EventHandler(this.miExit_Click));
            MenuHelper.AttachEvent(MenuHelper.MENU_ABOUT, new EventHandler(this.miAbout_Click));
            // miNavigation expects the clicked item's Tag to hold a relative server URL, or a
            // toolbar button whose Tag is such a menu item.
            MenuHelper.AttachEvent(Guid.Empty, new EventHandler(this.miNavigation));
            // Toolbar buttons and menu items point at each other through Tag. miNavigation follows
            // a button's Tag to its menu item, and Navigated follows the Prev and Next items' Tag
            // to their buttons.
            MenuHelper.LoadToolBar(this.SysTools, this.SysMenu);
            
            // The first heartbeat goes out now instead of after tAlive's first 60-second interval.
            updateAlive();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns the five timers created in InitializeComponent, so disposing it also
            // releases them.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Gathers a page script error into seven slots: URL, line and description joined by "|||",
        /// then school name, client version, account, local time, and the Windows product name and
        /// Internet Explorer version read from the registry. The upload runs on a new thread so the
        /// UI does not wait for the web service.
        /// </summary>
        private void scriptWindow_Error(object sender, HtmlElementErrorEventArgs e)
        {
            string[] data = new string[] { 
                e.Url.ToString() + "|||" + e.LineNumber.ToString() + "|||" + e.Description,
                WinContext.SchoolName,
                WinContext.NpelsVersion,
                WinContext.CurrentUser.Account,
                DateTime.Now.ToString(),
                null,
                null
            };
            using (RegistryKey k1 = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows NT\CurrentVersion"))
            using (RegistryKey k2 = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Internet Explorer"))
            {
                data[5] = k1.GetValue("ProductName").ToString();
                data[6] = k2.GetValue("Version").ToString();
            }

            Thread t = new Thread(new ParameterizedThreadStart(sendError));
            t.Start(data);
        }

        /// <summary>
        /// Runs on the worker thread started by scriptWindow_Error. The arguments are not passed in
        /// array order: slot 3 (account) goes before slot 2 (client version).
        /// </summary>
        private void sendError(object data)
        {
            string[] errorInfo = data as string[];
            // Every exception is swallowed, because an uncaught exception on this worker thread
            // would end the whole process.
            try
            {
                using (CommonService commonSvr = new CommonService())
                {
                    commonSvr.UploadErrorInfo(
                        errorInfo[0],
                        errorInfo[1],
                        errorInfo[3],
                        errorInfo[2],
                        errorInfo[4],
                        errorInfo[5],
                        errorInfo[6]);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns true when the material needs no authorization or the student completes it in
        /// BindCourseAuth. It returns false on cancel or on any service error. name enters as the
        /// material ID and addCount as int.MinValue, and CheckStuMaterialAuth may overwrite both by
        /// ref before they reach the dialog. A true result from that check means the dialog must be
        /// shown.
        /// </summary>
        private bool SetMaterialAuth(string material)
        {
            using (CommonService commonSvr = new CommonService())
            {
                try
                {
                    string name = material;
                    int addCount = int.MinValue;
                    bool isAuth = commonSvr.CheckStuMaterialAuth(WinContext.CurrentUser.SessionToken, material, ref name, ref addCount);
                    if (isAuth)
                    {
                        BindCourseAuth cdf = new BindCourseAuth(material, name, addCount);
                        DialogResult res = cdf.ShowDialog();
                        if (res == DialogResult.Cancel)
                        {
                            // The warning uses the name returned by the service. miLearnUnit,
                            // miViewAssistResource and miNavigation hide it again.
                            lblWarning.Text = "课件 " + name + " 未授权！";
                            lblWarning.Visible = true; 
                            return false;
                        }
                        lblWarning.Visible = false;
                    }
                    return true; //未设置权限，或者用户完成授权操作，返回允许使用
                }
                catch (Exception ex)
                {
                    WinContext.LogClientError(ex);
                    if (ex.Message.IndexOf("用户不存在") > 0)
                    {
                        WinContext.FormCloseWithoutCheck = true;
                        System.Windows.Forms.MessageBox.Show("您的帐号在其他机器上登录");
                        WinContext.AllowClose = WinContext.AllowCloseType.Exit;
                        System.Windows.Forms.Application.Exit();
                    }
                    // Errors count as not authorized, though miLearnUnit still opens units 1 and
                    // 2.
                    return false;
                }
            }
        }

        /// <summary>
        /// Handles a course unit menu item whose Tag is its UnitSetup. It checks authorization,
        /// picks the page and points the browser at it. It then swaps the learn state: clock off,
        /// old info flushed, stat record switched, new info loaded with its stored time, clock on.
        /// </summary>
        private void miLearnUnit(object sender, EventArgs e)
        {
            ToolStripMenuItem mnu = sender as ToolStripMenuItem;
            if (mnu == null) return;
            WinContext.LogClientMessage("点击菜单: " + mnu.Text + "[" + mnu.Name + "]");
            UnitSetup unitSetup = mnu.Tag as UnitSetup;
            string material = unitSetup.CourseName;
            string unitName = unitSetup.Name;
            // The unit number is the text after the first underscore, so "Unit_3" gives 3. A name
            // without an underscore converts whole, since IndexOf returns -1 and Substring(0)
            // keeps it all. Non-numeric text throws.
            int unitNum = Convert.ToInt32(unitName.Substring(unitName.IndexOf('_') + 1));
            //获取课件授权信息，验证用户是否完成授权
            if (!SetMaterialAuth(material)&&unitNum>2)
            {
                lblWarning.Visible = false;
                return; //取消授权，返回
            }

            Uri url;
            // Placement tests open the unit's Test/Index.htm; they are matched case-insensitively
            // anywhere in the trimmed material name. Other units open Course/Main.htm, and a
            // negative LearnTime marks the unit as misconfigured.
            if (material.Trim().ToLower().IndexOf("placement_test") != -1)
            {
                url = new Uri(WinContext.CourseRoot, material + "/" + unitName + "/Test/Index.htm");
            }
            else if (unitSetup.LearnTime >= 0)
            {
                url = new Uri(WinContext.CourseRoot, material + "/" + unitName + "/Course/Main.htm");
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("本单元设置有问题，请联系管理员", this.Text);
                return;
            }

            SysBrowser.Url = url;
            // The timer is stopped before updateAndEndInfo clears CurrentLearnInfo, because a tick
            // in material study reads that object.
            tTimer.Enabled = false;

            updateAndEndInfo();

            // ChangeStatTimeInfo moves the stat record to MaterialStudy for this unit.
            // long.MinValue means it failed, and the clock then stays stopped.
            long studentStudyTimeInfoId = WinContext.ChangeStatTimeInfo(WinContext.StatType.MaterialStudy, material, unitName);
            if (studentStudyTimeInfoId == long.MinValue) return;

            WinContext.CurrentLearnInfo = LearnInfo.GetLearnInfo(WinContext.CurrentClass.ClassNo, material, unitName);
            // A positive stored CostTime resumes the counter; for example, 125 seconds shows as
            // 02:05.
            if (WinContext.CurrentLearnInfo.CostTime > 0)
            {
                LearnTime = WinContext.CurrentLearnInfo.CostTime;
            }
            // StartTime comes from the server clock, not the local one.
            WinContext.CurrentLearnInfo.StartTime = WinContext.GetServerCurrentTime();
            WinContext.PrevTime = DateTime.Now.AddSeconds(-1);
            SetLearnTimeText();
            tTimer.Enabled = true;
        }

        /// <summary>
        /// Handles an assist resource item whose Tag is a string array of material and animation
        /// folder. Unlike units, it has no authorization check, and the stat record is switched to
        /// AssistStudy with empty names. LearnTime is taken from the stored CostTime later, in
        /// DocumentCompleted.
        /// </summary>
        private void miViewAssistResource(object sender, EventArgs e)
        {
            ToolStripMenuItem mnu = sender as ToolStripMenuItem;
            if (mnu == null) return;
            lblWarning.Visible = false;
            WinContext.LogClientMessage("点击菜单: " + mnu.Text + "[" + mnu.Name + "]");
            string[] tag = mnu.Tag as string[];
            string material = tag[0];
            string animation = tag[1];

            Uri url = new Uri(WinContext.AssistResourceRoot, material + "/" + animation + "/Course/Main.htm");
            SysBrowser.Url = url;
            tTimer.Enabled = false;

            updateAndEndInfo();

            long studentStudyTimeInfoId = WinContext.ChangeStatTimeInfo(WinContext.StatType.AssistStudy, string.Empty, string.Empty);
            if (studentStudyTimeInfoId == long.MinValue) return;

            WinContext.CurrentAssistLearnInfo = AssistLearnInfo.GetAssistLearnInfo(WinContext.CurrentClass.ClassNo, material, animation);
            WinContext.CurrentAssistLearnInfo.StartTime = WinContext.GetServerCurrentTime();
            WinContext.PrevTime = DateTime.Now.AddSeconds(-1);
            SetLearnTimeText();
            tTimer.Enabled = true;
        }

        private void miSwitchClass(object sender, EventArgs e)
        {
            ToolStripMenuItem mnu = sender as ToolStripMenuItem;
            if (mnu == null) return;
            WinContext.LogClientMessage("点击菜单: " + mnu.Text + "[" + mnu.Name + "]");

            // Current learning data is flushed before switching, while it still belongs to the old
            // class. The timer is stopped first, as in miLearnUnit, because a tick reads the
            // objects that updateAndEndInfo clears, and it stays off if the switch fails.
            tTimer.Enabled = false;
            updateAndEndInfo();
            // The menu item's Name carries the class identifier passed to SwitchCourse.
            string className = mnu.Name;
            try
            {
                using (CommonService commonSvr = new CommonService())
                {
                    commonSvr.SwitchCourse(WinContext.CurrentUser.SessionToken, className);
                    // Student and class are read again after the switch so WinContext describes
                    // the new class.
                    WinContext.CurrentStudent = commonSvr.GetStudentInfo(WinContext.CurrentUser.SessionToken);
                    WinContext.CurrentClass = commonSvr.GetClassInfo(WinContext.CurrentUser.SessionToken);
                }
                // The old heartbeat key is deleted before aliveid is rebuilt, because deleteAlive
                // needs the old key. For example, class C01 and student S9 give C01#S9.
                deleteAlive();
                aliveid = WinContext.CurrentClass.ClassNo + "#" + WinContext.CurrentStudent.StudentNo;
                updateAlive();
            }
            catch (Exception ex)
            {
                WinContext.LogClientError(ex);
                if (ex.Message.IndexOf("用户不存在") > 0)
                {
                    WinContext.FormCloseWithoutCheck = true;
                    System.Windows.Forms.MessageBox.Show("您的帐号在其他机器上登录");
                    WinContext.AllowClose = WinContext.AllowCloseType.Exit;
                    System.Windows.Forms.Application.Exit();
                }
                // On failure the clock stays off and the form stays open.
                return;
            }

            long studentStudyTimeInfoId = WinContext.ChangeStatTimeInfo(WinContext.StatType.LearningCenter, string.Empty, string.Empty);
            // If the stat change fails, DialogResult is left unset and the form stays open.
            if (studentStudyTimeInfoId == long.MinValue) return;

            // Retry closes the form without logging out. The open stat record was switched to the
            // learning center first.
            this.DialogResult = DialogResult.Retry;
        }

        /// <summary>
        /// Opens the server's client login page with the session token as st and fills the status
        /// labels. It records the session start from the server clock, falling back to the local
        /// clock on any error.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            SysBrowser.Url = new Uri(WinContext.ServerRoot, "clientlogin.aspx?st=" + WinContext.CurrentUser.SessionToken);
            lblAccount.Text = "当前帐户: " + WinContext.CurrentUser.Name;
            if (WinContext.CurrentClass != null)
            {
                lblClass.Text = "当前班级: " + WinContext.CurrentClass.GradeName + " " + WinContext.CurrentClass.ClassName;
            }
            try
            {
                using (CommonService commonSvr = new CommonService())
                {
                    WinContext.LastStart = Convert.ToDateTime(commonSvr.GetServerCurrentTime());
                }
            }
            catch
            {
                WinContext.LastStart = DateTime.Now;
            }
        }

        /// <summary>
        /// Handles menu items and toolbar buttons for server pages. A button's Tag is its menu
        /// item, whose Tag holds the URL relative to ServerRoot.
        /// </summary>
        private void miNavigation(object sender, EventArgs e)
        {
            ToolStripMenuItem mnu = sender as ToolStripMenuItem;
            if (sender is ToolStripButton) mnu = (sender as ToolStripButton).Tag as ToolStripMenuItem;
            if (mnu == null || mnu.Tag == null) return;
            WinContext.LogClientMessage("点击菜单: " + mnu.Text + "[" + mnu.Name + "]");
            string url = mnu.Tag.ToString();
            // Tags shorter than 2 characters or containing # are not pages and are ignored.
            if (url.Length < 2 || url.IndexOf("#") >= 0) return;
            if (url.EndsWith(".aspx", StringComparison.CurrentCultureIgnoreCase))
            {
                // An .aspx URL gets a random query value, for example news.aspx?nocache=0.7231, so
                // each visit asks the server again instead of reusing a cached page. A URL that
                // already carries a query does not end in .aspx and is left as it is.
                url += "?nocache=" + new Random().NextDouble();
            }
            lblWarning.Visible = false;
            SysBrowser.Url = new Uri(WinContext.ServerRoot, url);

            // Leaving a unit or resource for a server page closes the current record and starts a
            // learning center record.
            if (WinContext.CurrentStatType != WinContext.StatType.LearningCenter)
            {
                WinContext.UpdateStatTimeInfo();
                updateAndEndInfo();
                WinContext.ChangeStatTimeInfo(WinContext.StatType.LearningCenter, string.Empty, string.Empty);
                // With the current objects cleared, the label falls back to 00:00 / 00:00. The
                // clock keeps running, but in the LearningCenter type a tick only checks for idle
                // time.
                SetLearnTimeText();
            }
        }

        /// <summary>
        /// Set by miPrev_Click. Navigated clears it on course, test-sheet and assist pages; on any
        /// other page it uses the flag to hide the warning and refresh the time label.
        /// </summary>
        private bool IsGoBack = false;
        /// <summary>
        /// Re-attaches the script error handler to each new document's window and updates Back and
        /// Forward. For course or test-sheet pages, it makes CurrentLearnInfo, the stat record and
        /// CurrentUnitSetup match the unit in the URL. This covers pages reached by Back, Forward
        /// or links rather than through the unit menu.
        /// </summary>
        private void SysBrowser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            if (SysBrowser.Document != null)
            {
                SysBrowser.Document.Window.Error += new HtmlElementErrorEventHandler(scriptWindow_Error);
            }
            // Navigations to javascript:false leave the buttons and learn state as they are.
            if (e.Url.ToString().Trim().ToLower().IndexOf("javascript:false") != -1)
            {
                return;
            }
            ToolStripMenuItem menuPrev = MenuHelper.GetMenuItem(MenuHelper.MENU_PREV);
            // During a paper test the Back and Forward items are left as DisableMenu set them.
            if (menuPrev != null && !tTesting.Enabled)
            {
                menuPrev.Enabled = SysBrowser.CanGoBack;
                ToolStripButton btnPrev = menuPrev.Tag as ToolStripButton;
                if (btnPrev != null)
                {
                    btnPrev.Enabled = SysBrowser.CanGoBack;
                }
            }

            ToolStripMenuItem menuNext = MenuHelper.GetMenuItem(MenuHelper.MENU_NEXT);
            if (menuNext != null && !tTesting.Enabled)
            {
                menuNext.Enabled = SysBrowser.CanGoForward;
                ToolStripButton btnNext = menuNext.Tag as ToolStripButton;
                if (btnNext != null)
                {
                    btnNext.Enabled = SysBrowser.CanGoForward;
                }
            }

            Uri u = e.Url;
            string url = u.AbsoluteUri.ToLower();
            if (url == "about:blank") return;
            // The roots are matched as lower-case substrings of the lower-case URL.
            if (url.IndexOf(WinContext.CourseRoot.AbsoluteUri.ToLower()) != -1 || url.IndexOf(WinContext.TestSheetRoot.AbsoluteUri.ToLower()) != -1)
            {
                IsGoBack = false;
                string path = null;
                // The path after the root is cut from the original-case URL so names keep their
                // case. For example, Mat/Unit_1/Course/Main.htm splits into material Mat (index
                // 0), unit Unit_1 (index 1) and file Main.htm (index 3), each URL-decoded.
                if (url.IndexOf(WinContext.CourseRoot.AbsoluteUri.ToLower()) == 0) path = u.AbsoluteUri.Substring(WinContext.CourseRoot.AbsoluteUri.Length);
                else if (url.IndexOf(WinContext.TestSheetRoot.AbsoluteUri.ToLower()) == 0) path = u.AbsoluteUri.Substring(WinContext.TestSheetRoot.AbsoluteUri.Length);

                string[] paths = path.Split('/');
                string fileName = HttpUtility.UrlDecode(paths[3]);
                string material = HttpUtility.UrlDecode(paths[0]);
                string unit = HttpUtility.UrlDecode(paths[1]);
                string classNo = WinContext.CurrentClass.ClassNo;

                // Pages other than Main.htm or Index.htm are inner pages of an open unit and leave
                // the learn state alone. They only call InitTestButton while AllowClose is False,
                // the state DisableMenu sets.
                if (!fileName.ToLower().Equals("main.htm") && !fileName.ToLower().Equals("index.htm"))
                {
                    if (WinContext.AllowClose == WinContext.AllowCloseType.False)
                    {
                        this.InitTestButton();
                    }
                    return;
                }
                // A null CurrentLearnInfo means the unit was entered without miLearnUnit, for
                // example by Back after miNavigation cleared it. The learn info and the
                // MaterialStudy stat record are then built here from the URL, with the clock
                // stopped.
                if (WinContext.CurrentLearnInfo == null)
                {
                    tTimer.Enabled = false;
                    WinContext.CurrentLearnInfo = LearnInfo.GetLearnInfo(classNo, material, unit);
                    if (WinContext.CurrentLearnInfo.CostTime > 0)
                    {
                        LearnTime = WinContext.CurrentLearnInfo.CostTime;
                    }
                    WinContext.CurrentLearnInfo.StartTime = WinContext.GetServerCurrentTime();

                    WinContext.ChangeStatTimeInfo(WinContext.StatType.MaterialStudy, material, unit);
                    tTimer.Enabled = true;
                }
                // CurrentUnitSetup is looked up on every unit page because InitTestButton,
                // SetLearnTimeText and the tick all read it.
                WinContext.CurrentUnitSetup = UnitSetup.GetUnitSetup(classNo, material, unit);

                this.InitTestButton();
            }
            else
            {
                // Outside course and test-sheet pages the test controls are hidden.
                btnTest.Visible = false;
                btnSubmitTest.Visible = false;
                split0.Visible = false;
                if (url.IndexOf(WinContext.AssistResourceRoot.AbsoluteUri.ToLower()) != -1)
                {
                    IsGoBack = false;
                    return;
                }
                if (IsGoBack)
                {
                    lblWarning.Visible = false;
                    this.SetLearnTimeText();
                }
            }
        }

        private void InitTestButton()
        {
            // While a paper test runs, the test and submit buttons are left as DisableMenu set
            // them.
            if (tTesting.Enabled) return;
            bool show = true;
            // GetTestControl Manpower leaves the decision to CanTestStart. Timer depends on
            // OpenTest: "false" requires every related unit's CostTime to reach its LearnTime ×
            // 60, "close" hides the button, and any other value shows it. Every other state hides
            // it.
            WinContext.TestControlType state = WinContext.GetTestControl(WinContext.CurrentUnitSetup.ClassNo, WinContext.CurrentUnitSetup.CourseName, WinContext.CurrentUnitSetup.Name);
            if (state == WinContext.TestControlType.Manpower)
            {
                if (!WinContext.CanTestStart(WinContext.CurrentUnitSetup.ClassNo, WinContext.CurrentUnitSetup.CourseName, WinContext.CurrentUnitSetup.Name))
                {
                    show = false;
                }
            }
            else if (state == WinContext.TestControlType.Timer)
            {
                if (WinContext.OpenTest == "false")
                {
                    //判断系统是否允许考试(允许考试，学习时长是否已完成)
                    if (show && WinContext.CurrentUnitSetup != null && WinContext.CurrentUnitSetup.RelatedUnits != null)
                    {
                        UnitSetup[] RelatedUnits = WinContext.CurrentUnitSetup.RelatedUnits;
                        foreach (UnitSetup closeUnit in RelatedUnits)
                        {
                            LearnInfo tmpInfo = LearnInfo.GetLearnInfo(WinContext.CurrentLearnInfo.ClassNo, WinContext.CurrentLearnInfo.MaterialName, closeUnit.Name);
                            // For example, a related unit with LearnTime 20 needs 1200 seconds. A
                            // stored CostTime of 1150 hides the button and stops the loop.
                            if (tmpInfo.CostTime < closeUnit.LearnTime * 60)
                            {
                                show = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        show = false;
                    }
                }
                else if (WinContext.OpenTest == "close")
                {
                    //设置为不能考试
                    show = false;
                }
            }
            else
            {
                show = false;
            }

            // Whatever the control state, the button also needs RelatedUnits whose last entry has
            // a PassScore of 0 or more. That last entry is the unit the test belongs to.
            if (WinContext.CurrentUnitSetup == null || WinContext.CurrentUnitSetup.RelatedUnits == null ||
                WinContext.CurrentUnitSetup.RelatedUnits[WinContext.CurrentUnitSetup.RelatedUnits.Length - 1].PassScore < 0)
            {
                show = false;
            }

            if (show)
            {
                // A test already done for this unit keeps the button hidden.
                show = !WinContext.IsCurrentUnitTestDone;
            }

            if (show)
            {
                ShowButtonAction(btnTest);
            }
            else
            {
                btnTest.Visible = false;
                btnSubmitTest.Visible = false;
            }
            split0.Visible = show;
        }

        /// <summary>
        /// The parameter is the btnTest field passed by InitTestButton. The flash restarts only
        /// when CurrentUnitSetup does not equal the object stored in the button's Tag, which then
        /// takes its place.
        /// </summary>
        private void ShowButtonAction(ToolStripButton btnTest)
        {
            btnTest.Visible = true;
            tButtonAction.Tag = btnTest;
            if (WinContext.CurrentUnitSetup != null && !WinContext.CurrentUnitSetup.Equals(btnTest.Tag))
            {
                flashCnt = 1;
                btnTest.Tag = WinContext.CurrentUnitSetup;
                tButtonAction.Enabled = true;
            }
        }

        private void tButtonAction_Tick(object sender, EventArgs e)
        {
            // Each tick alternates between a random dark colour (each channel below 128, so white
            // text stays readable) and the default colour. flashCnt starts at 1 and counts
            // restores, so the flashing stops after 10 restores: 20 ticks, about 10 seconds at 500
            // ms.
            if (btnTest.BackColor != SystemColors.Control)
            {
                btnTest.BackColor = SystemColors.Control;
                btnTest.ForeColor = SystemColors.ControlText;
                flashCnt++;
                if (flashCnt > 10)
                {
                    tButtonAction.Enabled = false;
                }
            }
            else
            {
                Random rdm = new Random();
                btnTest.BackColor = Color.FromArgb(rdm.Next(128), rdm.Next(128), rdm.Next(128));
                btnTest.ForeColor = Color.White;
            }
        }

        /// <summary>
        /// Once a page finishes loading, the time label is brought in line with the stored time of
        /// the current unit or resource.
        /// </summary>
        private void SysBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            if (WinContext.CurrentStatType == WinContext.StatType.MaterialStudy)
            {
                // Only the unit's Main.htm gets its saved state back. The page's Load script
                // receives the stored Comment, plus LocalResource when that names an existing
                // folder.
                if (WinContext.CurrentLearnInfo == null || !e.Url.AbsoluteUri.ToLower().EndsWith("main.htm")) return;
                LearnTime = WinContext.CurrentLearnInfo.CostTime;
                if (WinContext.LocalResource != null && WinContext.LocalResource != string.Empty && Directory.Exists(WinContext.LocalResource))
                {
                    SysBrowser.Document.InvokeScript("Load", new object[] { WinContext.CurrentLearnInfo.Comment, WinContext.LocalResource });
                }
                else
                {
                    SysBrowser.Document.InvokeScript("Load", new object[] { WinContext.CurrentLearnInfo.Comment });
                }
            }
            else if (WinContext.CurrentStatType == WinContext.StatType.AssistStudy)
            {
                LearnTime = WinContext.CurrentAssistLearnInfo.CostTime;
            }
            else if (WinContext.CurrentStatType == WinContext.StatType.Test)
            {
                // The Test stat type is not timed by the tick handler, so the display shows zero.
                LearnTime = 0;
            }
            SetLearnTimeText();
        }

        /// <summary>
        /// Shows elapsed minutes and seconds against the unit's target minutes. LearnTime 125 with
        /// a target of 30 gives 02:05 / 30:00, and 6000 seconds prints as 100:00. Assist resources
        /// have no target and show / 00:00.
        /// </summary>
        private void SetLearnTimeText()
        {
            if (WinContext.CurrentUnitSetup != null && WinContext.CurrentUnitSetup.LearnTime > 0)
            {
                this.lblLearnTime.Text = string.Format("时间: {0:00}:{1:00} / {2:00}:00",
                    LearnTime / 60, LearnTime % 60, WinContext.CurrentUnitSetup.LearnTime);
            }
            else if (WinContext.CurrentAssistLearnInfo != null)
            {
                lblLearnTime.Text = string.Format("时间：{0:00}:{1:00} / 00:00", LearnTime / 60, LearnTime % 60);
            }
            else
            {
                this.lblLearnTime.Text = "时间: 00:00 / 00:00";
            }
        }

        private void miPrev_Click(object sender, EventArgs e)
        {
            // IsGoBack is set before GoBack so Navigated can see it.
            IsGoBack = true;
            SysBrowser.GoBack();
            WinContext.LogClientMessage("点击菜单: 后退");
        }

        private void miNext_Click(object sender, EventArgs e)
        {
            SysBrowser.GoForward();
            WinContext.LogClientMessage("点击菜单: 前进");
        }

        private void miRefresh_Click(object sender, EventArgs e)
        {
            SysBrowser.Refresh();
            WinContext.LogClientMessage("点击菜单: 刷新");
        }

        private void miAbout_Click(object sender, EventArgs e)
        {
            AboutForm about = new AboutForm();
            WinContext.LogClientMessage("点击菜单: 关于");
            about.ShowDialog();
        }

        /// <summary>
        /// AllowClose False cancels the close, True asks for confirmation, and Exit closes without
        /// asking. A DialogResult of Retry, set after a class switch or a submitted test, skips the
        /// teardown and logout so the session continues. FormCloseWithoutCheck skips everything.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!WinContext.FormCloseWithoutCheck)
            {
                e.Cancel = (WinContext.AllowClose == WinContext.AllowCloseType.False);
                if (!e.Cancel && this.DialogResult != DialogResult.Retry)
                {
                    if (WinContext.AllowClose == WinContext.AllowCloseType.True &&
                        System.Windows.Forms.MessageBox.Show("确认退出系统？", this.Text, MessageBoxButtons.YesNo) == DialogResult.No)
                    {
                        e.Cancel = true;
                        return;
                    }
                    // Timers stop first so no tick or upload runs during the final bookkeeping.
                    // The order is learn info, stat record, client info, heartbeat, then logout.
                    tAlive.Enabled = false;
                    tTimer.Enabled = false;
                    tInfoUploader.Enabled = false;
                    WinContext.LogClientMessage("系统退出");
                    try
                    {
                        updateAndEndInfo();
                        WinContext.UpdateStatTimeInfo();
                        WinContext.UploadClientInfo();
                        deleteAlive();
                    }
                    catch (Exception ex)
                    {
                        WinContext.LogClientError(ex);
                        if (ex.Message.IndexOf("用户不存在") > 0)
                        {
                            WinContext.FormCloseWithoutCheck = true;
                            System.Windows.Forms.MessageBox.Show("您的帐号在其他机器上登录");
                            WinContext.AllowClose = WinContext.AllowCloseType.Exit;
                            System.Windows.Forms.Application.Exit();
                        }
                        // A failed teardown returns before UserLogout, but the close is not
                        // cancelled, so the form still closes.
                        return;
                    }
                    WinContext.UserLogout();
                }

                // Only the AllowClose False case reaches here with Cancel set, because a refused
                // confirmation returns above.
                if (e.Cancel)
                {
                    System.Windows.Forms.MessageBox.Show("现在无法退出系统", this.Text);
                }
            }
        }

        private void miExit_Click(object sender, EventArgs e)
        {
            WinContext.LogClientMessage("点击菜单: 关闭");
            // Application.Exit raises FormClosing, so the same close rules apply to this menu
            // item.
            Application.Exit();
        }

        /// <summary>
        /// Seconds the cursor has not moved, compared with WinContext.AFKTime.
        /// </summary>
        int PointTime = 0;
        /// <summary>
        /// Cursor position seen on the last tick.
        /// </summary>
        Point CurrentPoint;
        /// <summary>
        /// Seconds shown and stored as CostTime for the open unit or assist resource.
        /// </summary>
        int LearnTime = 0;
        /// <summary>
        /// Seconds elapsed in the paper test, displayed by tTesting_Tick and sent with the answers.
        /// </summary>
        int TestTime = 0;
        /// <summary>
        /// Ticks since the test button was last re-checked during unit study.
        /// </summary>
        int CheckTestTime = 0;
        private void tTimer_Tick(object sender, EventArgs e)
        {
            newtTimer_Tick();
        }

        /// <summary>
        /// One second of the study clock. It counts time for the current stat type, keeps the
        /// page's state in CurrentLearnInfo.Comment, and pauses the session after too long without
        /// input.
        /// </summary>
        private void newtTimer_Tick()
        {
            // A minimized window counts neither study time nor idle time.
            if (this.WindowState == FormWindowState.Minimized) return;
            if (WinContext.CurrentStatType == WinContext.StatType.Test) return;
            if (WinContext.CurrentStatType == WinContext.StatType.MaterialStudy)
            {
                LearnTime++;
                CheckTestTime++;
                WinContext.CurrentLearnInfo.CostTime = LearnTime;
                SetLearnTimeText();

                // The check runs every 61 ticks, since the counter must pass 60 after its
                // increment. It can reveal the button once the unit's target time is reached,
                // without a new navigation.
                if (CheckTestTime > 60)
                {
                    CheckTestTime = 0;
                    if (WinContext.OpenTest == "false" && (!btnTest.Visible) && WinContext.CurrentLearnInfo.CostTime >= WinContext.CurrentUnitSetup.LearnTime * 60)
                    {
                        this.InitTestButton();
                    }
                }

                // Each second the page's Save script returns its state, which is kept as Comment.
                // A result starting with EXCEPTION: leaves the last good Comment in place and
                // hands it back to the page through Load. A null result changes nothing.
                object tmp = SysBrowser.Document.InvokeScript("Save");
                if (tmp != null)
                {
                    string script = tmp.ToString();
                    if (script.StartsWith("EXCEPTION:"))
                    {
                        if (WinContext.LocalResource != null && WinContext.LocalResource != string.Empty && Directory.Exists(WinContext.LocalResource))
                        {
                            SysBrowser.Document.InvokeScript("Load", new object[] { WinContext.CurrentLearnInfo.Comment, WinContext.LocalResource });
                        }
                        else
                        {
                            SysBrowser.Document.InvokeScript("Load", new object[] { WinContext.CurrentLearnInfo.Comment });
                        }
                    }
                    else
                    {
                        WinContext.CurrentLearnInfo.Comment = tmp.ToString();
                    }
                }
            }
            else if (WinContext.CurrentStatType == WinContext.StatType.AssistStudy)
            {
                LearnTime++;

                WinContext.CurrentAssistLearnInfo.CostTime = LearnTime;
                SetLearnTimeText();
            }

            // PointTime counts one-second ticks without cursor movement. Keystrokes in the browser
            // also reset it (see SysBrowser_PreviewKeyDown). Ticks are skipped while minimized or
            // in the Test stat type, so no idle time builds up then.
            if (CurrentPoint != Cursor.Position)
            {
                CurrentPoint = Cursor.Position;
                PointTime = 0;
            }
            else
            {
                PointTime++;
            }
            // With AFKTime 300, the pause comes on the 301st still tick.
            if (PointTime > WinContext.AFKTime)
            {
                // Both timers stop before the dialog, whose message loop would otherwise keep
                // delivering ticks.
                tTimer.Enabled = false;
                tAlive.Enabled = false;
                //stop timer


                WinContext.UpdateLearnInfo(false);
                WinContext.UpdateAssistLearnInfo(false);
                long studentStudyTimeInfoId = WinContext.UpdateStatTimeInfo();
                if (studentStudyTimeInfoId == long.MinValue) return;
                //结束当前学习信息(学习单元或助学资源)

                System.Windows.Forms.MessageBox.Show("您目前处于暂离状态，点击确定继续学习", this.Text);
                // After the dialog a fresh stat record is opened for the same type, with the learn
                // info's StartTime reset from the server. The learning center type gets a record
                // only when the class has a grade.
                PointTime = 0;
                WinContext.PrevTime = DateTime.Now;
                tTimer.Enabled = true;
                tAlive.Enabled = true;
                //start timer

                if (WinContext.CurrentStatType == WinContext.StatType.MaterialStudy)
                {
                    WinContext.CurrentLearnInfo.StartTime = WinContext.GetServerCurrentTime();
                    WinContext.AddStatTimeInfo(WinContext.CurrentStatType, WinContext.CurrentLearnInfo.MaterialName, WinContext.CurrentLearnInfo.UnitName);
                }
                else if (WinContext.CurrentStatType == WinContext.StatType.AssistStudy)
                {
                    WinContext.CurrentAssistLearnInfo.StartTime = WinContext.GetServerCurrentTime();
                    WinContext.AddStatTimeInfo(WinContext.CurrentStatType, WinContext.CurrentAssistLearnInfo.AssistName, WinContext.CurrentAssistLearnInfo.UnitName);
                }
                else
                {
                    if (WinContext.CurrentClass.GradeName != null)
                    {
                        WinContext.AddStatTimeInfo(WinContext.CurrentStatType, string.Empty, string.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Whether the study clock was running when the window last lost focus. It is true before
        /// the first Deactivate.
        /// </summary>
        bool PreActivate = true;
        /// <summary>
        /// Leaving the window stops the clock and uploads, and saves and closes the stat record, so
        /// time spent in other windows is not counted. Activated restores the clock from
        /// PreActivate.
        /// </summary>
        private void MainForm_Deactivate(object sender, EventArgs e)
        {
            PreActivate = tTimer.Enabled;
            tTimer.Enabled = false;
            tInfoUploader.Enabled = false;
            if (PreActivate && !WinContext.FormCloseWithoutCheck)
            {
                WinContext.UpdateLearnInfo(false);
                WinContext.UpdateAssistLearnInfo(false);
                WinContext.UpdateStatTimeInfo();
            }
        }

        /// <summary>
        /// Undoes Deactivate. When the clock had been running, a new stat record is opened for the
        /// current type, with StartTime reset from the server.
        /// </summary>
        private void MainForm_Activated(object sender, EventArgs e)
        {
            WinContext.PrevTime = DateTime.Now;
            tTimer.Enabled = PreActivate;
            // Uploads stay off without a graded class and while a test runs, as the constructor
            // and btnTest_Click set them.
            tInfoUploader.Enabled = WinContext.AllowClose != WinContext.AllowCloseType.False && WinContext.CurrentClass != null && WinContext.CurrentClass.GradeName != null;
            if (PreActivate && !WinContext.FormCloseWithoutCheck)
            {
                if (WinContext.CurrentStatType == WinContext.StatType.MaterialStudy && WinContext.CurrentLearnInfo != null)
                {
                    WinContext.CurrentLearnInfo.StartTime = WinContext.GetServerCurrentTime();
                    WinContext.AddStatTimeInfo(WinContext.CurrentStatType, WinContext.CurrentLearnInfo.MaterialName, WinContext.CurrentLearnInfo.UnitName);
                }
                else if (WinContext.CurrentStatType == WinContext.StatType.AssistStudy && WinContext.CurrentAssistLearnInfo != null)
                {
                    WinContext.CurrentAssistLearnInfo.StartTime = WinContext.GetServerCurrentTime();
                    WinContext.AddStatTimeInfo(WinContext.CurrentStatType, WinContext.CurrentAssistLearnInfo.AssistName, WinContext.CurrentAssistLearnInfo.UnitName);
                }
                else
                {
                    if (WinContext.CurrentClass != null && WinContext.CurrentClass.GradeName != null)
                    {
                        WinContext.AddStatTimeInfo(WinContext.CurrentStatType, string.Empty, string.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Every 30 seconds, pushes learn info with true (the closing paths pass false), then the
        /// stat record and client info.
        /// </summary>
        private void tInfoUploader_Tick(object sender, EventArgs e)
        {
            try
            {
                WinContext.UpdateLearnInfo(true);
                WinContext.UpdateAssistLearnInfo(true);
                WinContext.UpdateStatTimeInfo();
                WinContext.UploadClientInfo();
            }
            catch (Exception ex)
            {
                WinContext.LogClientError(ex);
                if (ex.Message.IndexOf("用户不存在") > 0)
                {
                    WinContext.FormCloseWithoutCheck = true;
                    System.Windows.Forms.MessageBox.Show("您的帐号在其他机器上登录");
                    WinContext.AllowClose = WinContext.AllowCloseType.Exit;
                    System.Windows.Forms.Application.Exit();
                }
            }
        }

        /// <summary>
        /// Locks the UI for a running test. AllowClose False makes FormClosing refuse to close and
        /// keeps the uploader off in Activated. Toolbar buttons with a Tag, meaning those tied to
        /// menu items and btnTest once its Tag is set, are disabled. btnSubmitTest has no Tag and
        /// stays usable for paper tests.
        /// </summary>
        private void DisableMenu()
        {
            WinContext.AllowClose = WinContext.AllowCloseType.False;
            this.SysMenu.Enabled = false;
            foreach (ToolStripItem item in this.SysTools.Items)
            {
                ToolStripButton btn = item as ToolStripButton;
                if (btn != null && btn.Tag != null)
                {
                    btn.Enabled = false;
                }
            }
            btnTest.Visible = false;
            if (WinContext.CurrentTestType == "paper")
            {
                this.btnSubmitTest.Visible = true;
            }
        }

        /// <summary>
        /// Reverses DisableMenu and hides all test controls. The machine-test path runs
        /// InitTestButton afterwards so the button can show again.
        /// </summary>
        private void EnableMenu()
        {
            WinContext.AllowClose = WinContext.AllowCloseType.True;
            this.SysMenu.Enabled = true;
            foreach (ToolStripItem item in this.SysTools.Items)
            {
                ToolStripButton btn = item as ToolStripButton;
                if (btn != null && btn.Tag != null)
                {
                    btn.Enabled = true;
                }
            }
            this.btnTest.Visible = false;
            this.btnSubmitTest.Visible = false;
            this.split0.Visible = false;
        }

        /// <summary>
        /// Starts the test for the current unit after TestStartForm returns OK. The server's
        /// RequestTestName answer picks the flow: machine runs an external client and waits for it,
        /// and paper loads the test in the browser and starts the countdown.
        /// </summary>
        private void btnTest_Click(object sender, EventArgs e)
        {
            TestStartForm testStart = new TestStartForm();
            if (testStart.ShowDialog(this) != DialogResult.OK) return;
            string testPaperPath = null;
            string unitname = null;
            string testPaperName = null;
            if (WinContext.CurrentUnitSetup.RelatedUnits.Length > 0)
            {
                // The test belongs to the last related unit; with none, unitname stays null.
                unitname = WinContext.CurrentUnitSetup.RelatedUnits[WinContext.CurrentUnitSetup.RelatedUnits.Length - 1].Name;
            }
            try
            {
                using (CommonService commonSvr = new CommonService())
                {
                    // The answer has the form type|name. For paper, the name is the page path, and
                    // the paper name is the folder holding the page: a/b/PaperX/index.htm becomes
                    // a/b/PaperX, then PaperX.
                    string[] tmp = commonSvr.RequestTestName(WinContext.CurrentUser.SessionToken, WinContext.CurrentLearnInfo.MaterialName, unitname).Split('|');
                    WinContext.CurrentTestType = tmp[0];
                    testPaperName = tmp[1];
                    if (WinContext.CurrentTestType == "paper")
                    {
                        testPaperPath = tmp[1];
                        testPaperName = testPaperName.Substring(0, testPaperName.LastIndexOf("/"));
                        testPaperName = testPaperName.Substring(testPaperName.LastIndexOf("/") + 1);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("查找试卷的过程中遇到错误：" + ex.Message);
                return;
            }

            // The study stat record is closed before the test; if that fails, the test does not
            // start.
            if (WinContext.CurrentStatType == WinContext.StatType.MaterialStudy && WinContext.CurrentStudyTimeInfoID != -1)
            {
                long studentStudyTimeInfoId = WinContext.UpdateStatTimeInfo();
                if (studentStudyTimeInfoId == long.MinValue) return;
            }

            try
            {
                if (WinContext.CurrentTestType == "machine")
                {
                    string testClientRoot = Properties.Settings.Default.NPTest_Client_Root;
                    if (!File.Exists(Path.Combine(testClientRoot, "TestClient.exe")))
                    {
                        System.Windows.Forms.MessageBox.Show("机考客户端不存在");
                        return;
                    }
                    // Clock and uploader stop and progress is saved before the UI is locked for
                    // the external client.
                    tTimer.Enabled = false;
                    tInfoUploader.Enabled = false;
                    WinContext.UpdateLearnInfo(false);
                    WinContext.UpdateStatTimeInfo();
                    DisableMenu();

                    // The service URL is cut back to its parent folder and passed as the first
                    // value after unittest. For example, a/b/svc/Common.asmx becomes a/b/svc and
                    // then a/b/.
                    string serviceUrl = Properties.Settings.Default.LearningCenter_CommonSvr_CommonService;
                    serviceUrl = serviceUrl.Substring(0, serviceUrl.LastIndexOf("/"));
                    serviceUrl = serviceUrl.Substring(0, serviceUrl.LastIndexOf("/") + 1);
                    string exePath = Path.Combine(testClientRoot, "TestClient.exe");
                    string args = "\"unittest\" \"{0}\" \"{1}\" \"{2}\" \"{3}\" \"{4}\"";
                    Process p = Process.Start(
                        exePath,
                        string.Format(
                            args,
                            serviceUrl,
                            WinContext.CurrentStudent.Account,
                            WinContext.CurrentStudent.StudentNo,
                            "Course/" + WinContext.CurrentLearnInfo.MaterialName + "/" + unitname + "/Test/" + testPaperName,
                            WinContext.CurrentClass.ClassNo));
                    // WaitForExit blocks the UI thread, so this form handles no messages or ticks
                    // until the client exits.
                    p.WaitForExit();
                    p.Close();
                }
                else
                {
                    Uri testPaperUri = new Uri(testPaperPath);
                    SysBrowser.Url = testPaperUri;
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("打开试卷的过程中遇到错误：" + ex.Message);
                return;
            }
            finally
            {
                // Because it is in finally, this restore also runs after the missing-client return
                // and after a failed launch. It unlocks the UI, re-evaluates the button, opens a
                // new MaterialStudy record and restarts the timers.
                if (WinContext.CurrentTestType == "machine")
                {
                    Activate();
                    EnableMenu();
                    InitTestButton();
                    WinContext.AddStatTimeInfo(WinContext.StatType.MaterialStudy, WinContext.CurrentLearnInfo.MaterialName, unitname);
                    tInfoUploader.Enabled = true;
                    tTimer.Enabled = true;
                    SysBrowser.Refresh();
                }
            }
            // The paper page was already loaded above. btnTest.Tag now holds the paper name that
            // SubmitAnswer sends, and the study clock gives way to the countdown.
            if (WinContext.CurrentTestType == "paper")
            {
                WinContext.UpdateLearnInfo(false);
                WinContext.UpdateStatTimeInfo();
                btnTest.Tag = testPaperName;
                tTimer.Enabled = false;
                tTesting.Enabled = true;
                DisableMenu();
                tInfoUploader.Enabled = false;
            }
        }

        /// <summary>
        /// Asks for confirmation, then submits until it works or the user stops retrying. Success
        /// reopens the UI, opens a learning center stat record and closes the form with Retry,
        /// which keeps the session.
        /// </summary>
        private void btnSubmitTest_Click(object sender, EventArgs e)
        {
            DialogResult result = System.Windows.Forms.MessageBox.Show(
                "确定提交试卷？", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            if (result != DialogResult.Yes) return;

            do
            {
                try
                {
                    SubmitAnswer();
                }
                catch (Exception ex)
                {
                    // This exact text is what SubmitAnswer throws for the user-not-found case.
                    // AllowClose Exit lets a later close go through without the confirmation.
                    if (ex.Message == "您的帐号在其他机器上登录")
                    {
                        this.DialogResult = DialogResult.Cancel;
                        WinContext.AllowClose = WinContext.AllowCloseType.Exit;
                        System.Windows.Forms.MessageBox.Show(ex.Message);
                        return;
                    }
                    result = System.Windows.Forms.MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.RetryCancel);
                }
                // The countdown keeps ticking inside the retry dialog's message loop. If time runs
                // out there, tTesting_Tick stops itself and submits on its own, and this handler
                // leaves the rest to it. After a success, result still holds Yes, which ends the
                // loop.
                if (!tTesting.Enabled) return;
            } while (result == DialogResult.Retry);
            // Cancel after a failed submission keeps the test open, so the answers can be
            // submitted again.
            if (result == DialogResult.Cancel) return;

            EnableMenu();

            tTesting.Enabled = false;
            this.DialogResult = DialogResult.Retry;
            WinContext.AddStatTimeInfo(WinContext.StatType.LearningCenter, string.Empty, string.Empty);
        }

        /// <summary>
        /// Reads the answers from the page's Save script and sends them with the test unit, the
        /// paper name from btnTest.Tag and TestTime. Every failure leaves as an exception whose
        /// message the callers show in their retry dialog.
        /// </summary>
        private void SubmitAnswer()
        {
            object tmp = SysBrowser.Document.InvokeScript("Save");
            string testPaperData = null;
            if (tmp != null) testPaperData = tmp.ToString();
            if (testPaperData == null)
            {
                WinContext.LogClientMessage("试卷保存调用失败（" + SysBrowser.Url.ToString() + "）");
                throw new Exception("系统试卷有错误，导致试卷无法提交");
            }

            UnitSetup[] unit = WinContext.CurrentUnitSetup.RelatedUnits;
            UnitSetup testUnit = unit[unit.Length - 1];
            try
            {
                using (CommonSvr.CommonService commonSvr = new CommonSvr.CommonService())
                {
                    commonSvr.SubmitAnswer(WinContext.CurrentUser.SessionToken,
                        WinContext.CurrentClass.ClassNo,
                        WinContext.CurrentLearnInfo.MaterialName,
                        testUnit.Name,
                        btnTest.Tag.ToString(),
                        testPaperData,
                        TestTime);
                }
            }
            catch (Exception ex)
            {
                WinContext.LogClientError(ex);
                if (ex.Message.IndexOf("用户不存在") > 0)
                {
                    // Callers compare this text exactly, so it must stay identical to theirs.
                    throw new Exception("您的帐号在其他机器上登录");
                }
                throw new Exception("网络链接故障，导致试卷无法提交");
            }
        }

        /// <summary>
        /// One second of the paper test. The label shows the time before the increment, so the
        /// first tick shows 00:00. With a 30-minute limit, TestTime passes 1800 on the 1801st tick
        /// and the answers are submitted.
        /// </summary>
        private void tTesting_Tick(object sender, EventArgs e)
        {
            UnitSetup[] unit = WinContext.CurrentUnitSetup.RelatedUnits;
            if (unit == null || unit.Length < 1) return;
            UnitSetup testUnit = unit[unit.Length - 1];
            lblLearnTime.Text = string.Format("时间: {0:00}:{1:00} / {2:00}:00", (TestTime / 60), (TestTime % 60), testUnit.TestTime);
            TestTime++;
            if (TestTime > testUnit.TestTime * 60)
            {
                // The countdown stops before the dialogs so no later tick starts a second
                // submission.
                tTesting.Enabled = false;
                System.Windows.Forms.MessageBox.Show("考试时间已到，提交试卷", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                // Because result starts at OK, a first successful submission ends the loop at
                // once.
                DialogResult result = DialogResult.OK;
                do
                {
                    try
                    {
                        SubmitAnswer();
                    }
                    catch (Exception ex)
                    {
                        if (ex.Message == "您的帐号在其他机器上登录")
                        {
                            this.DialogResult = DialogResult.Cancel;
                            WinContext.AllowClose = WinContext.AllowCloseType.Exit;
                            System.Windows.Forms.MessageBox.Show(ex.Message);
                            return;
                        }
                        result = System.Windows.Forms.MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.RetryCancel);
                    }
                } while (result == DialogResult.Retry);
                // Cancel after a failed submission restarts the countdown, whose next tick
                // submits again, so the answers are not lost.
                if (result == DialogResult.Cancel)
                {
                    tTesting.Enabled = true;
                    return;
                }

                EnableMenu();

                this.DialogResult = DialogResult.Retry;
            }
        }

        private bool MenuDisable = false;
        private void SysBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            if (tTesting.Enabled)
            {
                e.Cancel = MenuDisable;
                // During a paper test, the browser's context menu is switched off at the first
                // navigation.
                SysBrowser.IsWebBrowserContextMenuEnabled = false;
            }
        }

        private void SysBrowser_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            e.IsInputKey = true;
            if ((e.Control && e.KeyCode == Keys.C) ||
                (e.Control && e.KeyCode == Keys.V) ||
                (e.Control && e.KeyCode == Keys.Z) ||
                (e.Control && e.KeyCode == Keys.A) ||
                (e.KeyCode == Keys.Delete) ||
                (e.KeyCode == Keys.Escape))
            {
                e.IsInputKey = false;
            }
            if (tTesting.Enabled && e.Shift)
            {
                SysBrowser.AllowNavigation = false;
            }
            PointTime = 0;
        }
        //client alive
        int flashCnt;

        private void tAlive_Tick(object sender, EventArgs e)
        {        
            updateAlive();
        }

        /// <summary>
        /// Heartbeat key of the form ClassNo#StudentNo. It is built on the first updateAlive and
        /// rebuilt by miSwitchClass.
        /// </summary>
        string aliveid;
        private void updateAlive()
        {
            // Students without a class send no heartbeat.
            if (WinContext.CurrentClass == null) return;
            if (aliveid == null || aliveid == string.Empty)
            {
                aliveid = WinContext.CurrentClass.ClassNo + "#" + WinContext.CurrentStudent.StudentNo;
            }
            try
            {
                using (CommonService commonSvr = new CommonService())
                {
                    commonSvr.updateAlive(aliveid);
                }
            }
            catch (Exception ex)
            {
                // A failed heartbeat is only logged, so study goes on.
                WinContext.LogClientError(ex);
            }
        }

        /// <summary>
        /// Removes the heartbeat for aliveid. Errors reach the caller; FormClosing and
        /// miSwitchClass catch them.
        /// </summary>
        private void deleteAlive()
        {
            using (CommonService commonSvr = new CommonService())
            {
                commonSvr.deleteAlive(aliveid);
            }
        }

        /// <summary>
        /// Uploads both learn-info kinds one last time, then clears the current unit, setup and
        /// resource. SetLearnTimeText then falls back to 00:00, and Navigated rebuilds the unit
        /// state when a unit's main page loads.
        /// </summary>
        private void updateAndEndInfo()
        {
            WinContext.UpdateLearnInfo(false);
            WinContext.UpdateAssistLearnInfo(false);
            WinContext.CurrentLearnInfo = null;
            WinContext.CurrentUnitSetup = null;
            WinContext.CurrentAssistLearnInfo = null;
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.SysStatus = new System.Windows.Forms.StatusStrip();
            this.lblAccount = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblClass = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblSpace = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblWarning = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblSpace2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblLearnTime = new System.Windows.Forms.ToolStripStatusLabel();
            this.SysMenu = new System.Windows.Forms.MenuStrip();
            this.tTimer = new System.Windows.Forms.Timer(this.components);
            this.tInfoUploader = new System.Windows.Forms.Timer(this.components);
            this.SysTools = new System.Windows.Forms.ToolStrip();
            this.btnSubmitTest = new System.Windows.Forms.ToolStripButton();
            this.btnTest = new System.Windows.Forms.ToolStripButton();
            this.split0 = new System.Windows.Forms.ToolStripSeparator();
            this.tTesting = new System.Windows.Forms.Timer(this.components);
            this.tButtonAction = new System.Windows.Forms.Timer(this.components);
            this.tAlive = new System.Windows.Forms.Timer(this.components);
            this.SysBrowser = new LearningCenter.WebBrowser();
            this.SysStatus.SuspendLayout();
            this.SysTools.SuspendLayout();
            this.SuspendLayout();
            // 
            // SysStatus
            // 
            this.SysStatus.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblAccount,
            this.lblClass,
            this.lblSpace,
            this.lblWarning,
            this.lblSpace2,
            this.lblLearnTime});
            this.SysStatus.Location = new System.Drawing.Point(0, 661);
            this.SysStatus.Name = "SysStatus";
            this.SysStatus.Size = new System.Drawing.Size(942, 22);
            this.SysStatus.TabIndex = 0;
            // 
            // lblAccount
            // 
            this.lblAccount.Name = "lblAccount";
            this.lblAccount.Size = new System.Drawing.Size(0, 17);
            // 
            // lblClass
            // 
            this.lblClass.Name = "lblClass";
            this.lblClass.Size = new System.Drawing.Size(0, 17);
            // 
            // lblSpace
            // 
            this.lblSpace.Name = "lblSpace";
            this.lblSpace.Size = new System.Drawing.Size(406, 17);
            this.lblSpace.Spring = true;
            // 
            // lblWarning
            // 
            this.lblWarning.ForeColor = System.Drawing.Color.DarkRed;
            this.lblWarning.Image = global::LearningCenter.Properties.Resources.warning1;
            this.lblWarning.Name = "lblWarning";
            this.lblWarning.Size = new System.Drawing.Size(96, 17);
            this.lblWarning.Text = "课件未授权！";
            this.lblWarning.Visible = false;
            // 
            // lblSpace2
            // 
            this.lblSpace2.Name = "lblSpace2";
            this.lblSpace2.Size = new System.Drawing.Size(406, 17);
            this.lblSpace2.Spring = true;
            // 
            // lblLearnTime
            // 
            this.lblLearnTime.Name = "lblLearnTime";
            this.lblLearnTime.Size = new System.Drawing.Size(114, 17);
            this.lblLearnTime.Text = "时间: 00:00 / 00:00";
            // 
            // SysMenu
            // 
            this.SysMenu.Location = new System.Drawing.Point(0, 0);
            this.SysMenu.Name = "SysMenu";
            this.SysMenu.Size = new System.Drawing.Size(942, 24);
            this.SysMenu.TabIndex = 1;
            this.SysMenu.Tag = "{22222222-2222-2222-2222-222222222222}";
            // 
            // tTimer
            // 
            this.tTimer.Enabled = true;
            this.tTimer.Interval = 1000;
            this.tTimer.Tick += new System.EventHandler(this.tTimer_Tick);
            // 
            // tInfoUploader
            // 
            this.tInfoUploader.Enabled = true;
            this.tInfoUploader.Interval = 30000;
            this.tInfoUploader.Tick += new System.EventHandler(this.tInfoUploader_Tick);
            // 
            // SysTools
            // 
            this.SysTools.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnSubmitTest,
            this.btnTest,
            this.split0});
            this.SysTools.Location = new System.Drawing.Point(0, 24);
            this.SysTools.Name = "SysTools";
            this.SysTools.Size = new System.Drawing.Size(942, 25);
            this.SysTools.TabIndex = 2;
            // 
            // btnSubmitTest
            // 
            this.btnSubmitTest.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.btnSubmitTest.Image = ((System.Drawing.Image)(resources.GetObject("btnSubmitTest.Image")));
            this.btnSubmitTest.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSubmitTest.Name = "btnSubmitTest";
            this.btnSubmitTest.Size = new System.Drawing.Size(76, 22);
            this.btnSubmitTest.Text = "提交试卷";
            this.btnSubmitTest.ToolTipText = "提交试卷";
            this.btnSubmitTest.Visible = false;
            this.btnSubmitTest.Click += new System.EventHandler(this.btnSubmitTest_Click);
            // 
            // btnTest
            // 
            this.btnTest.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.btnTest.BackColor = System.Drawing.SystemColors.Control;
            this.btnTest.Image = ((System.Drawing.Image)(resources.GetObject("btnTest.Image")));
            this.btnTest.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new System.Drawing.Size(76, 22);
            this.btnTest.Text = "开始测试";
            this.btnTest.Visible = false;
            this.btnTest.Click += new System.EventHandler(this.btnTest_Click);
            // 
            // split0
            // 
            this.split0.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.split0.Name = "split0";
            this.split0.Size = new System.Drawing.Size(6, 25);
            this.split0.Visible = false;
            // 
            // tTesting
            // 
            this.tTesting.Interval = 1000;
            this.tTesting.Tick += new System.EventHandler(this.tTesting_Tick);
            // 
            // tButtonAction
            // 
            this.tButtonAction.Interval = 500;
            this.tButtonAction.Tick += new System.EventHandler(this.tButtonAction_Tick);
            // 
            // tAlive
            // 
            this.tAlive.Enabled = true;
            this.tAlive.Interval = 60000;
            this.tAlive.Tick += new System.EventHandler(this.tAlive_Tick);
            // 
            // SysBrowser
            // 
            this.SysBrowser.AllowWebBrowserDrop = false;
            this.SysBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SysBrowser.Location = new System.Drawing.Point(0, 49);
            this.SysBrowser.MinimumSize = new System.Drawing.Size(20, 18);
            this.SysBrowser.Name = "SysBrowser";
            this.SysBrowser.Size = new System.Drawing.Size(942, 612);
            this.SysBrowser.TabIndex = 3;
            this.SysBrowser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.SysBrowser_DocumentCompleted);
            this.SysBrowser.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(this.SysBrowser_Navigated);
            this.SysBrowser.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.SysBrowser_Navigating);
            this.SysBrowser.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.SysBrowser_PreviewKeyDown);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(942, 683);
            this.Controls.Add(this.SysBrowser);
            this.Controls.Add(this.SysTools);
            this.Controls.Add(this.SysStatus);
            this.Controls.Add(this.SysMenu);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.SysMenu;
            this.MinimumSize = new System.Drawing.Size(400, 279);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "新理念外语网络教学平台：教学中心学习大厅";
            this.Activated += new System.EventHandler(this.MainForm_Activated);
            this.Deactivate += new System.EventHandler(this.MainForm_Deactivate);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.SysStatus.ResumeLayout(false);
            this.SysStatus.PerformLayout();
            this.SysTools.ResumeLayout(false);
            this.SysTools.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
