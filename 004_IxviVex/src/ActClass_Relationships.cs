/*
 * Looks up a contact's associations and filters them by the text of their AssociationRole field.
 * Each method asks the framework's association manager for the given contact's associations,
 * passing the contact as both arguments, then scans the returned array in order. The methods match
 * roles differently: relationshipExists compares the whole role string, getRelatedContact splits
 * it on commas and trims each item, and the list methods accept equality or a comma-adjacent
 * substring. The framework reference is taken once, at construction, from the ActClass2 instance.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Act.Framework;
using Act.Framework.Associations;
using Act.Framework.MutableEntities;
using Act.Framework.Activities;
using Act.Framework.Contacts;


namespace IxviVex
{
    public class ActClass_Relationships
    {
        ActClass2 ac;
        ActFramework actfwk;
        /// <summary>
        /// Copies ActClass2's actfwk at this point, so a framework assigned to ActClass2 later is
        /// not seen here.
        /// </summary>
        public ActClass_Relationships(ActClass2 _ActClass2)
        {
            ac = _ActClass2;
            actfwk = ac.actfwk;
        }

        public bool relationshipExists(Contact _Contact, string _Role)
        {
            var manager = (AssociationManager)(actfwk.Associations.GetAssociationManager(_Contact, _Contact));
            Association[] mAssociations = manager.GetAssociations(_Contact);
            for (var i = 0; i < mAssociations.Length; i++)
            {
                Association _association = mAssociations[i];
                if (_association.Fields[StandardField.AssociationRole] != null)
                {
                    string _Relationship =
                        _association.Fields[StandardField.AssociationRole] as string;
                    // Exact, case-sensitive comparison of the whole role, so "Owner,Manager" does
                    // not match "Owner".
                    if (_Relationship == _Role) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the manager's array unfiltered, with no role check.
        /// </summary>
        public Association[] getRelatedContacts(Contact _Contact)
        {
            AssociationManager manager = null;
            Association[] mAssociations = null;
            manager = actfwk.Associations.GetAssociationManager(_Contact, _Contact);
            mAssociations = manager.GetAssociations(_Contact);
            return mAssociations;
        }

        public Contact getRelatedContact(Contact _Contact, string _Role2)
        {
            AssociationManager manager = null;
            Association[] mAssociations = null;
            manager = (AssociationManager)(actfwk.Associations.GetAssociationManager(_Contact, _Contact));
            mAssociations = manager.GetAssociations(_Contact);
            for (var i = 0; i < mAssociations.Length; i++)
            {
                Association _association = mAssociations[i];
                // An exception while reading or splitting a role skips that association, and the
                // scan goes on.
                try
                {
                    // A role matches when one of its "," separated items equals _Role2, so a
                    // role of "Co-Owner" does not satisfy "Owner". Only the first match in the
                    // returned order is used, and null comes back when none matches.
                    if (_association.Fields[StandardField.AssociationRole] != null &&
                        Array.Exists(_association.Fields[StandardField.AssociationRole].ToString().Split(','), r => r.Trim() == _Role2))
                    {
                        // The loop returns here even when EntityTwo is not a Contact and the cast
                        // gives null, so later associations are not checked.
                        Contact c = _association.EntityTwo as Contact;
                        return c;
                    }
                }
                catch
                {
                }
            }
            return null;
        }


        public List<Contact> getRelatedContacts(Contact _Contact, string _Role2)
        {
            List<Contact> _list = new List<Contact>();
            AssociationManager manager = actfwk.Associations.GetAssociationManager(_Contact, _Contact);
            Association[] mAssociations = manager.GetAssociations(_Contact);
            for (var i = 0; i < mAssociations.Length; i++)
            {
                Association _association = mAssociations[i];

                if (_association.Fields[StandardField.AssociationRole] != null)
                {
                    // With role "Owner,Manager", "Owner" matches through "Owner," and "Manager"
                    // through ",Manager". With "Owner, Manager", the space means only "Owner"
                    // matches.
                    if (_association.Fields[StandardField.AssociationRole].ToString() == _Role2 ||
                    _association.Fields[StandardField.AssociationRole].ToString().Contains("," + _Role2) ||
                    _association.Fields[StandardField.AssociationRole].ToString().Contains(_Role2 + ","))
                        _list.Add(_association.EntityTwo as Contact);
                }
            }
            return _list;
        }

        /// <summary>
        /// Uses the same three role tests as getRelatedContacts, but returns the associations
        /// themselves, so callers can read their other fields.
        /// </summary>
        public List<Association> getRelationships(Contact _Contact, string _Role2)
        {
            List<Association> _list = new List<Association>();
            AssociationManager manager = actfwk.Associations.GetAssociationManager(_Contact, _Contact);
            Association[] mAssociations = manager.GetAssociations(_Contact);
            for (var i = 0; i < mAssociations.Length; i++)
            {
                Association _association = mAssociations[i];

                if (_association.Fields[StandardField.AssociationRole] != null && (
                    _association.Fields[StandardField.AssociationRole].ToString().Contains("," + _Role2) ||
                    _association.Fields[StandardField.AssociationRole].ToString() == _Role2 ||
                    _association.Fields[StandardField.AssociationRole].ToString().Contains(_Role2 + ",")))
                    _list.Add(_association);
            }
            return _list;
        }

    }
}
