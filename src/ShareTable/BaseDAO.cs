using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ShareFunc;

namespace ShareTable.DAO
{
    /// <summary>
    /// One table whose columns are the properties of T. Save writes what was added, what was
    /// deleted, and the changes made to the entities that this DAO fetched.
    /// </summary>
    public abstract class BaseDAO<T> : IDisposable where T : class, new()
    {
        readonly string table;
        readonly string[] keys;
        readonly PropertyInfo[] columns = typeof(T).GetProperties();
        readonly List<T> added = new List<T>();
        readonly List<T> deleted = new List<T>();
        readonly Dictionary<T, object[]> fetched = new Dictionary<T, object[]>();

        protected BaseDAO(string table, params string[] keys)
        {
            this.table = table;
            this.keys = keys;
        }

        /// <summary>The rows that the SQL tail (WHERE, ORDER BY; parameters @p0, ...) selects, each tracked for Save.</summary>
        protected List<T> Select(string tail, params object[] args)
        {
            var rows = DataAccess.Query("SELECT * FROM " + table + " " + tail, args).ToIList<T>().ToList();
            foreach (T row in rows) fetched[row] = Values(row);
            return rows;
        }

        /// <summary>The row with these key values, or null.</summary>
        protected T SelectByKey(params object[] keyValues)
        {
            return Select("WHERE " + KeyWhere(0), keyValues).FirstOrDefault();
        }

        public void Add(T entity)
        {
            added.Add(entity);
        }

        public void Del(T entity)
        {
            deleted.Add(entity);
        }

        public void Save()
        {
            foreach (T e in added)
                DataAccess.Execute("INSERT INTO " + table + " (" + string.Join(", ", columns.Select(c => c.Name))
                    + ") VALUES (" + string.Join(", ", columns.Select((c, i) => "@p" + i)) + ")", Values(e));
            foreach (T e in deleted)
                DataAccess.Execute("DELETE FROM " + table + " WHERE " + KeyWhere(0), KeyValues(e));
            foreach (var pair in fetched.Where(x => !deleted.Contains(x.Key)).ToList())
            {
                object[] now = Values(pair.Key);
                if (now.SequenceEqual(pair.Value)) continue;
                DataAccess.Execute("UPDATE " + table + " SET " + string.Join(", ", columns.Select((c, i) => c.Name + " = @p" + i))
                    + " WHERE " + KeyWhere(columns.Length), now.Concat(KeyValues(pair.Key)).ToArray());
                fetched[pair.Key] = now;
            }
            added.Clear();
            deleted.Clear();
        }

        string KeyWhere(int firstParam)
        {
            return string.Join(" AND ", keys.Select((k, i) => k + " = @p" + (firstParam + i)));
        }

        /// <summary>The key as fetched, so a changed key still finds its row.</summary>
        object[] KeyValues(T entity)
        {
            object[] values;
            if (!fetched.TryGetValue(entity, out values)) values = Values(entity);
            return keys.Select(k => values[Array.FindIndex(columns, c => c.Name == k)]).ToArray();
        }

        object[] Values(T entity)
        {
            return columns.Select(c => c.GetValue(entity, null)).ToArray();
        }

        public void Dispose()
        {
        }
    }
}
