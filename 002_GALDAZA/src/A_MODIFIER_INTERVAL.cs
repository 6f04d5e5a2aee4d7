/*
 * Wraps SQL Server stored procedures that manage modifier intervals, each identified by a text
 * marker and holding points that pair an hour, minute and second with a numeric value. Intervals
 * are inserted, deleted, cloned and listed by marker, and their points are inserted or updated one
 * by one. Points are read back in three forms: a list with times in seconds, a string of scaled
 * plot coordinates, or plain text. COMPUTATION_NEW_DELTA takes a point list such as the one from
 * DELIVERY_POINT_GRAPH_MODIFIER_INTERVAL and divides a time step by the value interpolated at a
 * given time. Each method opens and closes its own connection, so there is no shared state and no
 * required call order, and most SqlException failures come back as ApplicationException with the
 * method or procedure name in front.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Data.SqlClient;
using System.Windows.Forms.DataVisualization.Charting;
using System.Xml.Linq;
using System.Linq;

namespace GaldaZa
{
    public class A_MODIFIER_INTERVAL
    {

        public static string StringListParamObject(string pConnectionString, long pID_MAIN_OBJECT, long pID_OBJECT)
        {
            // step1 becomes 1 before any database work and never changes, so the number in the
            // error text is always 1.
            int step1 = 0;
            string result_1 ="";
            string name_4 = "";
            string name_5 = "";
            double value_1 = 0;
            double value_2 = 0;
            long id_param = 0;
            int id_oper = 0;
            try
            {
                step1 = 1;
                SqlConnection MyConnection120;   //Класс представляет подключение к источнику данных SQL Server
                SqlCommand myCommand120;         //Представляет команду Transact-SQL или хранимую процедуру, выполняемую в базе данных SQL Server

                MyConnection120 = new SqlConnection(pConnectionString);
                myCommand120 = new SqlCommand("valtavanSP_GET_LIST_OBJECT_PARAM_OPERATION", MyConnection120);
                myCommand120.CommandType = CommandType.StoredProcedure;

                // Both ids are sent as BigInt, matching the long arguments.
                myCommand120.Parameters.Add(new SqlParameter("@parID_MAIN_OBJECT", SqlDbType.BigInt, 8));
                myCommand120.Parameters["@parID_MAIN_OBJECT"].Value = pID_MAIN_OBJECT;

                myCommand120.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.BigInt, 8));
                myCommand120.Parameters["@parID_OBJECT"].Value = pID_OBJECT;

                // The using block disposes the connection when the loop ends, including when it
                // ends with an exception.
                using (MyConnection120)
                {
                    MyConnection120.Open();
                    SqlDataReader idr120 = myCommand120.ExecuteReader();
                    while (idr120.Read())
                    {
                        // A NULL text column becomes "-" and a NULL numeric column becomes 0, so
                        // every record always has six fields and the '@' positions stay fixed for
                        // whoever splits the string.
                        if (idr120.IsDBNull(0)) name_4 = "-"; else name_4 = idr120.GetString(0);
                        if (idr120.IsDBNull(1)) name_5 = "-"; else name_5 = idr120.GetString(1);
                        // GetDouble requires the column to be a SQL float; any other column type
                        // throws instead of converting.
                        if (idr120.IsDBNull(2)) value_1 = 0; else value_1 = System.Convert.ToDouble(idr120.GetDouble(2));
                        if (idr120.IsDBNull(3)) value_2 = 0; else value_2 = System.Convert.ToDouble(idr120.GetDouble(3));
                        if (idr120.IsDBNull(4)) id_param = 0; else id_param = idr120.GetInt64(4);
                        if (idr120.IsDBNull(5)) id_oper = 0; else id_oper = idr120.GetInt32(5);
                        // "{0:f4}" gives four decimals in the current culture, so the decimal
                        // separator may be a comma, which does not clash with '@' or '$'. The
                        // record ends with '$' and is appended to result_1.
                        string value_1_s = String.Format("{0:f4}", value_2);
                        string type_distr_time_s = String.Format("{0:f4}",value_1);
                        //формирование строки
                        result_1 = result_1 + name_4 + "@" + name_5 + "@" + type_distr_time_s + "@" + value_1_s + "@" + System.Convert.ToString(id_param) + "@" + System.Convert.ToString(id_oper) + "$";
                    } // конец цикла по строкам

                    idr120.Close();
                    // конец блока кода для чтения из БАЗЫ ДАННЫХ
                } // конец подключения к БД
                // Removes the separator after the last record; the last field is an integer, so
                // nothing else is trimmed.
                result_1 = result_1.TrimEnd('$');
            }
            catch (SqlException ex120_2)
            {
                // Only SqlException is caught here. A cast or format error while reading rows
                // reaches the caller unwrapped.
                string message = System.Convert.ToString(step1);
                throw new System.ApplicationException("valtavanSP_GET_LIST_OBJECT_PARAM_OPERATION: " + message + " error.>>" + ex120_2.Message);
            }
            return result_1;
        }//конец метода


        /// <summary>
        /// Creates an interval under the given marker and returns the integer code that the
        /// procedure writes to its output parameter; this method gives that code no meaning of its
        /// own.
        /// </summary>
        public static int INSERT_MODIFIER_INTERVAL(string pConnectionString, string pMARKER)
        {  //Команда вставки
            int ret_1 = 0;
            SqlConnection MyConnection10;   //Класс представляет подключение к источнику данных SQL Server
            SqlCommand myCommand10;         //Представляет команду Transact-SQL или хранимую процедуру, выполняемую в базе данных SQL Server

            MyConnection10 = new SqlConnection(pConnectionString);
            myCommand10 = new SqlCommand("valtavanSP_INSERT_MODIFIER_INTERVAL", MyConnection10);
            myCommand10.CommandType = CommandType.StoredProcedure;

            myCommand10.Parameters.Add(new SqlParameter("@parMARKER", SqlDbType.VarChar, 150));
            myCommand10.Parameters["@parMARKER"].Value = pMARKER;

            // The output parameter has no input value. After ExecuteNonQuery it holds whatever
            // RETURN_COD the procedure set.
            myCommand10.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            // Open and execute share one try block, so a connection failure and a procedure error
            // both become the same ApplicationException. The finally block closes the connection
            // in either case.
            try
            {
                MyConnection10.Open();
                myCommand10.ExecuteNonQuery();
            }
            catch (SqlException ex10)
            {
                throw new System.ApplicationException("INSERT_MODIFIER_INTERVAL error. " + ex10.Message);
            }
            finally
            {
                MyConnection10.Close();
            }

            // Output parameters can still be read after the connection is closed, because their
            // values are copied into the command when execution ends.
            ret_1 = (int)myCommand10.Parameters["@parRETURN_COD"].Value;

            return ret_1;
        } //конец метода

        /// <summary>
        /// Removes the interval with the given marker through its own procedure. Parameters, error
        /// wrapping and return-code handling are the same as for the insert above.
        /// </summary>
        public static int DELETE_MODIFIER_INTERVAL(string pConnectionString, string pMARKER)
        {  //Команда удаления
            int ret_1 = 0;
            SqlConnection MyConnection10;   //Класс представляет подключение к источнику данных SQL Server
            SqlCommand myCommand10;         //Представляет команду Transact-SQL или хранимую процедуру, выполняемую в базе данных SQL Server

            MyConnection10 = new SqlConnection(pConnectionString);
            myCommand10 = new SqlCommand("valtavanSP_DELETE_MODIFIER_INTERVAL", MyConnection10);
            myCommand10.CommandType = CommandType.StoredProcedure;

            myCommand10.Parameters.Add(new SqlParameter("@parMARKER", SqlDbType.VarChar, 150));
            myCommand10.Parameters["@parMARKER"].Value = pMARKER;

            myCommand10.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                MyConnection10.Open();
                myCommand10.ExecuteNonQuery();
            }
            catch (SqlException ex10)
            {
                throw new System.ApplicationException("INSERT_MODIFIER_INTERVAL error. " + ex10.Message);
            }
            finally
            {
                MyConnection10.Close();
            }

            ret_1 = (int)myCommand10.Parameters["@parRETURN_COD"].Value;

            return ret_1;
        } //конец метода

        /// <summary>
        /// Returns the text from the first column of each row, joined by '$'. NULL becomes "Не
        /// определено" and no rows give an empty string; other columns and ids are ignored.
        /// </summary>
        public static string GET_LIST_MODIFIER_INTERVAL(string pConnectionString)
        {//Команда чтения
            int step1 = 0;
            string listSTRING_1 = "";
            string str_1 = "";
            try
            {
                step1 = 1;
                SqlConnection MyConnection120;   //Класс представляет подключение к источнику данных SQL Server
                SqlCommand myCommand120;         //Представляет команду Transact-SQL или хранимую процедуру, выполняемую в базе данных SQL Server

                MyConnection120 = new SqlConnection(pConnectionString);
                myCommand120 = new SqlCommand("valtavanSP_GET_LIST_MODIFIER_INTERVAL", MyConnection120);
                myCommand120.CommandType = CommandType.StoredProcedure;

              
                using (MyConnection120)
                {
                    MyConnection120.Open();
                    SqlDataReader idr120 = myCommand120.ExecuteReader();
                    while (idr120.Read())
                    {
                        // Only column 0 is read, and it must be a string column.
                        if (idr120.IsDBNull(0)) str_1 = "Не определено"; else str_1 = idr120.GetString(0);
                        listSTRING_1 = listSTRING_1 + str_1 + "$";
                    } // конец цикла по строкам

                    idr120.Close();
                    // конец блока кода для чтения из БАЗЫ ДАННЫХ
                } // конец подключения к БД
                // Trims the '$' added after the last name, so three rows give "a$b$c".
                listSTRING_1 = listSTRING_1.TrimEnd('$');
            }
            catch (SqlException ex120_2)
            {
                string message = System.Convert.ToString(step1);
                throw new System.ApplicationException("GET_LIST_MODIFIER_INTERVAL: " + message + " error.>>" + ex120_2.Message);
            }
            return listSTRING_1;
        }// конец метода

        /// <summary>
        /// Builds a list for a selection control. Index 0 is always a fixed prompt entry with id 0,
        /// followed by one entry per row in the order the procedure returns them.
        /// </summary>
        public static List<Cl_Name_Id> GET_ROLL_MODIFIER_INTERVAL(string pConnectionString)
        {//Команда чтения
            int step1 = 0;
            string str_1 = "";
            int numb_1 = 0;
            // The prompt entry is added before the try, so even a successful call with no rows
            // returns a list of one item. Callers that map list positions to rows must subtract
            // one.
            List<Cl_Name_Id> roll_NAME = new List<Cl_Name_Id>();
            Cl_Name_Id Cl_Not_Work = new Cl_Name_Id();
            Cl_Not_Work.propNameObj = "Выбор модификатора";
            Cl_Not_Work.propIdObj = 0;
            roll_NAME.Add(Cl_Not_Work);
            try
            {
                step1 = 1;
                SqlConnection MyConnection120;   //Класс представляет подключение к источнику данных SQL Server
                SqlCommand myCommand120;         //Представляет команду Transact-SQL или хранимую процедуру, выполняемую в базе данных SQL Server

                MyConnection120 = new SqlConnection(pConnectionString);
                myCommand120 = new SqlCommand("valtavanSP_GET_ROLL_MODIFIER_INTERVAL", MyConnection120);
                myCommand120.CommandType = CommandType.StoredProcedure;


                using (MyConnection120)
                {
                    MyConnection120.Open();
                    SqlDataReader idr120 = myCommand120.ExecuteReader();
                    while (idr120.Read())
                    {
                        Cl_Name_Id Cl_NAME_TIME = new Cl_Name_Id();
                        // The id is read as Int64 and narrowed with Convert.ToInt32, which throws
                        // OverflowException outside the int range. That exception is not a
                        // SqlException, so it reaches the caller unwrapped. A NULL id becomes 0,
                        // the same id as the prompt entry.
                        if (idr120.IsDBNull(0)) numb_1 = 0 ; else numb_1 = System.Convert.ToInt32(idr120.GetInt64(0));
                        if (idr120.IsDBNull(1)) str_1 = "Не определено"; else str_1 = idr120.GetString(1);
                        Cl_NAME_TIME.propNameObj = str_1;
                        Cl_NAME_TIME.propIdObj = numb_1;
                        roll_NAME.Add(Cl_NAME_TIME);
                    } // конец цикла по строкам

                    idr120.Close();
                    // конец блока кода для чтения из БАЗЫ ДАННЫХ
                } // конец подключения к БД
                // The return sits inside the try, so a successful read returns the list here, and
                // the catch can only rethrow.
                return roll_NAME;
            }
            catch (SqlException ex120_2)
            {
                string message = System.Convert.ToString(step1);
                throw new System.ApplicationException("GET_ROLL_MODIFIER_INTERVAL: " + message + " error.>>" + ex120_2.Message);
            }
        }// конец метода

        /// <summary>
        /// Adds one point to the interval named by pMARKER. Hour, minute and second arrive as
        /// strings and are parsed before any database work.
        /// </summary>
        public static int INSERT_POINT_MODIFIER_INTERVAL(string pConnectionString, string pMARKER, string pHour, string pMinute, string pSecond, double pValue)
        {  //Команда вставки
            int ret_1 = 0;
            // Convert.ToInt32 on a string turns null into 0 and throws FormatException or
            // OverflowException on non-numeric or out-of-range text. That happens before the try,
            // so such errors are not wrapped. The method itself checks no range, so 25 or 61 is
            // passed on as is.
            int Hour = System.Convert.ToInt32(pHour);
            int Minute = System.Convert.ToInt32(pMinute);
            int Second = System.Convert.ToInt32(pSecond);
            SqlConnection MyConnection10;   //Класс представляет подключение к источнику данных SQL Server
            SqlCommand myCommand10;         //Представляет команду Transact-SQL или хранимую процедуру, выполняемую в базе данных SQL Server

            MyConnection10 = new SqlConnection(pConnectionString);
            myCommand10 = new SqlCommand("valtavanSP_INSERT_POINT_MODIFIER_INTERVAL", MyConnection10);
            myCommand10.CommandType = CommandType.StoredProcedure;

            myCommand10.Parameters.Add(new SqlParameter("@parMARKER", SqlDbType.VarChar, 150));
            myCommand10.Parameters["@parMARKER"].Value = pMARKER;

            myCommand10.Parameters.Add(new SqlParameter("@parHOUR", SqlDbType.Int, 4));
            myCommand10.Parameters["@parHOUR"].Value = Hour;

            myCommand10.Parameters.Add(new SqlParameter("@parMINUTE", SqlDbType.Int, 4));
            myCommand10.Parameters["@parMINUTE"].Value = Minute;

            myCommand10.Parameters.Add(new SqlParameter("@parSECOND", SqlDbType.Int, 4));
            myCommand10.Parameters["@parSECOND"].Value = Second;

            myCommand10.Parameters.Add(new SqlParameter("@parVALUE", SqlDbType.Float, 8));
            myCommand10.Parameters["@parVALUE"].Value = pValue;

            // The return code is read the same way as in INSERT_MODIFIER_INTERVAL, after the
            // connection is closed.
            myCommand10.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                MyConnection10.Open();
                myCommand10.ExecuteNonQuery();
            }
            catch (SqlException ex10)
            {
                throw new System.ApplicationException("INSERT_MODIFIER_INTERVAL error. " + ex10.Message);
            }
            finally
            {
                MyConnection10.Close();
            }

            // The (int) cast expects the procedure to have set the output to an integer.
            ret_1 = (int)myCommand10.Parameters["@parRETURN_COD"].Value;

            return ret_1;
        } //конец метода
        
        /// <summary>
        /// Updates one existing point, identified by par_idAUX within pMARKER, with a new hour,
        /// minute, second and value. The time fields are parsed with the same rules as in
        /// INSERT_POINT_MODIFIER_INTERVAL.
        /// </summary>
        public static int EDIT_POINT_MODIFIER_INTERVAL(string pConnectionString, string pMARKER, string par_idAUX, string pHour, string pMinute, string pSecond, double pValue)
        {  //Команда обновления
            int ret_1 = 0;
            int Hour = System.Convert.ToInt32(pHour);
            int Minute = System.Convert.ToInt32(pMinute);
            int Second = System.Convert.ToInt32(pSecond);
            SqlConnection MyConnection10;   //Класс представляет подключение к источнику данных SQL Server
            SqlCommand myCommand10;         //Представляет команду Transact-SQL или хранимую процедуру, выполняемую в базе данных SQL Server

            MyConnection10 = new SqlConnection(pConnectionString);
            myCommand10 = new SqlCommand("valtavanSP_UPDATE_POINT_MODIFIER_INTERVAL", MyConnection10);
            myCommand10.CommandType = CommandType.StoredProcedure;

            myCommand10.Parameters.Add(new SqlParameter("@parMARKER", SqlDbType.VarChar, 150));
            myCommand10.Parameters["@parMARKER"].Value = pMARKER;

            // par_idAUX stays a string and is converted to bigint only when the command executes,
            // so an id that is not numeric fails there and not at this line.
            myCommand10.Parameters.Add(new SqlParameter("@parID_AUX", SqlDbType.BigInt, 8));
            myCommand10.Parameters["@parID_AUX"].Value = par_idAUX;

            myCommand10.Parameters.Add(new SqlParameter("@parHOUR", SqlDbType.Int, 4));
            myCommand10.Parameters["@parHOUR"].Value = Hour;

            myCommand10.Parameters.Add(new SqlParameter("@parMINUTE", SqlDbType.Int, 4));
            myCommand10.Parameters["@parMINUTE"].Value = Minute;

            myCommand10.Parameters.Add(new SqlParameter("@parSECOND", SqlDbType.Int, 4));
            myCommand10.Parameters["@parSECOND"].Value = Second;

            myCommand10.Parameters.Add(new SqlParameter("@parVALUE", SqlDbType.Float, 8));
            myCommand10.Parameters["@parVALUE"].Value = pValue;

            myCommand10.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                MyConnection10.Open();
                myCommand10.ExecuteNonQuery();
            }
            catch (SqlException ex10)
            {
                throw new System.ApplicationException("INSERT_MODIFIER_INTERVAL error. " + ex10.Message);
            }
            finally
            {
                MyConnection10.Close();
            }

            ret_1 = (int)myCommand10.Parameters["@parRETURN_COD"].Value;

            return ret_1;
        } //конец метода
        
        /// <summary>
        /// Asks the procedure to copy the interval named pMARKER under the marker pNewMARKER; both
        /// are limited to 150 characters by the parameter size. It returns the procedure's output
        /// code.
        /// </summary>
        public static int CLONE_MODIFIER_INTERVAL(string pConnectionString, string pMARKER, string pNewMARKER)
        {  //Команда вставки
            int ret_1 = 0;
            SqlConnection MyConnection10;   //Класс представляет подключение к источнику данных SQL Server
            SqlCommand myCommand10;         //Представляет команду Transact-SQL или хранимую процедуру, выполняемую в базе данных SQL Server

            MyConnection10 = new SqlConnection(pConnectionString);
            myCommand10 = new SqlCommand("valtavanSP_CLONE_MODIFIER_INTERVAL", MyConnection10);
            myCommand10.CommandType = CommandType.StoredProcedure;

            myCommand10.Parameters.Add(new SqlParameter("@parMARKER", SqlDbType.VarChar, 150));
            myCommand10.Parameters["@parMARKER"].Value = pMARKER;

            myCommand10.Parameters.Add(new SqlParameter("@parNEW_MARKER", SqlDbType.VarChar, 150));
            myCommand10.Parameters["@parNEW_MARKER"].Value = pNewMARKER;

            myCommand10.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                MyConnection10.Open();
                myCommand10.ExecuteNonQuery();
            }
            catch (SqlException ex10)
            {
                throw new System.ApplicationException("CLONE_MODIFIER_INTERVAL error. " + ex10.Message);
            }
            finally
            {
                MyConnection10.Close();
            }

            ret_1 = (int)myCommand10.Parameters["@parRETURN_COD"].Value;

            return ret_1;
        } //конец метода

        /// <summary>
        /// Reads the points of one interval and turns them into "x,y" pairs separated by spaces,
        /// fitted to an 800 by 500 area with a 20-unit margin and an upward y axis. The points are
        /// not sorted, so pairs appear in the order the procedure returns the rows.
        /// </summary>
        public static string GET_STRING_POINT_GRAPH_MODIFIER_INTERVAL(string pConnectionString, string pMARKER)
        {  //Команда чтения
            long id_aux = 0;
            int hour = 0;
            int minute = 0;
            int second = 0;
            double value_1 = 0;
            long time_point= 0;
            int step_5 = 0;
            string point = "";
            // The list is created inside the try and used only within this method.
            List<Cl_POINT_MODIFIER> list_POINT_MODIFIER;
            try
            {
                step_5 = 1;
                list_POINT_MODIFIER = new List<Cl_POINT_MODIFIER>();
                SqlConnection MyConnection120;   //Класс представляет подключение к источнику данных SQL Server
                SqlCommand myCommand120;         //Представляет команду Transact-SQL или хранимую процедуру, выполняемую в базе данных SQL Server

                MyConnection120 = new SqlConnection(pConnectionString);
                myCommand120 = new SqlCommand("valtavanSP_GET_LIST_POINT_MODIFIER_INTERVAL", MyConnection120);
                myCommand120.CommandType = CommandType.StoredProcedure;

                myCommand120.Parameters.Add(new SqlParameter("@parMARKER", SqlDbType.VarChar, 150));
                myCommand120.Parameters["@parMARKER"].Value = pMARKER;

                using (MyConnection120)
                {

                    MyConnection120.Open();
                    SqlDataReader idr120 = myCommand120.ExecuteReader();
                    while (idr120.Read())
                    {
                        Cl_POINT_MODIFIER mod_1 = new Cl_POINT_MODIFIER();
                        if (idr120.IsDBNull(0)) id_aux = 0; else id_aux = idr120.GetInt64(0);
                        if (idr120.IsDBNull(1)) hour = 0; else hour = idr120.GetInt32(1);
                        if (idr120.IsDBNull(2)) minute = 0; else minute = idr120.GetInt32(2);
                        if (idr120.IsDBNull(3)) second = 0; else second = idr120.GetInt32(3);
                        if (idr120.IsDBNull(4)) value_1 = 0; else value_1 = System.Convert.ToDouble(idr120.GetDouble(4));
                        mod_1.propID_AUX = id_aux;
                        // Hour, minute and second are collapsed into a count of seconds: 9:00:00
                        // gives 32400 and 18:30:15 gives 66615. This value is the x coordinate
                        // before scaling.
                        time_point = hour * 3600 + minute * 60 + second;
                        
                        // точка привязанная ко времени x
                        mod_1.propTIME_POINT = time_point;

                        // значение точки по оси y
                        mod_1.propVALUE_POINT = value_1;
                        list_POINT_MODIFIER.Add(mod_1);
                    } // конец цикла по строкам

                    idr120.Close();
                    // конец блока кода для чтения из БАЗЫ ДАННЫХ 
                } // конец подключения к БД

                // With no rows this returns an empty string before Max runs; Max would throw on an
                // empty list.
                if (list_POINT_MODIFIER.Count == 0) return point;
                // Scaling uses only the maxima, so the largest time lands at x = 820 and the
                // largest value at y = 20. For points (0 s, 0), (32400 s, 312) and (64800 s, 156),
                // kf_x1 is 800/64800 and kf_y1 is 500/312, which gives "20,520 420,20 820,270". If
                // every value is 0, kf_y1 is 0 and every y is 520.
                double max_value = list_POINT_MODIFIER.Max(p => p.propVALUE_POINT);
                Int64 max_x = list_POINT_MODIFIER.Max(p => p.propTIME_POINT);
                
                // ширина координатной плоскости
                int width = 800;

                // высота координатной плоскости
                int height = 500;

                // коэффициент масштабирования по оси абсцисс
                double kf_x1 = max_x != 0 ? (double)width / max_x : 0;

                // тоже самое для оси ординат
                double kf_y1 = max_value != 0 ? height / max_value : 0;


                // по порядку каждая точка 
                // где x = время и y = Value 
                // то есть точка с координатами (9:00, 312)
                foreach (var p in list_POINT_MODIFIER)
                {
                    // axe X, +20 - отступ
                    int x_1 = System.Convert.ToInt32(p.propTIME_POINT * kf_x1) + 20;
                    var x1_out = System.Convert.ToString(x_1);

                    // значение Value с учетом коэффициента масштабирования
                    int y_1 = System.Convert.ToInt32(p.propVALUE_POINT * kf_y1);

                    // вычитание из высоты начинает координаты снизу плоскости
                    // +20 - отступ
                    int y_2 = height - y_1 + 20;
                    var y2_out = System.Convert.ToString(y_2);

                    // Convert.ToInt32(double) rounds to the nearest integer, and an exact .5 goes
                    // to the even neighbour. Pairs are space-separated and the x,y parts are
                    // comma-separated, the format a polyline "points" attribute expects.
                    point = point + x1_out + "," + y2_out + " ";
                }

                // Trims the space after the last pair.
                point = point.TrimEnd(' ');

            }
            catch (SqlException ex120_2)
            {
                string message = System.Convert.ToString(step_5);
                throw new System.ApplicationException("valtavanSP_GET_LIST_POINT_MODIFIER_INTERVAL: " + message + " error.>>" + ex120_2.Message);
            }
            return point;
        } //конец метода

        /// <summary>
        /// Returns the same points as text. Each point is "h:m:s@value", the points are joined by
        /// '$', and nothing is scaled or converted to seconds.
        /// </summary>
        public static string GET_PURE_STRING_POINT_GRAPH_MODIFIER_INTERVAL(string pConnectionString, string pMARKER)
        {  //Команда чтения
            int step_5 = 0;
            string point = "";
            try
            {
                step_5 = 1;
                SqlConnection MyConnection120;   //Класс представляет подключение к источнику данных SQL Server
                SqlCommand myCommand120;         //Представляет команду Transact-SQL или хранимую процедуру, выполняемую в базе данных SQL Server

                MyConnection120 = new SqlConnection(pConnectionString);
                myCommand120 = new SqlCommand("valtavanSP_GET_LIST_POINT_MODIFIER_INTERVAL", MyConnection120);
                myCommand120.CommandType = CommandType.StoredProcedure;

                myCommand120.Parameters.Add(new SqlParameter("@parMARKER", SqlDbType.VarChar, 150));
                myCommand120.Parameters["@parMARKER"].Value = pMARKER;

                using (MyConnection120)
                {

                    MyConnection120.Open();
                    SqlDataReader idr120 = myCommand120.ExecuteReader();
                    while (idr120.Read())
                    {
                        // Column 0, the point id, is read only when not NULL and the result is
                        // discarded, so ids are absent from the output.
                        if (!idr120.IsDBNull(0)) idr120.GetInt64(0);
                        int hour, minute, second;
                        double val;
                        if (idr120.IsDBNull(1)) hour = 0; else hour = idr120.GetInt32(1);
                        if (idr120.IsDBNull(2)) minute = 0; else minute = idr120.GetInt32(2);
                        if (idr120.IsDBNull(3)) second = 0; else second = idr120.GetInt32(3);
                        if (idr120.IsDBNull(4)) val = 0; else val = System.Convert.ToDouble(idr120.GetDouble(4));

                        string value_1_s = String.Format("{0:f2}", val);
                        string time_day = System.Convert.ToString(hour) + ":" + System.Convert.ToString(minute) + ":" + System.Convert.ToString(second);

                        point = point + time_day + "@" + value_1_s + "$";
                    } // конец цикла по строкам

                    idr120.Close();
                    // конец блока кода для чтения из БАЗЫ ДАННЫХ 
                } // конец подключения к БД
                point = point.TrimEnd('$');
            }
            catch (SqlException ex120_2)
            {
                string message = System.Convert.ToString(step_5);
                throw new System.ApplicationException("GET_PURE_STRING_POINT_GRAPH_MODIFIER_INTERVAL: " + message + " error.>>" + ex120_2.Message);
            }
            return point;
        } //конец метода


        /// <summary>
        /// Reads the same rows as GET_STRING_POINT_GRAPH_MODIFIER_INTERVAL and returns them
        /// unscaled. Each entry holds the point id, its time in seconds (hour*3600 + minute*60 +
        /// second) and its value, in procedure order; this is the shape COMPUTATION_NEW_DELTA
        /// expects.
        /// </summary>
        public static List<Cl_POINT_MODIFIER> DELIVERY_POINT_GRAPH_MODIFIER_INTERVAL(string pConnectionString, string pMARKER)
        {  //Команда чтения
            long id_aux = 0;
            int hour = 0;
            int minute = 0;
            int second = 0;
            double value_1 = 0;
            long time_point = 0;
            int step_5 = 0;
            List<Cl_POINT_MODIFIER> list_POINT_MODIFIER;
                // The list is created before the try, so a call with no rows returns an empty list
                // rather than null.
                list_POINT_MODIFIER = new List<Cl_POINT_MODIFIER>();
            try
            {
                step_5 = 1;
                SqlConnection MyConnection120;   //Класс представляет подключение к источнику данных SQL Server
                SqlCommand myCommand120;         //Представляет команду Transact-SQL или хранимую процедуру, выполняемую в базе данных SQL Server

                MyConnection120 = new SqlConnection(pConnectionString);
                myCommand120 = new SqlCommand("valtavanSP_GET_LIST_POINT_MODIFIER_INTERVAL", MyConnection120);
                myCommand120.CommandType = CommandType.StoredProcedure;

                myCommand120.Parameters.Add(new SqlParameter("@parMARKER", SqlDbType.VarChar, 150));
                myCommand120.Parameters["@parMARKER"].Value = pMARKER;

                using (MyConnection120)
                {

                    MyConnection120.Open();
                    SqlDataReader idr120 = myCommand120.ExecuteReader();
                    while (idr120.Read())
                    {
                        Cl_POINT_MODIFIER mod_1 = new Cl_POINT_MODIFIER();
                        if (idr120.IsDBNull(0)) id_aux = 0; else id_aux = idr120.GetInt64(0);
                        if (idr120.IsDBNull(1)) hour = 0; else hour = idr120.GetInt32(1);
                        if (idr120.IsDBNull(2)) minute = 0; else minute = idr120.GetInt32(2);
                        if (idr120.IsDBNull(3)) second = 0; else second = idr120.GetInt32(3);
                        if (idr120.IsDBNull(4)) value_1 = 0; else value_1 = System.Convert.ToDouble(idr120.GetDouble(4));
                        mod_1.propID_AUX = id_aux;
                        time_point = hour * 3600 + minute * 60 + second;

                        // точка привязанная ко времени x
                        mod_1.propTIME_POINT = time_point;

                        // значение точки по оси y
                        mod_1.propVALUE_POINT = value_1;
                        list_POINT_MODIFIER.Add(mod_1);
                    } // конец цикла по строкам

                    idr120.Close();
                    // конец блока кода для чтения из БАЗЫ ДАННЫХ 
                } // конец подключения к БД
                return list_POINT_MODIFIER; 
            }
            catch (SqlException ex120_2)
            {
                string message = System.Convert.ToString(step_5);
                throw new System.ApplicationException("DELIVERY_POINT_GRAPH_MODIFIER_INTERVAL: " + message + " error.>>" + ex120_2.Message);
            }
        } //конец метода


        /// <summary>
        /// Finds where Tx falls in the repeating point curve and returns par_delta_t divided by the
        /// value interpolated there, which is never divided by less than Min_multiplier. With
        /// points (0, 1.0), (3600, 2.0), (7200, 1.0), Tx = 1800 and par_delta_t = 60, the
        /// interpolated value is 1.5 and the result is 40.
        /// </summary>
        public static double COMPUTATION_NEW_DELTA(double Min_multiplier, int par_delta_t, int Tx, List<Cl_POINT_MODIFIER> list_POINT_MODIFIER)
        {
            int i = 0;
            // This initial value is always overwritten before the return inside the try; it only
            // sets the type and scale of the result.
            double Tx_new = System.Convert.ToDouble(par_delta_t);
            try
            {

            i = 1;            
            int znach = Tx;
            
            //получение максимально возможного time_point
            var vmax = list_POINT_MODIFIER.Max(p => p.propTIME_POINT);
            int max_point = System.Convert.ToInt32(vmax);
            // Times at or past the last point wrap around the curve's length: with max_point 7200,
            // Tx 9000 becomes 1800, and Tx 7200 becomes 0. After this step znach is below
            // max_point whenever max_point is positive. A max_point of 0 divides by zero and ends
            // in the catch. An empty list makes Max throw and also ends there.
            if (Tx >= max_point)
            {
                int div_1 = Tx / max_point;
                znach = Tx - max_point * div_1;
            }

            // до первой точки - от значения последней точки, как при повторе интервала
            Cl_POINT_MODIFIER mod_last = list_POINT_MODIFIER.LastOrDefault(a => a.propTIME_POINT <= znach)
                ?? new Cl_POINT_MODIFIER { propVALUE_POINT = list_POINT_MODIFIER.Last(a => a.propTIME_POINT == max_point).propVALUE_POINT };
            Int64 time_fix = mod_last.propTIME_POINT;
            double value_fix = mod_last.propVALUE_POINT;            

            // Because znach is below max_point, the point at max_point always qualifies, so First
            // finds a point whenever max_point is positive. Both this search and the previous one
            // assume the list is in ascending time order, as the procedure returns it, so that
            // they give the neighbours of znach.
            Cl_POINT_MODIFIER mod_next = list_POINT_MODIFIER.First(a => a.propTIME_POINT > znach);
            Int64 time_next = mod_next.propTIME_POINT;
            double value_next = mod_next.propVALUE_POINT;

            // The value is interpolated on the straight line between the two neighbours. For
            // neighbours (0, 1.0) and (3600, 2.0) at znach 1800, the increase is 1.0 over 3600 s,
            // scaled by 1800 s, giving 1.5.
            double value_bet = value_next - value_fix;
            double time_bet = System.Convert.ToDouble(time_next) - System.Convert.ToDouble(time_fix);

            double time_X = System.Convert.ToDouble(znach) - System.Convert.ToDouble(time_fix);

            // линейная интерполяция значения
            double new_value = value_fix + (value_bet / time_bet * time_X);
            
            // Min_multiplier is a floor on the divisor. An interpolated value of 0.2 with a floor
            // of 0.5 divides by 0.5, so par_delta_t = 60 gives 120 instead of 300. A positive
            // floor also rules out dividing by zero or by a negative value.
            if (new_value > Min_multiplier) Tx_new = System.Convert.ToDouble(par_delta_t) / new_value;
            else   Tx_new = System.Convert.ToDouble(par_delta_t) / Min_multiplier;
            return Tx_new;
            }
            catch (Exception ex1)
            {
                // All exceptions are caught here, not only SqlException, and i is always 1 at this
                // point. Callers therefore see one ApplicationException prefixed
                // "COMPUTATION_NEW_DELTA: 1 error.>>" for an empty list, a division by zero or any
                // other failure.
                string message = System.Convert.ToString(i);
                throw new System.ApplicationException("COMPUTATION_NEW_DELTA: " + message + " error.>>" + ex1.Message);
            }
        }//конец метода
        
    }// конец класса
}// конец пространства имён
