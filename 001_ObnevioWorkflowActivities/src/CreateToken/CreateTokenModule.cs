using System;
using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel;
using System.Reflection;

namespace Obnevio.Workflow.Activities.CreateToken
{
    /// <summary>
    /// Module to evaulate create token values
    /// </summary>
    public class CreateTokenModule
    {
        public object Evaluate(List<object> tokenValues)
        {
            return Evaluate(tokenValues, true);
        }

        /// <summary>
        /// If multiple values are not allowed, we will return the first value or blank if nothing was passed in, instead
        /// of returning the list.
        /// </summary>
        /// <param name="tokenValues"></param>
        /// <param name="allowMultipleValues"></param>
        /// <returns></returns>
        public object Evaluate(List<object> tokenValues, bool allowMultipleValues)
        {
            // Null and empty input are treated the same. The caller gets an empty list when
            // multiple values are allowed, and "" otherwise.
            if (tokenValues == null || tokenValues.Count == 0)
            {
                if (allowMultipleValues)
                    return new List<object>();
                else
                    return String.Empty;
            }

            // A single value is returned by itself and never wrapped in a list, even when multiple
            // values are allowed.
            if (tokenValues.Count == 1)
                return tokenValues[0];
            else
            {
                if (allowMultipleValues)
                    return tokenValues;
                else
                    return tokenValues[0];
            }
        }
    }
}
