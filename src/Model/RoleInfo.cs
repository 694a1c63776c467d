/*
 * Holds one role. RoleId comes from AddRoleInfo, and UserInfo and RoleRight refer to the whole
 * object.
 */
using System;

namespace ServerTestModel
{
    /// <summary>
    /// 角色信息
    /// </summary>
    public class RoleInfo
    {
        public int RoleId { get; set; }
        public string RoleName { get; set; }
        public string RoleDesc { get; set; }
        public int DisCount { get; set; }
        public bool IsDelete { get; set; }
    }
}
