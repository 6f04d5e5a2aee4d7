/*
 * Builds a layered XML graph of the processes that follow from one event, and reads subprocess
 * event names and ids through stored procedures. MAKE_PROCESS_FROM_EVENT loads the process list
 * and the start and finish event lists, and strips the text up to "<->" from kind-11 start and
 * kind-12 finish event names. It then numbers each distinct event name and puts the processes
 * started by the input event in layer 1. Each later layer holds not-yet-placed processes whose
 * start event name matches a finish event of the layer before. ReadRollEventSubprocess feeds the
 * two Get..._Name_Event helpers, and GET_ID_SUBPROCESS_BY_NAME reads one output parameter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Data.SqlClient;
using System.Data;

namespace GaldaZa
{
  
    /// <summary>
    /// Has only static methods and no fields, so calls share no state.
    /// </summary>
    public class Cl_MAKE_GRAPH_WITH_SUBPROCESS
    {
    
       // опция DFGs для асессмент. Построение графа процесса по приректам события.
        // какие процессы входят и выходят из события.

        public static string MAKE_PROCESS_FROM_EVENT(string pConnectionString, long pID_BP, long ID_INPUT_EVENT)
        {

            // Returns vroot with numbered layer children, each holding proc elements and their in
            // and out event elements. pID_BP and ID_INPUT_EVENT are used only to look up the input
            // event's name, and all matching after that is by event name, not by id. k becomes 1
            // at the start of the try and is not changed afterwards, so the error message always
            // carries 1.
            Int32 k = 0;
            Int32 j = 0;
            Int32 g = 0;
            string vGraphML = "";
            string nLayer = "";
            int NLayer = 0;
            string snLayer = "";

            Int64 ID_PROC = 0;
            string strpKOD_TYPE_BO = "";
            string strIdProc = "";
            string strNameProc = "";
            Int64 IdPost = 0;
            string strIdPost = "";
            Int32 type_bp = 0;

            string strInputEventName = "";
            string strOutputEventName = "";
            Int64 p_ID_EVENT_OUT = 0;

            string strIdStartProcForEvent;

            Int64 IdFinProcForEvent;
            string strIdFinProcForEvent;

            Int32 eventType;

            // This runs outside the try, so a SqlException from this lookup reaches the caller
            // without the wrapper below. The name is compared by plain string equality with
            // propEVENT values after they have been stripped.
            string inputEventName = CL_GRAPH_PROC.GetNameEvent(pConnectionString, pID_BP, ID_INPUT_EVENT);

            try
            {

                k = 1;

                string strNamePost = "";

                // Later code looks processes up in vListBP with Single by id, so each reached
                // process id must end up with exactly one entry after the replacement step below.
                List<Cl_NameProc_IdP_NamePost_IdR> vListBP = ReadBD.GET_LIST_BP_WITH_POST(pConnectionString);

                List<CL_PROC_EVENT_ID> listPROC_START_EVENT = ReadBD.GET_LIST_PROC_START_EVENT_WITH_ID(pConnectionString);

                List<CL_PROC_EVENT_ID> listPROC_FIN_EVENT = ReadBD.GET_LIST_PROC_FIN_EVENT_WITH_ID(pConnectionString);

                // find process for subprocess

                var Sub_in = listPROC_START_EVENT.Where(item_sa => item_sa.propKOD_TYPE_BO == 11);
                int nsi = Sub_in.Count();
                if (nsi > 0)
                {
                    // Sub_in is enumerated again here, and the loop edits propEVENT. The filter
                    // reads only propKOD_TYPE_BO, so this pass sees the same items that were
                    // counted.
                    foreach (CL_PROC_EVENT_ID item_sa in Sub_in)
                    {
                        Int64 IdParentProc_Subprocess = item_sa.propIdProc;

                        string dev_event_start = item_sa.propEVENT;

                        // Keeps only the text after the first "<->", e.g. "Parent<->Start" becomes
                        // "Start". The item is edited in place, so hashing and every name match
                        // later in the method see the stripped name.
                        int pos_start_=dev_event_start.IndexOf("<->");

                        string pure_Name_EVENT_start = dev_event_start.Substring(pos_start_+3);

                        item_sa.propEVENT = pure_Name_EVENT_start;

                        Cl_NameProc_IdP_NamePost_IdR parentProc = vListBP.FirstOrDefault(find_proc => find_proc.propIdProc == IdParentProc_Subprocess);

                        string nameSubprocess = Cl_SUBPROCESS_DOP.GET_NAME_SUBPROCESS_BY_ID_PROC_MAIN_PROCESS(pConnectionString, IdParentProc_Subprocess);

                        // Builds a copy of the parent's entry that keeps its id and role but takes
                        // the subprocess name and type code 10.
                        Cl_NameProc_IdP_NamePost_IdR subProc = new Cl_NameProc_IdP_NamePost_IdR();
                        subProc.propNameProc = nameSubprocess;
                        subProc.propIdProc = parentProc.propIdProc;
                        subProc.propNamePost = parentProc.propNamePost;
                        subProc.propIdPost = parentProc.propIdPost;
                        subProc.propTypeBP = 10;
                        // Adding only when no type-10 entry exists yet keeps a single copy when
                        // several kind-11 start events belong to the same parent.
                        if (!vListBP.Any(x => x.propIdProc == IdParentProc_Subprocess && x.propTypeBP == 10))
                            vListBP.Add(subProc);

                        // Dropping the type-0 entry leaves the renamed copy as the entry that
                        // Single later finds for this id. Entries with other type codes stay.
                        vListBP.RemoveAll(x => x.propIdProc == IdParentProc_Subprocess && x.propTypeBP == 0);
                    }
                }

               


                    // Kind-12 finish names get the same stripping, but no process entry changes
                    // for them.
                    var Sub_ = listPROC_FIN_EVENT.Where(item_sf => item_sf.propKOD_TYPE_BO == 12);
                int ns = Sub_.Count();
                if (ns > 0)
                {
                    foreach (CL_PROC_EVENT_ID item_sa in Sub_)
                    {
                        string dev_event = item_sa.propEVENT;

                        // remove div

                        int pos_=dev_event.IndexOf("<->");

                        string pure_Name_EVENT = dev_event.Substring(pos_+3);

                        item_sa.propEVENT = pure_Name_EVENT;
                    }
                }


                // Gives each distinct event name a number from 1, taking start events first in
                // list order and then finish events. For example, start names A, B, A and finish
                // names C, B give A=1, B=2, C=3. A finish event and a start event with the same
                // name therefore share one h_kod value.
                Hashtable hashtbEvent = new Hashtable();

                Int32 hashEvent = 0;

                foreach (CL_PROC_EVENT_ID item_s in listPROC_START_EVENT)
                {
                    string node_event = item_s.propEVENT;

                    if (!hashtbEvent.ContainsKey(node_event))
                    {
                        hashEvent += 1;
                        hashtbEvent.Add(node_event, hashEvent);
                    }
                }

                foreach (CL_PROC_EVENT_ID item_sf in listPROC_FIN_EVENT)
                {
                    string node_event_fin = item_sf.propEVENT;

                    if (!hashtbEvent.ContainsKey(node_event_fin))
                    {
                        hashEvent += 1;
                        hashtbEvent.Add(node_event_fin, hashEvent);
                    }
                }



                // Parse followed by RemoveAll leaves an empty vroot element. The literal's layer
                // is discarded, and layer 1 is built separately below.
                string xmlString = "<vroot><layer id=\"1\"></layer></vroot>";
                XElement vdocGraph = XElement.Parse(xmlString);
                vdocGraph.RemoveAll();

                // Each placed process id is appended as "=id", e.g. "=5=12". Membership tests
                // search this text plus a trailing "=" for "=id=", so id 1 does not match 12 and
                // the last id still matches.
                string SearchStringProcess = "";

                nLayer = "1";
                XElement newLayer = new XElement("layer", new XAttribute("id", nLayer));
                // Ids of the layer-1 processes, used to pick which events go into layer 1.
                List<Int64> procInEvent = new List<Int64>();

               
                // Every start event whose name equals the input event adds its process, once per
                // matching start event.
                var _listInput_item = listPROC_START_EVENT.Where(item_s => item_s.propEVENT == inputEventName);
                int _listInput_item_count = _listInput_item.Count();
                if (_listInput_item_count > 0)
                {
                    foreach (CL_PROC_EVENT_ID item_s in _listInput_item)
                    {
                        Int64 vIdProc = item_s.propIdProc;
                        strIdProc = Convert.ToString(vIdProc);

                        // Single throws InvalidOperationException when the id has no entry or
                        // several. That is not a SqlException, so it passes the catch at the end
                        // unwrapped.
                        Cl_NameProc_IdP_NamePost_IdR vProc = vListBP.Where(el_P => el_P.propIdProc == vIdProc).Single();

                        strNameProc = vProc.propNameProc; strNamePost = vProc.propNamePost;
                        ID_PROC = vProc.propIdProc; strIdProc = Convert.ToString(ID_PROC);
                        IdPost = vProc.propIdPost; strIdPost = Convert.ToString(IdPost);
                        type_bp = vProc.propTypeBP; strpKOD_TYPE_BO = Convert.ToString(type_bp);

                        // type carries the process's type code from vListBP, which is 10 for the
                        // renamed subprocess entries.
                        XElement pProc = new XElement("proc",
                         new XAttribute("Name", strNameProc),
                         new XAttribute("id", strIdProc),
                         new XAttribute("Role", strNamePost),
                         new XAttribute("idRole", strIdPost),
                         new XAttribute("type", strpKOD_TYPE_BO));
                        newLayer.Add(pProc);



                        procInEvent.Add(vIdProc);

                        SearchStringProcess = SearchStringProcess + "=" + Convert.ToString(vIdProc);
                    }
                }

                
                // Добавление в первую стадию всех событий, которые связанны с процессом этой стадии 

                foreach (CL_PROC_EVENT_ID item_s in listPROC_START_EVENT)
                {

                    // Adds an "in" element for every start event of every layer-1 process, not
                    // only for the input event.
                    Int64 IdStartProcForEvent = item_s.propIdProc;
                    strIdStartProcForEvent = Convert.ToString(IdStartProcForEvent);
                    strInputEventName = item_s.propEVENT;
                    Int64 p_ID_EVENT_IN = item_s.propID_EVENT;
                    eventType = item_s.propKOD_TYPE_BO;
                    strpKOD_TYPE_BO = Convert.ToString(eventType); 


                    var item_start_ = procInEvent.Where(
                        procElem => procElem == IdStartProcForEvent);
                    int procStart_ns = item_start_.Count();
                    if (procStart_ns > 0)
                    {
                        string ItemIdPEIN = Convert.ToString(p_ID_EVENT_IN);

                        string dev_event_start = Convert.ToString(hashtbEvent[strInputEventName]);

                        // h_kod is the name's number from hashtbEvent, turned from the boxed int
                        // into text.
                        XElement eIN = new XElement("event",
                               new XAttribute("Name", strInputEventName),
                               new XAttribute("idp", strIdStartProcForEvent),
                               new XAttribute("id", ItemIdPEIN),
                               new XAttribute("type", "in"),
                               new XAttribute("kind", strpKOD_TYPE_BO),
                               new XAttribute("h_kod", dev_event_start));
                        newLayer.Add(eIN);
                    }
                }

             

               // The "out" elements added here are what the loop below scans to find the next
               // layer.
               foreach (CL_PROC_EVENT_ID item_sf1 in listPROC_FIN_EVENT)
                {
                    IdFinProcForEvent = item_sf1.propIdProc;
                    strIdFinProcForEvent = Convert.ToString(IdFinProcForEvent);
                    strOutputEventName = item_sf1.propEVENT;
                    p_ID_EVENT_OUT = item_sf1.propID_EVENT;
                    eventType = item_sf1.propKOD_TYPE_BO;
                    strpKOD_TYPE_BO = Convert.ToString(eventType); 

                    var item_fin_ = procInEvent.Where(
                        procElem => procElem == IdFinProcForEvent);
                    int procFin_ns = item_fin_.Count();
                    if (procFin_ns > 0)
                    {
                        string ItemIdPEOUT = Convert.ToString(p_ID_EVENT_OUT);

                        string dev_event_fin = Convert.ToString(hashtbEvent[strOutputEventName]);

                        XElement eOut = new XElement("event",
                             new XAttribute("Name", strOutputEventName),
                             new XAttribute("idp", strIdFinProcForEvent),
                             new XAttribute("id", ItemIdPEOUT),
                             new XAttribute("type", "out"),
                             new XAttribute("kind", strpKOD_TYPE_BO),
                             new XAttribute("h_kod", dev_event_fin));
                        newLayer.Add(eOut);


                    }
                }

                // When no start event matches the input name, layer 1 is empty and the loop finds
                // no out events and stops at once. The result is then vroot with one empty layer.
                vdocGraph.Add(newLayer);



                // g is the number of the layer being scanned, and j stays 1 until no new process
                // is found.
                g = 0;   // определим, какая сейчс итерация цикла
                j = 1;

                while (j == 1)
                {
                    g += 1;

                    nLayer = Convert.ToString(g); // {условие выхода из цикла: когда нет добавленных в цикле процессов}


                    // Single needs exactly one layer with id g. The loop goes on only when
                    // nInspa_out > 0, and in that case at least one process is placed, so layer
                    // g+1 is appended before the next pass.
                    var Layer_ = vdocGraph.Descendants("layer").Single(elProcLayer => (string)elProcLayer.Attribute("id") == nLayer);





                    NLayer = g + 1; snLayer = Convert.ToString(NLayer);


                    XElement newLayer_ = new XElement("layer", new XAttribute("id", snLayer));



                   int addedProcInVice = 0;

                    // Only the newest layer's out events are scanned, because earlier layers were
                    // handled in earlier passes. The query is deferred and runs again at the
                    // second loop, and it still yields the same elements because newLayer_ is not
                    // part of Layer_.
                    var event_out_in_spa = Layer_.Descendants("event").Where(el => (string)el.Attribute("type") == "out");
                    Int32 nInspa_out = 0;
                  
                    // This first pass only counts start events, linked to these out events, whose
                    // process is not yet placed.
                    foreach (var el in event_out_in_spa)
                    {
                       
                        string checkEventName = el.Attribute("Name").Value;


                        var listSearchConnectedOut = listPROC_START_EVENT.Where(item_check =>
                            item_check.propEVENT == checkEventName);
                        int listFindStartConOut = listSearchConnectedOut.Count();
                        if (listFindStartConOut > 0)
                        {

                            // конечное событие связано с начальным событием новых процессов
                            // добавим еще одно условие - процесс, соединенный с конечным событием должен быть добавлен до этого
                            // связанный процесс может быть слева

                            foreach (var item_c in listSearchConnectedOut)
                            {
                                long IdFinProcForEvent_checkPos = item_c.propIdProc;

                                string strIdFinProcForEvent_Devloper = Convert.ToString(IdFinProcForEvent_checkPos);

                                string checkEventPosition = "=" + strIdFinProcForEvent_Devloper + "=";

                                // With SearchStringProcess "=5=12", id 2 searches "=2=" in
                                // "=5=12=" and gets -1, so it counts. Id 12 finds "=12=" and is
                                // skipped.
                                int checkPosition = (SearchStringProcess + "=").IndexOf(checkEventPosition);

                                if (checkPosition == -1)
                                {
                                    nInspa_out += 1;
                                }
                            }

                        }
                    }

                    // Each pass that goes on appends at least one new id to SearchStringProcess,
                    // and ids come from a finite list, so the loop ends.
                    if (nInspa_out == 0)
                    {
                        j = 0; // условие выхода из цикла - нет процессов для добавления
                    }
                    else
                    {
                        foreach (var el in event_out_in_spa)
                        {
                            string VixEventName = el.Attribute("Name").Value;

                            // Collects the processes newly placed from this one out event, so that
                            // their events can be added after them.
                            List<Int64> listProcIn = new List<Int64>(); // если количество больше 1 - то процессы соединяются конъюнкцией
                            
                                var listSearchConnected = listPROC_START_EVENT.Where(item_sL =>
                                          item_sL.propEVENT == VixEventName); // ищем начала процессов с этим событием
                                int listFindStartCon = listSearchConnected.Count();
                                if (listFindStartCon > 0)
                                {
                                    foreach (CL_PROC_EVENT_ID item_s in listSearchConnected)
                                    {
                                        Int64 vIdProc = item_s.propIdProc;

                                        string strvIdProc = Convert.ToString(vIdProc);
                                        string searchSymb = "=" + strvIdProc + "=";
                                        int posSymb = (SearchStringProcess + "=").IndexOf(searchSymb);
                                        // SearchStringProcess is updated at once, so a process
                                        // reached from two out events in the same pass is placed
                                        // only once.
                                        if (posSymb == -1) // если процесс уже был добавлен в граф, то игнорируем его
                                        {
                                            // The same Single rule as in layer 1 applies: the id
                                            // needs exactly one entry in vListBP.
                                            Cl_NameProc_IdP_NamePost_IdR vProcL = vListBP.Where(el_PL => el_PL.propIdProc == vIdProc).Single();
                                            strNameProc = vProcL.propNameProc; strNamePost = vProcL.propNamePost;
                                            ID_PROC = vProcL.propIdProc; strIdProc = Convert.ToString(ID_PROC);
                                            IdPost = vProcL.propIdPost; strIdPost = Convert.ToString(IdPost);
                                            type_bp = vProcL.propTypeBP; strpKOD_TYPE_BO = Convert.ToString(type_bp);

                                            XElement pProcLayer = new XElement("proc",
                                            new XAttribute("Name", strNameProc),
                                            new XAttribute("id", strIdProc),
                                            new XAttribute("Role", strNamePost),
                                            new XAttribute("idRole", strIdPost),
                                            new XAttribute("type", strpKOD_TYPE_BO));
                                            newLayer_.Add(pProcLayer);


                                            listProcIn.Add(vIdProc); // для того, чтобы можно было найти начала событий, соединнных с входными событиями

                                            SearchStringProcess = SearchStringProcess + "=" + strvIdProc;

                                            addedProcInVice = 1;
                                          
                                        }
                                         
                                }

                                    // For each new process, all of its start events go in as "in"
                                    // and all of its finish events go in as "out". Those "out"
                                    // elements drive the next pass.
                                    foreach (long item in listProcIn) // по общему принципу
                                    {
                                        foreach (CL_PROC_EVENT_ID item_s in listPROC_START_EVENT)
                                        {

                                            Int64 IdStartProcForEvent = item_s.propIdProc;
                                            strIdStartProcForEvent = Convert.ToString(IdStartProcForEvent);
                                            strInputEventName = item_s.propEVENT;
                                            Int64 p_ID_EVENT_IN = item_s.propID_EVENT;
                                            eventType = item_s.propKOD_TYPE_BO;
                                            strpKOD_TYPE_BO = Convert.ToString(eventType); 

                                            if (IdStartProcForEvent == item)
                                            {
                                                string ItemIdPEIN = Convert.ToString(p_ID_EVENT_IN);

                                                string dev_event_start = Convert.ToString(hashtbEvent[strInputEventName]);

                                                XElement eIN = new XElement("event",
                                                       new XAttribute("Name", strInputEventName),
                                                       new XAttribute("idp", strIdStartProcForEvent),
                                                       new XAttribute("id", ItemIdPEIN),
                                                       new XAttribute("type", "in"),
                                                       new XAttribute("kind", strpKOD_TYPE_BO),
                                                       new XAttribute("h_kod", dev_event_start));
                                                newLayer_.Add(eIN);

                                            }

                                        }

                                        foreach (CL_PROC_EVENT_ID item_sf1 in listPROC_FIN_EVENT)
                                        {
                                            IdFinProcForEvent = item_sf1.propIdProc;
                                            strIdFinProcForEvent = Convert.ToString(IdFinProcForEvent);
                                            strOutputEventName = item_sf1.propEVENT;
                                            p_ID_EVENT_OUT = item_sf1.propID_EVENT;
                                            eventType = item_sf1.propKOD_TYPE_BO;
                                            strpKOD_TYPE_BO = Convert.ToString(eventType); 

                                        if (IdFinProcForEvent == item)
                                        {
                                            string ItemIdPEOUT = Convert.ToString(p_ID_EVENT_OUT);

                                            string dev_event_fin = Convert.ToString(hashtbEvent[strOutputEventName]);

                                            XElement eOut = new XElement("event",
                                                 new XAttribute("Name", strOutputEventName),
                                                 new XAttribute("idp", strIdFinProcForEvent),
                                                 new XAttribute("id", ItemIdPEOUT),
                                                 new XAttribute("type", "out"),
                                                 new XAttribute("kind", strpKOD_TYPE_BO),
                                                 new XAttribute("h_kod", dev_event_fin));
                                            newLayer_.Add(eOut);


                                        }
                                        }
                                    } // конец цикла по введенному процессу

                                listProcIn = null;
                                }


                            
                            
                        }

                        if (addedProcInVice == 1)
                        {
                            // addedProcInVice is set whenever a process is placed in this pass,
                            // and only then is the layer attached.
                            vdocGraph.Add(newLayer_);
                        }
                     


                    }


                    
                } 

                        
                 // END WHILE

                   
                    
                    vGraphML = vdocGraph.ToString();

                    // XElement.ToString gives indented XML with no declaration.
                    return vGraphML;
            }
            catch (SqlException lex)
            {
                // Handle exception.
                string strK = Convert.ToString(k);


                // Only SqlException is caught here, and it is rethrown as ApplicationException
                // with the method label, k and the SQL message.
                throw new ApplicationException("DYNAMIC_BUILD_PROCESS_BY_EVENT: " + strK + " error.>>" + lex.Message);
            }
        }

        


        /// <summary>
        /// Runs the subprocess event-list procedure for one subprocess name and returns its rows in
        /// reader order as name/id pairs. An unknown name gives an empty list.
        /// </summary>
        public static List<Cl_Name_Id> ReadRollEventSubprocess(string pConnectionString, string pNAME_SUBPROCESS)
        {

            // выберем название старта флоу всплывающего процесса после выбора названия стабпроцесса

            Int32 k = 0;

            try
            {

                k = 1;


                List<Cl_Name_Id> vList = new List<Cl_Name_Id>();

                var conn = new SqlConnection(pConnectionString);
                var sql = new SqlCommand("valtavanSP_GET_LIST_EVENT_FOR_SUBPROCESS", conn);
                sql.CommandType = CommandType.StoredProcedure;

                // The parameter is declared as VarChar(500), the size given to the server.
                sql.Parameters.Add(new SqlParameter("@parNAME_SUBPROCESS", SqlDbType.VarChar, 500));

                sql.Parameters["@parNAME_SUBPROCESS"].Value = pNAME_SUBPROCESS;



                // using disposes the connection when the block ends, even if reading throws.
                using (conn)
                {
                    conn.Open();

                    SqlDataReader sqlDr = sql.ExecuteReader();

                    while (sqlDr.Read())
                    {
                        Cl_Name_Id vCl_Name_Id = new Cl_Name_Id();

                        // The typed getters do no conversion: column 0 must be a non-null string
                        // and column 1 a 32-bit int, or the read throws.
                        vCl_Name_Id.propNameObj = sqlDr.GetString(0);
                        vCl_Name_Id.propIdObj = sqlDr.GetInt32(1);

                        vList.Add(vCl_Name_Id);
                    }
                    sqlDr.Close();
                }

                return vList;
            }
            catch (SqlException lex)
            {
                // Handle exception.
                string strK = Convert.ToString(k);


                // SqlExceptions come back as ApplicationException. Other exceptions, such as cast
                // errors from the getters, pass through as they are.
                throw new ApplicationException("ReadRollEventSubprocess: " + strK + " error.>>" + lex.Message);
            }
        }




        /// <summary>
        /// Returns the name of the row with id 4, or "" when there is none. If several rows have id
        /// 4, Single throws InvalidOperationException.
        /// </summary>
        public static string GetStart_Name_Event_for_Subprocess(string connectionString, string pNameSP)
        {
            string nameOnReturn = "";

            List<Cl_Name_Id> purchName = ReadRollEventSubprocess(connectionString, pNameSP);

            var item_start_ = purchName.Where(item_sesp => item_sesp.propIdObj == 4);
            int ns = item_start_.Count();
            if (ns > 0)
            {
                Cl_Name_Id vEvent = purchName.Where(elem_EVENT => elem_EVENT.propIdObj == 4).Single();

                nameOnReturn = vEvent.propNameObj;
            }

            return nameOnReturn;
        }

        /// <summary>
        /// Returns the names of all rows with id 6 in reader order. When none match, the list is
        /// empty but not null.
        /// </summary>
        public static List<string> GetFinish_Name_Event_for_Subprocess(string connectionString, string pNameSP)
        {
            List<string> listOnReturn = new List<string>();


            List<Cl_Name_Id> purchName = ReadRollEventSubprocess(connectionString, pNameSP);

            var item_start_ = purchName.Where(item_sesp => item_sesp.propIdObj == 6);

            foreach (Cl_Name_Id item_ in item_start_)
            {
                string nEvent = item_.propNameObj;


                listOnReturn.Add(nEvent);
            }



            return listOnReturn;
        }

        // get ID. Subprocess.

        public static Int64 GET_ID_SUBPROCESS_BY_NAME(string pConnectionString, string pName_SP)
        {
            // Calls the subprocess-id procedure once and reads its BigInt output parameter.
            Int64 idVALTAVAN_SP = 0;



            var conn = new SqlConnection(pConnectionString);
            var sql = new SqlCommand("valtavanSP_GET_ID_SUBPROCESS_BY_NAME", conn);
            sql.CommandType = CommandType.StoredProcedure;

            sql.Parameters.Add(new SqlParameter("@parNAME_SUBPROCESS", SqlDbType.VarChar, 500));
            sql.Parameters["@parNAME_SUBPROCESS"].Value = pName_SP;

            // Declares an output parameter of size 0 and precision 0 that is not nullable, with
            // ID_SUBPROCESS as its source column and null as its initial value.
            sql.Parameters.Add(new SqlParameter("@parID_SUBPROCESS", SqlDbType.BigInt, 0, ParameterDirection.Output, false, 0, 0, "ID_SUBPROCESS", DataRowVersion.Default, null));


            try
            {
                conn.Open();
                sql.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                // Only SqlException is wrapped, with the fixed prefix text and the SQL message.
                throw new ApplicationException("INSERT_UNIT error. " + ex.Message);
            }
            finally
            {
                // The connection is closed whether or not the call succeeded.
                conn.Close();
            }

            // Output values stay readable after the connection closes. If the procedure leaves the
            // output unset, Value is DBNull and this unboxing cast throws InvalidCastException.
            idVALTAVAN_SP = (Int64)sql.Parameters["@parID_SUBPROCESS"].Value;

            return idVALTAVAN_SP;
        }





      }

}
