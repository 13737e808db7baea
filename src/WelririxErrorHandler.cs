/*
 * Turns a failed Result into a thrown WelririxException, so callers can stop on the first error
 * instead of checking each Result by hand. CheckResult returns without effect on success; on
 * failure it builds a new Result whose description has the optional message in front, and throws
 * it wrapped in the exception.
 */
using System;

using Welririx.Core;

namespace Welririx.CRM
{
    /// <summary>
    /// Carries the failing Result so a catch block can inspect its code and severity, not just
    /// text.
    /// </summary>
    public class WelririxException : System.ApplicationException
    {
        private Result m_Res;

        public Result Res
        {
            get { return m_Res; }
            set { m_Res = value; }
        }

        public override string Message
        {
            // Message comes from the wrapped Result, not from the base exception.
            get { return m_Res.Description; }
        }

        public WelririxException(Result res)
        {
            m_Res = res;
        }
    }

    /// <summary>
    /// Turns a failed Result into a thrown WelririxException; successful results pass through and
    /// nothing happens.
    /// </summary>
    public class WelririxErrorHandler
    {
        public static void CheckResult(Result res, string Message)
        {
            if (!res.IsSuccess)
            {
                string sError = null;

                if (Message.Length > 0)
                {
                    // With message "Save failed" and description "Timeout" the text is "Save
                    // failed", a blank line, then "Timeout".
                    sError = Message + "\r\n\r\n" + res.Description;
                }
                else
                {
                    sError = res.Description;
                }

                Result oResult = new Result(res.Code, res.Severity, sError, res.Exception);
                // The original Result is merged in with the + operator of Result.
                oResult += res;

                throw new WelririxException(oResult);
            }
        }

        public static void CheckResult(Result res)
        {
            // An empty message makes the exception text the bare Result description.
            CheckResult(res, "");
        }
    }
}
