/*
 * Holds one unit's timing and scoring settings and caches them per class after loading them from
 * the server. GetUnitSetups downloads a class's unit table once and builds every UnitSetup. It
 * then links RelatedUnits by name within the same material and stores the array under the class
 * number. Later calls, and GetUnitSetup through Find, reuse that array; the cache key and the name
 * matches ignore case.
 */
using System;
using System.Collections;
using System.Xml;

namespace LearningCenter
{
    /// <summary>
    /// 说明：单元设置，包括学习时长和测试时长（分钟），及格分数和测试涉及的单元
    /// </summary>
    class UnitSetup
    {
        private string _classNo;
        private string _courseName;
        private string _name;
        private int _learnTime;
        private int _testTime;
        private int _passScore;
        /// <summary>
        /// Set only by GetUnitSetups; an entry is null when its related name matches no unit.
        /// </summary>
        private UnitSetup[] _relatedUnits;

        public string ClassNo
        {
            get { return _classNo; }
            set { _classNo = value; }
        }

        public string CourseName
        {
            get { return _courseName; }
            set { _courseName = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int LearnTime
        {
            get { return _learnTime; }
            set { _learnTime = value; }
        }

        public int TestTime
        {
            get { return _testTime; }
            set { _testTime = value; }
        }

        /// <summary>
        /// 负数表示本单元没有测试
        /// </summary>
        public int PassScore
        {
            get { return _passScore; }
            set { _passScore = value; }
        }

        /// <summary>
        /// 测试涉及的单元，最后一个是被测试的单元
        /// </summary>
        public UnitSetup[] RelatedUnits
        {
            get { return _relatedUnits; }
            set { _relatedUnits = value; }
        }

        /// <summary>
        /// Only this class writes this table and nothing removes entries, so a class's settings
        /// stay as first downloaded.
        /// </summary>
        private static Hashtable _store = new Hashtable(StringComparer.CurrentCultureIgnoreCase);
        // 每个班级的单元设置只下载一次，按教材和单元名保存
        public static UnitSetup[] GetUnitSetups(string ClassNo)
        {
            UnitSetup[] setups = _store[ClassNo] as UnitSetup[];
            // Cached arrays, including empty ones, are returned as they are, so every caller
            // shares the same objects.
            if (setups != null) return setups;

            string xml;
            using (CommonSvr.CommonService service = new CommonSvr.CommonService())
            {
                xml = service.GetUnitSetups(WinContext.CurrentUser.SessionToken, ClassNo);
            }
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            XmlNodeList nodes = doc.SelectNodes("//unit");
            setups = new UnitSetup[nodes.Count];
            for (int i = 0; i < nodes.Count; i++)
            {
                XmlElement xe = (XmlElement)nodes[i];
                setups[i] = new UnitSetup();
                setups[i].ClassNo = ClassNo;
                setups[i].CourseName = xe.GetAttribute("material");
                setups[i].Name = xe.GetAttribute("name");
                // A missing attribute reads as an empty string, and Convert.ToInt32 then throws
                // FormatException, so each unit needs all three numbers.
                setups[i].LearnTime = Convert.ToInt32(xe.GetAttribute("learnTime"));
                setups[i].TestTime = Convert.ToInt32(xe.GetAttribute("testTime"));
                setups[i].PassScore = Convert.ToInt32(xe.GetAttribute("passScore"));
            }
            // 相关单元在全部单元读入之后，按同一教材内的单元名对应
            for (int i = 0; i < nodes.Count; i++)
            {
                // Example: related="U1,,U2," gives two names because empty entries are dropped.
                // Each name is looked up only in this unit's material, so a name from another
                // material gives null.
                string[] names = ((XmlElement)nodes[i]).GetAttribute("related").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                setups[i].RelatedUnits = new UnitSetup[names.Length];
                for (int j = 0; j < names.Length; j++)
                {
                    setups[i].RelatedUnits[j] = Find(setups, setups[i].CourseName, names[j]);
                }
            }
            // The array is cached only after parsing succeeds. If the call or the parse throws,
            // nothing is stored and the next call tries again.
            _store[ClassNo] = setups;
            return setups;
        }

        public static UnitSetup GetUnitSetup(string ClassNo, string MaterialName, string UnitName)
        {
            return Find(GetUnitSetups(ClassNo), MaterialName, UnitName);
        }

        private static UnitSetup Find(UnitSetup[] setups, string MaterialName, string UnitName)
        {
            foreach (UnitSetup setup in setups)
            {
                // When names repeat, the first match in array order wins.
                if (string.Equals(setup.CourseName, MaterialName, StringComparison.CurrentCultureIgnoreCase) &&
                    string.Equals(setup.Name, UnitName, StringComparison.CurrentCultureIgnoreCase))
                {
                    return setup;
                }
            }
            return null;
        }
    }
}
