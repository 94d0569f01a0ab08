/*
 * Defines three states, Visible, Hidden and ForcedVisible, with explicit values 0 to 2.
 */
namespace Telvonix.Gui.Controls {

	public enum PrimerRegionState {
		Visible = 0,
		Hidden = 1,
		ForcedVisible = 2
	}
}
