/*
 * Opportunity helpers built on the ACT! framework. They look up opportunities by exact field
 * value, convert statuses between text, enum and numbers, build ascending sort criteria, and fetch
 * the first linked contact or company. They also find sales processes and stages by name or
 * number, throwing when none matches, and can swap the Opportunities view's new-record toolbar
 * button for a lookalike. For that swap, Override_NewOpportunity stores a delegate and subscribes
 * OnViewEvent. OnViewEvent and OnToolStripItemAdded then replace the button by reflection and
 * detach themselves, and OnButtonClick invokes the stored delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;

using Act.Framework;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Serialization;
using Act.Framework.Opportunities;
using Act.Framework.Lookups;
using Act.Framework.Products;
using Act.Framework.ComponentModel;
using Act.Framework.Database;
using Act.Framework.Entities;
using Act.Framework.MutableEntities;

using Act.UI;

using Act.Shared.Collections;

namespace IxviVex
{
    /// <summary>
    /// An act class for Opportunities
    /// </summary>
    public partial class ActClass_Opportunities
    {
        #region OPPORTUNITY METHODS
        /// <summary>
        /// Builds one Equals criterion on the named field's column and runs
        /// LookupOpportunitiesReplace with it.
        /// </summary>
        public OpportunityLookup getOpportunitiesByField(string _SearchFieldName, object _SearchValue)
        {

            //first, check for the field name
            MutableEntityFieldDescriptor _FD = getFieldDescriptor(_SearchFieldName, true);
            // Without a descriptor no criteria column can be built, so the search is skipped and
            // null returned; callers must check for null before using the result.
            if (_FD == null)
            {
                return null;
            }

            // build the searchcriteria

            Criteria[] _Criteria = new Criteria[]
            {
                new Criteria(LogicalOperator.And, 0,0, 
                    framework.Lookups.GetCriteriaColumn(_FD), 
                    OperatorEnum.Equals, _SearchValue)
            };

            // The lookup is returned as the framework gives it; an empty match is not turned into
            // null here.
            OpportunityLookup _target = framework.Lookups.LookupOpportunitiesReplace(_Criteria);
            return _target;
        }

        /// <summary>
        /// Exact, case-sensitive text match: "open" or " Open" fall to the default branch.
        /// "Forecast", null, empty and any unknown text all give Forecast.
        /// </summary>
        public OpportunityStatus GetOpportunityStatus(string STATUS_STRING)
        {
            if (!string.IsNullOrEmpty(STATUS_STRING))
            {
                switch (STATUS_STRING)
                {
                    case "Open":
                        return OpportunityStatus.Open;

                    case "Lost":
                        return OpportunityStatus.Lost;

                    case "Sold":
                        return OpportunityStatus.Sold;

                    default:
                        return OpportunityStatus.Forecast;
                }
            }
            else
            {
                return OpportunityStatus.Forecast;
            }

        }

        /// <summary>
        /// One-element array sorting ascending on the named field; the descriptor is passed
        /// straight to SortCriteria without a null check.
        /// </summary>
        public SortCriteria[] SortByField(string _FieldName)
        {
            return new SortCriteria[] { new SortCriteria(
                getFieldDescriptor(_FieldName, true),
                System.ComponentModel.ListSortDirection.Ascending) };
        }
        /// <summary>
        /// Same result as SortByField("CreateDate"), built as a new array on each get.
        /// </summary>
        public SortCriteria[] SortByCreateDate
        {
            get
            {
                return new SortCriteria[] { new SortCriteria(
                getFieldDescriptor("CreateDate", true),
                System.ComponentModel.ListSortDirection.Ascending) };

            }
        }


        /// <summary>
        /// Takes the opportunity's contacts sorted by contact name and returns the first, or null
        /// when the list is null or empty. A null _Opportunity throws at the GetContacts call.
        /// </summary>
        public Contact getContact(Opportunity _Opportunity)
        {
            ContactList _ContactList;
            Contact _Contact;



            _ContactList = _Opportunity.GetContacts(context.Contacts.SortBy_ContactName);

            if (_ContactList != null)
            {
                if (_ContactList.Count > 0)
                {
                    _Contact = _ContactList[0];
                }
                else
                {
                    _Contact = null;
                }
            }
            else
            {
                _Contact = null;
            }
            return _Contact;
        }

        /// <summary>
        /// Same pattern as getContact, using the companies sorted by company name.
        /// </summary>
        public Company getCompany(Opportunity _Opportunity)
        {
            CompanyList _CompanyList;
            Company _Company;

            _CompanyList = _Opportunity.GetCompanies(context.Companies.SortBy_CompanyName);

            if (_CompanyList != null)
            {
                if (_CompanyList.Count > 0)
                {
                    _Company = _CompanyList[0];
                }
                else
                {
                    _Company = null;
                }
            }
            else
            {
                _Company = null;
            }
            return _Company;
        }
        #endregion
        #region PROCESS COLLECTIONS
        /// <summary>
        /// Linear scan returning the first process whose name matches exactly. It throws instead of
        /// returning null, so both getStage overloads that take a process name can throw from here
        /// too.
        /// </summary>
        public Process getProcess(string _ProcessName)
        {
            Process[] _Processes;
            int _i;
            Process _Process;

            bool _Test;

            _Processes = framework.Processes.ToArray();


            for (_i = 0; _i < _Processes.Length; _i++)
            {
                _Process = _Processes[_i];
                // With both operands typed as string, == compares the text, case-sensitively.
                _Test = ((string)_Process.Name == _ProcessName);
                if (_Test)
                {
                    return _Process;
                }
            }
            throw new Exception("getProcess error: no such process in Processes: " + _ProcessName);
        }

        /// <summary>
        /// Resolves the process by name, then the stage by name; either step throws when nothing
        /// matches.
        /// </summary>
        public Stage getStage(string _ProcessName, string _StageName)
        {
            Process _Process;
            Stage _Stage;
            _Process = getProcess(_ProcessName);
            _Stage = getStage(_Process, _StageName);
            return _Stage;
        }

        /// <summary>
        /// Scans stages in the order GetStages returns them and takes the first with an exactly
        /// equal Name; throws if none.
        /// </summary>
        public Stage getStage(Process _Process, string _StageName)
        {
            Stage[] _Stages;
            int _i;
            Stage _Stage;
            bool _Test;

            _Stages = _Process.GetStages();

            _i = 0;
            while (_i < _Stages.Length)
            {
                _Stage = _Stages[_i];
                _Test = _Stage.Name == _StageName;
                if (_Test)
                {
                    return _Stage;
                }
                _i++;
            }
            throw new Exception(string.Format("getStage error: No such stage: in process: {0}", _Process.Name, _StageName));
        }

        /// <summary>
        /// Resolves the process by name, then the stage by number; either step can throw.
        /// </summary>
        public Stage getStage(string _ProcessName, int _StageNumber)
        {
            Process _Process;
            Stage _Stage;
            _Process = getProcess(_ProcessName);
            _Stage = getStage(_Process, _StageNumber);
            return _Stage;
        }

        /// <summary>
        /// Matches on each stage's Number property, not its array position: asking for 3 returns
        /// the stage whose Number is 3, wherever it sits in the array.
        /// </summary>
        public Stage getStage(Process _Process, int _StageNumber)
        {
            Stage[] _Stages;
            int _i;
            Stage _Stage;
            bool _Test;

            _Stages = _Process.GetStages();

            _i = 0;
            while (_i < _Stages.Length)
            {
                _Stage = _Stages[_i];
                _Test = (_Stage.Number == _StageNumber);
                if (_Test)
                {
                    return _Stage;
                }
                _i++;
            }
            throw new Exception(string.Format("getStage error: No such stage {1}, in process {0}", _Process.Name, _StageNumber));
        }
        #endregion
        #region NEW OPPORTUNITY OVERRIDE
        // a trick to allow override of the default button press
        // allowing this code to be portable and agnostic
        public void Override_NewOpportunity(NewOpportunityFunction NEW_OPP_FUNCTION)
        {
            // OnButtonClick reads this delegate later. The swap only happens if this runs before
            // the Opportunities view appears, and each call adds another ViewAppeared handler.
            newOpportunityFunction = NEW_OPP_FUNCTION;
            application.ViewAppeared += new ViewEventHandler(OnViewEvent);
        }

        /// <summary>
        /// Runs on every view appearance until the Opportunities view shows up. It then reaches the
        /// list view, its ToolStrip and the original new button through reflection.
        /// </summary>
        private void OnViewEvent(object sender, ViewEventArgs e)
        {

            if (e.View.InterfaceDisplayName() == "Opportunities")
            {
                //use reflection to make the instance of the toolstrip
                object _ListView = ActClass_Reflection.getMember(e.View, "ListView");
                ToolStrip _toolstrip = ActClass_Reflection.getMember(_ListView, "ToolStrip") as ToolStrip;
                // While subscribed, every item added to this strip, including the replacement
                // added below, calls OnToolStripItemAdded.
                _toolstrip.ItemAdded += new ToolStripItemEventHandler(OnToolStripItemAdded);

                //find the local toolstrip button
                ToolStripButton _New = ActClass_Reflection.getMember(_ListView, "insertNewToolStripButton") as ToolStripButton;

                if (_New != null)
                {
                    // replace the button with a lookalike button that calls the delegated function
                    ToolStripButton _ReplacementButton = new ToolStripButton(_New.Text, _New.Image);
                    _ReplacementButton.Size = _New.Size;
                    _ReplacementButton.Click += new EventHandler(OnButtonClick);

                    // Removing the original takes its built-in new-opportunity click action off
                    // the strip.
                    _toolstrip.Items.Remove(_New);
                    _toolstrip.Items.Add(_ReplacementButton);
                }

                //crush this handler for performance
                application.ViewAppeared -= new ViewEventHandler(OnViewEvent);
            }

        }

        // fire if the delegated function has been sent, call it
        private void OnButtonClick(object sender, EventArgs e)
        {
            // If no delegate was stored, the click does nothing, since the original button is
            // gone.
            if (newOpportunityFunction != null)
            {
                newOpportunityFunction();
            }
        }

        /// <summary>
        /// Reaches the active view's ParentView by reflection. If it exposes the original new
        /// button, the handler detaches itself from that strip and swaps the button the same way
        /// OnViewEvent does.
        /// </summary>
        private void OnToolStripItemAdded(object sender, ToolStripItemEventArgs e)
        {
            object _parentview = ActClass_Reflection.getMember(application.ActiveView, "ParentView");
            ToolStripButton _insertNewToolStripButton = ActClass_Reflection.getMember(_parentview, "insertNewToolStripButton") as ToolStripButton;

            if (_insertNewToolStripButton != null)
            {
                //find the toolstrip by reflection
                ToolStrip _toolstrip = ActClass_Reflection.getMember(_parentview, "ToolStrip") as ToolStrip;
                // The handler is detached only when the parent view's toolstrip was found.
                if (_toolstrip != null)
                {
                    //crush this handler for performance
                    _toolstrip.ItemAdded -= new ToolStripItemEventHandler(OnToolStripItemAdded);
                }

                ToolStripButton _ReplacementButton = new ToolStripButton(_insertNewToolStripButton.Text, _insertNewToolStripButton.Image);
                _ReplacementButton.Size = _insertNewToolStripButton.Size;
                _ReplacementButton.Click += new EventHandler(OnButtonClick);

                _toolstrip.Items.Remove(_insertNewToolStripButton);
                _toolstrip.Items.Add(_ReplacementButton);
            }
        }
        #endregion
        #region LOOKUP
        /// <summary>
        /// Uses this method's own table: 0 Open, 1 Forecast, 2 Lost, 3 Sold, anything else empty
        /// text. For example, 2 gives "Lost", which GetOpportunityStatus maps back to Lost, while 7
        /// gives "", which GetOpportunityStatus maps to Forecast.
        /// </summary>
        public string StatusNumberToString(int STATUSNUM)
        {
            string _status;
            int _status_number = STATUSNUM;
            switch (_status_number)
            {
                case 0:
                    _status = "Open";
                    break;
                case 1:
                    _status = "Forecast";
                    break;
                case 2:
                    _status = "Lost";
                    break;
                case 3:
                    _status = "Sold";
                    break;
                default:
                    _status = "";
                    break;
            }
            return _status;
        }

        #endregion
    }
}
