/*
 * A List of CAssay whose three constructors pass a source sequence, capacity or nothing to List.
 */
using System.Collections.Generic;
using Telvonix.SequenceFramework.Exceptions;

namespace FrameworkAssayDesign {
	public class CAssayCollection : List<CAssay> {
		public CAssayCollection(IEnumerable<CAssay> c) : base(c) { }
        public CAssayCollection(int capacity) : base(capacity) { }
		public CAssayCollection() : base() { }


	}
}
