/*
 * Brings a Firebird database schema up to TARGETVERSION. It reads DBVERSION from the active Config
 * row and runs one migration step per version, in order, on one shared connection and transaction.
 * Each UpdateFromXToY step is guarded by an equality test on _actualVersion and ends by setting it
 * to Y, so the next guard in CheckDBUpdate matches and steps chain from the stored version up to
 * 45. Steps send SQL through ExecuteSQL, which relies on the static currentConnection and
 * currentTransaction that CheckDBUpdate sets, so they can only run from inside it. Afterwards the
 * reached version is written back to Config and committed; an exception rolls back the current
 * transaction and is rethrown.
 */
using System;
using System.Data.SqlClient;
using XTModel;
using System.Data.Common;


namespace XTDatabase.DBUpdate
{
    class XTDbUpdate
    {
        /// <summary>
        /// The version the chain ends at; UpdateFrom44To45 sets _actualVersion to this value.
        /// </summary>
        protected const int TARGETVERSION = 45;
        /// <summary>
        /// Static state shared by CheckDBUpdate, ExecuteSQL and every step; steps may replace
        /// currentTransaction, and later commands then use the new one.
        /// </summary>
        static DbConnection currentConnection;
        static DbTransaction currentTransaction;

        /// <summary>
        /// Holds the version read from Config and is advanced by each step; its final value is what
        /// CheckDBUpdate writes back.
        /// </summary>
        static int _actualVersion;

