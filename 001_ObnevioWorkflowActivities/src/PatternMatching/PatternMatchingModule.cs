using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Reflection;
using RegularExpressions = System.Text.RegularExpressions;


namespace Obnevio.Workflow.Activities.PatternMatching
{
	/// <summary>
	/// Provides Pattern Matching functionality.
	/// </summary>
	public class PatternMatchingModule : IDisposable
	{
		private TimeSpan timeOutTimeSpan = new TimeSpan(0, 0, 0, 5);
		private bool ignoreTimeout = false; //should never be true! only use in test code
		/// <summary>
		/// Holds the Regex(string, RegexOptions, TimeSpan) constructor, or null when the runtime
		/// lacks it. DotNet4 reports true in that case.
		/// </summary>
		private static ConstructorInfo regexCtor = null; // will be null if running on .NET 3.x

		/// <summary>
		/// Gets or sets a value for whether or not the regular expression processing timeout (re 5 seconds 
		/// processing time set by default) should be ignored. It should never be set true in product code.
		/// </summary>
		public bool IgnoreTimeout
		{
			get { return this.ignoreTimeout; }
			set
			{
				this.ignoreTimeout = value;
			}
		}

		/// <summary>
		/// Gets or sets a value for the overall TimeSpan that will be used when processing the regular expression. 
		/// By default this is set to 5 seconds.
		/// </summary>
		public TimeSpan TimeOutTimeSpan
		{
			get { return timeOutTimeSpan; }
			set { timeOutTimeSpan = value; }
		}

		/// <summary>
		/// True if the regexp constructor taking a timeout is not available.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "double")]
		static public bool DotNet4 { get { return regexCtor == null; } }

		/// <summary>
		/// The overload is looked up once through reflection, so this type still loads where it
		/// does not exist. GetConstructor returns null rather than throwing when the overload is
		/// absent.
		/// </summary>
		static PatternMatchingModule()
		{
			try
			{
				Type klass = typeof(RegularExpressions.Regex);
				regexCtor = klass.GetConstructor(new Type[] { typeof(string), typeof(RegularExpressions.RegexOptions), typeof(TimeSpan) });
			}
			catch
			{
				// we're running on .NET 3.x
				regexCtor = null;
			}
		}

		public void Dispose()
		{
		}

		/// <summary>
		/// Performs pattern matching search with the given regular expression, Input Data, case and match type.
		/// </summary>
		/// <param name="regularExpression">The string containing the Regular Expression that will be used to evaluate the InputData.</param>
		/// <param name="inputData">The value that will be evaluated based upon all other parameters.</param>
		/// <param name="matchCase">The boolean value representing whether the Pattern Matching is case sensative or not.</param>
		/// <param name="matchType">The enum value containing whether to search for the first instance only or to search for all instances.</param>
		/// <returns>The value that is the result of the regular expression, all other parameters will be returned.</returns>
		public Object Evaluate(string regularExpression, string inputData, bool matchCase, PatternMatchingMatchType matchType)
		{
			// AllMatchesMV returns a string[], while every other match type returns a string.
			// Callers must check the runtime type.
			if (matchType == PatternMatchingMatchType.AllMatchesMV)
				return ProcessMVRegExp(regularExpression, inputData, matchCase);
			string retStr = ProcessRegExp(regularExpression, inputData, matchCase, matchType);
			// A null result becomes an empty string, so the single-value path never returns null.
			if (String.IsNullOrEmpty(retStr))
			{
				return String.Empty;
			}
			return retStr;
		}

		/// <summary>
		/// helper method to process regular expression
		/// </summary>
		private string ProcessRegExp(string regexp, String tokenValue, bool matchCase, PatternMatchingMatchType matchType)
		{
			RegularExpressions.RegexOptions extractionOptions = (matchCase ? RegularExpressions.RegexOptions.None : RegularExpressions.RegexOptions.IgnoreCase);
			RegularExpressions.Regex re = CreateRegularExpression(regexp, extractionOptions);

			// Every type except AllMatches, FirstMatch included, stops at the first match.
			Boolean firstMatchOnly = matchType != PatternMatchingMatchType.AllMatches; // false means AllMatches
			return RegExUtility.Extract(tokenValue, re, firstMatchOnly, false);
		}

		private string[] ProcessMVRegExp(string regexp, String tokenValue, bool matchCase)
		{
			RegularExpressions.RegexOptions extractionOptions = (matchCase ? RegularExpressions.RegexOptions.None : RegularExpressions.RegexOptions.IgnoreCase);
			RegularExpressions.Regex re = CreateRegularExpression(regexp, extractionOptions);
			// MatchCollection runs lazily, so a timeout or further matching happens inside the
			// loop below. Empty input gives an empty array.
			RegularExpressions.MatchCollection Matches = re.Matches(tokenValue);
			List<string> matchesList = new List<string>();
			foreach (RegularExpressions.Match m in Matches)
			{
				string result = RegExUtility.GetMatchString(m, false).ToString();
				matchesList.Add(result);
			}
			return matchesList.ToArray();
		}


		private Regex CreateRegularExpression(string regexp, RegularExpressions.RegexOptions extractionOptions)
		{
			// The timeout applies only when the overload exists and IgnoreTimeout is false. Any
			// exception from the timed constructor, such as an out-of-range TimeOutTimeSpan, falls
			// through to the untimed constructor. An invalid pattern then throws from that
			// constructor directly instead of inside a TargetInvocationException.
			if (!PatternMatchingModule.DotNet4 && this.IgnoreTimeout == false)
			{
				try
				{
					return (Regex)regexCtor.Invoke(new Object[] { regexp, extractionOptions, this.TimeOutTimeSpan });
				}
				catch { }
			}

			// .NET 3, or ignore timer
			return new Regex(regexp, extractionOptions);
		}
	}
}
