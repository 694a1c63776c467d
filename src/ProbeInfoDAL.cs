/*
 * Maps rows of the ProbeInfo table to ServerTestModel.ProbeInfo objects and writes them back, with
 * every statement run through DBHelper. The public reads build a select, sometimes with
 * SqlParameter values, and pass it to one of two private GetProbeInfoBySql overloads. Those
 * overloads turn each DataRow into a model and fill its Device through
 * DeviceInfoDAL.GetDeviceInfoByID. Inserts and updates bind every column as a parameter and
 * substitute DBNull for the nullable Temp and Calibrate. The class keeps no state, so its static
 * methods can be called in any order.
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
	public class ProbeInfoDAL
	{

		/// <summary>
        /// 通过SQL获取ProbeInfo对象
		/// </summary>
		/// <param name="sql">查询语句</param>
        /// <returns>ProbeInfo对象集合</returns>
        private static IList<ServerTestModel.ProbeInfo> GetProbeInfoBySql(string sql){
			// Rows are read by column name, so any select passed here must return ID, ProbeId,
			// ProbeName, ProbeState, ProbeType, Temp, Calibrate and DeviceID, or mapping throws.
			List<ServerTestModel.ProbeInfo> list = new List<ServerTestModel.ProbeInfo>();
			DataTable dt = DBHelper.GetDataSet(sql);
			foreach (DataRow dr in dt.Rows)
			{
				ServerTestModel.ProbeInfo model = new ServerTestModel.ProbeInfo();
				// Convert.ToInt32 throws on DBNull, so ID, ProbeState and DeviceID must be
				// non-NULL; the text columns go through ToString and do not throw on NULL.
				model.ID = Convert.ToInt32(dr["ID"]);
				model.ProbeId = dr["ProbeId"].ToString();
				model.ProbeName = dr["ProbeName"].ToString();
				model.ProbeState = Convert.ToInt32(dr["ProbeState"]);
				model.ProbeType = dr["ProbeType"].ToString();
				if(dr["Temp"] is DBNull)
				{
					model.Temp = null;
				}
				else
				{
					model.Temp = Convert.ToDouble(dr["Temp"]);
				}
				if(dr["Calibrate"] is DBNull)
				{
					model.Calibrate = null;
				}
				else
				{
					model.Calibrate = Convert.ToDouble(dr["Calibrate"]);
				}
				int deviceId = Convert.ToInt32(dr["DeviceID"]);
				// Every row makes its own device lookup, so N probes cost N further calls to
				// DeviceInfoDAL.
				model.Device = DeviceInfoDAL.GetDeviceInfoByID(deviceId); 
				list.Add(model);
			}
			return list;
		}
		/// <summary>
        /// 通过SQL获取ProbeInfo对象
		/// </summary>
		/// <param name="sql">查询语句</param>
		/// <param name="parameters">参数列表</param>
        /// <returns>ProbeInfo对象集合</returns>
        private static IList<ServerTestModel.ProbeInfo> GetProbeInfoBySql(string sql, params SqlParameter[] parameters){
			// Same mapping as the overload above, but for selects whose values are bound as
			// parameters; a column change must be made in both.
			List<ServerTestModel.ProbeInfo> list = new List<ServerTestModel.ProbeInfo>();
			DataTable dt = DBHelper.GetDataSet(sql, parameters);
			foreach (DataRow dr in dt.Rows)
			{
				ServerTestModel.ProbeInfo model = new ServerTestModel.ProbeInfo();
				model.ID = Convert.ToInt32(dr["ID"]);
				model.ProbeId = dr["ProbeId"].ToString();
				model.ProbeName = dr["ProbeName"].ToString();
				model.ProbeState = Convert.ToInt32(dr["ProbeState"]);
				model.ProbeType = dr["ProbeType"].ToString();
				if(dr["Temp"] is DBNull)
				{
					model.Temp = null;
				}
				else
				{
					model.Temp = Convert.ToDouble(dr["Temp"]);
				}
				if(dr["Calibrate"] is DBNull)
				{
					model.Calibrate = null;
				}
				else
				{
					model.Calibrate = Convert.ToDouble(dr["Calibrate"]);
				}
				int deviceId = Convert.ToInt32(dr["DeviceID"]);
				model.Device = DeviceInfoDAL.GetDeviceInfoByID(deviceId);
				list.Add(model);
			}
			return list;
        }

		/// <summary>
        /// 获取所有ProbeInfo对象
		/// </summary>
        /// <returns>ProbeInfo对象集合</returns>
        public static IList<ServerTestModel.ProbeInfo> GetProbeInfoAll(){
			string sql = "select * from ProbeInfo";
			return GetProbeInfoBySql(sql);
		}
		/// <summary>
		/// 通过id返回ProbeInfo对象
		/// </summary>
		/// <param name="ID">id</param>
		/// <returns>ProbeInfo对象</returns>
		public static ServerTestModel.ProbeInfo GetProbeInfoByID(int ID){
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select * from ProbeInfo ");
			strSql.Append("where ID=@ID");
			SqlParameter parameter =new SqlParameter("ID",ID);
			IList<ServerTestModel.ProbeInfo> i= GetProbeInfoBySql(strSql.ToString(),parameter);
			// If several rows match, only the first mapped one is returned; no match gives null.
			if(i.Count>0)
			{
				return i[0];
			}
			return null;
		}
		/// <summary>
		/// 通过where条件返回ProbeInfo对象集合
		/// </summary>
		/// <returns>ProbeInfo对象</returns>
		public static IList<ServerTestModel.ProbeInfo> GetProbeInfoByWhere(string sqlwhere){
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select ");
			// sqlwhere is appended verbatim after "where", so it must be a complete predicate; an
			// empty string leaves a bare where and the query fails.
			strSql.Append("ID,ProbeId,ProbeName,ProbeState,ProbeType,Temp,Calibrate,DeviceID");
			strSql.Append(" from ProbeInfo ");
			strSql.Append("where " + sqlwhere);
			return GetProbeInfoBySql(strSql.ToString());
		}
		/// <summary>
		/// 通过where条件返回ProbeInfo对象集合
		/// </summary>
		/// <param name="Top">top字符串</param>
		/// <param name="sqlwhere">where条件</param>
		/// <param name="filedOrder">排序字段条件</param>
		/// <param name="xushu">是顺序或者逆序</param>
		/// <returns>ProbeInfo对象集合</returns>
		public static IList<ServerTestModel.ProbeInfo> GetProbeInfoByWhere(int Top, string sqlwhere, string filedOrder, string xushu)
		{
			StringBuilder strSql = new StringBuilder();
			strSql.Append("select ");
			// Example: Top 10, sqlwhere "ProbeState=1", filedOrder "ID", xushu "desc" builds
			// "select top 10 ID,...,DeviceID from ProbeInfo where ProbeState=1 order by ID desc";
			// a Top of 0 or less omits the top clause.
			if (Top > 0)
			{
				strSql.Append("top " + Top);
			}
			strSql.Append(" ID,ProbeId,ProbeName,ProbeState,ProbeType,Temp,Calibrate,DeviceID");
			strSql.Append(" from ProbeInfo");
			// Each optional clause is skipped when its string is blank after trimming; a null
			// string throws on Trim.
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
			return GetProbeInfoBySql(strSql.ToString());
		}
		/// <summary>
		/// 依据ID删除ProbeInfo
		/// </summary>
		/// <param name="ID">ID</param>
		/// <returns>删除是否成功</returns>
		public static bool DeleteProbeInfo(int ID){
			StringBuilder strSql=new StringBuilder();
			strSql.Append("delete from ProbeInfo where ID=@ID");
			SqlParameter parameter=new SqlParameter("@ID", ID);
			int i=DBHelper.ExecuteCommand(strSql.ToString(), parameter);
			// A positive count from ExecuteCommand means success; an ID that matches no row
			// returns false rather than throwing.
			if (i>0)
				return true;
			return false;
		}
		/// <summary>
		/// 向ProbeInfo表添加一条记录
		/// </summary>
		/// <param name="probeinfo">ProbeInfo对象</param>
		/// <returns>主键ID</returns>
		public static int AddProbeInfo(ServerTestModel.ProbeInfo probeinfo){
			StringBuilder strSql=new StringBuilder();
			strSql.Append("insert into ProbeInfo(");
			strSql.Append("ProbeId,ProbeName,ProbeState,ProbeType,Temp,Calibrate,DeviceID)");
			strSql.Append(" values(");
			strSql.Append("@ProbeId,@ProbeName,@ProbeState,@ProbeType,@Temp,@Calibrate,@DeviceID)");
			// The trailing select in the same batch yields the identity of the new row, which
			// GetScalar returns as this method's result.
			strSql.Append(";select @@identity");
			SqlParameter[] parameters ={ 
									   new SqlParameter("@ProbeId",probeinfo.ProbeId),
					new SqlParameter("@ProbeName",probeinfo.ProbeName),
					new SqlParameter("@ProbeState",probeinfo.ProbeState),
					new SqlParameter("@ProbeType",probeinfo.ProbeType),
					new SqlParameter("@Temp",probeinfo.Temp),
					new SqlParameter("@Calibrate",probeinfo.Calibrate),
					new SqlParameter("@DeviceID",probeinfo.Device.ID)
										  };
			// Indexes 4 and 5 are the Temp and Calibrate entries above, so reordering the array
			// breaks this; SqlClient treats a null Value as not supplied, hence DBNull. Device
			// must be set, since Device.ID is read.
			if(probeinfo.Temp == null)
			{
				parameters[4].Value = DBNull.Value;
			}
			if(probeinfo.Calibrate == null)
			{
				parameters[5].Value = DBNull.Value;
			}
			return DBHelper.GetScalar(strSql.ToString(), parameters);
		}
		/// <summary>
		/// 向ProbeInfo表更新一条记录
		/// </summary>
		/// <param name="probeInfo">ProbeInfo对象</param>
		/// <returns>更新是否成功</returns>
		public static bool UpdateProbeInfo(ServerTestModel.ProbeInfo probeInfo){
			StringBuilder strSql=new StringBuilder();
			strSql.Append("update ProbeInfo set ");
			strSql.Append("ProbeId=@ProbeId,ProbeName=@ProbeName,ProbeState=@ProbeState,ProbeType=@ProbeType,Temp=@Temp,Calibrate=@Calibrate,DeviceID=@DeviceID");
			strSql.Append(" where ID=@ID");
			SqlParameter[] parameters ={ 
                                       new SqlParameter("@ProbeId",probeInfo.ProbeId),
					new SqlParameter("@ProbeName",probeInfo.ProbeName),
					new SqlParameter("@ProbeState",probeInfo.ProbeState),
					new SqlParameter("@ProbeType",probeInfo.ProbeType),
					new SqlParameter("@Temp",probeInfo.Temp),
					new SqlParameter("@Calibrate",probeInfo.Calibrate),
					new SqlParameter("@DeviceID",probeInfo.Device.ID),
					new SqlParameter("@ID",probeInfo.ID)
										  };
			if(probeInfo.Temp == null)
			{
				parameters[4].Value = DBNull.Value;
			}
			if(probeInfo.Calibrate == null)
			{
				parameters[5].Value = DBNull.Value;
			}
			// Every column of the row with that ID is overwritten from the model; false means no
			// row had that ID.
			int i=DBHelper.ExecuteCommand(strSql.ToString(), parameters);
			if (i>0)
				return true;
			return false;
		}

	}
}
