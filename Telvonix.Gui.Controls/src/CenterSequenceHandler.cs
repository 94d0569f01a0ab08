/*
 * Declares a callback signature that receives a single integer position.
 */
namespace Telvonix.Gui.Controls {

	public delegate void CenterSequenceHandler(int position);
}
