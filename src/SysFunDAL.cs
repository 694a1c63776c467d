/*
 * Reads and writes rows of the SysFun table as ServerTestModel.SysFun objects through DBHelper.
 * The rows are nodes linked to a parent by ParentNodeId, each with a DisplayOrder. Every read ends
 * in one of two private GetSysFunBySql overloads, which map NodeId, DisplayName, DisplayOrder,
 * NodeURL and ParentNodeId from each row. Inserts, updates and deletes bind their values as
 * SqlParameter objects. No state is kept between calls.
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
	public class SysFunDAL
	{

		/// <summary>
        /// 通过SQL获取SysFun对象
		/// </summary>
		/// <param name="sql">查询语句</param>
        /// <returns>SysFun对象集合</returns>
        private static IList<ServerTestModel.SysFun> GetSysFunBySql(string sql){
			// All five columns must be present; Convert.ToInt32 throws on a NULL NodeId,
			// DisplayOrder or ParentNodeId, while a NULL DisplayName or NodeURL passes through
			// ToString without an exception.
			List<ServerTestModel.SysFun> list = new List<ServerTestModel.SysFun>();
			DataTable dt = DBHelper.GetDataSet(sql);
			foreach (DataRow dr in dt.Rows)
			{
				ServerTestModel.SysFun model = new ServerTestModel.SysFun();
				model.NodeId = Convert.ToInt32(dr["NodeId"]);
				model.DisplayName = dr["DisplayName"].ToString();
				model.DisplayOrder = Convert.ToInt32(dr["DisplayOrder"]);
				model.NodeURL = dr["NodeURL"].ToString();
				model.ParentNodeId = Convert.ToInt32(dr["ParentNodeId"]);
				list.Add(model);
			}
			return list;
		}
		/// <summary>
		/// 通过SQL获取SysFun对象
		/// </summary>
		/// <param name="sql">查询语句</param>
		/// <param name="parameters">参数列表</param>
		/// <returns>SysFun对象集合</returns>
		private static IList<ServerTestModel.SysFun> GetSysFunBySql(string sql, params SqlParameter[] parameters)
		{
			// Identical mapping to the overload above, used when the select carries bound
			// parameters; a column change has to be made in both.
			List<ServerTestModel.SysFun> list = new List<ServerTestModel.SysFun>();
			DataTable dt = DBHelper.GetDataSet(sql, parameters);
			foreach (DataRow dr in dt.Rows)
			{
				ServerTestModel.SysFun model = new ServerTestModel.SysFun();
				model.NodeId = Convert.ToInt32(dr["NodeId"]);
				model.DisplayName = dr["DisplayName"].ToString();
				model.DisplayOrder = Convert.ToInt32(dr["DisplayOrder"]);
				model.NodeURL = dr["NodeURL"].ToString();
				model.ParentNodeId = Convert.ToInt32(dr["ParentNodeId"]);

				list.Add(model);
			}
			return list;
		}

		/// <summary>
        /// 获取所有SysFun对象
		/// </summary>
        /// <returns>SysFun对象集合</returns>
        public static IList<ServerTestModel.SysFun> GetSysFunAll(){
			string sql = "select * from SysFun";
			return GetSysFunBySql(sql);
		}
		/// <summary>
		/// 通过NodeId返回SysFun对象
		/// </summary>
		/// <param name="NodeId">NodeId</param>
		/// <returns>SysFun对象</returns>
		public static ServerTestModel.SysFun GetSysFunByNodeId(int NodeId){
			string sql = "select * from SysFun where NodeId=@NodeId";
			SqlParameter parameter =new SqlParameter("NodeId",NodeId);
			IList<ServerTestModel.SysFun> i= GetSysFunBySql(sql,parameter);
			// Only the first mapped row is returned; an unknown NodeId gives null rather than an
			// exception.
			if(i.Count>0)
			{
				return i[0];
			}
			return null;
		}

        /// <summary>
        /// 通过ParentNodeId返回SysFun对象
        /// </summary>
        /// <param name="ParentNodeId">ParentNodeId</param>
        /// <returns>SysFun对象</returns>
        public static IList<ServerTestModel.SysFun> GetSysFunByParentNodeId(int ParentNodeId)
        {
            // Returns the direct children of one node in whatever order the database yields, since
            // no order by is added; a node without children gives an empty list.
            string sql = "select * from SysFun where ParentNodeId=@ParentNodeId";
            SqlParameter parameter = new SqlParameter("ParentNodeId", ParentNodeId);
            return GetSysFunBySql(sql, parameter);
        }
		/// <summary>
		/// 通过where条件返回SysFun对象集合
		/// </summary>
		/// <returns>SysFun对象</returns>
		public static IList<ServerTestModel.SysFun> GetSysFunByWhere(string where){
			// The predicate sits between "where" and a fixed "order by NodeId desc", so it must be
			// non-empty, and the highest NodeId comes first.
			string sql = "select * from SysFun where " + where + " order by NodeId desc";
			return GetSysFunBySql(sql);
		}
		/// <summary>
		/// 通过where条件返回SysFun对象集合
		/// </summary>
		/// <param name="Top">top字符串</param>
		/// <param name="where">where条件</param>
		/// <param name="filedOrder">排序字段条件</param>
		/// <param name="xushu">是顺序或者逆序</param>
		/// <returns>SysFun对象集合</returns>
		public static IList<ServerTestModel.SysFun> GetSysFunByWhere(int Top, string where, string filedOrder, string xushu)
		{
			StringBuilder strSql = new StringBuilder();
			strSql.Append("select ");
			// Example: Top 5, where "ParentNodeId=0", filedOrder "DisplayOrder", xushu "asc"
			// builds "select Top 5 NodeId,DisplayName,DisplayOrder,NodeURL,ParentNodeId from
			// SysFun where ParentNodeId=0 order by DisplayOrder asc".
			if (Top > 0)
			{
				strSql.Append("Top " + Top);
			}
			strSql.Append(" NodeId,DisplayName,DisplayOrder,NodeURL,ParentNodeId");
			strSql.Append(" from SysFun");
			// Blank clauses are skipped after trimming; a null where or filedOrder throws on Trim.
			if (where.Trim() != "")
			{
				strSql.Append(" where ");
				strSql.Append(where);
			}
			// xushu is used only together with filedOrder, so a direction given without an order
			// field is dropped.
			if (filedOrder.Trim() != "")
			{
				strSql.Append(" order by " + filedOrder + " " + xushu);
			}
			return GetSysFunBySql(strSql.ToString());
		}
		/// <summary>
		/// 向SysFun表添加一条记录
		/// </summary>
		/// <param name="sysfun">SysFun对象</param>
		/// <returns>主键ID</returns>
		public static int AddSysFun(ServerTestModel.SysFun sysfun){
			StringBuilder strSql =new StringBuilder();
			strSql.Append("insert into SysFun(");
			strSql.Append("DisplayName,DisplayOrder,NodeURL,ParentNodeId)");
			strSql.Append(" values(");
			strSql.Append("@DisplayName,@DisplayOrder,@NodeURL,@ParentNodeId)");
			// NodeId is not inserted; the trailing select returns the identity of the new row,
			// which becomes the method's result.
			strSql.Append(";select @@IDENTITY");
			SqlParameter[] parameters ={
										new SqlParameter("DisplayName",sysfun.DisplayName),
					new SqlParameter("DisplayOrder",sysfun.DisplayOrder),
					new SqlParameter("NodeURL",sysfun.NodeURL),
					new SqlParameter("ParentNodeId",sysfun.ParentNodeId)
										  };
			return DBHelper.GetScalar(strSql.ToString(),parameters);
		}
		/// <summary>
		/// 向SysFun表更新一条记录
		/// </summary>
		/// <param name="sysfun">SysFun对象</param>
		/// <returns>更新是否成功</returns>
		public static bool UpdateSysFun(ServerTestModel.SysFun sysfun){
			StringBuilder strSql=new StringBuilder();
			strSql.Append("update SysFun set ");
			strSql.Append("DisplayName=@DisplayName,");
			strSql.Append("DisplayOrder=@DisplayOrder,");
			strSql.Append("NodeURL=@NodeURL,");
			strSql.Append("ParentNodeId=@ParentNodeId");
			// The row is found by NodeId and its other four columns are overwritten from the
			// model; false means no row had that NodeId.
			strSql.Append(" where NodeId=@NodeId");
			SqlParameter[] parameters ={
					new SqlParameter("DisplayName",sysfun.DisplayName),
					new SqlParameter("DisplayOrder",sysfun.DisplayOrder),
					new SqlParameter("NodeURL",sysfun.NodeURL),
					new SqlParameter("ParentNodeId",sysfun.ParentNodeId),
					new SqlParameter("NodeId",sysfun.NodeId)
										  };
			int i=DBHelper.ExecuteCommand(strSql.ToString(),parameters);
			if (i>0)
				return true;
			return false;
		}
		/// <summary>
		/// 依据NodeId删除SysFun
		/// </summary>
		/// <param name="NodeId">NodeId</param>
		/// <returns>删除是否成功</returns>
		public static bool DeleteSysFun(int NodeId){
			string sql = "delete from SysFun where NodeId=@NodeId";
			SqlParameter parameter = new SqlParameter("NodeId", NodeId);
			int i=DBHelper.ExecuteCommand(sql,parameter);
			// A positive count means success; an unknown NodeId returns false.
			if (i>0)
				return true;
			return false;
		}

	}
}
