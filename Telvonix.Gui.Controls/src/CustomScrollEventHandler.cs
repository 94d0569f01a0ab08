/*
 * Declares a callback signature taking a RichTextBox and custom scroll event arguments.
 */
using System.Windows.Forms;

namespace Telvonix.Gui.Controls {

	public delegate void CustomScrollEventHandler(RichTextBox r, CustomScrollEventEventArgs args);
}
