/*
 * Ties the Act! CRM host's logon and logoff lifecycle to the plugin's address and geocoding
 * features. OnLoad only subscribes to AfterLogon and BeforeLogoff; actapp_AfterLogon then builds
 * the ActUI, subscription, Google autocomplete and Addresses4act objects, adds menu items and,
 * when the subscription check passes, attaches timers, listeners and view hooks.
 * actapp_BeforeLogoff undoes that work, so every logon session starts from fresh objects. The menu
 * handlers read the host's current view or contact and pass the work to adr4act or the Google
 * classes.
 */
using System;
using Act.UI;
using Act.Framework.MutableEntities;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using Act.Framework;
using eibMRcQ0Ks0IoRspGg;
using static eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL;

namespace IxviVex
{
    public class ActPlugin : Act.UI.IPlugin
    {
        /// <summary>
        /// Recreated on each logon and cleared on logoff, so menu handlers that use it only work
        /// between those two events.
        /// </summary>
        ActUI               actclass;
        ActFramework        actfwk;
        ActApplication      actapp;

        Trial_Subsciption.ActClass_Subscriptions    sub;
        Google.APIs.Places_AutoComplete             google;
        Addresses4act adr4act;

        /// <summary>
        /// Created on logon with a 1000 ms interval but not started there; actapp_ViewLoaded starts
        /// it, and each tick refreshes the opportunity field listeners.
        /// </summary>
        Timer Listener_Refresh_Timer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnLoad(ActApplication actApp)
        {
            try
            {
                // Any exception here is shown in a message box with its stack trace instead of
                // being passed back to the host.
                this.actfwk = actApp.ActFramework;
                this.actapp = actApp;//nulled later
                this.actclass = null;//will be instantiated again later, nulled to avoid disposed object later
                this.actapp.AfterLogon += this.actapp_AfterLogon;
                this.actapp.BeforeLogoff += this.actapp_BeforeLogoff;//not nulled later
            }

            catch (Exception ex) { MessageBox.Show(ex.Message + Environment.NewLine + Environment.NewLine + ex.StackTrace, e4C95TCrIaf4yGe7oL.e6ehhpDAp(18986)); }
        }//!!OnLoad !OnLoad


        #region Event Handlers

