using System.Drawing;
using System.Windows.Forms;

namespace Telvonix.Gui.Controls
{
	/// <summary>
	/// PyroCheckbox is used to come up with a graphical checkbox control.
	/// </summary>
	public class PyroCheckbox : PictureBox
	{
		//depending on the check state this will represent the picture 
		//that needs to be set in the pictureBox.
		private Image checkedImage;
		/// <summary>
		/// Both images start as null; the control shows whichever one matches the current state,
		/// even when that one is null.
		/// </summary>
		private Image unCheckedImage;
		
		//needs to be private
		private bool bChecked; 

		/// <summary>
		/// Shows a hand cursor so that the picture reads as clickable.
		/// </summary>
		public PyroCheckbox()
		{
			this.Cursor = Cursors.Hand;
		}
		//Since we want to access the private member bChecked further 
		//we need to define the property Checked. 

		public bool Checked 
		{
			get{ return bChecked;}
			set
			{
				// Every assignment redraws the picture, including one that sets the same value
				// again.
				bChecked = value;
				setPicture();
			}
		}

		public Image CheckedImage 
		{
			get
			{
				return checkedImage;
			}
			// Does not refresh the picture, so a new checked image appears only on the next
			// Checked assignment.
			set
			{
				// Since we want an external class to have access 
				// to the Image to be shown on the Checked state.
				checkedImage = value;
			}
		}

		public Image UnCheckedImage 
		{
			get
			{
				return unCheckedImage;
			}
			// Always shows the new image, even while the box is checked, until Checked is next
			// set.
			set
			{
				// External class to have access to the Image to be 
				// shown on Unchecked State
				unCheckedImage = value;
				// Display the Unchecked Image.
				Image = value;
			}
		}

		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs args)
		{
			// IMPORTANT 
			// Since we should be able to receive focus.
			this.Focus();
			//Implementing default behavior.
			base.OnMouseDown(args);
		}

		// Internal method to set the Picture to checked or unchecked 
		// depending on the check flag (bChecked).

		private void setPicture()
		{
			if (bChecked )
			{
				Image = CheckedImage ;
			}
			else
			{
				Image = UnCheckedImage ;
			}
		}
	}
}
