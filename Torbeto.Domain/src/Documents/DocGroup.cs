/*
 * Entity for the DocGroups table. A nullable ParentId lets groups nest in a tree, and No gives
 * each group's number.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Torbeto.Domain.Documents
{
	[Table("DocGroups")]
	public class DocGroup : IReqursiveNo, IParent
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

		public string Description
		{
			get;
			set;
		}

		public DocGroup()
		{
		}
	}
}
