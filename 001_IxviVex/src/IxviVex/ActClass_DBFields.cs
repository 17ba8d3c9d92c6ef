using System;
using Act.UI;
using Act.Framework;
using Database = Act.Framework.Database; // a using of Act.Framework does not bring its Database namespace in
using Newtonsoft.Json;

namespace IxviVex
{
    /// <summary>
    /// This class has functions used to manipulate Fields (aka Tables)
    /// </summary>
    public class ActClass_DBFields
    {
        /// <summary>
        /// Both references are set once in the constructor, and every method here depends on them
        /// being non-null.
        /// </summary>
        protected ActFramework framework;
        protected ActApplication actapp;

        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="actframework">ActFramework interface</param>
        /// <param name="actapplication">ActApplication interface</param>
        public ActClass_DBFields(Act.Framework.ActFramework actframework, Act.UI.ActApplication actapplication)
        {
            framework = actframework;
            actapp = actapplication;
        }

        #region common database function wrappers
        /// <summary>
        /// Gets a field descriptor
        /// </summary>
        /// <param name="fieldname">Name of field</param>
        /// <param name="rt">Type of field, Contact, Company, Opportunity</param>
        /// <returns>FieldDescriptor object</returns>
        public Database.FieldDescriptor getFieldDescriptor(string fieldname, RecordType rt)
        {
            // Only fields of the given record type are searched, so the same name under another
            // type is not found.
            Database.FieldDescriptorCollection c = framework.Fields.GetFields(rt);

            foreach (Database.FieldDescriptor d in c)
            {
                // The name match is exact and ordinal, so it is case-sensitive. The first match
                // wins, and null is returned when no field of this record type has the name.
                if (d.Name == fieldname)
                {
                    return d;
                }
            }
            return null;
        }

