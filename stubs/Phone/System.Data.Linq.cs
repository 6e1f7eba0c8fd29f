// Stand-in for LINQ to SQL as the phone has it: System.Data.Linq (DataContext, Table<T>), its
// mapping attributes (System.Data.Linq.Mapping) and the phone's index attribute
// (Microsoft.Phone.Data.Linq.Mapping). There is no database file: a context holds its tables'
// rows in memory, inserts and deletes take effect at SubmitChanges, and nothing is generated
// (a database-generated key keeps the value it has).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace System.Data.Linq
{
    public class DataContext
    {
        private readonly Dictionary<Type, ITable> tables = new Dictionary<Type, ITable>();
        private readonly string fileOrConnection;
        private bool databaseExists;

        public DataContext(string fileOrConnection)
        {
            this.fileOrConnection = fileOrConnection;
        }

        /// <summary>
        /// Starts false for each new context, even one given the same file name, because nothing is
        /// stored; the phone's context checks for the database file.
        /// </summary>
        public bool DatabaseExists()
        {
            return databaseExists;
        }

        public void CreateDatabase()
        {
            databaseExists = true;
        }

        public Table<TEntity> GetTable<TEntity>() where TEntity : class
        {
            if (!tables.TryGetValue(typeof(TEntity), out ITable table))
            {
                table = new Table<TEntity>();
                tables.Add(typeof(TEntity), table);
            }
            return (Table<TEntity>)table;
        }

        /// <summary>
        /// Entities are held by reference, so an edit to a loaded one shows at once, before
        /// SubmitChanges, which here writes nothing and checks no keys or constraints.
        /// </summary>
        public void SubmitChanges()
        {
            foreach (ITable table in tables.Values)
            {
                table.Submit();
            }
        }
    }

    internal interface ITable
    {
        void Submit();
    }

    public sealed class Table<TEntity> : IQueryable<TEntity>, ITable where TEntity : class
    {
        private readonly List<TEntity> rows = new List<TEntity>();
        private readonly List<TEntity> inserted = new List<TEntity>();
        private readonly List<TEntity> deleted = new List<TEntity>();

        internal Table()
        {
        }

        public Type ElementType
        {
            get { return typeof(TEntity); }
        }

        public Expression Expression
        {
            get { return rows.AsQueryable().Expression; }
        }

        public IQueryProvider Provider
        {
            get { return rows.AsQueryable().Provider; }
        }

        public void InsertOnSubmit(TEntity entity)
        {
            inserted.Add(entity);
        }

        public void DeleteOnSubmit(TEntity entity)
        {
            deleted.Add(entity);
        }

        void ITable.Submit()
        {
            rows.AddRange(inserted.Where(entity => !rows.Contains(entity)));
            rows.RemoveAll(deleted.Contains);
            inserted.Clear();
            deleted.Clear();
        }

        public IEnumerator<TEntity> GetEnumerator()
        {
            return rows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

namespace System.Data.Linq.Mapping
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TableAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class ColumnAttribute : Attribute
    {
        public string DbType { get; set; }

        public bool IsPrimaryKey { get; set; }

        public bool IsDbGenerated { get; set; }
    }
}

namespace Microsoft.Phone.Data.Linq.Mapping
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IndexAttribute : Attribute
    {
        public string Name { get; set; }

        public string Columns { get; set; }
    }
}
