using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;

namespace Welririx.CRM
{
	/// <summary>
	/// The kind of a knowledge-base entry (KBTYPE). The screens name the kinds each in
	/// their own words: a document is a PDF, an HTML page a URL or web page, an image a file or
	/// video, a text the article read in place.
	/// </summary>
	public enum Type
	{
		None = 0,
		Document = 1,
		Html = 2,
		Image = 3,
		Text = 4,
		PDF = Document,
		URL = Html,
		WEB = Html,
		File = Image,
		VIDEO = Image,
		TEXT = Text
	}

	/// <summary>
	/// How keywords are matched: the whole phrase (ALL, ExactMatch), every word (AND), any
	/// word (OR, AnyMatch), or none of the words (NotContain).
	/// </summary>
	public enum SearchOptions
	{
		ALL,
		AND,
		OR,
		ExactMatch,
		AnyMatch,
		NotContain
	}

	/// <summary>
	/// The knowledge base's access rights that its tree checks (ACCESSRIGHT.ACCESSID).
	/// </summary>
	public static class SecureResource
	{
		public const int CREATE_CATEGORY = 17201;
		public const int RENAME_CATEGORY = 17202;
		public const int DELETE_CATEGORY = 17203;
		public const int CREATE_KNOWLEDGE_BASE = 17204;
		public const int OPEN_KNOWLEDGE_BASE = 17205;
		public const int DELETE_KNOWLEDGE_BASE = 17206;
	}

	#region categories
	public interface IKnowledgeBaseCategory : IComponent
	{
		int CategoryKey { get; set; }
		string CategoryName { get; set; }
		IKnowledgeBaseCategory ParentCategory { get; set; }
		Result Clear();
		Result SearchByName(string keyword, ref DataSet rows);
	}

	/// <summary>
	/// A folder of the knowledge base; the root category has the key 1.
	/// </summary>
	[Table("KBCAT")]
	public class KnowledgeBaseCategory : Category<KnowledgeBaseCategory, IKnowledgeBaseCategory>, IKnowledgeBaseCategory
	{
		/// <summary>
		/// The categories whose name holds the keyword: CATKEY, PARENT.
		/// </summary>
		public Result SearchByName(string keyword, ref DataSet rows)
		{
			return Search("SELECT CATKEY, PARENT FROM KBCAT WHERE CATEGORY LIKE @kw AND CATKEY <> 1", keyword, out rows);
		}
	}

	public interface IKnowledgeBaseCategoryCollection : IComponentCollection
	{
		int ParentCategory { get; set; }
	}

	public class KnowledgeBaseCategoryCollection : CategoryCollection<KnowledgeBaseCategory>, IKnowledgeBaseCategoryCollection
	{
	}
	#endregion

	#region entries
	public interface IKnowledgeBase : IComponent
	{
		int KnowledgeBaseKey { get; set; }
		string Description { get; set; }
		Type Type { get; set; }
		string Text { get; set; }
		string AttachedData { get; set; }
		IKnowledgeBaseCategory Category { get; set; }
		Result Clear();
		string GetFilteredDescription();
		string GetFilteredText();
		Result IncreaseViewCount();
		Type GetKnowledgeBaseType(int key);
		Result SearchKnowledgeBase(string option, string keywords, ref DataTablePager rows);
	}

	/// <summary>
	/// An entry of the knowledge base: a document, HTML page or image at a location
	/// (AttachedData), or a text, in a category; with how often and when it was last read.
	/// </summary>
	[Table("KB")]
	public class KnowledgeBase : Component, IKnowledgeBase
	{
		KnowledgeBaseCategory m_Category;

		[Column("KBKEY", Key = true)]
		public int KnowledgeBaseKey { get; set; }
		[Column("KBDESC")]
		public string Description { get; set; }
		[Column("KBTYPE")]
		public Type Type { get; set; }
		[Column("KBTEXT")]
		public string Text { get; set; }
		[Column("LOCATION")]
		public string AttachedData { get; set; }
		[Column("CATKEY")]
		public IKnowledgeBaseCategory Category
		{
			get { return SubComponent.Of(ref m_Category); }
			set { m_Category = value as KnowledgeBaseCategory; }
		}
		[Column("VIEWCOUNT")]
		public int ViewCount { get; set; }
		[Column("LASTVIEWED")]
		public DateTime LastViewed { get; set; }

