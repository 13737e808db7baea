using System;

using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.ExtendedControls;

namespace Welririx.CRM
{
/// <summary>
/// Knowledge-base search that turns the keyword box and the match option into conditions on
/// KnowledgeBase.Description.
/// </summary>
public class CRMKnowledgeBaseSearchApplet : Welririx.Search.SearchApplet
{
	private const string m_PAGEURL = "CRMKnowledgeBaseSearch.ascx";
	
	protected
	override string PageUrl
	{
		get
		{
			return PagePath + "/CRMKnowledgeBaseSearch.ascx";
		}
	}

	public CRMKnowledgeBaseSearchApplet()
	{
	}

	public override Result InitView ()
	{
		Result rc = Result.Success;
		rc += base.InitView(true, false, PageUrl);
		return rc;
	}

	public override Result PerformSearch()
	{
		Result rc = Result.Success;

		string Module = "CRM";
		string Table = "KnowledgeBase";
		
		object options = GetControlValueContaining("ddbOptions");

		object keywordValue = GetControlValueContaining("ebKeywords");
		// An empty keyword box, or one holding the null-default string, falls back to the standard
		// search with no keyword filter.
		if ((keywordValue != null) && (Converter.CastToString(keywordValue) != Welririx.Core.Business.NullDefault.StringDefault))
		{

			DBOperativeCollection dbOpCollectionKeyWords = new DBOperativeCollection();


			/*
			 * SeperatorChar(s) are all the characters that denote different keywords
			 * ie. a space can each a keyword, as can a comma.
			*/
			const string SeperatorChar = " ,";
			char[] seperator = SeperatorChar.ToCharArray();
			// A space or a comma separates keywords. The empty entries of consecutive separators are
			// dropped, so "a, b" gives "a", "b".
			string[] keyWords = Converter.CastToString(keywordValue).Split(seperator, 1000, StringSplitOptions.RemoveEmptyEntries);

			if (options != null)
			{
				// Enum.Parse throws if the option text is not a SearchOptions name.
				SearchOptions opt = (SearchOptions) Enum.Parse(typeof(SearchOptions), Converter.CastToString(options));
				if (opt.Equals(SearchOptions.ExactMatch))
				{
					// Exact match searches for the whole entered phrase as one value, without
					// splitting it into words.
					dbOpCollectionKeyWords.Add(new IDOperativeByCommonID(Module, Table + ".Description", ComparisonOperator.Contains, Converter.CastToString(keywordValue)));
				}
				else
				{

					DBOperativeCollection dbNotOpCollectionSearch = new DBOperativeCollection();

					foreach (string keyWord in keyWords)
					{
						if (opt.Equals(SearchOptions.AnyMatch))
						{
							dbNotOpCollectionSearch.Add(new IDOperativeByCommonID(Module, Table + ".Description", ComparisonOperator.Contains, "%"+keyWord+"%"));
						}
						else if (opt.Equals(SearchOptions.NotContain))
						{
							dbNotOpCollectionSearch.Add(new IDOperativeByCommonID(Module, Table + ".Description", ComparisonOperator.NotContains, "%"+keyWord+"%"));
						}
					}

					if (opt == SearchOptions.NotContain || opt == SearchOptions.AnyMatch)
					{
						// The word conditions are nested as a single group, joined with Or for Any
						// and with And for the excluded words, and added with the outer connector
						// And. If no option is selected, no keyword conditions are added.
						dbOpCollectionKeyWords.Add(new IDOpNestCollection(dbNotOpCollectionSearch, opt == SearchOptions.AnyMatch ? Concatinator.Or : Concatinator.And, Concatinator.And));
					}
				}
			}

			rc += PerformSearchAddingWhereOps(dbOpCollectionKeyWords);			
			}
		else
		{
			rc += base.PerformSearch();
		}

		return rc;
	}
}
}
