using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace GUIAssayDesign
{
	public class PrimerTextBox : TextBox
	{
		#region Fields

        private ToolStripMenuItem _itemUndo;
        private ToolStripMenuItem _itemCut;
        private ToolStripMenuItem _itemCopy;
        private ToolStripMenuItem _itemPaste;
        private ToolStripMenuItem _itemDelete;
        private ToolStripMenuItem _itemSelectAll;
		#endregion

		#region Events

		public System.ComponentModel.CancelEventHandler Pasting;
		#endregion

		#region Methods

		#region Factory functions

        private static ToolStripMenuItem CreateMenuItem(string title, MethodInvoker click)
        {
            return CreateMenuItem(title, delegate(object sender, EventArgs ea) {
                click(); });
        }

        private static ToolStripMenuItem CreateMenuItem(string title, EventHandler eh)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(title);
            item.Click += eh;
            return item;
        }
		#endregion
		#endregion

		private ContextMenuStrip _menuStrip = new ContextMenuStrip();

		#region Construction/Destruction

		public PrimerTextBox()
		{
            _itemUndo = CreateMenuItem("&Undo", this.Undo);
            _itemCut = CreateMenuItem("Cu&t", this.Cut);
            _itemCopy = CreateMenuItem("&Copy", this.Copy);
            _itemPaste = CreateMenuItem("&Paste", FirePasteEvent);
            _itemSelectAll = CreateMenuItem("Select &All", this.SelectAll);
            _itemDelete = CreateMenuItem("Delete", DeleteSelectedText);

            _menuStrip.Items.AddRange(new ToolStripItem[] {
                _itemUndo,
                new ToolStripSeparator(),
                _itemCut,
                _itemCopy,
                _itemPaste,
                _itemDelete,
                new ToolStripSeparator(),
                _itemSelectAll,
            });
            _menuStrip.ShowCheckMargin = false;
            _menuStrip.ShowImageMargin = false;
            _menuStrip.Opening += menuStrip_Opening;
            ContextMenuStrip = _menuStrip;
		}


		#endregion

        void menuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _itemUndo.Enabled = CanUndo;
            _itemCut.Enabled = SelectionLength != 0 && !ReadOnly;    
            _itemCopy.Enabled = SelectionLength != 0;    
            _itemPaste.Enabled = !ReadOnly;    
            _itemDelete.Enabled = SelectionLength != 0 && !ReadOnly;    
            _itemSelectAll.Enabled = Text.Length > 0 && SelectionLength != Text.Length;    
        }

        private void DeleteSelectedText()
        {
            SelectedText = "";
        }

        private void FirePasteEvent(object sender, EventArgs ea)
        {
            if (Pasting != null)
            {
                CancelEventArgs ce = new CancelEventArgs(false);
                Pasting(sender, ce);
                if (ce.Cancel) return;
            }

            base.Paste();
        }
	}
}
