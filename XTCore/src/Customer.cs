/*
 * Wraps KUNDEN database rows as CustomerData objects and keeps one process-wide dictionary of all
 * customers keyed by KUNDENID. Reads go through a lazily built cache that is loaded under a lock.
 * The update, insert and delete methods save through an Entities context and then drop the cache,
 * so the next read reloads it from the database. Wages come from the row's SAETZE collection, with
 * a default wage supplied when none qualify.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DalteRen.DataContracts;
using DalteRen;

namespace XTCore
{
    public class Customer : CustomerData
    {
        private XTModel.KUNDEN _entity;

        /// <summary>
        /// Copies each column into the CustomerData properties and keeps the row. NAME and
        /// BEMERKUNG go through ConvertNullToEmpty, and a null STUNDENSATZEXTERN becomes the
        /// numeric default 0.
        /// </summary>
        public Customer(XTModel.KUNDEN data)
        {
            _entity = data;
            AutoID = data.KUNDENID;
            Title = XTDatabase.XTDatabase.ConvertNullToEmpty(data.NAME);
            Street = data.STRASSE;
            PostalCode = data.PLZ;
            PostBox = data.POSTFACH;
            Place = data.ORT;
            SupplierID = data.LIEFERANTENNUMMER;
            Phone = data.TELEFON;
            Fax = data.FAX;
            Mail = data.E_MAIL;
            ExternalWage = data.STUNDENSATZEXTERN.GetValueOrDefault();
            Memo = XTDatabase.XTDatabase.ConvertNullToEmpty(data.BEMERKUNG);
        }

        public Customer()
        {
        }

        static private object cacheLock = new object();
        protected static Dictionary<long, Customer> _customerCache = null;
        /// <summary>
        /// The null check inside the lock makes concurrent callers load only once. The dictionary
        /// is filled in a local and assigned to the field only when complete, so readers never see
        /// a partly filled cache.
        /// </summary>
        protected static void LoadCache()
        {
            lock (cacheLock)
            {
                if (_customerCache == null)
                {
                    var result = from c in XTDatabase.XTDatabase.GetContext().KUNDEN
                                 select c;

                    // Count() runs a separate query only to presize the dictionary.
                    var cache = new Dictionary<long, Customer>(result.Count());

                    foreach (var entity in result)
                    {
                        cache.Add(entity.KUNDENID, new Customer(entity));
                    }
                    _customerCache = cache;
                }
            }
        }
        /// <summary>
        /// Reads the field once into a local, so a RefreshCache between the check and the use
        /// cannot hand back null. It loops until it sees a loaded cache.
        /// </summary>
        static private ICollection<Customer> AllCustomers
        {
            get
            {
                var cache = _customerCache;
                while (cache == null)
                {
                    LoadCache();
                    cache = _customerCache;
                }
                return cache.Values;
            }
        }

        /// <summary>
        /// Only discards the cache; the reload happens on the next read.
        /// </summary>
        public static void RefreshCache()
        {
            lock(cacheLock)
            {
                _customerCache = null;
            }
        }
        public static ICollection<Customer> GetAllCustomers()
        {
            return AllCustomers;
        }
        public static Customer GetCustomer(long customerID)
        {
            var cache = _customerCache;
            while (cache == null)
            {
                LoadCache();
                cache = _customerCache;
            }
            // The indexer throws KeyNotFoundException for an ID that has no row.
            return cache[customerID];
        }

        /// <summary>
        /// Single throws when no row, or more than one row, has this AutoID. Without a context
        /// argument it uses GetContext.
        /// </summary>
        internal XTModel.KUNDEN GetDBObj(XTModel.Entities ent = null)
        {
            if (ent == null)
                ent = XTDatabase.XTDatabase.GetContext();

            return 
                (from e in ent.KUNDEN
                 where e.KUNDENID == AutoID
                 select e).Single();
        }

        public void UpdateInDB(XTModel.Entities ent = null)
        {


            if (ent == null)
                ent = XTDatabase.XTDatabase.GetContext();

            // FirstOrDefault lets a missing row produce the ApplicationException below, which
            // carries the ID, instead of a LINQ exception.
            var data =
                (from emp in ent.KUNDEN
                 where emp.KUNDENID == AutoID
                 select emp).FirstOrDefault();

            if (data == null)
            {
                throw new ApplicationException(CommonStrings.Strings.Error_DataNotFound + " CustomerID: " + AutoID.ToString());
            }

            InternalDBUpdate(data);
            ent.SaveChanges();
            _customerCache = null;
        }

        public void InsertIntoDB(XTModel.Entities ent = null)
        {
            if (ent == null)
                ent = XTDatabase.XTDatabase.GetContext();

            var data = new XTModel.KUNDEN();
            InternalDBUpdate(data);
            ent.KUNDEN.Add(data);
            ent.SaveChanges();

            // After SaveChanges, the row's KUNDENID is read back into AutoID, so this object
            // refers to the stored row.
            AutoID = data.KUNDENID;
            _customerCache = null;
        }

        public void DeleteInDB(XTModel.Entities ent = null)
        {
            if (ent == null)
                ent = XTDatabase.XTDatabase.GetContext();

            var data = GetDBObj(ent);

            // The SAETZE rows are loaded and removed before the customer, so all the deletes go in
            // one SaveChanges. ToList copies the collection so removing entries does not change it
            // while it is being enumerated.
            ent.Entry(data).Collection(d=>d.SAETZE).Load();

            foreach (var entry in data.SAETZE.ToList<XTModel.SAETZE>())
                ent.SAETZE.Remove(entry);

            ent.KUNDEN.Remove(data);

            ent.SaveChanges();
            _customerCache = null;
        }

        private void InternalDBUpdate(XTModel.KUNDEN data)
        {
            data.NAME = Title;
            data.STRASSE = Street;
            data.PLZ = PostalCode;
            data.POSTFACH = PostBox;
            data.ORT = Place;
            data.LIEFERANTENNUMMER = SupplierID;
            data.TELEFON = Phone;
            data.FAX = Fax;
            data.E_MAIL = Mail;
            data.STUNDENSATZEXTERN = ExternalWage;
            data.BEMERKUNG = Memo;
        }

        /// <summary>
        /// Copies, by reflection, each instance field that typeof(CustomerData).GetFields returns
        /// from baseObj into this object. Fields declared only on Customer, such as _entity, are
        /// left as they are.
        /// </summary>
        public void AssignBaseValues(CustomerData baseObj)
        {
            foreach (var fi in typeof(CustomerData).GetFields(System.Reflection.BindingFlags.NonPublic |System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
            {
                fi.SetValue(this, fi.GetValue(baseObj));
            }
        }

        public ICollection<WageData> GetWages()
        {
            var wages = new List<WageData>();

            var ent = XTDatabase.XTDatabase.GetContext();
            var emp = GetDBObj(ent);

            if(emp != null)
            {
                ent.Entry(emp).Collection(d => d.SAETZE).Load();
                // Only SAETZE rows with a null SOURCEID count as this customer's wages.
                foreach (var entry in from s in emp.SAETZE
                                      where s.SOURCEID == null
                                      select s)
                {
                    wages.Add(new PackageWage(entry));
                }
            }
            // When no row qualifies, one default wage is added, so the returned list is never
            // empty.
            if(!wages.Any())
                wages.Add(new PackageWage(InterfaceTools.GetNewDefaultWage(null)));

            return wages;
        }

        /// <summary>
        /// The range is half-open: ValidFrom is inclusive and ValidUntil is exclusive. A date equal
        /// to one wage's ValidUntil therefore matches the next wage, if any. Returns the first
        /// match in GetWages order, or null.
        /// </summary>
        public WageData GetWage(DateTime date)
        {
            return (from s in GetWages()
                    where s.ValidFrom <= date && s.ValidUntil > date
                    select s).FirstOrDefault();
        }
    }
}
