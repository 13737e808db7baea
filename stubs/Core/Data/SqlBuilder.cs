// Stand-in for the platform's query builder: the tables, columns, conditions and order of a select
// named by common id, run through the schema-driven DataSource.
using Welririx.Core.Data.Paging;

namespace Welririx.Core.Data
{
	public class SqlBuilder
	{
		readonly CDBProvider m_Provider;
		DBOperativeCollection m_Select, m_Where, m_OrderBy;
		CDBSchema m_Schema;

		public SqlBuilder(CDBProvider provider)
		{
			m_Provider = provider;
		}

		public void InitializeQuery()
		{
			m_Select = new DBOperativeCollection();
			m_Where = new DBOperativeCollection();
			m_OrderBy = new DBOperativeCollection();
			m_Schema = new CDBSchema();
		}

		public void SetAllWhereOperatives(DBOperativeCollection where)
		{
			m_Where = where;
		}

		public Result AddTableToQuery(string prefix, string commonID)
		{
			return new SchemaLoader(m_Provider).AddToSchemaByCommonID(prefix, commonID, ref m_Schema);
		}

		public void AddSelectColumn(string prefix, string commonID)
		{
			m_Select.Add(new IDOperativeByCommonID(prefix, commonID));
		}

		public void AddOrderBy(string prefix, string commonID)
		{
			m_OrderBy.Add(new IDOperativeByCommonID(prefix, commonID));
		}

		public Result ExecuteSql(out DataSetPager pager)
		{
			DataSource source = new DataSource();
			source.Init(m_Schema, m_Provider);
			return source.Select_AsSingleTable(m_Select, m_Where, m_OrderBy, out pager);
		}
	}
}
