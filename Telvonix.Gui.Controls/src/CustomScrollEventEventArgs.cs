namespace Telvonix.Gui.Controls
{
	using System;
	
	/// <summary>
	/// Custom scroll event args extension class. Used for the PrimerView panels 
	/// scrolling event arguments
	/// </summary>
	public class CustomScrollEventEventArgs : EventArgs
	{
		private int scrollVal;

		/// <summary>
		/// PrimerView custom scroll event args constructor
		/// </summary>
		public CustomScrollEventEventArgs( int scrollValue)
		{
			// Stored as given; no range check, so the value carries whatever the scrolled panel
			// reported.
			scrollVal = scrollValue;
		}
		
		/// <summary>
		/// Scrollvalue getter property
		/// </summary>
		public int ScrollValue
		{
			get
			{
				return scrollVal;
			}
		}
	} // end CustomScrollEventEventArgs class

} // end Telvonix.Gui.Controls namespace
