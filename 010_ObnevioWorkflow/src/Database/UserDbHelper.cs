/*
 * Reads and writes server_security rows and server_security_object rows. A server_security row
 * gives a trustee, keyed by its SID string, a name, a group flag and a permission bitmask; the
 * object rows list the external objects linked to a trustee. Every method opens its own connection
 * through CreateSqlConnection and runs its commands through CommandExecutor with ForSystemCalls.
 * SIDs are stored in string form but held in binary form in WorkflowUserInformation.Sid. Read
 * converts stored strings to binary, and Execute and SetUserEORights convert binary to strings.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Security.Principal;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Database
{
    /// <summary>
    /// The workflow server's security: the trustees (users and groups) that hold rights on the
    /// server, kept in the server_security table.
    /// </summary>
    public class UserDbHelper : DbHelper
    {
        public UserDbHelper() : base(true)
        {
        }

        public WorkflowUserInformation GetUser(SecurityIdentifier sid)
        {
            // The sid column is matched against the SID's string form; an unknown SID gives an
            // empty list and so null.
            List<WorkflowUserInformation> users = Read("select sid, name, is_group, permissions from server_security where sid = @sid", sid.Value);
            return users.Count == 0 ? null : users[0];
        }

        public List<WorkflowUserInformation> GetAllUsers()
        {
            // A null sid makes Read bind no parameter, since this query uses none.
            return Read("select sid, name, is_group, permissions from server_security order by name", null);
        }

        /// <summary>The groups of the server's security that the principal is a member of.</summary>
        public List<WorkflowUserInformation> GetAllGroupsUserIsIn(IPrincipal principal)
        {
            // Every trustee is loaded and filtered in memory. A row counts only when it is a group
            // with a non-empty name and the principal is in the role of that name.
            return GetAllUsers().FindAll(user => user.IsGroup() && !string.IsNullOrEmpty(user.Name) && principal.IsInRole(user.Name));
        }

        public void SetUser(WorkflowUserInformation user)
        {
            // Upsert keyed on sid: a new SID inserts a row, and an existing one has its name,
            // group flag and permissions overwritten, so saving twice leaves one row.
            Execute("insert into server_security (sid, name, is_group, permissions) values (@sid, @name, @is_group, @permissions) "
                + "on conflict (sid) do update set name = excluded.name, is_group = excluded.is_group, permissions = excluded.permissions", user);
        }

        public void DeleteUser(WorkflowUserInformation user)
        {
            // Execute binds all four parameters, and this statement uses only @sid.
            Execute("delete from server_security where sid = @sid", user);
        }

        /// <summary>The trustee's rights with the external objects whose access list holds it (server_security_object).</summary>
        public WorkflowPermission GetUserEORights(SecurityIdentifier sid)
        {
            WorkflowUserInformation user = GetUser(sid);
            // A trustee with no row gets an empty WorkflowPermission, so the result is never null.
            WorkflowPermission permission = user == null ? new WorkflowPermission() : user.Permission;
            // Any objects the permission already held are discarded; only the rows read below
            // remain.
            permission.ACLObjects = new List<int>();
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = "select object_id from server_security_object where sid = @sid order by object_id";
                CommandBuilder.AddParameterValue(command, "sid", sid.Value);
                // Rows are ordered by object_id, so ACLObjects comes out ascending.
                using (DbDataReader reader = CommandExecutor.ExecuteReader(command, ForSystemCalls))
                {
                    while (reader.Read())
                    {
                        permission.ACLObjects.Add(CommandReader.GetReaderInt32(reader, 0));
                    }
                }
            }
            return permission;
        }

        /// <summary>Sets the trustee, then replaces its external objects with those of its permission.</summary>
        public void SetUserEORights(WorkflowUserInformation user)
        {
            // SetUser runs on its own connection first; only the delete and inserts below share
            // the transaction.
            SetUser(user);
            // user.Sid holds the binary form, which is turned into the string form the sid column
            // stores.
            string sid = new SecurityIdentifier(user.Sid, 0).Value;
            using (DbConnection connection = CreateSqlConnection())
            {
                connection.Open();
                using (DbTransaction transaction = connection.BeginTransaction())
                {
                    // Deleting and reinserting in one transaction replaces the whole list at once.
                    // Disposing the transaction without Commit rolls both back, and a null
                    // ACLObjects just clears the list.
                    ExecuteObject(transaction, "delete from server_security_object where sid = @sid", sid, null);
                    foreach (int objectId in user.Permission.ACLObjects ?? new List<int>())
                    {
                        ExecuteObject(transaction, "insert into server_security_object (sid, object_id) values (@sid, @object_id)", sid, objectId);
                    }
                    transaction.Commit();
                }
            }
        }

        private void ExecuteObject(DbTransaction transaction, string sql, string sid, int? objectId)
        {
            using (DbCommand command = transaction.Connection.CreateCommand())
            {
                // ADO.NET needs the command tied to the connection's open transaction before it
                // runs on it.
                command.Transaction = transaction;
                command.CommandText = sql;
                CommandBuilder.AddParameterValue(command, "sid", sid);
                // The delete passes null and so binds only @sid.
                if (objectId.HasValue)
                {
                    CommandBuilder.AddParameterValue(command, "object_id", objectId.Value);
                }
                CommandExecutor.ExecuteNonQuery(command, ForSystemCalls);
            }
        }

        private List<WorkflowUserInformation> Read(string sql, string sid)
        {
            var users = new List<WorkflowUserInformation>();
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                if (sid != null)
                {
                    CommandBuilder.AddParameterValue(command, "sid", sid);
                }
                using (DbDataReader reader = CommandExecutor.ExecuteReader(command, ForSystemCalls))
                {
                    while (reader.Read())
                    {
                        // Columns are read by position in the select order: sid, name, is_group,
                        // permissions.
                        users.Add(new WorkflowUserInformation
                        {
                            Sid = Binary(new SecurityIdentifier(CommandReader.GetReaderString(reader, 0))),
                            Name = CommandReader.GetReaderStringNull(reader, 1),
                            Permission = new WorkflowPermission
                            {
                                IsGroup = CommandReader.GetReaderBoolean(reader, 2),
                                Permissions = (WorkflowServerPermissionTypes)CommandReader.GetReaderInt32(reader, 3),
                            },
                        });
                    }
                }
            }
            return users;
        }

        private static byte[] Binary(SecurityIdentifier sid)
        {
            // BinaryLength sizes the array exactly. Example: a SID with five subauthorities takes
            // 8 + 4×5 = 28 bytes.
            byte[] binary = new byte[sid.BinaryLength];
            sid.GetBinaryForm(binary, 0);
            return binary;
        }

        private void Execute(string sql, WorkflowUserInformation user)
        {
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                CommandBuilder.AddParameterValue(command, "sid", new SecurityIdentifier(user.Sid, 0).Value);
                // A null name is bound as DBNull, so the column gets SQL NULL.
                CommandBuilder.AddParameterValue(command, "name", (object)user.Name ?? System.DBNull.Value);
                CommandBuilder.AddParameterValue(command, "is_group", user.IsGroup());
                CommandBuilder.AddParameterValue(command, "permissions", (int)user.Permission.Permissions);
                CommandExecutor.ExecuteNonQuery(command, ForSystemCalls);
            }
        }
    }
}
