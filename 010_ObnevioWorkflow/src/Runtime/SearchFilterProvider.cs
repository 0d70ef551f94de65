/*
 * Saves, lists, reads and deletes saved search filters in a database, choosing the Oracle or the
 * default database setting when the object is constructed. Each public operation opens its own
 * connection and command, lets CommandBuilder.SearchFilters supply the statement, binds values by
 * parameter name and runs it through CommandExecutor, so no state is kept between calls. The list
 * queries return light FilterInfo items read by column position, while GetFilter reads a full
 * Filter by column name. Serialize writes a filter's options as XML text, and GetFilter hands that
 * same text back to Filter.CreateFilter.
 */
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Database;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Security.Principal;

namespace Obnevio.Workflow.Runtime
{
    internal class SearchFilterProvider : DbHelper
    {
        /// <summary>
        /// The database setting is fixed for the life of the instance: SR.SearchDatabaseOracle when
        /// CommandBuilder.UsingOracleDb is true, otherwise SR.SearchDatabase.
        /// </summary>
        public SearchFilterProvider() :
            base(CommandBuilder.UsingOracleDb ?
            SR.SearchDatabaseOracle :
            SR.SearchDatabase)
        {
        }

        /// <summary>
        /// Returns every stored filter with no author restriction.
        /// </summary>
        internal FilterInfo[] GetFilters()
        {
            return GetAllFilters();
        }

        /// <summary>
        /// The string form of the identity's user security identifier is used as the author id, so
        /// it matches filters saved with that value in AuthorId.
        /// </summary>
        internal FilterInfo[] GetFilters(WindowsIdentity winIdentity)
        {
            return GetUserFilters(winIdentity.User.Value);
        }

        internal FilterInfo[] GetFilters(string userId, string user)
        {
            return GetUserFilters(userId);
        }

        /// <summary>
        /// The filter's Guid is bound as the id parameter of the remove statement.
        /// </summary>
        public void RemoveFilter(Guid filterId)
        {
            using (var connection = CreateSqlConnection())
            using (var command = connection.CreateCommand())
            {
                CommandBuilder.SearchFilters.BuildRemoveFilterCommand(command);
                CommandBuilder.AddParameterValue(command, "id", filterId, CommandBuilder.OracleProxyType.None);
                CommandExecutor.ExecuteNonQuery(command, false);
            }
        }

        public Filter GetFilter(Guid filterId)
        {
            using (var connection = CreateSqlConnection())
            using (var command = connection.CreateCommand())
            {
                CommandBuilder.SearchFilters.BuildGetFilterCommand(command);
                CommandBuilder.AddParameterValue(command, "id", filterId, CommandBuilder.OracleProxyType.None);
                using (var reader = CommandExecutor.ExecuteReader(command, false))
                {
                    // Only the first row is used; when no row matches, the method returns null, so
                    // callers must check for it.
                    if (reader.Read())
                    {
                        // Columns are looked up by name, so this read does not depend on column
                        // order in the select statement.
                        int ordinal = reader.GetOrdinal("filter_name");
                        string filterName = CommandReader.GetReaderString(reader, ordinal);
                        ordinal = reader.GetOrdinal("author_name");
                        string authorName = CommandReader.GetReaderString(reader, ordinal);
                        ordinal = reader.GetOrdinal("is_public");
                        bool isPublic = CommandReader.GetReaderBoolean(reader, ordinal);
                        ordinal = reader.GetOrdinal("filter_options");
                        string filterOptions = CommandReader.GetReaderString(reader, ordinal);
                        ordinal = reader.GetOrdinal("author_id");
                        string authorId = CommandReader.GetReaderString(reader, ordinal);
                        // The id given to the new Filter is the argument rather than a value read
                        // from the row.
                        return Filter.CreateFilter(filterName, authorName, authorId, isPublic, filterId, filterOptions);
                    }
                    return null;
                }
            }
        }

        private FilterInfo[] GetAllFilters()
        {
            List<FilterInfo> filters = new List<FilterInfo>();
            using (var connection = CreateSqlConnection())
            using (var command = connection.CreateCommand())
            {
                CommandBuilder.SearchFilters.BuildGetAllFilters(command);
                using (var reader = CommandExecutor.ExecuteReader(command, false))
                {
                    // Rows are read until the reader is exhausted; an empty result yields an empty
                    // array, not null.
                    while (reader.Read())
                    {
                        FilterInfo filter = ReadFilterInfoFromReader(reader);
                        filters.Add(filter);
                    }
                }
            }
            return filters.ToArray();
        }

        private FilterInfo[] GetUserFilters(string userId)
        {
            List<FilterInfo> filters = new List<FilterInfo>();
            using (var connection = CreateSqlConnection())
            using (var command = connection.CreateCommand())
            {
                CommandBuilder.SearchFilters.BuildGetUserFiltersCommand(command);
                // The author_id parameter matches the value Serialize stores from item.AuthorId.
                CommandBuilder.AddParameterValue(command, "author_id", userId, CommandBuilder.OracleProxyType.None);
                using (var reader = CommandExecutor.ExecuteReader(command, false))
                {
                    while (reader.Read())
                    {
                        FilterInfo filter = ReadFilterInfoFromReader(reader);
                        filters.Add(filter);
                    }
                }
            }
            return filters.ToArray();
        }

        private FilterInfo ReadFilterInfoFromReader(DbDataReader reader)
        {
            // Columns are read by position: column 0 must hold the filter Guid and column 1 its
            // name, in both list queries that call this.
            return FilterInfo.Create(CommandReader.GetReaderString(reader, 1), CommandReader.GetReaderGuid(reader, 0));
        }

        public void Serialize(Filter item)
        {
            using (var connection = CreateSqlConnection())
            using (var command = connection.CreateCommand())
            {
                // The options are converted to XML first; this text becomes filter_options and is
                // what GetFilter later passes to Filter.CreateFilter.
                var filterOptions = item.Options.SaveXml();
                CommandBuilder.SearchFilters.BuildInsertFilterCommand(command);
                CommandBuilder.AddParameterValue(command, "filter_id", item.FilterId, CommandBuilder.OracleProxyType.None);
                CommandBuilder.AddParameterValue(command, "filter_name", item.Name, CommandBuilder.OracleProxyType.None);
                CommandBuilder.AddParameterValue(command, "author_id", item.AuthorId, CommandBuilder.OracleProxyType.None);
                CommandBuilder.AddParameterValue(command, "author_name", item.AuthorName, CommandBuilder.OracleProxyType.None);
                // The flag is stored as 1 or 0 and read back through
                // CommandReader.GetReaderBoolean.
                CommandBuilder.AddParameterValue(command, "is_public", item.PublicFilter ? 1 : 0, CommandBuilder.OracleProxyType.None);
                CommandBuilder.AddParameterValue(command, "filter_options", filterOptions, CommandBuilder.OracleProxyType.None);

                CommandExecutor.ExecuteNonQuery(command, false);
            }
        }
    }
}
