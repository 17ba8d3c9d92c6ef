/*
 * Looks up users of the connected Act framework session and answers questions about them: the
 * contact record tied to a user, lookup by id, login name or display name, and whether a user
 * holds the administrator or manager role. The parameterless overloads run the same checks on the
 * framework's current user.
 */
using System;

using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;
using System.Xml.XPath;


using Microsoft.Win32;
using System.Security.Cryptography;

using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.Users;
using Act.Framework.Roles;


namespace IxviVex
{
    public class ActClass_Users
    {
        private ActClass2 ac;
        private ActFramework actfwk;

        public Contact get_MyRecord()
        {
            return this.get_MyRecord(this.actfwk.CurrentUser);
        }


        public Contact get_MyRecord(User _User)
        {
            return _User.Contact;
        }


        public User getUser(Guid _UserID)
        {
            return this.actfwk.Users.GetUser(_UserID);
        }

        public User getUser(string userName, bool tryBoth = false)
        {
            User _User = actfwk.Users.GetUser(userName);
            // With tryBoth set, a name that matches no login name falls back to a display-name
            // search, so either form of name can be passed.
            if (tryBoth == true && _User == null) _User = getUser_FromDisplayName(userName);
            return _User;
        }

        public User getUser_FromDisplayName(string _UserDisplayName)
        {
            // Linear scan that returns the first user whose display name is exactly equal, using
            // case-sensitive string comparison; null when none match.
            foreach (User _User in actfwk.Users.Users)
            {
                if (_User.DisplayName == _UserDisplayName)
                {
                    return _User;
                }
            }
            return null;
        }


        public Boolean isAdimistratorOrManager()
        {
            return this.isAdimistratorOrManager(actfwk.CurrentUser);
        }

        public Boolean isAdimistratorOrManager( User _User )
        {
            // Compares the user's role with the framework's administrator and manager roles; any
            // other role gives false.
            return _User.Role == actfwk.Roles.Role_Administrator || _User.Role == actfwk.Roles.Role_Manager;
        }
    }
}