        /// <summary>
        /// Does nothing beyond reading the version when the database is already at or above
        /// TARGETVERSION.
        /// </summary>
        public static void CheckDBUpdate()
        {
            // The connection from a new context is opened here and disposed when the using block
            // ends.
            using (currentConnection = XTDatabase.GetContext().Database.Connection)
            {
                currentConnection.Open();

                string sql = "SELECT DBVERSION FROM Config where AKTIV = 'Y'";
                DbCommand versionCMD = currentConnection.CreateCommand();
                versionCMD.CommandText = sql;
                // If no Config row has AKTIV = 'Y', ExecuteScalar returns null, which
                // Convert.ToInt32 turns into 0.
                _actualVersion = Convert.ToInt32(versionCMD.ExecuteScalar());

                if (_actualVersion < TARGETVERSION)
                {
                    // Perform Update
                    currentTransaction = currentConnection.BeginTransaction();
                    try
                    {
                        // The ifs must stay in ascending order: a database at 42 runs 42To43,
                        // which sets 43, so 43To44 and then 44To45 run, ending at 45. A version
                        // below 29 runs no step, and the same value is written back.
                        if (_actualVersion == 29)
                            UpdateFrom29To30();
                        if (_actualVersion == 30)
                            UpdateFrom30To31();
                        if (_actualVersion == 31)
                            UpdateFrom31To32();
                        if (_actualVersion == 32)
                            UpdateFrom32To33();
                        if (_actualVersion == 33)
                            UpdateFrom33To34();
                        if (_actualVersion == 34)
                            UpdateFrom34To35();
                        if (_actualVersion == 35)
                            UpdateFrom35To36();
                        if (_actualVersion == 36)
                            UpdateFrom36To37();
                        if (_actualVersion == 37)
                            UpdateFrom37To38();
                        if (_actualVersion == 38)
                            UpdateFrom38To39();
                        if (_actualVersion == 39)
                            UpdateFrom39To40();
                        if (_actualVersion == 40)
                            UpdateFrom40To41();
                        if (_actualVersion == 41)
                            UpdateFrom41To42();
                        if (_actualVersion == 42)
                            UpdateFrom42To43();
                        if (_actualVersion == 43)
                            UpdateFrom43To44();
                        if (_actualVersion == 44)
                            UpdateFrom44To45();
                        // Update Config table
                        sql = "Update Config set DBVERSION = " + _actualVersion.ToString() + " where AKTIV = 'Y'";
                        // Runs the version write inside currentTransaction, the transaction open
                        // at this point, so it commits together with the last step.
                        using (DbCommand command = currentConnection.CreateCommand())
                        {
                            command.Transaction = currentTransaction;
                            command.CommandText = sql;
                            command.ExecuteNonQuery();
                        }
                        // Commit transaction
                        currentTransaction.Commit();

                    }
                    catch (Exception)
                    {
                        // Rollback transaction
                        currentTransaction.Rollback();
                        // Rethrows after the rollback, so Init and its callers see the original
                        // exception.
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Runs one non-query statement on the shared connection within currentTransaction; it
        /// needs CheckDBUpdate to have opened both first.
        /// </summary>
        private static void ExecuteSQL(string SQL)
        {
            using (DbCommand command = currentConnection.CreateCommand())
            {
                command.Transaction = currentTransaction;
                command.CommandText = SQL;
                command.ExecuteNonQuery();
            }
        }

        private static void UpdateFrom44To45()
        {
            // Adds DATABEFORE and DATAAFTER to LOGS with the D_TEXTBLOB domain.
            ExecuteSQL("ALTER TABLE LOGS ADD DATABEFORE \"D_TEXTBLOB\"");
            ExecuteSQL("ALTER TABLE LOGS ADD DATAAFTER \"D_TEXTBLOB\"");
            _actualVersion = TARGETVERSION;
        }
        private static void UpdateFrom43To44()
        {
            // Creates GROUPS_NODES, gives it a composite key of GROUPID and NODEID, grants read
            // access to DBREADER and links both columns by foreign key to GROUPS and ARBPAK; the
            // key must come before the foreign keys that rely on the table.
            ExecuteSQL(@"
                CREATE TABLE GROUPS_NODES
                (
                   GROUPID   INTEGER   NOT NULL,
                   NODEID    INTEGER   NOT NULL
                )");
            ExecuteSQL(@"
                ALTER TABLE GROUPS_NODES
                   ADD CONSTRAINT PK_GROUPSNODES
                   PRIMARY KEY (GROUPID, NODEID);");
            ExecuteSQL(@"
                GRANT SELECT ON GROUPS_NODES TO DBREADER;");
            ExecuteSQL(@"
                ALTER TABLE GROUPS_NODES
                  ADD CONSTRAINT FK_GROUPSNODES_GROUPS FOREIGN KEY (GROUPID)
                  REFERENCES GROUPS (AUTOID) 
                  ON UPDATE NO ACTION
                  ON DELETE NO ACTION;");
            ExecuteSQL(@"
                ALTER TABLE GROUPS_NODES
                  ADD CONSTRAINT FK_GROUPSNODES_NODES FOREIGN KEY (NODEID)
                  REFERENCES ARBPAK (ARBEITSPAKETID) 
                  ON UPDATE NO ACTION
                  ON DELETE NO ACTION;");
            _actualVersion = 44;
        }

        private static void UpdateFrom42To43()
        {
         
            // Builds GROUPS_EMPLOYEES the same way, linking GROUPID to GROUPS and EMPLOYEEID to
            // MITARBEI.MITARBEITERID.
            ExecuteSQL(@"
                CREATE TABLE GROUPS_EMPLOYEES
                (
                   GROUPID      INTEGER   NOT NULL,
                   EMPLOYEEID  INTEGER   NOT NULL
                )");
            ExecuteSQL(@"
                ALTER TABLE GROUPS_EMPLOYEES
                   ADD CONSTRAINT PK_GROUPSEMPLOYEES
                   PRIMARY KEY (GROUPID, EMPLOYEEID);");
            ExecuteSQL(@"
                GRANT SELECT ON GROUPS_EMPLOYEES TO DBREADER;");
            ExecuteSQL(@"
                ALTER TABLE GROUPS_EMPLOYEES
                  ADD CONSTRAINT FK_GROUPSEMPLOYEES_GROUPS FOREIGN KEY (GROUPID)
                  REFERENCES GROUPS (AUTOID) 
                  ON UPDATE NO ACTION
                  ON DELETE NO ACTION;");
            ExecuteSQL(@"
                ALTER TABLE GROUPS_EMPLOYEES
                  ADD CONSTRAINT FK_GROUPSEMPLOYEES_EMPLOYEES FOREIGN KEY (EMPLOYEEID)
                  REFERENCES MITARBEI (MITARBEITERID) 
                  ON UPDATE NO ACTION
                  ON DELETE NO ACTION;");
            _actualVersion = 43;
        }
        private static void UpdateFrom41To42()
        {
            // Widens ATTACHMENT.LOCALFILEPATH to VARCHAR(4096).
            ExecuteSQL("ALTER TABLE ATTACHMENT ALTER LOCALFILEPATH TYPE VARCHAR(4096)");
            _actualVersion = 42;
        }
        private static void UpdateFrom40To41()
        {
            // Drops PK_COSTS and re-creates it on AUTOID alone; the drop must come first because a
            // constraint name can exist only once.
            ExecuteSQL("ALTER TABLE COSTS DROP CONSTRAINT PK_COSTS");
            ExecuteSQL("alter table COSTS add constraint PK_COSTS primary key(AUTOID)");
            _actualVersion = 41;
        }

        private static void UpdateFrom39To40()
        {
            ExecuteSQL("ALTER TABLE MITARBEI ADD ALWAYSUSEXTPASSWORD CHAR(1)");
            _actualVersion = 40;
        }


        private static void UpdateFrom38To39()
        {
            // Adds the CUSTOMERID column before the foreign key that references it to KUNDEN.
            ExecuteSQL("ALTER TABLE SAETZE ADD CUSTOMERID INTEGER");
            ExecuteSQL("ALTER TABLE SAETZE ADD CONSTRAINT FK_SAETZE_KUNDEN FOREIGN KEY (CUSTOMERID) REFERENCES KUNDEN (KUNDENID)");
            _actualVersion = 39;
        }

        /// <summary>
        /// Moves SAETZE to an AUTOID primary key fed by a generator and a before-insert trigger,
        /// committing between phases. It adds the two date columns with defaults, drops the old
        /// key, adds AUTOID and deletes rows whose SOURCETABLE differs from 3.
        /// </summary>
        private static void UpdateFrom29To30()
        {
            string SQL = "ALTER TABLE SAETZE ADD VALIDFROM DATE DEFAULT '2000-01-01' ";
            ExecuteSQL(SQL);

            SQL = "ALTER TABLE SAETZE ADD VALIDUNTIL DATE DEFAULT '3999-12-31' ";
            ExecuteSQL(SQL);

            SQL = "ALTER TABLE SAETZE DROP CONSTRAINT PK_SAETZE";
            ExecuteSQL(SQL);

            SQL = "ALTER TABLE SAETZE ADD AUTOID INTEGER NOT NULL";
            ExecuteSQL(SQL);

            // Runs before numbering, so only the remaining rows receive AUTOID values.
            SQL = "DELETE FROM SAETZE WHERE SOURCETABLE <> 3";
            ExecuteSQL(SQL);

            // Commits and opens a new transaction; from here on the catch in CheckDBUpdate can
            // roll back only work done after the latest commit.
            currentTransaction.Commit();
            currentTransaction = currentConnection.BeginTransaction();

            // Numbering starts at 1 and rises by one per row read.
            int AUTOID = 1;
            SQL = "SELECT * FROM SAETZE";
            using (DbCommand command = currentConnection.CreateCommand())
            {
                command.Transaction = currentTransaction;
                command.CommandText = SQL;
                DbDataReader reader1 = command.ExecuteReader();

                while (reader1.Read())
                {
                    // Reads the second and third columns of SELECT * as SOURCEID and
                    // MITARBEITERID, so this relies on the table's column order.
                    int _SOURCEID = reader1.GetInt32(1);
                    int _MITARBEITERID = reader1.GetInt32(2);

                    // Each row is found by its SOURCEID and MITARBEITERID pair; three rows get
                    // AUTOID 1, 2 and 3, leaving AUTOID at 4.
                    SQL = "UPDATE SAETZE SET AUTOID=" + AUTOID.ToString() + " WHERE SOURCEID=" + _SOURCEID.ToString() + " AND MITARBEITERID = " + _MITARBEITERID.ToString();
                    ExecuteSQL(SQL);

                    AUTOID++;
                }
            }
            currentTransaction.Commit();
            currentTransaction = currentConnection.BeginTransaction();

            // The primary key is added only after every row has an AUTOID.
            SQL = "ALTER TABLE SAETZE ADD CONSTRAINT PK_SAETZE PRIMARY KEY(AUTOID)";
            ExecuteSQL(SQL);
            currentTransaction.Commit();

            currentTransaction = currentConnection.BeginTransaction();

            // Queries RDB$GENERATORS so GEN_SAETZE is created only when it is not already there.
            bool GENEXIST = false;
            SQL = "SELECT Count(*) FROM RDB$GENERATORS WHERE RDB$GENERATOR_NAME='GEN_SAETZE'";
            using (DbCommand command = currentConnection.CreateCommand())
            {
                command.Transaction = currentTransaction;
                command.CommandText = SQL;
                if (Convert.ToInt32(command.ExecuteScalar()) > 0)
                    GENEXIST = true;
            }
            if (!GENEXIST)
            {
                SQL = "CREATE GENERATOR \"GEN_SAETZE\";";
                ExecuteSQL(SQL);
            }
            // Sets the generator to the value after the last AUTOID used; with three rows it is
            // set to 4, so GEN_ID(GEN_SAETZE,1) in the trigger gives 5 to the next insert.
            SQL = "SET GENERATOR GEN_SAETZE TO " + AUTOID.ToString();
            ExecuteSQL(SQL);
            currentTransaction.Commit();

            currentTransaction = currentConnection.BeginTransaction();
            // The trigger fills AUTOID only when an insert leaves it null or 0, so explicit values
            // pass through.
            SQL = "CREATE TRIGGER \"SAETZE_BEFOREINSERT\" FOR \"SAETZE\" ACTIVE BEFORE INSERT POSITION 0 AS BEGIN   if ((new.autoid IS null) OR (new.autoid = 0)) then BEGIN NEW.AUTOID = GEN_ID(GEN_SAETZE,1); END END ";
            ExecuteSQL(SQL);

            _actualVersion = 30;
        }
        private static void UpdateFrom30To31()
        {
            // Adds RTFMEMO to ARBPAK with the D_TEXTBLOB domain.
            ExecuteSQL("ALTER TABLE ARBPAK ADD RTFMEMO \"D_TEXTBLOB\"");
            _actualVersion = 31;
        }
        private static void UpdateFrom31To32()
        {
            ExecuteSQL("DROP INDEX FULLSORT");
            _actualVersion = 32;
        }
        private static void UpdateFrom32To33()
        {
            ExecuteSQL("ALTER TABLE MITARBEI ADD SUPPLIERNUMBER VARCHAR(30)");
            _actualVersion = 33;
        }
        private static void UpdateFrom33To34()
        {
            ExecuteSQL("ALTER TABLE SAETZE ADD CONSTRAINT FK_SAETZE_MITARBEI FOREIGN KEY (MITARBEITERID) REFERENCES MITARBEI (MITARBEITERID)");
            _actualVersion = 34;
        }
        private static void UpdateFrom34To35()
        {
            // Clears RDB$NULL_FLAG in the Firebird system table, which drops NOT NULL from
            // SAETZE.SOURCEID and SAETZE.MITARBEITERID.
            ExecuteSQL("update RDB$RELATION_FIELDS set RDB$NULL_FLAG = NULL where (RDB$FIELD_NAME = 'SOURCEID') and (RDB$RELATION_NAME = 'SAETZE')");
            ExecuteSQL("update RDB$RELATION_FIELDS set RDB$NULL_FLAG = NULL where (RDB$FIELD_NAME = 'MITARBEITERID') and (RDB$RELATION_NAME = 'SAETZE')");
            _actualVersion = 35;
        }
        private static void UpdateFrom35To36()
        {
            // Adds UTC_START and UTC_END as TIMESTAMP columns to ARBSIT.
            ExecuteSQL("ALTER TABLE ARBSIT ADD UTC_START TIMESTAMP");
            ExecuteSQL("ALTER TABLE ARBSIT ADD UTC_END TIMESTAMP ");
            _actualVersion = 36;
        }

        private static void UpdateFrom36To37()
        {
            // NOT NULL with a default lets existing CONFIG rows take the column; the commit that
            // follows finishes the column addition before the data update.
            ExecuteSQL("ALTER TABLE CONFIG ADD GUID VARCHAR(40) CHARACTER SET UTF8 DEFAULT 'Hurz' NOT NULL ");
            currentTransaction.Commit();
            currentTransaction = currentConnection.BeginTransaction();
            // Gives each CONFIG row its own generated UUID string, so the primary key added next
            // does not meet duplicate values.
            ExecuteSQL("UPDATE CONFIG SET GUID = UUID_TO_CHAR(GEN_UUID())");
            ExecuteSQL("ALTER TABLE CONFIG ADD CONSTRAINT PK_CONFIG PRIMARY KEY(GUID);");
            _actualVersion = 37;
        }

        private static void UpdateFrom37To38()
        {
            ExecuteSQL("update RDB$FIELDS set RDB$CHARACTER_SET_ID = 21 where RDB$FIELD_NAME = 'RDB$68'");
            _actualVersion = 38;
        }


    }
}
