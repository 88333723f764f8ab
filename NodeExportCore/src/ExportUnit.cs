/*
 * Accumulates totals for one package: cost, internal and external wage, pause, and hours per
 * employee ID. Units are merged with Add or AddAll, which sum field by field. Hours is not stored
 * but computed on each read from the per-employee entries. ToXElements writes the totals and then
 * one EmployeeHours element per employee into the given parent element.
 */
using System.Collections.Generic;
using System.Linq;
using XTCore;
using System.Xml.Linq;
using static NodeExportCore.Constants;

namespace NodeExportCore
{
    public class ExportUnit
    {
        public UserPackage Package { get; set; }

        private decimal cost = 0;
        private decimal wageI = 0;
        private decimal wageE = 0;
        private decimal pause = 0;

        /// <summary>
        /// Keyed by employee ID; each value is that employee's summed hours.
        /// </summary>
        private Dictionary<int, decimal> emplHours = new Dictionary<int, decimal>();

        public ExportUnit()
        {

        }

        public ExportUnit(UserPackage node)
        {
            Package = node;
        }

        #region properties
        public decimal WageE
        {
            get { return wageE; }
            set { wageE = value; }
        }
        public decimal WageI
        {
            get { return wageI; }
            set { wageI = value; }
        }
        public decimal Cost
        {
            get { return cost; }
            set { cost = value; }
        }
        public Dictionary<int, decimal> EmplHours
        {
            get { return emplHours; }
            // Replaces the whole dictionary, so the unit then works on the caller's instance.
            set { emplHours = value; }
        }
        public decimal Hours
        {
            // An empty dictionary gives 0; entries {1: 2.5, 4: 1.0} give 3.5.
            get { return emplHours.Sum((x) => x.Value); }
        }
        public decimal Pause
        {
            // There is no setter; pause only grows through AddPause or Add.
            get { return pause; }
        }
        #endregion properties

        #region add methods
        /// <summary>
        /// The other unit must not be null. Employee hours merge by key, so {1: 2} plus {1: 3, 2:
        /// 1} gives {1: 5, 2: 1}.
        /// </summary>
        public void Add(ExportUnit other)
        {
            AddCost(other.Cost);
            AddWageI(other.WageI);
            AddWageE(other.WageE);
            AddPause(other.Pause);
            foreach (var emplId in other.EmplHours.Keys)
            {
                AddEmplHours(emplId, other.EmplHours[emplId]);
            }
        }

        /// <summary>
        /// Skips null items and returns true only if at least one unit was merged; an empty or
        /// all-null collection returns false.
        /// </summary>
        public bool AddAll(ICollection<ExportUnit> others)
        {
            bool ret = false;
            foreach (var other in others)
            {
                if (other != null)
                {
                    Add(other);
                    ret = true;
                }
            }
            return ret;
        }

        public void AddEmplHours(int emplId, decimal hours)
        {
            if (emplHours.ContainsKey(emplId))
            {
                emplHours[emplId] += hours;
            }
            else
            {
                emplHours.Add(emplId, hours);
            }
        }

        public void AddCost(decimal c)
        {
            cost += c;
        }
        public void AddWageI(decimal wi)
        {
            wageI += wi;
        }
        public void AddWageE(decimal we)
        {
            wageE += we;
        }
        public void AddPause(decimal p)
        {
            pause += p;
        }
        #endregion add methods

        public void ToXElements(XElement parent)
        {
            Tools.AddObjectXML(this, parent, EXPORTUNITTRANS);
            foreach (var h in EmplHours)
            {
                // Key 3 with value 1.5 is appended as <EmployeeHours
                // EmployeeID="EM3">1.500000</EmployeeHours>, after whatever AddObjectXML adds.
                parent.Add(new XElement("EmployeeHours", new XAttribute("EmployeeID", EMPLABEL+h.Key.ToString()), h.Value.ToString(STDDECIMAL, DECIMALFORMATCULTURE)));
            }
        }
    }
}
