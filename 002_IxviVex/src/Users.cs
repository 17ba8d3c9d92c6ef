using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.Roles;
using Act.Framework.Users;
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace IxviVex
{
    /// <summary>
    /// Looks up users and roles through the framework held by the ActLibrary passed to the
    /// constructor.
    /// </summary>
    public class Users
    {
        private ActLibrary ac;
        private ActFramework actfwk;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Users(ActLibrary actLibrary)
        {
            this.ac = actLibrary;
            // The framework is copied once here, so a later change to ac.actfwk is not seen by
            // this instance.
            this.actfwk = ac.actfwk;
        }

        #region Me

        /// <summary>
        /// Gets the contact record of the passed user, or of the current user
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Contact GetMyRecord(User user = null)
        {
            Contact contact;

            // A null user falls back to the current user by calling this method again with that
            // user.
            if (user != null)
                contact = user.Contact;
            else
                contact = GetMyRecord(actfwk.CurrentUser);
            return contact;
        }
        #endregion

        #region User


        [MethodImpl(MethodImplOptions.NoInlining)]
        public User getUser(Guid userId)
        {
            var userrec = actfwk.Users.GetUser(userId);
            return userrec;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public User getUser(string loginName, string displayName = null, bool checkBothNames = false)
        {
            User thisuser = null;
            if (!string.IsNullOrWhiteSpace(loginName)) //not null Name
            {
                var u = actfwk.Users.GetUser(loginName);
                if (u != null) //found user
                {
                    thisuser = u;
                }
                else if (u == null && checkBothNames)
                {
                    thisuser = getUserFromDisplayName(displayName);
                }
            }
            else if (!string.IsNullOrWhiteSpace(displayName)) //find by contact name
            {
                thisuser = getUserFromDisplayName(displayName);
            }
            return thisuser;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private User getUserFromDisplayName(string displayName)
        {
            User u = null;
            if (!string.IsNullOrWhiteSpace(displayName)) //find by contact name
            {
                // The match ignores case, and the first user found wins, so duplicate display
                // names always resolve to the first one in the Users list.
                u = actfwk.Users.Users.FirstOrDefault(x => x.DisplayName != null && x.DisplayName.Equals(displayName, StringComparison.OrdinalIgnoreCase));
            }
            return u;
        }

        /// <summary>
        /// Checks if current user or passed user is an Admin
        /// If passing a null user it'll default to current user's name
        /// </summary>
        /// <param name="user">null - Default'll to current user</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Boolean isAdimistrator(User user = null)
        {
            user = user ?? actfwk.CurrentUser;
            // Only the Administrator role counts. A Manager gets false here.
            Boolean isAdmin = user.Role == actfwk.Roles.Role_Administrator;

            return isAdmin;
        }

        /// <summary>
        /// Checks if current user or passed user is an Admin or Manager
        /// If passing a null user it'll default to current user's name
        /// </summary>
        /// <param name="user">null - Default'll to current user</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Boolean isAdimistratorOrManager(User user = null)
        {
            user = user ?? actfwk.CurrentUser;

            // The check is on the role alone, so users in any other role return false.
            Boolean isAdminOrManager = user.Role == actfwk.Roles.Role_Administrator || user.Role == actfwk.Roles.Role_Manager;

            return isAdminOrManager;
        }
        #endregion
    }
}
