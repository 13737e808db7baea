using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CRM
{
	/// <summary>
	/// A folder of a tree of categories (the request types', the knowledge base's): its key,
	/// its name and the category it is under. The root category has the key 1.
	/// </summary>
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
			get { return SubComponent.Unloaded(ref m_Parent); }
			set { m_Parent = value as TCategory; }
		}
	}

	/// <summary>
	/// The categories of a tree directly under one category (ParentCategory).
	/// </summary>
	public abstract class CategoryCollection<TCategory> : ComponentCollection<TCategory> where TCategory : Component, new()
	{
		/// <summary>
		/// When set, Load finds the categories directly under this one.
		/// </summary>
		public int ParentCategory { get; set; }

		public override Result Load()
		{
			// 0 loads every category
			return LoadWhere(typeof(TCategory).Name + ".ParentCategory", ParentCategory);
		}
	}

	/// <summary>
	/// What a tree holds in one category (Category): the knowledge base's entries, the request types.
	/// </summary>
	public abstract class CategoryMemberCollection<T> : ComponentCollection<T> where T : Component, new()
	{
		/// <summary>
		/// When set, Load finds the members of this category.
		/// </summary>
		public int Category { get; set; }

		public override Result Load()
		{
			// 0 loads the members of every category
			return LoadWhere(typeof(T).Name + ".Category", Category);
		}
	}
}
