// Stand-in for the platform's business components (Welririx.Core.Business): the component base
// that the module's components derive from, and the applet's list of components by id.
using System.Collections;
using Welririx.Core.Users;

namespace Welririx.Core.Business
{
	public interface IComponent
	{
		User CurrentUser { get; set; }
	}

	public abstract class Component : IComponent
	{
		public User CurrentUser { get; set; }
	}

	public class ComponentList
	{
		readonly Hashtable m_Items = new Hashtable();

		public Result Add(IComponent component, string id)
		{
			m_Items[id] = component;
			return Result.Success;
		}

		public IComponent GetByID(string id)
		{
			return (IComponent)m_Items[id];
		}

		public Result Clear()
		{
			m_Items.Clear();
			return Result.Success;
		}
	}
}
