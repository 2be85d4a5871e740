/*
 * Each App resets the program's static state, starts its entry point by reflection and lets a test
 * drive the forms across threads and read the server log. Do and Get call Control.Invoke and block
 * until the UI thread has run the code. Post uses BeginInvoke, so an action that opens a modal box
 * returns at once and Message can then answer that box. WaitFor and Until poll every 100 ms until
 * a probe succeeds or time runs out. Log reads the log file from the byte offset taken at
 * construction, and Dispose keeps closing forms until the program thread ends.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LearningCenter.Tests
{
    /// <summary>
    /// One start of the program: Program.Main on its own STA thread, as a user starts it, against the
    /// server stand-in whose call log (LC_SERVER_LOG) tells what reached the server.
    /// </summary>
    class App : IDisposable
    {
        /// <summary>
        /// The thread that runs Main. Ended joins it, and Dispose waits on it after each round of
        /// closing forms.
        /// </summary>
        private readonly Thread thread;

        /// <summary>
        /// The constructor uses this to wait until no window with the program's main title is left
        /// from an earlier start.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("User32.dll")]
        internal static extern IntPtr FindWindow(string className, string windowName);
        /// <summary>
        /// Byte length of the log when this App was built. Log reads only from here, so lines from
        /// earlier tests in the same log are not seen.
        /// </summary>
        private readonly long logStart;
        private static readonly string LogPath = Environment.GetEnvironmentVariable("LC_SERVER_LOG");
        /// <summary>
        /// Read once, when the type is first used, so Network(true) can restore the configured
        /// address after Network(false) has overwritten the setting.
        /// </summary>
        private static readonly string ServiceUrl = Properties.Settings.Default.LearningCenter_CommonSvr_CommonService;

        public App()
        {
            // Taken before the program starts, so the first calls of this start fall inside Log.
            logStart = LogLength;
            // The private static _store hashtables outlive each start because every test runs in
            // the same process. Clearing them keeps one test's cached entries out of the next.
            foreach (Type t in new[] { typeof(LearnInfo), typeof(AssistLearnInfo), typeof(UnitSetup) })
                ((Hashtable)t.GetField("_store", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            // These WinContext statics are shared by every start in the process, so each one is
            // set back to a fixed value before Main runs.
            WinContext.CurrentStudyTimeInfoID = -1;
            WinContext.CurrentStatType = 0;
            WinContext.AllowClose = WinContext.AllowCloseType.True;
            WinContext.FormCloseWithoutCheck = false;
            WinContext.CurrentLearnInfo = null;
            WinContext.CurrentAssistLearnInfo = null;
            WinContext.CurrentUnitSetup = null;
            WinContext.CurrentTestType = "paper";
            WinContext.WebLogin_ST = null;
            Properties.Settings.Default["NPTest_Client_Root"] = "TestClient/";
            // A test that ended with the network down would otherwise leave the closed port in the
            // setting.
            Network(true);
            // A start that ended leaves its window hiding in Mono's unflushed X queue; one pump sends it.
            Application.DoEvents();
            // Throws TimeoutException if an earlier window is still open after 20 seconds.
            Until(() => FindWindow(null, "新理念大学英语学习大厅") == IntPtr.Zero);
            // Main is non-public and static. It is invoked with an empty argument array, and the
            // thread runs until Main returns.
            thread = new Thread(() => typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new string[0] }));
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>Points the service address at a closed port, as a network failure does, or back at the server.</summary>
        public static void Network(bool up)
        {
            Properties.Settings.Default["LearningCenter_CommonSvr_CommonService"] = up ? ServiceUrl : "http://127.0.0.1:1/LearningCenter/CommonService.asmx";
        }

        public string Token { get { return WinContext.CurrentUser.SessionToken; } }

        /// <summary>
        /// Every read waits up to 15 seconds. It is true only if Main has returned by then.
        /// </summary>
        public bool Ended { get { return thread.Join(15000); } }

        /// <summary>The server's call log since this start.</summary>
        public string Log
        {
            get { return LogSince(logStart); }
        }

        public static long LogLength
        {
            get { return new FileInfo(LogPath).Length; }
        }

        /// <summary>
        /// FileShare.ReadWrite lets this open succeed while a writer still holds the file open.
        /// Decoding starts at the given byte offset.
        /// </summary>
        public static string LogSince(long start)
        {
            using (FileStream fs = new FileStream(LogPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                fs.Seek(start, SeekOrigin.Begin);
                return new StreamReader(fs).ReadToEnd();
            }
        }

        /// <summary>
        /// Rereads the whole log tail on each poll. When the text appears, it returns everything
        /// logged since this start.
        /// </summary>
        public string WaitLog(string text)
        {
            Until(() => Log.Contains(text));
            return Log;
        }

        /// <summary>
        /// Regex.Escape makes the parentheses and quotes in a call line match literally. The count
        /// is of non-overlapping matches; for example, Count("updateAlive(\"C2026A#S001\")") gives
        /// the number of keep-alive calls so far.
        /// </summary>
        public int Count(string text)
        {
            return Regex.Matches(Log, Regex.Escape(text)).Count;
        }

        /// <summary>
        /// A probe that throws counts as not ready yet, as when a form or field does not exist yet.
        /// The class constraint lets null mean "keep waiting". The first non-null value is
        /// returned; otherwise TimeoutException is thrown.
        /// </summary>
        public static T WaitFor<T>(Func<T> probe, int seconds = 20) where T : class
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                try
                {
                    T value = probe();
                    if (value != null) return value;
                }
                catch (Exception) { }
                Thread.Sleep(100);
            }
            throw new TimeoutException();
        }

        public static void Until(Func<bool> condition, int seconds = 20)
        {
            // Maps true to the empty string, which is not null, and false to null, so WaitFor
            // stops on true.
            WaitFor(() => condition() ? string.Empty : null, seconds);
        }

        public static T Form<T>() where T : Form
        {
            // Picks the last visible form of type T in Application.OpenForms and waits until one
            // exists.
            return WaitFor(() => Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible));
        }

        public static object Field(object o, string name)
        {
            // GetField with these flags finds only fields declared on the runtime type itself, not
            // private fields of its base classes.
            return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        public static void Do(Control c, Action action)
        {
            // Invoke blocks until the UI thread has run the action. An action that opens a modal
            // box would block the test here, which is why Post exists.
            c.Invoke(action);
        }

        public static R Get<R>(Control c, Func<R> read)
        {
            return (R)c.Invoke(read);
        }

        /// <summary>Runs on the form's thread without waiting: the action may open a modal box.</summary>
        public static void Post(Control c, Action action)
        {
            c.BeginInvoke(action);
        }

        /// <summary>The text of the message box now shown, answered with the given button.</summary>
        public static string Message(DialogResult answer = DialogResult.OK)
        {
            // The box is found by its class name, and its text is read from the private field
            // msgbox_text.
            Form box = WaitFor(() => Application.OpenForms.Cast<Form>().LastOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible));
            string text = (string)Field(box, "msgbox_text");
            // Setting DialogResult on a modal form closes it with that result.
            Post(box, () => box.DialogResult = answer);
            // Waiting until the box is hidden stops the next Message call from finding the same
            // box again.
            Until(() => !box.Visible);
            return text;
        }

        public void Login(string account, string password)
        {
            // Posted, so it returns without waiting for the login to succeed or fail.
            LoginForm login = Form<LoginForm>();
            Post(login, () =>
            {
                ((TextBox)Field(login, "txtAccount")).Text = account;
                ((TextBox)Field(login, "txtPassword")).Text = password;
                ((Button)Field(login, "btnOK")).PerformClick();
            });
        }

        /// <summary>Logs in studentN with passN and waits for the main window.</summary>
        public MainForm Main(string account)
        {
            // The password is the account with "student" replaced by "pass": "student3" logs in
            // with "pass3".
            Login(account, account.Replace("student", "pass"));
            MainForm main = Form<MainForm>();
            // The home page request carries the session token. Seeing it in the log shows that the
            // login finished and the browser asked for the start page.
            WaitLog("GET /LearningCenter/clientlogin.aspx?st=" + Token);
            return main;
        }

        public static ToolStripMenuItem Unit(string material, string unit)
        {
            ToolStripMenuItem course = MenuHelper.GetMenuItem(MenuHelper.MENU_COURSE);
            // Walks two menu levels by item text. First throws if no item has that text.
            return course.DropDownItems.Cast<ToolStripMenuItem>().First(m => m.Text == material)
                .DropDownItems.Cast<ToolStripMenuItem>().First(m => m.Text == unit);
        }

        public static WebBrowser Browser(MainForm main)
        {
            return (WebBrowser)Field(main, "SysBrowser");
        }

        /// <summary>Opens a unit from the course menu, cancels the authorisation dialog, and waits until its page is loaded.</summary>
        public void OpenUnit(MainForm main, string material, string unit)
        {
            Post(main, () => Unit(material, unit).PerformClick());
            BindCourseAuth auth = Form<BindCourseAuth>();
            Post(auth, () => auth.DialogResult = DialogResult.Cancel);
            // Read on the UI thread because that thread owns the browser. A path containing
            // "/English_1/Unit_1/" matches both the course page and the test pages of that unit.
            Until(() => Get(main, () => Browser(main).Document != null && Browser(main).Url.AbsolutePath.Contains("/" + material + "/" + unit + "/")));
        }

        /// <summary>Waits for the test button, clicks it and confirms the start.</summary>
        public static void StartTest(MainForm main)
        {
            ToolStripButton button = (ToolStripButton)Field(main, "btnTest");
            // Polled on the UI thread until the program makes the button visible.
            Until(() => Get(main, () => button.Visible));
            Post(main, () => button.PerformClick());
            TestStartForm start = Form<TestStartForm>();
            Post(start, () => start.DialogResult = DialogResult.OK);
        }

        public static string Text(MainForm main, string item)
        {
            return Get(main, () => ((ToolStripItem)Field(main, item)).Text);
        }

        public static System.Windows.Forms.Timer Timer(MainForm main, string name)
        {
            return (System.Windows.Forms.Timer)Field(main, name);
        }

        public void Dispose()
        {
            WinContext.FormCloseWithoutCheck = true;
            // Up to 20 rounds. Each posts Cancel and Close to every open form, message boxes
            // included, then waits 500 ms for the thread. If the thread still runs after the last
            // round, Dispose returns anyway.
            for (int i = 0; i < 20 && thread.IsAlive; i++)
            {
                // ToArray takes a copy because closing forms changes Application.OpenForms.
                // BeginInvoke on a form that is already gone throws, and that exception is
                // ignored.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                {
                    try { Post(f, () => { f.DialogResult = DialogResult.Cancel; f.Close(); }); }
                    catch (Exception) { }
                }
                thread.Join(500);
            }
        }
    }
}
