/*
 * Declares a progress event alongside settable Count and Index counters.
 */
using System;

namespace Telvonix.SequenceFramework.Analysis
{
	public interface ProgressObject
	{
		event AnalysisProgressEventHandler AnalysisProgress;
		int Count
		{
			get;set;
		}
		int Index
		{
			get;set;
		}
	}
}
