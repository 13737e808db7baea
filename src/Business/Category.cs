using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CRM
{
	/// <summary>A folder of a tree of categories (the request types', the knowledge base's): its key,
	/// its name and the category it is under. The root category has the key 1.</summary>
	public abstract class Category<TCategory, ICategory> : Component
		where TCategory : Category<TCategory, ICategory>, ICategory, new()
		where ICategory : class
	{
		TCategory m_Parent;

		[Column("CATKEY", Key = true)]
		public int CategoryKey { get; set; }

		[Column("CATEGORY", ID = true)]
		public string CategoryName { get; set; }

		[Column("PARENT")]
		public ICategory ParentCategory
		{
			get
			{
				if (m_Parent == null)
				{
					m_Parent = new TCategory { AutoLoad = false };
				}
				return m_Parent;
			}
			set { m_Parent = value as TCategory; }
		}
	}
}
