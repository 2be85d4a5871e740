/*
 * Holds one user's supplementary-study record for a class, assist item and unit, serializes it as
 * a single XML element, and caches such records process-wide by those three names.
 * GetAssistLearnInfo checks the cache first. On a miss it downloads text from the common web
 * service, hands it to WinContext.InitAssistLearnInfo, and looks in the cache again. If the key is
 * still empty, it caches a zero-time record. SetAssistLearnInfo stores records under the same key
 * format.
 */
using System;
using System.Collections;
using System.Xml;

namespace LearningCenter
{
    /// <summary>
    /// 说明：辅助学习信息信息，包括学习单元名称，开始时间和累计学习时间
    /// </summary>

    class AssistLearnInfo
    {
        private string _classNo;
        private string _assistName;
        private string _unitName;
        private string _account;
        private int _costTime;
        private DateTime _startTime;

        public string ClassNo
        {
            get { return _classNo; }
            set { _classNo = value; }
        }

        public string AssistName
        {
            get { return _assistName; }
            set { _assistName = value; }
        }

        public string UnitName
        {
            get { return _unitName; }
            set { _unitName = value; }
        }

        public string Account
        {
            get { return _account; }
            set { _account = value; }
        }

        public int CostTime
        {
            get { return _costTime; }
            set { _costTime = value; }
        }

        public DateTime StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        /// <summary>
        /// 返回这个学习信息的Xml，程序设定。
        /// </summary>
        public override string ToString()
        {
            XmlDocument doc = new XmlDocument();

            doc.LoadXml("<assistlearninfo />");
            // Attributes appear in the order they are appended here (classNo, assist, unit,
            // account, costTime, starttime), not in the order their values are assigned below.
            XmlAttribute classNo = doc.DocumentElement.Attributes.Append(doc.CreateAttribute("classNo"));
            XmlAttribute material = doc.DocumentElement.Attributes.Append(doc.CreateAttribute("assist"));
            XmlAttribute unit = doc.DocumentElement.Attributes.Append(doc.CreateAttribute("unit"));
            XmlAttribute account = doc.DocumentElement.Attributes.Append(doc.CreateAttribute("account"));
            XmlAttribute costTime = doc.DocumentElement.Attributes.Append(doc.CreateAttribute("costTime"));
            XmlAttribute startTime = doc.DocumentElement.Attributes.Append(doc.CreateAttribute("starttime"));

            classNo.Value   = this.ClassNo;
            material.Value  = this.AssistName;
            account.Value   = this.Account;
            unit.Value      = this.UnitName;
            costTime.Value  = this.CostTime.ToString();
            // StartTime uses the current culture's default date pattern, so the text varies with
            // regional settings. A record created by GetAssistLearnInfo never sets it and keeps
            // DateTime.MinValue.
            startTime.Value = this.StartTime.ToString();
            
            return doc.OuterXml;
        }

        /// <summary>
        /// Keys compare case-insensitively under the current culture, so "C01|Reading|U1" and
        /// "c01|reading|u1" find the same record.
        /// </summary>
        private static Hashtable _store = new Hashtable(StringComparer.CurrentCultureIgnoreCase);
        /// <summary>
        /// 根据课程号、辅助学习名和学习单元名去获取相应的辅助学习信息。
        /// </summary>
        public static AssistLearnInfo GetAssistLearnInfo(string ClassNo, string AssistName, string UnitName)
        {
            // A null part concatenates as empty text: ClassNo "C01", AssistName null and UnitName
            // "U1" give "C01||U1". This must match the key built in SetAssistLearnInfo.
            string key = ClassNo + "|" + AssistName + "|" + UnitName;

            // 如果相应的学习信息还没有下载，则下载后再初始化
            if (_store[key] == null)
            {
                LearningCenter.CommonSvr.CommonService svr = new LearningCenter.CommonSvr.CommonService();
                string swapInfos;
                // Disposing in finally releases the proxy even when the download throws. The
                // exception still propagates, and nothing is cached.
                try
                {
                    swapInfos = svr.DownloadAssistLearnInfo(WinContext.CurrentUser.SessionToken, ClassNo, AssistName, UnitName);
                }
                finally
                {
                    if (svr != null)
                        svr.Dispose();
                }
                // The lookup below re-reads the cache after this call, so whatever
                // InitAssistLearnInfo stores under the matching key is what gets returned.
                WinContext.InitAssistLearnInfo(swapInfos);
            }

            AssistLearnInfo li = _store[key] as AssistLearnInfo;
            //如果对应的学习信息不存在，则创建一个新的学习信息
            if (li == null)
            {
                // Caching this empty record means later calls for the same key skip the download.
                li = new AssistLearnInfo();
                li.Account = WinContext.CurrentUser.Account;
                li.ClassNo = ClassNo;
                li.CostTime = 0;
                li.AssistName = AssistName;
                li.UnitName = UnitName;

                AssistLearnInfo.SetAssistLearnInfo(li);
            }
            return li;
        }

        /// <summary>
        /// 设置当前的输入学习信息。
        /// </summary>
        public static void SetAssistLearnInfo(AssistLearnInfo ali)
        {
            // A record already stored under the same three names, ignoring case, is replaced.
            string key = ali.ClassNo + "|" + ali.AssistName + "|" + ali.UnitName;
            _store[key] = ali;
        }
    }
}
