/*******************************************************************************
   Helper class 
*******************************************************************************/

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Web.UI;
using Act.Framework.Contacts;
using Act.Framework.Associations;
using Microsoft.VisualBasic;


namespace IxviVex
{
	/// <summary>
	/// Looks up an Act contact's relationships, which the Act framework calls associations, by the
	/// role text stored in each association's RoleEntity1 field. It can answer whether a role
	/// exists, return the first related contact for a role, return all related contacts or
	/// associations for a role, or return every association unfiltered. Each method asks the
	/// framework's association manager for the contact's associations and scans them. The role
	/// tests differ from method to method: exact equality, "&amp;"/"," split items that are
	/// trimmed, or substring checks. Callers may therefore get different answers for the same role
	/// text.
	/// </summary>
	public class ActClass_Relationships
	{

      /*-----------------------------------------------------------------------------
        Declare Globals
      -----------------------------------------------------------------------------*/

      ActClass2 gActClass2;

      //general
      Act.Framework.ActFramework actfwk;
      Act.UI.ActApplication actapp;


      //constructor
      public ActClass_Relationships(ActClass2 _ActClass2)
		{
         gActClass2 = _ActClass2;
       
         // Copied once here, so every lookup below uses the framework that ActClass2 held at
         // construction; if it is null then, each method throws when it calls actfwk.
         actfwk = gActClass2.actfwk;
         actapp = gActClass2.actapp;
		}

     #region relationshipFieldsCheck
     public bool relationshipExists(Act.Framework.Contacts.Contact _Contact,string _Role)
     {
         // The manager is requested with the same contact as both entities, and
         // GetAssociations(_Contact) then yields that contact's relationships; the methods below
         // repeat this pattern.
         Act.Framework.Associations.AssociationManager localAssocManager = actfwk.Associations.GetAssociationManager(_Contact, _Contact);
         Act.Framework.Associations.Association[] associations = localAssocManager.GetAssociations(_Contact);
             
         for(int i=0;i<associations.Length;i++)
         {
           Act.Framework.Associations.Association association = associations[i];

           // Read with as string, so a non-string value becomes null; the test is exact,
           // case-sensitive equality, so "Owner" matches neither "owner" nor "Owner,Friend".
           string role = association.Fields[Act.Framework.Associations.StandardField.RoleEntity1] as string;

           // Search for given role
           if (role == _Role)
           {
               // Stops at the first matching association.
               return true;
           }
         }


         // Also reached when the contact has no associations at all.
         return false;
     }


      #endregion relationshipFieldsCheck


     #region getRelationship_gettingRelatedContacts


         //gets all related Relationships
      public Act.Framework.Associations.Association[] getRelatedContacts(Act.Framework.Contacts.Contact _Contact)
     {
         // Returned as is, with every role included and no filtering.
         Act.Framework.Associations.Association[] associations = actfwk.Associations.GetAssociationManager(_Contact, _Contact).GetAssociations(_Contact);

         return associations;
     }


         //Gets Single Value for a role
         public Act.Framework.Contacts.Contact getRelatedContact(Act.Framework.Contacts.Contact _Contact, string _Role2)
          {
               Act.Framework.Associations.Association[] allAssociations = new Act.Framework.Associations.Association[] { };

               allAssociations =   actfwk.Associations.GetAssociationManager(_Contact, _Contact).GetAssociations(_Contact);

             Act.Framework.Associations.Association association = null;

             for (int i = 0; i <allAssociations.Length; i++)
             {
                  // Any exception while reading one association is swallowed, and the loop moves
                  // on to the next one.
                  try
                  {
                 
                association = allAssociations[i];
             if (association.Fields[Act.Framework.Associations.StandardField.RoleEntity1] != null)
                 {
                     // A role matches when one of its "&" or "," separated items equals _Role2,
                     // so _Role2 "Own" does not match a role of "Owner".
                     bool isone = Array.Exists(association.Fields[Act.Framework.Associations.StandardField.RoleEntity1].ToString().Split('&', ','), r => r.Trim() == _Role2);
                     if (isone == true)
                     {
                        // First match wins; the second entity is cast with as, so a non-contact
                        // entity yields null here even though the role matched.
                        return (association.EntityTwo as Act.Framework.Contacts.Contact);
                     }
                   
                 }

                  }

                 catch
                 {
                 }
             }
             // Null when no association matches or when the contact has none.
             return null;
         }





         /// <summary>
         /// Unlike the one-argument overload, this returns contacts rather than associations and
         /// keeps only those whose role passes the test below.
         /// </summary>
         public List<Act.Framework.Contacts.Contact> getRelatedContacts(Act.Framework.Contacts.Contact _Contact, string _Role2)
         {

             var RelationshipManager = new List<Act.Framework.Contacts.Contact>();

             Act.Framework.Associations.AssociationManager myAssocManager;
             myAssocManager = actfwk.Associations.GetAssociationManager(_Contact, _Contact);

             Act.Framework.Associations.Association[] allAssociations = myAssocManager.GetAssociations(_Contact);

             foreach (Act.Framework.Associations.Association x in allAssociations)
             {
                 if (x.Fields[Act.Framework.Associations.StandardField.RoleEntity1] != null)
                 {
                     // Matches when the whole role equals _Role2, or contains "&"+_Role2 or
                     // _Role2+","; e.g. "Owner" matches "Owner", "Friend&Owner" and "Owner,Friend"
                     // but not "Friend, Owner", since items are not trimmed as in
                     // getRelatedContact.
                     if (((x.Fields[Act.Framework.Associations.StandardField.RoleEntity1]).ToString() == _Role2) || ((x.Fields[Act.Framework.Associations.StandardField.RoleEntity1]).ToString().Contains("&" + _Role2) || (x.Fields[Act.Framework.Associations.StandardField.RoleEntity1]).ToString().Contains(_Role2 + ",")))
                     {

                         // Every match is added, so the list can hold several contacts, or null
                         // where EntityTwo is not a Contact; it stays empty when nothing matches.
                         RelationshipManager.Add(x.EntityTwo as Act.Framework.Contacts.Contact);
                    }                     
                 }
                
             }

             return RelationshipManager;
          }




         public List<Association> getRelationships(Act.Framework.Contacts.Contact _Contact, string _Role2)
         {

             var RelationshipManager = new List<Association>();

             Act.Framework.Associations.AssociationManager myAssocManager;
             myAssocManager = actfwk.Associations.GetAssociationManager(_Contact, _Contact);

             Act.Framework.Associations.Association[] allAssociations = myAssocManager.GetAssociations(_Contact);

             foreach (Act.Framework.Associations.Association x in allAssociations)
             {
                 if (x.Fields[Act.Framework.Associations.StandardField.RoleEntity1] != null)
                 {
                     if (((x.Fields[Act.Framework.Associations.StandardField.RoleEntity1]).ToString() == _Role2) || ((x.Fields[Act.Framework.Associations.StandardField.RoleEntity1]).ToString().Contains("&" + _Role2) || (x.Fields[Act.Framework.Associations.StandardField.RoleEntity1]).ToString().Contains(_Role2 + ",")))
                     {
                            
                         // Same role test as getRelatedContacts, but the Association itself is
                         // kept, so callers can still reach its fields and both entities.
                         RelationshipManager.Add(x as Association);
                     }
                 }

             }

             return RelationshipManager;
         }

         #endregion gettingRelatedContacts
	}
}
