/*
 * A DevExpress wizard form that adds a Melletra server account, or re-enters credentials for an
 * existing one, and saves the result as the default connection. The pages run in the designer's
 * order: server name, server-auth check, SSO, access token, credentials, user validation,
 * two-factor code, two-factor validation, admin credentials, progress, completion.
 * wizardControl_SelectedPageChanging redirects some Next steps using the detected server
 * authentication type and whether an API key exists. Several pages do their work in a PageInit or
 * SelectedPageChanged handler and then move the wizard on themselves. All handlers build up the
 * shared _connection, with _serverAuthentication, _user, _twoFactorResponse and _skipAdminPage
 * passing results between pages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraWizard;
using SellaLor;
using SellaLor.Auth;
using SellaLor.Model.Agent;
using SellaLor.Model.Auth;
using SellaLor.Model.Auth.Request;
using SellaLor.Model.User;
using Melletra.DotNetCore.Connections.Account;
using Melletra.DotNetCore.Connections.Auth;
using Melletra.DotNetCore.Connections.Client;
using Melletra.DotNetCore.Connections.Helpers;
using Melletra.DotNetCore.Connections.RemoteLogging;
using Melletra.DotNetCore.Utility;
using Melletra.DotNetCore.UI.Controls.Connections.Logging;
using Melletra.DotNetCore.UI.Controls.Connections.Properties;

namespace Melletra.DotNetCore.UI.Controls.Connections
{
    // ReSharper disable once InconsistentNaming
    public partial class NewConnectionWizard : DevExpress.XtraEditors.XtraForm
    {
        #region Events

        /// <summary>
        /// Raised only from wizardControl1_FinishClick, and only when Successful is true, with the
        /// connection built by the wizard.
        /// </summary>
        public event OnConnectionCreated ConnectionCreated;

        /// <summary>
        /// Handler type for ConnectionCreated; the argument is the saved connection.
        /// </summary>
        public delegate void OnConnectionCreated(MelletraConnection job);

        #endregion

        #region Members

        /// <summary>
        /// Set true by progressWizardPage_PageInit after the connection is saved, or by
        /// ssoWizardPage_PageInit when a session token was obtained. FinishClick reads it to decide
        /// whether to raise ConnectionCreated.
        /// </summary>
        public bool Successful { get; private set; }

        /// <summary>
        /// When not null, the wizard runs in re-entry mode: Load jumps to the credentials page, the
        /// duplicate-server check is skipped, and the completion text says "updated".
        /// </summary>
        readonly MelletraConnection _oldConnection = null;
        /// <summary>
        /// The connection being built. Load replaces it with _oldConnection in re-entry mode, and
        /// serverNameTextBox_EditValueChanged keeps its Domain in step with the text box.
        /// </summary>
        MelletraConnection _connection = new MelletraConnection();
        /// <summary>
        /// Its token is passed to login, two-factor, duplicate-check and token-creation calls.
        /// wizardControl1_CancelClick cancels it only while the progress page is showing.
        /// </summary>
        private readonly CancellationTokenSource _cancelOperation = new CancellationTokenSource();
        /// <summary>
        /// Null until serverAuthenticationPage_PageInit fetches it, or until Load sets Dsso in
        /// re-entry mode. SelectedPageChanging and the progress page branch on its Type.
        /// </summary>
        private ServerAuthTypeResponse _serverAuthentication = null;

        /// <summary>
        /// Proxy found by GetProxy; handed to ProxySettingsDlg as its starting value.
        /// </summary>
        private ClientProxy _detectedProxy = null;
        /// <summary>
        /// Kept from a login that asked for a second factor; its TwoFactorInfo.Token is sent back
        /// with the user's code.
        /// </summary>
        private TwoFactorAuthenticationResponse _twoFactorResponse = null;
        /// <summary>
        /// The logged-in user from the password or two-factor path. The progress page uses its Role
        /// for the product check and its Id when creating the API token.
        /// </summary>
        private AuthenticationResponseUser _user = null;
        /// <summary>
        /// Set once user credentials have been checked, so that the admin-credentials page moves on
        /// by itself instead of asking again.
        /// </summary>
        private bool _skipAdminPage = false;
        private readonly Constants.Product _product;

        #endregion

        /// <summary>
        /// oldConnection selects re-entry mode; see Load.
        /// </summary>
        public NewConnectionWizard(Constants.Product product, MelletraConnection oldConnection = null)
        {
            InitializeComponent();
            _product = product;
            _user = null;
            _twoFactorResponse = null;
            Successful = false;
            // Connections made by this wizard are meant to authenticate with an API key. The
            // progress page fills the key after creating a token.
            _connection.UseApiKey = true;
            _oldConnection = oldConnection;
            // These layout items start hidden. The proxy button, non-Melletra warning, help panel
            // and email-sent icon are shown later by the handlers that need them.
            ProxySettingsControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            warningPanelControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            ContactMajorMelletraPanelControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            EmailSentPictureEditControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            _skipAdminPage = false;

            // Fixed captions for the four progress panels, which the designer leaves unset.
            melletraProgressServerAuth.SetText("Verifying server authentication...");
            verifyingUsersProgressPanel.SetText("Verifying user authentication...");
            progressPanel1.SetText("Working...");
            validationProgressPanel.SetText("Verifying authentication code...");
        }

        /// <summary>
        /// Persists window settings through the shared FormManager; Load applies them again next
        /// time.
        /// </summary>
        private void NewConnectionWizard_FormClosing(object sender, FormClosingEventArgs e)
        {
            Utility.FormManager.GetInstance().SaveSettingsFromForm(this,true);
        }

        /// <summary>
        /// Applies saved window settings. In re-entry mode it also prefills the form and skips
        /// straight to the credentials page.
        /// </summary>
        private void NewConnectionWizard_Load(object sender, EventArgs e)
        {
            Utility.FormManager.GetInstance().ApplySettingsToForm(this);

            if (_oldConnection != null)
            {
                _connection = _oldConnection;
                // The key is cleared because SelectedPageChanging sends any page with a non-empty
                // ApiKey straight to progress, and the progress page only creates a new token when
                // ApiKey is empty.
                _connection.Password = "";
                _connection.ApiKey = "";
                credentialsWizardPage.Text = $"Re-enter your Melletra credentials for {_oldConnection.Domain}";
                CredentialsChangedLabel.Text = $"Your credentials for {_oldConnection.Domain} have changed.  Please re-enter your Melletra credentials below.";
                ReEnterCredentialsControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                RemoveConnectionButtonControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                serverNameTextBox.Text = _oldConnection.Domain;
                tokenUsernameBox.Text = _oldConnection.Username;
                // The server-auth page is skipped here, so the type is never fetched. Setting Dsso
                // lets the progress page run its role check on the re-entered user.
                _serverAuthentication = new ServerAuthTypeResponse() { Type = ServerAuthentication.Dsso };
                wizardControl.SelectedPage = credentialsWizardPage;
            }
            else
            {
                // A new account has no old credentials to explain and nothing to remove, so both
                // items stay hidden.
                ReEnterCredentialsControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                RemoveConnectionButtonControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            }
        }

        #region Wizard Page Change Events

        /// <summary>
        /// Runs after each page switch. On Forward it does the work of the admin page, the
        /// user-validation page and the two-factor validation page. On Backward it skips the
        /// user-validation page so it is never stopped on in reverse.
        /// </summary>
        private async void wizardControl1_SelectedPageChanged(object sender, WizardPageChangedEventArgs e)
        {
            if (e.Direction == Direction.Forward)
            {
                #region Select Owner Wizard Page

                if (e.Page == selectOwnerWizardPage)
                {
                    try
                    {
                        // Set during user validation. The user's own credentials were already
                        // copied into the admin fields, so this page is passed over automatically.
                        if (_skipAdminPage)
                        {
                            wizardControl.SetNextPage();
                        }
                    }
                    catch (Exception exc)
                    {
                        // Any failure while skipping ends the wizard on the completion page with
                        // the exception text.
                        completionWizardPage.Text = "Failed to create account";
                        completeReasonLabel.Text = exc.Message;
                        wizardControl.SelectedPage = completionWizardPage;
                    }
                }

                #endregion

                #region Validating User Credentials Page

                else if (e.Page == validatingUserCredentialsPage)
                {
                    // Logs in with the credentials page values while the progress panel shows. On
                    // failure it steps back; on success it jumps ahead.
                    verifyingUsersProgressPanel.Visible = true;

                    // Both values are trimmed, so leading or trailing spaces in a password are not
                    // sent.
                    var username = tokenUsernameBox.Text.Trim();
                    var password = tokenPasswordBox.Text.Trim();

                    bool is2Fa = false;
                    bool valid = false;
                    try
                    {
                        var client = ClientManager.GetUnauthenticatedClient(_connection);

                        // The progress page reads adminUsername and adminPassword to create the
                        // API token. Copying the user's own credentials here and hiding those
                        // fields means the admin page is never needed on this path.
                        adminUsername.Text = username;
                        adminPassword.Text = password;
                        adminTextControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                        adminUsernameControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                        adminPasswordControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                        _skipAdminPage = true;

                        // Base64 is false, so the password is sent as entered (after trimming).
                        var userAuthRequest = new AuthenticationRequest { UserName = username, Password = password, Base64 = false };
                        var authResponse = await client.Auth.LoginAsync(_cancelOperation.Token, userAuthRequest);

                        // A login that needs a second factor returns a
                        // TwoFactorAuthenticationResponse; any other result is treated as a full
                        // AuthenticationResponse.
                        if (authResponse != null && authResponse.RequiresTwoFactorAuth())
                        {
                            is2Fa = true;
                            _twoFactorResponse = (TwoFactorAuthenticationResponse)authResponse;
                            // PhoneMask from the login response becomes the two-factor page title.
                            getTwoFactorAuthPage.Text = $"Authentication code sent to phone number {_twoFactorResponse.TwoFactorInfo.PhoneMask}";
                            if (_twoFactorResponse != null)
                            {
                                valid = true;
                            }
                        }
                        else
                        {
                            // A null response leaves loginInformation null and valid false, which
                            // is reported as a bad username or password.
                            AuthenticationResponse loginInformation = (AuthenticationResponse)authResponse;
                            if (loginInformation != null)
                            {
                                _user = loginInformation.User;
                                // Users whose role is Social, compared case-insensitively, are
                                // turned back before any token is created.
                                if (_user.Role != null && _user.Role.Equals("Social", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    XtraMessageBox.Show(this,
                                        "\"Social\" users cannot use the Melletra plugins. You must be \"Participant\" level or higher.",
                                        "ERROR!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    wizardControl.SetPreviousPage();
                                    return;
                                }
                                
                                valid = true;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        //ignored
                    }

                    // Any exception in the login block, including cancellation or a failed cast,
                    // is swallowed above. It leaves valid false and falls into the
                    // wrong-credentials message below.
                    verifyingUsersProgressPanel.Visible = false;
                    if (valid)
                    {
                        if (is2Fa)
                        {
                            // A two-factor login is valid but refused here: the user is told to
                            // disable it and sent back.
                            string message = $"Two-Factor Authentication is not supported in the Melletra add-ins.{Environment.NewLine}Please disable two-factor authentication for your account and try again.";
                            XtraMessageBox.Show(this,
                            message,
                            "ERROR!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            wizardControl.SetPreviousPage();
                        }
                        else
                        {
                            // Set explicitly, because the next page in the designer order is the
                            // two-factor code page, not the admin page.
                            wizardControl.SelectedPage = selectOwnerWizardPage;
                        }
                    }
                    else
                    {
                        XtraMessageBox.Show(this,
                            "The username and/or password are not correct.  Please try again.",
                            "ERROR!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        wizardControl.SetPreviousPage();
                    }
                }

                #endregion

                #region Validating Two Factor Page

                else if (e.Page == validatingTwoFactorPage)
                {
                    // An empty code is rejected locally before any request is made.
                    if (string.IsNullOrEmpty(AuthCodeTextEdit.Text))
                    {
                        XtraMessageBox.Show(this,
                            "You must enter an authentication code.",
                            "ERROR!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        wizardControl.SetPreviousPage();
                    }
                    else
                    {

                        bool valid = false;
                        try
                        {
                            // Without a stored two-factor response there is nothing to validate,
                            // so valid stays false and the code is reported as wrong.
                            if (_twoFactorResponse != null)
                            {
                                // Remember = true is sent with every validation request.
                                var authRequest = new ValidateTwoFactorAuthRequest()
                                {
                                    Token = _twoFactorResponse.TwoFactorInfo.Token,
                                    Code = AuthCodeTextEdit.Text.Trim(),
                                    Remember = true
                                };

                                // (2FA) Two-Factor Authentication Step 2:  Attempt to verify
                                var authResponse = await ClientManager.GetUnauthenticatedClient(_connection).Auth.ValidateTwoFactorAuthAsync(_cancelOperation.Token, authRequest);

                                // The response is accepted only if it no longer asks for a second
                                // factor. A null response casts to null and leaves valid false.
                                if (authResponse == null || !authResponse.RequiresTwoFactorAuth())
                                {
                                    AuthenticationResponse loginInformation = (AuthenticationResponse)authResponse;
                                    if (loginInformation != null)
                                    {
                                        _user = loginInformation.User;
                                        if (_user.Role.Equals("Social", StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            XtraMessageBox.Show(this,
                                                "\"Social\" users cannot use the Melletra plugins. You must be \"Participant\" level or higher.",
                                                "ERROR!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            // A Social user is sent back to the credentials page
                                            // rather than one page back.
                                            wizardControl.SelectedPage = credentialsWizardPage;
                                            return;
                                        }
                                        valid = true;
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                            //ignored
                        }

                        if (valid)
                        {
                            // In the designer order the next page is selectOwnerWizardPage, which
                            // then skips itself when _skipAdminPage is set.
                            wizardControl.SetNextPage();
                        }
                        else
                        {
                            XtraMessageBox.Show(this,
                                "The authentication code is not correct.  Please try again.",
                                "ERROR!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            wizardControl.SetPreviousPage();
                        }
                    }
                }

                #endregion

            }

            else if (e.Direction == Direction.Backward)
            {
                // Arriving here backwards means the user left a later page. Stepping back again
                // skips the validating page and hides its progress panel.
                if (e.Page == validatingUserCredentialsPage)
                {
                    verifyingUsersProgressPanel.Visible = false;
                    wizardControl.SetPreviousPage();
                }
            }
        }

        /// <summary>
        /// Cancel is intercepted only during the progress page. The wizard stays open and the
        /// shared token is cancelled, so the progress page's awaited calls end with
        /// OperationCanceledException.
        /// </summary>
        void wizardControl1_CancelClick(object sender, CancelEventArgs e)
        {
            if (wizardControl.SelectedPage == progressWizardPage)
            {
                e.Cancel = true;
                _cancelOperation.Cancel();
            }
        }

        #endregion

        #region Lots of Validation

        /// <summary>
        /// async void: the wizard reads e when the handler returns. GetConnections awaits nothing,
        /// so its task is already complete, the await goes on at once and the duplicate-account
        /// error is set on e in time to block navigation.
        /// </summary>
        private async void serverWizardPage_PageValidating(object sender, WizardPageValidatingEventArgs e)
        {
            List<string> errors = new List<string>();

            // Whitespace-only input counts as empty.
            if (string.IsNullOrEmpty(serverNameTextBox.Text.Trim()))
            {
                errors.Add("Melletra server is a required field");
            }
            else
            {
                // The non-Melletra domain warning blocks Next only once. While the warning panel
                // is visible, a second Next goes through.
                if (warningPanelControlItem.Visibility == DevExpress.XtraLayout.Utils.LayoutVisibility.Never
                    && !serverNameTextBox.Text.EndsWith(".melletra.com") && !serverNameTextBox.Text.EndsWith(".domotech.io"))
                {
                    // The suffix checks use the untrimmed, case-sensitive text. For example,
                    // "x.Melletra.com" or "x.melletra.com " still shows the warning once.
                    warningPanelControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                    labelControlError.Visible = false;
                    // This blocks Next with no ErrorText. The visible warning panel is the only
                    // message.
                    e.Valid = false;
                }

                // The server is entered as a bare host name. A scheme prefix is refused here
                // rather than stripped.
                if (serverNameTextBox.Text.StartsWith("http://") || serverNameTextBox.Text.StartsWith("https://"))
                {
                    errors.Add("Melletra server must NOT begin with http:// or https://");
                }

                //if this is from an "update account click", don't run this validation
                if (_oldConnection == null)
                {
                    try
                    {
                        // Domains are compared exactly with the text box value. For example,
                        // "A.melletra.com" does not match a saved "a.melletra.com".
                        var connections = await AccountHelper.GetConnectionHelper().GetConnections(_product, _cancelOperation.Token);

                        if (connections.Connections.Any(
                            c => c.Domain == serverNameTextBox.Text))
                        {
                            errors.Add("An account for this Melletra server already exists");
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure loading saved connections is shown as a validation error and
                        // also blocks Next.
                        errors.Add(ex.Message);
                    }
                }
            }

            if (errors.Any())
            {
                // Every collected problem is shown at once, one per line.
                e.ErrorText = string.Join(Environment.NewLine, errors);
                e.Valid = false;
            }
        }

        /// <summary>
        /// Only Next is checked, so Back works with empty fields.
        /// </summary>
        private void credentialsWizardPage_PageValidating(object sender, WizardPageValidatingEventArgs e)
        {
            if (e.Direction != Direction.Forward)
                return;

            if (string.IsNullOrWhiteSpace(tokenUsernameBox.Text)
                || string.IsNullOrWhiteSpace(tokenPasswordBox.Text))
            {
                e.ErrorText = "Username and password are required";
                e.Valid = false;
            }
        }

        /// <summary>
        /// No checks: the admin fields are checked only when the progress page uses them.
        /// </summary>
        private void selectOwnerWizardPage_PageValidating(object sender, WizardPageValidatingEventArgs e)
        {
        }

        /// <summary>
        /// Puts the cursor in the email box each time the page opens.
        /// </summary>
        private void credentialsWizardPage_PageInit(object sender, EventArgs e)
        {
            tokenUsernameBox.Focus();
        }

        #endregion

        #region Button Click Events

        /// <summary>
        /// ConnectionCreated fires only on a successful run. A failed or cancelled run finishes
        /// without it.
        /// </summary>
        private void wizardControl1_FinishClick(object sender, CancelEventArgs e)
        {
            if (ConnectionCreated != null)
            {
                if (Successful)
                {
                    ConnectionCreated(_connection);
                }
            }
        }

        /// <summary>
        /// Deletes the stored old connection and closes the form without raising ConnectionCreated.
        /// </summary>
        private void RemoveConnectionButton_Click(object sender, EventArgs e)
        {
            if (_oldConnection != null)
            {
                MelletraAccount.Delete(_oldConnection);
                this.Close();

            }
            else
            {
                // Without an old connection there is nothing to remove, so the button is hidden.
                RemoveConnectionButtonControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            }
        }

        /// <summary>
        /// Opens the proxy dialog for the typed domain, pre-filled with any detected proxy.
        /// </summary>
        private void ConfigureProxyButton_Click(object sender, EventArgs e)
        {
            string domain = serverNameTextBox.Text;
            if (string.IsNullOrEmpty(domain))
            {
                XtraMessageBox.Show("You must enter a domain.", "ERROR!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            using (ProxySettingsDlg build = new ProxySettingsDlg(domain, _detectedProxy))
            {
                build.ShowDialog(this);

                // A saved proxy is stored through MelletraAccount. The next server-auth check
                // reads it with GetClientProxy, so the proxy prompt is cleared here.
                if (build.Successful)
                {
                    MelletraAccount.Save(build.Proxy);
                    ProxySettingsControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                    labelControlError.Text = string.Empty;
                    labelControlError.Visible = false;
                }

            }
        }

        #endregion

        #region Event Value Changed

        /// <summary>
        /// Keeps _connection.Domain current, because the server-auth, login and token calls all
        /// take it from _connection rather than the text box.
        /// </summary>
        private void serverNameTextBox_EditValueChanged(object sender, EventArgs e)
        {
           _connection.Domain = serverNameTextBox.Text;
        }

        #endregion

        private void serverWizardPage_PageInit(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The access-token path authenticates only by key, so any username or password left on the
        /// connection is cleared.
        /// </summary>
        private void accessTokenPage_PageInit(object sender, EventArgs e)
        {
            TokenErrorControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            progressPanelControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            _connection.Username = string.Empty;
            _connection.Password = string.Empty;
            accessTokenBox.Focus();
            // The message names the server from the text box so the user knows where to create the
            // token.
            accessTokenMessageLabel.Text = $"Your Melletra server is configured to authenticate through SSO. Please login to {serverNameTextBox.Text}, as an admin, to create an Access Token.";
        }

        private void accessTokenBox_EditValueChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Has no effect; Next on this page is controlled by AllowNext in
        /// accessTokenBox_ButtonClick.
        /// </summary>
        private void accessTokenPage_PageValidating(object sender, WizardPageValidatingEventArgs e)
        {
            var direction = e.Direction;
        }

        /// <summary>
        /// The Apply button checks the token's format locally and then asks the server for the
        /// current user. Next is allowed only when that call succeeds.
        /// </summary>
        private async void accessTokenBox_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            string errorText = null;

            if (string.IsNullOrEmpty(accessTokenBox.Text))
            {
                errorText = "Please enter a valid Access Token.";
            }

            // An empty token also fails this check, so the message becomes "'' is not a valid
            // Access Token" in place of the earlier one.
            if (!IsValidApiToken(accessTokenBox.Text))
            {
                errorText = $"'{accessTokenBox.Text}' is not a valid Access Token";
            }

            if (errorText != null)
            {
                tokenErrorLabel.Text = errorText;
                TokenErrorControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                accessTokenPage.AllowNext = false;
                return;
            }

            //disable the page
            accessTokenBox.Enabled = false;
            progressPanelControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
            // A client built only from the token and the server name, used just for this check.
            MelletraClient apiTokenClient = new MelletraClient(new SellaLorTokenAuth(accessTokenBox.Text), serverNameTextBox.Text);

            _connection.UseApiKey = true;
            // The key is stored before the server check. A non-empty ApiKey is what makes
            // SelectedPageChanging send this page straight to progress.
            _connection.ApiKey = accessTokenBox.Text;
            try
            {
                TokenErrorControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                // The role is stored lower-case and may be null; the progress page keeps it when
                // no user was logged in.
                _connection.UserRole = (await apiTokenClient.Users.GetCurrentUserAsync()).Role?.ToLower();
                tokenErrorLabel.ForeColor = Color.Green;
                tokenErrorLabel.Text = @"Your Access Token is valid.  Please click ""Next >"".";
                TokenErrorControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                accessTokenPage.AllowNext = true;
            }
            catch (Exception exception)
            {
                tokenErrorLabel.ForeColor = Color.Red;
                tokenErrorLabel.Text = exception.Message;
                TokenErrorControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                accessTokenPage.AllowNext = false;
            }
            finally //enable the page
            {
                // Runs on success and failure alike, so the box is always usable again.
                progressPanelControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                accessTokenBox.Enabled = true;
            }
        }

        /// <summary>
        /// On entry it checks the user's role (Dsso only), stores the credentials, creates an API
        /// token if none exists, saves the connection as default and logs the creation. It then
        /// advances to the completion page.
        /// </summary>
        private async void progressWizardPage_PageInit(object sender, EventArgs e)
        {
            try
            {
                // On the password path these hold the user's own credentials, copied in during
                // user validation.
                var username = adminUsername.Text.Trim();
                var password = adminPassword.Text.Trim();
                string errorMessage = null;
                // Only Dsso servers check the role here. Other paths checked it on their own
                // pages.
                if (_serverAuthentication.Type == ServerAuthentication.Dsso)
                {

                    bool validUser = false;
                    try
                    {
                        // validUser becomes true even when the role is refused, so it stays false
                        // only if this call throws, for example when _user is null. That case is
                        // reported as bad credentials, while a refused role uses errorMessage.
                        if (!AccountHelper.GetConnectionHelper().UserIsValid(_user.Role, _product))
                        {
                            errorMessage = $"'{username}' is a {_user.Role} user and cannot use the {_product} add-in.";
                        }

                        validUser = true;
                    }
                    catch (Exception)
                    {
                        //ignored
                    }

                    if (!validUser)
                    {
                        //repeat of what happens in validating credentials

                        XtraMessageBox.Show(this,
                            "The username and/or password are not correct.  Please try again.",
                            "ERROR!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        wizardControl.SetPreviousPage();
                        return;
                    }

                    // A refused role goes back to the credentials page, not the previous page.
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        XtraMessageBox.Show(this, errorMessage, "ERROR!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        wizardControl.SelectedPage = credentialsWizardPage;
                        return;
                    }
                }

                // Credentials are kept on the connection whether or not a token is created below.
                _connection.Username = tokenUsernameBox.Text.Trim();
                _connection.Password = tokenPasswordBox.Text.Trim();

                // A token is requested only when no key came from the access token page.
                if (string.IsNullOrEmpty(_connection.ApiKey) && string.IsNullOrEmpty(errorMessage))
                {
                    // save username and password to the new connection
                    // use temp connection to create an API token
                    var tempClient = ClientManager.GetTempClient(GetTempUsernameAndPasswordConnection(_connection, username, password),
                        new MelletraUsernameAuth(username, password));

                    try
                    {
                        // Creates a token with the temporary username and password client. The
                        // token name carries the machine name and UTC time. If this fails, ApiKey
                        // stays empty and the connection is saved without a key.
                        var token = await tempClient.Users.CreateApiTokenAsync(_cancelOperation.Token, $"Melletra Office ({Environment.MachineName} on {DateTime.UtcNow})", _user.Id);
                        _connection.UseApiKey = true;
                        _connection.ApiKey = token.Token;
                    }
                    catch (Exception)
                    {
                        //ignore issues with not being able to create an api key
                    }
                }

                // _user is set only by the password or two-factor login paths; on the access
                // token path the role was read when the token was checked.
                _connection.UserRole = _user?.Role.ToLower() ?? _connection.UserRole;
                // Save comes before SetDefaultConnection so that the default refers to the stored
                // connection.
                MelletraAccount.Save(_connection);
                MelletraAccount.SetDefaultConnection(_connection);

                if (_oldConnection == null)
                {
                    completionWizardPage.Text = $"You have successfully added an account for {_connection.Domain}";
                }
                else
                {
                    completionWizardPage.Text = $"You have successfully updated your account for {_connection.Domain}";
                }

                // Set before logging, so a failure to send the remote log does not change the
                // outcome.
                Successful = true;

                #region Log connection Create
                try
                {
                    // The log is sent through a client forced to username and password
                    // authentication. Any failure here is ignored.
                    var melletraClient = await AccountHelper.GetConnectionHelper().GetMelletraClient(_connection, AccountHelper.ConnectionType.ForceUsernameAndPassword);
                        var connectionLog = new ConnectionLog();
                        connectionLog.AddMelletraConnectionSettings(_connection);
                        connectionLog.Action = ConnectionLog.ActionType.Create;

                    await RemoteLogger.SendRemoteLog(RemoteLogger.ProcessIds.Connections, AgentLog.LogLevel.Info, connectionLog, melletraClient);

                }
                catch (Exception)
                {
                    //ignored
                }
                #endregion

            }
            catch (OperationCanceledException)
            {
                // Set when the user cancels during one of the awaited calls.
                completionWizardPage.Text = "Operation has been cancelled";
            }
            catch (Exception ex)
            {
                completionWizardPage.Text = "Failed to create account";
                completeReasonLabel.Text = ex.Message;
            }

            // Every path that reaches here moves on to the completion page; only the early returns
            // above stay elsewhere.
            wizardControl.SetNextPage();
        }

        /// <summary>
        /// The ssoWizardPage case goes to the completion page when the connection is SSO, and to
        /// the access token page otherwise. For example, after an access token is accepted and Next
        /// is pressed, PrevPage is accessTokenPage and ApiKey is set, so credentials are skipped
        /// and the progress page opens.
        /// </summary>
        private void wizardControl_SelectedPageChanging(object sender, WizardPageChangingEventArgs e)
        {
            // Every page change is routed through here. When leaving the server-auth page, the
            // detected type picks the next page: Dsso goes to credentials, Sso goes to the SSO
            // page, and null keeps the default. Once an API key exists, the access token, credentials
            // and admin pages go straight to the progress page. The cases are tried in order, so the
            // ApiKey case must stay after the serverAuthenticationPage cases.
            e.Page = MatchCase.For(e.PrevPage)
                .Case(p => p == serverAuthenticationPage && _serverAuthentication == null, e.Page)
                .Case(p => p == serverAuthenticationPage && _serverAuthentication.Type == ServerAuthentication.Dsso, credentialsWizardPage)
                .Case(p => p == serverAuthenticationPage && _serverAuthentication.Type == ServerAuthentication.Sso, ssoWizardPage)
                .Case(p => p == ssoWizardPage, MatchCase.For(_connection.IsSSO).Case(true, completionWizardPage).Case(false, accessTokenPage).Match<BaseWizardPage>())
                .Case(p => !string.IsNullOrEmpty(_connection.ApiKey)
                           && new[] {accessTokenPage, credentialsWizardPage, selectOwnerWizardPage}.Contains(p), progressWizardPage)
                .Case(p => true, e.Page)
                .Match<BaseWizardPage>();
        }

        /// <summary>
        /// Runs when the server page is left. It checks for an unconfigured proxy, then fetches the
        /// server's authentication type and calls SetNextPage, which SelectedPageChanging redirects
        /// by that type.
        /// </summary>
        private async void serverAuthenticationPage_PageInit(object sender, EventArgs e)
        {
            //disable the proxy settings button
            ProxySettingsControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // Clears any message from an earlier attempt, since this page can be entered many
            // times.
            labelControlError.Text = string.Empty;
            try
            {
                //Check if Proxy is Required
                _connection.ClientProxy = MelletraAccount.GetClientProxy();
                _detectedProxy = GetProxy();
                if (_detectedProxy != null)
                {
                    // A proxy was detected but none is saved, or the saved one has type None. The
                    // wizard returns to the server page and shows the configure button instead of
                    // trying to connect.
                    if (_connection.ClientProxy == null || _connection.ClientProxy.Type == ProxyType.None)
                    {
                        wizardControl.SelectedPage = serverWizardPage;
                        labelControlError.Text = "It appears your network has a proxy server.  Please click \"Configure Proxy Settings...\" and configure your proxy settings.";
                        labelControlError.Visible = true;
                        ProxySettingsControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                        warningPanelControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                        return;
                    }
                }

                // Uses the proxy saved on _connection. The result decides, in
                // SelectedPageChanging, between the credentials page and the SSO page.
                _serverAuthentication = await ClientManager.GetServerAuthenticationType(_connection);
                wizardControl.SetNextPage();
            }
            catch (Exception exception)
            {
                // Any failure returns to the server page with the message and offers proxy
                // configuration.
                wizardControl.SelectedPage = serverWizardPage;
                labelControlError.Text = $"{exception.Message}  If you are behind a proxy, make sure you can browse to '{serverNameTextBox.Text}' successfully.";
                labelControlError.Visible = true;
                ProxySettingsControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
                warningPanelControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            }
        }


        /// <summary>
        /// Starts the SSO flow. A session token on the connection afterwards means success; without
        /// one the wizard falls back to the access token page.
        /// </summary>
        private async void ssoWizardPage_PageInit(object sender, System.EventArgs e)
        {
            await ClientManager.CreateSSOConnection(this, _connection, _serverAuthentication);
            Successful = !string.IsNullOrEmpty(_connection.LastSessionToken);

            if (Successful)
            {
                try
                {
                    User user = null;
                    // A short-lived client using the session token; it is disposed right after
                    // reading the current user.
                    using (MelletraClient client = ClientManager.GetTempClient(_connection, new MelletraSessionAuth(_connection.LastSessionToken)))
                    {
                        user = await client.Users.GetCurrentUserAsync();
                    }

                    // Users whose role is not allowed for this product lose the connection and end
                    // on the completion page with a failure message.
                    if (AccountHelper.GetConnectionHelper().UserIsValid(user.Role, _product))
                    {
                        bool connectionSaveRequired = false;
                        // Only empty fields are filled from the server's user record, and the
                        // connection is saved again only if one of them changed.
                        if (string.IsNullOrEmpty(_connection.UserRole))
                        {
                            _connection.UserRole = user.Role;
                            connectionSaveRequired = true;
                        }

                        if (string.IsNullOrEmpty(_connection.Username))
                        {
                            _connection.Username = user.EmailAddress;
                            connectionSaveRequired = true;
                        }

                        if (connectionSaveRequired)
                        {
                            MelletraAccount.Save(_connection);
                        }

                        MelletraAccount.SetDefaultConnection(_connection);
                        completionWizardPage.Text = $"You have successfully added an account for {_connection.Domain}";
                        wizardControl.SelectedPage = completionWizardPage;
                    }
                    else
                    {
                        // Removes the connection the SSO step set up, so a refused user leaves
                        // nothing behind.
                        AccountHelper.GetConnectionHelper().DeleteConnection(_connection);
                        Successful = false;

                        string message = $"This account is a {user.Role} user and cannot use the {_product} add-in.";
                        completionWizardPage.Text = "Failed to create account";
                        completeReasonLabel.Text = message;
                        wizardControl.SelectedPage = completionWizardPage;
                    }
                }
                catch (Exception ex)
                {
                    Successful = false;
                    completionWizardPage.Text = "Failed to create account";
                    completeReasonLabel.Text = ex.Message;
                    wizardControl.SelectedPage = completionWizardPage;
                }
            }
            else
            {
                wizardControl.SelectedPage = accessTokenPage;
            }
        }

        /// <summary>
        /// Asks the system default proxy how it would reach a fixed Melletra address. The result is
        /// a Manual ClientProxy with the proxy's host and port, or null when there is no proxy or
        /// any error occurs.
        /// </summary>
        private ClientProxy GetProxy()
        {
            ClientProxy proxy = null;

            try
            {
                string domainUri = "https://melletra.melletra.com/";
                HttpWebRequest req = WebRequest.Create(domainUri) as HttpWebRequest;
                var requestProxy = req.Proxy;
                if (requestProxy != null)
                {
                    Uri uriProxy = requestProxy.GetProxy(req.RequestUri);
                    if (uriProxy != null)
                    {
                        // A bypassed request returns the target address itself. Only a different
                        // address means a proxy; for example, a proxy at host p, port 8080 gives
                        // Server p and Port 8080.
                        if (!domainUri.Equals(uriProxy.AbsoluteUri, StringComparison.CurrentCultureIgnoreCase))
                        {
                            proxy = new ClientProxy
                            {
                                Type = ProxyType.Manual,
                                Server = uriProxy.Host,
                                Port = uriProxy.Port
                            };

                        }
                    }
                }
            }
            catch (Exception)
            {
                //Do nothing
            }

            return proxy;
        }

        /// <summary>
        /// Builds a new MelletraConnection from connection with the given credentials and UseApiKey
        /// false. The token can then be created with username and password before any key exists.
        /// </summary>
        private MelletraConnection GetTempUsernameAndPasswordConnection(MelletraConnection connection, string username, string password)
        {
            return new MelletraConnection(connection) { Username = username, Password = password, UseApiKey = false };
        }
        /// <summary>
        /// A token is valid only if it is longer than 20 characters, has no spaces, and every
        /// character is a hex digit in either case. For example, "0123456789abcdefABCDE" (21
        /// characters) passes, the same string without its last character fails, and any "g" fails.
        /// </summary>
        private bool IsValidApiToken(string token)
        {
            if (token.Length <= 20)
            {
                return false;
            }
            if (token.Contains(" "))
            {
                return false;
            }

            foreach (var c in token)
            {
                if (Char.IsDigit(c))
                {
                    continue;
                }
                if (Char.ToLower(c) >= 'a' && Char.ToLower(c) <= 'f')
                {
                    continue;
                }

                return false;
            }
            return true;
        }

        /// <summary>
        /// Asks the server to email a two-factor code for the entered email. The sent icon appears
        /// only after the request completes.
        /// </summary>
        private async void SendCodeInEmailLabel_Click(object sender, System.EventArgs e)
        {
            await ClientManager.GetUnauthenticatedClient(_connection).Auth.SendTwoFactorCodeViaEmailAsync(_cancelOperation.Token, tokenUsernameBox.Text.Trim());
            EmailSentPictureEditControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
        }

        /// <summary>
        /// Shows the help panel about contacting the Major Melletra and updating the phone number.
        /// </summary>
        private void DidNotGetACodeLabel_Click(object sender, EventArgs e)
        {
            ContactMajorMelletraPanelControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
        }

        /// <summary>
        /// The panel's X button hides the help panel again.
        /// </summary>
        private void CloseButton_Click(object sender, EventArgs e)
        {
            ContactMajorMelletraPanelControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
        }
    }
}
