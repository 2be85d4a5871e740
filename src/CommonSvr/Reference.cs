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
}
