/*
 * Wraps one SQLite connection to a database file in the personal folder and creates the file if it
 * is absent. Each table operation goes through a single lock, so calls from different threads run
 * one at a time. Every method returns the integer result of the matching sqlite-net call.
 */
using System;
using System.IO;
using Lib.Common;
using Lib.Common.Settings;
using SQLite;

namespace Lib.Common
{

	/**
	 * Neat way of doing it:
	 * http://stackoverflow.com/questions/25071874/fetching-joined-objects-from-foreign-keys-in-sqlite-net
	 * https://github.com/praeclarum/sqlite-net/wiki/GettingStarted#Querying
	 */
	public class DatabaseManager : IDatabaseManager
	{
		private string dbPath;
		private string dbFileName = "talbetor.db3";
		private SQLiteConnection connection;
		private object locker;

		public DatabaseManager(){
			locker = new object();
			var docsFolder  = Environment.GetFolderPath (Environment.SpecialFolder.Personal); 
			dbPath = System.IO.Path.Combine (docsFolder , dbFileName);
			// FullMutex also makes SQLite serialize access on this connection, and DateTime values
			// are stored as ticks.
			connection = new SQLiteConnection(dbPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, storeDateTimeAsTicks: true);
		}

		public int CreateTable<T>(){
			lock (locker) {
				return (int)connection.CreateTable<T>();
			}
		}

		/// <summary>
		/// The lock covers only building the query; the returned TableQuery runs later, when it is
		/// enumerated, outside this lock.
		/// </summary>
		public TableQuery<T> Query<T>() where T : new(){
			lock (locker) {
				return connection.Table<T>();
			}
		}

		public int Delete(object obj){
			lock (locker) {
				return connection.Delete (obj);
			}
		}

		public int Update(object obj){
			lock (locker) {
				return connection.Update (obj);
			}
		}

		public int Add(object obj)
		{
			lock (locker) {
				return connection.Insert(obj);
			}
		}

		public int Add(System.Collections.Generic.IEnumerable<object> objects)
		{
			lock (locker) {
				return connection.InsertAll(objects);
			}
		}

		public int DeleteAll<T>() {
			lock (locker) {
				return connection.DeleteAll<T>();
			}
		}

	}
}
