using System;
using System.Collections.Generic;
using System.Linq;

using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.Web.WebForm
{
    /// <summary>
    /// Utilities class for validating file tokens.
    /// </summary>
    public static class FileTokenUtilities
    {
        /// <summary>
        /// Determines if the field contains a file token or not.
        /// </summary>
        /// <param name="field">The field to test if it contains a file.</param>
        /// <param name="firstFileToken">The first file token found, or null if there is none.</param>
        /// <returns>The number of file tokens found in the given field</returns>
        public static int IsFileField(TokenTextboxWithMenu field, out Tuple<TokenParserMatch, TokenMetaTypes> firstFileToken)
        {
            // A token counts as a file token when its meta type has the File flag set, whatever
            // other flags it also has.
            IEnumerable<Tuple<TokenParserMatch, TokenMetaTypes>> parsedTokens = field.GetParsedTokens();
            IEnumerable<Tuple<TokenParserMatch, TokenMetaTypes>> fileTokens = parsedTokens.Where((token) => ((TokenMetaTypes.File & token.Item2) == TokenMetaTypes.File));
            // Count() runs the query again each time it is called; the result is null when there
            // is no file token.
            firstFileToken = fileTokens.Count() > 0 ? fileTokens.First() : null;
            return fileTokens.Count();
        }

        /// <summary>
        /// Determines if the field is a valid file token textbox.
        /// </summary>
        /// <param name="field">The value of the field.</param>
        /// <param name="isFile">Outputs whether or not the field is a file.</param>
        /// <returns>If the field contains an invalid file token it will return an error message containing the culture specific error message to display. Otherwise, this method returns string.Empty.</returns>
        public static string IsValidFileTokenField(TokenTextboxWithMenu field, out bool isFile)
        {
            isFile = false;
            Tuple<TokenParserMatch, TokenMetaTypes> firstFileToken;
            var fileTokenCount = IsFileField(field, out firstFileToken);
            // A field holding a file token must contain exactly "%(name)" of the first file token
            // and nothing else; any surrounding text, or a second token, gives the error message.
            if (fileTokenCount > 0 && !string.Equals(field.Value, string.Format("%({0})", firstFileToken.Item1.TokenName)))
            {
                return string.Format(Resources.HttpWebForm_Validation_FileTokenNotAlone, firstFileToken.Item1.TokenName);
            }
            else if (fileTokenCount == 1)
            {
                // isFile is true only when there is exactly one file token and it stands alone; an
                // empty string return means the field is valid.
                isFile = true;
                return string.Empty;
            }

            return string.Empty;
        }
    }
}
