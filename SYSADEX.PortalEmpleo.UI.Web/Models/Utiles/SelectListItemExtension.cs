/*
 * Builds drop-down items from a dictionary. Each key becomes Value and its text becomes Text. The
 * selected item is picked by position, not by key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace SYSADEX.PortalEmpleo.UI.Web.Models.Utiles
{
    public static class SelectListItemExtension
    {
        public static IEnumerable<SelectListItem> GetSelectListItem(Dictionary<int, string> items, int itemSelected)
        {
            var theList = new List<SelectListItem>();

            foreach (int key in items.Keys)
            {
                theList.Add(new SelectListItem
                {
                    Value = key.ToString(),
                    Text = items[key],
                    Selected = false
                });
            }

            // itemSelected is a position in key order: for keys 5, 7 and 9, passing 1 selects
            // Value "7", and passing 3 or more selects nothing.
            if (theList.Count() > itemSelected)
            {
                theList[itemSelected].Selected = true;
            }

            return theList;
        }
    }
}
