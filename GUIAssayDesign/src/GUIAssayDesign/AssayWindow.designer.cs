#pragma warning disable 1591

namespace GUIAssayDesign {
    using Telvonix.Gui.Controls;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using System.ComponentModel;
    using Telvonix.SequenceFramework.Sequence;
    using Telvonix.SequenceFramework.Analysis;
    
    public partial class AssayWindow : System.Windows.Forms.Form {
        
        #region Windows Form Designer generated code
        
        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AssayWindow));
            Telvonix.SequenceFramework.Analysis.Region region17 = new Telvonix.SequenceFramework.Analysis.Region();
            Telvonix.SequenceFramework.Analysis.Region region20 = new Telvonix.SequenceFramework.Analysis.Region();
            this.mnuTargetRegion = new System.Windows.Forms.MenuItem();
            this.mnuSetTargetRegion = new System.Windows.Forms.MenuItem();
            this.mnuClearTargetRegion = new System.Windows.Forms.MenuItem();
            this.cmPrimerViewPrimerClick = new System.Windows.Forms.ContextMenu();
            this.mnDelete = new System.Windows.Forms.MenuItem();
            this.plPolymorphism = new System.Windows.Forms.Panel();
            this.sbpProgress = new System.Windows.Forms.StatusBarPanel();
            this.sbPCRPrimers = new System.Windows.Forms.StatusBar();
            this.sbpErrorText = new System.Windows.Forms.StatusBarPanel();
            this.sbpBasePosition = new System.Windows.Forms.StatusBarPanel();
            this.ttPoly = new System.Windows.Forms.ToolTip(this.components);
            this.tcSequence = new System.Windows.Forms.TabControl();
            this.tpOriginalTextEdit = new System.Windows.Forms.TabPage();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.selectUpperChkBox = new PyroCheckbox();
            this.originalEditorPanel = new System.Windows.Forms.Panel();
            this.seqEdOriginalSequence = new SequenceEditControl();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.selectLowerChkBox = new PyroCheckbox();
            this.originalCompEditorPanel = new System.Windows.Forms.Panel();
            this.seqEdOriginalCompSequence = new SequenceEditControl();
            this.tpTextEdit = new System.Windows.Forms.TabPage();
            this.sequenceEditor = new SequenceEditControl();
            this.tpSequence = new System.Windows.Forms.TabPage();
            this.wbInfo = new System.Windows.Forms.WebBrowser();
            this.spltWebView = new System.Windows.Forms.Splitter();
            this.primerView = new PrimerViewControl();
            this.cmAssayMenu = new System.Windows.Forms.ContextMenu();
            this.mnuRevertChanges = new System.Windows.Forms.MenuItem();
            this.mnuRevertChangesSeparator = new System.Windows.Forms.MenuItem();
            this.mnuCut = new System.Windows.Forms.MenuItem();
            this.mnuCopy = new System.Windows.Forms.MenuItem();
            this.mnuCopyEnteredSequence = new System.Windows.Forms.MenuItem();
            this.mnuCopyConvertedSequence = new System.Windows.Forms.MenuItem();
            this.mnuPaste = new System.Windows.Forms.MenuItem();
            this.mnuView = new System.Windows.Forms.MenuItem();
            this.mnuViewMeltingTemperature = new System.Windows.Forms.MenuItem();
            this.mnuViewGibbsFreeEnergy = new System.Windows.Forms.MenuItem();
            this.mnuViewPCRRegions = new System.Windows.Forms.MenuItem();
            this.mnuViewSeparator = new System.Windows.Forms.MenuItem();
            this.mnuSelectAll = new System.Windows.Forms.MenuItem();
            this.mnuSelectAllSeparator = new System.Windows.Forms.MenuItem();
            this.mnuPCRRegions = new System.Windows.Forms.MenuItem();
            this.mnuSetForwardPCRRegion = new System.Windows.Forms.MenuItem();
            this.mnuSetReversePCRRegion = new System.Windows.Forms.MenuItem();
            this.mnuClearPCRRegions = new System.Windows.Forms.MenuItem();
            this.mnuRegionsSeparator = new System.Windows.Forms.MenuItem();
            this.mnuSetAsPCRPrimer = new System.Windows.Forms.MenuItem();
            this.mnuSetBiotinylatedPCRPrimer = new System.Windows.Forms.MenuItem();
            this.mnuSetNotBiotinylatedPCRPrimer = new System.Windows.Forms.MenuItem();
            this.mnuSetAsSequencingPrimer = new System.Windows.Forms.MenuItem();
            this.mnuSetPrimerSeparator = new System.Windows.Forms.MenuItem();
            this.mnuAlignPosition = new System.Windows.Forms.MenuItem();
            this.mnuAlignPositionSeparator = new System.Windows.Forms.MenuItem();
            this.mnuZoomIn = new System.Windows.Forms.MenuItem();
            this.mnuZoomOut = new System.Windows.Forms.MenuItem();
            this.mnuZoomSeparator = new System.Windows.Forms.MenuItem();
            this.mnuCloneAssay = new System.Windows.Forms.MenuItem();
            this.tpNotes = new System.Windows.Forms.TabPage();
            this.tbNotes = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.lblS2A = new System.Windows.Forms.TextBox();
            this.panel3 = new System.Windows.Forms.Panel();
            this.label25 = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.lblFinalSequencingPrimerSequence = new System.Windows.Forms.TextBox();
            this.lblFinalReversePrimerSequence = new System.Windows.Forms.TextBox();
            this.lblFinalForwardPrimerSequence = new System.Windows.Forms.TextBox();
            this.picSequencingPrimer = new System.Windows.Forms.PictureBox();
            this.picReversePrimer = new System.Windows.Forms.PictureBox();
            this.lblFinalSequencingPrimerTm = new System.Windows.Forms.Label();
            this.lblFinalReversePrimerTm = new System.Windows.Forms.Label();
            this.lblFinalSequencingPrimerGC = new System.Windows.Forms.Label();
            this.lblFinalReversePrimerGC = new System.Windows.Forms.Label();
            this.lblFinalSequencingPrimerLength = new System.Windows.Forms.Label();
            this.lblFinalReversePrimerLength = new System.Windows.Forms.Label();
            this.lblFinalSequencingPrimerPosition = new System.Windows.Forms.Label();
            this.lblFinalReversePrimerPosition = new System.Windows.Forms.Label();
            this.txtFinalSequencingPrimerComment = new System.Windows.Forms.TextBox();
            this.txtFinalReversePrimerComment = new System.Windows.Forms.TextBox();
            this.picForwardPrimer = new System.Windows.Forms.PictureBox();
            this.lblFinalForwardPrimerTm = new System.Windows.Forms.Label();
            this.lblFinalForwardPrimerGC = new System.Windows.Forms.Label();
            this.lblFinalForwardPrimerLength = new System.Windows.Forms.Label();
            this.lblFinalForwardPrimerPosition = new System.Windows.Forms.Label();
            this.txtFinalForwardPrimerComment = new System.Windows.Forms.TextBox();
            this.lblCreateDate = new System.Windows.Forms.Label();
            this.txtUserName = new System.Windows.Forms.TextBox();
            this.lblModifiedDate = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lblUserName = new System.Windows.Forms.Label();
            this.pnlWizard = new System.Windows.Forms.Panel();
            this.imgBtnImport = new PyroButton();
            this.imgBtnSettings = new PyroButton();
            this.imgBtnSave = new PyroButton();
            this.imgBtnReport = new PyroButton();
            this.imgBtnStop = new PyroButton();
            this.imgBtnAnalyse = new PyroButton();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lbName = new System.Windows.Forms.Label();
            this.tbDescription = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.cbAssayType = new System.Windows.Forms.ComboBox();
            this.tmp_version = new System.Windows.Forms.Label();
            this.pbAnalys = new System.Windows.Forms.ProgressBar();
            this.imgListBig = new System.Windows.Forms.ImageList(this.components);
            this.imgListMedium = new System.Windows.Forms.ImageList(this.components);
            this.imgListSmall = new System.Windows.Forms.ImageList(this.components);
            this.ttButtons = new System.Windows.Forms.ToolTip(this.components);
            this.imgListPrimers = new System.Windows.Forms.ImageList(this.components);
            this.menuItem15 = new System.Windows.Forms.MenuItem();
            this.pnlFind = new System.Windows.Forms.Panel();
            this.label6 = new System.Windows.Forms.Label();
            this.cbSearchDirection = new System.Windows.Forms.ComboBox();
            this.txtFind = new System.Windows.Forms.TextBox();
            this.btnPrevious = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.lblFindWhat = new System.Windows.Forms.Label();
            this.pnlAssayTableLayout = new System.Windows.Forms.TableLayoutPanel();
            this.pnlSelectSequence = new System.Windows.Forms.Panel();
            this.label8 = new System.Windows.Forms.Label();
            this.labelUpperSelected = new System.Windows.Forms.Label();
            this.labelLowerSelected = new System.Windows.Forms.Label();
            this.assayWindowHelpProvider = new System.Windows.Forms.HelpProvider();
            ((System.ComponentModel.ISupportInitialize)(this.sbpProgress)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbpErrorText)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbpBasePosition)).BeginInit();
            this.tcSequence.SuspendLayout();
            this.tpOriginalTextEdit.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.selectUpperChkBox)).BeginInit();
            this.originalEditorPanel.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.selectLowerChkBox)).BeginInit();
            this.originalCompEditorPanel.SuspendLayout();
            this.tpTextEdit.SuspendLayout();
            this.tpSequence.SuspendLayout();
            this.tpNotes.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picSequencingPrimer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picReversePrimer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picForwardPrimer)).BeginInit();
            this.pnlWizard.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgBtnImport)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgBtnSettings)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgBtnSave)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgBtnReport)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgBtnStop)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgBtnAnalyse)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.pnlFind.SuspendLayout();
            this.pnlAssayTableLayout.SuspendLayout();
            this.pnlSelectSequence.SuspendLayout();
            this.SuspendLayout();
            // 
            // mnuTargetRegion
            // 
            this.mnuTargetRegion.Enabled = false;
            this.mnuTargetRegion.Index = 12;
            this.mnuTargetRegion.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuSetTargetRegion,
            this.mnuClearTargetRegion});
            this.mnuTargetRegion.Text = "Target Region";
            // 
            // mnuSetTargetRegion
            // 
            this.mnuSetTargetRegion.Index = 0;
            this.mnuSetTargetRegion.Text = "Set Target Region";
            this.mnuSetTargetRegion.Click += new System.EventHandler(this.mnSetTarget_Click);
            // 
            // mnuClearTargetRegion
            // 
            this.mnuClearTargetRegion.Index = 1;
            this.mnuClearTargetRegion.Text = "Clear Target Region";
            this.mnuClearTargetRegion.Click += new System.EventHandler(this.mnClearTargetRegion_Click);
            // 
            // cmPrimerViewPrimerClick
            // 
            this.cmPrimerViewPrimerClick.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnDelete});
            // 
            // mnDelete
            // 
            this.mnDelete.Index = 0;
            this.mnDelete.Text = "Delete Primer";
            // 
            // plPolymorphism
            // 
            this.plPolymorphism.Location = new System.Drawing.Point(0, 0);
            this.plPolymorphism.Name = "plPolymorphism";
            this.plPolymorphism.Size = new System.Drawing.Size(200, 100);
            this.plPolymorphism.TabIndex = 0;
            // 
            // sbpProgress
            // 
            this.sbpProgress.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.sbpProgress.BorderStyle = System.Windows.Forms.StatusBarPanelBorderStyle.None;
            this.sbpProgress.Name = "sbpProgress";
            this.sbpProgress.Width = 408;
            // 
            // sbPCRPrimers
            // 
            this.sbPCRPrimers.Location = new System.Drawing.Point(0, 561);
            this.sbPCRPrimers.Name = "sbPCRPrimers";
            this.sbPCRPrimers.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.sbpProgress,
            this.sbpErrorText,
            this.sbpBasePosition});
            this.sbPCRPrimers.ShowPanels = true;
            this.sbPCRPrimers.Size = new System.Drawing.Size(788, 21);
            this.sbPCRPrimers.SizingGrip = false;
            this.sbPCRPrimers.TabIndex = 29;
            // 
            // sbpErrorText
            // 
            this.sbpErrorText.Name = "sbpErrorText";
            this.sbpErrorText.ToolTipText = "Analysis progress";
            this.sbpErrorText.Width = 300;
            // 
            // sbpBasePosition
            // 
            this.sbpBasePosition.Name = "sbpBasePosition";
            this.sbpBasePosition.Width = 80;
            // 
            // tcSequence
            // 
            this.tcSequence.Controls.Add(this.tpOriginalTextEdit);
            this.tcSequence.Controls.Add(this.tpTextEdit);
            this.tcSequence.Controls.Add(this.tpSequence);
            this.tcSequence.Controls.Add(this.tpNotes);
            this.tcSequence.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tcSequence.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tcSequence.Location = new System.Drawing.Point(3, 89);
            this.tcSequence.Multiline = true;
            this.tcSequence.Name = "tcSequence";
            this.tcSequence.SelectedIndex = 0;
            this.assayWindowHelpProvider.SetShowHelp(this.tcSequence, true);
            this.tcSequence.Size = new System.Drawing.Size(782, 328);
            this.tcSequence.TabIndex = 1;
            // 
            // tpOriginalTextEdit
            // 
            this.tpOriginalTextEdit.Controls.Add(this.splitContainer1);
            this.tpOriginalTextEdit.Location = new System.Drawing.Point(4, 22);
            this.tpOriginalTextEdit.Name = "tpOriginalTextEdit";
            this.tpOriginalTextEdit.Padding = new System.Windows.Forms.Padding(3);
            this.tpOriginalTextEdit.Size = new System.Drawing.Size(774, 302);
            this.tpOriginalTextEdit.TabIndex = 3;
            this.tpOriginalTextEdit.Text = "Original Sequence Editor";
            this.tpOriginalTextEdit.UseVisualStyleBackColor = true;
            this.tpOriginalTextEdit.Leave += new System.EventHandler(this.tpOriginalTextEdit_Leave);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(3, 3);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.groupBox1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.groupBox2);
            this.splitContainer1.Size = new System.Drawing.Size(768, 296);
            this.splitContainer1.SplitterDistance = 140;
            this.splitContainer1.SplitterWidth = 5;
            this.splitContainer1.TabIndex = 0;
            this.splitContainer1.TabStop = false;
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = System.Drawing.Color.Transparent;
            this.groupBox1.Controls.Add(this.selectUpperChkBox);
            this.groupBox1.Controls.Add(this.originalEditorPanel);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(768, 140);
            this.groupBox1.TabIndex = 8;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = " Upper Strand (5\' to 3\') ";
            // 
            // selectUpperChkBox
            // 
            this.selectUpperChkBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.selectUpperChkBox.BackColor = System.Drawing.Color.White;
            this.selectUpperChkBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.selectUpperChkBox.Checked = true;
            this.selectUpperChkBox.CheckedImage = ((System.Drawing.Image)(resources.GetObject("selectUpperChkBox.CheckedImage")));
            this.selectUpperChkBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.selectUpperChkBox.Image = ((System.Drawing.Image)(resources.GetObject("selectUpperChkBox.Image")));
            this.selectUpperChkBox.Location = new System.Drawing.Point(3, 59);
            this.selectUpperChkBox.Name = "selectUpperChkBox";
            this.assayWindowHelpProvider.SetShowHelp(this.selectUpperChkBox, true);
            this.selectUpperChkBox.Size = new System.Drawing.Size(26, 24);
            this.selectUpperChkBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.selectUpperChkBox.TabIndex = 8;
            this.selectUpperChkBox.TabStop = false;
            this.ttButtons.SetToolTip(this.selectUpperChkBox, "Select upper strand for bisulfite conversion");
            this.selectUpperChkBox.UnCheckedImage = ((System.Drawing.Image)(resources.GetObject("selectUpperChkBox.UnCheckedImage")));
            this.selectUpperChkBox.Click += new System.EventHandler(this.SelectUpperChkBox_Click);
            // 
            // originalEditorPanel
            // 
            this.originalEditorPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.originalEditorPanel.BackColor = System.Drawing.Color.Transparent;
            this.originalEditorPanel.Controls.Add(this.seqEdOriginalSequence);
            this.originalEditorPanel.Location = new System.Drawing.Point(32, 15);
            this.originalEditorPanel.Name = "originalEditorPanel";
            this.originalEditorPanel.Size = new System.Drawing.Size(730, 118);
            this.originalEditorPanel.TabIndex = 8;
            this.originalEditorPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.originalEditorPanel_Paint);
            // 
            // seqEdOriginalSequence
            // 
            this.seqEdOriginalSequence.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.seqEdOriginalSequence.AutoScroll = true;
            this.seqEdOriginalSequence.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.seqEdOriginalSequence.BackColor = System.Drawing.SystemColors.Control;
            this.assayWindowHelpProvider.SetHelpKeyword(this.seqEdOriginalSequence, "");
            this.seqEdOriginalSequence.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.seqEdOriginalSequence.Location = new System.Drawing.Point(3, 3);
            this.seqEdOriginalSequence.Margin = new System.Windows.Forms.Padding(4);
            this.seqEdOriginalSequence.Name = "seqEdOriginalSequence";
            this.seqEdOriginalSequence.SelectionLength = 0;
            this.seqEdOriginalSequence.SelectionStart = 0;
            this.assayWindowHelpProvider.SetShowHelp(this.seqEdOriginalSequence, true);
            this.seqEdOriginalSequence.Size = new System.Drawing.Size(724, 112);
            this.seqEdOriginalSequence.TabIndex = 7;
            this.seqEdOriginalSequence.TextChanging += new Telvonix.Gui.Controls.FeedBackEventHandler(this.seqEdOriginalSequence_TextChanging);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.selectLowerChkBox);
            this.groupBox2.Controls.Add(this.originalCompEditorPanel);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox2.Location = new System.Drawing.Point(0, 0);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(768, 151);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = " Lower Strand (5\' to 3\') ";
            // 
            // selectLowerChkBox
            // 
            this.selectLowerChkBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.selectLowerChkBox.BackColor = System.Drawing.Color.White;
            this.selectLowerChkBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.selectLowerChkBox.Checked = false;
            this.selectLowerChkBox.CheckedImage = ((System.Drawing.Image)(resources.GetObject("selectLowerChkBox.CheckedImage")));
            this.selectLowerChkBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.selectLowerChkBox.Image = ((System.Drawing.Image)(resources.GetObject("selectLowerChkBox.Image")));
            this.selectLowerChkBox.Location = new System.Drawing.Point(3, 59);
            this.selectLowerChkBox.Name = "selectLowerChkBox";
            this.assayWindowHelpProvider.SetShowHelp(this.selectLowerChkBox, true);
            this.selectLowerChkBox.Size = new System.Drawing.Size(26, 24);
            this.selectLowerChkBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.selectLowerChkBox.TabIndex = 9;
            this.selectLowerChkBox.TabStop = false;
            this.ttButtons.SetToolTip(this.selectLowerChkBox, "Select lower strand for bisulfite conversion");
            this.selectLowerChkBox.UnCheckedImage = ((System.Drawing.Image)(resources.GetObject("selectLowerChkBox.UnCheckedImage")));
            this.selectLowerChkBox.Click += new System.EventHandler(this.SelectLowerChkBox_Click);
            // 
            // originalCompEditorPanel
            // 
            this.originalCompEditorPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.originalCompEditorPanel.BackColor = System.Drawing.Color.Transparent;
            this.originalCompEditorPanel.Controls.Add(this.seqEdOriginalCompSequence);
            this.originalCompEditorPanel.Location = new System.Drawing.Point(32, 16);
            this.originalCompEditorPanel.Name = "originalCompEditorPanel";
            this.originalCompEditorPanel.Size = new System.Drawing.Size(730, 129);
            this.originalCompEditorPanel.TabIndex = 0;
            this.originalCompEditorPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.originalCompEditorPanel_Paint);
            // 
            // seqEdOriginalCompSequence
            // 
            this.seqEdOriginalCompSequence.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.seqEdOriginalCompSequence.AutoScroll = true;
            this.seqEdOriginalCompSequence.BackColor = System.Drawing.SystemColors.Control;
            this.seqEdOriginalCompSequence.ForeColor = System.Drawing.Color.Black;
            this.seqEdOriginalCompSequence.Location = new System.Drawing.Point(3, 3);
            this.seqEdOriginalCompSequence.Name = "seqEdOriginalCompSequence";
            this.seqEdOriginalCompSequence.SelectionLength = 0;
            this.seqEdOriginalCompSequence.SelectionStart = 0;
            this.assayWindowHelpProvider.SetShowHelp(this.seqEdOriginalCompSequence, true);
            this.seqEdOriginalCompSequence.Size = new System.Drawing.Size(724, 123);
            this.seqEdOriginalCompSequence.TabIndex = 8;
            this.seqEdOriginalCompSequence.TextChanging += new Telvonix.Gui.Controls.FeedBackEventHandler(this.seqEdOriginalCompSequence_TextChanging);
            // 
            // tpTextEdit
            // 
            this.tpTextEdit.Controls.Add(this.sequenceEditor);
            this.tpTextEdit.Location = new System.Drawing.Point(4, 22);
            this.tpTextEdit.Name = "tpTextEdit";
            this.tpTextEdit.Size = new System.Drawing.Size(774, 302);
            this.tpTextEdit.TabIndex = 1;
            this.tpTextEdit.Text = "Sequence Editor";
            this.ttButtons.SetToolTip(this.tpTextEdit, "Edit the sequence here");
            this.tpTextEdit.Visible = false;
            // 
            // sequenceEditor
            // 
            this.sequenceEditor.AutoScroll = true;
            this.sequenceEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sequenceEditor.Location = new System.Drawing.Point(0, 0);
            this.sequenceEditor.Name = "sequenceEditor";
            this.sequenceEditor.SelectionLength = 0;
            this.sequenceEditor.SelectionStart = 0;
            this.assayWindowHelpProvider.SetShowHelp(this.sequenceEditor, true);
            this.sequenceEditor.Size = new System.Drawing.Size(774, 302);
            this.sequenceEditor.TabIndex = 7;
            this.sequenceEditor.TextChanging += new Telvonix.Gui.Controls.FeedBackEventHandler(this.OnTextChanging);
            // 
            // tpSequence
            // 
            this.tpSequence.Controls.Add(this.wbInfo);
            this.tpSequence.Controls.Add(this.spltWebView);
            this.tpSequence.Controls.Add(this.primerView);
            this.tpSequence.Location = new System.Drawing.Point(4, 22);
            this.tpSequence.Name = "tpSequence";
            this.tpSequence.Size = new System.Drawing.Size(774, 302);
            this.tpSequence.TabIndex = 0;
            this.tpSequence.Text = "Graphic View";
            this.ttButtons.SetToolTip(this.tpSequence, "View results and do manual design here");
            // 
            // wbInfo
            // 
            this.wbInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wbInfo.Location = new System.Drawing.Point(0, 283);
            this.wbInfo.Name = "wbInfo";
            this.wbInfo.Size = new System.Drawing.Size(774, 19);
            this.wbInfo.TabIndex = 9;
            // 
            // spltWebView
            // 
            this.spltWebView.Dock = System.Windows.Forms.DockStyle.Top;
            this.spltWebView.Location = new System.Drawing.Point(0, 280);
            this.spltWebView.Name = "spltWebView";
            this.spltWebView.Size = new System.Drawing.Size(774, 3);
            this.spltWebView.TabIndex = 8;
            this.spltWebView.TabStop = false;
            // 
            // primerView
            // 
            this.primerView.AutoScroll = true;
            this.primerView.BiotinImage = ((System.Drawing.Image)(resources.GetObject("primerView.BiotinImage")));
            this.primerView.BiotinylatedPrimer = Telvonix.SequenceFramework.Sequence.PrimerType.None;
            this.primerView.ContextMenu = this.cmAssayMenu;
            this.primerView.Dock = System.Windows.Forms.DockStyle.Top;
            this.primerView.Font = new System.Drawing.Font(BASEFONT, 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.primerView.ForwardPCRPrimer = null;
            region17.Length = 0;
            region17.Start = 0;
            this.primerView.ForwardPCRPrimerRegion = region17;
            this.primerView.ForwardPrimerImage = ((System.Drawing.Image)(resources.GetObject("primerView.ForwardPrimerImage")));
            this.primerView.FreeEnergyGraph = true;
            this.primerView.Location = new System.Drawing.Point(0, 0);
            this.primerView.MeltingTemperatureAnalysis = null;
            this.primerView.MeltingTemperatureGraph = false;
            this.primerView.MeltingTemperatureMethod = Telvonix.SequenceFramework.Sequence.MeltingTemperatureMethod.NearestNeighbor;
            this.primerView.MeltingTemperaturePrimerLength = 20;
            this.primerView.Name = "primerView";
            this.primerView.PrimerRegionState = Telvonix.Gui.Controls.PrimerRegionState.Visible;
            this.primerView.RegionOfInterestLength = 0;
            this.primerView.RegionOfInterestStart = 0;
            this.primerView.ReversePCRPrimer = null;
            region20.Length = 0;
            region20.Start = 0;
            this.primerView.ReversePCRPrimerRegion = region20;
            this.primerView.ReversePrimerImage = ((System.Drawing.Image)(resources.GetObject("primerView.ReversePrimerImage")));
            this.primerView.SelectionLength = 2;
            this.primerView.SelectionStart = -2;
            this.primerView.SequenceOffset = 0;
            this.primerView.SequencingPrimer = null;
            this.primerView.SequencingPrimerImage = ((System.Drawing.Image)(resources.GetObject("primerView.SequencingPrimerImage")));
            this.assayWindowHelpProvider.SetShowHelp(this.primerView, true);
            this.primerView.Size = new System.Drawing.Size(774, 280);
            this.primerView.TabIndex = 7;
            this.primerView.TargetRegion = null;
            this.primerView.Template = null;
            this.primerView.WarningImage = ((System.Drawing.Image)(resources.GetObject("primerView.WarningImage")));
            // 
            // cmAssayMenu
            // 
            this.cmAssayMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuRevertChanges,
            this.mnuRevertChangesSeparator,
            this.mnuCut,
            this.mnuCopy,
            this.mnuCopyEnteredSequence,
            this.mnuCopyConvertedSequence,
            this.mnuPaste,
            this.mnuView,
            this.mnuViewSeparator,
            this.mnuSelectAll,
            this.mnuSelectAllSeparator,
            this.mnuPCRRegions,
            this.mnuTargetRegion,
            this.mnuRegionsSeparator,
            this.mnuSetAsPCRPrimer,
            this.mnuSetAsSequencingPrimer,
            this.mnuSetPrimerSeparator,
            this.mnuAlignPosition,
            this.mnuAlignPositionSeparator,
            this.mnuZoomIn,
            this.mnuZoomOut,
            this.mnuZoomSeparator,
            this.mnuCloneAssay});
            this.cmAssayMenu.Popup += new System.EventHandler(this.cmAssayMenu_Popup);
            // 
            // mnuRevertChanges
            // 
            this.mnuRevertChanges.Index = 0;
            this.mnuRevertChanges.Text = "Revert Changes";
            this.mnuRevertChanges.Click += new System.EventHandler(this.mnRevert_Click);
            // 
            // mnuRevertChangesSeparator
            // 
            this.mnuRevertChangesSeparator.Index = 1;
            this.mnuRevertChangesSeparator.Text = "-";
            // 
            // mnuCut
            // 
            this.mnuCut.Enabled = false;
            this.mnuCut.Index = 2;
            this.mnuCut.Text = "Cut";
            this.mnuCut.Click += new System.EventHandler(this.mnCut_Click);
            // 
            // mnuCopy
            // 
            this.mnuCopy.Enabled = false;
            this.mnuCopy.Index = 3;
            this.mnuCopy.Text = "Copy";
            this.mnuCopy.Click += new System.EventHandler(this.mnCopy_Click);
            // 
            // mnuCopyEnteredSequence
            // 
            this.mnuCopyEnteredSequence.Index = 4;
            this.mnuCopyEnteredSequence.Text = "Copy Entered Sequence";
            this.mnuCopyEnteredSequence.Click += new System.EventHandler(this.mnCopyEnteredSequence_Click);
            // 
            // mnuCopyConvertedSequence
            // 
            this.mnuCopyConvertedSequence.Index = 5;
            this.mnuCopyConvertedSequence.Text = "Copy Converted Sequence";
            this.mnuCopyConvertedSequence.Visible = false;
            this.mnuCopyConvertedSequence.Click += new System.EventHandler(this.mnuCopyConvertedSequence_Click);
            // 
            // mnuPaste
            // 
            this.mnuPaste.Index = 6;
            this.mnuPaste.Text = "Paste";
            this.mnuPaste.Click += new System.EventHandler(this.mnPaste_Click);
            // 
            // mnuView
            // 
            this.mnuView.Index = 7;
            this.mnuView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuViewMeltingTemperature,
            this.mnuViewGibbsFreeEnergy,
            this.mnuViewPCRRegions});
            this.mnuView.Text = "View";
            // 
            // mnuViewMeltingTemperature
            // 
            this.mnuViewMeltingTemperature.Checked = true;
            this.mnuViewMeltingTemperature.Index = 0;
            this.mnuViewMeltingTemperature.Text = "Melting Temperature";
            this.mnuViewMeltingTemperature.Click += new System.EventHandler(this.mnMeltTemp_Click);
            // 
            // mnuViewGibbsFreeEnergy
            // 
            this.mnuViewGibbsFreeEnergy.Checked = true;
            this.mnuViewGibbsFreeEnergy.Index = 1;
            this.mnuViewGibbsFreeEnergy.Text = "Gibbs Free Energy";
            this.mnuViewGibbsFreeEnergy.Click += new System.EventHandler(this.mnFreeEnergy_Click);
            // 
            // mnuViewPCRRegions
            // 
            this.mnuViewPCRRegions.Checked = true;
            this.mnuViewPCRRegions.Index = 2;
            this.mnuViewPCRRegions.Text = "PCR Regions";
            this.mnuViewPCRRegions.Click += new System.EventHandler(this.mnViewPCRRegions_Click);
            // 
            // mnuViewSeparator
            // 
            this.mnuViewSeparator.Index = 8;
            this.mnuViewSeparator.Text = "-";
            // 
            // mnuSelectAll
            // 
            this.mnuSelectAll.Index = 9;
            this.mnuSelectAll.Text = "Select All";
            this.mnuSelectAll.Click += new System.EventHandler(this.mnSelectAll_Click);
            // 
            // mnuSelectAllSeparator
            // 
            this.mnuSelectAllSeparator.Index = 10;
            this.mnuSelectAllSeparator.Text = "-";
            // 
            // mnuPCRRegions
            // 
            this.mnuPCRRegions.Enabled = false;
            this.mnuPCRRegions.Index = 11;
            this.mnuPCRRegions.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuSetForwardPCRRegion,
            this.mnuSetReversePCRRegion,
            this.mnuClearPCRRegions});
            this.mnuPCRRegions.Text = "PCR Regions";
            // 
            // mnuSetForwardPCRRegion
            // 
            this.mnuSetForwardPCRRegion.Index = 0;
            this.mnuSetForwardPCRRegion.Text = "Set Forward PCR Region";
            this.mnuSetForwardPCRRegion.Click += new System.EventHandler(this.mnSetForwardPCRRegion_Click);
            // 
            // mnuSetReversePCRRegion
            // 
            this.mnuSetReversePCRRegion.Index = 1;
            this.mnuSetReversePCRRegion.Text = "Set Reverse PCR Region";
            this.mnuSetReversePCRRegion.Click += new System.EventHandler(this.mnSetReversePCRRegion_Click);
            // 
            // mnuClearPCRRegions
            // 
            this.mnuClearPCRRegions.Index = 2;
            this.mnuClearPCRRegions.Text = "Clear PCR Regions";
            this.mnuClearPCRRegions.Click += new System.EventHandler(this.mnClearPCRRegions_Click);
            // 
            // mnuRegionsSeparator
            // 
            this.mnuRegionsSeparator.Index = 13;
            this.mnuRegionsSeparator.Text = "-";
            // 
            // mnuSetAsPCRPrimer
            // 
            this.mnuSetAsPCRPrimer.Index = 14;
            this.mnuSetAsPCRPrimer.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuSetBiotinylatedPCRPrimer,
            this.mnuSetNotBiotinylatedPCRPrimer});
            this.mnuSetAsPCRPrimer.Text = "Set As PCR Primer";
            // 
            // mnuSetBiotinylatedPCRPrimer
            // 
            this.mnuSetBiotinylatedPCRPrimer.Index = 0;
            this.mnuSetBiotinylatedPCRPrimer.Text = "Biotinylated";
            this.mnuSetBiotinylatedPCRPrimer.Click += new System.EventHandler(this.mnBiotinPCRPrimer_Click);
            // 
            // mnuSetNotBiotinylatedPCRPrimer
            // 
            this.mnuSetNotBiotinylatedPCRPrimer.Index = 1;
            this.mnuSetNotBiotinylatedPCRPrimer.Text = "Not Biotinylated";
            this.mnuSetNotBiotinylatedPCRPrimer.Click += new System.EventHandler(this.mnNoBiotinPCRPrimer_Click);
            // 
            // mnuSetAsSequencingPrimer
            // 
            this.mnuSetAsSequencingPrimer.Index = 15;
            this.mnuSetAsSequencingPrimer.Text = "Set As Sequencing Primer";
            this.mnuSetAsSequencingPrimer.Click += new System.EventHandler(this.mnSetSequencingPrimer_Click);
            // 
            // mnuSetPrimerSeparator
            // 
            this.mnuSetPrimerSeparator.Index = 16;
            this.mnuSetPrimerSeparator.Text = "-";
            // 
            // mnuAlignPosition
            // 
            this.mnuAlignPosition.Index = 17;
            this.mnuAlignPosition.Text = "Align Positions...";
            this.mnuAlignPosition.Click += new System.EventHandler(this.mnSetOffsetView_Click);
            // 
            // mnuAlignPositionSeparator
            // 
            this.mnuAlignPositionSeparator.Index = 18;
            this.mnuAlignPositionSeparator.Text = "-";
            // 
            // mnuZoomIn
            // 
            this.mnuZoomIn.Index = 19;
            this.mnuZoomIn.Text = "Zoom In";
            this.mnuZoomIn.Click += new System.EventHandler(this.mnZoomIn_Click);
            // 
            // mnuZoomOut
            // 
            this.mnuZoomOut.Index = 20;
            this.mnuZoomOut.Text = "Zoom Out";
            this.mnuZoomOut.Click += new System.EventHandler(this.mnZoomOut_Click);
            // 
            // mnuZoomSeparator
            // 
            this.mnuZoomSeparator.Index = 21;
            this.mnuZoomSeparator.Text = "-";
            // 
            // mnuCloneAssay
            // 
            this.mnuCloneAssay.Index = 22;
            this.mnuCloneAssay.Text = "Clone Assay";
            this.mnuCloneAssay.Click += new System.EventHandler(this.mnCloneAssay_Click);
            // 
            // tpNotes
            // 
            this.tpNotes.Controls.Add(this.tbNotes);
            this.tpNotes.Controls.Add(this.panel1);
            this.tpNotes.Location = new System.Drawing.Point(4, 22);
            this.tpNotes.Name = "tpNotes";
            this.tpNotes.Size = new System.Drawing.Size(774, 302);
            this.tpNotes.TabIndex = 2;
            this.tpNotes.Text = "Final Primer Set";
            this.ttButtons.SetToolTip(this.tpNotes, "Edit final primer set and notes");
            this.tpNotes.Visible = false;
            // 
            // tbNotes
            // 
            this.tbNotes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbNotes.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbNotes.Location = new System.Drawing.Point(0, 208);
            this.tbNotes.MaxLength = 2000;
            this.tbNotes.Multiline = true;
            this.tbNotes.Name = "tbNotes";
            this.tbNotes.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbNotes.Size = new System.Drawing.Size(774, 94);
            this.tbNotes.TabIndex = 100;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Controls.Add(this.label4);
            this.panel1.Controls.Add(this.lblS2A);
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Controls.Add(this.lblCreateDate);
            this.panel1.Controls.Add(this.txtUserName);
            this.panel1.Controls.Add(this.lblModifiedDate);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.lblUserName);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.assayWindowHelpProvider.SetShowHelp(this.panel1, true);
            this.panel1.Size = new System.Drawing.Size(774, 208);
            this.panel1.TabIndex = 8;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(4, 112);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(156, 14);
            this.label4.TabIndex = 55;
            this.label4.Text = "Sequence to Analyze:";
            // 
            // lblS2A
            // 
            this.lblS2A.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblS2A.Font = new System.Drawing.Font(BASEFONT, 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblS2A.Location = new System.Drawing.Point(4, 128);
            this.lblS2A.Name = "lblS2A";
            this.lblS2A.ReadOnly = true;
            this.lblS2A.Size = new System.Drawing.Size(765, 20);
            this.lblS2A.TabIndex = 54;
            this.lblS2A.TabStop = false;
            // 
            // panel3
            // 
            this.panel3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel3.BackColor = System.Drawing.SystemColors.ControlLight;
            this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel3.Controls.Add(this.label25);
            this.panel3.Controls.Add(this.label24);
            this.panel3.Controls.Add(this.label20);
            this.panel3.Controls.Add(this.label19);
            this.panel3.Controls.Add(this.label18);
            this.panel3.Controls.Add(this.label17);
            this.panel3.Location = new System.Drawing.Point(4, 8);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(767, 18);
            this.panel3.TabIndex = 53;
            // 
            // label25
            // 
            this.label25.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label25.Location = new System.Drawing.Point(480, 2);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(71, 12);
            this.label25.TabIndex = 58;
            this.label25.Text = "ID";
            // 
            // label24
            // 
            this.label24.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label24.Location = new System.Drawing.Point(28, 2);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(118, 12);
            this.label24.TabIndex = 57;
            this.label24.Text = "Primer Sequence";
            // 
            // label20
            // 
            this.label20.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label20.Location = new System.Drawing.Point(440, 2);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(26, 12);
            this.label20.TabIndex = 56;
            this.label20.Text = "Tm";
            // 
            // label19
            // 
            this.label19.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label19.Location = new System.Drawing.Point(404, 2);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(26, 12);
            this.label19.TabIndex = 55;
            this.label19.Text = "GC";
            // 
            // label18
            // 
            this.label18.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label18.Location = new System.Drawing.Point(368, 2);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(26, 12);
            this.label18.TabIndex = 54;
            this.label18.Text = "Bp";
            // 
            // label17
            // 
            this.label17.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label17.Location = new System.Drawing.Point(316, 2);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(30, 12);
            this.label17.TabIndex = 53;
            this.label17.Text = "Pos";
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel2.BackColor = System.Drawing.SystemColors.Control;
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.lblFinalSequencingPrimerSequence);
            this.panel2.Controls.Add(this.lblFinalReversePrimerSequence);
            this.panel2.Controls.Add(this.lblFinalForwardPrimerSequence);
            this.panel2.Controls.Add(this.picSequencingPrimer);
            this.panel2.Controls.Add(this.picReversePrimer);
            this.panel2.Controls.Add(this.lblFinalSequencingPrimerTm);
            this.panel2.Controls.Add(this.lblFinalReversePrimerTm);
            this.panel2.Controls.Add(this.lblFinalSequencingPrimerGC);
            this.panel2.Controls.Add(this.lblFinalReversePrimerGC);
            this.panel2.Controls.Add(this.lblFinalSequencingPrimerLength);
            this.panel2.Controls.Add(this.lblFinalReversePrimerLength);
            this.panel2.Controls.Add(this.lblFinalSequencingPrimerPosition);
            this.panel2.Controls.Add(this.lblFinalReversePrimerPosition);
            this.panel2.Controls.Add(this.txtFinalSequencingPrimerComment);
            this.panel2.Controls.Add(this.txtFinalReversePrimerComment);
            this.panel2.Controls.Add(this.picForwardPrimer);
            this.panel2.Controls.Add(this.lblFinalForwardPrimerTm);
            this.panel2.Controls.Add(this.lblFinalForwardPrimerGC);
            this.panel2.Controls.Add(this.lblFinalForwardPrimerLength);
            this.panel2.Controls.Add(this.lblFinalForwardPrimerPosition);
            this.panel2.Controls.Add(this.txtFinalForwardPrimerComment);
            this.panel2.Location = new System.Drawing.Point(4, 24);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(767, 82);
            this.panel2.TabIndex = 51;
            // 
            // lblFinalSequencingPrimerSequence
            // 
            this.lblFinalSequencingPrimerSequence.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblFinalSequencingPrimerSequence.Font = new System.Drawing.Font(BASEFONT, 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFinalSequencingPrimerSequence.Location = new System.Drawing.Point(30, 60);
            this.lblFinalSequencingPrimerSequence.Name = "lblFinalSequencingPrimerSequence";
            this.lblFinalSequencingPrimerSequence.ReadOnly = true;
            this.lblFinalSequencingPrimerSequence.Size = new System.Drawing.Size(274, 13);
            this.lblFinalSequencingPrimerSequence.TabIndex = 74;
            this.lblFinalSequencingPrimerSequence.TabStop = false;
            this.lblFinalSequencingPrimerSequence.Text = "ACGGCATTGCAGCTGATTTAGCGTAGCTAGCT";
            // 
            // lblFinalReversePrimerSequence
            // 
            this.lblFinalReversePrimerSequence.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblFinalReversePrimerSequence.Font = new System.Drawing.Font(BASEFONT, 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFinalReversePrimerSequence.Location = new System.Drawing.Point(30, 34);
            this.lblFinalReversePrimerSequence.Name = "lblFinalReversePrimerSequence";
            this.lblFinalReversePrimerSequence.ReadOnly = true;
            this.lblFinalReversePrimerSequence.Size = new System.Drawing.Size(274, 13);
            this.lblFinalReversePrimerSequence.TabIndex = 73;
            this.lblFinalReversePrimerSequence.TabStop = false;
            this.lblFinalReversePrimerSequence.Text = "ACGGCATTGCAGCTGATTTAGCGTAGCTAGCT";
            // 
            // lblFinalForwardPrimerSequence
            // 
            this.lblFinalForwardPrimerSequence.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblFinalForwardPrimerSequence.Font = new System.Drawing.Font(BASEFONT, 10F);
            this.lblFinalForwardPrimerSequence.Location = new System.Drawing.Point(30, 8);
            this.lblFinalForwardPrimerSequence.Name = "lblFinalForwardPrimerSequence";
            this.lblFinalForwardPrimerSequence.ReadOnly = true;
            this.lblFinalForwardPrimerSequence.Size = new System.Drawing.Size(274, 14);
            this.lblFinalForwardPrimerSequence.TabIndex = 72;
            this.lblFinalForwardPrimerSequence.TabStop = false;
            this.lblFinalForwardPrimerSequence.Text = "ACGGCATTGCAGCTGATTTAGCGTAGCTAGCT";
            // 
            // picSequencingPrimer
            // 
            this.picSequencingPrimer.BackColor = System.Drawing.SystemColors.Control;
            this.picSequencingPrimer.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.picSequencingPrimer.Location = new System.Drawing.Point(6, 58);
            this.picSequencingPrimer.Name = "picSequencingPrimer";
            this.picSequencingPrimer.Size = new System.Drawing.Size(19, 19);
            this.picSequencingPrimer.TabIndex = 71;
            this.picSequencingPrimer.TabStop = false;
            // 
            // picReversePrimer
            // 
            this.picReversePrimer.BackColor = System.Drawing.SystemColors.Control;
            this.picReversePrimer.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.picReversePrimer.Location = new System.Drawing.Point(6, 32);
            this.picReversePrimer.Name = "picReversePrimer";
            this.picReversePrimer.Size = new System.Drawing.Size(19, 19);
            this.picReversePrimer.TabIndex = 70;
            this.picReversePrimer.TabStop = false;
            // 
            // lblFinalSequencingPrimerTm
            // 
            this.lblFinalSequencingPrimerTm.BackColor = System.Drawing.SystemColors.Control;
            this.lblFinalSequencingPrimerTm.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFinalSequencingPrimerTm.Location = new System.Drawing.Point(440, 56);
            this.lblFinalSequencingPrimerTm.Name = "lblFinalSequencingPrimerTm";
            this.lblFinalSequencingPrimerTm.Size = new System.Drawing.Size(33, 21);
            this.lblFinalSequencingPrimerTm.TabIndex = 68;
            this.lblFinalSequencingPrimerTm.Text = "55";
            this.lblFinalSequencingPrimerTm.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblFinalReversePrimerTm
            // 
            this.lblFinalReversePrimerTm.BackColor = System.Drawing.SystemColors.Control;
            this.lblFinalReversePrimerTm.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFinalReversePrimerTm.Location = new System.Drawing.Point(440, 30);
            this.lblFinalReversePrimerTm.Name = "lblFinalReversePrimerTm";
            this.lblFinalReversePrimerTm.Size = new System.Drawing.Size(33, 21);
            this.lblFinalReversePrimerTm.TabIndex = 67;
            this.lblFinalReversePrimerTm.Text = "55";
            this.lblFinalReversePrimerTm.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblFinalSequencingPrimerGC
            // 
            this.lblFinalSequencingPrimerGC.BackColor = System.Drawing.SystemColors.Control;
            this.lblFinalSequencingPrimerGC.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFinalSequencingPrimerGC.Location = new System.Drawing.Point(404, 56);
            this.lblFinalSequencingPrimerGC.Name = "lblFinalSequencingPrimerGC";
            this.lblFinalSequencingPrimerGC.Size = new System.Drawing.Size(33, 21);
            this.lblFinalSequencingPrimerGC.TabIndex = 65;
            this.lblFinalSequencingPrimerGC.Text = "40";
            this.lblFinalSequencingPrimerGC.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblFinalReversePrimerGC
            // 
            this.lblFinalReversePrimerGC.BackColor = System.Drawing.SystemColors.Control;
            this.lblFinalReversePrimerGC.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFinalReversePrimerGC.Location = new System.Drawing.Point(404, 30);
            this.lblFinalReversePrimerGC.Name = "lblFinalReversePrimerGC";
            this.lblFinalReversePrimerGC.Size = new System.Drawing.Size(33, 21);
            this.lblFinalReversePrimerGC.TabIndex = 64;
            this.lblFinalReversePrimerGC.Text = "40";
            this.lblFinalReversePrimerGC.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblFinalSequencingPrimerLength
            // 
            this.lblFinalSequencingPrimerLength.BackColor = System.Drawing.SystemColors.Control;
            this.lblFinalSequencingPrimerLength.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFinalSequencingPrimerLength.Location = new System.Drawing.Point(368, 56);
            this.lblFinalSequencingPrimerLength.Name = "lblFinalSequencingPrimerLength";
            this.lblFinalSequencingPrimerLength.Size = new System.Drawing.Size(33, 21);
            this.lblFinalSequencingPrimerLength.TabIndex = 62;
            this.lblFinalSequencingPrimerLength.Text = "20";
            this.lblFinalSequencingPrimerLength.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblFinalReversePrimerLength
            // 
            this.lblFinalReversePrimerLength.BackColor = System.Drawing.SystemColors.Control;
            this.lblFinalReversePrimerLength.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFinalReversePrimerLength.Location = new System.Drawing.Point(368, 30);
            this.lblFinalReversePrimerLength.Name = "lblFinalReversePrimerLength";
            this.lblFinalReversePrimerLength.Size = new System.Drawing.Size(33, 21);
            this.lblFinalReversePrimerLength.TabIndex = 61;
            this.lblFinalReversePrimerLength.Text = "20";
            this.lblFinalReversePrimerLength.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblFinalSequencingPrimerPosition
            // 
            this.lblFinalSequencingPrimerPosition.BackColor = System.Drawing.SystemColors.Control;
            this.lblFinalSequencingPrimerPosition.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFinalSequencingPrimerPosition.Location = new System.Drawing.Point(316, 56);
            this.lblFinalSequencingPrimerPosition.Name = "lblFinalSequencingPrimerPosition";
            this.lblFinalSequencingPrimerPosition.Size = new System.Drawing.Size(48, 21);
            this.lblFinalSequencingPrimerPosition.TabIndex = 59;
            this.lblFinalSequencingPrimerPosition.Text = "1";
            this.lblFinalSequencingPrimerPosition.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblFinalReversePrimerPosition
            // 
            this.lblFinalReversePrimerPosition.BackColor = System.Drawing.SystemColors.Control;
            this.lblFinalReversePrimerPosition.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFinalReversePrimerPosition.Location = new System.Drawing.Point(316, 30);
            this.lblFinalReversePrimerPosition.Name = "lblFinalReversePrimerPosition";
            this.lblFinalReversePrimerPosition.Size = new System.Drawing.Size(50, 21);
            this.lblFinalReversePrimerPosition.TabIndex = 58;
            this.lblFinalReversePrimerPosition.Text = "1";
            this.lblFinalReversePrimerPosition.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtFinalSequencingPrimerComment
            // 
            this.txtFinalSequencingPrimerComment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFinalSequencingPrimerComment.BackColor = System.Drawing.Color.White;
            this.txtFinalSequencingPrimerComment.Enabled = false;
            this.txtFinalSequencingPrimerComment.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtFinalSequencingPrimerComment.Location = new System.Drawing.Point(480, 56);
            this.txtFinalSequencingPrimerComment.Name = "txtFinalSequencingPrimerComment";
            this.assayWindowHelpProvider.SetShowHelp(this.txtFinalSequencingPrimerComment, true);
            this.txtFinalSequencingPrimerComment.Size = new System.Drawing.Size(282, 21);
            this.txtFinalSequencingPrimerComment.TabIndex = 56;
            this.ttButtons.SetToolTip(this.txtFinalSequencingPrimerComment, "Change sequencing primer name/ID");
            // 
            // txtFinalReversePrimerComment
            // 
            this.txtFinalReversePrimerComment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFinalReversePrimerComment.BackColor = System.Drawing.Color.White;
            this.txtFinalReversePrimerComment.Enabled = false;
            this.txtFinalReversePrimerComment.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtFinalReversePrimerComment.Location = new System.Drawing.Point(480, 30);
            this.txtFinalReversePrimerComment.Name = "txtFinalReversePrimerComment";
            this.assayWindowHelpProvider.SetShowHelp(this.txtFinalReversePrimerComment, true);
            this.txtFinalReversePrimerComment.Size = new System.Drawing.Size(282, 21);
            this.txtFinalReversePrimerComment.TabIndex = 55;
            this.ttButtons.SetToolTip(this.txtFinalReversePrimerComment, "Change reverse PCR primer name/ID");
            // 
            // picForwardPrimer
            // 
            this.picForwardPrimer.BackColor = System.Drawing.SystemColors.Control;
            this.picForwardPrimer.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.picForwardPrimer.Location = new System.Drawing.Point(6, 6);
            this.picForwardPrimer.Name = "picForwardPrimer";
            this.picForwardPrimer.Size = new System.Drawing.Size(19, 19);
            this.picForwardPrimer.TabIndex = 69;
            this.picForwardPrimer.TabStop = false;
            // 
            // lblFinalForwardPrimerTm
            // 
            this.lblFinalForwardPrimerTm.BackColor = System.Drawing.SystemColors.Control;
            this.lblFinalForwardPrimerTm.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFinalForwardPrimerTm.Location = new System.Drawing.Point(440, 4);
            this.lblFinalForwardPrimerTm.Name = "lblFinalForwardPrimerTm";
            this.lblFinalForwardPrimerTm.Size = new System.Drawing.Size(33, 21);
            this.lblFinalForwardPrimerTm.TabIndex = 66;
            this.lblFinalForwardPrimerTm.Text = "55";
            this.lblFinalForwardPrimerTm.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblFinalForwardPrimerGC
            // 
            this.lblFinalForwardPrimerGC.BackColor = System.Drawing.SystemColors.Control;
            this.lblFinalForwardPrimerGC.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFinalForwardPrimerGC.Location = new System.Drawing.Point(404, 4);
            this.lblFinalForwardPrimerGC.Name = "lblFinalForwardPrimerGC";
            this.lblFinalForwardPrimerGC.Size = new System.Drawing.Size(33, 21);
            this.lblFinalForwardPrimerGC.TabIndex = 63;
            this.lblFinalForwardPrimerGC.Text = "40";
            this.lblFinalForwardPrimerGC.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblFinalForwardPrimerLength
            // 
            this.lblFinalForwardPrimerLength.BackColor = System.Drawing.SystemColors.Control;
            this.lblFinalForwardPrimerLength.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFinalForwardPrimerLength.Location = new System.Drawing.Point(368, 4);
            this.lblFinalForwardPrimerLength.Name = "lblFinalForwardPrimerLength";
            this.lblFinalForwardPrimerLength.Size = new System.Drawing.Size(33, 21);
            this.lblFinalForwardPrimerLength.TabIndex = 60;
            this.lblFinalForwardPrimerLength.Text = "20";
            this.lblFinalForwardPrimerLength.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblFinalForwardPrimerPosition
            // 
            this.lblFinalForwardPrimerPosition.BackColor = System.Drawing.SystemColors.Control;
            this.lblFinalForwardPrimerPosition.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblFinalForwardPrimerPosition.Location = new System.Drawing.Point(316, 4);
            this.lblFinalForwardPrimerPosition.Name = "lblFinalForwardPrimerPosition";
            this.lblFinalForwardPrimerPosition.Size = new System.Drawing.Size(50, 21);
            this.lblFinalForwardPrimerPosition.TabIndex = 57;
            this.lblFinalForwardPrimerPosition.Text = "1";
            this.lblFinalForwardPrimerPosition.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtFinalForwardPrimerComment
            // 
            this.txtFinalForwardPrimerComment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFinalForwardPrimerComment.BackColor = System.Drawing.Color.White;
            this.txtFinalForwardPrimerComment.Enabled = false;
            this.txtFinalForwardPrimerComment.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtFinalForwardPrimerComment.Location = new System.Drawing.Point(480, 4);
            this.txtFinalForwardPrimerComment.Name = "txtFinalForwardPrimerComment";
            this.assayWindowHelpProvider.SetShowHelp(this.txtFinalForwardPrimerComment, true);
            this.txtFinalForwardPrimerComment.Size = new System.Drawing.Size(282, 21);
            this.txtFinalForwardPrimerComment.TabIndex = 54;
            this.ttButtons.SetToolTip(this.txtFinalForwardPrimerComment, "Change forward PCR primer name/ID");
            this.txtFinalForwardPrimerComment.WordWrap = false;
            // 
            // lblCreateDate
            // 
            this.lblCreateDate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblCreateDate.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.lblCreateDate.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCreateDate.Location = new System.Drawing.Point(446, 158);
            this.lblCreateDate.Name = "lblCreateDate";
            this.lblCreateDate.Size = new System.Drawing.Size(127, 21);
            this.lblCreateDate.TabIndex = 11;
            this.lblCreateDate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtUserName
            // 
            this.txtUserName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtUserName.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtUserName.Location = new System.Drawing.Point(78, 158);
            this.txtUserName.Name = "txtUserName";
            this.assayWindowHelpProvider.SetShowHelp(this.txtUserName, true);
            this.txtUserName.Size = new System.Drawing.Size(299, 21);
            this.txtUserName.TabIndex = 99;
            this.ttButtons.SetToolTip(this.txtUserName, "Enter your name here");
            // 
            // lblModifiedDate
            // 
            this.lblModifiedDate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblModifiedDate.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.lblModifiedDate.Location = new System.Drawing.Point(639, 158);
            this.lblModifiedDate.Name = "lblModifiedDate";
            this.lblModifiedDate.Size = new System.Drawing.Size(128, 21);
            this.lblModifiedDate.TabIndex = 6;
            this.lblModifiedDate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(6, 188);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(46, 16);
            this.label1.TabIndex = 13;
            this.label1.Text = "Notes";
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(586, 160);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(57, 16);
            this.label3.TabIndex = 12;
            this.label3.Text = "Modified:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(392, 160);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(57, 16);
            this.label2.TabIndex = 10;
            this.label2.Text = "Created:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblUserName
            // 
            this.lblUserName.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblUserName.Location = new System.Drawing.Point(6, 160);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(70, 16);
            this.lblUserName.TabIndex = 9;
            this.lblUserName.Text = "Created by:";
            this.lblUserName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnlWizard
            // 
            this.pnlWizard.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlWizard.BackColor = System.Drawing.Color.White;
            this.pnlWizard.Controls.Add(this.imgBtnImport);
            this.pnlWizard.Controls.Add(this.imgBtnSettings);
            this.pnlWizard.Controls.Add(this.imgBtnSave);
            this.pnlWizard.Controls.Add(this.imgBtnReport);
            this.pnlWizard.Controls.Add(this.imgBtnStop);
            this.pnlWizard.Controls.Add(this.imgBtnAnalyse);
            this.pnlWizard.Controls.Add(this.pictureBox1);
            this.pnlWizard.Controls.Add(this.lbName);
            this.pnlWizard.Controls.Add(this.tbDescription);
            this.pnlWizard.Controls.Add(this.label5);
            this.pnlWizard.Controls.Add(this.cbAssayType);
            this.pnlWizard.Controls.Add(this.tmp_version);
            this.pnlWizard.Controls.Add(this.pbAnalys);
            this.pnlWizard.Location = new System.Drawing.Point(3, 3);
            this.pnlWizard.MinimumSize = new System.Drawing.Size(603, 0);
            this.pnlWizard.Name = "pnlWizard";
            this.pnlWizard.Size = new System.Drawing.Size(782, 80);
            this.pnlWizard.TabIndex = 0;
            // 
            // imgBtnImport
            // 
            this.imgBtnImport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.imgBtnImport.AnimatedImage = null;
            this.imgBtnImport.Cursor = System.Windows.Forms.Cursors.Hand;
            this.imgBtnImport.Image = ((System.Drawing.Image)(resources.GetObject("imgBtnImport.Image")));
            this.imgBtnImport.InactiveImage = ((System.Drawing.Image)(resources.GetObject("imgBtnImport.InactiveImage")));
            this.imgBtnImport.Location = new System.Drawing.Point(583, 14);
            this.imgBtnImport.MouseDownImage = ((System.Drawing.Image)(resources.GetObject("imgBtnImport.MouseDownImage")));
            this.imgBtnImport.MouseUpImage = ((System.Drawing.Image)(resources.GetObject("imgBtnImport.MouseUpImage")));
            this.imgBtnImport.Name = "imgBtnImport";
            this.assayWindowHelpProvider.SetShowHelp(this.imgBtnImport, true);
            this.imgBtnImport.Size = new System.Drawing.Size(49, 48);
            this.imgBtnImport.TabIndex = 69;
            this.imgBtnImport.TabStop = false;
            this.ttButtons.SetToolTip(this.imgBtnImport, "Import sequence to this assay window");
            // 
            // imgBtnSettings
            // 
            this.imgBtnSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.imgBtnSettings.AnimatedImage = null;
            this.imgBtnSettings.Cursor = System.Windows.Forms.Cursors.Hand;
            this.imgBtnSettings.Image = ((System.Drawing.Image)(resources.GetObject("imgBtnSettings.Image")));
            this.imgBtnSettings.InactiveImage = ((System.Drawing.Image)(resources.GetObject("imgBtnSettings.InactiveImage")));
            this.imgBtnSettings.Location = new System.Drawing.Point(637, 7);
            this.imgBtnSettings.MouseDownImage = ((System.Drawing.Image)(resources.GetObject("imgBtnSettings.MouseDownImage")));
            this.imgBtnSettings.MouseUpImage = ((System.Drawing.Image)(resources.GetObject("imgBtnSettings.MouseUpImage")));
            this.imgBtnSettings.Name = "imgBtnSettings";
            this.assayWindowHelpProvider.SetShowHelp(this.imgBtnSettings, true);
            this.imgBtnSettings.Size = new System.Drawing.Size(31, 30);
            this.imgBtnSettings.TabIndex = 68;
            this.imgBtnSettings.TabStop = false;
            this.ttButtons.SetToolTip(this.imgBtnSettings, "Assay Settings");
            // 
            // imgBtnSave
            // 
            this.imgBtnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.imgBtnSave.AnimatedImage = null;
            this.imgBtnSave.Cursor = System.Windows.Forms.Cursors.Hand;
            this.imgBtnSave.Image = ((System.Drawing.Image)(resources.GetObject("imgBtnSave.Image")));
            this.imgBtnSave.InactiveImage = ((System.Drawing.Image)(resources.GetObject("imgBtnSave.InactiveImage")));
            this.imgBtnSave.Location = new System.Drawing.Point(637, 39);
            this.imgBtnSave.MouseDownImage = ((System.Drawing.Image)(resources.GetObject("imgBtnSave.MouseDownImage")));
            this.imgBtnSave.MouseUpImage = ((System.Drawing.Image)(resources.GetObject("imgBtnSave.MouseUpImage")));
            this.imgBtnSave.Name = "imgBtnSave";
            this.assayWindowHelpProvider.SetShowHelp(this.imgBtnSave, true);
            this.imgBtnSave.Size = new System.Drawing.Size(31, 30);
            this.imgBtnSave.TabIndex = 67;
            this.imgBtnSave.TabStop = false;
            this.ttButtons.SetToolTip(this.imgBtnSave, "Save Assay (Ctrl+S)");
            this.imgBtnSave.Click += new System.EventHandler(this.OnSaveClick);
            // 
            // imgBtnReport
            // 
            this.imgBtnReport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.imgBtnReport.AnimatedImage = null;
            this.imgBtnReport.Cursor = System.Windows.Forms.Cursors.Hand;
            this.imgBtnReport.Image = ((System.Drawing.Image)(resources.GetObject("imgBtnReport.Image")));
            this.imgBtnReport.InactiveImage = ((System.Drawing.Image)(resources.GetObject("imgBtnReport.InactiveImage")));
            this.imgBtnReport.Location = new System.Drawing.Point(672, 39);
            this.imgBtnReport.MouseDownImage = ((System.Drawing.Image)(resources.GetObject("imgBtnReport.MouseDownImage")));
            this.imgBtnReport.MouseUpImage = ((System.Drawing.Image)(resources.GetObject("imgBtnReport.MouseUpImage")));
            this.imgBtnReport.Name = "imgBtnReport";
            this.assayWindowHelpProvider.SetShowHelp(this.imgBtnReport, true);
            this.imgBtnReport.Size = new System.Drawing.Size(31, 30);
            this.imgBtnReport.TabIndex = 66;
            this.imgBtnReport.TabStop = false;
            this.ttButtons.SetToolTip(this.imgBtnReport, "View Assay Report (Ctrl+R)");
            // 
            // imgBtnStop
            // 
            this.imgBtnStop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.imgBtnStop.AnimatedImage = null;
            this.imgBtnStop.Cursor = System.Windows.Forms.Cursors.Hand;
            this.imgBtnStop.Image = ((System.Drawing.Image)(resources.GetObject("imgBtnStop.Image")));
            this.imgBtnStop.InactiveImage = ((System.Drawing.Image)(resources.GetObject("imgBtnStop.InactiveImage")));
            this.imgBtnStop.Location = new System.Drawing.Point(672, 7);
            this.imgBtnStop.MouseDownImage = ((System.Drawing.Image)(resources.GetObject("imgBtnStop.MouseDownImage")));
            this.imgBtnStop.MouseUpImage = ((System.Drawing.Image)(resources.GetObject("imgBtnStop.MouseUpImage")));
            this.imgBtnStop.Name = "imgBtnStop";
            this.assayWindowHelpProvider.SetShowHelp(this.imgBtnStop, true);
            this.imgBtnStop.Size = new System.Drawing.Size(31, 30);
            this.imgBtnStop.TabIndex = 64;
            this.imgBtnStop.TabStop = false;
            this.ttButtons.SetToolTip(this.imgBtnStop, "Stop Analysis (Ctrl+Q)");
            this.imgBtnStop.Click += new System.EventHandler(this.OnStopClick);
            // 
            // imgBtnAnalyse
            // 
            this.imgBtnAnalyse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.imgBtnAnalyse.AnimatedImage = ((System.Drawing.Image)(resources.GetObject("imgBtnAnalyse.AnimatedImage")));
            this.imgBtnAnalyse.Cursor = System.Windows.Forms.Cursors.Hand;
            this.imgBtnAnalyse.Image = ((System.Drawing.Image)(resources.GetObject("imgBtnAnalyse.Image")));
            this.imgBtnAnalyse.InactiveImage = ((System.Drawing.Image)(resources.GetObject("imgBtnAnalyse.InactiveImage")));
            this.imgBtnAnalyse.Location = new System.Drawing.Point(708, 6);
            this.imgBtnAnalyse.MouseDownImage = ((System.Drawing.Image)(resources.GetObject("imgBtnAnalyse.MouseDownImage")));
            this.imgBtnAnalyse.MouseUpImage = ((System.Drawing.Image)(resources.GetObject("imgBtnAnalyse.MouseUpImage")));
            this.imgBtnAnalyse.Name = "imgBtnAnalyse";
            this.assayWindowHelpProvider.SetShowHelp(this.imgBtnAnalyse, true);
            this.imgBtnAnalyse.Size = new System.Drawing.Size(64, 64);
            this.imgBtnAnalyse.TabIndex = 63;
            this.imgBtnAnalyse.TabStop = false;
            this.ttButtons.SetToolTip(this.imgBtnAnalyse, "Run Assay Design (F5)");
            this.imgBtnAnalyse.Click += new System.EventHandler(this.OnAnalyseClick);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::GUIAssayDesign.Properties.Resources.NewBouble_150_150;
            this.pictureBox1.Location = new System.Drawing.Point(6, 8);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(64, 63);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 61;
            this.pictureBox1.TabStop = false;
            // 
            // lbName
            // 
            this.lbName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbName.Location = new System.Drawing.Point(76, 46);
            this.lbName.Name = "lbName";
            this.lbName.Size = new System.Drawing.Size(72, 16);
            this.lbName.TabIndex = 59;
            this.lbName.Text = "Description:";
            // 
            // tbDescription
            // 
            this.assayWindowHelpProvider.SetHelpKeyword(this.tbDescription, "Allowed characters and rules");
            this.assayWindowHelpProvider.SetHelpNavigator(this.tbDescription, System.Windows.Forms.HelpNavigator.Topic);
            this.tbDescription.Location = new System.Drawing.Point(152, 42);
            this.tbDescription.Name = "tbDescription";
            this.assayWindowHelpProvider.SetShowHelp(this.tbDescription, true);
            this.tbDescription.Size = new System.Drawing.Size(252, 20);
            this.tbDescription.TabIndex = 58;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(76, 18);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(72, 16);
            this.label5.TabIndex = 57;
            this.label5.Text = "Assay Type:";
            // 
            // cbAssayType
            // 
            this.cbAssayType.BackColor = System.Drawing.SystemColors.Window;
            this.cbAssayType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbAssayType.Location = new System.Drawing.Point(152, 14);
            this.cbAssayType.Name = "cbAssayType";
            this.assayWindowHelpProvider.SetShowHelp(this.cbAssayType, true);
            this.cbAssayType.Size = new System.Drawing.Size(176, 21);
            this.cbAssayType.TabIndex = 56;
            this.ttButtons.SetToolTip(this.cbAssayType, "Select Assay Type");
            // 
            // tmp_version
            // 
            this.tmp_version.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tmp_version.Location = new System.Drawing.Point(336, 14);
            this.tmp_version.Name = "tmp_version";
            this.tmp_version.Size = new System.Drawing.Size(80, 23);
            this.tmp_version.TabIndex = 70;
            this.tmp_version.Text = "tmp_version";
            this.tmp_version.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pbAnalys
            // 
            this.pbAnalys.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pbAnalys.Location = new System.Drawing.Point(304, 16);
            this.pbAnalys.Name = "pbAnalys";
            this.pbAnalys.Size = new System.Drawing.Size(264, 20);
            this.pbAnalys.Step = 1;
            this.pbAnalys.TabIndex = 62;
            // 
            // imgListBig
            // 
            this.imgListBig.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imgListBig.ImageSize = new System.Drawing.Size(68, 67);
            this.imgListBig.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // imgListMedium
            // 
            this.imgListMedium.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imgListMedium.ImageSize = new System.Drawing.Size(49, 49);
            this.imgListMedium.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // imgListSmall
            // 
            this.imgListSmall.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imgListSmall.ImageSize = new System.Drawing.Size(35, 36);
            this.imgListSmall.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // ttButtons
            // 
            this.ttButtons.AutoPopDelay = 5000;
            this.ttButtons.InitialDelay = 100;
            this.ttButtons.ReshowDelay = 100;
            this.ttButtons.ShowAlways = true;
            // 
            // imgListPrimers
            // 
            this.imgListPrimers.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgListPrimers.ImageStream")));
            this.imgListPrimers.TransparentColor = System.Drawing.Color.Transparent;
            this.imgListPrimers.Images.SetKeyName(0, "");
            this.imgListPrimers.Images.SetKeyName(1, "");
            this.imgListPrimers.Images.SetKeyName(2, "");
            this.imgListPrimers.Images.SetKeyName(3, "");
            this.imgListPrimers.Images.SetKeyName(4, "");
            this.imgListPrimers.Images.SetKeyName(5, "");
            // 
            // menuItem15
            // 
            this.menuItem15.Index = -1;
            this.menuItem15.Text = "";
            // 
            // pnlFind
            // 
            this.pnlFind.BackColor = System.Drawing.SystemColors.Control;
            this.pnlFind.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pnlFind.Controls.Add(this.label6);
            this.pnlFind.Controls.Add(this.cbSearchDirection);
            this.pnlFind.Controls.Add(this.txtFind);
            this.pnlFind.Controls.Add(this.btnPrevious);
            this.pnlFind.Controls.Add(this.btnClose);
            this.pnlFind.Controls.Add(this.btnNext);
            this.pnlFind.Controls.Add(this.lblFindWhat);
            this.pnlFind.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlFind.Location = new System.Drawing.Point(3, 461);
            this.pnlFind.Name = "pnlFind";
            this.pnlFind.Size = new System.Drawing.Size(782, 97);
            this.pnlFind.TabIndex = 3;
            this.pnlFind.Visible = false;
            // 
            // label6
            // 
            this.label6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label6.Location = new System.Drawing.Point(339, 56);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(96, 16);
            this.label6.TabIndex = 85;
            this.label6.Text = "Search Direction:";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cbSearchDirection
            // 
            this.cbSearchDirection.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cbSearchDirection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSearchDirection.Items.AddRange(new object[] {
            "Forward Sequence",
            "Reverse Sequence",
            "Forward Complementary Sequence",
            "Reverse Complementary Sequence"});
            this.cbSearchDirection.Location = new System.Drawing.Point(443, 54);
            this.cbSearchDirection.Name = "cbSearchDirection";
            this.assayWindowHelpProvider.SetShowHelp(this.cbSearchDirection, true);
            this.cbSearchDirection.Size = new System.Drawing.Size(216, 21);
            this.cbSearchDirection.TabIndex = 84;
            // 
            // txtFind
            // 
            this.txtFind.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFind.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.txtFind.Location = new System.Drawing.Point(70, 3);
            this.txtFind.Multiline = true;
            this.txtFind.Name = "txtFind";
            this.assayWindowHelpProvider.SetShowHelp(this.txtFind, true);
            this.txtFind.Size = new System.Drawing.Size(589, 45);
            this.txtFind.TabIndex = 78;
            // 
            // btnPrevious
            // 
            this.btnPrevious.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPrevious.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnPrevious.Location = new System.Drawing.Point(665, 28);
            this.btnPrevious.Name = "btnPrevious";
            this.btnPrevious.Size = new System.Drawing.Size(57, 20);
            this.btnPrevious.TabIndex = 80;
            this.btnPrevious.Text = "Previous";
            this.btnPrevious.Click += new System.EventHandler(this.btnPrevious_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnClose.Image = ((System.Drawing.Image)(resources.GetObject("btnClose.Image")));
            this.btnClose.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.btnClose.Location = new System.Drawing.Point(757, 2);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(19, 19);
            this.btnClose.TabIndex = 81;
            this.btnClose.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btnClose.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnNext
            // 
            this.btnNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnNext.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnNext.Location = new System.Drawing.Point(665, 3);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(57, 20);
            this.btnNext.TabIndex = 79;
            this.btnNext.Text = "Next";
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // lblFindWhat
            // 
            this.lblFindWhat.Location = new System.Drawing.Point(8, 8);
            this.lblFindWhat.Name = "lblFindWhat";
            this.lblFindWhat.Size = new System.Drawing.Size(60, 23);
            this.lblFindWhat.TabIndex = 77;
            this.lblFindWhat.Text = "Find What:";
            // 
            // pnlAssayTableLayout
            // 
            this.pnlAssayTableLayout.ColumnCount = 1;
            this.pnlAssayTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlAssayTableLayout.Controls.Add(this.pnlWizard, 0, 0);
            this.pnlAssayTableLayout.Controls.Add(this.tcSequence, 0, 1);
            this.pnlAssayTableLayout.Controls.Add(this.pnlSelectSequence, 0, 2);
            this.pnlAssayTableLayout.Controls.Add(this.pnlFind, 0, 3);
            this.pnlAssayTableLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlAssayTableLayout.Location = new System.Drawing.Point(0, 0);
            this.pnlAssayTableLayout.Name = "pnlAssayTableLayout";
            this.pnlAssayTableLayout.RowCount = 4;
            this.pnlAssayTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlAssayTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlAssayTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlAssayTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlAssayTableLayout.Size = new System.Drawing.Size(788, 561);
            this.pnlAssayTableLayout.TabIndex = 30;
            // 
            // pnlSelectSequence
            // 
            this.pnlSelectSequence.BackColor = System.Drawing.Color.Transparent;
            this.pnlSelectSequence.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pnlSelectSequence.Controls.Add(this.label8);
            this.pnlSelectSequence.Controls.Add(this.labelUpperSelected);
            this.pnlSelectSequence.Controls.Add(this.labelLowerSelected);
            this.pnlSelectSequence.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlSelectSequence.Location = new System.Drawing.Point(3, 425);
            this.pnlSelectSequence.Margin = new System.Windows.Forms.Padding(3, 5, 3, 6);
            this.pnlSelectSequence.Name = "pnlSelectSequence";
            this.pnlSelectSequence.Size = new System.Drawing.Size(782, 27);
            this.pnlSelectSequence.TabIndex = 2;
            this.pnlSelectSequence.Visible = false;
            this.pnlSelectSequence.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlSelectSequence_Paint);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(9, 6);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(154, 13);
            this.label8.TabIndex = 3;
            this.label8.Text = "Bisulfite Conversion Sequence:";
            // 
            // labelUpperSelected
            // 
            this.labelUpperSelected.AutoSize = true;
            this.labelUpperSelected.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelUpperSelected.Location = new System.Drawing.Point(170, 6);
            this.labelUpperSelected.Name = "labelUpperSelected";
            this.labelUpperSelected.Size = new System.Drawing.Size(41, 13);
            this.labelUpperSelected.TabIndex = 4;
            this.labelUpperSelected.Text = "Upper";
            // 
            // labelLowerSelected
            // 
            this.labelLowerSelected.AutoSize = true;
            this.labelLowerSelected.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelLowerSelected.Location = new System.Drawing.Point(171, 6);
            this.labelLowerSelected.Name = "labelLowerSelected";
            this.labelLowerSelected.Size = new System.Drawing.Size(41, 13);
            this.labelLowerSelected.TabIndex = 5;
            this.labelLowerSelected.Text = "Lower";
            this.labelLowerSelected.Visible = false;
            // 
            // assayWindowHelpProvider
            // 
            this.assayWindowHelpProvider.HelpNamespace = "Assay_Design_SW_online_help.chm";
            // 
            // AssayWindow
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.AutoScroll = true;
            this.AutoScrollMinSize = new System.Drawing.Size(610, 340);
            this.BackColor = System.Drawing.SystemColors.ControlLight;
            this.ClientSize = new System.Drawing.Size(788, 582);
            this.Controls.Add(this.pnlAssayTableLayout);
            this.Controls.Add(this.sbPCRPrimers);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "AssayWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Assay window";
            ((System.ComponentModel.ISupportInitialize)(this.sbpProgress)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbpErrorText)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sbpBasePosition)).EndInit();
            this.tcSequence.ResumeLayout(false);
            this.tpOriginalTextEdit.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.selectUpperChkBox)).EndInit();
            this.originalEditorPanel.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.selectLowerChkBox)).EndInit();
            this.originalCompEditorPanel.ResumeLayout(false);
            this.tpTextEdit.ResumeLayout(false);
            this.tpSequence.ResumeLayout(false);
            this.tpNotes.ResumeLayout(false);
            this.tpNotes.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picSequencingPrimer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picReversePrimer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picForwardPrimer)).EndInit();
            this.pnlWizard.ResumeLayout(false);
            this.pnlWizard.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgBtnImport)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgBtnSettings)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgBtnSave)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgBtnReport)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgBtnStop)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgBtnAnalyse)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.pnlFind.ResumeLayout(false);
            this.pnlFind.PerformLayout();
            this.pnlAssayTableLayout.ResumeLayout(false);
            this.pnlSelectSequence.ResumeLayout(false);
            this.pnlSelectSequence.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
