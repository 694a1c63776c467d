/*
 * Links one role to one menu node by holding both whole objects.
 */
using System;

namespace ServerTestModel
{
    /// <summary>
    /// 角色权限
    /// </summary>
    public class RoleRight
    {
        public int RoleRightId { get; set; }
        public RoleInfo Role { get; set; }
        public SysFun Node { get; set; }
    }
}
