/*
 * Reads and writes workflow server timer rows. GetAllTimers loads every row into a
 * WorkflowServerTimerData through CreateTimerFromData. UpdateTimer saves the flags and options.
 * UpdateLastRunValues records the time, duration and message of a run. InsertTimer adds a row and
 * writes the generated id back onto the object it was given. Each call opens its own connection
 * and command, lets CommandBuilder.Timers build the statement, then binds named parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow.Database
{
    /// <summary>
    /// Used for workflow server timers. Will be used for notifications
    /// </summary>
    internal class TimerDBHelper : DbHelper
    {
        public TimerDBHelper()
        {
        }

        /// <summary>
        /// isSystemCommand is passed straight to ExecuteReader; the update and insert methods here
        /// always pass false. All rows are read into a list before the connection closes.
        /// </summary>
        public IEnumerable<WorkflowServerTimerData> GetAllTimers(bool isSystemCommand)
        {
            var resultList = new List<WorkflowServerTimerData>();

            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.Timers.BuildGetAllTimers(command);
                using (var reader = CommandExecutor.ExecuteReader(command, isSystemCommand))
                {
                    while (reader.Read())
                    {
                        var rTimer = CreateTimerFromData(reader);
                        if (rTimer != null)
                        {
                            resultList.Add(rTimer);
                        }
                    }
                }
            }

            return resultList;
        }

        internal void UpdateTimer(WorkflowServerTimerData updatedTimer)
        {
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.Timers.BuildUpdateTimer(command);
                CommandBuilder.AddParameterValue(command, "timer_flags", updatedTimer.TimerFlags);
                CommandBuilder.AddParameterValue(command, "timer_options", updatedTimer.TimerOptions);
                CommandBuilder.AddParameterValue(command, "timer_id", updatedTimer.TimerId);
                CommandExecutor.ExecuteNonQuery(command, false);
            }
        }

        internal void UpdateLastRunValues(WorkflowServerTimerData runTimer)
        {
            // Clamps a negative duration on the caller's object, so -15 is stored as 0. A null
            // duration stays null, because GetValueOrDefault gives 0, which is not below 0.
            if (runTimer.LastRunInMillseconds.GetValueOrDefault() < 0)
            {
                runTimer.LastRunInMillseconds = 0;
            }

            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.Timers.BuildUpdateTimerRun(command);
                // A null LastRun or duration is sent as DBNull.Value, so the column is set to SQL
                // NULL rather than to a default value.
                CommandBuilder.AddParameterValue(command, "last_run", runTimer.LastRun.HasValue ? (object)runTimer.LastRun.Value : DBNull.Value);
                CommandBuilder.AddParameterValue(command, "last_run_ms", runTimer.LastRunInMillseconds.HasValue ? (object)runTimer.LastRunInMillseconds.Value : DBNull.Value);
                CommandBuilder.AddParameterValue(command, "last_run_msg", runTimer.LastRunResult);
                CommandBuilder.AddParameterValue(command, "timer_id", runTimer.TimerId);
                CommandExecutor.ExecuteNonQuery(command, false);
            }
        }

        internal void InsertTimer(WorkflowServerTimerData notificationTimer)
        {
            using (DbConnection connection = CreateSqlConnection())
            using (DbCommand command = connection.CreateCommand())
            {
                CommandBuilder.Timers.BuildInsertNotificationTimer(command);
                // Enum values are bound as numbers. Flags are widened to long to match the Int64
                // that CreateTimerFromData reads back from column 3.
                CommandBuilder.AddParameterValue(command, "timer_type", (int)notificationTimer.TimerType);
                CommandBuilder.AddParameterValue(command, "timer_name", notificationTimer.TimerName);
                CommandBuilder.AddParameterValue(command, "timer_flags", (long)notificationTimer.TimerFlags);
                CommandBuilder.AddParameterValue(command, "timer_options", notificationTimer.TimerOptions);

                // The generated id is an Int32. Its direction comes from
                // CommandBuilder.GetParameterDirectionSetting instead of a fixed Output.
                var idParam = command.CreateParameter();
                idParam.DbType = DbType.Int32;
                idParam.Direction = CommandBuilder.GetParameterDirectionSetting();
                CommandBuilder.SetParameterName(idParam, "timer_id");
                idParam.Value = null;
                command.Parameters.Add(idParam);

                CommandExecutor.ExecuteNonQuery(command, false);
                // The (int) cast unboxes, so it succeeds only when the provider left a boxed Int32
                // in the parameter. DBNull or any other numeric type throws InvalidCastException.
                notificationTimer.TimerId = (int)idParam.Value;
            }
        }

        /// <summary>
        /// Column order: 0 id, 1 type as Int16, 2 name, 3 flags as Int64, 4 options, 5 last run, 6
        /// duration in ms, 7 result message. Columns 4 to 7 may be NULL.
        /// </summary>
        private WorkflowServerTimerData CreateTimerFromData(DbDataReader reader) 
        {
            var resultTimer = new WorkflowServerTimerData()
            {
                TimerId = CommandReader.GetReaderInt32(reader, 0),
                TimerType = (WorkflowServerTimerType)CommandReader.GetReaderInt16(reader, 1),
            };
            // TimerTypeRaw holds the same number as column 1, copied after the Int16 value has
            // been converted to the enum.
            resultTimer.TimerTypeRaw = (int)resultTimer.TimerType;
            resultTimer.TimerName = CommandReader.GetReaderString(reader, 2);
            resultTimer.TimerFlags = (WorkflowServerTimerFlags)CommandReader.GetReaderInt64(reader, 3);
            resultTimer.TimerOptions = CommandReader.GetReaderStringNull(reader, 4);
            resultTimer.LastRun = CommandReader.GetReaderDateTimeNull(reader, 5);
            resultTimer.LastRunInMillseconds = CommandReader.GetReaderInt64Null(reader, 6);
            resultTimer.LastRunResult = CommandReader.GetReaderStringNull(reader, 7);

            return resultTimer;
        }
    }
}
