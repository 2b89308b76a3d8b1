/*
 * Flat projection of a document group that adds the string fields FlNo and Sort to DocGroup's id,
 * parent, number and description.
 */
namespace Torbeto.Domain.Documents
{
	public class DocGroupView
	{
		public int? Id
		{
			get;
			set;
		}

		public int? ParentId
		{
			get;
			set;
		}

		public int No
		{
			get;
			set;
		}

		public string FlNo
		{
			get;
			set;
		}

		public string Description
		{
			get;
			set;
		}

		public string Sort
		{
			get;
			set;
		}

		public DocGroupView()
		{
		}
	}
}
