/*
 * Looks up users of the Act framework by ID, login name or display name, and returns either a
 * user's linked contact record or whether the user holds the administrator or manager role. The
 * parameterless members apply the same checks to Framework.CurrentUser. Name lookup asks the
 * framework first and scans display names only when the caller asks for it.
 */
using System;

namespace IxviVex
{
    public class ActClass_Users
    {
        // framework and application references
        ActClass2 ActProject = new ActClass2();
        /// <summary>
        /// Every user, contact and role lookup below goes through this instance.
        /// </summary>
        Act.Framework.ActFramework Framework = new Act.Framework.ActFramework();
        Act.UI.ActApplication App = new Act.UI.ActApplication();

        public Act.Framework.Contacts.Contact MyRecord
        {
            get
            {
                // Delegates to get_MyRecord, so the result is the Contact of the current user.
                return get_MyRecord(Framework.CurrentUser);
            }
        }
        public Act.Framework.Contacts.Contact get_MyRecord(Act.Framework.Users.User _User)
        {
            // return objects
            Act.Framework.Contacts.Contact p_isWhat = default(Act.Framework.Contacts.Contact);

            p_isWhat = _User.Contact;
            return p_isWhat;
        }
        public Act.Framework.Users.User getUser(Guid _UserID)
        {
            // return objects
            Act.Framework.Users.User p_isWhat = default(Act.Framework.Users.User);

            p_isWhat = Framework.Users.GetUser(_UserID);
            return p_isWhat;
        }
        public Act.Framework.Users.User getUser(string userName, bool tryBoth = false)
        {
            // return objects
            Act.Framework.Users.User p_Result = default(Act.Framework.Users.User);

            // service local objects
            Act.Framework.Users.User p_workUser = default(Act.Framework.Users.User);

            p_workUser = Framework.Users.GetUser(userName);
            // The display-name scan runs only when the name lookup returned null and tryBoth is
            // true; with tryBoth false, a miss returns null.
            if (p_workUser is object == false & tryBoth == true)
                p_workUser = getUser_FromDisplayName(userName);
            p_Result = p_workUser;
            return p_Result;
        }
        public Act.Framework.Users.User getUser_FromDisplayName(string _UserDisplayName)
        {
            // return objects
            Act.Framework.Users.User p_User = default(Act.Framework.Users.User);

            // service local objects
            Act.Framework.Users.User[] p_Users = default(Act.Framework.Users.User[]);
            int i = 0;
            Act.Framework.Users.User p_getUser = default(Act.Framework.Users.User);

            p_Users = Framework.Users.Users;
            p_getUser = null;
            // Linear scan with exact, case-sensitive matching; on duplicate display names the
            // earliest array entry wins, and no match or an empty list leaves null.
            for (i = 0; i <= p_Users.Length - 1; i++)
            {
                var argu1 = p_Users[i];
                if ((string)argu1.DisplayName == _UserDisplayName)
                {
                    p_getUser = p_Users[i];
                    break;
                }
            }
            p_User = p_getUser;
            return p_User;
        }
        public bool isAdimistratorOrManager()
        {
            // return objects
            var p_isWhat = default(bool);

            p_isWhat = isAdimistratorOrManager(Framework.CurrentUser);
            return p_isWhat;
        }
        public bool isAdimistratorOrManager(Act.Framework.Users.User _User)
        {
            // return objects
            var p_isWhat = default(bool);

            // Compares against the framework's two role objects, so any other role gives false; a
            // null _User throws here.
            p_isWhat = _User.Role == Framework.Roles.Role_Administrator || _User.Role == Framework.Roles.Role_Manager;
            return p_isWhat;
        }
    }
}
