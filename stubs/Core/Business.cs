// Stand-in for the platform's business components (Welririx.Core.Business): the component base
// that the module's components derive from, persisted through the table mapping of
// Welririx.Core.Data, the component collections, and the applet's list of components by id.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Welririx.Core.Data;
using Welririx.Core.Users;

namespace Welririx.Core.Business
{
	public interface IComponent
	{
		User CurrentUser { get; set; }
		bool AutoLoad { get; set; }
		Result LoadByKey();
		Result LoadByID();
		Result Load();
		Result Load(DBOperativeCollection criteria);
		Result Add();
		Result Update();
		Result Save();
		Result Delete();
		Result BeginTransaction(string name);
		Result CommitTransaction(string name);
		Result RollBackTransaction(string name);
		Result BeginTransaction();
		Result CommitTransaction();
		Result RollBackTransaction();
		CDBProvider GetProvider();
		bool IsLoaded { get; }
		/// <summary>True when the property differs from what was last loaded.</summary>
		bool IsDataChanged(string propertyName);
		/// <summary>The value of the component's key.</summary>
		object PrimaryKey { get; set; }
	}

	public interface IComponentCollection : IComponent, IEnumerable
	{
		int Count { get; }
		Result Clear();
		int MaxRecords { get; set; }
		bool AutoPage { get; set; }
		Result SetProperty(string name, object value);
		/// <summary>A new item, added to the collection.</summary>
		IComponent NewItem();
		IList Items { get; }
		Result Add(IComponent item);
		Result Remove(IComponent item);
	}

	public abstract class Component : IComponent
	{
		[ThreadStatic] static HashSet<string> s_Loading;

		static readonly Dictionary<Type, List<System.Reflection.PropertyInfo>> s_TextColumns = new Dictionary<Type, List<System.Reflection.PropertyInfo>>();

		/// <summary>A new component's text columns hold "" (NullDefault.StringDefault), not null.</summary>
		protected Component()
		{
			AutoLoad = true;
			List<System.Reflection.PropertyInfo> texts;
			lock (s_TextColumns)
			{
				if (!s_TextColumns.TryGetValue(GetType(), out texts))
				{
					texts = new List<System.Reflection.PropertyInfo>();
					foreach (System.Reflection.PropertyInfo property in GetType().GetProperties())
					{
						if (property.PropertyType == typeof(string) && property.CanWrite && property.IsDefined(typeof(ColumnAttribute), true))
							texts.Add(property);
					}
					s_TextColumns[GetType()] = texts;
				}
			}
			foreach (System.Reflection.PropertyInfo property in texts)
				property.SetValue(this, NullDefault.StringDefault, null);
		}

		public User CurrentUser { get; set; }

		/// <summary>When true, the component loads by its key as part of the load of the
		/// component that holds it.</summary>
		public bool AutoLoad { get; set; }

		internal ComponentMap Map { get { return ComponentMap.For(GetType()); } }

		protected CDBProvider Provider
		{
			get { return CurrentUser != null ? CurrentUser.GetProvider() : CDBProvider.Default; }
		}

		/// <summary>Loads by key. A key of CompositeDataKey marks data held only in the component
		/// (a caller typed in, not saved): there is nothing to load.</summary>
		public virtual Result LoadByKey()
		{
			object key = Map.Checked().Key.Read(this);
			return Equals(key, Constants.App.CompositeDataKey) ? Result.Success : LoadBy(Map.Key);
		}
		public virtual Result LoadByID() { return LoadBy(Map.Checked().ID ?? Map.Key); }
		/// <summary>Loads by key, or by ID when the key is empty.</summary>
		public virtual Result Load()
		{
			return ColumnMap.IsEmptyKey(Map.Checked().Key.Read(this)) && Map.ID != null ? LoadByID() : LoadByKey();
		}

		/// <summary>Loads the first row the criteria find.</summary>
		public virtual Result Load(DBOperativeCollection criteria)
		{
			return Run(delegate
			{
				DataTable rows = Select(Map.Checked(), criteria);
				if (rows.Rows.Count == 0)
					return Result.NoDataFound;
				Fill(rows.Rows[0]);
				return Result.Success;
			});
		}

		Result LoadBy(ColumnMap column)
		{
			return Run(delegate
			{
				DBParameterCollection parameters = new DBParameterCollection();
				parameters["@v"] = column.Read(this);
				DataTable rows = Provider.Select("SELECT * FROM " + Map.Table + " WHERE " + column.Column + " = @v", parameters);
				if (rows.Rows.Count == 0)
					return Result.NoDataFound;
				Fill(rows.Rows[0]);
				return Result.Success;
			});
		}

