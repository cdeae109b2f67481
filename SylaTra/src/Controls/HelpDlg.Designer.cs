namespace SylaTra.Controls
{
    partial class HelpDlg
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HelpDlg));
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.TabControl = new DevExpress.XtraTab.XtraTabControl();
            this.ExportTab = new DevExpress.XtraTab.XtraTabPage();
            this.webBrowser = new System.Windows.Forms.WebBrowser();
            this.CommandsTab = new DevExpress.XtraTab.XtraTabPage();
            this.gridControl = new DevExpress.XtraGrid.GridControl();
            this.gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.NameColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemMemoEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
            this.DescriptionColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemMemoEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
            this.CommandColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemMemoEdit3 = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
            this.SourceDomainColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemMemoEdit4 = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
            this.SourceInfoColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemMemoEdit5 = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
            this.DestinationDomainColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemMemoEdit6 = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
            this.DestinationInfoColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemMemoEdit7 = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
            this.OptionsColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemMemoEdit8 = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
            this.migrationTab = new DevExpress.XtraTab.XtraTabPage();
            this.migrationGridControl = new DevExpress.XtraGrid.GridControl();
            this.migrationGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.closeButton = new DevExpress.XtraEditors.SimpleButton();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.pictureEdit1 = new DevExpress.XtraEditors.PictureEdit();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem4 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TabControl)).BeginInit();
            this.TabControl.SuspendLayout();
            this.ExportTab.SuspendLayout();
            this.CommandsTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoEdit2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoEdit3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoEdit4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoEdit5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoEdit6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoEdit7)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoEdit8)).BeginInit();
            this.migrationTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.migrationGridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.migrationGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
            this.SuspendLayout();
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.TabControl);
            this.layoutControl1.Controls.Add(this.closeButton);
            this.layoutControl1.Controls.Add(this.labelControl1);
            this.layoutControl1.Controls.Add(this.pictureEdit1);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(-1385, -470, 751, 752);
            this.layoutControl1.Root = this.layoutControlGroup1;
            this.layoutControl1.Size = new System.Drawing.Size(1220, 841);
            this.layoutControl1.TabIndex = 0;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // TabControl
            // 
            this.TabControl.HeaderButtons = DevExpress.XtraTab.TabButtons.None;
            this.TabControl.Location = new System.Drawing.Point(12, 91);
            this.TabControl.Name = "TabControl";
            this.TabControl.SelectedTabPage = this.ExportTab;
            this.TabControl.Size = new System.Drawing.Size(1196, 710);
            this.TabControl.TabIndex = 8;
            this.TabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.ExportTab,
            this.CommandsTab,
            this.migrationTab});
            // 
            // ExportTab
            // 
            this.ExportTab.Controls.Add(this.webBrowser);
            this.ExportTab.Name = "ExportTab";
            this.ExportTab.Size = new System.Drawing.Size(1190, 678);
            this.ExportTab.Text = "Export Admin Data";
            // 
            // webBrowser
            // 
            this.webBrowser.AllowNavigation = false;
            this.webBrowser.AllowWebBrowserDrop = false;
            this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser.Location = new System.Drawing.Point(0, 0);
            this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.ScriptErrorsSuppressed = true;
            this.webBrowser.Size = new System.Drawing.Size(1190, 678);
            this.webBrowser.TabIndex = 0;
            // 
            // CommandsTab
            // 
            this.CommandsTab.Controls.Add(this.gridControl);
            this.CommandsTab.Name = "CommandsTab";
            this.CommandsTab.Size = new System.Drawing.Size(1016, 480);
            this.CommandsTab.Text = "Melletra Commands";
            // 
            // gridControl
            // 
            this.gridControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControl.Location = new System.Drawing.Point(0, 0);
            this.gridControl.MainView = this.gridView;
            this.gridControl.Name = "gridControl";
            this.gridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemMemoEdit1,
            this.repositoryItemMemoEdit2,
            this.repositoryItemMemoEdit3,
            this.repositoryItemMemoEdit4,
            this.repositoryItemMemoEdit5,
            this.repositoryItemMemoEdit6,
            this.repositoryItemMemoEdit7,
            this.repositoryItemMemoEdit8});
            this.gridControl.Size = new System.Drawing.Size(1016, 480);
            this.gridControl.TabIndex = 6;
            this.gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView});
            // 
            // gridView
            // 
            this.gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.NameColumn,
            this.DescriptionColumn,
            this.CommandColumn,
            this.SourceDomainColumn,
            this.SourceInfoColumn,
            this.DestinationDomainColumn,
            this.DestinationInfoColumn,
            this.OptionsColumn});
            this.gridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.gridView.GridControl = this.gridControl;
            this.gridView.Name = "gridView";
            this.gridView.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            this.gridView.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
            this.gridView.OptionsBehavior.AllowFixedGroups = DevExpress.Utils.DefaultBoolean.False;
            this.gridView.OptionsBehavior.Editable = false;
            this.gridView.OptionsBehavior.ReadOnly = true;
            this.gridView.OptionsCustomization.AllowFilter = false;
            this.gridView.OptionsCustomization.AllowGroup = false;
            this.gridView.OptionsCustomization.AllowRowSizing = true;
            this.gridView.OptionsCustomization.AllowSort = false;
            this.gridView.OptionsDetail.ShowDetailTabs = false;
            this.gridView.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridView.OptionsMenu.ShowGroupSortSummaryItems = false;
            this.gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridView.OptionsSelection.EnableAppearanceFocusedRow = false;
            this.gridView.OptionsSelection.EnableAppearanceHideSelection = false;
            this.gridView.OptionsSelection.ShowCheckBoxSelectorInColumnHeader = DevExpress.Utils.DefaultBoolean.False;
            this.gridView.OptionsSelection.ShowCheckBoxSelectorInGroupRow = DevExpress.Utils.DefaultBoolean.False;
            this.gridView.OptionsSelection.ShowCheckBoxSelectorInPrintExport = DevExpress.Utils.DefaultBoolean.False;
            this.gridView.OptionsView.EnableAppearanceEvenRow = true;
            this.gridView.OptionsView.RowAutoHeight = true;
            this.gridView.OptionsView.ShowGroupPanel = false;
            this.gridView.OptionsView.ShowIndicator = false;
            this.gridView.CustomDrawEmptyForeground += new DevExpress.XtraGrid.Views.Base.CustomDrawEventHandler(this.gridView_CustomDrawEmptyForeground);
            // 
            // NameColumn
            // 
            this.NameColumn.AppearanceCell.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.NameColumn.AppearanceCell.Options.UseFont = true;
            this.NameColumn.Caption = "Name";
            this.NameColumn.ColumnEdit = this.repositoryItemMemoEdit1;
            this.NameColumn.FieldName = "Name";
            this.NameColumn.Name = "NameColumn";
            this.NameColumn.OptionsColumn.AllowEdit = false;
            this.NameColumn.OptionsColumn.AllowFocus = false;
            this.NameColumn.OptionsFilter.AllowAutoFilter = false;
            this.NameColumn.OptionsFilter.AllowFilter = false;
            this.NameColumn.Visible = true;
            this.NameColumn.VisibleIndex = 0;
            this.NameColumn.Width = 92;
            // 
            // repositoryItemMemoEdit1
            // 
            this.repositoryItemMemoEdit1.Name = "repositoryItemMemoEdit1";
            // 
            // DescriptionColumn
            // 
            this.DescriptionColumn.Caption = "Description";
            this.DescriptionColumn.ColumnEdit = this.repositoryItemMemoEdit2;
            this.DescriptionColumn.FieldName = "Description";
            this.DescriptionColumn.Name = "DescriptionColumn";
            this.DescriptionColumn.OptionsColumn.AllowEdit = false;
            this.DescriptionColumn.OptionsColumn.AllowFocus = false;
            this.DescriptionColumn.OptionsFilter.AllowAutoFilter = false;
            this.DescriptionColumn.OptionsFilter.AllowFilter = false;
            this.DescriptionColumn.Visible = true;
            this.DescriptionColumn.VisibleIndex = 1;
            this.DescriptionColumn.Width = 127;
            // 
            // repositoryItemMemoEdit2
            // 
            this.repositoryItemMemoEdit2.Name = "repositoryItemMemoEdit2";
            // 
            // CommandColumn
            // 
            this.CommandColumn.Caption = "Command";
            this.CommandColumn.ColumnEdit = this.repositoryItemMemoEdit3;
            this.CommandColumn.FieldName = "Command";
            this.CommandColumn.Name = "CommandColumn";
            this.CommandColumn.OptionsColumn.AllowEdit = false;
            this.CommandColumn.OptionsColumn.AllowFocus = false;
            this.CommandColumn.OptionsFilter.AllowAutoFilter = false;
            this.CommandColumn.OptionsFilter.AllowFilter = false;
            this.CommandColumn.Visible = true;
            this.CommandColumn.VisibleIndex = 2;
            this.CommandColumn.Width = 68;
            // 
            // repositoryItemMemoEdit3
            // 
            this.repositoryItemMemoEdit3.Name = "repositoryItemMemoEdit3";
            // 
            // SourceDomainColumn
            // 
            this.SourceDomainColumn.Caption = "Source Domain";
            this.SourceDomainColumn.ColumnEdit = this.repositoryItemMemoEdit4;
            this.SourceDomainColumn.FieldName = "Source Domain";
            this.SourceDomainColumn.Name = "SourceDomainColumn";
            this.SourceDomainColumn.OptionsColumn.AllowEdit = false;
            this.SourceDomainColumn.OptionsColumn.AllowFocus = false;
            this.SourceDomainColumn.OptionsFilter.AllowAutoFilter = false;
            this.SourceDomainColumn.OptionsFilter.AllowFilter = false;
            this.SourceDomainColumn.Visible = true;
            this.SourceDomainColumn.VisibleIndex = 3;
            this.SourceDomainColumn.Width = 137;
            // 
            // repositoryItemMemoEdit4
            // 
            this.repositoryItemMemoEdit4.Name = "repositoryItemMemoEdit4";
            // 
            // SourceInfoColumn
            // 
            this.SourceInfoColumn.Caption = "Source Info";
            this.SourceInfoColumn.ColumnEdit = this.repositoryItemMemoEdit5;
            this.SourceInfoColumn.FieldName = "Source Info";
            this.SourceInfoColumn.Name = "SourceInfoColumn";
            this.SourceInfoColumn.OptionsColumn.AllowEdit = false;
            this.SourceInfoColumn.OptionsColumn.AllowFocus = false;
            this.SourceInfoColumn.OptionsFilter.AllowAutoFilter = false;
            this.SourceInfoColumn.OptionsFilter.AllowFilter = false;
            this.SourceInfoColumn.Visible = true;
            this.SourceInfoColumn.VisibleIndex = 4;
            this.SourceInfoColumn.Width = 137;
            // 
            // repositoryItemMemoEdit5
            // 
            this.repositoryItemMemoEdit5.Name = "repositoryItemMemoEdit5";
            // 
            // DestinationDomainColumn
            // 
            this.DestinationDomainColumn.Caption = "Destination Domain";
            this.DestinationDomainColumn.ColumnEdit = this.repositoryItemMemoEdit6;
            this.DestinationDomainColumn.FieldName = "Destination Domain";
            this.DestinationDomainColumn.Name = "DestinationDomainColumn";
            this.DestinationDomainColumn.OptionsColumn.AllowEdit = false;
            this.DestinationDomainColumn.OptionsColumn.AllowFocus = false;
            this.DestinationDomainColumn.OptionsFilter.AllowAutoFilter = false;
            this.DestinationDomainColumn.OptionsFilter.AllowFilter = false;
            this.DestinationDomainColumn.Visible = true;
            this.DestinationDomainColumn.VisibleIndex = 5;
            this.DestinationDomainColumn.Width = 137;
            // 
            // repositoryItemMemoEdit6
            // 
            this.repositoryItemMemoEdit6.Name = "repositoryItemMemoEdit6";
            // 
            // DestinationInfoColumn
            // 
            this.DestinationInfoColumn.Caption = "Destination Info";
            this.DestinationInfoColumn.ColumnEdit = this.repositoryItemMemoEdit7;
            this.DestinationInfoColumn.FieldName = "Destination Info";
            this.DestinationInfoColumn.Name = "DestinationInfoColumn";
            this.DestinationInfoColumn.OptionsColumn.AllowEdit = false;
            this.DestinationInfoColumn.OptionsColumn.AllowFocus = false;
            this.DestinationInfoColumn.OptionsFilter.AllowAutoFilter = false;
            this.DestinationInfoColumn.OptionsFilter.AllowFilter = false;
            this.DestinationInfoColumn.Visible = true;
            this.DestinationInfoColumn.VisibleIndex = 6;
            this.DestinationInfoColumn.Width = 137;
            // 
            // repositoryItemMemoEdit7
            // 
            this.repositoryItemMemoEdit7.Name = "repositoryItemMemoEdit7";
            // 
            // OptionsColumn
            // 
            this.OptionsColumn.Caption = "Options";
            this.OptionsColumn.ColumnEdit = this.repositoryItemMemoEdit8;
            this.OptionsColumn.FieldName = "Options";
            this.OptionsColumn.Name = "OptionsColumn";
            this.OptionsColumn.OptionsColumn.AllowEdit = false;
            this.OptionsColumn.OptionsColumn.AllowFocus = false;
            this.OptionsColumn.OptionsColumn.AllowIncrementalSearch = false;
            this.OptionsColumn.OptionsColumn.AllowMove = false;
            this.OptionsColumn.OptionsFilter.AllowAutoFilter = false;
            this.OptionsColumn.OptionsFilter.AllowFilter = false;
            this.OptionsColumn.Visible = true;
            this.OptionsColumn.VisibleIndex = 7;
            this.OptionsColumn.Width = 162;
            // 
            // repositoryItemMemoEdit8
            // 
            this.repositoryItemMemoEdit8.Name = "repositoryItemMemoEdit8";
            // 
            // migrationTab
            // 
            this.migrationTab.Controls.Add(this.migrationGridControl);
            this.migrationTab.Name = "migrationTab";
            this.migrationTab.Size = new System.Drawing.Size(1016, 480);
            this.migrationTab.Text = "Migration Commands";
            // 
            // migrationGridControl
            // 
            this.migrationGridControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.migrationGridControl.Location = new System.Drawing.Point(0, 0);
            this.migrationGridControl.MainView = this.migrationGridView;
            this.migrationGridControl.Name = "migrationGridControl";
            this.migrationGridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemMemoEdit1,
            this.repositoryItemMemoEdit2,
            this.repositoryItemMemoEdit3,
            this.repositoryItemMemoEdit4,
            this.repositoryItemMemoEdit5,
            this.repositoryItemMemoEdit6,
            this.repositoryItemMemoEdit7,
            this.repositoryItemMemoEdit8});
            this.migrationGridControl.Size = new System.Drawing.Size(1016, 480);
            this.migrationGridControl.TabIndex = 6;
            this.migrationGridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.migrationGridView});
            // 
            // migrationGridView
            // 
            this.migrationGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            CopyColumn(this.NameColumn),
            CopyColumn(this.DescriptionColumn),
            CopyColumn(this.CommandColumn),
            CopyColumn(this.SourceDomainColumn),
            CopyColumn(this.SourceInfoColumn),
            CopyColumn(this.DestinationDomainColumn),
            CopyColumn(this.DestinationInfoColumn),
            CopyColumn(this.OptionsColumn),
            this.gridColumn1});
            this.migrationGridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.migrationGridView.GridControl = this.migrationGridControl;
            this.migrationGridView.Name = "migrationGridView";
            this.migrationGridView.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            this.migrationGridView.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
            this.migrationGridView.OptionsBehavior.AllowFixedGroups = DevExpress.Utils.DefaultBoolean.False;
            this.migrationGridView.OptionsBehavior.Editable = false;
            this.migrationGridView.OptionsBehavior.ReadOnly = true;
            this.migrationGridView.OptionsCustomization.AllowFilter = false;
            this.migrationGridView.OptionsCustomization.AllowGroup = false;
            this.migrationGridView.OptionsCustomization.AllowRowSizing = true;
            this.migrationGridView.OptionsCustomization.AllowSort = false;
            this.migrationGridView.OptionsDetail.ShowDetailTabs = false;
            this.migrationGridView.OptionsMenu.EnableGroupPanelMenu = false;
            this.migrationGridView.OptionsMenu.ShowGroupSortSummaryItems = false;
            this.migrationGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.migrationGridView.OptionsSelection.EnableAppearanceFocusedRow = false;
            this.migrationGridView.OptionsSelection.EnableAppearanceHideSelection = false;
            this.migrationGridView.OptionsSelection.ShowCheckBoxSelectorInColumnHeader = DevExpress.Utils.DefaultBoolean.False;
            this.migrationGridView.OptionsSelection.ShowCheckBoxSelectorInGroupRow = DevExpress.Utils.DefaultBoolean.False;
            this.migrationGridView.OptionsSelection.ShowCheckBoxSelectorInPrintExport = DevExpress.Utils.DefaultBoolean.False;
            this.migrationGridView.OptionsView.EnableAppearanceEvenRow = true;
            this.migrationGridView.OptionsView.RowAutoHeight = true;
            this.migrationGridView.OptionsView.ShowGroupPanel = false;
            this.migrationGridView.OptionsView.ShowIndicator = false;
            this.migrationGridView.CustomDrawEmptyForeground += new DevExpress.XtraGrid.Views.Base.CustomDrawEventHandler(this.gridView_CustomDrawEmptyForeground);
            // 
            // gridColumn1
            // 
            this.gridColumn1.Caption = "Publication Group Name";
            this.gridColumn1.Name = "gridColumn1";
            this.gridColumn1.Visible = true;
            this.gridColumn1.VisibleIndex = 8;
            // 
            // closeButton
            // 
            this.closeButton.Location = new System.Drawing.Point(1114, 805);
            this.closeButton.MinimumSize = new System.Drawing.Size(78, 0);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(94, 24);
            this.closeButton.StyleController = this.layoutControl1;
            this.closeButton.TabIndex = 7;
            this.closeButton.Text = "Close";
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // labelControl1
            // 
            this.labelControl1.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 32F);
            this.labelControl1.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.labelControl1.Location = new System.Drawing.Point(96, 12);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(349, 51);
            this.labelControl1.StyleController = this.layoutControl1;
            this.labelControl1.TabIndex = 5;
            this.labelControl1.Text = "SylaTra Help";
            // 
            // pictureEdit1
            // 
            this.pictureEdit1.EditValue = global::SylaTra.Properties.Resources.melletra;
            this.pictureEdit1.Location = new System.Drawing.Point(12, 12);
            this.pictureEdit1.MaximumSize = new System.Drawing.Size(60, 60);
            this.pictureEdit1.MinimumSize = new System.Drawing.Size(60, 60);
            this.pictureEdit1.Name = "pictureEdit1";
            this.pictureEdit1.Properties.AllowFocused = false;
            this.pictureEdit1.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureEdit1.Properties.ReadOnly = true;
            this.pictureEdit1.Properties.ShowCameraMenuItem = DevExpress.XtraEditors.Controls.CameraMenuItemVisibility.Auto;
            this.pictureEdit1.Properties.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Zoom;
            this.pictureEdit1.Size = new System.Drawing.Size(60, 60);
            this.pictureEdit1.StyleController = this.layoutControl1;
            this.pictureEdit1.TabIndex = 4;
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.emptySpaceItem1,
            this.layoutControlItem1,
            this.layoutControlItem2,
            this.emptySpaceItem4,
            this.layoutControlItem4,
            this.layoutControlItem5});
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup1.Name = "Root";
            this.layoutControlGroup1.Size = new System.Drawing.Size(1220, 841);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.Location = new System.Drawing.Point(84, 55);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(1116, 24);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.pictureEdit1;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Size = new System.Drawing.Size(84, 79);
            this.layoutControlItem1.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 20, 0, 15);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // layoutControlItem2
            // 
            this.layoutControlItem2.Control = this.labelControl1;
            this.layoutControlItem2.Location = new System.Drawing.Point(84, 0);
            this.layoutControlItem2.Name = "layoutControlItem2";
            this.layoutControlItem2.Size = new System.Drawing.Size(1116, 55);
            this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem2.TextVisible = false;
            // 
            // emptySpaceItem4
            // 
            this.emptySpaceItem4.AllowHotTrack = false;
            this.emptySpaceItem4.Location = new System.Drawing.Point(0, 793);
            this.emptySpaceItem4.Name = "emptySpaceItem4";
            this.emptySpaceItem4.Size = new System.Drawing.Size(1102, 28);
            this.emptySpaceItem4.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutControlItem4
            // 
            this.layoutControlItem4.Control = this.closeButton;
            this.layoutControlItem4.Location = new System.Drawing.Point(1102, 793);
            this.layoutControlItem4.Name = "layoutControlItem4";
            this.layoutControlItem4.Size = new System.Drawing.Size(98, 28);
            this.layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem4.TextVisible = false;
            // 
            // layoutControlItem5
            // 
            this.layoutControlItem5.Control = this.TabControl;
            this.layoutControlItem5.Location = new System.Drawing.Point(0, 79);
            this.layoutControlItem5.Name = "layoutControlItem5";
            this.layoutControlItem5.Size = new System.Drawing.Size(1200, 714);
            this.layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem5.TextVisible = false;
            // 
            // HelpDlg
            // 
            this.Appearance.BackColor = System.Drawing.Color.White;
            this.Appearance.Options.UseBackColor = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(1220, 841);
            this.Controls.Add(this.layoutControl1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MinimizeBox = false;
            this.Name = "HelpDlg";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "   ";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.HelpDlg_FormClosing);
            this.Load += new System.EventHandler(this.HelpDlg_Load);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.TabControl)).EndInit();
            this.TabControl.ResumeLayout(false);
            this.ExportTab.ResumeLayout(false);
            this.CommandsTab.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoEdit2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoEdit3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoEdit4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoEdit5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoEdit6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoEdit7)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemMemoEdit8)).EndInit();
            this.migrationTab.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.migrationGridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.migrationGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
            this.ResumeLayout(false);
        }

        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraEditors.SimpleButton closeButton;
        private DevExpress.XtraGrid.GridControl gridControl;
        private DevExpress.XtraGrid.GridControl migrationGridControl;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView;
        private DevExpress.XtraGrid.Views.Grid.GridView migrationGridView;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.PictureEdit pictureEdit1;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem4;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
        private DevExpress.XtraGrid.Columns.GridColumn NameColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit repositoryItemMemoEdit1;
        private DevExpress.XtraGrid.Columns.GridColumn DescriptionColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit repositoryItemMemoEdit2;
        private DevExpress.XtraGrid.Columns.GridColumn CommandColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit repositoryItemMemoEdit3;
        private DevExpress.XtraGrid.Columns.GridColumn SourceDomainColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit repositoryItemMemoEdit4;
        private DevExpress.XtraGrid.Columns.GridColumn SourceInfoColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit repositoryItemMemoEdit5;
        private DevExpress.XtraGrid.Columns.GridColumn DestinationDomainColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit repositoryItemMemoEdit6;
        private DevExpress.XtraGrid.Columns.GridColumn DestinationInfoColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit repositoryItemMemoEdit7;
        private DevExpress.XtraGrid.Columns.GridColumn OptionsColumn;
        private DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit repositoryItemMemoEdit8;
        private DevExpress.XtraTab.XtraTabControl TabControl;
        private DevExpress.XtraTab.XtraTabPage CommandsTab;
        private DevExpress.XtraTab.XtraTabPage ExportTab;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.Windows.Forms.WebBrowser webBrowser;
        private DevExpress.XtraTab.XtraTabPage migrationTab;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn1;

        private static DevExpress.XtraGrid.Columns.GridColumn CopyColumn(DevExpress.XtraGrid.Columns.GridColumn source)
        {
            DevExpress.XtraGrid.Columns.GridColumn column = new DevExpress.XtraGrid.Columns.GridColumn();
            column.Assign(source);
            return column;
        }
    }
}
