/*
 * Looks up Act teams by exact name and answers whether a user belongs to one, using the framework
 * handle copied from a shared ActClass2; the name-based membership check resolves the team first.
 */
using System.Windows.Forms;
using System.Web;
using System.Security.Cryptography;
using DevComponents.DotNetBar;
using Microsoft.Win32.TaskScheduler;
using Newtonsoft.Json;
using Act.Shared;
using Act.Shared.Windows.Forms;

using act = Act.Framework;
using acu = Act.UI;

namespace IxviVex
{
    public class ActClass_Teams
    {
        ActClass2 ActClass2;
        act.ActFramework actfwk;
        acu.ActApplication actapp;
        /// <summary>
        /// The references are copied once, so later reassignment of ActClass2's fields is not seen
        /// here.
        /// </summary>
        public ActClass_Teams(ActClass2 _ActClass2)
        {
            ActClass2 = _ActClass2;
            actfwk = ActClass2.actfwk;
            actapp = ActClass2.actapp;
        }
        public act.Teams.Team getTeam(string _TeamName)
        {
            act.Teams.Team[] Teams = actfwk.Teams.Teams;
            foreach(act.Teams.Team t in Teams)
            {
                // String == compares case-sensitively and exactly, the first team with a matching
                // name wins when names repeat, and null is returned when none match.
                if (t.Name == _TeamName) return t;
            }
            return null;
        }
        public act.Teams.Team[] getTeams(act.Users.User _User)
        {
            act.Teams.Team[] UserTeams = actfwk.Teams.GetUsersTeams(_User);
            return UserTeams;
        }
        public bool isUserInTeam(act.Users.User _User, string _TeamName)
        {
            act.Teams.Team _Team = getTeam(_TeamName);
            bool results = this.isUserInTeam(_User, _Team);
            return results;
        }
        public bool isUserInTeam(act.Users.User _User, act.Teams.Team _Team)
        {
            bool bIsNull = false;
            bool results = false;
            // An unknown team name arrives here as null and yields false instead of calling
            // ContainsUser.
            if (_Team == null) bIsNull = true;
            if (!bIsNull)
            {
                results = _Team.ContainsUser(_User);
            }
            else
            {
                results = false;
            }
            return results;
        }
    }
}
