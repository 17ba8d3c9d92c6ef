// Stand-in for the Act! SDK: opportunities, their lists, field descriptors and manager. Called members only.
using System;
using System.Collections.Generic;
using System.Linq;
using Act.Framework.Database;
using Act.Framework.MutableEntities;
using Act.Shared.Collections;

namespace Act.Framework.Opportunities
{
    /// <summary>A opportunity record.</summary>
    public partial class Opportunity : MutableEntity
    {
        internal Opportunity(ActFramework framework, Record record) : base(framework, record) { }

        public string Name
        {
            get { return Record.GetString("NAME"); }
            set { Framework.FindField(Record.Entity, "NAME").SetValue(this, value); }
        }

        public override string ToString() { return Name; }
    }

    /// <summary>A list of opportunities.</summary>
    public partial class OpportunityList : MutableEntityList<Opportunity>
    {
        internal OpportunityList(IEnumerable<Opportunity> items) : base(items) { }
    }

    /// <summary>A opportunity field.</summary>
    public partial class OpportunityFieldDescriptor : MutableEntityFieldDescriptor
    {
        internal OpportunityFieldDescriptor(FieldDefinition definition) : base(definition) { }
    }

    /// <summary>Reaches the opportunities of the database.</summary>
    public partial class OpportunityManager : EntityManagerBase<Opportunity, OpportunityFieldDescriptor>
    {
        internal const string EntityName = "Opportunity";

        internal OpportunityManager(ActFramework framework) : base(framework, EntityName) { }

        internal override Opportunity Wrap(Record record) { return new Opportunity(Framework, record); }

        /// <summary>The fields of the given types.</summary>
        public OpportunityFieldDescriptor[] GetOpportunityFieldDescriptors(FieldDataType[] types) { return AllDescriptors().Where(f => types != null && types.Contains(f.ACTFieldType)).ToArray(); }

        public OpportunityFieldDescriptor GetOpportunityFieldDescriptor(string name, FieldNameType nameType) { return FindDescriptor(name, nameType); }

        public OpportunityFieldDescriptor GetOpportunityFieldDescriptor(string name, bool isRealName) { return FindDescriptor(name, FieldNameType.Unspecified); }

        public OpportunityList GetOpportunities(SortCriteria[] sort) { return new OpportunityList(Fetch(Records(), sort)); }

        public OpportunityList GetOpportunitiesByID(SortCriteria[] sort, params Guid[] ids) { return new OpportunityList(FetchByID(sort, ids)); }

        public OpportunityList GetOpportunityAsOpportunityList(Opportunity item) { return new OpportunityList(item == null ? new Opportunity[0] : new[] { item }); }
    }
}

namespace Act.Framework
{
    public partial class ActFramework
    {
        private Opportunities.OpportunityManager opportunities;
        public Opportunities.OpportunityManager Opportunities { get { return opportunities ?? (opportunities = new Opportunities.OpportunityManager(this)); } }
    }
}

namespace Act.Framework.Opportunities
{
    /// <summary>Where an opportunity stands.</summary>
    public enum OpportunityStatus { Open, ClosedWon, ClosedLost, Inactive, Closed, Forecast, Sold }

    public partial class Opportunity
    {
        /// <summary>Stored as its name in the STATUS column.</summary>
        public OpportunityStatus Status
        {
            get
            {
                OpportunityStatus s;
                return Enum.TryParse(Record.GetString("STATUS"), true, out s) ? s : OpportunityStatus.Open;
            }
            set { Record.Set("STATUS", value.ToString()); }
        }

        /// <summary>The sales stage; setting it also sets the process.</summary>
        public Stage Stage
        {
            get
            {
                Record r = Framework.Store.Find(Stage.EntityName, Record.GetGuid("STAGEID"));
                return r == null ? null : new Stage(Framework, r);
            }
            set
            {
                Record.Set("STAGEID", value == null ? (object)null : value.ID);
                Record.Set("STAGE", value == null ? null : value.Name);
                Process p = value == null ? null : value.Process;
                Record.Set("PROCESSID", p == null ? (object)null : p.ID);
                Record.Set("PROCESS", p == null ? null : p.Name);
            }
        }

        /// <summary>The products of this opportunity (records of OpportunityProduct whose OPPORTUNITYID is this one).</summary>
        public Act.Framework.CustomEntities.CustomEntityList<OpportunityProduct> GetProducts(SortCriteria[] sort)
        {
            return Framework.Products.OpportunityProductManager.ProductsOf(this, sort);
        }
    }

    /// <summary>A sales process: its stages in order.</summary>
    public partial class Process
    {
        internal const string EntityName = "Process";
        internal readonly ActFramework Framework;
        internal readonly Record Record;

