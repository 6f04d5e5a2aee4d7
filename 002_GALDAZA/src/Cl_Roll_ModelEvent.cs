/*
 * Reads the list of models from valtavanSP_Read_Roll_Run_Model into Cl_RowNameId rows, taking the
 * name from column 0 and the Id from column 1. The connection string comes from the constructor,
 * and a new connection is opened and disposed on each call. A SqlException is rethrown as an
 * ApplicationException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;


namespace GaldaZa
{
    /// <summary>
    /// The class here is Cl_ROLL_MODELING, not the name of its file, and it holds only the
    /// connection string.
    /// </summary>
    public class Cl_ROLL_MODELING
    {

        #region Строка соединения
        private string connectionString;
        public Cl_ROLL_MODELING(string ConnectionString)
        {
            connectionString = ConnectionString;
        }
        #endregion

        #region получение данных
        //Процедура возвращает список объектов (Cl_RowNameId) с данными моделей
        public List<Cl_RowNameId> ReadRollRunModel()
        {
            Int32 step = 0;
            try
            {
                step = 1; //Создаем стуктуру возврата результата
                List<Cl_RowNameId> Result = new List<Cl_RowNameId>();

                //Создаем подключение
                SqlConnection SqlConnectionForReading = new SqlConnection(connectionString);
                //Создаем процедуру
                SqlCommand SqlCommandForReading = new SqlCommand(@"valtavanSP_Read_Roll_Run_Model", SqlConnectionForReading);
                SqlCommandForReading.CommandType = CommandType.StoredProcedure;

                using (SqlConnectionForReading)
                {
                    //открываем соединение
                    SqlConnectionForReading.Open();
                    SqlDataReader dataReader; //Создаем список структур
                    dataReader = SqlCommandForReading.ExecuteReader(); //выполнение процедуры по получению списка моделей
                    // An empty result yields an empty list. A NULL name or Id raises an exception
                    // that is not a SqlException, so it leaves unwrapped.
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
                // Messages from this method start with ReadRollBP, so search logs for that text
                // rather than for the method name.
                throw new ApplicationException("ReadRollBP: " + s_step + " error.>>" + ex.Message);
            }
            #endregion
        }
        #endregion
    }
}
