// Stand-in for the platform's object-relational mapping: a business component names its table,
// each persisted property its column; a property that holds another component is stored as that
// component's key (a key column).
using System;
using System.Collections.Generic;
using System.Reflection;
using Welririx.Core.Business;

namespace Welririx.Core.Data
{
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public class TableAttribute : Attribute
	{
		public string Name { get; private set; }
		public TableAttribute(string name) { Name = name; }
	}

	/// <summary>The column of a property. Key marks the primary key (an integer key is made by
	/// the database on Add); ID marks the code that LoadByID finds a row by.</summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = true)]
	public class ColumnAttribute : Attribute
	{
		public string Name { get; private set; }
		public bool Key { get; set; }
		public bool ID { get; set; }
		public ColumnAttribute(string name) { Name = name; }
	}

	internal class ColumnMap
	{
		public PropertyInfo Property;
		public string Column;
		public bool IsComponent;
		public ComponentMap Owner;

		/// <summary>The map of the component this column refers to.</summary>
		public ComponentMap Target
		{
			get
			{
				object sub = Property.GetValue(Owner.Prototype, null);
				return ComponentMap.For(sub != null ? sub.GetType() : Property.PropertyType);
			}
		}

		public object Read(Component component)
		{
			object value = Property.GetValue(component, null);
			if (!IsComponent)
				return value;
			Component sub = value as Component;
			if (sub == null)
				return null;
			object key = sub.Map.Key.Property.GetValue(sub, null);
			return IsEmptyKey(key) ? null : key;
		}

		/// <summary>A key that names no row: null, "" or 0.</summary>
		public static bool IsEmptyKey(object key)
		{
			return key == null || key.Equals(0) || key.Equals("");
		}
	}

	internal class ComponentMap
	{
		static readonly Dictionary<Type, ComponentMap> s_Maps = new Dictionary<Type, ComponentMap>();

		public Type Type { get; private set; }
		public string Table { get; private set; }
		public ColumnMap Key { get; private set; }
		public ColumnMap ID { get; private set; }
		public List<ColumnMap> Columns { get; private set; }
		object m_Prototype;

		/// <summary>An instance, to learn which classes the component's sub-components are.</summary>
		public object Prototype
		{
			get { return m_Prototype ?? (m_Prototype = Activator.CreateInstance(Type)); }
		}

		public static ComponentMap For(Type type)
		{
			lock (s_Maps)
			{
				ComponentMap map;
				if (!s_Maps.TryGetValue(type, out map))
				{
					map = new ComponentMap(type);
					s_Maps[type] = map;
				}
				return map;
			}
		}

		ComponentMap(Type type)
		{
			Type = type;
			TableAttribute table = (TableAttribute)Attribute.GetCustomAttribute(type, typeof(TableAttribute), true);
			Table = table == null ? null : table.Name;
			Columns = new List<ColumnMap>();
			foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
			{
				ColumnAttribute column = (ColumnAttribute)Attribute.GetCustomAttribute(property, typeof(ColumnAttribute), true);
				if (column == null)
					continue;
				ColumnMap map = new ColumnMap
				{
					Property = property,
					Column = column.Name,
					IsComponent = typeof(IComponent).IsAssignableFrom(property.PropertyType),
					Owner = this
				};
				Columns.Add(map);
				if (column.Key) Key = map;
				if (column.ID) ID = map;
			}
		}

		public ColumnMap Find(string property)
		{
			return Columns.Find(c => c.Property.Name == property);
		}

		/// <summary>Throws unless the component is mapped to a table with a key.</summary>
		public ComponentMap Checked()
		{
			if (Table == null || Key == null)
				throw new InvalidOperationException(Type.FullName + " is not mapped to a table with a key.");
			return this;
		}

		public static object Convert(object value, Type type)
		{
			Type target = Nullable.GetUnderlyingType(type) ?? type;
			if (value == null || value is DBNull)
			{
				if (target == typeof(DateTime))
				{
					return DateTime.MinValue;
				}
				else if (target == typeof(string))
				{
					return NullDefault.StringDefault;
				}
				else if (type.IsValueType && target == type)
				{
					return Activator.CreateInstance(type);
				}
				else
				{
					return null;
				}
			}
			if (target.IsInstanceOfType(value))
				return value;
			if (target == typeof(bool))
				return value is string ? (string)value == "Y" : System.Convert.ToBoolean(value);
			if (target == typeof(DateTime))
				return System.Convert.ToDateTime(value, System.Globalization.CultureInfo.InvariantCulture);
			if (target.IsEnum)
				return Enum.ToObject(target, System.Convert.ToInt32(value));
			return System.Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
