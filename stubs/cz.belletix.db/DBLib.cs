// Stand-in for the cz.belletix.db library, which no registry serves: only the members that the
// service calls. It hands the SQL on to ADO.NET, with the provider that the connection string's
// providerName registers in the exe's config (MySqlConnector here).
using System;
using System.Data;
using System.Data.Common;

namespace cz.belletix.db
{
	public class DBLib
	{
		protected DbProviderFactory mFactory;
		protected string mConnectionString;

		/// <summary>
		/// aSchema is not used here; the connection string names the database.
		/// </summary>
		public static DBLib CreateDBLib(string aProviderName, string aSchema, string aConnectionString)
		{
			DBLib db = new DBLib();
			db.mFactory = DbProviderFactories.GetFactory(aProviderName);
			db.mConnectionString = aConnectionString;
			return db;
		}

		public void FillDataTable(DataTable aTable, string aSql, ParameterCollection aParams)
		{
			using (DbConnection conn = Open())
			{
				aTable.Load(CreateCommand(conn, aSql, aParams).ExecuteReader());
			}
		}

		public int ExecuteNonQuery(string aSql, ParameterCollection aParams)
		{
			using (DbConnection conn = Open())
			{
				return CreateCommand(conn, aSql, aParams).ExecuteNonQuery();
			}
		}

		internal DbParameter CreateParameter(string aName, DbType aType, object aValue)
		{
			DbParameter p = mFactory.CreateParameter();
			p.ParameterName = aName;
			p.DbType = aType;
			p.Value = (aValue == null) ? DBNull.Value : aValue;
			return p;
		}

		protected DbConnection Open()
		{
			DbConnection conn = mFactory.CreateConnection();
			conn.ConnectionString = mConnectionString;
			conn.Open();
			return conn;
		}

		protected DbCommand CreateCommand(DbConnection aConn, string aSql, ParameterCollection aParams)
		{
			DbCommand cmd = aConn.CreateCommand();
			cmd.CommandText = aSql;
			cmd.Parameters.AddRange(aParams.ToArray());
			return cmd;
		}
	}
}
