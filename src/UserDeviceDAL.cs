/*
 * Maps the UserDevice table, which links a user to a device with an optional SpreadField text, to
 * ServerTestModel.UserDevice objects through DBHelper. Reads end in one of two private
 * GetUserDeviceBySql overloads. They resolve each row's UserID through UserInfoDAL.GetUserByID and
 * its DeviceID through DeviceInfoDAL.GetDeviceInfoByID, so results carry full user and device
 * models rather than ids. Writes take the ids back from those nested objects. The class keeps no
 * state.
 */
using System; 
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;


namespace ServerTestDAL
{

	/// <summary>
	/// 数据访问层
	/// </summary>
	public class UserDeviceDAL
	{

		/// <summary>
        /// 通过SQL获取UserDevice对象
		/// </summary>
		/// <param name="sql">查询语句</param>
        /// <returns>UserDevice对象集合</returns>
        private static IList<ServerTestModel.UserDevice> GetUserDeviceBySql(string sql){
			// Each row triggers two further lookups, one for the user and one for the device, so N
			// links cost 2N extra calls; ID, UserID and DeviceID must be non-NULL or
			// Convert.ToInt32 throws.
			List<ServerTestModel.UserDevice> list = new List<ServerTestModel.UserDevice>();
			DataTable dt = DBHelper.GetDataSet(sql);
			foreach (DataRow dr in dt.Rows)
			{
				ServerTestModel.UserDevice model = new ServerTestModel.UserDevice();
				model.ID = Convert.ToInt32(dr["ID"]);
				int userId = Convert.ToInt32(dr["UserID"]);
				int deviceId = Convert.ToInt32(dr["DeviceID"]);
				model.User = UserInfoDAL.GetUserByID(userId);
				model.Device = DeviceInfoDAL.GetDeviceInfoByID(deviceId);
				// A NULL SpreadField is kept as null instead of being turned into text.
				if(dr["SpreadField"] is DBNull)
				{
					model.SpreadField = null;
				}
				else
				{
					model.SpreadField = dr["SpreadField"].ToString();
				}
				list.Add(model);
			}
			return list;
		}
		/// <summary>
        /// 通过SQL获取UserDevice对象
		/// </summary>
		/// <param name="sql">查询语句</param>
		/// <param name="parameters">参数列表</param>
        /// <returns>UserDevice对象集合</returns>
        private static IList<ServerTestModel.UserDevice> GetUserDeviceBySql(string sql, params SqlParameter[] parameters){
			// Same mapping as the overload above, for selects with bound parameters; keep both in
			// step when a column changes.
			List<ServerTestModel.UserDevice> list = new List<ServerTestModel.UserDevice>();
			DataTable dt = DBHelper.GetDataSet(sql, parameters);
			foreach (DataRow dr in dt.Rows)
			{
				ServerTestModel.UserDevice model = new ServerTestModel.UserDevice();
				model.ID = Convert.ToInt32(dr["ID"]);
				int userId = Convert.ToInt32(dr["UserID"]);
				int deviceId = Convert.ToInt32(dr["DeviceID"]);
				model.User = UserInfoDAL.GetUserByID(userId);
				model.Device = DeviceInfoDAL.GetDeviceInfoByID(deviceId);
				if(dr["SpreadField"] is DBNull)
				{
					model.SpreadField = null;
				}
				else
				{
					model.SpreadField = dr["SpreadField"].ToString();
				}
				list.Add(model);
			}
			return list;
        }

