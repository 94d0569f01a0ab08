/*
 * Declares objects that take analysis step results and expose a score and combined result.
 */
using Telvonix.SequenceFramework.Sequence;

namespace Telvonix.SequenceFramework.Analysis
{
	public interface IAnalyzable
	{
		void AddAnalysisResult(AnalysisStepResult result);

		double Score
		{
			get;
		}

		AnalysisResult AnalysisResult
		{
			get;
		}
	}
}
