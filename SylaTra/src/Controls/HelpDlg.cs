/*
 * Shows a help dialog with up to three tabs: an HTML page embedded in the assembly and shown in a
 * WebBrowser, a grid of admin command descriptions, and a grid of migration command descriptions.
 * On Load the form applies its saved settings and sets the HTML on the UI thread. Then, for each
 * grid tab that the settings enable, it starts a thread that builds a static DataTable and passes
 * it to the grid on the UI thread. Because the tables are static, they are built once per process
 * and reused by later dialogs. Until a grid gets data, a shared custom-draw handler paints a
 * loading message over the empty view, and closing the form saves its settings.
 */
using Melletra.DotNetCore.Utility;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.Data;
using DevExpress.XtraGrid.Views.Base.ViewInfo;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Drawing.Helpers;
using SylaTra.Domain;
using SylaTra.Properties;
using System.Net.NetworkInformation;

namespace SylaTra.Controls
{
    public partial class HelpDlg : XtraForm
    {
        /// <summary>
        /// Name of a file in the user's temp folder that HelpDlg_Load deletes each time the dialog
        /// opens; nothing in this class writes to it.
        /// </summary>
        private const string HelpFileTempFileName = "A64274E4-C92E-4D53-A396-1A31C092381F.html";
        /// <summary>
        /// Admin command table, static so every HelpDlg in the process shares it. LoadHelpDataAsync
        /// fills it and rebuilds it only while it is null or has no rows. Its column names must
        /// equal the FieldName values of the gridView columns set in the designer, or a column
        /// shows blank cells.
        /// </summary>
        private static System.Data.DataTable _data;
        /// <summary>
        /// Migration command table, shared and filled on demand by LoadMigrationHelpDataAsync in
        /// the same way as _data. It has the same eight leading columns plus eleven migration-only
        /// ones.
        /// </summary>
        private static System.Data.DataTable _migrationData;
        /// <summary>
        /// Only builds the controls. Loading waits for the Load event, when the window handle
        /// exists, so the worker threads can use BeginInvoke to hand their results back.
        /// </summary>
        public HelpDlg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Paired with ApplySettingsToForm in HelpDlg_Load: what FormManager restores when the
        /// dialog opens is written back here when it closes, including a close from the Close
        /// button.
        /// </summary>
        private void HelpDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            FormManager.GetInstance().SaveSettingsFromForm(this, true);
        }

        private void HelpDlg_Load(object sender, EventArgs e)
        {
            // Saved form settings are applied before any content is loaded.
            FormManager.GetInstance().ApplySettingsToForm(this);

            // Clears any leftover file of this name from the temp folder; File.Delete raises no
            // error when the file does not exist.
            File.Delete(Path.Combine(Path.GetTempPath(), HelpFileTempFileName));

            // Empties the browser before the embedded page is assigned in GetHelpDataFromHtml.
            webBrowser.DocumentText = string.Empty;

            // Runs on the UI thread, so the Export tab, which the designer selects first, has its
            // page set before either grid thread starts.
            GetHelpDataFromHtml();

            // A new settings object is created and each flag is read once. A tab whose flag is
            // false is hidden, and its table is not built by this dialog.
            var settings = new MitaLorSettings();
            CommandsTab.PageVisible = settings.AdminCommandsEnabled;
            if (settings.AdminCommandsEnabled)
            {
                // Builds the admin table off the UI thread. A Thread is a foreground thread by
                // default, and the result returns to the form through BeginInvoke in
                // LoadHelpDataAsync.
                var t = new Thread(LoadHelpDataAsync);
                t.Start();
            }

            migrationTab.PageVisible = settings.AdminMigrationEnabled;
            if (settings.AdminMigrationEnabled)
            {
                // Same pattern for the migration table. The two threads write different static
                // fields and bind different grids, so neither waits for the other.
                var t = new Thread(LoadMigrationHelpDataAsync);
                t.Start();
            }
        }

