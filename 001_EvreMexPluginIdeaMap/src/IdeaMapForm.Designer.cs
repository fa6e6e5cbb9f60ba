using System;

namespace EvreMex.Plugin.IdeaMap
{
	partial class IdeaMapForm
	{
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
        public System.Windows.Forms.ToolStrip MainToolStrip { get { return this.tool; } }
        public System.Windows.Forms.ToolStrip SubToolStrip { get { return this.tool_top; } }
        public System.Windows.Forms.StatusStrip StatusStrip { get { return this.status; } }
        public System.Windows.Forms.TreeNode ProjectNode
        {
            get
            {
                return this.Tag as System.Windows.Forms.TreeNode;
            }
        }
        public EnableType EnableMenus
        {
            get
            {
                return EnableType.TransComp;
            }
        }

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IdeaMapForm));
			this.tool = new System.Windows.Forms.ToolStrip();
			this.tsCmbDataName = new System.Windows.Forms.ToolStripComboBox();
			this.tsLoad = new System.Windows.Forms.ToolStripButton();
			this.tsSave = new System.Windows.Forms.ToolStripButton();
			this.tsDelDB = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.tsUndo = new System.Windows.Forms.ToolStripButton();
			this.tsRedo = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
			this.tsZoomOut = new System.Windows.Forms.ToolStripButton();
			this.tsZoom = new System.Windows.Forms.ToolStripComboBox();
			this.tsZoomIn = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			this.tsTypeSolid = new System.Windows.Forms.ToolStripButton();
			this.tsTypeGrad = new System.Windows.Forms.ToolStripButton();
			this.tsTypeGlass = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.tsShowGrid = new System.Windows.Forms.ToolStripButton();
			this.tsAdjustGrid = new System.Windows.Forms.ToolStripButton();
			this.status = new System.Windows.Forms.StatusStrip();
			this.tsStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.tool_top = new System.Windows.Forms.ToolStrip();
			this.tsTxtIndex = new System.Windows.Forms.ToolStripTextBox();
			this.tsFontName = new System.Windows.Forms.ToolStripComboBox();
			this.tsLineColor = new System.Windows.Forms.ToolStripDropDownButton();
			this.tsFGColor = new System.Windows.Forms.ToolStripDropDownButton();
			this.tsBGColor = new System.Windows.Forms.ToolStripDropDownButton();
			this.tsUpColorSep = new System.Windows.Forms.ToolStripSeparator();
			this.tsStraight = new System.Windows.Forms.ToolStripButton();
			this.tsSnap = new System.Windows.Forms.ToolStripButton();
			this.tsStraightArrow = new System.Windows.Forms.ToolStripButton();
			this.tsSnapArrow = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.tsDelete = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
			this.tsAlignLeft = new System.Windows.Forms.ToolStripButton();
			this.tsAlignCenter = new System.Windows.Forms.ToolStripButton();
			this.tsAlignRight = new System.Windows.Forms.ToolStripButton();
			this.tsAlignTop = new System.Windows.Forms.ToolStripButton();
			this.tsAlignVCenter = new System.Windows.Forms.ToolStripButton();
			this.tsAlignBottom = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.tsSizeBoth = new System.Windows.Forms.ToolStripButton();
			this.tsSizeWidth = new System.Windows.Forms.ToolStripButton();
			this.tsSizeHeight = new System.Windows.Forms.ToolStripButton();
			this.vsb = new System.Windows.Forms.VScrollBar();
			this.hsb = new System.Windows.Forms.HScrollBar();
			this.cmenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.cmMoveForward = new System.Windows.Forms.ToolStripMenuItem();
			this.cmMoveToFront = new System.Windows.Forms.ToolStripMenuItem();
			this.cmMoveBackward = new System.Windows.Forms.ToolStripMenuItem();
			this.cmMoveToBack = new System.Windows.Forms.ToolStripMenuItem();
			this.cmSepTrans = new System.Windows.Forms.ToolStripSeparator();
			this.cmTransfer = new System.Windows.Forms.ToolStripMenuItem();
			this.cmSepModify = new System.Windows.Forms.ToolStripSeparator();
			this.cmModifyText = new System.Windows.Forms.ToolStripMenuItem();
			this.pctWait = new System.Windows.Forms.PictureBox();
			this.tool.SuspendLayout();
			this.status.SuspendLayout();
			this.tool_top.SuspendLayout();
			this.cmenu.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pctWait)).BeginInit();
			this.SuspendLayout();
			// 
			// tool
			// 
			this.tool.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsCmbDataName,
            this.tsLoad,
            this.tsSave,
            this.tsDelDB,
            this.toolStripSeparator3,
            this.tsUndo,
            this.tsRedo,
            this.toolStripSeparator8,
            this.tsZoomOut,
            this.tsZoom,
            this.tsZoomIn,
            this.toolStripSeparator6,
            this.tsTypeSolid,
            this.tsTypeGrad,
            this.tsTypeGlass,
            this.toolStripSeparator1,
            this.tsShowGrid,
            this.tsAdjustGrid});
			resources.ApplyResources(this.tool, "tool");
			this.tool.Name = "tool";
			// 
			// tsCmbDataName
			// 
			resources.ApplyResources(this.tsCmbDataName, "tsCmbDataName");
			this.tsCmbDataName.Name = "tsCmbDataName";
			// 
			// tsLoad
			// 
			this.tsLoad.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsLoad, "tsLoad");
			this.tsLoad.Name = "tsLoad";
			this.tsLoad.Click += new System.EventHandler(this.tsLoad_Click);
			// 
			// tsSave
			// 
			this.tsSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsSave, "tsSave");
			this.tsSave.Name = "tsSave";
			this.tsSave.Click += new System.EventHandler(this.tsSave_Click);
			// 
			// tsDelDB
			// 
			this.tsDelDB.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsDelDB.Image = global::EvreMex.Plugin.IdeaMap.Properties.Resources.delete;
			resources.ApplyResources(this.tsDelDB, "tsDelDB");
			this.tsDelDB.Name = "tsDelDB";
			this.tsDelDB.Click += new System.EventHandler(this.tsDelDB_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
			// 
			// tsUndo
			// 
			this.tsUndo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsUndo, "tsUndo");
			this.tsUndo.Name = "tsUndo";
			this.tsUndo.Click += new System.EventHandler(this.tsUndo_Click);
			// 
			// tsRedo
			// 
			this.tsRedo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsRedo, "tsRedo");
			this.tsRedo.Name = "tsRedo";
			this.tsRedo.Click += new System.EventHandler(this.tsRedo_Click);
			// 
			// toolStripSeparator8
			// 
			this.toolStripSeparator8.Name = "toolStripSeparator8";
			resources.ApplyResources(this.toolStripSeparator8, "toolStripSeparator8");
			// 
			// tsZoomOut
			// 
			this.tsZoomOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsZoomOut.Image = global::EvreMex.Plugin.IdeaMap.Properties.Resources.zoomout;
			resources.ApplyResources(this.tsZoomOut, "tsZoomOut");
			this.tsZoomOut.Name = "tsZoomOut";
			this.tsZoomOut.Click += new System.EventHandler(this.OnClickZoomOut);
			// 
			// tsZoom
			// 
			resources.ApplyResources(this.tsZoom, "tsZoom");
			this.tsZoom.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.tsZoom.Items.AddRange(new object[] {
            resources.GetString("tsZoom.Items"),
            resources.GetString("tsZoom.Items1"),
            resources.GetString("tsZoom.Items2"),
            resources.GetString("tsZoom.Items3"),
            resources.GetString("tsZoom.Items4")});
			this.tsZoom.Name = "tsZoom";
			this.tsZoom.SelectedIndexChanged += new System.EventHandler(this.OnZoomChanged);
			// 
			// tsZoomIn
			// 
			this.tsZoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsZoomIn.Image = global::EvreMex.Plugin.IdeaMap.Properties.Resources.zoomin;
			resources.ApplyResources(this.tsZoomIn, "tsZoomIn");
			this.tsZoomIn.Name = "tsZoomIn";
			this.tsZoomIn.Click += new System.EventHandler(this.OnClickZoomIn);
			// 
			// toolStripSeparator6
			// 
			this.toolStripSeparator6.Name = "toolStripSeparator6";
			resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
			// 
			// tsTypeSolid
			// 
			this.tsTypeSolid.Checked = true;
			this.tsTypeSolid.CheckOnClick = true;
			this.tsTypeSolid.CheckState = System.Windows.Forms.CheckState.Checked;
			this.tsTypeSolid.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsTypeSolid.Image = global::EvreMex.Plugin.IdeaMap.Properties.Resources.type_solid;
			resources.ApplyResources(this.tsTypeSolid, "tsTypeSolid");
			this.tsTypeSolid.Name = "tsTypeSolid";
			this.tsTypeSolid.CheckedChanged += new System.EventHandler(this.OnStyleCheckChanged);
			// 
			// tsTypeGrad
			// 
			this.tsTypeGrad.CheckOnClick = true;
			this.tsTypeGrad.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsTypeGrad.Image = global::EvreMex.Plugin.IdeaMap.Properties.Resources.type_grad;
			resources.ApplyResources(this.tsTypeGrad, "tsTypeGrad");
			this.tsTypeGrad.Name = "tsTypeGrad";
			this.tsTypeGrad.CheckedChanged += new System.EventHandler(this.OnStyleCheckChanged);
			// 
			// tsTypeGlass
			// 
			this.tsTypeGlass.CheckOnClick = true;
			this.tsTypeGlass.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsTypeGlass.Image = global::EvreMex.Plugin.IdeaMap.Properties.Resources.type_web20;
			resources.ApplyResources(this.tsTypeGlass, "tsTypeGlass");
			this.tsTypeGlass.Name = "tsTypeGlass";
			this.tsTypeGlass.CheckedChanged += new System.EventHandler(this.OnStyleCheckChanged);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// tsShowGrid
			// 
			this.tsShowGrid.CheckOnClick = true;
			this.tsShowGrid.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsShowGrid.Image = global::EvreMex.Plugin.IdeaMap.Properties.Resources.grid;
			resources.ApplyResources(this.tsShowGrid, "tsShowGrid");
			this.tsShowGrid.Name = "tsShowGrid";
			this.tsShowGrid.CheckedChanged += new System.EventHandler(this.OnShowGridCheckChanged);
			// 
			// tsAdjustGrid
			// 
			this.tsAdjustGrid.CheckOnClick = true;
			this.tsAdjustGrid.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsAdjustGrid.Image = global::EvreMex.Plugin.IdeaMap.Properties.Resources.adjust_grid;
			resources.ApplyResources(this.tsAdjustGrid, "tsAdjustGrid");
			this.tsAdjustGrid.Name = "tsAdjustGrid";
			// 
			// status
			// 
			this.status.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsStatusLabel});
			resources.ApplyResources(this.status, "status");
			this.status.Name = "status";
			// 
			// tsStatusLabel
			// 
			this.tsStatusLabel.Name = "tsStatusLabel";
			resources.ApplyResources(this.tsStatusLabel, "tsStatusLabel");
			// 
			// tool_top
			// 
			this.tool_top.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsTxtIndex,
            this.tsFontName,
            this.tsLineColor,
            this.tsFGColor,
            this.tsBGColor,
            this.tsUpColorSep,
            this.tsStraight,
            this.tsSnap,
            this.tsStraightArrow,
            this.tsSnapArrow,
            this.toolStripSeparator2,
            this.tsDelete,
            this.toolStripSeparator7,
            this.tsAlignLeft,
            this.tsAlignCenter,
            this.tsAlignRight,
            this.tsAlignTop,
            this.tsAlignVCenter,
            this.tsAlignBottom,
            this.toolStripSeparator4,
            this.tsSizeBoth,
            this.tsSizeWidth,
            this.tsSizeHeight});
			resources.ApplyResources(this.tool_top, "tool_top");
			this.tool_top.Name = "tool_top";
			// 
			// tsTxtIndex
			// 
			resources.ApplyResources(this.tsTxtIndex, "tsTxtIndex");
			this.tsTxtIndex.Name = "tsTxtIndex";
			// 
			// tsFontName
			// 
			resources.ApplyResources(this.tsFontName, "tsFontName");
			this.tsFontName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.tsFontName.Name = "tsFontName";
			this.tsFontName.SelectedIndexChanged += new System.EventHandler(this.tsFontName_SelectedIndexChanged);
			// 
			// tsLineColor
			// 
			this.tsLineColor.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsLineColor.Image = global::EvreMex.Plugin.IdeaMap.Properties.Resources.linepaint;
			resources.ApplyResources(this.tsLineColor, "tsLineColor");
			this.tsLineColor.Name = "tsLineColor";
			this.tsLineColor.DropDownClosed += new System.EventHandler(this.OnColorClosed);
			this.tsLineColor.DropDownOpening += new System.EventHandler(this.OnColorOpning);
			// 
			// tsFGColor
			// 
			this.tsFGColor.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsFGColor.Image = global::EvreMex.Plugin.IdeaMap.Properties.Resources.textpaint;
			resources.ApplyResources(this.tsFGColor, "tsFGColor");
			this.tsFGColor.Name = "tsFGColor";
			this.tsFGColor.DropDownClosed += new System.EventHandler(this.OnColorClosed);
			this.tsFGColor.DropDownOpening += new System.EventHandler(this.OnColorOpning);
			// 
			// tsBGColor
			// 
			this.tsBGColor.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsBGColor.Image = global::EvreMex.Plugin.IdeaMap.Properties.Resources.paint;
			resources.ApplyResources(this.tsBGColor, "tsBGColor");
			this.tsBGColor.Name = "tsBGColor";
			this.tsBGColor.DropDownClosed += new System.EventHandler(this.OnColorClosed);
			this.tsBGColor.DropDownOpening += new System.EventHandler(this.OnColorOpning);
			// 
			// tsUpColorSep
			// 
			this.tsUpColorSep.Name = "tsUpColorSep";
			resources.ApplyResources(this.tsUpColorSep, "tsUpColorSep");
			// 
			// tsStraight
			// 
			this.tsStraight.Checked = true;
			this.tsStraight.CheckOnClick = true;
			this.tsStraight.CheckState = System.Windows.Forms.CheckState.Checked;
			this.tsStraight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsStraight.Image = global::EvreMex.Plugin.IdeaMap.Properties.Resources.con_straight;
			resources.ApplyResources(this.tsStraight, "tsStraight");
			this.tsStraight.Name = "tsStraight";
			this.tsStraight.CheckedChanged += new System.EventHandler(this.OnConnectCheckChanged);
			// 
			// tsSnap
			// 
			this.tsSnap.CheckOnClick = true;
			this.tsSnap.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsSnap.Image = global::EvreMex.Plugin.IdeaMap.Properties.Resources.con_snap;
			resources.ApplyResources(this.tsSnap, "tsSnap");
			this.tsSnap.Name = "tsSnap";
			this.tsSnap.CheckedChanged += new System.EventHandler(this.OnConnectCheckChanged);
			// 
			// tsStraightArrow
			// 
			this.tsStraightArrow.CheckOnClick = true;
			this.tsStraightArrow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsStraightArrow.Image = global::EvreMex.Plugin.IdeaMap.Properties.Resources.con_straight_a;
			resources.ApplyResources(this.tsStraightArrow, "tsStraightArrow");
			this.tsStraightArrow.Name = "tsStraightArrow";
			this.tsStraightArrow.CheckedChanged += new System.EventHandler(this.OnConnectCheckChanged);
			// 
			// tsSnapArrow
			// 
			this.tsSnapArrow.CheckOnClick = true;
			this.tsSnapArrow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsSnapArrow.Image = global::EvreMex.Plugin.IdeaMap.Properties.Resources.con_snap_a;
			resources.ApplyResources(this.tsSnapArrow, "tsSnapArrow");
			this.tsSnapArrow.Name = "tsSnapArrow";
			this.tsSnapArrow.CheckedChanged += new System.EventHandler(this.OnConnectCheckChanged);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			// 
			// tsDelete
			// 
			this.tsDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.tsDelete, "tsDelete");
			this.tsDelete.Name = "tsDelete";
			this.tsDelete.Click += new System.EventHandler(this.tsDelete_Click);
			// 
			// toolStripSeparator7
			// 
			this.toolStripSeparator7.Name = "toolStripSeparator7";
			resources.ApplyResources(this.toolStripSeparator7, "toolStripSeparator7");
			// 
			// tsAlignLeft
			// 
			this.tsAlignLeft.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsAlignLeft.Image = global::EvreMex.Plugin.IdeaMap.Properties.Resources.AlignLeft;
			resources.ApplyResources(this.tsAlignLeft, "tsAlignLeft");
			this.tsAlignLeft.Name = "tsAlignLeft";
			this.tsAlignLeft.Click += new System.EventHandler(this.tsAlignLeft_Click);
			// 
			// tsAlignCenter
			// 
			this.tsAlignCenter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsAlignCenter.Image = global::EvreMex.Plugin.IdeaMap.Properties.Resources.AlignCenter;
			resources.ApplyResources(this.tsAlignCenter, "tsAlignCenter");
			this.tsAlignCenter.Name = "tsAlignCenter";
			this.tsAlignCenter.Click += new System.EventHandler(this.tsAlignCenter_Click);
			// 
			// tsAlignRight
			// 
			this.tsAlignRight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsAlignRight.Image = global::EvreMex.Plugin.IdeaMap.Properties.Resources.AlignRight;
			resources.ApplyResources(this.tsAlignRight, "tsAlignRight");
			this.tsAlignRight.Name = "tsAlignRight";
			this.tsAlignRight.Click += new System.EventHandler(this.tsAlignRight_Click);
			// 
			// tsAlignTop
			// 
			this.tsAlignTop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsAlignTop.Image = global::EvreMex.Plugin.IdeaMap.Properties.Resources.AlignTop;
			resources.ApplyResources(this.tsAlignTop, "tsAlignTop");
			this.tsAlignTop.Name = "tsAlignTop";
			this.tsAlignTop.Click += new System.EventHandler(this.tsAlignTop_Click);
			// 
			// tsAlignVCenter
			// 
			this.tsAlignVCenter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsAlignVCenter.Image = global::EvreMex.Plugin.IdeaMap.Properties.Resources.AlignVCenter;
			resources.ApplyResources(this.tsAlignVCenter, "tsAlignVCenter");
			this.tsAlignVCenter.Name = "tsAlignVCenter";
			this.tsAlignVCenter.Click += new System.EventHandler(this.tsAlignVCenter_Click);
			// 
			// tsAlignBottom
			// 
			this.tsAlignBottom.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsAlignBottom.Image = global::EvreMex.Plugin.IdeaMap.Properties.Resources.AlignBottom;
			resources.ApplyResources(this.tsAlignBottom, "tsAlignBottom");
			this.tsAlignBottom.Name = "tsAlignBottom";
			this.tsAlignBottom.Click += new System.EventHandler(this.tsAlignBottom_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
			// 
			// tsSizeBoth
			// 
			this.tsSizeBoth.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsSizeBoth.Image = global::EvreMex.Plugin.IdeaMap.Properties.Resources.SizeBoth;
			resources.ApplyResources(this.tsSizeBoth, "tsSizeBoth");
			this.tsSizeBoth.Name = "tsSizeBoth";
			this.tsSizeBoth.Click += new System.EventHandler(this.tsSizeBoth_Click);
			// 
			// tsSizeWidth
			// 
			this.tsSizeWidth.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsSizeWidth.Image = global::EvreMex.Plugin.IdeaMap.Properties.Resources.SizeWidth;
			resources.ApplyResources(this.tsSizeWidth, "tsSizeWidth");
			this.tsSizeWidth.Name = "tsSizeWidth";
			this.tsSizeWidth.Click += new System.EventHandler(this.tsSizeWidth_Click);
			// 
			// tsSizeHeight
			// 
			this.tsSizeHeight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsSizeHeight.Image = global::EvreMex.Plugin.IdeaMap.Properties.Resources.SizeHeight;
			resources.ApplyResources(this.tsSizeHeight, "tsSizeHeight");
			this.tsSizeHeight.Name = "tsSizeHeight";
			this.tsSizeHeight.Click += new System.EventHandler(this.tsSizeHeight_Click);
			// 
			// vsb
			// 
			resources.ApplyResources(this.vsb, "vsb");
			this.vsb.Name = "vsb";
			this.vsb.ValueChanged += new System.EventHandler(this.OnVSLValueChanged);
			this.vsb.MouseLeave += new System.EventHandler(this.OnVSLLeave);
			// 
			// hsb
			// 
			resources.ApplyResources(this.hsb, "hsb");
			this.hsb.Name = "hsb";
			this.hsb.ValueChanged += new System.EventHandler(this.OnHSLValueChanged);
			this.hsb.MouseLeave += new System.EventHandler(this.OnHSLLeave);
			// 
			// cmenu
			// 
			this.cmenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmMoveForward,
            this.cmMoveToFront,
            this.cmMoveBackward,
            this.cmMoveToBack,
            this.cmSepTrans,
            this.cmTransfer,
            this.cmSepModify,
            this.cmModifyText});
			this.cmenu.Name = "cmenu";
			resources.ApplyResources(this.cmenu, "cmenu");
			this.cmenu.Opening += new System.ComponentModel.CancelEventHandler(this.OnCMenuOpening);
			// 
			// cmMoveForward
			// 
			this.cmMoveForward.Name = "cmMoveForward";
			resources.ApplyResources(this.cmMoveForward, "cmMoveForward");
			this.cmMoveForward.Click += new System.EventHandler(this.cmMoveForward_Click);
			// 
			// cmMoveToFront
			// 
			this.cmMoveToFront.Name = "cmMoveToFront";
			resources.ApplyResources(this.cmMoveToFront, "cmMoveToFront");
			this.cmMoveToFront.Click += new System.EventHandler(this.cmMoveToFront_Click);
			// 
			// cmMoveBackward
			// 
			this.cmMoveBackward.Name = "cmMoveBackward";
			resources.ApplyResources(this.cmMoveBackward, "cmMoveBackward");
			this.cmMoveBackward.Click += new System.EventHandler(this.cmMoveBackward_Click);
			// 
			// cmMoveToBack
			// 
			this.cmMoveToBack.Name = "cmMoveToBack";
			resources.ApplyResources(this.cmMoveToBack, "cmMoveToBack");
			this.cmMoveToBack.Click += new System.EventHandler(this.cmMoveToBack_Click);
			// 
			// cmSepTrans
			// 
			this.cmSepTrans.Name = "cmSepTrans";
			resources.ApplyResources(this.cmSepTrans, "cmSepTrans");
			// 
			// cmTransfer
			// 
			this.cmTransfer.Name = "cmTransfer";
			resources.ApplyResources(this.cmTransfer, "cmTransfer");
			// 
			// cmSepModify
			// 
			this.cmSepModify.Name = "cmSepModify";
			resources.ApplyResources(this.cmSepModify, "cmSepModify");
			// 
			// cmModifyText
			// 
			this.cmModifyText.Name = "cmModifyText";
			resources.ApplyResources(this.cmModifyText, "cmModifyText");
			this.cmModifyText.Click += new System.EventHandler(this.cmModifyText_Click);
			// 
			// pctWait
			// 
			this.pctWait.BackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.pctWait, "pctWait");
			this.pctWait.Name = "pctWait";
			this.pctWait.TabStop = false;
			// 
			// IdeaMapForm
			// 
			this.AllowDrop = true;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ContextMenuStrip = this.cmenu;
			this.Controls.Add(this.pctWait);
			this.Controls.Add(this.hsb);
			this.Controls.Add(this.vsb);
			this.Controls.Add(this.status);
			this.Controls.Add(this.tool);
			this.Controls.Add(this.tool_top);
			this.DoubleBuffered = true;
			this.KeyPreview = true;
			this.Name = "IdeaMapForm";
			this.ShowInTaskbar = false;
			this.tool.ResumeLayout(false);
			this.tool.PerformLayout();
			this.status.ResumeLayout(false);
			this.status.PerformLayout();
			this.tool_top.ResumeLayout(false);
			this.tool_top.PerformLayout();
			this.cmenu.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pctWait)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.ToolStrip tool;
		private System.Windows.Forms.StatusStrip status;
		private System.Windows.Forms.ToolStripButton tsTypeSolid;
		private System.Windows.Forms.ToolStripButton tsTypeGrad;
		private System.Windows.Forms.ToolStripButton tsTypeGlass;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripComboBox tsCmbDataName;
		private System.Windows.Forms.ToolStripButton tsLoad;
		private System.Windows.Forms.ToolStripButton tsSave;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripButton tsStraight;
		private System.Windows.Forms.ToolStripButton tsSnap;
		private System.Windows.Forms.ToolStripButton tsStraightArrow;
		private System.Windows.Forms.ToolStripButton tsSnapArrow;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripButton tsAlignLeft;
		private System.Windows.Forms.ToolStripButton tsAlignCenter;
		private System.Windows.Forms.ToolStripButton tsAlignRight;
		private System.Windows.Forms.ToolStripButton tsAlignTop;
		private System.Windows.Forms.ToolStripButton tsAlignVCenter;
		private System.Windows.Forms.ToolStripButton tsAlignBottom;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripButton tsSizeBoth;
		private System.Windows.Forms.ToolStripButton tsSizeWidth;
		private System.Windows.Forms.ToolStripButton tsSizeHeight;
		private System.Windows.Forms.ToolStripSeparator tsUpColorSep;
		private System.Windows.Forms.ToolStripButton tsUndo;
		private System.Windows.Forms.ToolStripButton tsRedo;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
		private System.Windows.Forms.ToolStripButton tsShowGrid;
		private System.Windows.Forms.ToolStripButton tsAdjustGrid;
		private System.Windows.Forms.ToolStripDropDownButton tsFGColor;
		private System.Windows.Forms.ToolStripDropDownButton tsBGColor;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
		private System.Windows.Forms.VScrollBar vsb;
		private System.Windows.Forms.HScrollBar hsb;
		private System.Windows.Forms.ToolStripButton tsZoomOut;
		private System.Windows.Forms.ToolStripComboBox tsZoom;
		private System.Windows.Forms.ToolStripButton tsZoomIn;
		private System.Windows.Forms.ToolStripStatusLabel tsStatusLabel;
		private System.Windows.Forms.ToolStripTextBox tsTxtIndex;

		private System.Windows.Forms.ContextMenuStrip cmenu;
		private System.Windows.Forms.ToolStripMenuItem cmMoveForward;
		private System.Windows.Forms.ToolStripMenuItem cmMoveToFront;
		private System.Windows.Forms.ToolStripMenuItem cmMoveBackward;
		private System.Windows.Forms.ToolStripMenuItem cmMoveToBack;

		private System.Windows.Forms.ToolStripDropDownButton tsLineColor;
		private System.Windows.Forms.ToolStripSeparator cmSepModify;
		private System.Windows.Forms.ToolStripMenuItem cmModifyText;
		private System.Windows.Forms.PictureBox pctWait;
		private System.Windows.Forms.ToolStripButton tsDelDB;
		private System.Windows.Forms.ToolStripButton tsDelete;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
		private System.Windows.Forms.ToolStripComboBox tsFontName;
		private System.Windows.Forms.ToolStripMenuItem cmTransfer;
		private System.Windows.Forms.ToolStripSeparator cmSepTrans;
		private System.Windows.Forms.ToolStrip tool_top;

	}
}
