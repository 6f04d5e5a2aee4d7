/*
 * Static helpers of ReadBD that read XML or row sets from SQL Server stored procedures and either
 * rewrite the XML and store it again through ClWriteRootClass, or flatten it into delimited
 * strings. The three PaintMatch methods load a plan document, match each "in" event of a process
 * with same-named "out" events in the layer whose id is one less, and change those out events'
 * "kind". СorrectEventPlanGraph gives every event sharing a Name the "num" of the first such
 * event. The string builders return "&", "/", ":", "$" or "#" separated lists, and
 * StringListInputEvent calls StringListInputEventDop once per row it reads. Each method opens its
 * own connection, so no state is shared between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Xml.Linq;
using System.Xml;
using System.Xml.XPath;
using System.Windows.Forms.DataVisualization.Charting;

namespace GaldaZa
{
    public partial class ReadBD
    {
        //Закрасить событие загрузки ПРОЦЕССА из ПЛАНА
        public static int PaintMatchEventPlanPartlyProcess(string pConnectionString, Int64 ID_USER)
        {
            // r is the returned status (0 on success) and k records how far the method got, so
            // that a failure returns the last stage reached.
            int r = 0;
            int k = 1;
            //создание строки Запроса 
            XElement xelement = null;
            string strXML = "";
            //1
            k = 2;
            // Every exception, whether from SQL, XML parsing, a missing attribute or the
            // write-back, is caught here and turned into the stage code in k instead of being
            // rethrown.
            try
            {
                using (SqlConnection connection = new SqlConnection(pConnectionString))
                {
                    // The procedure is asked for the partial plan of this user and is expected to
                    // return an xml value in its first column.
                    SqlCommand command = new SqlCommand("valtavanSP_GET_PLAN_PARTLY_PROCESSES", connection);
                    command.CommandType = CommandType.StoredProcedure;
                    command.Parameters.Add(new SqlParameter("@parID_USER", SqlDbType.BigInt, 8));
                    command.Parameters["@parID_USER"].Value = ID_USER;
                    //2
                    connection.Open();
                    // SingleRow lets the reader return at most one row, so the loop below loads no
                    // more than one document; with no row xelement stays null.
                    SqlDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow);
                    //3
                    k = 4;
                    while (reader.Read())
                    {
                        SqlXml x1 = reader.GetSqlXml(0);
                        XmlReader xr = x1.CreateReader();
                        // The SqlXml column is read through an XmlReader so the document is parsed
                        // straight into an XElement tree that is edited in place below.
                        xelement = XElement.Load(xr);
                    }
                    //4
                    k = 5;
                    reader.Close();
                }
                int prefIDNode = 0;
                string prefID = "";
                // cII acts as a flag so that the first child element of the root is passed over
                // and only the elements after it are treated as processes.
                int cII = 0;
                // If no row came back, xelement is null here and the NullReferenceException is
                // caught with k equal to 5.
                foreach (XElement elP in xelement.Elements())
                {
                    if (cII == 0)
                    {
                        cII = 1;
                    }
                    else
                    {
                        //получить ИД процесса
                        prefID = elP.Attribute("id").Value;
                        //преобразовать в число
                        prefIDNode = Convert.ToInt32(prefID);
                        // Ищем входные события
                        var InputEvents =
                       from el in elP.Descendants("event")
                       where (string)el.Attribute("type") == "in" && (string)el.Attribute("kind") == "4"
                       select el;
                        // Only events with type "in" and kind "4" under the current element are
                        // matched; Convert.ToInt32 above throws if the element's id is not a whole
                        // number.
                        foreach (XElement elEventIn in InputEvents)
                        {
                            // ИД предшествующего процесса
                            int prefIDNodePred = prefIDNode - 1;
                            // The predecessor layer is found by comparing id strings, so an
                            // element with id "3" looks for a layer with id "2"; Single throws
                            // unless exactly one layer in the whole document has that id.
                            string sidPreLayer = Convert.ToString(prefIDNodePred);
                            //Ищем слой предшествующего процесса
                            XElement slayerPred = (from elProcLayer in xelement.Descendants("layer")
                                                   where (string)elProcLayer.Attribute("id") == sidPreLayer
                                                   select elProcLayer).Single();
                            // Запоминаем имя события, с которым надо найти событие из предыдущего процесса
                            string NameInEvent = elEventIn.Attribute("Name").Value;
                            // В найденном слое ищем событие с этим именем
                            var OutputEvents =
                        from el in slayerPred.Descendants("event")
                        where (string)el.Attribute("type") == "out" && (string)el.Attribute("kind") == "6" && (string)el.Attribute("Name") == NameInEvent
                        select el;
                            //Закрашиваем события с теми же именами
                            foreach (XElement elEventOut in OutputEvents)
                            {
                                // A matched out event of kind "6" becomes kind "8"; for example an
                                // in event named "X" in process 3 marks every "out" event named
                                // "X" of kind "6" in layer 2, and any number of them may match.
                                elEventOut.Attribute("kind").Value = "8";
                            }
                        }
                    }//else 
                }
                //записать итоговый xml в БД
                strXML = xelement.ToString();
                // The whole edited document, not just the changed events, is serialized and stored
                // back for the same user.
                ClWriteRootClass.WritePlanPartlyProcess(pConnectionString, ID_USER, strXML);
            }//try
            catch (Exception ex)
            {
                // Possible results are 2 for connection or command failures, 4 for failures while
                // reading or parsing the row, and 5 for anything later, including XML edits and
                // the write.
                r = k;
            }
            //done
            return r;
        }//PaintMatchEventPlanPartlyProcess


        //Закрасить событие загрузки графа процессов для модельеры времени
        // независимо от того, какой процесс нужно загрузить (1)
        public static int PaintMatchEventTimePlanProcess(string pConnectionString)
        {
            // Same status scheme as PaintMatchEventPlanPartlyProcess: 0 on success, otherwise the
            // stage in k at the time of the exception.
            int r = 0;
            int k = 1;
            //создание строки Запроса 
            XElement xelement = null;
            string strXML = "";
            //1
            k = 2;
            try
            {
                using (SqlConnection connection = new SqlConnection(pConnectionString))
                {
                    // This variant reads the full plan with the process id fixed to 1 rather than
                    // a user's partial plan.
                    SqlCommand command = new SqlCommand("valtavanSP_GET_PLAN_PROCESSES", connection);
                    command.CommandType = CommandType.StoredProcedure;
                    command.Parameters.Add(new SqlParameter("@parID_PROCESS", SqlDbType.BigInt, 8));
                    command.Parameters["@parID_PROCESS"].Value = 1 ;
                    //2
                    connection.Open();
                    SqlDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow);
                    //3
                    k = 4;
                    while (reader.Read())
                    {
                        SqlXml x1 = reader.GetSqlXml(0);
                        XmlReader xr = x1.CreateReader();
                        xelement = XElement.Load(xr);
                    }
                    //4
                    k = 5;
                    reader.Close();
                }
                int prefIDNode = 0;
                string prefID = "";
                int cII = 0;
                // The first child of the root is skipped again; every later child is read as a
                // process whose predecessor layer has an id one lower.
                foreach (XElement elP in xelement.Elements())
                {
                    if (cII == 0)
                    {
                        cII = 1;
                    }
                    else
                    {
                        //получить ИД процесса
                        prefID = elP.Attribute("id").Value;
                        //преобразовать в число
                        prefIDNode = Convert.ToInt32(prefID);
                        // Ищем входные события
                        var InputEvents =
                       from el in elP.Descendants("event")
                       where (string)el.Attribute("type") == "in" && (string)el.Attribute("kind") == "5"
                       select el;
                        // Here the pairs are in events of kind "5" matched with out events of kind
                        // "7", which are rewritten to kind "9".
                        foreach (XElement elEventIn in InputEvents)
                        {
                            // ИД предшествующего процесса
                            int prefIDNodePred = prefIDNode - 1;
                            string sidPreLayer = Convert.ToString(prefIDNodePred);
                            //Ищем слой предшествующего процесса
                            XElement slayerPred = (from elProcLayer in xelement.Descendants("layer")
                                                   where (string)elProcLayer.Attribute("id") == sidPreLayer
                                                   select elProcLayer).Single();
                            // Запоминаем имя события, с которым надо найти событие из предыдущего процесса
                            string NameInEvent = elEventIn.Attribute("Name").Value;
                            // В найденном слое ищем событие с этим именем
                            var OutputEvents =
                        from el in slayerPred.Descendants("event")
                        where (string)el.Attribute("type") == "out" && (string)el.Attribute("kind") == "7" && (string)el.Attribute("Name") == NameInEvent
                        select el;
                            //Закрашиваем события с теми же именами
                            foreach (XElement elEventOut in OutputEvents)
                            {
                                // Attribute values are changed in place, which leaves the tree
                                // structure alone, so the lazy OutputEvents query keeps
                                // enumerating normally while it is edited.
                                elEventOut.Attribute("kind").Value = "9";
                            }
                        }
                    }//else 
                }
                //записать итоговый xml в БД
                strXML = xelement.ToString();
                //проверяем
                Int64 commonKOD = 1;
                //пишем процесс
                ClWriteRootClass.WritePlanProcess(pConnectionString, commonKOD, strXML);
            }//try
            catch (Exception ex)
            {
                // Failures before the read return 2, during the read 4, and in the XML edit or
                // WritePlanProcess 5.
                r = k;
            }
            //done
            return r;
        }//PaintMatchEventTimePlanProcess

        //Закрасить событие загрузки ПРОЦЕССА из ПЛАНА для модельеры делего
        public static int PaintMatchEventTimePlanPartlyProcess(string pConnectionString, Int64 ID_USER)
        {
            // Same stage-code return scheme as the other PaintMatch methods.
            int r = 0;
            int k = 1;
            //создание строки Запроса 
            XElement xelement = null;
            string strXML = "";
            //1
            k = 2;
            try
            {
                using (SqlConnection connection = new SqlConnection(pConnectionString))
                {
                    // Loads the user's partial plan like PaintMatchEventPlanPartlyProcess, but
                    // applies the kind "5"/"7" to "9" rule of PaintMatchEventTimePlanProcess.
                    SqlCommand command = new SqlCommand("valtavanSP_GET_PLAN_PARTLY_PROCESSES", connection);
                    command.CommandType = CommandType.StoredProcedure;
                    command.Parameters.Add(new SqlParameter("@parID_USER", SqlDbType.BigInt, 8));
                    command.Parameters["@parID_USER"].Value = ID_USER;
                    //2
                    connection.Open();
                    SqlDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow);
                    //3
                    k = 4;
                    while (reader.Read())
                    {
                        SqlXml x1 = reader.GetSqlXml(0);
                        XmlReader xr = x1.CreateReader();
                        xelement = XElement.Load(xr);
                    }
                    //4
                    k = 5;
                    reader.Close();
                }
                int prefIDNode = 0;
                string prefID = "";
                int cII = 0;
                // As in the other PaintMatch methods, the root's first child is skipped and each
                // later child's id must parse as an Int32.
                foreach (XElement elP in xelement.Elements())
                {
                    if (cII == 0)
                    {
                        cII = 1;
                    }
                    else {
                        //получить ИД процесса
                        prefID = elP.Attribute("id").Value;
                        //преобразовать в число
                        prefIDNode = Convert.ToInt32(prefID);
                        // Ищем входные события
                            var InputEvents =
                        from el in elP.Descendants("event")
                        where (string)el.Attribute("type") == "in" && (string)el.Attribute("kind") == "5"
                        select el;
                        // For each in event of kind "5", the layer whose id is one below the
                        // current id must exist exactly once, or Single throws and the method
                        // returns 5.
                        foreach(XElement elEventIn in InputEvents){
                            // ИД предшествующего процесса
                            int prefIDNodePred = prefIDNode - 1;
                            string sidPreLayer = Convert.ToString(prefIDNodePred);
                            //Ищем слой предшествующего процесса
                            XElement slayerPred = (from elProcLayer in xelement.Descendants("layer")
                                                   where (string)elProcLayer.Attribute("id") == sidPreLayer
                                                   select elProcLayer).Single();
                            // Запоминаем имя события, с которым надо найти событие из предыдущего процесса
                            string NameInEvent = elEventIn.Attribute("Name").Value;
                            // В найденном слое ищем событие с этим именем
                            var OutputEvents =
                        from el in slayerPred.Descendants("event")
                        where (string)el.Attribute("type") == "out" && (string)el.Attribute("kind") == "7" && (string)el.Attribute("Name") == NameInEvent
                        select el;
                            //Закрашиваем события с теми же именами
                            foreach (XElement elEventOut in OutputEvents)
                            {
                                // Out events of kind "7" with the same Name as the in event become
                                // kind "9"; events of any other kind in that layer stay as they
                                // are.
                                elEventOut.Attribute("kind").Value = "9";
                            }
                        }
                    }//else 
                }
                //записать итоговый xml в БД
                strXML= xelement.ToString();
                // The edited document goes back through WritePlanPartlyProcess under the same user
                // id it was read with.
                ClWriteRootClass.WritePlanPartlyProcess(pConnectionString, ID_USER, strXML);
            }//try
            catch (Exception ex)
            {
                // Returns 2, 4 or 5 depending on the stage where the exception occurred.
                r = k;
            }
            //done
            return r;
        }//PaintMatchEventTimePlanPartlyProcess


        //корректировочка событий в ГРАФЕ ПЛАНА (для правильного формирования матриц
        // при вычислениях МОДЕЛИРОВЩИКОМ ВРЕМЕНИ ИЗ ПЛАНА ПРОЕКТА)
        public static int СorrectEventPlanGraph(string pConnectionString)
        {
            // Status 0 means the graph was read, renumbered and written; otherwise the stage in k
            // is returned.
            int r = 0;
            int k = 1;
            //создание строки Запроса 
            XElement xelement = null;
            string strXML = "";
            string resNum = "";
            //1
            k = 2;
            // Maps each event Name to the "num" of its first occurrence in document order; it is
            // built fresh on each call.
            Hashtable hashNumberEvent = new Hashtable();
            try
            {
                using (SqlConnection connection = new SqlConnection(pConnectionString))
                {
                    // Reads graph model 1 as a single xml value.
                    SqlCommand command = new SqlCommand("valtavanSP_GET_GRAPH_MODEL", connection);
                    command.CommandType = CommandType.StoredProcedure;
                    command.Parameters.Add(new SqlParameter("@parKOD_GRAPH_MODEL", SqlDbType.BigInt, 8));
                    command.Parameters["@parKOD_GRAPH_MODEL"].Value = 1; 
                    //2
                    connection.Open();
                    SqlDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow);
                    //3
                    k = 4;
                    while (reader.Read())
                    {
                        SqlXml x1 = reader.GetSqlXml(0);
                        XmlReader xr = x1.CreateReader();
                        xelement = XElement.Load(xr);
                    }
                    //4
                    k = 5;
                    reader.Close();
                }
                // Descendants walks the whole tree in document order, so "first occurrence" means
                // the earliest event in the XML text.
                var AllEvents = from el in xelement.Descendants("event") select el;
                foreach (XElement elAllEvent in AllEvents)
                {
                    string NameEvent = elAllEvent.Attribute("Name").Value;
                    string numEvent = elAllEvent.Attribute("num").Value;
                    // An event missing its Name or num attribute raises a NullReferenceException,
                    // which ends the loop and returns 5.
                    if (!hashNumberEvent.ContainsKey(NameEvent))
                    {
                        //добавление в хэштаблицу
                        hashNumberEvent.Add(NameEvent, numEvent);
                    }
                    else
                    {
                        //задание номера события по хэштаблице
                        resNum = hashNumberEvent[NameEvent].ToString();
                        // Later duplicates take the first number: with events A num 3, B num 4, A
                        // num 7, the second A is set to 3 while B keeps 4.
                        elAllEvent.Attribute("num").Value = resNum;
                    }
                }
                //завершение работы с XML 
                strXML = xelement.ToString();
                //записать итоговый xml в БД
                Int64 commonKOD = 1;
                // The renumbered document is stored back under graph model code 1.
                ClWriteRootClass.WritePlanGraphModel(pConnectionString, commonKOD, strXML);
            }//try
            catch (Exception ex)
            {
                // Returns 2, 4 or 5 by stage; any change made to the tree before the failure is
                // not written.
                r = k;
            }
            //done
            return r;
        }//СorrectEventPlanGraph


        //Формирование выходной строки значений матрицы инцидентноси из модельера времени
        public static string MAKING_STRING_JOIN(string pConnectionString) { 
        // Builds a string of "e{event}:p{proc}" and "p{proc}:e{event}" pairs joined by "&", from
        // the plan document of process 1.
        int r=0;
		string idIn="";
		string idProcDescendants="";
        string idProcDescendantsOut = "";
		string iN="";
		string rOut="";

        // Stays null if the procedure returns no row; the loop then throws and the exception is
        // wrapped below.
        XElement xelement = null;
        try
        {
            using (SqlConnection connection = new SqlConnection(pConnectionString))
            {
                // Loads the same plan document that PaintMatchEventTimePlanProcess edits and
                // saves.
                SqlCommand command = new SqlCommand("valtavanSP_GET_PLAN_PROCESSES", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add(new SqlParameter("@parID_PROCESS", SqlDbType.BigInt, 8));
                command.Parameters["@parID_PROCESS"].Value = 1 ;
                //2
                connection.Open();
                SqlDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow);
                while (reader.Read())
                {
                    SqlXml x1 = reader.GetSqlXml(0);
                    XmlReader xr = x1.CreateReader();
                    xelement = XElement.Load(xr);
                }
                reader.Close();
            }
                         string Id_procIn = "";
                         // Every direct child of the root is processed here, including the first,
                         // and each must have an id that parses as an Int32 or the call fails.
                         foreach (XElement elP in xelement.Elements())
                         {
                             //извлекаем ИД  процесса
                             Id_procIn = elP.Attribute("id").Value;
                             //приводим ИД процесса к целочисленному 32 разрядному формату
                             int IdProcInt = Convert.ToInt32(Id_procIn);
                             //получаем список процессов 
                             IEnumerable<XElement> XELProc = elP.Elements("proc");

                             // The in and out lists are created once per top-level element, so
                             // they collect pairs from all of its "proc" children before being
                             // joined.
                             List<string> inList = new List<string>();
                             List<string> outList = new List<string>();

                             //теперь проходим по процессам
                             foreach (XElement elProc in XELProc)
                             {
                                 // Id_procIn is reused: from here it holds the current proc's id,
                                 // which is then matched against each event's "idp" attribute.
                                 Id_procIn = elProc.Attribute("id").Value;
                                 //Формируем элементы матрицы Инцидентности матрицы
                                 //-----------------ВХ---------------------------
                                 //создаем XML подмножество входных событий из процесса
                                 IEnumerable<XElement> XELEventIn = elP.Elements("event");

                                 // Only direct "event" children of the top-level element are
                                 // searched, not events nested inside the proc element.
                                 var XElementIn = XELEventIn.Where(elEventIn => (string)elEventIn.Attribute("type") == "in" && (string)elEventIn.Attribute("idp") == Id_procIn);

                                foreach (XElement elementIn in XElementIn)
                                 {
                                     idIn = elementIn.Attribute("id").Value;
                                     // An in event with id 2 on proc 5 yields "e2:p5", meaning an
                                     // arc from event to process.
                                     iN = "e" + idIn + ":p" + Id_procIn;
                                     inList.Add(iN);
                                       }// end for each (XElement elementIn in XElementIn))
                                 //-------------------ВЫХ-----------------------------------
                                 IEnumerable<XElement> XELEventOut = elP.Elements("event");

                                 var XElementOut = XELEventOut.Where(elEventOut => (string)elEventOut.Attribute("type") == "out" && (string)elEventOut.Attribute("idp") == Id_procIn);
                                 foreach (XElement elementOut in XElementOut)
                                 {
                                     idIn = elementOut.Attribute("id").Value;
                                     // An out event with id 3 on proc 5 yields "p5:e3", the
                                     // opposite direction to the in entries.
                                     rOut = "p" + Id_procIn + ":e" + idIn;
                                     outList.Add(rOut);
                                 }// end for each (XElement elementOut in XElementOut))
                             }//end foreach (XElement elProc in XELProc)
                             string[] inArray = inList.ToArray();
                             string joinIn = string.Join("&", inArray);
                             string[] outArray = outList.ToArray();
                             // Each element adds joinIn, "&", joinOut and "&", so with the
                             // examples above the piece is "e2:p5&p5:e3&"; an element with no
                             // matching events still adds "&&".
                             string joinOut = string.Join("&", outArray);
                             //Итоговая строка для формотображения процесса ввиде матриц
                             idProcDescendants = idProcDescendants + joinIn + "&" + joinOut + "&";
                         }
                            //проверяяем длину полученной итоговой строки
                            int l = idProcDescendants.Length;
                            //убиваем последний амперсанд
                            if (l > 0)
                            {
                                // Only the final "&" is removed; with no top-level elements the
                                // result stays an empty string.
                                idProcDescendantsOut = idProcDescendants.Remove(l - 1,1);
                            }
                        }//try
                                catch (Exception ex)
                                {
                                    // Every failure, including SQL, XML and parse errors, is
                                    // rethrown as an ApplicationException with the original
                                    // exception kept as the inner exception.
                                    throw new System.ApplicationException("MAKING_STRING_JOIN: error." + ">>" + ex.Message, ex);
                                 } 
        return idProcDescendantsOut;
        }//MAKING_STRING_JOIN

        //41  Формирование списка вершин от корневой -------------------------------------------------------------------------------------------
        public static string LIST_PARENT_NODE_FROM_GRAPH(string pConnectionString, string ID_Selected_Node)
        {
            //формируем строку записей тип $S$S$S (от корневой в выбранный узел )
            int r = 0;
            // Holds the "/"-separated names from the top ancestor down to the selected node, or
            // "Error" plus a stage number.
            string sRes = "";
            string Test = "";
            XElement xelement = null;
            List<string> liParents = new List<string>();

            //hd
            r = 1;
            // Only SqlException is caught; an InvalidOperationException from Single or a missing
            // attribute leaves the method as it is.
            try
            {
                using (SqlConnection connection = new SqlConnection(pConnectionString))
                {
                    // Reads input graph 1 as one xml value.
                    SqlCommand command = new SqlCommand("valtavanSP_GET_GRAPH_INPUT", connection);
                    command.CommandType = CommandType.StoredProcedure;
                    command.Parameters.Add(new SqlParameter("@parKOD_GRAPH", SqlDbType.BigInt, 8));
                    command.Parameters["@parKOD_GRAPH"].Value = 1;
                    connection.Open();
                    SqlDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow);
                    //hd
                    r = 2;
                    while (reader.Read())
                    {
                        SqlXml x1 = reader.GetSqlXml(0);
                        XmlReader xr = x1.CreateReader();
                        xelement = XElement.Load(xr);
                    }
                    //hd
                    r = 5;
                    reader.Close();
                }
                // DescendantsAndSelf lets the root itself match; the node is found by its id
                // string, and Single throws if no vroot or more than one has that id.
                var levels = xelement.DescendantsAndSelf("vroot").Where(el => (string)el.Attribute("id") == ID_Selected_Node).Single();
                string Id_node = levels.Attribute("id").Value;
                long Id_certain_node = Convert.ToInt64(Id_node);
                // A node with id 0 or below gets no name, so the path then ends with "/" or is
                // empty.
                if (Id_certain_node > 0)
                {
                    Test = levels.Attribute("Name").Value;
                }
                // Ancestors yields the nearest parent first and walks out to the root, taking
                // every enclosing element whatever its element name.
                IEnumerable<XElement> getparents = levels.Ancestors().Select(elP => elP);
                foreach (var parent in getparents)
                {
                    string PfParent = parent.Attribute("id").Value;
                    Int64 AcStr = Convert.ToInt64(PfParent);
                    // The walk stops at the first ancestor with id 0, which is left out together
                    // with every element above it.
                    if (AcStr == 0)
                    {
                        break;
                    }
                    string NameP = parent.Attribute("Name").Value;
                    liParents.Add(NameP);
                }
                //приходится перевернуть элементы списка 
                liParents.Reverse();//потому, что сначала идет самый длинный путь
                // For a root with id 0 holding A (id 1), which holds selected B (id 4), the
                // reversed list is [A] and the result is "A/B".
                foreach (string liP in liParents)
                {
                    sRes = sRes + liP + "/";
                }
                sRes = sRes + Test;
                liParents.Clear();
                liParents = null;
            }
            catch (SqlException e)
            {
                // r is 1 if the failure came before the reader opened, 2 while reading rows, and 5
                // afterwards.
                sRes = "Error" + Convert.ToString(r);
            }
            return sRes;
        }//LIST_PARENT_NODE_FROM_GRAPH

        //Формирование строки КНТ по поиску НТ главы
        public static string StringListOperation(string pConnectionString, string pSlovo)
        { string sRes = "";
            
            // r is set to 1 before any SQL call, so the error message always reports stage 1.
            int r = 0;
            //создание строки Запроса 
            string rAdd = "";
            try
            {
                r = 1;
                SqlConnection conn = new SqlConnection(pConnectionString);
                // The procedure is asked for rows matching the word, sent as VarChar(100).
                SqlCommand cmd = new SqlCommand("valtavanSP_GET_LIST_BO_BY_CHAR", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@parSLOVO", SqlDbType.VarChar, 100));
                cmd.Parameters["@parSLOVO"].Value = pSlovo;
                //2
                using (conn)
                {
                    conn.Open();
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        string KOD_OP = "";
                        string NAME_OP = "";
                        string AD_SKU = "";
                        // Null values in the three text columns become "-" so each record always
                        // has three fields.
                        if (dr.IsDBNull(0))
                        {
                            KOD_OP = "-";
                        }
                        else
                        {
                            KOD_OP = dr.GetString(0);
                        }
                        if (dr.IsDBNull(1))
                        {
                            NAME_OP = "-";
                        }
                        else
                        {
                            NAME_OP = dr.GetString(1);
                        }
                        if (dr.IsDBNull(2))
                        {
                            AD_SKU = "-";
                        }
                        else
                        {
                            AD_SKU = dr.GetString(2);
                        }
                        if (!dr.IsDBNull(3))
                        {
                            Int64 ID_OP = dr.GetInt64(3);
                        }
                        // Each row adds "code:name:sku$"; a row with nulls in all three text
                        // columns adds "-:-:-$".
                        sRes = sRes + KOD_OP + ":" + NAME_OP + ":" + AD_SKU + "$";  
                    }
                    dr.Close();
                }
                // TrimEnd removes the trailing "$" chars, so no rows gives an empty string and two
                // rows give "a:b:c$d:e:f".
                sRes = sRes.TrimEnd('$');
                rAdd = sRes;
            }
            catch (SqlException e)
            {
                string rAdder = Convert.ToString(r);
                // Only SqlException is converted; the new ApplicationException carries the
                // procedure name, stage and message but no inner exception.
                throw new System.ApplicationException("valtavanSP_GET_LIST_BO_BY_CHAR: " + rAdder + " error." + ">>" + e.Message);
            }
            return rAdd;
        }//StringListOperation
        //Формирование строки КНТ по поиску событий (основной список)
         public static string StringListInputEvent(string pConnectionString, string pIdProc)
         {
             string sRes = "";
             int r = 0;
            //создание строки Запроса 
            string rAdd = "";
            string sMinus = "-";
            // The process id is parsed before the try block, so text that is not an Int64 throws a
            // FormatException straight to the caller.
            Int64 ID_PR = Convert.ToInt64(pIdProc);
            try
            {
                r = 1;
                SqlConnection conn = new SqlConnection(pConnectionString);
                // Returns the input events of the process; only the name in the second column is
                // used to build the result.
                SqlCommand cmd = new SqlCommand("valtavanSP_GET_LIST_INPUT_EVENT_FOR_CHECKLIST", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@parID_BP", SqlDbType.BigInt, 8));
                cmd.Parameters["@parID_BP"].Value = ID_PR;
                //2
                using (conn)
                {
                    conn.Open();
                    SqlDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        string NAME_EVENT = "";
                        if (!dr.IsDBNull(0))
                        {
                            string ID_EVENT = dr.GetString(0);
                        }
                        if (dr.IsDBNull(1))
                        {
                            NAME_EVENT = "-";
                        }
                        else
                        {
                            NAME_EVENT = dr.GetString(1);
                        }
                        // A second connection is opened through StringListInputEventDop for each
                        // row while this reader is still open.
                        string CHR_EV = StringListInputEventDop(pConnectionString, NAME_EVENT);
                        // The lookup result has the form "id$name", with several rows joined by
                        // "#"; with "10$A#11$B" only "10" and "A#11" are read.
                        string[] vrCH = CHR_EV.Split('$');
                        string ID_EV = vrCH[0];
                        // If the lookup returns no rows, Split yields a single element and this
                        // index throws IndexOutOfRangeException, which the SqlException handler
                        // does not catch.
                        string NAME_EV = vrCH[1];
                        // A lookup id of "0" falls back to "-" plus the original event name;
                        // otherwise the looked-up id and name are used, giving "id:name".
                        if (ID_EV == "0")
                        {
                            sRes = sRes + sMinus + ":" + NAME_EVENT + "$";
                        }
                        else {
                            sRes = sRes + ID_EV + ":" + NAME_EV + "$";
                        }
                        }
                        dr.Close();
                    }
                    // The trailing "$" is removed, so the result is "id:name" entries joined by
                    // "$", or an empty string.
                    sRes = sRes.TrimEnd('$');
                    rAdd = sRes;
             }//try
            catch (SqlException e)
            {
                string rAdder = Convert.ToString(r);
                // Only SqlException is wrapped, with stage 1 in the message and without an inner
                // exception.
                throw new System.ApplicationException("valtavanSP_GET_LIST_INPUT_EVENT_FOR_CHECKLIST: " + rAdder + " error." + ">>" + e.Message);
            }
            return rAdd;
        }//StringListInputEvent

         public static string StringListInputEventDop(string pConnectionString, string pNameEvent)
         {
             // Builds "id$name" for each row returned for the event name, joined by "#".
             string sRes = "";
             int r = 0;
            //создание строки Запроса 
             string rAdd = ""; 
             try
            {
                    r = 1;
                    SqlConnection conn = new SqlConnection(pConnectionString);
                    // The event name is passed as VarChar(150).
                    SqlCommand cmd = new SqlCommand("valtavanSP_GET_LIST_INPUT_EVENT_FOR_CHECKLIST_dop", conn);
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add(new SqlParameter("@parNAME_EVENT", SqlDbType.VarChar, 150));
                    cmd.Parameters["@parNAME_EVENT"].Value = pNameEvent ;
                    //2
                    using (conn)
                    {
                        conn.Open();
                        SqlDataReader dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {
                            string NAME_EVENT = "";
                            string ID_EVENT = "";
                            // Null columns become "-", so a row with a null id reads "-$name".
                            if (dr.IsDBNull(0))
                            {
                                ID_EVENT = "-";
                            }
                            else {
                                ID_EVENT = dr.GetString(0);
                            }
                            if (dr.IsDBNull(1))
                            {
                                NAME_EVENT = "-";
                            }
                            else
                            {
                                NAME_EVENT = dr.GetString(1);
                            }
                            // The "#" separator goes between rows only, so two rows give
                            // "7$Start#9$Stop" and no rows give an empty string.
                            if (sRes != "")
                            {
                                sRes = sRes + "#";
                            }
                            sRes = sRes + ID_EVENT + "$" + NAME_EVENT;
                        }
                        dr.Close();
                    }
                    // The caller splits this on "$" and reads the first two parts.
                    rAdd = sRes;
                   }//try
            catch (SqlException e)
            {
                string rAdder = Convert.ToString(r);
                // Only SqlException is wrapped into an ApplicationException with stage 1 and the
                // database message.
                throw new System.ApplicationException("valtavanSP_GET_LIST_INPUT_EVENT_FOR_CHECKLIST: " + rAdder + " error." + ">>" + e.Message);
            }
            return rAdd;
        }//StringListInputEventDop

         //Формирование строки КНТ по поиску событий (основной список)
         public static string StringListOutputEvent(string pConnectionString, string pIdProc)
         {
             string sRes = "";
             int r = 0;
             //создание строки Запроса 
             string rAdd = "";
             string sMinus = "-";
             // Parsed before the try block, so a non-numeric process id throws a FormatException
             // straight to the caller.
             Int64 ID_PR = Convert.ToInt64(pIdProc);
             try
             {
                 r = 1;
                 SqlConnection conn = new SqlConnection(pConnectionString);
                 // Returns the output events of the process; as in StringListInputEvent, only the
                 // second column's name is used.
                 SqlCommand cmd = new SqlCommand("valtavanSP_GET_LIST_OUTPUT_EVENT_FOR_CHECKLIST", conn);
                 cmd.CommandType = CommandType.StoredProcedure;
                 cmd.Parameters.Add(new SqlParameter("@parID_BP", SqlDbType.BigInt, 8));
                 cmd.Parameters["@parID_BP"].Value = ID_PR;
                 //2
                 using (conn)
                 {
                     conn.Open();
                     SqlDataReader dr = cmd.ExecuteReader();
                     while (dr.Read())
                     {
                         string NAME_EVENT = "";
                         if (!dr.IsDBNull(0))
                         {
                             string ID_EVENT = dr.GetString(0);
                         }
                         if (dr.IsDBNull(1))
                         {
                             NAME_EVENT = "-";
                         }
                         else
                         {
                             NAME_EVENT = dr.GetString(1);
                         }
                         // The per-row lookup goes through StringListOutputEventDop, whose result
                         // is split on "$" and read by its first two parts.
                         string CHR_EV = StringListOutputEventDop(pConnectionString, NAME_EVENT);
                         string[] vrCH = CHR_EV.Split('$');
                         string ID_EV = vrCH[0];
                         string NAME_EV = vrCH[1];
                         // The field order is the reverse of StringListInputEvent: "name:id", or
                         // "name:-" when the lookup id is "0".
                         if (ID_EV == "0")
                         {
                             sRes = sRes + NAME_EVENT+":"+ sMinus + "$";
                         }
                         else
                         {
                             sRes = sRes + NAME_EV + ":" + ID_EV + "$";
                         }
                     }
                     dr.Close();
                 }
                 // Removes the trailing "$" chars, leaving "name:id" entries joined by "$", or an
                 // empty string when there are no rows.
                 sRes = sRes.TrimEnd('$');
                 rAdd = sRes;
             }//try
             catch (SqlException e)
             {
                 string rAdder = Convert.ToString(r);
                 // Only SqlException is converted; a short lookup result or parse error leaves as
                 // its own exception type.
                 throw new System.ApplicationException("valtavanSP_GET_LIST_OUTPUT_EVENT_FOR_CHECKLIST: " + rAdder + " error." + ">>" + e.Message);
             }
             return rAdd;
         }//StringListOutputEvent

    }// конец класса
}// конец namespact