        /// <summary>
        /// Runs on the worker thread started in HelpDlg_Load. If the shared table already has rows
        /// from an earlier dialog, building is skipped and the method only binds, so opening help a
        /// second time shows the grid at once.
        /// </summary>
        private void LoadHelpDataAsync()
        {
            // A null table or a table with zero rows causes a rebuild; a new DataTable is assigned
            // rather than the old one being cleared.
            if (_data == null || _data.Rows.Count <= 0)
            {
                _data = new System.Data.DataTable();
                // The order of these columns fixes the position of each value in the row arrays
                // below. The names are the keys the designer columns bind to; for example,
                // SourceDomainColumn binds FieldName "Source Domain".
                _data.Columns.Add("Name", typeof(string));
                _data.Columns.Add("Description", typeof(string));
                _data.Columns.Add("Command", typeof(string));
                _data.Columns.Add("Source Domain", typeof(string));
                _data.Columns.Add("Source Info", typeof(string));
                _data.Columns.Add("Destination Domain", typeof(string));
                _data.Columns.Add("Destination Info", typeof(string));
                _data.Columns.Add("Options", typeof(string));
                // Each object array gives one value per column in the order added above: name,
                // description, command keyword, source domain, source info, destination domain,
                // destination info, options. '[NONE]' is only display text and has no special
                // meaning in this code.
                _data.Rows.Add(new object[] { "Copy Card", 
                    "Copy a card from one Melletra instance to an existing page on another Melletra instance.  You cannot copy to or from the \"Overview\" or \"Shared\" pages as they are user, not instance, specific.  The dataset that powers the source card also must already exist on the destination instance or this command will fail.",
                    "copycard",
                    "The domain of the instance from which you want to copy the card (e.g. mycompany.melletra.com)",
                    "The card id or card name of the card you would like to copy",
                    "The domain of the instance to which you want to copy the card (e.g. myotherinstance.melletra.com)",
                    "The page id or the page name on the destination instance where you would like the card to be copied",
                    "In order to copy a card, we must find the dataset associated with the card on the destination.  We will attempt to match the source dataset name with a destination dataset name.  If more than one dataset is found and 'allowduplicate=true' is set in the 'Options' field, then the first dataset found will be used to copy the card.  Otherwise an error will be returned."});
                _data.Rows.Add(new object[] { "Synchronize Card",
                    "Synchronize the style of a card from one Melletra instance to the same card on another Melletra instance.", 
                    "synccard", 
                    "The domain of the instance from which you want to synchronize the card (e.g. mycompany.melletra.com)", 
                    "The card id of the card you would like to synchronize", 
                    "The domain of the instance to which you want to synchronize the card (e.g. myotherinstance.melletra.com)", 
                    "The card id of the card on the destination instance to which you would like to synchronize", 
                    "[NONE]" });
                _data.Rows.Add(new object[] { "Change Card Dataset",
                    "Change the associated dataset for a card.  The source and destination datasets *MUST* match, otherwise your card could end up in a bad state and will need to be reverted.", 
                    "changedataset", 
                    "The domain of the instance containing the card (e.g. mycompany.melletra.com)", 
                    "The card id of the card you would like to change", 
                    "[NONE]", 
                    "The dataset id of the dataset to associate to this card", 
                    "[NONE]"});
                _data.Rows.Add(new object[] { "Copy Page", 
                    "Copy a page and all of it's cards from one Melletra instance to another Melletra instance.  You cannot copy to or from the \"Overview\" or \"Shared\" pages as they are user, not instance, specific.  The dataset that powers the all of the cards on the source page also must already exist on the destination instance or this command will fail.",
                    "copypage", 
                    "The domain of the instance from which you want to copy the page (e.g. mycompany.melletra.com)", 
                    "The page id or page name of the page you would like to copy", 
                    "The domain of the instance to which you want to copy the page (e.g. myotherinstance.melletra.com)", 
                    "The page id or the page name on the destination instance where you would like the card to be copied.  If you would like to create a new page, enter the new page name here.", 
                    "If the page id or page name exists on the destination instance then you can use 2 options to resolve the issue.  Adding 'allowduplicate=true' will create a duplicate page with the cards from the source instance.  Adding 'addtoexistingpage=true' will add the cards from the source instance to the existing page." });
                _data.Rows.Add(new object[] { "Synchronize Page",
                    "Synchronize the style of all of the cards from one Melletra instance to the same cards on another Melletra instance", 
                    "syncpage", 
                    "The domain of the instance from which you want to synchronize the page (e.g. mycompany.melletra.com)", 
                    "The page id or page name of the page you would like to synchronize", 
                    "The domain of the instance to which you want to synchronize the page (e.g. myotherinstance.melletra.com)", 
                    "The page id or the page name on the destination instance where you would like the page to be synchronized", 
                    "[NONE]"});
                _data.Rows.Add(new object[] { "Change Parent Page", 
                    "Change the parent of an existing page or promote an existing page to a top-level page",
                    "changeparentpage", 
                    "The domain of the instance that contains the page to be changed (e.g. mycompany.melletra.com)", 
                    "The page id or page name of the page you would like to change", 
                    "[NONE]", 
                    "The page id or page name of the page you want to be the new parent.  Or if you want to promote this page to a top-level page, leave 'Destination Info' blank.", 
                    "[NONE]"});
                _data.Rows.Add(new object[] { "Create Page", 
                    "Create a new page on a Melletra instance",
                    "createpage", 
                    "The domain of the instance on which you want to create the page (e.g. mycompany.melletra.com)", 
                    "The title of the new page", 
                    "[NONE]", 
                    "If you would like the new page to be a child of an existing page, put the parent page name or parent page id in 'Destination Info'.  Otherwise, leave 'Destination Info' blank.", 
                    "If a page with the same title already exists, you can add 'allowduplicate=true' to 'Options' to create a page with the same title."});
                _data.Rows.Add(new object[] { "Delete DataSet", 
                    "Delete a dataset from a Melletra instance",
                    "deletedataset", 
                    "The domain of the instance from which you want to delete the dataset (e.g. mycompany.melletra.com)", 
                    "The id of the dataset to be deleted", 
                    "[NONE]", 
                    "[NONE]", 
                    "[NONE]"});
                // The Options text here names extra user fields, but this grid has no column for
                // them, so they appear only as text.
                _data.Rows.Add(new object[] { "Add User", 
                    "Add a user to a Melletra instance",
                    "adduser", 
                    "The domain of the instance where you want to add the user (e.g. mycompany.melletra.com)", 
                    "[NONE]", 
                    "[NONE]", 
                    "[NONE]", 
                    "Add the option 'sendnotification=true' if you want Melletra to send an automated notification to the user inviting them to the Melletra instance.  Otherwise leave 'Option' blank or set it to 'sendnotification=false'.  Additional fields are also available to provide the new user's name, email address, user type (Admin, Privileged, Editor, Participant, or Social), title, phone number, employee number, groups, password, and if you want to add them to the Direct Sign On list.  Only name, email address, and user type are required."});
                _data.Rows.Add(new object[] { "Update User",
                    "Update a user to a Melletra instance",
                    "updateuser",
                    "The domain of the instance where you want to add the user (e.g. mycompany.melletra.com)",
                    "The user id, user name, or user email address of the user you would like to delete",
                    "[NONE]",
                    "[NONE]",
                    "Additional fields are also available to provide the user's updated name, email address, user type (Admin, Privileged, Editor, Participant, or Social), title, phone number, employee number, add groups, remove groups, password, and if you want them to be in the Direct Sign On list."});
                _data.Rows.Add(new object[] { "Delete User", 
                    "Delete a user from a Melletra instance",
                    "deleteuser", 
                    "The domain of the instance where you want to add the user (e.g. mycompany.melletra.com)", 
                    "The user id, user name, or user email address of the user you would like to delete", 
                    "[NONE]", 
                    "[NONE]", 
                    "[NONE]"});
                _data.Rows.Add(new object[] { "Copy User", 
                    "Copy a user from one Melletra instance to another Melletra instance",
                    "copyuser", 
                    "The domain of the instance from which you want to copy the user (e.g. mycompany.melletra.com)", 
                    "The user id, user name, or user email address of the user you would like to copy",
                    "The domain of the instance to which you want to copy the user (e.g. myotherinstance.melletra.com)", 
                    "[NONE]", 
                    "Add the option 'sendnotification=true' if you want Melletra to send an automated notification to the user from the destination instance.  Otherwise leave 'Option' blank or set it to 'sendnotification=false'."});
                _data.Rows.Add(new object[] { "Copy User Group", 
                    "Copy a user group from one Melletra instance to another Melletra instance.  All members of the group will also be copied.  If a user does not exist in the destination instance, a new user will be created.",
                    "copyusergroup", 
                    "The domain of the instance from which you want to copy the user group (e.g. mycompany.melletra.com)", 
                    "The user group id or user group name of the user group you would like to copy", 
                    "The domain of the instance to which you want to copy the user group (e.g. myotherinstance.melletra.com)", 
                    "The name of the new user group to be created in the destination instance", 
                    "Add the option 'sendnotification=true' if you want Melletra to send an automated notification to any newly created user from the destination instance.  Otherwise leave 'Option' blank or set it to 'sendnotification=false'."});
                _data.Rows.Add(new object[] { "Sync User Group", 
                    "Synchronize a user group from one Melletra instance to another Melletra instance.  All members of the group will be synchronized.  If a user does not exist in the destination instance, a new user will be created.  If a user exists in the destination instance that does not exist in the source instance, it will be deleted.",
                    "syncusergroup", 
                    "The domain of the instance from which you want to synchronize the user group (e.g. mycompany.melletra.com)", 
                    "The user group id or user group name of the user group you would like to synchronize", 
                    "The domain of the instance to which you want to synchronize the user group (e.g. myotherinstance.melletra.com)", 
                    "The user group id or user group name of the destination user group", 
                    "Add the option 'sendnotification=true' if you want Melletra to send an automated notification to any newly created user from the destination instance.  Otherwise leave 'Option' blank or set it to 'sendnotification=false'."});
            }

            // On the worker thread InvokeRequired is true once the form handle exists, so the
            // DataSource assignment is queued to the UI thread with BeginInvoke, which returns
            // without waiting. The else branch sets the grid directly when called on the UI
            // thread.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(delegate { this.gridControl.DataSource = _data; }));
            }
            else
            {
                gridControl.DataSource = _data;
            }
        }

        /// <summary>
        /// Works like LoadHelpDataAsync but for the migration grid: it builds _migrationData once
        /// per process when the table is null or empty, then binds it on the UI thread.
        /// </summary>
        private void LoadMigrationHelpDataAsync()
        {
            if (_migrationData == null || _migrationData.Rows.Count <= 0)
            {
                // The table has 19 columns. The first eight names match the FieldName values of
                // the columns the designer copies from gridView into migrationGridView through
                // CopyColumn.
                _migrationData = new System.Data.DataTable();
                _migrationData.Columns.Add("Name", typeof(string));
                _migrationData.Columns.Add("Description", typeof(string));
                _migrationData.Columns.Add("Command", typeof(string));
                _migrationData.Columns.Add("Source Domain", typeof(string));
                _migrationData.Columns.Add("Source Info", typeof(string));
                _migrationData.Columns.Add("Destination Domain", typeof(string));
                _migrationData.Columns.Add("Destination Info", typeof(string));
                _migrationData.Columns.Add("Options", typeof(string));
                // From here on the columns describe migration-only parameters. Each row below
                // therefore gives 19 values: four empty strings fill Source Info, Destination
                // Domain, Destination Info and Options.
                _migrationData.Columns.Add("Publication Group Title", typeof(string));
                _migrationData.Columns.Add("Data Set Id", typeof(string));
                _migrationData.Columns.Add("Data Set Name", typeof(string));
                _migrationData.Columns.Add("PDP Policy Id", typeof(string));
                _migrationData.Columns.Add("PDP Policy Name", typeof(string));
                _migrationData.Columns.Add("Filter Field Name", typeof(string));
                _migrationData.Columns.Add("Filter Field Value", typeof(string));
                _migrationData.Columns.Add("User Id", typeof(string));
                _migrationData.Columns.Add("User Name", typeof(string));
                _migrationData.Columns.Add("User Group Id", typeof(string));
                _migrationData.Columns.Add("User Group Name", typeof(string));
                // Every migration row repeats the same eleven descriptions for the migration-only
                // columns; only the name, description, command keyword and source domain differ
                // between rows.
                _migrationData.Rows.Add(new object[] { "Share Page",
                    "Share a Page with a specified User or Group",
                    "sharepage",
                    "The domain of the instance from which you want to share the page (e.g. mycompany.melletra.com)",
                    "",
                    "",
                    "",
                    "",
                    "The name of the Publication Group (this is added as a convience parameter). This will only be populated on a 'migration'.",
                    "The ID of the dataset the PDP Policy will be created/updated/deleted.",
                    "The name of the dataset (this is added as a convience parameter).",
                    "The ID of the PDP Policy.",
                    "The name of the PDP Policy.",
                    "The name of the 'column' that the policy will test.",
                    "The value that will be used to test.",
                    "User ID",
                    "User Name (this is added as a convience parameter).",
                    "Group ID",
                    "Group Name (this is added as a convience parameter)." });
                _migrationData.Rows.Add(new object[] { "Update Policy",
                    "Create/Update a PDP Policy. If there is a PDP Policy ID an Update will occurr otherwise the PDP Policy will be created.",
                    "updatepolicy",
                    "The domain of the instance from which you want to synchronize the card (e.g. mycompany.melletra.com)",
                    "",
                    "",
                    "",
                    "",
                    "The name of the Publication Group (this is added as a convience parameter). This will only be populated on a 'migration'.",
                    "The ID of the dataset the PDP Policy will be created/updated/deleted.",
                    "The name of the dataset (this is added as a convience parameter).",
                    "The ID of the PDP Policy.",
                    "The name of the PDP Policy.",
                    "The name of the 'column' that the policy will test.",
                    "The value that will be used to test.",
                    "User ID",
                    "User Name (this is added as a convience parameter).",
                    "Group ID",
                    "Group Name (this is added as a convience parameter)." });
                _migrationData.Rows.Add(new object[] { "Delete Policy",
                    "Delete a PDP Policy",
                    "deletepolicy",
                    "The domain of the instance from which you want to synchronize the card (e.g. mycompany.melletra.com)",
                    "",
                    "",
                    "",
                    "",
                    "The name of the Publication Group (this is added as a convience parameter). This will only be populated on a 'migration'.",
                    "The ID of the dataset the PDP Policy will be created/updated/deleted.",
                    "The name of the dataset (this is added as a convience parameter).",
                    "The ID of the PDP Policy.",
                    "The name of the PDP Policy.",
                    "The name of the 'column' that the policy will test.",
                    "The value that will be used to test.",
                    "User ID",
                    "User Name (this is added as a convience parameter).",
                    "Group ID",
                    "Group Name (this is added as a convience parameter)." });
                      _migrationData.Rows.Add(new object[] { "Delete Publication Group",
                    "Delete a specified Publication Group.",
                    "deletepublicationgroup",
                    "The domain of the instance from which you want to copy the page (e.g. mycompany.melletra.com)",
                    "",
                    "",
                    "",
                    "",
                    "The name of the Publication Group (this is added as a convience parameter). This will only be populated on a 'migration'.",
                    "The ID of the dataset the PDP Policy will be created/updated/deleted.",
                    "The name of the dataset (this is added as a convience parameter).",
                    "The ID of the PDP Policy.",
                    "The name of the PDP Policy.",
                    "The name of the 'column' that the policy will test.",
                    "The value that will be used to test.",
                    "User ID",
                    "User Name (this is added as a convience parameter).",
                    "Group ID",
                    "Group Name (this is added as a convience parameter)." });
                 _migrationData.Rows.Add(new object[] { "Create Publication Group",
                    "Create a specified Publication Group.",
                    "createpublicationgroup",
                    "The domain of the instance from which you want to synchronize the page (e.g. mycompany.melletra.com)",
                    "",
                    "",
                    "",
                    "",
                    "The name of the Publication Group (this is added as a convience parameter). This will only be populated on a 'migration'.",
                    "The ID of the dataset the PDP Policy will be created/updated/deleted.",
                    "The name of the dataset (this is added as a convience parameter).",
                    "The ID of the PDP Policy.",
                    "The name of the PDP Policy.",
                    "The name of the 'column' that the policy will test.",
                    "The value that will be used to test.",
                    "User ID",
                    "User Name (this is added as a convience parameter).",
                    "Group ID",
                    "Group Name (this is added as a convience parameter)." });
            }

            // Same UI-thread handoff as in LoadHelpDataAsync: BeginInvoke queues the DataSource
            // assignment for migrationGridControl on the UI thread.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(delegate { this.migrationGridControl.DataSource = _migrationData; }));
            }
            else
            {
                migrationGridControl.DataSource = _migrationData;
            }
        }

        /// <summary>
        /// Reads the embedded HTML help page from the assembly's manifest resources and assigns it
        /// to the WebBrowser on the calling thread, which is the UI thread when called from
        /// HelpDlg_Load.
        /// </summary>
        private void GetHelpDataFromHtml()
        {
            // Must match the embedded resource's manifest name exactly. If the name does not
            // match, GetManifestResourceStream returns null.
            var resourceName = "SylaTra.Resources.ExportAdminDataHelp.html";

            // Stays empty when the resource is missing, so the browser then shows a blank page and
            // no error is raised.
            var helpDataHtml = string.Empty;
            using (Stream aStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                if (aStream != null) {
                    // Decoding as ASCII turns every byte above 0x7F into '?', so no non-ASCII
                    // character in the file reaches the browser as itself.
                    using (StreamReader reader = new StreamReader(aStream, Encoding.ASCII)) {
                        helpDataHtml = reader.ReadToEnd();
                        // Replaces every '?' in the decoded text with a double quote, including
                        // the ones produced by the ASCII decoding above.
                        helpDataHtml = helpDataHtml.Replace("?", "\"");                    
                        }
                    }
                }
            // DocumentText loads the string as the page content. The designer turns off navigation
            // and dropping onto this browser, and hides its script errors.
            webBrowser.DocumentText = helpDataHtml;
            
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            // Close raises FormClosing, which triggers HelpDlg_FormClosing to save the form
            // settings.
            this.Close();
        }

        /// <summary>
        /// The designer attaches this handler to both gridView and migrationGridView. While a view
        /// has no rows, which holds until its thread assigns the DataSource, it paints a centered
        /// loading message over the empty area.
        /// </summary>
        private void gridView_CustomDrawEmptyForeground(object sender, DevExpress.XtraGrid.Views.Base.CustomDrawEventArgs e)
        {
            // The cast assumes the sender is a GridView, which holds for both views wired to this
            // handler. Both tables always have rows once built, so the message disappears as soon
            // as binding completes.
            if ((sender as DevExpress.XtraGrid.Views.Grid.GridView).RowCount != 0)
                return; //Exit if there are any Rows inside the viewport

            // Centers the text both horizontally and vertically inside e.Bounds, the empty area of
            // the view.
            var format = new StringFormat {Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center};
            // Draws with the view's own appearance font and a system gray brush; e.Bounds is
            // converted to a RectangleF because this DrawString overload needs one.
            e.Graphics.DrawString("Loading help documentation...", e.Appearance.Font, SystemBrushes.ControlDark, new RectangleF(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height), format);
        }
    }
}
