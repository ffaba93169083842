using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Dalravik.Data.Service
{
    /// <summary>
    /// Looks up users' roles in App_Data/UserRole.xml under the application's base directory,
    /// one UserRole element per user-role pair: &lt;UserRole UserName="admin" RoleId="1000" /&gt;.
    /// </summary>
    public class RoleService
    {
        /// <summary>
        /// 0 when the user holds the role, else -1.
        /// </summary>
        public int HasRole(string userName, int roleId)
        {
            return HasRole(userName, new int[] { roleId });
        }

        /// <summary>
        /// The index in roleIds of the first role that the user holds, else -1.
        /// </summary>
        public int HasRole(string userName, int[] roleIds)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "UserRole.xml");
            int[] held = XDocument.Load(path).Root.Elements("UserRole")
                .Where(row => (string)row.Attribute("UserName") == userName)
                .Select(row => (int)row.Attribute("RoleId"))
                .ToArray();
            return Array.FindIndex(roleIds, roleId => held.Contains(roleId));
        }
    }
}
