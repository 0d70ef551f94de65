/*
 * Evaluates a list of regular-expression patterns at workflow run time and stores each result in a
 * named token. The Options value is held in a registered dependency property. For each pattern,
 * Execute resolves tokens in the input, and in the expression when the pattern asks for it. It
 * then evaluates the pattern through a fresh PatternMatchingModule and writes the result back
 * through the token service.
 */
using System;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.PatternMatching
{
    /// <summary>
    /// An activity that performs pattern matching using regular expressions
    /// </summary>
    public class PatternMatchingActivity : ActivityBase
    {
        /// <summary>
        /// The Options Dependency Property
        /// </summary>
        public static DependencyProperty OptionsProperty;
        internal const string OptionsPropertyName = "Options";
        /// <summary>
        /// Registers the Options dependency property once for the type, before any instance reads
        /// or writes it.
        /// </summary>
        static PatternMatchingActivity()
        {
            OptionsProperty = DependencyProperty.Register(OptionsPropertyName, typeof(PatternMatchingOptions), typeof(PatternMatchingActivity), new PropertyMetadata(DependencyPropertyOptions.Metadata));
        }

        /// <summary>
        /// The Pattern Matching Options; representing all the different Regular Expression
        /// criteria to match against.
        /// </summary>
        public PatternMatchingOptions Options
        {
            get
            {
                return (PatternMatchingOptions)GetValue(OptionsProperty);
            }
            set
            {
                SetValue(OptionsProperty, value);
            }
        }

        /// <inheritdoc/>
        protected sealed override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
            PatternMatchingOptions options = Options;

            // Without a token service no pattern is evaluated, yet the activity still closes
            // normally.
            if (tokenService != null)
            {
                foreach (PatternMatchingInformation patternInfo in options.Patterns)
                {
                    // Both start as null so the catch block can record whatever was resolved
                    // before a failure; both stay null if resolving the input throws.
                    string resolvedInputData = null;
                    string pattern = null;
                    try
                    {
                        resolvedInputData = tokenService.ResolveTokens(this, patternInfo.InputData);
                        pattern = patternInfo.ResolveTokensInPattern ? tokenService.ResolveTokens(this, patternInfo.RegExp) : patternInfo.RegExp;
                        // A new module is created and disposed for each pattern, so no evaluation
                        // state carries over to the next pattern.
                        using (PatternMatchingModule module = new PatternMatchingModule())
                        {
                            module.IgnoreTimeout = true;
                            object value = module.Evaluate(pattern, resolvedInputData, patternInfo.MatchCase, patternInfo.MatchType);
                            tokenService.SetTokenValue(this, patternInfo.TokenName, value);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The failing pattern and its resolved input are attached to the
                        // exception, which is then tracked as an error; the loop goes on, so later
                        // patterns are still evaluated.
                        ex.Data["Pattern"] = pattern;
                        ex.Data["Input"] = resolvedInputData;
                        WriteDiagnosticDataToException(ex, executionContext);
                        TrackError(ex);
                    }

                }

            }
            // Closed is returned whether or not any pattern failed.
            return ActivityExecutionStatus.Closed;
        }
    }
}
