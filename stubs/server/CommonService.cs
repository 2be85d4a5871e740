// Stand-in for the real server's CommonService web service: the real work on
// in-memory state that starts from data.xml. Every call writes one line: method, arguments, result.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace LearningCenter.Server
{
    [XmlType(Namespace = CommonService.Ns)]
    public class User
    {
        public string Account;
        public string Name;
        public string SessionToken;
    }

    [XmlType(Namespace = CommonService.Ns)]
    public class Class
    {
        public string ClassNo;
        public string ClassName;
        public string GradeName;
    }

    [XmlType(Namespace = CommonService.Ns)]
    public class Student
    {
        public string Account;
        public string StudentNo;
        public string CurrentClass;
    }

    [WebService(Namespace = Ns)]
    public class CommonService : WebService
    {
        public const string Ns = "http://www.valdavia.com/npels/commonsvc/";

        internal static readonly XElement Data = XElement.Load(HttpRuntime.AppDomainAppPath + "data.xml");
        internal static readonly Dictionary<string, string> Sessions = new Dictionary<string, string>();
        static readonly Dictionary<string, string> CurrentClasses = new Dictionary<string, string>();
        static readonly Dictionary<string, XElement> LearnInfos = new Dictionary<string, XElement>();
        static readonly Dictionary<long, DateTime?> StudyEnds = new Dictionary<long, DateTime?>();
        static readonly Dictionary<string, string> Answers = new Dictionary<string, string>();
        static readonly Dictionary<string, DateTime> Alive = new Dictionary<string, DateTime>();
        static readonly List<string> Logs = new List<string>();
        static readonly List<string> Errors = new List<string>();
        internal static readonly object Lock = new object();

        static T Log<T>(T result, string method, params object[] args)
        {
            Console.WriteLine((method + "(" + string.Join(", ", args.Select(a => a == null ? "null" : "\"" + a + "\"")) + ") => " + (result == null ? "null" : result.ToString())).Replace("\r\n", "\\n"));
            return result;
        }

        static XElement UserOf(string account)
        {
            return Data.Element("users").Elements("user").FirstOrDefault(u => (string)u.Attribute("account") == account);
        }

        static XElement Account(string sessionToken)
        {
            string account;
            if (sessionToken == null || !Sessions.TryGetValue(sessionToken, out account))
                throw new Exception("会话无效：用户不存在");
            return UserOf(account);
        }

        static Class ClassOf(string classNo)
        {
            XElement c = Data.Element("classes").Elements("class").First(e => (string)e.Attribute("no") == classNo);
            return new Class { ClassNo = classNo, ClassName = (string)c.Attribute("name"), GradeName = (string)c.Attribute("grade") };
        }

        static string CurrentClass(XElement user)
        {
            string classNo;
            return CurrentClasses.TryGetValue((string)user.Attribute("account"), out classNo) ? classNo : ((string)user.Attribute("classes")).Split(',')[0];
        }

        static XElement Unit(string material, string unit)
        {
            return Data.Element("materials").Elements("material").Where(m => (string)m.Attribute("name") == material)
                .Elements("unit").FirstOrDefault(u => (string)u.Attribute("name") == unit);
        }

        static string Root
        {
            get { return new Uri(HttpContext.Current.Request.Url, HttpRuntime.AppDomainAppVirtualPath + "/").AbsoluteUri; }
        }

        [WebMethod]
        public User UserLogin(string account, string password)
        {
            lock (Lock)
            {
                XElement user = UserOf(account);
                if (user == null || (string)user.Attribute("password") != password) return Log<User>(null, "UserLogin", account, "***");
                foreach (string old in Sessions.Where(s => s.Value == account).Select(s => s.Key).ToList()) Sessions.Remove(old);
                string token = Guid.NewGuid().ToString("N");
                Sessions[token] = account;
                return Log(new User { Account = account, Name = (string)user.Attribute("name"), SessionToken = token }, "UserLogin", account, "***");
            }
        }

        [WebMethod]
        public User GetUserInfo(string sessionToken)
        {
            lock (Lock)
            {
                string account;
                if (sessionToken == null || !Sessions.TryGetValue(sessionToken, out account)) return Log<User>(null, "GetUserInfo", sessionToken);
                return Log(new User { Account = account, Name = (string)UserOf(account).Attribute("name"), SessionToken = sessionToken }, "GetUserInfo", sessionToken);
            }
        }

        [WebMethod]
        public void UserLogout(string sessionToken)
        {
            lock (Lock) Log(Sessions.Remove(sessionToken), "UserLogout", sessionToken);
        }

        [WebMethod]
        public string GetConfigTable()
        {
            string root = Root.Replace("&", "&1;").Replace(":", "&0;");
            return Log(string.Join("\r\n", Data.Element("config").Elements("item")
                .Select(i => (string)i.Attribute("key") + ":" + ((string)i.Attribute("value")).Replace("~/", root))), "GetConfigTable");
        }

        [WebMethod]
        public string GetMenuTable(string sessionToken)
        {
            lock (Lock)
            {
                Account(sessionToken);
                return Log(new XElement(Data.Element("menus")).ToString(SaveOptions.DisableFormatting), "GetMenuTable", sessionToken);
            }
        }

        [WebMethod]
        public Student GetStudentInfo(string sessionToken)
        {
            lock (Lock)
            {
                XElement user = Account(sessionToken);
                return Log(new Student { Account = (string)user.Attribute("account"), StudentNo = (string)user.Attribute("studentNo"), CurrentClass = CurrentClass(user) }, "GetStudentInfo", sessionToken);
            }
        }

        [WebMethod]
        public Class GetClassInfo(string sessionToken)
        {
            lock (Lock) return Log(ClassOf(CurrentClass(Account(sessionToken))), "GetClassInfo", sessionToken);
        }

        [WebMethod]
        public Class[] GetStudentClasses(string sessionToken)
        {
            lock (Lock) return Log(((string)Account(sessionToken).Attribute("classes")).Split(',').Select(ClassOf).ToArray(), "GetStudentClasses", sessionToken);
        }

        [WebMethod]
        public void SwitchCourse(string sessionToken, string classNo)
        {
            lock (Lock)
            {
                XElement user = Account(sessionToken);
                if (!((string)user.Attribute("classes")).Split(',').Contains(classNo)) throw new Exception("班级不存在：" + classNo);
                CurrentClasses[(string)user.Attribute("account")] = classNo;
                Log(classNo, "SwitchCourse", sessionToken, classNo);
            }
        }

        [WebMethod]
        public string GetUnitSetups(string sessionToken, string classNo)
        {
            lock (Lock)
            {
                Account(sessionToken);
                string[] materials = ((string)Data.Element("classes").Elements("class").First(c => (string)c.Attribute("no") == classNo).Attribute("materials")).Split(',');
                XElement units = new XElement("units", Data.Element("materials").Elements("material")
                    .Where(m => materials.Contains((string)m.Attribute("name")))
                    .SelectMany(m => m.Elements("unit").Select(u => new XElement("unit", new XAttribute("material", (string)m.Attribute("name")),
                        u.Attributes().Where(a => a.Name != "control" && a.Name != "open" && a.Name != "test")))));
                return Log(units.ToString(SaveOptions.DisableFormatting), "GetUnitSetups", sessionToken, classNo);
            }
        }

        [WebMethod]
        public string GetAssistResources(string sessionToken, string classNo)
        {
            lock (Lock)
            {
                Account(sessionToken);
                return Log(new XElement(Data.Element("resources")).ToString(SaveOptions.DisableFormatting), "GetAssistResources", sessionToken, classNo);
            }
        }

        static string DownloadInfo(string method, string sessionToken, string kind, string classNo, string material, string unit)
        {
            lock (Lock)
            {
                string account = (string)Account(sessionToken).Attribute("account");
                XElement info;
                XElement infos = new XElement("infos");
                if (LearnInfos.TryGetValue(string.Join("|", kind, account, classNo, material, unit), out info))
                    infos.Add(new XElement("learninfo", new XAttribute("account", account), new XAttribute("classNo", classNo),
                        new XAttribute("costTime", (string)info.Attribute("costTime")), new XAttribute("material", material),
                        new XAttribute("unit", unit), info.Value));
                return Log(infos.ToString(SaveOptions.DisableFormatting), method, sessionToken, classNo, material, unit);
            }
        }

        static int UpdateInfo(string method, string xml, string sessionToken, string materialAttribute)
        {
            lock (Lock)
            {
                string account = (string)Account(sessionToken).Attribute("account");
                XElement info = XElement.Parse(xml);
                LearnInfos[string.Join("|", info.Name.LocalName, account, (string)info.Attribute("classNo"), (string)info.Attribute(materialAttribute), (string)info.Attribute("unit"))] = info;
                return Log((int)info.Attribute("costTime"), method, xml, sessionToken);
            }
        }

        [WebMethod]
        public string DownloadLearnInfo(string sessionToken, string classNo, string materialName, string unitName)
        {
            return DownloadInfo("DownloadLearnInfo", sessionToken, "learninfo", classNo, materialName, unitName);
        }

        [WebMethod]
        public string DownloadAssistLearnInfo(string sessionToken, string classNo, string assistName, string unitName)
        {
            return DownloadInfo("DownloadAssistLearnInfo", sessionToken, "assistlearninfo", classNo, assistName, unitName);
        }

        [WebMethod]
        public int UpdateLearnInfo(string learnInfoXml, string sessionToken)
        {
            return UpdateInfo("UpdateLearnInfo", learnInfoXml, sessionToken, "material");
        }

        [WebMethod]
        public int UpdateAssistLearnInfo(string assistLearnInfoXml, string sessionToken)
        {
            return UpdateInfo("UpdateAssistLearnInfo", assistLearnInfoXml, sessionToken, "assist");
        }

        [WebMethod]
        public string GetServerCurrentTime()
        {
            return Log(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "GetServerCurrentTime");
        }

        [WebMethod]
        public long AddStudentStutyTimeInfo(string sessionToken, string classNo, int statType, string materialName, string unitName)
        {
            lock (Lock)
            {
                Account(sessionToken);
                long id = StudyEnds.Count + 1;
                StudyEnds[id] = null;
                return Log(id, "AddStudentStutyTimeInfo", sessionToken, classNo, statType, materialName, unitName);
            }
        }

        [WebMethod]
        public long UpdateStudentStudyEndTime(string sessionToken, long studyTimeInfoId)
        {
            lock (Lock)
            {
                Account(sessionToken);
                if (!StudyEnds.ContainsKey(studyTimeInfoId)) throw new Exception("学习记录不存在：" + studyTimeInfoId);
                StudyEnds[studyTimeInfoId] = DateTime.Now;
                return Log(studyTimeInfoId, "UpdateStudentStudyEndTime", sessionToken, studyTimeInfoId);
            }
        }

        [WebMethod]
        public int GetTestControlType(string classNo, string materialName, string unitName)
        {
            return Log((int)Unit(materialName, unitName).Attribute("control"), "GetTestControlType", classNo, materialName, unitName);
        }

        [WebMethod]
        public bool CanStartTest(string classNo, string materialName, string unitName)
        {
            return Log((bool?)Unit(materialName, unitName).Attribute("open") ?? false, "CanStartTest", classNo, materialName, unitName);
        }

        [WebMethod]
        public bool UnitTestDone(string sessionToken, string classNo, string materialName, string unitName)
        {
            lock (Lock) return Log(Answers.ContainsKey(string.Join("|", Account(sessionToken).Attribute("account").Value, classNo, materialName, unitName)), "UnitTestDone", sessionToken, classNo, materialName, unitName);
        }

        [WebMethod]
        public string RequestTestName(string sessionToken, string materialName, string unitName)
        {
            lock (Lock)
            {
                Account(sessionToken);
                string[] test = ((string)Unit(materialName, unitName).Attribute("test")).Split('|');
                string name = test[0] == "paper" ? Root + "Course/" + materialName + "/" + unitName + "/Test/" + test[1] + "/Index.htm" : test[1];
                return Log(test[0] + "|" + name, "RequestTestName", sessionToken, materialName, unitName);
            }
        }

        [WebMethod]
        public void SubmitAnswer(string sessionToken, string classNo, string materialName, string unitName, string testPaperName, string answer, int testTime)
        {
            lock (Lock)
            {
                Answers[string.Join("|", Account(sessionToken).Attribute("account").Value, classNo, materialName, unitName)] = testPaperName + "|" + answer;
                Log(true, "SubmitAnswer", sessionToken, classNo, materialName, unitName, testPaperName, answer, testTime);
            }
        }

        // Course authorisation is a purchase: every material needs it, and no code unlocks one.
        [WebMethod]
        public bool CheckStuMaterialAuth(string sessionToken, string material, ref string name, ref int addCount)
        {
            lock (Lock)
            {
                Account(sessionToken);
                XElement m = Data.Element("materials").Elements("material").FirstOrDefault(e => (string)e.Attribute("name") == material);
                if (m != null) name = (string)m.Attribute("title");
                return Log(true, "CheckStuMaterialAuth", sessionToken, material, name, addCount);
            }
        }

        [WebMethod]
        public int SetStuMaterialAuth(string sessionToken, string material, string authCode)
        {
            lock (Lock)
            {
                Account(sessionToken);
                return Log(1, "SetStuMaterialAuth", sessionToken, material, authCode);
            }
        }

        [WebMethod]
        public void UploadClientLog(string log, string sessionToken)
        {
            lock (Lock)
            {
                Account(sessionToken);
                Logs.Add(log);
                Log(log.Length + " chars", "UploadClientLog", "…", sessionToken);
            }
        }

        [WebMethod]
        public void UploadErrorInfo(string error, string schoolName, string account, string version, string errorTime, string osName, string browserVersion)
        {
            lock (Lock) Errors.Add(Log(error, "UploadErrorInfo", error, schoolName, account, version, errorTime, osName, browserVersion));
        }

        [WebMethod]
        public void updateAlive(string aliveId)
        {
            lock (Lock)
            {
                Alive[aliveId] = DateTime.Now;
                Log(string.Join(",", Alive.Keys), "updateAlive", aliveId);
            }
        }

        [WebMethod]
        public void deleteAlive(string aliveId)
        {
            lock (Lock)
            {
                Alive.Remove(aliveId);
                Log(string.Join(",", Alive.Keys), "deleteAlive", aliveId);
            }
        }
    }
}
