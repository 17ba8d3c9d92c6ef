/*
 * Reads field values from Act framework records, chiefly to pull an image out of a group, contact,
 * company, opportunity or product record, and looks up contact, company, group and opportunity
 * field descriptors by name. When a name lookup throws, it retries with two rewritten forms of the
 * name. It also strips angle-bracketed runs out of text. All four Find methods read the shared
 * actContext field. ResolveFieldImage turns every exception into a null result, while the Find
 * methods let an exception from their last attempt reach the caller.
 */
using IxviVex.License;
using System;
using System.Data;
using System.Runtime.CompilerServices;
using System.Text;

namespace IxviVex
{
    public partial class Merge2Word
    {
        /// <summary>
        /// Chooses the record to read from by the field's table name, then returns the value only
        /// if it is an image. Returns null when field is null, when no table-name set matches, when
        /// the record for the matched set is null, when the value is not an image, or when any step
        /// throws, including the cast below if field is not a DBFieldDescriptor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private System.Drawing.Image ResolveFieldImage(Act.Framework.MutableEntities.MutableEntityFieldDescriptor field, Act.Framework.Contacts.Contact contact1, Act.Framework.Contacts.Contact contact2, Act.Framework.Companies.Company company, Act.Framework.Groups.Group group, Act.Framework.Opportunities.Opportunity opportunity, Act.Framework.Opportunities.OpportunityProduct product)
        {
            if (field != null)
            {
                Act.Framework.MutableEntities.MutableEntity entity = null;

                try
                {
                    string tableName = ((Act.Framework.ComponentModel.DBFieldDescriptor)field).TableName;

                    // Each branch compares the table name with a set of keyed strings, and the
                    // first set that matches wins. A name found in two sets would resolve to the
                    // earlier branch's record.
                    if (tableName == StringDecoder.Strings.Get(92204) ||
                        tableName == StringDecoder.Strings.Get(92226) ||
                        tableName == StringDecoder.Strings.Get(92240))
                    {
                        entity = group;
                    }
                    else if (tableName == StringDecoder.Strings.Get(91966) ||
                        tableName == StringDecoder.Strings.Get(92096) ||
                        tableName == StringDecoder.Strings.Get(92114))
                    {
                        // Contact tables are read from contact2.
                        entity = contact2;
                    }
                    else if (tableName == StringDecoder.Strings.Get(91992) ||
                        tableName == StringDecoder.Strings.Get(92132) ||
                        tableName == StringDecoder.Strings.Get(92150))
                    {
                        entity = company;
                    }
                    else if (tableName == StringDecoder.Strings.Get(92018) ||
                        tableName == StringDecoder.Strings.Get(92044) ||
                        tableName == StringDecoder.Strings.Get(92254))
                    {
                        entity = opportunity;
                    }
                    else if (tableName == StringDecoder.Strings.Get(92070) ||
                        tableName == StringDecoder.Strings.Get(92168) ||
                        tableName == StringDecoder.Strings.Get(92186) ||
                        tableName == StringDecoder.Strings.Get(92288))
                    {
                        entity = product;
                    }
                    
                    // Entity is still null here when no set matched, so control falls through to
                    // the final null.
                    if (entity != null)
                    {
                        // GetValue reads this field from the chosen record.
                        var value = field.GetValue(entity);
                        if (null != value && value is System.Drawing.Image)
                        {
                            return (System.Drawing.Image)value;
                        }
                    }
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// The first attempt uses the name as given. If it throws, a second form is built from
        /// three chained substitutions, the middle one deleting its match, and looked up. If that
        /// throws too, a third form with different substitutions is tried. An exception from the
        /// third attempt is not caught. A lookup that returns null without throwing is kept as the
        /// result, so a null result does not trigger the retries.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Act.Framework.Contacts.ContactFieldDescriptor FindContactField(string fieldName)
        {
            Act.Framework.Contacts.ContactFieldDescriptor retValue = null;
            try
            {
                retValue = actContext.Contacts.getFieldDescriptor(fieldName);
            }
            catch
            {
                try
                {
                    retValue = actContext.Contacts.getFieldDescriptor(fieldName.Replace(StringDecoder.Strings.Get(92328), StringDecoder.Strings.Get(92336)).Replace(StringDecoder.Strings.Get(92342), "").Replace(StringDecoder.Strings.Get(92348), StringDecoder.Strings.Get(92356)));
                }
                catch
                {
                    retValue = actContext.Contacts.getFieldDescriptor(fieldName.Replace(StringDecoder.Strings.Get(92362), StringDecoder.Strings.Get(92370)).Replace(StringDecoder.Strings.Get(92376), StringDecoder.Strings.Get(92382)).Replace(StringDecoder.Strings.Get(92388), StringDecoder.Strings.Get(92396)));
                }
            }
            return retValue;
        }

        /// <summary>
        /// Uses the same three-step retry as FindContactField, against company fields and with its
        /// own substitution strings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Act.Framework.Companies.CompanyFieldDescriptor FindCompanyField(string fieldName)
        {
            Act.Framework.Companies.CompanyFieldDescriptor retValue = null;
            try
            {
                retValue = actContext.Companies.getFieldDescriptor(fieldName);
            }
            catch
            {
                try
                {
                    retValue = actContext.Companies.getFieldDescriptor(fieldName.Replace(StringDecoder.Strings.Get(92402), StringDecoder.Strings.Get(92410)).Replace(StringDecoder.Strings.Get(92416), "").Replace(StringDecoder.Strings.Get(92422), StringDecoder.Strings.Get(92430)));
                }
                catch
                {
                    retValue = actContext.Companies.getFieldDescriptor(fieldName.Replace(StringDecoder.Strings.Get(92436), StringDecoder.Strings.Get(92444)).Replace(StringDecoder.Strings.Get(92450), StringDecoder.Strings.Get(92456)).Replace(StringDecoder.Strings.Get(92462), StringDecoder.Strings.Get(92470)));
                }
            }
            return retValue;
        }

        /// <summary>
        /// Uses the same three-step retry as FindContactField, against group fields and with its
        /// own substitution strings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Act.Framework.Groups.GroupFieldDescriptor FindGroupField(string fieldName)
        {
            Act.Framework.Groups.GroupFieldDescriptor retValue = null;
            try
            {
                retValue = actContext.Groups.getFieldDescriptor(fieldName);
            }
            catch
            {
                try
                {
                    retValue = actContext.Groups.getFieldDescriptor(fieldName.Replace(StringDecoder.Strings.Get(92476), StringDecoder.Strings.Get(92484)).Replace(StringDecoder.Strings.Get(92490), "").Replace(StringDecoder.Strings.Get(92496), StringDecoder.Strings.Get(92504)));
                }
                catch
                {
                    retValue = actContext.Groups.getFieldDescriptor(fieldName.Replace(StringDecoder.Strings.Get(92510), StringDecoder.Strings.Get(92518)).Replace(StringDecoder.Strings.Get(92524), StringDecoder.Strings.Get(92530)).Replace(StringDecoder.Strings.Get(92536), StringDecoder.Strings.Get(92544)));
                }
            }
            return retValue;
        }

        /// <summary>
        /// Uses the same three-step retry against opportunity fields, passing true as the second
        /// argument on every attempt.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Act.Framework.MutableEntities.MutableEntityFieldDescriptor FindOpportunityField(string fieldName)
        {
            Act.Framework.MutableEntities.MutableEntityFieldDescriptor retValue = null;
            try
            {
                retValue = actContext.Opportunities.getFieldDescriptor(fieldName, true);
            }
            catch
            {
                try
                {
                    retValue = actContext.Opportunities.getFieldDescriptor(fieldName.Replace(StringDecoder.Strings.Get(92550), StringDecoder.Strings.Get(92558)).Replace(StringDecoder.Strings.Get(92564), "").Replace(StringDecoder.Strings.Get(92570), StringDecoder.Strings.Get(92578))
                , true);
                }
                catch
                {
                    retValue = actContext.Opportunities.getFieldDescriptor(fieldName.Replace(StringDecoder.Strings.Get(92584), StringDecoder.Strings.Get(92592)).Replace(StringDecoder.Strings.Get(92598), StringDecoder.Strings.Get(92604)).Replace(StringDecoder.Strings.Get(92610), StringDecoder.Strings.Get(92618)), true);
                }
            }
            return retValue;
        }

        /// <summary>
        /// Keeps only the characters outside angle brackets and drops the brackets themselves. For
        /// example, "a&lt;b&gt;c" gives "ac". Brackets do not nest: "&lt;x&lt;y&gt;z&gt;w" gives
        /// "zw", because the first '&gt;' ends the skipped run. A '&lt;' with no later '&gt;' drops
        /// the rest of the string, and a stray '&gt;' is removed. A null value throws when foreach
        /// enumerates it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string RemoveAngleBracketed(string value)
        {
            StringBuilder sb = new StringBuilder();
            // This flag is true while the scan is inside a bracketed run.
            bool isHtml = false;
            foreach (char c in value)
            {
                if (c == '<')
                {
                    isHtml = true;
                }
                else if (c == '>')
                {
                    isHtml = false;
                }
                else if (!isHtml)
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
    }
}
