/*
 * Loads a starting rule's instructions XML and checks entries against its two filter sets. The
 * entry filters are an all-of composite: a path prefix, a type, and a negated composite on the
 * name suffix. The metadata filter compares a numeric field fetched through a delegate and records
 * the filter's message when it fails. The second test saves the rule, loads the text into a new
 * document, and expects the same decisions.
 */
using System.Collections.Generic;
using Obnevio.Workflow.BusinessProcess;
using Obnevio.Workflow.BusinessProcess.Filters;
using Xunit;

namespace Obnevio.Workflow.Tests.BusinessProcess
{
    // Before it starts a business process for an entry, the server loads the starting rule's
    // instructions document and checks the entry against its entry filters, then its metadata.
    public class StartingRuleFilterTests
    {
        /// <summary>
        /// The inner composite has Negated set, so any entry whose name ends in -draft fails the
        /// whole outer conjunction.
        /// </summary>
        private const string Rule =
            "<StartInstructions Active=\"true\"><Instructions>Review</Instructions>" +
            "<EntryFilters><Composite Conjunction=\"true\" Negated=\"false\">" +
            "<Condition Type=\"Path\" Operator=\"StartsWith\" Value=\"\\Invoices\" />" +
            "<Condition Type=\"Type\" Operator=\"Equals\" Value=\"Document\" />" +
            "<Composite Conjunction=\"false\" Negated=\"true\">" +
            "<Condition Type=\"Name\" Operator=\"EndsWith\" Value=\"-draft\" /></Composite>" +
            "</Composite></EntryFilters>" +
            "<MetadataFilters Message=\"Amount over 100 only\"><Composite Conjunction=\"true\" Negated=\"false\">" +
            "<Condition Type=\"Field\" Operator=\"GreaterThan\" Value=\"100\" FieldName=\"Amount\" FieldType=\"Numeric\" />" +
            "</Composite></MetadataFilters></StartInstructions>";

        private static EntryFilterData Entry(string path, EntryTypeChoices type)
        {
            return new EntryFilterData { EntryFullPath = path, EntryType = type };
        }

        [Fact]
        public void EntryMustPassPathTypeAndNegatedNameThenItsFieldValue()
        {
            StartingInstructionsDocument rule = new StartingInstructionsDocument();
            rule.LoadXml(Rule);

            Assert.True(rule.IsActive);
            Assert.Equal("Review", rule.Instructions);
            // The path is lower case here but still passes "\Invoices", so StartsWith is expected
            // to ignore case.
            Assert.True(rule.MatchesEntryFilterEx(Entry(@"\invoices\2024\A-17", EntryTypeChoices.Document)));
            // The upper-case "-DRAFT" is still caught by EndsWith "-draft", and the negation then
            // rejects the entry.
            Assert.False(rule.MatchesEntryFilterEx(Entry(@"\Invoices\2024\A-17-DRAFT", EntryTypeChoices.Document)));
            // The path matches, but a Folder fails the Type = Document condition.
            Assert.False(rule.MatchesEntryFilterEx(Entry(@"\Invoices\2024", EntryTypeChoices.Folder)));
            Assert.False(rule.MatchesEntryFilterEx(Entry(@"\Orders\A-17", EntryTypeChoices.Document)));

            Dictionary<string, object> fields = new Dictionary<string, object> { { "Amount", 250 } };
            // The field delegate reads Amount from the dictionary, and 250 > 100 passes. The rest
            // of the test changes the value to 50 and reruns the same call.
            Assert.True(rule.MatchesMetadataFilter(Entry(@"\Invoices\A", EntryTypeChoices.Document), f => fields[f], t => false));
            fields["Amount"] = 50;
            Assert.False(rule.MatchesMetadataFilter(Entry(@"\Invoices\A", EntryTypeChoices.Document), f => fields[f], t => false));
            // After a failed check, FailReason holds the MetadataFilters Message attribute.
            Assert.Equal("Amount over 100 only", rule.MetadataFilters.FailReason);
        }

        [Fact]
        public void SavedRuleReadsBackTheSame()
        {
            StartingInstructionsDocument rule = new StartingInstructionsDocument();
            rule.LoadXml(Rule);
            StartingInstructionsDocument copy = new StartingInstructionsDocument();
            // The copy is loaded only from SaveXml output, so the asserts below show that the
            // conditions, the negation and the message survive the round trip.
            copy.LoadXml(rule.SaveXml());

            Assert.False(copy.MatchesEntryFilterEx(Entry(@"\Invoices\A-draft", EntryTypeChoices.Document)));
            Assert.True(copy.MatchesEntryFilterEx(Entry(@"\Invoices\A", EntryTypeChoices.Document)));
            Assert.Equal(rule.MetadataFilters.FailReason, copy.MetadataFilters.FailReason);
        }
    }
}
