/*
 * Holds the client's process-wide state as static members: the logged-in user, student and class,
 * the learning records being timed, and settings loaded once from the server's configuration text.
 * Init must run before these settings are relied on. Most other methods wrap a CommonService call,
 * each creating and disposing its own service instance. The session-bound ones pass CurrentUser's
 * session token, so they need CurrentUser set after login. Errors are appended to log.txt beside
 * the executable. Several calls treat a server message saying the user does not exist as a login
 * from elsewhere and shut the application down.
 */
using System;


using System.Text;
using System.Security.Cryptography;
using System.Xml;
using System.Management;
using System.Net.Sockets;
using System.Windows.Forms;

namespace LearningCenter
{
    class WinContext
    {
        private static CommonSvr.User _currentUser;
        /// <summary>
        /// Web login ticket read from the activation URL in Program.Main; stays null when none was
        /// supplied.
        /// </summary>
        private static string _weblogin_st;
        private static CommonSvr.Student _currentStudent;
        private static CommonSvr.Class _currentClass;
        /// <summary>
        /// Close-handling mode; the lost-session paths below set Exit right before calling
        /// Application.Exit.
        /// </summary>
        internal enum AllowCloseType
        {
            True,
            False,
            Exit
        }
        private static AllowCloseType _allowClose = AllowCloseType.True;

        /// <summary>
        /// Learning record being timed; UpdateLearnInfo does nothing while it is null or its
        /// StartTime is DateTime.MinValue.
        /// </summary>
        private static LearnInfo _currentLearnInfo = null;
        private static AssistLearnInfo _currentAssistLearnInfo = null;
        /// <summary>
        /// Only loads configuration; exceptions from the service call or from parsing propagate, so
        /// Program.Main can report a connection failure.
        /// </summary>
        public static void Init()
        {
            LoadConfig();
        }
        public static CommonSvr.User CurrentUser
        {
            get
            {
                return _currentUser;
            }
            set
            {
                _currentUser = value;
            }
        }

        public static string WebLogin_ST
        {
            get { return _weblogin_st; }
            set { _weblogin_st = value; }
        }

        public static CommonSvr.Student CurrentStudent
        {
            get
            {
                return _currentStudent;
            }
            set
            {
                _currentStudent = value;
            }
        }

        public static CommonSvr.Class CurrentClass
        {
            get
            {
                return _currentClass;
            }
            set
            {
                _currentClass = value;
            }
        }

        /// <summary>
        /// 重试登陆的最大次数
        /// </summary>
        public static int MaxLoginTryCount = 5;
        /// <summary>
        /// Cookie的过期时间，单位：分
        /// </summary>
        public static int LoginCookieExpireTime = 15;
        /// <summary>
        /// 注册类型 open 开放  close 关闭
        /// </summary>
        public static string RegisteType = "close";
        /// <summary>
        /// 选课类型 manual 手动  auto 自动
        /// </summary>
        public static string ChooseType = "auto";
        /// <summary>
        /// 闲置退出时间，单位：分
        /// </summary>
        public static int AFKTime = 60;

        /// <summary>
        /// 是否开启测试
        /// </summary>
        public static string OpenTest = "false";

        /// <summary>
        /// UDP endpoint for SendLoginInfo; these defaults stay in effect unless the configuration
        /// text overrides them.
        /// </summary>
        public static int LoginDataServerPort = 54321;
        public static string LoginDataServer = "Upgrade.learnhost.example";
        public static bool OpenAcceleratorTest = false;
        /// <summary>
        /// 课本课程资源根路径
        /// </summary>
        public static Uri CourseRoot = null;

        /// <summary>
        /// 试题资源（TestLet）根路径
        /// </summary>
        public static Uri TestSheetRoot = null;

        /// <summary>
        /// 配音等资源根路径
        /// </summary>
        public static Uri AssistResourceRoot = null;

        /// <summary>
        /// Set from configuration; UploadClientInfo sends log.txt only when this is true.
        /// </summary>
        public static bool UploadClientLog = false;
        public static string SchoolName = null;
        public static string USBKey = null;

