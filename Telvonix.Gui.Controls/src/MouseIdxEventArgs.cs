namespace Telvonix.Gui.Controls
{
	using System;
	using System.Windows.Forms;
	
	/// <summary>
	/// Extension class for MouseEventArgs containing also an index value
	/// </summary>
	public class MouseIdxEventArgs : MouseEventArgs
	{
		private int index;

		/// <summary>
		/// Creates a new mouse event arg object with an index
		/// </summary>
		/// <param name="e">mouse event arg object</param>
		/// <param name="idx">mouse index</param>
		public MouseIdxEventArgs( MouseEventArgs e, int idx) : 
			base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
		{
			// Only the index is added; button, clicks, X, Y and delta are copied from the source
			// args at construction.
			index = idx;
		}
		
		/// <summary>
		/// Mouse index
		/// </summary>
		public int Index
		{
			get
			{
				return index;
			}
		}
	} // end MouseIdxEventArgs class

} // end Telvonix.Gui.Controls namespace
