/*
 * Base for numbered database upgrade steps run against an open SQLite connection. Update stores
 * the connection, runs the subclass's DoUpdate, then writes DbVersion into the Version table. The
 * connection is cleared afterwards even on failure, so the protected query helpers work only while
 * Update is running.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Reflection;
using log4net;

namespace Suite.ServiceAgent.ExperimentUpdates
{
	internal abstract class APackage
	{
		/// <summary>
		/// Set only for the duration of Update and null outside it, which makes both helpers throw.
		/// </summary>
		private SQLiteConnection _currentConnection;
		public int DbVersion { get; private set; }
		protected abstract void DoUpdate();		
		protected APackage(int dbVersion)
		{
			DbVersion = dbVersion;			
		}
			
		public void Update(SQLiteConnection connection)
		{
			try
			{
				_currentConnection = connection;
				DoUpdate();
				// Runs only when DoUpdate finished without throwing, so a failed step leaves the
				// stored version unchanged.
				UpdateVersion();
			}
			finally
			{
				_currentConnection = null;
			}	
		}
		protected bool ExecuteNonQuery(string commandText)
		{
			return ExecuteNonQuery(commandText, new SQLiteParameter[0]);
		}
		protected bool ExecuteNonQuery(string commandText, params SQLiteParameter[] parameters)
		{
			if(_currentConnection == null)
			{
				throw new Exception("Unexpected state");
			}

			// Never returns false: a failing command is logged with its text and rethrown.
			bool executed = false;
			using (var cmd = _currentConnection.CreateCommand())
			{
				cmd.CommandText = commandText;
				if (parameters != null)
				{
					cmd.Parameters.AddRange(parameters);
				}
				try
				{
					cmd.ExecuteNonQuery();
					executed = true;
				}
				catch(Exception ex)
				{					
					Log.Error($"Error execution sql command '{commandText}': {ex.Message}");
					throw;					
				}
			}
			return executed;
		}
		protected IEnumerable<TEntity> ExecuteQuery<TEntity>(string commandText) where TEntity : new()
		{
			if(_currentConnection == null)
			{
				throw new Exception("Unexpected state");
			}
			using (SQLiteCommand cmd = _currentConnection.CreateCommand())
			{
				cmd.CommandText = commandText;
				EntityFiller<TEntity> entFiller = new EntityFiller<TEntity>();

				using (SQLiteDataReader reader = cmd.ExecuteReader())
				{
					return entFiller.Fill(reader);
				}
			}
		}

		private void UpdateVersion()
		{
			// Overwrites every row of Version, e.g. DbVersion 10 gives DatabaseVersion = 10.
			string commandText = $"UPDATE Version SET DatabaseVersion = {DbVersion}";
			this.ExecuteNonQuery(commandText);
		}
		private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