		/// <summary>
		/// The description as it is shown: without script.
		/// </summary>
		public string GetFilteredDescription()
		{
			return Filter(Description);
		}

		/// <summary>
		/// The text as it is shown: without script.
		/// </summary>
		public string GetFilteredText()
		{
			return Filter(Text);
		}

		static string Filter(string html)
		{
			string sHtml = html;
			if (sHtml == null)
			{
				sHtml = "";
			}
			return Regex.Replace(sHtml, @"<script\b.*?</script\s*>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		}

		/// <summary>
		/// Counts one more reading of the entry, now.
		/// </summary>
		public Result IncreaseViewCount()
		{
			ViewCount++;
			LastViewed = ServerApplication.GetDateNow();
			return Update();
		}

		/// <summary>
		/// The kind of the entry of that key; None when there is none.
		/// </summary>
		public Type GetKnowledgeBaseType(int key)
		{
			DBParameterCollection oParameters = new DBParameterCollection();
			oParameters["@key"] = key;
			return (Type)Converter.CastToInt(Provider.Scalar("SELECT KBTYPE FROM KB WHERE KBKEY = @key", oParameters));
		}

		/// <summary>
		/// The entries whose description matches the keywords as the option says (ALL: the
		/// phrase, AND: every word, OR: any word), with their category: KBKEY, KBDESC, KBTYPE,
		/// CATEGORY, VIEWCOUNT. No rows come back when none matches.
		/// </summary>
		public Result SearchKnowledgeBase(string option, string keywords, ref DataTablePager rows)
		{
			rows = null;
			SearchOptions eMatch = (SearchOptions)Enum.Parse(typeof(SearchOptions), option, true);

			// the phrase is one word; the other options split the keywords into words
			string[] sWords = new[] { keywords };
			if (eMatch != SearchOptions.ALL)
			{
				sWords = keywords.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
			}

			// one condition a word, each word a parameter
			DBParameterCollection oParameters = new DBParameterCollection();
			List<string> sConditions = new List<string>();
			foreach (string sWord in sWords)
			{
				oParameters["@w" + sConditions.Count] = "%" + sWord + "%";
				sConditions.Add("KB.KBDESC LIKE @w" + sConditions.Count);
			}

			string sSql = "SELECT KB.KBKEY, KB.KBDESC, KB.KBTYPE, KBCAT.CATEGORY, KB.VIEWCOUNT FROM KB LEFT JOIN KBCAT ON KBCAT.CATKEY = KB.CATKEY";
			if (sConditions.Count > 0)
			{
				// any word (OR), or every word
				string sJoin = " AND ";
				if (eMatch == SearchOptions.OR)
				{
					sJoin = " OR ";
				}
				sSql += " WHERE " + string.Join(sJoin, sConditions.ToArray());
			}
			sSql += " ORDER BY KB.KBDESC";

			DataSet dsFound = null;
			Result res = DataServices.ExecSQL(Provider, sSql, oParameters, ref dsFound);
			if (!res.IsSuccess)
			{
				return res;
			}
			if (dsFound.Tables[0].Rows.Count == 0)
			{
				return Result.NoDataFound;
			}
			rows = new DataTablePager(dsFound.Tables[0]);
			return res;
		}
	}

	public interface IKnowledgeBaseCollection : IComponentCollection
	{
		int Category { get; set; }
		Result GetCategoryMembers(string category);
	}

	public class KnowledgeBaseCollection : CategoryMemberCollection<KnowledgeBase>, IKnowledgeBaseCollection
	{
		/// <summary>
		/// Loads the entries of the category of that key; of the root (1) for a key of 1
		/// or less, or for none ("Root").
		/// </summary>
		public Result GetCategoryMembers(string category)
		{
			Category = Math.Max(Converter.CastToInt(category), 1);
			return Load();
		}
	}
	#endregion
}
