/*
 * Finds contact-to-contact relationships in the Act framework by loading every association of a
 * contact and filtering on its ContactRelationshipBack field. Each method builds an association
 * manager for the contact paired with itself, fetches its associations and walks them. The
 * framework reference comes from the ActClass2 passed to the constructor. relationshipExists
 * compares the whole field text, while the role lookups split the field into comma-separated
 * roles, so a field holding several roles can match only in the role lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Act.Framework;
using Act.Framework.Associations;
using Act.Framework.Contacts;
using Act.Framework.Companies;
using Act.Framework.MutableEntities;
using Act.UI;

namespace IxviVex
{
	public class ActClass_Relationships
	{
		ActClass2 objAct;
		ActFramework act;
		ActApplication actact;

		// called on start
		public ActClass_Relationships(ActClass2 _ActClass2)
		{
			objAct = _ActClass2;
			act = objAct.Framework;
			actact = objAct.actapp;
		}

		// does relationship exist
		public bool relationshipExists(Contact _Contact, String _Role)
		{
			// Only the back-direction field decides the result; the comparison is exact and
			// case-sensitive, so a field of "Manager, Mentor" does not match "Mentor".
			AssociationManager _AM = act.Associations.GetAssociationManager(_Contact, _Contact);
			Association[] _Associations = _AM.GetAssociations(_Contact);
			foreach (Association _Association in _Associations)
			{
				// for now assume ContactRelationshipField
				String _ContactRelationshipField = _Association.Fields[StandardField.ContactRelationship] as String;
				String _ContactRelationshipBackField = _Association.Fields[StandardField.ContactRelationshipBack] as String;
				if (_ContactRelationshipBackField == _Role)
					return true;
			}
			return false;
		}

		// return list of contacts
		public Association[] getRelatedContacts(Contact _Contact)
		{
			AssociationManager _AM = act.Associations.GetAssociationManager(_Contact, _Contact);
			Association[] _Associations = _AM.GetAssociations(_Contact);
			return _Associations;
		}

		// given a contact and a relationship, return that contact
		public Contact getRelatedContact(Contact _Contact, String _Role2)
		{
			AssociationManager _AM = act.Associations.GetAssociationManager(_Contact, _Contact);
			Association[] _Associations = _AM.GetAssociations(_Contact);
			foreach (Association _Association in _Associations)
			{
				// An exception on one association is swallowed and the scan moves on; the first
				// match wins, and null means that nothing matched.
				try
				{
					// for now assume ContactRelationshipField
					if ((_Association.Fields[StandardField.ContactRelationshipBack] != null) &&
						((_Association.Fields[StandardField.ContactRelationshipBack].ToString()).Split(',').Any(r => r.Trim() == _Role2)))
					{
						return _Association.EntityTwo as Contact;
					}
				}
				catch
				{ }
			}
			return null;
		}

		// given a contact and a relationship, return that contact
		public List<Contact> getRelatedContacts(Contact _Contact, String _Role2)
		{
			// list of contacts
			List<Contact> _Contacts = new List<Contact>();

			AssociationManager _AM = act.Associations.GetAssociationManager(_Contact, _Contact);
			Association[] _Associations = _AM.GetAssociations(_Contact);
			// Example: a field of "Manager, Mentor" splits into "Manager" and " Mentor", both
			// trimmed, so a role of "Mentor" matches; matching is case-sensitive.
			foreach (Association _Association in _Associations)
			{
				// for now assume ContactRelationshipField
				if ((_Association.Fields[StandardField.ContactRelationshipBack] != null) &&
					((_Association.Fields[StandardField.ContactRelationshipBack].ToString()).Split(',').Any(r => r.Trim() == _Role2)))
				{
					// EntityTwo is cast with as, so an association whose second entity is not a
					// Contact adds a null entry.
					_Contacts.Add(_Association.EntityTwo as Contact);
				}
			}
			return _Contacts;
		}

		// given a contact and a relationship, return the association
		public List<Association> getRelationships(Contact _Contact, String _Role2)
		{
			// list of relationships
			// this is used to find and change a relationship
			List<Association> _Associations2 = new List<Association>();

			AssociationManager _AM = act.Associations.GetAssociationManager(_Contact, _Contact);
			Association[] _Associations = _AM.GetAssociations(_Contact);
			foreach (Association _Association in _Associations)
			{
				// for now assume ContactRelationshipField
				if ((_Association.Fields[StandardField.ContactRelationshipBack] != null) &&
					((_Association.Fields[StandardField.ContactRelationshipBack].ToString()).Split(',').Any(r => r.Trim() == _Role2)))
				{
					// Returns the associations themselves rather than the contacts, so a caller
					// can change the matched relationship; the list is empty when nothing matches.
					_Associations2.Add(_Association);
				}
			}
			return _Associations2;
		}
	}
}
