/*
 * Starts the client: silently registers bundled ActiveX components, then looks for a main window
 * that is already open and, if it finds one, brings it forward and exits. Otherwise it loads
 * server configuration through WinContext. When launched as a network-deployed application, it
 * takes the web login ticket from the activation URL query and closes the browser window whose
 * title carries that ticket. It then shows the login dialog and, after a successful login, shows
 * the main form again each time it closes with Retry.
 */
using System;


using System.Windows.Forms;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Deployment.Application;
using System.Web;


namespace LearningCenter
{
    static class Program
    {
        /// <summary>
        /// Window message id posted to the browser window below to ask it to close.
        /// </summary>
        public const int WM_CLOSE = 0x0010;

        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        private static extern IntPtr FindWindow(string ClassName, string WindowName);

        [DllImport("User32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("User32.dll", EntryPoint = "ShowWindowAsync")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);

        //摘要:  
        //异步方式发送指定窗口的消息。  
        //参数：  
        //hwnd:窗口的句柄，程序将消息发送到该窗口。 
        //wMsg:要发送的消息id  
        //wParam:消息指定的附加信息。  
        //lParam:消息指定的附加信息。  
        [DllImport("User32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr PostMessage(IntPtr hwnd, int wMsg, IntPtr wParam, string lParam);
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            //for OCX
            try
            {
                // Each Regsvr32 runs as its own process, with /s suppressing its dialogs;
                // Process.Start does not wait, so registration may still be running when the
                // checks below start, and only a failure to launch a process reaches the catch.
                Process.Start("Regsvr32", "/s ActiveX\\NPELSPlayer.ocx");
                Process.Start("Regsvr32", "/s ActiveX\\NPELSRecordAB.ocx");
                Process.Start("Regsvr32", "/s ActiveX\\NPELSRecorder.ocx");
                Process.Start("Regsvr32", "/s ActiveX\\NPELSSR.ocx");
                Process.Start("Regsvr32", "/s ActiveX\\Comdlg32.ocx");
                Process.Start("Regsvr32", "/s ActiveX\\mscomctl.ocx");
                Process.Start("Regsvr32", "/s ActiveX\\Mp3Record.ocx");
                Process.Start("Regsvr32", "/s ActiveX\\msvbvm60.dll");
            }
            catch (Exception e)
            {
                WinContext.LogClientError(e);
                MessageBox.Show("注册 ActiveX 插件失败，请与管理员联系");
            }

            // Searches top-level windows by title only; a match means another copy is already
            // open, so that window is restored and brought forward and this process ends before
            // any configuration or login work.
            IntPtr ptr = FindWindow(null, "新理念大学英语学习大厅");
            if (ptr != IntPtr.Zero)
            {
                // Show command 1 restores the window if it is minimized.
                ShowWindowAsync(ptr, 1);
                SetForegroundWindow(ptr);
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            try
            {
                // Configuration must load before any form is created; a failure here is logged,
                // reported and ends the program.
                WinContext.Init();
            }
            catch (Exception ex)
            {
                WinContext.LogClientError(ex);
                MessageBox.Show("服务器连接失败，请与管理员联系");
                return;
            }

            // 这里来响应Web 登录结果
            if (ApplicationDeployment.IsNetworkDeployed)
            {
                try
                {
                    // For an activation URL ending in ?st=abc the parsed collection gives "abc"
                    // for st; any failure while reading the URI is ignored and WebLogin_ST keeps
                    // its previous value.
                    String activationUrlQuery = ApplicationDeployment.CurrentDeployment.ActivationUri.Query;
                    NameValueCollection parameters = HttpUtility.ParseQueryString(activationUrlQuery);
                    if (parameters["st"] != null && parameters["st"] != String.Empty)
                    {
                        WinContext.WebLogin_ST = parameters["st"];
                    }
                }
                catch { }

                // The browser window is found by its title, which is the ticket followed by the
                // Internet Explorer suffix; if no ticket was read, the null concatenates as empty
                // and the search uses the suffix alone.
                IntPtr ptrWeb = FindWindow(null, WinContext.WebLogin_ST + " - Microsoft Internet Explorer");
                if (ptrWeb != IntPtr.Zero)
                {
                    // Posting rather than sending returns at once without waiting for the browser
                    // to handle the close.
                    PostMessage(ptrWeb, WM_CLOSE, IntPtr.Zero, null);
                }
            }

            LoginForm f = new LoginForm();
            DialogResult r = f.ShowDialog();
            // Any result other than OK, such as cancelling the login, ends the program.
            if (r != DialogResult.OK) return;

            DialogResult mr;
            // A main form that closes with Retry is disposed and replaced by a fresh one; any
            // other result ends the loop and the program.
            do
            {
                MainForm m = new MainForm();
                mr = m.ShowDialog();
                m.Dispose();

            } while (mr == DialogResult.Retry);
        }        
    }
}
