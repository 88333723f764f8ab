namespace WorkCalendarDB
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    
    
    public class STUNDEN
    {



        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>

        public System.DateTime DATUM { get; set; }



        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>

        public int MITARBEITERID { get; set; }



        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>

        public int AUTOID { get; set; }



        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>

        public System.Nullable<decimal> SOLLSTUNDEN { get; set; }



        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>

        public System.Nullable<decimal> URLAUBSTUNDEN { get; set; }



        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>

        public System.Nullable<decimal> KRANKSTUNDEN { get; set; }



        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>

        public System.Nullable<decimal> SONDERSTUNDEN { get; set; }



        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>

        public string BEMERKUNG { get; set; }



        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>

        public System.Nullable<decimal> STUNDENKONTO { get; set; }
    }

    public class WORKPLAN
    {



        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>

        public int AUTOID { get; set; }



        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>

        public Nullable<int> EMPLOYEEID { get; set; }



        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>

        public Nullable<System.DateTime> VALIDFROM { get; set; }



        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>

        public Nullable<System.DateTime> VALIDTO { get; set; }



        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>

        public Nullable<System.DateTime> REPLACEDAT { get; set; }



        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>

        public Nullable<decimal> HOURSMON { get; set; }



        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>

        public Nullable<decimal> HOURSTUE { get; set; }



        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>

        public Nullable<decimal> HOURSWED { get; set; }



        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>

        public Nullable<decimal> HOURSTHU { get; set; }



        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>

        public Nullable<decimal> HOURSFRI { get; set; }



        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>

        public Nullable<decimal> HOURSSAT { get; set; }



        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>

        public Nullable<decimal> HOURSSUN { get; set; }
    }

    public class EntitiesWC : DbContext
    {
        public EntitiesWC() : base("name=EntitiesWC")
        {
            this.Configuration.LazyLoadingEnabled = false;
        }

        public EntitiesWC(string connectionString) : base(connectionString)
        {
            this.Configuration.LazyLoadingEnabled = false;
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }


        public virtual DbSet<STUNDEN> STUNDEN { get; set; }

        public virtual DbSet<WORKPLAN> WORKPLAN { get; set; }

    }
}
