/*
 * Builds an owner-drawn two-column grid from an XML node. ParseXml walks the tree and turns each
 * child element marked editable="true" with type list, bool, int, float or double into a ComboBox,
 * CheckBox or TextBox whose Tag is that node; it recurses into other elements that have element
 * children. The SettingsXml setter drives this: it replaces the old editors and sizes the scroll
 * area to one cellHeight row per editor plus a header row. Editor events write accepted values
 * back into the tagged nodes, so the supplied XML tree is changed in place. OnPaint draws names,
 * the selection highlight and grid lines, while mouse handlers select rows and drag the column
 * divider through ColumnWidth.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Globalization;

namespace Telvonix.Gui.Controls {
	/// <summary>
	/// Simple class representing a simple grid of editable XML fields.
	/// </summary>
	public class SettingsGrid : UserControl {

		/// <summary>
		/// Height in pixels of every row; editor i (0-based) sits at y = (i + 1) * cellHeight
		/// because row 0 is the header, e.g. the third editor starts at y = 54.
		/// </summary>
		private const int cellHeight = 18;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Contains our xml information
		/// </summary>
		private XmlNode xmlSettings = null;

		/// <summary>
		/// The title of the grid.
		/// </summary>
		private string caption = null;

		/// <summary>
		/// The currently selected node (0..N)
		/// </summary>
		private int selectedRowIndex = 0;

		/// <summary>
		/// With of the first column in our grid.
		/// </summary>
		private int nameColumnWidth = 120;
		/// <summary>
		/// True between a left-button press on the column divider and the next mouse-up; while set,
		/// mouse moves resize the name column and scrollbar adjustment is skipped.
		/// </summary>
		private bool resizingColumns = false;

		/// <summary>
		/// Editors in row order; a control's position in this list is its row index, which
		/// painting, selection and mouse hit-testing all rely on.
		/// </summary>
		ArrayList settingsComponents = new ArrayList();

		/// <summary>
		/// Last known state of the two primer toggles as strings, seeded from the node text in
		/// ParseXml and compared against "false" in OnBoolCheckedChanged to keep at least one
		/// toggle checked.
		/// </summary>
		private string generateForwardPrimers = "true";
		private string generateReversePrimers = "true";

		/// <summary>
		/// Default constructor.
		/// </summary>
		public SettingsGrid() {
			InitializeComponent();
		}

		/// <summary>
		/// Gets or sets the caption for this node set
		/// </summary>
		[Description("Gets or sets the caption for this node set")]
		public string Caption {
			get { return this.caption; }
			set {
				this.caption = value;
				this.Refresh();
			}
		}

		/// <summary>
		/// Gets or sets the column width
		/// </summary>
		[Description("Gets or sets the column width")]
		public int ColumnWidth {
			get {
				return this.nameColumnWidth;
			}
			set {
				// Clamped to at least 50 and at most Width - 50, e.g. with Width 312 a request of
				// 400 becomes 262; if Width is under 100 the Min result drops below 50 and the
				// outer Max makes 50 win.
				this.nameColumnWidth = Math.Max(50, Math.Min(Width - 50, value));

				// Editors stretch to the wider of the visible width and the scrollable content
				// width.
				int width = Math.Max(Width, this.AutoScrollMinSize.Width);

				this.SuspendLayout();
				// Offsets match those used in ParseXml: combo boxes start 1 pixel past the divider
				// and other editors 6 pixels past it. AutoScrollPosition.X, which is zero or
				// negative, shifts them along with the horizontal scroll.
				foreach ( Control c in this.settingsComponents ) {
					if ( c is ComboBox) {
						c.Left = (this.nameColumnWidth + 1) + this.AutoScrollPosition.X;
						c.Width = width - this.nameColumnWidth - 2;
					}
					else {
						c.Left = (this.nameColumnWidth + 6) + this.AutoScrollPosition.X;
						c.Width = width - this.nameColumnWidth - 8;
					}
				}
				this.ResumeLayout();

				this.Refresh();
			}
		}
		/// <summary>
		/// Gets or sets the settings xml document to be displayed
		/// </summary>
		[Description("Gets or sets the settings xml document to be displayed")]
		public XmlNode SettingsXml {
			get { return xmlSettings; }
			set {
				this.xmlSettings = value;

				this.SuspendLayout();

				try {
					// Old editors are removed from Controls before the list is replaced.
					if ( this.settingsComponents != null ) {
						foreach ( Control c in this.settingsComponents ) {
							this.Controls.Remove(c);
						}
					}

					//clear all elements and scroll position
					this.AutoScrollPosition = new Point(0, 0);
					this.AutoScrollMinSize = new Size(0, 0);

					this.settingsComponents = new ArrayList();
					// Rebuilds the editors from row 0; ParseXml returns at once for a null node,
					// leaving the grid empty.
					this.ParseXml(this.xmlSettings, 0);
					this.selectedRowIndex = 0;
					if ( this.settingsComponents.Count > 0 ) {
						// The scroll height reserves one row per editor plus the header, e.g. 5
						// editors give 18 * 6 = 108 pixels; the width adds the first editor's
						// width to the name column.
						this.AutoScrollMinSize = new Size(this.nameColumnWidth + ((Control)this.settingsComponents[0]).Width, cellHeight * (this.settingsComponents.Count + 1));
					}
					else {
						this.AutoScrollMinSize = new Size(0, 0);
					}

					// Editors are added to Controls only after sizing, each with a white
					// background to match the value column OnPaint clears to white.
					foreach ( Control c in this.settingsComponents ) {
						c.BackColor = Color.White;
						this.Controls.Add(c);
					}
				}
				catch { }

				// Any exception while rebuilding is swallowed by the empty catch, so layout is
				// still resumed and the grid repainted.
				this.ResumeLayout();

				this.Refresh();
			}
		}

		/// <summary>
		/// Accepts an optional minus sign, an integer part without leading zeros and an optional
		/// fraction with at least one digit, e.g. "-0.5" and "12" pass while "007", "1." and "1e3"
		/// fail.
		/// </summary>
		private static bool IsInvalidNumberFormat(string numberStr) {
			Match m = Regex.Match(numberStr, @"^-?(0|([1-9]\d*))(\.\d+)?$");
			return !m.Success;
		}

		/// <summary>
		/// Titles the message with the node's display name cut at any '[', e.g. "Size[bp]" gives
		/// "Size", then selects the text. It cancels the event so Validated, which writes to the
		/// XML, is not raised.
		/// </summary>
		public void ShowValidationErrorMessage(TextBox textBox, string message, CancelEventArgs ea) {
			XmlNode node = textBox.Tag as XmlNode;
			string caption = GetNodePrettyName(node);
			int index = caption.IndexOf('[');
			if ( index != -1 ) {
				caption = caption.Substring(0, index);
			}
			MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			textBox.SelectAll();
			ea.Cancel = true;
		}

		/// <summary>
		/// Text must pass both the pattern and int.TryParse, so digit strings outside the Int32
		/// range, which the pattern allows, are still rejected.
		/// </summary>
		private void OnIntegerValidating(object o, CancelEventArgs args) {
			int intResult;
			TextBox textBox = o as TextBox;
			string s = textBox.Text;
			if ( IsInvalidNumberFormat(s) || !int.TryParse(s, out intResult) ) {
				ShowValidationErrorMessage(textBox, "Entered value must be an integer.", args);
			}
		}

		/// <summary>
		/// Raised only when Validating was not cancelled; copies the accepted text into the tagged
		/// node.
		/// </summary>
		private void OnIntegerValidated(object sender, EventArgs e) {
			XmlNode node = ((TextBox)sender).Tag as XmlNode;
			node.InnerText = ((TextBox)sender).Text;
		}

		private void OnFloatValidating(object o, CancelEventArgs args) {
			TextBox textBox = o as TextBox;
			// Commas count as decimal points and parsing uses the en-US culture, so "1,5"
			// validates as 1.5 whatever the user's locale.
			string s = textBox.Text.Replace(",", ".");
			CultureInfo provider = new CultureInfo("en-US");
			float floatResult;
			if ( IsInvalidNumberFormat(s) || !float.TryParse(s, NumberStyles.Float, provider, out floatResult) ) {
				ShowValidationErrorMessage(textBox, "Entered value must be a decimal value.", args);
			}
		}

		/// <summary>
		/// Stores the dot-normalised text and writes it back into the box so the display matches
		/// the XML.
		/// </summary>
		private void OnFloatValidated(object sender, EventArgs e) {
			XmlNode node = ((TextBox)sender).Tag as XmlNode;
			node.InnerText = ((TextBox)sender).Text.Replace(",", ".");
			((TextBox)sender).Text = node.InnerText;
		}

		/// <summary>
		/// A typed comma is replaced by a dot at the caret or over the selection, and the key is
		/// marked handled so the comma itself is not inserted.
		/// </summary>
		private void OnFloatKeyPress(object sender, KeyPressEventArgs e) {
			if ( e.KeyChar == ',' ) {
				((TextBox)sender).SelectedText = ".";
				e.Handled = true;
			}
		}

		/// <summary>
		/// A component got focus.
		/// </summary>
		private void OnControlGotFocus(object o, EventArgs args) {
			// The row comes from the editor's top in content coordinates. For example, a text box
			// for row 2 sits at content y 57 (3 * 18 + 3); scrolled by 20, its Top is 37, and (37
			// + 20) / 18 - 1 = 2. Integer division absorbs the small per-type offsets.
			this.selectedRowIndex = (((Control)o).Top - this.AutoScrollPosition.Y) / cellHeight - 1;

			if ( o is TextBox ) {
				((TextBox)o).SelectAll();
			}
			this.Refresh();
		}

		/// <summary>
		/// Writes the chosen item's key, which is the option's inner text, into the node's Selected
		/// child; items are the KeyValuePairs built in ParseXml.
		/// </summary>
		private void HandleListSelection(Object sender, EventArgs args) {
			ComboBox combobox = (ComboBox)sender;
			XmlNode node = (XmlNode)combobox.Tag;
			node.SelectSingleNode("Selected").InnerText = ((KeyValuePair<string, string>)combobox.SelectedItem).Key;
		}


		/// <summary>
		/// Mirrors the box into the node as "true" or "false". For the primer toggles it records
		/// the new state first. If both would be false, the box is forced back to checked, which
		/// re-enters this handler and records "true", and "true" is written, so one toggle stays
		/// on.
		/// </summary>
		private void OnBoolCheckedChanged(object sender, EventArgs e) {
			XmlNode node = (XmlNode)((CheckBox)sender).Tag;
			string inputCheckState = ((CheckBox)sender).Checked.ToString().ToLower();
			if ( node.Name.Equals("GenerateForwardPrimers") ) {
				generateForwardPrimers = inputCheckState;
				if ( inputCheckState.Equals("false") && generateReversePrimers.Equals("false") ) {
					((CheckBox)sender).CheckState = CheckState.Checked;
					inputCheckState = "true";
				}
			}
			if ( node.Name.Equals("GenerateReversePrimers") ) {
				generateReversePrimers = inputCheckState;
				if ( inputCheckState.Equals("false") && generateForwardPrimers.Equals("false") ) {
					((CheckBox)sender).CheckState = CheckState.Checked;
					inputCheckState = "true";
				}
			}
			node.InnerText = inputCheckState;
		}

		/// <summary>
		/// Parse the xml settings
		/// </summary>
		int ParseXml(XmlNode inXmlSettings, int startIndex) {

			// A null node adds no rows, so the caller's row count is returned unchanged.
			if ( inXmlSettings == null ) return startIndex;

			// Editors are laid out against at least 150 pixels of width, even when the control is
			// narrower.
			int w = Math.Max(this.Width, 150);
			int h = Math.Max(this.Height, 100);
			// offset is the next free row; each editor created advances it, and the final value is
			// returned so recursive calls continue the numbering.
			int offset = startIndex;
			Rectangle r;

			foreach ( XmlNode node in inXmlSettings.ChildNodes ) {
				// Each child is handled independently: any error on one node is swallowed by the
				// outer catch and the loop moves on; text and comment nodes have null Attributes
				// and end here.
				try {
					XmlNode xn = node.Attributes.GetNamedItem("editable");
					if ( xn != null && xn.InnerText.ToLower().Equals("true") ) {
						try {
							// A missing type attribute throws here and lands in the inner catch,
							// which recurses into the node as a container; an unrecognised type
							// creates nothing.
							string attributeType = node.Attributes.GetNamedItem("type").InnerText.ToLower();
							if ( attributeType.Equals("list") ) {
								r = new Rectangle(nameColumnWidth + 1, (offset + 1) * cellHeight, w - nameColumnWidth - 2, cellHeight);

								ComboBox combobox = new ComboBox();

								XmlNodeList options = node.SelectNodes("Option");
								// A list node without a Selected child throws here and also falls
								// to the inner catch.
								string optSelected = node.SelectSingleNode("Selected").InnerText;

								foreach ( XmlNode option in options ) {
									XmlAttribute att = option.Attributes["name"];
									// Each item's key is the option text that is written back to
									// XML; its display value is the name attribute when present.
									string name = att != null? att.Value : option.InnerText;
									combobox.Items.Add(new KeyValuePair<string, string>(option.InnerText, name));
									if ( option.InnerText == optSelected ) {
										// If several options match, the last match stays selected.
										combobox.SelectedIndex = combobox.Items.Count - 1;
									}
								}

								combobox.ValueMember = "Key";
								combobox.DisplayMember = "Value";
								combobox.DropDownStyle = ComboBoxStyle.DropDownList;
								// The handler is attached after the initial selection, so building
								// the grid does not rewrite the Selected node.
								combobox.SelectedIndexChanged += new EventHandler(this.HandleListSelection);
								combobox.Tag = node;
								combobox.Bounds = r;
								combobox.GotFocus += new EventHandler(this.OnControlGotFocus);

								this.settingsComponents.Add(combobox);

								offset++;
							}
							else if ( attributeType.Equals("bool") ) {
								// Check boxes sit 1 pixel below the row top with height 17, inside
								// the 18-pixel row.
								Rectangle r2 = new Rectangle(nameColumnWidth + 6, ((offset + 1) * cellHeight) + 1, w - nameColumnWidth - 8, 17);

								CheckBox cb = new CheckBox();
								cb.Bounds = r2;
								cb.Text = "";
								// Text that Boolean.Parse rejects throws, so the node is recursed
								// into instead of getting a check box.
								cb.Checked = Boolean.Parse(node.InnerText);
								cb.Tag = node;
								cb.GotFocus += new EventHandler(this.OnControlGotFocus);
								// Attached after Checked is set, so the initial value does not
								// trigger a write-back.
								cb.CheckedChanged += new EventHandler(this.OnBoolCheckedChanged);

								if ( node.Name.Equals("GenerateForwardPrimers") ) {
									// Seeds the toggle state so the first user change can compare
									// against the other toggle's current value.
									generateForwardPrimers = node.InnerXml;
								}
								if ( node.Name.Equals("GenerateReversePrimers") ) {
									generateReversePrimers = node.InnerXml;
								}

								this.settingsComponents.Add(cb);

								offset++;
							}
							else if ( attributeType.Equals("int") || attributeType.Equals("float") || attributeType.Equals("double") ) {
								Rectangle r2 = new Rectangle(nameColumnWidth + 6, ((offset + 1) * cellHeight) + 3, w - nameColumnWidth - 8, cellHeight);

								TextBox textBox = new TextBox();
								textBox.BorderStyle = BorderStyle.None;
								textBox.Bounds = r2;
								textBox.Text = node.InnerText;
								textBox.Tag = node;
								textBox.GotFocus += new EventHandler(this.OnControlGotFocus);
								// float and double share the float handlers, so both are validated
								// with float.TryParse.
								if ( attributeType.Equals("int") ) {
									textBox.Validating += new CancelEventHandler(this.OnIntegerValidating);
									textBox.Validated += new EventHandler(this.OnIntegerValidated);
								} else {
									textBox.Validating += new CancelEventHandler(this.OnFloatValidating);
									textBox.Validated += new EventHandler(this.OnFloatValidated);
									textBox.KeyPress += new KeyPressEventHandler(this.OnFloatKeyPress);
								}
								this.settingsComponents.Add(textBox);

								offset++;
							}
						}
						catch (Exception) {
							// Any failure while building an editor for an editable node makes it a
							// container, and its children fill the following rows.
							offset = this.ParseXml(node, offset);
						}
					}
					else if ( node.ChildNodes.Count > 1 || (node.ChildNodes.Count > 0 && !(node.ChildNodes[0] is XmlText)) ) {
						offset = this.ParseXml(node, offset);
					}
				}
				catch { }
			}
			return offset;
		}

		protected override void OnMouseMove(MouseEventArgs e) {
			// A band around the divider in content coordinates shows the split cursor, e.g. with
			// ColumnWidth 120 and no scroll, x from 119 to 121.
			if ( e.X - this.AutoScrollPosition.X > nameColumnWidth - 2 && e.X - this.AutoScrollPosition.X < nameColumnWidth + 2 ) {
				this.Cursor = Cursors.VSplit;
			} else {
				this.Cursor = Cursors.Default;
			}
			if ( this.resizingColumns ) {
				// While dragging, the mouse x in content coordinates becomes the new width, which
				// ColumnWidth clamps before moving the editors.
				this.ColumnWidth = e.X - this.AutoScrollPosition.X;
				this.Refresh();
			}
			base.OnMouseMove(e);
		}

		/// <summary>
		/// Scrollbar recalculation is suppressed while the divider is being dragged.
		/// </summary>
		protected override void AdjustFormScrollbars(bool displayScrollbars) {
			if ( this.resizingColumns ) {
				return;
			} else {
				base.AdjustFormScrollbars(displayScrollbars);
			}
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			if ( e.Button == MouseButtons.Left ) {
				// A press in the same band as OnMouseMove starts a drag; a press left of it in the
				// name column focuses that row's editor.
				if ( e.X - this.AutoScrollPosition.X > nameColumnWidth - 2 && e.X - this.AutoScrollPosition.X < nameColumnWidth + 2 ) {
					this.resizingColumns = true;
				} else if ( e.X - this.AutoScrollPosition.X < nameColumnWidth ) {
					// The row comes from the click's y, e.g. y 40 unscrolled gives 40 / 18 - 1 =
					// 1; the header row gives -1 and is rejected below.
					int index = (e.Y - this.AutoScrollPosition.Y) / cellHeight - 1;
					if ( this.settingsComponents != null && index > -1 && index < this.settingsComponents.Count ) {
						selectedRowIndex = index;
						((Control)this.settingsComponents[index]).Focus();
					}
				}
			}
			base.OnMouseDown(e);
		}
		protected override void OnMouseUp(MouseEventArgs e) {
			// Releasing any mouse button ends a divider drag.
			this.resizingColumns = false;
			base.OnMouseUp(e);
		}
		protected override void OnResize(EventArgs e) {
			base.OnResize(e);
			// Editors extend to the right edge, leaving 16 pixels when a vertical scrollbar shows,
			// and never shrink below 25 pixels.
			if ( this.settingsComponents != null && this.settingsComponents.Count > 0 ) {
				foreach ( Control c in this.settingsComponents ) {
					if ( this.VScroll ) {
						c.Width = Math.Max(25, this.Width - c.Left - 16);
					} else {
						c.Width = Math.Max(25, this.Width - c.Left);
					}
				}
				// The scroll area is recomputed because the first editor's width may have changed.
				this.AutoScrollMinSize = new Size(this.nameColumnWidth + ((Control)this.settingsComponents[0]).Width, cellHeight * (this.settingsComponents.Count + 1));
			}
			this.Refresh();
		}

		protected override void OnLostFocus(EventArgs e) {
			base.OnLostFocus(e);
			this.Refresh();
		}
		protected override void OnGotFocus(EventArgs e) {
			base.OnGotFocus(e);
			this.Refresh();
		}

		protected override void OnPaintBackground(PaintEventArgs pevent) {
			//prevent our control from being repainted unnecessarily
		}

		/// <summary>
		/// The display label is the name attribute when present, otherwise the element name.
		/// </summary>
		private static string GetNodePrettyName(XmlNode node) {
			XmlAttribute att = node.Attributes["name"];
			return att != null ? att.InnerText : node.Name;
		}

		/// <summary>
		/// Draws in content coordinates into a bitmap at least as large as the scroll area, then
		/// copies it offset by AutoScrollPosition so the picture scrolls with the editors.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e) {
			SolidBrush selBrush = new SolidBrush(Color.FromArgb(49, 106, 197));
			SolidBrush nameBrush = new SolidBrush(Color.FromArgb(212, 208, 200));
			SolidBrush captionBrush = new SolidBrush(Color.FromArgb(172, 168, 153));

			Pen p = new Pen(nameBrush);
			int w = Math.Max(this.Width, this.AutoScrollMinSize.Width);
			int h = Math.Max(this.Height, this.AutoScrollMinSize.Height);

			//create our offscreen doublebuffer control
			Bitmap offscreenBitmap = new Bitmap(w, h);
			Graphics offscreenGraphics = Graphics.FromImage(offscreenBitmap);
			offscreenGraphics.Clear(Color.White);

			//draw header box
			offscreenGraphics.FillRectangle(nameBrush, 0, 0, w, cellHeight);
			// With a caption set, the header shows it, and a grey strip one cellHeight wide runs
			// down the left edge past the last row.
			if ( this.caption != null ) {
				offscreenGraphics.DrawString(this.caption, this.Font, captionBrush, 20, 2);
				if ( this.settingsComponents != null ) {
					offscreenGraphics.FillRectangle(nameBrush, 0, 0, cellHeight, cellHeight * (this.settingsComponents.Count + 1) + 1);
				}
			}

			try {
				int index = 0;
				foreach ( Control c in settingsComponents ) {

					XmlNode node = (XmlNode)c.Tag;
					try {
						string name = GetNodePrettyName(node);

						// The selected row is drawn blue with white text while focus is inside the
						// control, and grey with black text otherwise.
						if ( index == selectedRowIndex ) {
							if ( this.ContainsFocus ) {
								offscreenGraphics.FillRectangle(selBrush, cellHeight, (index + 1) * cellHeight, w, cellHeight);
								offscreenGraphics.DrawString(name, this.Font, Brushes.White, 20, ((index + 1) * cellHeight) + 2);
							} else {

								offscreenGraphics.FillRectangle(nameBrush, cellHeight, (index + 1) * cellHeight, w, cellHeight);
								offscreenGraphics.DrawString(name, this.Font, Brushes.Black, 20, ((index + 1) * cellHeight) + 2);
							}
						} else {
							offscreenGraphics.DrawString(name, this.Font, Brushes.Black, 20, ((index + 1) * cellHeight) + 2);
						}

						//clear cell
						offscreenGraphics.FillRectangle(Brushes.White, this.nameColumnWidth + 1, (index + 1) * cellHeight, w, cellHeight);
						
						//draw horizontal lines
						offscreenGraphics.DrawLine(p, cellHeight, (index + 1) * cellHeight, w, (index + 1) * cellHeight);
						// Each row draws both its top and bottom borders, so lines between rows
						// are drawn twice.
						offscreenGraphics.DrawLine(p, cellHeight, (index + 2) * cellHeight, w, (index + 2) * cellHeight);

					}
					catch (Exception) { }

					// Incremented even when drawing a row failed, so painted rows stay aligned
					// with settingsComponents.
					index++;
				}

				//add vertical lines
				offscreenGraphics.DrawLine(p, nameColumnWidth, cellHeight, nameColumnWidth, (index + 1) * cellHeight);

			} catch (Exception ex) {
				// Errors outside the per-row try are written to the console, and the border and
				// copy to screen still happen.
				System.Console.WriteLine(ex.ToString());
			}

			offscreenGraphics.DrawRectangle(Pens.DarkGray, 0, 0, w - 1, h - 1);

			//flush doublebuffer to the screen
			e.Graphics.DrawImage(offscreenBitmap, this.AutoScrollPosition.X, this.AutoScrollPosition.Y);

			// The bitmap, graphics, pen and brushes are created on every paint and disposed here.
			offscreenGraphics.Dispose();
			offscreenBitmap.Dispose();
			p.Dispose();
			selBrush.Dispose();
			nameBrush.Dispose();
			captionBrush.Dispose();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.SuspendLayout();
			// 
			// SettingsGrid
			// 
			this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
			this.Name = "SettingsGrid";
			this.Size = new System.Drawing.Size(312, 116);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