        /// <summary>
        /// Reads the configuration as alternating key and value tokens. The text is split on colons
        /// and line breaks with empty pieces dropped, so "AFKTime:30\r\nOpenTest:true" gives
        /// AFKTime, 30, OpenTest, true and sets AFKTime to 30 and OpenTest to "true". Keys not
        /// listed in the switch are skipped.
        /// </summary>
        private static void LoadConfig()
        {
            using (CommonSvr.CommonService service = new LearningCenter.CommonSvr.CommonService())
            {
                string strConfig = service.GetConfigTable();
                string[] sps = strConfig.Split(new char[] { ':', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                // Steps two tokens at a time; a value holding a raw colon would shift every later
                // pair, which is why URL values arrive with their colons escaped.
                for (int i = 0; i < sps.Length; i += 2)
                {
                    string key = sps[i];
                    string value = sps[i + 1];
                    switch (key)
                    {
                        case "MaxLoginTryCount":
                            // A non-numeric value is ignored and the default above stays.
                            try { MaxLoginTryCount = Convert.ToInt32(value); }
                            catch { }
                            break;
                        case "LoginCookieExpireTime":
                            try { LoginCookieExpireTime = Convert.ToInt32(value); }
                            catch { }
                            break;
                        case "RegisteType":
                            RegisteType = value;
                            break;
                        case "ChooseType":
                            ChooseType = value;
                            break;
                        case "AFKTime":
                            try { AFKTime = Convert.ToInt32(value); }
                            catch { }
                            break;
                        case "AssistResourceRoot":
                            AssistResourceRoot = new Uri(value.Replace("&0;", ":").Replace("&1;", "&"));
                            break;
                        case "CourseRoot":
                            CourseRoot = new Uri(value.Replace("&0;", ":").Replace("&1;", "&"));
                            break;
                        case "OpenTest":
                            OpenTest = value;
                            break;
                        case "UploadClientLog":
                            try { UploadClientLog = Convert.ToBoolean(value); }
                            catch { }
                            break;
                        case "SchoolName":
                            SchoolName = value;
                            break;
                        case "TestSheetRoot":
                            TestSheetRoot = new Uri(value.Replace("&0;", ":").Replace("&1;", "&"));
                            break;
                        case "USBKey":
                            USBKey = value;
                            break;
                        case "LoginDataServer":
                            LoginDataServer = value;
                            break;
                        case "LoginDataServerPort":
                            // Unlike the other numeric settings, this conversion has no catch, so
                            // a non-numeric port makes Init throw.
                            LoginDataServerPort = Convert.ToInt32(value);
                            break;
                        case "OpenAcceleratorTest":
                            try { OpenAcceleratorTest = Convert.ToBoolean(value); }
                            catch { }
                            break;
                        case "NpelsVersion":
                            NpelsVersion = value;
                            break;
                    }
                }
            }
        }
        public static Uri ServerRoot
        {
            get
            {
                string address = LearningCenter.Properties.Settings.Default.LearningCenter_CommonSvr_CommonService;
                Uri us = new Uri(address);
                if (us.Segments.Length < 2)
                {
                    return new Uri(us.Scheme + "://" + us.Authority + "/");
                }
                return new Uri(us.Scheme + "://" + us.Authority + us.Segments[0] + us.Segments[1]);
            }
        }

        /// <summary>
        /// Read from the application's config file on each access; null when the LocalResource key
        /// is absent.
        /// </summary>
        public static string LocalResource
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["LocalResource"];
            }
        }

        /// <summary>
        /// Writes five separate lines, each through its own append to the log file.
        /// </summary>
        public static void LogClientError(Exception ex)
        {
            LogMessage(System.DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]"));
            LogMessage(ex.GetType().FullName);
            LogMessage(ex.Message);
            LogMessage(ex.Source);
            LogMessage(ex.StackTrace);
        }

        public static void LogClientMessage(string Message)
        {
            LogMessage(System.DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]"));
            LogMessage(Message);
        }

        /// <summary>
        /// Opens log.txt in the executable's folder in append mode for every line and closes it
        /// again; any I/O error is swallowed, so logging never throws.
        /// </summary>
        private static void LogMessage(string Message)
        {
            try
            {
                string appDir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                string logpath = System.IO.Path.Combine(appDir, "log.txt");
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(logpath, true))
                {
                    sw.WriteLine(Message);
                }
            }
            catch { }
        }

