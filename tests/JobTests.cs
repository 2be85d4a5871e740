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
        [DllImport("User32.dll")]
        private static extern IntPtr FindWindow(string className, string windowName);

        [Fact]
        public void StartShowsTheLoginAndASecondStartEnds()
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "LearningCenter.exe") { UseShellExecute = false };
            long logStart = App.LogLength;
            using (Process first = Process.Start(start))
            {
                try
                {
                    App.Until(() => FindWindow(null, "新理念大学英语学习大厅") != IntPtr.Zero);
                    Assert.Contains("GetConfigTable()", App.LogSince(logStart));
                    using (Process second = Process.Start(start))
                    {
                        Assert.True(second.WaitForExit(15000));
                        Assert.False(first.HasExited);
                    }
                }
                finally
                {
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
                app.WaitLog("AddStudentStutyTimeInfo(\"" + app.Token + "\", \"C2026A\", \"0\", \"\", \"\")");
                Assert.Equal("当前帐户: 张三", App.Text(main, "lblAccount"));
                Assert.Equal("当前班级: 2026级 英语一班", App.Text(main, "lblClass"));
                App.Until(() => App.Get(main, () => App.Browser(main).Url.ToString()).EndsWith("clientlogin.aspx?st=" + app.Token));
                App.Do(main, () => App.Timer(main, "tAlive").Interval = 300);
                App.Until(() => app.Count("updateAlive(\"C2026A#S001\")") >= 2);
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
                Assert.Contains("DownloadLearnInfo(\"" + token + "\", \"C2026A\", \"English_1\", \"Unit_1\") => <infos />", app.Log);
                App.Until(() => App.Text(main, "lblLearnTime") == "时间: 00:03 / 01:00");
                App.Do(main, () => App.Timer(main, "tInfoUploader").Interval = 1000);
                Match upload = App.WaitFor(() =>
                {
                    Match m = Regex.Match(app.Log, "UpdateLearnInfo\\(\"<learninfo classNo=\"C2026A\" material=\"English_1\" unit=\"Unit_1\" account=\"student3\" costTime=\"(\\d+)\" [^>]*>progress=(\\d+)</learninfo>");
                    return m.Success ? m : null;
                });
                Assert.True(int.Parse(upload.Groups[1].Value) >= 3);
                progress = int.Parse(upload.Groups[2].Value);
                Assert.True(progress >= 3);
                app.WaitLog("UpdateStudentStudyEndTime(\"" + token + "\"");
            }
            using (App app = new App())
            {
                MainForm main = app.Main("student3");
                app.OpenUnit(main, "English_1", "Unit_1");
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
                App.Post(auth, () => ((Button)App.Field(auth, "btnOK")).PerformClick());
                Assert.Equal("请输入授权码", App.Message());
                Assert.DoesNotContain("SetStuMaterialAuth", app.Log);
                App.Post(auth, () =>
                {
                    ((TextBox)App.Field(auth, "txtCode")).Text = "ABC-123";
                    ((Button)App.Field(auth, "btnOK")).PerformClick();
                });
                Assert.Equal("授权码错误", App.Message());
                Assert.Contains("SetStuMaterialAuth(\"" + app.Token + "\", \"English_1\", \"ABC-123\") => 1", app.Log);
                App.Post(auth, () => ((Button)App.Field(auth, "btnCancel")).PerformClick());
                App.Until(() => !auth.Visible);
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
                App.Post(main, () => MenuHelper.GetMenuItem(MenuHelper.MENU_ASSIST).DropDownItems.Cast<ToolStripItem>().Last().PerformClick());
                app.WaitLog("GET /LearningCenter/Assist/Listening/Anim_2/Course/Main.htm");
                app.WaitLog("AddStudentStutyTimeInfo(\"" + app.Token + "\", \"C2026A\", \"2\", \"\", \"\")");
                App.Do(main, () => App.Timer(main, "tInfoUploader").Interval = 2000);
                app.WaitLog("UpdateAssistLearnInfo(\"<assistlearninfo classNo=\"C2026A\" assist=\"Listening\" unit=\"Anim_2\" account=\"student1\" costTime=\"");
                Assert.DoesNotMatch("costTime=\"0\"", app.Log.Substring(app.Log.IndexOf("UpdateAssistLearnInfo")));
            }
        }

        /// <summary>Gives the account the learn time of a unit, as an earlier session would have.</summary>
        private static void Learned(App app, string account, string unit)
        {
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
                App.Do(main, () => App.Timer(main, "tButtonAction").Interval = 20);
                app.OpenUnit(main, "English_1", "Unit_1");
                App.Until(() => App.Get(main, () => button.Visible && App.Timer(main, "tButtonAction").Enabled));
                App.Until(() => App.Get(main, () => !App.Timer(main, "tButtonAction").Enabled));
                app.OpenUnit(main, "Placement_Test", "Unit_1");
                App.Until(() => App.Get(main, () => !button.Visible));
                app.OpenUnit(main, "English_1", "Unit_1");
                App.Until(() => App.Get(main, () => button.Visible));
                Assert.False(App.Get(main, () => App.Timer(main, "tButtonAction").Enabled));
            }
        }
    }
}
