/*
 * Adds construction and persistence to WageData. A PackageWage is built by copying WageData fields
 * through reflection or by reading a SAETZE row. That row maps missing dates to the shared minimum
 * and maximum dates and treats a wage of -1 as no wage. InsertIntoDB does the reverse and turns -1
 * ids into database nulls.
 */
using System.Collections.Generic;
using System.Reflection;
using XTCore;
using DalteRen;
using DalteRen.DataContracts;
using XTModel;

namespace XTCore
{
    public class PackageWage : WageData
    {
        public PackageWage(WageData baseObj)
        {
            AssignBaseValues(baseObj);
        }

        public PackageWage(SAETZE data)
        {
            AutoID = data.AUTOID;
            // A missing start date becomes SharedConst.MINDATE and a missing end becomes
            // SharedConst.MAXDATE, so the validity range is always bounded on both sides.
            ValidFrom = (data.VALIDFROM.HasValue) ? data.VALIDFROM.GetValueOrDefault() : SharedConst.MINDATE;
            ValidUntil = (data.VALIDUNTIL.HasValue) ? data.VALIDUNTIL.GetValueOrDefault() : SharedConst.MAXDATE;

            if (data.STUNDENSATZEXTERN == -1)
            {
                WageExtern = null;
            }
            else
            {
                WageExtern = data.STUNDENSATZEXTERN;
            }

            if (data.STUNDENSATZINTERN == -1)
            {
                WageIntern = null;
            }
            else
            {
                WageIntern = data.STUNDENSATZINTERN;
            }
        }

        public void AssignBaseValues(WageData baseObj)
        {
            // Copies every instance field that reflection reports for WageData, public or not, so
            // fields added there later are picked up without changes here.
            foreach (FieldInfo field in typeof(WageData).GetFields(BindingFlags.NonPublic |
                                                                   BindingFlags.Public |
                                                                   BindingFlags.Instance))
            {
                field.SetValue(this, field.GetValue(baseObj));
            }
        }

        /// <summary>
        /// For the three id parameters, -1 means none and is stored as null; customerID is -1 by
        /// default.
        /// </summary>
        public void InsertIntoDB(Entities ent, int sourceID, int employeeID, short sourceTable, int customerID = -1)
        {
            SAETZE dbWage = new SAETZE();

            if (employeeID != -1)
            {
                dbWage.MITARBEITERID = employeeID;
            }
            else
            {
                dbWage.MITARBEITERID = null;
            }

            if (sourceID != -1)
            {
                dbWage.SOURCEID = sourceID;
            }
            else
            {
                dbWage.SOURCEID = null;
            }

            if (customerID != -1)
            {
                dbWage.CUSTOMERID = customerID;
            }
            else
            {
                dbWage.CUSTOMERID = null;
            }

            dbWage.SOURCETABLE = sourceTable;
            dbWage.VALIDFROM = ValidFrom;
            dbWage.VALIDUNTIL = ValidUntil;
            // A null wage is stored as -1, which reads back as null.
            dbWage.STUNDENSATZEXTERN = WageExtern.GetValueOrDefault(-1);
            dbWage.STUNDENSATZINTERN = WageIntern.GetValueOrDefault(-1);

            ent.SAETZE.Add(dbWage);
            // AutoID is read from the entity right after it is added to the set, before anything
            // in this method saves it.
            AutoID = dbWage.AUTOID;
        }

        public PackageWage Clone()
        {
            // Wrapping the result of base.Clone in the copy constructor makes the clone a
            // PackageWage again.
            return new PackageWage(base.Clone());
        }
    }
}