        /// <summary>
        /// 0:True,1:False,2:Exit
        /// </summary>
        public static AllowCloseType AllowClose
        {
            get { return _allowClose; }
            set { WinContext._allowClose = value; }
        }

        public static string CurrentTestType = "paper";
        public static LearnInfo CurrentLearnInfo
        {
            get { return WinContext._currentLearnInfo; }
            set { WinContext._currentLearnInfo = value; }
        }
        public static AssistLearnInfo CurrentAssistLearnInfo
        {
            get { return WinContext._currentAssistLearnInfo; }
            set { WinContext._currentAssistLearnInfo = value; }
        }

        /// <summary>
        /// Set from the NpelsVersion configuration key; stays empty when the key is absent.
        /// </summary>
        public static string NpelsVersion = string.Empty;
        private static UnitSetup _currentUnitSetup;

        public static UnitSetup CurrentUnitSetup
        {
            get { return WinContext._currentUnitSetup; }
            set { WinContext._currentUnitSetup = value; }
        }

        /// <summary>
        /// Asks the server whether the unit under test is done, taking that unit as the last entry
        /// of RelatedUnits. Returns false when there is no unit setup or no related units, and
        /// false after any service error.
        /// </summary>
        public static bool IsCurrentUnitTestDone
        {
            get
            {
                if (CurrentUnitSetup == null || CurrentUnitSetup.RelatedUnits==null) return false;
                var underTestUnitSetup = CurrentUnitSetup.RelatedUnits[CurrentUnitSetup.RelatedUnits.Length - 1];
                try
                {
                    using (CommonSvr.CommonService service = new LearningCenter.CommonSvr.CommonService())
                    {
                        return service.UnitTestDone(WinContext.CurrentUser.SessionToken, WinContext.CurrentClass.ClassNo,
                                                    CurrentLearnInfo.MaterialName, underTestUnitSetup.Name);
                    }
                }
                catch (Exception ex)
                {
                    WinContext.LogClientError(ex);
                    // A server error whose message contains the user-does-not-exist text is
                    // treated as the account being logged in on another machine. Close checks are
                    // flagged off, the user is told, AllowClose becomes Exit and the application
                    // exits.
                    if (ex.Message.IndexOf("用户不存在")>0)
                    {
                        FormCloseWithoutCheck = true;
                        MessageBox.Show("您的帐号在其他机器上登录");
                        WinContext.AllowClose = WinContext.AllowCloseType.Exit;
                        Application.Exit();
                    }
                    return false;
                }
            }
        }


        /// <summary>
        /// Sends the current record to the server and stores the cost time the server returns. With
        /// isTick, the start time is reset to the server clock so the next report covers the next
        /// span. Otherwise it becomes DateTime.MinValue, which stops further reports until a new
        /// start time is set. Errors are only logged.
        /// </summary>
        internal static void UpdateLearnInfo(bool isTick)
        {
            if (CurrentLearnInfo != null && CurrentLearnInfo.StartTime != DateTime.MinValue)
            {
                try
                {
                    using (CommonSvr.CommonService service = new LearningCenter.CommonSvr.CommonService())
                    {
                        CurrentLearnInfo.CostTime = service.UpdateLearnInfo(
                                    CurrentLearnInfo.ToString(), WinContext.CurrentUser.SessionToken);
						if (isTick)
						{
							CurrentLearnInfo.StartTime = Convert.ToDateTime(service.GetServerCurrentTime());
						}
						else
						{
							CurrentLearnInfo.StartTime = DateTime.MinValue;
						}
                    }
                }
                catch (Exception ex) { WinContext.LogClientError(ex); }
            }
        }       

