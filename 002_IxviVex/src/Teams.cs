/*
 * Wraps the team API of the ActFramework taken from an ActLibrary. It finds a team by its exact
 * name, lists the teams a user belongs to, and tests whether a user is in a team. A team name that
 * matches nothing gives false rather than an exception.
 */
using System;

using Act.Framework;
using Act.Framework.Users;
using Act.Framework.Teams;
using System.Runtime.CompilerServices;

namespace IxviVex
{
    public partial class Teams : System.Object
    {
        ActLibrary ac;
        ActFramework actfwk;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Teams(ActLibrary actLibrary)
        {
            InitializeComponent();
            ac = actLibrary;
            // The framework is cached here for the lookups below, though GetMyTeams still reads
            // CurrentUser through ac.
            actfwk = ac.actfwk;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Team getTeam(String teamName)
        {
            // Linear scan using case-sensitive string equality; the first matching team wins, and
            // null is returned when none matches.
            Team[] theTeams = actfwk.Teams.Teams;
            for (int i = 0; i < theTeams.Length; i++)
            {
                Team team = theTeams[i];
                if (team.Name == teamName)
                {
                    return team;
                }
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Team[] GetMyTeams(User user = null)
        {
            // A null argument, which is also the default, stands for the framework's current user.
            bool flag = user == null;
            if (flag)
            {
                user = ac.actfwk.CurrentUser;
            }
            Team[] usersTeams = actfwk.Teams.GetUsersTeams(user);
            return usersTeams;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isUserInTeam(User _User, string _TeamName)
        {
            Team team = getTeam(_TeamName);
            bool flag = isUserInTeam(_User, team);
            return flag;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isUserInTeam(User user, Team team)
        {
            bool result;
            // getTeam returns null for an unknown name, so this guard yields false instead of
            // calling ContainsUser on null.
            bool flag = team == null;
            if (flag)
            {
                result = false;
            }
            else
            {
                bool flag2 = team.ContainsUser(user);
                result = flag2;
            }
            return result;
        }
    }

}
