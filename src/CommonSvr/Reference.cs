namespace LearningCenter.CommonSvr {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.233")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.valdavia.com/npels/commonsvc/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class User : Info {
        
        private string accountField;
        
        private string passwordField;
        
        private string roleField;
        
        private string nameField;
        
        private string emailField;
        
        private System.DateTime birthdayField;
        
        private string genderField;
        
        private string addressField;
        
        private string mSNField;
        
        private string qqField;
        
        private string telephoneField;
        
        private string introductionField;
        
        private System.DateTime createTimeField;
        
        private string sessionTokenField;
        
        private string questionField;
        
        private string answerField;
        
        private string mobileField;
        
        private bool sendMsgAuthField;
        
        private System.DateTime lastLoginTimeField;
        
        private System.DateTime tokenAssistTimeField;
        
        public string Account {
            get {
                return this.accountField;
            }
            set {
                this.accountField = value;
            }
        }
        
        public string Password {
            get {
                return this.passwordField;
            }
            set {
                this.passwordField = value;
            }
        }
        
        public string Role {
            get {
                return this.roleField;
            }
            set {
                this.roleField = value;
            }
        }
        
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public string Email {
            get {
                return this.emailField;
            }
            set {
                this.emailField = value;
            }
        }
        
        public System.DateTime Birthday {
            get {
                return this.birthdayField;
            }
            set {
                this.birthdayField = value;
            }
        }
        
        public string Gender {
            get {
                return this.genderField;
            }
            set {
                this.genderField = value;
            }
        }
        
        public string Address {
            get {
                return this.addressField;
            }
            set {
                this.addressField = value;
            }
        }
        
        public string MSN {
            get {
                return this.mSNField;
            }
            set {
                this.mSNField = value;
            }
        }
        
        public string QQ {
            get {
                return this.qqField;
            }
            set {
                this.qqField = value;
            }
        }
        
        public string Telephone {
            get {
                return this.telephoneField;
            }
            set {
                this.telephoneField = value;
            }
        }
        
        public string Introduction {
            get {
                return this.introductionField;
            }
            set {
                this.introductionField = value;
            }
        }
        
        public System.DateTime CreateTime {
            get {
                return this.createTimeField;
            }
            set {
                this.createTimeField = value;
            }
        }
        
        public string SessionToken {
            get {
                return this.sessionTokenField;
            }
            set {
                this.sessionTokenField = value;
            }
        }
        
        public string Question {
            get {
                return this.questionField;
            }
            set {
                this.questionField = value;
            }
        }
        
        public string Answer {
            get {
                return this.answerField;
            }
            set {
                this.answerField = value;
            }
        }
        
        public string Mobile {
            get {
                return this.mobileField;
            }
            set {
                this.mobileField = value;
            }
        }
        
        public bool SendMsgAuth {
            get {
                return this.sendMsgAuthField;
            }
            set {
                this.sendMsgAuthField = value;
            }
        }
        
        public System.DateTime LastLoginTime {
            get {
                return this.lastLoginTimeField;
            }
            set {
                this.lastLoginTimeField = value;
            }
        }
        
        public System.DateTime TokenAssistTime {
            get {
                return this.tokenAssistTimeField;
            }
            set {
                this.tokenAssistTimeField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.233")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.valdavia.com/npels/commonsvc/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class Class : Info {
        
        private string classNoField;
        
        private string classNameField;
        
        private string gradeNameField;
        
        private string forumIDField;
        
        private int creditField;
        
        private bool electiveField;
        
        private int totalCountField;
        
        private int currentCountField;
        
        private string arrangeField;
        
        private string descriptionField;
        
        private System.DateTime createTimeField;
        
        private int termIDField;
        
        private bool viewYLDetailField;
        
        public string ClassNo {
            get {
                return this.classNoField;
            }
            set {
                this.classNoField = value;
            }
        }
        
        public string ClassName {
            get {
                return this.classNameField;
            }
            set {
                this.classNameField = value;
            }
        }
        
        public string GradeName {
            get {
                return this.gradeNameField;
            }
            set {
                this.gradeNameField = value;
            }
        }
        
        public string ForumID {
            get {
                return this.forumIDField;
            }
            set {
                this.forumIDField = value;
            }
        }
        
        public int Credit {
            get {
                return this.creditField;
            }
            set {
                this.creditField = value;
            }
        }
        
        public bool Elective {
            get {
                return this.electiveField;
            }
            set {
                this.electiveField = value;
            }
        }
        
        public int TotalCount {
            get {
                return this.totalCountField;
            }
            set {
                this.totalCountField = value;
            }
        }
        
        public int CurrentCount {
            get {
                return this.currentCountField;
            }
            set {
                this.currentCountField = value;
            }
        }
        
        public string Arrange {
            get {
                return this.arrangeField;
            }
            set {
                this.arrangeField = value;
            }
        }
        
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        public System.DateTime CreateTime {
            get {
                return this.createTimeField;
            }
            set {
                this.createTimeField = value;
            }
        }
        
        public int TermID {
            get {
                return this.termIDField;
            }
            set {
                this.termIDField = value;
            }
        }
        
        public bool ViewYLDetail {
            get {
                return this.viewYLDetailField;
            }
            set {
                this.viewYLDetailField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.233")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.valdavia.com/npels/commonsvc/")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class Student : Info {
        
        private string accountField;
        
        private string studentNoField;
        
        private string organizationPathField;
        
        private bool isActiveField;
        
        private System.DateTime entranceTimeField;
        
        private string currentClassField;
        
        public string Account {
            get {
                return this.accountField;
            }
            set {
                this.accountField = value;
            }
        }
        
        public string StudentNo {
            get {
                return this.studentNoField;
            }
            set {
                this.studentNoField = value;
            }
        }
        
        public string OrganizationPath {
            get {
                return this.organizationPathField;
            }
            set {
                this.organizationPathField = value;
            }
        }
        
        public bool IsActive {
            get {
                return this.isActiveField;
            }
            set {
                this.isActiveField = value;
            }
        }
        
        public System.DateTime EntranceTime {
            get {
                return this.entranceTimeField;
            }
            set {
                this.entranceTimeField = value;
            }
        }
        
        public string CurrentClass {
            get {
                return this.currentClassField;
            }
            set {
                this.currentClassField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Student))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Class))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(User))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.233")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.valdavia.com/npels/commonsvc/")]
    public abstract partial class Info {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.233")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="CommonServiceSoap", Namespace="http://www.valdavia.com/npels/commonsvc/")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Info))]
    public partial class CommonService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public CommonService() {
            this.Url = global::LearningCenter.Properties.Settings.Default.LearningCenter_CommonSvr_CommonService;
        }

        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.valdavia.com/npels/commonsvc/UserLogin", RequestNamespace="http://www.valdavia.com/npels/commonsvc/", ResponseNamespace="http://www.valdavia.com/npels/commonsvc/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public User UserLogin(string account, string password) {
            object[] results = this.Invoke("UserLogin", new object[] {
                        account, password});
            return ((User)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.valdavia.com/npels/commonsvc/GetUserInfo", RequestNamespace="http://www.valdavia.com/npels/commonsvc/", ResponseNamespace="http://www.valdavia.com/npels/commonsvc/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public User GetUserInfo(string sessionToken) {
            object[] results = this.Invoke("GetUserInfo", new object[] {
                        sessionToken});
            return ((User)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.valdavia.com/npels/commonsvc/UserLogout", RequestNamespace="http://www.valdavia.com/npels/commonsvc/", ResponseNamespace="http://www.valdavia.com/npels/commonsvc/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UserLogout(string sessionToken) {
            this.Invoke("UserLogout", new object[] {
                        sessionToken});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.valdavia.com/npels/commonsvc/GetConfigTable", RequestNamespace="http://www.valdavia.com/npels/commonsvc/", ResponseNamespace="http://www.valdavia.com/npels/commonsvc/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetConfigTable() {
            object[] results = this.Invoke("GetConfigTable", new object[0]);
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.valdavia.com/npels/commonsvc/GetMenuTable", RequestNamespace="http://www.valdavia.com/npels/commonsvc/", ResponseNamespace="http://www.valdavia.com/npels/commonsvc/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetMenuTable(string sessionToken) {
            object[] results = this.Invoke("GetMenuTable", new object[] {
                        sessionToken});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.valdavia.com/npels/commonsvc/GetStudentInfo", RequestNamespace="http://www.valdavia.com/npels/commonsvc/", ResponseNamespace="http://www.valdavia.com/npels/commonsvc/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Student GetStudentInfo(string sessionToken) {
            object[] results = this.Invoke("GetStudentInfo", new object[] {
                        sessionToken});
            return ((Student)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.valdavia.com/npels/commonsvc/GetClassInfo", RequestNamespace="http://www.valdavia.com/npels/commonsvc/", ResponseNamespace="http://www.valdavia.com/npels/commonsvc/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Class GetClassInfo(string sessionToken) {
            object[] results = this.Invoke("GetClassInfo", new object[] {
                        sessionToken});
            return ((Class)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.valdavia.com/npels/commonsvc/GetStudentClasses", RequestNamespace="http://www.valdavia.com/npels/commonsvc/", ResponseNamespace="http://www.valdavia.com/npels/commonsvc/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Class[] GetStudentClasses(string sessionToken) {
            object[] results = this.Invoke("GetStudentClasses", new object[] {
                        sessionToken});
            return ((Class[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.valdavia.com/npels/commonsvc/SwitchCourse", RequestNamespace="http://www.valdavia.com/npels/commonsvc/", ResponseNamespace="http://www.valdavia.com/npels/commonsvc/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SwitchCourse(string sessionToken, string classNo) {
            this.Invoke("SwitchCourse", new object[] {
                        sessionToken, classNo});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.valdavia.com/npels/commonsvc/GetUnitSetups", RequestNamespace="http://www.valdavia.com/npels/commonsvc/", ResponseNamespace="http://www.valdavia.com/npels/commonsvc/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetUnitSetups(string sessionToken, string classNo) {
            object[] results = this.Invoke("GetUnitSetups", new object[] {
                        sessionToken, classNo});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.valdavia.com/npels/commonsvc/GetAssistResources", RequestNamespace="http://www.valdavia.com/npels/commonsvc/", ResponseNamespace="http://www.valdavia.com/npels/commonsvc/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetAssistResources(string sessionToken, string classNo) {
            object[] results = this.Invoke("GetAssistResources", new object[] {
                        sessionToken, classNo});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.valdavia.com/npels/commonsvc/DownloadLearnInfo", RequestNamespace="http://www.valdavia.com/npels/commonsvc/", ResponseNamespace="http://www.valdavia.com/npels/commonsvc/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DownloadLearnInfo(string sessionToken, string classNo, string materialName, string unitName) {
            object[] results = this.Invoke("DownloadLearnInfo", new object[] {
                        sessionToken, classNo, materialName, unitName});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.valdavia.com/npels/commonsvc/DownloadAssistLearnInfo", RequestNamespace="http://www.valdavia.com/npels/commonsvc/", ResponseNamespace="http://www.valdavia.com/npels/commonsvc/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DownloadAssistLearnInfo(string sessionToken, string classNo, string assistName, string unitName) {
            object[] results = this.Invoke("DownloadAssistLearnInfo", new object[] {
                        sessionToken, classNo, assistName, unitName});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.valdavia.com/npels/commonsvc/UpdateLearnInfo", RequestNamespace="http://www.valdavia.com/npels/commonsvc/", ResponseNamespace="http://www.valdavia.com/npels/commonsvc/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int UpdateLearnInfo(string learnInfoXml, string sessionToken) {
            object[] results = this.Invoke("UpdateLearnInfo", new object[] {
                        learnInfoXml, sessionToken});
            return ((int)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.valdavia.com/npels/commonsvc/UpdateAssistLearnInfo", RequestNamespace="http://www.valdavia.com/npels/commonsvc/", ResponseNamespace="http://www.valdavia.com/npels/commonsvc/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int UpdateAssistLearnInfo(string assistLearnInfoXml, string sessionToken) {
            object[] results = this.Invoke("UpdateAssistLearnInfo", new object[] {
                        assistLearnInfoXml, sessionToken});
            return ((int)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.valdavia.com/npels/commonsvc/GetServerCurrentTime", RequestNamespace="http://www.valdavia.com/npels/commonsvc/", ResponseNamespace="http://www.valdavia.com/npels/commonsvc/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetServerCurrentTime() {
            object[] results = this.Invoke("GetServerCurrentTime", new object[0]);
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.valdavia.com/npels/commonsvc/AddStudentStutyTimeInfo", RequestNamespace="http://www.valdavia.com/npels/commonsvc/", ResponseNamespace="http://www.valdavia.com/npels/commonsvc/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public long AddStudentStutyTimeInfo(string sessionToken, string classNo, int statType, string materialName, string unitName) {
            object[] results = this.Invoke("AddStudentStutyTimeInfo", new object[] {
                        sessionToken, classNo, statType, materialName, unitName});
            return ((long)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.valdavia.com/npels/commonsvc/UpdateStudentStudyEndTime", RequestNamespace="http://www.valdavia.com/npels/commonsvc/", ResponseNamespace="http://www.valdavia.com/npels/commonsvc/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public long UpdateStudentStudyEndTime(string sessionToken, long studyTimeInfoId) {
            object[] results = this.Invoke("UpdateStudentStudyEndTime", new object[] {
                        sessionToken, studyTimeInfoId});
            return ((long)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.valdavia.com/npels/commonsvc/GetTestControlType", RequestNamespace="http://www.valdavia.com/npels/commonsvc/", ResponseNamespace="http://www.valdavia.com/npels/commonsvc/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int GetTestControlType(string classNo, string materialName, string unitName) {
            object[] results = this.Invoke("GetTestControlType", new object[] {
                        classNo, materialName, unitName});
            return ((int)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.valdavia.com/npels/commonsvc/CanStartTest", RequestNamespace="http://www.valdavia.com/npels/commonsvc/", ResponseNamespace="http://www.valdavia.com/npels/commonsvc/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool CanStartTest(string classNo, string materialName, string unitName) {
            object[] results = this.Invoke("CanStartTest", new object[] {
                        classNo, materialName, unitName});
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.valdavia.com/npels/commonsvc/UnitTestDone", RequestNamespace="http://www.valdavia.com/npels/commonsvc/", ResponseNamespace="http://www.valdavia.com/npels/commonsvc/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool UnitTestDone(string sessionToken, string classNo, string materialName, string unitName) {
            object[] results = this.Invoke("UnitTestDone", new object[] {
                        sessionToken, classNo, materialName, unitName});
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.valdavia.com/npels/commonsvc/RequestTestName", RequestNamespace="http://www.valdavia.com/npels/commonsvc/", ResponseNamespace="http://www.valdavia.com/npels/commonsvc/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string RequestTestName(string sessionToken, string materialName, string unitName) {
            object[] results = this.Invoke("RequestTestName", new object[] {
                        sessionToken, materialName, unitName});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.valdavia.com/npels/commonsvc/SubmitAnswer", RequestNamespace="http://www.valdavia.com/npels/commonsvc/", ResponseNamespace="http://www.valdavia.com/npels/commonsvc/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SubmitAnswer(string sessionToken, string classNo, string materialName, string unitName, string testPaperName, string answer, int testTime) {
            this.Invoke("SubmitAnswer", new object[] {
                        sessionToken, classNo, materialName, unitName, testPaperName, answer, testTime});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.valdavia.com/npels/commonsvc/CheckStuMaterialAuth", RequestNamespace="http://www.valdavia.com/npels/commonsvc/", ResponseNamespace="http://www.valdavia.com/npels/commonsvc/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool CheckStuMaterialAuth(string sessionToken, string material, ref string name, ref int addCount) {
            object[] results = this.Invoke("CheckStuMaterialAuth", new object[] {
                        sessionToken, material, name, addCount});
            name = ((string)(results[1]));
            addCount = ((int)(results[2]));
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.valdavia.com/npels/commonsvc/SetStuMaterialAuth", RequestNamespace="http://www.valdavia.com/npels/commonsvc/", ResponseNamespace="http://www.valdavia.com/npels/commonsvc/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int SetStuMaterialAuth(string sessionToken, string material, string authCode) {
            object[] results = this.Invoke("SetStuMaterialAuth", new object[] {
                        sessionToken, material, authCode});
            return ((int)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.valdavia.com/npels/commonsvc/UploadClientLog", RequestNamespace="http://www.valdavia.com/npels/commonsvc/", ResponseNamespace="http://www.valdavia.com/npels/commonsvc/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UploadClientLog(string log, string sessionToken) {
            this.Invoke("UploadClientLog", new object[] {
                        log, sessionToken});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.valdavia.com/npels/commonsvc/UploadErrorInfo", RequestNamespace="http://www.valdavia.com/npels/commonsvc/", ResponseNamespace="http://www.valdavia.com/npels/commonsvc/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void UploadErrorInfo(string error, string schoolName, string account, string version, string errorTime, string osName, string browserVersion) {
            this.Invoke("UploadErrorInfo", new object[] {
                        error, schoolName, account, version, errorTime, osName, browserVersion});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.valdavia.com/npels/commonsvc/updateAlive", RequestNamespace="http://www.valdavia.com/npels/commonsvc/", ResponseNamespace="http://www.valdavia.com/npels/commonsvc/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void updateAlive(string aliveId) {
            this.Invoke("updateAlive", new object[] {
                        aliveId});
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.valdavia.com/npels/commonsvc/deleteAlive", RequestNamespace="http://www.valdavia.com/npels/commonsvc/", ResponseNamespace="http://www.valdavia.com/npels/commonsvc/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void deleteAlive(string aliveId) {
            this.Invoke("deleteAlive", new object[] {
                        aliveId});
        }
    }
}
