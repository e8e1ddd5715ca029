using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace ObleFen.GameManager
{
    /// <summary>
    /// A reply part that is a JSON array: one T per array object, kept in array order.
    /// </summary>
    public class ArrayParams<T> : BaseParams where T : BaseParams, new()
    {
        protected List<T> m_Units = new List<T>();

        public ArrayParams() : base() { }
        public ArrayParams(string receivedJSONArrayCode) : this(JArray.Parse(receivedJSONArrayCode)) { }
        /// <summary>
        /// Null gives an empty list; entries that are not objects are skipped.
        /// </summary>
        public ArrayParams(JArray receivedJSONArray) : base()
        {
            if (receivedJSONArray == null) return;
            foreach (JToken each in receivedJSONArray)
            {
                JObject pObject = each as JObject;
                if (pObject == null) continue;
                T unit = new T();
                unit.JSONReload(pObject);
                m_Units.Add(unit);
            }
        }

        public int Count { get { return m_Units.Count; } }

        /// <summary>
        /// A copy, so callers may add or remove while they walk it.
        /// </summary>
        public List<T> GetAll() { return new List<T>(m_Units); }
        public T Find(Predicate<T> match) { return m_Units.Find(match); }
        public List<T> FindAll(Predicate<T> match) { return m_Units.FindAll(match); }

        /// <summary>
        /// Appends the unit and returns it; null is not added.
        /// </summary>
        public T Add(T target)
        {
            if (target == null) return null;
            m_Units.Add(target);
            return target;
        }

        /// <summary>
        /// Returns the removed unit, or null when it was not in the list.
        /// </summary>
        public T Remove(T target)
        {
            return (target != null && m_Units.Remove(target)) ? target : null;
        }

        public override string ToString()
        {
            JArray pArray = new JArray();
            foreach (T each in m_Units) pArray.Add(each.jsonObject);
            return pArray.ToString(Newtonsoft.Json.Formatting.None);
        }
    }
}
