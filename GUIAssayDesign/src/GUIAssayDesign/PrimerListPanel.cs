/*
 * Shows a scrollable list of primer sets, one fixed-height row each, and raises events so the host
 * can select, mark final, open or delete a set. The whole list is pre-rendered into an off-screen
 * bitmap, and painting only copies the visible slice, picked by the scroll bar value counted in
 * rows. Selection and final changes repaint just the affected rows in that bitmap and then
 * refresh. SetPrimerSet must be called first: until it supplies a non-empty collection, no bitmap
 * exists and the panel paints plain cornsilk. CheckScrollBars runs before RedrawList so the bitmap
 * width already allows for the scroll bar.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Telvonix.SequenceFramework.Sequence;

namespace GUIAssayDesign
{
	public class PrimerListPanel : System.Windows.Forms.UserControl
	{
		private PrimerCollection primerSets;

		/// <summary>
		/// Shared by every instance and never disposed here.
		/// </summary>
		private static readonly Pen finalBorderPen = new Pen(Color.Gray, 3.0f);
		private static readonly SolidBrush cornsilkBrush = new SolidBrush(Color.Cornsilk);

		private Image imgReversePCRPrimer;
		private Image imgReversePCRPrimerBiotin;
		private Image imgForwardPCRPrimer;
		private Image imgForwardPCRPrimerBiotin;
		private Image imgFwdSequencingPrimer;
		private Image imgRevSequencingPrimer;
		private Image imgFinal;

		/// <summary>
		/// Selected and final sets are reached through Target; both start empty and change only
		/// through RedrawSelection, RedrawFinal and SetPrimerSet.
		/// </summary>
		private TypedWeakReference<Telvonix.SequenceFramework.Sequence.PrimerSet> selectedPrimerSet = new TypedWeakReference<PrimerSet>(null);
		private TypedWeakReference<Telvonix.SequenceFramework.Sequence.PrimerSet> finalPrimerSet = new TypedWeakReference<PrimerSet>(null);

		private Brush SelectedItemBrush = Brushes.LightSteelBlue;

		private Font fntSequence = new Font(FontFamily.GenericMonospace, 8.0f);
		private Font fntConfidence = new Font(FontFamily.GenericSansSerif, 8.0f);
		private Font fntEdited = new Font(FontFamily.GenericSansSerif, 20.0f);

		/// <summary>
		/// Size of one "W" in the sequence font, measured in RedrawList; its height is the vertical
		/// step between the three primer lines of a row.
		/// </summary>
		private SizeF stringSize;

		/// <summary>
		/// When false, double-click, View Report and Delete are all blocked.
		/// </summary>
		private bool available = true;
		
		public PrimerListPanel()
		{
			// The cast binds to GetHeight alone, so a 12.3 px line gives 12*4 = 48 px per row; it
			// must be non-zero before CheckScrollBars or a mouse-down divide by it.
			PRIMER_SET_HEIGHT = (int)fntSequence.GetHeight()*4;

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Pins the scroll bar to the right edge at full height; the anchor keeps it there on
			// resize.
			vScroll.Left = Width - vScroll.Width;
			vScroll.Height = Height;
			vScroll.Top = 0;

			vScroll.Anchor = (System.Windows.Forms.AnchorStyles.Top | 
				System.Windows.Forms.AnchorStyles.Bottom | 
				System.Windows.Forms.AnchorStyles.Right);

			vScroll.ValueChanged += new EventHandler(vScroll_ValueChanged);
			// Arrow keys pressed while the scroll bar has focus go to the same handler as the
			// panel's own keys.
			vScroll.KeyDown += new KeyEventHandler(OnKeyDown);
		}

		#region Component Designer generated code
		private System.Windows.Forms.VScrollBar vScroll;
		/// <summary>
		/// The fully rendered list, Count * PRIMER_SET_HEIGHT + 1 pixels tall; null when there is
		/// nothing to draw.
		/// </summary>
		private Bitmap memoryImage;
		private int PRIMER_SET_HEIGHT;

		/// <summary> 
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			this.vScroll = new System.Windows.Forms.VScrollBar();
			this.SuspendLayout();
			// 
			// vScroll
			// 
			this.vScroll.Location = new System.Drawing.Point(17, 17);
			this.vScroll.Name = "vScroll";
			this.vScroll.TabIndex = 0;
			// 
			// PrimerListPanel
			// 
			this.Controls.Add(this.vScroll);
			this.ResumeLayout();

		}
		#endregion
		#region Events

		/// <summary>
		/// Raised when the selection changes and on every click.
		/// </summary>
		public event PrimerListHandler Selected;

		/// <summary>
		/// Only raised from the menu; the panel itself does not mark the set, so the host must set
		/// FinalPrimer.
		/// </summary>
		public event PrimerListHandler Final;

		public event PrimerListHandler DoubleClicked;

		/// <summary>
		/// Raised from the menu; the collection is expected to have lost the set by the time the
		/// handler returns.
		/// </summary>
		public event PrimerListHandler Delete;


		#region Context Menu Handlers
		private void OnMenuItemCopyClicked(object sender, System.EventArgs e)
		{
			try
			{
				PrimerSet currentSet = this.SelectedPrimer;
				// Copies only when a DoubleClicked handler is attached, a collection is set and a
				// row is selected.
				if (this.DoubleClicked != null && primerSets != null && currentSet != null)
				{
					Clipboard.SetDataObject(this.formatSetForCopy(currentSet));
				} 
			}catch{}
		}

		private void OnMenuItemCopyAllClicked(object sender, System.EventArgs e)
		{
			try
			{
				if ( this.DoubleClicked != null && primerSets != null)
				{
					string clipString = "";
					for(int i = 0; i < primerSets.Count; i++)
					{
						// Each set is followed by a blank line.
						clipString =  clipString + this.formatSetForCopy((PrimerSet)primerSets[i]) + "\r\n\r\n";
					}
					Clipboard.SetDataObject(clipString);
				} 
			}catch{}
		}

		private void OnMenuItemDeleteClicked(object sender, System.EventArgs e)
		{
			try
			{
				PrimerSet current = this.SelectedPrimer;
				if (this.Delete != null && primerSets != null && current != null)
				{
					// Computed before the Delete handler runs, while the set is still in the list.
					// With 5 sets, deleting index 4 gives min(3,4) = 3, the new last row; deleting
					// index 1 gives 1, the row that moved up. With one set it gives -1, which
					// clears the selection.
					int index = Math.Min( primerSets.Count-2, primerSets.FilteredIndexOf(current) );
					this.Delete(current, EventArgs.Empty );
					this.SelectedIndex = index;
				}
			}catch {}
		}

		private void OnMenuItemDetailsClicked(object sender, System.EventArgs e)
		{
			try
			{
				if ( this.DoubleClicked != null && primerSets != null && this.SelectedPrimer != null)
				{
					this.DoubleClicked( SelectedPrimer, EventArgs.Empty );
				} 
			}catch{}
		}

		private void OnMenuItemFinalClicked(object sender, System.EventArgs e)
		{
			try
			{
				if (primerSets != null && this.SelectedPrimer != null && this.Final != null)
				{
					this.Final( SelectedPrimer, EventArgs.Empty );
				} 
			}catch{}
		}
		#endregion //End Context Menu Handlers

		/// <summary>
		/// Up and Down count as handled even when the selection is already at an end, so they never
		/// move focus away.
		/// </summary>
		private bool HandleKeyDown(Keys keyData)
		{
			if (keyData == Keys.Down)
			{
				try
				{
					if (primerSets !=null && this.SelectedIndex < primerSets.Count - 1)
						this.SelectedIndex = this.SelectedIndex + 1;
				}catch{}	
				return true;
			}
			else if (keyData == Keys.Up)
			{
				try
				{
					if (primerSets != null && this.SelectedIndex > 0)
						this.SelectedIndex = this.SelectedIndex - 1;
				}catch{}
				return true;
			}

			return false;
		}

		/// <summary>
		/// Catches arrow keys before the form's dialog navigation does.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (HandleKeyDown(keyData))
			{
				return true;
			}			

			return base.ProcessDialogKey(keyData);
		}

		public void OnKeyDown(object o, System.Windows.Forms.KeyEventArgs e)
		{
			e.Handled = HandleKeyDown(e.KeyCode);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			OnKeyDown(this, e);
		}

		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{			
			try{

				base.OnMouseDown(e);

				if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right )
				{
					// Converts the click to a row index; with 48 px rows, scroll value 2 and Y =
					// 100, (96 + 100) / 48 = 4.
					int intSelection = (vScroll.Value * PRIMER_SET_HEIGHT + e.Y) / PRIMER_SET_HEIGHT;

					if (intSelection < primerSets.Count)
					{
						PrimerSet ps = (PrimerSet)primerSets[intSelection];
						//Changes the selected primer and redraws.
						this.SelectedPrimer = ps; 
					}
				}
				
				// The row under the cursor is selected first, so the menu acts on it.
				if (e.Button == MouseButtons.Right)
				{
					this.ShowPopupMenu(e.X, e.Y);
				}
				
				this.Focus();			
			}catch {}
		}

		protected override void OnClick(EventArgs e)
		{
			try{
				// Raises Selected on every click, in addition to the one the SelectedPrimer setter
				// raises when the mouse-down changed rows.
				if (this.Selected != null && primerSets != null && this.SelectedPrimer != null)
				{
					this.Selected( SelectedPrimer, EventArgs.Empty );
				} 
				
				base.OnClick (e);
			}catch{}
		}

		protected override void OnDoubleClick(System.EventArgs e)
		{
			try
			{
				if (this.DoubleClicked != null && primerSets != null && this.SelectedPrimer != null && Available)
				{
					this.DoubleClicked( SelectedPrimer, EventArgs.Empty );
				} 
			base.OnDoubleClick (e);
			}catch{}
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			try
			{
				if (vScroll.Visible)
				{
					// At the top, upward wheel motion is ignored; at Maximum, downward motion is
					// ignored. One 120-unit notch moves one row.
					if ((vScroll.Value != vScroll.Minimum) || (e.Delta <= 0))
					{
						if ((vScroll.Value != vScroll.Maximum) || (e.Delta >= 0))
						{
							vScroll.Value -= e.Delta/120;
						}
					}
				}
			}catch{}
		}

		private void vScroll_ValueChanged(object sender, System.EventArgs e)
		{
			this.Refresh();
		}	

		/// <summary>
		/// Left empty because OnPaint covers the whole client area, with either the bitmap or a
		/// cornsilk fill.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			//prevents flicker
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			//This paints a bitmap that's already been generated in memory
		
			try
			{				
				Rectangle clientRect = this.ClientRectangle;

				//The following should have happened by default with the OnPaintBackground change, but it never worked
				e.Graphics.Clip.Intersect(clientRect);
				e.Graphics.Clip.Intersect(e.ClipRectangle);

				if (primerSets == null || memoryImage == null)
				{
					e.Graphics.FillRectangle(cornsilkBrush, clientRect);
				}
				else
				{
					//start y offset from the top of the memory Image
					int startY = vScroll.Value * PRIMER_SET_HEIGHT + 1;

					//either the memory image is taller than the client reactangle, and is larger than the last line to paint so
					//paint to the edge of the client, otherwise the client rectange is larger and paint what's missing after the image
					int height = Math.Min(memoryImage.Height - startY, clientRect.Height);
				
					Rectangle srcRect = new Rectangle(0, startY, clientRect.Width,height);

					e.Graphics.DrawImage(memoryImage, clientRect.X, clientRect.Y, srcRect, GraphicsUnit.Pixel);

					//now paint what's hanging off the end of the memeory image
					if (height < clientRect.Height)
					{
						//in otherwords, the memory Image didn't finish the screen
						e.Graphics.FillRectangle(cornsilkBrush, clientRect.X, clientRect.Y + height, clientRect.Width, clientRect.Height - height);
					}
				}
			}
			catch
			{
				// Any failure while painting leaves a plain cornsilk surface.
				e.Graphics.Clear(Color.Cornsilk);
			}
		}//end Paint method

		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);

			// Scroll bars first, because VisibleWidth depends on whether the bar is shown and
			// RedrawList sizes the bitmap from it.
			CheckScrollBars();

			RedrawList();

			//If at the bottom of the scroll bar when resizing to smaller, then move forward to fill edge ith list
			if (vScroll.Value + vScroll.LargeChange > vScroll.Maximum)
				vScroll.Value = Math.Max(vScroll.Maximum - vScroll.LargeChange + 1, 0);

			this.Refresh();
			
		}//end Resize method
		
		#endregion //EventHandler and events
		#region Properties

		public bool Available
		{
			get
			{
				return available;
			}
			set
			{
				available = value;
			}
		}

		public PrimerSet FinalPrimer
		{
			get
			{
				return finalPrimerSet.Target;
			}
			set
			{
				// Goes straight to RedrawFinal, so setting this raises no event.
				RedrawFinal(value);
			}
		}

		/// <summary>
		/// Repaints and scrolls the new selection into view without raising Selected.
		/// </summary>
		public void SetSelectedPrimerNoEvent(PrimerSet ps)
		{
			this.RedrawSelection(ps);
		}


		public PrimerSet SelectedPrimer
		{
			get
			{
				return selectedPrimerSet.Target;
			}
			set
			{
				// Only a real change repaints and notifies.
				if( value != SelectedPrimer )
				{
					SetSelectedPrimerNoEvent(value);
					if (this.Selected != null && primerSets != null)
						this.Selected(value, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Both directions use positions in the filtered view: the getter through FilteredIndexOf,
		/// the setter through the collection indexer. -1 means no selection.
		/// </summary>
		public int SelectedIndex
		{
			get
			{
				if (primerSets == null)
					return -1;
				else
					return primerSets.FilteredIndexOf(this.SelectedPrimer);
			}
			set
			{
				if (value == -1)
					this.SelectedPrimer = null;
				else{
					this.SelectedPrimer = (PrimerSet)primerSets[value];
				}
			}
		}

		/// <summary>
		/// Row icons are write-only; DrawPrimerSet skips any icon left null.
		/// </summary>
		public Image ForwardSequencingPrimerImage
		{
			set { imgFwdSequencingPrimer = value; }
		}

		public Image ReverseSequencingPrimerImage
		{
			set { imgRevSequencingPrimer = value; }
		}

		public Image FinalImage
		{
			set	{ imgFinal = value;	}
		}

		public Image ForwardPCRPrimerImage
		{
			set { imgForwardPCRPrimer = value; }
		}

		public Image ForwardPCRPrimerBiotinImage
		{
			set { imgForwardPCRPrimerBiotin = value; }
		}

		public Image ReversePCRPrimerImage
		{
			set { imgReversePCRPrimer = value; }
		}

		public Image ReversePCRPrimerBiotinImage
		{
			set { imgReversePCRPrimerBiotin = value; }
		}
		#endregion //Properties

		public void SetPrimerSet(PrimerCollection primers, PrimerSet selected, PrimerSet final)
		{
			// Scroll position, selection and final are reset only for a different collection;
			// passing the same one keeps them and ignores the selected and final arguments, but
			// still re-lays out and redraws.
			if (primerSets != primers)
			{
				primerSets = primers;
				vScroll.Value = 0;
				selectedPrimerSet.Target = selected;
				finalPrimerSet.Target = final;
			}
			CheckScrollBars();
			RedrawList();
			this.Refresh();
			
		}

		private void CheckScrollBars()
		{
			if (primerSets == null || primerSets.Count == 0 )
			{
				vScroll.Minimum = 0;
				vScroll.Maximum = 0;
				vScroll.Value = 0;
				vScroll.Visible = false;
				return;
			}
			
			// Whole rows that fit: 200 px at 48 px per row gives 4.
			int itemsVisible = (this.Height)/PRIMER_SET_HEIGHT;
			vScroll.Minimum = 0;
			if (itemsVisible < primerSets.Count)
			{
				// Maximum Count-1 with LargeChange itemsVisible lets the thumb reach
				// Count-itemsVisible, so with 10 sets and 4 visible the top row can be at most 6
				// and the last page is exactly full.
				vScroll.Maximum = primerSets.Count - 1;
				vScroll.LargeChange = itemsVisible;
				if (!vScroll.Visible )
				{
					vScroll.Visible = true;
					// Repaints the final set's row into the current bitmap when the bar first
					// appears.
					this.RedrawFinal(this.FinalPrimer);
				}
			}
			else
			{
				vScroll.Maximum = 0;
				vScroll.Visible = false;
			}					
		}

		/// <summary>
		/// A row above the window becomes the top row; one at or past Value+LargeChange becomes the
		/// bottom row. With value 2, 4 visible and index 7, the value becomes 4 and rows 4 to 7
		/// show. A set missing from the filtered list gives -1, which the scroll bar rejects;
		/// RedrawSelection catches that.
		/// </summary>
		public void EnsureVisible(PrimerSet ps)
		{
			if ( ps != null)
			{
				int newIndex = primerSets.FilteredIndexOf(ps);
				if( newIndex < vScroll.Value )
				{
					vScroll.Value = newIndex;
				}
				else if( newIndex >= vScroll.Value + vScroll.LargeChange )
				{
					vScroll.Value = Math.Max( 0, newIndex - vScroll.LargeChange + 1 );
				}
			}
		}

		/// <summary>
		/// A new menu is built on each right-click so that each item's enabled state matches the
		/// current selection.
		/// </summary>
		private void ShowPopupMenu(int x, int y)
		{
			if (this.memoryImage == null || primerSets == null || primerSets.Count == 0)
				return;
			
			Point intPoint = new Point(x, y);
			ContextMenu cmDataPopup = new ContextMenu();

			MenuItem miSetFinal = new MenuItem();
			miSetFinal.Text = "Set As Final";
			miSetFinal.Index = 0;
			miSetFinal.Click += new EventHandler(OnMenuItemFinalClicked);
			// Reference comparison: disabled when the selected set is already the final one.
			miSetFinal.Enabled = (object)this.SelectedPrimer != (object)this.FinalPrimer;
			cmDataPopup.MenuItems.Add(miSetFinal);

			MenuItem miViewReport = new MenuItem();
			miViewReport.Text = "View Report";
			miViewReport.Index = 1;
			miViewReport.Enabled = Available;
			miViewReport.Click += new EventHandler(OnMenuItemDetailsClicked);
			cmDataPopup.MenuItems.Add(miViewReport);

			MenuItem miRemove = new MenuItem();
			miRemove.Text = "Delete Primer Set";
			miRemove.Index = 2;
			miRemove.Click += new EventHandler(OnMenuItemDeleteClicked);
			bool bolIsFinal = SelectedPrimer != null && (object)this.FinalPrimer == (object)SelectedPrimer;
			// The final set cannot be deleted, and nothing can be deleted while the panel is
			// unavailable.
			miRemove.Enabled = !(bolIsFinal) && Available;
			cmDataPopup.MenuItems.Add(miRemove);
			
			MenuItem miCopySet = new MenuItem();
			miCopySet.Text = "Copy Primer Set";
			miCopySet.Index = 3;
			miCopySet.Click += new EventHandler(OnMenuItemCopyClicked);
			cmDataPopup.MenuItems.Add(miCopySet);
			
			MenuItem miCopyAll = new MenuItem();
			miCopyAll.Text = "Copy All Primer Sets";
			miCopyAll.Index = 4;
			miCopyAll.Click += new EventHandler(OnMenuItemCopyAllClicked);
			cmDataPopup.MenuItems.Add(miCopyAll);

			cmDataPopup.Show(this, intPoint);
		}

		/// <summary>
		/// Tab-separated lines ending in CRLF: a header, then the forward PCR, reverse PCR and
		/// sequencing primer. Math.Round uses banker's rounding, so a score of 2.5 prints as 2.
		/// </summary>
		private string formatSetForCopy(Telvonix.SequenceFramework.Sequence.PrimerSet pset)
		{
			string s;
			s = "ID:\t" + pset.Id + "\t";
			s = s + "Score:\t" + Math.Round( pset.Score, 0).ToString() + "\r\n";
			s = s + "PCR Forward:\t" + pset.PCRPrimers.ForwardPrimer.Name + "\t";
			// "Biot" marks the PCR primer that is the very object held as the set's biotinylated
			// primer.
			s += ((object)pset.PCRPrimers.ForwardPrimer == (object)pset.BiotinylatedPrimer ? "Biot" : "");
			s = s + "\t" + pset.PCRPrimers.ForwardPrimer.ToString() + "\r\n";
			s = s + "PCR Reverse:\t" + pset.PCRPrimers.ReversePrimer.Name + "\t";
			s += ((object)pset.PCRPrimers.ReversePrimer == (object)pset.BiotinylatedPrimer ? "Biot" : "");
			s = s + "\t" + pset.PCRPrimers.ReversePrimer.ToString() + "\r\n";
			s = s + "Seq Primer:\t" + pset.SequencingPrimer.Name + "\t";
			s += (pset.SequencingPrimer.Reverse ? "Rev" : "Fwd");
			s = s + "\t" + pset.SequencingPrimer.ToString();
			return s;
		}

		/// <summary>
		/// Rows stop short of the scroll bar when it is shown.
		/// </summary>
		private int VisibleWidth
		{
			get
			{
				int w = this.ClientRectangle.Width;
				if( vScroll.Visible )
				{
					w -= vScroll.Width;
				}
				return w;
			}
		}

		/// <summary>
		/// Row i starts at i * PRIMER_SET_HEIGHT; its bottom border lies at (i+1) * height, which
		/// for the last row is the bitmap's extra pixel.
		/// </summary>
		private Rectangle GetItemRectangle( int w, int index )
		{
			return new Rectangle(0, index * PRIMER_SET_HEIGHT, w, PRIMER_SET_HEIGHT);
		}

		/// <summary>
		/// Throws away the old bitmap and renders every row anew; with no sets or no width the
		/// bitmap stays null, which OnPaint and ShowPopupMenu check.
		/// </summary>
		public void RedrawList()
		{
			int w = this.VisibleWidth;
	
			if (this.memoryImage != null)
			{
				this.memoryImage.Dispose();
				this.memoryImage = null;
			}

			if( primerSets == null || primerSets.Count == 0 || w <= 0 )
			{
				return;
			}

			int h = primerSets.Count * PRIMER_SET_HEIGHT + 1;
			this.memoryImage = new Bitmap(w, h);
			
			using( Graphics g = Graphics.FromImage(this.memoryImage) )
			{
				g.Clear(this.BackColor);
				// Measured here before any row is drawn; RedrawSelection and RedrawFinal draw only
				// when a bitmap exists, so stringSize is always set by then.
				this.stringSize = g.MeasureString("W", this.fntSequence);
				for (int index = 0; index < primerSets.Count; index++)
				{
					try
					{
						PrimerSet ps = (PrimerSet)primerSets[index];
						Rectangle rect = this.GetItemRectangle( w, index );
						this.DrawPrimerSet(g, rect, ps, (object)ps == (object)SelectedPrimer);
					}
					catch{
						// Rows after a failing one are left in the background colour.
						break;
					}
				}
			}
			return;
		}

		private void RedrawSelection(PrimerSet newSelection)
		{
			PrimerSet oldSelection = this.SelectedPrimer;
			// The reference is updated even without a bitmap, so SelectedPrimer stays correct
			// before the first render.
			selectedPrimerSet.Target = newSelection;

			//grab the previous
			if (memoryImage == null ||primerSets == null || primerSets.Count == 0)
				return;

			//repaint the previous
			using(Graphics g = Graphics.FromImage(this.memoryImage))
			{
				int w = VisibleWidth;
				// Old and new rows are repainted in separate try blocks, so a set no longer listed
				// does not stop the new highlight.
				try
				{
					int oldIndex = primerSets.FilteredIndexOf(oldSelection);
					if (oldIndex != -1)
					{
						Rectangle oldRect = this.GetItemRectangle( w, oldIndex );
						this.DrawPrimerSet (g, oldRect, oldSelection, false);
					}

				}
				catch{}

				//paint the newly selected one
				try
				{
					int newIndex = primerSets.FilteredIndexOf(newSelection);
					Rectangle newRect = this.GetItemRectangle( w, newIndex );
					this.DrawPrimerSet (g, newRect, (PrimerSet)primerSets[newIndex], true);
				}
				catch{}

			}
			try
			{
				this.EnsureVisible(newSelection);
			}
			catch{}

			this.Refresh();
		}

		public void RedrawFinal(PrimerSet newFinal)
		{		
			PrimerSet oldFinal = this.FinalPrimer;
			// As with selection, the reference changes before the bitmap check.
			finalPrimerSet.Target = newFinal;

			if (memoryImage == null || primerSets == null || primerSets.Count == 0)
				return;

			//prepare to paint the memory image
			using(Graphics g = Graphics.FromImage(this.memoryImage))
			{
				int w = VisibleWidth;
				if ((object)oldFinal != (object)newFinal)
				{
					try
					{	int oldIndex = primerSets.FilteredIndexOf(oldFinal);
						if (oldIndex != -1)
						{
							Rectangle oldRect = this.GetItemRectangle( w, oldIndex );
							// The old final row loses its border but keeps its highlight if it is
							// still selected.
							this.DrawPrimerSet(g, oldRect, oldFinal, false, oldFinal == SelectedPrimer);
						}
					}
					catch{}
				}
				if (newFinal != null)
				{
					try
					{
						int newIndex = primerSets.FilteredIndexOf(newFinal);
						if (newIndex!=-0.1)
						{
							Rectangle newRect = this.GetItemRectangle( w, newIndex );
							this.DrawPrimerSet(g, newRect, newFinal, true, newFinal == SelectedPrimer);
						}
					}
					catch{}
				}
			}
			this.Refresh();
		}

		/// <summary>
		/// Works out the final flag itself from FinalPrimer.
		/// </summary>
		private void DrawPrimerSet(System.Drawing.Graphics g, System.Drawing.Rectangle rect, PrimerSet ps, bool bolSelected)
		{
			try
			{
				bool bolIfFinalPrimer = (object)this.FinalPrimer == (object)ps;
				this.DrawPrimerSet(g, rect, ps, bolIfFinalPrimer, bolSelected);
			}
			catch{}
		}

		/// <summary>
		/// Cuts to at most maxLen characters: "Forward1" with 4 gives "Forw".
		/// </summary>
		private static string TrimAtLength( string s, int maxLen )
		{
			return s.Length <= maxLen ? s : s.Substring( 0, maxLen );
		}

		/// <summary>
		/// Left of intSeparator is a square strip with the score colour, ID, score, edited star and
		/// final icon; to the right, three lines show the forward PCR, reverse PCR and sequencing
		/// primer. Background goes first so that text and borders draw over it.
		/// </summary>
		private void DrawPrimerSet(System.Drawing.Graphics g, System.Drawing.Rectangle rect, PrimerSet ps, bool bolFinal, bool bolSelected)
		{
			int intSeparator = PRIMER_SET_HEIGHT;

			float textY = rect.Top + 3;

			if (ps != null)
			{
				this.DrawBackground(g, rect, bolSelected);
				this.DrawQualityColor(g, rect, ps, intSeparator);
				this.DrawBorders(g, rect, intSeparator);
				if (bolFinal)
					this.DrawFinal(g, rect, intSeparator);

				int intLineHeight = (int)this.fntSequence.GetHeight();
				// Icons sit half a line down from the row top plus 3 px, then one line lower each
				// time; a 12 px line gives 9, 21 and 33.
				int offset = intLineHeight/2 + 3;

				// The biotin icon goes on the PCR primer opposite the sequencing direction: the
				// forward line gets it when sequencing is reverse, and the reverse line when it is
				// forward.
				if ( !ps.SequencingPrimer.Reverse && imgForwardPCRPrimer != null )
					g.DrawImage(imgForwardPCRPrimer, intSeparator + 1, rect.Top + offset);
				else if( ps.SequencingPrimer.Reverse && imgForwardPCRPrimerBiotin != null )
					g.DrawImage(imgForwardPCRPrimerBiotin, intSeparator + 1, rect.Top + offset);
				this.DrawPrimer(g, rect, ps.PCRPrimers.ForwardPrimer, intSeparator, textY);
				textY += this.stringSize.Height;
				offset += intLineHeight;

				if (ps.SequencingPrimer.Reverse && imgReversePCRPrimer != null)
					g.DrawImage(imgReversePCRPrimer, intSeparator + 1, rect.Top + offset);
				else if( !ps.SequencingPrimer.Reverse && imgReversePCRPrimerBiotin != null )
					g.DrawImage(imgReversePCRPrimerBiotin, intSeparator + 1, rect.Top + offset);
				this.DrawPrimer(g, rect, ps.PCRPrimers.ReversePrimer, intSeparator, textY);
				textY += this.stringSize.Height;
				offset += intLineHeight;

				if (ps.SequencingPrimer.Reverse && imgRevSequencingPrimer != null)
					g.DrawImage(imgRevSequencingPrimer, intSeparator + 1, rect.Top + offset);
				else if (!ps.SequencingPrimer.Reverse && imgFwdSequencingPrimer != null)
					g.DrawImage(imgFwdSequencingPrimer, intSeparator + 1, rect.Top + offset);
				this.DrawPrimer(g, rect, ps.SequencingPrimer, intSeparator, textY);

				// Fixed pixel offsets in the left strip: the ID at 2 and the rounded score at 24.
				g.DrawString(Math.Round(ps.Score, 0).ToString(), this.fntConfidence, Brushes.Black, 1.0f, rect.Top + 24);
				g.DrawString("#" + ps.Id.ToString(), this.fntConfidence, Brushes.Black, 1.0f, rect.Top + 2);

				if( ps.ManualEdited)
				{
					g.DrawString("*", this.fntEdited, Brushes.Black, -1.0f, rect.Top + 8);
				}

				if (bolFinal && imgFinal != null)
					g.DrawImage(imgFinal, 14, rect.Top + 12);
			}
		}

		private void DrawPrimer(System.Drawing.Graphics g, System.Drawing.Rectangle fullPrimerRect, 
			Primer primer, int intSeparator, float yTop)
		{
			string shortName;

			//Draw the method
			if (primer.Name != null)
			{
				// Names are cut to 4 characters so they fit before the sequence column at
				// separator+45.
				shortName = TrimAtLength(primer.Name, 4);
				g.DrawString(shortName, this.fntSequence, Brushes.Black, intSeparator + 14, yTop);
			}

			//Draw the sequence
			SizeF stringSize = g.MeasureString("W", fntSequence);
			int xBeg = intSeparator + 45;

			StringFormat sf = new StringFormat();
			sf.Trimming = StringTrimming.EllipsisCharacter;
			// The box is one line tall and ends 3 px short of the row's right edge, so a long
			// sequence ends in an ellipsis and does not spill onto the next line.
			RectangleF rect = new RectangleF(xBeg, yTop, fullPrimerRect.Width - xBeg - 3, stringSize.Height);
			g.DrawString(primer.ToString(), this.fntSequence, Brushes.Black, rect, sf);
		}

		private void DrawBackground(System.Drawing.Graphics g, System.Drawing.Rectangle rect, bool selected)
		{
			if (selected == true)
			{
				g.FillRectangle(SelectedItemBrush, 0, rect.Top, rect.Width, rect.Height);
			}
			else
			{
				g.FillRectangle(Brushes.White, 0, rect.Top, rect.Width, rect.Height);
			}
		}

		private void DrawQualityColor(System.Drawing.Graphics g, System.Drawing.Rectangle rect, 
			Telvonix.SequenceFramework.Sequence.PrimerSet ps, int separator)
		{
			using(SolidBrush brush = new SolidBrush(ScoreColor.GetScoreColor(ps.Score)))
			{
				// Ends 2 px short of the separator, where DrawBorders draws the divider.
				g.FillRectangle(brush, 0, rect.Top, separator-2, rect.Height);
			}
		}

		private void DrawBorders(System.Drawing.Graphics g, System.Drawing.Rectangle rect, int separator)
		{
			g.DrawLine(Pens.Gray, rect.Left, rect.Bottom, rect.Right, rect.Bottom);
			// Right edge drawn at Right-1, because Right equals the bitmap width and lies one
			// pixel outside it.
			g.DrawLine(Pens.Gray, rect.Right - 1, rect.Bottom, rect.Right - 1, rect.Top);
			g.DrawLine(Pens.Gray, rect.Right, rect.Top, rect.Left, rect.Top);
			g.DrawLine(Pens.Gray, rect.Left + separator-2, rect.Top, rect.Left + separator-2, rect.Bottom);
		}

		private void DrawFinal(System.Drawing.Graphics g, System.Drawing.Rectangle rect, int separator)
		{			
			// Inset by one pixel so the 3 px pen stays inside the row.
			g.DrawRectangle(finalBorderPen, rect.Left, rect.Top + 1, rect.Width - 2, rect.Height - 2);
		}
	}
}
