// Stand-in for SMO's named object collections (Microsoft.SqlServer.Management.Smo): the server's logins,
// databases, users and roles, found by name without case as SQL Server's default collation does.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.SqlServer.Management.Smo
{
    public class SmoCollection<T> : IEnumerable<T> where T : NamedSmoObject
    {
        /// <summary>
        /// Names never differ by case here; a server with a case-sensitive collation would keep
        /// them apart.
        /// </summary>
        private readonly Dictionary<string, T> _items = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Null for an unknown name.
        /// </summary>
        public T this[string name]
        {
            get
            {
                T item;
                return name != null && _items.TryGetValue(name, out item) ? item : null;
            }
        }

        public bool Contains(string name)
        {
            return this[name] != null;
        }

        internal void Add(T item)
        {
            if(Contains(item.Name))
            {
                throw new FailedOperationException(String.Format("Create failed: {0} '{1}' already exists.", typeof(T).Name, item.Name));
            }
            _items.Add(item.Name, item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public abstract class NamedSmoObject
    {
        protected NamedSmoObject(string name)
        {
            Name = name;
        }

        public string Name
        {
            get;
            private set;
        }
    }

    public class FailedOperationException : Exception
    {
        public FailedOperationException(string message) : base(message) { }
    }
}
