namespace Telvonix.SequenceFramework.Sequence
{
	/// <summary>
	/// Describes which SNP cluster to find..
	/// </summary>
	public enum ClusterType
	{
		/// <summary>
		/// Finds the cluster closest to the 5' end of the sequence.
		/// </summary>
		LEFTMOST_CLUSTER=0,

		/// <summary>
		/// Finds the cluster closest to the 3' end of the sequence.
		/// </summary>
		RIGHTMOST_CLUSTER=1,

		/// <summary>
		/// Finds the cluster with the largest number of SNPs.
		/// </summary>
		NOT_IMPLEMENTED_LARGEST_CLUSTER=2,

		/// <summary>
		/// Finds the cluster with containing the last/most 3' end SNP. This cluster can not be the 
		/// cluster with the most SNPs for the sequence.
		/// </summary>
		THREE_PRIME_CLUSTER=3,

		/// <summary>
		/// Finds the cluster with containing the first/most 5' end SNP. This cluster can not be the 
		/// cluster with the most SNPs for the sequence.
		/// </summary>
		FIVE_PRIME_CLUSTER=4,
	}
}
