/*
 * Builds process models for a simulation from database data and writes them out as XML or text.
 * One part reads the business objects and connections of one process. It numbers each distinct
 * object from 1 in a Hashtable, writes a key listing and a 0/1 adjacency matrix to text files
 * under D:\11, and walks that matrix from a start vertex. Three layered builders read every
 * process with its role, plus the start and finish events of all processes. They place the
 * processes started by one input event in layer 1, then add one layer per round of processes
 * started by the previous layer's out events; a process already placed is not added again in later
 * layers. The remaining methods call stored procedures, each on its own connection, and return
 * either an output parameter or rows packed into '='- and '$'-separated strings.
 */
using System.Windows.Forms;
using System.Xml.Linq;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System;

namespace GaldaZa
{
    /// <summary>
    /// Holds no instance state: every method is static, takes the connection string as a parameter
    /// and keeps all working data in locals, so the methods can be called in any order.
    /// </summary>
    public class CL_GRAPH_PROC
    {
        #region ==================== Constants and Definitions ====================
        /// <summary>
        /// WM_USER (0x400) is the first Win32 message number free for private use. The three
        /// messages below are offsets 200, 201 and 202 from it, that is 0x4C8, 0x4C9 and 0x4CA
        /// (1224, 1225 and 1226).
        /// </summary>
        public const int WM_USER = 0x400;
        public const int WM_Startup_Proc = WM_USER + 200;
        public const int WM_Start_Proc = WM_USER + 201;
        public const int WM_Fin_Proc = WM_USER + 202;
        #endregion // Constants and Definitions

        /// <summary>
        /// Win32 interop: FindWindow returns the handle of a top-level window matching a class name
        /// or a title (either may be null to match any), or IntPtr.Zero when no window matches.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindow", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindow(string className, string windowName);

        /// <summary>
        /// PostMessage puts msg with its wParam/lParam into the target window's message queue and
        /// returns without waiting for it to be handled. Paired with FindWindow, it lets a window
        /// be sent the WM_*_Proc codes above.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "PostMessage", CharSet = CharSet.Auto)]
        public static extern IntPtr PostMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        //Функция построения матрицы смежности процесса
        public static int FormAdjacencyMatrixProc(string connectionString, Int64 IdCurrentProc)
        {
            // nError records the stage reached (1 = reading edges) and goes into the
            // ApplicationException text if SQL fails. nRes is never changed after this, so the
            // method returns 0 whenever it does not throw.
            int nError = 0;
            int nRes = 0;
            // Vertex numbers are collected further down: objects of type 6 or 7 go into
            // lNumVertexEnd and objects of type 4 or 5 into lNumVertexStart. Only the first entry
            // of lNumVertexStart is read, as the origin of the matrix walk.
            List<Int32> lNumVertexStart = new List<Int32>();
            List<Int32> lNumVertexEnd = new List<Int32>();

            //Общий список БО и людей
            Cl_RollBO clRollBO = new Cl_RollBO(connectionString);
            // Each object ID in this list must occur exactly once for the Single() lookups below.
            // A repeated ID still gets only one vertex number, but it then makes Single() throw
            // InvalidOperationException when the key listing is written.
            List <Cl_Name_Id_Kod_Sygn> lElement = clRollBO.ReadRollBO_ADD(IdCurrentProc);

            //Хэш таблица с ключами БО и нумерацией для них строк матрицы смежности
            Hashtable hashProc = new Hashtable();
            // iV counts distinct object IDs and doubles as the last vertex number assigned.
            // Numbering starts at 1, so row and column 0 of the matrix belong to no object.
            int iV = 0;

            // Example: IDs 501, 507, 501 in that order map 501 to 1 and 507 to 2. The repeat is
            // skipped, and iV ends at 2.
            foreach (Cl_Name_Id_Kod_Sygn el in lElement)
            {
                Int64 IdP = el.propID_BO;
                if (!hashProc.ContainsKey(IdP))
                {
                    iV++;
                    hashProc.Add(IdP, iV);
                }
            }
            //Запись отпечатка в файл
            ICollection c = hashProc.Keys;
            // CreateDirectory does nothing if D:\11 already exists. Both text files written by
            // this method go there, and StreamWriter(path) overwrites them on each call.
            Directory.CreateDirectory("D:\\11");
            using (StreamWriter sw = new StreamWriter("D:\\11\\HB_BO.txt"))
            {
                foreach (Int64 lnKey in c)
                {
                    string sID_P = Convert.ToString(lnKey);
                    int nP = (Int32)hashProc[lnKey];
                    //Вычитка из общего списка идентификатора объекта
                    Cl_Name_Id_Kod_Sygn res = lElement.Where(elNameId => elNameId.propID_BO == lnKey).Single();
                    //Вычитка наименования БО
                    string sNameBO = res.propNAME_BO;
                    // Line format is object ID, vertex number and name. For example, object 501
                    // with vertex 1 gives "501: 1 : " followed by its name.
                    sw.WriteLine(sID_P + ": " + Convert.ToString(nP) + " : " + sNameBO);
                }
            }

            //Формирование списка типов бизнес объектов для модели
            List<Cl_BO_for_Model> lBO_for_Model = new List<Cl_BO_for_Model>();
            // Builds one model entry per distinct object ID. Each entry copies the name, type code
            // and propSYGN_Y value from that object's single source row.
            Cl_BO_for_Model ClBO_for_Model;
            foreach (Int64 lnKey in c)
            {
                //Вычитка дескриптивного содержания БП
                Cl_Name_Id_Kod_Sygn res = lElement.Where(elNameId => elNameId.propID_BO == lnKey).Single();

                ClBO_for_Model = new Cl_BO_for_Model();
                ClBO_for_Model.propNAME_BO = res.propNAME_BO;
                ClBO_for_Model.propID_BO = lnKey;
                ClBO_for_Model.propKOD_TYPE_BO = res.propKOD_TYPE_BO;
                ClBO_for_Model.propSYGN_Y = res.propSYGN_Y;
                lBO_for_Model.Add(ClBO_for_Model);
            }

            //Матрица
            int I = iV + 1;
            int[,] matrS = new int[I, I];
            // C# already creates int arrays filled with zeros; this loop writes the same zeros
            // again.
            for (int i = 0; i < I; i++)
            {
                for (int j = 0; j < I; j++)
                {
                    matrS[i, j] = 0;
                }
            }

            //Вычитка ребер графа и внесение в матрицу значений
            try
            {
                // From here on, a SqlException is reported with stage 1 in its message.
                nError = 1;
                // The inner finally closes the connection even when opening it or reading from it
                // throws. The reader is closed explicitly only on the normal path.
                SqlConnection con = new SqlConnection(connectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_READ_DATA_CONNECTION", con);
                cmd.CommandType = CommandType.StoredProcedure;
                // The process ID is passed as a BigInt parameter, and the procedure returns one
                // row per connection between objects of that process.
                cmd.Parameters.Add(new SqlParameter("@parID_BP", System.Data.SqlDbType.BigInt, 8));
                cmd.Parameters["@parID_BP"].Value = IdCurrentProc;
                try
                {
                    con.Open();
                    SqlDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        // Only columns 2 and 3 (parent and child object IDs) change the matrix.
                        // GetInt64/GetInt32 throw if a column holds NULL or has a different SQL
                        // type.
                        string sID_CONNECTION = Convert.ToString(reader.GetInt64(0));
                        string sKOD_CONNECTION = Convert.ToString(reader.GetInt32(1));
                        Int64 ID_PARENT = reader.GetInt64(2);
                        Int64 ID_CHILD = reader.GetInt64(3);
                        string sKOD_TYPE_OBJECT_FROM = Convert.ToString(reader.GetInt32(4));
                        int PARENT, CHILD;
                        // Both ends of an edge must be objects numbered from the object list. A
                        // missing key makes the Hashtable return null, and the unboxing cast then
                        // throws NullReferenceException, which the SqlException handler does not
                        // catch.
                        PARENT = (Int32)hashProc[ID_PARENT];
                        CHILD = (Int32)hashProc[ID_CHILD];
                        // Edges are directed: only [parent, child] is set, and a repeated edge
                        // simply sets 1 again. Example: with 501 mapped to 1 and 507 to 2, an edge
                        // 501->507 sets matrS[1,2] = 1.
                        matrS[PARENT, CHILD] = 1;

                    }
                    reader.Close();
                }
                finally
                {
                    con.Close();
                }
                string str = "";
                using (StreamWriter sw = new StreamWriter("D:\\11\\AdjacencyMatrix.txt"))
                {
                    for (int i = 0; i < I; i++)
                    {
                        str = "";
                        for (int j = 0; j < I; j++)
                        {
                            // Example with 2 objects (I = 3) and edge 1->2: the lines are "012",
                            // "001", "000". From column 10 onward, the header's multi-digit
                            // indices run together.
                            if (i == 0)
                            {
                                str += Convert.ToString(j);
                            }
                            else
                            {
                                str += Convert.ToString(matrS[i, j]);
                            }
                        }
                        sw.WriteLine(str);
                    }
                }

                //Вычитка номеров вершин графа для стартовых и конечных БО-проц (тип 6,7)
                var elStart = lElement.Where(elNameId => elNameId.propKOD_TYPE_BO == 6 || elNameId.propKOD_TYPE_BO == 7);
                foreach (var elSt in elStart)
                {
                    Int64 lnKey = elSt.propID_BO;
                    iV = (Int32)hashProc[lnKey];
                    lNumVertexEnd.Add(iV);
                }
                //Вычитка номеров вершин графа для стартовых и конечных БО-событий (тип 4,5)
                var elFinish = lElement.Where(elNameId => elNameId.propKOD_TYPE_BO == 4 || elNameId.propKOD_TYPE_BO == 5);
                foreach (var elFin in elFinish)
                {
                    Int64 lnKey = elFin.propID_BO;
                    iV = (Int32)hashProc[lnKey];
                    lNumVertexStart.Add(iV);
                }

                //Вычитка матрицы смежности

                int iSt = lNumVertexStart.Count > 0 ? lNumVertexStart[0] : 0;
                // Greedy walk: each pass scans the row of VertX and moves to every unvisited
                // successor it meets, carrying on the scan from the same column in the new
                // vertex's row. It stops after a pass with no move. Example: edges 1->2, 1->3,
                // 2->3 starting at 1. At j = 2 the walk moves to 2. At j = 3 it reads row 2 and
                // moves to 3. The next pass, from 3, finds nothing and flag stays 0.
                int ind = 0, VertX = iSt, flag = 1;
                // visited has one slot per matrix row, so every vertex index 0..I-1 is valid.
                // Marking a vertex before leaving it prevents cycles from looping forever.
                bool[] visited = new bool[I];
                visited[iSt] = true;
                while (flag == 1)
                {
                    flag = 0;
                    for (int j = 0; j < I; j++)
                    {
                        ind = matrS[VertX, j];
                        if (ind == 1 && !visited[j])
                        {
                            VertX = j;
                            visited[j] = true;
                            flag = 1;
                        }
                    }

                }
            }
            catch (SqlException SqlExc)
            {
                string sIndError = Convert.ToString(nError);
                throw new System.ApplicationException("GetDataConnection: " + sIndError + " error.>>" + SqlExc.Message);
            }
            return nRes;
        }

