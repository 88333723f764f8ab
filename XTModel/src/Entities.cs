/*
 * Entity Framework 6 context for a database-first model: it exposes one DbSet per mapped entity
 * and wraps the REMOVEEMPLOYEEFROMPACKAGE stored function. Both constructors turn lazy loading
 * off, so related collections are filled only when a query includes them or the context already
 * tracks them. OnModelCreating throws, so the model must come from mapping metadata named in the
 * connection string, not from Code First conventions.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Core.Objects;

namespace XTModel
{
    public class Entities : DbContext
    {
        /// <summary>
        /// The "name=" form makes EF look up the connection string named Entities in the
        /// application config.
        /// </summary>
        public Entities()
            : base("name=Entities")
        {
            // With this off, a loaded MITARBEI's ARBPAK stays empty rather than being queried on
            // first access, unless the query used Include.
            this.Configuration.LazyLoadingEnabled = false;
        }

        /// <summary>
        /// The string is handed to DbContext unchanged, so it may be a "name=" lookup or a full
        /// connection string.
        /// </summary>
        public Entities(string connectionString)
            : base(connectionString)
        {
            this.Configuration.LazyLoadingEnabled = false;
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Stops EF from building a convention-based model that would not match the mapped
            // database.
            throw new UnintentionalCodeFirstException();
        }
    
        public virtual DbSet<ABZUEGE> ABZUEGE { get; set; }
        public virtual DbSet<ANSPART> ANSPART { get; set; }
        public virtual DbSet<ARBPAK> ARBPAK { get; set; }
        public virtual DbSet<ARBSIT> ARBSIT { get; set; }
        public virtual DbSet<ATTACHMENT> ATTACHMENT { get; set; }
        public virtual DbSet<ATTTYPE> ATTTYPE { get; set; }
        public virtual DbSet<CONFIG> CONFIG { get; set; }
        public virtual DbSet<COSTCATEGORIES> COSTCATEGORIES { get; set; }
        public virtual DbSet<COSTS> COSTS { get; set; }
        public virtual DbSet<HISTORY> HISTORY { get; set; }
        public virtual DbSet<HISTORYFIELDS> HISTORYFIELDS { get; set; }
        public virtual DbSet<KUNDEN> KUNDEN { get; set; }
        public virtual DbSet<MITARBEI> MITARBEI { get; set; }
        public virtual DbSet<SAETZE> SAETZE { get; set; }
        public virtual DbSet<STUNDEN> STUNDEN { get; set; }
        public virtual DbSet<VERBIND> VERBIND { get; set; }
        public virtual DbSet<WORKPLAN> WORKPLAN { get; set; }
        public virtual DbSet<WORTPROT> WORTPROT { get; set; }
        public virtual DbSet<ZUGRIFFE> ZUGRIFFE { get; set; }
        public virtual DbSet<GROUPS> GROUPS { get; set; }
        public virtual DbSet<LOGS> LOGS { get; set; }
        /// <summary>
        /// The set name ARBPAKDetailsSet differs from its entity type ARBPAKDetails.
        /// </summary>
        public virtual DbSet<ARBPAKDetails> ARBPAKDetailsSet { get; set; }
    
        /// <summary>
        /// Calls the stored function through the underlying ObjectContext. It returns
        /// ExecuteFunction's integer, which is the count the provider reports.
        /// </summary>
        public virtual int REMOVEEMPLOYEEFROMPACKAGE(Nullable<int> nPACKAGEID, Nullable<int> nEMPID)
        {
            // A null argument becomes a parameter that carries only its int type, so the database
            // receives NULL instead of a missing parameter.
            var nPACKAGEIDParameter = nPACKAGEID.HasValue ?
                new ObjectParameter("NPACKAGEID", nPACKAGEID) :
                new ObjectParameter("NPACKAGEID", typeof(int));
    
            var nEMPIDParameter = nEMPID.HasValue ?
                new ObjectParameter("NEMPID", nEMPID) :
                new ObjectParameter("NEMPID", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("REMOVEEMPLOYEEFROMPACKAGE", nPACKAGEIDParameter, nEMPIDParameter);
        }
    }
}
