// Stand-in for the platform's access control components: groups of access items (ACCESSGROUP)
// and the items that rights are granted on (ACCESSITEM).
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Core.AccessControl
{
	public interface IAccessGroup : IComponent
	{
		int AccessGroupKey { get; set; }
	}

	[Table("ACCESSGROUP")]
	public class AccessGroup : Component, IAccessGroup
	{
		[Column("GROUPKEY", Key = true)]
		public int AccessGroupKey { get; set; }
		[Column("GROUPNAME")]
		public string AccessGroupName { get; set; }
		[Column("PARENT")]
		public int AccessGroupParent { get; set; }
	}

	public interface IAccessItem : IComponent
	{
		int AccessId { get; set; }
		string AccessName { get; set; }
		IAccessGroup AccessGroup { get; set; }
	}

	[Table("ACCESSITEM")]
	public class AccessItem : Component, IAccessItem
	{
		AccessGroup m_Group;

		[Column("ACCESSID", Key = true)]
		public int AccessId { get; set; }
		[Column("ACCESSNAME")]
		public string AccessName { get; set; }
		[Column("GROUPKEY")]
		public IAccessGroup AccessGroup
		{
			get { return m_Group ?? (m_Group = new AccessGroup()); }
			set { m_Group = value as AccessGroup; }
		}
	}

	public interface IAccessItemCollection : IComponentCollection
	{
		IComponent this[int index] { get; }
	}

	public class AccessItemCollection : ComponentCollection<AccessItem>, IAccessItemCollection
	{
		IComponent IAccessItemCollection.this[int index] { get { return this[index]; } }
	}
}
