using System.Drawing;

namespace Telvonix.Utilities
{
	/// <summary>
	/// The colours the primer view draws with. The defaults are the colours PrimerViewControl's
	/// constructor uses.
	/// </summary>
	public class UserPreferences
	{
		public static UserPreferences Instance { get; } = new UserPreferences();

		public Color HighlightedBackgroundColor { get; set; } = Color.LightSkyBlue;
		public Color FreeEnergyGraphColor { get; set; } = Color.Red;
		public Color RulerColor { get; set; } = Color.Cornsilk;
		public Color DNASequenceColor { get; set; } = Color.Gray;
		public Color AmpliconColor { get; set; } = Color.SteelBlue;
		public Color PolymorphismColor { get; set; } = Color.BlanchedAlmond;
	}
}