        internal Process(ActFramework framework, Record record) { Framework = framework; Record = record; }

        public Guid ID { get { return Record.ID; } }
        public string Name { get { return Record.GetString("NAME"); } }
        public bool IsActive { get { return Record.Get("ACTIVE") == null || Record.GetString("ACTIVE") == "True"; } }

        public Stage[] Stages
        {
            get
            {
                return Framework.Store.RecordsOf(Stage.EntityName).Where(s => s.GetGuid("PROCESSID") == ID)
                    .Select(s => new Stage(Framework, s)).OrderBy(s => s.Number).ToArray();
            }
        }

        public override string ToString() { return Name; }
        public override bool Equals(object obj) { Process o = obj as Process; return o != null && o.ID == ID; }
        public override int GetHashCode() { return ID.GetHashCode(); }
    }

    /// <summary>A stage of a sales process.</summary>
    public partial class Stage
    {
        internal const string EntityName = "Stage";
        internal readonly ActFramework Framework;
        internal readonly Record Record;

        internal Stage(ActFramework framework, Record record) { Framework = framework; Record = record; }

        public Guid ID { get { return Record.ID; } }
        public string Name { get { return Record.GetString("NAME"); } }
        public int Number { get { object n = Record.Get("NUMBER"); return n == null ? 0 : Convert.ToInt32(n); } }

        public Process Process
        {
            get
            {
                Record r = Framework.Store.Find(Process.EntityName, Record.GetGuid("PROCESSID"));
                return r == null ? null : new Process(Framework, r);
            }
        }

        public override string ToString() { return Name; }
        public override bool Equals(object obj) { Stage o = obj as Stage; return o != null && o.ID == ID; }
        public override int GetHashCode() { return ID.GetHashCode(); }
    }

    /// <summary>The sales processes of the database.</summary>
    public partial class StageManager
    {
        private readonly ActFramework framework;
        internal StageManager(ActFramework framework) { this.framework = framework; }

        public Process[] Processes
        {
            get { return framework.Store.RecordsOf(Process.EntityName).Select(r => new Process(framework, r)).ToArray(); }
        }

        public Process[] ActiveProcesses { get { return Processes.Where(p => p.IsActive).ToArray(); } }
    }
}

namespace Act.Framework
{
    public partial class ActFramework
    {
        private Opportunities.StageManager stageManager;
        public Opportunities.StageManager StageManager { get { return stageManager ?? (stageManager = new Opportunities.StageManager(this)); } }
    }
}

namespace Act.Framework.Opportunities
{
    public partial class Opportunity
    {
        public Act.Framework.Contacts.ContactList GetContacts(SortCriteria[] sort)
        {
            return Framework.Contacts.GetContactsByID(sort, Framework.Store.Linked("OpportunityContact", ID).ToArray());
        }

        public Act.Framework.Companies.CompanyList GetCompanies(SortCriteria[] sort)
        {
            return Framework.Companies.GetCompaniesByID(sort, Framework.Store.Linked("OpportunityCompany", ID).ToArray());
        }

        public Act.Framework.Groups.GroupList GetGroups(SortCriteria[] sort)
        {
            return Framework.Groups.GetGroupsByID(sort, Framework.Store.LinkedBack("GroupOpportunity", ID).ToArray());
        }

        /// <summary>The total of its products (their totals).</summary>
        public decimal ProductTotal { get { return GetProducts(null).Sum(p => p.Total); } }

        /// <summary>The user the opportunity is assigned to: its record manager.</summary>
        public Act.Framework.Users.User AssignedTo
        {
            get { Record u = Framework.Store.Find("User", RecordManagerID); return u == null ? null : new Act.Framework.Users.User(Framework, u); }
            set { SetRecordManager(value); }
        }

        private string UserField(string column) { return Record.GetString(column); }

        public object User1 { get { return UserField("USER1"); } set { Record.Set("USER1", value); } }
        public object User2 { get { return UserField("USER2"); } set { Record.Set("USER2", value); } }
        public object User3 { get { return UserField("USER3"); } set { Record.Set("USER3", value); } }
        public object User4 { get { return UserField("USER4"); } set { Record.Set("USER4", value); } }
        public object User5 { get { return UserField("USER5"); } set { Record.Set("USER5", value); } }
        public object User6 { get { return UserField("USER6"); } set { Record.Set("USER6", value); } }
        public object User7 { get { return UserField("USER7"); } set { Record.Set("USER7", value); } }
        public object User8 { get { return UserField("USER8"); } set { Record.Set("USER8", value); } }
    }
}
