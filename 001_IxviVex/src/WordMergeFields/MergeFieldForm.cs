/*
 * A Windows Forms dialog that lets the user choose an entity and one of its fields from the Act
 * framework and put a matching DOCVARIABLE field, or a placeholder picture, into the open Word
 * document, plus buttons that build preset tables filled with such fields. The constructor loads
 * field descriptors, keeps sorted copies per entity and fills the entity combo box. Picking an
 * entity rebinds the field combo box to one of those lists, and picking a field shows or hides the
 * user-control checkbox. Field insertion works on the current Word selection, so each table
 * builder selects a collapsed cell range right before calling InsertMergeField. The Word wrapper
 * held in page is closed when the form closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Act.Framework;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.ComponentModel;
using Act.Framework.CustomEntities;
using Act.Framework.MutableEntities;
using Act.Framework.Groups;
using Microsoft.Office.Interop.Word;
using IxviVex;
using App.Sorting.Companies;
using App.Sorting.Contacts;
using App.Sorting.DbFields;
using Range = Microsoft.Office.Interop.Word.Range;
using Table = Microsoft.Office.Interop.Word.Table;

namespace WordMergeFields
{
    /// <summary>
    /// Summary description for FrmSelectMergeField.
    /// </summary>
    internal class MergeFieldForm : Form
    {
        #region Word and Act references
        /// <summary>
        /// Word wrapper that supplies the application, whose Selection sets insert points, and the
        /// document, whose Variables, Fields, Tables and InlineShapes are changed. Only the second
        /// constructor sets it, so it stays null after the first one, and OnFormClosing closes and
        /// clears it.
        /// </summary>
        private IxviVex.WordClass page;
        /// <summary>
        /// Act wrapper passed to both constructors; besides Framework it provides the opportunity
        /// and product field lookups and getPluginsFileName, which resolves the picture file paths.
        /// </summary>
        private IxviVex.ActClass2 cls;
        /// <summary>
        /// Taken from cls.Framework in the constructor and used only there, to load the five
        /// descriptor arrays; later code reaches the framework through cls.Framework instead.
        /// </summary>
        private ActFramework actfwk;
        /// <summary>
        /// Copied from picturesTrusted at the end of the constructor. Insrt_Click and cmd03_Click
        /// insert a picture only when it is true, and otherwise show a message naming the reason.
        /// </summary>
        private bool picdir_is_trusted;
        #endregion

        #region Private Variables
        /// <summary>
        /// Runs Insrt_Click, which inserts whatever the two combo boxes currently name.
        /// </summary>
        private Button Insrt;
        /// <summary>
        /// Drop-down list of entity names, filled once in the constructor and then sorted; its text
        /// picks the field list to bind and the naming branch used in Insrt_Click.
        /// </summary>
        private ComboBox EntityCmbBx;
        /// <summary>
        /// Bound through DataSource to a sorted descriptor list, to mergedFields or to a custom
        /// entity's fields; Insrt_Click casts its SelectedItem to a descriptor for most entities.
        /// </summary>
        private ComboBox FieldCmbBx;
        private Label label1;
        private Label label2;
        /// <summary>
        /// Runs cmdTestButton_Click; visible by default, unlike the two buttons switched by custom
        /// flags.
        /// </summary>
        private System.Windows.Forms.Button cmdTestButton;
        private System.Windows.Forms.GroupBox grpbx;
        /// <summary>
        /// Hidden in the designer and shown by FieldCmbBx_SelectedIndexChanged only for the two
        /// editable field types; when visible and ticked, Insrt_Click builds an alternate variable.
        /// </summary>
        private System.Windows.Forms.CheckBox chkUserControl;
        /// <summary>
        /// Starts hidden and is shown only when CustomFunctionatlity.LandaVia_Enabled is true.
        /// </summary>
        private System.Windows.Forms.Button cmdOpPay;
        /// <summary>
        /// Starts hidden and is shown only when CustomFunctionatlity.FenlaVia_Enabled is true.
        /// </summary>
        private System.Windows.Forms.Button cmdWasteInit;
        private System.Windows.Forms.Button cmd03;
        private System.Windows.Forms.Button cmd07;

        /// <summary>
        /// Raw descriptor arrays, fetched in the constructor whether or not their entity is shown;
        /// the lists below are sorted copies, so sorting never reorders these arrays.
        /// </summary>
        private CompanyFieldDescriptor[] compList;
        private ContactFieldDescriptor[] contactList;
        private GroupFieldDescriptor[] groupList;
        /// <summary>
        /// Opportunity fields from the Opportunities manager; sorted into oppCols_asc only when
        /// opportunities are shown.
        /// </summary>
        private DBFieldDescriptor[] oppCols;
        /// <summary>
        /// Fields from the OpportunityProductManager; their sorted copy backs all three
        /// product-related entity names.
        /// </summary>
        private DBFieldDescriptor[] oppProdCols;

        /// <summary>
        /// Sorted copies built only when the matching show flag is true. Otherwise they stay null,
        /// and binding null to FieldCmbBx just leaves it empty.
        /// </summary>
        private List<ContactFieldDescriptor> contactList_asc;
        private List<CompanyFieldDescriptor> compCols_asc;
        private List<GroupFieldDescriptor> groupCols_asc;
        private List<DBFieldDescriptor> oppCols_asc;
        /// <summary>
        /// Shared by the three product-related entity names in EntityCmbBx_SelectedIndexChanged.
        /// </summary>
        private List<DBFieldDescriptor> oppprodCols_asc;

        /// <summary>
        /// Names offered for the merged-fields entity. It starts with twenty entries and gains the
        /// custom entries, plus four more for one database, in the constructor. The list itself,
        /// not a copy, becomes FieldCmbBx's data source.
        /// </summary>
        private List<string> mergedFields = new List<string>
        {
            StringResources.Strings.FJXR3KWvpK(47902),
            StringResources.Strings.FJXR3KWvpK(47912),
            StringResources.Strings.FJXR3KWvpK(47932),
            StringResources.Strings.FJXR3KWvpK(47946),
            StringResources.Strings.FJXR3KWvpK(47970),
            StringResources.Strings.FJXR3KWvpK(47994),
            StringResources.Strings.FJXR3KWvpK(48020),
            StringResources.Strings.FJXR3KWvpK(48048),
            StringResources.Strings.FJXR3KWvpK(48086),
            StringResources.Strings.FJXR3KWvpK(48124),
            StringResources.Strings.FJXR3KWvpK(48152),
            StringResources.Strings.FJXR3KWvpK(48176),
            StringResources.Strings.FJXR3KWvpK(48216),
            StringResources.Strings.FJXR3KWvpK(48258),
            StringResources.Strings.FJXR3KWvpK(48310),
            StringResources.Strings.FJXR3KWvpK(48352),
            StringResources.Strings.FJXR3KWvpK(48380),
            StringResources.Strings.FJXR3KWvpK(48410),
            StringResources.Strings.FJXR3KWvpK(48440),
            StringResources.Strings.FJXR3KWvpK(48474)
        };

        //field types that are merged as an image
        private const Act.Framework.Database.FieldDataType ImageMergeFieldType = (Act.Framework.Database.FieldDataType)14;
        //field types whose merged value can be made editable
        private const Act.Framework.Database.FieldDataType EditableValueFieldType1 = (Act.Framework.Database.FieldDataType)10;
        /// <summary>
        /// FieldCmbBx_SelectedIndexChanged reveals chkUserControl only for these two types, while
        /// ImageMergeFieldType alone switches Insrt_Click to picture insertion.
        /// </summary>
        private const Act.Framework.Database.FieldDataType EditableValueFieldType2 = (Act.Framework.Database.FieldDataType)12;
        #endregion

        #region Constructor
        /// <summary>
        /// Builds the form without a Word document: it loads descriptors, fills EntityCmbBx
        /// according to the five show flags and sorts the field lists for each shown entity. page
        /// is left null here.
        /// </summary>
        public MergeFieldForm(ActClass2 actClass, bool showContacts, bool showCompanies, bool showGroups, bool showOpportunities, bool showCustomEntities, bool picturesTrusted)
        {
            picdir_is_trusted = false;

            cls = actClass;
            // actfwk must be set before the descriptor loads below, which read it.
            actfwk = cls.Framework;

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // These Visible writes need the controls created by InitializeComponent just above;
            // both buttons start hidden and appear only when their custom flag is set.
            cmdWasteInit.Visible = IxviVex.CustomFunctionatlity.FenlaVia_Enabled;
            cmdOpPay.Visible = IxviVex.CustomFunctionatlity.LandaVia_Enabled;

            // Custom names are appended and the whole list is sorted here. The payroll names added
            // next come after this sort, so they sit at the end until
            // EntityCmbBx_SelectedIndexChanged sorts the list again.
            mergedFields.AddRange(IxviVex.CustomFunctionatlity.AddCustomMergeFields());
            mergedFields.Sort();

            //payrolls fields
            if (cls.Framework.CurrentDatabase.Equals(StringResources.Strings.FJXR3KWvpK(48512), StringComparison.OrdinalIgnoreCase))
            {
                // Added only when the current database name equals one fixed string, ignoring
                // case; four names are appended unsorted.
                mergedFields.AddRange(new string[] {
                    StringResources.Strings.FJXR3KWvpK(48530),
                    StringResources.Strings.FJXR3KWvpK(48560),
                    StringResources.Strings.FJXR3KWvpK(48602),
                    StringResources.Strings.FJXR3KWvpK(48646),
                });
            }

            picdir_is_trusted = picturesTrusted;
            //fields
            compList = actfwk.Companies.GetCompanyFieldDescriptors();
            // All five descriptor sets are fetched whatever the show flags say; none of these
            // calls is wrapped, so a failure in any of them throws out of the constructor.
            contactList = actfwk.Contacts.GetContactFieldDescriptors();
            groupList = actfwk.Groups.GetGroupFieldDescriptors();
            oppCols = actfwk.Opportunities.GetFieldDescriptors();
            oppProdCols = actfwk.Products.OpportunityProductManager.GetFieldDescriptors();

            //populate dropdown
            if (showContacts)
            {
                // Contacts contribute two entity names, and one sorted contact list is built for
                // them.
                EntityCmbBx.Items.Add(StringResources.Strings.FJXR3KWvpK(48694));
                EntityCmbBx.Items.Add(StringResources.Strings.FJXR3KWvpK(48712));

                // A copy is sorted so the raw contactList keeps the framework's order.
                this.contactList_asc = new List<ContactFieldDescriptor>(contactList);
                contactList_asc.Sort(new ContactFieldComparer());
            }
            if (showCompanies)
            {
                EntityCmbBx.Items.Add(StringResources.Strings.FJXR3KWvpK(48734));

                compCols_asc = new List<CompanyFieldDescriptor>(compList);
                // The company copy is sorted with CompanyFieldComparer, the same pattern as
                // contacts.
                compCols_asc.Sort(new CompanyFieldComparer());
            }
            if (showGroups)
            {
                EntityCmbBx.Items.Add(StringResources.Strings.FJXR3KWvpK(48752));

                groupCols_asc = new List<GroupFieldDescriptor>(groupList);
                // The group comparer is named in full because only its namespace is not imported.
                groupCols_asc.Sort(new App.Sorting.Groups.GroupFieldComparer());
            }
            if (showOpportunities)
            {

                // Opportunities add three entity names, and a fourth only when the product field
                // lookup below succeeds.
                EntityCmbBx.Items.Add(StringResources.Strings.FJXR3KWvpK(48766));

                oppCols_asc = new List<DBFieldDescriptor>(oppCols);
                oppCols_asc.Sort(new DbFieldComparer());
                
                EntityCmbBx.Items.Add(StringResources.Strings.FJXR3KWvpK(48792));
                EntityCmbBx.Items.Add(StringResources.Strings.FJXR3KWvpK(48810));

                try
                {
                    // The returned descriptor is not used; the call works as a probe. If it
                    // throws, the catch skips the extra name and construction goes on.
                    CustomEntityFieldDescriptor OppColsProd = cls.Opportunities.getProductFieldDescriptor(StringResources.Strings.FJXR3KWvpK(48846));

                    EntityCmbBx.Items.Add(StringResources.Strings.FJXR3KWvpK(48878));
                }
                catch { }
                
                // Product fields are sorted with the same DbFieldComparer as opportunity fields.
                oppprodCols_asc = new List<DBFieldDescriptor>(oppProdCols);
                oppprodCols_asc.Sort(new DbFieldComparer());
            }
            if (showCustomEntities)
            {
                // Each custom sub-entity adds its DisplayName; EntityCmbBx_SelectedIndexChanged
                // treats any name it does not match as a custom entity and looks it up by that
                // name.
                CustomEntityDescriptor[] custom_entities = cls.Framework.CustomEntities.GetCustomSubEntities();

                // A null or empty array adds no names.
                if (custom_entities != null && custom_entities.Length > 0)
                {
                    foreach (CustomEntityDescriptor custom_entity in custom_entities)
                        EntityCmbBx.Items.Add(custom_entity.DisplayName);
                }
            }
            // The merged-fields entry is added last; its list is bound in
            // EntityCmbBx_SelectedIndexChanged.
            if (mergedFields != null && mergedFields.Count > 0)
            {
                EntityCmbBx.Items.Add(StringResources.Strings.FJXR3KWvpK(48910));
            }

            // Sorted is set after every addition, so the shown order is alphabetical whatever
            // order the flags added names in. Nothing is selected at first, so FieldCmbBx stays
            // empty until the user picks an entity.
            EntityCmbBx.Sorted = true;
        }
        #endregion
        
		/// <summary>
		/// Chains to the first constructor for all setup, then stores the Word wrapper that
		/// insertion, the table builders and OnFormClosing work through.
		/// </summary>
		public MergeFieldForm(ActClass2 actClass, WordClass wordPage, bool showContacts, bool showCompanies, bool showGroups, bool showOpportunities, bool showCustomEntities, bool picturesTrusted)
            : this(actClass, showContacts, showCompanies, showGroups, showOpportunities, showCustomEntities, picturesTrusted)
        {
            page = wordPage;
        }

        #region Methods

        /// <summary> 
        /// Instert the Merge Field
        /// </summary>
        /// <param name="sender">Object that holds the event. In this case the insert button for inserting a merge field</param>
        /// <param name="e">Arguments passed through for this event</param>
		private void Insrt_Click(object sender, System.EventArgs e)
        {
            // Builds a variable name and value from the chosen entity and field, then adds either
            // a placeholder picture or a document variable plus DOCVARIABLE field at the Word
            // selection. Any exception, such as a failed cast of SelectedItem or a null page, ends
            // in the error box at the bottom.
            try
            {
                // Set either by the descriptor's field type or by the TorraRio name rule further
                // down; it picks picture insertion instead of a field.
                bool useImageMerge = false;

                // vValue becomes the Word variable name and the field code text, and vName is
                // stored as that variable's value. Both are object because the interop calls take
                // them by ref.
                Object vName;
                Object vValue;
                // A copy that may be renamed below, while EntityCmbBx.Text is still compared
                // unchanged.
                string selectedEntity = EntityCmbBx.Text;

                // This branch reads only the two combo box texts and casts nothing. Spaces become
                // underscores in vValue only, so entity "A B" and field "C D" give prefix + "A_B"
                // + separator + "C_D", while vName keeps the spaces.
                if (EntityCmbBx.Text == StringResources.Strings.FJXR3KWvpK(48940))
                {
                    vName = StringResources.Strings.FJXR3KWvpK(48970) + EntityCmbBx.Text + StringResources.Strings.FJXR3KWvpK(48976) + FieldCmbBx.Text + StringResources.Strings.FJXR3KWvpK(48982);  //variable must coinside with other references of this sort
                    vValue = StringResources.Strings.FJXR3KWvpK(48988) + EntityCmbBx.Text.Replace(' ', '_') + StringResources.Strings.FJXR3KWvpK(49018) + FieldCmbBx.Text.Replace(' ', '_');  
                }
                else
                {
                    // One entity name is swapped for another fixed name before it goes into the
                    // names below.
                    if (selectedEntity == StringResources.Strings.FJXR3KWvpK(49024)) { selectedEntity = StringResources.Strings.FJXR3KWvpK(49046); }

                   //Variables for extra stuff we want 
                    string DisplayFieldName = string.Empty;
                    string DisplayTableName = string.Empty;
                    string DisplayColumnName = string.Empty;

                    // For one entity the selected item is read as DBFieldDescriptor, and for every
                    // other entity as MutableEntityFieldDescriptor. A null or mismatched item
                    // throws in these lines and lands in the outer catch.
                    if (EntityCmbBx.Text == StringResources.Strings.FJXR3KWvpK(49054))
                    {
                        DBFieldDescriptor fieldDescriptor = (DBFieldDescriptor)FieldCmbBx.SelectedItem;

                        //Set the variables for extra stuff we want
                        DisplayFieldName = fieldDescriptor.DisplayName;
                        // Table and column go into vValue, so the variable is keyed by storage
                        // location; the display name goes only into vName.
                        DisplayTableName = fieldDescriptor.TableName;
                        DisplayColumnName = fieldDescriptor.ColumnName;


                        //check if the field is merged as an image
                        if (fieldDescriptor.ACTFieldType == ImageMergeFieldType)
                        {
                            useImageMerge = true;
                        }
                    }
                    else
                    {
                        MutableEntityFieldDescriptor fieldDescriptor = (MutableEntityFieldDescriptor)FieldCmbBx.SelectedItem;

                        //Set the variables for extra stuff we want
                        DisplayFieldName = fieldDescriptor.DisplayName;
                        // Same three values as the branch above, read from the mutable descriptor.
                        DisplayTableName = fieldDescriptor.TableName;
                        DisplayColumnName = fieldDescriptor.ColumnName;

                        //check if the field is merged as an image
                        if (fieldDescriptor.ACTFieldType == ImageMergeFieldType)
                        {
                            useImageMerge = true;
                        }
                    }

                    // Worked example: entity E, display name D, table T and column C give vName =
                    // p1 + E + p2 + D + p3 and vValue = q1 + E' + q2 + T + q3 + C, where E' is E
                    // with one fixed substring replaced.
                    vName = StringResources.Strings.FJXR3KWvpK(49080) + selectedEntity + StringResources.Strings.FJXR3KWvpK(49086) + DisplayFieldName + StringResources.Strings.FJXR3KWvpK(49092);
                    vValue = StringResources.Strings.FJXR3KWvpK(49098) + selectedEntity.Replace(StringResources.Strings.FJXR3KWvpK(49122), StringResources.Strings.FJXR3KWvpK(49128)) + StringResources.Strings.FJXR3KWvpK(49134) + DisplayTableName + StringResources.Strings.FJXR3KWvpK(49140) + DisplayColumnName;
                    
                    //USER CONTROL VARIABLE
                    if (chkUserControl.Visible && chkUserControl.Checked)
                    {
                        // With the checkbox visible and ticked, vName is rebuilt with other fixed
                        // parts and vValue gets a suffix, so the field points to a separate
                        // variable. The Visible check stops a tick left over from an earlier field
                        // from having any effect.
                        vName = StringResources.Strings.FJXR3KWvpK(49146) + selectedEntity + StringResources.Strings.FJXR3KWvpK(49152) + DisplayFieldName + StringResources.Strings.FJXR3KWvpK(49158);
                        vValue += StringResources.Strings.FJXR3KWvpK(49168);
                    }
                }

                // Applies after both branches and can only turn picture mode on: with the flag
                // set, a field text that starts and ends with two fixed markers is merged as a
                // picture whatever its type.
                if (IxviVex.CustomFunctionatlity.TorraRio_Enabled && FieldCmbBx.Text != null && FieldCmbBx.Text.StartsWith(StringResources.Strings.FJXR3KWvpK(49176)) && FieldCmbBx.Text.EndsWith(StringResources.Strings.FJXR3KWvpK(49190)))
                    useImageMerge = true;

                // Read once, so the picture or the field goes at the range that was selected when
                // the button was pressed.
                Range DocumentObject = page.wordApp.Selection.Range; //Set the insert location of the variable to be the selection


                //Insert either the normal Text Merge OR the Image Merge... It can't really do both
                if (useImageMerge)
                {
                    // The placeholder picture is a fixed file resolved through getPluginsFileName;
                    // it is inserted only when the trust flag is set and the file exists.
                    string picFileName = cls.getPluginsFileName(StringResources.Strings.FJXR3KWvpK(49208));

                    if (picdir_is_trusted && File.Exists(picFileName))
                    {
                        // LinkToFile is false and SaveWithDocument is true, so the picture is
                        // embedded in the document rather than linked to the file.
                        Object Unite1 = false;
                        Object Unite2 = true; //Linked
                        Object Pic = DocumentObject;

                        var inlineShape = page.doc.InlineShapes.AddPicture(picFileName, ref Unite1, ref Unite2, ref Pic);
                        // The picture's alternative text holds the same string the field branch
                        // would use as the variable name and field code.
                        inlineShape.AlternativeText = vValue.ToString();
                    }
                    else
                    {
                        // The two checks are separate, so a missing file with an untrusted folder
                        // shows two messages.
                        if (!picdir_is_trusted) MessageBox.Show(StringResources.Strings.FJXR3KWvpK(49260));
                        if (!File.Exists(picFileName)) MessageBox.Show(StringResources.Strings.FJXR3KWvpK(49308) + picFileName);
                    }
                }
                else //Normal Merge Field
                {
                    //create variable... used to create mergefield. Also used for GOOD CODING PRACTICE
                    try
                    {
                        // Variables.Add takes the name as a string, hence the cast. Any exception
                        // here is discarded, so the field below is still added even when the
                        // variable could not be created.
                        page.doc.Variables.Add((string)vValue, ref vName);
                    }
                    catch (Exception)
                    {
                    }

                    //draw merge field so its robust and reflects any
                    Object vFields = WdFieldType.wdFieldDocVariable;
                    // The field type is DOCVARIABLE and its text is the variable name in vValue,
                    // so Word shows the value stored under that name; PreserveFormatting is true.
                    Object vPreserve = true;


                    // Inserted at the selection range captured before the branch.
                    page.doc.Fields.Add(DocumentObject, ref vFields, ref vValue, ref vPreserve);
                }

            }
            catch (Exception ex)
            {
                // Steps already done stay in the document, for example a variable added before a
                // failing field insertion.
                MessageBox.Show(ex.Message, StringResources.Strings.FJXR3KWvpK(49374), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Changes the fields in the fields combo box to reflect what entity was chosen
        /// </summary>
        /// <param name="sender">Object that holds the event. In this case the entity combo box</param>
        /// <param name="e">Arguments passed through for this event</param>
		private void EntityCmbBx_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // The old binding is cleared first, so a failed custom lookup leaves an empty list
            // rather than the previous entity's fields. Changing the data source can also change
            // the selected field and so run FieldCmbBx_SelectedIndexChanged.
            FieldCmbBx.DataSource = null; //reset that panpuppy

            // The text is compared with fixed names in order; anything unmatched falls through to
            // the custom-entity lookup.
            string entity = EntityCmbBx.Text;

            if (entity == StringResources.Strings.FJXR3KWvpK(49464))
            {
                // Sorted lists are bound directly and so shared with the combo box; a list left
                // null because its show flag was false leaves the box empty.
                FieldCmbBx.DataSource = groupCols_asc;
            }
            else if (entity == StringResources.Strings.FJXR3KWvpK(49388) || entity == StringResources.Strings.FJXR3KWvpK(49410))
            {
                // Two entity names share the contact field list.
                FieldCmbBx.DataSource = contactList_asc;
            }
            else if (entity == StringResources.Strings.FJXR3KWvpK(49428))
            {
                FieldCmbBx.DataSource = compCols_asc;
            }
            else if (entity == StringResources.Strings.FJXR3KWvpK(49478))
            {
                FieldCmbBx.DataSource = oppCols_asc;
            }
            else if (entity == StringResources.Strings.FJXR3KWvpK(49446) || entity == StringResources.Strings.FJXR3KWvpK(49504) || entity == StringResources.Strings.FJXR3KWvpK(49536))
            {
                // Three entity names share the opportunity product field list.
                FieldCmbBx.DataSource = oppprodCols_asc;
            }
            else if (entity == StringResources.Strings.FJXR3KWvpK(49572))
            {
                mergedFields.Sort();
                // Sorting again here brings the payroll names, added after the constructor's sort,
                // into order before the list is bound.
                FieldCmbBx.DataSource = mergedFields;
            }
            else
            {
                try
                {
                    // The unmatched text is used as a custom entity display name; its sub-entity
                    // manager supplies the fields, which are copied and then sorted with the
                    // custom comparer.
                    CustomEntityDescriptor CustomDescriptor = cls.Framework.CustomEntities.GetCustomEntityDescriptor(EntityCmbBx.Text);

                    CustomEntityManager<CustomSubEntity> cem = cls.Framework.CustomEntities.GetSubEntityManager<CustomSubEntity>(CustomDescriptor);
                    var cols = new List<CustomEntityFieldDescriptor>(cem.GetCustomEntityFieldDescriptors());
                    cols.Sort(new EntityFieldOrdering.CustomEntityFieldComparer());
                    FieldCmbBx.DataSource = cols;
                }
                catch
                {
                    // An unknown name or a failed lookup leaves the field box empty.
                    FieldCmbBx.DataSource = null;
                }
            }
        }

        /// <summary>
		/// Hides the user control variable checkbox when there are no numbers in the mergefield selected
        /// </summary>
        /// <param name="sender">ComboBox (FieldCMBBox) holding the selected index changed event</param>
        /// <param name="e">Event arguments</param>
		private void FieldCmbBx_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A string item from mergedFields fails this cast, and a null selection throws on the
            // property read below; either way the catch hides the checkbox.
            try
            {
                MutableEntityFieldDescriptor theField = (MutableEntityFieldDescriptor)FieldCmbBx.SelectedItem;

                // Only the two editable types show the checkbox. Its Checked state is kept while
                // it is hidden, but Insrt_Click ignores it unless it is visible.
                if (theField.ACTFieldType == EditableValueFieldType1 || theField.ACTFieldType == EditableValueFieldType2)
                {
                    //It shall reveal itself!
                    chkUserControl.Visible = true;
                }
                else
                {
                    //Hide control and make invisable to the living
                    chkUserControl.Visible = false;
                }
            }
            catch
            {
                chkUserControl.Visible = false;
            }
        }

        /// <summary>
		/// Inserts a document variable merge field for the given type and field at the current selection
        /// </summary>
        /// <param name="entityType">Type of merge to do</param>
        /// <param name="fieldName">Field used for merge</param>
		private void InsertMergeField(string entityType, string fieldName)
        {
            // Builds names as Insrt_Click does, but from its two arguments, then adds a variable
            // and a DOCVARIABLE field at the current Word selection. Errors show a message box and
            // return normally, so a calling table builder carries on with its next cell.
            try
            {
                //Setup DataToMerge
                Object vName;
                Object vValue;
                // A working copy of entityType, so the comparisons below still see the name as
                // passed in.
                string type = entityType;

                // For this type the names are built from the arguments alone, with spaces turned
                // into underscores and no descriptor lookup.
                if (entityType == StringResources.Strings.FJXR3KWvpK(49602))
                {
                    vName = StringResources.Strings.FJXR3KWvpK(49632) + type + StringResources.Strings.FJXR3KWvpK(49638) + fieldName + StringResources.Strings.FJXR3KWvpK(49644);  //variable must coinside with other references of this sort
                    vValue = StringResources.Strings.FJXR3KWvpK(49650) + type.Replace(' ', '_') + StringResources.Strings.FJXR3KWvpK(49680) + fieldName.Replace(' ', '_');
                }
                else
                {
                    // For other types a fixed substring of the type is replaced first, then one
                    // whole type name is swapped; both vName and vValue use the changed type.
                    type = type.Replace(StringResources.Strings.FJXR3KWvpK(49686), StringResources.Strings.FJXR3KWvpK(49692));
                    if (type == StringResources.Strings.FJXR3KWvpK(49698)) { type = StringResources.Strings.FJXR3KWvpK(49720); }

                    string fName = string.Empty;
                    string tName = string.Empty;
                    string cName = string.Empty;

                    // One type uses the opportunity field lookup, with true as its second
                    // argument, and two others use the opportunity product lookup. A failed lookup
                    // throws into the outer catch, so nothing is inserted.
                    if (entityType == StringResources.Strings.FJXR3KWvpK(49728))
                    {
                        var fDescription = cls.Opportunities.getFieldDescriptor(fieldName, true);
                        fName = fDescription.DisplayName;
                        tName = fDescription.TableName;
                        cName = fDescription.ColumnName;
                    }
                    else if (entityType == StringResources.Strings.FJXR3KWvpK(49754) || entityType == StringResources.Strings.FJXR3KWvpK(49786))
                    {
                        var fDescription2 = cls.Opportunities.getOpportunityProductFieldDescriptor(fieldName);
                        fName = fDescription2.DisplayName;
                        tName = fDescription2.TableName;
                        cName = fDescription2.ColumnName;
                    }

                    // For a type not matched above, the three parts stay empty, so vName is p1 +
                    // type + p2 + p3 and vValue is q1 + type + q2 + q3.
                    vName = StringResources.Strings.FJXR3KWvpK(49804) + type + StringResources.Strings.FJXR3KWvpK(49810) + fName + StringResources.Strings.FJXR3KWvpK(49816);
                    vValue = StringResources.Strings.FJXR3KWvpK(49822) + type + StringResources.Strings.FJXR3KWvpK(49846) + tName + StringResources.Strings.FJXR3KWvpK(49852) + cName;
                }

                //create variable
                try
                {
                    // Any exception is discarded so the field is still added, as in Insrt_Click.
                    page.doc.Variables.Add((string)vValue, ref vName);
                }
                catch
                {
                }

                //draw merge field
                Object vFields = WdFieldType.wdFieldDocVariable;
                Object vPreserve = true;

                // The insert point is the selection at this moment, not a parameter, which is why
                // callers select a collapsed cell range first.
                Range Rng2 = page.wordApp.Selection.Range;
                page.doc.Fields.Add(Rng2, ref vFields, ref vValue, ref vPreserve);
            }
            catch (Exception ex)
            {
                // Only the message box reports the failure; the caller gets no signal.
                MessageBox.Show(ex.Message, StringResources.Strings.FJXR3KWvpK(49858), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

		/// <summary>
		/// Builds an eight-row, five-column bordered table at the selection: a merged title row, a
		/// header row of labels with fields, and a lower block with label and value pairs in
		/// columns 4 and 5. Only the width step and the inserts catch errors, so a Word exception
		/// elsewhere ends the build and leaves a partly filled table.
		/// </summary>
		private void cmdOpPay_Click(object sender, EventArgs e)
        {
            // The table is created at the selection range; behaviour and autofit are boxed as
            // objects because Tables.Add takes them by ref.
            var rngTable = page.wordApp.Selection.Range;
            Object No1 = WdDefaultTableBehavior.wdWord9TableBehavior;
            Object No2 = WdAutoFitBehavior.wdAutoFitFixed;


            Table tbl = page.doc.Tables.Add(rngTable, 8, 5, ref No1, ref No2);

            // A width error is reported and the build goes on with default widths.
            try
            {
                // The widths are percentages, as in the other builders. The five widths add up
                // to 100.
                tbl.Columns[1].PreferredWidthType = WdPreferredWidthType.wdPreferredWidthPercent;
                tbl.Columns[1].PreferredWidth = 8;
                tbl.Columns[2].PreferredWidthType = WdPreferredWidthType.wdPreferredWidthPercent;
                tbl.Columns[2].PreferredWidth = 10;
                tbl.Columns[3].PreferredWidthType = WdPreferredWidthType.wdPreferredWidthPercent;
                tbl.Columns[3].PreferredWidth = 52;
                tbl.Columns[4].PreferredWidthType = WdPreferredWidthType.wdPreferredWidthPercent;
                tbl.Columns[4].PreferredWidth = 13;
                tbl.Columns[5].PreferredWidthType = WdPreferredWidthType.wdPreferredWidthPercent;
                tbl.Columns[5].PreferredWidth = 17;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringResources.Strings.FJXR3KWvpK(49872), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Alignment is set before row 1 is merged: after the merge that row has a single cell,
            // and Cell(1, 4) would no longer exist.
            for (int q = 1; q <= tbl.Rows.Count; q++)
            {
                tbl.Cell(q, 1).Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                tbl.Cell(q, 4).Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                tbl.Cell(q, 5).Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            }

            //merge the first row and add the title merge field
            tbl.Rows[1].Cells[1].Merge(tbl.Rows[1].Cells[tbl.Columns.Count]);
            // After the merge Cell(1, 1) spans the whole first row; left alignment overrides the
            // right alignment the loop gave column 1, and collapsing plus Select place the title
            // field at the cell's start.
            var vNameRng = tbl.Cell(1, 1).Range;
            vNameRng.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphLeft;
            vNameRng.Collapse(WdCollapseDirection.wdCollapseStart);
            vNameRng.Select();
            InsertMergeField(StringResources.Strings.FJXR3KWvpK(49922), StringResources.Strings.FJXR3KWvpK(49952));

            // Single lines are drawn everywhere first and then removed or changed in places, so
            // the later None and Double settings must come after these.
            tbl.Borders[WdBorderType.wdBorderLeft].LineStyle = WdLineStyle.wdLineStyleSingle;
            tbl.Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleSingle;
            tbl.Borders[WdBorderType.wdBorderTop].LineStyle = WdLineStyle.wdLineStyleSingle;
            tbl.Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleSingle;

            tbl.Borders[WdBorderType.wdBorderHorizontal].LineStyle = WdLineStyle.wdLineStyleSingle;
            tbl.Borders[WdBorderType.wdBorderVertical].LineStyle = WdLineStyle.wdLineStyleSingle;
            // The merged title row loses its top, left and right lines, and the header row gets a
            // double bottom line.
            tbl.Rows[1].Borders[WdBorderType.wdBorderTop].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Rows[1].Borders[WdBorderType.wdBorderLeft].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Rows[1].Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Rows[2].Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleDouble;

            // Rows 5 to 8 lose their lines in columns 1 to 3 and the bottom lines in column 4, so
            // that block keeps a grid only around the label and value cells.
            tbl.Cell(5, 1).Borders[WdBorderType.wdBorderLeft].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(5, 1).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(5, 1).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            tbl.Cell(6, 1).Borders[WdBorderType.wdBorderLeft].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(6, 1).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(6, 1).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            tbl.Cell(7, 1).Borders[WdBorderType.wdBorderLeft].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(7, 1).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(7, 1).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            tbl.Cell(8, 1).Borders[WdBorderType.wdBorderLeft].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(8, 1).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(8, 1).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            tbl.Cell(5, 2).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(5, 2).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            tbl.Cell(6, 2).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(6, 2).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            tbl.Cell(7, 2).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(7, 2).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            tbl.Cell(8, 2).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(8, 2).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;


            tbl.Cell(5, 3).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(5, 3).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            tbl.Cell(6, 3).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(6, 3).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            tbl.Cell(7, 3).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(7, 3).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            tbl.Cell(8, 3).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(8, 3).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            tbl.Cell(5, 4).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(6, 4).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(7, 4).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(8, 4).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;


            //fill up the table
            tbl.Cell(2, 1).Range.Text = StringResources.Strings.FJXR3KWvpK(49980);
            // Each header cell gets its label text first; the field is then inserted at the cell's
            // start, so it comes before the label.
            vNameRng = tbl.Cell(2, 1).Range;
            vNameRng.Collapse(WdCollapseDirection.wdCollapseStart);
            vNameRng.Select();
            InsertMergeField(StringResources.Strings.FJXR3KWvpK(49990), StringResources.Strings.FJXR3KWvpK(50022));

            tbl.Cell(2, 2).Range.Text = StringResources.Strings.FJXR3KWvpK(50042);
            vNameRng = tbl.Cell(2, 2).Range;
            vNameRng.Collapse(WdCollapseDirection.wdCollapseStart);
            vNameRng.Select();
            InsertMergeField(StringResources.Strings.FJXR3KWvpK(50056), StringResources.Strings.FJXR3KWvpK(50088));

            tbl.Cell(2, 3).Range.Text = StringResources.Strings.FJXR3KWvpK(50104);
            vNameRng = tbl.Cell(2, 3).Range;
            vNameRng.Collapse(WdCollapseDirection.wdCollapseStart);
            vNameRng.Select();
            InsertMergeField(StringResources.Strings.FJXR3KWvpK(50116), StringResources.Strings.FJXR3KWvpK(50148));

            tbl.Cell(2, 4).Range.Text = StringResources.Strings.FJXR3KWvpK(50160);
            vNameRng = tbl.Cell(2, 4).Range;
            vNameRng.Collapse(WdCollapseDirection.wdCollapseStart);
            vNameRng.Select();
            InsertMergeField(StringResources.Strings.FJXR3KWvpK(50174), StringResources.Strings.FJXR3KWvpK(50206));

            tbl.Cell(2, 5).Range.Text = StringResources.Strings.FJXR3KWvpK(50220);
            vNameRng = tbl.Cell(2, 5).Range;
            vNameRng.Collapse(WdCollapseDirection.wdCollapseStart);
            vNameRng.Select();
            InsertMergeField(StringResources.Strings.FJXR3KWvpK(50234), StringResources.Strings.FJXR3KWvpK(50266));

            // iCounter walks the lower block from row 5. Cell(iCounter++, 5) uses the current row
            // and then moves on, so each label and value pair shares one row.
            var iCounter = 5;

            tbl.Cell(iCounter, 4).Range.Text = StringResources.Strings.FJXR3KWvpK(50286);
            vNameRng = tbl.Cell(iCounter++, 5).Range;
            vNameRng.Collapse(WdCollapseDirection.wdCollapseStart);
            vNameRng.Select();
            InsertMergeField(StringResources.Strings.FJXR3KWvpK(50306), StringResources.Strings.FJXR3KWvpK(50332));

            try
            {
                // InitDesc is not used; the lookup works as a probe. If it succeeds, rows 5 to 8
                // are filled and iCounter ends at 9; if it throws, rows 5 to 7 are filled and the
                // catch clears the lines of row 8, which stays empty.
                MutableEntityFieldDescriptor InitDesc = cls.Opportunities.getFieldDescriptor(StringResources.Strings.FJXR3KWvpK(50346), true);
                tbl.Cell(iCounter, 4).Range.Text = StringResources.Strings.FJXR3KWvpK(50364);
                vNameRng = tbl.Cell(iCounter++, 5).Range;
                vNameRng.Collapse(WdCollapseDirection.wdCollapseStart);
                vNameRng.Select();
                InsertMergeField(StringResources.Strings.FJXR3KWvpK(50382), StringResources.Strings.FJXR3KWvpK(50408));
            }
            catch
            {
                // tbl.Rows.Count is 8 here, the row left unused when the optional line is skipped.
                tbl.Cell(tbl.Rows.Count, 4).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;
                tbl.Cell(tbl.Rows.Count, 4).Borders[WdBorderType.wdBorderLeft].LineStyle = WdLineStyle.wdLineStyleNone;
                tbl.Cell(tbl.Rows.Count, 4).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;

                tbl.Cell(tbl.Rows.Count, 5).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;
                tbl.Cell(tbl.Rows.Count, 5).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            }

            // This row takes two fields, in columns 4 and 5, with no label text; iCounter moves on
            // only at the column 5 call.
            vNameRng = tbl.Cell(iCounter, 4).Range;
            vNameRng.Collapse(WdCollapseDirection.wdCollapseStart);
            vNameRng.Select();
            InsertMergeField(StringResources.Strings.FJXR3KWvpK(50426), StringResources.Strings.FJXR3KWvpK(50456));



            vNameRng = tbl.Cell(iCounter++, 5).Range;
            vNameRng.Collapse(WdCollapseDirection.wdCollapseStart);
            vNameRng.Select();
            InsertMergeField(StringResources.Strings.FJXR3KWvpK(50476), StringResources.Strings.FJXR3KWvpK(50506));

            // The final label and value pair goes on the last row reached by the counter.
            tbl.Cell(iCounter, 4).Range.Text = StringResources.Strings.FJXR3KWvpK(50516);
            vNameRng = tbl.Cell(iCounter++, 5).Range;
            vNameRng.Collapse(WdCollapseDirection.wdCollapseStart);
            vNameRng.Select();
            InsertMergeField(StringResources.Strings.FJXR3KWvpK(50530), StringResources.Strings.FJXR3KWvpK(50560));
        }
        
		/// <summary>
		/// Builds a borderless three-by-three table whose merged first row holds one underlined
		/// field; rows 2 and 3 are left empty.
		/// </summary>
		private void cmdWasteInit_Click(object sender, EventArgs e)
        {
            var rngTable = page.wordApp.Selection.Range;
            Object No1 = WdDefaultTableBehavior.wdWord9TableBehavior;
            Object No2 = WdAutoFitBehavior.wdAutoFitFixed;


            // Fixed autofit at creation lets the percentage widths below apply before the final
            // fit to the window.
            Table tbl = page.doc.Tables.Add(rngTable, 3, 3, ref No1, ref No2);

            try
            {
                // The widths 30, 50 and 20 percent add up to the full table width.
                tbl.Columns[1].PreferredWidthType = WdPreferredWidthType.wdPreferredWidthPercent;
                tbl.Columns[1].PreferredWidth = 30;

                tbl.Columns[2].PreferredWidthType = WdPreferredWidthType.wdPreferredWidthPercent;
                tbl.Columns[2].PreferredWidth = 50;

                tbl.Columns[3].PreferredWidthType = WdPreferredWidthType.wdPreferredWidthPercent;
                tbl.Columns[3].PreferredWidth = 20;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringResources.Strings.FJXR3KWvpK(50586), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            //set borders to be invisable
            tbl.Borders[WdBorderType.wdBorderHorizontal].LineStyle = WdLineStyle.wdLineStyleNone;
            // Inside and outside lines are all set to none, so the table has no visible borders.
            tbl.Borders[WdBorderType.wdBorderVertical].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Borders[WdBorderType.wdBorderTop].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Borders[WdBorderType.wdBorderLeft].LineStyle = WdLineStyle.wdLineStyleNone;


            //merge and add merge field for opportunity Title
            tbl.Cell(1, 1).Merge(tbl.Cell(1, 3));

            // Underline is applied to the whole merged cell, and the range is then collapsed so
            // the field goes at its start.
            var newRange = tbl.Cell(1, 1).Range;
            newRange.Underline = WdUnderline.wdUnderlineSingle;
            newRange.Collapse(WdCollapseDirection.wdCollapseStart);
            newRange.Select();

            InsertMergeField(StringResources.Strings.FJXR3KWvpK(50636), StringResources.Strings.FJXR3KWvpK(50666));


            // The table is fitted to the window only after the content is in place.
            tbl.AutoFitBehavior(WdAutoFitBehavior.wdAutoFitWindow);
        }

		/// <summary>
		/// Builds a borderless three-by-three table with an optional picture in row 2, column 1 and
		/// an underlined field in the merged first row, whose field name comes from the current
		/// FieldCmbBx text.
		/// </summary>
		private void cmd03_Click(object sender, EventArgs e)
        {
            var rngTable = page.wordApp.Selection.Range;
            Object No1 = WdDefaultTableBehavior.wdWord9TableBehavior;
            Object No2 = WdAutoFitBehavior.wdAutoFitFixed;

            //Creation of table
            Table tbl = page.doc.Tables.Add(rngTable, 3, 3, ref No1, ref No2);

            try
            {
                tbl.Columns[1].PreferredWidthType = WdPreferredWidthType.wdPreferredWidthPercent;
                // The widths 33, 33 and 34 percent add up to the full width.
                tbl.Columns[1].PreferredWidth = 33;

                tbl.Columns[2].PreferredWidthType = WdPreferredWidthType.wdPreferredWidthPercent;
                tbl.Columns[2].PreferredWidth = 33;

                tbl.Columns[3].PreferredWidthType = WdPreferredWidthType.wdPreferredWidthPercent;
                tbl.Columns[3].PreferredWidth = 34;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringResources.Strings.FJXR3KWvpK(50698), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            //set borders to be invisable
            tbl.Borders[WdBorderType.wdBorderHorizontal].LineStyle = WdLineStyle.wdLineStyleNone;
            // All borders are removed, as in cmdWasteInit_Click.
            tbl.Borders[WdBorderType.wdBorderVertical].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Borders[WdBorderType.wdBorderTop].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Borders[WdBorderType.wdBorderLeft].LineStyle = WdLineStyle.wdLineStyleNone;


            // The picture goes into the cell range rather than at the selection, and only when the
            // trust flag is set and the file exists.
            var webPic2Path = cls.getPluginsFileName(StringResources.Strings.FJXR3KWvpK(50748));
            if (picdir_is_trusted && File.Exists(webPic2Path))
            {
                // Embedded, not linked: LinkToFile is false and SaveWithDocument is true.
                Object Unite1 = false;
                Object Unite2 = true; //imageLink
                Object Pic = tbl.Rows[2].Cells[1].Range;

                var inlineShape = page.doc.InlineShapes.AddPicture(webPic2Path, ref Unite1, ref Unite2, ref Pic);
            }
            else
            {
                // Separate checks, so both messages can appear.
                if (!picdir_is_trusted) MessageBox.Show(StringResources.Strings.FJXR3KWvpK(50800));
                if (!File.Exists(webPic2Path)) MessageBox.Show(StringResources.Strings.FJXR3KWvpK(50848) + webPic2Path);
            }

           // Fitting to content happens while row 1 still has three cells, before they are merged;
           // the table is fitted to the window again at the end.
           tbl.AutoFitBehavior(WdAutoFitBehavior.wdAutoFitContent);
           tbl.Cell(1, 1).Merge(tbl.Cell(1, 3));

            var newRange = tbl.Cell(1, 1).Range;
            newRange.Underline = WdUnderline.wdUnderlineSingle;
            newRange.Collapse(WdCollapseDirection.wdCollapseStart);
            newRange.Select();

            // The field name is FieldCmbBx's current text plus a fixed suffix, so the result
            // depends on which field was selected when the button was pressed; with no selection
            // only the suffix is used.
            InsertMergeField(StringResources.Strings.FJXR3KWvpK(50914), FieldCmbBx.Text + StringResources.Strings.FJXR3KWvpK(50944));

            
            tbl.AutoFitBehavior(WdAutoFitBehavior.wdAutoFitWindow);
        }

		/// <summary>
		/// Builds a seven-row, five-column table at full window width: row 1 holds five labelled
		/// fields with a picture below the second, and rows 4 to 7 hold label and value pairs in
		/// columns 4 and 5.
		/// </summary>
		private void cmd07_Click(object sender, EventArgs e)
        {
            var rngTable = page.wordApp.Selection.Range;
            Object No1 = WdDefaultTableBehavior.wdWord9TableBehavior;
            Object No2 = WdAutoFitBehavior.wdAutoFitWindow;

            //Creation of table
            Table tbl = page.doc.Tables.Add(rngTable, 7, 5, ref No1, ref No2);

            // The preferred width of 100 percent pairs with the column percentages below, which
            // add up to 100.
            tbl.PreferredWidthType = WdPreferredWidthType.wdPreferredWidthPercent;
            tbl.PreferredWidth = 100;

            try
            {

                tbl.Columns[1].PreferredWidthType = WdPreferredWidthType.wdPreferredWidthPercent;
                tbl.Columns[1].PreferredWidth = 8;

                tbl.Columns[2].PreferredWidthType = WdPreferredWidthType.wdPreferredWidthPercent;
                tbl.Columns[2].PreferredWidth = 10;

                tbl.Columns[3].PreferredWidthType = WdPreferredWidthType.wdPreferredWidthPercent;
                tbl.Columns[3].PreferredWidth = 52;

                tbl.Columns[4].PreferredWidthType = WdPreferredWidthType.wdPreferredWidthPercent;
                tbl.Columns[4].PreferredWidth = 13;

                tbl.Columns[5].PreferredWidthType = WdPreferredWidthType.wdPreferredWidthPercent;
                tbl.Columns[5].PreferredWidth = 17;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringResources.Strings.FJXR3KWvpK(50956), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            //makes the borders so they work properly with the autofit and there is no white
            tbl.AllowAutoFit = false;

            //makes the numbers align right
            for (int q = 1; q <= tbl.Rows.Count; q++)
            {
                // No cells are merged in this builder, so every row still has five cells here.
                tbl.Cell(q, 1).Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                tbl.Cell(q, 4).Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                tbl.Cell(q, 5).Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            }

            //make borders visable
            tbl.Borders[WdBorderType.wdBorderLeft].LineStyle = WdLineStyle.wdLineStyleSingle;
            // Single lines everywhere first; the settings that follow override parts of them.
            tbl.Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleSingle;
            tbl.Borders[WdBorderType.wdBorderTop].LineStyle = WdLineStyle.wdLineStyleSingle;
            tbl.Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleSingle;

            tbl.Borders[WdBorderType.wdBorderHorizontal].LineStyle = WdLineStyle.wdLineStyleSingle;
            tbl.Borders[WdBorderType.wdBorderVertical].LineStyle = WdLineStyle.wdLineStyleSingle;

            // A double line separates the header row from the rest.
            tbl.Rows[1].Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleDouble;



            //set invisable borders in specific places
            tbl.Cell(4, 1).Borders[WdBorderType.wdBorderLeft].LineStyle = WdLineStyle.wdLineStyleNone;
            // Rows 4 to 7 lose their lines in columns 1 to 3 and the bottom lines in column 4,
            // leaving a grid only around the label and value cells.
            tbl.Cell(4, 1).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(4, 1).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            tbl.Cell(5, 1).Borders[WdBorderType.wdBorderLeft].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(5, 1).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(5, 1).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            tbl.Cell(6, 1).Borders[WdBorderType.wdBorderLeft].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(6, 1).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(6, 1).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            tbl.Cell(7, 1).Borders[WdBorderType.wdBorderLeft].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(7, 1).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(7, 1).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            tbl.Cell(4, 2).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(4, 2).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            tbl.Cell(5, 2).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(5, 2).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            tbl.Cell(6, 2).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(6, 2).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            tbl.Cell(7, 2).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(7, 2).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;


            tbl.Cell(4, 3).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(4, 3).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            tbl.Cell(5, 3).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(5, 3).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            tbl.Cell(6, 3).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(6, 3).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            tbl.Cell(7, 3).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(7, 3).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;


            tbl.Cell(4, 4).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(5, 4).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(6, 4).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(7, 4).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;




            //add and merge opportunity title
            tbl.Cell(1, 1).Range.Text = StringResources.Strings.FJXR3KWvpK(51006);
            // The label is written first and the field is inserted ahead of it at the cell start.
            var newRange = tbl.Cell(1, 1).Range;
            newRange.Collapse(WdCollapseDirection.wdCollapseStart);
            newRange.Select();

            InsertMergeField(StringResources.Strings.FJXR3KWvpK(51016), StringResources.Strings.FJXR3KWvpK(51034));


            //add and merge opportunity logo
            tbl.Cell(1, 2).Range.Text = "";
            // Cell(1, 2) is emptied so it holds only its field.
            newRange = tbl.Cell(1, 2).Range;
            newRange.Collapse(WdCollapseDirection.wdCollapseStart);
            newRange.Select();

            InsertMergeField(StringResources.Strings.FJXR3KWvpK(51054), StringResources.Strings.FJXR3KWvpK(51072));

            var webPic1Path = cls.getPluginsFileName(StringResources.Strings.FJXR3KWvpK(51082));


            // Here the picture is added whenever the file exists, into row 2, column 2;
            // picdir_is_trusted only decides whether the first message appears when the file is
            // missing.
            if (File.Exists(webPic1Path))
            {
                Object Unite1 = false;
                Object Unite2 = true; //imageLink
                Object Pic1 = tbl.Cell(2, 2).Range;

                var inlineShape2 = page.doc.InlineShapes.AddPicture(webPic1Path, ref Unite1, ref Unite2, ref Pic1);
            }
            else
            {
                if (!picdir_is_trusted) MessageBox.Show(StringResources.Strings.FJXR3KWvpK(51134));
                if (!File.Exists(webPic1Path)) MessageBox.Show(StringResources.Strings.FJXR3KWvpK(51182) + webPic1Path);
            }


            //add and merge opportunity title
            tbl.Cell(1, 3).Range.Text = StringResources.Strings.FJXR3KWvpK(51248);

            newRange = tbl.Cell(1, 3).Range;
            newRange.Collapse(WdCollapseDirection.wdCollapseStart);
            newRange.Select();

            InsertMergeField(StringResources.Strings.FJXR3KWvpK(51260), StringResources.Strings.FJXR3KWvpK(51290));


            //add and merge opportunity title
            tbl.Cell(1, 4).Range.Text = StringResources.Strings.FJXR3KWvpK(51332);
            newRange = tbl.Cell(1, 4).Range;
            newRange.Collapse(WdCollapseDirection.wdCollapseStart);
            newRange.Select();

            InsertMergeField(StringResources.Strings.FJXR3KWvpK(51346), StringResources.Strings.FJXR3KWvpK(51364));


            //add and merge opportunity title
            tbl.Cell(1, 5).Range.Text = StringResources.Strings.FJXR3KWvpK(51378);
            newRange = tbl.Cell(1, 5).Range;
            newRange.Collapse(WdCollapseDirection.wdCollapseStart);
            newRange.Select();

            InsertMergeField(StringResources.Strings.FJXR3KWvpK(51392), StringResources.Strings.FJXR3KWvpK(51410));




            //fill up the table
            int iCounter = 4;
            // The counter starts at row 4. If the probe below succeeds, rows 4 to 7 are filled and
            // iCounter ends at 8; if not, rows 4 to 6 are filled and row 7 loses its lines.
            tbl.Cell(iCounter, 4).Range.Text = StringResources.Strings.FJXR3KWvpK(51430);
            newRange = tbl.Cell(iCounter++, 5).Range;
            newRange.Collapse(WdCollapseDirection.wdCollapseStart);
            newRange.Select();

            InsertMergeField(StringResources.Strings.FJXR3KWvpK(51450), StringResources.Strings.FJXR3KWvpK(51476));

            try
            {
                // InitDesc is not used; only whether this lookup throws matters.
                MutableEntityFieldDescriptor InitDesc = cls.Opportunities.getFieldDescriptor(StringResources.Strings.FJXR3KWvpK(51490), true);

                tbl.Cell(iCounter, 4).Range.Text = StringResources.Strings.FJXR3KWvpK(51508);
                newRange = tbl.Cell(iCounter++, 5).Range;
                newRange.Collapse(WdCollapseDirection.wdCollapseStart);
                newRange.Select();

                InsertMergeField(StringResources.Strings.FJXR3KWvpK(51526), StringResources.Strings.FJXR3KWvpK(51552));

            }
            catch
            {
                // tbl.Rows.Count is 7 here, the row left empty when the optional line is skipped.
                tbl.Cell(tbl.Rows.Count, 4).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;
                tbl.Cell(tbl.Rows.Count, 4).Borders[WdBorderType.wdBorderLeft].LineStyle = WdLineStyle.wdLineStyleNone;
                tbl.Cell(tbl.Rows.Count, 4).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;

                tbl.Cell(tbl.Rows.Count, 5).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;
                tbl.Cell(tbl.Rows.Count, 5).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            }

            // Two fields with no label text share this row; the counter moves on only at the
            // column 5 call.
            newRange = tbl.Cell(iCounter, 4).Range;
            newRange.Collapse(WdCollapseDirection.wdCollapseStart);
            newRange.Select();

            InsertMergeField(StringResources.Strings.FJXR3KWvpK(51570), StringResources.Strings.FJXR3KWvpK(51600));


            newRange = tbl.Cell(iCounter++, 5).Range;
            newRange.Collapse(WdCollapseDirection.wdCollapseStart);
            newRange.Select();

            InsertMergeField(StringResources.Strings.FJXR3KWvpK(51620), StringResources.Strings.FJXR3KWvpK(51650));

            // Last label and value pair.
            tbl.Cell(iCounter, 4).Range.Text = StringResources.Strings.FJXR3KWvpK(51660);
            newRange = tbl.Cell(iCounter++, 5).Range;
            newRange.Collapse(WdCollapseDirection.wdCollapseStart);
            newRange.Select();

            InsertMergeField(StringResources.Strings.FJXR3KWvpK(51674), StringResources.Strings.FJXR3KWvpK(51704));
        }

		/// <summary>
		/// Builds the same seven-row layout as cmd07_Click, but with label text in every header
		/// cell, no picture, and AllowAutoFit left unchanged.
		/// </summary>
		private void cmdTestButton_Click(object sender, EventArgs e)
        {
            var rngTable = page.wordApp.Selection.Range;
            Object No1 = WdDefaultTableBehavior.wdWord9TableBehavior;
            // Fitted to the window at creation; the preferred widths below then set the
            // proportions.
            Object No2 = WdAutoFitBehavior.wdAutoFitWindow;

            //Creation of table
            Table tbl = page.doc.Tables.Add(rngTable, 7, 5, ref No1, ref No2);

            // Full-width table, so the column percentages of 8, 10, 52, 13 and 17 fill it exactly.
            tbl.PreferredWidthType = WdPreferredWidthType.wdPreferredWidthPercent;
            tbl.PreferredWidth = 100;

            try
            {
                tbl.Columns[1].PreferredWidthType = WdPreferredWidthType.wdPreferredWidthPercent;
                tbl.Columns[1].PreferredWidth = 8;

                tbl.Columns[2].PreferredWidthType = WdPreferredWidthType.wdPreferredWidthPercent;
                tbl.Columns[2].PreferredWidth = 10;

                tbl.Columns[3].PreferredWidthType = WdPreferredWidthType.wdPreferredWidthPercent;
                tbl.Columns[3].PreferredWidth = 52;

                tbl.Columns[4].PreferredWidthType = WdPreferredWidthType.wdPreferredWidthPercent;
                tbl.Columns[4].PreferredWidth = 13;

                tbl.Columns[5].PreferredWidthType = WdPreferredWidthType.wdPreferredWidthPercent;
                tbl.Columns[5].PreferredWidth = 17;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, StringResources.Strings.FJXR3KWvpK(51730), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            //makes the numbers align right
            for (int q = 1; q <= tbl.Rows.Count; q++)
            {
                // Columns 1, 4 and 5 are right-aligned in every row, header included.
                tbl.Cell(q, 1).Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                tbl.Cell(q, 4).Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
                tbl.Cell(q, 5).Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphRight;
            }

            //make borders visable
            tbl.Borders[WdBorderType.wdBorderLeft].LineStyle = WdLineStyle.wdLineStyleSingle;
            // Single lines first, then the double header line and the removals below override
            // parts of them.
            tbl.Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleSingle;
            tbl.Borders[WdBorderType.wdBorderTop].LineStyle = WdLineStyle.wdLineStyleSingle;
            tbl.Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleSingle;

            tbl.Borders[WdBorderType.wdBorderHorizontal].LineStyle = WdLineStyle.wdLineStyleSingle;
            tbl.Borders[WdBorderType.wdBorderVertical].LineStyle = WdLineStyle.wdLineStyleSingle;

            tbl.Rows[1].Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleDouble;

            //set invisable borders in specific places
            tbl.Cell(4, 1).Borders[WdBorderType.wdBorderLeft].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(4, 1).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(4, 1).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            tbl.Cell(5, 1).Borders[WdBorderType.wdBorderLeft].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(5, 1).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(5, 1).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            tbl.Cell(6, 1).Borders[WdBorderType.wdBorderLeft].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(6, 1).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(6, 1).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            tbl.Cell(7, 1).Borders[WdBorderType.wdBorderLeft].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(7, 1).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(7, 1).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            tbl.Cell(4, 2).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(4, 2).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            tbl.Cell(5, 2).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(5, 2).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            tbl.Cell(6, 2).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(6, 2).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            tbl.Cell(7, 2).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(7, 2).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            tbl.Cell(4, 3).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(4, 3).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            tbl.Cell(5, 3).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(5, 3).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            tbl.Cell(6, 3).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(6, 3).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            tbl.Cell(7, 3).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(7, 3).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            tbl.Cell(4, 4).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(5, 4).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(6, 4).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;
            tbl.Cell(7, 4).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;

            //header row
            tbl.Cell(1, 1).Range.Text = StringResources.Strings.FJXR3KWvpK(51780);
            // Each header label is written first and its field is inserted ahead of it.
            var newRange = tbl.Cell(1, 1).Range;
            newRange.Collapse(WdCollapseDirection.wdCollapseStart);
            newRange.Select();

            InsertMergeField(StringResources.Strings.FJXR3KWvpK(51790), StringResources.Strings.FJXR3KWvpK(51808));

            tbl.Cell(1, 2).Range.Text = StringResources.Strings.FJXR3KWvpK(51828);
            newRange = tbl.Cell(1, 2).Range;
            newRange.Collapse(WdCollapseDirection.wdCollapseStart);
            newRange.Select();

            InsertMergeField(StringResources.Strings.FJXR3KWvpK(51842), StringResources.Strings.FJXR3KWvpK(51860));

            tbl.Cell(1, 3).Range.Text = StringResources.Strings.FJXR3KWvpK(51876);
            newRange = tbl.Cell(1, 3).Range;
            newRange.Collapse(WdCollapseDirection.wdCollapseStart);
            newRange.Select();

            InsertMergeField(StringResources.Strings.FJXR3KWvpK(51888), StringResources.Strings.FJXR3KWvpK(51906));

            tbl.Cell(1, 4).Range.Text = StringResources.Strings.FJXR3KWvpK(51918);
            newRange = tbl.Cell(1, 4).Range;
            newRange.Collapse(WdCollapseDirection.wdCollapseStart);
            newRange.Select();

            InsertMergeField(StringResources.Strings.FJXR3KWvpK(51932), StringResources.Strings.FJXR3KWvpK(51950));

            tbl.Cell(1, 5).Range.Text = StringResources.Strings.FJXR3KWvpK(51964);
            newRange = tbl.Cell(1, 5).Range;
            newRange.Collapse(WdCollapseDirection.wdCollapseStart);
            newRange.Select();

            InsertMergeField(StringResources.Strings.FJXR3KWvpK(51978), StringResources.Strings.FJXR3KWvpK(51996));

            //fill up the table
            int iCounter = 4;
            // Same counter walk as cmd07_Click: rows 4 to 7 when the probe succeeds, rows 4 to 6
            // when it throws.
            tbl.Cell(iCounter, 4).Range.Text = StringResources.Strings.FJXR3KWvpK(52016);
            newRange = tbl.Cell(iCounter++, 5).Range;
            newRange.Collapse(WdCollapseDirection.wdCollapseStart);
            newRange.Select();

            InsertMergeField(StringResources.Strings.FJXR3KWvpK(52036), StringResources.Strings.FJXR3KWvpK(52062));

            try
            {
                // InitDesc is not used; the lookup only decides whether the optional row is
                // filled.
                MutableEntityFieldDescriptor InitDesc = cls.Opportunities.getFieldDescriptor(StringResources.Strings.FJXR3KWvpK(52076), true);

                tbl.Cell(iCounter, 4).Range.Text = StringResources.Strings.FJXR3KWvpK(52094);
                newRange = tbl.Cell(iCounter++, 5).Range;
                newRange.Collapse(WdCollapseDirection.wdCollapseStart);
                newRange.Select();

                InsertMergeField(StringResources.Strings.FJXR3KWvpK(52112), StringResources.Strings.FJXR3KWvpK(52138));
            }
            catch
            {
                // tbl.Rows.Count is 7, the row left empty when the optional line is skipped.
                tbl.Cell(tbl.Rows.Count, 4).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;
                tbl.Cell(tbl.Rows.Count, 4).Borders[WdBorderType.wdBorderLeft].LineStyle = WdLineStyle.wdLineStyleNone;
                tbl.Cell(tbl.Rows.Count, 4).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;

                tbl.Cell(tbl.Rows.Count, 5).Borders[WdBorderType.wdBorderBottom].LineStyle = WdLineStyle.wdLineStyleNone;
                tbl.Cell(tbl.Rows.Count, 5).Borders[WdBorderType.wdBorderRight].LineStyle = WdLineStyle.wdLineStyleNone;
            }

            // Two fields with no label text in columns 4 and 5 of the same row.
            newRange = tbl.Cell(iCounter, 4).Range;
            newRange.Collapse(WdCollapseDirection.wdCollapseStart);
            newRange.Select();

            InsertMergeField(StringResources.Strings.FJXR3KWvpK(52156), StringResources.Strings.FJXR3KWvpK(52186));

            newRange = tbl.Cell(iCounter++, 5).Range;
            newRange.Collapse(WdCollapseDirection.wdCollapseStart);
            newRange.Select();

            InsertMergeField(StringResources.Strings.FJXR3KWvpK(52206), StringResources.Strings.FJXR3KWvpK(52236));

            // Last label and value pair.
            tbl.Cell(iCounter, 4).Range.Text = StringResources.Strings.FJXR3KWvpK(52246);
            newRange = tbl.Cell(iCounter++, 5).Range;
            newRange.Collapse(WdCollapseDirection.wdCollapseStart);
            newRange.Select();

            InsertMergeField(StringResources.Strings.FJXR3KWvpK(52260), StringResources.Strings.FJXR3KWvpK(52290));
        }

		/// <summary>
		/// Lets the base class raise FormClosing first, then closes the Word wrapper and drops the
		/// reference. Clearing page keeps a later pass from closing it twice, and errors from Close
		/// are ignored so the form still closes.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);

            try
            {
                // page is null when the form came from the constructor without a WordClass.
                if (page != null)
                {
                    page.Close(false, false, true);
                    page = null;
                }
            }
            catch
            {
            }
        }
        #endregion

        #region Components
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
		#endregion

		#region Dispose
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit Dispose, not on the finalizer
			// path.
			if( disposing )
			{
				// components is the designer container and may be null.
				if(components != null)
				{
					components.Dispose();
				}
			}
			// The base Form releases its own resources in both cases.
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Insrt = new System.Windows.Forms.Button();
            this.EntityCmbBx = new System.Windows.Forms.ComboBox();
            this.FieldCmbBx = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cmdTestButton = new System.Windows.Forms.Button();
            this.grpbx = new System.Windows.Forms.GroupBox();
            this.chkUserControl = new System.Windows.Forms.CheckBox();
            this.cmdOpPay = new System.Windows.Forms.Button();
            this.cmdWasteInit = new System.Windows.Forms.Button();
            this.cmd03 = new System.Windows.Forms.Button();
            this.cmd07 = new System.Windows.Forms.Button();
            this.grpbx.SuspendLayout();
            this.SuspendLayout();
            // 
            // Insrt
            // 
            this.Insrt.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Insrt.BackColor = System.Drawing.SystemColors.ControlLight;
            this.Insrt.Location = new System.Drawing.Point(6, 123);
            this.Insrt.Name = StringResources.Strings.FJXR3KWvpK(52316);
            this.Insrt.Size = new System.Drawing.Size(293, 23);
            this.Insrt.TabIndex = 1;
            this.Insrt.Text = StringResources.Strings.FJXR3KWvpK(52338);
            this.Insrt.UseVisualStyleBackColor = false;
            this.Insrt.Click += new System.EventHandler(this.Insrt_Click);
            // 
            // EntityCmbBx
            // 
            this.EntityCmbBx.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.EntityCmbBx.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.EntityCmbBx.FormattingEnabled = true;
            this.EntityCmbBx.Location = new System.Drawing.Point(6, 29);
            this.EntityCmbBx.Name = StringResources.Strings.FJXR3KWvpK(52378);
            this.EntityCmbBx.Size = new System.Drawing.Size(295, 21);
            this.EntityCmbBx.TabIndex = 6;
            this.EntityCmbBx.SelectedIndexChanged +=new EventHandler(this.EntityCmbBx_SelectedIndexChanged);
            // 
            // FieldCmbBx
            // 
            this.FieldCmbBx.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.FieldCmbBx.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.FieldCmbBx.FormattingEnabled = true;
            this.FieldCmbBx.Location = new System.Drawing.Point(6, 73);
            this.FieldCmbBx.Name = StringResources.Strings.FJXR3KWvpK(52396);
            this.FieldCmbBx.Size = new System.Drawing.Size(295, 21);
            this.FieldCmbBx.TabIndex = 7;
            this.FieldCmbBx.SelectedIndexChanged +=new EventHandler(this.FieldCmbBx_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(7, 12);
            this.label1.Name = StringResources.Strings.FJXR3KWvpK(52418);
            this.label1.Size = new System.Drawing.Size(69, 13);
            this.label1.TabIndex = 8;
            this.label1.Text = StringResources.Strings.FJXR3KWvpK(52434);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(7, 55);
            this.label2.Name = StringResources.Strings.FJXR3KWvpK(52460);
            this.label2.Size = new System.Drawing.Size(34, 13);
            this.label2.TabIndex = 9;
            this.label2.Text = StringResources.Strings.FJXR3KWvpK(52476);
            // 
            // cmdTestButton
            // 
            this.cmdTestButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdTestButton.BackColor = System.Drawing.SystemColors.ControlLight;
            this.cmdTestButton.Location = new System.Drawing.Point(10, 167);
            this.cmdTestButton.Name = StringResources.Strings.FJXR3KWvpK(52492);
            this.cmdTestButton.Size = new System.Drawing.Size(295, 23);
            this.cmdTestButton.TabIndex = 10;
            this.cmdTestButton.Text = StringResources.Strings.FJXR3KWvpK(52526);
            this.cmdTestButton.UseVisualStyleBackColor = false;
            this.cmdTestButton.Click += new System.EventHandler(this.cmdTestButton_Click);
            // 
            // grpbx
            // 
            this.grpbx.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpbx.Controls.Add(this.chkUserControl);
            this.grpbx.Controls.Add(this.label1);
            this.grpbx.Controls.Add(this.Insrt);
            this.grpbx.Controls.Add(this.label2);
            this.grpbx.Controls.Add(this.EntityCmbBx);
            this.grpbx.Controls.Add(this.FieldCmbBx);
            this.grpbx.Location = new System.Drawing.Point(4, 5);
            this.grpbx.Name = StringResources.Strings.FJXR3KWvpK(52594);
            this.grpbx.Size = new System.Drawing.Size(307, 154);
            this.grpbx.TabIndex = 11;
            this.grpbx.TabStop = false;
            // 
            // chkUserControl
            // 
            this.chkUserControl.AutoSize = true;
            this.chkUserControl.Location = new System.Drawing.Point(10, 100);
            this.chkUserControl.Name = StringResources.Strings.FJXR3KWvpK(52616);
            this.chkUserControl.Size = new System.Drawing.Size(124, 17);
            this.chkUserControl.TabIndex = 10;
            this.chkUserControl.Text = StringResources.Strings.FJXR3KWvpK(52642);
            this.chkUserControl.UseVisualStyleBackColor = true;
            this.chkUserControl.Visible = false;
            // 
            // cmdOpPay
            // 
            this.cmdOpPay.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdOpPay.AutoSize = true;
            this.cmdOpPay.BackColor = System.Drawing.SystemColors.ControlLight;
            this.cmdOpPay.Location = new System.Drawing.Point(10, 245);
            this.cmdOpPay.Name = StringResources.Strings.FJXR3KWvpK(52686);
            this.cmdOpPay.Size = new System.Drawing.Size(295, 23);
            this.cmdOpPay.TabIndex = 12;
            this.cmdOpPay.Text = StringResources.Strings.FJXR3KWvpK(52730);
            this.cmdOpPay.UseVisualStyleBackColor = false;
            this.cmdOpPay.Visible = false;
            this.cmdOpPay.Click += new System.EventHandler(this.cmdOpPay_Click);
            // 
            // cmdWasteInit
            // 
            this.cmdWasteInit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdWasteInit.BackColor = System.Drawing.SystemColors.ControlLight;
            this.cmdWasteInit.Location = new System.Drawing.Point(10, 219);
            this.cmdWasteInit.Name = StringResources.Strings.FJXR3KWvpK(52812);
            this.cmdWasteInit.Size = new System.Drawing.Size(295, 23);
            this.cmdWasteInit.TabIndex = 13;
            this.cmdWasteInit.Text = StringResources.Strings.FJXR3KWvpK(52834);
            this.cmdWasteInit.UseVisualStyleBackColor = false;
            this.cmdWasteInit.Visible = false;
            this.cmdWasteInit.Click += new System.EventHandler(this.cmdWasteInit_Click);
            // 
            // cmd03
            // 
            this.cmd03.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmd03.BackColor = System.Drawing.SystemColors.ControlLight;
            this.cmd03.Location = new System.Drawing.Point(10, 271);
            this.cmd03.Name = StringResources.Strings.FJXR3KWvpK(52896);
            this.cmd03.Size = new System.Drawing.Size(295, 23);
            this.cmd03.TabIndex = 14;
            this.cmd03.Text = StringResources.Strings.FJXR3KWvpK(52926);
            this.cmd03.UseVisualStyleBackColor = false;
            this.cmd03.Click += new System.EventHandler(this.cmd03_Click);
            // 
            // cmd07
            // 
            this.cmd07.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmd07.BackColor = System.Drawing.SystemColors.ControlLight;
            this.cmd07.Location = new System.Drawing.Point(10, 193);
            this.cmd07.Name = StringResources.Strings.FJXR3KWvpK(52978);
            this.cmd07.Size = new System.Drawing.Size(295, 23);
            this.cmd07.TabIndex = 15;
            this.cmd07.Text = StringResources.Strings.FJXR3KWvpK(52996);
            this.cmd07.UseVisualStyleBackColor = false;
            this.cmd07.Click += new System.EventHandler(this.cmd07_Click);
            // 
            // MergeFieldForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(315, 300);
            this.Controls.Add(this.cmd07);
            this.Controls.Add(this.cmd03);
            this.Controls.Add(this.cmdOpPay);
            this.Controls.Add(this.cmdWasteInit);
            this.Controls.Add(this.grpbx);
            this.Controls.Add(this.cmdTestButton);
            this.Font = new System.Drawing.Font(StringResources.Strings.FJXR3KWvpK(53050), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = StringResources.Strings.FJXR3KWvpK(53094);
            this.Text = StringResources.Strings.FJXR3KWvpK(53138);
            this.TopMost = true;
            this.grpbx.ResumeLayout(false);
            this.grpbx.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
