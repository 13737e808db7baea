// Stand-in for the platform's typed criteria: a condition written as a lambda over a component's
// interface (x => x.StockArea.StockAreaKey == key && x.IsDeleted == 0) becomes conditions by common
// id, the interface's module and name (Welririx.Inventory.IStockLocation: "Inventory",
// "StockLocation") and the member path; the values are worked out when the criteria are made.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Welririx.Core.Data;

namespace Welririx.Core.Business
{
	public static class TypedCriteria
	{
		/// <summary>Adds the conditions of the lambda (comparisons joined with &amp;&amp;).</summary>
		public static void Add<T>(this DBOperativeCollection criteria, Expression<Func<T, bool>> condition)
		{
			AddConditions(criteria, typeof(T), condition.Body, condition.Parameters[0]);
		}

		/// <summary>Loads the first row the lambda's conditions find.</summary>
		public static Result Load<T>(this T component, Expression<Func<T, bool>> condition) where T : IComponent
		{
			DBOperativeCollection criteria = new DBOperativeCollection();
			criteria.Add(condition);
			return component.Load(criteria);
		}

		static void AddConditions(DBOperativeCollection criteria, Type type, Expression body, ParameterExpression parameter)
		{
			if (body.NodeType == ExpressionType.AndAlso)
			{
				BinaryExpression both = (BinaryExpression)body;
				AddConditions(criteria, type, both.Left, parameter);
				AddConditions(criteria, type, both.Right, parameter);
				return;
			}
			BinaryExpression test = (BinaryExpression)body;
			string name = type.Name.StartsWith("I") ? type.Name.Substring(1) : type.Name;
			string prefix = type.Namespace.Substring("Welririx.".Length);
			object value = Expression.Lambda(test.Right).Compile().DynamicInvoke();
			criteria.Add(new IDOperativeByCommonID(prefix, name + "." + Path(test.Left, parameter), Operator(test.NodeType, value), value));
		}

		/// <summary>The member path from the lambda's parameter, as "StockArea.StockAreaKey".</summary>
		static string Path(Expression member, ParameterExpression parameter)
		{
			List<string> names = new List<string>();
			while (member is UnaryExpression)
				member = ((UnaryExpression)member).Operand;
			while (member is MemberExpression)
			{
				names.Insert(0, ((MemberExpression)member).Member.Name);
				member = ((MemberExpression)member).Expression;
			}
			if (member != parameter)
				throw new ArgumentException("A condition compares a member of the component with a value.");
			return string.Join(".", names.ToArray());
		}

		static ComparisonOperator Operator(ExpressionType test, object value)
		{
			switch (test)
			{
				case ExpressionType.Equal: return value == null ? ComparisonOperator.IsNull : ComparisonOperator.Equal;
				case ExpressionType.NotEqual: return value == null ? ComparisonOperator.IsNot : ComparisonOperator.NotEqual;
				case ExpressionType.GreaterThan: return ComparisonOperator.GreaterThan;
				case ExpressionType.GreaterThanOrEqual: return ComparisonOperator.GreaterThanEqual;
				case ExpressionType.LessThan: return ComparisonOperator.LessThan;
				case ExpressionType.LessThanOrEqual: return ComparisonOperator.LessThanOrEqual;
				default: throw new ArgumentException("No comparison " + test + ".");
			}
		}
	}
}