        /// <summary>
        /// Same reporting cycle as UpdateLearnInfo, applied to the assist learning record and its
        /// own server call.
        /// </summary>
        internal static void UpdateAssistLearnInfo(bool isTick)
        {
            if (CurrentAssistLearnInfo != null && CurrentAssistLearnInfo.StartTime != DateTime.MinValue)
            {
                try
                {
                    using (CommonSvr.CommonService service = new LearningCenter.CommonSvr.CommonService())
                    {
                        CurrentAssistLearnInfo.CostTime = service.UpdateAssistLearnInfo(
                                    CurrentAssistLearnInfo.ToString(), WinContext.CurrentUser.SessionToken);
						if (isTick)
						{
                            CurrentAssistLearnInfo.StartTime = Convert.ToDateTime(service.GetServerCurrentTime());
						}
						else
						{
                            CurrentAssistLearnInfo.StartTime = DateTime.MinValue;
						}
                    }
                }
                catch (Exception ex) { WinContext.LogClientError(ex); }
            }
        }

        /// <summary>
        /// Uploads the whole of log.txt when UploadClientLog is on; a missing file means nothing is
        /// sent.
        /// </summary>
        internal static void UploadClientInfo()
        {
            try
            {
                using (CommonSvr.CommonService service = new LearningCenter.CommonSvr.CommonService())
                {
                    // 上传系统日志
                    if (UploadClientLog)
                    {
                        // Upload and read failures are logged here, so the outer catch only sees
                        // errors from creating or disposing the service.
                        try
                        {
                            string appDir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                            string logpath = System.IO.Path.Combine(appDir, "log.txt");
                            string sLog = string.Empty;
                            if (System.IO.File.Exists(logpath))
                            {
                                using (System.IO.StreamReader sr = new System.IO.StreamReader(logpath))
                                {
                                    sLog = sr.ReadToEnd();
                                }
                                service.UploadClientLog(sLog, WinContext.CurrentUser.SessionToken);
                            }
                        }
                        catch (Exception ex) { WinContext.LogClientError(ex); }
                    }
                }
            }
            catch (Exception ex) {
                // Only the user-does-not-exist error is passed on to the caller; everything else
                // is logged and swallowed.
                if (ex.Message.IndexOf("用户不存在") > 0)
                {
                    throw ex;
                }
                WinContext.LogClientError(ex);
            }
        }

        internal static void UploadLearnTime()
        {
        }

		

		/// <summary>
		/// Loads every learninfo element anywhere in the XML into a LearnInfo and hands it to
		/// LearnInfo.SetLearnInfo. Each element needs account, classNo, costTime, material and unit
		/// attributes. A missing attribute throws NullReferenceException and a non-numeric costTime
		/// throws FormatException, which stops the load partway with earlier records already set.
		/// </summary>
		internal static void InitLearnInfo(string LearnInfoXml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(LearnInfoXml);
			XmlNodeList xnLearnInfoList = doc.SelectNodes("//learninfo");
			LearnInfo learnInfo;
			foreach (XmlElement xe in xnLearnInfoList)
			{
				learnInfo = new LearnInfo();
				learnInfo.Account = xe.Attributes["account"].Value;
				learnInfo.ClassNo = xe.Attributes["classNo"].Value;
				learnInfo.Comment = xe.InnerText;
				learnInfo.CostTime = Convert.ToInt32(xe.Attributes["costTime"].Value);
				learnInfo.MaterialName = xe.Attributes["material"].Value;
				learnInfo.UnitName = xe.Attributes["unit"].Value;
				// Marked clean because it was just loaded from the server's data.
				learnInfo.IsDirty = false;
                LearnInfo.SetLearnInfo(learnInfo);
			}
		}


        /// <summary>
        /// Reads the same learninfo layout as InitLearnInfo, but maps material to AssistName and
        /// ignores the element text.
        /// </summary>
        internal static void InitAssistLearnInfo(string AssistLearnInfoXml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(AssistLearnInfoXml);
            XmlNodeList xnLearnInfoList = doc.SelectNodes("//learninfo");
            AssistLearnInfo learnInfo;
            foreach (XmlElement xe in xnLearnInfoList)
            {
                learnInfo = new AssistLearnInfo();
                learnInfo.Account = xe.Attributes["account"].Value;
                learnInfo.ClassNo = xe.Attributes["classNo"].Value;
                learnInfo.CostTime = Convert.ToInt32(xe.Attributes["costTime"].Value);
                learnInfo.AssistName = xe.Attributes["material"].Value;
                learnInfo.UnitName = xe.Attributes["unit"].Value;
                AssistLearnInfo.SetAssistLearnInfo(learnInfo);
            }
        }

