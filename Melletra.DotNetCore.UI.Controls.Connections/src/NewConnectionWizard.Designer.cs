using Properties=Melletra.DotNetCore.UI.Controls.Connections.Properties;

namespace Melletra.DotNetCore.UI.Controls.Connections
{
    partial class NewConnectionWizard
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewConnectionWizard));
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            this.wizardControl = new DevExpress.XtraWizard.WizardControl();
            this.serverWizardPage = new DevExpress.XtraWizard.WelcomeWizardPage();
            this.labelControlError = new DevExpress.XtraEditors.LabelControl();
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.ConfigureProxyButton = new DevExpress.XtraEditors.SimpleButton();
            this.warningPanel = new System.Windows.Forms.Panel();
            this.layoutControl3 = new DevExpress.XtraLayout.LayoutControl();
            this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
            this.pictureEdit2 = new DevExpress.XtraEditors.PictureEdit();
            this.layoutControlGroup3 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem6 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.serverNameTextBox = new DevExpress.XtraEditors.TextEdit();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.warningPanelControlItem = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem7 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.ProxySettingsControlItem = new DevExpress.XtraLayout.LayoutControlItem();
            this.serverAuthenticationPage = new DevExpress.XtraWizard.WizardPage();
            this.melletraProgressServerAuth = new Melletra.DotNetCore.UI.Controls.Connections.MelletraConnectionProgress();
            this.accessTokenPage = new DevExpress.XtraWizard.WizardPage();
            this.layoutControl4 = new DevExpress.XtraLayout.LayoutControl();
            this.pictureEdit3 = new DevExpress.XtraEditors.PictureEdit();
            this.tokenErrorLabel = new DevExpress.XtraEditors.LabelControl();
            this.accessTokenBox = new DevExpress.XtraEditors.ButtonEdit();
            this.accessTokenMessageLabel = new DevExpress.XtraEditors.LabelControl();
            this.pictureEdit1 = new DevExpress.XtraEditors.PictureEdit();
            this.layoutControlGroup4 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem8 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem9 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem10 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem6 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.TokenErrorControlItem = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem4 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem3 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.progressPanelControlItem = new DevExpress.XtraLayout.LayoutControlItem();
            this.completionWizardPage = new DevExpress.XtraWizard.CompletionWizardPage();
            this.completeReasonLabel = new DevExpress.XtraEditors.LabelControl();
            this.credentialsWizardPage = new DevExpress.XtraWizard.WizardPage();
            this.layoutControl2 = new DevExpress.XtraLayout.LayoutControl();
            this.RemoveConnectionButton = new DevExpress.XtraEditors.SimpleButton();
            this.CredentialsChangedLabel = new DevExpress.XtraEditors.LabelControl();
            this.tokenPasswordBox = new DevExpress.XtraEditors.TextEdit();
            this.tokenUsernameBox = new DevExpress.XtraEditors.TextEdit();
            this.layoutControlGroup2 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            this.ReEnterCredentialsControlItem = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem9 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.RemoveConnectionButtonControlItem = new DevExpress.XtraLayout.LayoutControlItem();
            this.progressWizardPage = new DevExpress.XtraWizard.WizardPage();
            this.progressPanel1 = new Melletra.DotNetCore.UI.Controls.Connections.MelletraConnectionProgress();
            this.selectOwnerWizardPage = new DevExpress.XtraWizard.WizardPage();
            this.layoutControl5 = new DevExpress.XtraLayout.LayoutControl();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.adminPassword = new DevExpress.XtraEditors.TextEdit();
            this.adminUsername = new DevExpress.XtraEditors.TextEdit();
            this.layoutControlGroup5 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.adminUsernameControlItem = new DevExpress.XtraLayout.LayoutControlItem();
            this.adminPasswordControlItem = new DevExpress.XtraLayout.LayoutControlItem();
            this.adminTextControlItem = new DevExpress.XtraLayout.LayoutControlItem();
            this.validatingUserCredentialsPage = new DevExpress.XtraWizard.WizardPage();
            this.verifyingUsersProgressPanel = new Melletra.DotNetCore.UI.Controls.Connections.MelletraConnectionProgress();
            this.ssoWizardPage = new DevExpress.XtraWizard.WizardPage();
            this.melletraConnectionProgressSso = new Melletra.DotNetCore.UI.Controls.Connections.MelletraConnectionProgress();
            this.validatingTwoFactorPage = new DevExpress.XtraWizard.WizardPage();
            this.validationProgressPanel = new Melletra.DotNetCore.UI.Controls.Connections.MelletraConnectionProgress();
            this.getTwoFactorAuthPage = new DevExpress.XtraWizard.WizardPage();
            this.layoutControl6 = new DevExpress.XtraLayout.LayoutControl();
            this.EmailSentPictureEdit = new DevExpress.XtraEditors.PictureEdit();
            this.ContactMajorMelletraPanel = new DevExpress.XtraEditors.PanelControl();
            this.layoutControl7 = new DevExpress.XtraLayout.LayoutControl();
            this.CloseButton = new DevExpress.XtraEditors.SimpleButton();
            this.labelControl5 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.layoutControlGroup7 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem13 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem14 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem15 = new DevExpress.XtraLayout.LayoutControlItem();
            this.DidNotGetACodeLabel = new DevExpress.XtraEditors.LabelControl();
            this.SendCodeInEmailLabel = new DevExpress.XtraEditors.LabelControl();
            this.AuthCodeTextEdit = new DevExpress.XtraEditors.TextEdit();
            this.layoutControlGroup6 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem5 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItem11 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem12 = new DevExpress.XtraLayout.LayoutControlItem();
            this.EmailSentPictureEditControlItem = new DevExpress.XtraLayout.LayoutControlItem();
            this.ContactMajorMelletraPanelControlItem = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem8 = new DevExpress.XtraLayout.EmptySpaceItem();
            ((System.ComponentModel.ISupportInitialize)(this.wizardControl)).BeginInit();
            this.wizardControl.SuspendLayout();
            this.serverWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            this.warningPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl3)).BeginInit();
            this.layoutControl3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit2.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.serverNameTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.warningPanelControlItem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ProxySettingsControlItem)).BeginInit();
            this.serverAuthenticationPage.SuspendLayout();
            this.accessTokenPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl4)).BeginInit();
            this.layoutControl4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit3.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.accessTokenBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem9)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem10)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TokenErrorControlItem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressPanelControlItem)).BeginInit();
            this.completionWizardPage.SuspendLayout();
            this.credentialsWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl2)).BeginInit();
            this.layoutControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tokenPasswordBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tokenUsernameBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ReEnterCredentialsControlItem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem9)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.RemoveConnectionButtonControlItem)).BeginInit();
            this.progressWizardPage.SuspendLayout();
            this.selectOwnerWizardPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl5)).BeginInit();
            this.layoutControl5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.adminPassword.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.adminUsername.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.adminUsernameControlItem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.adminPasswordControlItem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.adminTextControlItem)).BeginInit();
            this.validatingUserCredentialsPage.SuspendLayout();
            this.ssoWizardPage.SuspendLayout();
            this.validatingTwoFactorPage.SuspendLayout();
            this.getTwoFactorAuthPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl6)).BeginInit();
            this.layoutControl6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.EmailSentPictureEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ContactMajorMelletraPanel)).BeginInit();
            this.ContactMajorMelletraPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl7)).BeginInit();
            this.layoutControl7.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem13)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem14)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem15)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.AuthCodeTextEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem11)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem12)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EmailSentPictureEditControlItem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ContactMajorMelletraPanelControlItem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem8)).BeginInit();
            this.SuspendLayout();
            // 
            // wizardControl
            // 
            this.wizardControl.AllowAutoScaling = DevExpress.Utils.DefaultBoolean.True;
            this.wizardControl.Controls.Add(this.serverWizardPage);
            this.wizardControl.Controls.Add(this.serverAuthenticationPage);
            this.wizardControl.Controls.Add(this.accessTokenPage);
            this.wizardControl.Controls.Add(this.completionWizardPage);
            this.wizardControl.Controls.Add(this.credentialsWizardPage);
            this.wizardControl.Controls.Add(this.progressWizardPage);
            this.wizardControl.Controls.Add(this.selectOwnerWizardPage);
            this.wizardControl.Controls.Add(this.validatingUserCredentialsPage);
            this.wizardControl.Controls.Add(this.ssoWizardPage);
            this.wizardControl.Controls.Add(this.validatingTwoFactorPage);
            this.wizardControl.Controls.Add(this.getTwoFactorAuthPage);
            this.wizardControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardControl.Location = new System.Drawing.Point(0, 0);
            this.wizardControl.Margin = new System.Windows.Forms.Padding(2);
            this.wizardControl.MinimumSize = new System.Drawing.Size(60, 57);
            this.wizardControl.Name = "wizardControl";
            this.wizardControl.Pages.AddRange(new DevExpress.XtraWizard.BaseWizardPage[] {
            this.serverWizardPage,
            this.serverAuthenticationPage,
            this.ssoWizardPage,
            this.accessTokenPage,
            this.credentialsWizardPage,
            this.validatingUserCredentialsPage,
            this.getTwoFactorAuthPage,
            this.validatingTwoFactorPage,
            this.selectOwnerWizardPage,
            this.progressWizardPage,
            this.completionWizardPage});
            this.wizardControl.PreviousText = "";
            this.wizardControl.Size = new System.Drawing.Size(583, 316);
            this.wizardControl.Text = " ";
            this.wizardControl.UseCancelButton = false;
            this.wizardControl.WizardStyle = DevExpress.XtraWizard.WizardStyle.WizardAero;
            this.wizardControl.SelectedPageChanged += new DevExpress.XtraWizard.WizardPageChangedEventHandler(this.wizardControl1_SelectedPageChanged);
            this.wizardControl.SelectedPageChanging += new DevExpress.XtraWizard.WizardPageChangingEventHandler(this.wizardControl_SelectedPageChanging);
            this.wizardControl.CancelClick += new System.ComponentModel.CancelEventHandler(this.wizardControl1_CancelClick);
            this.wizardControl.FinishClick += new System.ComponentModel.CancelEventHandler(this.wizardControl1_FinishClick);
            // 
            // serverWizardPage
            // 
            this.serverWizardPage.Controls.Add(this.labelControlError);
            this.serverWizardPage.Controls.Add(this.layoutControl1);
            this.serverWizardPage.Margin = new System.Windows.Forms.Padding(2);
            this.serverWizardPage.Name = "serverWizardPage";
            this.serverWizardPage.Size = new System.Drawing.Size(523, 148);
            this.serverWizardPage.Text = "What Melletra server do you want to connect to?";
            this.serverWizardPage.PageValidating += new DevExpress.XtraWizard.WizardPageValidatingEventHandler(this.serverWizardPage_PageValidating);
            this.serverWizardPage.PageInit += new System.EventHandler(this.serverWizardPage_PageInit);
            // 
            // labelControlError
            // 
            this.labelControlError.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            this.labelControlError.Appearance.ForeColor = System.Drawing.Color.Red;
            this.labelControlError.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelControlError.Location = new System.Drawing.Point(7, 50);
            this.labelControlError.Margin = new System.Windows.Forms.Padding(2);
            this.labelControlError.Name = "labelControlError";
            this.labelControlError.Size = new System.Drawing.Size(493, 0);
            this.labelControlError.TabIndex = 29;
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.ConfigureProxyButton);
            this.layoutControl1.Controls.Add(this.warningPanel);
            this.layoutControl1.Controls.Add(this.serverNameTextBox);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Margin = new System.Windows.Forms.Padding(2);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.Root = this.layoutControlGroup1;
            this.layoutControl1.Size = new System.Drawing.Size(523, 148);
            this.layoutControl1.TabIndex = 33;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // ConfigureProxyButton
            // 
            this.ConfigureProxyButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ConfigureProxyButton.AutoWidthInLayoutControl = true;
            this.ConfigureProxyButton.Location = new System.Drawing.Point(378, 124);
            this.ConfigureProxyButton.MinimumSize = new System.Drawing.Size(143, 0);
            this.ConfigureProxyButton.Name = "ConfigureProxyButton";
            this.ConfigureProxyButton.Size = new System.Drawing.Size(143, 22);
            this.ConfigureProxyButton.StyleController = this.layoutControl1;
            this.ConfigureProxyButton.TabIndex = 31;
            this.ConfigureProxyButton.Text = "Configure Proxy Settings...";
            this.ConfigureProxyButton.Click += new System.EventHandler(this.ConfigureProxyButton_Click);
            // 
            // warningPanel
            // 
            this.warningPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.warningPanel.Controls.Add(this.layoutControl3);
            this.warningPanel.Location = new System.Drawing.Point(2, 26);
            this.warningPanel.Margin = new System.Windows.Forms.Padding(2);
            this.warningPanel.Name = "warningPanel";
            this.warningPanel.Size = new System.Drawing.Size(519, 94);
            this.warningPanel.TabIndex = 30;
            this.warningPanel.Visible = false;
            // 
            // layoutControl3
            // 
            this.layoutControl3.Controls.Add(this.labelControl4);
            this.layoutControl3.Controls.Add(this.pictureEdit2);
            this.layoutControl3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl3.Location = new System.Drawing.Point(0, 0);
            this.layoutControl3.Margin = new System.Windows.Forms.Padding(2);
            this.layoutControl3.Name = "layoutControl3";
            this.layoutControl3.Root = this.layoutControlGroup3;
            this.layoutControl3.Size = new System.Drawing.Size(519, 94);
            this.layoutControl3.TabIndex = 0;
            this.layoutControl3.Text = "layoutControl3";
            // 
            // labelControl4
            // 
            this.labelControl4.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelControl4.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelControl4.Location = new System.Drawing.Point(99, 2);
            this.labelControl4.Name = "labelControl4";
            this.labelControl4.Size = new System.Drawing.Size(418, 52);
            this.labelControl4.StyleController = this.layoutControl3;
            this.labelControl4.TabIndex = 10;
            this.labelControl4.Text = "The server you are connecting to does not belong to Melletra.\r\nYou may be sending data" +
    " to an untrusted source.  \r\n\r\nClick Next to ignore this warning.";
            // 
            // pictureEdit2
            // 
            this.pictureEdit2.EditValue = ((object)(resources.GetObject("pictureEdit2.EditValue")));
            this.pictureEdit2.Location = new System.Drawing.Point(2, 2);
            this.pictureEdit2.MinimumSize = new System.Drawing.Size(80, 80);
            this.pictureEdit2.Name = "pictureEdit2";
            this.pictureEdit2.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureEdit2.Size = new System.Drawing.Size(93, 90);
            this.pictureEdit2.StyleController = this.layoutControl3;
            this.pictureEdit2.TabIndex = 8;
            // 
            // layoutControlGroup3
            // 
            this.layoutControlGroup3.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup3.GroupBordersVisible = false;
            this.layoutControlGroup3.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem5,
            this.layoutControlItem6,
            this.emptySpaceItem1});
            this.layoutControlGroup3.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup3.Name = "layoutControlGroup3";
            this.layoutControlGroup3.OptionsItemText.TextToControlDistance = 5;
            this.layoutControlGroup3.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutControlGroup3.Size = new System.Drawing.Size(519, 94);
            this.layoutControlGroup3.TextVisible = false;
            // 
            // layoutControlItem5
            // 
            this.layoutControlItem5.Control = this.labelControl4;
            this.layoutControlItem5.Location = new System.Drawing.Point(97, 0);
            this.layoutControlItem5.Name = "layoutControlItem5";
            this.layoutControlItem5.Size = new System.Drawing.Size(422, 56);
            this.layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem5.TextVisible = false;
            // 
            // layoutControlItem6
            // 
            this.layoutControlItem6.Control = this.pictureEdit2;
            this.layoutControlItem6.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem6.Name = "layoutControlItem6";
            this.layoutControlItem6.Size = new System.Drawing.Size(97, 94);
            this.layoutControlItem6.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem6.TextVisible = false;
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.Location = new System.Drawing.Point(97, 56);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(422, 38);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // serverNameTextBox
            // 
            this.serverNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.serverNameTextBox.EditValue = "";
            this.serverNameTextBox.Location = new System.Drawing.Point(73, 2);
            this.serverNameTextBox.Name = "serverNameTextBox";
            this.serverNameTextBox.Properties.NullText = "customer.melletra.com";
            this.serverNameTextBox.Properties.NullValuePrompt = "customer.melletra.com";
            this.serverNameTextBox.Properties.NullValuePromptShowForEmptyValue = true;
            this.serverNameTextBox.Size = new System.Drawing.Size(448, 20);
            this.serverNameTextBox.StyleController = this.layoutControl1;
            this.serverNameTextBox.TabIndex = 0;
            this.serverNameTextBox.EditValueChanged += new System.EventHandler(this.serverNameTextBox_EditValueChanged);
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem1,
            this.warningPanelControlItem,
            this.emptySpaceItem7,
            this.ProxySettingsControlItem});
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup1.Name = "layoutControlGroup1";
            this.layoutControlGroup1.OptionsItemText.TextToControlDistance = 5;
            this.layoutControlGroup1.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutControlGroup1.Size = new System.Drawing.Size(523, 148);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.serverNameTextBox;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(523, 24);
            this.layoutControlItem1.Text = "Melletra Server:";
            this.layoutControlItem1.TextSize = new System.Drawing.Size(66, 13);
            // 
            // warningPanelControlItem
            // 
            this.warningPanelControlItem.Control = this.warningPanel;
            this.warningPanelControlItem.Location = new System.Drawing.Point(0, 24);
            this.warningPanelControlItem.Name = "warningPanelControlItem";
            this.warningPanelControlItem.Size = new System.Drawing.Size(523, 98);
            this.warningPanelControlItem.TextSize = new System.Drawing.Size(0, 0);
            this.warningPanelControlItem.TextVisible = false;
            // 
            // emptySpaceItem7
            // 
            this.emptySpaceItem7.AllowHotTrack = false;
            this.emptySpaceItem7.Location = new System.Drawing.Point(0, 122);
            this.emptySpaceItem7.Name = "emptySpaceItem7";
            this.emptySpaceItem7.Size = new System.Drawing.Size(376, 26);
            this.emptySpaceItem7.TextSize = new System.Drawing.Size(0, 0);
            // 
            // ProxySettingsControlItem
            // 
            this.ProxySettingsControlItem.Control = this.ConfigureProxyButton;
            this.ProxySettingsControlItem.Location = new System.Drawing.Point(376, 122);
            this.ProxySettingsControlItem.Name = "ProxySettingsControlItem";
            this.ProxySettingsControlItem.Size = new System.Drawing.Size(147, 26);
            this.ProxySettingsControlItem.TextSize = new System.Drawing.Size(0, 0);
            this.ProxySettingsControlItem.TextVisible = false;
            // 
            // serverAuthenticationPage
            // 
            this.serverAuthenticationPage.AllowBack = false;
            this.serverAuthenticationPage.AllowNext = false;
            this.serverAuthenticationPage.Controls.Add(this.melletraProgressServerAuth);
            this.serverAuthenticationPage.Margin = new System.Windows.Forms.Padding(2);
            this.serverAuthenticationPage.Name = "serverAuthenticationPage";
            this.serverAuthenticationPage.Size = new System.Drawing.Size(523, 148);
            this.serverAuthenticationPage.Text = "Verifying Server Authentication";
            this.serverAuthenticationPage.PageInit += new System.EventHandler(this.serverAuthenticationPage_PageInit);
            // 
            // melletraProgressServerAuth
            // 
            this.melletraProgressServerAuth.Appearance.BackColor = System.Drawing.Color.White;
            this.melletraProgressServerAuth.Appearance.Options.UseBackColor = true;
            this.melletraProgressServerAuth.Dock = System.Windows.Forms.DockStyle.Fill;
            this.melletraProgressServerAuth.Location = new System.Drawing.Point(0, 0);
            this.melletraProgressServerAuth.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.melletraProgressServerAuth.Name = "melletraProgressServerAuth";
            this.melletraProgressServerAuth.Size = new System.Drawing.Size(523, 148);
            this.melletraProgressServerAuth.TabIndex = 4;
            // 
            // accessTokenPage
            // 
            this.accessTokenPage.AllowBack = false;
            this.accessTokenPage.AllowNext = false;
            this.accessTokenPage.Controls.Add(this.layoutControl4);
            this.accessTokenPage.Margin = new System.Windows.Forms.Padding(2);
            this.accessTokenPage.Name = "accessTokenPage";
            this.accessTokenPage.Size = new System.Drawing.Size(523, 148);
            this.accessTokenPage.Text = "Single Sign-On Authentication";
            this.accessTokenPage.PageValidating += new DevExpress.XtraWizard.WizardPageValidatingEventHandler(this.accessTokenPage_PageValidating);
            this.accessTokenPage.PageInit += new System.EventHandler(this.accessTokenPage_PageInit);
            // 
            // layoutControl4
            // 
            this.layoutControl4.Controls.Add(this.pictureEdit3);
            this.layoutControl4.Controls.Add(this.tokenErrorLabel);
            this.layoutControl4.Controls.Add(this.accessTokenBox);
            this.layoutControl4.Controls.Add(this.accessTokenMessageLabel);
            this.layoutControl4.Controls.Add(this.pictureEdit1);
            this.layoutControl4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl4.Location = new System.Drawing.Point(0, 0);
            this.layoutControl4.Name = "layoutControl4";
            this.layoutControl4.Root = this.layoutControlGroup4;
            this.layoutControl4.Size = new System.Drawing.Size(523, 148);
            this.layoutControl4.TabIndex = 9;
            this.layoutControl4.Text = "layoutControl4";
            // 
            // pictureEdit3
            // 
            this.pictureEdit3.EditValue = global::Melletra.DotNetCore.UI.Controls.Connections.Properties.Resources.snake;
            this.pictureEdit3.Location = new System.Drawing.Point(235, 83);
            this.pictureEdit3.Name = "pictureEdit3";
            this.pictureEdit3.Properties.AllowFocused = false;
            this.pictureEdit3.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureEdit3.Properties.ReadOnly = true;
            this.pictureEdit3.Properties.ShowCameraMenuItem = DevExpress.XtraEditors.Controls.CameraMenuItemVisibility.Auto;
            this.pictureEdit3.Properties.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Zoom;
            this.pictureEdit3.Size = new System.Drawing.Size(28, 20);
            this.pictureEdit3.StyleController = this.layoutControl4;
            this.pictureEdit3.TabIndex = 9;
            // 
            // tokenErrorLabel
            // 
            this.tokenErrorLabel.Appearance.ForeColor = System.Drawing.Color.Red;
            this.tokenErrorLabel.Location = new System.Drawing.Point(2, 107);
            this.tokenErrorLabel.Margin = new System.Windows.Forms.Padding(2);
            this.tokenErrorLabel.Name = "tokenErrorLabel";
            this.tokenErrorLabel.Size = new System.Drawing.Size(24, 13);
            this.tokenErrorLabel.StyleController = this.layoutControl4;
            this.tokenErrorLabel.TabIndex = 8;
            this.tokenErrorLabel.Text = "Error";
            this.tokenErrorLabel.Visible = false;
            // 
            // accessTokenBox
            // 
            this.accessTokenBox.EditValue = "";
            this.accessTokenBox.Location = new System.Drawing.Point(74, 59);
            this.accessTokenBox.Margin = new System.Windows.Forms.Padding(2);
            this.accessTokenBox.Name = "accessTokenBox";
            this.accessTokenBox.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "Apply", -1, true, true, false, DevExpress.XtraEditors.ImageLocation.MiddleLeft, null, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, "", null, null, true)});
            this.accessTokenBox.Properties.MaxLength = 60;
            this.accessTokenBox.Properties.NullText = "API Token is required";
            this.accessTokenBox.Properties.NullValuePrompt = "API Token";
            this.accessTokenBox.Properties.NullValuePromptShowForEmptyValue = true;
            this.accessTokenBox.Size = new System.Drawing.Size(447, 20);
            this.accessTokenBox.StyleController = this.layoutControl4;
            this.accessTokenBox.TabIndex = 6;
            this.accessTokenBox.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.accessTokenBox_ButtonClick);
            this.accessTokenBox.EditValueChanged += new System.EventHandler(this.accessTokenBox_EditValueChanged);
            // 
            // accessTokenMessageLabel
            // 
            this.accessTokenMessageLabel.AllowHtmlString = true;
            this.accessTokenMessageLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.accessTokenMessageLabel.Location = new System.Drawing.Point(78, 2);
            this.accessTokenMessageLabel.Margin = new System.Windows.Forms.Padding(2);
            this.accessTokenMessageLabel.Name = "accessTokenMessageLabel";
            this.accessTokenMessageLabel.Size = new System.Drawing.Size(443, 13);
            this.accessTokenMessageLabel.StyleController = this.layoutControl4;
            this.accessTokenMessageLabel.TabIndex = 1;
            this.accessTokenMessageLabel.Text = "Your Melletra server is configured to authenticate through SSO";
            // 
            // pictureEdit1
            // 
            this.pictureEdit1.EditValue = ((object)(resources.GetObject("pictureEdit1.EditValue")));
            this.pictureEdit1.Location = new System.Drawing.Point(2, 2);
            this.pictureEdit1.Margin = new System.Windows.Forms.Padding(2);
            this.pictureEdit1.MaximumSize = new System.Drawing.Size(52, 53);
            this.pictureEdit1.MinimumSize = new System.Drawing.Size(52, 53);
            this.pictureEdit1.Name = "pictureEdit1";
            this.pictureEdit1.Properties.AllowFocused = false;
            this.pictureEdit1.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureEdit1.Properties.ReadOnly = true;
            this.pictureEdit1.Size = new System.Drawing.Size(52, 53);
            this.pictureEdit1.StyleController = this.layoutControl4;
            this.pictureEdit1.TabIndex = 7;
            // 
            // layoutControlGroup4
            // 
            this.layoutControlGroup4.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup4.GroupBordersVisible = false;
            this.layoutControlGroup4.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem8,
            this.layoutControlItem9,
            this.layoutControlItem10,
            this.emptySpaceItem6,
            this.TokenErrorControlItem,
            this.emptySpaceItem4,
            this.emptySpaceItem3,
            this.progressPanelControlItem});
            this.layoutControlGroup4.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup4.Name = "layoutControlGroup4";
            this.layoutControlGroup4.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutControlGroup4.Size = new System.Drawing.Size(523, 148);
            this.layoutControlGroup4.TextVisible = false;
            // 
            // layoutControlItem8
            // 
            this.layoutControlItem8.Control = this.pictureEdit1;
            this.layoutControlItem8.ControlAlignment = System.Drawing.ContentAlignment.MiddleLeft;
            this.layoutControlItem8.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem8.Name = "layoutControlItem8";
            this.layoutControlItem8.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 22, 2, 2);
            this.layoutControlItem8.Size = new System.Drawing.Size(76, 57);
            this.layoutControlItem8.TextLocation = DevExpress.Utils.Locations.Top;
            this.layoutControlItem8.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem8.TextVisible = false;
            // 
            // layoutControlItem9
            // 
            this.layoutControlItem9.Control = this.accessTokenMessageLabel;
            this.layoutControlItem9.Location = new System.Drawing.Point(76, 0);
            this.layoutControlItem9.Name = "layoutControlItem9";
            this.layoutControlItem9.Size = new System.Drawing.Size(447, 57);
            this.layoutControlItem9.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem9.TextVisible = false;
            // 
            // layoutControlItem10
            // 
            this.layoutControlItem10.Control = this.accessTokenBox;
            this.layoutControlItem10.Location = new System.Drawing.Point(0, 57);
            this.layoutControlItem10.Name = "layoutControlItem10";
            this.layoutControlItem10.Size = new System.Drawing.Size(523, 24);
            this.layoutControlItem10.Text = "Access Token:";
            this.layoutControlItem10.TextSize = new System.Drawing.Size(69, 13);
            // 
            // emptySpaceItem6
            // 
            this.emptySpaceItem6.AllowHotTrack = false;
            this.emptySpaceItem6.Location = new System.Drawing.Point(0, 122);
            this.emptySpaceItem6.Name = "emptySpaceItem6";
            this.emptySpaceItem6.Size = new System.Drawing.Size(523, 26);
            this.emptySpaceItem6.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.emptySpaceItem6.TextSize = new System.Drawing.Size(0, 0);
            // 
            // TokenErrorControlItem
            // 
            this.TokenErrorControlItem.Control = this.tokenErrorLabel;
            this.TokenErrorControlItem.Location = new System.Drawing.Point(0, 105);
            this.TokenErrorControlItem.Name = "TokenErrorControlItem";
            this.TokenErrorControlItem.Size = new System.Drawing.Size(523, 17);
            this.TokenErrorControlItem.TextSize = new System.Drawing.Size(0, 0);
            this.TokenErrorControlItem.TextVisible = false;
            this.TokenErrorControlItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            // 
            // emptySpaceItem4
            // 
            this.emptySpaceItem4.AllowHotTrack = false;
            this.emptySpaceItem4.Location = new System.Drawing.Point(0, 81);
            this.emptySpaceItem4.Name = "emptySpaceItem4";
            this.emptySpaceItem4.Size = new System.Drawing.Size(233, 24);
            this.emptySpaceItem4.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem3
            // 
            this.emptySpaceItem3.AllowHotTrack = false;
            this.emptySpaceItem3.Location = new System.Drawing.Point(265, 81);
            this.emptySpaceItem3.Name = "emptySpaceItem3";
            this.emptySpaceItem3.Size = new System.Drawing.Size(258, 24);
            this.emptySpaceItem3.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.emptySpaceItem3.TextSize = new System.Drawing.Size(0, 0);
            // 
            // progressPanelControlItem
            // 
            this.progressPanelControlItem.Control = this.pictureEdit3;
            this.progressPanelControlItem.Location = new System.Drawing.Point(233, 81);
            this.progressPanelControlItem.Name = "progressPanelControlItem";
            this.progressPanelControlItem.Size = new System.Drawing.Size(32, 24);
            this.progressPanelControlItem.TextSize = new System.Drawing.Size(0, 0);
            this.progressPanelControlItem.TextVisible = false;
            // 
            // completionWizardPage
            // 
            this.completionWizardPage.AllowBack = false;
            this.completionWizardPage.AllowCancel = false;
            this.completionWizardPage.Controls.Add(this.completeReasonLabel);
            this.completionWizardPage.Margin = new System.Windows.Forms.Padding(2);
            this.completionWizardPage.Name = "completionWizardPage";
            this.completionWizardPage.Size = new System.Drawing.Size(523, 148);
            this.completionWizardPage.Text = "You have successfully added an account for {domain}";
            // 
            // completeReasonLabel
            // 
            this.completeReasonLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.completeReasonLabel.Location = new System.Drawing.Point(2, 2);
            this.completeReasonLabel.Margin = new System.Windows.Forms.Padding(2);
            this.completeReasonLabel.Name = "completeReasonLabel";
            this.completeReasonLabel.Size = new System.Drawing.Size(387, 0);
            this.completeReasonLabel.TabIndex = 0;
            // 
            // credentialsWizardPage
            // 
            this.credentialsWizardPage.AllowBack = false;
            this.credentialsWizardPage.Controls.Add(this.layoutControl2);
            this.credentialsWizardPage.Margin = new System.Windows.Forms.Padding(2);
            this.credentialsWizardPage.Name = "credentialsWizardPage";
            this.credentialsWizardPage.Size = new System.Drawing.Size(523, 148);
            this.credentialsWizardPage.Text = "Enter your Melletra credentials";
            this.credentialsWizardPage.PageValidating += new DevExpress.XtraWizard.WizardPageValidatingEventHandler(this.credentialsWizardPage_PageValidating);
            this.credentialsWizardPage.PageInit += new System.EventHandler(this.credentialsWizardPage_PageInit);
            // 
            // layoutControl2
            // 
            this.layoutControl2.Controls.Add(this.RemoveConnectionButton);
            this.layoutControl2.Controls.Add(this.CredentialsChangedLabel);
            this.layoutControl2.Controls.Add(this.tokenPasswordBox);
            this.layoutControl2.Controls.Add(this.tokenUsernameBox);
            this.layoutControl2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl2.Location = new System.Drawing.Point(0, 0);
            this.layoutControl2.Margin = new System.Windows.Forms.Padding(2);
            this.layoutControl2.Name = "layoutControl2";
            this.layoutControl2.Root = this.layoutControlGroup2;
            this.layoutControl2.Size = new System.Drawing.Size(523, 148);
            this.layoutControl2.TabIndex = 44;
            this.layoutControl2.Text = "layoutControl2";
            // 
            // RemoveConnectionButton
            // 
            this.RemoveConnectionButton.Location = new System.Drawing.Point(2, 124);
            this.RemoveConnectionButton.Name = "RemoveConnectionButton";
            this.RemoveConnectionButton.Size = new System.Drawing.Size(107, 22);
            this.RemoveConnectionButton.StyleController = this.layoutControl2;
            this.RemoveConnectionButton.TabIndex = 5;
            this.RemoveConnectionButton.Text = "Remove Connection";
            this.RemoveConnectionButton.Click += new System.EventHandler(this.RemoveConnectionButton_Click);
            // 
            // CredentialsChangedLabel
            // 
            this.CredentialsChangedLabel.Appearance.Font = new System.Drawing.Font("Open Sans", 10F);
            this.CredentialsChangedLabel.Location = new System.Drawing.Point(2, 2);
            this.CredentialsChangedLabel.Name = "CredentialsChangedLabel";
            this.CredentialsChangedLabel.Size = new System.Drawing.Size(461, 18);
            this.CredentialsChangedLabel.StyleController = this.layoutControl2;
            this.CredentialsChangedLabel.TabIndex = 4;
            this.CredentialsChangedLabel.Text = "Your credentials have changed.  Please re-enter your Melletra credentials below.";
            // 
            // tokenPasswordBox
            // 
            this.tokenPasswordBox.Location = new System.Drawing.Point(62, 76);
            this.tokenPasswordBox.Name = "tokenPasswordBox";
            this.tokenPasswordBox.Properties.UseSystemPasswordChar = true;
            this.tokenPasswordBox.Size = new System.Drawing.Size(454, 20);
            this.tokenPasswordBox.StyleController = this.layoutControl2;
            this.tokenPasswordBox.TabIndex = 2;
            // 
            // tokenUsernameBox
            // 
            this.tokenUsernameBox.Location = new System.Drawing.Point(62, 42);
            this.tokenUsernameBox.Name = "tokenUsernameBox";
            this.tokenUsernameBox.Size = new System.Drawing.Size(454, 20);
            this.tokenUsernameBox.StyleController = this.layoutControl2;
            this.tokenUsernameBox.TabIndex = 0;
            // 
            // layoutControlGroup2
            // 
            this.layoutControlGroup2.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup2.GroupBordersVisible = false;
            this.layoutControlGroup2.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem3,
            this.layoutControlItem4,
            this.ReEnterCredentialsControlItem,
            this.emptySpaceItem2,
            this.emptySpaceItem9,
            this.RemoveConnectionButtonControlItem});
            this.layoutControlGroup2.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup2.Name = "layoutControlGroup2";
            this.layoutControlGroup2.OptionsItemText.TextToControlDistance = 5;
            this.layoutControlGroup2.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutControlGroup2.Size = new System.Drawing.Size(523, 148);
            this.layoutControlGroup2.TextVisible = false;
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Control = this.tokenUsernameBox;
            this.layoutControlItem3.Location = new System.Drawing.Point(0, 35);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.Size = new System.Drawing.Size(523, 34);
            this.layoutControlItem3.Spacing = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.layoutControlItem3.Text = "Email:";
            this.layoutControlItem3.TextSize = new System.Drawing.Size(50, 13);
            // 
            // layoutControlItem4
            // 
            this.layoutControlItem4.Control = this.tokenPasswordBox;
            this.layoutControlItem4.Location = new System.Drawing.Point(0, 69);
            this.layoutControlItem4.Name = "layoutControlItem4";
            this.layoutControlItem4.Size = new System.Drawing.Size(523, 34);
            this.layoutControlItem4.Spacing = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.layoutControlItem4.Text = "Password:";
            this.layoutControlItem4.TextSize = new System.Drawing.Size(50, 13);
            // 
            // ReEnterCredentialsControlItem
            // 
            this.ReEnterCredentialsControlItem.Control = this.CredentialsChangedLabel;
            this.ReEnterCredentialsControlItem.Location = new System.Drawing.Point(0, 0);
            this.ReEnterCredentialsControlItem.Name = "ReEnterCredentialsControlItem";
            this.ReEnterCredentialsControlItem.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 2, 15);
            this.ReEnterCredentialsControlItem.Size = new System.Drawing.Size(523, 35);
            this.ReEnterCredentialsControlItem.TextSize = new System.Drawing.Size(0, 0);
            this.ReEnterCredentialsControlItem.TextVisible = false;
            // 
            // emptySpaceItem2
            // 
            this.emptySpaceItem2.AllowHotTrack = false;
            this.emptySpaceItem2.Location = new System.Drawing.Point(0, 103);
            this.emptySpaceItem2.Name = "emptySpaceItem2";
            this.emptySpaceItem2.Size = new System.Drawing.Size(523, 19);
            this.emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem9
            // 
            this.emptySpaceItem9.AllowHotTrack = false;
            this.emptySpaceItem9.Location = new System.Drawing.Point(111, 122);
            this.emptySpaceItem9.Name = "emptySpaceItem9";
            this.emptySpaceItem9.Size = new System.Drawing.Size(412, 26);
            this.emptySpaceItem9.TextSize = new System.Drawing.Size(0, 0);
            // 
            // RemoveConnectionButtonControlItem
            // 
            this.RemoveConnectionButtonControlItem.Control = this.RemoveConnectionButton;
            this.RemoveConnectionButtonControlItem.Location = new System.Drawing.Point(0, 122);
            this.RemoveConnectionButtonControlItem.Name = "RemoveConnectionButtonControlItem";
            this.RemoveConnectionButtonControlItem.Size = new System.Drawing.Size(111, 26);
            this.RemoveConnectionButtonControlItem.TextSize = new System.Drawing.Size(0, 0);
            this.RemoveConnectionButtonControlItem.TextVisible = false;
            // 
            // progressWizardPage
            // 
            this.progressWizardPage.AllowBack = false;
            this.progressWizardPage.AllowFinish = false;
            this.progressWizardPage.AllowNext = false;
            this.progressWizardPage.Controls.Add(this.progressPanel1);
            this.progressWizardPage.Margin = new System.Windows.Forms.Padding(2);
            this.progressWizardPage.Name = "progressWizardPage";
            this.progressWizardPage.Size = new System.Drawing.Size(523, 148);
            this.progressWizardPage.Text = "Validating user role";
            this.progressWizardPage.PageInit += new System.EventHandler(this.progressWizardPage_PageInit);
            // 
            // progressPanel1
            // 
            this.progressPanel1.Appearance.BackColor = System.Drawing.Color.White;
            this.progressPanel1.Appearance.Options.UseBackColor = true;
            this.progressPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.progressPanel1.Location = new System.Drawing.Point(0, 0);
            this.progressPanel1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.progressPanel1.Name = "progressPanel1";
            this.progressPanel1.Size = new System.Drawing.Size(523, 148);
            this.progressPanel1.TabIndex = 0;
            // 
            // selectOwnerWizardPage
            // 
            this.selectOwnerWizardPage.AllowBack = false;
            this.selectOwnerWizardPage.AllowFinish = false;
            this.selectOwnerWizardPage.Controls.Add(this.layoutControl5);
            this.selectOwnerWizardPage.Margin = new System.Windows.Forms.Padding(2);
            this.selectOwnerWizardPage.Name = "selectOwnerWizardPage";
            this.selectOwnerWizardPage.Size = new System.Drawing.Size(523, 148);
            this.selectOwnerWizardPage.Text = "Enter Admin credentials";
            this.selectOwnerWizardPage.PageValidating += new DevExpress.XtraWizard.WizardPageValidatingEventHandler(this.selectOwnerWizardPage_PageValidating);
            // 
            // layoutControl5
            // 
            this.layoutControl5.Controls.Add(this.labelControl1);
            this.layoutControl5.Controls.Add(this.adminPassword);
            this.layoutControl5.Controls.Add(this.adminUsername);
            this.layoutControl5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl5.Location = new System.Drawing.Point(0, 0);
            this.layoutControl5.Margin = new System.Windows.Forms.Padding(2);
            this.layoutControl5.Name = "layoutControl5";
            this.layoutControl5.Root = this.layoutControlGroup5;
            this.layoutControl5.Size = new System.Drawing.Size(523, 148);
            this.layoutControl5.TabIndex = 45;
            this.layoutControl5.Text = "layoutControl5";
            // 
            // labelControl1
            // 
            this.labelControl1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelControl1.Location = new System.Drawing.Point(7, 7);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(509, 26);
            this.labelControl1.StyleController = this.layoutControl5;
            this.labelControl1.TabIndex = 4;
            this.labelControl1.Text = "Melletra access tokens can only be created by Admin or Privileged users.  Please have" +
    " an Admin or Privileged user enter their credentials below so we can create an a" +
    "ccess token for your account.";
            // 
            // adminPassword
            // 
            this.adminPassword.Location = new System.Drawing.Point(62, 81);
            this.adminPassword.Name = "adminPassword";
            this.adminPassword.Properties.UseSystemPasswordChar = true;
            this.adminPassword.Size = new System.Drawing.Size(454, 20);
            this.adminPassword.StyleController = this.layoutControl5;
            this.adminPassword.TabIndex = 2;
            // 
            // adminUsername
            // 
            this.adminUsername.Location = new System.Drawing.Point(62, 47);
            this.adminUsername.Name = "adminUsername";
            this.adminUsername.Size = new System.Drawing.Size(454, 20);
            this.adminUsername.StyleController = this.layoutControl5;
            this.adminUsername.TabIndex = 0;
            // 
            // layoutControlGroup5
            // 
            this.layoutControlGroup5.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup5.GroupBordersVisible = false;
            this.layoutControlGroup5.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.adminUsernameControlItem,
            this.adminPasswordControlItem,
            this.adminTextControlItem});
            this.layoutControlGroup5.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup5.Name = "layoutControlGroup2";
            this.layoutControlGroup5.OptionsItemText.TextToControlDistance = 5;
            this.layoutControlGroup5.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutControlGroup5.Size = new System.Drawing.Size(523, 148);
            this.layoutControlGroup5.TextVisible = false;
            // 
            // adminUsernameControlItem
            // 
            this.adminUsernameControlItem.Control = this.adminUsername;
            this.adminUsernameControlItem.Location = new System.Drawing.Point(0, 40);
            this.adminUsernameControlItem.Name = "adminUsernameControlItem";
            this.adminUsernameControlItem.Size = new System.Drawing.Size(523, 34);
            this.adminUsernameControlItem.Spacing = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.adminUsernameControlItem.Text = "Email:";
            this.adminUsernameControlItem.TextSize = new System.Drawing.Size(50, 13);
            // 
            // adminPasswordControlItem
            // 
            this.adminPasswordControlItem.Control = this.adminPassword;
            this.adminPasswordControlItem.Location = new System.Drawing.Point(0, 74);
            this.adminPasswordControlItem.Name = "adminPasswordControlItem";
            this.adminPasswordControlItem.Size = new System.Drawing.Size(523, 74);
            this.adminPasswordControlItem.Spacing = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.adminPasswordControlItem.Text = "Password:";
            this.adminPasswordControlItem.TextSize = new System.Drawing.Size(50, 13);
            // 
            // adminTextControlItem
            // 
            this.adminTextControlItem.Control = this.labelControl1;
            this.adminTextControlItem.Location = new System.Drawing.Point(0, 0);
            this.adminTextControlItem.Name = "adminTextControlItem";
            this.adminTextControlItem.Size = new System.Drawing.Size(523, 40);
            this.adminTextControlItem.Spacing = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
            this.adminTextControlItem.TextSize = new System.Drawing.Size(0, 0);
            this.adminTextControlItem.TextVisible = false;
            // 
            // validatingUserCredentialsPage
            // 
            this.validatingUserCredentialsPage.AllowBack = false;
            this.validatingUserCredentialsPage.AllowFinish = false;
            this.validatingUserCredentialsPage.AllowNext = false;
            this.validatingUserCredentialsPage.Controls.Add(this.verifyingUsersProgressPanel);
            this.validatingUserCredentialsPage.Margin = new System.Windows.Forms.Padding(2);
            this.validatingUserCredentialsPage.Name = "validatingUserCredentialsPage";
            this.validatingUserCredentialsPage.Size = new System.Drawing.Size(523, 148);
            this.validatingUserCredentialsPage.Text = "Verifying user authentication";
            // 
            // verifyingUsersProgressPanel
            // 
            this.verifyingUsersProgressPanel.Appearance.BackColor = System.Drawing.Color.White;
            this.verifyingUsersProgressPanel.Appearance.Options.UseBackColor = true;
            this.verifyingUsersProgressPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.verifyingUsersProgressPanel.Location = new System.Drawing.Point(0, 0);
            this.verifyingUsersProgressPanel.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.verifyingUsersProgressPanel.Name = "verifyingUsersProgressPanel";
            this.verifyingUsersProgressPanel.Size = new System.Drawing.Size(523, 148);
            this.verifyingUsersProgressPanel.TabIndex = 0;
            // 
            // ssoWizardPage
            // 
            this.ssoWizardPage.Controls.Add(this.melletraConnectionProgressSso);
            this.ssoWizardPage.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.ssoWizardPage.Name = "ssoWizardPage";
            this.ssoWizardPage.Size = new System.Drawing.Size(523, 148);
            this.ssoWizardPage.Text = "Requesting Single Sign-On Access";
            this.ssoWizardPage.PageInit += new System.EventHandler(this.ssoWizardPage_PageInit);
            // 
            // melletraConnectionProgressSso
            // 
            this.melletraConnectionProgressSso.Appearance.BackColor = System.Drawing.Color.White;
            this.melletraConnectionProgressSso.Appearance.Options.UseBackColor = true;
            this.melletraConnectionProgressSso.Location = new System.Drawing.Point(3, 3);
            this.melletraConnectionProgressSso.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.melletraConnectionProgressSso.Name = "melletraConnectionProgressSso";
            this.melletraConnectionProgressSso.Size = new System.Drawing.Size(371, 138);
            this.melletraConnectionProgressSso.TabIndex = 0;
            // 
            // validatingTwoFactorPage
            // 
            this.validatingTwoFactorPage.AllowBack = false;
            this.validatingTwoFactorPage.AllowFinish = false;
            this.validatingTwoFactorPage.AllowNext = false;
            this.validatingTwoFactorPage.Controls.Add(this.validationProgressPanel);
            this.validatingTwoFactorPage.Name = "validatingTwoFactorPage";
            this.validatingTwoFactorPage.Size = new System.Drawing.Size(523, 148);
            this.validatingTwoFactorPage.Text = "Validating authentication code...";
            // 
            // validationProgressPanel
            // 
            this.validationProgressPanel.Appearance.BackColor = System.Drawing.Color.White;
            this.validationProgressPanel.Appearance.Options.UseBackColor = true;
            this.validationProgressPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.validationProgressPanel.Location = new System.Drawing.Point(0, 0);
            this.validationProgressPanel.Name = "validationProgressPanel";
            this.validationProgressPanel.Size = new System.Drawing.Size(523, 148);
            this.validationProgressPanel.TabIndex = 0;
            // 
            // getTwoFactorAuthPage
            // 
            this.getTwoFactorAuthPage.Controls.Add(this.layoutControl6);
            this.getTwoFactorAuthPage.Name = "getTwoFactorAuthPage";
            this.getTwoFactorAuthPage.Size = new System.Drawing.Size(523, 148);
            this.getTwoFactorAuthPage.Text = "Enter authentication code";
            // 
            // layoutControl6
            // 
            this.layoutControl6.Controls.Add(this.EmailSentPictureEdit);
            this.layoutControl6.Controls.Add(this.ContactMajorMelletraPanel);
            this.layoutControl6.Controls.Add(this.DidNotGetACodeLabel);
            this.layoutControl6.Controls.Add(this.SendCodeInEmailLabel);
            this.layoutControl6.Controls.Add(this.AuthCodeTextEdit);
            this.layoutControl6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl6.Location = new System.Drawing.Point(0, 0);
            this.layoutControl6.Name = "layoutControl6";
            this.layoutControl6.Root = this.layoutControlGroup6;
            this.layoutControl6.Size = new System.Drawing.Size(523, 148);
            this.layoutControl6.TabIndex = 0;
            this.layoutControl6.Text = "layoutControl6";
            // 
            // EmailSentPictureEdit
            // 
            this.EmailSentPictureEdit.EditValue = ((object)(resources.GetObject("EmailSentPictureEdit.EditValue")));
            this.EmailSentPictureEdit.Location = new System.Drawing.Point(143, 34);
            this.EmailSentPictureEdit.Name = "EmailSentPictureEdit";
            this.EmailSentPictureEdit.Properties.AllowFocused = false;
            this.EmailSentPictureEdit.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.EmailSentPictureEdit.Properties.ReadOnly = true;
            this.EmailSentPictureEdit.Properties.ShowCameraMenuItem = DevExpress.XtraEditors.Controls.CameraMenuItemVisibility.Auto;
            this.EmailSentPictureEdit.Size = new System.Drawing.Size(20, 20);
            this.EmailSentPictureEdit.StyleController = this.layoutControl6;
            this.EmailSentPictureEdit.TabIndex = 9;
            // 
            // ContactMajorMelletraPanel
            // 
            this.ContactMajorMelletraPanel.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(142)))), ((int)(((byte)(196)))), ((int)(((byte)(230)))));
            this.ContactMajorMelletraPanel.Appearance.Options.UseBackColor = true;
            this.ContactMajorMelletraPanel.Controls.Add(this.layoutControl7);
            this.ContactMajorMelletraPanel.Location = new System.Drawing.Point(2, 71);
            this.ContactMajorMelletraPanel.Name = "ContactMajorMelletraPanel";
            this.ContactMajorMelletraPanel.Size = new System.Drawing.Size(519, 58);
            this.ContactMajorMelletraPanel.TabIndex = 8;
            // 
            // layoutControl7
            // 
            this.layoutControl7.Controls.Add(this.CloseButton);
            this.layoutControl7.Controls.Add(this.labelControl5);
            this.layoutControl7.Controls.Add(this.labelControl3);
            this.layoutControl7.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl7.Location = new System.Drawing.Point(2, 2);
            this.layoutControl7.Name = "layoutControl7";
            this.layoutControl7.OptionsView.ShareLookAndFeelWithChildren = false;
            this.layoutControl7.Root = this.layoutControlGroup7;
            this.layoutControl7.Size = new System.Drawing.Size(515, 54);
            this.layoutControl7.TabIndex = 0;
            this.layoutControl7.Text = "layoutControl7";
            // 
            // CloseButton
            // 
            this.CloseButton.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(142)))), ((int)(((byte)(196)))), ((int)(((byte)(230)))));
            this.CloseButton.Appearance.Options.UseBackColor = true;
            this.CloseButton.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.CloseButton.Location = new System.Drawing.Point(493, 2);
            this.CloseButton.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.UltraFlat;
            this.CloseButton.LookAndFeel.UseDefaultLookAndFeel = false;
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(20, 20);
            this.CloseButton.TabIndex = 6;
            this.CloseButton.Text = "X";
            this.CloseButton.Click += new System.EventHandler(this.CloseButton_Click);
            // 
            // labelControl5
            // 
            this.labelControl5.Appearance.Font = new System.Drawing.Font("Open Sans", 8.25F);
            this.labelControl5.Location = new System.Drawing.Point(2, 26);
            this.labelControl5.Name = "labelControl5";
            this.labelControl5.Size = new System.Drawing.Size(443, 15);
            this.labelControl5.TabIndex = 5;
            this.labelControl5.Text = "Multi-Factor authentication is enabled, you may need to update your phone number" +
    ".";
            // 
            // labelControl3
            // 
            this.labelControl3.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.labelControl3.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelControl3.Location = new System.Drawing.Point(2, 2);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new System.Drawing.Size(487, 14);
            this.labelControl3.TabIndex = 4;
            this.labelControl3.Text = "Contact your Major Melletra";
            // 
            // layoutControlGroup7
            // 
            this.layoutControlGroup7.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup7.GroupBordersVisible = false;
            this.layoutControlGroup7.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem13,
            this.layoutControlItem14,
            this.layoutControlItem15});
            this.layoutControlGroup7.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup7.Name = "layoutControlGroup7";
            this.layoutControlGroup7.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutControlGroup7.Size = new System.Drawing.Size(515, 54);
            this.layoutControlGroup7.TextVisible = false;
            // 
            // layoutControlItem13
            // 
            this.layoutControlItem13.Control = this.labelControl3;
            this.layoutControlItem13.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem13.Name = "layoutControlItem13";
            this.layoutControlItem13.Size = new System.Drawing.Size(491, 24);
            this.layoutControlItem13.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem13.TextVisible = false;
            // 
            // layoutControlItem14
            // 
            this.layoutControlItem14.Control = this.labelControl5;
            this.layoutControlItem14.Location = new System.Drawing.Point(0, 24);
            this.layoutControlItem14.Name = "layoutControlItem14";
            this.layoutControlItem14.Size = new System.Drawing.Size(515, 30);
            this.layoutControlItem14.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem14.TextVisible = false;
            // 
            // layoutControlItem15
            // 
            this.layoutControlItem15.Control = this.CloseButton;
            this.layoutControlItem15.Location = new System.Drawing.Point(491, 0);
            this.layoutControlItem15.Name = "layoutControlItem15";
            this.layoutControlItem15.Size = new System.Drawing.Size(24, 24);
            this.layoutControlItem15.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.CustomSize;
            this.layoutControlItem15.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem15.TextToControlDistance = 0;
            this.layoutControlItem15.TextVisible = false;
            // 
            // DidNotGetACodeLabel
            // 
            this.DidNotGetACodeLabel.Appearance.Font = new System.Drawing.Font("Open Sans", 8.25F, System.Drawing.FontStyle.Underline);
            this.DidNotGetACodeLabel.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(75)))), ((int)(((byte)(135)))), ((int)(((byte)(176)))));
            this.DidNotGetACodeLabel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.DidNotGetACodeLabel.Location = new System.Drawing.Point(421, 34);
            this.DidNotGetACodeLabel.Name = "DidNotGetACodeLabel";
            this.DidNotGetACodeLabel.Size = new System.Drawing.Size(100, 15);
            this.DidNotGetACodeLabel.StyleController = this.layoutControl6;
            this.DidNotGetACodeLabel.TabIndex = 7;
            this.DidNotGetACodeLabel.Text = "I did not get a code";
            this.DidNotGetACodeLabel.Click += new System.EventHandler(this.DidNotGetACodeLabel_Click);
            // 
            // SendCodeInEmailLabel
            // 
            this.SendCodeInEmailLabel.Appearance.Font = new System.Drawing.Font("Open Sans", 8.25F, System.Drawing.FontStyle.Underline);
            this.SendCodeInEmailLabel.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(75)))), ((int)(((byte)(135)))), ((int)(((byte)(176)))));
            this.SendCodeInEmailLabel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.SendCodeInEmailLabel.Location = new System.Drawing.Point(2, 34);
            this.SendCodeInEmailLabel.Name = "SendCodeInEmailLabel";
            this.SendCodeInEmailLabel.Size = new System.Drawing.Size(137, 15);
            this.SendCodeInEmailLabel.StyleController = this.layoutControl6;
            this.SendCodeInEmailLabel.TabIndex = 6;
            this.SendCodeInEmailLabel.Text = "Send me the code in email";
            this.SendCodeInEmailLabel.Click += new System.EventHandler(this.SendCodeInEmailLabel_Click);
            // 
            // AuthCodeTextEdit
            // 
            this.AuthCodeTextEdit.Location = new System.Drawing.Point(66, 2);
            this.AuthCodeTextEdit.Name = "AuthCodeTextEdit";
            this.AuthCodeTextEdit.Size = new System.Drawing.Size(455, 20);
            this.AuthCodeTextEdit.StyleController = this.layoutControl6;
            this.AuthCodeTextEdit.TabIndex = 4;
            // 
            // layoutControlGroup6
            // 
            this.layoutControlGroup6.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup6.GroupBordersVisible = false;
            this.layoutControlGroup6.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem2,
            this.emptySpaceItem5,
            this.layoutControlItem11,
            this.layoutControlItem12,
            this.EmailSentPictureEditControlItem,
            this.ContactMajorMelletraPanelControlItem,
            this.emptySpaceItem8});
            this.layoutControlGroup6.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup6.Name = "layoutControlGroup6";
            this.layoutControlGroup6.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutControlGroup6.Size = new System.Drawing.Size(523, 148);
            this.layoutControlGroup6.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.AppearanceItemCaption.Font = new System.Drawing.Font("Open Sans", 8.25F);
            this.layoutControlItem2.AppearanceItemCaption.Options.UseFont = true;
            this.layoutControlItem2.Control = this.AuthCodeTextEdit;
            this.layoutControlItem2.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 2, 10);
            this.layoutControlItem2.Size = new System.Drawing.Size(523, 32);
            this.layoutControlItem2.Text = "Enter code: ";
            this.layoutControlItem2.TextSize = new System.Drawing.Size(61, 15);
            // 
            // emptySpaceItem5
            // 
            this.emptySpaceItem5.AllowHotTrack = false;
            this.emptySpaceItem5.Location = new System.Drawing.Point(165, 32);
            this.emptySpaceItem5.Name = "emptySpaceItem5";
            this.emptySpaceItem5.Size = new System.Drawing.Size(254, 24);
            this.emptySpaceItem5.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem11
            // 
            this.layoutControlItem11.Control = this.SendCodeInEmailLabel;
            this.layoutControlItem11.Location = new System.Drawing.Point(0, 32);
            this.layoutControlItem11.Name = "layoutControlItem11";
            this.layoutControlItem11.Size = new System.Drawing.Size(141, 24);
            this.layoutControlItem11.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem11.TextVisible = false;
            // 
            // layoutControlItem12
            // 
            this.layoutControlItem12.Control = this.DidNotGetACodeLabel;
            this.layoutControlItem12.Location = new System.Drawing.Point(419, 32);
            this.layoutControlItem12.Name = "layoutControlItem12";
            this.layoutControlItem12.Size = new System.Drawing.Size(104, 24);
            this.layoutControlItem12.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem12.TextVisible = false;
            // 
            // EmailSentPictureEditControlItem
            // 
            this.EmailSentPictureEditControlItem.Control = this.EmailSentPictureEdit;
            this.EmailSentPictureEditControlItem.Location = new System.Drawing.Point(141, 32);
            this.EmailSentPictureEditControlItem.Name = "EmailSentPictureEditControlItem";
            this.EmailSentPictureEditControlItem.Size = new System.Drawing.Size(24, 24);
            this.EmailSentPictureEditControlItem.TextSize = new System.Drawing.Size(0, 0);
            this.EmailSentPictureEditControlItem.TextVisible = false;
            // 
            // ContactMajorMelletraPanelControlItem
            // 
            this.ContactMajorMelletraPanelControlItem.Control = this.ContactMajorMelletraPanel;
            this.ContactMajorMelletraPanelControlItem.Location = new System.Drawing.Point(0, 56);
            this.ContactMajorMelletraPanelControlItem.Name = "ContactMajorMelletraPanelControlItem";
            this.ContactMajorMelletraPanelControlItem.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 15, 2);
            this.ContactMajorMelletraPanelControlItem.Size = new System.Drawing.Size(523, 75);
            this.ContactMajorMelletraPanelControlItem.TextSize = new System.Drawing.Size(0, 0);
            this.ContactMajorMelletraPanelControlItem.TextVisible = false;
            // 
            // emptySpaceItem8
            // 
            this.emptySpaceItem8.AllowHotTrack = false;
            this.emptySpaceItem8.Location = new System.Drawing.Point(0, 131);
            this.emptySpaceItem8.Name = "emptySpaceItem8";
            this.emptySpaceItem8.Size = new System.Drawing.Size(523, 17);
            this.emptySpaceItem8.TextSize = new System.Drawing.Size(0, 0);
            // 
            // NewConnectionWizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(583, 316);
            this.Controls.Add(this.wizardControl);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(584, 348);
            this.Name = "NewConnectionWizard";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Add Melletra Account";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NewConnectionWizard_FormClosing);
            this.Load += new System.EventHandler(this.NewConnectionWizard_Load);
            ((System.ComponentModel.ISupportInitialize)(this.wizardControl)).EndInit();
            this.wizardControl.ResumeLayout(false);
            this.serverWizardPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            this.warningPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl3)).EndInit();
            this.layoutControl3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit2.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.serverNameTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.warningPanelControlItem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ProxySettingsControlItem)).EndInit();
            this.serverAuthenticationPage.ResumeLayout(false);
            this.accessTokenPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl4)).EndInit();
            this.layoutControl4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit3.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.accessTokenBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem8)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem9)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem10)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TokenErrorControlItem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressPanelControlItem)).EndInit();
            this.completionWizardPage.ResumeLayout(false);
            this.credentialsWizardPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl2)).EndInit();
            this.layoutControl2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tokenPasswordBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tokenUsernameBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ReEnterCredentialsControlItem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem9)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.RemoveConnectionButtonControlItem)).EndInit();
            this.progressWizardPage.ResumeLayout(false);
            this.selectOwnerWizardPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl5)).EndInit();
            this.layoutControl5.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.adminPassword.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.adminUsername.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.adminUsernameControlItem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.adminPasswordControlItem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.adminTextControlItem)).EndInit();
            this.validatingUserCredentialsPage.ResumeLayout(false);
            this.ssoWizardPage.ResumeLayout(false);
            this.validatingTwoFactorPage.ResumeLayout(false);
            this.getTwoFactorAuthPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl6)).EndInit();
            this.layoutControl6.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.EmailSentPictureEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ContactMajorMelletraPanel)).EndInit();
            this.ContactMajorMelletraPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl7)).EndInit();
            this.layoutControl7.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem13)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem14)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem15)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.AuthCodeTextEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem11)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem12)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.EmailSentPictureEditControlItem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ContactMajorMelletraPanelControlItem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem8)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraWizard.WizardControl wizardControl;
        private DevExpress.XtraWizard.WelcomeWizardPage serverWizardPage;
        private DevExpress.XtraWizard.CompletionWizardPage completionWizardPage;
        private DevExpress.XtraEditors.TextEdit serverNameTextBox;
        private DevExpress.XtraWizard.WizardPage credentialsWizardPage;
        private DevExpress.XtraEditors.TextEdit tokenPasswordBox;
        private DevExpress.XtraEditors.TextEdit tokenUsernameBox;
        private DevExpress.XtraWizard.WizardPage progressWizardPage;
        private DevExpress.XtraEditors.LabelControl completeReasonLabel;
        private DevExpress.XtraWizard.WizardPage selectOwnerWizardPage;
        private DevExpress.XtraWizard.WizardPage accessTokenPage;
        private DevExpress.XtraEditors.LabelControl accessTokenMessageLabel;
        private DevExpress.XtraEditors.PictureEdit pictureEdit1;
        private DevExpress.XtraEditors.LabelControl tokenErrorLabel;
        private DevExpress.XtraEditors.ButtonEdit accessTokenBox;
        private DevExpress.XtraWizard.WizardPage serverAuthenticationPage;
        private DevExpress.XtraEditors.LabelControl labelControlError;
        private System.Windows.Forms.Panel warningPanel;
        private DevExpress.XtraEditors.LabelControl labelControl4;
        private DevExpress.XtraEditors.PictureEdit pictureEdit2;
        private DevExpress.XtraWizard.WizardPage validatingUserCredentialsPage;
        private DevExpress.XtraEditors.SimpleButton ConfigureProxyButton;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraLayout.LayoutControl layoutControl2;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup2;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
        private DevExpress.XtraLayout.LayoutControl layoutControl3;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup3;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem6;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraLayout.LayoutControlItem warningPanelControlItem;
        private DevExpress.XtraLayout.LayoutControl layoutControl4;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup4;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem8;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem9;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem10;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem6;
        private DevExpress.XtraLayout.LayoutControlItem TokenErrorControlItem;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem3;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem4;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem7;
        private DevExpress.XtraLayout.LayoutControlItem ProxySettingsControlItem;
        private MelletraConnectionProgress melletraProgressServerAuth;
        private DevExpress.XtraEditors.PictureEdit pictureEdit3;
        private DevExpress.XtraLayout.LayoutControlItem progressPanelControlItem;
        private MelletraConnectionProgress verifyingUsersProgressPanel;
        private MelletraConnectionProgress progressPanel1;
        private DevExpress.XtraLayout.LayoutControl layoutControl5;
        private DevExpress.XtraEditors.TextEdit adminPassword;
        private DevExpress.XtraEditors.TextEdit adminUsername;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup5;
        private DevExpress.XtraLayout.LayoutControlItem adminUsernameControlItem;
        private DevExpress.XtraLayout.LayoutControlItem adminPasswordControlItem;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraLayout.LayoutControlItem adminTextControlItem;
        private DevExpress.XtraWizard.WizardPage ssoWizardPage;
        private MelletraConnectionProgress melletraConnectionProgressSso;
        private DevExpress.XtraEditors.LabelControl CredentialsChangedLabel;
        private DevExpress.XtraLayout.LayoutControlItem ReEnterCredentialsControlItem;
        private DevExpress.XtraWizard.WizardPage validatingTwoFactorPage;
        private DevExpress.XtraWizard.WizardPage getTwoFactorAuthPage;
        private DevExpress.XtraLayout.LayoutControl layoutControl6;
        private DevExpress.XtraEditors.TextEdit AuthCodeTextEdit;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup6;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem5;
        private DevExpress.XtraEditors.LabelControl DidNotGetACodeLabel;
        private DevExpress.XtraEditors.LabelControl SendCodeInEmailLabel;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem11;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem12;
        private DevExpress.XtraEditors.PanelControl ContactMajorMelletraPanel;
        private DevExpress.XtraLayout.LayoutControlItem ContactMajorMelletraPanelControlItem;
        private DevExpress.XtraLayout.LayoutControl layoutControl7;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup7;
        private DevExpress.XtraEditors.SimpleButton CloseButton;
        private DevExpress.XtraEditors.LabelControl labelControl5;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem13;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem14;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem15;
        private MelletraConnectionProgress validationProgressPanel;
        private DevExpress.XtraEditors.PictureEdit EmailSentPictureEdit;
        private DevExpress.XtraLayout.LayoutControlItem EmailSentPictureEditControlItem;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem8;
        private DevExpress.XtraEditors.SimpleButton RemoveConnectionButton;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem9;
        private DevExpress.XtraLayout.LayoutControlItem RemoveConnectionButtonControlItem;
    }
}
