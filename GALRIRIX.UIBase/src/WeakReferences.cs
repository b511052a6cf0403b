/*
 * Debug aid that counts live instances per runtime type name through weak references, so it does
 * not keep the objects alive. Add records nothing unless debug logging is enabled. Print forces a
 * garbage collection, drops dead references and empty type entries, and logs the remaining count
 * for each type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GALRIRIX.UIBase
{
    public class WeakReferences
    {
        private log4net.ILog _log = log4net.LogManager.GetLogger(typeof(WeakReferences));

        private static WeakReferences _instance;
        /// <summary>
        /// Lazily created on first access, without a lock.
        /// </summary>
        public static WeakReferences Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new WeakReferences();
                }
                return _instance;
            }
        }

        private Dictionary<string, List<WeakReference>> list = new Dictionary<string, List<WeakReference>>();

        public void Add(object obj)
        {
            lock (this)
            {
                if (!_log.IsDebugEnabled || obj == null)
                {
                    return;
                }
                string typeName = obj.GetType().ToString();
                var weakRef = new WeakReference(obj);

                if (list.ContainsKey(typeName))
                {


                    list[typeName].Add(weakRef);
                    return;
                }

                list.Add(typeName, new List<WeakReference> { weakRef });
            }
        }

        public void Print()
        {
            lock (this)
            {
                if (!_log.IsDebugEnabled)
                {
                    return;
                }

                GC.Collect();
                Clean();
                foreach (var key in list.Keys)
                {
                    _log.DebugFormat("{0}: {1}", key, list[key].Count);
                }
            }
        }

        private void Clean()
        {
            foreach (var w in list.Values)
            {
                // Removes dead references first, so the next loop can drop type names whose lists
                // became empty.
                w.RemoveAll(o => !o.IsAlive);
            }

            // Iterates over a copy of the keys because removing from the dictionary while
            // enumerating Keys would throw.
            foreach (var key in list.Keys.ToList())
            {
                if (list[key].Count == 0)
                {
                    list.Remove(key);
                }
            }
        }
    }
}
