using System.Collections.Generic;
using System.Linq;
using DalteRen.DataContracts;
using XTCore;

namespace XTIntermediate
{
    /// <summary>
    /// The user's favourite packages, kept as path id lists in UserSettings.FavouriteIDs; the
    /// favourites tree shows the paths to them and everything below them.
    /// </summary>
    public static class Favourites
    {
        /// <summary>
        /// Current id paths of the stored favourites (a favourite is the last id of its stored
        /// path, so a moved package is found at its new place); deleted packages are left out.
        /// </summary>
        private static List<List<int>> GetPaths(XTApplication app)
        {
            return app.Settings.UserSettings.FavouriteIDs.Where(ids => ids.Any())
                .Select(ids => app.GetUserPackage(ids.Last())).Where(p => p != null)
                .Select(p => p.Path.ToIDList().ToList()).ToList();
        }

        private static FavouriteNodeData ToFavData(UserPackage node, List<List<int>> favPaths)
        {
            List<int> path = node.Path.ToIDList().ToList();
            return new FavouriteNodeData
            {
                Node = XTNode.ToData(node),
                IsFavourite = favPaths.Any(f => f.SequenceEqual(path)),
                IsParentFavourite = favPaths.Any(f => f.Count < path.Count && path.Take(f.Count).SequenceEqual(f)),
                IsChildFavourite = favPaths.Any(f => f.Count > path.Count && f.Take(path.Count).SequenceEqual(path))
            };
        }

        public static ICollection<FavouriteNodeData> GetFavouriteProjects(XTApplication app)
        {
            var favPaths = GetPaths(app);
            return favPaths.Select(f => f.First()).Distinct().Select(id => app.GetUserPackage(id))
                .Where(p => p.AccDescriptor.HasReadAccess()).Select(p => ToFavData(p, favPaths)).ToList();
        }

        /// <summary>
        /// Below a favourite every visible child is listed; above one only the children on the way
        /// to a favourite.
        /// </summary>
        public static ICollection<FavouriteNodeData> GetFavouriteNodes(XTApplication app, FavouriteNodeData parent)
        {
            var favPaths = GetPaths(app);
            UserPackage parentNode = app.GetUserPackage(parent.Node.AutoID);
            FavouriteNodeData parentFav = ToFavData(parentNode, favPaths);
            bool belowFavourite = parentFav.IsFavourite || parentFav.IsParentFavourite;
            var result = new List<FavouriteNodeData>();
            foreach (UserPackage child in parentNode.Childs)
            {
                FavouriteNodeData fav = ToFavData(child, favPaths);
                if ((fav.IsFavourite || fav.IsChildFavourite) ? child.AccDescriptor.HasReadAccess() : belowFavourite && XTNode.IsVisible(app, child))
                    result.Add(fav);
            }
            return result;
        }

        public static void AddFavourite(XTApplication app, PackageData favToAdd)
        {
            var settings = app.Settings.UserSettings;
            if (settings.FavouriteIDs.Any(ids => ids.Any() && ids.Last() == favToAdd.AutoID))
                return;
            UserPackage node = app.GetUserPackage(favToAdd.AutoID);
            settings.FavouriteIDs.Add(node.Path.ToIDList().ToList());
            app.Settings.SaveUserSettings(app.LoginUser, settings);
        }

        public static void RemoveFavourite(XTApplication app, FavouriteNodeData favToRemove)
        {
            var settings = app.Settings.UserSettings;
            foreach (var ids in settings.FavouriteIDs.Where(ids => !ids.Any() || ids.Last() == favToRemove.Node.AutoID).ToList())
                settings.FavouriteIDs.Remove(ids);
            app.Settings.SaveUserSettings(app.LoginUser, settings);
        }
    }
}
