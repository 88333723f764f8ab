using System.Data.SqlClient;
using System.Data.Entity.Core.EntityClient;

namespace WorkCalendarDB
{
    public class XTDatabaseWc//eigtl class Database, aber um eigenes NS nutzen zu können 
                           // und mit Datenbanken koexistieren zu können ist es so.
    {
        protected string _connectionString = string.Empty;
        /// <summary>
        /// One shared instance, created eagerly, so Init affects every later GetEnt.
        /// </summary>
        protected static XTDatabaseWc _instance = new XTDatabaseWc();
        public static XTDatabaseWc GetInstance()
        {
            return _instance; //Singleton
        }
        public void Init(string providerConnectionString)
        {
            // Metadata resources and the Firebird provider are fixed; only the provider part comes
            // from the caller.
            EntityConnectionStringBuilder entityConnectionStringBuilder = new 
                EntityConnectionStringBuilder("metadata=res://*/XTModelWc.csdl|res://*/XTModelWc.ssdl|res://*/XTModelWc.msl;provider=FirebirdSql.Data.FirebirdClient;");
            entityConnectionStringBuilder.ProviderConnectionString = providerConnectionString;
            _connectionString = entityConnectionStringBuilder.ConnectionString;
        }
        //necessary for clone Repository:
        //EntitesWC.cs is located in this __subproject__:
        public EntitiesWC GetEnt()
        {
            // Each call returns a new context that the caller owns and must dispose; before Init
            // runs, the connection string is empty and no context can connect.
            return new EntitiesWC(_connectionString);            
        }
    } //class XTDatabaseWc 
} //namespace WorkCalendarDB
