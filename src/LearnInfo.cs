/*
 * Holds one user's study record for a class, material and unit, including a comment and a dirty
 * flag, and serializes it as one XML element. A process-wide case-insensitive cache keyed by those
 * three names backs GetLearnInfo. On a miss, GetLearnInfo downloads text from the common web
 * service, passes it to WinContext.InitLearnInfo, and re-reads the cache. If nothing is found, it
 * caches a clean default record. LearnInfoXml collects the XML of every cached record whose
 * CostTime, Comment or StartTime has been set since the flag was last cleared.
 */
using System;
using System.Collections;
using System.Xml;

namespace LearningCenter
{
    /// <summary>
    /// 说明：学习信息，包括学习单元名称，开始时间，累计学习时间和学习备注
    /// </summary>
    class LearnInfo
    {
        private string _classNo;
        private string _materialName;
        private string _unitName;
        private string _account;
        private int _costTime;
        private string _comment;
        private DateTime _startTime;
        /// <summary>
        /// The setters of CostTime, Comment and StartTime set this flag. LearnInfoXml includes only
        /// records that have it set.
        /// </summary>
        private bool _isDirty;

        public string ClassNo
        {
            get { return _classNo; }
            set { _classNo = value; }
        }

        public string MaterialName
        {
            get { return _materialName; }
            set { _materialName = value; }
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
            set { 
                _costTime = value;
                this._isDirty = true;
            }
        }

        public string Comment
        {
            get { return _comment; }
            set { 
                _comment = value;
                this._isDirty = true;
            }
        }

        public DateTime StartTime
        {
            get { return _startTime; }
            set { 
                _startTime = value;
                this._isDirty = true;
            }
        }

        /// <summary>
        /// Nothing in this class clears the flag after serialization. Callers reset it through this
        /// setter.
        /// </summary>
        public bool IsDirty
        {
            get { return _isDirty; }
            set { _isDirty = value; }
        }

        // 重写ToString方法，返回xml格式的学习信息
        public override string ToString()
        {
            XmlDocument doc = new XmlDocument();

            doc.LoadXml("<learninfo />");
            // Attributes appear in this append order, not in the order their values are assigned
            // below.
            XmlAttribute classNo = doc.DocumentElement.Attributes.Append(doc.CreateAttribute("classNo"));
            XmlAttribute material = doc.DocumentElement.Attributes.Append(doc.CreateAttribute("material"));
            XmlAttribute unit = doc.DocumentElement.Attributes.Append(doc.CreateAttribute("unit"));
            XmlAttribute account = doc.DocumentElement.Attributes.Append(doc.CreateAttribute("account"));
            XmlAttribute costTime = doc.DocumentElement.Attributes.Append(doc.CreateAttribute("costTime"));
            XmlAttribute startTime = doc.DocumentElement.Attributes.Append(doc.CreateAttribute("starttime"));

            classNo.Value   = this.ClassNo;
            material.Value  = this.MaterialName;
            account.Value   = this.Account;
            unit.Value      = this.UnitName;
            costTime.Value  = this.CostTime.ToString();
            // StartTime is formatted with the current culture's default pattern. A default record
            // never sets it, so it stays DateTime.MinValue.
            startTime.Value = this.StartTime.ToString();
            // The comment becomes the element's escaped text content: "a<b" serializes as a&lt;b
            // inside the learninfo element.
            doc.DocumentElement.InnerText = this.Comment;
            
            return doc.OuterXml;
        }

        /// <summary>
        /// Shared by all callers. Keys ignore case under the current culture.
        /// </summary>
        private static Hashtable _store = new Hashtable(StringComparer.CurrentCultureIgnoreCase);
        // 根据课程号，学习的教材和学习单元去查找相应的学习信息，内部用Hashtable来保存学习信息
        public static LearnInfo GetLearnInfo(string ClassNo, string MaterialName, string UnitName)
        {
            // A null part becomes empty text, so MaterialName null gives "C01||U1". The format
            // must match SetLearnInfo.
            string key = ClassNo + "|" + MaterialName + "|" + UnitName;

            if (_store[key] == null)
            {
                LearningCenter.CommonSvr.CommonService svr = new LearningCenter.CommonSvr.CommonService();
                string swapInfos;
                // Disposing in finally releases the proxy even if the download throws. The
                // exception propagates, and no record is cached.
                try
                {
                    swapInfos = svr.DownloadLearnInfo(WinContext.CurrentUser.SessionToken, ClassNo, MaterialName, UnitName);
                }
                finally
                {
                    if (svr != null)
                        svr.Dispose();
                }
                // The cache is re-read after this call, so any record that InitLearnInfo stores
                // under the matching key is returned.
                WinContext.InitLearnInfo(swapInfos);
            }

            LearnInfo li = _store[key] as LearnInfo;
            //如果对应的学习信息不存在，则创建一个新的学习信息
            if (li == null)
            {
                li = new LearnInfo();
                li.Account = WinContext.CurrentUser.Account;
                li.ClassNo = ClassNo;
                li.Comment = String.Empty;
                li.CostTime = 0;
                li.MaterialName = MaterialName;
                li.UnitName = UnitName;
                // This reset must come after the Comment and CostTime assignments, because those
                // setters mark the record dirty. Without it, an untouched default record would
                // appear in LearnInfoXml.
                li.IsDirty = false;

                LearnInfo.SetLearnInfo(li);
            }
            return li;
        }

        // 将CLassNo, MaterialName和UnitName的学习信息li保存到里面
        public static void SetLearnInfo(LearnInfo li)
        {
            // An existing record with the same three names, ignoring case, is replaced.
            string key = li.ClassNo + "|" + li.MaterialName + "|" + li.UnitName;
            _store[key] = li;
        }

        public static String LearnInfoXml
        {
            get
            {
                // With no dirty records the result is "<infos></infos>". Reading does not clear
                // the flags, so the same records repeat on every read until callers reset them.
                // The records follow Hashtable enumeration order, which is unspecified.
                String res = "<infos>";
                LearnInfo item;
                foreach (String key in _store.Keys)
                {
                    item = _store[key] as LearnInfo;
                    if (item != null && item.IsDirty == true)
                    {
                        res += item.ToString();
                    }
                }
                res += "</infos>";
                return res;
            }
        }
    }
}
