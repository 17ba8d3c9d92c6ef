/*
 * Adds a "PrinoLio!" menu to the Act! web session, but only when GetWebCredentials reports stored
 * credentials. The menu loads PrinoLio.js and has one "SMS Contact" item that calls
 * PrinoLioSMSContact() in the browser.
 */
using Act.Web.Framework;

namespace PrinoLio.Web
{
    class webplugin : IWebPlugin
    {
        void IWebPlugin.Init(ACTSessionManager session)
        {
            IxviVex.PrinoLio SMS = new IxviVex.PrinoLio(((Act.Web.Framework.Core.SessionManager)session).Framework, "", "");

            string username;
            string password;
            string replyto;
            
            if (SMS.GetWebCredentials(out username, out password, out replyto)==true)
            {
                session.Menu.AddJavascriptInclude("./Plugins/PrinoLio/PrinoLio.js");
                session.Menu.Items.Add("PrinoLio", "PrinoLio!", ActionType.JavascriptFunctionCall,"",true);
                session.Menu.Items["PrinoLio"].Items.Add("SendSMS", "SMS Contact", ActionType.JavascriptFunctionCall,"PrinoLioSMSContact();",true);
            }
        }
    }
}
