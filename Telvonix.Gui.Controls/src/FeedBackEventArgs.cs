namespace Telvonix.Gui.Controls
{
	using System;
	using System.Windows.Forms;
	
	/// <summary>
	/// Custom EventArgs extension class. Used for PrimerView feedback args and mouse over
	/// </summary>
	public class FeedBackEventArgs : EventArgs
	{
		/// <summary>
		/// Starts false, so a handler must set Handled for the raiser to see the event as taken
		/// care of.
		/// </summary>
		private bool handled;

		/// <summary>
		/// PrimerView feedback event arguments constructor
		/// </summary>
		public FeedBackEventArgs()
		{
			
		}
		
		/// <summary>
		/// Getter and setter for whether the event has been handled or not
		/// </summary>
		public bool Handled
		{
			get
			{
				return handled;
			}
			set
			{
				handled = value;
			}
		}
	} // end FeedBackEventArgs class

} // end Telvonix.Gui.Controls namespace
