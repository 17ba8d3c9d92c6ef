// Stand-in for the Act! SDK: teams of users (records of entity "Team": NAME, DESCRIPTION; members by links
// "TeamUser" team -> user). Called members only.
using System;
using System.Linq;
using Act.Framework.Database;
using Act.Framework.Users;

namespace Act.Framework.Teams
{
    /// <summary>A team of users.</summary>
    public partial class Team
    {
        internal readonly ActFramework Framework;
        internal readonly Record Record;

        internal Team(ActFramework framework, Record record)
        {
            Framework = framework;
            Record = record;
        }

        public Guid ID { get { return Record.ID; } }
        public string Name { get { return Record.GetString("NAME"); } }

        /// <summary>Whether the user is a member of the team.</summary>
        public bool ContainsUser(User user)
        {
            return user != null && Framework.Store.Linked("TeamUser", ID).Contains(user.ID);
        }

        public override string ToString() { return Name; }
    }

    /// <summary>Reaches the teams of the database.</summary>
    public partial class TeamManager
    {
        internal const string EntityName = "Team";
        internal readonly ActFramework Framework;

        internal TeamManager(ActFramework framework) { Framework = framework; }

        /// <summary>Every team.</summary>
        public Team[] Teams
        {
            get { return Framework.Store.RecordsOf(EntityName).Select(r => new Team(Framework, r)).ToArray(); }
        }

        /// <summary>The teams the user is a member of.</summary>
        public Team[] GetUsersTeams(User user)
        {
            return Teams.Where(t => t.ContainsUser(user)).ToArray();
        }
    }
}

namespace Act.Framework
{
    public partial class ActFramework
    {
        private Teams.TeamManager teams;
        public Teams.TeamManager Teams { get { return teams ?? (teams = new Teams.TeamManager(this)); } }
    }
}
