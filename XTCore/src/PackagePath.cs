/*
 * Holds the chain of UserPackages from the root down to one package. It can be built by walking
 * Parent links up from a node id or by extending the parent's own path. The chain can be shown as
 * a backslash-joined caption string, turned into an id list, deep-cloned, or saved node by node in
 * root-first order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalteRen.DataContracts;
using XTModel;

namespace XTCore
{
    public class PackagePath : ICloneable
    {
        protected List<UserPackage> _packages;

        public ICollection<UserPackage> Packages => _packages;

        protected PackagePath() { }

        // Load path from one package
        public PackagePath(long nodeID, XTApplication application)
        {
            UserPackage checkPackage = application.GetUserPackage(nodeID);

            // Store packages
            _packages = new List<UserPackage>();
            // The loop walks up until Parent is null and then reverses the list, so index 0 is the
            // root and the last entry is the requested package; an unknown id gives an empty path.
            while (checkPackage != null)
            {
                _packages.Add(checkPackage);
                checkPackage = checkPackage.Parent;
            }

            _packages.Reverse();
        }

        // Load path from parent path
        public PackagePath(UserPackage package)
        {
            if (package.IsRoot)
            {
                _packages = new List<UserPackage>();
            }
            else
            {
                // This relies on the parent's Path already being built; ToList copies it, so
                // appending here leaves the parent's list unchanged.
                _packages = package.Parent.Path.Packages.ToList();
            }

            _packages.Add(package);
        }

        public override string ToString()
        {
            string returnString = "";

            foreach (UserPackage pac in _packages)
            {
                returnString += pac.Caption + "\\";
            }

            // Remove last \;
            if (returnString.Length > 0)
            {
                // Only the trailing separator is removed; for example, captions A and B give A\B,
                // and an empty path gives an empty string.
                returnString = returnString.Remove(returnString.Length - 1);
            }

            return returnString;
        }

        public ICollection<int> ToIDList()
        {
            List<int> ids = new List<int>();

            foreach (UserPackage pack in _packages)
            {
                ids.Add(pack.AutoID);
            }

            return ids;
        }

        public object Clone()
        {
            // Create and clone objects into new list
            PackagePath newPath = new PackagePath();
            newPath._packages = new List<UserPackage>();

            foreach (UserPackage pac in _packages)
            {
                // Each package is cloned on its own, so the new path does not share UserPackage
                // instances with this one.
                newPath._packages.Add((UserPackage)pac.Clone());
            }

            return newPath;
        }

        public void SaveChanges(Entities ent, bool undoMode = false)
        {
            foreach (UserPackage pac in _packages)
            {
                pac.SaveChanges(ent, false, undoMode);
                // Each package is saved and then has its data timestamp set before the next one,
                // moving from the root towards the leaf.
                pac.SetDataTimeStamp(ent);
            }
        }
    }
}
