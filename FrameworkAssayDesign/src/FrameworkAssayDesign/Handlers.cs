using System;
using Telvonix.SequenceFramework.Sequence;

namespace FrameworkAssayDesign
{
	/// <summary>
	/// Handles Sequence event
	/// </summary>
	public delegate void SequenceHandler(CSequence sequence, EventArgs e);
	/// <summary>
	/// handles Polymorphism events
	/// </summary>
	public delegate void PolymorphismHandler(CPolymorphism polymorphism, EventArgs e);
	/// <summary>
	/// Handles Assay events
	/// </summary>
	public delegate void AssayHandler(CAssay assay, EventArgs e);

	/// <summary>
	/// Handles project events
	/// </summary>
	public delegate void ProjectHandler(CProject project, EventArgs e);

	/// <summary>
	/// Handles result events
	/// </summary>
	public delegate void ResultHandler(CResults results, EventArgs e);

	/// <summary>
	/// Handles Temperature events
	/// </summary>
	public delegate void TmEventHandler(object o, MeltingTemperatureMethod method);

	/// <summary>
	/// Handles generate events
	/// </summary>
	public delegate void GenerateEventHandler(object o);
}
