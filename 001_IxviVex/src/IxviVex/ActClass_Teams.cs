/*
 * Looks up Act teams by name and checks whether a user belongs to one, using the framework taken
 * from the ActClass2 given to the constructor.
 */
using System;
using Act.Framework;
using Act.UI;
using Act.Framework.Contacts;
using Act.Framework.Companies;
using Act.Framework.ComponentModel;
using System.Windows.Forms;
using Act.Framework.Teams;
using Act.Framework.Users;

namespace IxviVex
{
	// Teams are similar to groups but stock
	public class ActClass_Teams
	{
		ActClass2 objAct;
		ActFramework act;
		ActApplication actact;

		// called on start
		public ActClass_Teams(ActClass2 _ActClass2)
		{
			objAct = _ActClass2;
			act = objAct.Framework;
			actact = objAct.actapp;
		}

		// find a team by name
		public Team getTeam(String _TeamName)
		{
			Team[] _Teams = act.Teams.Teams;
			foreach (Team _Team in _Teams)
			{
				// Exact, case-sensitive name match; the first team with that name is returned, or
				// null if there is none.
				if (_Team.Name == _TeamName)
				{
					return _Team;
				}
			}
			return null;
		}

		// get list
		public Team[] getTeams(Act.Framework.Users.User _User)
		{
			Team[] _Teams = act.Teams.GetUsersTeams(_User);
			return _Teams;
		}

		public bool isUserInTeam(User _User, String _TeamName)
		{
			Team _Team = getTeam(_TeamName);
			return isUserInTeam(_User, _Team);
		}

		public bool isUserInTeam(User _User, Team _Team)
		{
			// An unknown team name reaches here as null, so membership is false rather than an
			// error.
			if (_Team == null)
				return false;
			return _Team.ContainsUser(_User);
		}
	}
}
