// Stand-in for the platform's SQL generation: turns common ids into table aliases, joins,
// columns and conditions. Values always travel as parameters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Welririx.Core.Data
{
	internal class SqlQuery
	{
		class Root
		{
			public string Alias;
			public StringBuilder From;
		}

		readonly List<Root> m_Roots = new List<Root>();
		readonly Dictionary<string, Root> m_RootsByType = new Dictionary<string, Root>();
		readonly Dictionary<string, string> m_JoinAliases = new Dictionary<string, string>();
		readonly HashSet<string> m_Aliases = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		public readonly DBParameterCollection Parameters = new DBParameterCollection();

		/// <summary>The component class a common id's root names: Welririx.{prefix}.{root}.</summary>
		public static ComponentMap RootMap(string prefix, string root)
		{
			Type type = Monikers.Find("Welririx." + prefix + "." + root);
			if (type == null)
				throw new ArgumentException("No component for the common id " + prefix + ":" + root + ".");
			return ComponentMap.For(type).Checked();
		}

		/// <summary>Adds a component's table to the FROM clause (once) and returns its alias.</summary>
		public string AddRoot(ComponentMap map)
		{
			Root root;
			if (!m_RootsByType.TryGetValue(map.Type.FullName, out root))
			{
				root = new Root { Alias = NewAlias(map.Table) };
				root.From = new StringBuilder(map.Table + " " + root.Alias);
				m_Roots.Add(root);
				m_RootsByType[map.Type.FullName] = root;
			}
			return root.Alias;
		}

		string NewAlias(string name)
		{
			string alias = name;
			for (int i = 2; m_Aliases.Contains(alias); i++)
				alias = name + "_" + i;
			m_Aliases.Add(alias);
			return alias;
		}

		/// <summary>Resolves a common id to "alias.COLUMN", joining the tables on its way. A path
		/// that ends at a component (or, unless selected, at a component's key) is that component's key column.</summary>
		public string Column(string prefix, string commonID, out ColumnMap column, bool selected = false)
		{
			return Walk(prefix, commonID, false, out column, selected);
		}

		/// <summary>Makes sure the tables of a path, down to the component it ends at, are in the query.</summary>
		public void Include(string prefix, string commonID)
		{
			ColumnMap column;
			Walk(prefix, commonID, true, out column);
		}

		string Walk(string prefix, string commonID, bool joinToEnd, out ColumnMap column, bool selected = false)
		{
			string[] names = commonID.Split('.');
			ComponentMap map = RootMap(prefix, names[0]);
			string alias = AddRoot(map);
			Root root = m_RootsByType[map.Type.FullName];
			column = map.Key;
			for (int i = 1; i < names.Length; i++)
			{
				column = map.Find(names[i]);
				// A property that is no column (a contact's Identity) is a part of the same row:
				// its fields are the component's own columns.
				if (column == null && map.Type.GetProperty(names[i]) != null && (i < names.Length - 1 || joinToEnd))
				{
					column = map.Key;
					continue;
				}
				if (column == null || (i < names.Length - 1 && !column.IsComponent))
					throw new ArgumentException("No column for the common id " + prefix + ":" + commonID + ".");
				bool last = i == names.Length - 1;
				if (!column.IsComponent || (last && !joinToEnd))
					break;
				ComponentMap target = column.Target.Checked();
				// A selected key is read from the row it names: a "none" key (1) names no row and shows nothing.
				if (!joinToEnd && !selected && i == names.Length - 2 && target.Key.Property.Name == names[i + 1])
					break;
				string key = alias + "." + column.Column;
				string joined;
				if (!m_JoinAliases.TryGetValue(key, out joined))
				{
					joined = NewAlias(alias + "_" + column.Column);
					m_JoinAliases[key] = joined;
					root.From.Append(" LEFT JOIN " + target.Table + " " + joined +
						" ON " + joined + "." + target.Key.Column + " = " + alias + "." + column.Column);
				}
				alias = joined;
				map = target;
				column = target.Key;
			}
			return alias + "." + column.Column;
		}

		public string From()
		{
			List<string> parts = new List<string>();
			foreach (Root root in m_Roots)
				parts.Add(root.From.ToString());
			return string.Join(", ", parts.ToArray());
		}

		public string Parameter(object value)
		{
			string name = "@p" + Parameters.Count;
			Parameters[name] = value;
			return name;
		}

		/// <summary>The WHERE text of a collection: conditions joined with And (or the group's own
		/// concatinator), free-form SQL as written.</summary>
		public string Where(DBOperativeCollection operatives, Concatinator join)
		{
			StringBuilder sql = new StringBuilder();
			if (operatives == null)
				return "";
			foreach (IDOperative operative in operatives)
			{
				IDOpFreeForm free = operative as IDOpFreeForm;
				if (free != null)
				{
					sql.Append(sql.Length > 0 ? " " : "").Append(free.SQL);
					continue;
				}
				string piece;
				Concatinator connector = join;
				IDOpNestCollection nest = operative as IDOpNestCollection;
				if (nest != null)
				{
					piece = Where(nest.Collection, nest.Inner);
					if (piece.Length == 0)
						continue;
					piece = "(" + piece + ")";
					connector = nest.Outer;
				}
				else
				{
					IDOperativeByCommonID byId = operative as IDOperativeByCommonID;
					if (byId == null || !byId.IsCondition)
						continue;
					piece = Condition(byId);
				}
				if (sql.Length > 0)
					sql.Append(connector == Concatinator.Or ? " OR " : " AND ");
				sql.Append(piece);
			}
			return sql.ToString();
		}

		string Condition(IDOperativeByCommonID op)
		{
			ColumnMap column;
			string name = Column(op.Prefix, op.CommonID, out column);
			object value = op.Value;
			bool isNull = value == null || value is DBNull || "null".Equals(value as string, StringComparison.OrdinalIgnoreCase);
			switch (op.Operator)
			{
				case ComparisonOperator.IsNull:
					return isNull ? name + " IS NULL" : name + " = " + Parameter(value);
				case ComparisonOperator.IsNot:
					return isNull ? name + " IS NOT NULL" : name + " <> " + Parameter(value);
				case ComparisonOperator.Equal:
					return isNull ? name + " IS NULL" : name + " = " + Parameter(value);
				case ComparisonOperator.NotEqual:
					return isNull ? name + " IS NOT NULL" : name + " <> " + Parameter(value);
				case ComparisonOperator.GreaterThan: return name + " > " + Parameter(value);
				case ComparisonOperator.GreaterThanEqual: return name + " >= " + Parameter(value);
				case ComparisonOperator.LessThan: return name + " < " + Parameter(value);
				case ComparisonOperator.LessThanOrEqual: return name + " <= " + Parameter(value);
				case ComparisonOperator.NotContains: return name + " NOT LIKE '%' || " + Parameter(value) + " || '%'";
				case ComparisonOperator.Like: return name + " LIKE " + Parameter(value);
				case ComparisonOperator.Contains:
					// Text anywhere in the column; with a list of values: in the list.
					if (value is string || !(value is IEnumerable))
						return name + " LIKE '%' || " + Parameter(value) + " || '%'";
					goto default;
				default:
					List<string> items = new List<string>();
					bool blank = false;
					IEnumerable values = value is string ? ((string)value).Split(',') : value as IEnumerable ?? new object[] { value };
					foreach (object item in values)
					{
						items.Add(Parameter(item is string ? ((string)item).Trim() : item));
						blank |= item is string && ((string)item).Trim() == "";
					}
					string list = name + (op.Operator == ComparisonOperator.NotIn ? " NOT IN (" : " IN (") + string.Join(", ", items.ToArray()) + ")";
					// A blank item of the list stands for no value, which is stored as null.
					return blank && op.Operator != ComparisonOperator.NotIn ? "(" + list + " OR " + name + " IS NULL)" : list;
			}
		}
	}
}
