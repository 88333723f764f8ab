/*
 * Saves and reads licence settings as XML in a file named XTLicence.lic in the current directory,
 * with a hash of the Settings element stored beside it. Write builds the Settings block, hashes
 * its serialized text and saves both. Load reads the values back, hashes the loaded Settings text
 * again and sets Verified by comparing the two hashes. One shared instance is exposed through
 * Instance.
 */
using System;
using System.Xml.Linq;
using System.Security.Cryptography;
using DalteRen.DataContracts;
using DalteRen.Shared;

namespace XTCore.Encryption
{
    public class XTLicence : LicenceData
    {
        protected static XTLicence _instance = new XTLicence();
        public bool Verified { get; set; }
        protected string _hash { get; set; }

        static public XTLicence Instance
        {
            get { return _instance; }
        }

        public void Write()
        {
            XElement root = new XElement("Licence");
            XDocument xDoc = new XDocument(
                new XDeclaration("1.0", "utf-8", "yes"), root);

            XElement xset = new XElement("Settings");
            root.Add(xset);
            xset.Add(new XElement("LicTaker", this.LicenceTaker));
            xset.Add(new XElement("Seats", Convert.ToString(this.Seats)));
            // The round-trip "O" format keeps the full date and time, so DateTime.Parse in Load
            // reads the same value back.
            xset.Add(new XElement("ExpiryDate", this.ExpiryDate.ToString("O")));
            xset.SetXMLBoolElement("TwoStepDeduction", this.TwoStepDeduction);
            xset.SetXMLBoolElement("WebEnabled", this.WebEnabled);
            xset.SetXMLBoolElement("AttachmentsEnabled", this.AttachmentsEnabled);

            var switches = new XElement("Switches");
            xset.Add(switches);
            switches.SetXMLBoolElement("WorkCalendar", Switches.EnableWorkCalendar);
            switches.SetXMLBoolElement("StopWatch", Switches.EnableStopWatch);
            switches.SetXMLBoolElement("UserFields", Switches.EnableUserFields);


            // The hash covers only the Settings element text, so Load must produce the same
            // serialized form for Verified to come out true.
            _hash = Encrypter.CreateHashBase64(xset.ToString());

            XElement xhash = new XElement("Hashvalue", this._hash);
            root.Add(xhash);

            xDoc.Save("XTLicence.lic");
        }

        public void Load()
        {
            XDocument xDoc = XDocument.Load("XTLicence.lic");
            XElement xset = xDoc.Root.Element("Settings");
            // A missing Settings, LicTaker, Seats or ExpiryDate element makes these reads throw,
            // since Element returns null for an absent name.
            this.LicenceTaker = xset.Element("LicTaker").Value;
            this.Seats = Convert.ToInt32(xset.Element("Seats").Value);
            this.ExpiryDate = DateTime.Parse(xset.Element("ExpiryDate").Value);
            this.TwoStepDeduction = xset.ParseXMLBoolElement("TwoStepDeduction", false);
            this.WebEnabled = xset.ParseXMLBoolElement("WebEnabled", false);
            this.AttachmentsEnabled = xset.ParseXMLBoolElement("AttachmentsEnabled", false);

            var switches = xset.Element("Switches");
            // Switches is optional; when it is absent, the switch values are left as they were.
            if (switches != null)
            {
                Switches.EnableWorkCalendar = switches.ParseXMLBoolElement("WorkCalendar", false);
                Switches.EnableUserFields = switches.ParseXMLBoolElement("UserFields", false);
                Switches.EnableStopWatch = switches.ParseXMLBoolElement("StopWatch", false);
            }

            this._hash = xDoc.Root.Element("Hashvalue").Value;
            string hash = Encrypter.CreateHashBase64(xset.ToString());
            // A mismatch does not throw: Verified is just set to false, and the values already
            // loaded stay in place.
            this.Verified = (hash == this._hash);
            
        }
    }
}