        /// <summary>
        /// Renames an existing field describer
        /// </summary>
        /// <param name="field">FieldDescriptor object to be renamed</param>
        /// <param name="newName">String with new name</param>
        public void renameContactField(Database.FieldDescriptor field, string newName)
        {
            try
            {
                // The name is assigned before Save. If Save throws, the descriptor keeps the new
                // name in memory, and the message title below then shows the new name twice.
                field.Name = newName;
                framework.Fields.Save(field);
            }
            catch (Exception ex)
            {
                // Errors are only shown in an interactive session. Otherwise a failed rename
                // passes silently, with no exception reaching the caller.
                if (Environment.UserInteractive)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message, field.Name + " - New name:" + newName);
                }
            }
        }

        /// <summary>
        /// Deletes an existing field describer
        /// </summary>
        /// <param name="field">FieldDescriptor object to be deleted</param>
        public void deleteField(Database.FieldDescriptor field)
        {
            // Fields that are not removable are never deleted. The user is told to hide them
            // instead.
            if (field.IsRemovable)
            {
                try
                {
                    framework.Fields.Delete(field);
                }
                catch (Exception ex)
                {
                    // Delete errors are swallowed. Outside an interactive session the caller
                    // cannot tell that the field survived.
                    if (Environment.UserInteractive)
                    {
                        System.Windows.Forms.MessageBox.Show(ex.Message, field.Name);
                    }
                }
            }
            else
            {
                if (Environment.UserInteractive)
                {
                    System.Windows.Forms.MessageBox.Show("Unable to delete field:" + field.Name + " -- because this is a standard field that you can hide.");
                }
            }
        }

        /// <summary>
        /// Creates a field descriptor for a new field
        /// </summary>
        /// <param name="name">New name for field</param>
        /// <param name="rt">Type of field, Contact, Company, Opportunity</param>
        /// <param name="ft">Type of data, Text, number, date, etc</param>
        /// <param name="isprimary">Is this a primary field</param>
        /// <param name="generatehistory">Should changes to this field be tracked in the history table</param>
        /// <param name="isreadonly">Is this a read only field</param>
        /// <returns>FieldDescriptor object</returns>
        public Database.FieldDescriptor newField(string name, RecordType rt, Database.FieldDataType ft, bool isprimary, bool generatehistory, bool isreadonly)
        {
            // This only builds the descriptor in memory. Nothing reaches the database until
            // Fields.Save is called.
            Database.FieldDescriptor df = new Database.FieldDescriptor(name, rt, ft);
            df.IsPrimary = isprimary;
            df.IsTracked = generatehistory;
            df.IsReadOnly = isreadonly;

            return df;
        }

        /// <summary>
        /// A "wrapper" function for creating a text field
        /// </summary>
        /// <param name="lockreason">The reason shown while the database is locked</param>
        /// <param name="name">New field name</param>
        /// <param name="isPrimary">Is this a primary field</param>
        /// <param name="isTracked">Should it be tracked</param>
        /// <param name="isReadonly">Is this a read only field</param>
        /// <param name="maxCharacters">Maximum length of field</param>
        public void newContactField_Character(string lockreason, string name, bool isPrimary, bool isTracked, bool isReadonly, int maxCharacters)
        {
            if (lockActDatabase(lockreason))
            {
                try
                {
                    Database.FieldDescriptor df = newField(name, RecordType.Contact, Database.FieldDataType.Character, isPrimary, isTracked, isReadonly);
                    // Character fields need a length attribute. For example, 50 caps stored values at
                    // 50 characters.
                    df.Attributes[Database.FieldProperty.Length] = new Database.LengthAttribute(maxCharacters);
                    framework.Fields.Save(df);
                }
                finally
                {
                    // The unlock runs whether or not newField, the attribute assignment or Save
                    // threw; an error is passed on to the caller after the lock is released.
                    framework.Database.UnlockDatabase();
                }
            }
        }

        /// <summary>
        /// A "wrapper" function for creating a contact field
        /// </summary>
        /// <param name="name">New field name</param>
        /// <param name="ft">Type of data</param>
        /// <param name="isPrimary">Is this a primary field</param>
        /// <param name="isTracked">Should it be tracked</param>
        /// <param name="isReadonly">Is this a read only field</param>
        public Database.FieldDescriptor newContactField(string name, Database.FieldDataType ft, bool isPrimary, bool isTracked, bool isReadonly)
        {
            if (lockActDatabase("Creating contact field:" + name))
            {
                Database.FieldDescriptor df = null;
                try
                {
                    df = newField(name, RecordType.Contact, ft, isPrimary, isTracked, isReadonly);
                    framework.Fields.Save(df);
                }
                catch { df = null; }

                framework.Database.UnlockDatabase();

                // Null is returned when the lock could not be obtained or when Save failed.
                return df;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Create a new field
        /// </summary>
        /// <param name="type">Type of field</param>
        /// <param name="name">Name of field</param>
        /// <param name="ft">Data type of field</param>
        /// <param name="isPrimary">True if primary</param>
        /// <param name="isTracked">True if tracked</param>
        /// <param name="isReadonly">True if read only</param>
        public Database.FieldDescriptor newField(RecordType type, string name, Database.FieldDataType ft, bool isPrimary, bool isTracked, bool isReadonly)
        {
            // Unlike the contact wrappers, this overload and the two typed ones below save without
            // locking the database. Save errors are swallowed and null is returned instead.
            Database.FieldDescriptor ret = newField(name, type, ft, isPrimary, isTracked, isReadonly);
            try
            {
                framework.Fields.Save(ret);
            }
            catch { ret = null; }

            return ret;
        }

        /// <summary>
        /// A "wrapper" function for creating a text field
        /// </summary>
        /// <param name="name">New field name</param>
        /// <param name="isPrimary">Is this a primary field</param>
        /// <param name="isTracked">Should it be tracked</param>
        /// <param name="isReadonly">Is this a read only field</param>
        /// <param name="length">Maximum length of field</param>
        public Database.FieldDescriptor newField_Character(RecordType type, string name, int length, bool isPrimary, bool isTracked, bool isReadonly)
        {
            Database.FieldDescriptor df = newField(name, type, Database.FieldDataType.Character, isPrimary, isTracked, isReadonly);
            df.Attributes[Database.FieldProperty.Length] = new Database.LengthAttribute(length);
            try
            {
                framework.Fields.Save(df);
            }
            catch { df = null; }

            return df;
        }

        /// <summary>
        /// A "wrapper" function for creating a decimal field
        /// </summary>
        /// <param name="name">New field name</param>
        /// <param name="isPrimary">Is this a primary field</param>
        /// <param name="isTracked">Should it be tracked</param>
        /// <param name="isReadonly">Is this a read only field</param>
        /// <param name="left_digits">Digits before the decimal point</param>
        /// <param name="right_digits">Digits after the decimal point</param>
        public Database.FieldDescriptor newField_Decimal(RecordType type, string name, int left_digits, int right_digits, bool isPrimary, bool isTracked, bool isReadonly)
        {
            Database.FieldDescriptor df = newField(name, type, Database.FieldDataType.Decimal, isPrimary, isTracked, isReadonly);
            // Precision is split into digits before and after the point. For example, (8, 2)
            // allows values up to 99999999.99.
            df.Attributes[Database.FieldProperty.Precision] = new Database.DecimalPrecisionAttribute(left_digits, right_digits);
            try
            {
                framework.Fields.Save(df);
            }
            catch { df = null; }

            return df;
        }

        /// <summary>
        /// Locks the database ensuring no one else is adding/editing/deleting data
        /// </summary>
        /// <param name="lockreason">The reason for locking show when an attempt is made while it is locked</param>
        /// <returns>True if the lock was successful (only fails when the database is already locked)</returns>
        public bool lockActDatabase(string lockreason)
        {
            // Tries an exclusive lock straight away. Only when that is refused does it call the
            // application's maintenance manager and check exactly once more. There is no wait or
            // retry beyond that second check.
            if (framework.Database.CanILockImmediately())
            {
                // The lock reason is the text other users are shown while the database stays
                // locked.
                framework.Database.LockDatabase(DatabaseLockReason.Exclusive, lockreason);
                return true;
            }
            else
            {
                // Lets the application's maintenance manager act before the second check. If the
                // database still cannot be locked, the caller gets false and nothing is created.
                actapp.UIMaintenanceManager.LockDatabase();

                if (framework.Database.CanILockImmediately())
                {
                    framework.Database.LockDatabase(DatabaseLockReason.Exclusive, lockreason);
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        #endregion
    }    
}