        //Plugin context unload events
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void actapp_BeforeLogoff(object sender, EventArgs e)
        {
            // When ePeOpZXsx(480) is false, nothing is torn down and every object from the last
            // logon stays in place.
            if (ePeOpZXsx(480))
            {
                // The timer is stopped before it is disposed, so no tick runs against the adr4act
                // that is cleared below; a failure here is swallowed so that the rest of the
                // teardown still runs.
                try
                {
                    this.Listener_Refresh_Timer.Stop();
                    this.Listener_Refresh_Timer?.Dispose();
                    this.Listener_Refresh_Timer = null;
                }

                catch { };

                try { this.adr4act.Remove_FieldChanged_Listeners(); } catch { };

                this.adr4act = null;
                this.sub = null;

                IxviVex.Hooks.Addresses4Act_WindowHooks.Removehandlers();
                // Eight menu items are removed; two of these arguments (19190 and 19690) are the
                // same ones passed to CreateMenuItem for the subscription-only items in
                // actapp_AfterLogon.
                this.actclass.RemoveMenuItem(e4C95TCrIaf4yGe7oL.e6ehhpDAp(19046));
                this.actclass.RemoveMenuItem(e4C95TCrIaf4yGe7oL.e6ehhpDAp(19190));
                this.actclass.RemoveMenuItem(e4C95TCrIaf4yGe7oL.e6ehhpDAp(19354));
                this.actclass.RemoveMenuItem(e4C95TCrIaf4yGe7oL.e6ehhpDAp(19512));
                this.actclass.RemoveMenuItem(e4C95TCrIaf4yGe7oL.e6ehhpDAp(19690));
                this.actclass.RemoveMenuItem(e4C95TCrIaf4yGe7oL.e6ehhpDAp(19868));
                this.actclass.RemoveMenuItem(e4C95TCrIaf4yGe7oL.e6ehhpDAp(20028));
                this.actclass.RemoveMenuItem(e4C95TCrIaf4yGe7oL.e6ehhpDAp(20134));
                this.actclass = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void actapp_AfterLogon(object sender, EventArgs e)
        {
            // All setup depends on ePeOpZXsx(484); when it is false, actclass stays null after
            // OnLoad, and later menu or teardown code that uses it would get a null reference.
            if (ePeOpZXsx(484))
            {
                try
                {
                    this.actclass = new ActUI(this.actapp);
                    // These two menu items are added for every logon, whether or not the
                    // subscription is valid, so the configuration dialog is always reachable.
                    this.actclass.CreateMenuItem(e4C95TCrIaf4yGe7oL.e6ehhpDAp(20248), IxviVex.Properties.Resources.Product_Name, "", null, true);
                    this.actclass.CreateMenuItem(e4C95TCrIaf4yGe7oL.e6ehhpDAp(20354), e4C95TCrIaf4yGe7oL.e6ehhpDAp(20512), "", this.mnu_ConfigureAddresses, false);
                    this.sub                        = new IxviVex.Trial_Subsciption.ActClass_Subscriptions(this.actclass, e4C95TCrIaf4yGe7oL.e6ehhpDAp(20538));
                    this.google                     = new IxviVex.Google.APIs.Places_AutoComplete() { API_Key = IxviVex.Properties.Resources.K };
                    // adr4act shares the same actclass and sub instances, so a later reassignment
                    // of sub must also be copied into adr4act, as mnu_ConfigureAddresses does.
                    this.adr4act                    = new Addresses4act(this.actclass, this.sub);

                    // If the user record is not available yet, geocoding waits for a later view
                    // load in Actapp_ViewLoaded_AutoGeocodeMe instead of failing now.
                    var _curr = this.actclass.Users.GetMyRecord();
                    bool _currMe = _curr != null;

                    if(_currMe) { this.adr4act.GeocodeMe(_curr); }
                    else
                    {
                        this.actapp.ViewLoaded += this.Actapp_ViewLoaded_AutoGeocodeMe;
                    }

                    this.Listener_Refresh_Timer     = new Timer() { Interval = 1000 };

                    // The remaining menu items, the timer tick handler, the field listeners and
                    // the window hooks are attached only when sub.IsValid(true, 7) returns true.
                    if (this.sub.IsValid(true, 7))
                    {
                        this.actclass.CreateMenuItem(e4C95TCrIaf4yGe7oL.e6ehhpDAp(20560), e4C95TCrIaf4yGe7oL.e6ehhpDAp(20704), "", this.mnu_LookupAddress, false);
                        this.actclass.CreateMenuItem(e4C95TCrIaf4yGe7oL.e6ehhpDAp(20736), e4C95TCrIaf4yGe7oL.e6ehhpDAp(20896), "", this.mnu_GeocodeCurrentContact, true);
                        this.actclass.CreateMenuItem(e4C95TCrIaf4yGe7oL.e6ehhpDAp(20944), e4C95TCrIaf4yGe7oL.e6ehhpDAp(21122), "", this.mnu_GeocodeUsers, false);
                        this.actclass.CreateMenuItem(e4C95TCrIaf4yGe7oL.e6ehhpDAp(21160), e4C95TCrIaf4yGe7oL.e6ehhpDAp(21274), "", this.menuFunction_LookupRange, true);
                        this.actclass.CreateMenuItem(e4C95TCrIaf4yGe7oL.e6ehhpDAp(19690), "Geocode Current Lookup", "", this.mnu_GeocodeCurrentLookup, false);
                        this.actclass.CreateMenuItem(e4C95TCrIaf4yGe7oL.e6ehhpDAp(19190), "Product Registration", "", this.mnu_Subscribe, true);

                        this.Listener_Refresh_Timer.Tick += this.Listener_Refresh_Timer_Tick;
                        this.adr4act.Add_FieldChanged_Listeners();
                        IxviVex.Hooks.Addresses4Act_WindowHooks.Addhandlers();
                        // Removing a handler before adding it keeps one subscription even when
                        // this code runs more than once, for example on a second logon or after
                        // mnu_ConfigureAddresses has already attached it.
                        this.actapp.ViewLoaded -= this.actapp_ViewLoaded;
                        this.actapp.ViewLoaded += this.actapp_ViewLoaded;
                        this.actapp.CurrentContactChanged -= Actapp_CurrentContactChanged;
                        this.actapp.CurrentContactChanged += Actapp_CurrentContactChanged;
                    }
                }

                catch (Exception ex) { MessageBox.Show(ex.Message + Environment.NewLine + Environment.NewLine + ex.StackTrace, e4C95TCrIaf4yGe7oL.e6ehhpDAp(21312)); }
            }
        }//AfterLogon

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Actapp_CurrentContactChanged(object sender, EventArgs e)
        {
            // A contact change can leave no current contact, so the null check comes first; -=
            // then += means selecting the same contact again does not add a second FieldChanged
            // subscription.
            if(this.actapp.ApplicationState.CurrentContact != null)
            {
                this.actapp.ApplicationState.CurrentContact.Fields.FieldChanged -= Fields_FieldChanged;
                this.actapp.ApplicationState.CurrentContact.Fields.FieldChanged += Fields_FieldChanged;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Fields_FieldChanged(string fieldName)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Actapp_ViewLoaded_AutoGeocodeMe(object sender, ViewEventArgs e)
        {
            // Runs on every view load until the user record is found; the handler then removes
            // itself, so GeocodeMe runs once for each logon that took this path.
            if(e.View.InterfaceDisplayName() == e4C95TCrIaf4yGe7oL.e6ehhpDAp(21378))
            {
                var _curr = this.actclass.Users.GetMyRecord();
                bool _currMe = _curr != null;

                if(_currMe)
                {
                    this.actapp.ViewLoaded -= this.Actapp_ViewLoaded_AutoGeocodeMe;
                    this.adr4act.GeocodeMe(_curr);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Listener_Refresh_Timer_Tick(object sender, EventArgs e)
        {
            // Runs once a second after actapp_ViewLoaded has started the timer, and keeps running
            // until logoff stops it.
            this.adr4act.Refresh_Opportunity_FieldChange_Listeners();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void actapp_ViewLoaded(object sender, ViewEventArgs e)
        {
            // Only these four views restart the timer; all other views leave it in its current
            // state.
            if (e.View.InterfaceDisplayName() == e4C95TCrIaf4yGe7oL.e6ehhpDAp(21410)
                || e.View.InterfaceDisplayName() == e4C95TCrIaf4yGe7oL.e6ehhpDAp(21442) || e.View.InterfaceDisplayName() == e4C95TCrIaf4yGe7oL.e6ehhpDAp(21474)
                || e.View.InterfaceDisplayName() == e4C95TCrIaf4yGe7oL.e6ehhpDAp(21502))
            {
                // Stop followed by Start restarts the 1000 ms countdown, so the first refresh
                // comes one full interval after the matching view has loaded.
                this.Listener_Refresh_Timer.Stop();
                this.Listener_Refresh_Timer.Start();
            }
        }
        #endregion


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnUnLoad()
        {
            // Only clears references; the event subscriptions made in OnLoad and on logon are not
            // removed here.
            this.actapp = null;
            this.actfwk = null;

            this.actclass          = null;
        }

        #region Menu functions

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void mnu_LookupAddress(string urn)
        {
            if(ePeOpZXsx(488))
            {
                // One session token covers the autocomplete request and the details request that
                // follows it; a new token is made only when the last lookup cleared it.
                if (String.IsNullOrEmpty(this.google.session_token))
                {
                    this.google.session_token = Google.APIs.Places_AutoComplete.new_uuid();
                }
                this.google.limit_to_country = Google.Models.Google_Countries.Get_CountryCode(e4C95TCrIaf4yGe7oL.e6ehhpDAp(21542));
                this.google.radius = 1000;
                // The search text is the current contact's company, with a 1000 m radius and
                // limited to one country code.
                this.google.Input = this.actapp.ApplicationState.CurrentContact.Company;

                var places = this.google.SendRequest();
                var fac = new Google.Forms.frmAutocompleteResults(this.google, places, this.sub.Is_Trial, this.sub.Trial_Expiry_Days, false);
                bool dorecieveadr = (fac.ShowDialog() == DialogResult.OK);

                // If the dialog is cancelled, the session token is kept and the next lookup reuses
                // it.
                if (dorecieveadr)
                {
                    var s       = new Google.APIs.Places_Details(this.google.API_Key);
                    s.place_id  = fac.Selected_Prediction.place_id;
                    s.session_token = this.google.session_token;
                    var sr      = s.SendRequest();
                    // Clearing the token after the details request makes the next lookup start a
                    // new session.
                    this.google.session_token = "";
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void mnu_ConfigureAddresses(string urn)
        {
            // The dialog opens only when ePeOpZXsx(492) returns false; when adr4act is null (no
            // completed logon), an error message is shown instead.
            if (!ePeOpZXsx(492))
            {
                if(this.adr4act != null)
                {
                    Google_API.Forms.frmConfiguration _f = new Google_API.Forms.frmConfiguration(actclass, this.adr4act.settings, this.sub);
                    bool _doreturnsettings = _f.ShowDialog() == DialogResult.OK;

                    if (_doreturnsettings)
                    {
                        // The dialog may return a new subscription object, so it replaces the
                        // plugin's copy and the copy held by adr4act to keep them in step.
                        this.sub = _f.sub;
                        this.adr4act.sub = _f.sub;
                        this.adr4act.settings = _f.Settings;
                        // The language goes to adr4act's own google instance, not to the one this
                        // class uses for mnu_LookupAddress.
                        this.adr4act.google.language = _f.Settings.Language_Code;

                        // Reattaching here switches on the timer and view hooks even when the
                        // subscription was not valid at logon; -= then += keeps a single
                        // subscription if they were already attached.
                        this.Listener_Refresh_Timer.Tick -= this.Listener_Refresh_Timer_Tick;
                        this.Listener_Refresh_Timer.Tick += this.Listener_Refresh_Timer_Tick;
                        this.actapp.ViewLoaded -= this.actapp_ViewLoaded;
                        this.actapp.ViewLoaded += this.actapp_ViewLoaded;
                        this.adr4act.Refresh_FieldChanged_Listeners();
                    }
                }

                else
                {
                    MessageBox.Show(e4C95TCrIaf4yGe7oL.e6ehhpDAp(21564), e4C95TCrIaf4yGe7oL.e6ehhpDAp(21634), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void mnu_GeocodeCurrentContact(string urn)
        {
            this.adr4act.Geocode_Record(this.actapp.ApplicationState.CurrentContact);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void mnu_GeocodeCurrentLookup(string urn)
        {
            // Works only when the current view has a non-blank display name; the prefixes are
            // tested in order, the first match decides which lookup list is geocoded, and an
            // unmatched view does nothing.
            if(eibMRcQ0Ks0IoRspGg.e4C95TCrIaf4yGe7oL.ePeOpZXsx(496))
            {
                string _viewinterfacedisplayname = this.actapp.CurrentView.InterfaceDisplayName();
                bool _iscontact = !String.IsNullOrWhiteSpace(_viewinterfacedisplayname);

                if(_iscontact)
                {
                    if (_viewinterfacedisplayname.StartsWith(e4C95TCrIaf4yGe7oL.e6ehhpDAp(21688)))
                    {
                        adr4act.Geocode_Lookup(this.actapp.ApplicationState.CurrentContactList, e4C95TCrIaf4yGe7oL.e6ehhpDAp(21706));
                    }

                    else if (_viewinterfacedisplayname.StartsWith(e4C95TCrIaf4yGe7oL.e6ehhpDAp(21724)))
                    {
                        adr4act.Geocode_Lookup(this.actapp.ApplicationState.CurrentCompanyList, e4C95TCrIaf4yGe7oL.e6ehhpDAp(21742));
                    }

                    else if (_viewinterfacedisplayname.StartsWith(e4C95TCrIaf4yGe7oL.e6ehhpDAp(21760)))
                    {
                        adr4act.Geocode_Lookup(this.actapp.ApplicationState.CurrentGroupList, e4C95TCrIaf4yGe7oL.e6ehhpDAp(21774));
                    }

                    else if (_viewinterfacedisplayname.StartsWith(e4C95TCrIaf4yGe7oL.e6ehhpDAp(21788)))
                    {
                        adr4act.Geocode_Lookup(this.actapp.ApplicationState.CurrentOpportunityList, e4C95TCrIaf4yGe7oL.e6ehhpDAp(21814));
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void mnu_GeocodeUsers(string urn)
        {
            this.adr4act.Geocode_MyRecords();
        }

        //not used
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void mnu_Subscribe(string urn)
        {
            // Opens the registration dialog with the shared actclass and sub; the dialog result is
            // not used any further.
            Trial_Subsciption.frmProductRegistration f = new IxviVex.Trial_Subsciption.frmProductRegistration(IxviVex.Properties.Resources.Product_Name, this.actclass, this.sub);
            bool returnOK = f.ShowDialog() == DialogResult.OK;
        }        

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void menuFunction_LookupRange(string urn)
        {
            if (ePeOpZXsx(500))
            {
                string _viewname = this.actapp.CurrentView.InterfaceDisplayName();

                // Each branch accepts either of two exact view names; a view that matches none of
                // the four pairs does nothing.
                if (_viewname == e4C95TCrIaf4yGe7oL.e6ehhpDAp(21840) || _viewname == e4C95TCrIaf4yGe7oL.e6ehhpDAp(21872))
                {
                    this.adr4act.doLookupPostcodeRange_Contact();
                }

                else if (_viewname == e4C95TCrIaf4yGe7oL.e6ehhpDAp(21900) || _viewname == e4C95TCrIaf4yGe7oL.e6ehhpDAp(21932))
                {
                    this.adr4act.doLookupPostcodeRange_Company();
                }

                else if (_viewname == e4C95TCrIaf4yGe7oL.e6ehhpDAp(21960) || _viewname == e4C95TCrIaf4yGe7oL.e6ehhpDAp(21988))
                {
                    this.adr4act.doLookupPostcodeRange_Group();
                }

                else if (_viewname == e4C95TCrIaf4yGe7oL.e6ehhpDAp(22012) || _viewname == e4C95TCrIaf4yGe7oL.e6ehhpDAp(22052))
                {
                    this.adr4act.doLookupPostcodeRange_Opportunity();   
                }
            }
        }//menuFunction_LookupRange

        #endregion Menu functions

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetUrl(string _key, string query, bool onlyCompany)
        {
            string url;

            // One substring of the query is replaced before it is put into a URL template.
            query = query.Replace(e4C95TCrIaf4yGe7oL.e6ehhpDAp(22088), e4C95TCrIaf4yGe7oL.e6ehhpDAp(22094));

            if (onlyCompany)
            {
                // The template gets the query as {0} and the key as {1}; onlyCompany selects which
                // of the two templates is used.
                url = String.Format(e4C95TCrIaf4yGe7oL.e6ehhpDAp(22100), query, _key);
            }
            else
            {
                url = String.Format(e4C95TCrIaf4yGe7oL.e6ehhpDAp(22450), query, _key);
            }

            return url;
        }//GetUrl


    }//Class definition
}//Namespace
