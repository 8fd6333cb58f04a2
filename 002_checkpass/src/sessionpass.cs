/*
 * Grants admin only for a non-blank name and an admin flag whose trimmed text is exactly "true".
 */
using System;
namespace checkpass
{
    public class sessionpass
    {
        public bool checkadmin(object name, object isadmin)
        {
            try
            {
                if (name.ToString().Trim() == "" || name == null) return false;
                // The comparison is case-sensitive, so "True" fails.
                if (isadmin.ToString().Trim() != "true") return false;
                return true;
            }
            catch
            {
                // Null arguments throw at ToString and end here as false.
                return false;
            }
        }
    }
}