        /// <summary>
        /// Closes the open study-time record, if any, before ending the server session; errors are
        /// only logged.
        /// </summary>
        internal static void UserLogout()
        {
            try
            {
                using (CommonSvr.CommonService service = new LearningCenter.CommonSvr.CommonService())
                {
                    if(CurrentStudyTimeInfoID!=-1)
                        service.UpdateStudentStudyEndTime(WinContext.CurrentUser.SessionToken, CurrentStudyTimeInfoID);
                    service.UserLogout(WinContext.CurrentUser.SessionToken);
                }
            }
            catch (Exception ex) { WinContext.LogClientError(ex); }
        }

        /// <summary>
        /// -1 means no study-time record is open; AddStatTimeInfo and ChangeStatTimeInfo set it,
        /// and the update calls skip the server when it is -1.
        /// </summary>
        public static long CurrentStudyTimeInfoID = -1;
        public static StatType CurrentStatType = StatType.LearningCenter;
        /// <summary>
        /// Opens a study-time record for the given activity and remembers its id. A class without a
        /// GradeName gets no record and -1. A service failure returns Int64.MinValue, which callers
        /// can tell apart from -1, while CurrentStudyTimeInfoID keeps its earlier value and
        /// CurrentStatType has already changed.
        /// </summary>
        internal static long AddStatTimeInfo(StatType stattype,string materialName,string unitName)
        {
            using (CommonSvr.CommonService service = new CommonSvr.CommonService())
            {
                try
                {
                    CurrentStatType = stattype;
                    if (CurrentClass.GradeName != null)
                        CurrentStudyTimeInfoID = service.AddStudentStutyTimeInfo(WinContext.CurrentUser.SessionToken, CurrentClass.ClassNo, (int)CurrentStatType, materialName, unitName);
                    else CurrentStudyTimeInfoID = -1;
                    return CurrentStudyTimeInfoID;
                }
                catch (Exception ex)
                {
                    WinContext.LogClientError(ex);
                    if (ex.Message.IndexOf("用户不存在") > 0)
                    {
                        FormCloseWithoutCheck = true;
                        MessageBox.Show("您的帐号在其他机器上登录");
                        WinContext.AllowClose = WinContext.AllowCloseType.Exit;
                        Application.Exit();
                    }
                    return Int64.MinValue;
                }
            }
        }

        /// <summary>
        /// Cast to int when sent to the server, so the order gives LearningCenter 0, MaterialStudy
        /// 1, AssistStudy 2 and Test 3.
        /// </summary>
        internal enum StatType
        {
            LearningCenter,
            MaterialStudy,
            AssistStudy,
            Test
        }


        /// <summary>
        /// Extends the open record's end time and replaces the stored id with whatever the server
        /// returns; with no open record it returns -1 without calling the server. Failures return
        /// Int64.MinValue.
        /// </summary>
        internal static long UpdateStatTimeInfo()
        {
            using (CommonSvr.CommonService service = new CommonSvr.CommonService())
            {
                try
                {
                    if (CurrentStudyTimeInfoID != -1)
                        CurrentStudyTimeInfoID = service.UpdateStudentStudyEndTime(WinContext.CurrentUser.SessionToken, CurrentStudyTimeInfoID);
                    return CurrentStudyTimeInfoID;
                }
                catch (Exception ex) {
                    WinContext.LogClientError(ex);
                    if (ex.Message.IndexOf("用户不存在") > 0)
                    {
                        FormCloseWithoutCheck = true;
                        MessageBox.Show("您的帐号在其他机器上登录");
                        WinContext.AllowClose = WinContext.AllowCloseType.Exit;
                        Application.Exit();
                    }
                    return Int64.MinValue;
                }
            }
        }

