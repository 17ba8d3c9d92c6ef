/*
 * Looks up Act teams by exact name in the framework's team list and answers whether a user belongs
 * to a team. The name-based check goes through getTeam, so an unknown name gives false rather than
 * an error.
 */
using System.Runtime.CompilerServices;

using Act.Framework;

using Act.Framework.Teams;

using Act.Framework.Users;

namespace IxviVex
{
	public class ActClass_Teams
	{
		private ActClass2 ac;

		private ActFramework actfwk;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Team getTeam(string _TeamName)
		{
			Team[] Teams = actfwk.Teams.Teams;
			for (int i = 0; i < Teams.Length; i++)
			{
				Team team = Teams[i];
				// The comparison is ordinal and case-sensitive, and the first team with that name
				// wins if names repeat.
				if (team.Name == _TeamName)
				{
					return team;
				}
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Team[] getTeams(User _User) => actfwk.Teams.GetUsersTeams(_User);

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool isUserInTeam(User _User, string _TeamName)
		{
			Team team = getTeam(_TeamName);
			return isUserInTeam(_User, team);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool isUserInTeam(User _User, Team _Team)
		{
			if (_Team == null)
			{
				return false;
			}
			return _Team.ContainsUser(_User);
		}
	}
}
