/*
 * Stores and reads per-user folder values in the database, keyed by trustee id, a parameter type
 * and a directory provider kind. The public Get, Add and Set methods for Active Directory, Obnevio
 * and eDirectory users all funnel into two private methods. Each of those opens its own connection
 * and runs one command built by CommandBuilder. Add and Set behave identically, and the bulk
 * setters issue one command per dictionary entry.
 */
using System;
using System.Collections.Generic;
using Obnevio.Workflow.Database;

namespace Obnevio.Workflow.Runtime.DirectoryServices
{
	internal class UserParametersHelper : DbHelper
	{
		/// <summary>
		/// The numeric value is sent to the database as the parameter type, so it must not change.
		/// </summary>
		private enum UserParameterType
		{
			UserFolder = 1
		}

		/// <summary>
		/// Values run 1 to 3 in declaration order and are sent as provider_type, so inserting a
		/// member would renumber the ones after it; inside this class the nested enum hides any
		/// other UserProviderType.
		/// </summary>
		private enum UserProviderType
		{
			ActiveDirectoryProvider = 1,
			ObnevioProvider,
			EDirectoryProvider
		}

		/// <summary>
		/// Created lazily on first access to Instance; the public constructor still allows separate
		/// instances.
		/// </summary>
		private static UserParametersHelper instance;
		public UserParametersHelper()
		{
		}

		public static UserParametersHelper Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new UserParametersHelper();
				}
				return instance;
			}
		}

		public void SetActiveDirectoryUserFolders(IDictionary<Guid, string> adUserFolders)
		{
			foreach (var item in adUserFolders)
			{
				var userFolder = item.Value;
				// A null folder is stored as an empty string, which is also what GetUserFolder
				// returns when nothing is stored.
				if (userFolder == null)
				{
					userFolder = string.Empty;
				}
				// Each entry runs its own command on its own connection, so an exception part way
				// through leaves the earlier entries written.
				SetActiveDirectoryUserFolder(item.Key, userFolder);
			}
		}

		public string GetActiveDirectoryUserFolder(Guid trusteeId, bool isSystemCall)
		{
			return GetUserFolder(trusteeId, UserProviderType.ActiveDirectoryProvider, isSystemCall);
		}

		public void AddActiveDirectoryUserFolder(Guid trusteeId, string userFolder)
		{
			// Identical to SetActiveDirectoryUserFolder; both go through the same set command.
			SetUserParameter(trusteeId, userFolder, UserParameterType.UserFolder, UserProviderType.ActiveDirectoryProvider);
		}

		public void SetActiveDirectoryUserFolder(Guid trusteeId, string userFolder)
		{
			SetUserParameter(trusteeId, userFolder, UserParameterType.UserFolder, UserProviderType.ActiveDirectoryProvider);
		}

		public void AddObnevioDirectoryUserFolder(Guid trusteeId, string userFolder)
		{
			SetUserParameter(trusteeId, userFolder, UserParameterType.UserFolder, UserProviderType.ObnevioProvider);
		}

		public void SetObnevioDirectoryUserFolder(Guid trusteeId, string userFolder)
		{
			SetUserParameter(trusteeId, userFolder, UserParameterType.UserFolder, UserProviderType.ObnevioProvider);
		}

		public string GetObnevioDirectoryUserFolder(Guid trusteeId, bool isSystemCall)
		{
			return GetUserFolder(trusteeId, UserProviderType.ObnevioProvider, isSystemCall);
		}

		public void SetEDirectoryUserFolders(IDictionary<Guid, string> adUserFolders)
		{
			foreach (var item in adUserFolders)
			{
				var userFolder = item.Value;
				// Same null-to-empty conversion as the Active Directory bulk setter.
				if (userFolder == null)
				{
					userFolder = string.Empty;
				}
				SetEDirectoryUserFolder(item.Key, userFolder);
			}
		}

		public string GetEDirectoryUserFolder(Guid trusteeId, bool isSystemCall)
		{
			return GetUserFolder(trusteeId, UserProviderType.EDirectoryProvider, isSystemCall);
		}

		public void AddEDirectoryUserFolder(Guid trusteeId, string userFolder)
		{
			SetUserParameter(trusteeId, userFolder, UserParameterType.UserFolder, UserProviderType.EDirectoryProvider);
		}

		public void SetEDirectoryUserFolder(Guid trusteeId, string userFolder)
		{
			SetUserParameter(trusteeId, userFolder, UserParameterType.UserFolder, UserProviderType.EDirectoryProvider);
		}

		private string GetUserFolder(Guid trusteeId, UserProviderType providerType, bool isSystemCall)
		{
			using (var connection = this.CreateSqlConnection())
			using (var command = connection.CreateCommand())
			{
				CommandBuilder.ExternalObjects.BuildGetUserFolderCommand(command);
				CommandBuilder.AddParameterValue(command, "trustee_id", trusteeId);
				CommandBuilder.AddParameterValue(command, "type", UserParameterType.UserFolder);
				CommandBuilder.AddParameterValue(command, "provider_type", providerType);

				// isSystemCall is forwarded unchanged to ExecuteScalar; the write path always
				// passes false.
				var result = CommandExecutor.ExecuteScalar(command, isSystemCall);
				// No matching row and a database null both come back as an empty string.
				if (result == null || result is DBNull)
				{
					return string.Empty;
				}

				// A scalar that is not a string yields null through the as-cast.
				return result as string;
			}
		}

		/// <summary>
		/// Shared by every Add and Set method; in the shown callers the parameter type is always
		/// UserFolder.
		/// </summary>
		private void SetUserParameter(Guid trusteeId, string parameterValue
			, UserParameterType parameterType, UserProviderType providerType)
		{
			using (var connection = this.CreateSqlConnection())
			using (var command = connection.CreateCommand())
			{
				CommandBuilder.ExternalObjects.BuildSetUserParameterCommand(command);
				CommandBuilder.AddParameterValue(command, "trustee_id", trusteeId);
				CommandBuilder.AddParameterValue(command, "parameter_value", parameterValue);
				CommandBuilder.AddParameterValue(command, "provider_type", providerType);
				CommandBuilder.AddParameterValue(command, "parameter_type", parameterType);
				CommandExecutor.ExecuteNonQuery(command, false);
			}
		}
	}
}
