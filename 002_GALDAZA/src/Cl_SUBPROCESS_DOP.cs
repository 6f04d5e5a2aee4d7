/*
 * Builds drawing data for a subprocess out of rows that SQL Server stored procedures return.
 * GET_LIST_BP_WITH_POST_FOR_SUBPROCESS returns the procs of a subprocess, and the two
 * GET_LIST_PROC_..._EVENT_WITH_ID_FOR_SUBPROCESS readers return their input and output event rows.
 * Four plan builders use these rows to place procs on numbered layers: they start from the procs
 * on the start event, then follow each layer's output event texts to the unplaced procs that take
 * the same text as input. The builders return a vroot XML string of layer elements.
 * MAKING_STRING_LAYER_FOR_DRAW_MODEL_SUBPROCESS flattens that XML into one delimited node-and-link
 * string, and CREATE_START_FIN_EVENT reads its first and last layers to rewrite a subprocess's
 * stored start and finish events. No state is shared between calls, and SqlException failures are
 * rethrown as ApplicationException carrying the stored procedure's message.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;

using System.Xml.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Windows.Forms;//запуск мессакджбоксов для отладки

namespace GaldaZa
{
    /// <summary>
    /// Holder of static methods only; it has no fields, so nothing is cached between calls and
    /// callers pass the connection string every time. Every method that talks to the database
    /// builds its own SqlConnection and closes or disposes it before returning.
    /// </summary>
    public class Cl_SUBPROCESS_DOP
    {
        /// <summary>
        /// Returns every row of the stored procedure as "name#id" pairs joined by '@'. Both columns
        /// are read with GetString, so the procedure must return them as text. Rows ("Start","7")
        /// and ("Stop","9") give "Start#7@Stop#9", and no rows give an empty string. The call takes
        /// no parameter, so the list does not depend on any subprocess.
        /// </summary>
        public static string string_GET_LIST_EVENT_INPUT_SP(string pConnectionString)
        {
            int VIX_POINT = 0;
            string sREZULT = "";
            
            try
            {
                VIX_POINT = 1;
                SqlConnection cn = new SqlConnection(pConnectionString);
                SqlCommand cmd = new SqlCommand("GET_LIST_EVENT_INPUT_SP", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                // The using block disposes the connection when the read loop ends, and also when a
                // read throws; on the normal path the reader is closed just before that.
                using (cn)
                {
                    cn.Open();
                    SqlDataReader dr = cmd.ExecuteReader();
                    while ((dr.Read()))
                    {
                        
                        string sEVENT_NAME_STRING = dr.GetString(0);
                        string sEVENT_NAME_ID = dr.GetString(1);
                        // Each row appends "name#id@", so the text always ends with one separator
                        // while the loop runs; the caller can split on '@' first and on '#'
                        // second.
                        sREZULT = sREZULT + sEVENT_NAME_STRING + "#" + sEVENT_NAME_ID + "@"; 
                    }
                    dr.Close();
                }
                // Removes the separator left after the last pair. On an empty result nothing is
                // trimmed and the empty string is returned.
                sREZULT = sREZULT.TrimEnd('@');

                return sREZULT;
            }

            catch (SqlException SQL_err)
            {
                // Only SqlException is caught, and it is rethrown with the method name and
                // VIX_POINT, which is 1 by the time any database work starts. Other failures, such
                // as a cast error from GetString on a column that is not text, reach the caller
                // unchanged.
                string sVix_Point = Convert.ToString(VIX_POINT);
                throw new System.ApplicationException("string_GET_LIST_EVENT_INPUT_SP: " + sVix_Point + " error.>>" + SQL_err.Message);
            }
            // КОНЕЦ string_GET_LIST_EVENT_INPUT_SP*******************************
        }

        /// <summary>
        /// Output-event counterpart of string_GET_LIST_EVENT_INPUT_SP. It produces the same
        /// "name#id" pairs joined by '@', the same empty string when the procedure returns no rows,
        /// and the same error wrapping under its own method name.
        /// </summary>
        public static string string_GET_LIST_EVENT_OUTPUT_SP(string pConnectionString)
        {
            int VIX_POINT = 0;
            string sREZULT = "";

            try
            {
                VIX_POINT = 1;
                SqlConnection cn = new SqlConnection(pConnectionString);
                SqlCommand cmd = new SqlCommand("GET_LIST_EVENT_OUTPUT_SP", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                using (cn)
                {
                    cn.Open();
                    SqlDataReader dr = cmd.ExecuteReader();
                    while ((dr.Read()))
                    {
                        
                        string sEVENT_NAME_STRING = dr.GetString(0);
                        string sEVENT_NAME_ID = dr.GetString(1);
                        sREZULT = sREZULT + sEVENT_NAME_STRING + "#" + sEVENT_NAME_ID + "@";                  
                    }
                    dr.Close();
                }
                sREZULT = sREZULT.TrimEnd('@');

                return sREZULT;
            }

            catch (SqlException SQL_err)
            {
                string sVix_Point = Convert.ToString(VIX_POINT);
                // The prefix names this method, so a caller that shows the message can tell which
                // of the two lists failed.
                throw new System.ApplicationException("string_GET_LIST_EVENT_OUTPUT_SP: " + sVix_Point + " error.>>" + SQL_err.Message);
            }
            // КОНЕЦ string_GET_LIST_EVENT_OUTPUT_SP*******************************
        }

        //DUBL Получим XML план подпроцесса по ID процедуры, которая его содержит
        //==============================================================
        public static string MAKE_XML_PLAN_FOR_SUBPRCESS_DBL(
                                                         string pConnectionString
                                                       , long pID_POCEDURE_including_SUBPROCESS )
        {
            // Builds the layered XML plan for the subprocess held by procedure
            // pID_POCEDURE_including_SUBPROCESS. Before the try block it looks up three things in
            // turn: the subprocess name from the procedure id, the subprocess id from that name,
            // and the start event name from the subprocess id. Failures in these lookups are not
            // handled by the catch further down.
            int VIX_POINT = 0;
            // nLayer is the layer read in the current pass and nLayerNext the one being filled
            // from it. The layer ids in the XML are these numbers as strings, starting at "1".
            int nLayer = 0;
            int nLayerNext = 0;
            string sREZULT = "";
            
            long vIdProcX = 0;

            string sFullNameProcX = Convert.ToString(vIdProcX);

            //---------------------------------------------------------------------
            string subprocFullname = GET_NAME_SUBPROCESS_BY_ID_PROC(pConnectionString, pID_POCEDURE_including_SUBPROCESS);
            //---------------------------------------------------------------------
            long subprocID = Cl_MAKE_GRAPH_WITH_SUBPROCESS.GET_ID_SUBPROCESS_BY_NAME(pConnectionString, subprocFullname);

            //имя входного  стартового процесса для подпроцессного графа по двойному клику на подпроцессе (по shape)
            //================================================================
            string inputEventName = GetStartNameEventForSubprocess_by_dblclick(pConnectionString, subprocID);
            //================================================================

            try
            {
                // VIX_POINT only feeds the error message: it is 1 here and becomes 999 once the
                // layering loop has started placing procs.
                VIX_POINT = 1;

                // 1. Готовим LINQ коллекцию, которая содержит ВСЕ процессы с их структурой (без связей)
                List<Cl_NameProc_IdP_NamePost_IdR> ListOfAllProcWithStructure = GET_LIST_BP_WITH_POST_FOR_SUBPROCESS(pConnectionString,subprocID);

                // Input rows hold proc id, event text, kind code and event id. Several procs may
                // list the same event text, and that shared text is what joins an output event of
                // one proc to the procs that start on it.
                List<CL_PROC_EVENT_ID> ListOfEventsInSP = GET_LIST_PROC_START_EVENT_WITH_ID_FOR_SUBPROCESS(pConnectionString, subprocID);

                // Output rows have the same shape. Their event texts become the out events that
                // the layering loop matches against input texts.
                List<CL_PROC_EVENT_ID> ListOfEventsOutSP = GET_LIST_PROC_FIN_EVENT_WITH_ID_FOR_SUBPROCESS(pConnectionString, subprocID);

                            
                //Если EventText специальный DBL - Замена ID на ProcName
                //-------------------------------
                IEnumerable<CL_PROC_EVENT_ID> EventsDBLforInput_sa = ListOfEventsInSP.Where(item_sa => item_sa.propKOD_TYPE_BO == 11);
                // Input rows with kind 11 carry compound text: the part after the first "<->"
                // becomes the event text, so "A<->Approved" turns into "Approved" and can match a
                // plain output event "Approved". The rows are changed in place, so every later use
                // of ListOfEventsInSP sees the cut text. The Where query filters on the kind code,
                // which this loop does not change, so mutating propEVENT while enumerating it is
                // harmless to the filter.
                int iEventsDBL_sa = EventsDBLforInput_sa.Count();
                if (iEventsDBL_sa > 0)
                {
                    foreach (CL_PROC_EVENT_ID rowEvent_sa in EventsDBLforInput_sa)
                    {
                        long vIdProc = rowEvent_sa.propIdProc;
                        string vEVENT = rowEvent_sa.propEVENT;
                        int indVb_sa = vEVENT.IndexOf("<->");
                        string VixEventName = vEVENT.Substring(indVb_sa + 3);
                        rowEvent_sa.propEVENT = VixEventName;
                        // The proc's existing row supplies the post name and post id for a
                        // replacement row, which takes its name from
                        // GET_NAME_SUBPROCESS_BY_ID_PROC and type 10. Precondition: the proc id
                        // has a row in ListOfAllProcWithStructure, because vRow is read directly
                        // and a null would throw on the next lines.
                        Cl_NameProc_IdP_NamePost_IdR vRow = ListOfAllProcWithStructure.FirstOrDefault(find_proc => find_proc.propIdProc == vIdProc);
                        string name_proc_sa = GET_NAME_SUBPROCESS_BY_ID_PROC(pConnectionString, vIdProc);
                        Cl_NameProc_IdP_NamePost_IdR newRowDBL_sa = new Cl_NameProc_IdP_NamePost_IdR();
                        newRowDBL_sa.propNameProc = name_proc_sa;
                        newRowDBL_sa.propIdProc = vRow.propIdProc;
                        newRowDBL_sa.propNamePost = vRow.propNamePost;
                        newRowDBL_sa.propIdPost = vRow.propIdPost;
                        newRowDBL_sa.propTypeBP = 10;
                        // The Any test keeps a single type-10 row per proc even when that proc has
                        // several kind-11 inputs. RemoveAll then drops its type-0 row, so the
                        // Single lookups further down find the type-10 row in its place.
                        if (!ListOfAllProcWithStructure.Any(x => x.propIdProc == vIdProc && x.propTypeBP == 10))
                            ListOfAllProcWithStructure.Add(newRowDBL_sa);
                        ListOfAllProcWithStructure.RemoveAll(x => x.propIdProc == vIdProc && x.propTypeBP == 0);
                    }
                }    
                
                // Output rows with kind 12 only lose the text up to and including "<->"; unlike
                // the input case, their procs are not renamed.
                IEnumerable<CL_PROC_EVENT_ID> EventsDBLforOut_sf = ListOfEventsOutSP.Where(item_sf => item_sf.propKOD_TYPE_BO == 12);
                int iEventsDBL_sf = EventsDBLforOut_sf.Count();
                if (iEventsDBL_sf > 0)
                {
                    foreach (CL_PROC_EVENT_ID rowEvent_sf in EventsDBLforOut_sf)
                    {
                        string vEVENT = rowEvent_sf.propEVENT;
                        int indVb_sf = vEVENT.IndexOf("<->");
                        string VixEventName = vEVENT.Substring(indVb_sf + 3);
                        rowEvent_sf.propEVENT = VixEventName;
                    }
                }    
                //--------------------------------
                
                //Адресные прсвоения имени события
                //===================================
                Hashtable h_adrEvent = new Hashtable();
                // h_adrEvent numbers each distinct event text from 1, taking input texts first and
                // output texts after, in list order. For inputs A, B, A and outputs B, C it holds
                // A=1, B=2, C=3. The number becomes the h_kod attribute, so one event text has one
                // h_kod on every layer. This runs after the "<->" cut, so the cut texts are the
                // keys.
                int i_HADR = 0;
                foreach (CL_PROC_EVENT_ID rowEvent in ListOfEventsInSP)
                {
                    string kEVENT = rowEvent.propEVENT;
                    if (!h_adrEvent.ContainsKey(kEVENT))
                    {
                        i_HADR++;
                        h_adrEvent.Add(kEVENT, i_HADR);
                    }
                }

                foreach (CL_PROC_EVENT_ID rowEvent in ListOfEventsOutSP)
                {
                    string kEVENT = rowEvent.propEVENT;
                    if (!h_adrEvent.ContainsKey(kEVENT))
                    {
                        i_HADR++;
                        h_adrEvent.Add(kEVENT, i_HADR);
                    }
                }
                //===================================


                string sPlanTemplate = "<vroot><layer id=\"1\"></layer></vroot>";

                // 2. Заводим структуру вида "vroot"
                // //проинициализируем нужные объекты XElements
                
                XElement XmlPlanThisPacket = XElement.Parse(sPlanTemplate);
                // Parsing the template and then calling RemoveAll leaves an empty vroot, so the
                // template's own layer does not remain and layers appear only as they are appended
                // below.
                XmlPlanThisPacket.RemoveAll();

                // 3. Продолжим готовить "vroot"
                // Конвертируем в LINQ готовый XML документ, содержащий
                // - элементы событий XML (которые помечены как event) из слоя id="2"
                // - от них определим для какой процедуры должен быть первым слоем

                string sProcUsedInLayerPREV = "";
                // sProcUsedInLayerPREV records every proc placed on any layer as "=id" pieces, for
                // example "=5=12". The layering loop checks it before placing a proc, so a proc
                // lands on at most one layer after layer 1.
                nLayer = 1;

                XElement XmlPlanLevel = new XElement("layer", new XAttribute("id", nLayer));
                // Ids of the procs placed in the layer being built; once the procs are in, their
                // input and output rows are copied into that same layer as event elements.
                List<long> ListOfLastProcIsStart = new List<long>();

                // Layer 1 takes the proc of every input row whose text equals inputEventName. When
                // nothing matches, layer 1 gets no proc and no event, the loop below finds no
                // output events and stops, and the result is a vroot holding only an empty layer
                // 1.
                IEnumerable<CL_PROC_EVENT_ID> xxxx_sL = ListOfEventsInSP.Where(item_s => item_s.propEVENT == inputEventName);
                int ixxx_sL = xxxx_sL.Count();
                if (ixxx_sL > 0)
                {
                    foreach (CL_PROC_EVENT_ID rowEvent in xxxx_sL)
                    {
                        long seekedProcID = rowEvent.propIdProc;
                        string sseekedProcID = Convert.ToString(seekedProcID);

                        // Single throws InvalidOperationException when the proc id has no row or
                        // more than one. That is not a SqlException, so it leaves the method
                        // without the VIX_POINT wrapping.
                        Cl_NameProc_IdP_NamePost_IdR el_PlastProc = ListOfAllProcWithStructure.Where(el_PL => el_PL.propIdProc == seekedProcID).Single();

                        string LayerProc_NameProc = el_PlastProc.propNameProc;
                        string LayerProc_Role = el_PlastProc.propNamePost;
                        long LayerProc_IdProc = el_PlastProc.propIdProc;
                        string sLayerProc_IdProc = Convert.ToString(LayerProc_IdProc);
                        long LayerProc_IdRole = el_PlastProc.propIdPost;
                        string sLayerProc_IdRole = Convert.ToString(LayerProc_IdRole);
                        int LayerProc_Type = el_PlastProc.propTypeBP;
                        string sLayerProc_Type = Convert.ToString(LayerProc_Type);

                        // Each placed proc becomes a proc element with Name, id, Role, idRole and
                        // type. MAKING_STRING_LAYER_FOR_DRAW_MODEL_SUBPROCESS later reads id,
                        // Name, Role and type back from it.
                        XElement XmlRowOfPlanLevel = new XElement("proc", 
                                                                  new XAttribute("Name", LayerProc_NameProc),
                                                                  new XAttribute("id", sLayerProc_IdProc),
                                                                  new XAttribute("Role", LayerProc_Role),
                                                                  new XAttribute("idRole", sLayerProc_IdRole),
                                                                  new XAttribute("type", sLayerProc_Type));
                        XmlPlanLevel.Add(XmlRowOfPlanLevel);
                        ListOfLastProcIsStart.Add(seekedProcID);
                        // Marks the proc as placed: after ids 5 and 12 the string reads "=5=12".
                        sProcUsedInLayerPREV = sProcUsedInLayerPREV + '=' + sseekedProcID;

                    }
                }
                // Вставим в этот это слой все входные и выходные события для процесса, который стоит первым
                // но сначала проверкка что процесс первый
                //-----------------------------------------------------------------------
                foreach (CL_PROC_EVENT_ID rowEvent_in in ListOfEventsInSP)
                {
                    long IdStartProcForEvent = rowEvent_in.propIdProc;
                    string sIdStartProcForEvent = Convert.ToString(IdStartProcForEvent);
                    string eventName_in = rowEvent_in.propEVENT;
                    long idEVENTforStart_in = rowEvent_in.propID_EVENT;
                    int kodTypeBO = rowEvent_in.propKOD_TYPE_BO;
                    string sKodTypeBO = Convert.ToString(kodTypeBO);

                    // Every input row of a start proc becomes an "in" event of layer 1, not only
                    // the start event itself: a start proc with inputs "Begin" and "Docs" gets
                    // both. Counting the Where result is a membership test on
                    // ListOfLastProcIsStart.
                    IEnumerable<long> cProc_n = ListOfLastProcIsStart.Where(procElem => procElem == IdStartProcForEvent);
                    int nProc_n = cProc_n.Count();
                    if (nProc_n > 0)
                    {
                        string sIdEForStart = Convert.ToString(idEVENTforStart_in);
                        // The hashtable holds a value for this text because every event text of
                        // both lists was numbered above; the boxed int is unboxed and written as a
                        // string.
                        string svix_IX = Convert.ToString((int)h_adrEvent[eventName_in]);
                        XElement XmlRowOfPlanLevel = new XElement("event"
                                                                  , new XAttribute("Name", eventName_in)
                                                                  , new XAttribute("idp", sIdStartProcForEvent)
                                                                  , new XAttribute("id", sIdEForStart)
                                                                  , new XAttribute("type", "in")
                                                                  , new XAttribute("kind", sKodTypeBO)
                                                                  , new XAttribute("h_kod", svix_IX));
                        XmlPlanLevel.Add(XmlRowOfPlanLevel);
                    }
                }

                // Output rows of the start procs become "out" events of layer 1. The first pass of
                // the loop reads these out events to find the procs of layer 2.
                foreach (CL_PROC_EVENT_ID rowEvent_out in ListOfEventsOutSP)
                {
                    long IdFinProcForEvent = rowEvent_out.propIdProc;
                    string sIdStartProcForEvent = Convert.ToString(IdFinProcForEvent);
                    string eventName_out = rowEvent_out.propEVENT;
                    long idEVENTforFin_out = rowEvent_out.propID_EVENT;
                    int kodTypeBO = rowEvent_out.propKOD_TYPE_BO;
                    string sKodTypeBO = Convert.ToString(kodTypeBO);

                    IEnumerable<long> cProc_n = ListOfLastProcIsStart.Where(procElem => procElem == IdFinProcForEvent);
                    int nProc_n = cProc_n.Count();
                    if (nProc_n > 0)
                    {
                        string sIdEForStart = Convert.ToString(idEVENTforFin_out);
                        string svix_IX = Convert.ToString((int)h_adrEvent[eventName_out]);
                        XElement XmlRowOfPlanLevel = new XElement("event", new XAttribute("Name", eventName_out), new XAttribute("idp", sIdStartProcForEvent), new XAttribute("id", sIdEForStart), new XAttribute("type", "out"), new XAttribute("kind", sKodTypeBO), new XAttribute("h_kod", svix_IX));
                        XmlPlanLevel.Add(XmlRowOfPlanLevel);
                    }
                }

                // Layer 1 is attached before the loop, because the loop finds the layer it reads
                // by searching XmlPlanThisPacket for the matching id.
                XmlPlanThisPacket.Add(XmlPlanLevel);
                //-----------------------------------------------------------------------


                //Вставим далее прочие процессы, которые по событиям должны стоять на других слоях
                //наращивая слои - Начинаем цикл слоеной графовой раскладки

                nLayer = 0;
                //#################### Признак завершения цикла процедурного кучкования ##########
                int iTerminatorGraphBuilding = 1;
                // Each pass reads layer nLayer and collects the unplaced procs whose input text
                // equals one of that layer's out event names. It puts them, with all their events,
                // on layer nLayer+1. A pass that finds no such proc clears the flag. Every pass
                // that goes on places at least one new proc and the used list blocks repeats, so
                // the number of passes cannot exceed the number of procs plus one.
                while (iTerminatorGraphBuilding == 1)
                {

                    // nLayer was reset to 0 just above, so the first pass reads layer 1.
                    nLayer = nLayer + 1;

                    //##################################################################################################
                    //Далее работаем какбы второй раз с такой новацией - на LAYER > 1 пойдем вниз вглубь по Event-ам
                    //##################################################################################################

                    IEnumerable<XElement> XmlEventLayer = XmlPlanThisPacket.Descendants("layer");
                    // Single needs layer nLayer to be present exactly once. A pass only gets past
                    // the check below when some unplaced proc matches; that proc is then placed,
                    // so the layer it fills is attached at the end of the pass.
                    XElement elProcLayer = XmlEventLayer.Where(elLayer => (string)elLayer.Attribute("id") == Convert.ToString(nLayer)).Single();

                    //Пустого и нового слоя              
                    nLayerNext = nLayer + 1;
                    string snLayer = Convert.ToString(nLayerNext);

                    int n_new_proc_on_layer = 0;

                    // The next layer is built detached and attached only if a proc lands on it.
                    // The used-list check then runs against a layer that is not yet part of the
                    // tree.
                    XElement XmlPlanNextLevel = new XElement("layer", new XAttribute("id", snLayer));

                    //Заведем объект - вновь вводимый "слой" для страта следующих процессов
                    IEnumerable<XElement> ListOfEventsOut = elProcLayer.Descendants("event").Where(el => (string)el.Attribute("type") == "out");

                    // nRepetition_n counts input rows that would bring an unplaced proc into the
                    // next layer. Only whether it is zero matters.
                    int nRepetition_n = 0;

                    //Сначала посмотрим лейер на сколько там новых процесов
                    foreach (XElement elE_level_out in ListOfEventsOut)
                    {
                        string checkEventName = elE_level_out.Attribute("Name").Value;

                        IEnumerable<CL_PROC_EVENT_ID> levelValues_check = ListOfEventsInSP.Where(item_check => item_check.propEVENT == checkEventName);
                        int iLevel_check = levelValues_check.Count();
                        if (iLevel_check > 0)
                        {
                            foreach (CL_PROC_EVENT_ID eventProc in levelValues_check)
                            {
                                long idProc = eventProc.propIdProc;
                                string sIdProc = Convert.ToString(idProc);
                                string sSeekProc = "=" + sIdProc;
                                // Appending "=" to the used list and searching for "=id=" matches
                                // whole ids. In "=5=12=", the search for "=1=" fails and "=12=" is
                                // found at position 2, so proc 1 is not mistaken for part of 12.
                                int pos_d = (sProcUsedInLayerPREV + "=").IndexOf(sSeekProc + "=");
                                if (pos_d == -1)
                                    nRepetition_n = nRepetition_n + 1;
                            }
                        }
                    }

                    // No out event of this layer leads to an unplaced proc, so building stops. The
                    // continue jumps to the while test, which now fails.
                    if (nRepetition_n == 0)
                    {
                        iTerminatorGraphBuilding = 0;
                        continue;
                    }


                    // Second walk over the same out events, this time placing procs.
                    // ListOfEventsOut is a lazy query over layer nLayer, which this pass does not
                    // change, so both walks see the same events.
                    foreach (XElement elE_level in ListOfEventsOut)
                    {
                        //Если найденый в этом слое новый процесс не использовался ранее - внесем его
                        //------------------------
                        string VixEventName = elE_level.Attribute("Name").Value;

                        // A new list for each out event, so the copy step below only handles procs
                        // placed for this event; procs placed for an earlier event of the pass
                        // already had their events copied.
                        ListOfLastProcIsStart = new List<long>();

                        // All input rows that share the out event's text. One event can start
                        // several procs, and every unplaced one goes on the same next layer.
                        IEnumerable<CL_PROC_EVENT_ID> levelValues = ListOfEventsInSP.Where(item_sL => item_sL.propEVENT == VixEventName);
                        int iLevel = levelValues.Count();
                        if (iLevel > 0)
                        {
                            foreach (CL_PROC_EVENT_ID rowLevelProc in levelValues)
                            {
                                long vIdProcL = rowLevelProc.propIdProc;
                                string sIdProcL = Convert.ToString(vIdProcL);
                                string sSeek = "=" + sIdProcL;
                                // The check is repeated here instead of being taken from the
                                // counting walk: a proc reachable from two out events of this
                                // layer is placed for the first one and skipped for the second.
                                int pos_s = (sProcUsedInLayerPREV + "=").IndexOf(sSeek + "=");
                                if (pos_s == -1)
                                {
                                    // Same lookup as for layer 1, with the same
                                    // InvalidOperationException when the proc id has zero or
                                    // several rows.
                                    Cl_NameProc_IdP_NamePost_IdR el_PLastProc = ListOfAllProcWithStructure.Where(el_PL => el_PL.propIdProc == vIdProcL).Single();
                                    string LayerProc_NameProc = el_PLastProc.propNameProc;
                                    string LayerProc_Role = el_PLastProc.propNamePost;
                                    long LayerProc_IdProc = el_PLastProc.propIdProc;
                                    string sLayerProc_IdProc = Convert.ToString(LayerProc_IdProc);
                                    long LayerProc_IdRole = el_PLastProc.propIdPost;
                                    string sLayerProc_IdRole = Convert.ToString(LayerProc_IdRole);
                                    int LayerProc_Type = el_PLastProc.propTypeBP;
                                    string sLayerProc_Type = Convert.ToString(LayerProc_Type);

                                    XElement XmlRowOfPlanLevel_2 = new XElement("proc", new XAttribute("Name", LayerProc_NameProc), new XAttribute("id", sLayerProc_IdProc), new XAttribute("Role", LayerProc_Role), new XAttribute("idRole", sLayerProc_IdRole), new XAttribute("type", sLayerProc_Type));
                                    XmlPlanNextLevel.Add(XmlRowOfPlanLevel_2);
                                    ListOfLastProcIsStart.Add(vIdProcL);

                                    // Marking the proc here also stops cycles. If A's output leads
                                    // to B and B's output leads back to A, A is already in the
                                    // list when B's layer is read, so it is not placed again and
                                    // the loop can end.
                                    sProcUsedInLayerPREV = sProcUsedInLayerPREV + '=' + sIdProcL;

                                    // Tells the end of the pass that the next layer holds at least
                                    // one proc.
                                    n_new_proc_on_layer = 1;

                                }
                                // From here on, an error message reports 999 instead of 1.
                                VIX_POINT = 999;
                            }
                            VIX_POINT = 999;

                            //Вставляем новому слою его входные + донорские события
                            //=============
                            foreach (long vIdProcL in ListOfLastProcIsStart)
                            {
                                // For each proc just placed, all its input rows and then all its
                                // output rows become event elements of the new layer. The out ones
                                // are what the next pass reads to reach further procs.
                                foreach (CL_PROC_EVENT_ID rowEvent_in in ListOfEventsInSP)
                                {
                                    long IdStartProcForEvent = rowEvent_in.propIdProc;
                                    string sIdStartProcForEvent = Convert.ToString(IdStartProcForEvent);
                                    string eventName_in = rowEvent_in.propEVENT;
                                    long idEVENTforStart_in = rowEvent_in.propID_EVENT;
                                    int kodTypeBO = rowEvent_in.propKOD_TYPE_BO;
                                    string sKodTypeBO = Convert.ToString(kodTypeBO);

                                    if (IdStartProcForEvent == vIdProcL)
                                    {
                                        string sIdEForStart = Convert.ToString(idEVENTforStart_in);
                                        string svix_IX = Convert.ToString((int)h_adrEvent[eventName_in]);
                                        XElement XmlRowOfPlanLevel = new XElement("event", new XAttribute("Name", eventName_in), new XAttribute("idp", sIdStartProcForEvent), new XAttribute("id", sIdEForStart), new XAttribute("type", "in"), new XAttribute("kind", sKodTypeBO), new XAttribute("h_kod", svix_IX));
                                        XmlPlanNextLevel.Add(XmlRowOfPlanLevel);
                                    }
                                    VIX_POINT = 999;
                                }
                                VIX_POINT = 999;
                                foreach (CL_PROC_EVENT_ID rowEvent_out in ListOfEventsOutSP)
                                {
                                    long IdFinProcForEvent = rowEvent_out.propIdProc;
                                    string sIdStartProcForEvent = Convert.ToString(IdFinProcForEvent);
                                    string eventName_out = rowEvent_out.propEVENT;
                                    long idEVENTforFin_out = rowEvent_out.propID_EVENT;
                                    int kodTypeBO = rowEvent_out.propKOD_TYPE_BO;
                                    string sKodTypeBO = Convert.ToString(kodTypeBO);


                                    if (IdFinProcForEvent == vIdProcL)
                                    {
                                        string sIdEForStart = Convert.ToString(idEVENTforFin_out);
                                        string svix_IX = Convert.ToString((int)h_adrEvent[eventName_out]);
                                        XElement XmlRowOfPlanLevel = new XElement("event", new XAttribute("Name", eventName_out), new XAttribute("idp", sIdStartProcForEvent), new XAttribute("id", sIdEForStart), new XAttribute("type", "out"), new XAttribute("kind", sKodTypeBO), new XAttribute("h_kod", svix_IX));
                                        XmlPlanNextLevel.Add(XmlRowOfPlanLevel);
                                    }
                                    VIX_POINT = 999;
                                }
                                VIX_POINT = 999;
                            }
                            VIX_POINT = 999;
                            //=======
                            ListOfLastProcIsStart = null;
                        }
                    }
                    // The new layer is attached only when this pass placed a proc. That is also
                    // what lets the next pass's Single lookup find it.
                    VIX_POINT = 999;

                    //больше пустой слой не пишем - появлялся баг
                    if (n_new_proc_on_layer == 1)
                        XmlPlanThisPacket.Add(XmlPlanNextLevel);


                }

                // XElement.ToString returns the whole vroot as indented XML text.
                sREZULT = XmlPlanThisPacket.ToString();

                return sREZULT;
            }

            catch (SqlException SQL_err)
            {
                // Only SqlException is turned into ApplicationException here, with VIX_POINT and a
                // fixed prefix. Exceptions from Single, from a missing proc row or from the
                // hashtable cast pass through as they are.
                string sVix_Point = Convert.ToString(VIX_POINT);
                throw new System.ApplicationException("DYNAMIC_BUILD_PROCESS_BY_EVENT: " + sVix_Point + " error.>>" + SQL_err.Message);
            }
        }//MAKE_XML_PLAN_FOR_SUBPRCESS_DBL =========================================




        //MAKE_XML_PLAN_FOR_SUBPRCESS_BY_ID
        //==============================================================
        public static string MAKE_XML_PLAN_FOR_SUBPRCESS_BY_ID(
                                                         string pConnectionString
                                                       , long pID_SUBPROCESS)
        {
            // Builds the same layered plan as MAKE_XML_PLAN_FOR_SUBPRCESS_DBL, but the subprocess
            // id is given directly, so the only lookup before the try block is the start event
            // name. A failure of that lookup is not handled by the catch below.
            int VIX_POINT = 0;
            int nLayer = 0;
            int nLayerNext = 0;
            string sREZULT = "";

            long vIdProcX = 0;

            string sFullNameProcX = Convert.ToString(vIdProcX);

            //***Далее такие же действия по построению графа

            long subprocID = pID_SUBPROCESS;

            //имя входного  стартового процесса для подпроцессного графа по двойному клику на подпроцессе (по shape)
            //================================================================
            string inputEventName = GetStartNameEventForSubprocess_by_dblclick(pConnectionString, subprocID);
            //================================================================

            try
            {
                // Error-message progress marker: 1 here and 999 once the layering loop has
                // started.
                VIX_POINT = 1;
            
                // 1. Готовим LINQ коллекцию, которая содержит ВСЕ процессы с их структурой (без связей)
                
                List<Cl_NameProc_IdP_NamePost_IdR> ListOfAllProcWithStructure = GET_LIST_BP_WITH_POST_FOR_SUBPROCESS(pConnectionString, subprocID);
                
                // Input event rows of the subprocess, each holding proc id, event text, kind code
                // and event id. A text shared by several rows ties those procs to the same event.
                List<CL_PROC_EVENT_ID> ListOfEventsInSP = GET_LIST_PROC_START_EVENT_WITH_ID_FOR_SUBPROCESS(pConnectionString, subprocID);

                // Output event rows of the subprocess, in the same shape; their texts are matched
                // against input texts to build each next layer.
                List<CL_PROC_EVENT_ID> ListOfEventsOutSP = GET_LIST_PROC_FIN_EVENT_WITH_ID_FOR_SUBPROCESS(pConnectionString, subprocID);


                
                //Если EventText специальный DBL - Замена ID на ProcName
                //-------------------------------
                IEnumerable<CL_PROC_EVENT_ID> EventsDBLforInput_sa = ListOfEventsInSP.Where(item_sa => item_sa.propKOD_TYPE_BO == 11);
                // Input rows with kind 11 keep only the part of their text after the first "<->",
                // and their proc's row is replaced by a type-10 row. That row is named by
                // GET_NAME_SUBPROCESS_BY_ID_PROC and keeps the old post name and post id. For
                // example, "A<->Paid" becomes "Paid".
                int iEventsDBL_sa = EventsDBLforInput_sa.Count();
                if (iEventsDBL_sa > 0)
                {
                    foreach (CL_PROC_EVENT_ID rowEvent_sa in EventsDBLforInput_sa)
                    {
                        long vIdProc = rowEvent_sa.propIdProc;
                        string vEVENT = rowEvent_sa.propEVENT;
                        int indVb_sa = vEVENT.IndexOf("<->");
                        string VixEventName = vEVENT.Substring(indVb_sa + 3);
                        rowEvent_sa.propEVENT = VixEventName;
                        // The proc id must have a row in the proc list, since its post data is
                        // copied from vRow without a fallback.
                        Cl_NameProc_IdP_NamePost_IdR vRow = ListOfAllProcWithStructure.FirstOrDefault(find_proc => find_proc.propIdProc == vIdProc);
                        string name_proc_sa = GET_NAME_SUBPROCESS_BY_ID_PROC(pConnectionString, vIdProc);
                        Cl_NameProc_IdP_NamePost_IdR newRowDBL_sa = new Cl_NameProc_IdP_NamePost_IdR();
                        newRowDBL_sa.propNameProc = name_proc_sa;
                        newRowDBL_sa.propIdProc = vRow.propIdProc;
                        newRowDBL_sa.propNamePost = vRow.propNamePost;
                        newRowDBL_sa.propIdPost = vRow.propIdPost;
                        newRowDBL_sa.propTypeBP = 10;
                        // Only one type-10 row is added per proc even if it has several kind-11
                        // inputs. Its type-0 row is then removed, so the lookups by id see the
                        // renamed row.
                        if (!ListOfAllProcWithStructure.Any(x => x.propIdProc == vIdProc && x.propTypeBP == 10))
                            ListOfAllProcWithStructure.Add(newRowDBL_sa);
                        ListOfAllProcWithStructure.RemoveAll(x => x.propIdProc == vIdProc && x.propTypeBP == 0);
                    }
                }    
                
                // Output rows with kind 12 only have their text cut after "<->"; their proc rows
                // stay as read.
                IEnumerable<CL_PROC_EVENT_ID> EventsDBLforOut_sf = ListOfEventsOutSP.Where(item_sf => item_sf.propKOD_TYPE_BO == 12);
                int iEventsDBL_sf = EventsDBLforOut_sf.Count();
                if (iEventsDBL_sf > 0)
                {
                    foreach (CL_PROC_EVENT_ID rowEvent_sf in EventsDBLforOut_sf)
                    {
                        string vEVENT = rowEvent_sf.propEVENT;
                        int indVb_sf = vEVENT.IndexOf("<->");
                        string VixEventName = vEVENT.Substring(indVb_sf + 3);
                        rowEvent_sf.propEVENT = VixEventName;
                    }
                }


                
                //--------------------------------
                //Адресные прсвоения имени события
                //===================================

                Hashtable h_adrEvent = new Hashtable();
                
                // Numbers distinct event texts 1, 2, 3 and so on, in first-seen order, over inputs
                // first and then outputs. Written as h_kod, the number later lets the drawing
                // string merge the nodes of one event across layers.
                int i_HADR = 0;
                foreach (CL_PROC_EVENT_ID rowEvent in ListOfEventsInSP)
                {
                   
                   string kEVENT = rowEvent.propEVENT;
                   
                    if (!h_adrEvent.ContainsKey(kEVENT))
                    {
                        i_HADR++;
                        h_adrEvent.Add(kEVENT, i_HADR);
                    }

                }

                foreach (CL_PROC_EVENT_ID rowEvent in ListOfEventsOutSP)
                {
                    string kEVENT = rowEvent.propEVENT;
                    if (!h_adrEvent.ContainsKey(kEVENT))
                    {
                        i_HADR++;
                        h_adrEvent.Add(kEVENT, i_HADR);
                    }
                }
                //===================================


                string sPlanTemplate = "<vroot><layer id=\"1\"></layer></vroot>";

                // 2. Заводим структуру вида "vroot"
                // //проинициализируем нужные объекты XElements
               
                XElement XmlPlanThisPacket = XElement.Parse(sPlanTemplate);
                // Leaves an empty vroot; layers are appended in the order they are built.
                XmlPlanThisPacket.RemoveAll();

                // 3. Продолжим готовить "vroot"
                // Конвертируем в LINQ готовый XML документ, содержащий
                // - элементы событий XML (которые помечены как event) из слоя id="2"
                // - от них определим для какой процедуры должен быть первым слоем

                string sProcUsedInLayerPREV = "";
                // Numbering starts at layer 1; the used-proc string declared above starts empty,
                // so no proc counts as placed yet.
                nLayer = 1;

                XElement XmlPlanLevel = new XElement("layer", new XAttribute("id", nLayer));

                // Procs placed on the layer currently being filled; their events are copied into
                // that layer afterwards.
                List<long> ListOfLastProcIsStart = new List<long>();


                // Procs whose input text equals the start event name make up layer 1. With no
                // match, the plan ends up as a vroot holding an empty layer 1.
                IEnumerable<CL_PROC_EVENT_ID> xxxx_s = ListOfEventsInSP.Where(item_s =>  item_s.propEVENT == inputEventName);

                int ixxx_s = xxxx_s.Count();
                if (ixxx_s > 0)
                {
                    foreach (CL_PROC_EVENT_ID rowEvent in xxxx_s)
                    {
                        long seekedProcID = rowEvent.propIdProc;
                        string sseekedProcID = Convert.ToString(seekedProcID);

                       
                        // Throws InvalidOperationException unless the proc id has exactly one row;
                        // that exception is not caught here.
                        Cl_NameProc_IdP_NamePost_IdR el_Plast = ListOfAllProcWithStructure.Where(el_P =>  el_P.propIdProc == seekedProcID).Single();

                        string LayerProc_NameProc = el_Plast.propNameProc;
                        string LayerProc_Role = el_Plast.propNamePost;
                        long LayerProc_IdProc = el_Plast.propIdProc;
                        string sLayerProc_IdProc = Convert.ToString(LayerProc_IdProc);
                        long LayerProc_IdRole = el_Plast.propIdPost;
                        string sLayerProc_IdRole = Convert.ToString(LayerProc_IdRole);
                        int LayerProc_Type = el_Plast.propTypeBP;
                        string sLayerProc_Type = Convert.ToString(LayerProc_Type);

                       
                        XElement XmlRowOfPlanLevel = new XElement("proc", 
                                                                  new XAttribute("Name", LayerProc_NameProc),
                                                                  new XAttribute("id", sLayerProc_IdProc),
                                                                  new XAttribute("Role", LayerProc_Role),
                                                                  new XAttribute("idRole", sLayerProc_IdRole),
                                                                  new XAttribute("type", sLayerProc_Type));
                        XmlPlanLevel.Add(XmlRowOfPlanLevel);
                        // Remembered so that this proc's input and output rows are copied into
                        // layer 1 below.
                        ListOfLastProcIsStart.Add(seekedProcID);

                        // Adds "=id" to the used list so the loop does not place this proc again.
                        sProcUsedInLayerPREV = sProcUsedInLayerPREV + '=' + sseekedProcID;

                    }

                }



                // Вставим в этот это слой все входные и выходные события для процесса, который стоит первым
                // но сначала проверкка что процесс первый
                //-----------------------------------------------------------------------

                foreach (CL_PROC_EVENT_ID rowEvent_in in ListOfEventsInSP)
                {

                    long IdStartProcForEvent = rowEvent_in.propIdProc;
                    string sIdStartProcForEvent = Convert.ToString(IdStartProcForEvent);
                    string eventName_in = rowEvent_in.propEVENT;
                    long idEVENTforStart_in = rowEvent_in.propID_EVENT;
                    int kodTypeBO = rowEvent_in.propKOD_TYPE_BO;
                    string sKodTypeBO = Convert.ToString(kodTypeBO);

                    // Keeps input rows whose proc is on layer 1, so every input of a start proc,
                    // not only the start event, becomes an "in" event.
                    IEnumerable<long> cProc_n = ListOfLastProcIsStart.Where(procElem => procElem == IdStartProcForEvent);
                    int nProc_n = cProc_n.Count();
                    if (nProc_n > 0)
                    {
                        string sIdEForStart = Convert.ToString(idEVENTforStart_in);
                        // The h_kod of the event text, found because every text of both lists was
                        // numbered above.
                        string svix_IX = Convert.ToString((int)h_adrEvent[eventName_in]);
                        XElement XmlRowOfPlanLevel = new XElement("event"
                                                                  , new XAttribute("Name", eventName_in)
                                                                  , new XAttribute("idp", sIdStartProcForEvent)
                                                                  , new XAttribute("id", sIdEForStart)
                                                                  , new XAttribute("type", "in")
                                                                  , new XAttribute("kind", sKodTypeBO)
                                                                  , new XAttribute("h_kod", svix_IX));
                        XmlPlanLevel.Add(XmlRowOfPlanLevel);
                    }

                }
                // Output rows of the layer-1 procs become "out" events; the first pass of the loop
                // reads these to build layer 2.
                foreach (CL_PROC_EVENT_ID rowEvent_out in ListOfEventsOutSP)
                {

                    long IdFinProcForEvent = rowEvent_out.propIdProc;
                    string sIdStartProcForEvent = Convert.ToString(IdFinProcForEvent);
                    string eventName_out = rowEvent_out.propEVENT;
                    long idEVENTforFin_out = rowEvent_out.propID_EVENT;
                    int kodTypeBO = rowEvent_out.propKOD_TYPE_BO;
                    string sKodTypeBO = Convert.ToString(kodTypeBO);

                    IEnumerable<long> cProc_n = ListOfLastProcIsStart.Where(procElem => procElem == IdFinProcForEvent);
                    int nProc_n = cProc_n.Count();
                    if (nProc_n > 0)
                    {
                        string sIdEForStart = Convert.ToString(idEVENTforFin_out);
                        string svix_IX = Convert.ToString((int)h_adrEvent[eventName_out]);
                        XElement XmlRowOfPlanLevel = new XElement("event", new XAttribute("Name", eventName_out), new XAttribute("idp", sIdStartProcForEvent), new XAttribute("id", sIdEForStart), new XAttribute("type", "out"), new XAttribute("kind", sKodTypeBO), new XAttribute("h_kod", svix_IX));
                        XmlPlanLevel.Add(XmlRowOfPlanLevel);
                    }

                }

                // Layer 1 is attached now because the loop finds the layer it reads by its id
                // attribute inside the plan.
                XmlPlanThisPacket.Add(XmlPlanLevel);

                //-----------------------------------------------------------------------



                //Вставим далее прочие процессы, которые по событиям должны стоять на других слоях
                //наращивая слои - Начинаем цикл слоеной графовой раскладки
                //#################### Признак завершения цикла процедурного кучкования ##########
                nLayer = 0;
                // The flag stays 1 while each pass places something and is cleared by the first
                // pass that reaches no unplaced proc.
                int iTerminatorGraphBuilding = 1;
                while (iTerminatorGraphBuilding == 1)
                {
                        // Starting from 0, the first pass reads layer 1.
                        nLayer = nLayer + 1;


                        //##################################################################################################
                        //Далее работаем какбы второй раз с такой новацией - на LAYER > 1 пойдем вниз вглубь по Event-ам
                        //##################################################################################################

                        IEnumerable<XElement> XmlEventLayer = XmlPlanThisPacket.Descendants("layer");
                        // The layer read in this pass. It is present because a pass only continues
                        // after finding an unplaced proc, and placing it makes that pass attach
                        // its next layer.
                        XElement elProcLayer = XmlEventLayer.Where(elLayer => (string)elLayer.Attribute("id") == Convert.ToString(nLayer)).Single();

                        //Пустого и нового слоя              
                        nLayerNext = nLayer + 1;
                        string snLayer = Convert.ToString(nLayerNext);

                        int n_new_proc_on_layer = 0;

                        // Built detached; it joins the plan only if it receives a proc, so no
                        // empty layer follows layer 1.
                        XElement XmlPlanNextLevel = new XElement("layer", new XAttribute("id", snLayer));

                        //Заведем объект - вновь вводимый "слой" для страта следующих процессов
                        IEnumerable<XElement> ListOfEventsOut = elProcLayer.Descendants("event").Where(el => (string)el.Attribute("type") == "out");

                        // Counts input rows that would bring an unplaced proc onto the next layer;
                        // only the zero test uses it.
                        int nRepetition_n = 0;

                        //Сначала посмотрим лейер на сколько там новых процесов
                        foreach (XElement elE_level_out in ListOfEventsOut)
                        {

                            string checkEventName = elE_level_out.Attribute("Name").Value;

                            IEnumerable<CL_PROC_EVENT_ID> levelValues_check = ListOfEventsInSP.Where(item_check => item_check.propEVENT == checkEventName);
                            int iLevel_check = levelValues_check.Count();
                            if (iLevel_check > 0)
                            {

                                foreach (CL_PROC_EVENT_ID eventProc in levelValues_check)
                                {
                                    long idProc = eventProc.propIdProc;
                                    string sIdProc = Convert.ToString(idProc);
                                    string sSeekProc = "=" + sIdProc;
                                    // Whole-id search: "=3=30=" contains "=30=" but not "=0=", so
                                    // an id is not found inside a longer one.
                                    int pos_d = (sProcUsedInLayerPREV + "=").IndexOf(sSeekProc + "=");
                                    if (pos_d == -1)
                                        nRepetition_n = nRepetition_n + 1;
                                }
                            }

                        }

                        // Nothing new is reachable from this layer, so layering ends; continue
                        // goes back to the while test.
                        if (nRepetition_n == 0)
                        {
                            iTerminatorGraphBuilding = 0;
                            continue;
                        }


                        // Places the procs reached from each out event of the layer just read.
                        foreach (XElement elE_level in ListOfEventsOut)
                        {


                            //Если найденый в этом слое новый процесс не использовался ранее - внесем его
                            //------------------------
                            string VixEventName = elE_level.Attribute("Name").Value;

                            // Each out event gets its own list of newly placed procs, so the copy
                            // step only adds events for procs placed for this event.
                            ListOfLastProcIsStart = new List<long>();

                            // All input rows whose text equals this out event's name; one out
                            // event can start several procs.
                            IEnumerable<CL_PROC_EVENT_ID> levelValues = ListOfEventsInSP.Where(item_sL => item_sL.propEVENT == VixEventName);
                            int iLevel = levelValues.Count();
                            if (iLevel > 0)
                            {
                                foreach (CL_PROC_EVENT_ID rowLevelProc in levelValues)
                                {
                                    long vIdProcL = rowLevelProc.propIdProc;
                                    string sIdProcL = Convert.ToString(vIdProcL);
                                    string sSeek = "=" + sIdProcL;
                                    // Checked again per row, because an earlier out event of the
                                    // same pass may already have placed the proc.
                                    int pos_s = (sProcUsedInLayerPREV + "=").IndexOf(sSeek + "=");
                                    if (pos_s == -1)
                                    {
                                       
                                        // The single row of the new proc supplies the proc
                                        // element's attributes; zero or several rows throw.
                                        Cl_NameProc_IdP_NamePost_IdR el_PLast = ListOfAllProcWithStructure.Where(el_PL => el_PL.propIdProc == vIdProcL).Single();
                                        string LayerProc_NameProc = el_PLast.propNameProc;
                                        string LayerProc_Role = el_PLast.propNamePost;
                                        long LayerProc_IdProc = el_PLast.propIdProc;
                                        string sLayerProc_IdProc = Convert.ToString(LayerProc_IdProc);
                                        long LayerProc_IdRole = el_PLast.propIdPost;
                                        string sLayerProc_IdRole = Convert.ToString(LayerProc_IdRole);
                                        int LayerProc_Type = el_PLast.propTypeBP;
                                        string sLayerProc_Type = Convert.ToString(LayerProc_Type);

                                        XElement XmlRowOfPlanLevel_L = new XElement("proc", 
                                                                                    new XAttribute("Name", LayerProc_NameProc),
                                                                                    new XAttribute("id", sLayerProc_IdProc),
                                                                                    new XAttribute("Role", LayerProc_Role),
                                                                                    new XAttribute("idRole", sLayerProc_IdRole),
                                                                                    new XAttribute("type", sLayerProc_Type));
                                        XmlPlanNextLevel.Add(XmlRowOfPlanLevel_L);
                                        ListOfLastProcIsStart.Add(vIdProcL);

                                        // Records the placement, which keeps this proc off later
                                        // layers and ends cycles, and marks the next layer as
                                        // non-empty.
                                        sProcUsedInLayerPREV = sProcUsedInLayerPREV + '=' + sIdProcL;
                                        n_new_proc_on_layer = 1;

                                    }
                                    VIX_POINT = 999;
                                }
                                VIX_POINT = 999;
                                
                                //Вставляем новому слою его входные + донорские события
                                //=============
                                foreach (long vIdProcL in ListOfLastProcIsStart)
                                {

                                    // Copies every input row and every output row of the newly
                                    // placed proc into the new layer as "in" and "out" events.
                                    foreach (CL_PROC_EVENT_ID rowEvent_in in ListOfEventsInSP)
                                    {

                                        long IdStartProcForEvent = rowEvent_in.propIdProc;
                                        string sIdStartProcForEvent = Convert.ToString(IdStartProcForEvent);
                                        string eventName_in = rowEvent_in.propEVENT;
                                        long idEVENTforStart_in = rowEvent_in.propID_EVENT;
                                        int kodTypeBO = rowEvent_in.propKOD_TYPE_BO;
                                        string sKodTypeBO = Convert.ToString(kodTypeBO);

                                        if (IdStartProcForEvent == vIdProcL)
                                        {
                                            string sIdEForStart = Convert.ToString(idEVENTforStart_in);
                                            string svix_IX = Convert.ToString((int)h_adrEvent[eventName_in]);
                                            XElement XmlRowOfPlanLevel = new XElement("event", new XAttribute("Name", eventName_in), new XAttribute("idp", sIdStartProcForEvent), new XAttribute("id", sIdEForStart), new XAttribute("type", "in"), new XAttribute("kind", sKodTypeBO), new XAttribute("h_kod", svix_IX));
                                            XmlPlanNextLevel.Add(XmlRowOfPlanLevel);
                                        }
                                        VIX_POINT = 999;
                                    }
                                    VIX_POINT = 999;
                                    foreach (CL_PROC_EVENT_ID rowEvent_out in ListOfEventsOutSP)
                                    {

                                        long IdFinProcForEvent = rowEvent_out.propIdProc;
                                        string sIdStartProcForEvent = Convert.ToString(IdFinProcForEvent);
                                        string eventName_out = rowEvent_out.propEVENT;
                                        long idEVENTforFin_out = rowEvent_out.propID_EVENT;
                                        int kodTypeBO = rowEvent_out.propKOD_TYPE_BO;
                                        string sKodTypeBO = Convert.ToString(kodTypeBO);

                                        if (IdFinProcForEvent == vIdProcL)
                                        {
                                            string sIdEForStart = Convert.ToString(idEVENTforFin_out);
                                            string svix_IX = Convert.ToString((int)h_adrEvent[eventName_out]);
                                            XElement XmlRowOfPlanLevel = new XElement("event", new XAttribute("Name", eventName_out), new XAttribute("idp", sIdStartProcForEvent), new XAttribute("id", sIdEForStart), new XAttribute("type", "out"), new XAttribute("kind", sKodTypeBO), new XAttribute("h_kod", svix_IX));
                                            XmlPlanNextLevel.Add(XmlRowOfPlanLevel);
                                        }
                                        VIX_POINT = 999;
                                    }
                                    VIX_POINT = 999;

                                }
                                VIX_POINT = 999;
                                //=======
                                ListOfLastProcIsStart = null;

                            }
                            

                        }
                        VIX_POINT = 999;

                        // Only a layer that received a proc is attached; the next pass reads it.
                        if (n_new_proc_on_layer == 1)                     
                            XmlPlanThisPacket.Add(XmlPlanNextLevel);

                    
                }



                // Serialises the whole vroot with indentation.
                sREZULT = XmlPlanThisPacket.ToString();

                return sREZULT;
            }

            catch (SqlException SQL_err)
            {
                // SqlException becomes ApplicationException with VIX_POINT; other exceptions are
                // not caught here.
                string sVix_Point = Convert.ToString(VIX_POINT);
                throw new System.ApplicationException("DYNAMIC_BUILD_PROCESS_BY_EVENT: " + sVix_Point + " error.>>" + SQL_err.Message);
            }
        }//MAKE_XML_PLAN_FOR_SUBPRCESS_BY_ID =========================================

       
        /// <summary>
        /// Lays out subprocess pID_SUBPROCESS, but takes the start event name from
        /// GetStartNameEventForSubprocess called with pID_BP, a procedure id, instead of from the
        /// subprocess. That call runs before the try block, so its ApplicationException reaches the
        /// caller directly. The rest, including the "&lt;-&gt;" handling of kind-11 and kind-12
        /// rows, follows the same steps as MAKE_XML_PLAN_FOR_SUBPRCESS_BY_ID, and the result has
        /// the same vroot, layer, proc and event shape.
        /// </summary>
        public static string MAKE_XML_PLAN_FOR_SUBPRCESS(
                                                         string pConnectionString
                                                       , long pID_SUBPROCESS
                                                       , long pID_BP)
        {
            int VIX_POINT = 0;
            int nLayer = 0;
            int nLayerNext = 0;
            string sREZULT = "";

            long vIdProcX = 0;

            string sFullNameProcX = Convert.ToString(pID_BP);
            string sFullNameProcXPreEvent = Convert.ToString(vIdProcX);

           //======
            
            string inputEventName = GetStartNameEventForSubprocess(pConnectionString, pID_BP);

    
            // The working lists are declared before the try block as null and filled inside it.
            List<long> ListOfLastProcIsStart = null;

            List<Cl_NameProc_IdP_NamePost_IdR> ListOfAllProcWithStructure = null;

            List<CL_PROC_EVENT_ID> ListOfEventsInSP = null;
            List<CL_PROC_EVENT_ID> ListOfEventsOutSP = null;

            try
            {
                // Progress marker shown in the error text; set to 999 later inside the layering
                // loop.
                VIX_POINT = 1;
           
                // 1. Готовим LINQ коллекцию, которая содержит ВСЕ процессы с их структурой (без связей)
                //=====================================
                ListOfAllProcWithStructure = GET_LIST_BP_WITH_POST_FOR_SUBPROCESS(pConnectionString
                                                                               , pID_SUBPROCESS);

                // Input rows for pID_SUBPROCESS; layer 1 is drawn from those whose text equals the
                // start event name found through pID_BP.
                ListOfEventsInSP = GET_LIST_PROC_START_EVENT_WITH_ID_FOR_SUBPROCESS(pConnectionString
                                                                                  , pID_SUBPROCESS);

                ListOfEventsOutSP = GET_LIST_PROC_FIN_EVENT_WITH_ID_FOR_SUBPROCESS(pConnectionString
                                                                                 , pID_SUBPROCESS);



                //Если EventText специальный DBL - Замена ID на ProcName
                //-------------------------------
                IEnumerable<CL_PROC_EVENT_ID> EventsDBLforInput = ListOfEventsInSP.Where(item_sa => item_sa.propKOD_TYPE_BO == 11);
                // Kind-11 input rows keep only the text after "<->", and their proc's row is
                // swapped for a type-10 row named by GET_NAME_SUBPROCESS_BY_ID_PROC. For example,
                // an input "X<->Signed" then matches an output event "Signed" of another proc.
                int iEventsDBL = EventsDBLforInput.Count();
                if (iEventsDBL > 0)
                {
                    foreach (CL_PROC_EVENT_ID rowEvent in EventsDBLforInput)
                    {
                        long vIdProc = rowEvent.propIdProc;
                        string vEVENT = rowEvent.propEVENT;
                        int indVb = vEVENT.IndexOf("<->");
                        string VixEventName = vEVENT.Substring(indVb + 3);
                        rowEvent.propEVENT = VixEventName;
                        // The proc must have a row in the list already, since its post name and id
                        // are copied from vRow.
                        Cl_NameProc_IdP_NamePost_IdR vRow = ListOfAllProcWithStructure.FirstOrDefault(find_proc => find_proc.propIdProc == vIdProc);
                        string name_proc = GET_NAME_SUBPROCESS_BY_ID_PROC(pConnectionString, vIdProc);
                        Cl_NameProc_IdP_NamePost_IdR newRowDBL = new Cl_NameProc_IdP_NamePost_IdR();
                        newRowDBL.propNameProc = name_proc;
                        newRowDBL.propIdProc = vRow.propIdProc;
                        newRowDBL.propNamePost = vRow.propNamePost;
                        newRowDBL.propIdPost = vRow.propIdPost;
                        newRowDBL.propTypeBP = 10;
                        // Adds one type-10 row per proc and removes its type-0 row, so later
                        // Single lookups by id see the renamed row.
                        if (!ListOfAllProcWithStructure.Any(x => x.propIdProc == vIdProc && x.propTypeBP == 10))
                            ListOfAllProcWithStructure.Add(newRowDBL);
                        ListOfAllProcWithStructure.RemoveAll(x => x.propIdProc == vIdProc && x.propTypeBP == 0);
                    }
                }

                // Kind-12 output rows only lose the text up to "<->".
                IEnumerable<CL_PROC_EVENT_ID> EventsDBLforOut = ListOfEventsOutSP.Where(item_sf => item_sf.propKOD_TYPE_BO == 12);
                int iEventsDBL_b = EventsDBLforOut.Count();
                if (iEventsDBL_b > 0)
                {
                    foreach (CL_PROC_EVENT_ID rowEvent in EventsDBLforOut)
                    {
                        string vEVENT = rowEvent.propEVENT;
                        int indVb = vEVENT.IndexOf("<->");
                        string VixEventName = vEVENT.Substring(indVb + 3);
                        rowEvent.propEVENT = VixEventName;
                    }
                }


                //--------------------------------

                //Адресные прсвоения имени события
                //===================================
                
                Hashtable h_adrEvent = new Hashtable();
                // Gives each distinct event text a number from 1, inputs first and then outputs,
                // in list order. For inputs "Begin", "Docs" and outputs "Docs", "Done" it yields
                // Begin=1, Docs=2, Done=3.
                int i_HADR = 0;
                foreach (CL_PROC_EVENT_ID rowEvent in ListOfEventsInSP)
                {

                    string kEVENT = rowEvent.propEVENT;

                    if (!h_adrEvent.ContainsKey(kEVENT))
                    {
                        i_HADR++;
                        h_adrEvent.Add(kEVENT, i_HADR);
                    }
                }

                foreach (CL_PROC_EVENT_ID rowEvent in ListOfEventsOutSP)
                {
                    string kEVENT = rowEvent.propEVENT;
                    if (!h_adrEvent.ContainsKey(kEVENT))
                    {
                        i_HADR++;
                        h_adrEvent.Add(kEVENT, i_HADR);
                    }
                }
                //===================================


                // 2. Заводим структуру вида "vroot"
               
                // //проинициализируем нужные объекты XElements
                // Несмотря на то что поддеревья XD* уже отобрано и работа идет ТОЛЬКО С НИМИ
                // формально надо заводить присвоения на весь строение "vroot" чтобы не было ошибок
                string sPlanTemplate = "<vroot><layer id=\"1\"></layer></vroot>";
                // Parse followed by RemoveAll gives an empty vroot, to which the layers are
                // appended in order.
                XElement XmlPlanThisPacket = XElement.Parse(sPlanTemplate);
                XmlPlanThisPacket.RemoveAll();

                
                // 3. Продолжим готовить "vroot"
                // Конвертируем в LINQ готовый XML документ, содержащий
                // - элементы событий XML (которые помечены как event) из слоя id="2"
                // - от них определим для какой процедуры должен быть первым слоем

             
                string sProcUsedInLayerPREV = "";
                // Layer numbering starts at 1 with no proc marked as placed.
                nLayer = 1;

                XElement XmlPlanLevel = new XElement("layer", new XAttribute("id", nLayer));

                // Procs placed on the layer currently being filled.
                ListOfLastProcIsStart = new List<long>();

                // Rows whose text equals the start event name; their procs make up layer 1.
                IEnumerable<CL_PROC_EVENT_ID> levels_s = ListOfEventsInSP.Where(item_s => item_s.propEVENT == inputEventName);
                int iLevel_s = levels_s.Count();
                if (iLevel_s > 0)
                {

                    foreach (CL_PROC_EVENT_ID rowEvent in levels_s)
                    {
                        long seekedProcID = rowEvent.propIdProc;
                        string sseekedProcID = Convert.ToString(seekedProcID);

                        // Throws InvalidOperationException unless the proc id has exactly one row
                        // in the proc list.
                        Cl_NameProc_IdP_NamePost_IdR el_Plast = ListOfAllProcWithStructure.Where(el_P => el_P.propIdProc == seekedProcID).Single();

                        string LayerProc_NameProc = el_Plast.propNameProc;
                        string LayerProc_Role = el_Plast.propNamePost;
                        long LayerProc_IdProc = el_Plast.propIdProc;
                        string sLayerProc_IdProc = Convert.ToString(LayerProc_IdProc);
                        long LayerProc_IdRole = el_Plast.propIdPost;
                        string sLayerProc_IdRole = Convert.ToString(LayerProc_IdRole);
                        int LayerProc_Type = el_Plast.propTypeBP;
                        string sLayerProc_Type = Convert.ToString(LayerProc_Type);

                        XElement XmlRowOfPlanLevel = new XElement("proc", 
                                                                  new XAttribute("Name", LayerProc_NameProc),
                                                                  new XAttribute("id", sLayerProc_IdProc),
                                                                  new XAttribute("Role", LayerProc_Role),
                                                                  new XAttribute("idRole", sLayerProc_IdRole),
                                                                  new XAttribute("type", sLayerProc_Type));
                        XmlPlanLevel.Add(XmlRowOfPlanLevel);
                        ListOfLastProcIsStart.Add(seekedProcID);

                        // Marks the start proc as placed, so the loop cannot put it on a later
                        // layer.
                        sProcUsedInLayerPREV = sProcUsedInLayerPREV + '=' + sseekedProcID;
                    }
                }



                // Вставим в этот это слой все входные и выходные события для процесса, который стоит первым
                // но сначала проверкка что процесс первый
                //-----------------------------------------------------------------------
                foreach (CL_PROC_EVENT_ID rowEvent_in in ListOfEventsInSP)
                {

                    long IdStartProcForEvent = rowEvent_in.propIdProc;
                    string sIdStartProcForEvent = Convert.ToString(IdStartProcForEvent);
                    string eventName_in = rowEvent_in.propEVENT;
                    long idEVENTforStart_in = rowEvent_in.propID_EVENT;
                    int kodTypeBO = rowEvent_in.propKOD_TYPE_BO;
                    string sKodTypeBO = Convert.ToString(kodTypeBO);

                    // Membership test: only rows of procs on layer 1 become its "in" events.
                    IEnumerable<long> cProc_n = ListOfLastProcIsStart.Where(procElem => procElem == IdStartProcForEvent);
                    int nProc_n = cProc_n.Count();
                    if (nProc_n > 0)
                    {
                        string sIdEForStart = Convert.ToString(idEVENTforStart_in);
                        // h_kod for the event text, taken from the numbering above.
                        string svix_IX = Convert.ToString((int)h_adrEvent[eventName_in]);
                        XElement XmlRowOfPlanLevel = new XElement("event"
                                                                  , new XAttribute("Name", eventName_in)
                                                                  , new XAttribute("idp", sIdStartProcForEvent)
                                                                  , new XAttribute("id", sIdEForStart)
                                                                  , new XAttribute("type", "in")
                                                                  , new XAttribute("kind", sKodTypeBO)
                                                                  , new XAttribute("h_kod", svix_IX)
                                                                  );
                        XmlPlanLevel.Add(XmlRowOfPlanLevel);

                    }
                }


                // Output rows of the layer-1 procs become its "out" events, which seed layer 2.
                foreach (CL_PROC_EVENT_ID rowEvent_out in ListOfEventsOutSP)
                {

                    long IdFinProcForEvent = rowEvent_out.propIdProc;
                    string sIdStartProcForEvent = Convert.ToString(IdFinProcForEvent);
                    string eventName_out = rowEvent_out.propEVENT;
                    long idEVENTforFin_out = rowEvent_out.propID_EVENT;
                    int kodTypeBO = rowEvent_out.propKOD_TYPE_BO;
                    string sKodTypeBO = Convert.ToString(kodTypeBO);

                    IEnumerable<long> cProc_n = ListOfLastProcIsStart.Where(procElem => procElem == IdFinProcForEvent);
                    int nProc_n = cProc_n.Count();
                    if (nProc_n > 0)
                    {
                        string sIdEForStart = Convert.ToString(idEVENTforFin_out);
                        string svix_IX = Convert.ToString((int)h_adrEvent[eventName_out]);
                        XElement XmlRowOfPlanLevel = new XElement("event", new XAttribute("Name", eventName_out), new XAttribute("idp", sIdStartProcForEvent), new XAttribute("id", sIdEForStart), new XAttribute("type", "out"), new XAttribute("kind", sKodTypeBO), new XAttribute("h_kod", svix_IX));
                        XmlPlanLevel.Add(XmlRowOfPlanLevel);
                    }

                }

                // Layer 1 goes into the plan before the loop, which looks layers up by id.
                XmlPlanThisPacket.Add(XmlPlanLevel);
                //-----------------------------------------------------------------------
                //Вставим далее прочие процессы, которые по событиям должны стоять на других слоях
                //наращивая слои - Начинаем цикл слоеной графовой раскладки

                nLayer = 0;
                // Cleared by the first pass whose out events reach no unplaced proc.
                int iTerminatorGraphBuilding = 1;
                while (iTerminatorGraphBuilding == 1)
                {

                    // The first pass reads layer 1, since nLayer was just reset to 0.
                    nLayer = nLayer + 1;



                        //##################################################################################################
                        //Далее работаем какбы второй раз с такой новацией - на LAYER > 1 пойдем вниз вглубь по Event-ам
                        //##################################################################################################

                        IEnumerable<XElement> XmlEventLayer = XmlPlanThisPacket.Descendants("layer");
                        // The layer to read; the previous pass attached it when it placed a proc.
                        XElement elProcLayer = XmlEventLayer.Where(elLayer => (string)elLayer.Attribute("id") == Convert.ToString(nLayer)).Single();

                        //Пустого и нового слоя              
                        nLayerNext = nLayer + 1;
                        string snLayer = Convert.ToString(nLayerNext);


                        int n_new_proc_on_layer = 0;

                        // Detached next layer, attached only if it receives a proc.
                        XElement XmlPlanNextLevel = new XElement("layer", new XAttribute("id", snLayer));

                        //Заведем объект - вновь вводимый "слой" для страта следующих процессов
                        IEnumerable<XElement> ListOfEventsOut = elProcLayer.Descendants("event").Where(el => (string)el.Attribute("type") == "out");

                        // Counts rows that would place an unplaced proc; zero ends the loop.
                        int nRepetition_n = 0;

                        //Сначала посмотрим лейер на сколько там новых процесов
                        foreach (XElement elE_level_out in ListOfEventsOut)
                        {

                            // Name of one out event of the current layer, to be matched against
                            // input texts.
                            string checkEventName = elE_level_out.Attribute("Name").Value;

                            IEnumerable<CL_PROC_EVENT_ID> levelValues_check = ListOfEventsInSP.Where(item_check => item_check.propEVENT == checkEventName);
                            int iLevel_check = levelValues_check.Count();
                            if (iLevel_check > 0)
                            {

                                foreach (CL_PROC_EVENT_ID eventProc in levelValues_check)
                                {
                                    long idProc = eventProc.propIdProc;
                                    string sIdProc = Convert.ToString(idProc);
                                    string sSeekProc = "=" + sIdProc;
                                    // "=id=" search over the used list plus a trailing "=": with
                                    // "=4=14" the text searched is "=4=14=", where "=4=" is found
                                    // at 0 and "=1=" is not found.
                                    int pos_d = (sProcUsedInLayerPREV + "=").IndexOf(sSeekProc + "=");
                                    if (pos_d == -1)
                                        nRepetition_n = nRepetition_n + 1;
                                }
                            }

                        }

                        // Ends layering when nothing new is reachable.
                        if (nRepetition_n == 0)
                        {
                            iTerminatorGraphBuilding = 0;
                            continue;
                        }


                        // Places the procs reached from each out event of the layer.
                        foreach (XElement elE_level in ListOfEventsOut)
                        {


                            //Если найденый в этом слое новый процесс не использовался ранее - внесем его
                            //------------------------
                            string VixEventName = elE_level.Attribute("Name").Value;

                            // New list per out event, so only procs placed for this event get
                            // their events copied below.
                            ListOfLastProcIsStart = new List<long>();

                            IEnumerable<CL_PROC_EVENT_ID> levelValues = ListOfEventsInSP.Where(item_sL => item_sL.propEVENT == VixEventName);
                            int iLevel = levelValues.Count();
                            if (iLevel > 0)
                            {
                                foreach (CL_PROC_EVENT_ID rowLevelProc in levelValues)
                                {
                                    long vIdProcL = rowLevelProc.propIdProc;
                                    string sIdProcL = Convert.ToString(vIdProcL);
                                    string sSeek = "=" + sIdProcL;
                                    // The check is repeated, since a previous out event of this
                                    // pass may already have placed the proc.
                                    int pos_s = (sProcUsedInLayerPREV + "=").IndexOf(sSeek + "=");
                                    if (pos_s == -1)
                                    {
                                        // Single row per proc id; zero or several rows throw.
                                        Cl_NameProc_IdP_NamePost_IdR el_PLast = ListOfAllProcWithStructure.Where(el_PL => el_PL.propIdProc == vIdProcL).Single();
                                        string LayerProc_NameProc = el_PLast.propNameProc;
                                        string LayerProc_Role = el_PLast.propNamePost;
                                        long LayerProc_IdProc = el_PLast.propIdProc;
                                        string sLayerProc_IdProc = Convert.ToString(LayerProc_IdProc);
                                        long LayerProc_IdRole = el_PLast.propIdPost;
                                        string sLayerProc_IdRole = Convert.ToString(LayerProc_IdRole);
                                        int LayerProc_Type = el_PLast.propTypeBP;
                                        string sLayerProc_Type = Convert.ToString(LayerProc_Type);

                                        XElement XmlRowOfPlanLevel_2 = new XElement("proc", 
                                                                                    new XAttribute("Name", LayerProc_NameProc),
                                                                                    new XAttribute("id", sLayerProc_IdProc),
                                                                                    new XAttribute("Role", LayerProc_Role),
                                                                                    new XAttribute("idRole", sLayerProc_IdRole),
                                                                                    new XAttribute("type", sLayerProc_Type));
                                        XmlPlanNextLevel.Add(XmlRowOfPlanLevel_2);
                                        ListOfLastProcIsStart.Add(vIdProcL);

                                        // Records the placement and marks the next layer as
                                        // non-empty.
                                        sProcUsedInLayerPREV = sProcUsedInLayerPREV + '=' + sIdProcL;

                                        n_new_proc_on_layer = 1;

                                    }
                                    VIX_POINT = 999;
                                }
                                VIX_POINT = 999;



                                //Вставляем новому слою его входные + донорские события
                                //=============
                                foreach (long vIdProcL in ListOfLastProcIsStart)
                                {

                                    // Copies every input row of the new proc as an "in" event of
                                    // the new layer.
                                    foreach (CL_PROC_EVENT_ID rowEvent_in in ListOfEventsInSP)
                                    {

                                        long IdStartProcForEvent = rowEvent_in.propIdProc;
                                        string sIdStartProcForEvent = Convert.ToString(IdStartProcForEvent);
                                        string eventName_in = rowEvent_in.propEVENT;
                                        long idEVENTforStart_in = rowEvent_in.propID_EVENT;
                                        int kodTypeBO = rowEvent_in.propKOD_TYPE_BO;
                                        string sKodTypeBO = Convert.ToString(kodTypeBO);

                                        if (IdStartProcForEvent == vIdProcL)
                                        {
                                            string sIdEForStart = Convert.ToString(idEVENTforStart_in);
                                            string svix_IX = Convert.ToString((int)h_adrEvent[eventName_in]);
                                            XElement XmlRowOfPlanLevel = new XElement("event", new XAttribute("Name", eventName_in), new XAttribute("idp", sIdStartProcForEvent), new XAttribute("id", sIdEForStart), new XAttribute("type", "in"), new XAttribute("kind", sKodTypeBO), new XAttribute("h_kod", svix_IX));
                                            XmlPlanNextLevel.Add(XmlRowOfPlanLevel);
                                        }
                                        VIX_POINT = 999;
                                    }
                                    VIX_POINT = 999;
                                    foreach (CL_PROC_EVENT_ID rowEvent_out in ListOfEventsOutSP)
                                    {

                                        long IdFinProcForEvent = rowEvent_out.propIdProc;
                                        string sIdStartProcForEvent = Convert.ToString(IdFinProcForEvent);
                                        string eventName_out = rowEvent_out.propEVENT;
                                        long idEVENTforFin_out = rowEvent_out.propID_EVENT;
                                        int kodTypeBO = rowEvent_out.propKOD_TYPE_BO;
                                        string sKodTypeBO = Convert.ToString(kodTypeBO);


                                        // Copies every output row of the new proc as an "out"
                                        // event; the next pass reads these.
                                        if (IdFinProcForEvent == vIdProcL)
                                        {
                                            string sIdEForStart = Convert.ToString(idEVENTforFin_out);
                                            string svix_IX = Convert.ToString((int)h_adrEvent[eventName_out]);
                                            XElement XmlRowOfPlanLevel = new XElement("event", new XAttribute("Name", eventName_out), new XAttribute("idp", sIdStartProcForEvent), new XAttribute("id", sIdEForStart), new XAttribute("type", "out"), new XAttribute("kind", sKodTypeBO), new XAttribute("h_kod", svix_IX));
                                            XmlPlanNextLevel.Add(XmlRowOfPlanLevel);
                                        }
                                        VIX_POINT = 999;
                                    }
                                    VIX_POINT = 999;

                                }
                                VIX_POINT = 999;
                                //=======
                                ListOfLastProcIsStart = null;
                            }
                        }
                        VIX_POINT = 999;

                        // An empty next layer is not attached.
                        if (n_new_proc_on_layer == 1)
                        {
                            XmlPlanThisPacket.Add(XmlPlanNextLevel);
                        }
                }




                // Serialises the plan as indented XML.
                sREZULT = XmlPlanThisPacket.ToString();

                return sREZULT;
            }

            catch (SqlException SQL_err)
            {
                // Wraps SqlException only; other exceptions propagate unchanged.
                string sVix_Point = Convert.ToString(VIX_POINT);
                throw new System.ApplicationException("DYNAMIC_BUILD_PROCESS_BY_EVENT: " + sVix_Point + " error.>>" + SQL_err.Message);
            }
        }//MAKE_XML_PLAN_FOR_SUBPRCESS =========================================



        //BUILD_XML_PLAN_FOR_SUBPRCESS -ПЕРЕДЕЛАНА
        //==============================================================

        public static string BUILD_XML_PLAN_FOR_SUBPRCESS(
                                                         string pConnectionString
                                                       , long pID_SUBPROCESS
                                                       , long pID_BP)
        {
            // Lays out the same way as MAKE_XML_PLAN_FOR_SUBPRCESS, with the start event taken
            // from GetStartNameEventForSubprocess(pID_BP), but without the "<->" step: event texts
            // are matched exactly as read, and proc rows keep their stored names and types. A text
            // such as "A<->B" therefore only matches an out event or start name with the same full
            // text.
            int VIX_POINT = 0;
            int nLayer = 0;
            int nLayerNext = 0;
            string sREZULT = "";

            long vIdProcX = 0;

            string sFullNameProcX = Convert.ToString(pID_BP);
            string sFullNameProcXPreEvent = Convert.ToString(vIdProcX);

            //=========================== 
            string inputEventName = GetStartNameEventForSubprocess(pConnectionString, pID_BP);


            //проинициализируем нужные объекты XElements
            // Несмотря на то что поддеревья XD* уже отобрано и работа идет ТОЛЬКО С НИМИ
            // формально надо заводить присвоения на весь строение "vroot" чтобы не было ошибок
            string sPlanTemplate = "<vroot><layer id=\"1\"></layer></vroot>";

            // The empty vroot is made before the try block here; layers are appended to it during
            // layering.
            XElement XmlPlanThisPacket = XElement.Parse(sPlanTemplate);
            XmlPlanThisPacket.RemoveAll();

            // Working lists are declared before the try block and filled inside it.
            List<Cl_NameProc_IdP_NamePost_IdR> ListOfAllProcWithStructure = null;

            List<CL_PROC_EVENT_ID> ListOfEventsInSP = null;
            List<CL_PROC_EVENT_ID> ListOfEventsOutSP = null;

            List<long> ListOfLastProcIsStart = null;

            try
            {
                VIX_POINT = 1;

                // 1. Готовим LINQ коллекцию, которая содержит ВСЕ процессы с их структурой (без связей)
                //=====================================
                ListOfAllProcWithStructure = GET_LIST_BP_WITH_POST_FOR_SUBPROCESS(pConnectionString
                                                                               , pID_SUBPROCESS);

                // Input rows of the subprocess, used unchanged, both for layer 1 and for matching
                // out events.
                ListOfEventsInSP = GET_LIST_PROC_START_EVENT_WITH_ID_FOR_SUBPROCESS(pConnectionString
                                                                                  , pID_SUBPROCESS);

                ListOfEventsOutSP = GET_LIST_PROC_FIN_EVENT_WITH_ID_FOR_SUBPROCESS(pConnectionString
                                                                                 , pID_SUBPROCESS);

                //Адресные прсвоения имени события
                //===================================

                Hashtable h_adrEvent = new Hashtable();
                // Numbers distinct event texts from 1, inputs first and then outputs; the number
                // is the h_kod written on each event element.
                int i_HADR = 0;
                foreach (CL_PROC_EVENT_ID rowEvent in ListOfEventsInSP)
                {

                    string kEVENT = rowEvent.propEVENT;

                    if (!h_adrEvent.ContainsKey(kEVENT))
                    {
                        i_HADR++;
                        h_adrEvent.Add(kEVENT, i_HADR);
                    }
                }

                foreach (CL_PROC_EVENT_ID rowEvent in ListOfEventsOutSP)
                {
                    string kEVENT = rowEvent.propEVENT;
                    if (!h_adrEvent.ContainsKey(kEVENT))
                    {
                        i_HADR++;
                        h_adrEvent.Add(kEVENT, i_HADR);
                    }
                }
                //===================================

                // 3. Продолжим готовить "vroot"
                // Конвертируем в LINQ готовый XML документ, содержащий
                // - элементы событий XML (которые помечены как event) из слоя id="2"
                // - от них определим для какой процедуры должен быть первым слоем

                string sProcUsedInLayerPREV = "";
                // Layer numbering starts at 1 and the used-proc string starts empty.
                nLayer = 1;

                XElement XmlPlanLevel = new XElement("layer", new XAttribute("id", nLayer));

                // Ids of the procs on the layer being filled.
                ListOfLastProcIsStart = new List<long>();



                // Procs started by the start event name form layer 1; with no match, layer 1 stays
                // empty and layering ends at once.
                IEnumerable<CL_PROC_EVENT_ID> levels_s = ListOfEventsInSP.Where(item_s => item_s.propEVENT == inputEventName);
                int iLevel_s = levels_s.Count();


                if (iLevel_s > 0)
                {

                    foreach (CL_PROC_EVENT_ID rowEvent in levels_s)
                    {
                        long seekedProcID = rowEvent.propIdProc;
                        string sseekedProcID = Convert.ToString(seekedProcID);

                        // Single throws when the proc id has no row or several, and that exception
                        // is not caught here.
                        Cl_NameProc_IdP_NamePost_IdR el_Plast = ListOfAllProcWithStructure.Where(el_P => el_P.propIdProc == seekedProcID).Single();
                        string LayerProc_NameProc = el_Plast.propNameProc;
                        string LayerProc_Role = el_Plast.propNamePost;
                        long LayerProc_IdProc = el_Plast.propIdProc;
                        string sLayerProc_IdProc = Convert.ToString(LayerProc_IdProc);
                        long LayerProc_IdRole = el_Plast.propIdPost;
                        string sLayerProc_IdRole = Convert.ToString(LayerProc_IdRole);
                        int LayerProc_Type = el_Plast.propTypeBP;
                        string sLayerProc_Type = Convert.ToString(LayerProc_Type);

                        XElement XmlRowOfPlanLevel = new XElement("proc", new XAttribute("Name", LayerProc_NameProc), new XAttribute("id", sLayerProc_IdProc), new XAttribute("Role", LayerProc_Role), new XAttribute("idRole", sLayerProc_IdRole), new XAttribute("type", sLayerProc_Type));
                        XmlPlanLevel.Add(XmlRowOfPlanLevel);
                        ListOfLastProcIsStart.Add(seekedProcID);

                        // Marks the start proc as placed.
                        sProcUsedInLayerPREV = sProcUsedInLayerPREV + '=' + sseekedProcID;

                    }

                }

                // Вставим в этот это слой все входные и выходные события для процесса, который стоит первым
                // но сначала проверкка что процесс первый
                //-----------------------------------------------------------------------

                foreach (CL_PROC_EVENT_ID rowEvent_in in ListOfEventsInSP)
                {

                    long IdStartProcForEvent = rowEvent_in.propIdProc;
                    string sIdStartProcForEvent = Convert.ToString(IdStartProcForEvent);
                    string eventName_in = rowEvent_in.propEVENT;
                    long idEVENTforStart_in = rowEvent_in.propID_EVENT;
                    int kodTypeBO = rowEvent_in.propKOD_TYPE_BO;
                    string sKodTypeBO = Convert.ToString(kodTypeBO);

                    // Only input rows of procs on layer 1 are copied into it.
                    IEnumerable<long> cProc_n = ListOfLastProcIsStart.Where(procElem => procElem == IdStartProcForEvent);
                    int nProc_n = cProc_n.Count();
                    if (nProc_n > 0)
                    {
                        string sIdEForStart = Convert.ToString(idEVENTforStart_in);
                        // The numbering above holds a value for this text, since it covered every
                        // input and output text.
                        string svix_IX = Convert.ToString((int)h_adrEvent[eventName_in]);
                        XElement XmlRowOfPlanLevel = new XElement("event", new XAttribute("Name", eventName_in), new XAttribute("idp", sIdStartProcForEvent), new XAttribute("id", sIdEForStart), new XAttribute("type", "in"), new XAttribute("kind", sKodTypeBO), new XAttribute("h_kod", svix_IX));
                        XmlPlanLevel.Add(XmlRowOfPlanLevel);

                    }
                }
                // Output rows of the layer-1 procs; the loop reads them to find layer 2.
                foreach (CL_PROC_EVENT_ID rowEvent_out in ListOfEventsOutSP)
                {

                    long IdFinProcForEvent = rowEvent_out.propIdProc;
                    string sIdStartProcForEvent = Convert.ToString(IdFinProcForEvent);
                    string eventName_out = rowEvent_out.propEVENT;
                    long idEVENTforFin_out = rowEvent_out.propID_EVENT;
                    int kodTypeBO = rowEvent_out.propKOD_TYPE_BO;
                    string sKodTypeBO = Convert.ToString(kodTypeBO);

                    IEnumerable<long> cProc_n = ListOfLastProcIsStart.Where(procElem => procElem == IdFinProcForEvent);
                    int nProc_n = cProc_n.Count();
                    if (nProc_n > 0)
                    {
                        string sIdEForStart = Convert.ToString(idEVENTforFin_out);
                        string svix_IX = Convert.ToString((int)h_adrEvent[eventName_out]);
                        XElement XmlRowOfPlanLevel = new XElement("event", new XAttribute("Name", eventName_out), new XAttribute("idp", sIdStartProcForEvent), new XAttribute("id", sIdEForStart), new XAttribute("type", "out"), new XAttribute("kind", sKodTypeBO), new XAttribute("h_kod", svix_IX));
                        XmlPlanLevel.Add(XmlRowOfPlanLevel);
                    }

                }
                //Вставим далее прочие процессы, которые по событиям должны стоять на других слоях
                XmlPlanThisPacket.Add(XmlPlanLevel);

                //-----------------------------------------------------------------------



                //наращивая слои - Начинаем цикл слоеной графовой раскладки

                nLayer = 0;
                int iTerminatorGraphBuilding = 1;
                // Repeats while the layer just read leads to an unplaced proc.
                while (iTerminatorGraphBuilding == 1)
                {

                    // nLayer goes from 0 to 1 on the first pass.
                    nLayer = nLayer + 1;


                    //##################################################################################################
                    //Далее работаем какбы второй раз с такой новацией - на LAYER > 1 пойдем вниз вглубь по Event-ам
                    //##################################################################################################

                    IEnumerable<XElement> XmlEventLayer = XmlPlanThisPacket.Descendants("layer");
                    // The layer attached in the previous pass, or layer 1 on the first pass.
                    XElement elProcLayer = XmlEventLayer.Where(elLayer => (string)elLayer.Attribute("id") == Convert.ToString(nLayer)).Single();

                    //Пустого и нового слоя              
                    nLayerNext = nLayer + 1;
                    string snLayer = Convert.ToString(nLayerNext);


                    int n_new_proc_on_layer = 0;

                    // Built apart from the plan and added at the end of the pass only when it
                    // holds a proc.
                    XElement XmlPlanNextLevel = new XElement("layer", new XAttribute("id", snLayer));

                    //Заведем объект - вновь вводимый "слой" для страта следующих процессов
                    IEnumerable<XElement> ListOfEventsOut = elProcLayer.Descendants("event").Where(el => (string)el.Attribute("type") == "out");

                    // Counts rows that would place an unplaced proc; only its zero test matters.
                    int nRepetition_n = 0;

                    //Сначала посмотрим лейер на сколько там новых процесов
                    foreach (XElement elE_level_out in ListOfEventsOut)
                    {

                        string checkEventName = elE_level_out.Attribute("Name").Value;

                        IEnumerable<CL_PROC_EVENT_ID> levelValues_check = ListOfEventsInSP.Where(item_check => item_check.propEVENT == checkEventName);
                        int iLevel_check = levelValues_check.Count();
                        if (iLevel_check > 0)
                        {

                            foreach (CL_PROC_EVENT_ID eventProc in levelValues_check)
                            {
                                long idProc = eventProc.propIdProc;
                                string sIdProc = Convert.ToString(idProc);
                                string sSeekProc = "=" + sIdProc;
                                // Whole-id membership test against the used list, delimited by "="
                                // on both sides.
                                int pos_d = (sProcUsedInLayerPREV + "=").IndexOf(sSeekProc + "=");
                                if (pos_d == -1)
                                    nRepetition_n = nRepetition_n + 1;
                            }
                        }

                    }

                    // Stops layering when nothing new is reachable.
                    if (nRepetition_n == 0)
                    {
                        iTerminatorGraphBuilding = 0;
                        continue;
                    }


                    // Places, for each out event, the unplaced procs that take its text as input.
                    foreach (XElement elE_level in ListOfEventsOut)
                    {


                        //Если найденый в этом слое новый процесс не использовался ранее - внесем его
                        //------------------------
                        string VixEventName = elE_level.Attribute("Name").Value;

                        // A fresh list per out event, so events are copied only for procs placed
                        // now.
                        ListOfLastProcIsStart = new List<long>();

                        IEnumerable<CL_PROC_EVENT_ID> levelValues = ListOfEventsInSP.Where(item_sL => item_sL.propEVENT == VixEventName);
                        int iLevel = levelValues.Count();
                        if (iLevel > 0)
                        {
                            foreach (CL_PROC_EVENT_ID rowLevelProc in levelValues)
                            {
                                long vIdProcL = rowLevelProc.propIdProc;
                                string sIdProcL = Convert.ToString(vIdProcL);
                                string sSeek = "=" + sIdProcL;
                                // The check is repeated per row because an earlier out event in
                                // this pass may have placed the proc.
                                int pos_s = (sProcUsedInLayerPREV + "=").IndexOf(sSeek + "=");
                                if (pos_s == -1)
                                {

                                    // Proc data for the new proc element; exactly one row is
                                    // required.
                                    Cl_NameProc_IdP_NamePost_IdR el_PLast = ListOfAllProcWithStructure.Where(el_PL => el_PL.propIdProc == vIdProcL).Single();
                                    string LayerProc_NameProc = el_PLast.propNameProc;
                                    string LayerProc_Role = el_PLast.propNamePost;
                                    long LayerProc_IdProc = el_PLast.propIdProc;
                                    string sLayerProc_IdProc = Convert.ToString(LayerProc_IdProc);
                                    long LayerProc_IdRole = el_PLast.propIdPost;
                                    string sLayerProc_IdRole = Convert.ToString(LayerProc_IdRole);
                                    int LayerProc_Type = el_PLast.propTypeBP;
                                    string sLayerProc_Type = Convert.ToString(LayerProc_Type);

                                    XElement XmlRowOfPlanLevel_2 = new XElement("proc", new XAttribute("Name", LayerProc_NameProc), new XAttribute("id", sLayerProc_IdProc), new XAttribute("Role", LayerProc_Role), new XAttribute("idRole", sLayerProc_IdRole), new XAttribute("type", sLayerProc_Type));
                                    XmlPlanNextLevel.Add(XmlRowOfPlanLevel_2);
                                    ListOfLastProcIsStart.Add(vIdProcL);

                                    // Records the placement so the proc is not placed on a later
                                    // layer.
                                    sProcUsedInLayerPREV = sProcUsedInLayerPREV + '=' + sIdProcL;

                                    // Marks the next layer as non-empty so it is attached.
                                    n_new_proc_on_layer = 1;

                                }
                                VIX_POINT = 999;
                            }
                            VIX_POINT = 999;
                            //------------------------



                            //Вставляем новому слою его входные + донорские события
                            //=============
                            foreach (long vIdProcL in ListOfLastProcIsStart)
                            {

                                // Copies all input rows of each newly placed proc into the new
                                // layer.
                                foreach (CL_PROC_EVENT_ID rowEvent_in in ListOfEventsInSP)
                                {

                                    long IdStartProcForEvent = rowEvent_in.propIdProc;
                                    string sIdStartProcForEvent = Convert.ToString(IdStartProcForEvent);
                                    string eventName_in = rowEvent_in.propEVENT;
                                    long idEVENTforStart_in = rowEvent_in.propID_EVENT;
                                    int kodTypeBO = rowEvent_in.propKOD_TYPE_BO;
                                    string sKodTypeBO = Convert.ToString(kodTypeBO);

                                    if (IdStartProcForEvent == vIdProcL)
                                    {
                                        string sIdEForStart = Convert.ToString(idEVENTforStart_in);
                                        string svix_IX = Convert.ToString((int)h_adrEvent[eventName_in]);
                                        XElement XmlRowOfPlanLevel = new XElement("event", new XAttribute("Name", eventName_in), new XAttribute("idp", sIdStartProcForEvent), new XAttribute("id", sIdEForStart), new XAttribute("type", "in"), new XAttribute("kind", sKodTypeBO), new XAttribute("h_kod", svix_IX));
                                        XmlPlanNextLevel.Add(XmlRowOfPlanLevel);
                                    }
                                    VIX_POINT = 999;
                                }
                                VIX_POINT = 999;
                                foreach (CL_PROC_EVENT_ID rowEvent_out in ListOfEventsOutSP)
                                {

                                    long IdFinProcForEvent = rowEvent_out.propIdProc;
                                    string sIdStartProcForEvent = Convert.ToString(IdFinProcForEvent);
                                    string eventName_out = rowEvent_out.propEVENT;
                                    long idEVENTforFin_out = rowEvent_out.propID_EVENT;
                                    int kodTypeBO = rowEvent_out.propKOD_TYPE_BO;
                                    string sKodTypeBO = Convert.ToString(kodTypeBO);


                                    // Copies all output rows of the new proc; they drive the next
                                    // pass.
                                    if (IdFinProcForEvent == vIdProcL)
                                    {
                                        string sIdEForStart = Convert.ToString(idEVENTforFin_out);
                                        string svix_IX = Convert.ToString((int)h_adrEvent[eventName_out]);
                                        XElement XmlRowOfPlanLevel = new XElement("event", new XAttribute("Name", eventName_out), new XAttribute("idp", sIdStartProcForEvent), new XAttribute("id", sIdEForStart), new XAttribute("type", "out"), new XAttribute("kind", sKodTypeBO), new XAttribute("h_kod", svix_IX));
                                        XmlPlanNextLevel.Add(XmlRowOfPlanLevel);
                                    }
                                    VIX_POINT = 999;
                                }
                                VIX_POINT = 999;

                            }
                            VIX_POINT = 999;
                            //=======
                            ListOfLastProcIsStart = null;
                        }


                    }
                    VIX_POINT = 999;

                    // Attaches the next layer only when it received a proc.
                    if (n_new_proc_on_layer == 1)
                    {
                        XmlPlanThisPacket.Add(XmlPlanNextLevel);
                    }

                }



                // Serialises the plan with indentation.
                sREZULT = XmlPlanThisPacket.ToString();



                return sREZULT;
            }

            catch (SqlException SQL_err)
            {
                // SqlException is rethrown with VIX_POINT; other exceptions pass through.
                string sVix_Point = Convert.ToString(VIX_POINT);
                throw new System.ApplicationException("DYNAMIC_BUILD_PROCESS_BY_EVENT: " + sVix_Point + " error.>>" + SQL_err.Message);
            }
        }//BUILD_XML_PLAN_FOR_SUBPRCESS ================
        

        /// <summary>
        /// Turns a plan from the builders above into one string of the form layer text, then "%",
        /// then link text. For each layer it lists input event nodes, proc nodes and output event
        /// nodes, and it builds links from input event to proc and from proc to output event. Nodes
        /// that share an h_kod are merged, so an output event of one layer and the matching input
        /// of the next layer point at the same node id. Any exception is shown in a message box,
        /// and the method then returns an empty string.
        /// </summary>
        public static string MAKING_STRING_LAYER_FOR_DRAW_MODEL_SUBPROCESS(
                                                              string pConnectionString
                                                           ,  string sXML_PLAN_PROCESS)
        {
            // vix_point increases as the work proceeds and is shown in the message box when
            // something throws; 13 and 14 are set in more than one branch.
            int vix_point = 1;

            string Id_elemP = "";
            string text = "";
            string grid = "";
            string id_event = "";
            string name_event = "";
            string kind_event = "";
            string h_kod_event = "";
            string out_str = "";
            string str1 = "";
            string str2 = "";
            string str2_in = "";
            string str3 = "";
            string VixEventName = "";
            string layer_str = "";
            string links_str = "";
            string links_trim = "";
            string event0 = "";

            XElement root = null;

            try
            {
                vix_point = 2;

                vix_point = 3;

                // Malformed XML throws here and ends in the message box.
                root = XElement.Parse(sXML_PLAN_PROCESS);

                //ACC - цикл определения входных событий runplan процесса
                //============

                vix_point = 4;

                // vixe is 0 while the first layer is processed and 1 for every later layer. The
                // input-node, separator and link re-pointing steps differ between the two.
                int vixe = 0;            //признак первого прохода цикла
                string maxID = "";

                vix_point = 5;

                // chain6_kod_bo holds the h_kod values of the previous layer's output events. It
                // stays null during the first layer, which takes the vixe == 0 branches and never
                // reads it.
                List<string> chain6_kod_bo = null;

                // intname_pred gathers "=h_kod_id" pairs of this layer's listed output events.
                // intname_simv_event holds the previous layer's proc-to-output link text for
                // re-pointing input links.
                string intname_pred = "";
                string intname_simv_event = "";


                vix_point = 6;
                // Walks the vroot's child layers in document order, so layer 1 comes first and
                // sets the values the later layers depend on.
                foreach (XElement elProcess in root.Elements())
                {
                    vix_point = 7;

                    string str0 = "";
                    // Per-layer lists: chain1_gr holds proc nodes, chain2_gr new input nodes and
                    // chain3_gr output nodes. chain4_event_gr and chain7_gr_conn hold the h_kods
                    // already listed as input and output. chain5_gr holds input-to-proc links and
                    // chain8_gr_out proc-to-output links.
                    List<string> chain1_gr = new List<string>();
                    List<string> chain2_gr = new List<string>();
                    List<string> chain3_gr = new List<string>();
                    List<string> chain7_gr_conn = new List<string>();
                    List<string> chain4_event_gr = new List<string>();
                    intname_pred = "";
                    List<string> chain5_gr = new List<string>();
                    List<string> chain8_gr_out = new List<string>();

                    maxID = elProcess.Attribute("id").Value;
                    // The layer id must parse as an int; a non-numeric id throws and lands in the
                    // message box.
                    int i_maxID = Convert.ToInt32(maxID);

                    vix_point = 8;
                    // Procs of this layer in document order; the events are searched per proc by
                    // its id.
                    var levels = elProcess.Elements("proc")
                                    .Select(elProc => elProc);

                    //Обработка  PROC <-------------
                    //=====================

                    foreach (var elP in levels)
                    {
                        vix_point = 9;
                        Id_elemP = elP.Attribute("id").Value;
                        name_event = elP.Attribute("Name").Value;
                        text = elP.Attribute("Role").Value;
                        grid = elP.Attribute("type").Value;

                        // Proc node text "p<id>:<Name>:<Role>:<type>", for example
                        // "p5:Check:Clerk:0".
                        str0 = "p" + Id_elemP + ":" + name_event + ":" + text + ":" + grid;

                        chain1_gr.Add(str0);
                        str0 = "";
                        //Далее работаем с событиями - ищем зная id процесса
                        //-------------

                        vix_point = 10;
                        // Input events of this proc in this layer, matched on the idp attribute
                        // written by the builders.
                        var levels_ev_in = elProcess.Elements("event")
                                          .Where(elEventIn => (string)elEventIn.Attribute("type") == "in"
                              && (string)elEventIn.Attribute("idp") == Id_elemP);

                        vix_point = 11;
                        foreach (var el_level_in in levels_ev_in)
                        {

                            name_event = el_level_in.Attribute("Name").Value;
                            id_event = el_level_in.Attribute("id").Value;
                            kind_event = el_level_in.Attribute("kind").Value;
                            h_kod_event = el_level_in.Attribute("h_kod").Value;

                            str2 = "=" + h_kod_event;

                            vix_point = 12;
                            // First layer: an input event is listed as a node once per h_kod, and
                            // every proc that uses it gets a link.
                            if (vixe == 0)
                            {
                                // Exact match on the h_kod string within this layer's listed
                                // inputs.
                                int posPe = chain4_event_gr.IndexOf(h_kod_event);
                                if (posPe == -1)
                                {
                                    // Input node text "e<kind>:<h_kod>_<id>:<Name>": kind 4, h_kod
                                    // 2, id 70 and name "Begin" give "e4:2_70:Begin".
                                    out_str = "e" + kind_event + ":" + h_kod_event + "_" + id_event + ":" + name_event;
                                    chain2_gr.Add(out_str);
                                    chain4_event_gr.Add(h_kod_event);
                                    out_str = "";
                                    vix_point = 13;
                                    // Link text "e<h_kod>_<id>:p<proc id>", for example
                                    // "e2_70:p5".
                                    out_str = "e" + h_kod_event + "_" + id_event + ":p" + Id_elemP;
                                    chain5_gr.Add(out_str);
                                }
                                else
                                {
                                    vix_point = 14;
                                    // A further proc on an h_kod already listed gets only a link.
                                    // The link still carries this row's own event id, which the
                                    // first-layer step after the loop replaces with the id of the
                                    // first link.
                                    out_str = "e" + h_kod_event + "_" + id_event + ":p" + Id_elemP;
                                    chain5_gr.Add(out_str);
                                }
                            }

                            else
                            {
                                // Later layers: an input whose h_kod was an output of the previous
                                // layer already has a node there, so only a link is added. The
                                // link is re-pointed at that node after the loop.
                                int posc = chain6_kod_bo.IndexOf(h_kod_event);
                                if (posc == -1)
                                {
                                    // Inputs not coming from the previous layer are listed once
                                    // per h_kod, as on the first layer.
                                    int posPe = chain4_event_gr.IndexOf(h_kod_event);
                                    if (posPe == -1)
                                    {
                                        out_str = "e" + kind_event + ":" + h_kod_event + "_" + id_event + ":" + name_event;
                                        chain2_gr.Add(out_str);
                                        chain4_event_gr.Add(h_kod_event);
                                        out_str = "";
                                        vix_point = 13;
                                        out_str = "e" + h_kod_event + "_" + id_event + ":p" + Id_elemP;
                                        chain5_gr.Add(out_str);
                                    }
                                    else
                                    {
                                        vix_point = 14;
                                        out_str = "e" + h_kod_event + "_" + id_event + ":p" + Id_elemP;
                                        chain5_gr.Add(out_str);
                                    }
                                }
                                else
                                {
                                    vix_point = 15;
                                    // Link to the previous layer's output node; the event id is
                                    // replaced after the loop.
                                    out_str = "e" + h_kod_event + "_" + id_event + ":p" + Id_elemP;
                                    chain5_gr.Add(out_str);
                                }
                            }

                        }

                        vix_point = 16;

                        // Output events of this proc in this layer.
                        var levels_ev_conn = elProcess.Elements("event")
                                            .Where(elEventOut => (string)elEventOut.Attribute("type") == "out"
                                && (string)elEventOut.Attribute("idp") == Id_elemP);

                        vix_point = 17;
                        foreach (var el_level_conn in levels_ev_conn)
                        {
                            VixEventName = el_level_conn.Attribute("Name").Value;
                            id_event = el_level_conn.Attribute("id").Value;
                            kind_event = el_level_conn.Attribute("kind").Value;
                            h_kod_event = el_level_conn.Attribute("h_kod").Value;

                            vix_point = 18;
                            // Each output h_kod is listed once per layer; a repeated h_kod reuses
                            // the event id recorded first.
                            int posd = chain7_gr_conn.IndexOf(h_kod_event);
                            if (posd == -1)
                            {

                                // Output node text has the same shape as an input node:
                                // "e<kind>:<h_kod>_<id>:<Name>".
                                out_str = "e" + kind_event + ":" + h_kod_event + "_" + id_event + ":" + VixEventName;
                                chain3_gr.Add(out_str);


                                chain7_gr_conn.Add(h_kod_event);

                                out_str = "";

                                vix_point = 19;
                                // intname_pred grows by "=h_kod_id": after outputs 3/40 and 8/41
                                // it reads "=3_40=8_41".
                                str3 = intname_pred;
                                str1 = str3 + "=" + h_kod_event + "_" + id_event;
                                intname_pred = str1;

                                // Proc-to-output link "p<proc id>:e<h_kod>_<id>", for example
                                // "p5:e3_40".
                                str1 = "p" + Id_elemP + ":e" + h_kod_event + "_" + id_event;
                                chain8_gr_out.Add(str1);
                            }
                            else
                            {
                                vix_point = 20;
                                // A later proc with an h_kod that is already listed has its link
                                // pointed at the id recorded first. With intname_pred "=3_40=8_41"
                                // and h_kod 3, the pair "3_40" matches, so proc 6 gets "p6:e3_40".
                                if (!string.IsNullOrEmpty(intname_pred))
                                {
                                    // Trimming the leading '=' keeps Split from yielding an empty
                                    // first item, which would have no '_' part and fail on kev[1].
                                    intname_pred = intname_pred.Trim(new char[] {'=', ' '});

                                    string[] str2ar = intname_pred.Split('=');

                                    foreach (string el_in in str2ar)
                                    {
                                        // kev[0] is the h_kod and kev[1] the event id of a
                                        // recorded pair.
                                        string[] kev = el_in.Split('_');
                                        string str1ar = kev[0];
                                        string str2ar1 = kev[1];

                                        // Both sides are the h_kod as text, so 3 does not match
                                        // 30.
                                        if (str1ar == h_kod_event)
                                        {
                                            str2 = "p" + Id_elemP + ":e" + h_kod_event + "_" + str2ar1;
                                            chain8_gr_out.Add(str2);
                                        }
                                    }
                                }
                                else
                                {

                                    str2 = "p" + Id_elemP + ":e" + h_kod_event + "_" + id_event;
                                    chain8_gr_out.Add(str2);
                                }

                            }

                        }
                    }

                    vix_point = 21;
                    // Within each of the three segments, items are joined with '&'.
                    str2_in = string.Join("&", chain2_gr.ToArray());
                    vix_point = 22;
                    str1 = string.Join("&", chain1_gr.ToArray());
                    vix_point = 23;
                    str3 = string.Join("&", chain3_gr.ToArray());

                    // The first layer writes "inputs#procs#outputs". A later layer adds its new
                    // inputs to the previous outputs segment with '&', or writes only
                    // "#procs#outputs" when it has none. Two layers thus give either
                    // "I1#P1#O1&I2#P2#O2" or "I1#P1#O1#P2#O2".
                    if (vixe == 0)
                    {
                        layer_str = layer_str + str2_in + "#" + str1 + "#" + str3;
                    }
                    else
                    {
                        str2_in = str2_in.Trim();
                        // An empty input segment takes the '#' form instead of leaving an empty
                        // item after '&'.
                        if (string.IsNullOrEmpty(str2_in))
                        {
                            layer_str = layer_str + "#" + str1 + "#" + str3;
                        }
                        else
                        {
                            layer_str = layer_str + "&" + str2_in + "#" + str1 + "#" + str3;
                        }
                     }




                    vix_point = 24;
                    // A copy of this layer's output h_kods becomes the set that the next layer
                    // checks its inputs against.
                    chain6_kod_bo = new List<string>(chain7_gr_conn);

                    vix_point = 25;

                    // First layer only: links of the same h_kod take the event part of the first
                    // such link. "e2_70:p5" and "e2_71:p6" become "e2_70:p5" and "e2_70:p6", so
                    // both procs point at the single listed node.
                    if (vixe == 0)
                    {
                        for (int ij = 0; ij < chain5_gr.Count; ij++)
                        {
                            string str_dub1 = chain5_gr[ij];
                            string[] szp = str_dub1.Split(':');
                            string str_dub2 = szp[0];
                            name_event = szp[1];
                            // From "e2_70" this takes "e2" and then drops the 'e', leaving h_kod 2
                            // for the comparison.
                            string name1 = str_dub2.Substring(0, str_dub2.IndexOf("_"));
                            string str_dub3 = name1.Substring(1, name1.Length - 1);
                            int vix_ID_to_shr = Convert.ToInt32(str_dub3);

                            // Compares only with later links, so the first link of each h_kod
                            // keeps its own id.
                            for (int jk = ij + 1; jk < chain5_gr.Count; jk++)
                            {
                                string str_dub1_l = chain5_gr[jk];
                                string[] szp_l = str_dub1_l.Split(':');
                                string str_dub2_l = szp_l[0];
                                string name_event_l = szp_l[1];
                                string name1_l = str_dub2_l.Substring(0, str_dub2_l.IndexOf("_"));
                                string str_dub3_l = name1_l.Substring(1, name1_l.Length - 1);
                                int vix_ID_to_shr_l = Convert.ToInt32(str_dub3_l);

                                if (vix_ID_to_shr_l == vix_ID_to_shr)
                                {
                                    // Keeps the right side, so the proc of the later link is
                                    // unchanged.
                                    chain5_gr[jk] = str_dub2 + ":" + name_event_l;
                                }
                            }

                        }

                    }


                    //искоючения для входных событий которые являются донорскими
                    string[] result_d1 = chain5_gr.ToArray();
                    // Works on an array copy of the links, which is then joined for this layer's
                    // link text.
                    int pz = result_d1.Length;

                    // Later layers: each input link is re-pointed at the previous layer's output
                    // node with the same h_kod, found in intname_simv_event.
                    if (vixe == 1)
                    {
                        // Splitting "p5:e3_40&p6:e8_41" on '&' and ':' gives the tokens "p5",
                        // "e3_40", "p6" and "e8_41"; only tokens beginning with 'e' are compared.
                        string[] stra = intname_simv_event.Split(new char[] { '&', ':' });
                        for (int x = 0; x < pz; x++)
                        {
                            string el_in1 = result_d1[x];
                            string siwout1 = "";
                            string id_left = "";
                            string id_right = "";
                            string[] fs = el_in1.Split(':');
                            string left_side = fs[0];
                            // Links built above begin with 'e' followed by "h_kod_id".
                            siwout1 = left_side.Substring(0, 1);
                            string right_side = fs[1];
                            string siwout2 = right_side.Substring(0, 1);

                            if (siwout1 == "e")
                            {
                                id_left = left_side.Substring(1);
                                string[] id_ax = id_left.Split('_');
                                string idl = id_ax[0];
                                id_right = id_ax[1];


                                // strcheck is "e<h_kod>_"; for the link "e3_52:p8" it is "e3_".
                                string strcheck = "e" + idl + "_";

                                foreach (string ez in stra)
                                {
                                    string ur = ez.Substring(0, 1);
                                    if (ur == "e")
                                    {
                                        int pos_e = ez.IndexOf(strcheck);
                                        if (pos_e > -1)
                                        {
                                            string[] z_tz = ez.Split('_');
                                            string z_tz0 = z_tz[0];
                                            string z_tz1 = z_tz[1];
                                            // The exact prefix test confirms that the token has
                                            // this h_kod; the link "e3_52:p8" becomes "e3_40:p8".
                                            // Links whose h_kod was not an output of the previous
                                            // layer keep their own id.
                                            if (z_tz0 + "_" == strcheck)
                                            {
                                                result_d1[x] = ez + ":" + right_side;
                                            }

                                        }
                                    }


                                }


                            }

                        }

                    }
                    //============

                    string str4 = string.Join("&", result_d1);
                    // This layer's proc-to-output links.
                    string str5 = string.Join("&", chain8_gr_out.ToArray());
                    // Kept for the next layer's re-pointing step.
                    intname_simv_event = str5;
                    // Link text of every layer is gathered as "inputLinks&outputLinks&"; the final
                    // '&' is cut after the loop.
                    links_str = links_str + str4 + "&" + str5 + "&";

                    // From the second layer on, the vixe == 1 branches apply.
                    vixe = 1;
                }

                vix_point = 26;
                // Cuts the last '&'; the line below then builds "<layer text>%<link text>". A
                // vroot without layers leaves both parts empty, so the result is "%".
                int chLEN = links_str.Length;
                if (chLEN > 0)
                    links_trim = links_str.Remove(chLEN - 1, 1);

                // сборка генеральной строки preEVENT, PROC, EVENT
                event0 = layer_str + "%" + links_trim;
            }

            catch (Exception ex)
            {
                // Every exception, from parsing to a missing attribute, is shown in a message box
                // with vix_point instead of being thrown. The method then returns event0's initial
                // empty string.
                System.Windows.Forms.MessageBox.Show("Err MAKING_STRING_LAYER_FOR_DRAW_MODEL - " + Convert.ToString(vix_point) + "  " + ex.Message);
            }



            return event0;
        }//MAKING_STRING_LAYER_FOR_DRAW_MODEL_SUBPROCESS



        //Named Reader procedures and Functions
        //---------------------------------------------------------------------------


        //GetStartNameEventForSubprocess
        //---------------------------------------------------------------------------
        public static string GetStartNameEventForSubprocess(string connectionString, long IdProcedure)
        {
            // Returns the start event name stored for procedure IdProcedure. The name arrives in a
            // VarChar(500) output parameter after ExecuteNonQuery. The output value stays on the
            // command after the connection is closed, so it is read after finally. A database NULL
            // arrives as DBNull, and the string cast throws InvalidCastException for it.
            string answer = "";

            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand comm = new SqlCommand("valtavanSP_GET_NAME_EVENT_BY_ID_PROC_FOR_SUBPROCESS", conn);

            comm.CommandType = CommandType.StoredProcedure;
            // BigInt input parameter carrying the procedure id.
            comm.Parameters.Add(new SqlParameter("@parFK_ID_BP", SqlDbType.BigInt, 8));
            comm.Parameters["@parFK_ID_BP"].Value = IdProcedure;
            // Output parameter; its value is filled only once the command has run.
            comm.Parameters.Add(new SqlParameter("@parNAME_EVENT", SqlDbType.VarChar, 500, ParameterDirection.Output,
            false, 0, 0,
            "NAME_EVENT", DataRowVersion.Default, null));

            try
            {
                conn.Open();
                comm.ExecuteNonQuery();
            }
            catch (SqlException sExc)
            {
                throw new System.ApplicationException("GetStartNameEventForSubprocess error. " + sExc.Message);
            }
            finally
            {
                // Closes the connection whether the call succeeded or threw.
                conn.Close();
            }

            // Reads the name the stored procedure wrote into the output parameter.
            answer = (string)comm.Parameters["@parNAME_EVENT"].Value;

            return answer;
        }//GetStartNameEventForSubprocess================

        //GET_NAME_SUBPROCESS_BY_ID_PROC================
        //---------------------------------------------------------------------------
        public static string GET_NAME_SUBPROCESS_BY_ID_PROC(string connectionString, long IdProcedure)
        {
            // Name for procedure IdProcedure, read from an output parameter. The plan builders
            // call it to rename procs that have kind-11 input rows, and
            // MAKE_XML_PLAN_FOR_SUBPRCESS_DBL also calls it to find the subprocess it lays out.
            string answer = "";

            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand comm = new SqlCommand("valtavanSP_GET_NAME_SUBPROCESS_BY_ID_PROC", conn);

            comm.CommandType = CommandType.StoredProcedure;
            comm.Parameters.Add(new SqlParameter("@parFK_ID_BP", SqlDbType.BigInt, 8));
            comm.Parameters["@parFK_ID_BP"].Value = IdProcedure;
            comm.Parameters.Add(new SqlParameter("@parNAME_SUBPROCESS", SqlDbType.VarChar, 500, ParameterDirection.Output,
            false, 0, 0,
            "NAME_EVENT", DataRowVersion.Default, null));

            try
            {
                conn.Open();
                comm.ExecuteNonQuery();
            }
            catch (SqlException sExc)
            {
                throw new System.ApplicationException("GET_NAME_SUBPROCESS_BY_ID_PROC error. " + sExc.Message);
            }
            finally
            {
                conn.Close();
            }
            // Read after the connection is closed; a database NULL fails the string cast.
            answer = (string)comm.Parameters["@parNAME_SUBPROCESS"].Value;

            return answer;
        }//GET_NAME_SUBPROCESS_BY_ID_PROC ==================

        //GET_ID_START_EVENT_FOR_SUBPROCESS ================
        //---------------------------------------------------------------------------
        public static long GET_ID_START_EVENT_FOR_SUBPROCESS(string connectionString, long pID_SUBPROCESS)
        {
            // Returns the start event id of subprocess pID_SUBPROCESS from a BigInt output
            // parameter. The method has the same open, execute and close-in-finally shape as the
            // name lookups.
            long answer = 0;

            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand comm = new SqlCommand("valtavanSP_GET_ID_START_EVENT_FOR_SUBPROCESS", conn);

            comm.CommandType = CommandType.StoredProcedure;
            comm.Parameters.Add(new SqlParameter("@parFK_ID_SUBPROCESS", SqlDbType.BigInt, 8));
            comm.Parameters["@parFK_ID_SUBPROCESS"].Value = pID_SUBPROCESS;
            comm.Parameters.Add(new SqlParameter("@parID_START_EVENT", SqlDbType.BigInt, 8, ParameterDirection.Output,
            false, 0, 0,
            "ID_START_EVENT", DataRowVersion.Default, null));

            try
            {
                conn.Open();
                comm.ExecuteNonQuery();
            }
            catch (SqlException sExc)
            {
                throw new System.ApplicationException("GET_ID_START_EVENT_FOR_SUBPROCESS error. " + sExc.Message);
            }
            finally
            {
                conn.Close();
            }

            // Unboxing to long needs a non-null BigInt result; DBNull throws InvalidCastException.
            answer = (long)comm.Parameters["@parID_START_EVENT"].Value;

            return answer;
        }//GET_ID_START_EVENT_FOR_SUBPROCESS ===================


        //GET_NAME_SUBPROCESS_BY_ID_PROC_MAIN_PROCESS
        //---------------------------------------------------------------------------
        public static string GET_NAME_SUBPROCESS_BY_ID_PROC_MAIN_PROCESS(string connectionString, long IdProcedure)
        {
            // Same call shape as GET_NAME_SUBPROCESS_BY_ID_PROC, but with a different stored
            // procedure; the name comes back in a VarChar(500) output parameter.
            string answer = "";

            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand comm = new SqlCommand("valtavanSP_GET_NAME_SUBPROCESS_BY_ID_PROC_FROM_MAIN_PROCESS", conn);

            comm.CommandType = CommandType.StoredProcedure;
            comm.Parameters.Add(new SqlParameter("@parFK_ID_BP", SqlDbType.BigInt, 8));
            comm.Parameters["@parFK_ID_BP"].Value = IdProcedure;
            comm.Parameters.Add(new SqlParameter("@parNAME_SUBPROCESS", SqlDbType.VarChar, 500, ParameterDirection.Output,
            false, 0, 0,
            "NAME_EVENT", DataRowVersion.Default, null));

            try
            {
                conn.Open();
                comm.ExecuteNonQuery();
            }
            catch (SqlException sExc)
            {
                throw new System.ApplicationException("GET_NAME_SUBPROCESS_BY_ID_PROC error. " + sExc.Message);
            }
            finally
            {
                conn.Close();
            }
            answer = (string)comm.Parameters["@parNAME_SUBPROCESS"].Value;

            return answer;
        }//GET_NAME_SUBPROCESS_BY_ID_PROC_MAIN_PROCESS

        //GetNameSubprocess
        //---------------------------------------------------------------------------
        public static string GetNameSubprocess(string connectionString, long IdSubprocess)
        {
            // Returns the name of subprocess IdSubprocess from a VarChar(500) output parameter; a
            // SqlException is rethrown as ApplicationException.
            string answer = "";

            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand comm = new SqlCommand("valtavanSP_GET_NAME_SUBPROCESS_BY_ID", conn);

            comm.CommandType = CommandType.StoredProcedure;
            comm.Parameters.Add(new SqlParameter("@parID_SUB_PROCESS", SqlDbType.BigInt, 8));
            comm.Parameters["@parID_SUB_PROCESS"].Value = IdSubprocess;
            comm.Parameters.Add(new SqlParameter("@parNAME_SUB_PROCESS", SqlDbType.VarChar, 500, ParameterDirection.Output,
            false, 0, 0,
            "NAME_SUB_PROCESS", DataRowVersion.Default, null));

            try
            {
                conn.Open();
                comm.ExecuteNonQuery();
            }
            catch (SqlException sExc)
            {
                throw new System.ApplicationException("GetNameSubprocess error. " + sExc.Message);
            }
            finally
            {
                conn.Close();
            }

            answer = (string)comm.Parameters["@parNAME_SUB_PROCESS"].Value;

            return answer;
        }//GetNameSubprocess====

        
        //*****************************************
        //GetStartNameEventForSubprocess_by_dblclick
        //---------------------------------------------------------------------------
        public static string GetStartNameEventForSubprocess_by_dblclick(string connectionString, long IdSubProcess)
        {
            // Start event name looked up by subprocess id rather than by procedure id.
            // MAKE_XML_PLAN_FOR_SUBPRCESS_DBL and MAKE_XML_PLAN_FOR_SUBPRCESS_BY_ID match it
            // against input rows to choose layer 1.
            string answer = "";

            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand comm = new SqlCommand("valtavanSP_GET_NAME_EVENT_BY_ID_EVENT_FOR_SUBPROCESS_DBL", conn);

            comm.CommandType = CommandType.StoredProcedure;
            comm.Parameters.Add(new SqlParameter("@parFK_ID_SUBPROCESS", SqlDbType.BigInt, 8));
            comm.Parameters["@parFK_ID_SUBPROCESS"].Value = IdSubProcess;
            comm.Parameters.Add(new SqlParameter("@parNAME_EVENT", SqlDbType.VarChar, 500, ParameterDirection.Output,
            false, 0, 0,
            "NAME_EVENT", DataRowVersion.Default, null));

            try
            {
                conn.Open();
                comm.ExecuteNonQuery();
            }
            catch (SqlException sExc)
            {
                throw new System.ApplicationException("GetStartNameEventForSubprocess error. " + sExc.Message);
            }
            finally
            {
                conn.Close();
            }

            answer = (string)comm.Parameters["@parNAME_EVENT"].Value;

            return answer;
        }//GetStartNameEventForSubprocess_by_dblclick =====================

        //GET_LIST_BP_WITH_POST_FOR_SUBPROCESS===================
        //---------------------------------------------------------------------------
        public static List<Cl_NameProc_IdP_NamePost_IdR> GET_LIST_BP_WITH_POST_FOR_SUBPROCESS(string pConnectionString, long pID_SUB_PROCESS)
        {
            // Reads every proc of subprocess pID_SUB_PROCESS: name, proc id, post name, post id
            // and type. The typed getters require string, bigint, string, bigint and int columns
            // in that order. A NULL in any of them throws from the getter, and that exception is
            // not a SqlException, so it is not wrapped. An empty result gives an empty list, not
            // null.
            int VIX_POINT = 0;
            List<Cl_NameProc_IdP_NamePost_IdR> ListOfProcsInSubprocess = null;

            try
            {
                VIX_POINT = 1;
                ListOfProcsInSubprocess = new List<Cl_NameProc_IdP_NamePost_IdR>();

                SqlConnection cn = new SqlConnection(pConnectionString);
                // The square brackets are SQL Server quoting of the procedure name.
                SqlCommand cmd = new SqlCommand("[valtavanSP_GET_LIST_BP_WITH_POST_FOR_SUBPROCESS]", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@parFK_ID_SUB_PROCESS", SqlDbType.BigInt, 8));
                cmd.Parameters["@parFK_ID_SUB_PROCESS"].Value = pID_SUB_PROCESS;

                using (cn)
                {
                    cn.Open();
                    SqlDataReader dr = cmd.ExecuteReader();
                    while ((dr.Read()))
                    {
                        // One object per row; the plan builders later look these up by propIdProc.
                        Cl_NameProc_IdP_NamePost_IdR valFromReader = new Cl_NameProc_IdP_NamePost_IdR();
                        valFromReader.propNameProc = dr.GetString(0);
                        valFromReader.propIdProc = dr.GetInt64(1);
                        valFromReader.propNamePost = dr.GetString(2);
                        valFromReader.propIdPost = dr.GetInt64(3);
                        valFromReader.propTypeBP = dr.GetInt32(4);
                        ListOfProcsInSubprocess.Add(valFromReader);
                    }
                    dr.Close();
                }

                return ListOfProcsInSubprocess;
            }

            catch (SqlException SQL_err)
            {
                string sVix_Point = Convert.ToString(VIX_POINT);
                throw new System.ApplicationException("GET_LIST_BP_WITH_POST: " + sVix_Point + " error.>>" + SQL_err.Message);
            }
            // КОНЕЦ GET_LIST_BP_WITH_POST_FOR_SUBPROCESS=================
        }


        //GET_LIST_PROC_START_EVENT_WITH_ID_FOR_SUBPROCESS===================
        //---------------------------------------------------------------------------
        public static List<CL_PROC_EVENT_ID> GET_LIST_PROC_START_EVENT_WITH_ID_FOR_SUBPROCESS(string pConnectionString, long pID_SUB_PROCESS)
        {
            // Reads the input event rows of a subprocess. The column order is proc id, event text,
            // kind code and event id, unlike the proc list above. With no rows the list is empty,
            // and the plan then has no start proc.
            int VIX_POINT = 0;
            List<CL_PROC_EVENT_ID> ListOfInputEventsForSubprocess = null;

            try
            {
                VIX_POINT = 1;
                ListOfInputEventsForSubprocess = new List<CL_PROC_EVENT_ID>();

                SqlConnection cn = new SqlConnection(pConnectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_GET_LIST_PROC_START_EVENT_WITH_ID_FOR_SUBPROCESS", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@parID_SUBPROCESS", SqlDbType.BigInt, 8));
                cmd.Parameters["@parID_SUBPROCESS"].Value = pID_SUB_PROCESS;

                using (cn)
                {
                    cn.Open();
                    SqlDataReader dr = cmd.ExecuteReader();
                    while ((dr.Read()))
                    {
                        // One row per proc-and-event pair; a proc with three inputs yields three
                        // objects.
                        CL_PROC_EVENT_ID valFromReader = new CL_PROC_EVENT_ID();
                        valFromReader.propIdProc = dr.GetInt64(0);
                        valFromReader.propEVENT = dr.GetString(1);
                        valFromReader.propKOD_TYPE_BO = dr.GetInt32(2);
                        valFromReader.propID_EVENT = dr.GetInt64(3);
                        ListOfInputEventsForSubprocess.Add(valFromReader);
                    }
                    dr.Close();
                }

                return ListOfInputEventsForSubprocess;
            }

            catch (SqlException SQL_err)
            {
                string sVix_Point = Convert.ToString(VIX_POINT);
                throw new System.ApplicationException("GET_LIST_PROC_START_EVENT_WITH_ID: " + sVix_Point + " error.>>" + SQL_err.Message);
            }
            // КОНЕЦ GET_LIST_PROC_START_EVENT_WITH_ID_FOR_SUBPROCESS===================
        }

        //GET_LIST_PROC_FIN_EVENT_WITH_ID_FOR_SUBPROCESS===================
        //---------------------------------------------------------------------------
        public static List<CL_PROC_EVENT_ID> GET_LIST_PROC_FIN_EVENT_WITH_ID_FOR_SUBPROCESS(string pConnectionString, long pID_SUB_PROCESS)
        {
            // Reads the output event rows of a subprocess in the same column order as the input
            // reader. Their texts are what the layering loop follows to reach later procs.
            int VIX_POINT = 0;
            List<CL_PROC_EVENT_ID> ListOfOutputEventsForSubprocess = null;

            try
            {
                VIX_POINT = 1;
                ListOfOutputEventsForSubprocess = new List<CL_PROC_EVENT_ID>();

                SqlConnection cn = new SqlConnection(pConnectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_GET_LIST_PROC_FIN_EVENT_WITH_ID_FOR_SUBPROCESS", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@parID_SUBPROCESS", SqlDbType.BigInt, 8));
                cmd.Parameters["@parID_SUBPROCESS"].Value = pID_SUB_PROCESS;

                using (cn)
                {
                    cn.Open();
                    SqlDataReader dr = cmd.ExecuteReader();
                    while ((dr.Read()))
                    {
                        CL_PROC_EVENT_ID valFromReader = new CL_PROC_EVENT_ID();
                        valFromReader.propIdProc = dr.GetInt64(0);
                        valFromReader.propEVENT = dr.GetString(1);
                        valFromReader.propKOD_TYPE_BO = dr.GetInt32(2);
                        valFromReader.propID_EVENT = dr.GetInt64(3);
                        ListOfOutputEventsForSubprocess.Add(valFromReader);
                    }
                    dr.Close();
                }
                return ListOfOutputEventsForSubprocess;
            }

            catch (SqlException SQL_err)
            {
                string sVix_Point = Convert.ToString(VIX_POINT);
                throw new System.ApplicationException("GET_LIST_PROC_FIN_EVENT_WITH_ID: " + sVix_Point + " error.>>" + SQL_err.Message);
            }
            // КОНЕЦ GET_LIST_PROC_FIN_EVENT_WITH_ID_FOR_SUBPROCESS===================
        }

        /// <summary>
        /// Returns rows matching pSlovo (sent as VarChar(100)) as "c0:c1:c2" items joined by '$'. A
        /// NULL column becomes "-", and only the first three columns appear in the text. With no
        /// rows the result is an empty string.
        /// </summary>
        public static string StringListOperationSubprocess(string pConnectionString, string pSlovo)
        {
            int VIX_POINT = 0;
            string sREZULT = "";

            try
            {
                VIX_POINT = 1;
                SqlConnection cn = new SqlConnection(pConnectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_GET_LIST_BO_BY_CHAR_FOR_SUBPROCESS", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@parSLOVO", SqlDbType.VarChar, 100));
                cmd.Parameters["@parSLOVO"].Value = pSlovo;

                using (cn)
                {
                    cn.Open();
                    SqlDataReader dr = cmd.ExecuteReader();
                    while ((dr.Read()))
                    {
                        string sBO = "";
                        string sKodTypeBO = "";
                        string sTypeBO = "";
                        Int64 kodBO;


                        // The first three columns are read with GetString, so they must be text
                        // when not NULL.
                        if (dr.IsDBNull(0)) 
                        {
                            sBO = "-";
                        } 
                        else
                        {
                            sBO = dr.GetString(0);
                        }

                        if (dr.IsDBNull(1)) 
                        {
                            sKodTypeBO = "-";
                        }
                        else
                        {
                            sKodTypeBO = dr.GetString(1);
                        }

                        if (dr.IsDBNull(2))
                        {
                            sTypeBO = "-";
                        }
                        else
                        {
                            sTypeBO = dr.GetString(2);
                        }

                        if (dr.IsDBNull(3))
                        {
                            kodBO = 0;
                        }
                        else
                        {
                            kodBO = dr.GetInt64(3);
                        }

                        // Rows ("Pay","4","in") and (NULL,"6","out") give "Pay:4:in$-:6:out" once
                        // the final '$' is trimmed.
                        sREZULT = sREZULT + sBO + ":" + sKodTypeBO + ":" + sTypeBO + "$";


                    }
                    dr.Close();
                }
                // Removes the separator after the last item.
                sREZULT = sREZULT.TrimEnd('$');
                return sREZULT;
            }

            catch (SqlException SQL_err)
            {
                string sVix_Point = Convert.ToString(VIX_POINT);
                throw new System.ApplicationException("valtavanSP_GET_LIST_BO_BY_CHAR: " + sVix_Point + " error.>>" + SQL_err.Message);
            }
            // КОНЕЦ StringListOperationSubprocess===================
        }

        /// <summary>
        /// Same row format as StringListOperationSubprocess, "c0:c1:c2" joined by '$' with "-" for
        /// NULL, from the stored procedure for output events.
        /// </summary>
        public static string StringListEventOutMainProcess(string pConnectionString, string pSlovo)
        {
            int VIX_POINT = 0;
            string sREZULT = "";

            try
            {
                VIX_POINT = 1;
                SqlConnection cn = new SqlConnection(pConnectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_GET_LIST_EVENT_OUT_BY_CHAR", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@parSLOVO", SqlDbType.VarChar, 100));
                cmd.Parameters["@parSLOVO"].Value = pSlovo;

                using (cn)
                {
                    cn.Open();
                    SqlDataReader dr = cmd.ExecuteReader();
                    while ((dr.Read()))
                    {
                        string sBO = "";
                        string sKodTypeBO = "";
                        string sTypeBO = "";
                        Int64 kodBO;


                        if (dr.IsDBNull(0))
                        {
                            sBO = "-";
                        }
                        else
                        {
                            sBO = dr.GetString(0);
                        }

                        if (dr.IsDBNull(1))
                        {
                            sKodTypeBO = "-";
                        }
                        else
                        {
                            sKodTypeBO = dr.GetString(1);
                        }

                        if (dr.IsDBNull(2))
                        {
                            sTypeBO = "-";
                        }
                        else
                        {
                            sTypeBO = dr.GetString(2);
                        }

                        if (dr.IsDBNull(3))
                        {
                            kodBO = 0;
                        }
                        else
                        {
                            kodBO = dr.GetInt64(3);
                        }

                        // Each row adds one '$'-terminated item; the last '$' is trimmed below.
                        sREZULT = sREZULT + sBO + ":" + sKodTypeBO + ":" + sTypeBO + "$";


                    }
                    dr.Close();
                }
                sREZULT = sREZULT.TrimEnd('$');
                return sREZULT;
            }

            catch (SqlException SQL_err)
            {
                string sVix_Point = Convert.ToString(VIX_POINT);
                throw new System.ApplicationException("valtavanSP_GET_LIST_BO_BY_CHAR: " + sVix_Point + " error.>>" + SQL_err.Message);
            }
            // КОНЕЦ StringListEventOutMainProcess===================
        }

        /// <summary>
        /// Same "c0:c1:c2$" format for the input-event stored procedure; the fourth column does not
        /// appear in the result.
        /// </summary>
        public static string StringListEventInMainProcess(string pConnectionString, string pSlovo)
        {
            int VIX_POINT = 0;
            string sREZULT = "";

            try
            {
                VIX_POINT = 1;
                SqlConnection cn = new SqlConnection(pConnectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_GET_LIST_EVENT_IN_BY_CHAR", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@parSLOVO", SqlDbType.VarChar, 100));
                cmd.Parameters["@parSLOVO"].Value = pSlovo;

                using (cn)
                {
                    cn.Open();
                    SqlDataReader dr = cmd.ExecuteReader();
                    while ((dr.Read()))
                    {
                        string sBO = "";
                        string sKodTypeBO = "";
                        string sTypeBO = "";
                        Int64 kodBO;


                        if (dr.IsDBNull(0))
                        {
                            sBO = "-";
                        }
                        else
                        {
                            sBO = dr.GetString(0);
                        }

                        if (dr.IsDBNull(1))
                        {
                            sKodTypeBO = "-";
                        }
                        else
                        {
                            sKodTypeBO = dr.GetString(1);
                        }

                        if (dr.IsDBNull(2))
                        {
                            sTypeBO = "-";
                        }
                        else
                        {
                            sTypeBO = dr.GetString(2);
                        }

                        if (dr.IsDBNull(3))
                        {
                            kodBO = 0;
                        }
                        else
                        {
                            kodBO = dr.GetInt64(3);
                        }

                        // Items keep the row order of the stored procedure.
                        sREZULT = sREZULT + sBO + ":" + sKodTypeBO + ":" + sTypeBO + "$";
                        



                    }
                    dr.Close();
                }

                sREZULT = sREZULT.TrimEnd('$');
                return sREZULT;
            }

            catch (SqlException SQL_err)
            {
                string sVix_Point = Convert.ToString(VIX_POINT);
                throw new System.ApplicationException("valtavanSP_GET_LIST_BO_BY_CHAR: " + sVix_Point + " error.>>" + SQL_err.Message);
            }
            // КОНЕЦ StringListEventInMainProcess===================
        }

        //Частицу ниже из Вариант  StringParamProcedure - иначе циклы в графовом построении графа - дубль корня
        public static string StringParamProcedureSubprocess(string pConnectionString, long pIdProc)
        {
            // Returns the attributes of procedure pIdProc as six '#'-separated fields. When no row
            // comes back, every field keeps its empty initial value and the result is "#####".
            int VIX_POINT = 0;
            string NAME_BP = "";
            string FULL_NAME_BP = "";
            string PRIORITY = "";
            string BP_BEGIN = "";
            string sOTV_DEP_FIO = "";

            string sPRIZ_NPA = "";


            try
            {
                VIX_POINT = 1;
                SqlConnection cn = new SqlConnection(pConnectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_GET_PARAMETER_BP_SUBPROCESS", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@parID_BP", SqlDbType.BigInt, 8));
                cmd.Parameters["@parID_BP"].Value = pIdProc;

                using (cn)
                {
                    cn.Open();
                    // SingleRow asks for at most one row, so the loop body runs at most once.
                    SqlDataReader dr = cmd.ExecuteReader(CommandBehavior.SingleRow);

                    while ((dr.Read()))
                    {
                        // A NULL text field becomes two spaces, which keeps the '#' positions for
                        // the caller.
                        if (dr.IsDBNull(0)) { NAME_BP = "  "; }
                        else { NAME_BP = dr.GetString(0); }

                        if (dr.IsDBNull(1)) { FULL_NAME_BP = "  "; }
                        else { FULL_NAME_BP = dr.GetString(1); }

                        if (dr.IsDBNull(2)) { PRIORITY = "0"; }
                        else
                        {
                            int PRIORITY_Int = dr.GetInt32(2);
                            PRIORITY = Convert.ToString(PRIORITY_Int);
                        }

                        if (dr.IsDBNull(3)) { BP_BEGIN = "  "; }
                        else
                        {
                            DateTime BP_BEGIN_D = dr.GetDateTime(3);
                            // The date is formatted as day.month.year, e.g. 05.03.2020 for 5 March
                            // 2020.
                            BP_BEGIN = BP_BEGIN_D.ToString("dd.MM.yyyy");
                        }

                        if (dr.IsDBNull(4)) { sOTV_DEP_FIO = "  "; }
                        else { sOTV_DEP_FIO = dr.GetString(4); }

                        if (dr.IsDBNull(5)) { sPRIZ_NPA = "0"; }
                        else
                        {
                            int sPIZ_NPA_i = dr.GetInt32(5);
                            // Any value other than 1 is written as "0".
                            if (sPIZ_NPA_i == 1) { sPRIZ_NPA = "1"; } else { sPRIZ_NPA = "0"; }

                        }
                    }
                    dr.Close();
                }
            


                //=============

                string stringResultForParam;
                // The output order differs from the read order: the column 5 flag comes before the
                // column 4 text. Example: "Short#Full name#2#05.03.2020#1#Ivanov".
                stringResultForParam = NAME_BP + "#" + FULL_NAME_BP + "#" + PRIORITY + "#" + BP_BEGIN + "#" + sPRIZ_NPA + "#" + sOTV_DEP_FIO;
                return stringResultForParam;
            }

            catch (SqlException SQL_err)
            {
                string sVix_Point = Convert.ToString(VIX_POINT);
                throw new System.ApplicationException("valtavanSP_GET_PARAMETER_BP_SUBPROCESS: " + sVix_Point + " error.>>" + SQL_err.Message);
            }
        }


        //RewriteAttrProcSubprocess dll===
        //-------------------------------------------------------------------
        public static int RewriteAttrProcSubprocess(string pConnectionString, clPROCEDURE P_clPROCEDURE)
        {
            // Sends six properties of P_clPROCEDURE to the update stored procedure and returns the
            // int it writes into the return-code output parameter.
            int answer = 0;

            System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(pConnectionString);
            System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand("valtavanSP_REWRITE_ATTR_PROC_SUBPROCESS", conn);
            comm.CommandType = CommandType.StoredProcedure;

            comm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@parID_BP", System.Data.SqlDbType.BigInt, 8));
            comm.Parameters["@parID_BP"].Value = P_clPROCEDURE.propID_BP;

            comm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@parNAME_BP", System.Data.SqlDbType.VarChar, 500));
            comm.Parameters["@parNAME_BP"].Value = P_clPROCEDURE.propNAME_BP;

            comm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@parFULL_NAME_BP", System.Data.SqlDbType.VarChar, 1000));
            comm.Parameters["@parFULL_NAME_BP"].Value = P_clPROCEDURE.propFULL_NAME_BP;

            comm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@parPRIORITY", System.Data.SqlDbType.Int, 4));
            comm.Parameters["@parPRIORITY"].Value = P_clPROCEDURE.propPRIORITY;

            comm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@parDESCRIPTION", System.Data.SqlDbType.VarChar, 1500));
            comm.Parameters["@parDESCRIPTION"].Value = P_clPROCEDURE.propDESCRIPTION;

            comm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@parTYPE_BP", System.Data.SqlDbType.Int, 4));
            comm.Parameters["@parTYPE_BP"].Value = P_clPROCEDURE.propTYPE_BP;

            

            // Output-only return code; its value is read after the connection is closed.
            comm.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output,
            false, 0, 0,
            "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                conn.Open();
                comm.ExecuteNonQuery();
            }
            catch (SqlException sExc)
            {
                throw new System.ApplicationException("valtavanSP_REWRITE_ATTR_PROC error. " + sExc.Message);
            }
            finally
            {
                conn.Close();
            }
            // Unboxing needs an int value in the output parameter; DBNull fails the cast.
            answer = (int)comm.Parameters["@parRETURN_COD"].Value;


            return answer;
        }//RewriteAttrProcSubprocess end

        //======CREATE_START_FIN_EVENT - begin
        //в кардинально обновленном варианте

        public static void CREATE_START_FIN_EVENT(
                                                  string pConnectionString
                                                  , string pXML_PLAN_PROCESS
                                                  , long pIdSubprocess
                                                  )
        {
            // Rewrites the stored start and finish events of subprocess pIdSubprocess from a plan
            // XML. It first deletes the existing ones. It then inserts the kind-4 events of the
            // first layer with type 4 and the kind-6 events of the last layer with type 6.
            int VIX_POINT = 0;
            

            // The delete runs before the plan is parsed and outside the try block, so by the time
            // parsing or an insert fails, the old events are already gone.
            DELETE_START_FIN_EVENT_SUBPROCESS(pConnectionString, pIdSubprocess);



            XElement root = null;


            try
            {
                VIX_POINT = 3;
           

                // Malformed XML throws XmlException, which the SqlException catch below does not
                // handle.
                root = XElement.Parse(pXML_PLAN_PROCESS);

                
                // Descendants returns the layers in document order, so the first item is layer 1.
                IEnumerable<XElement> layers_IN = from elem in root.Descendants("layer")
                                                        select elem;
                
                // First throws InvalidOperationException when the plan has no layer. With a single
                // layer, First and the Last below are the same element.
                var xxxxx = layers_IN.First();

                // Only the kind attribute is tested, so "in" and "out" events with kind 4 both
                // qualify.
                var eventsIn =(from elEventIn in xxxxx.Descendants("event")
                                        where (string)elEventIn.Attribute("kind") == "4"
                                        select elEventIn);

                


                foreach (XElement el_in in eventsIn)
                {
                    string sIdEventIn = el_in.Attribute("id").Value;
                    long IdEventIn = Convert.ToInt64(sIdEventIn);
                    string sNAME_EVENT = el_in.Attribute("Name").Value;
                    int nTYPE_BO = 4;
                    INSERT_START_FIN_EVENT_FOR_SUBPROCESS(
                                                          pConnectionString
                                                          , pIdSubprocess
                                                          , IdEventIn
                                                          , nTYPE_BO
                                                          , sNAME_EVENT
                                                          );


                }
                 
                
                // The last layer in document order is the deepest one the builders produced.
                var layers_OUT = (from elem in root.Descendants("layer")
                                        select elem).Last();


                // Kind-6 events of the last layer, whatever their in/out type.
                var eventsOut = (from elEventOut in layers_OUT.Descendants("event")
                                where (string)elEventOut.Attribute("kind") == "6"
                                select elEventOut);
                
                
                foreach (XElement el_out in eventsOut)
                {
                    string sIdEventOut = el_out.Attribute("id").Value;
                    long IdEventOut = Convert.ToInt64(sIdEventOut);
                    string sNAME_EVENT = el_out.Attribute("Name").Value;
                    int nTYPE_BO = 6;
                    // One insert per event, each on its own connection.
                    INSERT_START_FIN_EVENT_FOR_SUBPROCESS(
                                                          pConnectionString
                                                          , pIdSubprocess
                                                          , IdEventOut
                                                          , nTYPE_BO
                                                          , sNAME_EVENT
                                                          );


                }

                
            }

            catch (SqlException SQL_err)
            {
                // SqlException from the inserts is rethrown with the method name.
                string sVix_Point = Convert.ToString(VIX_POINT);
                throw new System.ApplicationException("CREATE_START_FIN_EVENT: " + sVix_Point + " error.>>" + SQL_err.Message);
            }
        } //CREATE_START_FIN_EVENT 

        //=========

        //DELETE_START_FIN_EVENT_SUBPROCESS - dll===
        //-------------------------------------------------------------------
        public static void DELETE_START_FIN_EVENT_SUBPROCESS(string pConnectionString
                                                                            , long pIdSubprocess)
        {
            // Deletes the start and finish events stored for subprocess pIdSubprocess;
            // CREATE_START_FIN_EVENT calls it before inserting new ones.
            System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(pConnectionString);
            System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand("valtavanSP_DeleteEventForSubprocess", conn);
            comm.CommandType = CommandType.StoredProcedure;

            comm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@parID_SUBPROCESS", System.Data.SqlDbType.BigInt, 8));
            comm.Parameters["@parID_SUBPROCESS"].Value = pIdSubprocess;
            

            try
            {
                conn.Open();
                comm.ExecuteNonQuery();
            }
            catch (SqlException sExc)
            {
                throw new System.ApplicationException("DELETE_START_FIN_EVENT_SUBPROCESS error. " + sExc.Message);
            }
            finally
            {
                conn.Close();
            }
            
        }//DELETE_START_FIN_EVENT_SUBPROCESS

        //INSERT_START_FIN_EVENT_FOR_SUBPROCESS - dll===
        //-------------------------------------------------------------------
        public static int INSERT_START_FIN_EVENT_FOR_SUBPROCESS( 
                                                                string pConnectionString
                                                              , long pID_SUBPROCESS
                                                              , long pID_BO
                                                              , int pTYPE_BO
                                                              , string pNAME_BO)
        {
            // Inserts one start or finish event for a subprocess: event id, type code and name
            // (VarChar(300)). It returns the int from the return-code output parameter.
            int answer = 0;

            System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(pConnectionString);
            System.Data.SqlClient.SqlCommand comm = new System.Data.SqlClient.SqlCommand("valtavanSP_INSERT_START_FIN_EVENT_FOR_SUBPROCESS", conn);
            comm.CommandType = CommandType.StoredProcedure;

            comm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@parID_SUBPROCESS", System.Data.SqlDbType.BigInt, 8));
            comm.Parameters["@parID_SUBPROCESS"].Value = pID_SUBPROCESS;

            comm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@parID_BO", System.Data.SqlDbType.BigInt, 8));
            comm.Parameters["@parID_BO"].Value = pID_BO;

            comm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@parTYPE_BO", System.Data.SqlDbType.Int, 4));
            comm.Parameters["@parTYPE_BO"].Value = pTYPE_BO;

            comm.Parameters.Add(new System.Data.SqlClient.SqlParameter("@parNAME_BO", System.Data.SqlDbType.VarChar, 300));
            comm.Parameters["@parNAME_BO"].Value = pNAME_BO;
            


            // Output-only return code, read after the connection is closed.
            comm.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output,
            false, 0, 0,
            "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                conn.Open();
                comm.ExecuteNonQuery();
            }
            catch (SqlException sExc)
            {
                throw new System.ApplicationException("INSERT_START_FIN_EVENT_FOR_SUBPROCESS error. " + sExc.Message);
            }
            finally
            {
                conn.Close();
            }
            answer = (int)comm.Parameters["@parRETURN_COD"].Value;


            return answer;
        }//INSERT_START_FIN_EVENT_FOR_SUBPROCESS
       
        //VIB_INFO_POST_PROC - dll===
        //-------------------------------------------------------------------
        public static string VIB_INFO_POST_PROC(string pConnectionString, long pID_PROC)
        {
            // Returns "<post id>=<post name>" for proc pID_PROC, e.g. "14=Clerk". Requires the
            // stored procedure to return a row: GetString on a reader that is not on a row throws
            // InvalidOperationException, which the SqlException catch does not handle.
            int VIX_POINT = 0;
            string IDPOST = "0";

            try
            {
                VIX_POINT = 1;
                SqlConnection cn = new SqlConnection(pConnectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_GET_INFORM_POST_FOR_PROC_SUBPROCESS", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@parID_PROC_SUBPROCESS", SqlDbType.BigInt, 8));
                cmd.Parameters["@parID_PROC_SUBPROCESS"].Value = pID_PROC;

                using (cn)
                {
                    cn.Open();
                    SqlDataReader dr = cmd.ExecuteReader();
                    // Only the first row is read; any further rows are ignored.
                    dr.Read();
                    string POST = dr.GetString(0);
                    string sidPOST = Convert.ToString(dr.GetInt64(1));

                    // Id first, then name, joined by '='; the caller can split on the first '='.
                    IDPOST = sidPOST + "=" + POST;
                    
                    dr.Close();
                }

                return IDPOST;
            }

            catch (SqlException SQL_err)
            {
                string sVix_Point = Convert.ToString(VIX_POINT);
                throw new System.ApplicationException("VIB_INFO_POST_PROC: " + sVix_Point + " error.>>" + SQL_err.Message);
            }
        } //VIB_INFO_POST_PROC



        //UPDATE_BELONG_PROC_SUBPROCESS
        public static int UPDATE_BELONG_PROC_SUBPROCESS(string pConnectionString, long pID_PROC, long pID_SUBPROCESS)
        {
            // Assigns proc pID_PROC to subprocess pID_SUBPROCESS through the stored procedure and
            // returns its int return code.
            int answer = 0;

            SqlConnection conn = new SqlConnection(pConnectionString);
            SqlCommand comm = new SqlCommand("valtavanSP_UPDATE_BELONG_PROC_SUBPROCESS", conn);

            comm.CommandType = CommandType.StoredProcedure;

            comm.Parameters.Add(new SqlParameter("@parIdProc", SqlDbType.BigInt, 8));
            comm.Parameters["@parIdProc"].Value = pID_PROC;

            comm.Parameters.Add(new SqlParameter("@parIdSubprocess", SqlDbType.BigInt, 8));
            comm.Parameters["@parIdSubprocess"].Value = pID_SUBPROCESS;
           
            comm.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output,
            false, 0, 0,
            "RETURN_COD", DataRowVersion.Default, null));
            try
            {
                conn.Open();
                comm.ExecuteNonQuery();
            }
            catch (SqlException sExc)
            {
                throw new System.ApplicationException("valtavanSP_UPDATE_BELONG_PROC_SUBPROCESS error. " + sExc.Message);
            }
            finally
            {
                conn.Close();
            }
            // Read after finally has closed the connection; DBNull in the output parameter fails
            // the int cast.
            answer = (int)comm.Parameters["@parRETURN_COD"].Value;

            return answer;
        }
         
    }
}