		/// <summary>Inserts the component. An integer key of 0 gets the next key, never below 2:
		/// keys of 1 and below mean "none". A table whose key is AUTOINCREMENT (its sequence in
		/// sqlite_sequence) never gives a deleted row's key again.</summary>
		public virtual Result Add()
		{
			return Run(delegate
			{
				ComponentMap map = Map.Checked();
				if (ColumnMap.IsEmptyKey(map.Key.Read(this)) && map.Key.Property.PropertyType == typeof(int))
				{
					DBParameterCollection oSequence = new DBParameterCollection();
					oSequence["@table"] = map.Table;
					map.Key.Property.SetValue(this, Convert.ToInt32(Provider.Scalar("SELECT MAX(IFNULL(MAX(" + map.Key.Column + "), 1), IFNULL((SELECT seq FROM sqlite_sequence WHERE name = @table), 1)) + 1 FROM " + map.Table, oSequence)), null);
				}
				List<string> columns = new List<string>();
				DBParameterCollection parameters = new DBParameterCollection();
				foreach (ColumnMap column in map.Columns)
				{
					columns.Add(column.Column);
					parameters["@" + column.Column] = column.Read(this);
				}
				Provider.Execute("INSERT INTO " + map.Table + " (" + string.Join(", ", columns.ToArray()) + ") VALUES (@" + string.Join(", @", columns.ToArray()) + ")", parameters);
				return Result.Success;
			});
		}

		/// <summary>Writes the component over its row; NoDataFound when there is none.</summary>
		public virtual Result Update()
		{
			return Run(delegate
			{
				ComponentMap map = Map.Checked();
				List<string> sets = new List<string>();
				DBParameterCollection parameters = new DBParameterCollection();
				foreach (ColumnMap column in map.Columns)
				{
					parameters["@" + column.Column] = column.Read(this);
					if (column != map.Key)
						sets.Add(column.Column + " = @" + column.Column);
				}
				int rows = Provider.Execute("UPDATE " + map.Table + " SET " + string.Join(", ", sets.ToArray()) +
					" WHERE " + map.Key.Column + " = @" + map.Key.Column, parameters);
				return rows == 0 ? Result.NoDataFound : Result.Success;
			});
		}

		/// <summary>Updates the component's row, or adds it when it has none.</summary>
		public virtual Result Save()
		{
			if (ColumnMap.IsEmptyKey(Map.Checked().Key.Read(this)))
				return Add();
			Result result = Update();
			return result.IsNoDataFound ? Add() : result;
		}

		public virtual Result Delete()
		{
			return Run(delegate
			{
				DBParameterCollection parameters = new DBParameterCollection();
				parameters["@v"] = Map.Checked().Key.Read(this);
				Provider.Execute("DELETE FROM " + Map.Table + " WHERE " + Map.Key.Column + " = @v", parameters);
				return Result.Success;
			});
		}

		readonly ArrayList m_Children = new ArrayList();

		/// <summary>The agency's child components attached to this one (detail page values).</summary>
		public ComponentChildren Children { get { return new ComponentChildren(m_Children); } }

		/// <summary>True once a load found the component's row.</summary>
		public bool IsLoaded { get; private set; }

		public CDBProvider GetProvider() { return Provider; }

		public object PrimaryKey
		{
			get { return Map.Checked().Key.Property.GetValue(this, null); }
			set { Map.Key.Property.SetValue(this, ComponentMap.Convert(value, Map.Key.Property.PropertyType), null); }
		}

		/// <summary>Sets a property by name.</summary>
		public Result SetProperty(string name, object value)
		{
			return Run(delegate
			{
				System.Reflection.PropertyInfo property = GetType().GetProperty(name);
				property.SetValue(this, ComponentMap.Convert(value, property.PropertyType), null);
				return Result.Success;
			});
		}

		/// <summary>Copies every mapped property but the key from another component of the kind;
		/// a settable sub-component is shared.</summary>
		protected void CopyColumns(Component source)
		{
			foreach (ColumnMap column in Map.Checked().Columns)
			{
				if (column != Map.Key && column.Property.CanWrite)
					column.Property.SetValue(this, column.Property.GetValue(source, null), null);
			}
		}

		/// <summary>Sets every mapped property back to its value in a new component.</summary>
		public virtual Result Clear()
		{
			object fresh = Activator.CreateInstance(GetType());
			foreach (ColumnMap column in Map.Columns)
			{
				if (column.Property.CanWrite)
					column.Property.SetValue(this, column.Property.GetValue(fresh, null), null);
			}
			IsLoaded = false;
			return Result.Success;
		}

