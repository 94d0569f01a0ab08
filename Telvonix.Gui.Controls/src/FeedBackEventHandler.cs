/*
 * Declares a callback signature taking the originating control and feedback event arguments.
 */
using System.Windows.Forms;

namespace Telvonix.Gui.Controls {

	public delegate void FeedBackEventHandler(Control c, FeedBackEventArgs e);
}
