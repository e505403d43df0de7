// Part of the cz.belletix.db stand-in: the values of one statement's @-named parameters.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace cz.belletix.db
{
	public class ParameterCollection : List<DbParameter>
	{
		protected DBLib mDb;

		public ParameterCollection(DBLib aDb)
		{
			mDb = aDb;
		}

		public void AddInt(string aName, int aValue)
		{
			Add(mDb.CreateParameter(aName, DbType.Int32, aValue));
		}

		public void AddLong(string aName, long aValue)
		{
			Add(mDb.CreateParameter(aName, DbType.Int64, aValue));
		}

		public void AddDateTime(string aName, DateTime aValue)
		{
			Add(mDb.CreateParameter(aName, DbType.DateTime, aValue));
		}

		/// <summary>
		/// A null string goes to the database as NULL.
		/// </summary>
		public void AddString(string aName, string aValue)
		{
			Add(mDb.CreateParameter(aName, DbType.String, aValue));
		}
	}
}
