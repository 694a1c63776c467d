/*
 * Maps rows of the UserInfo table to UserInfo objects and back. Query methods build SQL text, some
 * from caller-supplied where and order fragments, and pass it to one of two private mappers. These
 * fill a DataTable through DBHelper.GetDataSet, copy each column into a UserInfo and resolve the
 * stored role id through RoleInfoDAL.GetRoleById. Update and insert send every column as a
 * parameter, replacing a null BeginTime or EndTime with DBNull.Value, and insert returns the new
 * UserID read in the same batch.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using System.Text;
using ServerTestModel;
using System.Data;
using System.Data.SqlClient;

namespace ServerTestDAL
{
    /// <summary>
    /// 操作用户信息的类
    /// </summary>
    public class UserInfoDAL
    {
        #region 私有的，通过sql返回用户集合
        /// <summary>
        /// 通过sql返回用户集合
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        private static IList<UserInfo> GetUserInfoBySql(string sql)
        {
            // A query with its own column list must include every column read below, or the
            // DataRow indexer throws on the first missing name.
            List<UserInfo> users = new List<UserInfo>();

            //创建一个DataTable,用于存储返回的数据
            DataTable dataTable = DBHelper.GetDataSet(sql);

            //使用DataTable来遍历返回的数据
            foreach (DataRow dataRow in dataTable.Rows)
            {
                //创建一个User类的对象
                UserInfo user = new UserInfo();

                //基于取到的数据构建一个UserInfo对象
                //1实例化对象
                user.UserID = Convert.ToInt32(dataRow["UserID"]);
                // Text columns go through ToString, so DBNull becomes an empty string, not null.
                // The integer and bit columns go through Convert, which throws on DBNull.
                user.LoginID = dataRow["LoginID"].ToString();
                user.LoginPwd = dataRow["LoginPwd"].ToString();
                user.Loginstate = Convert.ToInt32(dataRow["Loginstate"]);
                user.Email = dataRow["Email"].ToString();
                // UserRole stores a role id, which is turned into the role object by one more
                // lookup per row.
                user.UserRole = RoleInfoDAL.GetRoleById(Convert.ToInt32(dataRow["UserRole"]));
                user.UserName = dataRow["UserName"].ToString();
                user.Gender = Convert.ToBoolean(dataRow["Gender"]);
                user.IsDelete = Convert.ToBoolean(dataRow["IsDelete"]);
                // The column is read under the name CompanvName; the select list, update and
                // insert all use this same spelling, so it must match the table.
                user.CompanyName = dataRow["CompanvName"].ToString();
                user.UserState = Convert.ToInt32(dataRow["UserState"]);
                // BeginTime and EndTime may be NULL in the table. In that case the property is not
                // assigned and keeps the value UserInfo starts with.
                if (!(dataRow["BeginTime"] is DBNull))
                     user.BeginTime = Convert.ToDateTime(dataRow["BeginTime"]);
                   if (!(dataRow["EndTime"] is DBNull))
                    user.EndTime = Convert.ToDateTime(dataRow["EndTime"]);

                //2添加到List中去
                users.Add(user);
            }
            return users;
        }
        #endregion
        /// <summary>
        /// 通过sql返回用户集合
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="paramerters"></param>
        /// <returns></returns>
        private static IList<UserInfo> GetUserInfoBySql(string sql, params SqlParameter[] paramerters)
        {
            List<UserInfo> users = new List<UserInfo>();

            //创建一个DataTable,用于存储返回的数据
            DataTable dataTable = DBHelper.GetDataSet(sql, paramerters);

            //使用DataTable来遍历返回的数据
            foreach (DataRow dataRow in dataTable.Rows)
            {
                //创建一个User类的对象
                UserInfo user = new UserInfo();
                // Same column mapping as the parameterless overload above; a change to either has
                // to be repeated in the other.
                user.UserID = Convert.ToInt32(dataRow["UserID"]);
                user.LoginID = dataRow["LoginID"].ToString();
                user.LoginPwd = dataRow["LoginPwd"].ToString();
                user.Loginstate = Convert.ToInt32(dataRow["Loginstate"]);
                user.Email = dataRow["Email"].ToString();
                user.UserRole = RoleInfoDAL.GetRoleById(Convert.ToInt32(dataRow["UserRole"]));
                user.UserName = dataRow["UserName"].ToString();
                user.Gender = Convert.ToBoolean(dataRow["Gender"]);
                user.IsDelete = Convert.ToBoolean(dataRow["IsDelete"]);
                user.CompanyName = dataRow["CompanvName"].ToString();
                user.UserState = Convert.ToInt32(dataRow["UserState"]);
                if (!(dataRow["BeginTime"] is DBNull))
                    user.BeginTime = Convert.ToDateTime(dataRow["BeginTime"]);
                if (!(dataRow["EndTime"] is DBNull))
                    user.EndTime = Convert.ToDateTime(dataRow["EndTime"]);
                users.Add(user);
            }
            return users;
        }
        #region 根据登陆编号返回用户对象
        /// <summary>
        /// 根据登陆编号返回用户对象
        /// </summary>
        /// <param name="loginid"></param>
        /// <returns></returns>
        public static UserInfo GetUserByLoginId(string loginid)
        {
            //返回的是一个user对象，内部去完成userright对象的封装
            string sql = "select * from UserInfo where LoginId=@LoginID and IsDelete=@IsDelete";
            // Only rows with IsDelete false match, so an account flagged as deleted with this
            // login is treated as missing. The login travels as a parameter.
            SqlParameter lgid = new SqlParameter("@LoginId", loginid);
            SqlParameter isD = new SqlParameter("@IsDelete", false);

            SqlParameter[] paramerters = new SqlParameter[] { lgid ,isD};
           //刚才完成数据集转对象的方法：GetUserInfoBySql（），已经完成
            IList<UserInfo> users = UserInfoDAL.GetUserInfoBySql(sql, paramerters);
            // If several matching rows share a login, the first one the server returns is used,
            // since the query has no order by.
            if (users.Count > 0)
            {
                return users[0];
            }
            else
            {
                return null;
            }
        } 
        #endregion

        #region 获取所有的User对象  
        public static IList<UserInfo> GetUserByWhere(string where)
        {
            // where is appended as raw SQL and is required, because an empty string leaves a bare
            // where. No order is applied.
            string sql = "select * from UserInfo where ";
            sql += where;
            return UserInfoDAL.GetUserInfoBySql(sql);
        }
        #endregion
        #region 获取所有的用户信息
        /// <summary>
        /// 获取所有的用户信息
        /// </summary>
        /// <returns></returns>
        public static IList<UserInfo> GetUserAll()
        {
            //声明sql语句
            string sql = "select * from UserInfo";
            //返回查询出来的集合对象
            return UserInfoDAL.GetUserInfoBySql(sql);
        }
        #endregion
        #region 通过用户id获取UserInfo用户对象
        /// <summary>
        /// 通过用户id获取UserInfo用户对象
        /// </summary>
        /// <param name="id">用户id</param>
        /// <returns>UserInfo用户对象</returns>
        public static UserInfo GetUserByID(int id)
        {
            //声明sql语句
            string sql = string.Format("select * from UserInfo where UserID={0}", id);
            //返回查询出来的集合对象
            IList<UserInfo> users=UserInfoDAL.GetUserInfoBySql(sql);
            //如果存在所要查询的用户，则返回第一个UserInfo对象，否则返回null
            return users.Count > 0 ? users[0] : null;
        }
        #endregion
        #region  通过sql语句返回用户信息
        /// <summary>
        /// 通过sql语句返回用户信息
        /// </summary>
        /// <param name="where">查询条件</param>
        /// <returns>所要查询的用户对象集合</returns>
        public static IList<UserInfo> GetUserInfoBySqlWhere(string where)
        {
            // Same as GetUserByWhere but with the highest UserId first. "UserState=1" gives select
            // * from UserInfo where UserState=1 order by UserId desc.
            string sql = "select * from UserInfo where " + where + " order by UserId desc";
            //返回查询出来的集合对象
            return UserInfoDAL.GetUserInfoBySql(sql);
        }
        #endregion

        #region  通过sql语句、排序方式返回用户信息
        /// <summary>
        /// 通过sql语句、排序方式返回用户信息
        /// </summary>
        /// <param name="top">前几名</param>
        /// <param name="where"></param>
        /// <param name="filedOrder"></param>
        /// <param name="xushu"></param>
        /// <returns></returns>
        public static IList<UserInfo> GetUserInfoBySqlWhere(int top, string where, string filedOrder, string xushu)
        {
            // With top=10, where="IsDelete=0", filedOrder="UserName" and xushu="asc", this builds
            // select top 10 with the thirteen mapped columns from UserInfo where IsDelete=0 order
            // by UserName asc.
            StringBuilder strSQL = new StringBuilder();
            strSQL.Append("select ");
            if (top > 0)
            {
                strSQL.Append("top " + top);
            }
            // This list must keep every column the mapper reads, or mapping fails on the first
            // name left out.
            strSQL.Append(" UserID,LoginID,LoginPwd,Loginstate,UserName,Gender,UserRole,CompanvName,Email,UserState,IsDelete,BeginTime,EndTime");
            strSQL.Append(" from UserInfo");
            // A blank where or filedOrder leaves out that clause; a null one throws on Trim.
            if (where.Trim() != "")
            {
                strSQL.Append(" where " + where);
            }
            if (filedOrder.Trim() != "")
            {
                strSQL.Append(" order by " + filedOrder);
                strSQL.Append(" " + xushu);
            }
            return UserInfoDAL.GetUserInfoBySql(strSQL.ToString());
        }

        #endregion

        #region 通过用户id删除一个用户
        /// <summary>
        /// 通过用户id删除一个用户
        /// </summary>
        /// <param name="id">用户id</param>
        /// <returns>成功删除返回true，否则返回false</returns>
        public static bool DeleteUserByID(int id)
        {
            //声明一个参数
            string sql = string.Format("delete from UserInfo where UserID=@UserID");
            // Removes the row outright, unlike the IsDelete flag that GetUserByLoginId filters on.
            // Returns false when no row had the id.
            SqlParameter userID = new SqlParameter("@UserID", id);
            int result = DBHelper.ExecuteCommand(sql, userID);
            if (result > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        } 
        #endregion


        #region 更新
        //修改用户信息
        public static bool UpdateUserInfo(UserInfo user)
        {
            //声明一个sql命令
            StringBuilder strSql = new StringBuilder("update UserInfo set ");
            //添加第一个参数值
            strSql.Append("LoginID=@LoginID,");//登陆名
            strSql.Append(" LoginPwd=@LoginPwd,");//密码
            strSql.Append(" Loginstate=@Loginstate,");//登录状态
            strSql.Append(" UserName=@UserName,");//用户名称
            strSql.Append(" Gender=@Gender,");//性别
            strSql.Append(" UserRole=@UserRole,");//用户权限编号
            strSql.Append(" CompanvName=@CompanvName,");//公司名
            strSql.Append(" Email=@Email,");//邮箱
            strSql.Append(" UserState=@UserState,");//用户状态
            strSql.Append("BeginTime=@BeginTime,");
            strSql.Append("EndTime=@EndTime,");
            strSql.Append(" IsDelete=@IsDelete");//是否删除
            //声明要更新的条件
            strSql.Append(" where UserID=@UserID");
            //声明参数列表
            SqlParameter[] paramerters =
                {
                  new SqlParameter("@LoginID", user.LoginID),
                  new SqlParameter("@LoginPwd", user.LoginPwd),
                    new SqlParameter("@Loginstate", user.Loginstate),
                     new SqlParameter("@UserName", user.UserName),
                     new SqlParameter("@Gender", user.Gender),
                     new SqlParameter("@UserRole", user.UserRole.RoleId),
                     new SqlParameter("@CompanvName", user.CompanyName),
                     new SqlParameter("@Email", user.Email),
                     new SqlParameter("@UserState", user.UserState),
                     new SqlParameter("@IsDelete", user.IsDelete),
                     new SqlParameter("@BeginTime", user.BeginTime),
                     new SqlParameter("@EndTime", user.EndTime),
                     new SqlParameter("@UserID", user.UserID)

                };
            // A parameter whose Value is null counts as not supplied and the statement fails, so a
            // null date is replaced by DBNull.Value to store NULL. Indexes 11 and 10 are EndTime
            // and BeginTime in the array above, so reordering that array means changing them too.
            if (user.EndTime == null)
            {
                paramerters[11].Value = DBNull.Value;
            }
            if (user.BeginTime == null)
            {
                paramerters[10].Value = DBNull.Value;
            }
            // Every column, including LoginPwd and IsDelete, is overwritten from the object, so
            // callers must pass a fully loaded user whose UserRole is set. Returns true only when
            // UserID matched a row.
            int result = DBHelper.ExecuteCommand(strSql.ToString(),paramerters);
            if (result > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region 添加
        /// <summary>
        /// 添加用户
        /// </summary>
        /// <param name="userInfo">用户实体</param>
        public static int AddUserInfo(UserInfo userInfo)
        {
            StringBuilder strSQL = new StringBuilder();
            strSQL.Append("insert into UserInfo(");
            // Every column except the identity UserID is inserted. Parameters bind by name, so
            // their array order does not have to match this list.
            strSQL.Append("LoginID,LoginPwd,Loginstate,UserName,Gender,UserRole,CompanvName,Email,UserState,IsDelete,BeginTime,EndTime)");
            strSQL.Append(" values(");
            strSQL.Append("@LoginID,@LoginPwd,@Loginstate,@UserName,@Gender,@UserRole,@CompanvName,@Email,@UserState,@IsDelete,@BeginTime,@EndTime)");
            strSQL.Append(";select @@IDENTITY");//获取当前新插入的Identity值
            SqlParameter[] parameters ={
        	               new SqlParameter("@LoginID",userInfo.LoginID),
                           new SqlParameter("@LoginPwd",userInfo.LoginPwd),
                           new SqlParameter("@Loginstate",userInfo.Loginstate),
                           new SqlParameter("@UserName",userInfo.UserName),
                           new SqlParameter("@Gender",userInfo.Gender),
                           new SqlParameter("@UserRole",userInfo.UserRole.RoleId),
                           new SqlParameter("@CompanvName",userInfo.CompanyName),
                           new SqlParameter("@Email",userInfo.Email),
                           new SqlParameter("@UserState",userInfo.UserState),
                           new SqlParameter("@BeginTime",userInfo.BeginTime),
                           new SqlParameter("@EndTime",userInfo.EndTime),
                           new SqlParameter("@IsDelete",userInfo.IsDelete)
                                       };
            // Here EndTime sits at index 10 and BeginTime at 9, unlike in UpdateUserInfo, because
            // IsDelete comes last in this array. The swap to DBNull is needed for the same reason
            // as in the update.
            if (userInfo.EndTime == null)
            {
                parameters[10].Value = DBNull.Value;
            }
            if (userInfo.BeginTime == null)
            {
                parameters[9].Value = DBNull.Value;
            }

            // The batch's single value is the UserID just generated on this connection, which
            // GetScalar converts to int; a new row with id 42 makes the method return 42.
            int result=DBHelper.GetScalar(strSQL.ToString(), parameters);

            return result;
        }
        #endregion
    }
}
