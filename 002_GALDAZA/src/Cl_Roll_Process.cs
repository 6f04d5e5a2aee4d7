/*
 * Supplies two lists of Cl_RowNameId: positions from valtavanSP_GET_LIST_POST, and processes taken
 * from an XML document returned by valtavanSP_GET_PLAN_PROCESSES. The process read first calls
 * WriteBD.BUILD_PROCESS with the same connection string and queries the plan only after that call
 * returns. The thread elements in the XML become rows whose name is built from their id attribute.
 * Errors are wrapped in an ApplicationException that carries a step number or a progress code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Xml.Linq;


namespace GaldaZa
{
    public class Cl_Roll_Process
    {

        #region Строка соединения
        private string connectionString;
        public Cl_Roll_Process(string ConnectionString)
        {
            connectionString = ConnectionString;
        }
        #endregion

        #region получение данных
        //Процедура возвращает список объектов (Cl_RowNameId) с данными должностей из БД
        public List<Cl_RowNameId> ReadRollRole()
        {
            Int32 step = 0;
            try
            {
                step = 1; //Создаем стуктуру возврата результата
                List<Cl_RowNameId> Result = new List<Cl_RowNameId>();

                //Создаем подключение
                SqlConnection SqlConnectionForReading = new SqlConnection(connectionString);
                //Создаем процедуру
                SqlCommand SqlCommandForReading = new SqlCommand(@"valtavanSP_GET_LIST_POST", SqlConnectionForReading);
                SqlCommandForReading.CommandType = CommandType.StoredProcedure;

                using (SqlConnectionForReading)
                {
                    //открываем соединение
                    SqlConnectionForReading.Open();
                    SqlDataReader dataReader; //Создаем список структур
                    dataReader = SqlCommandForReading.ExecuteReader(); //выполнение процедуры по получению списка должностей
                    while (dataReader.Read())
                    {
                        #region Add Row
                        Cl_RowNameId row = new Cl_RowNameId();
                        row.propNameObj = dataReader.GetString(0);
                        row.propIdObj = dataReader.GetInt64(1);
                        Result.Add(row);
                        #endregion
                    }

                    dataReader.Close();
                }
                return Result;
            }
            #region Ошибка в случае неудачи чтения
            catch (SqlException ex)
            {
                string s_step = Convert.ToString(step);
                throw new ApplicationException("ReadRollRole: " + s_step + " error.>>" + ex.Message);
            }
            #endregion
        }
        #endregion


        /// <summary>
        /// Unlike ReadRollRole, this method catches every exception type and attaches it as the
        /// inner exception. err shows how far the method got: 2 up to ExecuteReader, 4 while
        /// loading the XML, and 5 while building the rows.
        /// </summary>
        public List<Cl_RowNameId> ReadRollProcess()
        {
            int err = 1;
            XElement xeRoot = null;
            // Runs outside the try, so anything it throws reaches the caller without the
            // ApplicationException wrapper.
            WriteBD.BUILD_PROCESS(connectionString);
            // Возвращаем данные в виде списка    
            err = 2;
            List<Cl_RowNameId> res = new List<Cl_RowNameId>();
            try
            {
            SqlConnection sqlConnectionForReading = new SqlConnection(connectionString);
            SqlCommand sqlCommandForReading = new SqlCommand("valtavanSP_GET_PLAN_PROCESSES", sqlConnectionForReading);
            sqlCommandForReading.CommandType = CommandType.StoredProcedure;
            sqlCommandForReading.Parameters.Add(new SqlParameter("@parID_PROCESS", SqlDbType.BigInt, 8));
            // The process Id sent to the procedure is always 1.
            sqlCommandForReading.Parameters["@parID_PROCESS"].Value = 1;

                using (sqlConnectionForReading)
                {
                    //открываем соединение
                    sqlConnectionForReading.Open();
                    SqlDataReader dataReader;
                    dataReader = sqlCommandForReading.ExecuteReader(CommandBehavior.SingleRow);
                    err = 4;
                    // Each row read replaces xeRoot, so only the XML of the last row counts. With
                    // no rows, xeRoot stays null and the loop below throws, which surfaces as
                    // error code 5.
                    while (dataReader.Read())
                    {
                        System.Data.SqlTypes.SqlXml sqlXml = dataReader.GetSqlXml(0);
                        System.Xml.XmlReader reader = sqlXml.CreateReader();
                        xeRoot = XElement.Load(reader);
                    }
                    err = 5;
                    dataReader.Close();


                    // Only direct child elements named thread count. For example, a root holding
                    // thread elements with id 7 and 12 gives rows Id 7 named Процесс №7 and Id 12
                    // named Процесс №12. A missing id attribute or a non-numeric value throws and
                    // is reported with code 5.
                    foreach (XElement xeCurElem in xeRoot.Elements("thread"))
                    {
                        Cl_RowNameId row = new Cl_RowNameId();
                        row.propIdObj = Convert.ToInt64(xeCurElem.Attribute("id").Value);
                        row.propNameObj = "Процесс №" + xeCurElem.Attribute("id").Value;
                        res.Add(row);
                    }

                } // using connection

            }
            catch (Exception ex)
            {
                throw new ApplicationException("ReadRollProcess: " + Convert.ToString(err) + " error.>>" + ex.Message, ex);
           

            }

                 return res;
               
      
        }
    }

}
