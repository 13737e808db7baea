// Stand-in for the platform's query criteria: columns and conditions named by common id (a module
// prefix and a component path such as "ServiceRequest.Priority.Code"), free-form SQL, and nested
// groups of conditions.
using System.Collections.Generic;

namespace Welririx.Core.Data
{
	public enum ComparisonOperator
	{
		Equal = 0, Equals = 0, EQ = 0, IsEqualTo = 0, IsEquals = 0, wotEqual = 0,
		NotEqual = 1, NotEquals = 1, IsNotEqualTo = 1,
		GreaterThan = 2,
		GreaterThanEqual = 3, GreaterThanOrEqual = 3, GreaterThanOrEqualTo = 3, GreaterOrEquals = 3,
		LessThan = 4,
		LessThanOrEqual = 5, LessThanOrEqualTo = 5,
		Like = 6,
		IsNull = 7, IS = 7, Is = 7, wotIsNull = 7,
		IsNot = 8,
		InList = 9,
		NotIn = 10,
		NotContains = 11,
		Contains = 12
	}

	public enum Concatinator
	{
		None = 0, Null = 0, opNone = 0,
		And = 1, AND = 1, opAnd = 1,
		Or = 2, OR = 2, opOr = 2
	}

	public abstract class IDOperative
	{
	}

	/// <summary>A column by common id; with an operator and a value, a condition on it.</summary>
	public class IDOperativeByCommonID : IDOperative
	{
		public string Prefix { get; private set; }
		public string CommonID { get; private set; }
		public ComparisonOperator Operator { get; private set; }
		public object Value { get; private set; }
		public bool IsCondition { get; private set; }

		public IDOperativeByCommonID(string prefix, string commonID)
		{
			Prefix = prefix;
			CommonID = commonID;
		}

		public IDOperativeByCommonID(string prefix, string commonID, ComparisonOperator op, object value)
			: this(prefix, commonID)
		{
			Operator = op;
			Value = value;
			IsCondition = true;
		}
	}

	/// <summary>SQL kept as written, joined to what comes before it by its own text.</summary>
	public class IDOpFreeForm : IDOperative
	{
		public string SQL { get; private set; }
		public IDOpFreeForm(string sql) { SQL = sql; }
	}

	/// <summary>A group of conditions in brackets: its items are joined with the first
	/// concatinator, the group to what comes before it with the second (None: And).</summary>
	public class IDOpNestCollection : IDOperative
	{
		public DBOperativeCollection Collection { get; private set; }
		public Concatinator Inner { get; private set; }
		public Concatinator Outer { get; private set; }

		public IDOpNestCollection(DBOperativeCollection collection, Concatinator inner, Concatinator outer)
		{
			Collection = collection;
			Inner = inner;
			Outer = outer;
		}
	}

	public class DBOperativeCollection : List<IDOperative>
	{
	}
}