		/// <summary>The rows of another table that point at this component, loaded when first asked
		/// for: those whose column at the path holds the key (none for a key of 1 or less).</summary>
		protected T LoadChildren<T>(ref T rows, string prefix, string path, int key) where T : Component, IComponentCollection, new()
		{
			if (rows == null)
			{
				rows = new T { CurrentUser = CurrentUser };
				if (key > 1)
					rows.Load(new DBOperativeCollection { new IDOperativeByCommonID(prefix, path, ComparisonOperator.Equal, key) });
			}
			return rows;
		}

		/// <summary>Runs a search whose SQL compares with @kw: the keyword, found anywhere in the text.</summary>
		protected Result Search(string sql, string keyword, out DataSet rows)
		{
			DBParameterCollection parameters = new DBParameterCollection();
			parameters["@kw"] = "%" + keyword + "%";
			DataSet found = new DataSet();
			Result result = Run(delegate
			{
				found.Tables.Add(Provider.Select(sql, parameters));
				return found.Tables[0].Rows.Count == 0 ? Result.NoDataFound : Result.Success;
			});
			rows = found;
			return result;
		}

		public Result BeginTransaction() { return Provider.BeginTransaction(null); }
		public Result CommitTransaction() { return Provider.CommitTransaction(null); }
		public Result RollBackTransaction() { return Provider.RollBackTransaction(null); }
		public Result BeginTransaction(string name) { return Provider.BeginTransaction(name); }
		public Result CommitTransaction(string name) { return Provider.CommitTransaction(name); }
		public Result RollBackTransaction(string name) { return Provider.RollBackTransaction(name); }

		internal DataTable Select(ComponentMap map, DBOperativeCollection criteria)
		{
			SqlQuery query = new SqlQuery();
			string alias = query.AddRoot(map);
			string filter = query.Where(criteria, Concatinator.And);
			return Provider.Select("SELECT " + alias + ".* FROM " + query.From() + (filter.Length > 0 ? " WHERE " + filter : ""), query.Parameters);
		}

		/// <summary>Sets the properties from a row of the component's table. A sub-component
		/// gets its key, and loads by it when its AutoLoad is on.</summary>
		internal void Fill(DataRow row)
		{
			IsLoaded = true;
			foreach (ColumnMap column in Map.Columns)
			{
				if (!row.Table.Columns.Contains(column.Column))
					continue;
				object value = row[column.Column];
				m_Loaded[column.Property.Name] = value is DBNull ? null : value;
				if (!column.IsComponent)
				{
					if (column.Property.CanWrite)
						column.Property.SetValue(this, ComponentMap.Convert(value, column.Property.PropertyType), null);
					continue;
				}
				Component sub = column.Property.GetValue(this, null) as Component;
				if (sub == null)
					continue;
				sub.CurrentUser = CurrentUser;
				ColumnMap key = sub.Map.Checked().Key;
				key.Property.SetValue(sub, ComponentMap.Convert(value, key.Property.PropertyType), null);
				string loading = sub.GetType().FullName + "|" + value;
				if (sub.AutoLoad && !(value is DBNull) && (s_Loading ?? (s_Loading = new HashSet<string>())).Add(loading))
				{
					try { sub.LoadByKey(); }
					finally { s_Loading.Remove(loading); }
				}
			}
		}

		readonly Dictionary<string, object> m_Loaded = new Dictionary<string, object>();

		/// <summary>Loads the row of a key set since the component was last filled (a related
		/// component set by its key), so that a page shows that row; no key, or 1, loads nothing.</summary>
		internal void LoadChangedKey()
		{
			object key = Map.Table == null || Map.Key == null ? null : Map.Key.Property.GetValue(this, null);
			object loaded;
			if (ColumnMap.IsEmptyKey(key) || key.Equals(1) || m_Loaded.TryGetValue(Map.Key.Property.Name, out loaded) && Equals(ComponentMap.Convert(loaded, key.GetType()), key))
				return;
			LoadByKey();
		}

		public bool IsDataChanged(string propertyName)
		{
			ColumnMap column = Map.Columns.Find(c => c.Property.Name == propertyName);
			Type type = column.IsComponent ? column.Target.Key.Property.PropertyType : column.Property.PropertyType;
			object loaded;
			m_Loaded.TryGetValue(propertyName, out loaded);
			return !Equals(ComponentMap.Convert(loaded, type), ComponentMap.Convert(column.Read(this), type));
		}

		/// <summary>True for a value that is not set: null, "", 0 or no date.</summary>
		public static bool IsEmptyValue(object value)
		{
			return ColumnMap.IsEmptyKey(value) || value is DBNull || (value is DateTime && (DateTime)value == DateTime.MinValue);
		}

		protected static Result Run(Func<Result> action)
		{
			try
			{
				return action();
			}
			catch (Exception e)
			{
				return new Result(31000, ResultSeverity.Error, e.Message, e);
			}
		}
	}

