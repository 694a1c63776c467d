/*
 * Holds one user account. UserRole holds the whole RoleInfo, and LoginID is the value
 * GetUserByLoginId looks up. BeginTime and EndTime are nullable dates that the example prints as
 * the account's validity span.
 */
using System;

namespace ServerTestModel
{
    /// <summary>
    /// 用户信息
    /// </summary>
    public class UserInfo
    {
        public int UserID { get; set; }
        public string LoginID { get; set; }
        public string LoginPwd { get; set; }
        public string UserName { get; set; }
        public string CompanyName { get; set; }
        public string Email { get; set; }
        public int Loginstate { get; set; }
        public int UserState { get; set; }
        public bool Gender { get; set; }
        public bool IsDelete { get; set; }
        public RoleInfo UserRole { get; set; }
        public DateTime? BeginTime { get; set; }
        public DateTime? EndTime { get; set; }
    }
}
