/*
 * Queries contact associations through Act.Framework. Each method asks al.actfwk.Associations for
 * an association manager, passing the same contact as both arguments. It then lists that contact's
 * associations and, in most methods, filters them by the Role field. Depending on the method, it
 * returns a flag, a single contact, a list of contacts or the matching associations. The methods
 * differ in how strictly a role must match, so choose one by its matching rule.
 */
using System;
using System.Collections.Generic;

using Act.Framework.Associations;
using Act.Framework.Contacts;
using System.Runtime.CompilerServices;

namespace IxviVex
{
    public class Relationships
    {
        private ActLibrary al { [MethodImpl(MethodImplOptions.NoInlining)] get; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool relationshipExists(Contact _Contact, string _Role)
        {
            AssociationsManager associationsManager = al.actfwk.Associations;
            Association[] myAssociations = (associationsManager.GetAssociationManager(_Contact, _Contact))
                .GetAssociations(_Contact);
            for (int i = 0; 
                i < myAssociations.Length; 
                i = i + 1)
            {
                Association assoc = myAssociations[i];

                string myEntityId = assoc.Fields[StandardField.EntityTwoId] as string;
                // The whole Role text must equal _Role, so a combined role such as "Manager;Owner"
                // does not match "Manager" here. A Role value that is not a string becomes null
                // under the as-cast.
                string myRole = assoc.Fields[StandardField.Role] as string;
                if (myRole == _Role)
                {
                    return true;
                }
            }
            // Reached when no role matched, including when the contact has no associations.
            return false;
        }
        /// <summary>
        /// Returns the array from GetAssociations unfiltered by role.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Association[] getRelatedContacts(Contact _Contact)
        {
            AssociationsManager associationsManager = al.actfwk.Associations;

            Association[] myAssociations = (associationsManager.GetAssociationManager(_Contact, _Contact))
                .GetAssociations(_Contact);
            return myAssociations;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Contact getRelatedContact(Contact _Contact, string _Role2)
        {
            AssociationManager associationManager = al.actfwk.Associations.GetAssociationManager(_Contact, _Contact);
            Association[] myAssociations = associationManager.GetAssociations(_Contact);
            for (int i = 0; i < myAssociations.Length; i = i + 1)
            {
                Association assoc = myAssociations[i];
                try
                {
                    // A role matches when one of its ';' separated items equals _Role2, so
                    // "Manager" does not match "Assistant Manager". Any exception on an entry
                    // skips it. Only the first match is returned, and null means none matched.
                    if (assoc.Fields[StandardField.Role] != null
                        && Array.Exists(assoc.Fields[StandardField.Role].ToString().Split(';'), r => r.Trim() == _Role2))
                    {
                        // EntityTwo is the related side; the as-cast yields null when it is not a
                        // Contact.
                        return assoc.EntityTwo as Contact;
                    }
                }
                catch
                {
                }
            }
            return null;
        }
        /// <summary>
        /// Collects EntityTwo from each association whose Role passes one of three substring-based
        /// tests. With _Role2 "Manager", the role "Assistant Manager;Owner" matches through
        /// "Manager;". A contact linked by several matching associations is added once per
        /// association.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<Contact> getRelatedContacts(Contact _Contact, string _Role2)
        {
            List<Contact> relatedContacts = new List<Contact>();
            Act.Framework.Associations.AssociationManager associationManager = al.actfwk.Associations.GetAssociationManager(_Contact, _Contact);
            Association[] myAssociations = associationManager.GetAssociations(_Contact);
            for (int i = 0; i < myAssociations.Length; i++)
            {
                Association myAssociation = myAssociations[i];
                if (myAssociation.Fields[Act.Framework.Associations.StandardField.Role] != null)
                {
                    // The else-if chain adds at most once per association. For example,
                    // "Owner;Manager" fails equality, then passes the ";Manager" test.
                    if (myAssociation.Fields[Act.Framework.Associations.StandardField.Role].ToString() == _Role2)
                        relatedContacts.Add(myAssociation.EntityTwo as Contact);
                    else if (myAssociation.Fields[Act.Framework.Associations.StandardField.Role].ToString().Contains(";" + _Role2))
                        relatedContacts.Add(myAssociation.EntityTwo as Contact);
                    else if (myAssociation.Fields[Act.Framework.Associations.StandardField.Role].ToString().Contains(_Role2 + ";"))
                        relatedContacts.Add(myAssociation.EntityTwo as Contact);
                }
            }
            // An empty list, never null, means nothing matched.
            return relatedContacts;
        }
        /// <summary>
        /// Applies the same three role tests as getRelatedContacts but keeps the Association
        /// objects, so callers can read their other fields.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<Association> getRelationships(Contact _Contact, string _Role2)
        {
            List<Association> relationships = new List<Association>();
            Act.Framework.Associations.AssociationManager associationManager = al.actfwk.Associations.GetAssociationManager(_Contact, _Contact);
            Association[] myAssociations = associationManager.GetAssociations(_Contact);
            for (int i = 0; i < myAssociations.Length; i++)
            {
                Association myAssociation = myAssociations[i];
                if (myAssociation.Fields[Act.Framework.Associations.StandardField.Role] != null)
                {
                    if (myAssociation.Fields[Act.Framework.Associations.StandardField.Role].ToString() == _Role2)
                        relationships.Add(myAssociation);
                    else if (myAssociation.Fields[Act.Framework.Associations.StandardField.Role].ToString().Contains(";" + _Role2))
                        relationships.Add(myAssociation);
                    else if (myAssociation.Fields[Act.Framework.Associations.StandardField.Role].ToString().Contains(_Role2 + ";"))
                        relationships.Add(myAssociation);
                }
            }
            return relationships;
        }
    }
}
