/*
 * Keeps a process-wide cache of attachment types keyed by AUTOID and maps each type to and from
 * its ATTTYPE row. GetTypes fills the cache under a lock from a fresh context when the cache is
 * empty or more than ten minutes old, and RefreshCache only clears it so the next GetTypes
 * reloads. InsertIntoDB saves at once and clears the cache itself. UpdateInDB and DeleteInDB only
 * change the given context, so their callers must save and then call RefreshCache, as the commands
 * do.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AttachmentsInterface.DataContracts;
using XTModel;
using AttachmentTypeData = AttachmentsInterface.DataContracts.AttachmentTypeData;

namespace AttachmentsCore.Classes
{
    public class AttachmentType : AttachmentsInterface.DataContracts.AttachmentTypeData
    {

        #region Cache
        protected static Dictionary<int, AttachmentType> typesCache = null;
        /// <summary>
        /// Set at class load, so the first load happens because typesCache is null, not because of
        /// age.
        /// </summary>
        private static System.DateTime cacheTime = System.DateTime.UtcNow;
        private static object cacheLock = new object();

        protected static void LoadCache()
        {
            lock (cacheLock)
            {
                // Example: after a load, a call made ten minutes and one second later discards the
                // cache and reads the table again.
                if (cacheTime + new System.TimeSpan(0, 10, 0) < System.DateTime.UtcNow)
                {
                    typesCache = null;
                }
                if (typesCache == null)
                {
                    var attitems = XTDatabase.XTDatabase.GetContext().ATTTYPE.ToList();
                    // Each load builds a new dictionary rather than changing the old one, so
                    // Values already handed out keep the earlier contents.
                    typesCache = new Dictionary<int, AttachmentType>(attitems.Count);
                    foreach (var item in attitems)
                    {
                        typesCache.Add(item.AUTOID, new AttachmentType(item));
                    }
                    cacheTime = System.DateTime.UtcNow;
                }
            }
        }
        #endregion 

        #region Constuctors

        public static IEnumerable<AttachmentType> GetTypes()
        {
            LoadCache();
            // Values is read after the lock is released, so a concurrent RefreshCache cannot null
            // it here, only replace it for later calls.
            return typesCache.Values;
        }

        public AttachmentType(ATTTYPE data)
        {
            Title = data.TITLE;
            Description = data.DESCRIPTION;
            AutoID = data.AUTOID;
            Suffixes = data.SUFFIXES;
            Memo = data.MEMO;
        }

        public AttachmentType()
        {
        }

        #endregion

        /// <summary>
        /// AutoID is never written, so an update never changes a row's key.
        /// </summary>
        private void InternalDBUpdate(ATTTYPE data)
        {
            data.TITLE = Title;
            data.SUFFIXES = Suffixes;
            data.DESCRIPTION = Description;
            data.MEMO = Memo;
        }

        public void InsertIntoDB(XTModel.Entities context)
        {
            var obj = new ATTTYPE();
            InternalDBUpdate(obj);
            context.ATTTYPE.Add(obj);
            context.SaveChanges();
            // Reads back the key the row got when it was saved.
            AutoID = obj.AUTOID;
            RefreshCache();
        }

        public void UpdateInDB(XTModel.Entities context)
        {
            // Changes go to the tracked row only; the caller saves them.
            var data = context.ATTTYPE.Find(AutoID);
            InternalDBUpdate(data);
        }

        public void DeleteInDB(XTModel.Entities context)
        {
            var data = context.ATTTYPE.Find(AutoID);
            context.ATTTYPE.Remove(data);
        }

        public static void RefreshCache()
        {
            lock (cacheLock)
            {
                typesCache = null;
            }
        }
    }
}