		/// <summary>
        /// 获取所有UserDevice对象
		/// </summary>
        /// <returns>UserDevice对象集合</returns>
        public static IList<ServerTestModel.UserDevice> GetUserDeviceAll(){
			string sql = "select * from UserDevice";
			return GetUserDeviceBySql(sql);
		}
		/// <summary>
		/// 通过id返回UserDevice对象
		/// </summary>
		/// <param name="id">id</param>
		/// <returns>UserDevice对象</returns>
		public static ServerTestModel.UserDevice GetUserDeviceByID(int id){
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select * from UserDevice where ");
			strSql.Append("ID=@ID");
			SqlParameter parameter =new SqlParameter("ID",id);
			IList<ServerTestModel.UserDevice> i= GetUserDeviceBySql(strSql.ToString(),parameter);
			// Only the first mapped row is returned; an unknown id gives null.
			if(i.Count>0)
			{
				return i[0];
			}
			return null;
		}
		/// <summary>
		/// 通过where条件返回UserDevice对象集合
		/// </summary>
		/// <returns>UserDevice对象</returns>
		public static IList<ServerTestModel.UserDevice> GetUserDeviceByWhere(string sqlwhere){
			StringBuilder strSql=new StringBuilder();
			// The predicate is required, since "where" is always written, and results come with
			// the highest ID first.
			strSql.Append("select * from UserDevice where ");
			strSql.Append(sqlwhere);
			strSql.Append(" order by ID desc");
			return GetUserDeviceBySql(strSql.ToString());
		}
		/// <summary>
		/// 通过where条件返回UserDevice对象集合
		/// </summary>
		/// <param name="Top">top字符串</param>
		/// <param name="sqlwhere">where条件</param>
		/// <param name="filedOrder">排序字段条件</param>
		/// <param name="xushu">是顺序或者逆序</param>
		/// <returns>UserDevice对象集合</returns>
		public static IList<ServerTestModel.UserDevice> GetUserDeviceByWhere(int Top, string sqlwhere, string filedOrder, string xushu)
		{
			StringBuilder strSql = new StringBuilder();
			strSql.Append("select ");
			// Example: Top 20, sqlwhere "UserID=3", filedOrder "ID", xushu "desc" builds "select
			// top 20 ID,UserID,DeviceID,SpreadField from UserDevice where UserID=3 order by ID
			// desc"; a Top of 0 or less omits the top clause.
			if (Top > 0)
			{
				strSql.Append("top " + Top);
			}
			strSql.Append(" ID,UserID,DeviceID,SpreadField");
			strSql.Append(" from UserDevice");
			// Blank clauses are skipped after trimming; a null string throws on Trim.
			if (sqlwhere.Trim() != "")
			{
				strSql.Append(" where " + sqlwhere);
			}
			if (filedOrder.Trim() != "")
			{
				strSql.Append(" order by " + filedOrder);
			}
			if (xushu.Trim() != "")
			{
				strSql.Append(" " + xushu);
			}
			return GetUserDeviceBySql(strSql.ToString());
		}
		/// <summary>
		/// 依据ID删除UserDevice
		/// </summary>
		/// <param name="ID">ID</param>
		/// <returns>删除是否成功</returns>
		public static bool DeleteUserDevice(int ID){
			StringBuilder strSql=new StringBuilder();
			strSql.Append("delete from UserDevice where ID=@ID");
			SqlParameter parameter=new SqlParameter("@ID",ID);
			int i=DBHelper.ExecuteCommand(strSql.ToString(),parameter);
			// A positive count means success; an ID with no row returns false.
			if (i>0)
				return true;
			return false;
		}
		/// <summary>
		/// 向UserDevice表添加一条记录
		/// </summary>
		/// <param name="userdevice">UserDevice对象</param>
		/// <returns>主键ID</returns>
		public static int AddUserDevice(ServerTestModel.UserDevice userdevice){
			StringBuilder strSql=new StringBuilder();
			strSql.Append("insert into UserDevice(");
			strSql.Append("UserID,DeviceID,SpreadField)");
			strSql.Append(" values(");
			strSql.Append("@UserID,@DeviceID,@SpreadField)");
			strSql.Append(";select @@IDENTITY");
			// User and Device must both be set, since their ids are read here; a null in either
			// throws before anything reaches the database.
			SqlParameter[] parameters ={ 
									   new SqlParameter("UserID",userdevice.User.UserID),
					new SqlParameter("DeviceID",userdevice.Device.ID),
					new SqlParameter("SpreadField",userdevice.SpreadField)
										  };
			// Index 2 is the SpreadField entry; SqlClient treats a null parameter Value as not
			// supplied, so DBNull is substituted to store NULL.
			if(userdevice.SpreadField == null)
			{
				parameters[2].Value = DBNull.Value;
			}
		    // The trailing select @@IDENTITY in the same batch yields the new row's ID.
		    int ID= DBHelper.GetScalar(strSql.ToString(),parameters);
			return ID;
		}
		/// <summary>
		/// 向UserDevice表更新一条记录
		/// </summary>
		/// <param name="userdevice">UserDevice对象</param>
		/// <returns>更新是否成功</returns>
		public static bool UpdateUserDevice(ServerTestModel.UserDevice userdevice){
			StringBuilder strSql=new StringBuilder();
			strSql.Append("update UserDevice set ");
			strSql.Append("UserID=@UserID,DeviceID=@DeviceID,SpreadField=@SpreadField");
			strSql.Append(" where ID=@ID");
			SqlParameter[] parameters ={ 
					new SqlParameter("UserID",userdevice.User.UserID),
					new SqlParameter("DeviceID",userdevice.Device.ID),
					new SqlParameter("SpreadField",userdevice.SpreadField),
					new SqlParameter("ID",userdevice.ID)
										  };
			// Same DBNull substitution as the insert; the row with userdevice.ID gets all three
			// columns replaced, and false means no such row.
			if (userdevice.SpreadField == null){
				parameters[2].Value = DBNull.Value;
			}
			int i=DBHelper.ExecuteCommand(strSql.ToString(),parameters);
			if (i>0)
				return true;
			return false;
		}

	}
}
