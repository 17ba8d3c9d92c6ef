// ActLibrary: the add-on's base library over the Act! framework (missing; written from its callers: ActUI derives from
// it, ActClass_Subscriptions, Users, Teams, Histories, MutableEntities and the models hold it). It is the same thing as
// the suite's ActClass2 (built in IxviVex.Common), so it derives from it and takes the framework, paths and
// date/phone/text helpers from there (actfwk, installpath, getAppDataFileName, getPluginsFileName, parseDate,
// formatPhone, ToInitialCaps); it adds the plug-in's identity and this add-on's own managers.
using Act.Framework;

namespace IxviVex
{
    public partial class ActLibrary : ActClass2
    {
        /// <summary>This plug-in's assembly: Name names its files, Id is its GUID.</summary>
        public Assembly Plugin;
        public new Contacts Contacts;
        public new Companies Companies;
        public new MutableEntities MutableEntities;
        public new Users Users;
        public new PickLists PickLists;

        public ActLibrary(ActFramework framework) : base(framework)
        {
            Plugin = new Assembly();
            Contacts = new Contacts(this);
            Companies = new Companies(this);
            MutableEntities = new MutableEntities(this, RecordType.Contact);
            Users = new Users(this);
            PickLists = new PickLists();
        }
    }
}
