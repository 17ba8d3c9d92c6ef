/*
 * Wraps the Act! framework's group records: looking up, creating and listing groups, and
 * generating the next sequential ID for a group field. The Groups class inherits the framework
 * handle actfwk and the field helpers getFieldDescriptor and getField_String from MutableEntities.
 * Most lookups turn a field name into a GroupFieldDescriptor and build Criteria and SortCriteria
 * arrays, with SortBy_Name as the default sort. Groups are saved through Update, and group trees
 * are walked recursively.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.Groups;
using Act.Framework.Lookups;
using Act.Framework.MutableEntities;
using Act.Shared.Collections;

namespace IxviVex
{
	/// <summary>
	/// Constructed for RecordType.Group, so the inherited field helpers resolve group fields.
	/// </summary>
	public class Groups : MutableEntities
	{
		#region Constructors

		public Groups(ActLibrary actLibrary)
			: base(actLibrary, RecordType.Group)
		{
		}

		#endregion

		#region Groups Wrapper

		public GroupFieldDescriptor getGroupFieldDescriptor(string fieldName)
		{
			// A null descriptor passes through the cast unchanged. A descriptor of another record
			// type would throw InvalidCastException.
			return (GroupFieldDescriptor)base.getFieldDescriptor(fieldName);
		}

		#region Field Descriptors

		// Group Fields
		public GroupFieldDescriptor fdGroupName
		{
			get
			{
				GroupFieldDescriptor fd = getGroupFieldDescriptor("Name");

				return fd;
			}
		}

		#endregion

		/// <summary>
		/// Builds the next ID after the highest existing value of fd, returned with prefix in
		/// front. Candidates are sorted descending by fd as text ("9" above "10"), so every value
		/// is checked and the highest integer decides the result. Example: prefix "G", padChar
		/// '0', valueLength 4, initialNumber 1, highest "G0042" gives "G0043".
		/// </summary>
		public string nextId(GroupFieldDescriptor fd, string prefix, char padChar, int valueLength, int initialNumber)
		{
			string id = initialNumber.ToString().PadLeft(valueLength, padChar);

			if (fd == null)
			{
				throw new Exception("Error: 'Group Field' in " + fd.DisplayName + " is missing!");
			}

			// Text sort only orders the candidates; the loop below still compares every parsed
			// number.
			SortCriteria[] sortCriteria = new SortCriteria[] { new SortCriteria(fd, ListSortDirection.Descending) };
			GroupList groups;
			if (prefix != String.Empty)
			{
				groups = (GroupList)actfwk.Lookups.LookupGroupsReplace(prefix, OperatorEnum.StartsWith, fd).GetGroups(sortCriteria);
			}
			else
			{
				// Without a prefix, the lookup uses OperatorEnum.Exists on fd instead of
				// StartsWith.
				groups = (GroupList)actfwk.Lookups.LookupGroupsReplace(ValueEnum.Holiday, OperatorEnum.Exists, fd).GetGroups(sortCriteria);
			}
			bool groupsFound = (groups.Count > 0);

			if (groupsFound)
			{
				// highestNumber starts at initialNumber, so values below it never change id. With
				// no usable values, the result is initialNumber itself, not +1: prefix "G", width
				// 4, initialNumber 1 gives "G0001".
				int lastIdNumber = initialNumber;
				int highestNumber = initialNumber;

				foreach (Group group in groups)
				{
					string lastIdString = getField_String(group, fd, null, "");

					if (prefix != String.Empty)
					{
						// Strips the prefix so only the numeric tail is parsed, e.g. "G0042" gives
						// "0042".
						lastIdString = lastIdString.Substring(prefix.Length);
					}

					bool result = Int32.TryParse(lastIdString, out lastIdNumber);

					if (result)
					{
						// The >= lets a value equal to initialNumber advance the ID. A highest
						// value of 1 with initialNumber 1 gives "0002".
						if (lastIdNumber >= highestNumber)
						{
							highestNumber = lastIdNumber;
							int nextNumber = lastIdNumber + 1;

							// PadLeft never truncates, so 10000 at width 4 stays "10000".
							id = nextNumber.ToString().PadLeft(valueLength, padChar);
						}
					}
				}
			}

			id = prefix + id;

			return id;
		}

		public string nextId(string fieldName, int defaultValue, int paddingCount, char paddingCharacter)
		{
			// There is no prefix handling; values that are not purely numeric fail TryParse and
			// are skipped.
			GroupList groups = actfwk.Groups.GetGroups(new SortCriteria[] { new SortCriteria(getFieldDescriptor(fieldName), ListSortDirection.Descending) });
			int lastIdNumber = defaultValue;
			// found makes the first parsed value replace defaultValue even when it is smaller.
			// With defaultValue 0 and values "7" and "12", the result is "13" padded.
			bool found = false;
			if (groups != null && groups.Count > 0)
			{
				foreach (Group group in groups)
				{
					try
					{
						string lastIdString = getField_String(group, fieldName, null, "");

						int parsedNumber;
						bool result = Int32.TryParse(lastIdString, out parsedNumber);

						if (result && (!found || parsedNumber > lastIdNumber))
						{
							lastIdNumber = parsedNumber;
							found = true;
						}
					}
					catch { }
				}
			}

			// With no parseable values, the result is defaultValue + 1.
			int nextNumber = lastIdNumber + 1;

			string id = nextNumber.ToString().PadLeft(paddingCount, paddingCharacter);

			return id;
		}

		public Group getGroupBy_Id(Guid groupId)
		{
			GroupList groups = (GroupList)actfwk.Groups.GetGroupsByID(null, new Guid[] { groupId });
			if (groups != null && groups.Count > 0)
			{
				return groups[0];
			}
			return null;
		}

		public Group getGroupBy_Id(string idStr)
		{
			// new Guid throws FormatException on a malformed string and ArgumentNullException on
			// null.
			return this.getGroupBy_Id(new Guid(idStr));
		}

		/// <summary>
		/// A call with only a name binds here rather than to the overload with optional parameters,
		/// because C# prefers the candidate that needs no defaults.
		/// </summary>
		public Group getGroup(string groupName)
		{
			return this.getGroup(this.fdGroupName, groupName, OperatorEnum.Equals);
		}

		public Group getGroup(GroupFieldDescriptor fd, string fieldValue, OperatorEnum operater = OperatorEnum.Equals)
		{
			// GetGroups(null) applies no sort, so when several groups match, the one returned is
			// not chosen by any order set here.
			GroupList list = actfwk.Lookups.LookupGroupsReplace(fieldValue, operater, fd).GetGroups(null);

			if (list != null && list.Count > 0)
			{
				return list[0];
			}

			return null;
		}

		public Group getGroup(string groupName, bool create = false, Group parentGroup = null)
		{
			// If a group with this name already exists, it is returned as is, and parentGroup is
			// not applied.
			Group group = this.getGroup(fdGroupName, groupName, OperatorEnum.Equals);

			bool setParent = (parentGroup != null);

			if (group == null && create)
			{
				group = (Group)actfwk.Groups.CreateGroup();
				group.Name = groupName;
				if (setParent)
				{
					// The parent is set before Update, so the new group is saved already attached
					// to it.
					group.SetParent(parentGroup);
				}
				group.Update();
			}

			return group;
		}

		public GroupList lookupGroups(string fieldName, object fieldValue, OperatorEnum operater = OperatorEnum.Equals, string sortByFieldName = null)
		{
			return this.lookupGroups(this.getGroupFieldDescriptor(fieldName), fieldValue, operater, sortByFieldName);
		}

		public GroupList lookupGroups(GroupFieldDescriptor fd, object fieldValue, OperatorEnum operater = OperatorEnum.Equals, string sortByFieldName = null)
		{
			// A field name that resolves to no descriptor yields null rather than an empty list.
			bool validData = (fd != null);

			if (!validData)
			{
				return null;
			}

			Criteria[] criteria = new Criteria[]
			{
				new Criteria(LogicalOperator.None, 0, 0, actfwk.Lookups.GetCriteriaColumn(fd), operater, fieldValue)
			};

			SortCriteria[] sortBy =
					sortByFieldName == null
					? SortBy_Name
					: new SortCriteria[] { new SortCriteria(getFieldDescriptor(sortByFieldName), ListSortDirection.Ascending) }
				// Sort defaults to Name ascending; a given sort field is always ascending.
				;

			GroupList list = actfwk.Lookups.LookupGroupsReplace(criteria).GetGroups(sortBy);

			return list;
		}

		public GroupList lookupGroups_DateRange(string fieldName, DateTime? fromDate, DateTime? toDate, string sortByFieldName = null)
		{
			return this.lookupGroups_DateRange(this.getGroupFieldDescriptor(fieldName), fromDate, toDate, sortByFieldName);
		}

		public GroupList lookupGroups_DateRange(GroupFieldDescriptor fd, DateTime? fromDate, DateTime? toDate, string sortByFieldName = null)
		{
			bool validData = (fd != null);

			if (!validData)
			{
				return null;
			}

			CriteriaColumn criteriaColumn = actfwk.Lookups.GetCriteriaColumn(fd);
			Criteria[] criteria = null;

			// Each branch ends with a criterion joined by LogicalOperator.None; in the
			// two-criterion branches the first uses And.
			if (fromDate != null && toDate == null)
			{
				criteria = new Criteria[]
				{
					new Criteria(LogicalOperator.And, 0, 0, criteriaColumn, OperatorEnum.GreaterThanOrEqual, fromDate.Value.ToString())
				};
			}
			else if (fromDate == null && toDate != null)
			{
				criteria = new Criteria[]
				{
					new Criteria(LogicalOperator.None, 0, 0, criteriaColumn, OperatorEnum.LessThanOrEqual, toDate.Value.ToString())
				};
			}
			else if (fromDate != null && toDate != null)
			{
				// When both dates fall on the same calendar day, the range is that whole day.
				if (fromDate.Value.Date == toDate.Value.Date)
				{
					criteria = new Criteria[]
					{
						new Criteria(LogicalOperator.And, 0, 0, criteriaColumn, OperatorEnum.GreaterThanOrEqual, fromDate.Value.ToString("yyyy-MM-dd 00:00:00.000")),
						new Criteria(LogicalOperator.None, 0, 0, criteriaColumn, OperatorEnum.LessThanOrEqual, fromDate.Value.ToString("yyyy-MM-dd 23:59:59.999"))
					};
				}
				else
				{
					criteria = new Criteria[]
					{
						new Criteria(LogicalOperator.And, 0, 0, criteriaColumn, OperatorEnum.GreaterThanOrEqual, fromDate.Value.ToString()),
						new Criteria(LogicalOperator.None, 0, 0, criteriaColumn, OperatorEnum.LessThanOrEqual, toDate.Value.ToString())
					};
				}
			}

			if (criteria != null)
			{
				SortCriteria[] sortBy = sortByFieldName == null
					? SortBy_Name
					: new SortCriteria[] { new SortCriteria(getFieldDescriptor(sortByFieldName), ListSortDirection.Ascending) };

				GroupList list = actfwk.Lookups.LookupGroupsReplace(criteria).GetGroups(sortBy);

				return list;
			}
			else
			{
				// When both dates are null, no lookup runs.
				return null;
			}

		}

		public GroupList lookupGroups_CreatedAfter(DateTime createDate)
		{
			// new DateTime?() is null, so only the >= criterion applies, which includes groups
			// created exactly at createDate.
			return this.lookupGroups_DateRange("CreateDate", createDate, new DateTime?(), "Name");
		}

		public GroupList lookupGroups_EditedAfter(DateTime editDate)
		{
			return this.lookupGroups_DateRange("EditDate", editDate, new DateTime?(), "Name");
		}

		public GroupList getContactsGroups(Contact c)
		{
			// Only groups holding the contact through GetGroupsByStaticContact are returned,
			// sorted by name.
			GroupList groups = actfwk.Groups.GetGroupsByStaticContact(c, SortBy_Name);

			return groups;
		}

		public Group new_Group(string groupName)
		{
			// Creates and saves without checking for an existing name, unlike getGroup with
			// create.
			Group group = actfwk.Groups.CreateGroup();

			group.Name = groupName;
			group.Update();

			Group record = group;

			return record;
		}

		public SortCriteria[] SortBy_Name
		{
			get
			{
				// Builds a fresh array on each get.
				SortCriteria[] sortBy = new SortCriteria[] { new SortCriteria(getFieldDescriptor("Name"), ListSortDirection.Ascending) };
				return sortBy;
			}
		}

		public SortCriteria[] SortBy_CreateDate
		{
			get
			{
				SortCriteria[] sortBy = new SortCriteria[] { new SortCriteria(getFieldDescriptor("CreateDate"), ListSortDirection.Ascending) };
				return sortBy;
			}
		}

		public SortCriteria[] SortGroups_ByField(string _FieldName)
		{
			SortCriteria[] sortBy = new SortCriteria[] { new SortCriteria(getFieldDescriptor(_FieldName), ListSortDirection.Ascending) };
			return sortBy;
		}

		public List<Group> GetAllSubGroups(Group Parent)
		{
			// Collects the groups in pre-order, depth first, with the parent ahead of its
			// descendants and siblings by name. A with children B (which holds C) and D gives A,
			// B, C, D. The recursion goes as deep as the group tree.
			List<Group> subGroups = new List<Group>();

			// Add the current parent to the list
			subGroups.Add(Parent);

			// Check if this parent has any sub-groups (children)
			if (Parent.HasSubGroups)
			{
				// Loop thru each child group of the current parent
				foreach (Group group in actfwk.Groups.GetSubGroups(Parent, SortBy_Name))
				{
					// Call this same function again, recursively
					// Pass in the current child group
					subGroups.AddRange(GetAllSubGroups(group));
				}
			}

			// Return the list of subgroups to the calling code
			return subGroups;
		}
		#endregion
	}
}
