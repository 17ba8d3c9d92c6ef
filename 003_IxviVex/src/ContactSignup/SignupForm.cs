/*
 * Collects a contact's company, names, email, phone, industry, country and date in a dialog, then
 * adds the contact to Salesforce through its REST API and saves a company profile on success.
 * AddButton_Click drives the flow in a fixed order: ValidateChildren runs the Validating handlers,
 * the user confirms, a password-grant token request returns an access token and instance URL, and
 * a second POST creates the Contact record with that token. ParseValue pulls the values out of
 * both responses. The shared settings field decides the proxy for both requests and whether error
 * boxes include stack traces. The static helpers at the end each cast object arguments to one
 * framework type and make a single property or method call.
 */
using IxviVex;
using IxviVex.CompanyProfile;
using Act.Framework.Contacts;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web;
using System.Windows.Forms;

namespace ContactSignup
{

    /// <summary>
    /// InitializeComponent builds the layout and wires the events. AutoValidate is
    /// EnableAllowFocusChange, so a failing Validating handler shows its error icon but still lets
    /// focus move; errors block the add only through the ValidateChildren call in AddButton_Click.
    /// </summary>
    internal class SignupForm : Form
    {

        /// <summary>
        /// Read by AddButton_Click for the proxy choice (DefaultProxySettings, Proxy_Server,
        /// Proxy_Port, Proxy_Username, Proxy_Password) and for DebugMode, which appends stack
        /// traces to error messages.
        /// </summary>
        private IxviVex.PrinoLio_Settings settings;
        /// <summary>
        /// Container created in InitializeComponent that owns errorProvider, so disposing it in
        /// Dispose also disposes the error provider.
        /// </summary>
        private System.ComponentModel.IContainer components;


        #region "Validation"

        /// <summary>
        /// Validating handler for the company, first name, last name, email, phone, country and
        /// industry controls. Only null or empty text is rejected, so a value of spaces passes. For
        /// the DropDownList industry box, Text stays empty until an item is picked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ValidateRequiredField(object sender, CancelEventArgs e)
        {
            // Validate the text box and combo box return of empty string.
            Control myControl = sender as Control;
            // The "as" cast yields null for a sender that is not a Control, and the handler then
            // accepts it without setting any error.
            if (myControl == null)
            {
                return;
            }
            // Check to Confirm that the field is not empty
            if (!String.IsNullOrEmpty(myControl.Text))
            {
                // Clear the error, if any, in the error provider.
                errorProvider.SetError(myControl, "");
            }
            else
            {
                // Set the error and cancel the event so the user corrects the value.
                errorProvider.SetError(myControl, "This field is required.");
                // A cancelled Validating makes ValidateChildren return false, so AddButton_Click
                // stops before any dialog or network call.
                e.Cancel = true;
            }
        }

        #endregion


        #region "Save/Cancel"

        /// <summary>
        /// Closes the dialog without adding anything.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CancelButton_Click(object sender, EventArgs e)
        {

            // When the form is shown with ShowDialog, setting DialogResult already ends the
            // dialog. Close also covers the case where the form is shown modeless.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        // Reads the value that follows the given key in a service response.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ParseValue(string txt, string sDelimiter)
        {
            // Find the open delimiter
            string openDelimiter = string.Format("[{0}]:", sDelimiter);
            // Move the parse start position to the end of the open delimiter
            int iParseStart = txt.IndexOf(openDelimiter) + openDelimiter.Length;
            // Extract data from between the opening and closing delimiters
            return txt.Substring(iParseStart, (txt.IndexOf("]", iParseStart)) - iParseStart);
        }

        /// <summary>
        /// Keeps the date box in step with the checkbox. While "use today" is checked the box is
        /// disabled, and ValidateDate accepts it empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UseTodayCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // A disabled control cannot take focus, so the user cannot type a date while today's
            // date is chosen.
            dateTextBox.Enabled = !useTodayCheckBox.Checked;
        }

        /// <summary>
        /// Validating handler for the date box. It sets or clears only the error icon and never
        /// sets e.Cancel, so a blank date does not make ValidateChildren fail.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ValidateDate(object sender, CancelEventArgs e)
        {
            // A date is demanded only when the checkbox is cleared. With the box checked, any
            // text, including none, clears the error.
            if (!useTodayCheckBox.Checked && string.IsNullOrEmpty(dateTextBox.Text))
            {
                errorProvider.SetError(dateTextBox, "Please enter a date.");
            }
            else
            {
                errorProvider.SetError(dateTextBox, "");
            }
        }

