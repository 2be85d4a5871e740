/*
 * Each test plays one job of a student's session and checks the result in two ways: the forms,
 * read through private fields on the UI thread, and the server log, read only from the text
 * written since its own start. The first test launches LearningCenter.exe under mono as separate
 * processes; every other test builds an App inside the test process. Some tests set server state
 * directly through CommonService, as Learned and a second UserLogin do. Timers are given short
 * intervals so their effects show within the polling limits. App.Network points the service at a
 * closed port to simulate failed calls. The libX11 imports move window focus, and the libc imports
 * capture descriptor 1 into a file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using LearningCenter.CommonSvr;
using Xunit;

namespace LearningCenter.Tests
{
    /// <summary>One test per job of the program, each run as a student uses it.</summary>
    public class JobTests
    {
        /// <summary>
        /// Used here to see the main window of a separately started process.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern IntPtr FindWindow(string className, string windowName);

        [Fact]
        public void StartShowsTheLoginAndASecondStartEnds()
        {
            // UseShellExecute false lets Process start mono directly. The same start info is used
            // for both processes.
            ProcessStartInfo start = new ProcessStartInfo("mono", "LearningCenter.exe") { UseShellExecute = false };
            // Taken before the first process starts, so its configuration call falls inside the
            // text read below.
            long logStart = App.LogLength;
            using (Process first = Process.Start(start))
            {
                try
                {
                    App.Until(() => FindWindow(null, "新理念大学英语学习大厅") != IntPtr.Zero);
                    Assert.Contains("GetConfigTable()", App.LogSince(logStart));
                    using (Process second = Process.Start(start))
                    {
                        // The second start must exit on its own within 15 seconds while the first
                        // keeps running.
                        Assert.True(second.WaitForExit(15000));
                        Assert.False(first.HasExited);
                    }
                }
                finally
                {
                    // Killed in finally so no main window is left behind. Each App's constructor
                    // waits until no window with that title exists.
                    first.Kill();
                    first.WaitForExit();
                }
            }
        }

        [Fact]
        public void MainWindowShowsAccountAndClassOpensARecordAndKeepsAlive()
        {
            using (App app = new App())
            {
                MainForm main = app.Main("student1");
                // A study record of type "0" with empty material and unit is opened as soon as the
                // main window is up.
                app.WaitLog("AddStudentStutyTimeInfo(\"" + app.Token + "\", \"C2026A\", \"0\", \"\", \"\")");
                Assert.Equal("当前帐户: 张三", App.Text(main, "lblAccount"));
                Assert.Equal("当前班级: 2026级 英语一班", App.Text(main, "lblClass"));
                // The browser ends on the home page that carries this session's token.
                App.Until(() => App.Get(main, () => App.Browser(main).Url.ToString()).EndsWith("clientlogin.aspx?st=" + app.Token));
                // Shortened to 300 ms so two keep-alive calls arrive within the wait. The key
                // joins the class number and the student number.
                App.Do(main, () => App.Timer(main, "tAlive").Interval = 300);
                App.Until(() => app.Count("updateAlive(\"C2026A#S001\")") >= 2);
                // One second with the closed port makes some keep-alive calls fail. After the port
                // is restored the count must grow again, so the timer keeps working after failed
                // calls.
                App.Network(false);
                System.Threading.Thread.Sleep(1000);
                App.Network(true);
                int alive = app.Count("updateAlive(\"C2026A#S001\")");
                App.Until(() => app.Count("updateAlive(\"C2026A#S001\")") > alive);
            }
        }

        [Fact]
        public void StudyingAUnitCountsUploadsAndKeepsThePageState()
        {
            string token;
            int progress;
            using (App app = new App())
            {
                MainForm main = app.Main("student3");
                token = app.Token;
                app.OpenUnit(main, "English_1", "Unit_1");
                app.WaitLog("AddStudentStutyTimeInfo(\"" + token + "\", \"C2026A\", \"1\", \"English_1\", \"Unit_1\")");
                // The server returns an empty <infos /> on the first open, so this start has no
                // earlier state for the page.
                Assert.Contains("DownloadLearnInfo(\"" + token + "\", \"C2026A\", \"English_1\", \"Unit_1\") => <infos />", app.Log);
                // Waits for three seconds counted on the label before uploads are sped up, so the
                // first costTime must be at least 3.
                App.Until(() => App.Text(main, "lblLearnTime") == "时间: 00:03 / 01:00");
                App.Do(main, () => App.Timer(main, "tInfoUploader").Interval = 1000);
                Match upload = App.WaitFor(() =>
                {
                    // Group 1 is costTime. Group 2 is the number the page's Save returned, which
                    // the page raises by one on every call.
                    Match m = Regex.Match(app.Log, "UpdateLearnInfo\\(\"<learninfo classNo=\"C2026A\" material=\"English_1\" unit=\"Unit_1\" account=\"student3\" costTime=\"(\\d+)\" [^>]*>progress=(\\d+)</learninfo>");
                    return m.Success ? m : null;
                });
                Assert.True(int.Parse(upload.Groups[1].Value) >= 3);
                progress = int.Parse(upload.Groups[2].Value);
                Assert.True(progress >= 3);
                // The first start must close its record before it is disposed.
                app.WaitLog("UpdateStudentStudyEndTime(\"" + token + "\"");
            }
            using (App app = new App())
            {
                MainForm main = app.Main("student3");
                app.OpenUnit(main, "English_1", "Unit_1");
                // Calling Save here raises the page's counter once more. If the reopened page was
                // loaded with the saved "progress=k", and k is at least the first upload's 3, Save
                // returns k+1, at least 4, which is more than 3. A page that got nothing would
                // start from 0 and return 1.
                string saved = App.Get(main, () => (string)App.Browser(main).Document.InvokeScript("Save"));
                Assert.True(int.Parse(saved.Split('=')[1]) > progress);
            }
        }

        [Fact]
        public void UnitThreeAsksForACodeAndStaysClosedOnCancel()
        {
            using (App app = new App())
            {
                MainForm main = app.Main("student1");
                App.Post(main, () => App.Unit("English_1", "Unit_3").PerformClick());
                BindCourseAuth auth = App.Form<BindCourseAuth>();
                // OK with an empty code shows a prompt. The next assert shows no
                // SetStuMaterialAuth call reached the server.
                App.Post(auth, () => ((Button)App.Field(auth, "btnOK")).PerformClick());
                // Message answers OK on the box only. The authorisation dialog stays open for the
                // next try.
                Assert.Equal("请输入授权码", App.Message());
                Assert.DoesNotContain("SetStuMaterialAuth", app.Log);
                App.Post(auth, () =>
                {
                    ((TextBox)App.Field(auth, "txtCode")).Text = "ABC-123";
                    ((Button)App.Field(auth, "btnOK")).PerformClick();
                });
                Assert.Equal("授权码错误", App.Message());
                // The server returned 1 for this code, and the program showed the wrong-code
                // message.
                Assert.Contains("SetStuMaterialAuth(\"" + app.Token + "\", \"English_1\", \"ABC-123\") => 1", app.Log);
                App.Post(auth, () => ((Button)App.Field(auth, "btnCancel")).PerformClick());
                App.Until(() => !auth.Visible);
                // After the wait, the unit page must never have been requested and no learn info
                // may be set.
                System.Threading.Thread.Sleep(1500);
                Assert.DoesNotContain("Unit_3/Course/Main.htm", app.Log);
                Assert.Null(WinContext.CurrentLearnInfo);
            }
        }

        [Fact]
        public void AssistResourceIsOpenedTimedAndUploaded()
        {
            using (App app = new App())
            {
                MainForm main = app.Main("student1");
                // The last item of the assist menu opens the Listening/Anim_2 resource.
                App.Post(main, () => MenuHelper.GetMenuItem(MenuHelper.MENU_ASSIST).DropDownItems.Cast<ToolStripItem>().Last().PerformClick());
                app.WaitLog("GET /LearningCenter/Assist/Listening/Anim_2/Course/Main.htm");
                app.WaitLog("AddStudentStutyTimeInfo(\"" + app.Token + "\", \"C2026A\", \"2\", \"\", \"\")");
                App.Do(main, () => App.Timer(main, "tInfoUploader").Interval = 2000);
                app.WaitLog("UpdateAssistLearnInfo(\"<assistlearninfo classNo=\"C2026A\" assist=\"Listening\" unit=\"Anim_2\" account=\"student1\" costTime=\"");
                // Checks all text from the first UpdateAssistLearnInfo to the end of the log, so a
                // later upload with costTime 0 fails the test too.
                Assert.DoesNotMatch("costTime=\"0\"", app.Log.Substring(app.Log.IndexOf("UpdateAssistLearnInfo")));
            }
        }

        /// <summary>Gives the account the learn time of a unit, as an earlier session would have.</summary>
        private static void Learned(App app, string account, string unit)
        {
            // Uses this start's token and sends costTime 60 with progress=1, so the server holds
            // the learn time before the unit is opened.
            using (CommonService service = new CommonService())
                service.UpdateLearnInfo("<learninfo classNo=\"C2026A\" material=\"English_1\" unit=\"" + unit + "\" account=\"" + account + "\" costTime=\"60\" starttime=\"\">progress=1</learninfo>", app.Token);
        }

        [Fact]
        public void TestButtonShowsOnceTheLearnTimeIsDoneAndFlashesOncePerUnit()
        {
            using (App app = new App())
            {
                MainForm main = app.Main("student4");
                ToolStripButton button = (ToolStripButton)App.Field(main, "btnTest");
                Learned(app, "student4", "Unit_1");
                // 20 ms makes the flashing that this timer drives end quickly.
                App.Do(main, () => App.Timer(main, "tButtonAction").Interval = 20);
                app.OpenUnit(main, "English_1", "Unit_1");
                // The button is visible while the timer still runs, which is the flashing; the
                // next wait sees it stop.
                App.Until(() => App.Get(main, () => button.Visible && App.Timer(main, "tButtonAction").Enabled));
                App.Until(() => App.Get(main, () => !App.Timer(main, "tButtonAction").Enabled));
                app.OpenUnit(main, "Placement_Test", "Unit_1");
                // OpenUnit has already waited for the loaded page, so the request is in the log.
                Assert.Contains("GET /LearningCenter/Course/Placement_Test/Unit_1/Test/Index.htm", app.Log);
                App.Until(() => App.Get(main, () => !button.Visible));
                app.OpenUnit(main, "English_1", "Unit_1");
                App.Until(() => App.Get(main, () => button.Visible));
                // On the second open of Unit_1 the button shows again but the timer stays off: it
                // flashes once per unit.
                Assert.False(App.Get(main, () => App.Timer(main, "tButtonAction").Enabled));
            }
        }

        private static MainForm Reopened(MainForm main)
        {
            // A visible MainForm other than the given one, which the program opens after a submit
            // or a class switch.
            return App.WaitFor(() => Application.OpenForms.OfType<MainForm>().FirstOrDefault(f => f != main && f.Visible));
        }

        private static ToolStripButton TestButton(MainForm main)
        {
            return (ToolStripButton)App.Field(main, "btnTest");
        }

        [Fact]
        public void PaperTestRunsUnderCountdownAndIsSubmitted()
        {
            using (App app = new App())
            {
                MainForm main = app.Main("student6");
                Learned(app, "student6", "Unit_1");
                app.OpenUnit(main, "English_1", "Unit_1");
                App.StartTest(main);
                app.WaitLog("GET /LearningCenter/Course/English_1/Unit_1/Test/P1/Index.htm");
                // During the test the countdown timer runs and, per the next line, the menu is
                // disabled.
                App.Until(() => App.Get(main, () => App.Timer(main, "tTesting").Enabled && App.Browser(main).Document != null));
                Assert.False(App.Get(main, () => ((MenuStrip)App.Field(main, "SysMenu")).Enabled));
                App.Until(() => App.Text(main, "lblLearnTime") == "时间: 00:02 / 01:00");
                App.Post(main, () => main.Close());
                // Closing the window while the test runs is refused with a message.
                Assert.Equal("现在无法退出系统", App.Message());
                App.Network(false);
                App.Post(main, () => ((ToolStripButton)App.Field(main, "btnSubmitTest")).PerformClick());
                Assert.Equal("确定提交试卷？", App.Message(DialogResult.Yes));
                // With the port closed, confirming the submit fails. The failure box is answered
                // with Cancel, and the next check shows the test still runs with the menu locked.
                Assert.Equal("网络链接故障，导致试卷无法提交", App.Message(DialogResult.Cancel));
                App.Network(true);
                Assert.True(App.Get(main, () => App.Timer(main, "tTesting").Enabled && !((MenuStrip)App.Field(main, "SysMenu")).Enabled));
                App.Post(main, () => ((ToolStripButton)App.Field(main, "btnSubmitTest")).PerformClick());
                Assert.Equal("确定提交试卷？", App.Message(DialogResult.Yes));
                // The answers are the string the paper page's Save returns.
                app.WaitLog("SubmitAnswer(\"" + app.Token + "\", \"C2026A\", \"English_1\", \"Unit_1\", \"P1\", \"Q1=B;Q2=A;Q3=D\"");
                MainForm next = Reopened(main);
                app.OpenUnit(next, "English_1", "Unit_1");
                // After the submit the server reports the unit's test as done, so the reopened
                // window never shows the test button.
                app.WaitLog("UnitTestDone(\"" + app.Token + "\", \"C2026A\", \"English_1\", \"Unit_1\") => True");
                Assert.False(App.Get(next, () => TestButton(next).Visible));
            }
        }

        [Fact]
        public void SwitchingClassMovesTheAliveEntryAndReopensTheWindow()
        {
            using (App app = new App())
            {
                MainForm main = app.Main("student8");
                app.OpenUnit(main, "English_1", "Unit_1");
                App.Network(false);
                // The class item is looked up by its key "C2026B". With the port closed this first
                // switch cannot reach the server, yet the learn info is cleared.
                App.Post(main, () => MenuHelper.GetMenuItem(MenuHelper.MENU_CLASS).DropDownItems["C2026B"].PerformClick());
                App.Until(() => WinContext.CurrentLearnInfo == null);
                System.Threading.Thread.Sleep(1500);
                App.Network(true);
                // A second click with the server reachable does the switch.
                App.Post(main, () => MenuHelper.GetMenuItem(MenuHelper.MENU_CLASS).DropDownItems["C2026B"].PerformClick());
                app.WaitLog("SwitchCourse(\"" + app.Token + "\", \"C2026B\")");
                MainForm next = Reopened(main);
                App.Until(() => App.Text(next, "lblClass") == "当前班级: 2026级 英语二班");
                // The old keep-alive key is deleted and the new one joins the new class with the
                // same student number. The bare class number must never be used as a key.
                Assert.Contains("deleteAlive(\"C2026A#S008\")", app.Log);
                app.WaitLog("updateAlive(\"C2026B#S008\")");
                Assert.DoesNotContain("updateAlive(\"C2026B\")", app.Log);
                // The timer of the old window is stopped.
                Assert.False(App.Timer(main, "tTimer").Enabled);
            }
        }

        [DllImport("libX11")]
        private static extern IntPtr XOpenDisplay(IntPtr name);

        [DllImport("libX11")]
        private static extern int XSetInputFocus(IntPtr display, IntPtr window, int revertTo, IntPtr time);

        [DllImport("libX11")]
        private static extern int XCloseDisplay(IntPtr display);

        [DllImport("libX11")]
        private static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);

        [DllImport("libX11")]
        private static extern IntPtr XDefaultRootWindow(IntPtr display);

        [DllImport("libX11")]
        private static extern int XChangeProperty(IntPtr display, IntPtr window, IntPtr property, IntPtr type, int format, int mode, ref IntPtr data, int count);

        /// <summary>Makes the window the active one, as a window manager does when the user clicks it.</summary>
        private static void Focus(Form form)
        {
            // IntPtr.Zero opens the display named by the DISPLAY environment variable.
            IntPtr display = XOpenDisplay(IntPtr.Zero);
            // The handle FindWindow returns for the form's title is used as its X window.
            IntPtr window = FindWindow(null, App.Get(form, () => form.Text));
            // In Xlib, revertTo 1 is RevertToPointerRoot and a time of 0 is CurrentTime.
            XSetInputFocus(display, window, 1, IntPtr.Zero);
            // Sets _NET_ACTIVE_WINDOW on the root window: type 33 is XA_WINDOW, format 32 means
            // 32-bit items, mode 0 is PropModeReplace, and the count is one window.
            XChangeProperty(display, XDefaultRootWindow(display), XInternAtom(display, "_NET_ACTIVE_WINDOW", false), (IntPtr)33, 32, 0, ref window, 1);
            XCloseDisplay(display);
        }

        [Fact]
        public void IdlingOrLosingFocusClosesTheRecordAndComingBackReopensIt()
        {
            using (App app = new App())
            {
                MainForm main = app.Main("student1");
                string opened = "AddStudentStutyTimeInfo(\"" + app.Token + "\", \"C2026A\", \"0\"";
                string closed = "UpdateStudentStudyEndTime(\"" + app.Token + "\"";
                // A short idle limit makes the away message appear quickly. It is set back to 600
                // once the box is answered.
                WinContext.AFKTime = 2;
                Assert.Equal("您目前处于暂离状态，点击确定继续学习", App.Message());
                WinContext.AFKTime = 600;
                // Going idle closed the record, and answering the box opened a second one.
                Assert.Contains(closed, app.Log);
                App.Until(() => app.Count(opened) >= 2);
                Form other = null;
                // A second form on the program's thread gives focus somewhere to go.
                App.Do(main, () => { other = new Form { Text = "other" }; other.Show(); });
                Focus(main);
                System.Threading.Thread.Sleep(1000);
                // Counts are taken after one second with the main window focused, so only changes
                // caused by the next focus moves are compared.
                int closes = app.Count(closed), opens = app.Count(opened);
                Focus(other);
                App.Until(() => app.Count(closed) > closes);
                Focus(main);
                App.Until(() => app.Count(opened) > opens);
            }
        }

        [Fact]
        public void ExitAsksAndThenUploadsClosesAndLogsOut()
        {
            using (App app = new App())
            {
                MainForm main = app.Main("student1");
                App.Post(main, () => MenuHelper.GetMenuItem(MenuHelper.MENU_EXIT).PerformClick());
                // Answering No keeps the program running with its window visible.
                Assert.Equal("确认退出系统？", App.Message(DialogResult.No));
                System.Threading.Thread.Sleep(500);
                Assert.True(App.Get(main, () => main.Visible));
                App.Post(main, () => MenuHelper.GetMenuItem(MenuHelper.MENU_EXIT).PerformClick());
                Assert.Equal("确认退出系统？", App.Message(DialogResult.Yes));
                string log = app.WaitLog("UserLogout(\"" + app.Token + "\")");
                // The calls must come in this order: end time update, then client log upload, then
                // removal of the keep-alive entry. All of them come before UserLogout, whose line
                // this log ends with.
                Assert.Matches("UpdateStudentStudyEndTime[^\n]*\n(.*\n)*UploadClientLog[^\n]*\n(.*\n)*deleteAlive\\(\"C2026A#S001\"\\)", log);
                Assert.True(app.Ended);
            }
        }

        [Fact]
        public void LoginElsewhereEndsTheProgramWithoutTheExitPrompt()
        {
            using (App app = new App())
            {
                MainForm main = app.Main("student9");
                using (CommonService service = new CommonService())
                    service.UserLogin("student9", "pass9");
                // A short interval makes the program contact the server soon and find out about
                // the other login.
                App.Do(main, () => App.Timer(main, "tInfoUploader").Interval = 500);
                Assert.Equal("您的帐号在其他机器上登录", App.Message());
                Assert.True(app.Ended);
                // The program ends without the exit prompt and without calling UserLogout.
                Assert.DoesNotContain("UserLogout", app.Log);
            }
        }

        [DllImport("libc")]
        private static extern int dup(int fd);

        [DllImport("libc")]
        private static extern int dup2(int fd, int fd2);

        [DllImport("libc")]
        private static extern int open(string path, int flags, int mode);

        [DllImport("libc")]
        private static extern int close(int fd);

        [Fact]
        public void MachineTestStartsTheClientWithItsArguments()
        {
            using (App app = new App())
            {
                MainForm main = app.Main("student5");
                app.OpenUnit(main, "English_1", "Unit_2");
                string output = Path.GetTempFileName();
                // dup saves the real standard output. Flags 577 are O_WRONLY|O_CREAT|O_TRUNC on
                // Linux, and mode 420 is octal 0644.
                int stdout = dup(1), file = open(output, 577, 420);
                // The redirect is at descriptor level, so anything written to descriptor 1 goes to
                // the file in the meantime, including output from a started process that inherits
                // it.
                dup2(file, 1);
                try
                {
                    App.StartTest(main);
                    // Waits until this unit's study record has been opened a second time, after
                    // the test was started.
                    App.Until(() => app.Count("AddStudentStutyTimeInfo(\"" + app.Token + "\", \"C2026A\", \"1\", \"English_1\", \"Unit_2\")") == 2);
                }
                finally
                {
                    // Restored in finally so later tests write to the real standard output.
                    dup2(stdout, 1);
                    close(file);
                }
                // The line names TestClient, the root set in App's constructor, and carries the
                // arguments the client was started with.
                Assert.Contains("TestClient \"unittest\" \"http://127.0.0.1:18080/\" \"student5\" \"S005\" \"Course/English_1/Unit_2/Test/M2\" \"C2026A\"", File.ReadAllText(output));
                // Unlike the paper test, the menu stays enabled for a machine test.
                Assert.True(App.Get(main, () => ((MenuStrip)App.Field(main, "SysMenu")).Enabled));
            }
        }
    }
}
