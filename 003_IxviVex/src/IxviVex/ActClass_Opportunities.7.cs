/*
 * Static helpers that each cast loosely typed object arguments to a concrete type and forward to a
 * single member. The types are Act framework entities and managers, WinForms controls, or plain
 * strings, and each result comes back as object or a simple value. Callers can hold framework
 * objects without naming their types, and every call site reaches the real member through one of
 * these methods. An argument of the wrong runtime type throws InvalidCastException. A null
 * argument usually passes the cast and then fails on member access.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Act.Framework;
using Act.Framework.Companies;
using Act.Framework.ComponentModel;
using Act.Framework.Contacts;
using Act.Framework.Groups;
using Act.Framework.Lookups;
using Act.Framework.MutableEntities;
using Act.Framework.Notes;
using Act.Framework.Opportunities;
using Act.Framework.Phones;
using Act.Framework.SupplementalFiles;
using Act.Framework.Users;
using Act.Shared.Collections;
using Act.UI;

namespace IxviVex
{
    public partial class ActClass_Opportunities
    {
        /// <summary>
        /// The display name is cast to string and handed to the users wrapper's lookup, and
        /// whatever it returns is passed back untyped.
        /// </summary>
        internal static object GetUserFromDisplayName(object users, object displayName)
        {
            return ((ActClass_Users)users).getUser_FromDisplayName((string)displayName);
        }

        /// <summary>
        /// DateTime inequality compares only ticks and ignores Kind, so a Utc and a Local value
        /// with the same ticks count as equal here.
        /// </summary>
        internal static bool DatesDiffer(DateTime first, DateTime second)
        {
            return first != second;
        }

        /// <summary>
        /// Parsing rules and failure behaviour belong to the helper's parseDate; this method only
        /// casts and forwards.
        /// </summary>
        internal static DateTime ParseDate(object helper, object text)
        {
            return ((ActClass2)helper).parseDate((string)text);
        }

        internal static object GetPhoneManager(object framework)
        {
            return ((ActFramework)framework).PhoneManager;
        }

        internal static object GetTableName(object descriptor)
        {
            return ((DBFieldDescriptor)descriptor).TableName;
        }

        /// <summary>
        /// The entity must be a MutableEntity such as a contact or company, or the cast throws
        /// before the phone manager is asked.
        /// </summary>
        internal static object GetCountryNameFromEntity(object phoneManager, object entity)
        {
            return ((PhoneManager)phoneManager).CountryNameFromEntity((MutableEntity)entity);
        }

        /// <summary>
        /// The characters are removed from the end only; for example "12.500" with { '0' } gives
        /// "12.5". A null or empty array trims trailing whitespace instead.
        /// </summary>
        internal static object TrimEndChars(object text, object chars)
        {
            return ((string)text).TrimEnd((char[])chars);
        }

        /// <summary>
        /// Convert.ToDecimal on a null string returns 0. Text that does not parse under the current
        /// culture throws FormatException.
        /// </summary>
        internal static decimal ToDecimal(object text)
        {
            return Convert.ToDecimal((string)text);
        }

        /// <summary>
        /// A null string throws NullReferenceException rather than returning 0.
        /// </summary>
        internal static int GetStringLength(object text)
        {
            return ((string)text).Length;
        }

        /// <summary>
        /// The size is a ushort, so any limit read here lies between 0 and 65535.
        /// </summary>
        internal static ushort GetStringSize(object attribute)
        {
            return ((StringSizeAttribute)attribute).Size;
        }

        internal static object GetUser1(object opportunity)
        {
            return ((Opportunity)opportunity).User1;
        }

        internal static object GetUser2(object opportunity)
        {
            return ((Opportunity)opportunity).User2;
        }

        /// <summary>
        /// The value is assigned as object with no conversion, so it must already suit the field.
        /// </summary>
        internal static void SetUser1(object opportunity, object value)
        {
            ((Opportunity)opportunity).User1 = value;
        }

        internal static void SetUser3(object opportunity, object value)
        {
            ((Opportunity)opportunity).User3 = value;
        }

        internal static void SetUser5(object opportunity, object value)
        {
            ((Opportunity)opportunity).User5 = value;
        }

        /// <summary>
        /// Blocks until the user closes the box and returns the button pressed, for example
        /// DialogResult.Yes with MessageBoxButtons.YesNo.
        /// </summary>
        internal static DialogResult ShowMessageBox(object text, object caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show((string)text, (string)caption, buttons, icon);
        }

        internal static void SetDiscount(object product, decimal discount)
        {
            ((OpportunityProduct)product).Discount = discount;
        }

        internal static void SetItemNumber(object product, object itemNumber)
        {
            ((OpportunityProduct)product).ItemNumber = (string)itemNumber;
        }

        /// <summary>
        /// The sort and filter arrays are cast as whole arrays, so they must be created as
        /// NoteSortCriteria[] and IFilterCriteria[] and not as object[].
        /// </summary>
        internal static object GetNotesForOpportunity(object noteManager, object sortCriteria, object opportunity, object filterCriteria, bool flag)
        {
            return ((NoteManager)noteManager).GetNotes((NoteSortCriteria[])sortCriteria, (Opportunity)opportunity, (IFilterCriteria[])filterCriteria, flag);
        }

        /// <summary>
        /// The list must be a DataList&lt;IData&gt; at run time. Callers use the count to bound
        /// indexes passed to GetNoteAt.
        /// </summary>
        internal static int GetDataCount(object list)
        {
            return ((DataList<IData>)list).Count;
        }

        /// <summary>
        /// The index must lie from 0 to one less than the count from GetDataCount.
        /// </summary>
        internal static object GetNoteAt(object notes, int index)
        {
            return ((NoteList)notes)[index];
        }

        internal static Guid GetUserId(object user)
        {
            return ((User)user).ID;
        }

        /// <summary>
        /// Arguments are forwarded by position, so callers must keep this order: type, text, date,
        /// privacy flag, the four association lists, the attachment and the two IDs.
        /// </summary>
        internal static object CreateNote2(object noteManager, object noteType, object text, DateTime date, bool isPrivate, object contacts, object groups, object companies, object opportunities, object attachment, Guid firstId, Guid secondId)
        {
            return ((NoteManager)noteManager).CreateNote((NoteType)noteType, (string)text, date, isPrivate, (ContactList)contacts, (GroupList)groups, (CompanyList)companies, (OpportunityList)opportunities, (Attachment)attachment, firstId, secondId);
        }

        internal static void SetStatus(object opportunity, OpportunityStatus status)
        {
            ((Opportunity)opportunity).Status = status;
        }

        /// <summary>
        /// string.Concat treats null as empty, so ("a", null, "c") gives "ac" and never throws.
        /// </summary>
        internal static object ConcatThreeStrings(object first, object second, object third)
        {
            return string.Concat((string)first, (string)second, (string)third);
        }

        /// <summary>
        /// The removeCountryCode flag and the type string go unchanged to the helper's formatPhone.
        /// </summary>
        internal static object FormatPhone(object helper, object text, object type, bool removeCountryCode)
        {
            return ((ActClass2)helper).formatPhone((string)text, (string)type, removeCountryCode);
        }

        internal static object GetOpportunityCollection(object framework)
        {
            return ((ActFramework)framework).Opportunities;
        }

        internal static object ConcatTwoStrings(object first, object second)
        {
            return string.Concat((string)first, (string)second);
        }

        internal static AccessorType GetAccessorType(object accessor)
        {
            return ((Accessor)accessor).AccessorType;
        }

        internal static object GetAccessorName(object accessor)
        {
            return ((Accessor)accessor).Name;
        }

        internal static object GetLookups(object framework)
        {
            return ((ActFramework)framework).Lookups;
        }

        /// <summary>
        /// The criteria must be a SortCriteria[] instance for the cast to succeed.
        /// </summary>
        internal static object GetSortedOpportunities(object lookup, object sortCriteria)
        {
            return ((OpportunityLookup)lookup).GetOpportunities((SortCriteria[])sortCriteria);
        }

        internal static object GetContactAt(object contacts, int index)
        {
            return ((ContactList)contacts)[index];
        }

        internal static object GetCompanyAt(object companies, int index)
        {
            return ((CompanyList)companies)[index];
        }

        internal static object GetStageManager(object framework)
        {
            return ((ActFramework)framework).StageManager;
        }

        internal static object GetActiveProcesses(object stageManager)
        {
            return ((StageManager)stageManager).ActiveProcesses;
        }

        internal static object GetProcessName(object process)
        {
            // The type is fully qualified so it resolves to the Act opportunity Process and not to
            // System.Diagnostics.Process.
            return ((Act.Framework.Opportunities.Process)process).Name;
        }

        internal static object TrimText(object text)
        {
            return ((string)text).Trim();
        }

        internal static object GetStages(object process)
        {
            return ((Act.Framework.Opportunities.Process)process).Stages;
        }

        /// <summary>
        /// Pairs with RemoveViewLoadedHandler, which needs the same delegate to detach it.
        /// Otherwise the handler keeps running on every view load.
        /// </summary>
        internal static void AddViewLoadedHandler(object application, object handler)
        {
            ((ActApplication)application).ViewLoaded += (ViewEventHandler)handler;
        }

        /// <summary>
        /// Member lookup by name is left to the reflection helper, and its result comes back
        /// untyped.
        /// </summary>
        internal static object GetNamedMember(object target, object name)
        {
            return ActClass_Reflection.getMember(target, (string)name);
        }

        internal static object GetToolStripItems(object toolStrip)
        {
            return ((ToolStrip)toolStrip).Items;
        }

        /// <summary>
        /// Returns the index at which the item was placed in the collection.
        /// </summary>
        internal static int AddToolStripItem(object items, object item)
        {
            return ((ToolStripItemCollection)items).Add((ToolStripItem)item);
        }

        internal static void RemoveViewLoadedHandler(object application, object handler)
        {
            ((ActApplication)application).ViewLoaded -= (ViewEventHandler)handler;
        }

        internal static object GetCurrentView(object application)
        {
            return ((ActApplication)application).CurrentView;
        }

        /// <summary>
        /// Size is a struct, so the caller gets a copy. Changes take effect only when passed back
        /// through SetToolStripItemSize.
        /// </summary>
        internal static Size GetToolStripItemSize(object item)
        {
            return ((ToolStripItem)item).Size;
        }

        internal static void SetToolStripItemSize(object item, Size size)
        {
            ((ToolStripItem)item).Size = size;
        }

        internal static void RemoveToolStripItem(object items, object item)
        {
            ((ToolStripItemCollection)items).Remove((ToolStripItem)item);
        }

        /// <summary>
        /// Takes no arguments and returns nothing.
        /// </summary>
        public delegate void NewOpportunityFunction();
    }
}
