/*
 * Wraps one SQLite database file for the rest of the program. It creates the file, hands out
 * short-lived connections, runs SQL that callers build, and implements member points, downline
 * commission, the help queue, order synchronisation and refund synchronisation on the sydarix_*
 * tables. Many public methods open their own connection from getConnection and report failure by
 * returning false, -1 or an empty DataSet instead of throwing. The order routines share one
 * SQLiteCommand per call: entry points pass it down to orderInsert, updateComm, orderUpdate,
 * orderDelete and orderAllot, which reuse its parameters through setParameter. Settings come from
 * static MyUserSettings values, and notifications go out through sendMsg.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using System.Windows.Forms;
using System.IO;

namespace SYDARIX
{
    /// <summary>
    /// 数据库操作类
    /// </summary>
    class MySQLiteHelper
    {
        /// <summary>
        /// Database path under the application's startup folder, in a config subfolder. It is
        /// public and static, so assigning it before CreateDB or getConnection redirects every
        /// later call.
        /// </summary>
        public static string filepath = Application.StartupPath + "\\config\\data.DB";

        /// <summary>
        /// Reads filepath at call time, so the string always reflects the current value of
        /// filepath.
        /// </summary>
        public static string connectionString()
        {
            return "Data Source=" + filepath;
        }

        /// <summary>
        /// Creates the file and its tables only once. Nothing happens when filepath is empty or the
        /// file already exists, so existing data is never touched. MyTableCreate.CreateAllTable
        /// runs only right after a new file has been created, and any exception from either step is
        /// rethrown.
        /// </summary>
        public static void CreateDB()
        {

            if (!string.IsNullOrEmpty(filepath) && !File.Exists(filepath))
            {
                try
                {
                    SQLiteConnection.CreateFile(filepath);

                    MyTableCreate.CreateAllTable();
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns a new connection that is not yet open; callers call Open, or let a data adapter
        /// open it, and dispose it. If the constructor raises SQLiteException, the message is
        /// logged through MainForm._DisLog and null is returned.
        /// </summary>
        public static SQLiteConnection getConnection()
        {
            SQLiteConnection conn = null;
            try
            {
                conn = new SQLiteConnection(connectionString());
            }
            catch (SQLiteException ex)
            {
                conn = null;
                MainForm._DisLog("无法连接数据库！" + ex.Message);
            }
            return conn;
        }

        /// <summary>
        /// 关闭数据库
        /// </summary>
        public static void closeConn(SQLiteConnection conn)
        {
            // Closes the given connection and logs a SQLiteException instead of throwing. Setting
            // conn to null clears only this method's own parameter, so the caller's variable keeps
            // its reference. Callers use it inside using blocks, where Dispose still runs
            // afterwards.
            try
            {
                if (conn != null)
                {
                    conn.Close();
                    conn = null;
                }
            }
            catch (SQLiteException)
            {
                MainForm._DisLog("数据库关闭失败！");
            }
        }

        #region 将表转换成实体
        /// <summary>    
        /// 将DataTable数据转换成实体  
        /// </summary>    
        public static List<T> TableToEntity<T>(DataTable dt) where T : class, new()
        {
            // Maps each row to a new T by matching every public property of T to a column with the
            // same name. A property with no matching column makes row[prop.Name] throw, so T's
            // properties must be a subset of the table's columns. An empty table gives an empty
            // list.
            Type type = typeof(T);
            List<T> data = new List<T>();
            foreach (DataRow row in dt.Rows)
            {
                // The property list is fetched again for every row, although it depends only on T.
                var properts = type.GetProperties();
                var t = new T();

                foreach (var prop in properts)
                {
                    // DBNull leaves the property at its default. int, decimal and DateTime values
                    // go through Convert, and any other value is assigned as it stands, so its
                    // runtime type must already fit the property.
                    if (!row[prop.Name].Equals(DBNull.Value))
                    {
                        if (row[prop.Name] is int)
                            prop.SetValue(t, Convert.ToInt32(row[prop.Name]), null);
                        else if (row[prop.Name] is decimal)
                            prop.SetValue(t, row[prop.Name].Equals(DBNull.Value) ? 0 : Convert.ToDecimal(row[prop.Name]), null);
                        else if (row[prop.Name] is DateTime)
                            prop.SetValue(t, Convert.ToDateTime(row[prop.Name]), null);
                        else
                            prop.SetValue(t, row[prop.Name], null);
                    }
                }

                data.Add(t);
            }
            return data;
        }
        #endregion

        #region 公用方法
        /// <summary>
        /// 判断是否存在某表的某个字段
        /// </summary>
        public static bool recordExist(string cmdStr)
        {
            // Runs a scalar query and returns true only when the result converts to exactly 1. The
            // values 2 and 0, DBNull, no row, or any execution error all give false. Example: a
            // count(*) of 3 gives false here but true in countExist.
            bool exists = false;
            using (SQLiteConnection conn = getConnection())
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(cmdStr, conn))
                {
                    try
                    {
                        object simplyObj = command.ExecuteScalar();
                        if (!Convert.IsDBNull(simplyObj) && simplyObj != null && Convert.ToInt32(simplyObj) == 1)
                            exists = true;
                    }
                    catch
                    {
                        // On failure the connection is closed and exists stays false; the
                        // exception is neither logged nor rethrown.
                        closeConn(conn);
                    }
                }

            }
            return exists;
        }

        public static bool countExist(string cmdStr)
        {
            // Works like recordExist, except that any non-zero scalar counts: 1, 5 and -2 give
            // true, while 0, DBNull or no row give false.
            bool exists = false;
            using (SQLiteConnection conn = getConnection())
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(cmdStr, conn))
                {
                    try
                    {
                        object simplyObj = command.ExecuteScalar();
                        if (!Convert.IsDBNull(simplyObj) && simplyObj != null && Convert.ToInt32(simplyObj) != 0)
                            exists = true;
                    }
                    catch
                    {
                        closeConn(conn);
                    }
                }

            }
            return exists;
        }

        /// <summary>
        /// 汇总
        /// </summary>
        public static Double sumColumn(string cmdStr)
        {
            // -1 marks a failed query so callers can tell an error apart from a real 0. A NULL
            // result, which sum() gives over no rows, becomes 0.
            Double sum = -1;
            using (SQLiteConnection conn = getConnection())
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(cmdStr, conn))
                {
                    try
                    {
                        object simplyObj = command.ExecuteScalar();
                        sum = Convert.IsDBNull(simplyObj) || simplyObj == null ? 0 : Convert.ToDouble(simplyObj);
                    }
                    catch
                    {
                        closeConn(conn);
                    }
                }
            }
            return sum;
        }

        public static Double sumColumn(string cmdStr, out int count)
        {
            // Expects the query to return the sum in column 0 and a count in column 1 of its first
            // row, for example select sum(x), count(*) from .... If anything throws, sum stays -1
            // and count stays 0.
            Double sum = -1;
            count = 0;
            using (SQLiteConnection conn = getConnection())
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(cmdStr, conn))
                {
                    try
                    {
                        // CommandBehavior.CloseConnection closes the connection as soon as the
                        // reader is disposed.
                        using (SQLiteDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection))
                        {
                            // The result of Read is not checked. A query that returns no rows
                            // makes the column reads below throw, which lands in the catch.
                            reader.Read();
                            sum = Convert.IsDBNull(reader[0]) ? 0 : Convert.ToDouble(reader[0]);
                            count = Convert.IsDBNull(reader[1]) ? 0 : Convert.ToInt32(reader[1]);
                        }
                    }
                    catch
                    {
                        closeConn(conn);
                    }
                }
            }
            return sum;
        }
        #endregion

        #region 增删改查
        /// <summary>
        /// 修改积分记录
        /// </summary>
        public static bool onlyTotalIntegralChange(string account, decimal totalIntegral, decimal firstDivide, decimal secondDivide)
        {
            // Adds totalIntegral to the account's TotalIntegral and passes shares up the chain:
            // firstDivide to the direct superior's FirstDivide, and secondDivide to the superior's
            // superior's SecondDivide. All three updates share one connection and run without a
            // transaction.
            bool bRtn = false;
            using (SQLiteConnection conn = getConnection())
            {
                conn.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(conn))
                {

                    string Account1,
                           Account2;

                    // getSuperAccount rewrites this command's @Account parameter and its text. The
                    // command serves only this lookup; the updates go through
                    // onlyOneIntegralChange, which makes its own commands.
                    getSuperAccount(cmd, account, out Account1, out Account2);

                    // The && chain sets the order. Level one is touched only when the account's
                    // own update succeeded and Account1 is non-empty. Level two is touched only
                    // when level one also succeeded and Account2 is non-empty. bRtn holds only the
                    // account's own result.
                    if ((bRtn = onlyOneIntegralChange(conn, account, totalIntegral, "TotalIntegral")) && !string.IsNullOrEmpty(Account1) && onlyOneIntegralChange(conn, Account1, firstDivide, "FirstDivide") && !string.IsNullOrEmpty(Account2))
                        onlyOneIntegralChange(conn, Account2, secondDivide, "SecondDivide");
                }
                return bRtn;
            }
        }

        public static bool onlyOneIntegralChange(SQLiteConnection conn, string account, decimal Integral, string IntegralName)
        {
            bool bRtn = false;

            DataSet ds = new DataSet();
            // Loads the full member row so that the rate check and the current value of
            // IntegralName can both be read from it. IntegralName is pasted into the update as a
            // column name, so it must name a numeric column of sydarix_member.
            string strSql = "select * from sydarix_member where Account=@Account";

            try
            {
                SQLiteDataAdapter adapter = new SQLiteDataAdapter(strSql, conn);
                adapter.SelectCommand.Parameters.AddWithValue("@Account", account);
                adapter.Fill(ds, "sydarix_member");
                // Without a member row nothing is written and false is returned.
                if (ds != null && ds.Tables.Count != 0 && ds.Tables[0].Rows.Count != 0)
                {
                    using (SQLiteCommand command = new SQLiteCommand(conn))
                    {
                        command.Parameters.AddWithValue("@Account", account);
                        DataRow dr = ds.Tables[0].Rows[0];
                        //修改本人积分汇率
                        if (Convert.ToInt32(dr["IntegralRate"]) != MyUserSettings.User_IntegralRate)
                        {
                            // getIntegralChangeSql rescales every balance column to the current
                            // User_IntegralRate and writes the new values back into dr. The
                            // addition below therefore starts from the rescaled balance, not the
                            // stored one.
                            command.CommandText = getIntegralChangeSql(ref dr);
                            command.ExecuteNonQuery();
                        }
                        // A zero Integral still counts as success once any rate rewrite has run.
                        // Example: a stored TotalIntegral of 40 at the current rate, with Integral
                        // 10, writes TotalIntegral = 50.
                        if (Integral != 0)
                        {
                            decimal newIntegral = Convert.ToDecimal(dr[IntegralName]) + Integral;
                            command.CommandText = "update sydarix_member set " + IntegralName + " = " + (newIntegral) + " where Account = @Account";
                            command.ExecuteNonQuery();
                        }

                    }
                    bRtn = true;
                }
            }
            catch
            {
                // Any exception closes the connection the caller passed in, which is the
                // connection onlyTotalIntegralChange shares, and the method returns false.
                closeConn(conn);
            }

            return bRtn;
        }

        /// <summary>
        /// 减少会员积分
        /// </summary>
        public static bool videoIntegralChange(string account, out decimal residualIntegral)
        {
            // Deducts User_VideoIntegral from the account's ResidualIntegral and logs the
            // deduction in sydarix_fundchange. Both statements run inside one transaction, which
            // is committed only when both report one changed row.
            bool bRtn = false;
            residualIntegral = 0;
            string strCmd = "select ResidualIntegral from sydarix_member where Account = @Account";
            using (SQLiteConnection conn = getConnection())
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(strCmd, conn))
                {
                    command.Parameters.AddWithValue("@Account", account);
                    using (SQLiteTransaction tran = conn.BeginTransaction())
                    {
                        command.Transaction = tran;
                        try
                        {
                            object simplyObj = command.ExecuteScalar();
                            if (!Convert.IsDBNull(simplyObj) && simplyObj != null)
                            {
                                // residualIntegral is assigned before the sign test, so the out
                                // value holds the would-be balance even when it is negative and
                                // nothing is written. Example: balance 50 and cost 10 give 40,
                                // which is written. Balance 5 and cost 10 give -5; bRtn stays
                                // false and the transaction is rolled back.
                                if ((residualIntegral = Convert.ToDecimal(simplyObj) - MyUserSettings.User_VideoIntegral) >= 0)
                                {
                                    // With a zero cost there is nothing to change, so true is
                                    // returned at once. The open transaction is disposed without a
                                    // commit, and nothing has been written.
                                    if (MyUserSettings.User_VideoIntegral == 0)
                                        return true;

                                    command.CommandText = "update sydarix_member set ResidualIntegral =" + residualIntegral + " where Account = @Account";
                                    bRtn = command.ExecuteNonQuery() == 1;
                                    if (bRtn)
                                    {
                                        // The log row stores the cost as text with a leading minus
                                        // sign, the current User_IntegralRate, a fixed description
                                        // and the current local time.
                                        command.CommandText = "insert into sydarix_fundchange values (null,@Account,null,'-" + MyUserSettings.User_VideoIntegral + "'," + MyUserSettings.User_IntegralRate + ",'视频解析扣除积分','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "')";
                                        bRtn = command.ExecuteNonQuery() == 1;
                                    }
                                }
                            }
                            // Any outcome other than both statements changing exactly one row is
                            // rolled back and logged.
                            if (bRtn)
                                tran.Commit();
                            else
                            {
                                tran.Rollback();
                                MainForm._DisLog("videoIntegralChange更新异常");
                            }
                        }
                        catch (Exception ex)
                        {
                            // Rollback undoes any update already made in this transaction, and the
                            // exception text goes to MainForm's log before the connection is
                            // closed.
                            tran.Rollback();
                            MainForm._DisLog("videoIntegralChange异常：" + ex.Message);
                            closeConn(conn);
                        }
                    }
                }
            }
            return bRtn;
        }

        /// <summary>
        /// 记录新增/修改/删除
        /// </summary>
        public static bool tableUpd(string cmdStr, bool checkCount = true)
        {
            // Runs one statement built by the caller. With checkCount true, success means exactly
            // one affected row, so an update that matches 0 or 2 rows returns false. With
            // checkCount false, any statement that completes succeeds. Errors are logged together
            // with the statement text.
            bool bRtn = false;
            using (SQLiteConnection conn = getConnection())
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(cmdStr, conn))
                {
                    try
                    {
                        if (command.ExecuteNonQuery() == 1)
                            bRtn = true;
                        else if (!checkCount)
                        {
                            bRtn = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        MainForm._DisLog("tableUpd异常：" + cmdStr + "\r\n" + ex.Message);
                        closeConn(conn);
                    }
                }
            }
            return bRtn;
        }

        /// <summary>
        /// 记录新增/修改/删除
        /// </summary>
        public static bool tableUpd(List<string> cmdList, bool checkCount=true)
        {
            // Runs every statement on one transaction and commits only if bRtn is true after the
            // loop. With checkCount, the first statement that does not affect exactly one row
            // stops the loop and rolls everything back. An empty list leaves bRtn false, so
            // nothing is committed and false is returned.
            bool bRtn = false;
            using (SQLiteConnection conn = getConnection())
            {
                conn.Open();
                using (SQLiteTransaction tran = conn.BeginTransaction())
                {
                    using (SQLiteCommand command = new SQLiteCommand(conn))
                    {
                        command.Transaction = tran;
                        try
                        {
                            foreach (string cmdStr in cmdList)
                            {
                                command.CommandText = cmdStr;
                                if (command.ExecuteNonQuery() == 1)
                                    bRtn = true;
                                else
                                {
                                    if (checkCount)
                                    {
                                        bRtn = false;
                                        break;
                                    }
                                    else
                                        bRtn = true;
                                }
                            }
                            // Example: three inserts with checkCount true, where the second
                            // affects 0 rows, return false, and the first insert is undone by the
                            // rollback.
                            if (bRtn)
                                tran.Commit();
                            else
                                tran.Rollback();
                        }
                        catch
                        {
                            bRtn = false;
                            tran.Rollback();
                            closeConn(conn);
                        }
                    }
                }
            }
            return bRtn;
        }

        /// <summary>
        /// 查询全部有效记录
        /// </summary>
        public static DataSet tableSelectAll(string tablename)
        {
            // Returns every row of tablename in a DataSet table of the same name; the table name
            // is pasted into the SQL text. On error the DataSet comes back with no tables.
            DataSet ds = new DataSet();
            using (SQLiteConnection conn = getConnection())
            {
                conn.Open();
                string strSql = "select * from " + tablename;
                try
                {
                    SQLiteDataAdapter adapter = new SQLiteDataAdapter(strSql, conn);
                    adapter.Fill(ds, tablename);
                }
                catch
                {
                    closeConn(conn);
                }
            }
            return ds;
        }

        /// <summary>
        /// 查询记录
        /// </summary>
        public static DataSet tableSelect(string tablename, string strWhere, string strOrderby, int limitNum, int offsetNum, out long count)
        {
            // Returns one page of tablename, and through count the number of rows that match
            // strWhere before limit and offset apply. strWhere and strOrderby are raw SQL
            // fragments given without their keywords.
            DataSet ds = new DataSet();
            count = 0;//总记录数
            using (SQLiteConnection conn = getConnection())
            {
                conn.Open();
                string strSqlCount = "select count(*) from " + tablename;
                string strSql = "select * from " + tablename;
                if (!string.IsNullOrEmpty(strWhere))
                {
                    strSqlCount += " where " + strWhere;
                    strSql += " where " + strWhere;
                }
                if (!string.IsNullOrEmpty(strOrderby))
                {
                    strSql += " order by " + strOrderby;
                }
                // Paging applies only when limitNum is positive. Without it the offset is ignored,
                // and a negative offsetNum drops only the offset. Example: limitNum 20 with
                // offsetNum 40 appends " limit 20 offset 40", while limitNum 0 returns all
                // matching rows.
                if (limitNum > 0)
                {
                    strSql += " limit " + limitNum;
                    if (offsetNum >= 0)
                    {
                        strSql += " offset " + offsetNum;
                    }
                }
                try
                {
                    SQLiteCommand command = new SQLiteCommand(strSqlCount, conn);
                    // Because of CloseConnection, dr.Close below also closes conn. The adapter's
                    // Fill then opens the connection again itself and closes it afterwards.
                    SQLiteDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection);
                    dr.Read();
                    // SQLite returns count(*) as a 64-bit integer, hence the direct cast to long.
                    count = (long)dr[0];//总记录数
                    dr.Close();
                    SQLiteDataAdapter adapter = new SQLiteDataAdapter(strSql, conn);
                    adapter.Fill(ds, tablename);
                }
                catch(Exception ex)
                {
                    // The log carries the page query. count may already be set if only the Fill
                    // failed.
                    MainForm._DisLog("tableSelect异常" + ex.Message + "\r\n" + strSql);
                    closeConn(conn);
                }

            }
            return ds;
        }

        public static DataSet tableSqlSelect(string sql)
        {
            // Runs any select. The connection is not opened here because Fill opens and closes it
            // itself. The result table is always named "ds".
            DataSet ds = new DataSet();
            using (SQLiteConnection conn = getConnection())
            {
                try
                {
                    SQLiteDataAdapter adapter = new SQLiteDataAdapter(sql, conn);
                    adapter.Fill(ds, "ds");
                }
                catch(Exception ex)
                {
                    MainForm._DisLog("tableSqlSelect异常" + ex.Message + "\r\n" + sql);
                    closeConn(conn);
                }

            }
            return ds;
        }

        public static bool checkUserGroup(string account, string userGroup)
        {
            // Recomputes the member's group. The tier picked is the sydarix_hierarchy row with the
            // highest Integral not above the member's TotalIntegral; for example, tiers at 0, 100
            // and 500 with TotalIntegral 250 give the 100 tier. If that name already equals
            // userGroup, true is returned without writing. Otherwise UserGroup is updated, and the
            // result is true only when exactly one row changed.
            bool bRtn = false;

            userGroup = userGroup ?? "";

            string strRtn;

            string strCmd = "select UserGroupName from sydarix_hierarchy where Integral <= (select TotalIntegral from sydarix_member where Account = @Account) order by Integral desc limit 1";
            using (SQLiteConnection conn = getConnection())
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(strCmd, conn))
                {
                    command.Parameters.AddWithValue("@Account", account);
                    try
                    {
                        object simplyObj = command.ExecuteScalar();
                        // No tier or no member gives an empty name. That matches a null or empty
                        // userGroup and so returns true.
                        strRtn = Convert.IsDBNull(simplyObj) || simplyObj == null ? "" : simplyObj.ToString();
                        if (userGroup.Equals(strRtn))
                            bRtn = true;
                        else
                        {
                            // Single quotes in the group name are doubled so the SQL string
                            // literal stays intact.
                            command.CommandText = "update sydarix_member set UserGroup ='" + strRtn.Replace("'","''") + "' where Account = @Account";
                            bRtn = (command.ExecuteNonQuery() == 1);
                        }
                    }
                    catch
                    {
                        bRtn = false;
                        closeConn(conn);
                    }
                }
            }
            return bRtn;
        }

        /// <summary>
        /// 提现成功
        /// </summary>
        public static bool withdrawSuccess(int WithdrawNumber, string handleTime)
        {
            // Completes a withdrawal. The withdraw row must exist with Status 1, the member must
            // exist, and the member's Freeze must cover the amount. Then the withdraw row gets
            // Status 2 and the amount moves from Freeze to Historical, both in one transaction.
            // Every failed check returns false without writing.
            bool bRtn = false;

            // handleTime is bound through @HandleTime, which is added to the command further down
            // before this text runs.
            string strCmd = "update sydarix_withdraw set Status = 2,HandleTime=@HandleTime,Remarks ='提现成功' where WithdrawNumber =" + WithdrawNumber;

            string strCmdMember = "";
            using (SQLiteConnection conn = getConnection())
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(conn))
                {
                    try
                    {
                        string Account;
                        Decimal Amount;
                        int IntegralRate;

                        command.CommandText = "select * from sydarix_withdraw where WithdrawNumber = " + WithdrawNumber;
                        SQLiteDataReader dr = command.ExecuteReader();
                        if (!dr.Read())
                        {
                            dr.Close();
                            return false;
                        }

                        Account = dr["Account"].ToString();
                        IntegralRate = Convert.ToInt32(dr["IntegralRate"]);
                        Amount = Convert.ToDecimal(dr["Amount"]);
                        if (Convert.ToInt32(dr["Status"]) != 1)
                        {
                            dr.Close();
                            return false;
                        }
                        dr.Close();

                        // These two parameters stay on the command for the rest of the method, and
                        // the statements in the transaction use them.
                        command.Parameters.AddWithValue("@Account", Account);
                        command.Parameters.AddWithValue("@HandleTime", handleTime);
                        command.CommandText = "select * from sydarix_member where Account = @Account";
                        dr = command.ExecuteReader();
                        if (!dr.Read())
                        {
                            dr.Close();
                            return false;
                        }

                        int MemberIntegralRate;
                        decimal Freeze,
                                Historical;

                        MemberIntegralRate = Convert.ToInt32(dr["IntegralRate"]);
                        Freeze = Convert.ToDecimal(dr["Freeze"]);
                        Historical = Convert.ToDecimal(dr["Historical"]);

                        dr.Close();

                        // The withdraw row stores its own IntegralRate. If the member's rate
                        // differs, Amount goes through MyConvertClass.iTOm with the withdraw rate
                        // and then mTOi with the member's rate before it is compared with Freeze.
                        if (IntegralRate != MemberIntegralRate)
                            Amount = MyConvertClass.mTOi(MyConvertClass.iTOm(Amount, IntegralRate), MemberIntegralRate);

                        // Example: Freeze 100 with Amount 30 writes Freeze 70 and adds 30 to
                        // Historical. Amount 120 returns false and writes nothing.
                        if (Freeze < Amount)
                            return false;

                        strCmdMember = "update sydarix_member set Freeze = " + (Freeze - Amount) + ",Historical = " + (Historical + Amount) + " where Account = @Account";

                        using (SQLiteTransaction tran = conn.BeginTransaction())
                        {
                            command.Transaction = tran;
                            try
                            {
                                // The member update runs only when the withdraw update changed one
                                // row, thanks to the short-circuit test. The transaction commits
                                // only when both changed exactly one row; otherwise it rolls back.
                                command.CommandText = strCmd;
                                if (command.ExecuteNonQuery() == 1)
                                    bRtn = true;

                                command.CommandText = strCmdMember;
                                if (bRtn && command.ExecuteNonQuery() == 1)
                                    bRtn = true;
                                else
                                    bRtn = false;
                                if (bRtn)
                                    tran.Commit();
                                else
                                    tran.Rollback();
                            }
                            catch (Exception)
                            {
                                tran.Rollback();
                                // The rethrow reaches the outer catch, which closes the connection
                                // and returns false.
                                throw;
                            }
                        }

                    }
                    catch
                    {
                        closeConn(conn);
                        return false;
                    }
                }
            }
            return bRtn;
        }

        /// <summary>
        /// 检查用户等级
        /// </summary>
        public static bool checkUserGroup(SQLiteCommand command, string account, string userGroup)
        {
            // Makes the same tier check as the other overload, but on a command owned by the
            // caller, so it runs inside the caller's transaction. It leaves @Account set to
            // account and a new CommandText on that command. Exceptions are not caught here.
            bool bRtn = false;

            userGroup = userGroup ?? "";

            string strRtn;

            setParameter(command, "@Account", account);
            command.CommandText = "select UserGroupName from sydarix_hierarchy where Integral <= (select TotalIntegral from sydarix_member where Account = @Account) order by Integral desc limit 1";
            object simplyObj = command.ExecuteScalar();
            strRtn = Convert.IsDBNull(simplyObj) || simplyObj == null ? "" : simplyObj.ToString();
            if (userGroup.Equals(strRtn))
                bRtn = true;
            else
            {
                command.CommandText = "update sydarix_member set UserGroup ='" + strRtn.Replace("'", "''") + "' where Account = @Account";
                bRtn = (command.ExecuteNonQuery() == 1);
            }
            return bRtn;
        }

        /// <summary>
        /// 单条查询
        /// </summary>
        public static DataSet tableSelectPk(string tablename, string strWhere)
        {
            // Returns the rows of tablename that match the raw where fragment. strWhere must be
            // non-empty, because " where " is always appended. On error the DataSet has no tables.
            DataSet ds = new DataSet();
            using (SQLiteConnection conn = getConnection())
            {
                conn.Open();
                string strSql = "select * from " + tablename + " where " + strWhere;
                try
                {
                    SQLiteDataAdapter adapter = new SQLiteDataAdapter(strSql, conn);
                    adapter.Fill(ds, tablename);
                }
                catch
                {
                    closeConn(conn);
                }
            }
            return ds;
        }

        #endregion

        #region 订单处理方法

        /// <summary>
        /// 订单人工结算
        /// </summary>
        public static bool orderArtificial(string orderid, string suborderid, string bindid, string bindroom, decimal bindcomm, decimal firstcomm, decimal secondcomm)
        {
            // Settles one order by hand. orderAllot credits the bound member and the uplines, and
            // the extra fragment also sets doStatus = 1 on the order. No transaction is used, so
            // statements that finished before an exception stay written; the exception is
            // swallowed and false is returned.
            bool bRtn = false;
            using (SQLiteConnection conn = getConnection())
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(conn))
                {
                    try
                    {
                        // The fragment must end with a comma, because orderAllot places it
                        // directly before "IsEnd = 1" in its update.
                        orderAllot(command, orderid, suborderid, bindid, bindroom, bindcomm, firstcomm, secondcomm, "doStatus = 1,");
                        bRtn = true;
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            return bRtn;
        }

        /// <summary>
        /// 帮助记录插入数据表
        /// </summary>
        public static bool bindRecordInsert(string orderid, string account, string roomid,out int flg)
        {
            // Claims an order for the help queue and reports the outcome in flg. 1 means the
            // account enters now (or again after the timeout), 2 means the same account already
            // holds it within User_BindQueueTimeOut minutes, and 3 means another account holds it.
            // For 1 and 2 AddTime is written or refreshed and bRtn reports whether one row
            // changed; for 3 nothing is written and false is returned.
            bool bRtn=false;
            flg = 0;
            string strCmd = "select * from sydarix_BindRecord where Orderid = @Orderid";
            // Both time strings are taken once at the start, so the refresh and the insert use the
            // same kind of local timestamp text.
            string strCmdUpd = "update sydarix_BindRecord set AddTime ='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' where Orderid = @Orderid";
            string strCmdInsert = "insert into sydarix_BindRecord values (@Orderid,@Account,@RoomID,'"+ DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "',0)";

            using (SQLiteConnection conn = getConnection())
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(strCmd,conn))
                {
                    // All three parameters are bound up front. The select uses only @Orderid, and
                    // the insert later reuses the others on the same command.
                    command.Parameters.AddWithValue("@Orderid", orderid);
                    command.Parameters.AddWithValue("@Account", account);
                    command.Parameters.AddWithValue("@RoomID", roomid);
                    try
                    {
                        bool isExist = false;
                        string accountOld = "";
                        string addTime = "";
                        SQLiteDataReader reader = command.ExecuteReader();
                        if (reader.Read())
                        { 
                            isExist = true;
                            accountOld = reader["Account"].ToString();
                            addTime = reader["AddTime"].ToString();
                        }
                        reader.Close();
                        if (isExist)
                        {
                            if (accountOld.Equals(account))
                            {
                                // Example: with a timeout of 30, an AddTime 10 minutes ago gives
                                // flg 2 and one 45 minutes ago gives flg 1. Either way AddTime is
                                // reset to now, which restarts the window.
                                if ((DateTime.Now - Convert.ToDateTime(addTime)).TotalMinutes < MyUserSettings.User_BindQueueTimeOut)
                                    flg = 2;//进入帮助中
                                else
                                    flg = 1;//进入帮助
                                command.CommandText = strCmdUpd;
                                bRtn = (command.ExecuteNonQuery() == 1);
                            }
                            else
                                flg = 3;  //其他人正在帮助该订单
                        }
                        else
                        {
                            flg = 1;//进入帮助
                            command.CommandText = strCmdInsert;
                            bRtn = (command.ExecuteNonQuery() == 1);
                        }
                    }
                    catch (Exception ex)
                    {
                        bRtn = false;
                        MainForm._DisLog("bindRecordInsert异常：" + ex.Message);
                        closeConn(conn);
                    }
                }
            }
            return bRtn;
        }

        /// <summary>
        /// 清除帮助记录
        /// </summary>
        public static void bindRecordDelete()
        {
            // lockObject serialises the sweep so two runs cannot process the same expired rows.
            // Claims with Status 0 older than User_BindQueueTimeOut minutes are deleted one by
            // one, and their owners get prompt 14. Claims with Status 1 past the same age are then
            // deleted in one statement, without a message.
            lock (lockObject)
            {
                string strNow = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                // SQLite's datetime computes the cut-off from the current time minus the timeout.
                // Example: a timeout of 30 at 12:00:00 gives a cut-off of 11:30:00.
                string strCmdSelect = "select * from sydarix_BindRecord where Status = 0 and AddTime < datetime('" + strNow + "', '-" + MyUserSettings.User_BindQueueTimeOut + " minute')";
                string strCmdDelete = "delete   from sydarix_BindRecord where Status = 1 and AddTime < datetime('" + strNow + "', '-" + MyUserSettings.User_BindQueueTimeOut + " minute')";

                DataSet ds = new DataSet();
                using (SQLiteConnection conn = getConnection())
                {
                    conn.Open();
                    using (SQLiteCommand command = new SQLiteCommand(conn))
                    {
                        try
                        {
                            SQLiteDataAdapter adapter = new SQLiteDataAdapter(strCmdSelect, conn);
                            adapter.Fill(ds, "sydarix_BindRecord");
                            if (ds != null || ds.Tables.Count != 0 || ds.Tables[0].Rows.Count != 0)
                            {
                                foreach (DataRow dr in ds.Tables[0].Rows)
                                {
                                    string strOid = "";
                                    string strRoom = "";
                                    string strName = "";
                                    strOid = dr["Orderid"].ToString();
                                    string strRoomWxid = dr["Account"].ToString();
                                    strRoom = dr["RoomID"].ToString();
                                    // The display name fills the [昵称] placeholder and is passed
                                    // on, so sendMsg does not look it up again.
                                    strName = MyConvertClass.getName(strRoomWxid, strRoom);//获取真实昵称
                                    // setParameter updates @Orderid on the shared command instead
                                    // of adding another parameter of the same name on each pass.
                                    setParameter(command, "@Orderid", strOid);
                                    command.CommandText = "delete from sydarix_BindRecord where Orderid = @Orderid";
                                    command.ExecuteNonQuery();
                                    // The prompt with id 14 is expected in User_OrderTishiyu.
                                    // Without it, Find returns null and reading prompt throws into
                                    // the catch below.
                                    string Msg = MyUserSettings.User_OrderTishiyu.Find(p=> { return p.id == 14; }).prompt;
                                    Msg = Msg.Replace("[昵称]", strName).Replace("[订单号]", strOid).Replace("[提交时间]", dr["AddTime"].ToString()).Replace("\r\n", "\n");
                                    sendMsg(strRoomWxid, strRoom, Msg, strName);
                                }
                            }
                            command.CommandText = strCmdDelete;
                            command.ExecuteNonQuery();

                        }
                        catch
                        {
                            closeConn(conn);
                            // Unlike most methods here, errors close the connection and are
                            // rethrown to the caller. Deletions that already ran stay deleted.
                            throw;
                        }
                    }
                }
            }           
        }

        /// <summary>
        /// 追踪记录插入数据表
        /// </summary>
        public static bool trackInsert(string goodsID, string account, string pid, string roomid)
        {
            // Records that account looked up goodsID in roomid, unless a different account did so
            // in the same room within the last 10 minutes. It returns true when no such record
            // exists, which is also the case in which the new track row is inserted.
            bool bRtn = false;
            // The same 10-minute span is used by orderInsert when it matches track rows against an
            // order time.
            string strCmd = "select count(*) from sydarix_Track where GoodsID = @GoodsID and Account <> @Account and RoomID = @RoomID and AddTime >= datetime('" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "', '-10 minute')";
            string strCmdInsert = "insert into sydarix_Track values (@GoodsID,@Account,@PID,@RoomID,'"+ DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "')";
            using (SQLiteConnection conn = getConnection())
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(strCmd, conn))
                {
                    command.Parameters.AddWithValue("@GoodsID", goodsID);
                    command.Parameters.AddWithValue("@Account", account);
                    command.Parameters.AddWithValue("@PID", pid);
                    command.Parameters.AddWithValue("@RoomID", roomid);
                    try
                    {
                        object simplyObj = command.ExecuteScalar();
                        if (!Convert.IsDBNull(simplyObj) && simplyObj != null && Convert.ToInt32(simplyObj) == 0)
                        {
                            bRtn=true;
                            command.CommandText = strCmdInsert;
                            command.ExecuteNonQuery();
                        }
                    }
                    catch
                    {
                        closeConn(conn);
                    }
                }
            }
            return bRtn;
        }
        private static string getIntegralChangeSql(ref DataRow dr)
        { 
            Decimal ResidualIntegral = MyConvertClass.mTOi(Math.Floor(Convert.ToDecimal(dr["ResidualIntegral"]) / Convert.ToInt32(dr["IntegralRate"]) * 100) / 100, -1);
            dr["ResidualIntegral"] = ResidualIntegral.ToString();
            Decimal firstdivide = MyConvertClass.mTOi(Math.Floor(Convert.ToDecimal(dr["firstdivide"]) / Convert.ToInt32(dr["IntegralRate"]) * 100) / 100, -1);
            dr["firstdivide"] = firstdivide.ToString();
            Decimal seconddivide = MyConvertClass.mTOi(Math.Floor(Convert.ToDecimal(dr["seconddivide"]) / Convert.ToInt32(dr["IntegralRate"]) * 100) / 100, -1);
            dr["seconddivide"] = seconddivide.ToString();
            Decimal totalintegral = MyConvertClass.mTOi(Math.Floor(Convert.ToDecimal(dr["totalintegral"]) / Convert.ToInt32(dr["IntegralRate"]) * 100) / 100, -1);
            dr["totalintegral"] = totalintegral.ToString();
            Decimal historical = MyConvertClass.mTOi(Math.Floor(Convert.ToDecimal(dr["historical"]) / Convert.ToInt32(dr["IntegralRate"]) * 100) / 100, -1);
            dr["historical"] = historical.ToString();
            Decimal freeze = MyConvertClass.mTOi(Math.Floor(Convert.ToDecimal(dr["freeze"]) / Convert.ToInt32(dr["IntegralRate"]) * 100) / 100, -1);
            dr["freeze"] = freeze.ToString();
            Decimal SignTotal = MyConvertClass.mTOi(Math.Floor(Convert.ToDecimal(dr["SignTotal"]) / Convert.ToInt32(dr["IntegralRate"]) * 100) / 100, -1);
            dr["SignTotal"] = SignTotal.ToString();
            // The same statement sets IntegralRate to the current setting, so a later call sees
            // matching rates and leaves the row alone.
            return "update sydarix_member set IntegralRate = " + MyUserSettings.User_IntegralRate + ",ResidualIntegral = " + ResidualIntegral + ",FirstDivide = " + firstdivide + ",SecondDivide = " + seconddivide + ",TotalIntegral = " + totalintegral + ",Historical = " + historical + ",Freeze = " + freeze + ",SignTotal ="+ SignTotal + "  where Account=@Account";
        
        }

        /// <summary>
        /// 改变积分汇率
        /// </summary>
        public static bool IntegralChange(DataRow dr)
        {
            // Nothing needs doing when the stored rate already matches the setting, so true is
            // returned without touching the database.
            if (Convert.ToInt32(dr["IntegralRate"]) == MyUserSettings.User_IntegralRate)
                return true;

            bool bRtn = false;

            // dr is also changed in place with the rescaled values, so the caller's row shows the
            // new balances.
            string strSql = getIntegralChangeSql(ref dr);

            using (SQLiteConnection conn = getConnection())
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(strSql, conn))
                {
                    command.Parameters.AddWithValue("@Account", dr["Account"].ToString());
                    try
                    {
                        // The Account column of dr supplies @Account. The result is true only when
                        // exactly one row changed.
                        bRtn = command.ExecuteNonQuery() == 1;
                    }
                    catch
                    {
                        closeConn(conn);
                    }
                }
            }

            return bRtn;
        }

        /// <summary>
        /// 查询下线人数
        /// </summary>
        public static bool getSubordinate(string sender, out int count, out decimal ticheng, out int count1, out decimal ticheng1, out int count2, out decimal ticheng2, out decimal tcToday, out decimal tcMonth)
        {
            // Every output starts at zero, so all are defined when the method fails or the sender
            // has no downline.
            count = 0;
            count1 = 0;
            count2 = 0;
            ticheng = 0;
            ticheng1 = 0;
            ticheng2 = 0;
            tcToday = 0;
            tcMonth = 0;

            // Level-one downline members are those whose SuperAccount is sender; level two are
            // members whose SuperAccount is one of those. Commission sums count only orders with
            // IsEnd = 1 that ended today (tcToday) or in this calendar month (tcMonth). Such
            // orders must be bound to a level-one member for firstcomm, or to a level-two member
            // for secondcomm.
            string strCmd = "select count(*) from sydarix_member where SuperAccount = @Sender";
            string strCmd1 = "select count(*) from sydarix_member where SuperAccount in (select Account from sydarix_member where SuperAccount = @Sender)";
            string strCmdTc1 = "select sum(firstcomm) from sydarix_order where IsEnd = 1 and date(endtime) = '" + DateTime.Now.ToString("yyyy-MM-dd") + "' " +
                "and bindid in (select Account from sydarix_member where SuperAccount = @Sender)";

            string strCmdTc2 = "select sum(secondcomm) from sydarix_order where IsEnd = 1 and date(endtime) = '" + DateTime.Now.ToString("yyyy-MM-dd") + "' " +
               "and bindid in (select Account from sydarix_member where SuperAccount in (select Account from sydarix_member where SuperAccount = @Sender))";

            string strCmdTc3 = "select sum(firstcomm) from sydarix_order where IsEnd = 1 and strftime('%Y-%m',endtime) = '" + DateTime.Now.ToString("yyyy-MM") + "' " +
                "and bindid in (select Account from sydarix_member where SuperAccount = @Sender)";
            
            string strCmdTc4 = "select sum(secondcomm) from sydarix_order where IsEnd = 1 and strftime('%Y-%m',endtime) = '" + DateTime.Now.ToString("yyyy-MM") + "' " +
               "and bindid in (select Account from sydarix_member where SuperAccount in (select Account from sydarix_member where SuperAccount = @Sender))";            

            string strCmdDivide = "select FirstDivide,SecondDivide from sydarix_member where Account = @Sender";

            using (SQLiteConnection conn = getConnection())
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(conn))
                {
                    command.Parameters.AddWithValue("@Sender", sender);
                    try
                    {
                        command.CommandText = strCmd;
                        object simplyObj = command.ExecuteScalar();
                        // Example: 3 direct and 5 second-level members give count 8. With no
                        // direct member the remaining count and commission queries are skipped,
                        // and those outputs stay 0.
                        count1 = Convert.ToInt32(simplyObj);
                        if (count1!=0)
                        { 
                            command.CommandText = strCmd1;
                            simplyObj = command.ExecuteScalar();
                            count2 = Convert.ToInt32(simplyObj);

                            count = count1 + count2;

                            command.CommandText = strCmdTc1;
                            simplyObj = command.ExecuteScalar();
                            decimal tc1 = Convert.IsDBNull(simplyObj) || simplyObj == null ? 0 : Convert.ToDecimal(simplyObj);

                            command.CommandText = strCmdTc3;
                            simplyObj = command.ExecuteScalar();
                            decimal tc3 = Convert.IsDBNull(simplyObj) || simplyObj == null ? 0 : Convert.ToDecimal(simplyObj);

                            decimal tc2 = 0;
                            decimal tc4 = 0;

                            if (count2!=0)
                            { 
                                command.CommandText = strCmdTc2;
                                simplyObj = command.ExecuteScalar();
                                tc2 = Convert.IsDBNull(simplyObj) || simplyObj == null ? 0 : Convert.ToDecimal(simplyObj);

                                command.CommandText = strCmdTc4;
                                simplyObj = command.ExecuteScalar();
                                tc4 = Convert.IsDBNull(simplyObj) || simplyObj == null ? 0 : Convert.ToDecimal(simplyObj);
                            }

                            tcToday = tc1 + tc2;

                            tcMonth = tc3 + tc4;

                        }


                        // ticheng1 and ticheng2 are the sender's own stored FirstDivide and
                        // SecondDivide totals, not today's figures. Read is not checked, so a
                        // sender with no member row throws and the method returns false.
                        command.CommandText = strCmdDivide;
                        SQLiteDataReader reader = command.ExecuteReader();
                        reader.Read();
                        ticheng1 = Convert.ToDecimal(reader["FirstDivide"]);
                        ticheng2 = Convert.ToDecimal(reader["SecondDivide"]);

                        ticheng = ticheng1 + ticheng2;
                        reader.Close();

                    }
                    catch
                    {
                        closeConn(conn);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 查询下线人数(群内)
        /// </summary>
        public static bool getQunSubordinate(string sender, string roomchat, out DataSet ds, out int count, out decimal ticheng)
        {
            // Works like getSubordinate, but also returns in ds the direct downline rows whose
            // InvitationRoomID is roomchat; count and ticheng still cover all rooms. ds stays
            // empty when the sender has no direct downline.
            count = 0;
            int count1 = 0;
            int count2 = 0;
            ticheng = 0;
            ds = new DataSet();

            string strDs = "select * from sydarix_member where SuperAccount = @Sender and InvitationRoomID = @RoomID";
            string strCmd = "select count(*) from sydarix_member where SuperAccount = @Sender";
            string strCmd1 = "select count(*) from sydarix_member where SuperAccount in (select Account from sydarix_member where SuperAccount = @Sender)";
            string strCmdDivide = "select FirstDivide,SecondDivide from sydarix_member where Account = @Sender";

            using (SQLiteConnection conn = getConnection())
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(conn))
                {
                    command.Parameters.AddWithValue("@Sender", sender);
                    try
                    {
                        command.CommandText = strCmd;
                        count1 = Convert.ToInt32(command.ExecuteScalar());

                        if (count1 != 0)
                        {
                            // The adapter gets its own copies of the parameters because it runs a
                            // separate select command on the same connection.
                            SQLiteDataAdapter adapter = new SQLiteDataAdapter(strDs, conn);
                            adapter.SelectCommand.Parameters.AddWithValue("@Sender", sender);
                            adapter.SelectCommand.Parameters.AddWithValue("@RoomID", roomchat);
                            adapter.Fill(ds, "sydarix_member");

                            command.CommandText = strCmd1;
                            count2 = Convert.ToInt32(command.ExecuteScalar());

                            count = count1 + count2;
                        }

                        command.CommandText = strCmdDivide;
                        SQLiteDataReader reader = command.ExecuteReader();
                        reader.Read();
                        decimal ticheng1 = Convert.ToDecimal(reader["FirstDivide"]);
                        decimal ticheng2 = Convert.ToDecimal(reader["SecondDivide"]);

                        ticheng = ticheng1 + ticheng2;
                        reader.Close();
                    }
                    catch
                    {
                        closeConn(conn);
                        return false;
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// 查询两级上级账号
        /// </summary>
        public static void getSuperAccount(SQLiteCommand command, string account, out string Account1, out string Account2)
        {
            // Walks two levels up on the caller's command: the account's superior, then that
            // superior's superior. @Account is left set to the last account queried. A NULL or
            // missing SuperAccount stops the walk, while an empty string is kept and looked up as
            // such. Any exception is swallowed, and whatever was found so far is kept.
            Account1 = string.Empty;
            Account2 = string.Empty;
            try
            {
                setParameter(command, "@Account", account);
                command.CommandText = "select SuperAccount from sydarix_member where Account = @Account";
                object simplyObj = command.ExecuteScalar();
                if (!Convert.IsDBNull(simplyObj) && simplyObj != null)
                {
                    Account1 = simplyObj.ToString();
                    setParameter(command, "@Account", Account1);
                    command.CommandText = "select SuperAccount from sydarix_member where Account = @Account";
                    simplyObj = command.ExecuteScalar();
                    if (!Convert.IsDBNull(simplyObj) && simplyObj != null)
                    {
                        Account2 = simplyObj.ToString();
                    }
                }

            }
            catch
            { }
        }

        /// <summary>
        /// 订单查询
        /// </summary>
        public static bool orderInquiry(string sender, out int countToday, out int countYesterday, out int countMonth, out int countLastMonth)
        {
            // Counts the orders bound to sender whose ordertime falls today, yesterday, in this
            // calendar month and in the previous one. The dates are formatted in C# and compared
            // with the output of SQLite's date and strftime. In January, AddMonths(-1) makes the
            // last-month query compare against December of the previous year.
            countToday = 0;
            countYesterday = 0;
            countMonth = 0;
            countLastMonth = 0;

            string strTodayCmd = "select count(*) from sydarix_order where bindid = @Sender and date(ordertime) = '" + DateTime.Now.ToString("yyyy-MM-dd") + "'";
            string strYesterdayCmd = "select count(*) from sydarix_order where bindid = @Sender and date(ordertime) = '" + DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd") + "'";
            string strCurMonthCmd = "select count(*) from sydarix_order where bindid = @Sender and strftime('%Y-%m',ordertime) = '" + DateTime.Now.ToString("yyyy-MM") + "'";
            string strLastMonthCmd = "select count(*) from sydarix_order where bindid = @Sender and strftime('%Y-%m',ordertime) = '" + DateTime.Now.AddMonths(-1).ToString("yyyy-MM") + "'";

            using (SQLiteConnection conn = getConnection())
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(conn))
                {
                    command.Parameters.AddWithValue("@Sender", sender);
                    try
                    {
                        command.CommandText = strTodayCmd;
                        object simplyObj = command.ExecuteScalar();
                        countToday = Convert.ToInt32(simplyObj);

                        command.CommandText = strYesterdayCmd;
                        simplyObj = command.ExecuteScalar();
                        countYesterday = Convert.ToInt32(simplyObj);

                        command.CommandText = strCurMonthCmd;
                        simplyObj = command.ExecuteScalar();
                        countMonth = Convert.ToInt32(simplyObj);

                        command.CommandText = strLastMonthCmd;
                        simplyObj = command.ExecuteScalar();
                        countLastMonth = Convert.ToInt32(simplyObj);
                    }
                    catch
                    {
                        closeConn(conn);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 查询个人信息
        /// </summary>
        public static bool personalInfo(string sender, out int countOrder, out int countNotEnd, out decimal commNotEnd, out int countFrozen, out decimal commFrozen, out decimal residualIntegral, out decimal Freeze, out decimal Historical, out string UserGroup, out decimal TotalIntegral, out int countSub, out decimal Divide, out string CollectionAccount)
        {
            // Gathers the figures for a member summary. Unsettled orders have payStatus 1 or 2 and
            // doStatus 0; frozen orders have payStatus 3 and IsEnd 0. Both counts and their
            // bindcomm sums are returned, with a NULL sum read as 0. countSub counts direct plus
            // second-level downline and stays 0 when there is no direct one.
            countOrder = 0;
            countNotEnd = 0;
            commNotEnd = 0;
            countFrozen = 0;
            commFrozen = 0;
            residualIntegral = 0;
            Freeze = 0;
            Historical = 0;
            UserGroup = string.Empty;
            TotalIntegral = 0;
            countSub = 0;
            Divide = 0;
            CollectionAccount = string.Empty;

            string strOrderCmd = "select count(*) from sydarix_order where bindid = @Sender";
            string strNotEndCmd = "select count(*) from sydarix_order where bindid = @Sender and payStatus in (1,2) and doStatus = 0";
            string strNotEndCommCmd = "select sum(bindcomm) from sydarix_order where bindid = @Sender and payStatus in (1,2) and doStatus = 0";
            string strFrozenCmd = "select count(*) from sydarix_order where bindid = @Sender and payStatus = 3 and IsEnd = 0";
            string strFrozenCommCmd = "select sum(bindcomm) from sydarix_order where bindid = @Sender and payStatus = 3 and IsEnd = 0";
            string strCmd = "select count(*) from sydarix_member where SuperAccount = @Sender";
            string strCmd1 = "select count(*) from sydarix_member where SuperAccount in (select Account from sydarix_member where SuperAccount = @Sender)";
            string strSignCmd = "select ResidualIntegral,Freeze,Historical,UserGroup,TotalIntegral,FirstDivide+SecondDivide as Divide,CollectionAccount from sydarix_member where Account = @Sender";
            using (SQLiteConnection conn = getConnection())
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(conn))
                {
                    command.Parameters.AddWithValue("@Sender", sender);
                    try
                    {
                        command.CommandText = strOrderCmd;
                        object simplyObj = command.ExecuteScalar();
                        countOrder = Convert.ToInt32(simplyObj);

                        command.CommandText = strNotEndCmd;
                        simplyObj = command.ExecuteScalar();
                        countNotEnd = Convert.ToInt32(simplyObj);

                        command.CommandText = strNotEndCommCmd;
                        simplyObj = command.ExecuteScalar();
                        commNotEnd = Convert.IsDBNull(simplyObj) || simplyObj == null ? 0 : Convert.ToDecimal(simplyObj);

                        command.CommandText = strFrozenCmd;
                        simplyObj = command.ExecuteScalar();
                        countFrozen = Convert.ToInt32(simplyObj);

                        command.CommandText = strFrozenCommCmd;
                        simplyObj = command.ExecuteScalar();
                        commFrozen = Convert.IsDBNull(simplyObj) || simplyObj == null ? 0 : Convert.ToDecimal(simplyObj);

                        command.CommandText = strCmd;
                        int count1 = Convert.ToInt32(command.ExecuteScalar());
                        if (count1 != 0)
                        {
                            command.CommandText = strCmd1;
                            int count2 = Convert.ToInt32(command.ExecuteScalar());

                            countSub = count1 + count2;
                        }

                        command.CommandText = strSignCmd;
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            // A sender with no member row makes the reads below throw, and the
                            // method returns false even though the order figures were already
                            // filled in.
                            reader.Read();
                            residualIntegral = Convert.ToDecimal(reader["ResidualIntegral"]);
                            Freeze = Convert.ToDecimal(reader["Freeze"]);
                            Historical = Convert.ToDecimal(reader["Historical"]);
                            UserGroup = reader["UserGroup"].ToString();
                            TotalIntegral = Convert.ToDecimal(reader["TotalIntegral"]);
                            Divide = Convert.ToDecimal(reader["Divide"]);
                            CollectionAccount = reader["CollectionAccount"].ToString();
                        }
                    }
                    catch
                    {
                        closeConn(conn);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 帮助领单
        /// </summary>
        public static bool bindOrder(DataRowCollection drc, string sender, string roomchat, out decimal lastPrice, out int goodsNum, out decimal comm, out bool msgFlg)
        {
            // Binds a set of order rows to sender in one transaction. Only rows whose bindid is
            // empty are taken: their pay, goodscount and bindcomm are summed into the outputs, and
            // bindid and bindRoom are written. If any statement throws, every binding in the set
            // is rolled back.
            bool bRtn = false;
            lastPrice = 0;
            goodsNum = 0;
            comm = 0;
            msgFlg = false;
            using (SQLiteConnection conn = getConnection())
            {
                conn.Open();
                using (SQLiteTransaction tran = conn.BeginTransaction())
                {
                    using (SQLiteCommand command = new SQLiteCommand(conn))
                    {
                        command.Transaction = tran;
                        try
                        {
                            foreach (DataRow dr in drc)
                            {
                                if (string.IsNullOrEmpty(dr["bindid"].ToString()))
                                {
                                    lastPrice += Convert.ToDecimal(dr["pay"]);
                                    goodsNum += Convert.ToInt32(dr["goodscount"]);
                                    comm += Convert.ToDecimal(dr["bindcomm"]);
                                    setParameter(command, "@Sender", sender);
                                    setParameter(command, "@RoomID", roomchat);
                                    setParameter(command, "@Orderid", dr["orderid"].ToString());
                                    setParameter(command, "@Suborderid", dr["suborderid"].ToString());
                                    string strCmd = "update sydarix_order set bindid = @Sender,bindRoom = @RoomID where orderid = @Orderid and suborderid = @Suborderid";
                                    command.CommandText = strCmd;
                                    command.ExecuteNonQuery();
                                    // Rows not yet ended with payStatus 3 go to orderUpdate when
                                    // User_BindCompIsSettle is on. Otherwise they are only marked
                                    // IsEnd = 1 with the current time, and msgFlg is raised. Rows
                                    // that had already ended also raise msgFlg.
                                    if (Convert.ToInt32(dr["IsEnd"]) == 0)
                                    {
                                        if (Convert.ToInt32(dr["payStatus"]) == 3)
                                        {
                                            if (MyUserSettings.User_BindCompIsSettle)
                                                //更新订单状态
                                                orderUpdate(command, dr, -1);
                                            else
                                            {
                                                msgFlg = true;

                                                setParameter(command, "@Orderid", dr["orderid"].ToString());
                                                setParameter(command, "@Suborderid", dr["suborderid"].ToString());
                                                // datetime(CURRENT_TIMESTAMP,'localtime') stores the
                                                // end time in the machine's local time, matching the
                                                // strings formatted from DateTime.Now elsewhere.
                                                string updateStr = "update sydarix_order set IsEnd = 1,endtime = datetime(CURRENT_TIMESTAMP,'localtime') where orderid = @Orderid and suborderid = @Suborderid";
                                                command.CommandText = updateStr;
                                                command.ExecuteNonQuery();
                                            }
                                        }
                                    }
                                    else
                                        msgFlg = true;
                                        
                                }
                            }
                            tran.Commit();
                            bRtn = true;
                        }
                        catch
                        {
                            bRtn = false;
                            tran.Rollback();
                            closeConn(conn);
                        }
                    }
                }
            }
            return bRtn;
        }

        /// <summary>
        /// 查询直接下线和下线数量
        /// </summary>
        public static bool getSuperInfo(string wxid, out int countSub, out List<string> subList)
        {
            // Lists sender's direct downline accounts in subList and counts direct plus
            // second-level members in countSub, which stays 0 when the list is empty. Example: 2
            // direct and 4 second-level members give countSub 6.
            countSub = 0;
            subList = new List<string>();

            string subCmd = "select Account from sydarix_member where SuperAccount = @Wxid";
            string subCmd1 = "select count(*) from sydarix_member where SuperAccount in (select Account from sydarix_member where SuperAccount = @Wxid)";

            using (SQLiteConnection conn = getConnection())
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(conn))
                {
                    command.Parameters.AddWithValue("@Wxid", wxid);
                    try
                    {
                        command.CommandText = subCmd;
                        SQLiteDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            subList.Add(reader["Account"].ToString());
                        }
                        reader.Close();

                        if (subList.Count!=0)
                        { 
                            command.CommandText = subCmd1;
                            int count2 = Convert.ToInt32(command.ExecuteScalar());

                            countSub = subList.Count + count2;
                        }
                    }
                    catch
                    {
                        closeConn(conn);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 列表修改报价
        /// </summary>
        public static void updateComm(SQLiteCommand command, MyOrder order, ref DataRow dtr)
        {
            // Brings a stored order's price and commission in line with a freshly fetched order,
            // recomputing the member shares from the stored rates. Nothing happens when both pay
            // and comm already match.
            decimal pay = Convert.ToDecimal(dtr["pay"]);
            decimal comm = Convert.ToDecimal(dtr["comm"]);
            //报价同步
            if (pay != order.pay || comm != order.comm)
            {
                decimal bindrate = Convert.ToDecimal(dtr["bindrate"]);
                // bindrate is a percentage: bindcomm = floor(comm × bindrate) / 100. Example: comm
                // 10.00 with bindrate 55 gives 5.50.
                decimal bindcomm = Math.Floor(order.comm * bindrate) / 100;
                decimal firstrate = Convert.ToDecimal(dtr["firstrate"]);
                decimal secondrate = Convert.ToDecimal(dtr["secondrate"]);
                // Each upline share is scaled by what remains after both upline rates:
                // floor(bindcomm × rate × 100 / (100 − firstrate − secondrate)) / 100. Example:
                // bindcomm 5.50, firstrate 10 and secondrate 5 give 5500 / 85 = 64.7, floored to
                // 0.64.
                decimal firstcomm = Math.Floor(bindcomm * firstrate * 100 / (100 -firstrate -secondrate)) / 100;
                decimal secondcomm = Math.Floor(bindcomm * secondrate * 100 / (100 - firstrate - secondrate)) / 100;
                // The remark records the stored pay and the new pay, and keeps any earlier remark
                // after a "|" separator.
                string strRemarks = "商品价格：" + pay + ",实际付款：" + order.pay + (string.IsNullOrEmpty(dtr["Remarks"].ToString()) ? "" : "|" + dtr["Remarks"].ToString());
                command.CommandText = "update sydarix_order set pay = " + order.pay + ", comm = " + order.comm + ", bindcomm = " + bindcomm + ", firstcomm= " + firstcomm + 
                    ", secondcomm = " + secondcomm + ", Remarks =" +
                    "'" + strRemarks.Replace("'", "''") + "' " +
                    " where orderid='" + order.orderid + "' and suborderid ='" + order.suborderid + "'";
                // The in-memory row changes only when the database update hit exactly one row, so
                // later steps in tableUpdForList work from the same values as the table.
                if (command.ExecuteNonQuery() == 1)
                {
                    dtr["pay"] = order.pay.ToString();
                    dtr["comm"] = order.comm.ToString();
                    dtr["bindcomm"] = bindcomm.ToString();
                    dtr["firstcomm"] = firstcomm.ToString();
                    dtr["secondcomm"] = secondcomm.ToString();
                    dtr["Remarks"] = strRemarks;
                }
            }
        }

        /// <summary>
        /// 将订单列表数据更新（新增、状态更新、删除）
        /// </summary>
        public static bool tableUpdForList(List<MyOrder> dataList,string AliNic)
        {
            // lockObject_tongbu keeps two synchronisation runs from processing orders at the same
            // time. Each fetched order is matched to its stored row by orderid and suborderid;
            // missing orders are inserted, and existing ones move according to the pair of stored
            // and fetched payStatus. No transaction is used, so each statement takes effect at
            // once. An error on one order is logged or handled, and the loop goes on with the
            // next.
            lock (lockObject_tongbu)
            {
                bool bRtn = false;
                using (SQLiteConnection conn = getConnection())
                {
                    conn.Open();
                    using (SQLiteCommand command = new SQLiteCommand(conn))
                    {
                        foreach (MyOrder order in dataList)
                        {
                            // eFlg records which branch was entered and appears in the log
                            // message. 0 means the failure came before any branch was chosen.
                            int eFlg = 0;
                            try
                            {
                                #region 订单更新功能

                                // The stored row is loaded into a DataSet so the branches can read
                                // it by index and by name, and can pass it to updateComm,
                                // orderUpdate and orderDelete.
                                SQLiteDataAdapter adapter = new SQLiteDataAdapter("select * from sydarix_order where orderid='" + order.orderid + "' and suborderid ='" + order.suborderid + "'", conn);
                                DataSet ds = new DataSet();
                                adapter.Fill(ds, "sydarix_order");

                                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                                {
                                    // For new orders, payStatus 0 to 3 are inserted with IsRefund
                                    // 0, 5 and 6 are inserted with IsRefund 1, and 4 is not stored
                                    // at all.
                                    switch (order.payStatus)
                                    {
                                        case 0:
                                            eFlg = 101;
                                            orderInsert(command, order, AliNic, 0);
                                            break;
                                        case 1:
                                            eFlg = 1;
                                            orderInsert(command, order, AliNic, 0);
                                            break;
                                        case 2:
                                            eFlg = 2;
                                            orderInsert(command, order, AliNic, 0);
                                            break;
                                        case 3:
                                            eFlg = 3;
                                            orderInsert(command, order, AliNic, 0);
                                            break;
                                        case 4:
                                            eFlg = 4;
                                            break;
                                        case 5:
                                            eFlg = 5;
                                            orderInsert(command, order, AliNic, 1);
                                            break;
                                        case 6:
                                            eFlg = 6;
                                            orderInsert(command, order, AliNic, 1);
                                            break;
                                    }
                                }
                                else
                                {
                                    // Column 9 of sydarix_order is payStatus, the tenth value in
                                    // orderInsert's insert.
                                    switch (Convert.ToInt32(ds.Tables[0].Rows[0][9]))
                                    {
                                        // Stored status 0: fetched statuses 1 to 3 first refresh
                                        // price and commission through updateComm. Status 2 then
                                        // stores payStatus 2, status 3 goes on to orderUpdate for
                                        // settlement, and status 4 deletes the order.
                                        case 0:
                                            DataRow updRow = null;
                                            switch (order.payStatus)
                                            {
                                                case 0:
                                                    eFlg = 102;
                                                    break;
                                                case 1:
                                                    eFlg = 103;
                                                    updRow = ds.Tables[0].Rows[0];
                                                    // updateComm writes the new figures back into
                                                    // updRow, so case 3 below settles with the refreshed
                                                    // commissions.
                                                    updateComm(command, order, ref updRow);
                                                    break;
                                                case 2:
                                                    eFlg = 104;
                                                    updRow = ds.Tables[0].Rows[0];
                                                    updateComm(command, order, ref updRow);
                                                    // Moving from 0 to 2 refreshes the figures first,
                                                    // then stores the new payStatus directly.
                                                    command.CommandText = "update sydarix_order set payStatus = 2  where orderid='" + order.orderid + "' and suborderid ='" + order.suborderid + "'";
                                                    command.ExecuteNonQuery();
                                                    break;
                                                case 3:
                                                    eFlg = 105;
                                                    updRow = ds.Tables[0].Rows[0];
                                                    updateComm(command, order, ref updRow);
                                                    orderUpdate(command, updRow, 3, Convert.ToDateTime(order.earningtime).ToString("yyyy-MM-dd HH:mm:ss"));
                                                    break;
                                                case 4:
                                                    eFlg = 106;
                                                    orderDelete(command, ds.Tables[0].Rows[0]);
                                                    break;
                                                case 5:
                                                    eFlg = 107;
                                                    break;
                                                case 6:
                                                    eFlg = 108;
                                                    break;
                                            }
                                            break;
                                        // Stored status 1 does not call updateComm again. Only a
                                        // move to 2, 3 or 4 changes anything.
                                        case 1:
                                            switch (order.payStatus)
                                            {
                                                case 0:
                                                    eFlg = 109;
                                                    break;
                                                case 1:
                                                    eFlg = 7;
                                                    break;
                                                case 2:
                                                    eFlg = 8;
                                                    command.CommandText = "update sydarix_order set payStatus = 2  where orderid='" + order.orderid + "' and suborderid ='" + order.suborderid + "'";
                                                    command.ExecuteNonQuery();
                                                    break;
                                                case 3:
                                                    eFlg = 9;
                                                    orderUpdate(command, ds.Tables[0].Rows[0], 3, Convert.ToDateTime(order.earningtime).ToString("yyyy-MM-dd HH:mm:ss"));
                                                    break;
                                                case 4:
                                                    eFlg = 10;
                                                    orderDelete(command, ds.Tables[0].Rows[0]);
                                                    break;
                                                case 5:
                                                    eFlg = 11;
                                                    break;
                                                case 6:
                                                    eFlg = 12;
                                                    break;
                                            }
                                            break;
                                        case 2:
                                            switch (order.payStatus)
                                            {
                                                case 0:
                                                    eFlg = 110;
                                                    break;
                                                case 1:
                                                    eFlg = 13;
                                                    break;
                                                case 2:
                                                    eFlg = 14;
                                                    break;
                                                case 3:
                                                    eFlg = 15;
                                                    orderUpdate(command, ds.Tables[0].Rows[0], 3, Convert.ToDateTime(order.earningtime).ToString("yyyy-MM-dd HH:mm:ss"));
                                                    break;
                                                case 4:
                                                    eFlg = 16;
                                                    orderDelete(command, ds.Tables[0].Rows[0]);
                                                    break;
                                                case 5:
                                                    eFlg = 17;
                                                    break;
                                                case 6:
                                                    eFlg = 18;
                                                    break;
                                            }
                                            break;
                                        // Stored status 3: a repeated 3 may reopen an ended order
                                        // before orderUpdate with -1 checks it for settlement.
                                        // Statuses 5 and 6 go to orderUpdate, which reverses a
                                        // completed settlement.
                                        case 3:
                                            switch (order.payStatus)
                                            {
                                                case 0:
                                                    eFlg = 111;
                                                    break;
                                                case 1:
                                                    eFlg = 19;
                                                    break;
                                                case 2:
                                                    eFlg = 20;
                                                    break;
                                                case 3:
                                                    eFlg = 21;
                                                    DateTime windowStart = Convert.ToDateTime("2017-11-17 12:14");
                                                    DateTime windowEnd = Convert.ToDateTime("2017-11-19 13:56");
                                                    // Reopening applies only under these conditions:
                                                    // settlement on binding is off, and the stored row
                                                    // is ended, has doStatus 0, is bound, and has an
                                                    // endtime between the two fixed instants above.
                                                    if (!MyUserSettings.User_BindCompIsSettle && 
                                                        Convert.ToInt32(ds.Tables[0].Rows[0]["isend"]) == 1 && 
                                                        Convert.ToInt32(ds.Tables[0].Rows[0]["doStatus"]) == 0 && 
                                                        !string.IsNullOrEmpty(ds.Tables[0].Rows[0]["bindid"].ToString()) && 
                                                        Convert.ToDateTime(ds.Tables[0].Rows[0]["endtime"]) > windowStart && 
                                                        Convert.ToDateTime(ds.Tables[0].Rows[0]["endtime"]) < windowEnd)
                                                    {
                                                        // TimeSpan.Days counts whole days. Within FrozenDays
                                                        // of earningtime the order is reopened outright.
                                                        // Past that, it is reopened only if
                                                        // sydarix_fundchange holds no entry for the bound
                                                        // account whose text contains the order id.
                                                        if ((DateTime.Now - Convert.ToDateTime(ds.Tables[0].Rows[0]["earningtime"])).Days < Convert.ToInt32(ds.Tables[0].Rows[0]["FrozenDays"]))
                                                        {
                                                            command.CommandText = "update sydarix_order set IsEnd = 0,endtime = null where orderid='" + order.orderid + "' and suborderid ='" + order.suborderid + "'";
                                                            command.ExecuteNonQuery();                                                       
                                                        }
                                                        else
                                                        {
                                                            setParameter(command, "@Orderid", order.orderid);
                                                            setParameter(command, "@Suborderid", order.suborderid);
                                                            setParameter(command, "@Bindid", ds.Tables[0].Rows[0]["bindid"].ToString());
                                                            command.CommandText = "update sydarix_order set IsEnd = 0,endtime = null where orderid = @Orderid and suborderid = @Suborderid "+
                                                                "and not exists (select * from sydarix_fundchange where Account = @Bindid and LogDetails like '%' || @Orderid || '%')";
                                                            command.ExecuteNonQuery();                                                        
                                                        }
                                                    }

                                                    // This runs for every repeated status 3. When an
                                                    // earningtime is already stored, orderUpdate with -1
                                                    // stops before rewriting payStatus.
                                                    orderUpdate(command, ds.Tables[0].Rows[0], -1, Convert.ToDateTime(order.earningtime).ToString("yyyy-MM-dd HH:mm:ss"));
                                                    break;
                                                case 4:
                                                    eFlg = 22;
                                                    break;
                                                case 5:
                                                    eFlg = 23;
                                                    orderUpdate(command, ds.Tables[0].Rows[0], 5, Convert.ToDateTime(order.earningtime).ToString("yyyy-MM-dd HH:mm:ss"));
                                                    break;
                                                case 6:
                                                    eFlg = 24;
                                                    orderUpdate(command, ds.Tables[0].Rows[0], 6, Convert.ToDateTime(order.earningtime).ToString("yyyy-MM-dd HH:mm:ss"));
                                                    break;
                                            }
                                            break;
                                        // Stored statuses 4, 5 and 6 are final here, so nothing
                                        // changes whatever status was fetched.
                                        case 4:
                                            eFlg = 25;
                                            break;
                                        case 5:
                                            eFlg = 26;
                                            break;
                                        case 6:
                                            eFlg = 27;
                                            break;
                                    }
                                }

                                #endregion
                            }
                            catch (Exception ex)
                            {
                                // If the failure came before any branch and its message contains
                                // the quoted DateTime parse text, the order's endtime is set to
                                // null. Any other failure is logged with eFlg and the order's
                                // details.
                                if (eFlg == 0 && ex.Message.Contains("该字符串未被识别为有效的 DateTime"))
                                {
                                    command.CommandText = "update sydarix_order set endtime = null where orderid='" + order.orderid + "' and suborderid ='" + order.suborderid + "'";
                                    command.ExecuteNonQuery();
                                }
                                else
                                {
                                    MainForm._DisLog("订单同步异常(" + eFlg + ")，订单详情：" + order.ToString() + "\r\n异常信息：" + ex.Message);
                                }
                            }
                        }
                        bRtn = true;
                    }
                    return bRtn;
                }
            }
        }

        /// <summary>
        /// 发送微信消息
        /// </summary>
        private static void sendMsg(string wxid, string roomId, string msg, string name = "")
        {
            // Returns at once while MainForm.MyWxIsLogin is false, so messages produced in that
            // state are dropped, not queued.
            if (!MainForm.MyWxIsLogin)
                return;

            // When no name is passed, it is looked up with MyConvertClass.getName before [昵称] is
            // filled. A non-empty roomId makes the room the recipient; otherwise the message goes
            // to wxid.
            if (string.IsNullOrEmpty(name))
                name = MyConvertClass.getName(wxid, roomId);
            msg = msg.Replace("[昵称]", name);
            MainForm.wxHelper.SendMsg(string.IsNullOrEmpty(roomId) ? wxid : roomId, msg);
        }

        /// <summary>
        /// 退款提醒
        /// </summary>
        private static void orderRefundTX(SQLiteConnection conn, DataRow dtr)
        {
            // Sends prompt 8, filled with the order id, to the member bound to the order, using
            // that member's Account and RoomID. Orders without a bindid are skipped.
            if (!string.IsNullOrEmpty(dtr["bindid"].ToString()))
            {
                DataSet ds = new DataSet();
                SQLiteDataAdapter adapter = new SQLiteDataAdapter("select * from sydarix_member where Account = @Account", conn);
                adapter.SelectCommand.Parameters.AddWithValue("@Account", dtr["bindid"].ToString());
                adapter.Fill(ds, "sydarix_member");
                if (ds != null || ds.Tables.Count != 0 || ds.Tables[0].Rows.Count != 0)
                {
                    string Msg = MyUserSettings.User_OrderTishiyu.Find(p=> { return p.id == 8; }).prompt;
                    Msg = Msg.Replace("[订单号]", dtr["orderid"].ToString()).Replace("\r\n", "\n");
                    sendMsg(ds.Tables[0].Rows[0]["Account"].ToString(), ds.Tables[0].Rows[0]["RoomID"].ToString(), Msg);
                }
            }
        }

        /// <summary>
        /// 向数据表新增记录
        /// </summary>
        private static void orderInsert(SQLiteCommand command, MyOrder t, string AliNic, int IsRefund)
        {
            #region 获取记录参数

            // Starts from the fetched figures. For unionFlag 1 orders, a zero pay falls back to
            // price, and comm falls back to estimateFee when pay or comm is zero. Example:
            // unionFlag 1, pay 0, price 20, comm 3 and estimateFee 2.5 give pay 20 and comm 2.5.
            decimal pay = 0;
            decimal comm = 0;

            if (t.unionFlag == 1)
            {
                if (t.pay == 0)
                    pay = t.price;
                else
                    pay = t.pay;

                if (t.pay == 0 || t.comm == 0)
                    comm = t.estimateFee;
                else
                    comm = t.comm;
            }
            else
            {
                pay = t.pay;
                comm = t.comm;
            }

            // The three MyConvertClass helpers derive the member's rate and commission from comm.
            // The upline shares below use the raw rate together with the configured percentages.
            decimal rawbindrate = MyConvertClass.getRawBindRate(comm);
            decimal bindrate = MyConvertClass.getBindrate(comm);
            decimal bindcomm = MyConvertClass.getBindcomm(comm);
            decimal firstrate = MyUserSettings.User_FirstRate;
            // The formula is floor(comm × rawbindrate × rate / 100) / 100. Example: comm 10,
            // rawbindrate 55 and User_FirstRate 10 give 55, so firstcomm is 0.55.
            decimal firstcomm = Math.Floor(comm * rawbindrate * MyUserSettings.User_FirstRate / 100) / 100;
            decimal secondrate = MyUserSettings.User_SecondRate;
            decimal secondcomm = Math.Floor(comm * rawbindrate * MyUserSettings.User_SecondRate / 100) / 100;
            int frozendays = 0;
            // The freeze applies only when the three shares together reach User_FrozenComm;
            // otherwise frozendays is 0. Example: 5.50 + 0.55 + 0.27 = 6.32 against a threshold of
            // 5 uses User_FrozenDays.
            if (bindcomm + firstcomm + secondcomm >=MyUserSettings.User_FrozenComm)
                frozendays = MyUserSettings.User_FrozenDays;
                

            int isEnd = 0;
            string strBindid = "",
                   strBindroom = "";
            
            bool isIdent = false;//是否为识别订单


            #endregion

            //此订单是否在帮助过程中
            if (MyUserSettings.User_BindQueueTimeOut != 0)
            {
                // A help-queue claim made within the last User_BindQueueTimeOut minutes binds the
                // new order to the claiming account and room. The check is skipped when the
                // timeout is 0.
                command.CommandText = "select Account,RoomID from sydarix_BindRecord where Orderid = '" + t.orderid + "' and AddTime >= datetime('" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "', '-" + MyUserSettings.User_BindQueueTimeOut + " minute')";
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        //还在有效期内
                        strBindid = reader["Account"].ToString();
                        strBindroom = reader["RoomID"].ToString();
                    }
                    reader.Close();
                }
                if (!string.IsNullOrEmpty(strBindid))
                {
                    // Status 1 marks the claim as used, so bindRecordDelete later removes it
                    // without sending the expiry prompt.
                    command.CommandText = "update sydarix_BindRecord set Status = 1 where Orderid = '" + t.orderid + "'";
                    command.ExecuteNonQuery();
                }
            }

            //检查订单是否为识别订单
            if (string.IsNullOrEmpty(strBindid) && MyUserSettings.User_IdentificationOrder)
            {
                // Without a queue claim, a track row for the same goods and pid in the 10 minutes
                // before ordertime binds the order, and the newest such row wins. The goods id is
                // the part of suborderid before the first "_"; for example, "123_456" looks up
                // GoodsID "123".
                command.CommandText = "select Account,RoomID from sydarix_Track where GoodsID = '" + t.suborderid.Split('_')[0] + "' and PID = '" + t.pid + "' and AddTime between datetime('" + t.ordertime.ToString("yyyy-MM-dd HH:mm:ss") + "', '-10 minute') and '" + t.ordertime.ToString("yyyy-MM-dd HH:mm:ss") + "' order by AddTime desc";
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        //还在有效期内
                        strBindid = reader["Account"].ToString();
                        strBindroom = reader["RoomID"].ToString();
                        isIdent = true;
                    }
                    reader.Close();
                }
            }
            setParameter(command, "@Bindid", strBindid);
            setParameter(command, "@BindRoom", strBindroom);
            // The values are positional, so their order must follow the columns of sydarix_order.
            // bindid and bindRoom go in as parameters and may be empty strings, and isEnd is
            // always 0 at this point.
            command.CommandText = "insert into sydarix_order values ('" + AliNic + "','" + t.pid + "','" + t.ordertime.ToString("yyyy-MM-dd HH:mm:ss") + "','" + t.goods.Replace("'", "''") + "','" + t.orderid + "'," + t.goodscount + "," + pay + "," + t.commrate + "," + comm + "," + t.payStatus + ",0," +
                                  (!t.earningtime.HasValue ? "null" : "'" + t.earningtime.Value.ToString("yyyy-MM-dd HH:mm:ss") + "'") + ",'" + t.suborderid.Trim() + "',@Bindid,@BindRoom," +
                                  bindrate + "," + bindcomm + "," + firstrate + "," + firstcomm + "," + secondrate + "," + secondcomm + "," + frozendays + "," + IsRefund + "," + isEnd + ",null,'" + (string.IsNullOrEmpty(t.remarks) ? "" : t.remarks.Replace("'", "''")) + "'," + t.unionFlag + "," + t.divisionRate + ")";
            command.ExecuteNonQuery();
            //订单提醒
            if (!string.IsNullOrEmpty(strBindid))
            {
                // A bound order sends prompt 6, or prompt 15 when the binding came from a track
                // row.
                int msgId = 6;
                if (isIdent)
                    msgId = 15;
                string Msg = MyUserSettings.User_OrderTishiyu.Find(p => { return p.id == msgId; }).prompt
                    .Replace("[订单号]", t.orderid)
                    .Replace("[券后价格]", pay.ToString())
                    .Replace("[商品数]", t.goodscount.ToString())
                    .Replace("[返利金额]", MyConvertClass.mTOi(bindcomm, -1).ToString())
                    .Replace("[积分名称]", MyUserSettings.User_IntegralName)
                    .Replace("\r\n", "\n");
                sendMsg(strBindid, strBindroom, Msg);
            }

            // An order inserted already at payStatus 3 is settled at once if at least frozendays
            // whole days have passed since ordertime. With frozendays 0 that is always the case.
            if (t.payStatus == 3 && !string.IsNullOrEmpty(strBindid))
            {
                if ((DateTime.Now - t.ordertime).Days >= frozendays)
                    orderAllot(command, t.orderid, t.suborderid, strBindid, strBindroom, bindcomm, firstcomm, secondcomm);
            }
        }

        /// <summary>
        /// 积分变动（按比例计算）
        /// </summary>
        private static bool IntegralChange(SQLiteCommand command, DataRow dr, decimal money, string DivideName, out decimal newResidualIntegral, out decimal newFirstDivide, out decimal newSecondDivide)
        {
            // Credits money to one member row, or debits it when negative, on the caller's
            // command, then recomputes the member's group. It returns false without writing when
            // money is 0 or when the result would leave ResidualIntegral negative.
            newResidualIntegral = 0;
            newFirstDivide = 0;
            newSecondDivide = 0;
            if (money == 0)
                return false;
            if (Convert.ToInt32(dr["IntegralRate"]) == MyUserSettings.User_IntegralRate)
            {
                // Same-rate path: money goes through MyConvertClass.mTOi with -1 and is added to
                // ResidualIntegral and to the DivideName column. Example: ResidualIntegral 100
                // with an Amount of −120 would give −20, so false is returned and nothing changes.
                decimal Amount = MyConvertClass.mTOi(money, -1);
                if (Amount < 0 && Convert.ToDecimal(dr["ResidualIntegral"]) + Amount < 0)
                    return false;
                newResidualIntegral = Convert.ToDecimal(dr["ResidualIntegral"]) + Amount;
                newFirstDivide = Convert.ToDecimal(dr["FirstDivide"]);
                // In this path newFirstDivide and newSecondDivide hold the stored values from
                // before this change.
                newSecondDivide = Convert.ToDecimal(dr["SecondDivide"]);                  

                Amount = (Convert.ToDecimal(dr[DivideName])) + Amount;               

           
                // DivideName is pasted in as a column name. The callers in this class pass
                // TotalIntegral, FirstDivide or SecondDivide.
                command.CommandText = "update sydarix_member set ResidualIntegral = " + newResidualIntegral + "," + DivideName + " = " + (Amount) + " where Account=@Account";
            }
            else
            {
                // Different-rate path: each balance is divided by the stored rate and floored to
                // two decimals. money is added to the residual and to the column named by
                // DivideName, and each result goes through mTOi. The row is rescaled and credited
                // in one update that also stores the current rate.
                decimal ResidualIntegral = MyConvertClass.mTOi(Math.Floor((Convert.ToDecimal(dr["ResidualIntegral"]) / Convert.ToInt32(dr["IntegralRate"]) * 100)) / 100 + money, -1);
                if (ResidualIntegral < 0)
                    return false;
                decimal firstdivide = Math.Floor((Convert.ToDecimal(dr["firstdivide"]) / Convert.ToInt32(dr["IntegralRate"]) * 100)) / 100;
                // Names are compared case-insensitively, so "firstdivide" and "FirstDivide" select
                // the same column.
                if (DivideName.ToLower() == "FirstDivide".ToLower())
                    firstdivide = MyConvertClass.mTOi(firstdivide + money, -1);
                else
                    firstdivide = MyConvertClass.mTOi(firstdivide, -1);
                decimal seconddivide = Math.Floor((Convert.ToDecimal(dr["seconddivide"]) / Convert.ToInt32(dr["IntegralRate"]) * 100)) / 100;
                if (DivideName.ToLower() == "SecondDivide".ToLower())
                    seconddivide = MyConvertClass.mTOi(seconddivide + money, -1);
                else
                    seconddivide = MyConvertClass.mTOi(seconddivide, -1);
                decimal totalintegral = Math.Floor((Convert.ToDecimal(dr["totalintegral"]) / Convert.ToInt32(dr["IntegralRate"]) * 100)) / 100;
                if (DivideName.ToLower() == "TotalIntegral".ToLower())
                    totalintegral = MyConvertClass.mTOi(totalintegral + money, -1);
                else
                    totalintegral = MyConvertClass.mTOi(totalintegral, -1);

                decimal historical = MyConvertClass.mTOi(Math.Floor(Convert.ToDecimal(dr["historical"]) / Convert.ToInt32(dr["IntegralRate"]) * 100) / 100, -1);
                decimal freeze = MyConvertClass.mTOi(Math.Floor(Convert.ToDecimal(dr["freeze"]) / Convert.ToInt32(dr["IntegralRate"]) * 100) / 100, -1);
                decimal SignTotal = MyConvertClass.mTOi(Math.Floor(Convert.ToDecimal(dr["SignTotal"]) / Convert.ToInt32(dr["IntegralRate"]) * 100) / 100, -1);

                command.CommandText = "update sydarix_member set IntegralRate = " + MyUserSettings.User_IntegralRate + ",ResidualIntegral = " + ResidualIntegral + ",FirstDivide = " + firstdivide + ",SecondDivide = " + seconddivide + ",TotalIntegral = " + totalintegral +
                                      ",Historical = " + historical + ",Freeze = " + freeze + ",SignTotal =" + SignTotal + "  where Account=@Account";
                newResidualIntegral = ResidualIntegral;
                newFirstDivide = firstdivide;
                newSecondDivide = seconddivide;
            }

            setParameter(command, "@Account", dr["Account"].ToString());
            // Because of &&, checkUserGroup runs only after the update changed exactly one row.
            // The group is recomputed from the new TotalIntegral, and its result becomes this
            // method's result.
            return (command.ExecuteNonQuery() == 1) && MySQLiteHelper.checkUserGroup(command, dr["Account"].ToString(), dr["UserGroup"].ToString());
        }

        /// <summary>
        /// 订单分配
        /// </summary>
        private static void orderAllot(SQLiteCommand command, string orderid, string suborderid, string bindid, string bindroom, decimal bindcomm, decimal firstcomm, decimal secondcomm, string strSetdoStatus = "", bool IsDelete = false)
        {
            // Pays out one order's commission, or takes it back when the amounts are negative. The
            // bound member comes first, then the direct superior with firstcomm, then the
            // superior's superior with secondcomm. Each level runs only if the previous one
            // succeeded, each successful level gets a sydarix_fundchange entry, and the order is
            // finally marked as ended.
            string strBindidNickName = "";
            decimal selfIntegral = 0;
            decimal Account1Integral = 0;
            decimal Account2Integral = 0;

            decimal Account1TotalDivide = 0;
            decimal Account2TotalDivide = 0;
            string Account1 = "";
            string Account2 = "";
            string Account1Room = "";
            string Account2Room = "";
            bool bindFlg = false;
            bool firstFlg = false;
            bool secondFlg = false;
            // With a zero bindcomm no member is credited and bindFlg stays false, so no upline is
            // credited either. The order is still marked IsEnd = 1 at the end.
            if (bindcomm != 0)
            {
                setParameter(command, "@Bindid", bindid);
                command.CommandText = "select * from sydarix_member where Account=@Bindid";
                using (SQLiteDataReader dr = command.ExecuteReader())
                {
                    // If the bound account has no member row, the method returns without crediting
                    // anyone and without marking the order.
                    if (dr.HasRows)
                    {
                        // GetDataRow copies the row out and closes the reader, which frees the
                        // command for IntegralChange's update.
                        DataRow row = GetDataRow(dr);
                        strBindidNickName = row["NickName"].ToString();
                        decimal firstDivide, secondDivide;
                        bindFlg = IntegralChange(command, row, bindcomm, "TotalIntegral", out selfIntegral, out firstDivide, out secondDivide);
                    }
                    else
                        return;
                }
            }

            if (firstcomm != 0 && bindFlg)
            {
                setParameter(command, "@Bindid", bindid);
                // The level-one member is found by a subquery on the bound member's SuperAccount.
                command.CommandText = "select * from sydarix_member where Account = (select SuperAccount from sydarix_member where Account = @Bindid)";
                using (SQLiteDataReader dr = command.ExecuteReader())
                {
                    if (dr.HasRows)
                    {
                        DataRow row = GetDataRow(dr);
                        Account1 = row["Account"].ToString();
                        Account1Room = row["RoomID"].ToString();
                        decimal firstDivide, secondDivide;
                        firstFlg = IntegralChange(command, row, firstcomm, "FirstDivide", out Account1Integral, out firstDivide, out secondDivide);
                        // This is the total shown in prompt 11: the superior's divides plus this
                        // commission after mTOi.
                        Account1TotalDivide = firstDivide + secondDivide + MyConvertClass.mTOi(firstcomm, -1);
                    }
                }
            }

            if (secondcomm != 0 && firstFlg)
            {
                setParameter(command, "@Bindid", bindid);
                command.CommandText = "select * from sydarix_member where Account = (select SuperAccount from sydarix_member where Account = (select SuperAccount from sydarix_member where Account = @Bindid))";
                using (SQLiteDataReader dr = command.ExecuteReader())
                {
                    if (dr.HasRows)
                    {
                        DataRow row = GetDataRow(dr);
                        Account2 = row["Account"].ToString();
                        Account2Room = row["RoomID"].ToString();
                        decimal firstDivide, secondDivide;
                        secondFlg = IntegralChange(command, row, secondcomm, "SecondDivide", out Account2Integral, out firstDivide, out secondDivide);
                        Account2TotalDivide = firstDivide + secondDivide + MyConvertClass.mTOi(secondcomm, -1);
                    }
                }
            }

            if (bindFlg)
            {
                string strMsg = "";
                string strType = "";
                // A positive amount is a payout. SignNum is incremented when User_SignAndShoping
                // is set, prompt 10 reports the credit and the new balance, and the log entry gets
                // "+". Zero or negative amounts are logged as a reversal, and prompt 8 is sent
                // unless orderDelete asked for the reversal.
                if (bindcomm > 0)
                {
                    if (MyUserSettings.User_SignAndShoping)
                    {
                        setParameter(command, "@Bindid", bindid);
                        command.CommandText = "update sydarix_member set SignNum = SignNum + 1 where Account = @Bindid";
                        command.ExecuteNonQuery();
                    }

                    if (MyUserSettings.User_OrderStatusChangeNotified)
                    {
                        string Msg10 = MyUserSettings.User_OrderTishiyu.Find(p => { return p.id == 10; }).prompt;
                        Msg10 = Msg10.Replace("[订单号]", orderid).Replace("[返利金额]", MyConvertClass.mTOi(bindcomm, -1).ToString()).Replace("[积分名称]", MyUserSettings.User_IntegralName).Replace("[当前余额]", selfIntegral.ToString()).Replace("\r\n", "\n");
                        sendMsg(bindid, bindroom, Msg10);
                    }

                    strMsg = "订单结算，订单号：" + orderid + ",商品ID：" + suborderid;
                    strType = "+";
                }
                else
                {
                    if (MyUserSettings.User_OrderStatusChangeNotified && !IsDelete)
                    {
                        string Msg10 = MyUserSettings.User_OrderTishiyu.Find(p => { return p.id == 8; }).prompt;
                        Msg10 = Msg10.Replace("[订单号]", orderid).Replace("\r\n", "\n");
                        sendMsg(bindid, bindroom, Msg10);
                    }

                    strMsg = "订单维权，订单号：" + orderid + ",商品ID：" + suborderid;
                }
                setParameter(command, "@Account", bindid);
                setParameter(command, "@LogDetails", strMsg);
                // The amount text is "+" for payouts followed by the mTOi value. For reversals no
                // sign is added, and the value is written as mTOi returns it.
                command.CommandText = "insert into sydarix_fundchange values (null,@Account,null,'" + strType + MyConvertClass.mTOi(bindcomm, -1).ToString() + "'," +
                                        MyUserSettings.User_IntegralRate + ",@LogDetails,'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "')";
                command.ExecuteNonQuery();
            }

            if (firstFlg)
            {
                string strMsg = "";
                string strType = "";
                if (firstcomm > 0)
                {
                    if (MyUserSettings.User_OrderStatusChangeNotified)
                    {
                        string Msg11 = MyUserSettings.User_OrderTishiyu.Find(p => { return p.id == 11; }).prompt;
                        Msg11 = Msg11.Replace("[下线级别]", "一级下线").Replace("[下线昵称]", strBindidNickName).Replace("[推广佣金]", MyConvertClass.mTOi(firstcomm, -1).ToString()).Replace("[总共提成]", Account1TotalDivide.ToString()).Replace("[当前余额]", Account1Integral.ToString()).Replace("[积分名称]", MyUserSettings.User_IntegralName).Replace("\r\n", "\n");
                        sendMsg(Account1, Account1Room, Msg11);
                    }

                    strMsg = "下线购物奖励(一级)";
                    strType = "+";
                }
                else
                {
                    strMsg = "下线维权(一级)";
                }

                setParameter(command, "@Account", Account1);
                setParameter(command, "@LogDetails", strMsg);
                command.CommandText = "insert into sydarix_fundchange values (null,@Account,null,'" + strType + MyConvertClass.mTOi(firstcomm, -1).ToString() + "'," +
                                        MyUserSettings.User_IntegralRate + ",@LogDetails,'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "')";
                command.ExecuteNonQuery();
            }

            if (secondFlg)
            {
                string strMsg = "";
                string strType = "";
                if (secondcomm > 0)
                {
                    if (MyUserSettings.User_OrderStatusChangeNotified)
                    {
                        string Msg11 = MyUserSettings.User_OrderTishiyu.Find(p => { return p.id == 11; }).prompt;
                        Msg11 = Msg11.Replace("[下线级别]", "二级下线").Replace("[下线昵称]", strBindidNickName).Replace("[推广佣金]", MyConvertClass.mTOi(secondcomm, -1).ToString()).Replace("[总共提成]", Account2TotalDivide.ToString()).Replace("[当前余额]", Account2Integral.ToString()).Replace("[积分名称]", MyUserSettings.User_IntegralName).Replace("\r\n", "\n");
                        sendMsg(Account2, Account2Room, Msg11);
                    }

                    strMsg = "下线购物奖励(二级)";
                    strType = "+";
                }
                else
                {
                    strMsg = "下线维权(二级)";
                }

                setParameter(command, "@Account", Account2);
                setParameter(command, "@LogDetails", strMsg);
                command.CommandText = "insert into sydarix_fundchange values (null,@Account,null,'" + strType + MyConvertClass.mTOi(secondcomm, -1).ToString() + "'," +
                                        MyUserSettings.User_IntegralRate + ",@LogDetails,'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "')";
                command.ExecuteNonQuery();
            }

            setParameter(command, "@Orderid", orderid);
            setParameter(command, "@Suborderid", suborderid);
            // A non-negative bindcomm ends the order with IsEnd 1 plus any strSetdoStatus
            // fragment. A negative one, which comes from a reversal, sets IsEnd 2. Both stamp
            // endtime with local time.
            if (bindcomm >= 0)
            {
                command.CommandText = "update sydarix_order set " + strSetdoStatus + " IsEnd = 1,endtime = datetime(CURRENT_TIMESTAMP,'localtime') where orderid=@Orderid and suborderid =@Suborderid";
            }
            else if (bindcomm < 0)
            {
                command.CommandText = "update sydarix_order set IsEnd = 2,endtime = datetime(CURRENT_TIMESTAMP,'localtime') where orderid=@Orderid and suborderid =@Suborderid";
            }
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// 更新单条记录
        /// </summary>
        public static void orderUpdate(string orderid, string suborderid)
        {
            // Settles or closes one order on request. The row is read into a DataRow and, when
            // User_BindCompIsSettle is set, passed to the private orderUpdate with -1. Otherwise
            // the order is just marked IsEnd = 1 with the current local time. Errors close the
            // connection and are swallowed.
            string Cmdstr = "select * from sydarix_order where orderid=@Orderid and suborderid =@Suborderid";
            string updateStr;
            using (SQLiteConnection conn = getConnection())
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(Cmdstr, conn))
                {
                    command.Parameters.AddWithValue("@Orderid", orderid);
                    command.Parameters.AddWithValue("@Suborderid", suborderid);
                    try
                    {
                        SQLiteDataReader reader = command.ExecuteReader();
                        // GetDataRow also closes the reader, so the same command can run the
                        // statements that follow.
                        DataRow dr = GetDataRow(reader);
                        if (MyUserSettings.User_BindCompIsSettle)
                        {
                            orderUpdate(command, dr, -1);
                        }
                        else
                        {
                            setParameter(command, "@Orderid", orderid);
                            setParameter(command, "@Suborderid", suborderid);
                            updateStr = "update sydarix_order set IsEnd = 1,endtime = datetime(CURRENT_TIMESTAMP,'localtime') where orderid=@Orderid and suborderid =@Suborderid";
                            command.CommandText = updateStr;
                            command.ExecuteNonQuery();
                        }
                    }
                    catch
                    {
                        closeConn(conn);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 订单状态更新
        /// </summary>
        private static void orderUpdate(SQLiteCommand command, DataRow dtr, int upStatus, string earningtime = "")
        {
            // The stored earningtime takes precedence. The earningtime argument is used only when
            // the column is NULL or empty.
            bool IsEarningtimeNotNull = (Convert.IsDBNull(dtr["earningtime"]) || string.IsNullOrEmpty(dtr["earningtime"].ToString())) ? false : true;
            DateTime earningDate = IsEarningtimeNotNull ? Convert.ToDateTime(dtr["earningtime"]) : Convert.ToDateTime(earningtime);
            // For status 3, or -1 meaning "check settlement": a bound, open order with doStatus 0
            // is settled once frozendays whole days have passed since earningDate, and before
            // that, status 3 sends prompt 9. For statuses 5 and 6: an ended order with doStatus 0
            // is reversed with negated commissions.
            if (upStatus == 3 || upStatus < 0)
            {
                if (Convert.ToInt32(dtr["isend"]) == 0 && Convert.ToInt32(dtr["doStatus"]) == 0 && !string.IsNullOrEmpty(dtr["bindid"].ToString()))
                {
                    if ((DateTime.Now - earningDate).Days >= Convert.ToInt32(dtr["frozendays"]))
                    {
                        orderAllot(command, dtr["orderid"].ToString(), dtr["suborderid"].ToString(), dtr["bindid"].ToString(), dtr["bindRoom"].ToString(),
                        Convert.ToDecimal(dtr["bindcomm"]), Convert.ToDecimal(dtr["firstcomm"]), Convert.ToDecimal(dtr["secondcomm"]));
                    }
                    else if (upStatus == 3 && MyUserSettings.User_OrderStatusChangeNotified)
                    {
                        string Msg9 = MyUserSettings.User_OrderTishiyu.Find(p=> { return p.id == 9; }).prompt;
                        // Example: an earningtime three days ago with frozendays 7 gives 3 < 7, so
                        // prompt 9 announces earningDate plus 7 days as the settlement time.
                        Msg9 = Msg9.Replace("[订单号]", dtr["orderid"].ToString()).Replace("[结算时间]", earningDate.AddDays(Convert.ToInt32(dtr["frozendays"])).ToString()).Replace("[返利金额]", MyConvertClass.mTOi(Convert.ToDecimal(dtr["bindcomm"]), -1).ToString()).Replace("[积分名称]", MyUserSettings.User_IntegralName).Replace("\r\n", "\n");
                        setParameter(command, "@Account", dtr["bindid"].ToString());
                        command.CommandText = "select RoomID from sydarix_member where Account = @Account";
                        object roomId = command.ExecuteScalar();
                        sendMsg(dtr["bindid"].ToString(), Convert.IsDBNull(roomId) || roomId == null ? string.Empty : roomId.ToString(), Msg9);
                    }
                }
            }
            else
            {
                if (Convert.ToInt32(dtr["IsEnd"]) == 1 && Convert.ToInt32(dtr["doStatus"]) == 0)
                    orderAllot(command, dtr["orderid"].ToString(), dtr["suborderid"].ToString(), dtr["bindid"].ToString(), dtr["bindRoom"].ToString(),
                    Convert.ToDecimal(dtr["bindcomm"]) * -1, Convert.ToDecimal(dtr["firstcomm"]) * -1, Convert.ToDecimal(dtr["secondcomm"]) * -1);
            }

            // For -1 with an earningtime already stored, payStatus and earningtime are left
            // unchanged. Otherwise payStatus is rewritten, with -1 stored as 3, and earningtime is
            // written too when one was passed.
            if (upStatus < 0 && IsEarningtimeNotNull)
                return;

            string strAppend = "";
            if (!string.IsNullOrEmpty(earningtime))
                strAppend = ",earningtime = '" + earningtime + "'";

            setParameter(command, "@Orderid", dtr["orderid"].ToString());
            setParameter(command, "@Suborderid", dtr["suborderid"].ToString());
            command.CommandText = "update sydarix_order set payStatus = " + (upStatus == -1 ? 3 : upStatus) + strAppend + " where orderid=@Orderid and suborderid =@Suborderid";
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// 订单删除
        /// </summary>
        private static void orderDelete(SQLiteCommand command, DataRow dtr)
        {
            // A settled order with doStatus 0 is reversed first, with negated commissions.
            // IsDelete true stops orderAllot from sending prompt 8, since prompt 7 is sent below.
            if (Convert.ToInt32(dtr["IsEnd"]) == 1 && Convert.ToInt32(dtr["doStatus"]) == 0)
                orderAllot(command, dtr["orderid"].ToString(), dtr["suborderid"].ToString(), dtr["bindid"].ToString(), dtr["bindRoom"].ToString(),
                Convert.ToDecimal(dtr["bindcomm"]) * -1, Convert.ToDecimal(dtr["firstcomm"]) * -1, Convert.ToDecimal(dtr["secondcomm"]) * -1, "", true);
            setParameter(command, "@Orderid", dtr["orderid"].ToString());
            setParameter(command, "@Suborderid", dtr["suborderid"].ToString());
            command.CommandText = "delete from sydarix_order where orderid=@Orderid and suborderid =@Suborderid";
            command.ExecuteNonQuery();

            // Column 13 is the bindid position in orderInsert's insert, so only bound orders
            // trigger the deletion message. It goes to the member's stored RoomID, or to the
            // bindid itself when no room is stored.
            if (!string.IsNullOrEmpty(dtr[13].ToString()) && MyUserSettings.User_OrderStatusChangeNotified)
            {
                string Msg7 = MyUserSettings.User_OrderTishiyu.Find(p => { return p.id == 7; }).prompt;
                Msg7 = Msg7.Replace("[订单号]", dtr["orderid"].ToString()).Replace("\r\n", "\n");
                setParameter(command, "@Account", dtr["bindid"].ToString());
                command.CommandText = "select RoomID from sydarix_member where Account = @Account";
                object roomId = command.ExecuteScalar();
                sendMsg(dtr["bindid"].ToString(), Convert.IsDBNull(roomId) || roomId == null ? string.Empty : roomId.ToString(), Msg7);
            }
        }

        /// <summary>
        /// 将维权数据更新列表更新（新增、状态更新、删除）
        /// </summary>
        public static bool tableUpdForList(List<MyTableRefund> dataList)
        {
            // Synchronises refund records keyed by TradeParentId and TradeSubId. Unknown ones are
            // inserted. A stored one still at "维权创建" is updated when the new status is "维权成功",
            // "维权失败" or "等待处理"; any other stored status is left alone. Unlike the order overload,
            // the first error ends the whole loop, is logged, and false is returned, while rows
            // already written remain.
            bool bRtn = false;
            using (SQLiteConnection conn = getConnection())
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand(conn))
                {
                    try
                    {
                        foreach (MyTableRefund refund in dataList)
                        {
                            bool isExist = false;
                            string status = "";
                            command.CommandText = "select * from sydarix_refund where TradeParentId ='" + refund.TradeParentId + "' and TradeSubId ='" + refund.TradeSubId + "'";
                            using (SQLiteDataReader reader = command.ExecuteReader())
                            {
                                isExist = reader.Read();
                                // Column 6 is RightsStatus, the seventh value in the insert below,
                                // and it is trimmed before the comparison.
                                status = isExist ? reader[6].ToString().Trim() : "";
                            }
                            if (!isExist)
                            {
                                // A missing EarningTime or CreateTime is written as DateTime's
                                // default through GetValueOrDefault. Only a missing Completetime
                                // becomes NULL.
                                command.CommandText = "insert into sydarix_refund values ('" + refund.AliNic + "','" + refund.TradeParentId + "','" + refund.TradeSubId + "','" + refund.AuctionTitle.Replace("'", "''") +
                                             "'," + refund.RefundAmount + "," + refund.ReturnAmount + ",'" + refund.RightsStatus + "','" + refund.EarningTime.GetValueOrDefault().ToString("yyy-MM-dd HH:mm:ss") + "','" + 
                                             refund.CreateTime.GetValueOrDefault().ToString("yyy-MM-dd HH:mm:ss") + "'," + 
                                             (refund.Completetime.HasValue ? "'" + refund.Completetime.GetValueOrDefault().ToString("yyy-MM-dd HH:mm:ss") + "'":"null") + ")";
                                command.ExecuteNonQuery();
                            }
                            else if (status =="维权创建")
                            {
                                if (refund.RightsStatus == "维权成功" || refund.RightsStatus == "维权失败" || refund.RightsStatus == "等待处理")
                                {
                                    command.CommandText = "update sydarix_refund set ReturnAmount = " + refund.ReturnAmount + ", RightsStatus ='" + refund.RightsStatus +
                                    "', Completetime =" + (refund.Completetime.HasValue ? "'" + refund.Completetime.GetValueOrDefault().ToString("yyy-MM-dd HH:mm:ss") + "'" : "null") + " where AliNic='" + refund.AliNic + "'" +
                                    " and TradeParentId ='" + refund.TradeParentId + "' and TradeSubId ='" + refund.TradeSubId + "'";
                                    command.ExecuteNonQuery();
                                }
                            }
                        }
                        bRtn = true;
                    }
                    catch (Exception ex)
                    {
                        MainForm._DisLog("维权订单更新异常：" + ex.Message);
                        closeConn(conn);
                    }
                }
            }
            return bRtn;
        }

        /// <summary>
        /// 类型转换
        /// </summary>
        private static DataRow GetDataRow(SQLiteDataReader dr)
        {
            // Copies the first row of a reader into a new DataTable and closes the reader, so the
            // command can be reused at once. When the reader has no rows, the detached row created
            // before Load is returned instead.
            DataTable tb = new DataTable();
            DataRow rw = tb.NewRow();
            tb.Rows.Clear();

            // The table's columns come from the reader's schema during Load.
            tb.Load(dr, LoadOption.Upsert, null);
            if (tb.Rows.Count != 0)
                rw = tb.Rows[0];
            dr.Close();

            return rw;
        }

        /// <summary>
        /// 设置命令参数
        /// </summary>
        private static void setParameter(SQLiteCommand command, string name, object value)
        {
            // Commands in this class are reused for many statements. Updating an existing
            // parameter by name keeps one parameter per name on the command, where a second
            // AddWithValue would add another entry.
            if (command.Parameters.Contains(name))
                command.Parameters[name].Value = value;
            else
                command.Parameters.AddWithValue(name, value);
        }
        #endregion

        /// <summary>
        /// Held by bindRecordDelete for the whole expiry sweep.
        /// </summary>
        public static object lockObject=new object();
        /// <summary>
        /// Held by the order-list overload of tableUpdForList for a whole synchronisation run.
        /// </summary>
        public static object lockObject_tongbu=new object();
    }
}
