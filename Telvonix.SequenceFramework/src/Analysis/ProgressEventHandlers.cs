/*
 * Declares three progress delegate types: a step with its source object and label, a whole
 * PrimerCollection, and a single PrimerSet.
 */
using System;
using Telvonix.SequenceFramework.Sequence;

namespace Telvonix.SequenceFramework.Analysis
{
	public delegate void AnalysisProgressEventHandler(ProgressObject ac,string analysis,EventArgs e);
	public delegate void AnalysisProgressResultsEventHandler(PrimerCollection p);
	public delegate void AnalysisProgressIncrementResultsEventHandler(PrimerSet p);
}
