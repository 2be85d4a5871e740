namespace LearningCenter
{
    /// <summary>
    /// 主窗口的浏览器控件
    /// </summary>
    public class WebBrowser : System.Windows.Forms.WebBrowser
    {
    }
}