        /// <summary>
        /// Ends the open record, then opens a new one as AddStatTimeInfo does. If the end call
        /// succeeds but the open call throws, the old id stays stored and Int64.MinValue is
        /// returned.
        /// </summary>
        internal static long ChangeStatTimeInfo(StatType statType, string materialName, string unitName)
        {
            using (CommonSvr.CommonService service = new CommonSvr.CommonService())
            {
                try
                {
                    if (CurrentStudyTimeInfoID != -1)
                        service.UpdateStudentStudyEndTime(WinContext.CurrentUser.SessionToken, CurrentStudyTimeInfoID);
                    CurrentStatType = statType;
                    if (CurrentClass.GradeName != null)
                        CurrentStudyTimeInfoID = service.AddStudentStutyTimeInfo(WinContext.CurrentUser.SessionToken, CurrentClass.ClassNo, (int)CurrentStatType, materialName, unitName);
                    else CurrentStudyTimeInfoID = -1;
                    return CurrentStudyTimeInfoID;
                }
                catch (Exception ex)
                {
                    WinContext.LogClientError(ex);
                    if (ex.Message.IndexOf("用户不存在") > 0)
                    {
                        FormCloseWithoutCheck = true;
                        MessageBox.Show("您的帐号在其他机器上登录");
                        WinContext.AllowClose = WinContext.AllowCloseType.Exit;
                        Application.Exit();
                    }
                    return Int64.MinValue;
                }
            }
        }

        public enum MaterialAuthType
        { 
            OneBookOneCode = 1,
            FixedCode=2
        }
        public enum MaterialAuthStatus
        {
            Passed=0,
            CodeError=1,
            Used=2,
            OtherError=3,
            Submited=10
        }


        /// <summary>
        /// Both timestamps take the local time when WinContext is first used, not when they are
        /// later read.
        /// </summary>
        public static DateTime LastStart=DateTime.Now;

        public enum TestControlType
        { 
            Timer=1,
            Manpower=2
        }

        /// <summary>
        /// Converts the server's time text using the client's current culture settings.
        /// </summary>
        internal static DateTime GetServerCurrentTime()
        {
            using (CommonSvr.CommonService service = new CommonSvr.CommonService())
            {
                return Convert.ToDateTime(service.GetServerCurrentTime());
            }
        }

        public static DateTime PrevTime = DateTime.Now;

        /// <summary>
        /// Reports this machine to the login data server as SchoolName-USBKey-MAC encoded in UTF-16
        /// and sent as one UDP datagram. The MAC comes from the first adapter WMI lists with IP
        /// enabled and stays empty if there is none. Send failures are swallowed after closing the
        /// client.
        /// </summary>
        public static void SendLoginInfo()
        {
            string macaddress="";
            ManagementObjectSearcher query = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection queryCollection = query.Get();
            foreach (ManagementObject mo in queryCollection)
            {
                // The WMI boolean prints as "True", so this picks adapters that have IP enabled.
                if (mo["IPEnabled"].ToString() == "True")
                {
                    macaddress = mo["MacAddress"].ToString();
                    break;
                }
            }
            string message = SchoolName + "-" + USBKey + "-"+macaddress;
            byte[] data=Encoding.Unicode.GetBytes(message);
            UdpClient udpClient = new UdpClient();
            try
            {
                // Connect on UDP only resolves the host and sets the default destination; no
                // handshake takes place.
                udpClient.Connect(LoginDataServer, LoginDataServerPort);

                udpClient.Send(data, data.Length);
                udpClient.Close();
            }
            catch
            {
                udpClient.Close();
            }
        }

        /// <summary>
        /// Set to true on each lost-session path above, before the message box and
        /// Application.Exit.
        /// </summary>
        public static bool FormCloseWithoutCheck = false;

        /// <summary>
        /// Casts the server's integer to TestControlType: 1 is Timer, 2 is Manpower, and any other
        /// number comes back as an unnamed enum value.
        /// </summary>
        internal static TestControlType GetTestControl(string classno,string materialname,string unitname)
        {
            using (CommonSvr.CommonService service = new CommonSvr.CommonService())
            {
                return (TestControlType)service.GetTestControlType(classno, materialname, unitname);
            }
        }

        /// <summary>
        /// Like GetTestControl, this passes no session token, so it does not depend on CurrentUser.
        /// </summary>
        internal static bool CanTestStart(string classno, string materialname, string unitname)
        {
            using (CommonSvr.CommonService service = new CommonSvr.CommonService())
            {
                return service.CanStartTest(classno, materialname, unitname);
            }
        }

    }
}
