/*
 * Builds the summary text for a TrackTokenOptions value: a single token-manager line when
 * TrackTokenManager is set, otherwise a list header followed by one bullet line per configured
 * token.
 */
using System;
using System.IO;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using Obnevio.Serialization;
using Obnevio.ComponentModel;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Tracking.UI;
using Obnevio.Collections;

namespace Obnevio.Workflow.Activities.Tracking
{
  /// <summary>
  /// This is an attribute class that is used to generate help topics in the Help
  /// Activity File.
  /// </summary>
  public class TrackTokenOptionsSummaryAttribute : SummaryGenerationAttribute
  {
    /// <summary>
    /// Generates the Help Topic.
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public override string GetSummary( ActivitySummaryContext context )
    {
      // A value of any other type, or null, makes the cast yield null, so the method returns an
      // empty summary.
      TrackTokenOptions options = context.Value as TrackTokenOptions;
      
      if( options != null )
      {
        StringBuilder listBuffer = new StringBuilder();
        // With the token manager tracked, the Tokens list is left out of the summary.
        if( options.TrackTokenManager )
          listBuffer.Append( Resources.TrackDataActivity_Summary_ReportToken );
        else
        {
          listBuffer.Append( Resources.TrackDataActivity_Summary_List );

          foreach( String token in options.Tokens )
          {
            string trackTokenName = token;
            List<TokenParserMatch> allMatches = TokenParser.RetrieveTokens( token );
            // A string holding exactly one token shows just that token's name, as
            // TrackTokenActivity.Execute names it when tracking; zero or several matches keep the
            // raw string.
            if( allMatches.Count == 1 )
              trackTokenName = allMatches[0].TokenName;

            listBuffer.AppendBulletLine( trackTokenName, false );
          }
        }

        return listBuffer.ToString();
      }

      return string.Empty;
    }
  }
}