        //Функция чтения наименования объекта
        public static string GetNameEvent(string connectionString, Int64 IdCurrentProc, Int64 IdEvent)
        {
            // Looks up a name by process ID and object ID through an output parameter. The
            // procedure runs with ExecuteNonQuery, so any rows it might return are ignored; only
            // the output value is read.
            string sNameDataSet = "";
            SqlConnection con = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_NAME_EVENT_BY_ID", con);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@parFK_ID_BP", System.Data.SqlDbType.BigInt, 8));
            cmd.Parameters["@parFK_ID_BP"].Value = IdCurrentProc;
            //БО на входе или выходе из модели
            cmd.Parameters.Add(new SqlParameter("@parID_BO", System.Data.SqlDbType.BigInt, 8));
            cmd.Parameters["@parID_BO"].Value = IdEvent;
            // Output VarChar(500) parameter: after execution, its Value holds what the procedure
            // assigned to @parNAME_EVENT.
            cmd.Parameters.Add(new SqlParameter("@parNAME_EVENT", System.Data.SqlDbType.VarChar, 500, ParameterDirection.Output, false, 0, 0, "NAME_EVENT", DataRowVersion.Default, null));
            try
            {
                con.Open();
                cmd.ExecuteNonQuery();
            }
            catch (SqlException SqlExc)
            {
                // A SqlException from opening or executing becomes an ApplicationException. The
                // finally block still closes the connection before the new exception leaves the
                // method.
                throw new System.ApplicationException("GetNameEvent error. " + SqlExc.Message);
            }
            finally
            {
                con.Close();
            }
            // The value is read after the connection is closed; output values stay stored in the
            // parameter object. If the procedure leaves the output NULL, Value is DBNull.Value and
            // the (string) cast throws InvalidCastException.
            sNameDataSet = (string)cmd.Parameters["@parNAME_EVENT"].Value;
            return sNameDataSet;
        }

        //Функция чтения наименования объекта
        public static string GetNameEventByIdEvent(string connectionString, Int64 IdEvent)
        {
            // Same output-parameter lookup as GetNameEvent, but keyed only by the object ID with
            // no process ID. It uses the same error message text.
            string sNameDataSet = "";
            SqlConnection con = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_NAME_EVENT_BY_ID_EVENT", con);
            cmd.CommandType = CommandType.StoredProcedure;
            //БО на входе или выходе из модели
            cmd.Parameters.Add(new SqlParameter("@parID_BO", System.Data.SqlDbType.BigInt, 8));
            cmd.Parameters["@parID_BO"].Value = IdEvent;
            // This also returns at most 500 characters, since that is the declared size of the
            // output parameter.
            cmd.Parameters.Add(new SqlParameter("@parNAME_EVENT", System.Data.SqlDbType.VarChar, 500, ParameterDirection.Output, false, 0, 0, "NAME_EVENT", DataRowVersion.Default, null));
            try
            {
                con.Open();
                cmd.ExecuteNonQuery();
            }
            catch (SqlException SqlExc)
            {
                throw new System.ApplicationException("GetNameEvent error. " + SqlExc.Message);
            }
            finally
            {
                con.Close();
            }
            // As in GetNameEvent, a NULL output makes this cast throw InvalidCastException instead
            // of returning an empty string.
            sNameDataSet = (string)cmd.Parameters["@parNAME_EVENT"].Value;
            return sNameDataSet;
        }
        //Функция чтения наименования объекта
        public static string GetNameEventSubprocess(string connectionString, Int64 IdCurrentProc, Int64 IdEvent)
        {
            // Same pattern as GetNameEvent with a third procedure. The procedure name is written
            // in square brackets, which SQL Server accepts as a quoted identifier.
            string sNameDataSet = "";
            SqlConnection con = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand("[valtavanSP_GET_NAME_EVENT_BY_ID_FOR_SUBPROCESS]", con);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@parFK_ID_BP", System.Data.SqlDbType.BigInt, 8));
            cmd.Parameters["@parFK_ID_BP"].Value = IdCurrentProc;
            //БО на входе или выходе из модели
            cmd.Parameters.Add(new SqlParameter("@parID_BO", System.Data.SqlDbType.BigInt, 8));
            cmd.Parameters["@parID_BO"].Value = IdEvent;
            cmd.Parameters.Add(new SqlParameter("@parNAME_EVENT", System.Data.SqlDbType.VarChar, 500, ParameterDirection.Output, false, 0, 0, "NAME_EVENT", DataRowVersion.Default, null));
            try
            {
                con.Open();
                cmd.ExecuteNonQuery();
            }
            catch (SqlException SqlExc)
            {
                throw new System.ApplicationException("GetNameEvent error. " + SqlExc.Message);
            }
            finally
            {
                con.Close();
            }
            // A NULL output makes this cast throw InvalidCastException, as in the other two name
            // lookups.
            sNameDataSet = (string)cmd.Parameters["@parNAME_EVENT"].Value;
            return sNameDataSet;
        }
        //Функция формирует начальный процесс по определенному событию
        public static Int64 BUILD_PROCESS_BY_EVENT_FOR_MODEL(string pConnectionString, Int64 pID_BP, Int64 pID_BOperation)
        {
            // nError is the stage reported on SqlException. nLayers is the number of the layer
            // being expanded, j is the next layer's number, and nRes is returned as 0 on success.
            int nError = 0;
            int nLayers = 0, nRes = 0, j = 0;
            string sLayers = "", sXML_PROCESS = "";
            //Наименование входного события
            string inputEventName = GetNameEvent(pConnectionString, pID_BP, pID_BOperation);
            //Процессы на первом уровне
            XElement xLayerFirst;
            //Следующий уровень процессов
            XElement xLayerSec;
            //Совокупность процессов
            List<Int64> lIdProcFirst = new List<Int64>();
            List<Int64> lIdProcSec;
            try
            {
                //Вычитка процессов из БД
                nError = 1;
                // Three full reads cover all processes: each process with its role, and the start
                // and finish events of every process. All later matching is done in memory on
                // these three lists.
                List<Cl_NameProc_IdP_NamePost_IdR> xlProcList = ReadBD.GET_LIST_BP_WITH_POST(pConnectionString);
                //Чтение стартовых событий по процессам
                List<CL_PROC_EVENT_ID> xlProcStartEvent = ReadBD.GET_LIST_PROC_START_EVENT_WITH_ID(pConnectionString);
                //Чтение конечных событий по процессам
                List<CL_PROC_EVENT_ID> xlProcFinEvent = ReadBD.GET_LIST_PROC_FIN_EVENT_WITH_ID(pConnectionString);

                //Заполнить хэш-таблицу для использования uid для событий inout
                Hashtable htProcEvent = new Hashtable();
                int kod_ProcEvent = 0;
                foreach (CL_PROC_EVENT_ID clProcEvent in xlProcStartEvent)
                {
                    string sEvent = clProcEvent.propEVENT;
                    if (!htProcEvent.ContainsKey(sEvent))
                    {
                        kod_ProcEvent++;
                        htProcEvent.Add(sEvent, kod_ProcEvent);
                    }
                }
                foreach (CL_PROC_EVENT_ID clProcEvent in xlProcFinEvent)
                {
                    string sEvent = clProcEvent.propEVENT;
                    if (!htProcEvent.ContainsKey(sEvent))
                    {
                        kod_ProcEvent++;
                        htProcEvent.Add(sEvent, kod_ProcEvent);
                    }
                }
                //Первый уровень процессов
                //Пишется в маркированный процесс
                string sRootLayerEmp = "<vroot><layer id=\"1\"></layer></vroot>";
                // Parsing the template and then calling RemoveAll leaves an empty vroot element.
                // Layers are appended to it in order 1, 2, 3, and so on.
                XElement xRootLayerEmp = XElement.Parse(sRootLayerEmp);
                xRootLayerEmp.RemoveAll();
                // IdProcFinded lists every placed process ID as '=id' pieces, for example '=12=7'.
                // Membership is tested by searching for '=id=' in this string with a trailing '='
                // added, so ID 1 does not match inside 12.
                string IdProcFinded = "";
                int nLay = 0;
                nLay++;
                sLayers = Convert.ToString(nLay);
                xLayerFirst = new XElement("layer", new XAttribute("id", sLayers));
                //Формирование 1-го уровня по процессам, запускаемым входным событием
                var eProc = xlProcStartEvent.Where(item_s => item_s.propEVENT == inputEventName);
                foreach (var item in eProc)
                {
                    long vIdProc = item.propIdProc;
                    string sIdProc = Convert.ToString(vIdProc);
                    // Single() throws InvalidOperationException if the process is missing from the
                    // process list or appears in it more than once.
                    var sInfProc = xlProcList.Where(el_P => el_P.propIdProc == vIdProc).Single();
                    string sNameProc = sInfProc.propNameProc;
                    string sNamePost = sInfProc.propNamePost;
                    Int64 idRoot = sInfProc.propIdProc;
                    string sIdRoot = Convert.ToString(idRoot);
                    Int64 idPost = sInfProc.propIdPost;
                    string sIdPost = Convert.ToString(idPost);
                    // proc element: Name is the process name, id the process ID, Role the post
                    // name and idRole the post ID.
                    xLayerFirst.Add(new XElement("proc",
                        new XAttribute("Name", sNameProc), new XAttribute("id", sIdRoot), new XAttribute("Role", sNamePost), new XAttribute("idRole", sIdPost)));
                    lIdProcFirst.Add(vIdProc);
                    IdProcFinded = IdProcFinded + "=" + sIdProc;
                }

                //разметка процесса входными событиями
                foreach (CL_PROC_EVENT_ID editEventStart in xlProcStartEvent)
                {
                    long IdStartProcForEvent = editEventStart.propIdProc;
                    string sIdP = Convert.ToString(IdStartProcForEvent);
                    string vEventName = editEventStart.propEVENT;

                    //Фильтрация по набору процессов
                    long vID_EVENT = editEventStart.propID_EVENT;
                    int vKOD_TYPE_BO = editEventStart.propKOD_TYPE_BO;
                    string sKOD_TYPE_BO = Convert.ToString(vKOD_TYPE_BO);
                    var res3 = lIdProcFirst.Where(procElem => procElem == IdStartProcForEvent);
                    int nQuantProc = res3.Count();
                    // A count above 0 means the event's process is in layer 1.
                    if (nQuantProc > 0)
                    {
                        string sEventId = Convert.ToString(vID_EVENT);
                        // Every event name here came from the lists that filled htProcEvent, so
                        // the lookup finds a code and the unboxing cast succeeds.
                        string sKODPROCEVENT = Convert.ToString((int)htProcEvent[vEventName]);

                        // event element: idp is the owning process, id the event ID, type is in or
                        // out, kind is the object type code and h_kod the shared name code.
                        xLayerFirst.Add(new XElement("event",
                                    new XAttribute("Name", vEventName), new XAttribute("idp", sIdP), new XAttribute("id", sEventId), new XAttribute("type", "in"), new XAttribute("kind", sKOD_TYPE_BO), new XAttribute("h_kod", sKODPROCEVENT)));
                    }
                }
                //разметка процесса выходными событиями
                foreach (CL_PROC_EVENT_ID editEventFin in xlProcFinEvent)
                {
                    long IdFinProcForEvent = editEventFin.propIdProc;
                    string sIdP = Convert.ToString(IdFinProcForEvent);
                    string vEventName = editEventFin.propEVENT;
                    long vID_EVENT = editEventFin.propID_EVENT;
                    int vKOD_TYPE_BO = editEventFin.propKOD_TYPE_BO;
                    string sKOD_TYPE_BO = Convert.ToString(vKOD_TYPE_BO);
                    //Фильтрация по набору процессов
                    var res4 = lIdProcFirst.Where(procElem => procElem == IdFinProcForEvent);
                    int nQuantProc = res4.Count();
                    if (nQuantProc > 0)
                    {
                        string sEventId = Convert.ToString(vID_EVENT);
                        string sKODPROCEVENT = Convert.ToString((int)htProcEvent[vEventName]);
                        xLayerFirst.Add(new XElement("event",
                                    new XAttribute("Name", vEventName), new XAttribute("idp", sIdP), new XAttribute("id", sEventId), new XAttribute("type", "out"), new XAttribute("kind", sKOD_TYPE_BO), new XAttribute("h_kod", sKODPROCEVENT)));

                    }
                }

                xRootLayerEmp.Add(xLayerFirst);

                //Формирование последующих уровней по выходным событиям найденных процессов
                nLayers = 0;
                int nFlag = 1;

                // The loop always ends: each pass that continues adds at least one process not yet
                // in IdProcFinded, and the process list is finite.
                while (nFlag == 1)
                {
                    nLayers++;
                    sLayers = Convert.ToString(nLayers);

                    // Single() needs exactly one layer with this id. A layer is attached only when
                    // its pass added a process, so layer nLayers exists for every pass that runs.
                    var xLayerSecRez = xRootLayerEmp.Descendants("layer").Where(elProcLayer => (string)elProcLayer.Attribute("id") == sLayers).Single();
                    j = nLayers + 1;
                    string sLayerSec = Convert.ToString(j);
                    // The next layer is built detached and attached to the root only at the end of
                    // the pass.
                    xLayerSec = new XElement("layer", new XAttribute("id", sLayerSec));

                    nFlag = 0;

                    //Вычитка выходных событий
                    var eventOut = xLayerSecRez.Descendants("event").Where(el => (string)el.Attribute("type") == "out");
                    // Out events are handled one at a time. A process started by two out events of
                    // the same layer is still placed only once, because the first placement adds
                    // it to IdProcFinded.
                    foreach (XElement editEvent in eventOut)
                    {
                        string VixEventName = editEvent.Attribute("Name").Value;
                        lIdProcSec = new List<Int64>();
                        //Выборка процессов, запускаемых текущим выходным событием
                        var res1 = xlProcStartEvent.Where(item_sL => item_sL.propEVENT == VixEventName);
                        foreach (CL_PROC_EVENT_ID el in res1)
                        {
                            Int64 vIdProcL = el.propIdProc;
                            string sVIdProcL = Convert.ToString(vIdProcL);
                            string sProcReplaceCheck = "=" + sVIdProcL + "=";
                            // Example: IdProcFinded '=12=7' is searched as '=12=7='. Candidate 7
                            // looks for '=7=' and finds it, so it is skipped. Candidate 1 looks
                            // for '=1=', does not find it, and is added.
                            int nPosIndexTable = (IdProcFinded + "=").IndexOf(sProcReplaceCheck);
                            if (nPosIndexTable == -1)
                            {
                                //Формирование следующего уровня
                                var eFirst = xlProcList.Where(el_PL => el_PL.propIdProc == vIdProcL).Single();
                                string sNameProc = eFirst.propNameProc;
                                string sNamePost = eFirst.propNamePost;
                                Int64 idRoot = eFirst.propIdProc;
                                string sIdRoot = Convert.ToString(idRoot);
                                Int64 idPost = eFirst.propIdPost;
                                string sIdPost = Convert.ToString(idPost);
                                xLayerSec.Add(new XElement("proc",
                                     new XAttribute("Name", sNameProc), new XAttribute("id", sIdRoot),
                                     new XAttribute("Role", sNamePost), new XAttribute("idRole", sIdPost)));
                                // lIdProcSec holds only the processes added for this one out
                                // event, so their in and out events are written into the new layer
                                // right after them.
                                lIdProcSec.Add(vIdProcL);
                                IdProcFinded = IdProcFinded + "=" + sVIdProcL;
                                nFlag = 1;
                            }

                        }
                        // Newly added processes get their in and out events by the same scans over
                        // all start and finish events that were used for layer 1.
                        foreach (Int64 el in lIdProcSec)
                        {

                            //разметка процесса входными событиями
                            foreach (CL_PROC_EVENT_ID editEventStart in xlProcStartEvent)
                            {
                                long IdStartProcForEvent = editEventStart.propIdProc;
                                string sIdP = Convert.ToString(IdStartProcForEvent);
                                string vEventName = editEventStart.propEVENT;

                                //Фильтрация по набору процессов
                                long vID_EVENT = editEventStart.propID_EVENT;
                                int vKOD_TYPE_BO = editEventStart.propKOD_TYPE_BO;
                                string sKOD_TYPE_BO = Convert.ToString(vKOD_TYPE_BO);
                                if (IdStartProcForEvent == el)
                                {
                                    string sEventId = Convert.ToString(vID_EVENT);
                                    string sKODPROCEVENT = Convert.ToString((int)htProcEvent[vEventName]);
                                    xLayerSec.Add(new XElement("event",
                                                new XAttribute("Name", vEventName), new XAttribute("idp", sIdP), new XAttribute("id", sEventId), new XAttribute("type", "in"), new XAttribute("kind", sKOD_TYPE_BO), new XAttribute("h_kod", sKODPROCEVENT)));
                                }
                            }

                            //разметка процесса выходными событиями
                            foreach (CL_PROC_EVENT_ID editEventFin in xlProcFinEvent)
                            {
                                long IdFinProcForEvent = editEventFin.propIdProc;
                                string sIdP = Convert.ToString(IdFinProcForEvent);
                                string vEventName = editEventFin.propEVENT;
                                long vID_EVENT = editEventFin.propID_EVENT;
                                int vKOD_TYPE_BO = editEventFin.propKOD_TYPE_BO;
                                string sKOD_TYPE_BO = Convert.ToString(vKOD_TYPE_BO);
                                if (IdFinProcForEvent == el)
                                {
                                    string sEventId = Convert.ToString(vID_EVENT);
                                    string sKODPROCEVENT = Convert.ToString((int)htProcEvent[vEventName]);
                                    xLayerSec.Add(new XElement("event",
                                                new XAttribute("Name", vEventName), new XAttribute("idp", sIdP), new XAttribute("id", sEventId), new XAttribute("type", "out"), new XAttribute("kind", sKOD_TYPE_BO), new XAttribute("h_kod", sKODPROCEVENT)));

                                }
                            }
                        }
                        lIdProcSec = null;
                    }

                    // A pass that added nothing leaves its layer unattached, so the XML ends with
                    // the last layer that gained a process.
                    if (nFlag == 1)
                    {
                        xRootLayerEmp.Add(xLayerSec);
                    }

                }
                // The finished tree has the form vroot > layer id=N > proc and event elements. It
                // is stored under ident 1 through WritePlanProcessModel.
                sXML_PROCESS = xRootLayerEmp.ToString();
                Int64 ident = 1;
                ClWriteRootClass.WritePlanProcessModel(pConnectionString, ident, sXML_PROCESS);

                nRes = 0;
            }
            catch (System.Data.SqlClient.SqlException SqlExc)
            {
                string sIndError = Convert.ToString(nError);
                throw new System.ApplicationException("BUILD_PROCESS_BY_EVENT: " + sIndError + " error.>>" + SqlExc.Message);
            }
            return nRes;
        }

        //Функция формирует выходную информацию для модели по рабочим центрам процессов
        public static Int64 MAKE_OUTPUT_INFORMATION_FOR_MODEL(string pConnectionString, string sXML_PROCESS)
        {
            // Turns a layered process XML into a flat list of work centers, one per proc element,
            // and stores the result under ident 2. nError stays 0, so a SqlException from the
            // write reports stage 0.
            int nError = 0;
            int nRes = 0;
            string sNewXML_PROCESS = "";

            try
            {
                string sRootLayerEmp = "<vroot><layer id=\"1\"></layer></vroot>";
                XElement xRootLayerEmp = XElement.Parse(sRootLayerEmp);
                xRootLayerEmp.RemoveAll();

                //Чтение процессов
                XElement xRootLayerModel = XElement.Parse(sXML_PROCESS);
                // Descendants walks all layers in document order, so a process repeated in the
                // input yields repeated work centers. A missing Name, id, Role or idRole attribute
                // makes .Value throw NullReferenceException.
                var name = xRootLayerModel.Descendants("proc").Select(elProc => elProc);
                foreach (var el in name)
                {
                    string sIdProc = el.Attribute("id").Value;
                    string sNameProc = el.Attribute("Name").Value;
                    string sWCenter = el.Attribute("Role").Value;
                    string sIdWCenter = el.Attribute("idRole").Value;

                    // The work center ID is the process ID with '_1' appended; for example,
                    // process 42 gives '42_1'.
                    string sElCenter = sIdProc + "_1";
                    XElement xCenter = new XElement("wcenter",
                                                        new XAttribute("idwc", sElCenter),
                                                        new XAttribute("Name", sNameProc), 
                                                        new XAttribute("Role", sWCenter),
                                                        new XAttribute("idRole", sIdWCenter), 
                                                        new XAttribute("idp", sIdProc));
                    xRootLayerEmp.Add(xCenter);
                    //Дополнительная агрегация
                    XElement xProc = new XElement("proc",
                        new XAttribute("Name", sNameProc),
                        new XAttribute("Role", sWCenter),
                        new XAttribute("idRole", sIdWCenter), 
                        new XAttribute("id", sIdProc)
                                                  );
                    xCenter.Add(xProc);
                }


                sNewXML_PROCESS = xRootLayerEmp.ToString();
                Int64 ident = 2;
                // Ident 2 keeps this output separate from the layered model that
                // BUILD_PROCESS_BY_EVENT_FOR_MODEL stores under ident 1.
                ClWriteRootClass.WritePlanProcessModel(pConnectionString, ident, sNewXML_PROCESS);

                nRes = 0;
            }
            catch (System.Data.SqlClient.SqlException SqlExc)
            {
                string sIndError = Convert.ToString(nError);
                throw new System.ApplicationException("BUILD_PROCESS_BY_EVENT: " + sIndError + " error.>>" + SqlExc.Message);
            }
            return nRes;
        }

        //Функция формирует начальный процесс по определенному событию
        public static string DYNAMIC_BUILD_PROCESS_BY_EVENT_FOR_MODEL(string pConnectionString, Int64 pID_BP, Int64 pID_BOperation)
        {
            // Builds the same layered XML as BUILD_PROCESS_BY_EVENT_FOR_MODEL, from the same reads
            // and by the same rules. It returns the XML string to the caller instead of storing
            // it.
            int nError = 0;
            int nLayers = 0, j = 0;
            string sLayers = "", sXML_PROCESS = "";
            //Наименование входного события
            string inputEventName = GetNameEvent(pConnectionString, pID_BP, pID_BOperation);
            //Процессы на первом уровне
            XElement xLayerFirst;
            //Следующий уровень процессов
            XElement xLayerSec;
            //Совокупность процессов
            List<Int64> lIdProcFirst = new List<Int64>();
            List<Int64> lIdProcSec;
            try
            {
                //Вычитка процессов из БД
                nError = 1;
                List<Cl_NameProc_IdP_NamePost_IdR> xlProcList = ReadBD.GET_LIST_BP_WITH_POST(pConnectionString);
                //Чтение стартовых событий по процессам
                List<CL_PROC_EVENT_ID> xlProcStartEvent = ReadBD.GET_LIST_PROC_START_EVENT_WITH_ID(pConnectionString);
                //Чтение конечных событий по процессам
                List<CL_PROC_EVENT_ID> xlProcFinEvent = ReadBD.GET_LIST_PROC_FIN_EVENT_WITH_ID(pConnectionString);

                //Заполнить хэш-таблицу для использования uid для событий inout
                Hashtable htProcEvent = new Hashtable();
                // Same name coding as in the stored builder: start-event names first, then new
                // finish-event names, numbered from 1.
                int kod_ProcEvent = 0;
                foreach (CL_PROC_EVENT_ID clProcEvent in xlProcStartEvent)
                {
                    string sEvent = clProcEvent.propEVENT;
                    if (!htProcEvent.ContainsKey(sEvent))
                    {
                        kod_ProcEvent++;
                        htProcEvent.Add(sEvent, kod_ProcEvent);
                    }
                }
                foreach (CL_PROC_EVENT_ID clProcEvent in xlProcFinEvent)
                {
                    string sEvent = clProcEvent.propEVENT;
                    if (!htProcEvent.ContainsKey(sEvent))
                    {
                        kod_ProcEvent++;
                        htProcEvent.Add(sEvent, kod_ProcEvent);
                    }
                }

                //Первый уровень процессов
                //Пишется в маркированный процесс
                string sRootLayerEmp = "<vroot><layer id=\"1\"></layer></vroot>";
                XElement xRootLayerEmp = XElement.Parse(sRootLayerEmp);
                xRootLayerEmp.RemoveAll();
                // IdProcFinded uses the same '=id' format. A process is looked up by searching for
                // '=id=' in the string with a trailing '=' added.
                string IdProcFinded = "";
                int nLay = 0;
                nLay++;
                sLayers = Convert.ToString(nLay);
                xLayerFirst = new XElement("layer", new XAttribute("id", sLayers));
                //Формирование 1-го уровня по процессам, запускаемым входным событием
                var eProc = xlProcStartEvent.Where(item_s => item_s.propEVENT == inputEventName);
                foreach (var item in eProc)
                {
                    long vIdProc = item.propIdProc;
                    string sIdProc = Convert.ToString(vIdProc);
                    var sInfProc = xlProcList.Where(el_P => el_P.propIdProc == vIdProc).Single();
                    string sNameProc = sInfProc.propNameProc;
                    string sNamePost = sInfProc.propNamePost;
                    Int64 idRoot = sInfProc.propIdProc;
                    string sIdRoot = Convert.ToString(idRoot);
                    Int64 idPost = sInfProc.propIdPost;
                    string sIdPost = Convert.ToString(idPost);
                    xLayerFirst.Add(new XElement("proc",
                        new XAttribute("Name", sNameProc), new XAttribute("id", sIdRoot), new XAttribute("Role", sNamePost), new XAttribute("idRole", sIdPost)));
                    lIdProcFirst.Add(vIdProc);
                    IdProcFinded = IdProcFinded + "=" + sIdProc;
                }

                //разметка процесса входными событиями
                foreach (CL_PROC_EVENT_ID editEventStart in xlProcStartEvent)
                {
                    long IdStartProcForEvent = editEventStart.propIdProc;
                    string sIdP = Convert.ToString(IdStartProcForEvent);
                    string vEventName = editEventStart.propEVENT;
                    //Фильтрация по набору процессов
                    long vID_EVENT = editEventStart.propID_EVENT;
                    int vKOD_TYPE_BO = editEventStart.propKOD_TYPE_BO;
                    string sKOD_TYPE_BO = Convert.ToString(vKOD_TYPE_BO);
                    var res3 = lIdProcFirst.Where(procElem => procElem == IdStartProcForEvent);
                    int nQuantProc = res3.Count();                  
                    if (nQuantProc > 0)
                    {
                        string sEventId = Convert.ToString(vID_EVENT);
                        string sKODPROCEVENT = Convert.ToString((int)htProcEvent[vEventName]);                      
                        xLayerFirst.Add(new XElement("event",
                                new XAttribute("Name", vEventName), new XAttribute("idp", sIdP), new XAttribute("id", sEventId), new XAttribute("type", "in"), new XAttribute("kind", sKOD_TYPE_BO), new XAttribute("h_kod", sKODPROCEVENT)));
                    }
                }

                //разметка процесса выходными событиями
                foreach (CL_PROC_EVENT_ID editEventFin in xlProcFinEvent)
                {
                    long IdFinProcForEvent = editEventFin.propIdProc;
                    string sIdP = Convert.ToString(IdFinProcForEvent);
                    string vEventName = editEventFin.propEVENT;
                    long vID_EVENT = editEventFin.propID_EVENT;
                    int vKOD_TYPE_BO = editEventFin.propKOD_TYPE_BO;
                    string sKOD_TYPE_BO = Convert.ToString(vKOD_TYPE_BO);
                    //Фильтрация по набору процессов
                    var res4 = lIdProcFirst.Where(procElem => procElem == IdFinProcForEvent);
                    int nQuantProc = res4.Count();
                    if (nQuantProc > 0)
                    {
                        string sEventId = Convert.ToString(vID_EVENT);
                        string sKODPROCEVENT = Convert.ToString((int)htProcEvent[vEventName]);
                        xLayerFirst.Add(new XElement("event",
                                    new XAttribute("Name", vEventName), new XAttribute("idp", sIdP), new XAttribute("id", sEventId), new XAttribute("type", "out"), new XAttribute("kind", sKOD_TYPE_BO), new XAttribute("h_kod", sKODPROCEVENT)));

                    }
                }
                xRootLayerEmp.Add(xLayerFirst);

                //Формирование последующих уровней по выходным событиям найденных процессов
                int nFlag = 1;
                // nLayers starts at 0 from its declaration, so the first pass reads layer 1. A
                // pass ends the loop when it adds no process.
                while (nFlag == 1)
                {
                    nLayers++;
                    sLayers = Convert.ToString(nLayers);

                    // The layer being expanded always exists, because layers are attached only
                    // after a pass that added something.
                    var xLayerSecRez = xRootLayerEmp.Descendants("layer").Where(elProcLayer => (string)elProcLayer.Attribute("id") == sLayers).Single();
                    j = nLayers + 1;
                    string sLayerSec = Convert.ToString(j);
                    xLayerSec = new XElement("layer", new XAttribute("id", sLayerSec));

                    nFlag = 0;
                    //Вычитка выходных событий
                    var eventOut = xLayerSecRez.Descendants("event").Where(el => (string)el.Attribute("type") == "out");
                    foreach (XElement editEvent in eventOut)
                    {
                        string VixEventName = editEvent.Attribute("Name").Value;
                        lIdProcSec = new List<Int64>();
                        //Выборка процессов, запускаемых текущим выходным событием
                        var res1 = xlProcStartEvent.Where(item_sL => item_sL.propEVENT == VixEventName);
                        foreach (CL_PROC_EVENT_ID el in res1)
                        {
                            Int64 vIdProcL = el.propIdProc;
                            string sVIdProcL = Convert.ToString(vIdProcL);
                            string sProcReplaceCheck = "=" + sVIdProcL + "=";
                            // Example: with '=5=9' placed, candidate 9 matches '=9=' in '=5=9='
                            // and is skipped, while candidate 59 is not matched and gets added.
                            int nPosIndexTable = (IdProcFinded + "=").IndexOf(sProcReplaceCheck);
                            if (nPosIndexTable == -1)
                            {
                                //Формирование следующего уровня
                                var eFirst = xlProcList.Where(el_PL => el_PL.propIdProc == vIdProcL).Single();
                                string sNameProc = eFirst.propNameProc;
                                string sNamePost = eFirst.propNamePost;
                                Int64 idRoot = eFirst.propIdProc;
                                string sIdRoot = Convert.ToString(idRoot);
                                Int64 idPost = eFirst.propIdPost;
                                string sIdPost = Convert.ToString(idPost);
                                xLayerSec.Add(new XElement("proc",
                                     new XAttribute("Name", sNameProc), new XAttribute("id", sIdRoot), 
                                     new XAttribute("Role", sNamePost), new XAttribute("idRole", sIdPost)));
                                lIdProcSec.Add(vIdProcL);
                                IdProcFinded = IdProcFinded + "=" + sVIdProcL;
                                nFlag = 1;
                            }
                        }

                        // Each process added for this out event is followed by its in and out
                        // events, which are taken from the full start and finish lists.
                        foreach (Int64 el in lIdProcSec)
                        {
                            //разметка процесса входными событиями
                            foreach (CL_PROC_EVENT_ID editEventStart in xlProcStartEvent)
                            {
                                long IdStartProcForEvent = editEventStart.propIdProc;
                                string sIdP = Convert.ToString(IdStartProcForEvent);
                                string vEventName = editEventStart.propEVENT;
                                //Фильтрация по набору процессов
                                long vID_EVENT = editEventStart.propID_EVENT;
                                int vKOD_TYPE_BO = editEventStart.propKOD_TYPE_BO;
                                string sKOD_TYPE_BO = Convert.ToString(vKOD_TYPE_BO);
                                if (IdStartProcForEvent == el)
                                {
                                    string sEventId = Convert.ToString(vID_EVENT);
                                    string sKODPROCEVENT = Convert.ToString((int)htProcEvent[vEventName]);
                                    xLayerSec.Add(new XElement("event",
                                                new XAttribute("Name", vEventName), new XAttribute("idp", sIdP), new XAttribute("id", sEventId), new XAttribute("type", "in"), new XAttribute("kind", sKOD_TYPE_BO), new XAttribute("h_kod", sKODPROCEVENT)));
                                }
                            }

                            //разметка процесса выходными событиями
                            foreach (CL_PROC_EVENT_ID editEventFin in xlProcFinEvent)
                            {
                                long IdFinProcForEvent = editEventFin.propIdProc;
                                string sIdP = Convert.ToString(IdFinProcForEvent);
                                string vEventName = editEventFin.propEVENT;
                                long vID_EVENT = editEventFin.propID_EVENT;
                                int vKOD_TYPE_BO = editEventFin.propKOD_TYPE_BO;
                                string sKOD_TYPE_BO = Convert.ToString(vKOD_TYPE_BO);
                                if (IdFinProcForEvent == el)
                                {
                                    string sEventId = Convert.ToString(vID_EVENT);
                                    string sKODPROCEVENT = Convert.ToString((int)htProcEvent[vEventName]);
                                    xLayerSec.Add(new XElement("event",
                                                new XAttribute("Name", vEventName), new XAttribute("idp", sIdP), new XAttribute("id", sEventId), new XAttribute("type", "out"), new XAttribute("kind", sKOD_TYPE_BO), new XAttribute("h_kod", sKODPROCEVENT)));
                                }
                            }
                        }
                        lIdProcSec = null;
                    }

                    if (nFlag == 1)
                    {
                        xRootLayerEmp.Add(xLayerSec);
                    }
                }
                // The result is returned without being written to the database; a SqlException
                // from the three reads is rewrapped below with stage 1.
                sXML_PROCESS = xRootLayerEmp.ToString();
                return sXML_PROCESS;
            }
            catch (System.Data.SqlClient.SqlException SqlExc)
            {
                string sIndError = Convert.ToString(nError);
                throw new System.ApplicationException("DYNAMIC_BUILD_PROCESS_BY_EVENT: " + sIndError + " error.>>" + SqlExc.Message);
            }
        }

        /// <summary>
        /// Layered builder variant: proc elements also carry the process type (propTypeBP) as a
        /// 'type' attribute. Before building each next layer, it counts the out-event targets not
        /// yet placed. Only the input event ID is used to fetch the name; the matching itself is by
        /// name.
        /// </summary>
        public static string DYNAMIC_BUILD_PROCESS_FROM_EVENT(string pConnectionString, Int64 pID_BP, Int64 ID_INPUT_EVENT)
        {
            int nError = 0;
            int nLayer = 0, j = 0;
            string sLayers = "", sLayerSec = "", sXML_PROCESS = "";
            Int64 ID_INPUT_EV = ID_INPUT_EVENT;
            string sID_INPUT_EVENT = Convert.ToString(ID_INPUT_EV);
            //Чтение наименования входного события
            string inputEventName = GetNameEvent(pConnectionString, pID_BP, ID_INPUT_EVENT);
            //Процессы на первом уровне
            XElement xLayerFirst;
            //Следующий уровень процессов
            XElement xLayerSec;
            //Совокупность процессов
            List<Int64> lIdProcFirst;
            List<Int64> lIdProcSec;
            try
            {
                //Вычитка процессов из БД
                nError = 1;
                List<Cl_NameProc_IdP_NamePost_IdR> xlProcList = ReadBD.GET_LIST_BP_WITH_POST(pConnectionString);
                //Чтение стартовых событий по процессам
                List<CL_PROC_EVENT_ID> xlProcStartEvent = ReadBD.GET_LIST_PROC_START_EVENT_WITH_ID(pConnectionString);
                //Чтение конечных событий по процессам
                List<CL_PROC_EVENT_ID> xlProcFinEvent = ReadBD.GET_LIST_PROC_FIN_EVENT_WITH_ID(pConnectionString);
                //Заполнить хэш-таблицу для использования uid для событий inout
                Hashtable htProcEvent = new Hashtable();
                int kod_ProcEvent = 0;
                foreach (CL_PROC_EVENT_ID clProcEvent in xlProcStartEvent)
                {
                    string sEvent = clProcEvent.propEVENT;
                    if (!htProcEvent.ContainsKey(sEvent))
                    {
                        kod_ProcEvent++;
                        htProcEvent.Add(sEvent, kod_ProcEvent);
                    }
                }
                foreach (CL_PROC_EVENT_ID clProcEvent in xlProcFinEvent)
                {
                    string sEvent = clProcEvent.propEVENT;
                    if (!htProcEvent.ContainsKey(sEvent))
                    {
                        kod_ProcEvent++;
                        htProcEvent.Add(sEvent, kod_ProcEvent);
                    }
                }

                //Создать корневой элемент
                string sRootLayerEmp = "<vroot><layer id=\"1\"></layer></vroot>";
                XElement xRootLayerEmp = XElement.Parse(sRootLayerEmp);
                xRootLayerEmp.RemoveAll();
                string IdProcFinded = "";

                //Создать слой1
                sLayers = "1";
                xLayerFirst = new XElement("layer", new XAttribute("id", sLayers));
                lIdProcFirst = new List<Int64>();
                //Формирование 1-го уровня по процессам, запускаемым входным событием
                var eventFirst = xlProcStartEvent.Where(item_s => item_s.propEVENT == inputEventName);
                // With no process started by the input event, layer 1 stays empty, the event scans
                // add nothing, and the result is a vroot holding one empty layer with id 1.
                int num = eventFirst.Count();
                if (num > 0)
                {
                    foreach (var item_s in eventFirst)
                    {
                        Int64 vIdProc = item_s.propIdProc;
                        string sIdProc = Convert.ToString(vIdProc);
                        var sInfProc = xlProcList.Where(el_P => el_P.propIdProc == vIdProc).Single();
                        string sNameProc = sInfProc.propNameProc;
                        string sNamePost = sInfProc.propNamePost;
                        Int64 idRoot = sInfProc.propIdProc;
                        string sIdRoot = Convert.ToString(idRoot);
                        Int64 idPost = sInfProc.propIdPost;
                        string sIdPost = Convert.ToString(idPost);
                        // proc elements use 'type' for the process type, while event elements use
                        // 'type' for in/out. Readers must tell the two element names apart.
                        int nTypeBP = sInfProc.propTypeBP;
                        string sTypeBP = Convert.ToString(nTypeBP);
                        xLayerFirst.Add(new XElement("proc",
                                new XAttribute("Name", sNameProc), new XAttribute("id", sIdRoot), new XAttribute("Role", sNamePost), new XAttribute("idRole", sIdPost), new XAttribute("type", sTypeBP)));
                        lIdProcFirst.Add(vIdProc);
                        IdProcFinded = IdProcFinded + "=" + sIdProc;
                    }
                }
                //разметка процессов первого слоя входными событиями
                foreach (CL_PROC_EVENT_ID editEventStart in xlProcStartEvent)
                {
                    long IdStartProcForEvent = editEventStart.propIdProc;
                    string sIdP = Convert.ToString(IdStartProcForEvent);
                    string vEventName = editEventStart.propEVENT;
                    //Фильтрация по набору процессов
                    long vID_EVENT = editEventStart.propID_EVENT;
                    int vKOD_TYPE_BO = editEventStart.propKOD_TYPE_BO;
                    string sKOD_TYPE_BO = Convert.ToString(vKOD_TYPE_BO);
                    var res3 = lIdProcFirst.Where(procElem => procElem == IdStartProcForEvent);
                    int nQuantProc = res3.Count();
                    if (nQuantProc > 0)
                    {
                        string sEventId = Convert.ToString(vID_EVENT);
                        string sKODPROCEVENT = Convert.ToString((int)htProcEvent[vEventName]);
                        xLayerFirst.Add(new XElement("event",
                                    new XAttribute("Name", vEventName), new XAttribute("idp", sIdP), new XAttribute("id", sEventId), new XAttribute("type", "in"), new XAttribute("kind", sKOD_TYPE_BO), new XAttribute("h_kod", sKODPROCEVENT)));
                    }
                }
                //разметка процессов первого слоя выходными событиями
                foreach (CL_PROC_EVENT_ID editEventFin in xlProcFinEvent)
                {
                    long IdFinProcForEvent = editEventFin.propIdProc;
                    string sIdP = Convert.ToString(IdFinProcForEvent);
                    string vEventName = editEventFin.propEVENT;
                    long vID_EVENT = editEventFin.propID_EVENT;
                    int vKOD_TYPE_BO = editEventFin.propKOD_TYPE_BO;
                    string sKOD_TYPE_BO = Convert.ToString(vKOD_TYPE_BO);
                    //Фильтрация по набору процессов
                    var res4 = lIdProcFirst.Where(procElem => procElem == IdFinProcForEvent);
                    int nQuantProc = res4.Count();
                    if (nQuantProc > 0)
                    {
                        string sEventId = Convert.ToString(vID_EVENT);
                        string sKODPROCEVENT = Convert.ToString((int)htProcEvent[vEventName]);
                        xLayerFirst.Add(new XElement("event",
                                    new XAttribute("Name", vEventName), new XAttribute("idp", sIdP), new XAttribute("id", sEventId), new XAttribute("type", "out"), new XAttribute("kind", sKOD_TYPE_BO), new XAttribute("h_kod", sKODPROCEVENT)));
                    }
                }
                xRootLayerEmp.Add(xLayerFirst);

                //Формирование последующих уровней по выходным событиям найденных процессов
                nLayer = 0;
                int nFlag = 1;
                while (nFlag == 1)
                {
                    nLayer++;
                    sLayers = Convert.ToString(nLayer);

                    // Single() finds the layer reached by the previous pass; layers are attached
                    // only after a pass that placed at least one process.
                    var xLayerSecRez = xRootLayerEmp.Descendants("layer").Where(elProcLayer => (string)elProcLayer.Attribute("id") == sLayers).Single();
                    j = nLayer + 1;
                    sLayerSec = Convert.ToString(j);
                    int nAddProc = 0;
                    xLayerSec = new XElement("layer", new XAttribute("id", sLayerSec));

                    //Вычитка выходных событий
                    var eventOut = xLayerSecRez.Descendants("event").Where(el => (string)el.Attribute("type") == "out");
                    //Подсчет событий, запускающих еще не включенные процессы
                    int countIdProc = 0;
                    foreach (XElement editEventP in eventOut)
                    {
                        string checkEventName = editEventP.Attribute("Name").Value;
                        var checkEventInStartEvents = xlProcStartEvent.Where(item_check => item_check.propEVENT == checkEventName);
                        int checkEventCounter = checkEventInStartEvents.Count();
                        if (checkEventCounter > 0)
                        {
                            foreach (var editEventChoice in checkEventInStartEvents)
                            {
                                Int64 vIdProcL = editEventChoice.propIdProc;
                                string sVIdProcL = Convert.ToString(vIdProcL);
                                string sProcReplaceCheck = "=" + sVIdProcL + "=";
                                int nPosIndexTable = (IdProcFinded + "=").IndexOf(sProcReplaceCheck);

                                if (nPosIndexTable == -1)
                                {
                                    // Counting per row means a process started by two out events
                                    // is counted twice; only zero versus non-zero is used.
                                    countIdProc++;
                                }
                            }
                        }
                    }

                    if (countIdProc == 0)
                    {
                        nFlag = 0;
                    }
                    else
                    {
                        // eventOut is a deferred LINQ query. Enumerating it again here reads the
                        // same layer elements, since the current layer has not changed since the
                        // count.
                        foreach (XElement editEvent in eventOut)
                        {
                            string VixEventName = editEvent.Attribute("Name").Value;
                            lIdProcSec = new List<Int64>();
                            //Выборка процессов, запускаемых текущим выходным событием
                            var res1 = xlProcStartEvent.Where(item_sL => item_sL.propEVENT == VixEventName);
                            int numEventCount = res1.Count();
                            if (numEventCount > 0)
                            {
                                foreach (CL_PROC_EVENT_ID el in res1)
                                {
                                    Int64 vIdProcL = el.propIdProc;
                                    string sVIdProcL = Convert.ToString(vIdProcL);
                                    string sProcReplaceCheck = "=" + sVIdProcL + "=";
                                    int nPosIndexTable = (IdProcFinded + "=").IndexOf(sProcReplaceCheck);

                                    if (nPosIndexTable == -1)
                                    {
                                        //Формирование следующего уровня
                                        var eFirst = xlProcList.Where(el_PL => el_PL.propIdProc == vIdProcL).Single();
                                        string sNameProc = eFirst.propNameProc;
                                        string sNamePost = eFirst.propNamePost;
                                        Int64 idRoot = eFirst.propIdProc;
                                        string sIdRoot = Convert.ToString(idRoot);
                                        Int64 idPost = eFirst.propIdPost;
                                        string sIdPost = Convert.ToString(idPost);
                                        int nTypeBP = eFirst.propTypeBP;
                                        string sTypeBP = Convert.ToString(nTypeBP);
                                        xLayerSec.Add(new XElement("proc",
                                            new XAttribute("Name", sNameProc), new XAttribute("id", sIdRoot),
                                            new XAttribute("Role", sNamePost), new XAttribute("idRole", sIdPost), new XAttribute("type", sTypeBP)));
                                        lIdProcSec.Add(vIdProcL);
                                        IdProcFinded = IdProcFinded + "=" + sVIdProcL;
                                        // nAddProc marks that this pass placed a process. A
                                        // non-zero count guarantees at least one placement here,
                                        // so layer j is always attached in this branch.
                                        nAddProc = 1;
                                    }
                                    // nError is set to 999 throughout these loops. Its value is
                                    // read only when a SqlException is caught, and it then
                                    // replaces stage 1 in the message.
                                    nError = 999;
                                }
                                nError = 999;
                                // Only processes added for the current out event are decorated
                                // here; earlier ones already have their events.
                                foreach (Int64 el in lIdProcSec)
                                {
                                    //разметка процесса входными событиями
                                    foreach (CL_PROC_EVENT_ID editEventStart in xlProcStartEvent)
                                    {
                                        long IdStartProcForEvent = editEventStart.propIdProc;
                                        string sIdP = Convert.ToString(IdStartProcForEvent);
                                        string vEventName = editEventStart.propEVENT;
                                        //Фильтрация по набору процессов
                                        long vID_EVENT = editEventStart.propID_EVENT;
                                        int vKOD_TYPE_BO = editEventStart.propKOD_TYPE_BO;
                                        string sKOD_TYPE_BO = Convert.ToString(vKOD_TYPE_BO);
                                        if (IdStartProcForEvent == el)
                                        {
                                            string sEventId = Convert.ToString(vID_EVENT);
                                            string sKODPROCEVENT = Convert.ToString((int)htProcEvent[vEventName]);
                                            xLayerSec.Add(new XElement("event",
                                                        new XAttribute("Name", vEventName), new XAttribute("idp", sIdP), new XAttribute("id", sEventId), new XAttribute("type", "in"), new XAttribute("kind", sKOD_TYPE_BO), new XAttribute("h_kod", sKODPROCEVENT)));
                                        }
                                        nError = 999;
                                    }
                                    nError = 999;
                                    //разметка процесса выходными событиями
                                    foreach (CL_PROC_EVENT_ID editEventFin in xlProcFinEvent)
                                    {
                                        long IdFinProcForEvent = editEventFin.propIdProc;
                                        string sIdP = Convert.ToString(IdFinProcForEvent);
                                        string vEventName = editEventFin.propEVENT;
                                        long vID_EVENT = editEventFin.propID_EVENT;
                                        int vKOD_TYPE_BO = editEventFin.propKOD_TYPE_BO;
                                        string sKOD_TYPE_BO = Convert.ToString(vKOD_TYPE_BO);
                                        if (IdFinProcForEvent == el)
                                        {
                                            string sEventId = Convert.ToString(vID_EVENT);
                                            string sKODPROCEVENT = Convert.ToString((int)htProcEvent[vEventName]);
                                            xLayerSec.Add(new XElement("event",
                                                        new XAttribute("Name", vEventName), new XAttribute("idp", sIdP), new XAttribute("id", sEventId), new XAttribute("type", "out"), new XAttribute("kind", sKOD_TYPE_BO), new XAttribute("h_kod", sKODPROCEVENT)));
                                        }
                                        nError = 999;
                                    }
                                    nError = 999;
                                }
                                nError = 999;
                                lIdProcSec = null;
                            }
                        }
                        nError = 999;
                        if (nAddProc == 1)
                        {
                            xRootLayerEmp.Add(xLayerSec);
                        }
                    }
                }

                // Returns the XML string; nothing is stored in the database.
                sXML_PROCESS = xRootLayerEmp.ToString();
                return sXML_PROCESS;
            }
            catch (System.Data.SqlClient.SqlException SqlExc)
            {
                // Only SqlException is rewrapped; the message uses the
                // DYNAMIC_BUILD_PROCESS_BY_EVENT label and the last stage number.
                string sIndError = Convert.ToString(nError);
                throw new System.ApplicationException("DYNAMIC_BUILD_PROCESS_BY_EVENT: " + sIndError + " error.>>" + SqlExc.Message);
            }
        }

        /// <summary>
        /// Generates arrival times for one event up to the model horizon Tmodel. Inter-arrival gaps
        /// come from DeltaTimePuassonValue with rate dLambda; they are rounded to int and summed.
        /// Each running total up to Tmodel becomes a Cl_ElementEvent carrying the event's name, its
        /// ID and a newly fetched identifier.
        /// </summary>
        public static string RunModel(string connectionString, double dLambda, Int64 IdCurrentProc, Int64 IdEvent, int Tmin, int Tmax, int Tmodel)
        {
            string NameOfEvent = "";
            NameOfEvent = GetNameEvent(connectionString, IdCurrentProc, IdEvent);
            List<Cl_ElementEvent> lElementEvent = new List<Cl_ElementEvent>();
            int TotalEventTimeWithoutIntervals = 0;
            int nFlag = 1;
            // Seeded from the clock ticks truncated to int. Two calls within the same tick get the
            // same seed and therefore the same gap sequence.
            Random rnd = new Random((int)DateTime.Now.Ticks);
            while (nFlag == 1)
            {
                UInt64 IDENTIFICATOR = 0;
                // A new identifier is fetched from the database on every pass, including the last
                // one, whose total lies beyond Tmodel.
                IDENTIFICATOR = Cl_CommonFunc.GetIdentifier(connectionString);

                double valueDeltaTime = Cl_CommonFunction.DeltaTimePuassonValue(dLambda, rnd);
                // Convert.ToInt32 rounds to the nearest integer, with ties going to the even
                // value: 2.5 gives 2 and 3.5 gives 4. A gap that rounds to 0 places an event at
                // the same time as the previous one.
                int intValueDeltaTime = Convert.ToInt32(valueDeltaTime);
                TotalEventTimeWithoutIntervals += intValueDeltaTime;
                // An event at exactly Tmodel is kept; the first total above it ends the loop.
                // Example: Tmodel 10 with gaps 4, 6, 3 gives events at 4 and 10, and the total 13
                // stops the loop.
                if (TotalEventTimeWithoutIntervals > Tmodel)
                {
                    nFlag = 0;
                }
                else
                {
                    // uniqueKod receives the UInt64 identifier cast to int. In the default
                    // unchecked context, this keeps only the low 32 bits.
                    Cl_ElementEvent clElementEvent = new Cl_ElementEvent { NameEvent = NameOfEvent, Id_Event = IdEvent, uniqueKod = (int)IDENTIFICATOR, time_event = TotalEventTimeWithoutIntervals };
                    lElementEvent.Add(clElementEvent);
                }
            }
            string Res = "";
            return Res;
        }

        /// <summary>
        /// Reads the timeline rows of one run and packs each row as four '='-joined numbers, with
        /// rows separated by '$'.
        /// </summary>
        public static string GET_MODELING_TIME_LINE(string pConnectionString, string ID_RUN)
        {
            int nError = 0;
            string sResult = "";
            try
            {
                nError = 1;
                System.Data.SqlClient.SqlConnection sqlConnection = new System.Data.SqlClient.SqlConnection(pConnectionString);
                System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand("valtavanSP_GET_LIST_MODELING_TIME_LINE", sqlConnection);
                sqlCommand.CommandType = System.Data.CommandType.StoredProcedure;
                sqlCommand.Parameters.Add(new SqlParameter("@parID_RUN", System.Data.SqlDbType.VarChar, 15));
                //Parameters Value assignment
                sqlCommand.Parameters["@parID_RUN"].Value = ID_RUN;
                try
                {
                    sqlConnection.Open();
                    SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
                    // Columns are read as int, bigint, int, int. A NULL in any of them makes Get*
                    // throw SqlNullValueException, which is not a SqlException and leaves the
                    // method unwrapped.
                    while (sqlDataReader.Read())
                    {
                        int nAux_ID_BO = sqlDataReader.GetInt32(0);
                        Int64 nIDENTIFICATOR = sqlDataReader.GetInt64(1);
                        int nTmin = sqlDataReader.GetInt32(2);
                        int nTmax = sqlDataReader.GetInt32(3);
                        // Example: rows (3, 100, 0, 5) and (4, 101, 5, 9) give
                        // '3=100=0=5$4=101=5=9$' before the trim.
                        sResult = sResult + Convert.ToString(nAux_ID_BO) + "=" + Convert.ToString(nIDENTIFICATOR) + "=" + Convert.ToString(nTmin) + "=" + Convert.ToString(nTmax) + "$";

                    }
                    sqlDataReader.Close();
                }

                finally
                {
                    sqlConnection.Close();
                }
                // Removes the trailing '$'. With no rows the string stays empty.
                int len = sResult.Length;
                if (len > 0)
                {
                    sResult = sResult.Remove(len - 1, 1);
                }
            }
            catch (System.Data.SqlClient.SqlException SqlExc)
            {
                string sIndError = Convert.ToString(nError);
                throw new System.ApplicationException("valtavanSP_GET_LIST_MODELING_TIME_LINE: " + sIndError + " error.>>" + SqlExc.Message);
            }
            return sResult;
        }

        /// <summary>
        /// Reads the first-step records of a run. Each row gives five '='-joined values in column
        /// order: identifier, object, first identifier, first Tmin and first Tmax.
        /// </summary>
        public static string GET_MODELING_TIME_LINE_FIRST(string pConnectionString, string ID_RUN)
        {
            int nError = 0;
            string sResult = "";
            try
            {
                nError = 1;
                System.Data.SqlClient.SqlConnection sqlConnection = new System.Data.SqlClient.SqlConnection(pConnectionString);
                System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand("valtavanSP_GET_LIST_MODELING_TIME_LINE_FIRST", sqlConnection);
                sqlCommand.CommandType = System.Data.CommandType.StoredProcedure;
                sqlCommand.Parameters.Add(new SqlParameter("@parID_RUN", System.Data.SqlDbType.VarChar, 15));
                //Parameters Value assignment
                sqlCommand.Parameters["@parID_RUN"].Value = ID_RUN;
                try
                {
                    sqlConnection.Open();
                    SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
                    while (sqlDataReader.Read())
                    {
                        // Column 0 is bigint and columns 1, 3 and 4 are int; a NULL in any of them
                        // throws SqlNullValueException, which passes out unwrapped.
                        Int64 nIDENTIFICATOR = sqlDataReader.GetInt64(0);
                        int nAux_ID_BO = sqlDataReader.GetInt32(1);
                        Int64 nFIRST_IDENTIFICATOR = sqlDataReader.GetInt64(2);
                        int nFIRST_Tmin = sqlDataReader.GetInt32(3);
                        int nFIRST_Tmax = sqlDataReader.GetInt32(4);

                        // Rows are appended without a separator, so the string splits cleanly into
                        // five fields only when the procedure returns a single row. With no rows
                        // the result is empty.
                        sResult = sResult + Convert.ToString(nIDENTIFICATOR) + "=" + Convert.ToString(nAux_ID_BO) + "=" + Convert.ToString(nFIRST_IDENTIFICATOR) + "=" + Convert.ToString(nFIRST_Tmin) + "=" + Convert.ToString(nFIRST_Tmax);

                    }
                    sqlDataReader.Close();
                }

                finally
                {
                    sqlConnection.Close();
                }
            }
            catch (System.Data.SqlClient.SqlException SqlExc)
            {
                string sIndError = Convert.ToString(nError);
                throw new System.ApplicationException("valtavanSP_GET_LIST_MODELING_TIME_LINE_FIRST: " + sIndError + " error.>>" + SqlExc.Message);
            }
            return sResult;
        }

        /// <summary>
        /// Same five-field output as the FIRST variant, for one run and one ID_AUX. NULL columns
        /// read as 0, and an empty result becomes '0=0=0=0=0', so a caller always gets five fields
        /// when at most one row comes back.
        /// </summary>
        public static string GET_MODELING_TIME_LINE_SINGL(string pConnectionString, string ID_RUN, Int64 ID_AUX)
        {
            int nError = 0;
            string sResult = "";
            try
            {
                nError = 1;
                System.Data.SqlClient.SqlConnection sqlConnection = new System.Data.SqlClient.SqlConnection(pConnectionString);
                System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand("valtavanSP_GET_LIST_MODELING_TIME_LINE_SINGL", sqlConnection);
                sqlCommand.CommandType = System.Data.CommandType.StoredProcedure;
                sqlCommand.Parameters.Add(new SqlParameter("@parID_RUN", System.Data.SqlDbType.VarChar, 15));
                //Parameters Value assignment
                sqlCommand.Parameters["@parID_RUN"].Value = ID_RUN;
                sqlCommand.Parameters.Add(new SqlParameter("@parID_AUX", System.Data.SqlDbType.BigInt, 8));
                //Parameters Value assignment
                sqlCommand.Parameters["@parID_AUX"].Value = ID_AUX;
                try
                {
                    sqlConnection.Open();
                    SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
                    while (sqlDataReader.Read())
                    {
                        Int64 nIDENTIFICATOR = 0;
                        // Each column is tested with IsDBNull before its Get call, because Get*
                        // throws on NULL.
                        if (sqlDataReader.IsDBNull(0))
                        {
                            nIDENTIFICATOR = 0;
                        }
                        else
                        {
                            nIDENTIFICATOR = sqlDataReader.GetInt64(0);
                        }
                        int nAux_ID_BO = 0;
                        if (sqlDataReader.IsDBNull(1))
                        {
                            nAux_ID_BO = 0;
                        }
                        else
                        {
                            nAux_ID_BO = sqlDataReader.GetInt32(1);
                        }
                        Int64 nFIRST_IDENTIFICATOR = 0;
                        if (sqlDataReader.IsDBNull(2))
                        {
                            nFIRST_IDENTIFICATOR = 0;
                        }
                        else
                        {
                            nFIRST_IDENTIFICATOR = sqlDataReader.GetInt64(2);
                        }
                        int nFIRST_Tmin = 0;
                        if (sqlDataReader.IsDBNull(3))
                        {
                            nFIRST_Tmin = 0;
                        }
                        else
                        {
                            nFIRST_Tmin = sqlDataReader.GetInt32(3);
                        }
                        int nFIRST_Tmax = 0;
                        if (sqlDataReader.IsDBNull(4))
                        {
                            nFIRST_Tmax = 0;
                        }
                        else
                        {
                            nFIRST_Tmax = sqlDataReader.GetInt32(4);
                        }

                        sResult = sResult + Convert.ToString(nIDENTIFICATOR) + "=" + Convert.ToString(nAux_ID_BO) + "=" + Convert.ToString(nFIRST_IDENTIFICATOR) + "=" + Convert.ToString(nFIRST_Tmin) + "=" + Convert.ToString(nFIRST_Tmax);
 
                    }
                    sqlDataReader.Close();
                }

                finally
                {
                    sqlConnection.Close();
                }
                // Example: no rows at all, or one row of all NULLs, both yield '0=0=0=0=0'.
                if (String.IsNullOrEmpty(sResult))
                {
                    sResult = "0=0=0=0=0";
                }
            }
            catch (System.Data.SqlClient.SqlException SqlExc)
            {
                string sIndError = Convert.ToString(nError);
                throw new System.ApplicationException("valtavanSP_GET_LIST_MODELING_TIME_LINE_FIRST: " + sIndError + " error.>>" + SqlExc.Message);
            }
            return sResult;
        }

        /// Функция-процедура GET_ID_MODELING_BY_ID_RUN, производит
        /// ввод идентификатора запуска и осуществляет чтение id моделирования
        public static Int64 GET_ID_MODELING_BY_ID_RUN(string connectionString, string pID_RUN)
        {
            // Sends the run ID as @parDATE_TIME (VarChar 15) and reads a BigInt output parameter
            // holding the modeling ID.
            Int64 nResult = 0;
            SqlConnection con = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_ID_MODELING_BY_ID_RUN", con);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@parDATE_TIME", System.Data.SqlDbType.VarChar, 15));
            cmd.Parameters["@parDATE_TIME"].Value = pID_RUN;
            //Передача параметра на выход - Результат чтения
            cmd.Parameters.Add(new SqlParameter("@parID_MODELING", System.Data.SqlDbType.BigInt, 0, ParameterDirection.Output, false, 0, 0, "ID_MODELING", DataRowVersion.Default, null));
            try
            {
                con.Open();
                cmd.ExecuteNonQuery();

            }
            catch (SqlException SqlExc)
            {
                throw new System.ApplicationException("GET_ID_MODELING_BY_ID_RUN error. " + SqlExc.Message);
            }

            finally
            {
                con.Close();
            }
            // If the procedure leaves the output NULL, Value is DBNull and the (Int64) unboxing
            // cast throws InvalidCastException.
            nResult = (Int64)cmd.Parameters["@parID_MODELING"].Value;
            return nResult;
        }
        /// <summary>
        /// Reads a maximum timeline value for a run and returns it formatted by TransformTime. The
        /// caught SqlException is reported with stage 1.
        /// </summary>
        public static string GET_TOTAL_MODELING_TIME(string pConnectionString, string ID_RUN)
        {
            int nError = 0;
            string sResult = "";
            try
            {
                nError = 1;
                System.Data.SqlClient.SqlConnection sqlConnection = new System.Data.SqlClient.SqlConnection(pConnectionString);
                System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand("valtavanSP_GET_MODELING_MAX_TIME_LINE", sqlConnection);
                sqlCommand.CommandType = System.Data.CommandType.StoredProcedure;
                sqlCommand.Parameters.Add(new SqlParameter("@parID_RUN", System.Data.SqlDbType.VarChar, 15));
                //Parameters Value assignment
                sqlCommand.Parameters["@parID_RUN"].Value = ID_RUN;
                try
                {
                    sqlConnection.Open();
                    SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
                    while (sqlDataReader.Read())
                    {
                        // A NULL in column 0 makes GetInt32 throw SqlNullValueException, which
                        // passes out unwrapped.
                        int nAux_ID_BO = sqlDataReader.GetInt32(0);
                        string sAux_ID_BO = Convert.ToString(nAux_ID_BO);
                        // Each row overwrites sResult, so only the last row's formatted value is
                        // returned. With no rows, the result is an empty string.
                        sResult = Cl_MODEL_AUXILIARY.TransformTime(sAux_ID_BO);
                    }
                    sqlDataReader.Close();
                }

                finally
                {
                    sqlConnection.Close();
                }
            }
            catch (System.Data.SqlClient.SqlException SqlExc)
            {
                string sIndError = Convert.ToString(nError);
                throw new System.ApplicationException("GET_TOTAL_MODELING_TIME: " + sIndError + " error.>>" + SqlExc.Message);
            }
            return sResult;
        }
    }
}
