/*
 * Reads the list of position states from the database through the stored procedure
 * valtavanSP_Read_Roll_State and returns it as Cl_RowNameId rows. The instance method uses the
 * connection string given to the constructor. The static combobox variant takes a connection
 * string on each call and puts a placeholder row in front of the results. Both open a fresh
 * connection per call, map column 0 to the name and column 1 to the Id, and rethrow any
 * SqlException as an ApplicationException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;


namespace GaldaZa
{
    /// <summary>
    /// Holds only a connection string, and each read opens and disposes its own connection, so one
    /// instance can serve repeated calls.
    /// </summary>
    public class Cl_Roll_State
    {

        #region Строка соединения
        /// <summary>
        /// The string is not checked here. A malformed string throws when a read creates the
        /// SqlConnection, and that exception is not a SqlException, so it passes out unwrapped.
        /// </summary>
        private string connectionString;
        public Cl_Roll_State(string ConnectionString)
        {
            connectionString = ConnectionString;
        }
        #endregion

        #region получение данных
        //Процедура возвращает список объектов (Cl_RowNameId) с состояниями должности из БД
        public List<Cl_RowNameId> ReadRollState()
        {
            Int32 step = 0;
            try
            {
                // step becomes 1 before anything in the try can throw, so the error text always
                // carries 1.
                step = 1; //Создаем стуктуру возврата результата
                List<Cl_RowNameId> Result = new List<Cl_RowNameId>();

                //Создаем подключение
                SqlConnection SqlConnectionForReading = new SqlConnection(connectionString);
                //Создаем процедуру
                SqlCommand SqlCommandForReading = new SqlCommand(@"valtavanSP_Read_Roll_State", SqlConnectionForReading);
                SqlCommandForReading.CommandType = CommandType.StoredProcedure;

                // Disposing the connection at the end of this block closes it even when Open,
                // ExecuteReader or a Get call throws.
                using (SqlConnectionForReading)
                {
                    //открываем соединение
                    SqlConnectionForReading.Open();
                    SqlDataReader dataReader; //Создаем список структур
                    dataReader = SqlCommandForReading.ExecuteReader(); //выполнение процедуры по получению списка состояний должности
                    // Rows keep the order the procedure returns them in, and an empty result gives
                    // an empty list rather than null.
                    while (dataReader.Read())
                    {
                        #region Add Row
                        Cl_RowNameId row = new Cl_RowNameId();
                        // Column 0 must be a non-NULL string and column 1 a non-NULL bigint. A
                        // NULL raises SqlNullValueException and another type raises
                        // InvalidCastException, and the catch below handles neither.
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
                // Only SqlException is translated, and the original exception is not attached as
                // the inner exception, so only its message survives in the text.
                throw new ApplicationException("ReadRollState: " + s_step + " error.>>" + ex.Message);
            }
            #endregion
        }
        #endregion

        #region получение данных для Combobox
        //Процедура возвращает список объектов (Cl_RowNameId) с состояниями должности из БД
        public static List<Cl_RowNameId> ReadRollStateForCombobox(string pConnectionString)
        {
            // Static, so no instance is needed; it repeats the ReadRollState read with the
            // connection string passed in.
            Int32 step = 0;
            try
            {
                step = 1; //Создаем стуктуру возврата результата
                List<Cl_RowNameId> Result = new List<Cl_RowNameId>();
             
                    // The placeholder sits at index 0 with Id 0, ahead of the database rows. Three
                    // states from the procedure give a list of four, and the state at reader
                    // position n lands at list index n+1.
                    Cl_RowNameId row0 = new Cl_RowNameId();
                    row0.propNameObj = "Выбор состояния";
                    row0.propIdObj = 0;
                    Result.Add(row0);


                //Создаем подключение
                SqlConnection SqlConnectionForReading = new SqlConnection(pConnectionString);
                //Создаем процедуру
                SqlCommand SqlCommandForReading = new SqlCommand(@"valtavanSP_Read_Roll_State", SqlConnectionForReading);
                SqlCommandForReading.CommandType = CommandType.StoredProcedure;

                using (SqlConnectionForReading)
                {
                    //открываем соединение
                    SqlConnectionForReading.Open();
                    SqlDataReader dataReader; //Создаем список структур
                    dataReader = SqlCommandForReading.ExecuteReader(); //выполнение процедуры по получению списка состояний должности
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
                throw new ApplicationException("ReadRollStateForCombobox: " + s_step + " error.>>" + ex.Message);
            }
            #endregion
        }
        #endregion

           
    }
}
