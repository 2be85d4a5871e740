// Stand-in for the real server's pages: the home page, the menu pages, the unit pages, the
// placement test, the papers and the assist pages. Their inline scripts use no DOM: Load keeps
// its argument and Save returns a string built from what the page holds.
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Xml.Linq;

namespace LearningCenter.Server
{
    static class Pages
    {
        const string UnitScript = "var progress = 0; var resource = '';\n" +
            "function Load(comment, localResource) { progress = comment ? parseInt(comment.split('=')[1], 10) || 0 : 0; resource = localResource || ''; }\n" +
            "function Save() { progress = progress + 1; return 'progress=' + progress; }";
        const string PaperScript = "var answers = 'Q1=B;Q2=A;Q3=D';\n" +
            "function Load(comment) { }\nfunction Save() { return answers; }";

        public static void Serve(HttpListenerContext ctx)
        {
            string path = HttpUtility.UrlDecode(ctx.Request.Url.AbsolutePath);
            string[] parts = path.Trim('/').Split('/');
            string title = null, body = null, script = null;
            if (parts.Length == 2 && parts[1] == "clientlogin.aspx")
            {
                string account;
                lock (CommonService.Lock)
                    CommonService.Sessions.TryGetValue(ctx.Request.QueryString["st"] ?? string.Empty, out account);
                XElement user = CommonService.Data.Element("users").Elements("user").FirstOrDefault(u => (string)u.Attribute("account") == account);
                title = "学习大厅首页";
                body = user == null ? "未登录" : "欢迎，" + (string)user.Attribute("name") + "（" + account + "）";
            }
            else if (parts.Length == 2)
            {
                XElement menu = CommonService.Data.Element("menus").Elements("menu").FirstOrDefault(m => (string)m.Attribute("url") == parts[1]);
                if (menu != null)
                {
                    title = (string)menu.Attribute("text");
                    body = title + "：本页由服务器提供。";
                }
            }
            else if (parts.Length == 6 && parts[1] == "Course" && parts[4] == "Course" && parts[5] == "Main.htm")
            {
                title = parts[2] + " " + parts[3];
                body = "课程学习：" + parts[2] + " / " + parts[3];
                script = UnitScript;
            }
            else if (parts.Length == 6 && parts[1] == "Course" && parts[4] == "Test" && parts[5] == "Index.htm")
            {
                title = parts[2] + " " + parts[3] + " 分级测试";
                body = "分级测试：" + parts[2] + " / " + parts[3];
                script = UnitScript;
            }
            else if (parts.Length == 7 && parts[1] == "Course" && parts[4] == "Test" && parts[6] == "Index.htm")
            {
                title = parts[2] + " " + parts[3] + " 试卷 " + parts[5];
                body = "1. B  2. A  3. D";
                script = PaperScript;
            }
            else if (parts.Length == 6 && parts[1] == "Assist" && parts[4] == "Course" && parts[5] == "Main.htm")
            {
                title = parts[2] + " " + parts[3];
                body = "助学资源：" + parts[2] + " / " + parts[3];
            }

            string html = title == null
                ? "<html><head><title>404</title></head><body>Not found: " + HttpUtility.HtmlEncode(path) + "</body></html>"
                : "<html><head><meta charset=\"utf-8\"><title>" + HttpUtility.HtmlEncode(title) + "</title>" +
                  (script == null ? "" : "<script type=\"text/javascript\">\n" + script + "\n</script>") +
                  "</head><body><h1>" + HttpUtility.HtmlEncode(title) + "</h1><p>" + HttpUtility.HtmlEncode(body) + "</p></body></html>";
            Console.WriteLine("GET " + ctx.Request.Url.PathAndQuery + " => " + (title ?? "404"));
            byte[] data = Encoding.UTF8.GetBytes(html);
            ctx.Response.StatusCode = title == null ? 404 : 200;
            ctx.Response.ContentType = "text/html; charset=utf-8";
            ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.Close();
        }
    }
}
