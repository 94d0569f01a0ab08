namespace Telvonix.Gui.Controls
{
	using System.Collections;
	
	/// <summary>
	/// RTF tag class
	/// </summary>
	public class RTFTag
	{
		/// <summary>
		/// Tags type (start or end)
		/// </summary>
		public enum TagType
		{
			/// <summary>
			/// Start tag 
			/// </summary>
			Start, End
		};

		private TagType tagType;
		/// <summary>
		/// Position is the character offset in the text where the tag is inserted.
		/// </summary>
		private int position;
		private string tag;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="p">position of tag</param>
		/// <param name="t">tag as string</param>
		/// <param name="tt">type of tag</param>
		public RTFTag( int p, string t, RTFTag.TagType tt)
		{
			this.tagType = tt;
			this.position = p;
			this.tag = t;
		}
		
		/// <summary>
		/// Position getter property
		/// </summary>
		public int Position
		{
			get
			{
				return position;
			}
		}
		
		/// <summary>
		/// Tag string getter property
		/// </summary>
		public string Tag
		{
			get
			{
				return this.tag;
			}
		}
		
		/// <summary>
		/// A start tag type test method
		/// </summary>
		public bool IsStart
		{
			get
			{
				return this.tagType == TagType.Start;
			}
		}
		
		/// <summary>
		/// An end tag type test method
		/// </summary>
		public bool IsEnd
		{
			get
			{
				return this.tagType == TagType.End;
			}
		}
	} // end RTFTag class
	
	/// <summary>
	/// RTF comparer class
	/// </summary>
	public class RTFTagComparer : IComparer
	{
		public RTFTagComparer()
		{}

		/// <summary>
		/// Compare two RTF tags
		/// </summary>
		/// <param name="left">RTF tag object</param>
		/// <param name="right">RTF tag object</param>
		/// <returns>-1 if left smaller than right, 
		/// 1 if left greater than right, 0 if equal</returns>
		public int Compare(object left, object right)
		{
			// Anything that is not a pair of tags compares as equal, so mixed lists never throw
			// here.
			if(left is RTFTag && right is RTFTag)
				return Compare((RTFTag) left, (RTFTag) right);

			return 0;
		}

		/// <summary>
		/// Compares two RTF tags
		/// </summary>
		/// <param name="left">RTF tag</param>
		/// <param name="right">RTF tag</param>
		/// <returns>-1 if left smaller than right, 
		/// 1 if left greater than right, 0 if equal</returns>
		public int Compare(RTFTag left, RTFTag right)
		{
			// Differences are taken as int before widening, so extreme positions can overflow and
			// flip the sign.
			double c = left.Position - right.Position;

			if(c > 0)
				return 1;
			if(c < 0)
				return -1;

			// At the same position an end tag sorts before a start tag. For example, an end at 5
			// comes before a start at 5, so one span closes before the next opens.
			if(left.IsEnd && right.IsStart)
				return -1;
			
			if(left.IsStart && right.IsEnd)
				return 1;
			
			// Two tags of the same type at the same position compare equal, and their relative
			// order after sorting is not fixed.
			return 0;
		}

	} // end RTFTagComparer class

} // end Telvonix.Gui.Controls namespace
