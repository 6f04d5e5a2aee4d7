/*
 * Reads the events for a position in table form by calling
 * valtavanSP_GET_LIST_EVENT_FOR_CHECKLIST_FOR_TABLE with the position Id and a fixed table flag of
 * 1. The result columns match those Cl_Roll_Event_Check reads, but the fourth value lands in
 * propID_AUX of Cl_Row_Event_Check_for_Table. Cl_Roll_Event_Check_for_Table2 calls a sibling
 * procedure with flag 2 and an extra user Id, and fills the same row type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;


namespace GaldaZa
{
    public class Cl_Roll_Event_Check_for_Table
    {
        #region Строка соединения
        private string connectionString;
        public Cl_Roll_Event_Check_for_Table(string ConnectionString)
        {
            connectionString = ConnectionString;
        }
        #endregion

        #region получение данных
        //Процедура возвращает список объектов (Cl_Row_Event_Check_for_Table) с событиями должности из БД
        public List<Cl_Row_Event_Check_for_Table> ReadRollEvent_Check_for_Table(long pId_POST /*ID должности*/) /*процедура получает список событий для должности*/
        {
            Int32 step = 0;
            try
            {
                step = 1; //Создаем стуктуру возврата результата
                List<Cl_Row_Event_Check_for_Table> Result = new List<Cl_Row_Event_Check_for_Table>();

                //Создаем подключение
                SqlConnection SqlConnectionForReading = new SqlConnection(connectionString);
                //Создаем процедуру
                SqlCommand SqlCommandForReading = new SqlCommand("valtavanSP_GET_LIST_EVENT_FOR_CHECKLIST_FOR_TABLE", SqlConnectionForReading);
                SqlCommandForReading.CommandType = CommandType.StoredProcedure;
                //Регистрируем параметры процедуры/функции
                // добавляем параметры и задаём значения
                SqlCommandForReading.Parameters.Add(new SqlParameter("@parID_POST", SqlDbType.BigInt, 8));
                // The position Id goes through without any range check, so 0 or a negative value
                // reaches the procedure as given.
                SqlCommandForReading.Parameters["@parID_POST"].Value = pId_POST;
                SqlCommandForReading.Parameters.Add(new SqlParameter("@parPRIZ_TABLE", SqlDbType.Int, 4));
                // The flag is the constant 1 on every call from this class, while the Table2
                // reader sends 2.
                SqlCommandForReading.Parameters["@parPRIZ_TABLE"].Value = 1;

                using (SqlConnectionForReading)
                {
                    //открываем соединение
                    SqlConnectionForReading.Open();
                    SqlDataReader dataReader; //Создаем список структур
                    dataReader = SqlCommandForReading.ExecuteReader(); //выполнение процедуры по получению списка событий
                    while (dataReader.Read())
                    {
                        // These columns follow the same contract as the other event readers: two
                        // strings, an SQL int priority, then a bigint Id. A NULL in any of them
                        // throws an exception the catch does not handle.
                        string fNAME_EVENT = dataReader.GetString(0);
                        string fNAME_BP = dataReader.GetString(1);
                        int fPRIORITY = dataReader.GetInt32(2);
                        long fID_EVENT = dataReader.GetInt64(3);
                        #region Add Row
                        Cl_Row_Event_Check_for_Table row = new Cl_Row_Event_Check_for_Table();
                        row.propNAME_EVENT = fNAME_EVENT;
                        row.propNAME_BP = fNAME_BP;
                        row.propPRIORITY = fPRIORITY;
                        // Column 3 is read as the event Id and stored in propID_AUX, the only Id
                        // field this row type has.
                        row.propID_AUX = fID_EVENT;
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
                // This prefix is the same one Cl_Roll_Event_Check uses, so a logged message with
                // it may come from either reader.
                throw new ApplicationException("ReadRollEvent_Check: " + s_step + " error.>>" + ex.Message);
            }
            #endregion
        }
        #endregion
    }
}
