/*
 * Decides whether a name and an admin flag mark a signed-in administrator: the name must be
 * non-blank and the flag's text must be exactly "true".
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace checkpass
{
    /// <summary>
    /// sessionpass 的摘要说明
    /// </summary>
    public class sessionpass
    {
        public bool checkadmin(object name, object isadmin)
        {
            try
            {
                if (name.ToString().Trim() == "" || name == null)
                {
                    return false;
                }
                else
                {
                    // The comparison is case-sensitive, so a boolean true fails: its ToString
                    // gives "True".
                    if (isadmin.ToString().Trim() != "true" || isadmin == null)
                    {
                        return false;
                    }
                    return true;
                }
            }
            catch
            {
                // A null argument throws at ToString and lands here, so it also yields false.
                return false;
            }
        }
    }
}