        // Creates the contact in Salesforce and saves the company profile.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddButton_Click(object sender, EventArgs e)
        {

            // Declared outside the try so the finally block can close it. It stays null when
            // validation fails or the user cancels the confirmation.
            IxviVex.MM_RequestProgress activityProgress = null;

            try
            {
                // The handler blocks the UI thread with synchronous web calls. Disabling the whole
                // form stops a second click from starting a parallel add, and the finally block
                // re-enables it on every path, including the early return.
                Enabled = false;
                // Runs every Validating handler of the child controls. A false result skips
                // straight to the finally block with no message.
                if (ValidateChildren())
                {

                    string sMsg1 = "Add this contact to Salesforce?";
                    if (!IsBlank(emailTextBox.Text))
                    {
                        // The confirmation names the email when one is present. Otherwise it uses
                        // the generic question above.
                        sMsg1 = "Add the contact " + emailTextBox.Text + " to Salesforce?";
                    }
                    // Returning inside the try still runs the finally block, which re-enables the
                    // form. activityProgress is still null at this point, so nothing is closed.
                    if (ShowMessage(sMsg1, "Add Contact", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.Cancel) return;

                    activityProgress = new IxviVex.MM_RequestProgress();
                    activityProgress.Show();
                    // Refresh paints the progress window now, because the following requests hold
                    // the UI thread and no paint messages would be handled until they finish.
                    activityProgress.Refresh();
                    try
                    {

                        int leadRating = 50;

                        string sfUsername = "YOUR_SALESFORCE_USERNAME";
                        string sfPassword = "YOUR_SALESFORCE_PASSWORD";
                        string sfSecurityToken = "YOUR_SALESFORCE_SECURITY_TOKEN";
                        string sfClientId = "YOUR_CLIENT_ID";
                        string sfClientSecret = "YOUR_CLIENT_SECRET";
                        string loginUrl = "https://login.salesforce.com";
                        string tokenPath = "/services/oauth2/token";
                        // Appended to the instance_url returned by the token call, so the record
                        // is created on whichever instance the login response names.
                        string contactPath = "/services/data/v23.0/sobjects/Contact/";

                        // Form body for the OAuth password grant. The username and password are
                        // URL-encoded, while the security token is appended directly after the
                        // encoded password with no separator. The client id and secret are
                        // inserted as they stand.
                        string tokenBody = string.Format("grant_type=password&client_id={0}&client_secret={1}&username={2}&password={3}{4}&Content-Type=application/x-www-form-urlencoded",
                            sfClientId, sfClientSecret, HttpUtility.UrlEncode(sfUsername), HttpUtility.UrlEncode(sfPassword), sfSecurityToken);
                        // In string.Format, the doubled braces emit the literal { and } of the
                        // JSON object. Each {n} takes the nth argument below, for example {0} the
                        // phone text, {1} the email, {5} the last name, {7} the first name, {4}
                        // the empty string (so MobilePhone is sent blank) and {9} the selected
                        // industry item's Value. Text is inserted exactly as typed.
                        string contactTemplate = "{{\"LastName\":\"{5}\",\"FirstName\":\"{7}\",\"Work_Contact_Type__c\":\"{9}\",\"Phone\":\"{0}\",\"MobilePhone\":\"{4}\",\"Email\":\"{1}\",\"Country__c\":\"{3}\",\"LeadSource\":\"{6}\"}}";
                        // The industry combo is a DropDownList whose SelectedItem must be a
                        // IxviVex.ListItem. A null or other item throws here, and the surrounding
                        // catch reports it as a connection failure.
                        string contactJson = string.Format(contactTemplate, phoneTextBox.Text, emailTextBox.Text,
                            DateTime.Today.ToString("yyyy-MM-dd"), countryTextBox.Text,
                            "", lastNameTextBox.Text,
                            countryTextBox.Text, firstNameTextBox.Text, companyTextBox.Text,
                            ((IxviVex.ListItem)industryComboBox.SelectedItem).Value, leadRating,
                            useTodayCheckBox.Checked ? "TODAY" : dateTextBox.Text
                            );

                        // Process authentication token
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;


                        //Salesforce instance
                        OAuthSession sInstance = new OAuthSession();

                        #region token

                        Stream reqStream;
                        // First request: it posts the credentials to the login endpoint to obtain
                        // the token and instance URL that the contact request needs.
                        var request = (WebRequest)WebRequest.Create(loginUrl + tokenPath);
                        request.ContentType = "application/x-www-form-urlencoded";
                        request.Method = "POST";

                        // Proxy choice. With default settings the system proxy is used. Otherwise
                        // a configured server gets its own WebProxy, and with no server the
                        // request keeps whatever proxy WebRequest gave it.
                        if (settings.DefaultProxySettings)
                        {
                            request.Proxy = WebRequest.DefaultWebProxy;
                        }
                        else
                        {
                            if (!String.IsNullOrEmpty(settings.Proxy_Server))
                            {
                                // The WebProxy is built from the configured host and port. Network
                                // credentials are attached only when a proxy username is set.
                                var proxyCredentials = new WebProxy(settings.Proxy_Server, settings.Proxy_Port);
                                if (settings.DefaultProxySettings)
                                {
                                    proxyCredentials.UseDefaultCredentials = true;
                                }
                                else if (!String.IsNullOrEmpty(settings.Proxy_Username))
                                {
                                    proxyCredentials.Credentials = new NetworkCredential(settings.Proxy_Username, settings.Proxy_Password);
                                }
                                request.Proxy = proxyCredentials;
                            }
                        }
                        // The body is encoded as ASCII, so each character becomes one byte and
                        // ContentLength equals the string length. For example, a 150-character
                        // body sends 150 bytes.
                        byte[] tokenBytes = Encoding.ASCII.GetBytes(tokenBody);
                        request.ContentLength = tokenBytes.Length;

                        // Opening the request stream starts the connection. This call is outside
                        // the try at 186, so a DNS, TLS or proxy failure here lands in the "Could
                        // not add the contact" handler.
                        reqStream = request.GetRequestStream();
                        reqStream.Write(tokenBytes, 0, tokenBytes.Length); reqStream.Close();

                        // This try covers reading the token response and the whole contact
                        // creation. Any exception not caught further in, including a WebException
                        // from a rejected login, is shown as "Could not connect to Salesforce".
                        try
                        {
                            // For HTTP requests, an error status such as a failed login raises a
                            // WebException instead of returning a response.
                            WebResponse response = request.GetResponse();

                            if (response != null)
                            {
                                var sReader = new StreamReader(response.GetResponseStream());
                                string tokenResponse = sReader.ReadToEnd().Trim();
                                sInstance = new OAuthSession();
                                // ParseValue builds "[key]:" and returns the text from just after
                                // it up to the next ']'. For "[id]:42]" and key "id", the
                                // delimiter "[id]:" (length 5) is found at 0, so the start is 5;
                                // the next ']' is at 7, giving Substring(5, 2) = "42".
                                sInstance.instance_url = ParseValue(tokenResponse, "instance_url");
                                sInstance.access_token = ParseValue(tokenResponse, "access_token");

                                #endregion token
                                #region create record
                                // Second request: it posts the contact JSON to the instance
                                // returned above, with the access token sent as a Bearer
                                // authorization header.
                                var webrequest = WebRequest.Create(sInstance.instance_url + contactPath);

                                webrequest.Headers.Add("Authorization", "Bearer " + sInstance.access_token);
                                webrequest.ContentType = "application/json";
                                webrequest.Method = "POST";

                                // Same proxy rules as the token request, applied to the second
                                // request.
                                if (settings.DefaultProxySettings)
                                {
                                    webrequest.Proxy = WebRequest.DefaultWebProxy;
                                }
                                else
                                {
                                    if (!String.IsNullOrEmpty(settings.Proxy_Server))
                                    {
                                        var proxyCredentials = new WebProxy(settings.Proxy_Server, settings.Proxy_Port);
                                        if (settings.DefaultProxySettings)
                                        {
                                            proxyCredentials.UseDefaultCredentials = true;
                                        }
                                        else if (!String.IsNullOrEmpty(settings.Proxy_Username))
                                        {
                                            proxyCredentials.Credentials = new NetworkCredential(settings.Proxy_Username, settings.Proxy_Password);
                                        }
                                        webrequest.Proxy = proxyCredentials;
                                    }
                                }
                                // ContentLength must be set before GetRequestStream and must match
                                // the number of bytes written, or the request fails.
                                byte[] contactBytes = Encoding.ASCII.GetBytes(contactJson);
                                webrequest.ContentLength = contactBytes.Length;
                                Stream webpostStream = webrequest.GetRequestStream();
                                webpostStream.Write(contactBytes, 0, contactBytes.Length); webpostStream.Close();

                                try
                                {
                                    // An error status from the create call raises a WebException,
                                    // which is caught at 273 and reported with Salesforce's
                                    // errorCode and message.
                                    WebResponse webresponse = webrequest.GetResponse();

                                    if (webresponse != null)
                                    {
                                        var reader = new StreamReader(webresponse.GetResponseStream());
                                        string contactResponse = reader.ReadToEnd().Trim();
                                        ApiResponse response31 = new ApiResponse();
                                        // The value after "[success]:" must be exactly the
                                        // lowercase text "true". Any other text, such as "True",
                                        // takes the failure branch.
                                        response31.status = ParseValue(contactResponse, "success");
                                        if (response31.status == "true")
                                        {
                                            // The contact already exists in Salesforce at this
                                            // point. Any exception from saving the local profile
                                            // is swallowed, so the success message and Close still
                                            // happen.
                                            try
                                            {
                                                CompanyProfile2 profile = new CompanyProfile2();
                                                profile.Company = companyTextBox.Text;
                                                profile.SetAddress(firstNameTextBox.Text);
                                                profile.SetWebsite(lastNameTextBox.Text);
                                                profile.Email = emailTextBox.Text;
                                                profile.Phone = phoneTextBox.Text;
                                                profile.Country = countryTextBox.Text;
                                                profile.Industry = industryComboBox.Text;
                                                profile.SetNotes(dateTextBox.Text);
                                                // Writes the filled profile out through
                                                // CompanyProfile2's own XML saving.
                                                profile.SaveToXml();
                                            }
                                            catch
                                            {
                                            }
                                            ShowMessage("The contact was added to Salesforce.", "Add Contact", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                            // After a success the dialog closes. Every failure
                                            // path leaves it open, so the user can correct the
                                            // fields and press Add again.
                                            Close();
                                        }
                                        else
                                        {
                                            // Failure details are pulled from the same response
                                            // text by key and shown together with the status that
                                            // was read.
                                            response31.error = ParseValue(contactResponse, "errors");
                                            response31.returnvalue = ParseValue(contactResponse, "id");

                                            MessageBox.Show("Salesforce could not add the contact."
                                                + string.Format("\r\nError: {0}\r\nStatus: {1}\r\nId: {2}", response31.error, response31.status, response31.returnvalue),
                                                "Add Contact", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                        }
                                    }
                                }
                                catch (WebException ex)
                                {
                                    // The error body comes from the response attached to the
                                    // WebException, read the same way as a successful response.
                                    var sResponse = new StreamReader(ex.Response.GetResponseStream());
                                    // TrimStart and TrimEnd strip every leading '[' and every
                                    // trailing ']' character before the keys are searched.
                                    string errorResponse = sResponse.ReadToEnd().Trim().TrimStart('[').TrimEnd(']');

                                    ApiError response32 = new ApiError();
                                    response32.errorCode = ParseValue(errorResponse, "errorCode");
                                    response32.message = ParseValue(errorResponse, "message");

                                    // The message is shown first and the error code follows in
                                    // parentheses.
                                    ShowMessage("Salesforce returned an error: " + response32.message + " (" + response32.errorCode + ")", "Salesforce", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                }
                            }
                        }
                        catch (System.Exception ex)
                        {
                            // In DebugMode the stack trace is appended after a blank line.
                            // Otherwise only the exception message is shown.
                            MessageBox.Show("Could not connect to Salesforce: "
                                + ex.Message
                                + (settings.DebugMode ? "\r\n\r\n" + ex.StackTrace : ""),
                                "Salesforce", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }
                        #endregion
                    }
                    catch (System.Exception ex)
                    {
                        // Catches failures from building the contact JSON, including the cast of
                        // the industry item to IxviVex.ListItem, and from sending the token
                        // request body.
                        MessageBox.Show("Could not add the contact: "
                            + ex.Message
                            + (settings.DebugMode ? "\r\n\r\n" + ex.StackTrace : ""),
                            "Add Contact", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }
            }
            catch { }
            finally
            {
                // Runs on every exit path, including the early return and exceptions swallowed by
                // the outer catch.
                Enabled = true;
                if (activityProgress != null)
                {
                    // Closing the progress window is wrapped in its own try, so a failure there
                    // cannot escape the finally block.
                    try { activityProgress.Close(); }
                    catch { }
                }
            }
        }

        #endregion

        #region "Designer"

        /// <summary>
        /// Standard form disposal. Only managed components are released, and only when disposing is
        /// true; base.Dispose runs in both cases.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.
        // Do not modify it using the code editor.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignupForm));
            this.firstNameLabel = new System.Windows.Forms.Label();
            this.lastNameLabel = new System.Windows.Forms.Label();
            this.emailLabel = new System.Windows.Forms.Label();
            this.phoneLabel = new System.Windows.Forms.Label();
            this.countryLabel = new System.Windows.Forms.Label();
            this.industryLabel = new System.Windows.Forms.Label();
            this.companyLabel = new System.Windows.Forms.Label();
            this.companyTextBox = new System.Windows.Forms.TextBox();
            this.firstNameTextBox = new System.Windows.Forms.TextBox();
            this.lastNameTextBox = new System.Windows.Forms.TextBox();
            this.emailTextBox = new System.Windows.Forms.TextBox();
            this.phoneTextBox = new System.Windows.Forms.TextBox();
            this.addButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.industryComboBox = new System.Windows.Forms.ComboBox();
            this.logoPictureBox = new System.Windows.Forms.PictureBox();
            this.fieldsPanel = new System.Windows.Forms.Panel();
            this.countryTextBox = new System.Windows.Forms.TextBox();
            this.useTodayCheckBox = new System.Windows.Forms.CheckBox();
            this.dateTextBox = new System.Windows.Forms.TextBox();
            this.dateLabel = new System.Windows.Forms.Label();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.headerPictureBox = new System.Windows.Forms.PictureBox();
            this.titleLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).BeginInit();
            this.fieldsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.headerPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // firstNameLabel
            // 
            this.firstNameLabel.AutoSize = true;
            this.firstNameLabel.Location = new System.Drawing.Point(7, 45);
            this.firstNameLabel.Name = "firstNameLabel";
            this.firstNameLabel.Size = new System.Drawing.Size(57, 13);
            this.firstNameLabel.TabIndex = 0;
            this.firstNameLabel.Text = "First Name";
            // 
            // lastNameLabel
            // 
            this.lastNameLabel.AutoSize = true;
            this.lastNameLabel.Location = new System.Drawing.Point(7, 71);
            this.lastNameLabel.Name = "lastNameLabel";
            this.lastNameLabel.Size = new System.Drawing.Size(58, 13);
            this.lastNameLabel.TabIndex = 1;
            this.lastNameLabel.Text = "Last Name";
            // 
            // emailLabel
            // 
            this.emailLabel.AutoSize = true;
            this.emailLabel.Location = new System.Drawing.Point(7, 97);
            this.emailLabel.Name = "emailLabel";
            this.emailLabel.Size = new System.Drawing.Size(35, 13);
            this.emailLabel.TabIndex = 2;
            this.emailLabel.Text = "Email";
            // 
            // phoneLabel
            // 
            this.phoneLabel.AutoSize = true;
            this.phoneLabel.Location = new System.Drawing.Point(7, 123);
            this.phoneLabel.Name = "phoneLabel";
            this.phoneLabel.Size = new System.Drawing.Size(38, 13);
            this.phoneLabel.TabIndex = 3;
            this.phoneLabel.Text = "Phone";
            // 
            // countryLabel
            // 
            this.countryLabel.AutoSize = true;
            this.countryLabel.Location = new System.Drawing.Point(7, 195);
            this.countryLabel.Name = "countryLabel";
            this.countryLabel.Size = new System.Drawing.Size(44, 13);
            this.countryLabel.TabIndex = 5;
            this.countryLabel.Text = "Country";
            // 
            // industryLabel
            // 
            this.industryLabel.AutoSize = true;
            this.industryLabel.Location = new System.Drawing.Point(7, 149);
            this.industryLabel.Name = "industryLabel";
            this.industryLabel.Size = new System.Drawing.Size(43, 13);
            this.industryLabel.TabIndex = 6;
            this.industryLabel.Text = "Industry";
            // 
            // companyLabel
            // 
            this.companyLabel.AutoSize = true;
            this.companyLabel.Location = new System.Drawing.Point(7, 19);
            this.companyLabel.Name = "companyLabel";
            this.companyLabel.Size = new System.Drawing.Size(51, 13);
            this.companyLabel.TabIndex = 7;
            this.companyLabel.Text = "Company";
            // 
            // companyTextBox
            // 
            this.companyTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.companyTextBox.Location = new System.Drawing.Point(102, 15);
            this.companyTextBox.Name = "companyTextBox";
            this.companyTextBox.Size = new System.Drawing.Size(321, 20);
            this.companyTextBox.TabIndex = 0;
            this.companyTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateRequiredField);
            // 
            // firstNameTextBox
            // 
            this.firstNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.firstNameTextBox.Location = new System.Drawing.Point(102, 41);
            this.firstNameTextBox.Name = "firstNameTextBox";
            this.firstNameTextBox.Size = new System.Drawing.Size(321, 20);
            this.firstNameTextBox.TabIndex = 1;
            this.firstNameTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateRequiredField);
            // 
            // lastNameTextBox
            // 
            this.lastNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.lastNameTextBox.Location = new System.Drawing.Point(102, 67);
            this.lastNameTextBox.Name = "lastNameTextBox";
            this.lastNameTextBox.Size = new System.Drawing.Size(321, 20);
            this.lastNameTextBox.TabIndex = 2;
            this.lastNameTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateRequiredField);
            // 
            // emailTextBox
            // 
            this.emailTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.emailTextBox.Location = new System.Drawing.Point(102, 93);
            this.emailTextBox.Name = "emailTextBox";
            this.emailTextBox.Size = new System.Drawing.Size(321, 20);
            this.emailTextBox.TabIndex = 3;
            this.emailTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateRequiredField);
            // 
            // phoneTextBox
            // 
            this.phoneTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.phoneTextBox.Location = new System.Drawing.Point(102, 119);
            this.phoneTextBox.Name = "phoneTextBox";
            this.phoneTextBox.Size = new System.Drawing.Size(321, 20);
            this.phoneTextBox.TabIndex = 4;
            this.phoneTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateRequiredField);
            // 
            // countryTextBox
            // 
            this.countryTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.countryTextBox.Location = new System.Drawing.Point(102, 191);
            this.countryTextBox.Name = "countryTextBox";
            this.countryTextBox.Size = new System.Drawing.Size(321, 20);
            this.countryTextBox.TabIndex = 5;
            this.countryTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateRequiredField);
            // 
            // addButton
            // 
            this.addButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.addButton.Location = new System.Drawing.Point(365, 382);
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(114, 23);
            this.addButton.TabIndex = 0;
            this.addButton.Text = "A&dd Contact...";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.AddButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.Location = new System.Drawing.Point(485, 382);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // industryComboBox
            // 
            this.industryComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.industryComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.industryComboBox.FormattingEnabled = true;
            this.industryComboBox.Location = new System.Drawing.Point(102, 145);
            this.industryComboBox.Name = "industryComboBox";
            this.industryComboBox.Size = new System.Drawing.Size(321, 21);
            this.industryComboBox.TabIndex = 6;
            this.industryComboBox.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateRequiredField);
            // 
            // logoPictureBox
            // 
            this.logoPictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.logoPictureBox.BackColor = System.Drawing.Color.White;
            this.logoPictureBox.Image = global::IxviVex.Properties.Resources.prinolio_logo_100;
            this.logoPictureBox.Location = new System.Drawing.Point(12, 59);
            this.logoPictureBox.Name = "logoPictureBox";
            this.logoPictureBox.Size = new System.Drawing.Size(100, 313);
            this.logoPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.logoPictureBox.TabIndex = 10;
            this.logoPictureBox.TabStop = false;
            // 
            // fieldsPanel
            // 
            this.fieldsPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fieldsPanel.BackColor = System.Drawing.Color.White;
            this.fieldsPanel.Controls.Add(this.useTodayCheckBox);
            this.fieldsPanel.Controls.Add(this.dateTextBox);
            this.fieldsPanel.Controls.Add(this.companyLabel);
            this.fieldsPanel.Controls.Add(this.firstNameLabel);
            this.fieldsPanel.Controls.Add(this.industryComboBox);
            this.fieldsPanel.Controls.Add(this.lastNameLabel);
            this.fieldsPanel.Controls.Add(this.emailLabel);
            this.fieldsPanel.Controls.Add(this.phoneLabel);
            this.fieldsPanel.Controls.Add(this.countryTextBox);
            this.fieldsPanel.Controls.Add(this.countryLabel);
            this.fieldsPanel.Controls.Add(this.phoneTextBox);
            this.fieldsPanel.Controls.Add(this.industryLabel);
            this.fieldsPanel.Controls.Add(this.emailTextBox);
            this.fieldsPanel.Controls.Add(this.companyTextBox);
            this.fieldsPanel.Controls.Add(this.lastNameTextBox);
            this.fieldsPanel.Controls.Add(this.firstNameTextBox);
            this.fieldsPanel.Controls.Add(this.dateLabel);
            this.fieldsPanel.Location = new System.Drawing.Point(118, 59);
            this.fieldsPanel.Name = "fieldsPanel";
            this.fieldsPanel.Size = new System.Drawing.Size(442, 313);
            this.fieldsPanel.TabIndex = 11;
            // 
            // useTodayCheckBox
            // 
            this.useTodayCheckBox.AutoSize = true;
            this.useTodayCheckBox.Location = new System.Drawing.Point(102, 263);
            this.useTodayCheckBox.Name = "useTodayCheckBox";
            this.useTodayCheckBox.Size = new System.Drawing.Size(231, 17);
            this.useTodayCheckBox.TabIndex = 10;
            this.useTodayCheckBox.Text = "Use today\'s date (using GMT time zone)";
            this.useTodayCheckBox.UseVisualStyleBackColor = true;
            this.useTodayCheckBox.CheckedChanged += new System.EventHandler(this.UseTodayCheckBox_CheckedChanged);
            // 
            // dateTextBox
            // 
            this.dateTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.dateTextBox.Location = new System.Drawing.Point(102, 237);
            this.dateTextBox.Name = "dateTextBox";
            this.dateTextBox.Size = new System.Drawing.Size(321, 20);
            this.dateTextBox.TabIndex = 9;
            this.dateTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateDate);
            // 
            // dateLabel
            // 
            this.dateLabel.Location = new System.Drawing.Point(7, 237);
            this.dateLabel.Name = "dateLabel";
            this.dateLabel.Size = new System.Drawing.Size(92, 28);
            this.dateLabel.TabIndex = 8;
            this.dateLabel.Text = "";
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // headerPictureBox
            // 
            this.headerPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("headerPictureBox.Image")));
            this.headerPictureBox.InitialImage = null;
            this.headerPictureBox.Location = new System.Drawing.Point(12, 12);
            this.headerPictureBox.Name = "headerPictureBox";
            this.headerPictureBox.Size = new System.Drawing.Size(288, 41);
            this.headerPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.headerPictureBox.TabIndex = 12;
            this.headerPictureBox.TabStop = false;
            // 
            // titleLabel
            // 
            this.titleLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.titleLabel.AutoSize = true;
            this.titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.titleLabel.Location = new System.Drawing.Point(327, 20);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(233, 25);
            this.titleLabel.TabIndex = 13;
            this.titleLabel.Text = "Add Contact in Salesforce";
            // 
            // SignupForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.ClientSize = new System.Drawing.Size(572, 417);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.headerPictureBox);
            this.Controls.Add(this.fieldsPanel);
            this.Controls.Add(this.logoPictureBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.addButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "SignupForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Add Contact in Salesforce";
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).EndInit();
            this.fieldsPanel.ResumeLayout(false);
            this.fieldsPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.headerPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label firstNameLabel;
        private System.Windows.Forms.Label lastNameLabel;
        private System.Windows.Forms.Label emailLabel;
        private System.Windows.Forms.Label phoneLabel;
        private System.Windows.Forms.Label countryLabel;
        private System.Windows.Forms.Label industryLabel;
        private System.Windows.Forms.Label companyLabel;
        private System.Windows.Forms.TextBox companyTextBox;
        private System.Windows.Forms.TextBox firstNameTextBox;
        private System.Windows.Forms.TextBox lastNameTextBox;
        private System.Windows.Forms.TextBox emailTextBox;
        private System.Windows.Forms.TextBox phoneTextBox;
        private System.Windows.Forms.TextBox countryTextBox;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Button cancelButton;
        /// <summary>
        /// A DropDownList, so Text is empty until an item is selected. AddButton_Click casts
        /// SelectedItem to IxviVex.ListItem to read its Value.
        /// </summary>
        private System.Windows.Forms.ComboBox industryComboBox;
        private System.Windows.Forms.PictureBox logoPictureBox;
        private System.Windows.Forms.Panel fieldsPanel;
        /// <summary>
        /// Shows the messages set by ValidateRequiredField and ValidateDate next to the offending
        /// control. An empty message clears the icon.
        /// </summary>
        private System.Windows.Forms.ErrorProvider errorProvider;
        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.PictureBox headerPictureBox;
        /// <summary>
        /// Its CheckedChanged handler toggles dateTextBox. Its state also decides whether
        /// ValidateDate demands a date.
        /// </summary>
        private System.Windows.Forms.CheckBox useTodayCheckBox;
        private System.Windows.Forms.TextBox dateTextBox;
        private System.Windows.Forms.Label dateLabel;
        #endregion


        /// <summary>
        /// Casts to IxviVex.ActClass_Contacts and returns its descriptor for the named field. An
        /// argument of the wrong type throws InvalidCastException, as in every helper below.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFieldDescriptor(object contacts, object fieldName)
        {
            return ((IxviVex.ActClass_Contacts)contacts).getFieldDescriptor((string)fieldName);
        }

        /// <summary>
        /// Sets which property of the bound items a ListBox or ComboBox displays. A null name is
        /// passed through as null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDisplayMember(object listControl, object displayMember)
        {
            ((ListControl)listControl).DisplayMember = (string)displayMember;
        }

        /// <summary>
        /// Works for any InternalDataCollectionBase, such as a DataRowCollection, and returns its
        /// enumerator boxed as object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetRowEnumerator(object rows)
        {
            return ((InternalDataCollectionBase)rows).GetEnumerator();
        }

        /// <summary>
        /// Current is valid only after MoveNext has returned true on the enumerator.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentItem(object enumerator)
        {
            return ((System.Collections.IEnumerator)enumerator).Current;
        }

        /// <summary>
        /// Reads the column at a zero-based ordinal. An index past the last column throws
        /// IndexOutOfRangeException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetRowValue(object row, int index)
        {
            return ((DataRow)row)[index];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetComboItems(object comboBox)
        {
            return ((ComboBox)comboBox).Items;
        }

        /// <summary>
        /// Reads FirstName from an Act.Framework Contact.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFirstName(object contact)
        {
            return ((Contact)contact).FirstName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlText(object control, object text)
        {
            ((Control)control).Text = (string)text;
        }

        /// <summary>
        /// Used by AddButton_Click on the email text. A null or "" value gives true, while spaces
        /// give false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsBlank(object value)
        {
            return string.IsNullOrEmpty((string)value);
        }

        /// <summary>
        /// Thin wrapper over MessageBox.Show that returns the button the user pressed.
        /// AddButton_Click compares it with DialogResult.Cancel.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Windows.Forms.DialogResult ShowMessage(object text, object caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show((string)text, (string)caption, buttons, icon);
        }

        /// <summary>
        /// The args value must be an object[]. A placeholder number at or past its length throws
        /// FormatException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatString(object format, object args)
        {
            return string.Format((string)format, (object[])args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetControlText(object control)
        {
            return ((Control)control).Text;
        }

        /// <summary>
        /// Returns the local date at midnight, with the time part zero.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime GetToday()
        {
            return DateTime.Today;
        }

        /// <summary>
        /// string.Concat treats a null argument as an empty string, so ConcatStrings(null, "a")
        /// returns "a".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object first, object second)
        {
            return string.Concat((string)first, (string)second);
        }

        /// <summary>
        /// WebRequest.Create picks the handler from the URI scheme. An unsupported scheme throws
        /// NotSupportedException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateWebRequest(object url)
        {
            return WebRequest.Create((string)url);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetRequestMethod(object request, object method)
        {
            ((WebRequest)request).Method = (string)method;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDefaultProxy()
        {
            return WebRequest.DefaultWebProxy;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetProxy(object request, object proxy)
        {
            ((WebRequest)request).Proxy = (IWebProxy)proxy;
        }

        /// <summary>
        /// Assigns proxy credentials. The argument must implement ICredentials, as
        /// NetworkCredential does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetProxyCredentials(object proxy, object credentials)
        {
            ((WebProxy)proxy).Credentials = (ICredentials)credentials;
        }

        /// <summary>
        /// Removes leading and trailing white space. A null argument throws NullReferenceException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object TrimText(object text)
        {
            return ((string)text).Trim();
        }

        /// <summary>
        /// Reads the instance_url that the token response filled in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetInstanceUrl(object session)
        {
            return ((OAuthSession)session).instance_url;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetHeaders(object request)
        {
            return ((WebRequest)request).Headers;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUseDefaultCredentials(object proxy, bool value)
        {
            ((WebProxy)proxy).UseDefaultCredentials = value;
        }

        /// <summary>
        /// For HTTP requests this must be set before the request stream is opened. The length is in
        /// bytes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetContentLength(object request, long length)
        {
            ((WebRequest)request).ContentLength = length;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseStream(object stream)
        {
            ((Stream)stream).Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetResponseBody(object response)
        {
            return ((WebResponse)response).GetResponseStream();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReadAllText(object reader)
        {
            return ((TextReader)reader).ReadToEnd();
        }

        /// <summary>
        /// Compares by string value, so two equal texts, or two nulls, give true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AreEqual(object first, object second)
        {
            return (string)first == (string)second;
        }

        /// <summary>
        /// Passes the value to CompanyProfile2.SetWebsite, the same call AddButton_Click makes with
        /// the last-name text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetContactName(object profile, object value)
        {
            ((CompanyProfile2)profile).SetWebsite((string)value);
        }

        /// <summary>
        /// Returns the status text that AddButton_Click compares with "true".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetStatus(object response)
        {
            return ((ApiResponse)response).status;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetReturnValue(object response)
        {
            return ((ApiResponse)response).returnvalue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetErrorMessage(object error, object message)
        {
            ((ApiError)error).message = (string)message;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseForm(object form)
        {
            ((Form)form).Close();
        }

        /// <summary>
        /// Reads the check state. The cast accepts only CheckBox and its subclasses.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsChecked(object checkBox)
        {
            return ((CheckBox)checkBox).Checked;
        }

        /// <summary>
        /// Sets or, with an empty message, clears the error icon beside the control.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFieldError(object provider, object control, object message)
        {
            ((ErrorProvider)provider).SetError((Control)control, (string)message);
        }

        /// <summary>
        /// Must be paired with EndInit on the same component once its properties are set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void BeginInitialize(object component)
        {
            ((ISupportInitialize)component).BeginInit();
        }

        /// <summary>
        /// Layout stays suspended until a matching ResumeLayout call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SuspendControlLayout(object control)
        {
            ((Control)control).SuspendLayout();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLocation(object control, Point location)
        {
            ((Control)control).Location = location;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetName(object control, object name)
        {
            ((Control)control).Name = (string)name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTabIndex(object control, int tabIndex)
        {
            ((Control)control).TabIndex = tabIndex;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAutoSize(object control, bool autoSize)
        {
            ((Control)control).AutoSize = autoSize;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAnchor(object control, AnchorStyles anchor)
        {
            ((Control)control).Anchor = anchor;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSize(object control, Size size)
        {
            ((Control)control).Size = size;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddClickHandler(object control, object handler)
        {
            ((Control)control).Click += (System.EventHandler)handler;
        }

        /// <summary>
        /// The cast accepts any ButtonBase, including buttons, check boxes and radio buttons.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUseVisualStyleBackColor(object button, bool value)
        {
            ((ButtonBase)button).UseVisualStyleBackColor = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddValidatingHandler(object control, object handler)
        {
            ((Control)control).Validating += (System.ComponentModel.CancelEventHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Drawing.Color GetWhiteColor()
        {
            return System.Drawing.Color.White;
        }

        /// <summary>
        /// GetControls and GetChildControls return the same Controls collection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetControls(object control)
        {
            return ((Control)control).Controls;
        }

        /// <summary>
        /// The collection argument must be a Control.ControlCollection, such as one returned by
        /// GetControls.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddControl(object controls, object control)
        {
            ((Control.ControlCollection)controls).Add((Control)control);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSizeMode(object pictureBox, PictureBoxSizeMode sizeMode)
        {
            ((PictureBox)pictureBox).SizeMode = sizeMode;
        }

        /// <summary>
        /// The cast accepts only a PictureBox, even though TabStop is defined on every Control.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTabStop(object pictureBox, bool tabStop)
        {
            ((PictureBox)pictureBox).TabStop = tabStop;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetChildControls(object control)
        {
            return ((Control)control).Controls;
        }

        /// <summary>
        /// Identical to ResumeFormLayout. Passing false resumes layout without running a layout
        /// pass, which PerformControlLayout can do afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ResumePanelLayout(object control, bool performLayout)
        {
            ((Control)control).ResumeLayout(performLayout);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ResumeFormLayout(object control, bool performLayout)
        {
            ((Control)control).ResumeLayout(performLayout);
        }

        /// <summary>
        /// Forces a layout pass even while layout is not suspended.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void PerformControlLayout(object control)
        {
            ((Control)control).PerformLayout();
        }
    }
}
