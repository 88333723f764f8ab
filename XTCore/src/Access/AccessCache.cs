/*
 * Keeps an in-memory copy of each employee's ZUGRIFFE rows and reloads it from the database once
 * it is older than ten minutes. A single shared instance holds a dictionary of per-employee
 * caches, each created on first read under one lock. Every per-employee cache has its own lock,
 * which guards its list and its timestamp. UpdateEntry writes a row only into a cache that already
 * exists. For any other employee it writes nothing, and that employee's first read loads from the
 * database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XTDatabase;
using XTModel;
using DalteRen;

namespace XTCore.Access
{
    public class AccessCache
    {
        public class EmpAccCache
        {
            private int _empID;
            /// <summary>
            /// A first read reloads as long as this start value plus _lifespan lies in the past.
            /// </summary>
            private DateTime _lastUpdate = SharedConst.MINDATE;
            private List<ZUGRIFFE> _entries = new List<ZUGRIFFE>();
            private object _lock = new object();

            public EmpAccCache(int empID)
            {
                _empID = empID;
            }

            /// <summary>
            /// Swaps the whole list for the employee's current rows. Callers must hold _lock
            /// because _entries and _lastUpdate change here.
            /// </summary>
            private void Reload()
            {
                var c = XTDatabase.XTDatabase.GetContext();
                _entries.Clear();
                _entries.AddRange(c.ZUGRIFFE.Where(z => z.MITARBEITERID == _empID).ToList());
                _lastUpdate = DateTime.Now;
            }

            public IEnumerable<ZUGRIFFE> GetEntries()
            {
                lock (_lock)
                {
                    // With the ten-minute _lifespan, a load at 9:00 is served until 9:10. The
                    // first call after that reloads.
                    if (DateTime.Now > _lastUpdate + _lifespan)
                    {
                        Reload();
                    }
                    // Returns a copy of the list, so callers can enumerate it while another thread
                    // reloads or updates _entries.
                    return _entries.ToList();
                }
            }

            public void UpdateEntry(ZUGRIFFE dbEntry)
            {
                lock (_lock)
                {
                    // A row matches on employee, table and field, with SPALTENID equal or both
                    // null. If only one SPALTENID is null, the rows do not match. If two rows
                    // match, SingleOrDefault throws.
                    var cached = _entries.SingleOrDefault(c =>
                    {
                        if (c.MITARBEITERID == dbEntry.MITARBEITERID &&
                        c.TABLEID == dbEntry.TABLEID &&
                        c.FIELDID == dbEntry.FIELDID)
                        {
                            if (c.SPALTENID != null && dbEntry.SPALTENID != null)
                            {
                                return c.SPALTENID == dbEntry.SPALTENID;
                            }
                            if (c.SPALTENID == null && dbEntry.SPALTENID == null)
                            {
                                return true;
                            }
                        }
                        return false;
                    });
                    if (cached != null)
                    {
                        _entries.Remove(cached);
                    }
                    // Added even when nothing matched, so a new row shows up without waiting for a
                    // reload.
                    _entries.Add(dbEntry);
                }
            }
        }

        public static AccessCache Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Accessed only while holding _empCachesLock.
        /// </summary>
        Dictionary<int, EmpAccCache> _empCaches = new Dictionary<int, EmpAccCache>();
        private readonly object _empCachesLock = new object();

        public IEnumerable<ZUGRIFFE> GetEmpEntries(int empID)
        {
            EmpAccCache cache;
            lock (_empCachesLock)
            {
                // A new cache starts empty. GetEntries runs after the dictionary lock is released,
                // so one employee's reload does not block lookups for other employees.
                if (!_empCaches.TryGetValue(empID, out cache))
                {
                    cache = new EmpAccCache(empID);
                    _empCaches.Add(empID, cache);
                }
            }
            return cache.GetEntries();
        }

        public void UpdateEntry(ZUGRIFFE dbEntry)
        {
            // IDs below 1 are rejected before any lookup.
            if (dbEntry.MITARBEITERID < 1)
            {
                throw new ArgumentOutOfRangeException("MitarbeiterID must be given!");
            }
            EmpAccCache cache;
            bool found;
            lock (_empCachesLock)
            {
                found = _empCaches.TryGetValue(dbEntry.MITARBEITERID, out cache);
            }
            // If this employee has no cache yet, nothing is written, and the first read takes the
            // row from the database.
            if (found)
            {
                cache.UpdateEntry(dbEntry);
            }
        }

        private static AccessCache _instance = new AccessCache();
        private static readonly TimeSpan _lifespan = new TimeSpan(0, 10, 0);
    }
}
