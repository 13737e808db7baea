// Stand-in for the platform's Welririx.Core result type: a code, a severity, a text and an exception.
using System;

namespace Welririx.Core
{
	public enum ResultSeverity
	{
		Success, Info, Information = Info, Warning, Error, Severity_Error, Severe, Exception, Fatal, Severity_Warning = Warning, Severity_Fatal = Fatal
	}

	public class Result
	{
		public const long NoDataFoundCode = 100100;

		public long Code { get; private set; }
		public ResultSeverity Severity { get; private set; }
		public string Description { get; private set; }
		public Exception Exception { get; private set; }

		public Result(long code, ResultSeverity severity, string description, Exception exception = null)
		{
			Code = code;
			Severity = severity;
			Description = description ?? "";
			Exception = exception;
		}

		public Result(long code, ResultSeverity severity, Exception exception)
			: this(code, severity, exception.Message, exception)
		{
		}

		/// <summary>Succeeded and found something.</summary>
		public bool IsNotNoDataFoundOrEmpty { get { return IsSuccess && !IsNoDataFound; } }

		/// <summary>Succeeded with a warning.</summary>
		public bool IsOneOrMoreWarnings { get { return Severity == ResultSeverity.Warning; } }

		public Result(object source, long code, ResultSeverity severity, string description, Exception exception = null)
			: this(code, severity, description, exception)
		{
		}

		public static Result Success { get { return new Result(0, ResultSeverity.Success, ""); } }
		public static Result NoDataFound { get { return new Result(NoDataFoundCode, ResultSeverity.Info, "No data found."); } }

		public bool IsSuccess { get { return Severity <= ResultSeverity.Warning; } }
		public bool HasFailed { get { return !IsSuccess; } }
		public bool IsNoDataFound { get { return Code == NoDataFoundCode; } }

		/// <summary>Joins two results: the more severe one stands.</summary>
		public static Result operator +(Result a, Result b)
		{
			if (a == null) return b;
			if (b == null) return a;
			return b.Severity > a.Severity || (b.Severity == a.Severity && a.Code == 0) ? b : a;
		}

		public override string ToString()
		{
			return Severity + " " + Code + ": " + Description;
		}
	}

	/// <summary>A failed result thrown as an exception.</summary>
	public class ResultException : Exception
	{
		public ResultException(Result result) : base(result.Description) { Result = result; }

		public Result Result { get; private set; }
	}
}
