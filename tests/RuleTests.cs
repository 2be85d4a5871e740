/*
 * These tests drive the client through the App harness, with one App per test in a using block.
 * Each test logs a user in, acts on the UI thread through App.Post, Do or Get, and polls with
 * App.Until until a condition holds. Assertions read UI state by reflection (App.Field, App.Timer,
 * App.Text) and the service calls recorded in app.Log, counted with app.Count. Some tests first
 * set server state through CommonService. Several change shared static state: ACTIVATION_URI,
 * WinContext.OpenTest and Properties.Settings.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using LearningCenter.CommonSvr;
using Xunit;

namespace LearningCenter.Tests
{
    /// <summary>The rules, branches and error paths that the jobs rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void LoginRefusesAnEmptyAccountAndEndsAfterTheLastWrongTry()
        {
            using (App app = new App())
            {
                // An empty account is refused in the client, so no UserLogin call reaches the log.
                app.Login("", "pass1");
                Assert.Equal("请输入帐号", App.Message());
                Assert.DoesNotContain("UserLogin", app.Log);
                // Three wrong passwords each give the same message, and the app has ended after
                // the third.
                for (int i = 0; i < 3; i++)
                {
                    app.Login("student1", "wrong");
                    Assert.Equal("帐号或密码错误", App.Message());
                }
                Assert.True(app.Ended);
                // The log masks the password as *** and records a null result, so a count of 3
                // shows that every try reached the service.
                Assert.Equal(3, app.Count("UserLogin(\"student1\", \"***\") => null"));
                // No menu is ever fetched, because no login succeeded.
                Assert.DoesNotContain("GetMenuTable", app.Log);
            }
        }

        [Fact]
        public void WebLaunchLogsInWithItsTicketAndClosesTheBrowserWindow()
        {
            string ticket;
            // A real login supplies the session token that the launch URI and the window title
            // both carry.
            using (CommonService service = new CommonService())
                ticket = service.UserLogin("student2", "pass2").SessionToken;
            string title = ticket + " - Microsoft Internet Explorer";
            // An xmessage window is opened whose title is the ticket followed by the browser
            // suffix, so the client can find it by that exact title.
            using (Process browser = Process.Start("xmessage", "-title \"" + title + "\" hi"))
            {
                // Wait until the window exists, so the client cannot start before there is a
                // window to close.
                App.Until(() => App.FindWindow(null, title) != IntPtr.Zero);
                // The ticket is passed as the st query parameter of the activation URI.
                Environment.SetEnvironmentVariable("ACTIVATION_URI", "http://127.0.0.1:18080/LearningCenter/LearningCenter.application?st=" + ticket);
                try
                {
                    using (App app = new App())
                    {
                        MainForm main = App.Form<MainForm>();
                        // The account label is filled from GetUserInfo, called with the ticket
                        // instead of a password login.
                        App.Until(() => App.Text(main, "lblAccount") == "当前帐户: 李四");
                        Assert.Contains("GetUserInfo(\"" + ticket + "\")", app.Log);
                        // The xmessage process must exit within 10 seconds, which shows that the
                        // client closed its window.
                        Assert.True(browser.WaitForExit(10000));
                    }
                }
                finally
                {
                    // Clearing the variable in finally keeps later tests from launching with this
                    // ticket.
                    Environment.SetEnvironmentVariable("ACTIVATION_URI", null);
                    if (!browser.HasExited) browser.Kill();
                }
            }
        }

        [Fact]
        public void ToolbarButtonOpensItsMenuPageAndBackAndForwardFollowTheHistory()
        {
            using (App app = new App())
            {
                MainForm main = app.Main("student1");
                ToolStrip tools = (ToolStrip)App.Field(main, "SysTools");
                Func<string, ToolStripButton> button = text => tools.Items.OfType<ToolStripButton>().First(b => b.Text == text);
                // The toolbar button and its menu item point at each other through Tag in both
                // directions.
                Assert.Same(MenuHelper.GetMenuItem(MenuHelper.MENU_PREV), button("后退").Tag);
                Assert.Same(button("后退"), MenuHelper.GetMenuItem(MenuHelper.MENU_PREV).Tag);
                // Wait for the first page to load with Back still disabled, because the history is
                // empty.
                App.Until(() => App.Get(main, () => App.Browser(main).Document != null && !button("后退").Enabled));
                App.Post(main, () => button("通知").PerformClick());
                App.Until(() => App.Get(main, () => App.Browser(main).Url.AbsolutePath.EndsWith("/notice.aspx") && button("后退").Enabled));
                // Clicking the menu item behind the same button opens notice.aspx a second time.
                App.Post(main, () => ((ToolStripMenuItem)button("通知").Tag).PerformClick());
                // Two GETs with a nocache parameter show that the repeat navigation reached the
                // server.
                App.Until(() => app.Count("GET /LearningCenter/notice.aspx?nocache=") == 2);
                // The first Back stays on notice.aspx, because the two newest history entries are
                // the same page, and Forward becomes enabled.
                App.Post(main, () => button("后退").PerformClick());
                App.Until(() => App.Get(main, () => App.Browser(main).Url.AbsolutePath.EndsWith("/notice.aspx") && button("前进").Enabled));
                App.Post(main, () => button("后退").PerformClick());
                // The second Back reaches clientlogin.aspx, the first page, where Back is disabled
                // again.
                App.Until(() => App.Get(main, () => App.Browser(main).Url.AbsolutePath.EndsWith("/clientlogin.aspx") && !button("后退").Enabled));
                App.Post(main, () => button("前进").PerformClick());
                App.Until(() => App.Get(main, () => App.Browser(main).Url.AbsolutePath.EndsWith("/notice.aspx")));
            }
        }

        [Fact]
        public void ClassWithoutGradeShowsNoAssistResourcesAndTimesNothing()
        {
            using (App app = new App())
            {
                MainForm main = app.Main("student2");
                ToolStripItemCollection assist = MenuHelper.GetMenuItem(MenuHelper.MENU_ASSIST).DropDownItems;
                // For a class without a grade, the assist menu holds only the resource centre
                // item.
                Assert.Equal(new[] { "资源中心" }, App.Get(main, () => assist.Cast<ToolStripItem>().Select(i => i.Text).ToArray()));
                // Neither timer runs, so no study time is reported.
                Assert.False(App.Timer(main, "tTimer").Enabled || App.Timer(main, "tAlive").Enabled);
                Assert.DoesNotContain("AddStudentStutyTimeInfo", app.Log);
            }
        }

        [Fact]
        public void TestButtonIsHiddenForAUnitWithoutTestOrWhenTestsAreClosed()
        {
            // Move student10 to course C2026B on the server before the client logs in, so the
            // client loads that course.
            using (CommonService service = new CommonService())
                service.SwitchCourse(service.UserLogin("student10", "pass10").SessionToken, "C2026B");
            using (App app = new App())
            {
                MainForm main = app.Main("student10");
                ToolStripButton button = (ToolStripButton)App.Field(main, "btnTest");
                // With tests opened, Unit_2 shows the test button and Unit_1 hides it.
                WinContext.OpenTest = "true";
                app.OpenUnit(main, "English_2", "Unit_2");
                App.Until(() => App.Get(main, () => button.Visible));
                app.OpenUnit(main, "English_2", "Unit_1");
                App.Until(() => App.Get(main, () => !button.Visible));
                // For Unit_1 the client never asks UnitTestDone, so the button is hidden before
                // that check.
                Assert.DoesNotContain("UnitTestDone(\"" + app.Token + "\", \"C2026B\", \"English_2\", \"Unit_1\")", app.Log);
                WinContext.OpenTest = "close";
                app.OpenUnit(main, "English_2", "Unit_2");
                // Wait for the second GetTestControlType for Unit_2, so the visibility check has
                // run again under "close" before asserting.
                App.Until(() => app.Count("GetTestControlType(\"C2026B\", \"English_2\", \"Unit_2\")") == 2);
                Assert.False(App.Get(main, () => button.Visible));
            }
        }

        [Fact]
        public void PaperIsSubmittedByItselfWhenTheTimeRunsOut()
        {
            using (App app = new App())
            {
                MainForm main = app.Main("student7");
                WinContext.OpenTest = "true";
                app.OpenUnit(main, "English_1", "Unit_1");
                App.StartTest(main);
                App.Until(() => App.Get(main, () => App.Timer(main, "tTesting").Enabled && App.Browser(main).Document != null));
                // The network is cut before time runs out, so the automatic submission fails
                // first.
                App.Network(false);
                // Setting the private TestTime counter to 59 on the UI thread brings on the
                // time-out path.
                App.Do(main, () => typeof(MainForm).GetField("TestTime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(main, 59));
                Assert.Equal("考试时间已到，提交试卷", App.Message());
                // Cancelling the network failure dialog leads, once the network is back, to the
                // time-up notice and a retry.
                Assert.Equal("网络链接故障，导致试卷无法提交", App.Message(DialogResult.Cancel));
                App.Network(true);
                Assert.Equal("考试时间已到，提交试卷", App.Message());
                // The retried submission carries the fixed answers for paper P1.
                app.WaitLog("SubmitAnswer(\"" + app.Token + "\", \"C2026A\", \"English_1\", \"Unit_1\", \"P1\", \"Q1=B;Q2=A;Q3=D\", \"62\")");
                // Wait until a second visible MainForm appears after the submission.
                App.WaitFor(() => Application.OpenForms.OfType<MainForm>().FirstOrDefault(f => f != main && f.Visible));
            }
        }

        [Fact]
        public void TestStartCancelStartsNothingAndAMissingMachineClientLeavesMenusUsable()
        {
            using (App app = new App())
            {
                MainForm main = app.Main("student1");
                app.OpenUnit(main, "English_1", "Unit_2");
                ToolStripButton button = (ToolStripButton)App.Field(main, "btnTest");
                App.Until(() => App.Get(main, () => button.Visible));
                App.Post(main, () => button.PerformClick());
                TestStartForm start = App.Form<TestStartForm>();
                Assert.Contains("测试时间为 1 分钟", App.Get(start, () => ((Label)App.Field(start, "lblInfo")).Text));
                // Cancelling the start dialog must not request a test name.
                App.Post(start, () => start.DialogResult = DialogResult.Cancel);
                App.Until(() => !start.Visible);
                Assert.DoesNotContain("RequestTestName", app.Log);
                // This setting is not restored here, so it stays pointed at a missing client root
                // for later tests.
                Properties.Settings.Default["NPTest_Client_Root"] = "/nonexistent/";
                App.Post(main, () => button.PerformClick());
                start = App.Form<TestStartForm>();
                App.Post(start, () => start.DialogResult = DialogResult.OK);
                Assert.Equal("机考客户端不存在", App.Message());
                // After the error, the menu is enabled again, the study timer runs and closing is
                // allowed.
                App.Until(() => App.Get(main, () => ((MenuStrip)App.Field(main, "SysMenu")).Enabled && App.Timer(main, "tTimer").Enabled));
                Assert.Equal(WinContext.AllowCloseType.True, WinContext.AllowClose);
            }
        }

        [Fact]
        public void AboutShowsTheVersionFromTheConfigTable()
        {
            using (App app = new App())
            {
                MainForm main = app.Main("student1");
                App.Post(main, () => MenuHelper.GetMenuItem(MenuHelper.MENU_ABOUT).PerformClick());
                AboutForm about = App.Form<AboutForm>();
                // The About label ends with the version read from the configuration table.
                Assert.EndsWith("版本：2.0.1", App.Get(about, () => ((Label)App.Field(about, "lblVersion")).Text));
                App.Post(about, () => about.DialogResult = DialogResult.OK);
                App.Until(() => !about.Visible);
            }
        }
    }
}
