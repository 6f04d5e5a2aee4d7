/*
 * Simulates, event by event, how work tokens pass through a process graph and its subprocesses,
 * and records the trace in the database. RunModelSite builds the graph XML for the start event and
 * turns its proc nodes into role centers with resource slots, synchronisation points and grouping
 * bunkers. It then generates a stream of arrival tokens and takes events one at a time, earliest
 * first, from a future-event list until the list is empty or an error stops the run. Along the way
 * it enters subprocesses, waits on synchronisation inputs, collects bunker batches, queues work
 * when a center has no free slot and releases slots. Each processed event and many changes in a
 * center's load are written through WriteBD under one timestamp key. GET_LIST_VXOD_EVENT and
 * GET_LIST_VIX_EVENT pull in and out events from graph XML, and
 * TAKE_NUMBER_ORDER_COLLECT_MIN_MAX_TIME reads a bunker's batch size and time bounds through a
 * stored procedure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Collections;
using DocumentFormat.OpenXml.Packaging;
using System.Resources;
using System.Threading;
using System.Runtime.Remoting.Messaging;
using System.Data.Common;
using System.Xml.XPath;
using System.Runtime.CompilerServices;
using System.Runtime;
using GaldaZa;

namespace GaldaZa
{
    /// <summary>
    /// All shown members are static. The simulation state lives in locals of RunModelSite and is
    /// handed to helper classes as arguments, several of them by ref.
    /// </summary>
    public class Cl_MODEL_WITH_SUBPROCESS
    {

        /// <summary>
        /// Runs one simulation and returns "ok", or "Err - &lt;step&gt;  &lt;message&gt;" when an
        /// exception is caught inside the main try block. TypeStream 2 gives a fixed arrival
        /// interval of pInterval_Model, and any other value draws exponential intervals with that
        /// mean. pNumberEvent is the number of arrivals. When signOtlad is 1, an event later than
        /// Tmodel aborts the run. When pNameModifier is not "0", every interval is reshaped by the
        /// named modifier, scaled by pMin_multiplier.
        /// </summary>
        public static string RunModelSite(string connectionString, long IdCurrentProc, long Id_StartEvent, int Tmin, int Tmax, int Tmodel, string pDir_for_result, int TypeStream, double pInterval_Model, int pNumberEvent, int signOtlad, string pNameModifier, double pMin_multiplier)
        {
            // Constant time-unit flag, stored in the modeling header as propSIGN_UNIT_TIME.
            int SIGN_UNIT_TIME_ = 1;
            // Passed unchanged to COMPUTATION_NEW_DELTA for every arrival when a modifier is in
            // use.
            double multiplier = pMin_multiplier;
            string strResult = "ok";
            // Breadcrumb step counter, reassigned before each risky step. The catch block puts its
            // last value in the returned error text, which shows how far the run got. Steps before
            // the try block below are not covered, so exceptions thrown there reach the caller
            // instead of becoming an "Err" string.
            int ipassage = 0;
            double time_mean_out = 0;
            // запоминаем все типы изменения интервала времени в список
            List<Cl_POINT_MODIFIER> LIST_DELIVERY_POINT_GRAPH_MODIFIER = A_MODIFIER_INTERVAL.DELIVERY_POINT_GRAPH_MODIFIER_INTERVAL(connectionString, pNameModifier);
            string vibStringRoll = "";

            ipassage = 1;

            //получаем характеристики входных и входных событий
            string s_root_proc_to_event = Cl_MAKE_GRAPH_WITH_SUBPROCESS.MAKE_PROCESS_FROM_EVENT(connectionString, IdCurrentProc, Id_StartEvent);

            // s_root_proc_to_event holds the whole root graph as XML text. It is parsed here, and
            // the same text is stored as the root entry of List_CL_GRAF_SUBPROCESS_DIN and sent
            // with the header row.
            ipassage = 2;
            // This parsed root tree is also used later for sync output events and for role and
            // name lookups of bunker procs, even when the event being handled belongs to a
            // subprocess graph.
            XElement root_proc_to_event = XElement.Parse(s_root_proc_to_event);
            ipassage = 4;
            // Every "in" event of the root graph. The start event is looked up in this list, and
            // the list is passed by ref to ChangeWorkList when a subprocess is entered.
            List<VxodEvent> LIST_VXOD_EVENT = GET_LIST_VXOD_EVENT(connectionString, root_proc_to_event);


            ipassage = 5;
            // Set of role ids already turned into centers, kept as text like "15=3=". A role is
            // looked up by searching "=" + set for "=" + id + "=". The leading "=" stops role 5
            // from matching inside "=15=3=".
            string arrRollProc = "";
            // One graph per running invocation. Id_Invoke_Subprocess is the id of the proc that
            // invoked the subprocess, and the root graph uses 0. An event finds its graph through
            // its label_subprocess.
            List<CL_GRAF_SUBPROCESS_DIN> List_CL_GRAF_SUBPROCESS_DIN = new List<CL_GRAF_SUBPROCESS_DIN>();
            // Maps an invoking proc (Label_Called_Process) to the label of the graph that invoked
            // it. It is used to restore label_calling_subprocess when control returns from a
            // nested subprocess.
            List<Cl_Calling_Called> List_Cl_Calling_Called = new List<Cl_Calling_Called>();
            // One entry per proc rather than per role, holding its role, name and queue priority.
            // Several procs sharing a role share one center but each has its own entry here.
            List<Cl_Proc_Center> List_ROLE_PROC = new List<Cl_Proc_Center>();
            List<Cl_Synchron> List_Synchron = new List<Cl_Synchron>();
            // Role centers. Each has a slot array where 0 marks a free slot and 1 a taken one,
            // plus a waiting queue.
            List<Center> spCenter = new List<Center>();
            List<Cl_BUNKER> ListBunker = new List<Cl_BUNKER>();


            // Bunker batches that were complete but found their center busy, each keyed by the
            // GUID stored in the matching queue entry.
            List<Cl_BUNKER_QUEUE> ListBunkerQueue = new List<Cl_BUNKER_QUEUE>();
            // Events gathered so far at bunker procs, one item per arrival, until the proc's batch
            // size is reached.
            List<Cl_BUNKER_WORK> ListBunkerWork = new List<Cl_BUNKER_WORK>();

            ipassage = 6;
            // Root graph entry. Both keys are 0, so events with label_subprocess 0 resolve to the
            // root XML.
            CL_GRAF_SUBPROCESS_DIN elSP = new CL_GRAF_SUBPROCESS_DIN();
            elSP.Id_Invoke_Subprocess = 0;
            elSP.Id_Subprocess = 0;
            elSP.XML_GRAPH = s_root_proc_to_event;

            List_CL_GRAF_SUBPROCESS_DIN.Add(elSP);



            // Descendants also reaches proc nodes nested below other elements, so procs at any
            // depth of the root graph are registered.
            IEnumerable<XElement> listProc = from elProc in root_proc_to_event.Descendants("proc") select elProc;

            ipassage = 7;
            foreach (XElement currProc in listProc)
            {
                // A missing attribute makes .Value throw a NullReferenceException. This loop runs
                // before the try block, so such an error reaches the caller.
                string Id_vibProc = currProc.Attribute("id").Value;
                long IdProc = Convert.ToInt64(Id_vibProc);

                string RoleName = currProc.Attribute("Role").Value;
                string ProcName = currProc.Attribute("Name").Value;

                string RoleId = currProc.Attribute("idRole").Value;
                long IdRole = Convert.ToInt64(RoleId);

                // Запоминаем тип события
                string sTypeEvent_proc = currProc.Attribute("type").Value;
                int TypeEvent_proc = Convert.ToInt32(sTypeEvent_proc);

                // Procs of type 10 get neither a center nor a role-proc entry. Later Single
                // lookups in List_ROLE_PROC therefore cannot find them.
                if (TypeEvent_proc != 10)
                {
                    // запоминаем информацию о центрах в отдельном списке
                    int index = ("=" + arrRollProc).IndexOf("=" + RoleId + "=");
                    ipassage = 8;
                    // The first proc seen for a role creates the center, and later procs with the
                    // same role only add their role-proc entries.
                    if (index == -1)
                    {
                        arrRollProc = arrRollProc + RoleId + "=";
                        Center chilCenter = new Center();
                        chilCenter.NAME_ROLE = RoleName;
                        chilCenter.ID_ROLE = IdRole;
                        chilCenter.queue_center = new List<Event_from_queue>();

                        // The slot count of the center is the role's vacancy count from the
                        // database. A count of 0 gives an empty slot array.
                        int number_v0 = Cl_CommonFunc.GetNumberVacancyRole(connectionString, IdRole);

                        chilCenter.count_resource = number_v0;
                        ipassage = 9;

                        chilCenter.resources = new int[number_v0];
                        // All slots start at 0, which means free. The handlers below set a slot to
                        // 1 when work takes it and back to 0 on a Free_Center event.
                        for (int kk = 0; kk < number_v0; kk++)
                        {
                            chilCenter.resources[kk] = 0;
                        }


                        spCenter.Add(chilCenter);



                    }
                    ipassage = 10;
                    Cl_Proc_Center new_chil_role = new Cl_Proc_Center();
                    new_chil_role.NAME_ROLE = RoleName;
                    new_chil_role.ID_ROLE = IdRole;
                    new_chil_role.NAME_PROC = ProcName;
                    new_chil_role.ID_PROC = IdProc;

                    // Queued work is later sorted by this value in ascending order, so a smaller
                    // priority number is served first.
                    int priority_proc_new_chil_role = CLASS_MISC_FUNC.Get_priority_proc_by_IdProc(connectionString, IdProc);
                    new_chil_role.priority_proc = priority_proc_new_chil_role;

                    List_ROLE_PROC.Add(new_chil_role);

                    // Type 1 procs are synchronisation points. A token passes only after it has
                    // arrived on every input event listed here.
                    if (TypeEvent_proc == 1)
                    {
                        ipassage = 11;
                        Cl_Synchron new_chil_QetSync = new Cl_Synchron();
                        new_chil_QetSync.ID_SYNC = IdProc;
                        new_chil_QetSync.NAME_SYNC = ProcName;
                        new_chil_QetSync.tag_busy = 1;

                        new_chil_QetSync.ROLL_INPUT_EVENT = new List<long>();
                        new_chil_QetSync.list_perfom_token = new List<long>();
                        new_chil_QetSync.list_token = new List<Cl_Token>();

                        // The inputs are searched under the parent of the proc node and matched on
                        // idp equal to the proc id and type "in". The list holds event ids, and
                        // arrivals are later compared against them.
                        XElement par_proc_sync = currProc.Parent;
                        ipassage = 12;
                        IEnumerable<XElement> elem_event_sync = from elEventSync in par_proc_sync.Descendants("event")
                                                                where
                                                                    ((string)elEventSync.Attribute("idp") == Id_vibProc) & ((string)elEventSync.Attribute("type") == "in")
                                                                select elEventSync;

                        foreach (XElement currEventSync in elem_event_sync)
                        {
                            long id_current_event = Convert.ToInt64(currEventSync.Attribute("id").Value);
                            new_chil_QetSync.ROLL_INPUT_EVENT.Add(id_current_event);
                        }
                        ipassage = 13;
                        List_Synchron.Add(new_chil_QetSync);

                    }
                    if (TypeEvent_proc == 2)  // расчет информации о бункерах группировки
                    {

                        ipassage = 14;
                        Cl_BUNKER chil_BUNKER = new Cl_BUNKER();
                        chil_BUNKER.ID_PROC_BUNKER = IdProc;
                        chil_BUNKER.NAME_BUNKER = ProcName;
                        // The batch size and the minimum and maximum times come from a stored
                        // procedure. The times are converted to whole seconds with rounding, for
                        // example 00:01:30 becomes 90. A NULL column yields 0.
                        CL_ATTR_BUNKER elBunker = TAKE_NUMBER_ORDER_COLLECT_MIN_MAX_TIME(connectionString, IdProc);

                        chil_BUNKER.NUMBER_ORDER_COLLECT = elBunker.propNUMBER_ORDER_COLLECT;
                        chil_BUNKER.minTime = Convert.ToInt32(elBunker.propMIN_TIME.TotalSeconds);
                        chil_BUNKER.maxTime = Convert.ToInt32(elBunker.propMAX_TIME.TotalSeconds);
                        ipassage = 15;
                        ListBunker.Add(chil_BUNKER);
                    }
                }
            }


            ipassage = 16;
            // From here on, any exception is caught and turned into the "Err - <ipassage>" result,
            // and rows already written stay in the database.
            try
            {
                ipassage = 17;

                // Future-event list. Items are appended in any order and the list is re-sorted by
                // time_event at the start of each processing pass.
                List<ElementEvent> mySortedList = new List<ElementEvent>();

                // During generation this holds the cumulative arrival time. In the processing loop
                // it is reused for the item_resource slot index of the popped event.
                int number_ev = 0;
                int index_str = -1;
                // Token number given to each arrival, starting at 1. Child events copy the token,
                // so a token traces one item through the whole run.
                long w_count_token_Event = 0;
                int num_step = 0;

                ipassage = 18;

                //берем входящее событие и определяем время и время
                string select_time_for_event = "";
                int number_step_tree = 0;

                ipassage = 19;
                // Single throws if the start event is missing from the "in" events or appears more
                // than once. The run then ends with "Err - 19".
                VxodEvent ractiv_event = LIST_VXOD_EVENT.Single(elem_in => elem_in.Id_Event == Id_StartEvent);
                long vibor_id_proc = (long)ractiv_event.Id_Proc;

                string vib_ractiv_event_NameEvent = (string)ractiv_event.NameEvent;

                ipassage = 20;
                // The start event's proc must have exactly one role-proc entry. Its role becomes
                // the role of every generated arrival.
                Cl_Proc_Center elementActiveProc = List_ROLE_PROC.Where((Cl_Proc_Center elemWC) => elemWC.ID_PROC == vibor_id_proc).Single();

                long vibId_Role_Center_A = elementActiveProc.ID_ROLE;

                ipassage = 21;
                int signal_branch = 1;


                Thread.Sleep(5);
                // The seed comes from the clock's tick count, so two runs with the same inputs
                // draw different arrival times.
                Random Stream1 = new Random((int)DateTime.Now.Ticks);

                // Generates the arrivals and stops after pNumberEvent of them have been added.
                while (signal_branch == 1)
                {
                    ipassage = 22;
                    int interval_time_event = 0;
                    int integer_delta = 0;
                    number_step_tree++;
                    w_count_token_Event++;
                    double TTT2 = Stream1.NextDouble();

                    time_mean_out = pInterval_Model;

                    // Inverse-transform sample of an exponential interval, -mean·ln(U). With mean
                    // 10, U = 0.5 gives 6.93, which Convert.ToInt32 rounds to 7, and U = 0.2 gives
                    // 16.09, which becomes 16.
                    double Tasm = time_mean_out * Math.Log(TTT2) * -1;
                    interval_time_event = System.Convert.ToInt32(Tasm);

                    // A fixed stream replaces the random draw with the rounded mean. The random
                    // number is still drawn on every pass.
                    if (TypeStream == 2)
                    {
                        
                        interval_time_event = System.Convert.ToInt32(pInterval_Model);                        
                    }

                    // Keeps the base interval at least 1. Without a modifier, successive arrival
                    // times therefore strictly increase.
                    if (interval_time_event == 0)
                    {
                        interval_time_event = 1;
                    }

                    if (pNameModifier == "0")
                    {
                        integer_delta = interval_time_event;    
                    }
                    else
                    {
                        int time0 = number_ev;

                        // The current cumulative time goes in as time0, so the modifier can
                        // stretch or shrink an interval depending on when in the run the arrival
                        // happens.
                        double nnn2 = A_MODIFIER_INTERVAL.COMPUTATION_NEW_DELTA(multiplier, interval_time_event, time0, LIST_DELIVERY_POINT_GRAPH_MODIFIER);
                        integer_delta = System.Convert.ToInt32(nnn2);
                    }

                    number_ev = number_ev + integer_delta;

                    // The counter is incremented before this test, so passes 1 to pNumberEvent add
                    // arrivals and the next pass exits and discards its interval. With
                    // pNumberEvent = 3, passes 1 to 3 add events and pass 4 stops the loop.
                    if (number_step_tree > pNumberEvent)
                    {
                        signal_branch = 0;
                        continue;
                    }

                    // Builds the list of arrival times stored in the header, for example "7=23="
                    // after arrivals at 7 and 23.
                    select_time_for_event = select_time_for_event + System.Convert.ToString(number_ev) + "=";
                    ipassage = 23;
                    // Each arrival is a kind 4 event on IdCurrentProc with the start event's id
                    // and name. It has no slot yet (item_resource -1), and its subprocess labels
                    // are 0, which ties it to the root graph.
                    ElementEvent el_mass = new ElementEvent();
                    el_mass.Id_Role = vibId_Role_Center_A;
                    el_mass.Id_Proc = IdCurrentProc;
                    el_mass.NameEvent = vib_ractiv_event_NameEvent;
                    el_mass.Id_Event = Id_StartEvent;
                    el_mass.token = w_count_token_Event;
                    el_mass.time_event = number_ev;
                    el_mass.subprocess = 0;
                    el_mass.label_subprocess = 0;
                    el_mass.label_calling_subprocess = 0;
                    el_mass.kind_event = 4;
                    el_mass.item_resource = -1;

                    mySortedList.Add(el_mass);
                    ipassage = 24;
                    Cl_MODEL_CHANGE_LIST elChange = new Cl_MODEL_CHANGE_LIST();

                    // The list is passed by ref together with the root graph and the new arrival.
                    elChange.multiply_FutureEvent(root_proc_to_event, el_mass, ref mySortedList);

                    elChange = null;


                    // Counts the arrivals actually added. It is stored as the header's event count
                    // and makes the processing loop skip its work when it is 0.
                    num_step++;
                }
                ipassage = 25;


                Cl_MODELING_HEAD fHEAD = new Cl_MODELING_HEAD();
                DateTime date_mod = DateTime.Now;
                // Run key made from the local clock to the second. Every header, post, data and
                // time-line row of this run is written under it, so runs started in the same
                // second share a key.
                string PrefName = date_mod.ToString("yyyyMMdd_HHmmss");

                ipassage = 26;
                string fROOT = @"<vroot></vroot>";
                XElement rootWrite = XElement.Parse(fROOT);

                rootWrite.RemoveAll();

                string ID_ROLE_CENTER = "";
                string NAME_ROLE_CENTER = "";
                string NUMBER_CENTER = "";

                ipassage = 27;
                // One center element per role, carrying its id, name and slot count. The result is
                // stored with the header.
                foreach (Center elCenter in spCenter)
                {
                    //писать в строку
                    ID_ROLE_CENTER = Convert.ToString(elCenter.ID_ROLE);
                    NAME_ROLE_CENTER = elCenter.NAME_ROLE;
                    NUMBER_CENTER = Convert.ToString(elCenter.count_resource);
                    XElement rootCenter = new XElement("center",
                            new XAttribute("idRole", ID_ROLE_CENTER),
                            new XAttribute("NameRole", NAME_ROLE_CENTER),
                            new XAttribute("NumberRes", NUMBER_CENTER)
                        );
                    rootWrite.Add(rootCenter);
                }
                ipassage = 28;

                String StrCenter = rootWrite.ToString();


                ipassage = 29;

                fHEAD.propDATE_TIME = PrefName;
                fHEAD.propNUMBER_EVENT = num_step;
                fHEAD.propPERIOD = Tmodel;
                fHEAD.propSTRING_EVENT = select_time_for_event;
                fHEAD.propTYPE_STREAM = TypeStream;
                fHEAD.propSIGN_UNIT_TIME = SIGN_UNIT_TIME_;
                fHEAD.propID_START_EVENT = Id_StartEvent;


                // The header row stores the run key, arrival count, period, arrival time list,
                // stream type and start event, together with the root graph XML and the centers
                // XML.
                WriteBD.INSERT_MODELING_HEAD(connectionString, fHEAD, s_root_proc_to_event, StrCenter);

                fHEAD = null;

                ipassage = 30;
                // Writes one post row per role center under the run key.
                foreach (Center elCenter in spCenter)
                {
                    long fID_ROLE = elCenter.ID_ROLE;
                    string fNAME_ROLE = elCenter.NAME_ROLE;
                    int fcount_resource = elCenter.count_resource;
                    //
                    WriteBD.INSERT_MODELING_POST_FOR_RUN(connectionString, PrefName, fID_ROLE, fNAME_ROLE, fcount_resource);
                    System.Threading.Thread.Sleep(1);
                }

                ElementEvent vF = null;

                signal_branch = 1;
                ipassage = 31;
                // Main discrete-event loop. Each pass takes the earliest event, logs it, removes
                // it and lets the handler for its kind schedule follow-up events.
                while (signal_branch == 1)
                {

                    // With no arrivals there is nothing to simulate, so the loop is left at once.
                    if (num_step == 0)
                    {
                        break;
                    }
                    
                    System.Threading.Thread.Sleep(2);
                    ipassage = 32;
                    // OrderBy is a stable sort, so events with equal times keep their insertion
                    // order. A Free_Center event added before a same-time arrival is therefore
                    // handled first. The whole list is re-sorted on every pass.
                    mySortedList = mySortedList.OrderBy(x => x.time_event).ToList();

                    ipassage = 33;

                    if (mySortedList.Count > 0)
                    {
                        vF = mySortedList[0];
                    }
                    else
                    {
                        signal_branch = 0;
                        break;
                    }

                    ipassage = 34;
                    ipassage = 35;
                    long vibId_Role_Center = vF.Id_Role;
                    long vibProc_for_Event = vF.Id_Proc;
                    long vibId_Event = vF.Id_Event;
                    string vibName_for_Event = vF.NameEvent;
                    long vibToken_for_Event = vF.token;
                    int vib_time_event = vF.time_event;
                    long vib_subprocess = vF.subprocess;
                    long vib_label_subprocess = vF.label_subprocess;
                    long vib_label_calling_subprocess = vF.label_calling_subprocess;
                    int vibKindEvent = vF.kind_event;
                    // From here number_ev holds the slot carried by the event. -1 means no slot,
                    // -999 marks sync outputs and bunker items, and 0 or more is a slot index in
                    // the event's role center.
                    number_ev = vF.item_resource;

                    if (vib_label_subprocess != 0)
                    {
                        string xxc = Cl_SUBPROCESS_DOP.GetNameSubprocess(connectionString, vib_subprocess);
                    }

                    ipassage = 36;

                    string str_name_Role_Proc = "";

                    ipassage = 37;
                    // Root events and subprocess events use different name lookups. The result
                    // must look like "role#@$proc", because index 1 of the split must exist.
                    if (vib_label_subprocess == 0)
                    {
                        str_name_Role_Proc = Cl_CommonFunc.GET_NAME_ROLE_BY_ID_BP(connectionString, vibProc_for_Event);
                    }
                    else
                    {
                        str_name_Role_Proc = Cl_CommonFunc.GET_NAME_ROLE_BY_ID_BP_FOR_SUBPROCESS(connectionString, vibProc_for_Event);
                    }

                    string[] Array_proc_role = str_name_Role_Proc.Split(new string[] { "#@$" }, StringSplitOptions.None);
                    string vibNameRole_for_Event = Array_proc_role[0];
                    string vibNameProc_for_Event = Array_proc_role[1];

                    ipassage = 38;
                    // Every popped event gets a data row before it is handled, with its kind
                    // written as text, for example "4" or "6".
                    Cl_MODELING_DATA fRRR = new Cl_MODELING_DATA();


                    fRRR.propDATE_TIME = PrefName;
                    fRRR.propID_ROLE = vibId_Role_Center;
                    fRRR.propNAME_ROLE = vibNameRole_for_Event;
                    fRRR.propITEM_RES = number_ev;
                    fRRR.propNAME_PROC = vibNameProc_for_Event;
                    fRRR.propID_PROC = vibProc_for_Event;
                    fRRR.propNAME_EVENT = vibName_for_Event;
                    fRRR.propID_EVENT = vibId_Event;
                    fRRR.propH_KOD = (int)vibToken_for_Event;
                    fRRR.propINT_TIME = vib_time_event;
                    fRRR.propKIND_EVENT = Convert.ToString(vibKindEvent);


                    ipassage = 39;
                    WriteBD.INSERT_MODELING_DATA(connectionString, fRRR);
                    fRRR = null;


                    ipassage = 40;
                    // In debug mode the first event later than Tmodel aborts the run with "Err -
                    // 999". In other modes no time bound applies and the run ends only when the
                    // list is empty.
                    if (signOtlad == 1)
                    {
                        if (vib_time_event > Tmodel)
                        {
                            ipassage = 999;
                            Exception ee = new Exception("Ошибка. Превышено время моделирования");
                            throw ee;
                        }
                    }


                    ipassage = 41;

                    // The popped event must leave the list before the handlers append new events.
                    // Otherwise it would be picked again on the next pass.
                    if (vF != null)
                    {
                        mySortedList.Remove(vF);
                    }
                    vF = null;


                    ipassage = 42;
                    if (vibKindEvent == 11) //обработка события - вход в подпроцесс
                    {

                        ipassage = 43;
                        // Finds the graph that holds the entering event, through its
                        // label_subprocess. The proc with that id must appear exactly once in it.
                        CL_GRAF_SUBPROCESS_DIN CL_GRAF = List_CL_GRAF_SUBPROCESS_DIN.FirstOrDefault(find_GP => find_GP.Id_Invoke_Subprocess == vib_label_subprocess);
                        string current_string_XML_sp = CL_GRAF.XML_GRAPH;
                        XElement currRoot_sp = XElement.Parse(current_string_XML_sp);

                        string id_current_proc_for_event = Convert.ToString(vibProc_for_Event);

                        ipassage = 44;
                        XElement proc_subprocess = currRoot_sp.Descendants("proc").
                            Where(elProc_Subprocess => (string)elProc_Subprocess.Attribute("id") == id_current_proc_for_event).Single();

                        string Name_proc_Roll_for_event_sp = proc_subprocess.Attribute("Name").Value;

                        ipassage = 45;
                        CL_GRAF_SUBPROCESS_DIN new_element_sp = new CL_GRAF_SUBPROCESS_DIN();

                        ipassage = 46;
                        // The subprocess to run is found by the name of the proc that invokes it.
                        long IdCurrentProc_from_event = Cl_MAKE_GRAPH_WITH_SUBPROCESS.GET_ID_SUBPROCESS_BY_NAME(connectionString, Name_proc_Roll_for_event_sp);
                        string currName_start_event = Cl_SUBPROCESS_DOP.GetStartNameEventForSubprocess_by_dblclick(connectionString, IdCurrentProc_from_event);

                        string current_XML_graf_sub = Cl_SUBPROCESS_DOP.MAKE_XML_PLAN_FOR_SUBPRCESS_BY_ID(connectionString, IdCurrentProc_from_event);

                        ipassage = 47;
                        // Registers the subprocess graph under the invoking proc's id. Events
                        // inside it carry that id as label_subprocess, which is how later lookups
                        // find this XML.
                        new_element_sp.Id_Invoke_Subprocess = vibProc_for_Event;
                        new_element_sp.Id_Subprocess = IdCurrentProc_from_event;
                        new_element_sp.XML_GRAPH = current_XML_graf_sub;

                        List_CL_GRAF_SUBPROCESS_DIN.Add(new_element_sp);
                        List<VxodEvent> LIST_VIXOD_EVENT_SP = new List<VxodEvent>();
                        Cl_MODEL_CHANGE_LIST elChangeSP = new Cl_MODEL_CHANGE_LIST();
                        // Passes the in-event, center and role-proc lists by ref, so the
                        // subprocess's roles and procs can be added to the structures used by the
                        // handlers below.
                        elChangeSP.ChangeWorkList(connectionString, IdCurrentProc_from_event, ref LIST_VIXOD_EVENT_SP, ref LIST_VXOD_EVENT, ref spCenter, ref List_ROLE_PROC);

                        ipassage = 48;
                        long ID_START_EVENT_FOR_SUBPROCESS = Cl_SUBPROCESS_DOP.GET_ID_START_EVENT_FOR_SUBPROCESS(connectionString, IdCurrentProc_from_event);
                        string sID_START_EVENT_FOR_SUBPROCESS = Convert.ToString(ID_START_EVENT_FOR_SUBPROCESS);

                        string liListDelta_current_spg = current_XML_graf_sub;

                        XElement currRoot_current_spg = XElement.Parse(liListDelta_current_spg);

                        ipassage = 49;
                        // The subprocess start event must appear exactly once in its graph. Its
                        // idp leads to the proc, and the proc's idRole gives the role of the first
                        // event.
                        XElement event_from_graph_subprocess = currRoot_current_spg.Descendants("event").
                            Where(elEvent_Subprocess => (string)elEvent_Subprocess.Attribute("id") == sID_START_EVENT_FOR_SUBPROCESS).Single();

                        string nameEvent = event_from_graph_subprocess.Attribute("Name").Value;
                        string idProc_for_start_event = event_from_graph_subprocess.Attribute("idp").Value;

                        ipassage = 50;
                        XElement proc_from_graph_subprocess = currRoot_current_spg.Descendants("proc").
                            Where(elProc_sp => (string)elProc_sp.Attribute("id") == idProc_for_start_event).Single();

                        string idRole_for_start_event = proc_from_graph_subprocess.Attribute("idRole").Value;

                        long IDDDD_Role_FOR_FUTURE_EVENT = Convert.ToInt64(idRole_for_start_event);
                        long IDDDD_Proc_FOR_FUTURE_EVENT = Convert.ToInt64(idProc_for_start_event);

                        ipassage = 51;
                        // The token enters the subprocess at the same time as an ordinary kind 4
                        // arrival. It is tagged with the new subprocess id, the invoking proc as
                        // its label and the current graph as the caller.
                        ElementEvent el_begin = new ElementEvent();
                        el_begin.Id_Role = IDDDD_Role_FOR_FUTURE_EVENT;
                        el_begin.Id_Proc = IDDDD_Proc_FOR_FUTURE_EVENT;
                        el_begin.NameEvent = nameEvent;
                        el_begin.Id_Event = ID_START_EVENT_FOR_SUBPROCESS;
                        el_begin.token = vibToken_for_Event;
                        el_begin.time_event = vib_time_event;
                        el_begin.subprocess = IdCurrentProc_from_event;
                        el_begin.label_subprocess = vibProc_for_Event;
                        el_begin.label_calling_subprocess = vib_label_subprocess;
                        el_begin.kind_event = 4;
                        el_begin.item_resource = -1;

                        mySortedList.Add(el_begin);

                        ipassage = 52;
                        // Remembers which graph invoked this proc, once per proc, so the return
                        // path can set label_calling_subprocess for events that go back up.
                        Cl_Calling_Called el_find_call_sec = List_Cl_Calling_Called.FirstOrDefault(find_call_1 => find_call_1.Label_Called_Process == vibProc_for_Event);
                        if (el_find_call_sec == null)
                        {
                            Cl_Calling_Called el_found_sec = new Cl_Calling_Called();
                            el_found_sec.Label_Called_Process = vibProc_for_Event;
                            el_found_sec.Label_Calling_Process = vib_label_subprocess;
                            List_Cl_Calling_Called.Add(el_found_sec);
                        }

                        ipassage = 53;
                    }
                    else
                    {
                        ipassage = 54;
                        if (vibKindEvent == 4) //обработка события синхронизации
                        {

                            ipassage = 55;
                            // If the target proc is a sync point, the token is counted against
                            // that sync's inputs instead of taking a slot.
                            IEnumerable<Cl_Synchron> find_SYNC = List_Synchron.Where(ElemSync => ElemSync.ID_SYNC == vibProc_for_Event);
                            if (find_SYNC.Count() > 0)
                            {


                                ipassage = 56;
                                long select_token_for_Sync = vibToken_for_Event;
                                long current_event_for_token = vibId_Event;
                                Cl_Synchron El_Find_Sync = List_Synchron.Where(elem_Sync => elem_Sync.ID_SYNC == vibProc_for_Event).First();

                                ipassage = 57;
                                List<long> ROLL_INPUT_EVENT = El_Find_Sync.ROLL_INPUT_EVENT;
                                List<long> list_perfom_token = El_Find_Sync.list_perfom_token;

                                ipassage = 58;
                                int index_token = list_perfom_token.IndexOf(select_token_for_Sync);

                                // The first arrival of a token opens a waiting list holding every
                                // input except the one it came on. With inputs 101, 102 and 103,
                                // token 5 arriving on 101 waits for 102 and 103.
                                if (index_token == -1)
                                {
                                    list_perfom_token.Add(select_token_for_Sync);
                                    Cl_Token ElTok = new Cl_Token();
                                    ElTok.ID_TOKEN = select_token_for_Sync;
                                    ElTok.SPISOK_EVENT = new List<long>();
                                    ipassage = 59;
                                    foreach (long Current_Event in ROLL_INPUT_EVENT)
                                    {
                                        if (current_event_for_token != Current_Event)
                                        {
                                            ElTok.SPISOK_EVENT.Add(Current_Event);
                                        }
                                    }
                                    ipassage = 60;
                                    El_Find_Sync.list_token.Add(ElTok);
                                }
                                else
                                {
                                    ipassage = 61;
                                    IEnumerable<Cl_Token> find_Token = El_Find_Sync.list_token.Where(ElemTTT => ElemTTT.ID_TOKEN == select_token_for_Sync);

                                    // Each later arrival crosses its input off the list. In the
                                    // example, 103 leaves {102}, and then 102 empties the list and
                                    // the sync fires.
                                    if (find_Token.Count() > 0) // Если существует
                                    {
                                        ipassage = 62;
                                        Cl_Token find_El_Token = El_Find_Sync.list_token.Where(elem_Token => elem_Token.ID_TOKEN == select_token_for_Sync).First();
                                        List<long> lastList = find_El_Token.SPISOK_EVENT;
                                        int index = lastList.IndexOf(current_event_for_token);
                                        find_El_Token.SPISOK_EVENT.RemoveAt(index);
                                        ipassage = 63;
                                        int kk_last = find_El_Token.SPISOK_EVENT.Count();
                                        if (kk_last == 0)
                                        {
                                            ipassage = 64;
                                            int index_Sync = El_Find_Sync.list_perfom_token.IndexOf(select_token_for_Sync);
                                            El_Find_Sync.list_perfom_token.RemoveAt(index_Sync);

                                            ipassage = 65;
                                            string sID_Proc_Sync_SSS = Convert.ToString(vibProc_for_Event);
                                            // The output is the first "out" event of the sync proc
                                            // in the root graph. It is emitted at the time of the
                                            // last arrival.
                                            XElement outSync = root_proc_to_event.Descendants("event").
                                                Where(elem => (string)elem.Attribute("idp") == sID_Proc_Sync_SSS & (string)elem.Attribute("type") == "out").First();

                                            string nameEventFuture = outSync.Attribute("Name").Value;
                                            string idEventFuture = outSync.Attribute("id").Value;
                                            ipassage = 66;

                                            ipassage = 67;
                                            ElementEvent ElSynchron = new ElementEvent();
                                            ElSynchron.Id_Role = vibId_Role_Center;
                                            ElSynchron.Id_Proc = vibProc_for_Event;
                                            ElSynchron.NameEvent = nameEventFuture;
                                            ElSynchron.Id_Event = Convert.ToInt64(idEventFuture);
                                            ElSynchron.token = vibToken_for_Event;
                                            ElSynchron.time_event = vib_time_event;
                                            ElSynchron.subprocess = vib_subprocess;
                                            ElSynchron.label_subprocess = vib_label_subprocess;
                                            ElSynchron.label_calling_subprocess = vib_label_calling_subprocess;

                                            // Kind 6 sends the token on. Slot -999 makes the kind
                                            // 6 handler skip the Free_Center event, because a sync
                                            // point holds no slot.
                                            ElSynchron.kind_event = 6;
                                            ElSynchron.item_resource = -999;
                                            mySortedList.Add(ElSynchron);
                                            ipassage = 68;
                                            continue;
                                        }
                                    }

                                }

                                // Sync arrivals that do not complete the set end their handling
                                // here.
                                ipassage = 69;
                                continue;
                            }
                            ipassage = 70;

                            ipassage = 71;
                            // Proc details are read from the graph of the event's own invocation,
                            // so procs inside subprocesses are also found.
                            IEnumerable<XElement> find_node_proc = XElement.Parse(List_CL_GRAF_SUBPROCESS_DIN.First(graf_cur => graf_cur.Id_Invoke_Subprocess == vib_label_subprocess).XML_GRAPH).Descendants("proc").Where(elemb => (string)elemb.Attribute("id") == Convert.ToString(vibProc_for_Event));
                            XElement find_node_used_proc = find_node_proc.First();
                            string currIdRoll_for_bunkerw = find_node_used_proc.Attribute("idRole").Value;
                            string currNameRoll_for_bunkerw = find_node_used_proc.Attribute("Role").Value;
                            string currNameProc_for_bunkerw = find_node_used_proc.Attribute("Name").Value;
                            string currKindProc_for_bunkerw = find_node_used_proc.Attribute("type").Value;

                            if (currKindProc_for_bunkerw == "2") // проверяем тип события - функция группировки
                            {
                                ipassage = 72;
                                // Logs the item reaching the bunker with kind "70" and slot -999.
                                Cl_MODELING_DATA fError = new Cl_MODELING_DATA();

                                fError.propDATE_TIME = PrefName;
                                fError.propID_ROLE = vibId_Role_Center;
                                fError.propNAME_ROLE = currNameRoll_for_bunkerw;
                                fError.propITEM_RES = -999;
                                fError.propNAME_PROC = currNameProc_for_bunkerw;
                                fError.propID_PROC = vibProc_for_Event;
                                fError.propNAME_EVENT = vibName_for_Event;
                                fError.propID_EVENT = vibId_Event;
                                fError.propH_KOD = (int)vibToken_for_Event;
                                fError.propINT_TIME = vib_time_event;
                                ipassage = 73;
                                fError.propKIND_EVENT = System.Convert.ToString("70");

                                ipassage = 74;
                                WriteBD.INSERT_MODELING_DATA(connectionString, fError);
                                fError = null;
                                ipassage = 75;
                                // A copy of the arriving event is parked in ListBunkerWork. It
                                // will be released as part of a batch.
                                ElementEvent el_bunker = new ElementEvent();
                                el_bunker.Id_Role = vibId_Role_Center;
                                el_bunker.Id_Proc = vibProc_for_Event;
                                el_bunker.NameEvent = vibName_for_Event;
                                el_bunker.Id_Event = vibId_Event;
                                el_bunker.token = vibToken_for_Event;
                                el_bunker.time_event = vib_time_event;
                                el_bunker.subprocess = vib_subprocess;
                                el_bunker.label_subprocess = vib_label_subprocess;
                                el_bunker.label_calling_subprocess = vib_label_calling_subprocess;
                                ipassage = 76;
                                el_bunker.kind_event = vibKindEvent;
                                el_bunker.item_resource = -999;

                                Cl_BUNKER find_BUNKER = ListBunker.FirstOrDefault(find_B => find_B.ID_PROC_BUNKER == vibProc_for_Event);


                                ipassage = 77;
                                Cl_BUNKER_WORK fBUNKER_WORK = new Cl_BUNKER_WORK();
                                fBUNKER_WORK.ID_PROC_BUNKER = vibProc_for_Event;
                                fBUNKER_WORK.EVENT_BUNKER = el_bunker;
                                ListBunkerWork.Add(fBUNKER_WORK);
                                ipassage = 78;
                                IEnumerable<Cl_BUNKER_WORK> find_BUNKER_NEW_PROC = null;
                                find_BUNKER_NEW_PROC = ListBunkerWork.Where(bunk => bunk.ID_PROC_BUNKER == vibProc_for_Event);
                                ipassage = 79;
                                List<Cl_BUNKER_WORK> List_find_BUNKER_NEW_PROC = find_BUNKER_NEW_PROC.ToList();
                                ipassage = 80;
                                // The batch is complete when the parked count equals
                                // NUMBER_ORDER_COLLECT. With a batch size of 3, the first two
                                // arrivals only wait (see the else branch) and the third releases
                                // all three.
                                int n_col = List_find_BUNKER_NEW_PROC.Count();
                                int n_col_px = find_BUNKER.NUMBER_ORDER_COLLECT;
                                el_bunker = null;



                                ipassage = 81;
                                if (n_col == n_col_px)
                                {
                                    ipassage = 83;

                                    int timeM = vib_time_event;
                                    List<ElementEvent> elListEvent = new List<ElementEvent>();
                                    foreach (Cl_BUNKER_WORK fTR in List_find_BUNKER_NEW_PROC)
                                    {
                                        elListEvent.Add(fTR.EVENT_BUNKER);
                                    }

                                    // Every item in the batch gets a kind "72" row stamped with
                                    // the completion time rather than with its own arrival time.
                                    foreach (ElementEvent elEvnt1 in elListEvent)
                                    {
                                        string Id_Proc_BUNKER_TR = elEvnt1.Id_Proc.ToString();
                                        XElement find_node_proc1 = root_proc_to_event.Descendants("proc").Where(elembtr => (string)elembtr.Attribute("id") == Id_Proc_BUNKER_TR).First();
                                        string currNameRoll_for_bunkerw1 = find_node_proc1.Attribute("Role").Value;
                                        string currNameProc_for_bunkerw1 = find_node_proc1.Attribute("Name").Value;

                                        Cl_MODELING_DATA fError1 = new Cl_MODELING_DATA();

                                        fError1.propDATE_TIME = PrefName;
                                        fError1.propID_ROLE = elEvnt1.Id_Role;
                                        fError1.propNAME_ROLE = currNameRoll_for_bunkerw1;
                                        fError1.propITEM_RES = elEvnt1.item_resource;
                                        fError1.propNAME_PROC = currNameProc_for_bunkerw1;
                                        fError1.propID_PROC = elEvnt1.Id_Proc;
                                        fError1.propNAME_EVENT = elEvnt1.NameEvent;
                                        fError1.propID_EVENT = elEvnt1.Id_Event;
                                        fError1.propH_KOD = (int)elEvnt1.token;
                                        fError1.propINT_TIME = timeM;
                                        ipassage = 73;
                                        fError1.propKIND_EVENT = System.Convert.ToString("72");

                                        ipassage = 74;
                                        WriteBD.INSERT_MODELING_DATA(connectionString, fError1);
                                        fError1 = null;

                                    }
                                    elListEvent = null;

                                    string current_Id_Proc_BunkerW1 = Convert.ToString(vibProc_for_Event);

                                    long ID_Proc_BunkerW = vibProc_for_Event;
                                    ipassage = 85;
                                    XElement find_node_proc2 = root_proc_to_event.Descendants("proc").Where(elemA1 => (string)elemA1.Attribute("id") == Convert.ToString(vibProc_for_Event)).First();
                                    ipassage = 86;
                                    string strIdRole_for_Event = find_node_proc2.Attribute("idRole").Value;
                                    string NameBunker = find_node_proc2.Attribute("Role").Value;
                                    string ProcNameBunker = find_node_proc2.Attribute("Name").Value;
                                    ipassage = 87;
                                    long Id_Role_Center_for_BunkerW = Convert.ToInt64(strIdRole_for_Event);
                                    int ITEM_RES_FREE_CENTER_I = 0;

                                    ipassage = 88;

                                    Center find_Center_for_Role = spCenter.FirstOrDefault(find_CR => find_CR.ID_ROLE == Id_Role_Center_for_BunkerW);

                                    
                                    ipassage = 89;
                                    // A result of -1 queues the whole batch. A non-negative result
                                    // lets it take a slot now.
                                    int isBusyCenterRole = Cl_MODEL_WITH_SUBPROCESS_BUNKER.CheckBusyCenterRole(spCenter, Id_Role_Center_for_BunkerW);
                                    ipassage = 90;
                                    if (isBusyCenterRole == -1)
                                    {
                                        ipassage = 91;
                                        // The GUID in 32-hex-digit "N" form is stored as NameEvent
                                        // of the queue entry. The -4 handler uses it to find the
                                        // stored batch.
                                        Guid newGuid = Guid.NewGuid();
                                        string newValGUID = newGuid.ToString("N");

                                        ipassage = 92;
                                        Event_from_queue new_queue_EL = new Event_from_queue();
                                        new_queue_EL.Id_Role = Id_Role_Center_for_BunkerW;
                                        new_queue_EL.Id_Proc = ID_Proc_BunkerW;
                                        // Id_Event -555555 marks the queue entry as a bunker batch
                                        // rather than ordinary work.
                                        new_queue_EL.Id_Event = -555555;
                                        new_queue_EL.NameEvent = newValGUID;
                                        new_queue_EL.token = -555555;
                                        new_queue_EL.time_event = timeM;
                                        new_queue_EL.subprocess = vib_subprocess;
                                        new_queue_EL.label_subprocess = vib_label_subprocess;
                                        new_queue_EL.label_calling_subprocess = vib_label_calling_subprocess;
                                        new_queue_EL.kind_event = 50;
                                        new_queue_EL.item_resource = -1;

                                        Cl_Proc_Center PROC_BUNKER = List_ROLE_PROC.FirstOrDefault(find_CP => find_CP.ID_PROC == ID_Proc_BunkerW);

                                        int priority_pro_bunker = PROC_BUNKER.priority_proc;
                                        new_queue_EL.priority_proc = priority_pro_bunker;

                                        ipassage = 93;
                                        // The copy is taken before the marker entry is added. The
                                        // time-line row below therefore shows the previous queue
                                        // followed by the batch items.
                                        List<Event_from_queue> ljQue = new List<Event_from_queue>(find_Center_for_Role.queue_center);
                                        find_Center_for_Role.queue_center.Add(new_queue_EL);
                                        List<ElementEvent> elListEventQueue = new List<ElementEvent>();

                                        ipassage = 94;
                                        Cl_BUNKER_QUEUE fGRAPH = new Cl_BUNKER_QUEUE();
                                        fGRAPH.GUID_Val = newValGUID;
                                        fGRAPH.list_COLLECT_EVENT = new List<ElementEvent>();

                                        ipassage = 95;
                                        IEnumerable<Cl_BUNKER_WORK> find_BUNKER_NEW_PROC_1 = ListBunkerWork.Where(bunkV => bunkV.ID_PROC_BUNKER == vibProc_for_Event);

                                        ipassage = 96;
                                        List<Cl_BUNKER_WORK> List_find_BUNKER_NEW_PROC1 = find_BUNKER_NEW_PROC_1.ToList();
                                        foreach (Cl_BUNKER_WORK BW in List_find_BUNKER_NEW_PROC1)
                                        {
                                            fGRAPH.list_COLLECT_EVENT.Add(BW.EVENT_BUNKER);
                                            elListEventQueue.Add(BW.EVENT_BUNKER);
                                        }

                                        ipassage = 97;
                                        ListBunkerQueue.Add(fGRAPH);

                                        ipassage = 98;
                                        // Clearing the parked items lets the next arrivals at this
                                        // bunker start a new batch.
                                        ListBunkerWork.RemoveAll(xb => xb.ID_PROC_BUNKER == vibProc_for_Event);
                                        ipassage = 99;
                                        int lll_word_center = find_Center_for_Role.queue_center.Count;
                                        int FREE_RES_N = 0;

                                        // Counts the slots holding 1, which are the slots in use,
                                        // and passes that count to the time-line row.
                                        for (int kk = 0; kk < find_Center_for_Role.count_resource; kk++)
                                        {
                                            int ggg = find_Center_for_Role.resources[kk];
                                            if (ggg == 1)
                                            {
                                                FREE_RES_N++;
                                            }
                                        }

                                        ipassage = 100;
                                        foreach (ElementEvent Da1 in fGRAPH.list_COLLECT_EVENT)
                                        {
                                            Event_from_queue fFF = new Event_from_queue();

                                            fFF.Id_Role = Da1.Id_Role;
                                            fFF.Id_Proc = Da1.Id_Proc;
                                            fFF.NameEvent = Da1.NameEvent;
                                            fFF.Id_Event = Da1.Id_Event;
                                            fFF.token = Da1.token;
                                            fFF.time_event = Da1.time_event;
                                            fFF.subprocess = Da1.subprocess;
                                            fFF.label_subprocess = Da1.label_subprocess;
                                            fFF.label_calling_subprocess = Da1.label_calling_subprocess;
                                            fFF.kind_event = Da1.kind_event;
                                            fFF.item_resource = Da1.item_resource;
                                            fFF.priority_proc = 0;

                                            ljQue.Add(fFF);
                                        }


                                        string valu_q = Cl_SerializeQueue.SerializeQueue_to_String(ljQue);
                                        WriteBD.INSERT_MODELING_TIME_LINE(connectionString, PrefName, timeM, Id_Role_Center_for_BunkerW, FREE_RES_N, lll_word_center, valu_q);

                                        ipassage = 101;
                                        Cl_MODEL_WITH_SUBPROCESS_DOP.BLOCK_WRITE_MESSAGE_ENTER_TO_QUEUE_FOR_BUNKER(connectionString, PrefName, current_Id_Proc_BunkerW1, elListEventQueue, root_proc_to_event, timeM);

                                        elListEventQueue = null;


                                        ipassage = 104;
                                        continue;
                                    }
                                    ipassage = 105;
                                    int freeRes_FOR = -1;

                                    ipassage = 106;
                                    if (isBusyCenterRole > -1)
                                    {
                                        ipassage = 107;
                                        int count1_res = find_Center_for_Role.count_resource;

                                        string NAME_ROLE_n1 = find_Center_for_Role.NAME_ROLE;
                                        ipassage = 108;
                                        // Takes the lowest slot still at 0 and marks it as taken.
                                        for (int m = 0; m < count1_res; m++)
                                        {
                                            int GGG_h = find_Center_for_Role.resources[m];
                                            if (GGG_h == 0)
                                            {
                                                freeRes_FOR = m;
                                                break;
                                            }
                                        }
                                        ipassage = 109;
                                        find_Center_for_Role.resources[freeRes_FOR] = 1;

                                        ipassage = 110;

                                        long ID_ROLE_Center = find_Center_for_Role.ID_ROLE;
                                        int lll_word_center = find_Center_for_Role.queue_center.Count;

                                        int FREE_RES_N = 0;

                                        for (int kk = 0; kk < find_Center_for_Role.count_resource; kk++)
                                        {
                                            int ggg = find_Center_for_Role.resources[kk];
                                            if (ggg == 1)
                                            {
                                                FREE_RES_N++;
                                            }
                                        }

                                        ipassage = 111;
                                        Cl_MODEL_AUXILIARY.Get_free_resurce(find_Center_for_Role);

                                        ipassage = 112;
                                        string valu_q = Cl_SerializeQueue.SerializeQueue_to_String(find_Center_for_Role.queue_center);
                                        WriteBD.INSERT_MODELING_TIME_LINE(connectionString, PrefName, vib_time_event, ID_ROLE_Center, FREE_RES_N, lll_word_center, valu_q);
                                        ipassage = 113;
                                        ipassage = 114;
                                        Cl_MODELING_DATA fc = new Cl_MODELING_DATA();
                                        ipassage = 94;

                                        fc.propDATE_TIME = PrefName;
                                        fc.propID_ROLE = Id_Role_Center_for_BunkerW;
                                        fc.propNAME_ROLE = NameBunker;
                                        fc.propITEM_RES = freeRes_FOR;
                                        fc.propNAME_PROC = ProcNameBunker;
                                        fc.propID_PROC = ID_Proc_BunkerW;
                                        fc.propNAME_EVENT = "Обработка группировки";
                                        fc.propID_EVENT = -555555;
                                        fc.propH_KOD = -555555;
                                        fc.propINT_TIME = timeM;
                                        fc.propKIND_EVENT = System.Convert.ToString("-5");
                                        ipassage = 115;
                                        WriteBD.INSERT_MODELING_DATA(connectionString, fc);
                                        fc = null;


                                        ipassage = 116;
                                        ipassage = 117;
                                        Cl_BUNKER fBUNKER = ListBunker.FirstOrDefault(find_BPe => find_BPe.ID_PROC_BUNKER == vibProc_for_Event);
                                        int minT = fBUNKER.minTime;
                                        int maxT = fBUNKER.maxTime;
                                        ipassage = 118;
                                        List<ElementEvent> elListEventPerform = new List<ElementEvent>();
                                        IEnumerable<Cl_BUNKER_WORK> find_BUNKER_NEW_PROC1 = ListBunkerWork.Where(bunkPer => bunkPer.ID_PROC_BUNKER == vibProc_for_Event);
                                        ipassage = 119;
                                        foreach (Cl_BUNKER_WORK BW in find_BUNKER_NEW_PROC1)
                                        {
                                            elListEventPerform.Add(BW.EVENT_BUNKER);
                                        }
                                        ipassage = 120;
                                        string current_period_id_Proc = vibProc_for_Event.ToString();
                                        ipassage = 121;
                                        // Runs the batch operation. It returns the follow-up
                                        // events, which are merged into the future-event list, and
                                        // by ref sets ITEM_RES_FREE_CENTER_I, the time at which
                                        // the slot is released.
                                        List<ElementEvent> elMassBunker = Cl_MODEL_WITH_SUBPROCESS_DOP.BLOCK_PERFORM_PROCEDURE_FOR_BUNKER(connectionString, PrefName, minT, maxT, current_period_id_Proc, elListEventPerform, freeRes_FOR, spCenter, root_proc_to_event, vib_time_event, ref ITEM_RES_FREE_CENTER_I);

                                        mySortedList.AddRange(elMassBunker);

                                        long b_idOperation = Cl_MODEL_WITH_SUBPROCESS_DOP.GET_ID_BO_BUNKER(connectionString, ID_Proc_BunkerW);

                                        int nn_el1 = elMassBunker.Count();
                                        int N_elM = 1;
                                        // N_elM stays 1 for every item while nn_el1 holds the
                                        // batch size. Each token in the result is saved against
                                        // the bunker's operation.
                                        foreach (ElementEvent TTT in elMassBunker)
                                        {
                                            long h_kod_res = TTT.token;
                                            Cl_OBJECT_OPERATION.SAVE_RESOURCE_FOR_OPERATION_TO_RUN(connectionString, PrefName, ID_Proc_BunkerW, b_idOperation, h_kod_res, N_elM, nn_el1);
                                        }

                                        ipassage = 122;

                                        elMassBunker = null;
                                        elListEventPerform = null;

                                        ipassage = 123;
                                        ListBunkerWork.RemoveAll(xb1 => xb1.ID_PROC_BUNKER == vibProc_for_Event);

                                        ipassage = 124;
                                        ipassage = 125;
                                        // Schedules the slot release as a kind -4 Free_Center
                                        // event at the time returned above, carrying the taken
                                        // slot.
                                        ElementEvent elError1 = new ElementEvent();
                                        elError1.Id_Role = Id_Role_Center_for_BunkerW;
                                        elError1.Id_Proc = ID_Proc_BunkerW;
                                        elError1.NameEvent = "Free_Center";
                                        elError1.Id_Event = -555555;
                                        elError1.token = -55555;
                                        elError1.time_event = ITEM_RES_FREE_CENTER_I;
                                        elError1.subprocess = vib_subprocess;
                                        elError1.label_subprocess = vib_label_subprocess;
                                        elError1.label_calling_subprocess = vib_label_calling_subprocess;
                                        elError1.kind_event = -4;
                                        elError1.item_resource = freeRes_FOR;
                                        ipassage = 126;
                                        mySortedList.Add(elError1);
                                        continue;
                                    }
                                }
                                else
                                {
                                    ipassage = 127;
                                    continue;
                                }

                            }

                            ipassage = 128;
                            // A subprocess role not seen yet is registered once, using the same
                            // "=id=" membership test, before its center is looked up below.
                            if (vib_subprocess > 0) // сканируем код процесса
                            {

                                string current_idRole_e = Convert.ToString(vibId_Role_Center);
                                int index_r = ("=" + arrRollProc).IndexOf("=" + current_idRole_e + "=");
                                if (index_r == -1)
                                {
                                    arrRollProc = arrRollProc + current_idRole_e + "=";
                                    Cl_MODEL_CHANGE_LIST elChange = new Cl_MODEL_CHANGE_LIST();
                                    elChange.ChangeListCenter(connectionString, vibProc_for_Event, vib_subprocess, ref spCenter);


                                    elChange = null;
                                }
                            }



                            ipassage = 129;
                            int flagBusyRole = 0;
                            ipassage = 130;

                            int count_free = -1;
                            Center find_Center_busy = spCenter.FirstOrDefault(find_CR => find_CR.ID_ROLE == vibId_Role_Center);

                            // Returns a slot index to take, or -1 when the work must wait in the
                            // center's queue.
                            count_free = CLASS_MISC_FUNC.verify_busy_resource(find_Center_busy);

                            if (count_free == -1)
                            {
                                flagBusyRole = 1;
                            }

                            ipassage = 134;

                            if (flagBusyRole == 1)
                            {
                                ipassage = 135;
                                // The waiting work keeps the event's data and gets kind 50 and the
                                // proc's priority. The -4 handler later dequeues it by that
                                // priority.
                                Event_from_queue elPost = new Event_from_queue();
                                elPost.Id_Role = vibId_Role_Center;
                                elPost.Id_Proc = vibProc_for_Event;
                                elPost.Id_Event = vibId_Event;
                                elPost.NameEvent = vibName_for_Event;
                                elPost.token = vibToken_for_Event;
                                elPost.time_event = vib_time_event;
                                elPost.subprocess = vib_subprocess;
                                elPost.label_subprocess = vib_label_subprocess;
                                elPost.label_calling_subprocess = vib_label_calling_subprocess;
                                elPost.kind_event = 50;
                                elPost.item_resource = -1;
                                ipassage = 136;
                                Cl_Proc_Center find_Proc_BP = List_ROLE_PROC.FirstOrDefault(find_BP => find_BP.ID_PROC == vibProc_for_Event);

                                int priority_Role = find_Proc_BP.priority_proc;
                                string NAME_ROLE_n = find_Proc_BP.NAME_ROLE;
                                string NAME_PROC = find_Proc_BP.NAME_PROC;

                                elPost.priority_proc = priority_Role;

                                find_Center_busy.queue_center.Add(elPost);


                                ipassage = 137;
                                int queue_center_count = find_Center_busy.queue_center.Count;
                                int FREE_RESOURCE_N = 0;

                                for (int kk = 0; kk < find_Center_busy.count_resource; kk++)
                                {
                                    int ggg = find_Center_busy.resources[kk];
                                    if (ggg == 1)
                                    {
                                        FREE_RESOURCE_N++;
                                    }
                                }
                                string valu_q = Cl_SerializeQueue.SerializeQueue_to_String(find_Center_busy.queue_center);
                                ipassage = 138;
                                WriteBD.INSERT_MODELING_TIME_LINE(connectionString, PrefName, vib_time_event, vibId_Role_Center, FREE_RESOURCE_N, queue_center_count, valu_q);


                                ipassage = 139;
                                // Logs the wait as kind "50", with the event's incoming slot
                                // value.
                                fRRR = new Cl_MODELING_DATA();

                                ipassage = 141;

                                fRRR.propDATE_TIME = PrefName;
                                fRRR.propID_ROLE = vibId_Role_Center;
                                fRRR.propNAME_ROLE = NAME_ROLE_n;
                                fRRR.propITEM_RES = number_ev;
                                fRRR.propNAME_PROC = NAME_PROC;
                                fRRR.propID_PROC = vibProc_for_Event;
                                fRRR.propNAME_EVENT = vibName_for_Event;
                                fRRR.propID_EVENT = vibId_Event;
                                fRRR.propH_KOD = (int)vibToken_for_Event;
                                fRRR.propINT_TIME = vib_time_event;
                                fRRR.propKIND_EVENT = System.Convert.ToString("50");

                                ipassage = 142;

                                WriteBD.INSERT_MODELING_DATA(connectionString, fRRR);
                                fRRR = null;
                                ipassage = 143;
                                continue;
                            }


                            ipassage = 144;
                            if (flagBusyRole == 0) //берем на обработку
                            {

                                ipassage = 145;
                                // Marks the chosen slot as taken. It stays taken until a kind -4
                                // event with this index clears it.
                                find_Center_busy.resources[count_free] = 1;

                                ipassage = 146;
                                long ID_ROLE_Center = find_Center_busy.ID_ROLE;
                                int queue_center_count = find_Center_busy.queue_center.Count;

                                int FREE_RESOURCE_N = 0;

                                for (int kk = 0; kk < find_Center_busy.count_resource; kk++)
                                {
                                    int ggg = find_Center_busy.resources[kk];
                                    if (ggg == 1)
                                    {
                                        FREE_RESOURCE_N++;
                                    }
                                }

                                ipassage = 147;
                                Cl_MODEL_AUXILIARY.Get_free_resurce(find_Center_busy);


                                string valu_q = Cl_SerializeQueue.SerializeQueue_to_String(find_Center_busy.queue_center);
                                WriteBD.INSERT_MODELING_TIME_LINE(connectionString, PrefName, vib_time_event, ID_ROLE_Center, FREE_RESOURCE_N, queue_center_count, valu_q);
                                ipassage = 148;

                                ipassage = 150;

                                fRRR = new Cl_MODELING_DATA();

                                Cl_Proc_Center find_Proc_bb1 = List_ROLE_PROC.FirstOrDefault(find_ZR => find_ZR.ID_PROC == vibProc_for_Event);
                                string NAME_ROLE_n1 = find_Proc_bb1.NAME_ROLE;
                                string NAME_PROC1 = find_Proc_bb1.NAME_PROC;

                                ipassage = 151;
                                fRRR.propDATE_TIME = PrefName;
                                fRRR.propID_ROLE = vibId_Role_Center;
                                fRRR.propNAME_ROLE = NAME_ROLE_n1;
                                fRRR.propITEM_RES = number_ev;
                                fRRR.propNAME_PROC = NAME_PROC1;
                                fRRR.propID_PROC = vibProc_for_Event;
                                fRRR.propNAME_EVENT = vibName_for_Event;
                                fRRR.propID_EVENT = vibId_Event;
                                fRRR.propH_KOD = (int)vibToken_for_Event;
                                fRRR.propINT_TIME = vib_time_event;
                                fRRR.propKIND_EVENT = System.Convert.ToString("-5");

                                ipassage = 152;

                                WriteBD.INSERT_MODELING_DATA(connectionString, fRRR);
                                fRRR = null;

                                ipassage = 153;
                                string currRuntime_str = "";

                                ipassage = 154;
                                // The returned text has the form "exec=nextEventId=search". Exec
                                // is the operation time, and search is the time to find a handler
                                // and transport the item.
                                currRuntime_str = Cl_RUN_TIME_PROC.Get_Runtime_Proc(connectionString, PrefName, vibToken_for_Event, vibProc_for_Event, vibId_Event, vib_time_event);

                                ipassage = 155;
                                // Example: "13=345=3" schedules event 345 at now + 13 and logs a
                                // work time of 13 − 3 = 10. Math.Round rounds halves to even, so
                                // 2.5 becomes 2.
                                string[] inputArray = (currRuntime_str.Split('='));
                                string out_var_1_str = inputArray[0];
                                string out_var_2_str = inputArray[1];
                                string out_var_3_str = inputArray[2];

                                long out_var_2_numeric = Convert.ToInt64(out_var_2_str); //идентификатор будущего события
                                double d1 = Convert.ToDouble(out_var_1_str); // время выполнения операции
                                double d2 = Convert.ToDouble(out_var_3_str); // время поиска обработчика и транспортировки 

                                ipassage = 156;
                                // The next event id must fit in an int here.
                                int d1_out_var_2_numeric = Convert.ToInt32(out_var_2_str); // идентификатор будущего события в целом виде

                                double d3_out_var_1_numeric = System.Math.Round(d1);
                                int id_out_var_1_numeric = Convert.ToInt32(d3_out_var_1_numeric);

                                double d4_out_var_3_numeric = d1 - d2;
                                double d5_out_var_3_numeric = System.Math.Round(d4_out_var_3_numeric);
                                int id_out_var_3_numeric = Convert.ToInt32(d5_out_var_3_numeric);
                                int vib_time_event2 = vib_time_event + id_out_var_1_numeric;

                                ipassage = 157;
                                string nameNewEvent = "";
                                ipassage = 158;
                                // Root events and subprocess events use different lookups for the
                                // next event's name.
                                if (vib_label_subprocess == 0)
                                {
                                    nameNewEvent = CL_GRAPH_PROC.GetNameEvent(connectionString, vibProc_for_Event, out_var_2_numeric);
                                }
                                else
                                {
                                    nameNewEvent = CL_GRAPH_PROC.GetNameEventSubprocess(connectionString, vibProc_for_Event, out_var_2_numeric);
                                }

                                ipassage = 159;

                                // The completion event carries the slot, so handling it as kind 6
                                // schedules the Free_Center event that releases the slot.
                                ElementEvent el_mass2 = new ElementEvent();
                                el_mass2.Id_Role = vibId_Role_Center;
                                el_mass2.Id_Proc = vibProc_for_Event;
                                el_mass2.NameEvent = nameNewEvent;
                                el_mass2.Id_Event = d1_out_var_2_numeric;
                                el_mass2.token = vibToken_for_Event;
                                el_mass2.time_event = vib_time_event2;
                                el_mass2.subprocess = vib_subprocess;
                                el_mass2.label_subprocess = vib_label_subprocess;
                                el_mass2.label_calling_subprocess = vib_label_calling_subprocess;
                                el_mass2.kind_event = 6;
                                el_mass2.item_resource = count_free;

                                mySortedList.Add(el_mass2);

                                ipassage = 160;
                                Cl_Proc_Center find_Proc_bb = List_ROLE_PROC.FirstOrDefault(find_V6 => find_V6.ID_PROC == vibProc_for_Event);
                                string NAME_ROLE_n = find_Proc_bb.NAME_ROLE;
                                string NAME_PROC = find_Proc_bb.NAME_PROC;


                                ipassage = 161;
                                // For "Perfom" rows, INT_TIME holds the rounded work duration
                                // (exec minus search), not a point on the time line.
                                fRRR = new Cl_MODELING_DATA();
                                fRRR.propDATE_TIME = PrefName;
                                fRRR.propID_ROLE = vibId_Role_Center;
                                fRRR.propNAME_ROLE = NAME_ROLE_n;
                                fRRR.propITEM_RES = count_free;
                                fRRR.propNAME_PROC = NAME_PROC;
                                fRRR.propID_PROC = vibProc_for_Event;
                                fRRR.propNAME_EVENT = nameNewEvent;
                                fRRR.propID_EVENT = d1_out_var_2_numeric;
                                fRRR.propH_KOD = (int)vibToken_for_Event;
                                fRRR.propINT_TIME = id_out_var_3_numeric;
                                fRRR.propKIND_EVENT = System.Convert.ToString("Perfom");

                                ipassage = 162;
                                WriteBD.INSERT_MODELING_DATA(connectionString, fRRR);
                                fRRR = null;

                                ipassage = 163;
                                Center find_Center_free = spCenter.FirstOrDefault(find_CR => find_CR.ID_ROLE == vibId_Role_Center);
                                Cl_MODEL_AUXILIARY.Get_free_resurce(find_Center_free);

                                // Logs kind "60" for the event that started work, after
                                // Get_free_resurce has been called on its center.
                                fRRR = new Cl_MODELING_DATA();
                                Cl_Proc_Center find_Free_Center = List_ROLE_PROC.FirstOrDefault(find_FW => find_FW.ID_PROC == vibProc_for_Event);
                                string NAME_ROLE_n_FREE = find_Free_Center.NAME_ROLE;
                                string NAME_PROC_FREE = find_Free_Center.NAME_PROC;

                                ipassage = 164;
                                fRRR.propDATE_TIME = PrefName;
                                fRRR.propID_ROLE = vibId_Role_Center;
                                fRRR.propNAME_ROLE = NAME_ROLE_n_FREE;
                                fRRR.propITEM_RES = number_ev;
                                fRRR.propNAME_PROC = NAME_PROC_FREE;
                                fRRR.propID_PROC = vibProc_for_Event;
                                fRRR.propNAME_EVENT = vibName_for_Event;
                                fRRR.propID_EVENT = vibId_Event;
                                fRRR.propH_KOD = (int)vibToken_for_Event;
                                fRRR.propINT_TIME = vib_time_event;
                                fRRR.propKIND_EVENT = System.Convert.ToString("60");
                                ipassage = 165;
                                WriteBD.INSERT_MODELING_DATA(connectionString, fRRR);
                                fRRR = null;
                                continue;
                            }
                        }
                        else
                        {
                            ipassage = 166;
                            ipassage = 167;
                            if (vibKindEvent == 6) // обработка обработчиком события - освобождение ресурса
                            {

                                // Values of -999 come from sync outputs and bunker items and hold
                                // no slot, so no release is scheduled. All other values, including
                                // -1, produce a Free_Center event with that index.
                                if (number_ev > -999)
                                {
                                    ipassage = 168;
                                    ElementEvent elError1 = new ElementEvent();
                                    elError1.Id_Role = vibId_Role_Center;
                                    elError1.Id_Proc = vibProc_for_Event;
                                    elError1.NameEvent = "Free_Center";
                                    elError1.Id_Event = 0;
                                    elError1.token = 0;
                                    elError1.time_event = vib_time_event;
                                    elError1.subprocess = vib_subprocess;
                                    elError1.label_subprocess = vib_label_subprocess;
                                    elError1.label_calling_subprocess = vib_label_calling_subprocess;
                                    elError1.kind_event = -4;
                                    elError1.item_resource = number_ev;
                                    ipassage = 169;
                                    mySortedList.Add(elError1);

                                }
                                ipassage = 170;
                                // Routing is by name. An outgoing event connects to every "in"
                                // event with the same Name in the graph of the current invocation.
                                CL_GRAF_SUBPROCESS_DIN find_CL_GRAF_SUBPROCESS_DIN = List_CL_GRAF_SUBPROCESS_DIN.FirstOrDefault(find_currentSP => find_currentSP.Id_Invoke_Subprocess == vib_label_subprocess);
                                string liListDelta = find_CL_GRAF_SUBPROCESS_DIN.XML_GRAPH;
                                #region gggraf0
                                XElement XX11 = XElement.Parse(liListDelta);
                                ipassage = 171;


                                IEnumerable<XElement> alist = XX11.Descendants("event").
                                    Where(elEven_vxod_curP => (string)elEven_vxod_curP.Attribute("type") == "in" & (string)elEven_vxod_curP.Attribute("Name") == vibName_for_Event);

                                int coutn = alist.Count();
                                if (coutn > 0)
                                {
                                    ipassage = 172;
                                    foreach (XElement currE1 in alist)
                                    {
                                        ipassage = 173;
                                        long idProc_FUTURE = Convert.ToInt64(currE1.Attribute("idp").Value);
                                        string nameEvent_FUTURE = currE1.Attribute("Name").Value;
                                        long idEvent_FUTURE = Convert.ToInt64(currE1.Attribute("id").Value);

                                        // Each successor takes its kind from the XML "kind"
                                        // attribute, and the token and current time are copied
                                        // over.
                                        int kind_event_FUTURE = Convert.ToInt32(currE1.Attribute("kind").Value);
                                        XElement XXparent22 = currE1.Parent;

                                        ipassage = 174;
                                        string current_id_proc_for_event = currE1.Attribute("idp").Value;
                                        // The successor's proc must be a direct child of the
                                        // event's parent element and must appear exactly once.
                                        XElement procFUTURE = XXparent22.Elements("proc").
                                            Where(elProc_spCur => (string)elProc_spCur.Attribute("id") == current_id_proc_for_event).Single();

                                        string IdRole_FUTURE = procFUTURE.Attribute("idRole").Value;
                                        long IDDDD_Role_FOR_FUTURE_EVENT = Convert.ToInt64(IdRole_FUTURE);

                                        ipassage = 175;
                                        ElementEvent FutureEventN = new ElementEvent();
                                        FutureEventN.Id_Role = IDDDD_Role_FOR_FUTURE_EVENT;
                                        FutureEventN.Id_Proc = idProc_FUTURE;
                                        FutureEventN.NameEvent = nameEvent_FUTURE;
                                        FutureEventN.Id_Event = idEvent_FUTURE;
                                        FutureEventN.token = vibToken_for_Event;
                                        FutureEventN.time_event = vib_time_event;
                                        FutureEventN.kind_event = kind_event_FUTURE;
                                        FutureEventN.item_resource = -1;
                                        FutureEventN.subprocess = vib_subprocess;
                                        FutureEventN.label_subprocess = vib_label_subprocess;
                                        FutureEventN.label_calling_subprocess = vib_label_calling_subprocess;

                                        ipassage = 176;

                                        mySortedList.Add(FutureEventN);
                                    }
                                    // If any successor exists in the current graph, the token
                                    // stays in this graph.
                                    continue;
                                }
                                #endregion

                                ipassage = 177;
                                // With no successor here, the invocation has ended and the token
                                // returns to the graph of the caller.
                                CL_GRAF_SUBPROCESS_DIN find_CL_GRAF_CALLING = List_CL_GRAF_SUBPROCESS_DIN.FirstOrDefault(find_GP => find_GP.Id_Invoke_Subprocess == vib_label_calling_subprocess);
                                string liListDelta_calling = find_CL_GRAF_CALLING.XML_GRAPH;
                                XElement XX12 = XElement.Parse(liListDelta_calling);
                                string vib_str_label_subprocess = Convert.ToString(vib_label_subprocess);

                                ipassage = 178;
                                // The invoking proc's events in the caller's graph are the
                                // candidate exits.
                                IEnumerable<XElement> list_event_12 = XX12.Descendants("event").
                                    Where(elEvent12 => (string)elEvent12.Attribute("idp") == vib_str_label_subprocess);

                                ipassage = 179;
                                foreach (XElement currE12 in list_event_12)
                                {
                                    string sId_event_12 = currE12.Attribute("id").Value;
                                    string sIdp_event_12 = currE12.Attribute("idp").Value;
                                    long Id_event_12 = Convert.ToInt64(sId_event_12);
                                    long Idp_event_12 = Convert.ToInt64(sIdp_event_12);

                                    ipassage = 180;
                                    string Name_event_12 = currE12.Attribute("Name").Value;
                                    // Exit names have the form "old<->new". For "Done<->Approved",
                                    // a token leaving on "Done" re-enters the caller at the "in"
                                    // events named "Approved".
                                    string fullNameEvent = CL_GRAPH_PROC.GetNameEvent(connectionString, Idp_event_12, Id_event_12);
                                    int index_separator = fullNameEvent.IndexOf("<->");
                                    string oldNameEvent = fullNameEvent.Substring(0, index_separator);
                                    string newNameEventFin = fullNameEvent.Substring(index_separator + 3);

                                    ipassage = 181;
                                    if (oldNameEvent == vibName_for_Event)
                                    {
                                        ipassage = 182;
                                        IEnumerable<XElement> list_vxod_12 = XX12.Descendants("event").
                                            Where(elEven_vxod_to_12 => (string)elEven_vxod_to_12.Attribute("type") == "in" & (string)elEven_vxod_to_12.Attribute("Name") == newNameEventFin);

                                        ipassage = 183;
                                        if (list_vxod_12.Count() > 0)
                                        {
                                            foreach (XElement currE2 in list_vxod_12)
                                            {
                                                ipassage = 184;
                                                long idProc_FUTURE_12 = Convert.ToInt64(currE2.Attribute("idp").Value);
                                                string nameEvent_FUTURE_12 = currE2.Attribute("Name").Value;
                                                long idEvent_FUTURE_12 = Convert.ToInt64(currE2.Attribute("id").Value);
                                                int kind_event_FUTURE_12 = Convert.ToInt32(currE2.Attribute("kind").Value);
                                                XElement XXparent12 = currE2.Parent;

                                                ipassage = 185;
                                                string sss_id_proc_for_event = currE2.Attribute("idp").Value;
                                                XElement procFUTURE_12 = XXparent12.Elements("proc").
                                                    Where(elProc_sp => (string)elProc_sp.Attribute("id") == sss_id_proc_for_event).Single();

                                                string IdRole_FUTURE_12 = procFUTURE_12.Attribute("idRole").Value;
                                                long Id_Role_FUTURE_12 = Convert.ToInt64(IdRole_FUTURE_12);

                                                ipassage = 186;
                                                ElementEvent FutureEvent12 = new ElementEvent();
                                                FutureEvent12.Id_Role = Id_Role_FUTURE_12;
                                                FutureEvent12.Id_Proc = idProc_FUTURE_12;
                                                FutureEvent12.NameEvent = nameEvent_FUTURE_12;
                                                FutureEvent12.Id_Event = idEvent_FUTURE_12;
                                                FutureEvent12.token = vibToken_for_Event;
                                                FutureEvent12.time_event = vib_time_event;
                                                FutureEvent12.kind_event = kind_event_FUTURE_12;
                                                FutureEvent12.item_resource = -1;

                                                ipassage = 187;
                                                // The new event is labelled with the caller's graph.
                                                // Its subprocess id is taken from that graph's
                                                // entry, which is 0 for the root.
                                                CL_GRAF_SUBPROCESS_DIN el_find_graf = List_CL_GRAF_SUBPROCESS_DIN.FirstOrDefault(el_find_id_process => el_find_id_process.Id_Invoke_Subprocess == vib_label_calling_subprocess);
                                                if (el_find_graf != null)
                                                {
                                                    FutureEvent12.subprocess = el_find_graf.Id_Subprocess;
                                                }
                                                FutureEvent12.label_subprocess = vib_label_calling_subprocess;

                                                // The caller's own caller is restored from the
                                                // calling map. If the map has no entry, the default
                                                // value of the new event is kept.
                                                Cl_Calling_Called el_find_call = List_Cl_Calling_Called.FirstOrDefault(find__call_process => find__call_process.Label_Called_Process == FutureEvent12.label_subprocess);
                                                if (el_find_call != null)
                                                {
                                                    FutureEvent12.label_calling_subprocess = el_find_call.Label_Calling_Process;
                                                }

                                                ipassage = 188;
                                                mySortedList.Add(FutureEvent12);
                                            }
                                        }
                                        ipassage = 189;
                                    }
                                }
                                continue;
                            }
                            ipassage = 190;
                            ipassage = 191;

                            if (vibKindEvent == -4) // обработка обработчиком события - освобождение ресурса для innerBranch подпроцесса
                            {
                                int current_tim_event = vib_time_event;
                                long Id_Role_Center__4 = vibId_Role_Center;
                                long FFFMMM = 0;
                                string guid_record_item_list = "no";

                                ipassage = 192;
                                Center find_Free_FWWC = spCenter.FirstOrDefault(find_FWC => find_FWC.ID_ROLE == Id_Role_Center__4);

                                ipassage = 193;
                                // Frees the slot named by the event. A time-line row follows with
                                // the occupied count after the release.
                                int vibItemFree = number_ev;
                                find_Free_FWWC.resources[vibItemFree] = 0;

                                int sg1 = 0;
                                int lll_word_center = find_Free_FWWC.count_resource;

                                for (int k = 0; k < lll_word_center; k++)
                                {
                                    int v = find_Free_FWWC.resources[k];
                                    if (v == 1)
                                    {
                                        sg1++;
                                    }
                                }

                                int lll_word_center2 = find_Free_FWWC.queue_center.Count;
                                ipassage = 194;
                                string valu_q = Cl_SerializeQueue.SerializeQueue_to_String(find_Free_FWWC.queue_center);
                                WriteBD.INSERT_MODELING_TIME_LINE(connectionString, PrefName, vib_time_event, Id_Role_Center__4, sg1, lll_word_center2, valu_q);

                                ipassage = 195;
                                int count_queue_center = find_Free_FWWC.queue_center.Count;
                                if (count_queue_center > 0)
                                {
                                    // Ascending priority. Because the sort is stable, items with
                                    // equal priority keep their arrival order.
                                    find_Free_FWWC.queue_center = find_Free_FWWC.queue_center.OrderBy(x => x.priority_proc).ToList();

                                    Event_from_queue el_queue = find_Free_FWWC.queue_center[0];
                                    find_Free_FWWC.queue_center.RemoveAt(0);
                                    ipassage = 196;
                                    // The loop locals are rebound to the dequeued work so the code
                                    // below handles it. The time is not rebound, so the work
                                    // starts at the release time.
                                    vibId_Role_Center = el_queue.Id_Role;
                                    vibProc_for_Event = el_queue.Id_Proc;
                                    vibToken_for_Event = el_queue.token;
                                    vibId_Event = el_queue.Id_Event;

                                    // A -555555 id marks a queued bunker batch.
                                    if (vibId_Event == -555555)
                                    {
                                        FFFMMM = 1;
                                    }
                                    else
                                    {
                                        FFFMMM = 0;
                                    }
                                    string vibName_for_Event_quey = el_queue.NameEvent;
                                    // For a bunker batch, the NameEvent of the entry is the GUID
                                    // that keys its stored batch.
                                    guid_record_item_list = el_queue.NameEvent;


                                    vib_subprocess = el_queue.subprocess;
                                    vib_label_subprocess = el_queue.label_subprocess;
                                    vib_label_calling_subprocess = el_queue.label_calling_subprocess;
                                    vibKindEvent = el_queue.kind_event;

                                    if (vib_label_subprocess != 0)
                                    {
                                        string xxc = Cl_SUBPROCESS_DOP.GetNameSubprocess(connectionString, vib_subprocess);
                                    }

                                    ipassage = 197;

                                    ipassage = 198;
                                    // The released slot passes straight to the dequeued work, so
                                    // the slot is never idle between the two.
                                    find_Free_FWWC.resources[number_ev] = 1;


                                    int sg2 = 0;
                                    int lll_word_center3 = find_Free_FWWC.count_resource;

                                    for (int k = 0; k < lll_word_center3; k++)
                                    {
                                        int v = find_Free_FWWC.resources[k];
                                        if (v == 1)
                                        {
                                            sg2++;
                                        }
                                    }

                                    ipassage = 199;
                                    int lll_word_center4 = find_Free_FWWC.queue_center.Count;

                                    string valu_q1 = Cl_SerializeQueue.SerializeQueue_to_String(find_Free_FWWC.queue_center);

                                    WriteBD.INSERT_MODELING_TIME_LINE(connectionString, PrefName, vib_time_event, vibId_Role_Center, sg2, lll_word_center4, valu_q1);

                                    // Ordinary queued work is logged as kind "-6" at the release
                                    // time.
                                    if (FFFMMM == 0) // обработка обычного события
                                    {
                                        Cl_MODEL_AUXILIARY.Get_free_resurce(find_Free_FWWC);

                                        ipassage = 201;
                                        Cl_MODELING_DATA fRRR2 = new Cl_MODELING_DATA();
                                        Cl_Proc_Center find_ProcC = List_ROLE_PROC.FirstOrDefault(findTR => findTR.ID_PROC == vibProc_for_Event);
                                        string NAME_ROLE_n1 = find_ProcC.NAME_ROLE;
                                        string NAME_PROC1 = find_ProcC.NAME_PROC;

                                        fRRR2.propDATE_TIME = PrefName;
                                        fRRR2.propID_ROLE = vibId_Role_Center;
                                        fRRR2.propNAME_ROLE = NAME_ROLE_n1;
                                        fRRR2.propITEM_RES = number_ev;
                                        fRRR2.propNAME_PROC = NAME_PROC1;
                                        fRRR2.propID_PROC = vibProc_for_Event;
                                        fRRR2.propNAME_EVENT = vibName_for_Event_quey;
                                        fRRR2.propID_EVENT = vibId_Event;
                                        fRRR2.propH_KOD = (int)vibToken_for_Event;
                                        fRRR2.propINT_TIME = current_tim_event;
                                        fRRR2.propKIND_EVENT = System.Convert.ToString("-6");
                                        ipassage = 203;
                                        WriteBD.INSERT_MODELING_DATA(connectionString, fRRR2);
                                        fRRR2 = null;
                                    }
                                    ipassage = 204;
                                    if (FFFMMM == 1)
                                    {
                                        ipassage = 205;
                                        long id_role_Q = el_queue.Id_Role;
                                        long Proc_for_EventQ = el_queue.Id_Proc;

                                        // The batch's bunker settings and its stored items are
                                        // found through the proc id and the GUID.
                                        Cl_BUNKER bunker_Q = ListBunker.FirstOrDefault(find_BQ => find_BQ.ID_PROC_BUNKER == Proc_for_EventQ);
                                        int minT = bunker_Q.minTime;
                                        int maxT = bunker_Q.maxTime;

                                        ipassage = 206;
                                        Cl_BUNKER_QUEUE bunker_queue_L = ListBunkerQueue.FirstOrDefault(find_L => find_L.GUID_Val == guid_record_item_list);
                                        List<ElementEvent> VXODBUNKER = bunker_queue_L.list_COLLECT_EVENT;

                                        string current_Id_Proc_BunkerW1 = Convert.ToString(vibProc_for_Event);
                                        Cl_MODEL_WITH_SUBPROCESS_DOP.BLOCK_WRITE_MESSAGE_TAKE_RES_BUNKER(connectionString, PrefName, current_Id_Proc_BunkerW1, VXODBUNKER, number_ev, root_proc_to_event, vib_time_event);
                                        ipassage = 207;
                                        int itemFree_FOR_CENTER = 0;
                                        // Performs the queued batch on the handed-over slot. The
                                        // ref argument returns the time at which that slot is
                                        // freed again.
                                        List<ElementEvent> elMassBunker = Cl_MODEL_WITH_SUBPROCESS_DOP.BLOCK_PERFORM_PROCEDURE_FOR_BUNKER(connectionString, PrefName, minT, maxT, current_Id_Proc_BunkerW1, VXODBUNKER, number_ev, spCenter, root_proc_to_event, current_tim_event, ref itemFree_FOR_CENTER);
                                        ipassage = 2071;
                                        mySortedList.AddRange(elMassBunker);

                                        long b_idOperation = Cl_MODEL_WITH_SUBPROCESS_DOP.GET_ID_BO_BUNKER(connectionString, Proc_for_EventQ);

                                        int nn_el1 = elMassBunker.Count();
                                        int N_elM = 1;

                                        foreach (ElementEvent TTT in elMassBunker)
                                        {
                                            long h_kod_res = TTT.token;
                                            Cl_OBJECT_OPERATION.SAVE_RESOURCE_FOR_OPERATION_TO_RUN(connectionString, PrefName, Proc_for_EventQ, b_idOperation, h_kod_res, N_elM, nn_el1);
                                        }

                                        ipassage = 2072;
                                        elMassBunker = null;
                                        ipassage = 2037;
                                        // The stored batch is emptied and removed so its GUID is
                                        // not matched again.
                                        bunker_queue_L.list_COLLECT_EVENT.Clear();

                                        ipassage = 2074;
                                        ListBunkerQueue.Remove(bunker_queue_L);


                                        ipassage = 208;
                                        // Schedules the slot release for the batch. Id_Event
                                        // -777777 marks it as coming from a dequeued batch.
                                        ElementEvent elErrorQ = new ElementEvent();
                                        elErrorQ.Id_Role = id_role_Q;
                                        elErrorQ.Id_Proc = Proc_for_EventQ;
                                        elErrorQ.NameEvent = "Free_Center";
                                        elErrorQ.Id_Event = -777777;
                                        elErrorQ.token = 0;
                                        elErrorQ.time_event = itemFree_FOR_CENTER;
                                        elErrorQ.subprocess = vib_subprocess;
                                        elErrorQ.label_subprocess = vib_label_subprocess;
                                        elErrorQ.label_calling_subprocess = vib_label_calling_subprocess;
                                        elErrorQ.kind_event = -4;
                                        elErrorQ.item_resource = number_ev;
                                        ipassage = 209;
                                        mySortedList.Add(elErrorQ);
                                    }
                                    else
                                    {
                                        ipassage = 210;
                                        string currRuntime_strQ = "";
                                        ipassage = 211;
                                        // Same "exec=nextEventId=search" contract as for immediate
                                        // work, measured from the release time.
                                        currRuntime_strQ = Cl_RUN_TIME_PROC.Get_Runtime_Proc(connectionString, PrefName, vibToken_for_Event, vibProc_for_Event, vibId_Event, current_tim_event);

                                        ipassage = 212;
                                        string[] inputArrayQ = (currRuntime_strQ.Split('='));
                                        string strQ_out_var_1_str = inputArrayQ[0];
                                        string strQ_out_var_2_str = inputArrayQ[1];
                                        string strQ_out_var_3_str = inputArrayQ[2];

                                        double d1q = Convert.ToDouble(strQ_out_var_1_str); // время выполнения операции
                                        double d2q = Convert.ToDouble(strQ_out_var_3_str); // время поиска обработчика и транспортировки 
                                                                                            
                                        ipassage = 213;
                                        // The event id is parsed as an int and then widened to
                                        // long, so it must fit in an int.
                                        long q_out_var_2_numeric = Convert.ToInt32(strQ_out_var_2_str); // идентификатор будущего события
                                        double dds3_out_var_1_numericq = System.Math.Round(d1q);
                                        int id_out_var_1_numericq = Convert.ToInt32(dds3_out_var_1_numericq);

                                        double dds4_out_var_3_numericq = d1q - d2q;
                                        double d5_out_var_3_numericq = System.Math.Round(dds4_out_var_3_numericq);
                                        int id_out_var_3_numericq = Convert.ToInt32(d5_out_var_3_numericq);
                                        int vib_time_event2_wq = current_tim_event + id_out_var_1_numericq;

                                        ipassage = 214;
                                        string nameNewEvent_Q = "";

                                        ipassage = 215;
                                        // Unlike the immediate path, the name lookup here is
                                        // chosen by vib_subprocess rather than by the label.
                                        if (vib_subprocess == 0)
                                        {
                                            nameNewEvent_Q = CL_GRAPH_PROC.GetNameEvent(connectionString, vibProc_for_Event, q_out_var_2_numeric);
                                        }
                                        else
                                        {
                                            nameNewEvent_Q = CL_GRAPH_PROC.GetNameEventSubprocess(connectionString, vibProc_for_Event, q_out_var_2_numeric);
                                        }

                                        ipassage = 216;
                                        // The completion event carries the slot, so its kind 6
                                        // handling releases the slot later.
                                        ElementEvent el_massQ = new ElementEvent();
                                        el_massQ.Id_Role = vibId_Role_Center;
                                        el_massQ.Id_Proc = vibProc_for_Event;
                                        el_massQ.NameEvent = nameNewEvent_Q;
                                        el_massQ.Id_Event = q_out_var_2_numeric;
                                        el_massQ.token = vibToken_for_Event;
                                        el_massQ.time_event = vib_time_event2_wq;
                                        el_massQ.subprocess = vib_subprocess;
                                        el_massQ.label_subprocess = vib_label_subprocess;
                                        el_massQ.label_calling_subprocess = vib_label_calling_subprocess;
                                        el_massQ.kind_event = 6;
                                        el_massQ.item_resource = number_ev;

                                        ipassage = 217;
                                        mySortedList.Add(el_massQ);

                                        Cl_Proc_Center find_Proc_bbq = List_ROLE_PROC.FirstOrDefault(find18 => find18.ID_PROC == vibProc_for_Event);
                                        string NAME_ROLE_nq = find_Proc_bbq.NAME_ROLE;
                                        string NAME_PROCq = find_Proc_bbq.NAME_PROC;


                                        ipassage = 219;
                                        Cl_MODELING_DATA fRRR2aq = new Cl_MODELING_DATA();
                                        fRRR2aq.propDATE_TIME = PrefName;
                                        fRRR2aq.propID_ROLE = vibId_Role_Center;
                                        fRRR2aq.propNAME_ROLE = NAME_ROLE_nq;
                                        fRRR2aq.propITEM_RES = number_ev;
                                        fRRR2aq.propNAME_PROC = NAME_PROCq;
                                        fRRR2aq.propID_PROC = vibProc_for_Event;
                                        fRRR2aq.propNAME_EVENT = nameNewEvent_Q;
                                        fRRR2aq.propID_EVENT = q_out_var_2_numeric;
                                        fRRR2aq.propH_KOD = (int)vibToken_for_Event;
                                        fRRR2aq.propINT_TIME = id_out_var_3_numericq;
                                        fRRR2aq.propKIND_EVENT = System.Convert.ToString("Perfom");

                                        ipassage = 220;
                                        WriteBD.INSERT_MODELING_DATA(connectionString, fRRR2aq);
                                        fRRR2aq = null;


                                    }
                                }
                            }
                            else
                            {
                                // Events of any other kind have already been logged and removed,
                                // so they end here with no follow-up.
                                ipassage = 221;
                                //другое событие ??
                            }
                        }
                    }
                }
                ipassage = 222;

            }
            catch (Exception ee)
            {
                // Example: a failing Single at step 19 returns "Err - 19  Sequence contains no
                // matching element".
                strResult = "Err - " + Convert.ToString(ipassage) + "  " + ee.Message;
            }

            return strResult;
        }

        /// <summary>
        /// Collects every "out" event of the graph as a VxodEvent with subprocess 0.
        /// </summary>
        public static List<VxodEvent> GET_LIST_VIX_EVENT(string connectionString, XElement nodeRootProcess)
        {
            int step = 0;
            List<VxodEvent> spVxodEvent = new List<VxodEvent>();
            try
            {
                step = 1;
                VxodEvent el_VxodEvent;
                step = 2;
                // The query is lazy, so attribute and parse errors surface inside the foreach and
                // are caught below.
                IEnumerable<XElement> proc_Voshod = nodeRootProcess.Descendants("event").
                    Where(elem_out_event => (string)elem_out_event.Attribute("type") == "out");

                foreach (XElement currNode in proc_Voshod)
                {
                    el_VxodEvent = new VxodEvent();
                    el_VxodEvent.NameEvent = currNode.Attribute("Name").Value;
                    el_VxodEvent.Id_Proc = Convert.ToInt64(currNode.Attribute("idp").Value);
                    el_VxodEvent.Id_Event = Convert.ToInt64(currNode.Attribute("id").Value);
                    el_VxodEvent.kind_event = Convert.ToInt32(currNode.Attribute("kind").Value);
                    // The h_kod attribute must be present and must parse as an int.
                    el_VxodEvent.h_kod = Convert.ToInt32(currNode.Attribute("h_kod").Value);
                    // вершину до какого подпроцесса
                    // текущая вершина в каком подпроцессе начинает выполняться

                    el_VxodEvent.subprocess = 0;
                    spVxodEvent.Add(el_VxodEvent);
                }
            }
            catch (Exception ee)
            {
                // Shows the error in a message box and still returns the events gathered before
                // the failure, so the caller receives a partial list without any error flag.
                MessageBox.Show("Err MAKING_STRING_LAYER_FOR_DRAW_MODEL - " + Convert.ToString(step) + "  " + ee.Message);
            }
            return spVxodEvent;
        }

        /// <summary>
        /// Collects every "in" event of the graph. RunModelSite uses the result to find the start
        /// event.
        /// </summary>
        public static List<VxodEvent> GET_LIST_VXOD_EVENT(string connectionString, XElement nodeRootProcess)
        {
            int step = 0;
            List<VxodEvent> spVxodEvent = new List<VxodEvent>();
            try
            {
                step = 1;
                VxodEvent el_VxodEvent;

                // Matches "in" events at any depth of the graph.
                IEnumerable<XElement> proc_Voshod = nodeRootProcess.Descendants("event").
                    Where(elem_in_event => (string)elem_in_event.Attribute("type") == "in");

                step = 2;
                foreach (XElement currNode in proc_Voshod)
                {
                    el_VxodEvent = new VxodEvent();
                    el_VxodEvent.NameEvent = currNode.Attribute("Name").Value;
                    el_VxodEvent.Id_Proc = Convert.ToInt64(currNode.Attribute("idp").Value);
                    el_VxodEvent.Id_Event = Convert.ToInt64(currNode.Attribute("id").Value);
                    el_VxodEvent.kind_event = Convert.ToInt32(currNode.Attribute("kind").Value);
                    el_VxodEvent.h_kod = Convert.ToInt32(currNode.Attribute("h_kod").Value);
                    // вершину до какого подпроцесса
                    // текущая вершина в каком подпроцессе начинает выполняться

                    el_VxodEvent.subprocess = 0;
                    spVxodEvent.Add(el_VxodEvent);
                }
            }
            catch (Exception ee)
            {
                // As in GET_LIST_VIX_EVENT, the caller receives whatever was gathered before the
                // error.
                MessageBox.Show("Err GET_LIST_VXOD_EVENT - " + Convert.ToString(step) + "  " + ee.Message);
            }
            return spVxodEvent;
        }


        /// <summary>
        /// Reads the batch size and the minimum and maximum times for one bunker proc through a
        /// stored procedure. Fields of the result not set here keep their defaults.
        /// </summary>
        public static CL_ATTR_BUNKER TAKE_NUMBER_ORDER_COLLECT_MIN_MAX_TIME(string pConnectionString, long pID_PROC)
        {
            int step = 0;
            CL_ATTR_BUNKER liRoot = new CL_ATTR_BUNKER();

            SqlConnection lisqlConnection1 = new SqlConnection(pConnectionString);
            SqlCommand sqlComSPR = new SqlCommand("valtavanSP_TAKE_NUMBER_ORDER_COLLECT_MIN_MAX_TIME", lisqlConnection1);

            sqlComSPR.CommandType = CommandType.StoredProcedure;
            sqlComSPR.Parameters.Add(new SqlParameter("@parID_PROC", SqlDbType.BigInt, 8));


            sqlComSPR.Parameters["@parID_PROC"].Value = pID_PROC;

            try
            {
                step = 1;
                lisqlConnection1.Open(); ;
                // SingleRow makes the loop see at most the first row. If there is no row, the
                // result keeps its defaults.
                SqlDataReader reader = sqlComSPR.ExecuteReader(System.Data.CommandBehavior.SingleRow);

                while (reader.Read())
                {
                    step = 2;

                    // Column 0 is the batch size as an int, and a NULL gives 0.
                    if (reader.IsDBNull(0))
                    {
                        liRoot.propNUMBER_ORDER_COLLECT = 0;
                    }
                    else
                    {
                        liRoot.propNUMBER_ORDER_COLLECT = reader.GetInt32(0);
                    }

                    if (reader.IsDBNull(1))
                    {
                        liRoot.propMIN_TIME = new TimeSpan(0, 0, 0);
                    }
                    else
                    {
                        // GetTimeSpan expects a time-typed column. NULL times become zero.
                        liRoot.propMIN_TIME = reader.GetTimeSpan(1);
                    }

                    if (reader.IsDBNull(2))
                    {
                        liRoot.propMAX_TIME = new TimeSpan(0, 0, 0);
                    }
                    else
                    {
                        liRoot.propMAX_TIME = reader.GetTimeSpan(2);
                    }
                }
                reader.Close();
            }
            catch (SqlException)
            {
                // Only SqlException is caught. propID_BO becomes -1 if opening or executing failed
                // and -2 if reading failed. Other exceptions reach the caller.
                liRoot.propID_BO = -1 * step;
            }
            finally
            {
                // The connection is closed whether or not the query succeeded.
                lisqlConnection1.Close();
            }

            return liRoot;
        }



    }
}
