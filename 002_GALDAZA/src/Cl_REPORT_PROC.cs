/*
 * Rebuilds two report tables in the database from XML organization plans.
 * MAKE_TABLE_RELATE_UNIT_POST_PROC empties the unit-post-process table and loads the organization
 * plan XML. It then walks each unit and that unit's posts, asks ReadBD for the processes each post
 * takes part in, and inserts one row per unit, post and process. MAKE_TABLE_RELATE_SUB_POST
 * empties a second table and writes one row per post found in a single unit's plan. NAME_HEAD_POST
 * reads the same unit plan to find the post holding the head role. Each database call opens and
 * closes its own connection, and each rebuild runs its truncate before any insert, so the table
 * ends up holding only the rows written in that run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Web.UI.WebControls;
using System.Web;
using System.Web.UI;
using System.Xml.Linq;
using System.Xml;

namespace GaldaZa
{
    /// <summary>
    /// Holds only static methods, so there is no instance state; every call takes the connection
    /// string as an argument.
    /// </summary>
    public class Cl_REPORT_PROC
    {
        /// <summary>
        /// Runs the parameterless truncate procedure and wraps any SqlException in an
        /// ApplicationException; the connection is closed in finally whether or not the call
        /// succeeds.
        /// </summary>
        public static void TRUNCATE_RELATE_UNIT_POST_PROC(string pConnectionString)
        {
            int intError = 0;
            intError = 2;
            SqlConnection conn = new SqlConnection(pConnectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_TRUNCATE_RELATE_UNIT_POST_PROC", conn);
            cmd.CommandType = CommandType.StoredProcedure;
            //вызов хранимой процедуры
            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ExecPr)
            {
                // intError never changes after being set to 2, so the message always reads "Точка
                // 2-" followed by the server message.
                string strError = Convert.ToString(intError);
                throw new ApplicationException("TRUNCATE_RELATE_UNIT_POST_PROC error. Точка " + strError + "-" + ExecPr.Message);
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Returns 0 on success, or the negated step marker Err1 when a SqlException is caught
        /// here. Example: a failure opening the plan connection or executing the reader happens
        /// while Err1 is still 1, giving -1; a failure inside Reader.Read gives -2; a failure
        /// closing the reader gives -3.
        /// </summary>
        public static int MAKE_TABLE_RELATE_UNIT_POST_PROC(string connectionString)
        {
            //возвращает -(код шага, на котором он свалился)  если ошибка
            int Err1 = 0;
            int Err = 0;
            XElement workTree1 = null;
            string lsID_UNIT;
            string lsID_POST;
            Int64 lnID_PROC;
            Err1 = 1;
            // Called before the try, so an ApplicationException from the truncate is not turned
            // into a step code and reaches the caller directly.
            TRUNCATE_RELATE_UNIT_POST_PROC(connectionString);
            try
            {
                //читаем картинку
                SqlConnection conn = new SqlConnection(connectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_GET_PLAN_ORGANIZATION", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@parID_ORG", SqlDbType.BigInt, 8));
                // The organization id is fixed at 1, so only that organization's plan is read.
                cmd.Parameters["@parID_ORG"].Value = 1; //заглушка

                SqlDataReader Reader;
                try
                {
                    conn.Open();
                    // SingleRow asks for at most one row, so workTree1 holds the XML from that row
                    // and stays null if none comes back.
                    Reader = cmd.ExecuteReader(CommandBehavior.SingleRow);
                    Err1 = 2;
                    while (Reader.Read())
                    {
                        SqlXml xmResult = Reader.GetSqlXml(0);
                        System.Xml.XmlReader xr = xmResult.CreateReader();
                        workTree1 = XElement.Load(xr);
                    }
                    Err1 = 3;
                    Reader.Close();
                }
                finally
                {
                    if (conn != null)
                    {
                        // Disposing here releases the connection even when reading fails, before
                        // the outer catch runs.
                        conn.Dispose();
                    }
                }
                Err1 = 4;
                // Descendants finds unit nodes at any depth of the tree, so nested units are each
                // handled in turn.
                IEnumerable<XElement> desBOs = workTree1.Descendants("vroot").Where(
                    elemUnit => (string)elemUnit.Attribute("type") == "unit");
                //поместили подразделения
                foreach (XElement childNode in desBOs)
                {
                    lsID_UNIT = childNode.Attribute("id").Value;
                    // Elements looks only at direct children, so a post is attributed to its
                    // nearest enclosing unit and not to the units above it.
                    IEnumerable<XElement> desPosts = childNode.Elements("vroot").Where(
                        elPost => (string)elPost.Attribute("type") == "post");
                    //помещаем должности в этом подразделении
                    foreach (XElement childPost in desPosts)
                    {

                        lsID_POST = childPost.Attribute("id").Value;
                        // Each process returned for the post yields one inserted row; a post with
                        // no processes adds nothing.
                        List<Cl_RowNameId> lstRollBP = ReadBD.ReadRollBPForReport(connectionString, lsID_POST);
                        foreach (Cl_RowNameId ListRowBP in lstRollBP)
                        {
                            lnID_PROC = ListRowBP.propIdObj; //id процесса

                            //записали одну строку в табл
                            Int64 lnID_UNIT = Convert.ToInt64(lsID_UNIT);
                            Int64 lnID_POST = Convert.ToInt64(lsID_POST);
                            // The insert's return code is discarded, and its SQL errors arrive as
                            // ApplicationException, which the catch below does not take, so they
                            // leave the method.
                            INSERT_RELATE_UNIT_POST_PROC( connectionString, lnID_UNIT, lnID_POST, lnID_PROC);
                        }
                    }
                }
            }
            catch (SqlException)
            {
                // Only SqlException is mapped to a negative code; any other exception passes to
                // the caller.
                Err = Err1 * -1;
            }

            return Err;
        }

        public static int INSERT_RELATE_UNIT_POST_PROC(string pConnectionString,
            Int64 pID_UNIT, Int64 pID_POST, Int64 pID_PROC)
        {
            int Err = 0;
            SqlConnection conn = new SqlConnection(pConnectionString);
            SqlCommand cmd = new SqlCommand("[valtavanSP_INSERT_RELATE_UNIT_POST_PROC]", conn);
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add(new SqlParameter("@parID_UNIT", SqlDbType.BigInt, 8));
            cmd.Parameters["@parID_UNIT"].Value = pID_UNIT;
            cmd.Parameters.Add(new SqlParameter("@parID_POST", SqlDbType.BigInt, 8));
            cmd.Parameters["@parID_POST"].Value = pID_POST;
            cmd.Parameters.Add(new SqlParameter("@parID_PROC", SqlDbType.BigInt, 8));
            cmd.Parameters["@parID_PROC"].Value = pID_PROC;
            //возврат кода
            cmd.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0,
                ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));
            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ExecPr)
            {
                throw new ApplicationException("INSERT_RELATE_UNIT_POST_PROC error. " + ExecPr.Message);
            }
            finally
            {
                // The connection is closed before the output value is read; the value stays on the
                // parameter after the connection closes.
                conn.Close();
            }
            //Возвращаем код возврата
            Err = (int)cmd.Parameters["@parRETURN_COD"].Value;
            return Err;
        }
        /// <summary>
        /// Empties the sub-post table, then parses the given unit's plan and inserts one row for
        /// each post node at any depth. Returns only the code of the last insert, or 0 when the
        /// plan has no posts; for inserts returning 0, 0 and 5 the result is 5, while 5 then 0
        /// gives 0.
        /// </summary>
        public static int MAKE_TABLE_RELATE_SUB_POST(string connectionString, Int64 lnID_UNIT)
        {
            int Err = 0;
            // The truncate runs before the plan is read, so a failure while reading or parsing the
            // plan leaves the table empty.
            TRUNCATE_RELATE_SUB_POST(connectionString);

            string stPlanUnit = ReadBD.READ_PLAN_UNIT(connectionString, lnID_UNIT);
            // XElement.Parse throws on text that is not well-formed XML, and nothing in this
            // method catches that.
            XElement xWork = XElement.Parse(stPlanUnit);
            IEnumerable<XElement> desPosts = xWork.Descendants("vroot").Where(
                elemPost => (string)elemPost.Attribute("type") == "post");

            foreach (XElement childPost in desPosts)
            {
                string lsID_POST = childPost.Attribute("id").Value;
                Int64 lnID_POST = Convert.ToInt64(lsID_POST);
                Err = INSERT_RELATE_SUB_POST(connectionString, lnID_POST);
            }
            return Err;
        }

        /// <summary>
        /// Same pattern as TRUNCATE_RELATE_UNIT_POST_PROC, for the sub-post table; the point number
        /// in the message is always 2.
        /// </summary>
        public static void TRUNCATE_RELATE_SUB_POST(string pConnectionString)
        {
            int intError = 0;
            intError = 2;
            SqlConnection conn = new SqlConnection(pConnectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_TRUNCATE_RELATE_SUB_POST", conn);
            cmd.CommandType = CommandType.StoredProcedure;
            //вызов хранимой процедуры
            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ExecPr)
            {
                string strError = Convert.ToString(intError);
                throw new ApplicationException("TRUNCATE_RELATE_SUB_POST error. Точка " + strError + "-" + ExecPr.Message);
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Inserts one post id and returns the procedure's output code; SQL errors surface as
        /// ApplicationException with the server message appended.
        /// </summary>
        public static int INSERT_RELATE_SUB_POST(string pConnectionString,
            Int64 pID_POST)
        {
            int Err = 0;
            SqlConnection conn = new SqlConnection(pConnectionString);
            SqlCommand cmd = new SqlCommand("[valtavanSP_INSERT_RELATE_SUB_POST]", conn);
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add(new SqlParameter("@parID_POST", SqlDbType.BigInt, 8));
            cmd.Parameters["@parID_POST"].Value = pID_POST;

            //возврат кода
            cmd.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0,
                ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));
            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ExecPr)
            {
                throw new ApplicationException("INSERT_RELATE_SUB_POST error. " + ExecPr.Message);
            }
            finally
            {
                conn.Close();
            }
            //Возвращаем код возврата
            Err = (int)cmd.Parameters["@parRETURN_COD"].Value;
            return Err;
        }

        /// <summary>
        /// Looks only at posts directly under the unit's root element, in document order, and
        /// returns the Name attribute of the first post for which GET_STATUS_ROLE returns 1. Any
        /// other return value skips that post; if no post matches or there are none, the default
        /// text is returned.
        /// </summary>
        public static string NAME_HEAD_POST(string connectionString, Int64 lnID_UNIT)
        {
            //возвращает название должности, занятой начальником данного подразделения
            string stRetNameHead = "Не определен";
            int Ok = 0;
            string stPlanUnit = ReadBD.READ_PLAN_UNIT(connectionString, lnID_UNIT);
            XElement xWork = XElement.Parse(stPlanUnit);
            IEnumerable<XElement> desPosts = xWork.Elements("vroot").Where(
                elemPost => (string)elemPost.Attribute("type") == "post");//должность
            foreach (XElement childPost in desPosts)
            {
                string stNamePost = childPost.Attribute("Name").Value;
                string lsID_POST = childPost.Attribute("id").Value;
                Int64 lnID_POST = Convert.ToInt64(lsID_POST);
                Ok = Cl_CommonFunc.GET_STATUS_ROLE(connectionString, lnID_POST);
                if (Ok == 1)//есть в должности роль начальника
                {
                    stRetNameHead = stNamePost;
                    // break keeps the first match, so a later post that also has the head role
                    // never replaces it.
                    break;
                }
            }
            return stRetNameHead;
        }
    }
}
