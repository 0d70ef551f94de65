/*
 * Stores and reads instance queue rows. Each method opens its own connection with
 * CreateSqlConnection, lets CommandBuilder.InstanceQueues supply the statement, binds named
 * parameters and runs the command through CommandExecutor. Registration returns the caller's
 * values together with the id the database generated, read back from an output parameter. Read
 * methods map each row through CreateQueueDataFromReader, whose fixed column positions must match
 * the select built by the corresponding BuildGet call. The includeData flag goes both to the
 * command builder and to the mapper, so the data column is read only when it was requested.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Database
{
    internal class InstanceQueueDBHelper : DbHelper, IInstanceQueueDBAccessor
    {
        #region IInstanceQueueDBAccessor Members

        /// <summary>
        /// The returned object is filled from the arguments before the insert, and only QueueId is
        /// added afterwards. workflowId is bound to the insert but is not copied onto the returned
        /// object.
        /// </summary>
        public InstanceQueueData RegisterInstanceQueue(int workflowId, Guid instanceId, Guid queueName, string activityName, string queueType, string queueData, DateTime? expirationTime, int flags)
        {
            InstanceQueueData queueDataObject = new InstanceQueueData();
            queueDataObject.InstanceId = instanceId;
            queueDataObject.QueueName = queueName;
            queueDataObject.ActivityName = activityName;
            queueDataObject.Type = queueType;
            queueDataObject.QueueData = queueData;
            queueDataObject.ExpirationTime = expirationTime;
            queueDataObject.QueueFlags = flags;


            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.InstanceQueues.BuildInsertInstanceQueue(command);

                CommandBuilder.AddParameterValue(command, "workflow_id", workflowId);
                CommandBuilder.AddParameterValue(command, "instance_id", instanceId);
                CommandBuilder.AddParameterValue(command, "queue_name", queueName);
                CommandBuilder.AddParameterValue(command, "activity_name", activityName);
                CommandBuilder.AddParameterValue(command, "queue_type", queueType);
                // A missing expiration time is sent as DBNull.Value, which ADO.NET uses to mean
                // SQL NULL.
                CommandBuilder.AddParameterValue(command, "expiration_time", expirationTime.HasValue ? (object)expirationTime.Value : DBNull.Value);
                CommandBuilder.AddParameterValue(command, "flags", flags);
                CommandBuilder.AddParameterValue(command, "data", queueData);

                // The id parameter is built by hand rather than through AddParameterValue because
                // it is an Int64 output with no input value.
                DbParameter idParam = command.CreateParameter();
                idParam.DbType = DbType.Int64;
                idParam.Direction = System.Data.ParameterDirection.Output;
                CommandBuilder.SetParameterName(idParam, "id");
                idParam.Value = null;
                command.Parameters.Add(idParam);

                CommandExecutor.ExecuteNonQuery(command, false);
                // Reads the value the statement wrote into the output parameter. Convert.ToInt64
                // turns a plain null into 0 and throws InvalidCastException on DBNull.
                queueDataObject.QueueId = Convert.ToInt64(idParam.Value);
            }

            return queueDataObject;
        }

        /// <summary>
        /// Removes the single queue row with this id.
        /// </summary>
        public void DeleteInstanceQueue(long queueId)
        {
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.InstanceQueues.BuildDeleteInstanceQueue(command);
                CommandBuilder.AddParameterValue(command, "id", queueId);

                CommandExecutor.ExecuteNonQuery(command, true);
            }
        }

        /// <summary>
        /// Removes every queue row belonging to the instance, whatever its workflow or queue name.
        /// </summary>
        public void DeleteInstanceQueueForInstanceId(Guid instanceId)
        {
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.InstanceQueues.BuildDeleteInstanceQueueForInstanceId(command);
                CommandBuilder.AddParameterValue(command, "instance_id", instanceId);

                CommandExecutor.ExecuteNonQuery(command, true);
            }
        }

        /// <summary>
        /// All rows are copied into a list before returning, so the reader and connection are
        /// already closed when the caller enumerates the result. No match gives an empty list, not
        /// null.
        /// </summary>
        public IEnumerable<InstanceQueueData> GetInstanceQueuesForWorkflowId(int workflowId, bool includeData)
        {
            List<InstanceQueueData> queueDataList = new List<InstanceQueueData>();
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.InstanceQueues.BuildGetInstanceQueuesForWorkflowId(command, includeData);
                CommandBuilder.AddParameterValue(command, "workflow_id", workflowId);

                using (var reader = CommandExecutor.ExecuteReader(command, false))
                {
                    while (reader.Read())
                    {
                        InstanceQueueData queueData = CreateQueueDataFromReader(reader, includeData);
                        queueDataList.Add(queueData);
                    }
                }
            }

            return queueDataList;
        }

        /// <summary>
        /// Works like GetInstanceQueuesForWorkflowId but filters on the instance id instead.
        /// </summary>
        public IEnumerable<InstanceQueueData> GetInstanceQueuesForInstanceId(Guid instanceId, bool includeData)
        {
            List<InstanceQueueData> queueDataList = new List<InstanceQueueData>();
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.InstanceQueues.BuildGetInstanceQueuesForInstanceId(command, includeData);
                CommandBuilder.AddParameterValue(command, "instance_id", instanceId);

                using (var reader = CommandExecutor.ExecuteReader(command, false))
                {
                    while (reader.Read())
                    {
                        InstanceQueueData queueData = CreateQueueDataFromReader(reader, includeData);
                        queueDataList.Add(queueData);
                    }
                }
            }
            return queueDataList;
        }

        /// <summary>
        /// Maps only the first row. Returning from inside the using blocks still disposes the
        /// reader, command and connection. No matching row gives null.
        /// </summary>
        public InstanceQueueData GetInstanceQueue(long queueId, bool includeData)
        {
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.InstanceQueues.BuildGetInstanceQueue(command, includeData);
                CommandBuilder.AddParameterValue(command, "id", queueId);

                using (var reader = CommandExecutor.ExecuteReader(command, false))
                {
                    if (reader.Read())
                    {
                        return CreateQueueDataFromReader(reader, includeData);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reads by position: 0 id, 1 workflow id, 2 instance id, 3 queue name, 4 activity, 5
        /// timestamp, 6 type, 7 expiration, 8 flags, and 9 data when present.
        /// </summary>
        private InstanceQueueData CreateQueueDataFromReader(DbDataReader reader, bool includedData)
        {
            InstanceQueueData queueData = new InstanceQueueData();
            queueData.QueueId = CommandReader.GetReaderInt64(reader, 0);
            queueData.WorkflowId = CommandReader.GetReaderInt32(reader, 1);
            queueData.InstanceId = CommandReader.GetReaderGuid(reader, 2);
            queueData.QueueName = CommandReader.GetReaderGuid(reader, 3);
            queueData.ActivityName = CommandReader.GetReaderString(reader, 4);
            queueData.Timestamp = CommandReader.GetReaderDateTime(reader, 5);
            queueData.Type = CommandReader.GetReaderString(reader, 6);
            // The nullable reader keeps a NULL expiration as null instead of a default DateTime.
            queueData.ExpirationTime = CommandReader.GetReaderDateTimeNull(reader, 7);
            queueData.QueueFlags = CommandReader.GetReaderInt32(reader, 8);

            // Column 9 exists only in commands built with includeData. When the flag is false,
            // QueueData keeps its default value.
            if (includedData)
            {
                queueData.QueueData = CommandReader.GetReaderStringNull(reader, 9);
            }
            return queueData;
        }
        #endregion
    }
}
