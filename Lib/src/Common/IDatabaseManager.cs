/*
 * Thin contract over SQLite-net: create tables, query by type, and add, update or delete rows,
 * each returning an int.
 */
using System.Collections.Generic;
using SQLite;

namespace Lib.Common
{
    public interface IDatabaseManager
    {
        int CreateTable<T>();
        TableQuery<T> Query<T>() where T : new();
        int Delete(object obj);
        int DeleteAll<T>();
        int Update(object obj);
        int Add(object obj);
        int Add(IEnumerable<object> objects);
    }
}
