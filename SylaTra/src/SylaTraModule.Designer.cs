using System;
using System.ComponentModel;
using System.Windows.Forms;
using AddinExpress.MSO;

namespace SylaTra
{
    partial class SylaTraModule
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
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
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SylaTraModule));
            this.SylaTraRibbon = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.AccountRibbonGroup = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.ConnectButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.RibbonImageList = new System.Windows.Forms.ImageList(this.components);
            this.ExportDataRibbonGroup = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.ExportDataRibbonButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.InsertCommandsRibbonGroup = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.UserCommandsRibbonMenu = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.adxRibbonMenuSeparator3 = new AddinExpress.MSO.ADXRibbonMenuSeparator(this.components);
            this.AddUserRibbonButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.UpdateUserRibbonButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.DeleteUserRibbonButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.CopyUserRibbonButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.CopyUserGroupRibbonButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.SyncUserGroupRibbonButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.PagesAndCardsRibbonMenu = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.adxRibbonMenuSeparator2 = new AddinExpress.MSO.ADXRibbonMenuSeparator(this.components);
            this.CopyCardRibbonButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.SyncCardRibbonButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.ChangeDatasetRibbonButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonMenuSeparator1 = new AddinExpress.MSO.ADXRibbonMenuSeparator(this.components);
            this.CopyPageRibbonButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.SyncPageRibbonButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.ChangeParentRibbonButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.CreatePageRibbonButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.ManageRibbonMenu = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.adxRibbonMenuSeparator4 = new AddinExpress.MSO.ADXRibbonMenuSeparator(this.components);
            this.ManagePdpRibbonButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonSeparator8 = new AddinExpress.MSO.ADXRibbonSeparator(this.components);
            this.ExecuteCommandsRibbonButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.FeatureMigrationRibbonGroup = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.PublicationGroupsRibbonButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonSeparator1 = new AddinExpress.MSO.ADXRibbonSeparator(this.components);
            this.ExecuteFeatureMigrationRibbonButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.HelpRibbonGroup = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.SettingsButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.HelpRibbonGallery = new AddinExpress.MSO.ADXRibbonGallery(this.components);
            this.DocumentationRibbonItem = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.AboutRibbonItem = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.adxExcelAdminAppEvents = new AddinExpress.MSO.ADXExcelAppEvents(this.components);
            this.DataSets = new AddinExpress.MSO.ADXRibbonMenuSeparator(this.components);
            this.DeleteDataSetRibbonButton = new AddinExpress.MSO.ADXRibbonButton(this.components);

            // 
            // SylaTraRibbon
            // 
            this.SylaTraRibbon.Caption = RibbonTitle;
            this.SylaTraRibbon.Controls.Add(this.AccountRibbonGroup);
            this.SylaTraRibbon.Controls.Add(this.ExportDataRibbonGroup);
            this.SylaTraRibbon.Controls.Add(this.InsertCommandsRibbonGroup);
            this.SylaTraRibbon.Controls.Add(this.FeatureMigrationRibbonGroup);
            this.SylaTraRibbon.Controls.Add(this.HelpRibbonGroup);
            this.SylaTraRibbon.Id = "adxRibbonTab_3a1f12c395dc4a2fa83e0c3c933b74da";
            this.SylaTraRibbon.InsertAfterId = "TabData";
            this.SylaTraRibbon.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            //
            // AccountRibbonGroup
            //
            this.AccountRibbonGroup.Caption = "Accounts";
            this.AccountRibbonGroup.Controls.Add(this.ConnectButton);
            this.AccountRibbonGroup.Id = "adxRibbonGroup_11894e91bfa74c1d919029964ce7e521";
            this.AccountRibbonGroup.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.AccountRibbonGroup.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.ConnectButton.Caption = "Connecting to Melletra...";
            this.ConnectButton.Enabled = false;
            this.ConnectButton.Id = "adxRibbonButton_684b0847dfa0491c8e8bf3147bfba665";
            this.ConnectButton.Image = 0;
            this.ConnectButton.ImageList = this.RibbonImageList;
            this.ConnectButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.ConnectButton.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.ConnectButton.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.ConnectButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.ConnectButton_OnClick);
            // 
            // RibbonImageList
            // 
            this.RibbonImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("RibbonImageList.ImageStream")));
            this.RibbonImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.RibbonImageList.Images.SetKeyName(0, "melletra.png");
            this.RibbonImageList.Images.SetKeyName(1, "Download.png");
            this.RibbonImageList.Images.SetKeyName(2, "Single Card.png");
            this.RibbonImageList.Images.SetKeyName(3, "SyncCard.png");
            this.RibbonImageList.Images.SetKeyName(4, "Four Card.png");
            this.RibbonImageList.Images.SetKeyName(5, "SyncPage.png");
            this.RibbonImageList.Images.SetKeyName(6, "ChangeParent.png");
            this.RibbonImageList.Images.SetKeyName(7, "New Card.png");
            this.RibbonImageList.Images.SetKeyName(8, "Add User.png");
            this.RibbonImageList.Images.SetKeyName(9, "Owner Name.png");
            this.RibbonImageList.Images.SetKeyName(10, "UserGroup.png");
            this.RibbonImageList.Images.SetKeyName(11, "SyncUserGroup.png");
            this.RibbonImageList.Images.SetKeyName(12, "check.png");
            this.RibbonImageList.Images.SetKeyName(13, "Settings.png");
            this.RibbonImageList.Images.SetKeyName(14, "Help.png");
            this.RibbonImageList.Images.SetKeyName(15, "Text_32x32.png");
            this.RibbonImageList.Images.SetKeyName(16, "Upload.png");
            this.RibbonImageList.Images.SetKeyName(17, "");
            this.RibbonImageList.Images.SetKeyName(18, "Delete User.png");
            this.RibbonImageList.Images.SetKeyName(19, "Update User.png");
            this.RibbonImageList.Images.SetKeyName(20, "Export Icon.png");
            this.RibbonImageList.Images.SetKeyName(21, "User Icon.png");
            this.RibbonImageList.Images.SetKeyName(22, "P & C Commands Icon.png");
            this.RibbonImageList.Images.SetKeyName(23, "PDP Management icon.png");
            this.RibbonImageList.Images.SetKeyName(24, "Execute Icon.png");
            this.RibbonImageList.Images.SetKeyName(25, "Publication icon.png");
            this.RibbonImageList.Images.SetKeyName(26, "ChangeDataset.png");
            this.RibbonImageList.Images.SetKeyName(27, "PDP Management sub menu icon.png");
            this.RibbonImageList.Images.SetKeyName(28, "DeleteDataSet.png");
            // 
            // ExportDataRibbonGroup
            // 
            this.ExportDataRibbonGroup.Caption = "  ";
            this.ExportDataRibbonGroup.Controls.Add(this.ExportDataRibbonButton);
            this.ExportDataRibbonGroup.Id = "adxRibbonGroup_2046cfeaa59047b4919ba1fec3794709";
            this.ExportDataRibbonGroup.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.ExportDataRibbonGroup.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            //
            // ExportDataRibbonButton
            //
            this.ExportDataRibbonButton.Caption = "Export SylaTra Data";
            this.ExportDataRibbonButton.Enabled = false;
            this.ExportDataRibbonButton.Id = "adxRibbonButton_89f3098c8c5642c2a04bed05397356e0";
            this.ExportDataRibbonButton.Image = 20;
            this.ExportDataRibbonButton.ImageList = this.RibbonImageList;
            this.ExportDataRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.ExportDataRibbonButton.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.ExportDataRibbonButton.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.ExportDataRibbonButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.ExportDataRibbonButton_OnClick);
            // 
            // InsertCommandsRibbonGroup
            // 
            this.InsertCommandsRibbonGroup.Caption = "Insert Commands into Excel";
            this.InsertCommandsRibbonGroup.Controls.Add(this.UserCommandsRibbonMenu);
            this.InsertCommandsRibbonGroup.Controls.Add(this.PagesAndCardsRibbonMenu);
            this.InsertCommandsRibbonGroup.Controls.Add(this.ManageRibbonMenu);
            this.InsertCommandsRibbonGroup.Controls.Add(this.adxRibbonSeparator8);
            this.InsertCommandsRibbonGroup.Controls.Add(this.ExecuteCommandsRibbonButton);
            this.InsertCommandsRibbonGroup.Id = "adxRibbonGroup_9d53512b22de4244bc0a57585995ba89";
            this.InsertCommandsRibbonGroup.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.InsertCommandsRibbonGroup.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            // 
            // UserCommandsRibbonMenu
            // 
            this.UserCommandsRibbonMenu.Caption = "User Commands";
            this.UserCommandsRibbonMenu.Controls.Add(this.adxRibbonMenuSeparator3);
            this.UserCommandsRibbonMenu.Controls.Add(this.AddUserRibbonButton);
            this.UserCommandsRibbonMenu.Controls.Add(this.UpdateUserRibbonButton);
            this.UserCommandsRibbonMenu.Controls.Add(this.DeleteUserRibbonButton);
            this.UserCommandsRibbonMenu.Controls.Add(this.CopyUserRibbonButton);
            this.UserCommandsRibbonMenu.Controls.Add(this.CopyUserGroupRibbonButton);
            this.UserCommandsRibbonMenu.Controls.Add(this.SyncUserGroupRibbonButton);
            this.UserCommandsRibbonMenu.Id = "adxRibbonMenu_aeb99cc6a84645b7a7e11cf025295784";
            this.UserCommandsRibbonMenu.Image = 21;
            this.UserCommandsRibbonMenu.ImageList = this.RibbonImageList;
            this.UserCommandsRibbonMenu.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.UserCommandsRibbonMenu.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.UserCommandsRibbonMenu.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.adxRibbonMenuSeparator3.Caption = "Select a user command to insert";
            this.adxRibbonMenuSeparator3.Id = "adxRibbonMenuSeparator_d078773482a34c26af763d48e6329de0";
            this.adxRibbonMenuSeparator3.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            // 
            // AddUserRibbonButton
            // 
            this.AddUserRibbonButton.Caption = "Add User";
            this.AddUserRibbonButton.Id = "adxRibbonButton_a9a70148abfa40cda866e018b32dd079";
            this.AddUserRibbonButton.Image = 8;
            this.AddUserRibbonButton.ImageList = this.RibbonImageList;
            this.AddUserRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.AddUserRibbonButton.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.AddUserRibbonButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.AddUserButton_OnClick);
            // 
            // UpdateUserRibbonButton
            // 
            this.UpdateUserRibbonButton.Caption = "Update User";
            this.UpdateUserRibbonButton.Id = "adxRibbonButton_b82c639c2e53462bb2f4316920efb0dc";
            this.UpdateUserRibbonButton.Image = 19;
            this.UpdateUserRibbonButton.ImageList = this.RibbonImageList;
            this.UpdateUserRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.UpdateUserRibbonButton.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.UpdateUserRibbonButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.UpdateUserButton_OnClick);
            // 
            // DeleteUserRibbonButton
            // 
            this.DeleteUserRibbonButton.Caption = "Delete User";
            this.DeleteUserRibbonButton.Id = "adxRibbonButton_9fdd398b8f254b5aa8930a3df87e5321";
            this.DeleteUserRibbonButton.Image = 18;
            this.DeleteUserRibbonButton.ImageList = this.RibbonImageList;
            this.DeleteUserRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.DeleteUserRibbonButton.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.DeleteUserRibbonButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.DeleteUserButton_OnClick);
            // 
            // CopyUserRibbonButton
            // 
            this.CopyUserRibbonButton.Caption = "Copy User";
            this.CopyUserRibbonButton.Id = "adxRibbonButton_e0752edd17b64a4a9242c66baa0a9180";
            this.CopyUserRibbonButton.Image = 9;
            this.CopyUserRibbonButton.ImageList = this.RibbonImageList;
            this.CopyUserRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.CopyUserRibbonButton.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.CopyUserRibbonButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.CopyUserButton_OnClick);
            // 
            // CopyUserGroupRibbonButton
            // 
            this.CopyUserGroupRibbonButton.Caption = "Copy User Group";
            this.CopyUserGroupRibbonButton.Id = "adxRibbonButton_e5f878682a994cbeaddb2b74dd02ef84";
            this.CopyUserGroupRibbonButton.Image = 10;
            this.CopyUserGroupRibbonButton.ImageList = this.RibbonImageList;
            this.CopyUserGroupRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.CopyUserGroupRibbonButton.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.CopyUserGroupRibbonButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.CopyUserGroupButton_OnClick);
            // 
            // SyncUserGroupRibbonButton
            // 
            this.SyncUserGroupRibbonButton.Caption = "Sync User Group";
            this.SyncUserGroupRibbonButton.Id = "adxRibbonButton_ac368c90fa7a4189b0398e3467550577";
            this.SyncUserGroupRibbonButton.Image = 11;
            this.SyncUserGroupRibbonButton.ImageList = this.RibbonImageList;
            this.SyncUserGroupRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.SyncUserGroupRibbonButton.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.SyncUserGroupRibbonButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.SyncUserGroupButton_OnClick);
            // 
            // PagesAndCardsRibbonMenu
            // 
            this.PagesAndCardsRibbonMenu.Caption = "Cards && Pages";
            this.PagesAndCardsRibbonMenu.Controls.Add(this.adxRibbonMenuSeparator2);
            this.PagesAndCardsRibbonMenu.Controls.Add(this.CopyCardRibbonButton);
            this.PagesAndCardsRibbonMenu.Controls.Add(this.SyncCardRibbonButton);
            this.PagesAndCardsRibbonMenu.Controls.Add(this.ChangeDatasetRibbonButton);
            this.PagesAndCardsRibbonMenu.Controls.Add(this.adxRibbonMenuSeparator1);
            this.PagesAndCardsRibbonMenu.Controls.Add(this.CopyPageRibbonButton);
            this.PagesAndCardsRibbonMenu.Controls.Add(this.SyncPageRibbonButton);
            this.PagesAndCardsRibbonMenu.Controls.Add(this.ChangeParentRibbonButton);
            this.PagesAndCardsRibbonMenu.Controls.Add(this.CreatePageRibbonButton);
            this.PagesAndCardsRibbonMenu.Controls.Add(this.DataSets);
            this.PagesAndCardsRibbonMenu.Controls.Add(this.DeleteDataSetRibbonButton);
            this.PagesAndCardsRibbonMenu.Id = "adxRibbonMenu_b07be9ce46504adb807cd983de8dab7e";
            this.PagesAndCardsRibbonMenu.Image = 22;
            this.PagesAndCardsRibbonMenu.ImageList = this.RibbonImageList;
            this.PagesAndCardsRibbonMenu.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.PagesAndCardsRibbonMenu.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.PagesAndCardsRibbonMenu.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.adxRibbonMenuSeparator2.Caption = "  Cards";
            this.adxRibbonMenuSeparator2.Id = "adxRibbonMenuSeparator_a983fe7dd3244f2688ea924e3efa91b2";
            this.adxRibbonMenuSeparator2.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            // 
            // CopyCardRibbonButton
            // 
            this.CopyCardRibbonButton.Caption = "Copy Card";
            this.CopyCardRibbonButton.Id = "adxRibbonButton_fb2e241d55a84ff5acad1939066efe94";
            this.CopyCardRibbonButton.Image = 2;
            this.CopyCardRibbonButton.ImageList = this.RibbonImageList;
            this.CopyCardRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.CopyCardRibbonButton.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.CopyCardRibbonButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.CopyCardButton_OnClick);
            // 
            // SyncCardRibbonButton
            // 
            this.SyncCardRibbonButton.Caption = "Sync Card";
            this.SyncCardRibbonButton.Id = "adxRibbonButton_8ec875dc986d4880a9494fc5927d7e52";
            this.SyncCardRibbonButton.Image = 3;
            this.SyncCardRibbonButton.ImageList = this.RibbonImageList;
            this.SyncCardRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.SyncCardRibbonButton.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.SyncCardRibbonButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.SyncCardButton_OnClick);
            // 
            // ChangeDatasetRibbonButton
            // 
            this.ChangeDatasetRibbonButton.Caption = "Change Dataset";
            this.ChangeDatasetRibbonButton.Id = "adxRibbonButton_bc39f176cd674cbca3885c692cfa89bc";
            this.ChangeDatasetRibbonButton.Image = 26;
            this.ChangeDatasetRibbonButton.ImageList = this.RibbonImageList;
            this.ChangeDatasetRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.ChangeDatasetRibbonButton.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.ChangeDatasetRibbonButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.ChangeDatasetRibbonButton_OnClick);
            // 
            // adxRibbonMenuSeparator1
            // 
            this.adxRibbonMenuSeparator1.Caption = "  Pages";
            this.adxRibbonMenuSeparator1.Id = "adxRibbonMenuSeparator_35622ec4affd4f848f67ffbfe91bbd99";
            this.adxRibbonMenuSeparator1.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            // 
            // CopyPageRibbonButton
            // 
            this.CopyPageRibbonButton.Caption = "Copy Page";
            this.CopyPageRibbonButton.Id = "adxRibbonButton_f4e2b5aa8cd54f0b866dca08808b8d3a";
            this.CopyPageRibbonButton.Image = 4;
            this.CopyPageRibbonButton.ImageList = this.RibbonImageList;
            this.CopyPageRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.CopyPageRibbonButton.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.CopyPageRibbonButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.CopyPageButton_OnClick);
            // 
            // SyncPageRibbonButton
            // 
            this.SyncPageRibbonButton.Caption = "Sync Page";
            this.SyncPageRibbonButton.Id = "adxRibbonButton_0d5a221caf9645d7900c895634b409a9";
            this.SyncPageRibbonButton.Image = 5;
            this.SyncPageRibbonButton.ImageList = this.RibbonImageList;
            this.SyncPageRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.SyncPageRibbonButton.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.SyncPageRibbonButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.SyncPageButton_OnClick);
            // 
            // ChangeParentRibbonButton
            // 
            this.ChangeParentRibbonButton.Caption = "Change Parent";
            this.ChangeParentRibbonButton.Id = "adxRibbonButton_abaa01e94a29486f8eed97d3a2c373a9";
            this.ChangeParentRibbonButton.Image = 6;
            this.ChangeParentRibbonButton.ImageList = this.RibbonImageList;
            this.ChangeParentRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.ChangeParentRibbonButton.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.ChangeParentRibbonButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.MovePageButton_OnClick);
            // 
            // CreatePageRibbonButton
            // 
            this.CreatePageRibbonButton.Caption = "Create Page";
            this.CreatePageRibbonButton.Id = "adxRibbonButton_563e228dafe44862962c8a587f65e2c0";
            this.CreatePageRibbonButton.Image = 7;
            this.CreatePageRibbonButton.ImageList = this.RibbonImageList;
            this.CreatePageRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.CreatePageRibbonButton.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.CreatePageRibbonButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.CreatePageButton_OnClick);
            // 
            // ManageRibbonMenu
            // 
            this.ManageRibbonMenu.Caption = "Manage";
            this.ManageRibbonMenu.Controls.Add(this.adxRibbonMenuSeparator4);
            this.ManageRibbonMenu.Controls.Add(this.ManagePdpRibbonButton);
            this.ManageRibbonMenu.Id = "adxRibbonMenu_c699b571e22946d7af199e86594c2698";
            this.ManageRibbonMenu.Image = 23;
            this.ManageRibbonMenu.ImageList = this.RibbonImageList;
            this.ManageRibbonMenu.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.ManageRibbonMenu.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.ManageRibbonMenu.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.adxRibbonMenuSeparator4.Caption = "Manage Melletra content";
            this.adxRibbonMenuSeparator4.Id = "adxRibbonMenuSeparator_e893006bd3d144a38ac6521913baacec";
            this.adxRibbonMenuSeparator4.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            // 
            // ManagePdpRibbonButton
            // 
            this.ManagePdpRibbonButton.Caption = "Manage PDP Policies";
            this.ManagePdpRibbonButton.Id = "adxRibbonButton_c1f68386b7c4420a9088e79288c8c81d";
            this.ManagePdpRibbonButton.Image = 27;
            this.ManagePdpRibbonButton.ImageList = this.RibbonImageList;
            this.ManagePdpRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.ManagePdpRibbonButton.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.ManagePdpRibbonButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.ManagePDPButton_OnClick);
            // 
            // adxRibbonSeparator8
            // 
            this.adxRibbonSeparator8.Id = "adxRibbonSeparator_2f122febd03846cd980ebf07d9803dd8";
            this.adxRibbonSeparator8.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            // 
            // ExecuteCommandsRibbonButton
            // 
            this.ExecuteCommandsRibbonButton.Caption = "EXECUTE";
            this.ExecuteCommandsRibbonButton.Enabled = false;
            this.ExecuteCommandsRibbonButton.Id = "adxRibbonButton_ec9d22956f5649b19387230e114912c4";
            this.ExecuteCommandsRibbonButton.Image = 24;
            this.ExecuteCommandsRibbonButton.ImageList = this.RibbonImageList;
            this.ExecuteCommandsRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.ExecuteCommandsRibbonButton.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.ExecuteCommandsRibbonButton.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.ExecuteCommandsRibbonButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.CommandsButton_OnClick);
            // 
            // FeatureMigrationRibbonGroup
            // 
            this.FeatureMigrationRibbonGroup.Caption = "Feature Migration";
            this.FeatureMigrationRibbonGroup.Controls.Add(this.PublicationGroupsRibbonButton);
            this.FeatureMigrationRibbonGroup.Controls.Add(this.adxRibbonSeparator1);
            this.FeatureMigrationRibbonGroup.Controls.Add(this.ExecuteFeatureMigrationRibbonButton);
            this.FeatureMigrationRibbonGroup.Id = "adxRibbonGroup_acd3d8c0e92b4d88a1aceb34fbdd0074";
            this.FeatureMigrationRibbonGroup.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.FeatureMigrationRibbonGroup.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.PublicationGroupsRibbonButton.Caption = "Publication Groups";
            this.PublicationGroupsRibbonButton.Id = "adxRibbonButton_92002557736f44cd8fda2fd45343cbc2";
            this.PublicationGroupsRibbonButton.Image = 25;
            this.PublicationGroupsRibbonButton.ImageList = this.RibbonImageList;
            this.PublicationGroupsRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.PublicationGroupsRibbonButton.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.PublicationGroupsRibbonButton.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.PublicationGroupsRibbonButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.migrationExportDataButton_OnClick);
            this.adxRibbonSeparator1.Id = "adxRibbonSeparator_d7f85bf7b19a487bae50bb467171c0dc";
            this.adxRibbonSeparator1.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.ExecuteFeatureMigrationRibbonButton.Caption = "EXECUTE";
            this.ExecuteFeatureMigrationRibbonButton.Enabled = false;
            this.ExecuteFeatureMigrationRibbonButton.Id = "adxRibbonButton_009c5661754c4f88ba4a41d8b78d130b";
            this.ExecuteFeatureMigrationRibbonButton.Image = 24;
            this.ExecuteFeatureMigrationRibbonButton.ImageList = this.RibbonImageList;
            this.ExecuteFeatureMigrationRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.ExecuteFeatureMigrationRibbonButton.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.ExecuteFeatureMigrationRibbonButton.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.ExecuteFeatureMigrationRibbonButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.migrateExecuteButton_OnClick);
            // 
            // HelpRibbonGroup
            // 
            this.HelpRibbonGroup.Caption = "        ";
            this.HelpRibbonGroup.Controls.Add(this.SettingsButton);
            this.HelpRibbonGroup.Controls.Add(this.HelpRibbonGallery);
            this.HelpRibbonGroup.Id = "adxRibbonGroup_12b1802692624b769ac3b7bfd8228ce3";
            this.HelpRibbonGroup.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.HelpRibbonGroup.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            // 
            // SettingsButton
            // 
            this.SettingsButton.Caption = "Settings";
            this.SettingsButton.Id = "adxRibbonButton_980fcee6656848f39a33dbeb77fdb85b";
            this.SettingsButton.Image = 13;
            this.SettingsButton.ImageList = this.RibbonImageList;
            this.SettingsButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.SettingsButton.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.SettingsButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.SettingsButton_OnClick);
            // 
            // HelpRibbonGallery
            // 
            this.HelpRibbonGallery.Caption = "Help";
            this.HelpRibbonGallery.Id = "adxRibbonGallery_658cf6b3d7ba4e1aaa739c3567cb6557";
            this.HelpRibbonGallery.Image = 14;
            this.HelpRibbonGallery.ImageList = this.RibbonImageList;
            this.HelpRibbonGallery.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.HelpRibbonGallery.Items.Add(this.DocumentationRibbonItem);
            this.HelpRibbonGallery.Items.Add(this.AboutRibbonItem);
            this.HelpRibbonGallery.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.HelpRibbonGallery.Rows = 2;
            this.HelpRibbonGallery.OnAction += new AddinExpress.MSO.ADXRibbonOnActionSelected_EventHandler(this.HelpRibbonGallery_OnAction);
            // 
            // DocumentationRibbonItem
            // 
            this.DocumentationRibbonItem.Caption = "Documentation";
            this.DocumentationRibbonItem.Id = "adxRibbonItem_66e976b698aa4942b53c42ba65cdd4c0";
            this.DocumentationRibbonItem.Image = 15;
            this.DocumentationRibbonItem.ImageList = this.RibbonImageList;
            this.DocumentationRibbonItem.ImageTransparentColor = System.Drawing.Color.Transparent;
            // 
            // AboutRibbonItem
            // 
            this.AboutRibbonItem.Caption = "About";
            this.AboutRibbonItem.Id = "adxRibbonItem_17ad4e2b46ba4ff1845c0d5bf404b066";
            this.AboutRibbonItem.Image = 14;
            this.AboutRibbonItem.ImageList = this.RibbonImageList;
            this.AboutRibbonItem.ImageTransparentColor = System.Drawing.Color.Transparent;
            // 
            // adxExcelAdminAppEvents
            // 
            this.adxExcelAdminAppEvents.WorkbookActivate += new AddinExpress.MSO.ADXHostActiveObject_EventHandler(this.adxExcelAdminAppEvents_WorkbookActivate);
            // 
            // DataSets
            // 
            this.DataSets.Caption = "DataSets";
            this.DataSets.Id = "adxRibbonMenuSeparator_fbb2b7b4384545ffbfa833a5f05ef368";
            this.DataSets.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            // 
            // DeleteDataSetRibbonButton
            // 
            this.DeleteDataSetRibbonButton.Caption = "Delete DataSet";
            this.DeleteDataSetRibbonButton.Id = "adxRibbonButton_5640c85edc1b41d4a16b580f838b34e4";
            this.DeleteDataSetRibbonButton.Image = 28;
            this.DeleteDataSetRibbonButton.ImageList = this.RibbonImageList;
            this.DeleteDataSetRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.DeleteDataSetRibbonButton.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.DeleteDataSetRibbonButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.DeleteDataSetRibbonButton_OnClick);
            // 
            // SylaTraModule
            // 
            this.AddinName = RibbonTitle;
            this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaExcel;
            this.AddinStartupComplete += new AddinExpress.MSO.ADXEvents_EventHandler(this.SylaTra_AddinStartupComplete);
        }
        #endregion

        private AddinExpress.MSO.ADXRibbonTab SylaTraRibbon;
        private AddinExpress.MSO.ADXRibbonGroup AccountRibbonGroup;
        private AddinExpress.MSO.ADXRibbonButton ConnectButton;
        private AddinExpress.MSO.ADXRibbonGroup HelpRibbonGroup;
        private AddinExpress.MSO.ADXRibbonGallery HelpRibbonGallery;
        private AddinExpress.MSO.ADXRibbonItem DocumentationRibbonItem;
        private AddinExpress.MSO.ADXRibbonItem AboutRibbonItem;
        private AddinExpress.MSO.ADXRibbonButton SettingsButton;
        private System.Windows.Forms.ImageList RibbonImageList;
        private AddinExpress.MSO.ADXExcelAppEvents adxExcelAppEvents;
        private AddinExpress.MSO.ADXExcelAppEvents adxExcelAdminAppEvents;
        private AddinExpress.MSO.ADXRibbonGroup ExportDataRibbonGroup;
        private AddinExpress.MSO.ADXRibbonButton ExportDataRibbonButton;
        private AddinExpress.MSO.ADXRibbonGroup InsertCommandsRibbonGroup;
        private AddinExpress.MSO.ADXRibbonMenu UserCommandsRibbonMenu;
        private AddinExpress.MSO.ADXRibbonButton AddUserRibbonButton;
        private AddinExpress.MSO.ADXRibbonMenu PagesAndCardsRibbonMenu;
        private AddinExpress.MSO.ADXRibbonButton UpdateUserRibbonButton;
        private AddinExpress.MSO.ADXRibbonButton DeleteUserRibbonButton;
        private AddinExpress.MSO.ADXRibbonButton CopyUserRibbonButton;
        private AddinExpress.MSO.ADXRibbonButton CopyUserGroupRibbonButton;
        private AddinExpress.MSO.ADXRibbonButton SyncUserGroupRibbonButton;
        private AddinExpress.MSO.ADXRibbonButton CopyCardRibbonButton;
        private AddinExpress.MSO.ADXRibbonButton SyncCardRibbonButton;
        private AddinExpress.MSO.ADXRibbonButton CopyPageRibbonButton;
        private AddinExpress.MSO.ADXRibbonButton SyncPageRibbonButton;
        private AddinExpress.MSO.ADXRibbonButton ChangeParentRibbonButton;
        private AddinExpress.MSO.ADXRibbonButton CreatePageRibbonButton;
        private AddinExpress.MSO.ADXRibbonButton ExecuteCommandsRibbonButton;
        private AddinExpress.MSO.ADXRibbonSeparator adxRibbonSeparator8;
        private AddinExpress.MSO.ADXRibbonMenuSeparator adxRibbonMenuSeparator1;
        private AddinExpress.MSO.ADXRibbonMenuSeparator adxRibbonMenuSeparator3;
        private AddinExpress.MSO.ADXRibbonMenuSeparator adxRibbonMenuSeparator2;
        private AddinExpress.MSO.ADXRibbonGroup FeatureMigrationRibbonGroup;
        private AddinExpress.MSO.ADXRibbonButton PublicationGroupsRibbonButton;
        private AddinExpress.MSO.ADXRibbonSeparator adxRibbonSeparator1;
        private AddinExpress.MSO.ADXRibbonButton ExecuteFeatureMigrationRibbonButton;
        private AddinExpress.MSO.ADXRibbonButton ChangeDatasetRibbonButton;
        private AddinExpress.MSO.ADXRibbonMenu ManageRibbonMenu;
        private AddinExpress.MSO.ADXRibbonMenuSeparator adxRibbonMenuSeparator4;
        private AddinExpress.MSO.ADXRibbonButton ManagePdpRibbonButton;
        private AddinExpress.MSO.ADXRibbonMenuSeparator DataSets;
        private AddinExpress.MSO.ADXRibbonButton DeleteDataSetRibbonButton;
    }
}
