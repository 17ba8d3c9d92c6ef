namespace IxviVex
{
    using Act.Framework.Contacts;
    using Act.Framework;
    using Act.Framework.Core;
    using Act.Framework.Database;
    using Act.UI.MaintenanceManager;
    using Act.UI;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;

    /// <summary>
    /// ContactFieldDescriptor_Sort
    /// </summary>
    public class ContactFieldDescriptor_Sort :  IComparer<ContactFieldDescriptor>
    {
        public int Compare(ContactFieldDescriptor x, ContactFieldDescriptor y)
        {
                // Fields are ordered by DisplayName, and null entries sort after all non-null
                // ones.
                if ((x != null) && (y != null))
                {
                    // Throws if DisplayName is null on x.
                    return (x.DisplayName.CompareTo(y.DisplayName));
                }

                if (x != null)
                {
                    return -1;
                }
                if (y != null)
                {
                    return 1;
                }
                return 0;
        }


    }

    public class ActClass_DBFields
    {
        protected ActFramework actfwk;
        protected ActApplication actapp;

        public ActClass_DBFields(ActFramework actframework, ActApplication actapplication)
        {
            this.actfwk = actframework;
            this.actapp = actapplication;
        }

        public FieldDescriptor getFieldDescriptor(string fieldname, RecordType rt)
        {
            FieldDescriptor fd = null;
            // Returns the first field whose Name matches exactly, with a case-sensitive
            // comparison, or null when none matches.
            FieldDescriptorCollection fc = actfwk.Fields.GetFields(rt);

            foreach (FieldDescriptor fdc in fc)
            {
                if (fdc.Name == fieldname)
                {
                    fd = fdc;
                    break;
                }
            }
            return fd;
        }

        public void renameContactField(FieldDescriptor field, string newName)
        {
            try
            {
                // The name is assigned before the save, so if the save throws, the descriptor
                // still holds the new name.
                field.Name = newName;
                actfwk.Fields.Save(field);
            }
            catch (Exception e)
            {
                // The message boxes appear only in interactive sessions, so a service or
                // unattended run gets no report of the failure.
                if (System.Environment.UserInteractive)
                    MessageBox.Show(e.Message, field.Name + " --> " + newName);
            }
        }

        /// <summary>
        ///  Deletes the field in the database.
        /// </summary>
        public void deleteField(FieldDescriptor field)
        {
            // A field that cannot be removed is reported and skipped rather than passed to Delete.
            if (field.IsRemovable != true)
            {
                if (System.Environment.UserInteractive)
                    MessageBox.Show("The field <" + field.Name + "> cannot be deleted.");
                return;
            }

            try
            {
                actfwk.Fields.Delete(field);
            }
            catch (Exception e)
            {
                if (System.Environment.UserInteractive)
                    MessageBox.Show(e.Message, field.Name);
            }
        }

        /// <summary>
        /// general purpose method. Creates a new field (no db change of consequence ) and does not save it.
        /// </summary>
        public FieldDescriptor newField(string name, RecordType rt, FieldDataType ft, bool isprimary, bool generatehistory, bool isreadonly)
        {
            // Only builds the descriptor in memory; nothing reaches the database until Fields.Save
            // is called.
            FieldDescriptor fd;
            fd = new FieldDescriptor(name, rt, ft);
            fd.IsPrimary = isprimary;
            fd.IsTracked = generatehistory;
            fd.IsReadOnly = isreadonly;
            return fd;
        }

        public void newContactField_Character(string lockreason, string name, bool isPrimary, bool isTracked, bool isReadonly, int maxCharacters)
        {
            bool ok = lockActDatabase(lockreason);
            if (ok)
            {
                try
                {
                    FieldDescriptor fd = newField(name, RecordType.Contact, Act.Framework.Database.FieldDataType.Character, isPrimary, isTracked, isReadonly);
                    fd.Attributes[FieldProperty.Length] = new Act.Framework.Database.LengthAttribute(maxCharacters);
                    // A failure to build or save the field is passed on to the caller after the
                    // lock is released.
                    actfwk.Fields.Save(fd);
                }
                catch
                {
                    actfwk.Database.UnlockDatabase();
                    throw;
                }
                // The unlock runs here after a successful save; a failed save releases the lock
                // in the catch before rethrowing.
                actfwk.Database.UnlockDatabase();
            }
        }

        public FieldDescriptor newContactField(string name, FieldDataType ft, bool isPrimary, bool isTracked, bool isReadonly)
        {
            bool ok = lockActDatabase("New Contact Field " + name);

            if (ok)
            {
                FieldDescriptor fd = null;

                try
                {
                    fd = newField(name, RecordType.Contact, ft, isPrimary, isTracked, isReadonly);
                    actfwk.Fields.Save(fd);
                }
                catch
                {
                    fd = null;
                }

                // null is returned when the save failed or when the lock was not obtained.
                actfwk.Database.UnlockDatabase();
                return fd;
            }
            else
                return null;
        }

        
        /// <summary>
        /// This overload saves without taking the database lock, so the caller must already hold
        /// it; null is returned when the save fails.
        /// </summary>
        public FieldDescriptor newField(RecordType type, string name, FieldDataType ft, bool isPrimary, bool isTracked, bool isReadonly)
        {
            FieldDescriptor fd;
            fd = newField(name, type, ft, isPrimary, isTracked, isReadonly);
            try
            {
                actfwk.Fields.Save(fd);
            }
            catch
            {
                fd = null;
            }

            return fd;
        }


        /// <summary>
        /// The length attribute has to be set before the save, since the save is the step that
        /// creates the column.
        /// </summary>
        public FieldDescriptor newField_Character(RecordType type, string name, int length, bool isPrimary, bool isTracked, bool isReadonly)
        {
            FieldDescriptor fd;
            fd = newField(name, type, FieldDataType.Character, isPrimary, isTracked, isReadonly);
            fd.Attributes[FieldProperty.Length] = new Act.Framework.Database.LengthAttribute(length);
            try
            {
                actfwk.Fields.Save(fd);
            }
            catch
            {
                fd = null;
            }
            return fd;
        }

        public FieldDescriptor newField_Decimal(RecordType type, string name, int left_digits, int right_digits, bool isPrimary, bool isTracked, bool isReadonly)
        {
            FieldDescriptor fd;
            fd = newField(name, type, FieldDataType.Decimal, isPrimary, isTracked, isReadonly);
            // Precision is given as digits to the left and right of the decimal point, so left 8
            // and right 2 allow values up to 99999999.99.
            fd.Attributes[FieldProperty.Precision] = new Act.Framework.Database.DecimalPrecisionAttribute(left_digits, right_digits);
            try
            {
                actfwk.Fields.Save(fd);
            }
            catch
            {
                fd = null;
            }
            return fd;
        }

        /// <summary>
        /// prompt for lock
        /// Locks the specified Act! database to prevent other users from working with it. 
        /// This action forces users to finish what they are doing, close databases, and exit the Act! application when they are finished. 
        /// The lock option remains in effect until the database is unlocked or Act! is closed. 
        ///  Prevents other users from accessing a database; use the UnlockDatabase method to release the lock.
        /// </summary>
        /// <returns>Before locking a database, the user must obtain exclusive ("single-user" from schedule manager) access to the database.</returns>
        public bool lockActDatabase(string lockreason)
        {
            bool ok;
            // Returns true only when this session now holds the custom-field lock; a caller that
            // gets false must not change fields and must not unlock.
            if (actfwk.Database.CanILockImmediately())
            {
                actfwk.Database.LockDatabase(Act.Framework.DatabaseLockReason.CustomField, lockreason);
                ok = true;
            }
            else
            {
                // Locking through the maintenance manager is the path for when another session
                // holds the database, so the lock is attempted again only if an immediate lock has
                // become possible.
                actapp.UIMaintenanceManager.LockDatabase();
                ok = actfwk.Database.CanILockImmediately();
                if (ok)
                {
                    {
                        actfwk.Database.LockDatabase(Act.Framework.DatabaseLockReason.CustomField, lockreason);
                        ok = true;
                    }
                }
                else
                    ok = false;
            }
            return ok;
        }

    }
}
