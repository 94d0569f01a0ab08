namespace Telvonix.Gui.Controls
{
	using System;
	
	/// <summary>
	/// Custom EventArgs extension class for control height
	/// </summary>
	public class ControlHeightEventArgs : EventArgs
	{
		private int height;

		/// <summary>
		/// Constructs a new control height event arguments object using
		/// an integer value
		/// </summary>
		/// <param name="h">height value</param>
		public ControlHeightEventArgs(int h)
		{
			// Taken as given with no check, so zero or negative heights pass through to handlers
			// unchanged.
			height = h;
		}
		
		/// <summary>
		/// Height value
		/// </summary>
		public int Height
		{
			get
			{
				return height;
			}
		}
	} // end ControlHeightEventArgs class

} // end Telvonix.Gui.Controls namespace
