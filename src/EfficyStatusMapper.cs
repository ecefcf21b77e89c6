/*
 * Maps status codes to their older French labels and back again; List builds a new dictionary on
 * every call, and both lookups search it.
 */
using System.Collections.Generic;
using System.Linq;

namespace BusinessClient
{
    public static class EfficyStatusMapper
    {
        /// <summary>
        /// It is important to remind that "KEY" = new allowed values "VALUE" = old deprecated values
        /// </summary>
        public static Dictionary<string,string> List()
        {
            return new Dictionary<string, string>() { { "EMPLOYEE", "Salarié" }, { "SKILLSSPONSORSHIP", "Mécénat de compétence" }, { "INTERN", "Stagiaire" }, { "CIVICSERVICE", "Service civique" }, { "ALTERNATING", "Alternant" }, { "VOLUNTEER", "Bénévole" } };
        }

        public static string GetByValue(string value)
        {
            // An unknown label matches nothing, so the default pair is returned and its Key is
            // null.
            return List().FirstOrDefault(x=>x.Value == value).Key;
        }

        public static string GetByKey(string key)
        {
            string value = string.Empty;
            // If the key is absent, TryGetValue sets value to null, so null is returned instead of
            // the empty string; a null key throws.
            List().TryGetValue(key, out value);
            return value;
        }
    }
}