	/// <summary>A list of components of one kind, loaded by criteria.</summary>
	public abstract class ComponentCollection<T> : Component, IComponentCollection where T : Component, new()
	{
		readonly List<T> m_Items = new List<T>();

		public int Count { get { return m_Items.Count; } }
		public T this[int index] { get { return m_Items[index]; } }

		public Result Add(T item)
		{
			m_Items.Add(item);
			return Result.Success;
		}

		public Result Remove(T item)
		{
			m_Items.Remove(item);
			return Result.Success;
		}

		public IComponent NewItem()
		{
			T item = new T();
			item.CurrentUser = CurrentUser;
			m_Items.Add(item);
			return item;
		}

		public IList Items { get { return m_Items; } }

		Result IComponentCollection.Add(IComponent item)
		{
			return Add((T)item);
		}

		Result IComponentCollection.Remove(IComponent item)
		{
			return Remove((T)item);
		}

		public override Result Clear()
		{
			m_Items.Clear();
			return Result.Success;
		}

		/// <summary>At most this many rows are loaded; 0 loads them all.</summary>
		public int MaxRecords { get; set; }
		public bool AutoPage { get; set; }

		/// <summary>Loads the rows whose column at the path holds the value; all rows when it is 0.</summary>
		protected Result LoadWhere(string path, int value)
		{
			DBOperativeCollection criteria = new DBOperativeCollection();
			if (value != 0)
				criteria.Add(new IDOperativeByCommonID(typeof(T).Namespace.Substring("Welririx.".Length), path, ComparisonOperator.Equal, value));
			return Load(criteria);
		}

		/// <summary>Deletes every item's row.</summary>
		public override Result Delete()
		{
			Result result = Result.Success;
			foreach (T item in m_Items)
				result += item.Delete();
			return result;
		}

		public IEnumerator GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		public override Result Load()
		{
			return Load(new DBOperativeCollection());
		}

		/// <summary>Holds every row the criteria find, in place of what it held.</summary>
		public override Result Load(DBOperativeCollection criteria)
		{
			return Run(delegate
			{
				DataTable rows = Select(ComponentMap.For(typeof(T)).Checked(), criteria);
				m_Items.Clear();
				foreach (DataRow row in rows.Rows)
				{
					T item = new T();
					item.CurrentUser = CurrentUser;
					item.Fill(row);
					m_Items.Add(item);
				}
				return rows.Rows.Count == 0 ? Result.NoDataFound : Result.Success;
			});
		}
	}

	/// <summary>The child components attached to a component.</summary>
	public class ComponentChildren
	{
		readonly ArrayList m_Items;
		internal ComponentChildren(ArrayList items) { m_Items = items; }
		public int Count { get { return m_Items.Count; } }
		public void Add(object child) { m_Items.Add(child); }

		/// <summary>The child component of that moniker key ("moniker:name"); null when none.</summary>
		public object this[string key]
		{
			get
			{
				foreach (object child in m_Items)
				{
					if (child != null && key.StartsWith(child.GetType().FullName + ":"))
						return child;
				}
				return null;
			}
		}

		/// <summary>Takes off the child that is this very object.</summary>
		public Result RemoveByRef(object child)
		{
			for (int i = 0; i < m_Items.Count; i++)
			{
				if (ReferenceEquals(m_Items[i], child))
				{
					m_Items.RemoveAt(i);
					break;
				}
			}
			return Result.Success;
		}
	}

	/// <summary>Components kept under fixed ids.</summary>
	public abstract class FixedIDComponentCollection
	{
		public abstract IComponent GetByID(string id);
	}

	/// <summary>Components by id; enumerated as DictionaryEntry (id, component).</summary>
	public class ComponentList : FixedIDComponentCollection, IEnumerable
	{
		readonly Hashtable m_Items = new Hashtable();

		/// <summary>The user the components made by moniker belong to.</summary>
		public User User { get; set; }

		public Result Add(IComponent component, string id)
		{
			m_Items[id] = component;
			return Result.Success;
		}

		/// <summary>Adds a new component of the moniker under the id.</summary>
		public Result Add(string moniker, string id)
		{
			IComponent component = (IComponent)Monikers.Create(moniker);
			component.CurrentUser = User;
			return Add(component, id);
		}

		public Result Remove(IComponent component, string id)
		{
			if (m_Items[id] == component)
				m_Items.Remove(id);
			return Result.Success;
		}

		public override IComponent GetByID(string id)
		{
			return (IComponent)m_Items[id];
		}

		public T GetById<T>(string id) where T : class
		{
			return m_Items[id] as T;
		}

		public Result Clear()
		{
			m_Items.Clear();
			return Result.Success;
		}

		public IEnumerator GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}
	}
}
