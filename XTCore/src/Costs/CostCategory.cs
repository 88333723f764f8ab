/*
 * Maps cost categories to and from COSTCATEGORIES rows and keeps a static cache of them keyed by
 * AutoID. GetCategory answers from that cache. LoadCache builds it on first use and rebuilds it
 * once it is older than ten minutes, or after ClearCache has set it to null. GetCategories
 * bypasses the cache and reads all rows each time. GetCategoriesData returns plain
 * CostCategoryData copies, and only to applications with cost access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XTModel;

namespace XTCore.Costs
{
    #region CostCategory

    public class CostCategory : DalteRen.DataContracts.CostCategoryData, ICloneable
    {
        #region Eigenschaften
        /// <summary>
        /// Replaced as a whole by LoadCache; null forces a reload on the next read.
        /// </summary>
        protected static Dictionary<long, CostCategory> categoriesCache = null;
        /// <summary>
        /// Starts at type initialization, but the null cache makes the first read load anyway.
        /// </summary>
        private static DateTime cacheTime = DateTime.UtcNow;
        private static object cacheLock = new object();
        #endregion

        #region Methoden

        private void AssignData(COSTCATEGORIES data)
        {
            AutoID = data.AUTOID;
            Name = data.NAME;
            // A NULL offset is read as 0.
            Offset = data.OFFSET ?? 0;
            Description = data.DESCRIPTION;
            Memo = data.MEMO;
        }

        public CostCategory(COSTCATEGORIES data)
        {
            AssignData(data);
        }

        public CostCategory(DalteRen.DataContracts.CostCategoryData baseObj)
        {
            DalteRen.InterfaceTools.CloneForType(baseObj, this);
        }

        public object Clone()
        {
            return (CostCategory)this.MemberwiseClone();
        }

        /// <summary>
        /// Updated das gegebene objekt von Datacontract 
        /// Updated nicht AutoID
        /// </summary>
        private void InternalDBUpdate(COSTCATEGORIES data)
        {
            data.NAME = Name;
            data.OFFSET = Offset;
            data.DESCRIPTION = Description;
            data.MEMO = Memo;
        }
        /// <summary>
        /// Updated das zugehörige Datenbankobjekt
        /// </summary>
        public void UpdateInDB(Entities ent)
        {
            if (ent == null)
                ent = XTDatabase.XTDatabase.GetContext();

            COSTCATEGORIES data = ent.COSTCATEGORIES.Where(category => category.AUTOID == AutoID).FirstOrDefault();
            if (data == null)
                throw new System.ApplicationException(CommonStrings.Strings.Error_DataNotFound + " CostCategoryID: " + AutoID.ToString());

            InternalDBUpdate(data);
            ent.SaveChanges();
        }

        /// <summary>
        /// Unlike UpdateInDB, ent must not be null here, since it is used directly. AutoID is read
        /// back after SaveChanges.
        /// </summary>
        public void InsertIntoDB(Entities ent)
        {
            COSTCATEGORIES data = new COSTCATEGORIES();
            InternalDBUpdate(data);
            ent.COSTCATEGORIES.Add(data);
            ent.SaveChanges();
            AutoID = data.AUTOID;
        }

        /// <summary>
        /// Only marks the row for removal; it is deleted when the caller calls SaveChanges on the
        /// same ent.
        /// </summary>
        public void DeleteInDB(Entities ent)
        {
            COSTCATEGORIES data = ent.COSTCATEGORIES.Where(category => category.AUTOID == AutoID).FirstOrDefault();
            if (data == null)
                throw new System.ApplicationException(CommonStrings.Strings.Error_DataNotFound + " CostCategoryID: " + AutoID.ToString());
            ent.COSTCATEGORIES.Remove(data);
        }

        /// <summary>
        /// Gibt die jeweilige Kostenkategorie zurück
        /// Wenn nicht vorhanden: null!
        /// </summary>
        /// <param name="autoID">AutoID Kostenkategorie</param>
        /// <returns>CostCategory</returns>
        public static CostCategory GetCategory(int autoID)
        {
            CostCategory result = null;
            // The int id widens to the long key; when the key is missing, TryGetValue leaves
            // result null.
            LoadCache().TryGetValue(autoID, out result);
            return result;
        }

        public static ICollection<XTCore.Costs.CostCategory> GetCategories()
        {
            Entities ent = XTDatabase.XTDatabase.GetContext();
            List<CostCategory> result = new List<CostCategory>();
            ent.COSTCATEGORIES.ToList().ForEach(cat => { result.Add(new CostCategory(cat)); } );
            return result;
        }

        public static ICollection<DalteRen.DataContracts.CostCategoryData> GetCategoriesData(XTApplication app)
        {
            List<DalteRen.DataContracts.CostCategoryData> resultSet = new List<DalteRen.DataContracts.CostCategoryData>();
            // Without cost access, the empty list is returned.
            if (app.Access.HasCostAccess)
            {
                resultSet.AddRange(GetCategories().Select(ca =>
                {
                    DalteRen.DataContracts.CostCategoryData cData = new DalteRen.DataContracts.CostCategoryData();
                    // Copying with the CostCategoryData type yields plain data contracts rather
                    // than CostCategory instances.
                    DalteRen.InterfaceTools.CloneForType(ca, cData, typeof(DalteRen.DataContracts.CostCategoryData));
                    return cData;
                }));
            }
            return resultSet;
        }

        protected static Dictionary<long, CostCategory> LoadCache()
        {
            // The lock guarantees a single rebuild at a time. GetCategory reads the returned
            // dictionary after the lock is released, so it holds the reference that was current
            // at that moment.
            lock (cacheLock)
            {
                // After 10 minutes, for example when loaded at 12:00 and read at 12:10:01, the
                // cache is rebuilt; the new dictionary replaces the old one only once it is full.
                if (categoriesCache == null || cacheTime + new TimeSpan(0, 10, 0) < DateTime.UtcNow)
                {
                    var cache = new Dictionary<long, CostCategory>();
                    // The rebuild queries the database while holding cacheLock, so other readers
                    // wait for it.
                    foreach (var cc in GetCategories())
                    {
                        // Add throws on a duplicate AutoID, which leaves the previous dictionary
                        // in place.
                        cache.Add(cc.AutoID, cc);
                    }
                    categoriesCache = cache;
                    cacheTime = DateTime.UtcNow;
                }
                return categoriesCache;
            }
        }

        public static void ClearCache()
        {
            // cacheTime is left as it is; the null check alone forces the next LoadCache to
            // rebuild.
            lock (cacheLock)
                categoriesCache = null;
        }
        #endregion
    }
    #endregion

}
