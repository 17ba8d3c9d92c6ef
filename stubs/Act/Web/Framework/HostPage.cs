// Stand-in for the Act! web program's own page (the part of Act! web that hosts web plug-ins): the smallest page
// that starts the user's session (SessionManager: log on, IWebPlugin.Init), shows the menu that the plug-ins add
// (a JavascriptFunctionCall item runs its script call on click; the scripts they include are loaded) and the
// contacts, a click on one making it the session's current contact. web.config maps it to Default.aspx.
using System.Linq;
using System.Text;
using System.Web;
using System.Web.SessionState;
using Act.Framework.Contacts;

namespace Act.Web.Framework.Core
{
    public partial class HostPage : IHttpHandler, IRequiresSessionState
    {
        public bool IsReusable { get { return true; } }

        public void ProcessRequest(HttpContext context)
        {
            SessionManager session = SessionManager.ForContext(context);
            StringBuilder html = new StringBuilder("<!DOCTYPE html>\n<html><head><title>Act! web</title>\n");
            foreach (string script in session.Menu.JavascriptIncludes)
                html.AppendFormat("<script type=\"text/javascript\" src=\"{0}\"></script>\n", HttpUtility.HtmlAttributeEncode(script));
            html.Append("</head><body>\n<ul id=\"menu\">\n");
            AppendItems(html, session.Menu.Items);
            html.Append("</ul>\n<h3>Contacts</h3>\n<ul id=\"contacts\">\n");
            foreach (Contact c in session.Framework.Contacts.GetContacts(null))
            {
                bool current = c.ID.ToString() == session.CurrentContactID;
                html.AppendFormat("<li><a href=\"?contactid={0}\"{1}>{2}</a></li>\n", c.ID, current ? " id=\"current\"" : "",
                    HttpUtility.HtmlEncode(c.FullName));
            }
            html.Append("</ul>\n</body></html>\n");
            context.Response.ContentType = "text/html";
            context.Response.Write(html.ToString());
        }

        private static void AppendItems(StringBuilder html, WebMenuItemCollection items)
        {
            foreach (WebMenuItem item in items)
            {
                string text = HttpUtility.HtmlEncode(item.Text);
                if (string.IsNullOrEmpty(item.Argument) || !item.Enabled)
                    html.AppendFormat("<li id=\"menu-{0}\">{1}", item.Name, text);
                else
                    html.AppendFormat("<li><a href=\"#\" id=\"menu-{0}\" onclick=\"{1} return false;\">{2}</a>", item.Name,
                        HttpUtility.HtmlAttributeEncode(item.Argument), text);
                if (item.Items.Any())
                {
                    html.Append("\n<ul>\n");
                    AppendItems(html, item.Items);
                    html.Append("</ul>");
                }
                html.Append("</li>\n");
            }
        }
    }
}
