/*
 * Simulates one run of a process plan as a discrete-event model. It writes the run header,
 * per-role posts, event rows and queue time lines to the database through WriteBD, and returns
 * "ok" or an error string. It first turns the start event into a plan XML and builds in-memory
 * tables from it: a Center per role with resource slots and a queue, proc-to-role records with
 * priorities, synchronizers with their input events, and bunkers with batch settings. It then
 * generates pNumberEvent arrivals with exponential or fixed spacing, optionally reshaped by an
 * interval modifier, and repeatedly takes the earliest pending event and dispatches on kind_event
 * (11 calls a subprocess, 4 enters a proc, 6 ends work and routes the token, -4 frees a slot and
 * serves the queue), with each handler pushing follow-up events back into the same list. The step
 * marker total_time_1 is updated throughout so that a caught exception can report how far the run
 * got.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml.Linq;

namespace GaldaZa
{
    /// <summary>
    /// Holds a single static method, ModelingRun; the class keeps no fields, so all simulation
    /// state lives in that method's locals and in the database rows it writes.
    /// </summary>
    public class CL_NEW_MODELING_RUN
    
    {
     
        /// <summary>
        /// Runs one simulation identified by KeyDateTimeRun and returns "ok", or "Err - " followed
        /// by the last step marker and the exception message. Only the simulation and its writes
        /// sit inside the try; failures while loading the modifier, the start process, its XML or
        /// the role tables propagate to the caller without any status update. Tmodel is stored in
        /// the header and acts as a time limit only when signOtlad is 1. pNumberEvent is the number
        /// of arrivals, and a pNameModifier of "0" turns the interval modifier off.
        /// </summary>
        public  static String ModelingRun(String connectionString, String KeyDateTimeRun, Int64 Id_StartEvent, Int32 Tmodel, 
            Int32 TypeStream,   Int64 pInterval_Model, Int32 pNumberEvent,
            Int32 signOtlad, string pNameModifier,double pMin_multiplier)
        {
            Int64 idStartProc;
            // Never changes in this method; it is stored as the header's propSIGN_UNIT_TIME.
            Int32 signStream = 1;
            // Stays "ok" unless the catch block replaces it.
            string result4eq = "ok";
            // A step marker, not a time. Each stage assigns its own number so the error string can
            // show how far the run got; "Err - 44  ..." means the failure came after marker 44 and
            // before marker 45 was set.
            Int32 total_time_1 = 0;
            Double defVal_1 = 0;

            // Stays null when pNameModifier is "0". It is read only in the arrival loop's modifier
            // branch, which runs only when pNameModifier is not "0".
            List<Cl_POINT_MODIFIER> spMODIFIER = null;

            if (pNameModifier!="0")
            {
            spMODIFIER = A_MODIFIER_INTERVAL.DELIVERY_POINT_GRAPH_MODIFIER_INTERVAL(connectionString, pNameModifier);
            }
           
            total_time_1 = 1;

            // The start event is resolved to the id of the process it belongs to, and that process
            // is built into an XML plan. The same string is parsed below, registered as the root
            // graph and written with the header.
            idStartProc = Cl_REPORT_AUX_DOP.GET_ID_START_PROC_FOR_START_EVENT(connectionString, Id_StartEvent);
            String xml_for_proc = "";
            xml_for_proc = Cl_MAKE_GRAPH_WITH_SUBPROCESS.MAKE_PROCESS_FROM_EVENT(connectionString, idStartProc, Id_StartEvent);
            total_time_1 = 2;

            // Parse throws XmlException on malformed text; because this is outside the try, such a
            // failure reaches the caller before any header is written.
            XElement xelement_main = XElement.Parse(xml_for_proc);

            total_time_1 = 4;

            // Entry events of the plan. They are used below to find the process the start event
            // enters, and ChangeWorkList extends them by ref when a subprocess is called.
            List<VxodEvent> Spisok_VxodEvent = Cl_MODEL_WITH_SUBPROCESS.GET_LIST_VXOD_EVENT(connectionString, xelement_main);
            total_time_1 = 5;
            // Registry of role ids already turned into Centers, each followed by "=". The lookup
            // prefixes both sides with "=" so only whole ids match: for "12=5=" the search text is
            // "=12=5=", so "=2=" is not found while "=5=" is.
            String CenterCheck = "";
            // Graph registry keyed by Id_Invoke_Subprocess. The root plan is registered under 0
            // and every event outside a subprocess carries label_subprocess 0, so a lookup by
            // label finds the main graph for those events and the subprocess graph for called
            // ones.
            List<CL_GRAF_SUBPROCESS_DIN> SPISOK_SUBPROCESS = new List<CL_GRAF_SUBPROCESS_DIN>();
            // Pairs of a called proc label and the label of its caller. They are used when a
            // subprocess ends, to restore the caller's own calling label on the returning token.
            List<Cl_Calling_Called> SPISOK_CALLING_CALLED = new List<Cl_Calling_Called>();
            List<Cl_Proc_Center> SPISOK_PROC_CENTER = new List<Cl_Proc_Center>();
            List<Cl_Synchron> SPISOK_SYNC = new List<Cl_Synchron>();
            // One Center per role, holding a slot array (0 free, 1 taken) and a waiting queue. All
            // capacity decisions below read and change these objects in place.
            List<Center> SPISOK_CENTER = new List<Center>();
            // Bunker settings by proc id: the batch size, and the minimum and maximum times in
            // whole seconds.
            List<Cl_BUNKER> SPISOK_BUNKER = new List<Cl_BUNKER>();
            // Batches that wait for a busy bunker role. Each is stored under a GUID string, which
            // also names its marker item in the role's queue.
            List<Cl_BUNKER_QUEUE> SPISOK_BUNKER_QUEUE = new List<Cl_BUNKER_QUEUE>();
            // Events that have reached a bunker proc and wait for the batch to fill; entries are
            // grouped by ID_PROC_BUNKER.
            List<Cl_BUNKER_WORK> SPISOK_BUNKER_WORK = new List<Cl_BUNKER_WORK>();
            total_time_1 = 6;
            // The root plan's registry entry: invoke label 0 and subprocess id 0.
            CL_GRAF_SUBPROCESS_DIN graph = new CL_GRAF_SUBPROCESS_DIN();
            graph.Id_Invoke_Subprocess = 0;
            graph.Id_Subprocess = 0;
            graph.XML_GRAPH = xml_for_proc;
            SPISOK_SUBPROCESS.Add(graph);

            total_time_1 = 7;


            // Descendants walks the whole plan, so procs nested at any depth are registered, not
            // only direct children.
            var q = from elProc in xelement_main.Descendants("proc")
                    select elProc;

            /* заполнение информации по процессам из основоного графа */

            foreach (XElement elProc in q)
            {


                // Attribute(...).Value throws NullReferenceException when an attribute is absent,
                // and the Convert calls throw FormatException on non-numeric text. Both happen
                // outside the try.
                string Id_vibProc = elProc.Attribute("id").Value;
                Int64 long_Id_vibProc = Convert.ToInt64(Id_vibProc);
                
            
                String Name_Role = elProc.Attribute("Role").Value;
                String Name_Proc = elProc.Attribute("Name").Value;
                String str_Id_Role = elProc.Attribute("idRole").Value;
                Int64 Id_Role = Convert.ToInt64(str_Id_Role);
                String type_role = elProc.Attribute("type").Value;
                Int32 Type_Role = Convert.ToInt32(type_role);
                // Procs of type 10 are skipped entirely: they get no Center and no proc-to-role
                // record, and cannot become a synchronizer or a bunker.
                if (Type_Role != 10)
                {
                    Int32 i_Center = ("=" + CenterCheck).IndexOf("=" + str_Id_Role + "=");
                    total_time_1 = 8;
                    if (i_Center == -1)
                    {
                        // First sighting of this role. Its id is appended to CenterCheck, and a
                        // Center is built with as many slots as the database reports for the role,
                        // all free and with an empty queue.
                        CenterCheck = CenterCheck + str_Id_Role + "=";
                        Center zap_Center = new Center();
                        zap_Center.NAME_ROLE = Name_Role;
                        zap_Center.ID_ROLE = Id_Role;

                        zap_Center.queue_center = new List<Event_from_queue>();
                        Int32 numberResource = Cl_CommonFunc.GetNumberVacancyRole(connectionString, Id_Role);
                        zap_Center.count_resource = numberResource;
                        total_time_1 = 9;

                        // Slot states are 0 for free and 1 for taken in every later count and
                        // search.
                        zap_Center.resources = new Int32[numberResource];
                        for (Int32 j = 0; j < numberResource; j++)
                        {
                            zap_Center.resources[j] = 0;
                        }
                        SPISOK_CENTER.Add(zap_Center);
                    }
                    total_time_1 = 10;
                    // Each registered proc gets its own proc-to-role record, even when its role
                    // already has a Center, so several procs can share one Center and its slots.
                    // The priority_proc read here later orders that Center's queue.
                    Cl_Proc_Center zap_Center_Proc = new Cl_Proc_Center();
                    zap_Center_Proc.NAME_ROLE = Name_Role;
                    zap_Center_Proc.ID_ROLE = Id_Role;
                    zap_Center_Proc.NAME_PROC = Name_Proc;
                    zap_Center_Proc.ID_PROC = long_Id_vibProc;
                    Int32 priority_proc = CLASS_MISC_FUNC.Get_priority_proc_by_IdProc(connectionString, long_Id_vibProc);
                    zap_Center_Proc.priority_proc = priority_proc;

                    SPISOK_PROC_CENTER.Add(zap_Center_Proc);

                    /* заполнение информации по Синхронизаторам */
                    if (Type_Role == 1)
                    {
                        // Type 1 procs are synchronizers. They start with no pending tokens, and
                        // the join logic later waits for one arrival of a token on each of their
                        // input events.
                        total_time_1 = 11;
                        Cl_Synchron zap_Sync = new Cl_Synchron();
                        zap_Sync.ID_SYNC = long_Id_vibProc;
                        zap_Sync.NAME_SYNC = Name_Proc;
                        zap_Sync.tag_busy = 1;
                        zap_Sync.ROLL_INPUT_EVENT = new List<Int64>();
                        zap_Sync.list_perfom_token = new List<Int64>();
                        zap_Sync.list_token = new List<Cl_Token>();

                        // Inputs are searched only under the proc's parent element.
                        // ROLL_INPUT_EVENT receives the id of each "in" event there whose idp
                        // equals this proc.
                        XElement parentProc = elProc.Parent;
                        total_time_1 = 12;
                        var father_sync = from elEventSync in parentProc.Descendants("event")
                                          where (string)elEventSync.Attribute("idp") == Id_vibProc && (string)elEventSync.Attribute("type") == "in"
                                          select elEventSync;

                        foreach (XElement elem_father in father_sync)
                        {

                            Int64 Id_EventSYNC = Convert.ToInt64(elem_father.Attribute("id").Value);
                            zap_Sync.ROLL_INPUT_EVENT.Add(Id_EventSYNC);

                        }
                        total_time_1 = 13;

                        SPISOK_SYNC.Add(zap_Sync);
                    }
                    /* заполнение информации по БУНКЕРам */
                    if (Type_Role == 2)
                    {
                        // Type 2 procs are bunkers. NUMBER_ORDER_COLLECT is how many events must
                        // gather before a batch is processed. The minimum and maximum TimeSpans
                        // become whole seconds; for example 90.6 s becomes 91 and 2.5 s becomes 2,
                        // because Convert.ToInt32 rounds halves to even.
                        total_time_1 = 14;
                        Cl_BUNKER zap_BUNKER = new Cl_BUNKER();
                        zap_BUNKER.ID_PROC_BUNKER = long_Id_vibProc;
                        zap_BUNKER.NAME_BUNKER = Name_Proc;
                        CL_ATTR_BUNKER bunker_inf_number_proc = Cl_MODEL_WITH_SUBPROCESS.TAKE_NUMBER_ORDER_COLLECT_MIN_MAX_TIME(connectionString, long_Id_vibProc);
                        zap_BUNKER.NUMBER_ORDER_COLLECT = bunker_inf_number_proc.propNUMBER_ORDER_COLLECT;
                        zap_BUNKER.minTime = Convert.ToInt32(bunker_inf_number_proc.propMIN_TIME.TotalSeconds);
                        zap_BUNKER.maxTime = Convert.ToInt32(bunker_inf_number_proc.propMAX_TIME.TotalSeconds);
                        total_time_1 = 15;
                        SPISOK_BUNKER.Add(zap_BUNKER);
                    }
                }
            }


            total_time_1 = 16;


            // Everything from here on is covered: any exception sets the header mark to 3 and
            // becomes the returned error string, while rows already written stay in the database.
            try
            {
                total_time_1 = 17;
                List<ElementEvent> SPISOK_EVENT = new List<ElementEvent>();

                // Slot index carried by the current event: -1 for new work and -999 for events
                // that hold no slot. The -4 branch uses it as the index to free and then reuse.
                Int32 SIGN_N = -1;
                // Token counter, so arrival n gets token n. The -4 branch later reuses this
                // variable for the token of an item taken from a queue.
                Int64 H_kod = 0;
                Int32 kol_new_token = 0;
                total_time_1 = 18;
                String Out_Line = "";
                total_time_1 = 19;
                // Single throws if the start event is absent from the entry events or appears more
                // than once; this is inside the try, so it becomes an error string.
                VxodEvent Select_Vxod_Event = Spisok_VxodEvent.Where(elem_in => elem_in.Id_Event == Id_StartEvent).Single();
                Int64 vibor_id_proc = Select_Vxod_Event.Id_Proc;
                String start_Name_for_Event = Select_Vxod_Event.NameEvent;
                total_time_1 = 20;
                // Single also throws when the start process has no proc-to-role record (for
                // example a type 10 proc) or has more than one.
                Cl_Proc_Center z1 = SPISOK_PROC_CENTER.Where(elemWC => elemWC.ID_PROC == vibor_id_proc).Single();
                Int64 start_Id_Role_Center = z1.ID_ROLE;
                total_time_1 = 21;
                // Loop flag of the arrival loop, reset to 1 later for the main event loop.
                Int32 SIGN = 1;
                Int32 Time = 0;
                Int32 Step_ = 0;
                Int32 itogTime_1 = 0;
                Int32 count_event = 0;

                // The seed is the low 32 bits of the current tick count, since the cast is
                // unchecked by default, so two runs with the same inputs do not draw the same
                // intervals.
                System.Threading.Thread.Sleep(5);

                DateTime Now_3 = DateTime.Now;                    
                Random random_1 = new Random(
                 (int)Now_3.Ticks
                 );

                // Arrival generator. Each pass draws an interval, advances the cumulative time and
                // adds one start event. It runs pNumberEvent + 1 times, because the last pass only
                // finds that the count is exceeded and stops.
                while (SIGN == 1)
                {
                    total_time_1 = 22;
                    Time = 0;
                    Step_ = 0;
                   
                    kol_new_token = kol_new_token + 1;

                    H_kod = H_kod + 1;
                    
                    // NextDouble returns a value in [0, 1).
                    Double nRand_moment = random_1.NextDouble();
                   
                    defVal_1 = pInterval_Model;

                    // Inverse-transform sampling of an exponential interval with mean
                    // pInterval_Model. With mean 100 and a draw of 0.5, -ln 0.5 * 100 = 69.3,
                    // which Convert.ToInt32 makes 69. A draw of exactly 0 gives an infinite step,
                    // and the conversion then throws OverflowException, which the catch reports.
                    Double Step_double = -1 * (Math.Log(nRand_moment)) * (defVal_1);


                    Step_ = Convert.ToInt32(Step_double);

                    // TypeStream 2 ignores the random draw and spaces arrivals exactly
                    // pInterval_Model apart; values above Int32.MaxValue make this conversion
                    // throw.
                    if (TypeStream == 2)
                    {
                        Step_ = Convert.ToInt32(pInterval_Model);
                    }
                    // A rounded interval of 0 is raised to 1 before any modifier is applied.
                    if (Step_ == 0) { Step_ = 1; }            

                    // Without a modifier the interval is used as drawn. Otherwise
                    // COMPUTATION_NEW_DELTA receives the minimum multiplier, the base interval,
                    // the cumulative time reached so far and the modifier list, and its result is
                    // rounded to a whole step.
                    if (pNameModifier == "0")
                    {
                    Time = Step_;
                    }
                    else 
                    {
                    Int32 f_time = itogTime_1;

                    Double new_Step = A_MODIFIER_INTERVAL.COMPUTATION_NEW_DELTA(pMin_multiplier,Step_,f_time,spMODIFIER);

                    Time = Convert.ToInt32(new_Step);

                    }

                    // Cumulative arrival time: steps of 69, 12 and 40 give arrival times 69, 81
                    // and 121.
                    itogTime_1 = itogTime_1 + Time;

                  
                    // The counter is incremented before this test. With pNumberEvent 3, tokens 1,
                    // 2 and 3 are created and the fourth pass stops the loop; with pNumberEvent 0
                    // no arrival is made.
                    if (kol_new_token > pNumberEvent) SIGN = 0;
                    else
                    {
                        // Out_Line collects the arrival times, each followed by "=" (for example
                        // "69=81=121="), and is saved as the header's propSTRING_EVENT.
                        Out_Line = Out_Line + "" + Convert.ToString(itogTime_1) + "=";




                        total_time_1 = 23;
                        // Arrivals are kind 4 events at the start role with time itogTime_1. They
                        // have label_subprocess 0, so later graph lookups resolve to the root
                        // plan, and item_resource -1 because they hold no slot yet.
                        ElementEvent zap_Event = new ElementEvent();
                        zap_Event.Id_Role = start_Id_Role_Center;
                        zap_Event.Id_Proc = idStartProc;
                        zap_Event.NameEvent = start_Name_for_Event;
                        zap_Event.Id_Event = Id_StartEvent;
                        zap_Event.token = H_kod;
                        zap_Event.time_event = itogTime_1;
                        zap_Event.subprocess = 0;
                        zap_Event.label_subprocess = 0;
                        zap_Event.label_calling_subprocess = 0;
                        zap_Event.kind_event = 4;
                        zap_Event.item_resource = -1;

                        SPISOK_EVENT.Add(zap_Event);

                        total_time_1 = 24;
                        Cl_MODEL_CHANGE_LIST my_1 = new Cl_MODEL_CHANGE_LIST();
                        // multiply_FutureEvent receives the plan and the new arrival, and gets the
                        // event list by ref so it can add further events for the same arrival.
                        my_1.multiply_FutureEvent(xelement_main, zap_Event, ref SPISOK_EVENT);
                        my_1 = null;

                        
                        // count_event is the number of arrivals. It becomes the header's
                        // propNUMBER_EVENT, and a value of 0 makes the processing loop exit at
                        // once.
                        count_event = count_event + 1;
                    }

                }

                total_time_1 = 25;
                Cl_MODELING_DATA zap_2 = null;
                Cl_MODELING_HEAD modelingHead = new Cl_MODELING_HEAD();

                String Date_time = KeyDateTimeRun;
                total_time_1 = 26;
                // Builds the roles summary: one center element per Center with idRole, NameRole
                // and NumberRes, serialized into Role_Out and stored with the header.
                String Out_String_Event = "<vroot></vroot>";
                XElement xelOut = XElement.Parse(Out_String_Event);
                xelOut.RemoveAll();


                /*ЗАПОЛНЕНИЕТАБЛИЦЫ  MODELING_POST*/
                String Id_Role_c = "";
                String NameRole = "";
                String NumberRes = "";
                total_time_1 = 27;
                foreach (Center rec_Center in SPISOK_CENTER)
                {


                    Id_Role_c = Convert.ToString(rec_Center.ID_ROLE);
                    NameRole = rec_Center.NAME_ROLE;
                    NumberRes = Convert.ToString(rec_Center.count_resource);

                    XElement xel_4 = new XElement("center", new XAttribute("idRole", Id_Role_c),
                    new XAttribute("NameRole", NameRole),
                    new XAttribute("NumberRes", NumberRes));

                    xelOut.Add(xel_4);

                }
                total_time_1 = 28;
                String Role_Out = xelOut.ToString();

              

                total_time_1 = 29;



              

                // The header is written before any post or data row, with propMARK_RUN 2. The
                // final status update replaces that mark with 1 on success or 3 on failure.
                modelingHead.propDATE_TIME = Date_time;
                modelingHead.propNUMBER_EVENT = count_event;
                modelingHead.propPERIOD = Tmodel;
                modelingHead.propSTRING_EVENT = Out_Line;
                modelingHead.propTYPE_STREAM = TypeStream;
                modelingHead.propSIGN_UNIT_TIME = signStream;
                modelingHead.propID_START_EVENT = Id_StartEvent;
                modelingHead.propMARK_RUN = 2;

                WriteBD.INSERT_MODELING_HEAD(connectionString, modelingHead, xml_for_proc, Role_Out);
                modelingHead = null;

           

                total_time_1 = 30;
                // Writes one post row per Center known at this point. Centers added during the run
                // by ChangeWorkList or ChangeListCenter get no post row from this loop.
                foreach (Center rec_post in SPISOK_CENTER)
                {

                    Int64 Id_Role_1 = rec_post.ID_ROLE;
                    String NAME_ROLE_1 = rec_post.NAME_ROLE;
                    Int32 count_resource = rec_post.count_resource;


                    WriteBD.INSERT_MODELING_POST_FOR_RUN(connectionString, Date_time, Id_Role_1, NAME_ROLE_1, count_resource);
                    System.Threading.Thread.Sleep(1);
                }
                /*ЗАПОЛНЕНИЕ ТАБЛИЦЫ  MODELING_DATA*/
                ElementEvent elementFF = null;

                SIGN = 1;
                total_time_1 = 31;
                // Main event loop. Each pass re-sorts the pending list by time, takes the earliest
                // event, records it, removes it and dispatches on kind_event; handlers push
                // follow-up events back into SPISOK_EVENT. The loop ends when the list is empty or
                // an exception is thrown.
                while (SIGN == 1)
                {
                    // With no arrivals nothing is processed, and the run still ends with mark 1.
                    if (count_event == 0) { break; }
                    System.Threading.Thread.Sleep(2);
                    total_time_1 = 32;
                    // OrderBy is a stable sort, so events with the same time keep their insertion
                    // order. For example, a Free_Center event added at time 50 is handled before
                    // in-events added after it for the same time 50.
                    SPISOK_EVENT = SPISOK_EVENT.OrderBy(x => x.time_event).ToList();
                    total_time_1 = 33;
                    if (SPISOK_EVENT.Count > 0)
                    {
                        elementFF = SPISOK_EVENT[0];
                    }
                    else
                    {
                        SIGN = 0; break;
                    }
           


                    total_time_1 = 34;
                    total_time_1 = 35;

                    // The event's fields are copied into locals because the -4 branch later
                    // overwrites several of them with the item it takes from a queue.
                    Int64 vibId_Role_Center = elementFF.Id_Role;
                    Int64 vibProc_for_Event = elementFF.Id_Proc;
                    Int64 vibId_Event = elementFF.Id_Event;
                    String vibName_for_Event = elementFF.NameEvent;
                    Int64 vibH = elementFF.token;
                    Int32 vibTime = elementFF.time_event;
                    Int64 vib_subprocess = elementFF.subprocess;
                    Int64 vib_label_subprocess = elementFF.label_subprocess;
                    Int64 vib_label_calling_subprocess = elementFF.label_calling_subprocess;
                    Int32 vib_kind_event = elementFF.kind_event;

                    SIGN_N = elementFF.item_resource;
                    /* нормализация вызывающего подпроцесса*/
                    if (vib_label_subprocess != 0)
                    {
                        String Name_Prt_vib_label_subprocess = Cl_SUBPROCESS_DOP.GetNameSubprocess(connectionString, vib_subprocess);
                    }
                    total_time_1 = 36;
                    String raw_ID_ROLE_NAME_ROLE = "";
                    total_time_1 = 37;
                    // Role and proc names come from the database, using the subprocess variant
                    // when the event belongs to a called subprocess. The reply has the form
                    // role#@$proc; a reply without that separator makes index 1 throw
                    // IndexOutOfRangeException.
                    if (vib_label_subprocess == 0)
                    {
                        raw_ID_ROLE_NAME_ROLE = Cl_CommonFunc.GET_NAME_ROLE_BY_ID_BP(connectionString, vibProc_for_Event);
                    }
                    else
                    {
                        raw_ID_ROLE_NAME_ROLE = Cl_CommonFunc.GET_NAME_ROLE_BY_ID_BP_FOR_SUBPROCESS(connectionString, vibProc_for_Event);
                    }
                    String[] Arr_ID_ROLE_NAME = raw_ID_ROLE_NAME_ROLE.Split(new string[] { "#@$" }, StringSplitOptions.None);
                    String NAME_ROLE_NEW = Arr_ID_ROLE_NAME[0];
                    String NAME_PROC_NEW = Arr_ID_ROLE_NAME[1];
                    total_time_1 = 38;

                    // Every dequeued event, whatever its kind, first gets one data row with its
                    // own kind number, slot and time.
                    zap_2 = new Cl_MODELING_DATA();
                    zap_2.propDATE_TIME = Date_time;

                    zap_2.propID_ROLE = vibId_Role_Center;
                    zap_2.propNAME_ROLE = NAME_ROLE_NEW;
                    zap_2.propITEM_RES = SIGN_N;

                    zap_2.propNAME_PROC = NAME_PROC_NEW;
                    zap_2.propID_PROC = vibProc_for_Event;

                    zap_2.propNAME_EVENT = vibName_for_Event;
                    zap_2.propID_EVENT = vibId_Event;
                    zap_2.propH_KOD = (Int32)vibH;
                    zap_2.propINT_TIME = vibTime;
                    zap_2.propKIND_EVENT = Convert.ToString(vib_kind_event);
                    total_time_1 = 39;
                    WriteBD.INSERT_MODELING_DATA(connectionString, zap_2);
                    zap_2 = null;

                    total_time_1 = 40;
                    // The time limit applies only when signOtlad is 1: an event later than Tmodel
                    // throws, and the returned string then starts with "Err - 999".
                    if ((signOtlad == 1) && (vibTime > Tmodel))
                    {
                        total_time_1 = 999;
                        Exception exc_lim = new Exception("Ошибка. Превышено время моделирования");
                        throw exc_lim;
                    }
                    total_time_1 = 41;
                    if (elementFF != null)
                    {
                        // The event leaves the list after being recorded and before dispatch, so
                        // follow-ups added by the handlers never meet it again.
                        SPISOK_EVENT.Remove(elementFF);

                    }
                    elementFF = null;
 


                    total_time_1 = 42;
                    // Kind 11 calls a subprocess. The calling proc's Name in the current context's
                    // graph selects the subprocess, whose plan is registered under the calling
                    // proc's id. The token then enters the subprocess as a kind 4 event at the
                    // same time, with label_subprocess set to the calling proc and
                    // label_calling_subprocess set to the current context.
                    if (vib_kind_event == 11)
                    {
                        total_time_1 = 43;
                        // FirstOrDefault returns null when no graph is registered under the
                        // event's label, and reading XML_GRAPH then throws NullReferenceException.
                        CL_GRAF_SUBPROCESS_DIN found_currentSP = SPISOK_SUBPROCESS.FirstOrDefault(find_GP => find_GP.Id_Invoke_Subprocess == vib_label_subprocess);
                        String currentGraph = found_currentSP.XML_GRAPH;
                        XElement xel_currentGraph = XElement.Parse(currentGraph);
                        total_time_1 = 44;
                        String vib_str_Proc_for_Event = Convert.ToString(vibProc_for_Event);
                        // Single throws unless exactly one proc in this graph has the event's proc
                        // id.
                        XElement xel_12 = xel_currentGraph.Descendants("proc").Where(elProc_Subprocess => (string)elProc_Subprocess.Attribute("id") == vib_str_Proc_for_Event).Single();
                        String name_Graph = xel_12.Attribute("Name").Value;


                        total_time_1 = 45;
                        CL_GRAF_SUBPROCESS_DIN graph_3 = new CL_GRAF_SUBPROCESS_DIN();
                        total_time_1 = 46;

                        Int64 Id_Subprocess_123 = Cl_MAKE_GRAPH_WITH_SUBPROCESS.GET_ID_SUBPROCESS_BY_NAME(connectionString, name_Graph);
                        Cl_SUBPROCESS_DOP.GetStartNameEventForSubprocess_by_dblclick(connectionString, Id_Subprocess_123);
                        String xml_for_proc_123 = Cl_SUBPROCESS_DOP.MAKE_XML_PLAN_FOR_SUBPRCESS_BY_ID(connectionString, Id_Subprocess_123);

                        total_time_1 = 47;
                        graph_3.Id_Invoke_Subprocess = vibProc_for_Event;
                        graph_3.Id_Subprocess = Id_Subprocess_123;
                        graph_3.XML_GRAPH = xml_for_proc_123;
                        // Each call adds a new registry entry, even when the same proc calls
                        // again; lookups by label use FirstOrDefault and so see the entry added
                        // first.
                        SPISOK_SUBPROCESS.Add(graph_3);
                        List<VxodEvent> Spisok_VixodEvent_SP = new List<VxodEvent>();
                        Cl_MODEL_CHANGE_LIST my_3 = new Cl_MODEL_CHANGE_LIST();
                        // ChangeWorkList gets the entry events, Centers and proc-to-role records
                        // by ref, so the subprocess's roles and procs become known to the capacity
                        // logic below.
                        my_3.ChangeWorkList(connectionString, Id_Subprocess_123, ref Spisok_VixodEvent_SP, ref Spisok_VxodEvent, ref SPISOK_CENTER, ref SPISOK_PROC_CENTER);
                        total_time_1 = 48;
                        Int64 id_Event_for_start = Cl_SUBPROCESS_DOP.GET_ID_START_EVENT_FOR_SUBPROCESS(connectionString, Id_Subprocess_123);
                        String sID_START_EVENT_FOR_SUBPROCESS = Convert.ToString(id_Event_for_start);
                        XElement xelCalling_proc = XElement.Parse(xml_for_proc_123);
                        total_time_1 = 49;
                        // The subprocess's start event is found by id in its plan; its idp leads
                        // to the proc whose idRole becomes the role of the entering event. Both
                        // lookups use Single and throw unless exactly one element matches.
                        XElement xel_13 = xelCalling_proc.Descendants("event").Where(
                        elEvent_Subprocess => (string)elEvent_Subprocess.Attribute("id") == sID_START_EVENT_FOR_SUBPROCESS).Single();
                        String nameEvent_SP = xel_13.Attribute("Name").Value;
                        String idProc_for_start_event = xel_13.Attribute("idp").Value;
                        total_time_1 = 50;
                        XElement xel_proc = xelCalling_proc.Descendants("proc").Where(elProc_sp => (string)elProc_sp.Attribute("id") == idProc_for_start_event).Single();
                        String id_Role_event = xel_proc.Attribute("idRole").Value;
                        Int64 idRole_event = Convert.ToInt64(id_Role_event);
                        Int64 idProc_event = Convert.ToInt64(idProc_for_start_event);
                        total_time_1 = 51;

                        ElementEvent FutureEvent = new ElementEvent();
                        FutureEvent.Id_Role = idRole_event;
                        FutureEvent.Id_Proc = idProc_event;
                        FutureEvent.NameEvent = nameEvent_SP;
                        FutureEvent.Id_Event = id_Event_for_start;
                        FutureEvent.token = vibH;
                        FutureEvent.time_event = vibTime;
                        FutureEvent.subprocess = Id_Subprocess_123;
                        FutureEvent.label_subprocess = vibProc_for_Event;
                        FutureEvent.label_calling_subprocess = vib_label_subprocess;
                        FutureEvent.kind_event = 4;
                        FutureEvent.item_resource = -1;
                        // The entering event keeps the caller's token and time, so the subprocess
                        // continues the same piece of work without delay.
                        SPISOK_EVENT.Add(FutureEvent);

                        total_time_1 = 52;
                        // Only the first caller recorded for a called proc label is kept; later
                        // calls with the same label leave it unchanged.
                        Cl_Calling_Called find_call_1 = SPISOK_CALLING_CALLED.FirstOrDefault(find_call_process => find_call_process.Label_Called_Process == vibProc_for_Event);
                        if (find_call_1 == null)
                        {
                            Cl_Calling_Called FFF = new Cl_Calling_Called();
                            FFF.Label_Called_Process = vibProc_for_Event;
                            FFF.Label_Calling_Process = vib_label_subprocess;
                            SPISOK_CALLING_CALLED.Add(FFF);
                        }

                        total_time_1 = 53;
                  
                    }
                    else
                    {
                        total_time_1 = 54;
                        if (vib_kind_event == 4)//INTERMEDIATE START
                        {
                            // Kind 4 enters a proc. Synchronizers are checked first, then bunkers,
                            // then ordinary procs, which either take a free slot of their role or
                            // wait in its queue.
                            total_time_1 = 55;
                            var  sync_in_Q = SPISOK_SYNC.Where(ElemSync => ElemSync.ID_SYNC == vibProc_for_Event);
                            Int64 count_sync_in_Q = sync_in_Q.Count();

                            if (count_sync_in_Q > 0)
                            {
                                total_time_1 = 56;
                                /*вход в соединение*/
                                Int64 select_token_for_Sync = vibH;
                                Int64 Possible_Event = vibId_Event;

                                // Join logic. For inputs {101, 102, 103}, token 7 arriving through
                                // 102 leaves {101, 103} pending. Arriving through 101 then leaves
                                // {103}, and arriving through 103 empties the list and releases
                                // the token.
                                Cl_Synchron found_sync_Curr = SPISOK_SYNC.Where(elem_Sync => elem_Sync.ID_SYNC == vibProc_for_Event).First();
                                total_time_1 = 57;

                                var list_Possible_Event = found_sync_Curr.ROLL_INPUT_EVENT;
                                var list_sync_token = found_sync_Curr.list_perfom_token;

                                total_time_1 = 58;
                                Int32 i_perfom = list_sync_token.IndexOf(select_token_for_Sync);

                                if (i_perfom == -1)
                                {
                                    // First arrival of this token: it becomes pending, and its
                                    // list holds every other input id, that is, the inputs still
                                    // to be reached.
                                    list_sync_token.Add(select_token_for_Sync);
                                    Cl_Token zap_token = new Cl_Token();
                                    zap_token.ID_TOKEN = select_token_for_Sync;
                                    zap_token.SPISOK_EVENT = new List<Int64>();

                                    total_time_1 = 59;
                                    foreach (Int64 rec_Event in list_Possible_Event)
                                    {
                                        if (Possible_Event != rec_Event)
                                        {
                                            zap_token.SPISOK_EVENT.Add(rec_Event);
                                        }
                                    }

                                    total_time_1 = 60;
                                    found_sync_Curr.list_token.Add(zap_token);
                                }
                                else
                                {
                                    total_time_1 = 61;
                                    var  found_rec_1 = found_sync_Curr.list_token.Where(ElemTTT => ElemTTT.ID_TOKEN == select_token_for_Sync);
                                    Int64 count_found_rec_1 = found_rec_1.Count();

                                    if (count_found_rec_1 > 0)
                                    {
                                        total_time_1 = 62;
                                        Cl_Token zap = found_sync_Curr.list_token.Where(elem_Token => elem_Token.ID_TOKEN == select_token_for_Sync).First();
                                        List<Int64> spis_temp = zap.SPISOK_EVENT;
                                        // A later arrival removes its own input id. If the same
                                        // token arrives twice through one input, IndexOf gives -1
                                        // and RemoveAt throws ArgumentOutOfRangeException.
                                        Int32 index_event = spis_temp.IndexOf(Possible_Event);
                                        zap.SPISOK_EVENT.RemoveAt(index_event);
                                        total_time_1 = 63;
                                        Int32 count_perfom = zap.SPISOK_EVENT.Count();

                                        if (count_perfom == 0)
                                        {
                                            // No inputs remain, so the token is released. It
                                            // leaves list_perfom_token and continues from the
                                            // synchronizer's first out event in the main plan as a
                                            // kind 6 event at the same time.
                                            total_time_1 = 64;
                                            Int32 indexPerfom_2 = found_sync_Curr.list_perfom_token.IndexOf(select_token_for_Sync);
                                            found_sync_Curr.list_perfom_token.RemoveAt(indexPerfom_2);

                                            total_time_1 = 65;
                                            String sID_Proc_Sync_SSS = Convert.ToString(vibProc_for_Event);
                                            XElement OutEvent = xelement_main.Descendants("event").Where(elem =>
                                                (string)elem.Attribute("idp") == sID_Proc_Sync_SSS && (string)elem.Attribute("type") == "out").First();
                                            String name_Out = OutEvent.Attribute("Name").Value;
                                            String id_Out = OutEvent.Attribute("id").Value;
                                            total_time_1 = 66;
                                            total_time_1 = 67;
                                            ElementEvent zap_Event_7 = new ElementEvent();
                                            zap_Event_7.Id_Role = vibId_Role_Center;
                                            zap_Event_7.Id_Proc = vibProc_for_Event;
                                            zap_Event_7.NameEvent = name_Out;
                                            zap_Event_7.Id_Event = Convert.ToInt64(id_Out);
                                            zap_Event_7.token = vibH;
                                            zap_Event_7.time_event = vibTime;
                                            zap_Event_7.subprocess = vib_subprocess;
                                            zap_Event_7.label_subprocess = vib_label_subprocess;
                                            zap_Event_7.label_calling_subprocess = vib_label_calling_subprocess;
                                            zap_Event_7.kind_event = 6;
                                            // item_resource -999 makes the kind 6 branch skip its
                                            // Free_Center event, since a synchronizer never took a
                                            // slot.
                                            zap_Event_7.item_resource = -999;

                                            SPISOK_EVENT.Add(zap_Event_7);
                                            total_time_1 = 68;
                                            continue;
                                        }
                                    }
                                }
                                total_time_1 = 69;
                                // A synchronizer arrival that does not complete the join only
                                // updates the token state; it neither queues nor takes a slot.
                                continue;
                            }//sync

                            total_time_1 = 70;
                            total_time_1 = 71;
                            // The proc is looked up in the graph of the current context. A type
                            // attribute of "2" marks a bunker and sends the event into the batch
                            // logic.
                            var OutEvent_2 = XElement.Parse(SPISOK_SUBPROCESS.First(graph_cur => graph_cur.Id_Invoke_Subprocess == vib_label_subprocess).XML_GRAPH).Descendants("proc").Where(elemb => (string)elemb.Attribute("id") == Convert.ToString(vibProc_for_Event)).First();
                            String idR_3 = OutEvent_2.Attribute("idRole").Value;
                            String NameRole_4 = OutEvent_2.Attribute("Role").Value;
                            String NameProc_4 = OutEvent_2.Attribute("Name").Value;
                            String str_type = OutEvent_2.Attribute("type").Value;

                            if (str_type == "2")
                            {
                                total_time_1 = 72;
                                // Records the event's arrival at the bunker with kind "70" and
                                // slot -999.
                                zap_2 = new Cl_MODELING_DATA();
                                zap_2.propDATE_TIME = Date_time;
                                zap_2.propID_ROLE = vibId_Role_Center;
                                zap_2.propNAME_ROLE = NameRole_4;

                                zap_2.propITEM_RES = -999;

                                zap_2.propNAME_PROC = NameProc_4;
                                zap_2.propID_PROC = vibProc_for_Event;

                                zap_2.propNAME_EVENT = vibName_for_Event;
                                zap_2.propID_EVENT = vibId_Event;
                                zap_2.propH_KOD = (Int32)vibH;
                                zap_2.propINT_TIME = vibTime;
                                total_time_1 = 73;
                                zap_2.propKIND_EVENT = "70";
                                total_time_1 = 74;
                                WriteBD.INSERT_MODELING_DATA(connectionString, zap_2);
                                zap_2 = null;
                                
                                total_time_1 = 75;
                                ElementEvent zap_Event_2 = new ElementEvent();
                                zap_Event_2.Id_Role = vibId_Role_Center;
                                zap_Event_2.Id_Proc = vibProc_for_Event;
                                zap_Event_2.NameEvent = vibName_for_Event;
                                zap_Event_2.Id_Event = vibId_Event;
                                zap_Event_2.token = vibH;
                                zap_Event_2.time_event = vibTime;
                                zap_Event_2.subprocess = vib_subprocess;
                                zap_Event_2.label_subprocess = vib_label_subprocess;
                                zap_Event_2.label_calling_subprocess = vib_label_calling_subprocess;
                                total_time_1 = 76;
                                zap_Event_2.kind_event = vib_kind_event;
                                zap_Event_2.item_resource = -999;
                                // In this method SPISOK_BUNKER is filled only by the setup loop
                                // over the main plan. When no bunker matches, found_B is null and
                                // reading NUMBER_ORDER_COLLECT throws NullReferenceException.
                                Cl_BUNKER found_B = SPISOK_BUNKER.FirstOrDefault(find_B => find_B.ID_PROC_BUNKER == vibProc_for_Event);
                                
                                /**********BLOCK*******/
                                total_time_1 = 77;
                                // A copy of the event is parked in the bunker work list, and the
                                // parked count for this proc is then compared with the batch size.
                                Cl_BUNKER_WORK zap_BUNKER_WORK = new Cl_BUNKER_WORK();
                                zap_BUNKER_WORK.ID_PROC_BUNKER = vibProc_for_Event;
                                zap_BUNKER_WORK.EVENT_BUNKER = zap_Event_2;
                                SPISOK_BUNKER_WORK.Add(zap_BUNKER_WORK);
                                total_time_1 = 78;
                                var found_zap_BUNKER_WORK = SPISOK_BUNKER_WORK.Where(bunk => bunk.ID_PROC_BUNKER == vibProc_for_Event);
                                total_time_1 = 79;
                                List<Cl_BUNKER_WORK> listFZBW = found_zap_BUNKER_WORK.ToList();
                                total_time_1 = 80;
                                Int32 len_BUNKER_WORK = listFZBW.Count();
                                Int32 N_order = found_B.NUMBER_ORDER_COLLECT;
                                zap_Event_2 = null;
                                total_time_1 = 81;
                                // Equality releases a batch. With NUMBER_ORDER_COLLECT 3, the
                                // first two events only park, and the third triggers processing.
                                // The parked entries are removed afterwards on both paths, so the
                                // next batch counts from zero again.
                                if (len_BUNKER_WORK == N_order)
                                {
                                    total_time_1 = 83;
                                    Int32 time_Q = vibTime;
                                    List<ElementEvent> seriesEvent = new List<ElementEvent>();
                                    // Writes one "72" row per parked event, each stamped with the
                                    // time of the event that completed the batch rather than its
                                    // own arrival time.
                                    foreach (Cl_BUNKER_WORK recBWR in listFZBW)
                                    {
                                        seriesEvent.Add(recBWR.EVENT_BUNKER);
                                    }
                                    foreach (ElementEvent recEV in seriesEvent)
                                    {
                                        String Id_Proc_BUNKER_TR = recEV.Id_Proc.ToString();
                                        // First throws InvalidOperationException when the proc id
                                        // is absent from the main plan.
                                        var OutEvent_3 = xelement_main.Descendants("proc").Where(elembtr => (string)elembtr.Attribute("id") == Id_Proc_BUNKER_TR).First();
                                        String nameRole_e = OutEvent_3.Attribute("Role").Value;
                                        String nameProc_e = OutEvent_3.Attribute("Name").Value;
                                        Cl_MODELING_DATA zap_BBB = new Cl_MODELING_DATA();
                                        zap_BBB.propDATE_TIME = Date_time;
                                        zap_BBB.propID_ROLE = recEV.Id_Role;
                                        zap_BBB.propNAME_ROLE = nameRole_e;

                                        zap_BBB.propITEM_RES = recEV.item_resource;

                                        zap_BBB.propNAME_PROC = nameProc_e;
                                        zap_BBB.propID_PROC = recEV.Id_Proc;

                                        zap_BBB.propNAME_EVENT = recEV.NameEvent;
                                        zap_BBB.propID_EVENT = recEV.Id_Event;
                                        zap_BBB.propH_KOD = (Int32)recEV.token;
                                        zap_BBB.propINT_TIME = time_Q;
                                        total_time_1 = 73;
                                        zap_BBB.propKIND_EVENT = "72";
                                        total_time_1 = 74;
                                        WriteBD.INSERT_MODELING_DATA(connectionString, zap_BBB);
                                        zap_BBB = null;

                                    }
                                    seriesEvent = null;

                                    String ID_Proc_Bunker_WR_write = Convert.ToString(vibProc_for_Event);

                                    Int64 ID_Proc_BunkerW = vibProc_for_Event;

                                    total_time_1 = 85;
                                    // The bunker proc's role and names come from the main plan,
                                    // and that role's Center supplies the slot used for batch
                                    // processing.
                                    var proceed_proc_vvvvvi = xelement_main.Descendants("proc").Where(elemA1 => (string)elemA1.Attribute("id") == Convert.ToString(vibProc_for_Event)).First();
                                    total_time_1 = 86;
                                    String idR_888888 = proceed_proc_vvvvvi.Attribute("idRole").Value;
                                    String NameRole_888888 = proceed_proc_vvvvvi.Attribute("Role").Value;
                                    String NameProc_888888 = proceed_proc_vvvvvi.Attribute("Name").Value;

                                    total_time_1 = 87;
                                    Int64 Id_Role_Center_for_BunkerW = Convert.ToInt64(idR_888888);
                                    Int32 idx_Q = 0;
                                    total_time_1 = 88;
                                    Center find_CR_2 = SPISOK_CENTER.FirstOrDefault(find_CR => find_CR.ID_ROLE == Id_Role_Center_for_BunkerW);
                                    total_time_1 = 89;
                                    // CheckBusyCenterRole returns -1 when the role has no free
                                    // slot. The two branches below handle -1 and values above -1.
                                    Int32 time_free_Center_Bunker = Cl_MODEL_WITH_SUBPROCESS_BUNKER.
                                        CheckBusyCenterRole(SPISOK_CENTER, Id_Role_Center_for_BunkerW);

                                    total_time_1 = 90;
                                    if (time_free_Center_Bunker == -1)
                                    {
                                        total_time_1 = 91;
                                        // The role is busy, so the whole batch waits as a single
                                        // queue item. Its Id_Event and token are -555555, and its
                                        // NameEvent is a fresh 32-hex-digit GUID in "N" format
                                        // that keys the parked batch in SPISOK_BUNKER_QUEUE.
                                        Guid guid_central = Guid.NewGuid();
                                        String guid_String = guid_central.ToString("N");
                                        total_time_1 = 92;
                                        Int32 time_generated_event = vibTime;
                                        Event_from_queue zap_queue_1 = new Event_from_queue();
                                        zap_queue_1.Id_Role = Id_Role_Center_for_BunkerW;
                                        zap_queue_1.Id_Proc = ID_Proc_BunkerW;
                                        zap_queue_1.Id_Event = -555555;
                                        zap_queue_1.NameEvent = guid_String;
                                        zap_queue_1.token = -555555;
                                        zap_queue_1.time_event = time_generated_event;
                                        zap_queue_1.subprocess = vib_subprocess;
                                        zap_queue_1.label_subprocess = vib_label_subprocess;
                                        zap_queue_1.label_calling_subprocess = vib_label_calling_subprocess;
                                        zap_queue_1.kind_event = 50;
                                        zap_queue_1.item_resource = -1;
                                        // found_CP is null when the bunker proc has no
                                        // proc-to-role record, and reading priority_proc then
                                        // throws.
                                        Cl_Proc_Center found_CP = SPISOK_PROC_CENTER.FirstOrDefault(find_CP => find_CP.ID_PROC == ID_Proc_BunkerW);
                                        Int32 priority_p = found_CP.priority_proc;
                                        zap_queue_1.priority_proc = priority_p;
                                        total_time_1 = 93;

                                        // spisok_Q copies the queue before the marker is added,
                                        // and the batch's events are appended to the copy with
                                        // priority 0. The time-line row therefore lists the
                                        // existing waiters plus the batch members, while its queue
                                        // length counts the real queue including the marker.
                                        List<Event_from_queue> spisok_Q = new List<Event_from_queue>(find_CR_2.queue_center);
                                        find_CR_2.queue_center.Add(zap_queue_1);
                                        List<ElementEvent> Spisok_collect_events = new List<ElementEvent>();

                                        total_time_1 = 94;
                                        Cl_BUNKER_QUEUE zap_BQ = new Cl_BUNKER_QUEUE();
                                        zap_BQ.GUID_Val = guid_String;
                                        zap_BQ.list_COLLECT_EVENT = new List<ElementEvent>();

                                        total_time_1 = 95;
                                        var found_events_2 = SPISOK_BUNKER_WORK.Where(bunkV => bunkV.ID_PROC_BUNKER == vibProc_for_Event);

                                        total_time_1 = 96;
                                        List<Cl_BUNKER_WORK> list_E_2 = found_events_2.ToList();
                                        foreach (Cl_BUNKER_WORK r_EV in list_E_2)
                                        {
                                            zap_BQ.list_COLLECT_EVENT.Add(r_EV.EVENT_BUNKER);
                                            Spisok_collect_events.Add(r_EV.EVENT_BUNKER);
                                        }
                                        total_time_1 = 97;

                                        SPISOK_BUNKER_QUEUE.Add(zap_BQ);

                                        total_time_1 = 98;
                                        // The parked entries now live in the GUID record, so they
                                        // are cleared from the work list for the next batch.
                                        SPISOK_BUNKER_WORK.RemoveAll(xb => xb.ID_PROC_BUNKER == vibProc_for_Event);
                                        total_time_1 = 99;

                                        Int32 res_count_busy_1 = find_CR_2.queue_center.Count;
                                        Int32 count_used_res_2 = 0;

                                        for (Int32 i_cc = 0, j_cf = find_CR_2.count_resource; i_cc < find_CR_2.count_resource; i_cc++)
                                        {

                                            Int32 r_res = find_CR_2.resources[i_cc];
                                            if (r_res == 1)
                                            {
                                                count_used_res_2 = count_used_res_2 + 1;
                                            }

                                        }


                                        total_time_1 = 100;

                                        foreach (ElementEvent recZQ in zap_BQ.list_COLLECT_EVENT)
                                        {
                                            Event_from_queue val_q = new Event_from_queue();

                                            val_q.Id_Role = recZQ.Id_Role;
                                            val_q.Id_Proc = recZQ.Id_Proc;
                                            val_q.NameEvent = recZQ.NameEvent;
                                            val_q.Id_Event = recZQ.Id_Event;
                                            val_q.token = recZQ.token;
                                            val_q.time_event = recZQ.time_event;
                                            val_q.subprocess = recZQ.subprocess;
                                            val_q.label_subprocess = recZQ.label_subprocess;
                                            val_q.label_calling_subprocess = recZQ.label_calling_subprocess;
                                            val_q.kind_event = recZQ.kind_event;
                                            val_q.item_resource = recZQ.item_resource;
                                            val_q.priority_proc = 0;

                                            spisok_Q.Add(val_q);
                                        }


                                        /* таблица Q */
                                        String line_q_max = Cl_SerializeQueue.SerializeQueue_to_String(spisok_Q);
                                        // Time-line row for the role at the batch time, with the
                                        // busy slot count, the queue length and the serialized
                                        // queue view built above.
                                        WriteBD.INSERT_MODELING_TIME_LINE(connectionString, Date_time, time_Q,
                                Id_Role_Center_for_BunkerW, count_used_res_2, res_count_busy_1, line_q_max);
                                        /* таблица Q */

                                        total_time_1 = 101;
                                        // Receives the batch's events, the main plan and the batch
                                        // time once the time-line row is written.
                                        Cl_MODEL_WITH_SUBPROCESS_DOP.BLOCK_WRITE_MESSAGE_ENTER_TO_QUEUE_FOR_BUNKER(connectionString,
                                 Date_time, ID_Proc_Bunker_WR_write, Spisok_collect_events, xelement_main, time_Q);



                                        Spisok_collect_events = null;
                                        total_time_1 = 104;

                                        // The batch resumes in the -4 branch when a slot of this
                                        // role is released and the marker reaches the head of the
                                        // queue.
                                        continue;
                                   }



                                    total_time_1 = 105;//no block 
                                    // r_1 becomes the first slot whose state is 0. It stays -1 if
                                    // none is found, and the assignment below then throws
                                    // IndexOutOfRangeException.
                                    Int32 r_1 = -1;
                                    total_time_1 = 106;
                                    if (time_free_Center_Bunker > -1)//проверка на заняасность ресурса при обработке блока 
                                    {
                                        total_time_1 = 107;


                                        Int32 count_r = find_CR_2.count_resource;
                                        String Name_role_r = find_CR_2.NAME_ROLE;
                                        total_time_1 = 108;
                                        for (Int32 j = 0; j < count_r; j++)
                                        {
                                            Int32 r_res = find_CR_2.resources[j];
                                            if (r_res == 0)
                                            {
                                                r_1 = j;
                                                break;
                                            }
                                        }
                                        total_time_1 = 109;
                                        find_CR_2.resources[r_1] = 1;
                                        total_time_1 = 110;
                                        Int64 vibId_Role_Center_4 = find_CR_2.ID_ROLE;
                                        Int32 res_count_busy = find_CR_2.queue_center.Count;
                                        Int32 count_used_res = 0;
                                        for (Int32 i_c = 0, j_f = find_CR_2.count_resource; i_c < find_CR_2.count_resource; i_c++)
                                        {

                                            Int32 r_res = find_CR_2.resources[i_c];
                                            if (r_res == 1)
                                            {
                                                count_used_res = count_used_res + 1;
                                            }

                                        }
                                        total_time_1 = 111;
                                        Cl_MODEL_AUXILIARY.Get_free_resurce(find_CR_2);

                                        total_time_1 = 112;
                                        /* таблица Q */

                                        String line_q = Cl_SerializeQueue.SerializeQueue_to_String(find_CR_2.queue_center);
                                          
                                        // The slot count and queue length were measured just after
                                        // the slot was taken, before Get_free_resurce was called.
                                        WriteBD.INSERT_MODELING_TIME_LINE
                                 (connectionString, Date_time, vibTime, vibId_Role_Center_4, count_used_res, res_count_busy, line_q);
                                        total_time_1 = 113;
                                        total_time_1 = 114;
                                        // A row of kind -5 with the marker id -555555 records that
                                        // the batch starts processing on slot r_1.
                                        Cl_MODELING_DATA zap = new Cl_MODELING_DATA();
                                        total_time_1 = 94;
                                        zap.propDATE_TIME = Date_time;
                                        zap.propID_ROLE = Id_Role_Center_for_BunkerW;
                                        zap.propNAME_ROLE = NameRole_888888;
                                        zap.propITEM_RES = r_1;

                                        zap.propNAME_PROC = NameProc_888888;
                                        zap.propID_PROC = ID_Proc_BunkerW;

                                        zap.propNAME_EVENT = "Обработка группировки";
                                        zap.propID_EVENT = -555555;
                                        zap.propH_KOD = -555555;
                                        zap.propINT_TIME = time_Q;
                                        zap.propKIND_EVENT = Convert.ToString((-5));
                                        total_time_1 = 115;
                                        WriteBD.INSERT_MODELING_DATA(connectionString, zap);
                                        zap = null;
                                        total_time_1 = 116;
                                        //Ргрупп обработка
                                        total_time_1 = 117;
                                        Cl_BUNKER found_BPe = SPISOK_BUNKER.FirstOrDefault(find_BPe => find_BPe.ID_PROC_BUNKER == vibProc_for_Event);
                                        Int32 min_Time = found_BPe.minTime;
                                        Int32 max_Time = found_BPe.maxTime;

                                        total_time_1 = 118;
                                        List<ElementEvent> SPISOK_collect_events_min = new List<ElementEvent>();
                                        // The parked events are read before the RemoveAll below;
                                        // reversing those two steps would hand the batch procedure
                                        // an empty list.
                                        var found_events_25 = SPISOK_BUNKER_WORK.Where(bunkPer => bunkPer.ID_PROC_BUNKER == vibProc_for_Event);
                                        total_time_1 = 119;
                                        foreach (Cl_BUNKER_WORK rF25 in found_events_25)
                                        {
                                            SPISOK_collect_events_min.Add(rF25.EVENT_BUNKER);
                                        }
                                        total_time_1 = 120;
                                        String ID_Proc_for_bunk_wr = Convert.ToString(vibProc_for_Event);
                                        total_time_1 = 121;
                                        // Processes the batch on slot r_1 using min_Time and
                                        // max_Time. It returns the follow-up events, which join
                                        // the main list, and sets idx_Q by ref; idx_Q becomes the
                                        // time of the slot release.
                                        List<ElementEvent> massOut1 = Cl_MODEL_WITH_SUBPROCESS_DOP.BLOCK_PERFORM_PROCEDURE_FOR_BUNKER
                (connectionString, Date_time, min_Time, max_Time, ID_Proc_for_bunk_wr,
                SPISOK_collect_events_min, r_1, SPISOK_CENTER, xelement_main, time_Q, ref idx_Q);
                                        SPISOK_EVENT.AddRange(massOut1);
                                        Int64 idBUNKER_1 = Cl_MODEL_WITH_SUBPROCESS_DOP.GET_ID_BO_BUNKER(connectionString, ID_Proc_BunkerW);
                                        Int32 time_len_Object = massOut1.Count();
                                        Int32 time_idx_Object = 1;
                                        // Writes one resource row per output token, each passed
                                        // the index 1 and the output count.
                                        foreach (ElementEvent eR_DE in massOut1)
                                        {
                                            Int64 idTOKEN_1 = eR_DE.token;
                                            Cl_OBJECT_OPERATION.SAVE_RESOURCE_FOR_OPERATION_TO_RUN(connectionString, Date_time,
                                                ID_Proc_BunkerW, idBUNKER_1, idTOKEN_1, time_idx_Object, time_len_Object);
                                        }
                                        total_time_1 = 122;
                                        massOut1 = null;
                                        found_events_25 = null;
                                        SPISOK_collect_events_min = null;
                                        total_time_1 = 123;
                                        SPISOK_BUNKER_WORK.RemoveAll(xb1 => xb1.ID_PROC_BUNKER == vibProc_for_Event);
                                        total_time_1 = 124;
                                        total_time_1 = 125;
                                        // A Free_Center event (kind -4) at time idx_Q carries slot
                                        // r_1, so the -4 branch frees that slot then and may hand
                                        // it to the next waiter.
                                        ElementEvent zap_Event1 = new ElementEvent();
                                        zap_Event1.Id_Role = Id_Role_Center_for_BunkerW;
                                        zap_Event1.Id_Proc = ID_Proc_BunkerW;
                                        zap_Event1.NameEvent = "Free_Center";
                                        zap_Event1.Id_Event = -555555;
                                        zap_Event1.token = -55555;
                                        zap_Event1.time_event = idx_Q;
                                        zap_Event1.subprocess = vib_subprocess;
                                        zap_Event1.label_subprocess = vib_label_subprocess;
                                        zap_Event1.label_calling_subprocess = vib_label_calling_subprocess;
                                        zap_Event1.kind_event = -4;
                                        zap_Event1.item_resource = r_1;
                                        total_time_1 = 126;
                                        SPISOK_EVENT.Add(zap_Event1);
                                        continue;
                                    }

                                }// блочная обработка завершается
                                else
                                {
                                    // The batch is not full yet, so the event stays parked and
                                    // nothing more happens to it now.
                                    total_time_1 = 127;
                                    continue;
                                }

                            }

                            total_time_1 = 128;
                            // For subprocess events, a role met for the first time is added
                            // through ChangeListCenter and recorded in CenterCheck, using the same
                            // whole-id test as the setup loop.
                            if (vib_subprocess > 0)
                            {
                                String str_Id_Role_Center = Convert.ToString(vibId_Role_Center);
                                Int32 i_Center_sp = ("=" + CenterCheck).IndexOf("=" + str_Id_Role_Center + "=");
                                if (i_Center_sp == -1)
                                {
                                    CenterCheck = CenterCheck + str_Id_Role_Center + "=";
                                    Cl_MODEL_CHANGE_LIST my_2 = new Cl_MODEL_CHANGE_LIST();
                                    my_2.ChangeListCenter(connectionString, vibProc_for_Event, vib_subprocess, ref SPISOK_CENTER);
                                    my_2 = null;
                                }
                            }
                            total_time_1 = 129;
                            Int32 sign_busy = 0;
                            total_time_1 = 130;
                            Int32 free_resource = -1;
                            Center found_Center = SPISOK_CENTER.FirstOrDefault(find_CR => find_CR.ID_ROLE == vibId_Role_Center);
                            // verify_busy_resource yields a free slot index, or -1, which marks
                            // the role as busy.
                            free_resource = CLASS_MISC_FUNC.verify_busy_resource(found_Center);
                            if (free_resource == -1)
                            {
                                sign_busy = 1;
                            }
                            total_time_1 = 134;
                            // All slots are busy. The event is queued as kind 50 with its proc's
                            // priority, a time-line row shows the queue including it, and a "50"
                            // row is written; it resumes only from the -4 branch.
                            if (sign_busy == 1)
                            {
                                total_time_1 = 135;
                                Event_from_queue zap_queue_2 = new Event_from_queue();
                                zap_queue_2.Id_Role = vibId_Role_Center;
                                zap_queue_2.Id_Proc = vibProc_for_Event;
                                zap_queue_2.Id_Event = vibId_Event;
                                zap_queue_2.NameEvent = vibName_for_Event;
                                zap_queue_2.token = vibH;
                                zap_queue_2.time_event = vibTime;
                                zap_queue_2.subprocess = vib_subprocess;
                                zap_queue_2.label_subprocess = vib_label_subprocess;
                                zap_queue_2.label_calling_subprocess = vib_label_calling_subprocess;
                                zap_queue_2.kind_event = 50;
                                zap_queue_2.item_resource = -1;
                                total_time_1 = 136;
                                // found_BP is null for procs without a proc-to-role record, and
                                // reading priority_proc then throws.
                                Cl_Proc_Center found_BP = SPISOK_PROC_CENTER.FirstOrDefault(find_BP => find_BP.ID_PROC == vibProc_for_Event);
                                Int32 priority_BP = found_BP.priority_proc;
                                String name_Role_BP = found_BP.NAME_ROLE;
                                String name_Proc_BP = found_BP.NAME_PROC;
                                zap_queue_2.priority_proc = priority_BP;
                                found_Center.queue_center.Add(zap_queue_2);
                                total_time_1 = 137;
                                Int32 len_queue_busy = found_Center.queue_center.Count;
                                Int32 count_used_busy = 0;
                                for (Int32 i_b = 0, j_b = found_Center.count_resource; i_b < found_Center.count_resource; i_b++)
                                {
                                    Int32 r_state = found_Center.resources[i_b];
                                    if (r_state == 1)
                                    {
                                        count_used_busy = count_used_busy + 1;
                                    }
                                }
                                String line_q_busy = Cl_SerializeQueue.SerializeQueue_to_String(found_Center.queue_center);
                                total_time_1 = 138;
                                WriteBD.INSERT_MODELING_TIME_LINE
                 (connectionString, Date_time, vibTime, vibId_Role_Center, count_used_busy, len_queue_busy, line_q_busy);
                                total_time_1 = 139;
                                zap_2 = new Cl_MODELING_DATA();
                                total_time_1 = 141;
                                zap_2.propDATE_TIME = Date_time;
                                zap_2.propID_ROLE = vibId_Role_Center;
                                zap_2.propNAME_ROLE = name_Role_BP;
                                zap_2.propITEM_RES = SIGN_N;

                                zap_2.propNAME_PROC = name_Proc_BP;
                                zap_2.propID_PROC = vibProc_for_Event;

                                zap_2.propNAME_EVENT = vibName_for_Event;
                                zap_2.propID_EVENT = vibId_Event;
                                zap_2.propH_KOD = (Int32)vibH;
                                zap_2.propINT_TIME = vibTime;
                                zap_2.propKIND_EVENT = "50";
                                total_time_1 = 142;
                                WriteBD.INSERT_MODELING_DATA(connectionString, zap_2);
                                zap_2 = null;
                                total_time_1 = 143;
                                continue;
                            }
                            total_time_1 = 144;
                            if (sign_busy == 0)
                            {
                                // A slot is free: it is taken at once, the work's duration comes
                                // from Get_Runtime_Proc, and the end event (kind 6) is scheduled
                                // on the same slot.
                                total_time_1 = 145;
                                found_Center.resources[free_resource] = 1;
                                total_time_1 = 146;
                                Int64 id_Role_take = found_Center.ID_ROLE;
                                Int32 len_queue_take = found_Center.queue_center.Count;
                                Int32 count_used_take = 0;
                                for (Int32 i_t = 0, j_t = found_Center.count_resource; i_t < found_Center.count_resource; i_t++)
                                {
                                    Int32 r_state = found_Center.resources[i_t];
                                    if (r_state == 1)
                                    {
                                        count_used_take = count_used_take + 1;
                                    }
                                }
                                total_time_1 = 147;
                                Cl_MODEL_AUXILIARY.Get_free_resurce(found_Center);
                                String line_q_take = Cl_SerializeQueue.SerializeQueue_to_String(found_Center.queue_center);
                                WriteBD.INSERT_MODELING_TIME_LINE
                 (connectionString, Date_time, vibTime, id_Role_take, count_used_take, len_queue_take, line_q_take);
                                total_time_1 = 148;
                                total_time_1 = 150;
                                zap_2 = new Cl_MODELING_DATA();
                                Cl_Proc_Center found_ZR = SPISOK_PROC_CENTER.FirstOrDefault(find_ZR => find_ZR.ID_PROC == vibProc_for_Event);
                                String name_Role_ZR = found_ZR.NAME_ROLE;
                                String name_Proc_ZR = found_ZR.NAME_PROC;
                                total_time_1 = 151;
                                zap_2.propDATE_TIME = Date_time;
                                zap_2.propID_ROLE = vibId_Role_Center;
                                zap_2.propNAME_ROLE = name_Role_ZR;
                                zap_2.propITEM_RES = SIGN_N;

                                zap_2.propNAME_PROC = name_Proc_ZR;
                                zap_2.propID_PROC = vibProc_for_Event;

                                zap_2.propNAME_EVENT = vibName_for_Event;
                                zap_2.propID_EVENT = vibId_Event;
                                zap_2.propH_KOD = (Int32)vibH;
                                zap_2.propINT_TIME = vibTime;
                                zap_2.propKIND_EVENT = "-5";
                                total_time_1 = 152;
                                WriteBD.INSERT_MODELING_DATA(connectionString, zap_2);
                                zap_2 = null;
                                total_time_1 = 153;
                                String line_run_time = "";
                                //выполнение процедуры
                                total_time_1 = 154;
                                line_run_time = Cl_RUN_TIME_PROC.Get_Runtime_Proc(connectionString, Date_time, vibH, vibProc_for_Event, vibId_Event, vibTime);
                                total_time_1 = 155;
                                String[] mass_run = line_run_time.Split('=');
                                String run_defVal = mass_run[0];
                                String run_Id_Event = mass_run[1];
                                String run_increm = mass_run[2];
                                Int64 id_Event_for_name = Convert.ToInt64(run_Id_Event);
                                Double defVal_run = Convert.ToDouble(run_defVal);
                                Double increm_run = Convert.ToDouble(run_increm);
                                total_time_1 = 156;
                                // The id is converted through Int32, so ids beyond the Int32 range
                                // throw OverflowException.
                                Int64 val_Id_Event_run = Convert.ToInt32(run_Id_Event);
                                Double round_defVal_run = Math.Round(defVal_run);
                                Int32 time_run = Convert.ToInt32(round_defVal_run);
                                Double over_increm_run = defVal_run - increm_run;
                                Double round_over_run = Math.Round(over_increm_run);
                                Int32 over_time_run = Convert.ToInt32(round_over_run);
                                Int32 count_time_event_run = vibTime + time_run;
                                total_time_1 = 157;
                                String name_Event_run = "";
                                total_time_1 = 158;
                                // The name of the next event comes from the main or the subprocess
                                // lookup, chosen by label_subprocess.
                                if (vib_label_subprocess == 0)
                                {
                                    name_Event_run = CL_GRAPH_PROC.GetNameEvent(connectionString, vibProc_for_Event, id_Event_for_name);
                                }
                                else
                                {
                                    name_Event_run = CL_GRAPH_PROC.GetNameEventSubprocess(connectionString, vibProc_for_Event, id_Event_for_name);
                                }
                                total_time_1 = 159;
                                ElementEvent zap_Event_run = new ElementEvent();
                                zap_Event_run.Id_Role = vibId_Role_Center;
                                zap_Event_run.Id_Proc = vibProc_for_Event;
                                zap_Event_run.NameEvent = name_Event_run;
                                zap_Event_run.Id_Event = val_Id_Event_run;
                                zap_Event_run.token = vibH;
                                zap_Event_run.time_event = count_time_event_run;
                                zap_Event_run.subprocess = vib_subprocess;
                                zap_Event_run.label_subprocess = vib_label_subprocess;
                                zap_Event_run.label_calling_subprocess = vib_label_calling_subprocess;
                                // The end event keeps the slot index, so its kind 6 handling can
                                // release exactly that slot.
                                zap_Event_run.kind_event = 6;
                                zap_Event_run.item_resource = free_resource;
                                SPISOK_EVENT.Add(zap_Event_run);
                                total_time_1 = 160;
                                Cl_Proc_Center found_V6 = SPISOK_PROC_CENTER.FirstOrDefault(find_V6 => find_V6.ID_PROC == vibProc_for_Event);
                                String name_Role_V6 = found_V6.NAME_ROLE;
                                String name_Proc_V6 = found_V6.NAME_PROC;
                                total_time_1 = 161;
                                zap_2 = new Cl_MODELING_DATA();
                                zap_2.propDATE_TIME = Date_time;
                                zap_2.propID_ROLE = vibId_Role_Center;
                                zap_2.propNAME_ROLE = name_Role_V6;
                                zap_2.propITEM_RES = free_resource;

                                zap_2.propNAME_PROC = name_Proc_V6;
                                zap_2.propID_PROC = vibProc_for_Event;

                                zap_2.propNAME_EVENT = name_Event_run;
                                zap_2.propID_EVENT = val_Id_Event_run;
                                zap_2.propH_KOD = (Int32)vibH;
                                // The Perfom row is stamped with the rounded difference duration -
                                // increment, not with a clock time.
                                zap_2.propINT_TIME = over_time_run;
                                zap_2.propKIND_EVENT = "Perfom";
                                total_time_1 = 162;
                                WriteBD.INSERT_MODELING_DATA(connectionString, zap_2);
                                zap_2 = null;
                                total_time_1 = 163;
                                Center found_CR_free = SPISOK_CENTER.FirstOrDefault(find_CR => find_CR.ID_ROLE == vibId_Role_Center);
                                Cl_MODEL_AUXILIARY.Get_free_resurce(found_CR_free);
                                zap_2 = new Cl_MODELING_DATA();
                                Cl_Proc_Center found_FW = SPISOK_PROC_CENTER.FirstOrDefault(find_FW => find_FW.ID_PROC == vibProc_for_Event);
                                String name_Role_FW = found_FW.NAME_ROLE;
                                String name_Proc_FW = found_FW.NAME_PROC;
                                total_time_1 = 164;
                                zap_2.propDATE_TIME = Date_time;
                                zap_2.propID_ROLE = vibId_Role_Center;
                                zap_2.propNAME_ROLE = name_Role_FW;
                                zap_2.propITEM_RES = SIGN_N;

                                zap_2.propNAME_PROC = name_Proc_FW;
                                zap_2.propID_PROC = vibProc_for_Event;

                                zap_2.propNAME_EVENT = vibName_for_Event;
                                zap_2.propID_EVENT = vibId_Event;
                                zap_2.propH_KOD = (Int32)vibH;
                                zap_2.propINT_TIME = vibTime;
                                // A row of kind "60" at the start time ends the set of rows
                                // written for an event that took a slot directly.
                                zap_2.propKIND_EVENT = "60";
                                total_time_1 = 165;
                                WriteBD.INSERT_MODELING_DATA(connectionString, zap_2);
                                zap_2 = null;
                                continue;
                            }
                        }
                        total_time_1 = 166;
                        total_time_1 = 167;
                        // Kind 6 ends work on a proc. It releases the slot if one is held, then
                        // routes the token either within the current graph by event name or back
                        // to the calling graph when a subprocess ends.
                        if (vib_kind_event == 6)//INTERMEDIATE END
                        {
                            // Events that hold a slot schedule a Free_Center (kind -4) at the same
                            // time, while synchronizer outputs carry -999 and skip it. Because
                            // this event is added before the routed events at the same time, the
                            // stable sort handles the release first.
                            if (SIGN_N > -999)
                            {
                                total_time_1 = 168;

                                ElementEvent zap_Event1 = new ElementEvent();
                                zap_Event1.Id_Role = vibId_Role_Center;
                                zap_Event1.Id_Proc = vibProc_for_Event;
                                zap_Event1.NameEvent = "Free_Center";
                                zap_Event1.Id_Event = 0;
                                zap_Event1.token = 0;
                                zap_Event1.time_event = vibTime;
                                zap_Event1.subprocess = vib_subprocess;
                                zap_Event1.label_subprocess = vib_label_subprocess;
                                zap_Event1.label_calling_subprocess = vib_label_calling_subprocess;
                                zap_Event1.kind_event = -4;
                                zap_Event1.item_resource = SIGN_N;
                                total_time_1 = 169;
                                SPISOK_EVENT.Add(zap_Event1);
                            }

                        


                            total_time_1 = 170;

                            //поиск соответствующих входящих событий 
                            CL_GRAF_SUBPROCESS_DIN found_currentSP = SPISOK_SUBPROCESS.FirstOrDefault(find_currentSP => find_currentSP.Id_Invoke_Subprocess == vib_label_subprocess);
                            String currentGraph = found_currentSP.XML_GRAPH;
                            XElement xel_currentGraph = XElement.Parse(currentGraph);

                            total_time_1 = 171;

                            // The token is routed by name: each "in" event in the current graph
                            // whose Name equals the ending event's name gets a copy. One end can
                            // therefore feed several procs, each with the kind from its own kind
                            // attribute.
                            var foundEvents = xel_currentGraph.Descendants("event")
                            .Where(elEven_vxod_curP => (string)elEven_vxod_curP.Attribute("type") == "in" && (string)elEven_vxod_curP.Attribute("Name") == vibName_for_Event);

                          
                            Int32 count_foundEvents = foundEvents.Count();


                            if (count_foundEvents > 0)
                            {
                                total_time_1 = 172;

                                foreach (XElement el in foundEvents)
                                {
                                    total_time_1 = 173;
                                    Int64 idProc = Convert.ToInt64(el.Attribute("idp").Value);
                                    String nameEvent = el.Attribute("Name").Value;
                                    Int64 idEvent = Convert.ToInt64(el.Attribute("id").Value);
                                    Int32 kind = Convert.ToInt32(el.Attribute("kind").Value);
                                    XElement linkNode = el.Parent;
                                    total_time_1 = 174;
                                    String current_id_proc_for_event = el.Attribute("idp").Value;
                                    // The proc is looked up among the in-event's siblings, and
                                    // Single throws unless exactly one matches.
                                    XElement nodeProc_4 = linkNode.Elements("proc").Where(elProc_spCur => (string)elProc_spCur.Attribute("id") == current_id_proc_for_event).Single();
                                    String idRolex = nodeProc_4.Attribute("idRole").Value;
                                    Int64 idRole = Convert.ToInt64(idRolex);

                                    total_time_1 = 175;
                                    ElementEvent FutureEventN = new ElementEvent();
                                    FutureEventN.Id_Role = idRole;
                                    FutureEventN.Id_Proc = idProc;
                                    FutureEventN.NameEvent = nameEvent;
                                    FutureEventN.Id_Event = idEvent;
                                    FutureEventN.token = vibH;
                                    FutureEventN.time_event = vibTime;
                                    FutureEventN.kind_event = kind;
                                    FutureEventN.item_resource = -1;
                                    FutureEventN.subprocess = vib_subprocess;
                                    FutureEventN.label_subprocess = vib_label_subprocess;
                                    FutureEventN.label_calling_subprocess = vib_label_calling_subprocess;
                                    total_time_1 = 176;
                                    SPISOK_EVENT.Add(FutureEventN);

                                }//foreach
                                // A match in the current graph keeps the token in this context, so
                                // the subprocess return search below is skipped.
                                continue;
                            }

                            // по графу процесса теперь(для события-конца подпроцесса)
                            total_time_1 = 177;
                            // With no match, the event may end a subprocess. The caller's graph is
                            // found by label_calling_subprocess, and its events attached to the
                            // calling proc (idp equal to label_subprocess) are checked. For tokens
                            // in the main plan both labels are 0, so the root graph is searched
                            // for events with idp 0; if none exist, the token produces no further
                            // events.
                            CL_GRAF_SUBPROCESS_DIN found_GP = SPISOK_SUBPROCESS.FirstOrDefault(find_GP => find_GP.Id_Invoke_Subprocess == vib_label_calling_subprocess);
                            String graph_12 = found_GP.XML_GRAPH;
                            XElement xel_proc = XElement.Parse(graph_12);
                            String vib_str_label_subprocess = Convert.ToString(vib_label_subprocess);
                            total_time_1 = 178;
                            var foundEvents_12 = xel_proc.Descendants("event").Where(elEvent12 => (string)elEvent12.Attribute("idp") == vib_str_label_subprocess);
                        

                            total_time_1 = 179;
                            foreach (XElement el_12 in foundEvents_12)
                            {
                                Int64 check_id_event_2 = Convert.ToInt64(el_12.Attribute("id").Value);
                                Int64 check_id_proc_2 = Convert.ToInt64(el_12.Attribute("idp").Value);
                                total_time_1 = 180;
                                String check_name_event_2 = el_12.Attribute("Name").Value;
                                String newNameEvent_CheckFinCall = CL_GRAPH_PROC.GetNameEvent(connectionString, check_id_proc_2, check_id_event_2);
                                // Names are expected in the form prefix<->target, so "Done<->Next"
                                // gives the prefix "Done" and the target "Next". A name without
                                // "<->" gives IndexOf -1, and Substring then throws
                                // ArgumentOutOfRangeException.
                                Int32 idx_code = newNameEvent_CheckFinCall.IndexOf("<->");
                                String newNameEvent_CheckFinCall_pref = newNameEvent_CheckFinCall.Substring(0, idx_code);
                                String newNameEventFin= newNameEvent_CheckFinCall.Substring(idx_code + 3);

                                total_time_1 = 181;
                            
                                // When the prefix equals the ending event's name, the token
                                // re-enters the caller at each "in" event named by the target, at
                                // the same time.
                                if (newNameEvent_CheckFinCall_pref == vibName_for_Event)
                                {
                                    total_time_1 = 182;
                                    var foundEvents_vxod_for_to = xel_proc.Descendants("event")
                                .Where(elEven_vxod_to_12 => (string)elEven_vxod_to_12.Attribute("type") == "in" && (string)elEven_vxod_to_12.Attribute("Name") == newNameEventFin);
                                    total_time_1 = 183;
                                    if (foundEvents_vxod_for_to.Count() > 0)
                                    {
                                        foreach (XElement el1 in foundEvents_vxod_for_to)
                                        {
                                            total_time_1 = 184;
                                            Int64 idProc = Convert.ToInt64(el1.Attribute("idp").Value);
                                            String nameEvent = el1.Attribute("Name").Value;
                                            Int64 idEvent = Convert.ToInt64(el1.Attribute("id").Value);
                                            Int32 kind = Convert.ToInt32(el1.Attribute("kind").Value);
                                            XElement linkNode = el1.Parent;
                                            total_time_1 = 185;
                       
                                            String sss_id_proc_for_event = el1.Attribute("idp").Value;
                                            
                                            XElement nodeProc_1 = linkNode.Elements("proc").Where(elProc_sp => (string)elProc_sp.Attribute("id") == sss_id_proc_for_event).Single();
                                            String idRolex = nodeProc_1.Attribute("idRole").Value;
                                            Int64 idRole = Convert.ToInt64(idRolex);
                                            total_time_1 = 186;
                                            ElementEvent FutureEventN = new ElementEvent();
                                            FutureEventN.Id_Role = idRole;
                                            FutureEventN.Id_Proc = idProc;
                                            FutureEventN.NameEvent = nameEvent;
                                            FutureEventN.Id_Event = idEvent;
                                            FutureEventN.token = vibH;
                                            FutureEventN.time_event = vibTime;
                                            FutureEventN.kind_event = kind;
                                            FutureEventN.item_resource = -1;
                                            total_time_1 = 187;
                                            // Returning events take the caller's context: the
                                            // subprocess id from the caller's registry entry (left
                                            // at its default when none is found), label_subprocess
                                            // from the calling label, and the caller's own calling
                                            // label from SPISOK_CALLING_CALLED.
                                            CL_GRAF_SUBPROCESS_DIN spro = SPISOK_SUBPROCESS.FirstOrDefault(el_find_id_process => el_find_id_process.Id_Invoke_Subprocess == vib_label_calling_subprocess);
                                            if (spro != null)
                                            {
                                                FutureEventN.subprocess = spro.Id_Subprocess;
                                            }

                                            FutureEventN.label_subprocess = vib_label_calling_subprocess;
                                            Cl_Calling_Called inRES = SPISOK_CALLING_CALLED.FirstOrDefault(find__call_process => find__call_process.Label_Called_Process == FutureEventN.label_subprocess);

                                            if (inRES != null)
                                            {
                                                FutureEventN.label_calling_subprocess = inRES.Label_Calling_Process;
                                            }
                                            total_time_1 = 188;
                                            SPISOK_EVENT.Add(FutureEventN);
                                        }//foreach
                                    }
                                      
                                    total_time_1 = 189;
                                }// если совпадают наименования события в /*вызывающем и вызываемом графе*/
                            }
                            // The kind 6 branch continues on both of its exits, so it never
                            // reaches the -4 test.
                            continue;
                        }
                        total_time_1 = 190;
                        total_time_1 = 191;

                        // Kind -4 releases slot SIGN_N of the event's role and, if anything waits,
                        // passes that same slot to the first queued item.
                        if (vib_kind_event == -4)
                        {
                            {
                                Int32 timing = vibTime;
                                Int64 Id_Role_Center__4 = vibId_Role_Center;
                                Int64 GUIDQ = 0;
                                String guid_record_item_list = "no";
                                total_time_1 = 192;
                                Center find_CR_q = SPISOK_CENTER.FirstOrDefault(find_FWC => find_FWC.ID_ROLE == Id_Role_Center__4);
                                total_time_1 = 193;
                                // SIGN_N must be a valid slot index here; a value of -1 or -999
                                // makes this line throw IndexOutOfRangeException.
                                find_CR_q.resources[SIGN_N] = 0;

                                Int32 res_count_busy = 0;
                                Int32 count_RES = find_CR_q.count_resource;

                                for (Int32 i_c = 0, j_f = count_RES; i_c < count_RES; i_c++)
                                {

                                    Int32 r_res = find_CR_q.resources[i_c];
                                    if (r_res == 1)
                                    {
                                        res_count_busy = res_count_busy + 1;
                                    }

                                }
                                

                                Int32 len = find_CR_q.queue_center.Count;

                                total_time_1 = 194;

                                // Time-line row just after the release, counting the busy slots
                                // without this one and the queue length before anything is taken.
                                String line_q = Cl_SerializeQueue.SerializeQueue_to_String(find_CR_q.queue_center);
                                WriteBD.INSERT_MODELING_TIME_LINE
                  (connectionString, Date_time, timing, Id_Role_Center__4, res_count_busy, len, line_q);

                                total_time_1 = 195;
                                Int32 q_count_avv = find_CR_q.queue_center.Count;
                                if (q_count_avv > 0)
                                {
                                    // The queue is ordered by ascending priority_proc, and the
                                    // stable sort keeps arrival order among equal priorities.
                                    // Priorities [3, 1a, 1b] become [1a, 1b, 3], so 1a is served.
                                    find_CR_q.queue_center = find_CR_q.queue_center.OrderBy(x => x.priority_proc).ToList();
                                                     
                                    Event_from_queue receive_item = find_CR_q.queue_center[0];
                                    find_CR_q.queue_center.RemoveAt(0);
                                    total_time_1 = 196;
                                    // The queued item's fields overwrite the event locals. vibTime
                                    // keeps the release time, so queued work starts when the slot
                                    // frees, not at its queue time.
                                    vibId_Role_Center = receive_item.Id_Role;
                                    vibProc_for_Event = receive_item.Id_Proc;
                                    H_kod = receive_item.token;

                                    vibId_Event = receive_item.Id_Event;
                                    // Id_Event -555555 is the value set on batch queue items in
                                    // the bunker branch, so GUIDQ 1 selects batch processing.
                                    if (vibId_Event == -555555)
                                    {
                                        GUIDQ = 1;
                                    }
                                    else
                                    {
                                        GUIDQ = 0;
                                    }
                                    guid_record_item_list = receive_item.NameEvent;
                                    vibName_for_Event = receive_item.NameEvent;
                                    vib_subprocess = receive_item.subprocess;
                                    vib_label_subprocess = receive_item.label_subprocess;
                                    vib_label_calling_subprocess = receive_item.label_calling_subprocess;
                                    vib_kind_event = receive_item.kind_event;

                                    /* нормализация вызывающего подпроцесса*/
                                    if (vib_label_subprocess != 0)
                                    {
                                        String Name_Prt_vib_label_subprocess = Cl_SUBPROCESS_DOP.GetNameSubprocess(connectionString, vib_subprocess);
                                    }
                                    total_time_1 = 197;

                                    total_time_1 = 198;
                                    // The slot is marked taken again at once, so the second
                                    // time-line row counts it as busy for the item just served.
                                    find_CR_q.resources[SIGN_N] = 1;
                                    res_count_busy = 0;
                                    count_RES = find_CR_q.count_resource;

                                    for (Int32 i_m = 0, j_r = count_RES; i_m < count_RES; i_m++)
                                    {

                                        Int32 r_res = find_CR_q.resources[i_m];
                                        if (r_res == 1)
                                        {
                                            res_count_busy = res_count_busy + 1;
                                        }

                                    }
                                    total_time_1 = 199;
                                    len = find_CR_q.queue_center.Count;

                                    String line_q_12 = Cl_SerializeQueue.SerializeQueue_to_String(find_CR_q.queue_center);
                                    WriteBD.INSERT_MODELING_TIME_LINE
                 (connectionString, Date_time, vibTime, vibId_Role_Center, res_count_busy, len, line_q_12);



                                    // For an ordinary item, a "-6" row records that it left the
                                    // queue at the release time.
                                    if (GUIDQ == 0)
                                    {
                                        Cl_MODEL_AUXILIARY.Get_free_resurce(find_CR_q);
                                        total_time_1 = 201;
                                        Cl_MODELING_DATA zap = new Cl_MODELING_DATA();
                                        Cl_Proc_Center found_TR = SPISOK_PROC_CENTER.FirstOrDefault(findTR => findTR.ID_PROC == vibProc_for_Event);
                                        String NAME_ROLE_4 = found_TR.NAME_ROLE;
                                        String NAME_PROC_4 = found_TR.NAME_PROC;
                                        zap.propDATE_TIME = Date_time;
                                        zap.propID_ROLE = vibId_Role_Center;
                                        zap.propNAME_ROLE = NAME_ROLE_4;
                                        zap.propITEM_RES = SIGN_N;

                                        zap.propNAME_PROC = NAME_PROC_4;
                                        zap.propID_PROC = vibProc_for_Event;

                                        zap.propNAME_EVENT = vibName_for_Event;
                                        zap.propID_EVENT = vibId_Event;
                                        zap.propH_KOD = (Int32)H_kod;
                                        zap.propINT_TIME = timing;
                                        zap.propKIND_EVENT = Convert.ToString("-6");
                                        total_time_1 = 203;
                                        WriteBD.INSERT_MODELING_DATA(connectionString, zap);
                                        zap = null;
                                    }
                                    total_time_1 = 204;
                                    if (GUIDQ == 1)
                                    {
                                        total_time_1 = 205;
                                        Int64 receive_item_id_role = receive_item.Id_Role;
                                        Int64 Proc_for_EventQ = receive_item.Id_Proc;
                                        Cl_BUNKER found_BQ = SPISOK_BUNKER.FirstOrDefault(find_BQ => find_BQ.ID_PROC_BUNKER == Proc_for_EventQ);
                                        Int32 min_Time = found_BQ.minTime;
                                        Int32 max_Time = found_BQ.maxTime;
                                        total_time_1 = 206;
                                        List<ElementEvent> SPISOK_collect_events_min;
                                        // The parked batch is found by the GUID held in the
                                        // marker's NameEvent; if it is absent, found_L is null and
                                        // the next line throws.
                                        Cl_BUNKER_QUEUE found_L = SPISOK_BUNKER_QUEUE.FirstOrDefault(find_L => find_L.GUID_Val == guid_record_item_list);
                                        SPISOK_collect_events_min = found_L.list_COLLECT_EVENT;
                                        String ID_Proc_Bunker_WR_write = vibProc_for_Event.ToString();


                                        Cl_MODEL_WITH_SUBPROCESS_DOP.BLOCK_WRITE_MESSAGE_TAKE_RES_BUNKER(connectionString,
                                  Date_time, ID_Proc_Bunker_WR_write, SPISOK_collect_events_min, SIGN_N, xelement_main, timing);
                                        Int32 idx_Q = 0;
                                        total_time_1 = 207;
                                        // Runs the same batch procedure as the direct path, but on
                                        // the inherited slot SIGN_N and at the release time.
                                        List<ElementEvent> massOut2 = Cl_MODEL_WITH_SUBPROCESS_DOP.BLOCK_PERFORM_PROCEDURE_FOR_BUNKER
(connectionString, Date_time, min_Time, max_Time, ID_Proc_Bunker_WR_write,
SPISOK_collect_events_min, SIGN_N, SPISOK_CENTER,
xelement_main, timing, ref idx_Q);




                                        total_time_1 = 2071;
                                        SPISOK_EVENT.AddRange(massOut2);
                                        Int64 idBUNKER_2 = Cl_MODEL_WITH_SUBPROCESS_DOP.GET_ID_BO_BUNKER(connectionString, Proc_for_EventQ);
                                        Int32 time_len_Object = massOut2.Count();
                                        Int32 time_idx_Object = 1;
                                        foreach (ElementEvent eR_DE in massOut2)
                                        {
                                            Int64 idTOKEN_1 = eR_DE.token;
                                            Cl_OBJECT_OPERATION.SAVE_RESOURCE_FOR_OPERATION_TO_RUN(connectionString, Date_time,
                                                Proc_for_EventQ, idBUNKER_2, idTOKEN_1, time_idx_Object, time_len_Object);
                                        }
                                        total_time_1 = 2072;
                                        massOut2 = null;
                                        total_time_1 = 2037;
                                        // Once processed, the batch record is emptied and removed,
                                        // so its GUID can no longer be matched.
                                        found_L.list_COLLECT_EVENT.Clear();

                                        total_time_1 = 2074;
                                        SPISOK_BUNKER_QUEUE.Remove(found_L);
                                        total_time_1 = 208;

                                        // A Free_Center event at time idx_Q returns the slot
                                        // through another -4 pass.
                                        ElementEvent zap_Event1 = new ElementEvent();
                                        zap_Event1.Id_Role = receive_item_id_role;
                                        zap_Event1.Id_Proc = Proc_for_EventQ;
                                        zap_Event1.NameEvent = "Free_Center";
                                        zap_Event1.Id_Event = -777777;
                                        zap_Event1.token = 0;
                                        zap_Event1.time_event = idx_Q;
                                        zap_Event1.subprocess = vib_subprocess;
                                        zap_Event1.label_subprocess = vib_label_subprocess;
                                        zap_Event1.label_calling_subprocess = vib_label_calling_subprocess;
                                        zap_Event1.kind_event = -4;
                                        zap_Event1.item_resource = SIGN_N;
                                        total_time_1 = 209;
                                        SPISOK_EVENT.Add(zap_Event1);
                                    }
                                    else
                                    {
                                        total_time_1 = 210;
                                        String line_run_time_proc = "";
                                        //выполнение процедуры
                                        total_time_1 = 211;
                                        // An ordinary item resumes like a direct slot grab: its
                                        // duration comes from Get_Runtime_Proc, and a kind 6 end
                                        // at timing + the rounded duration is scheduled on slot
                                        // SIGN_N.
                                        line_run_time_proc = Cl_RUN_TIME_PROC.Get_Runtime_Proc(connectionString, Date_time, H_kod, vibProc_for_Event, vibId_Event, timing);
                                        total_time_1 = 212;
                                        String[] massp = line_run_time_proc.Split('=');
                                        String prt_defVal = massp[0];
                                        String prt_Id_Event = massp[1];
                                        String prt_increm = massp[2];

                                        Double defVal_A = Convert.ToDouble(prt_defVal);

                                        Double increm_A = Convert.ToDouble(prt_increm);
                                        total_time_1 = 213;
                                        Int64 val_Id_Event = Convert.ToInt32(prt_Id_Event);
                                        Double val_defVal_A = Math.Round(defVal_A);
                                        Int32 timeVal_A = Convert.ToInt32(val_defVal_A);
                                        Double over_increm_A = defVal_A - increm_A;
                                        Double over_over_increm_A = Math.Round(over_increm_A);
                                        Int32 over_overTime_A = Convert.ToInt32(over_over_increm_A);
                                        Int32 count_time_event_A = timing + timeVal_A;
                                        total_time_1 = 214;
                                        String vib_Name_Event_A = "";
                                        total_time_1 = 215;
                                        // Here the main or subprocess name lookup is chosen by
                                        // vib_subprocess, the queued item's subprocess id.
                                        if (vib_subprocess == 0)
                                        {
                                            vib_Name_Event_A = CL_GRAPH_PROC.GetNameEvent(connectionString, vibProc_for_Event, val_Id_Event);
                                        }
                                        else
                                        {
                                            vib_Name_Event_A = CL_GRAPH_PROC.GetNameEventSubprocess(connectionString, vibProc_for_Event, val_Id_Event);
                                        }
                                        total_time_1 = 216;
                                        ElementEvent zap = new ElementEvent();
                                        zap.Id_Role = vibId_Role_Center;
                                        zap.Id_Proc = vibProc_for_Event;
                                        zap.NameEvent = vib_Name_Event_A;
                                        zap.Id_Event = val_Id_Event;
                                        zap.token = H_kod;
                                        zap.time_event = count_time_event_A;

                                        zap.subprocess = vib_subprocess;
                                        zap.label_subprocess = vib_label_subprocess;
                                        zap.label_calling_subprocess = vib_label_calling_subprocess;

                                        zap.kind_event = 6;
                                        zap.item_resource = SIGN_N;
                                        total_time_1 = 217;
                                        SPISOK_EVENT.Add(zap);
                                        Cl_Proc_Center find = SPISOK_PROC_CENTER.FirstOrDefault(find18 => find18.ID_PROC == vibProc_for_Event);
                                        String NAME_ROLE_12 = find.NAME_ROLE;
                                        String NAME_PROC_12 = find.NAME_PROC;
                                        total_time_1 = 219;
                                        Cl_MODELING_DATA zap3 = new Cl_MODELING_DATA();
                                        zap3.propDATE_TIME = Date_time;
                                        zap3.propID_ROLE = vibId_Role_Center;
                                        zap3.propNAME_ROLE = NAME_ROLE_12;
                                        zap3.propITEM_RES = SIGN_N;


                                        zap3.propNAME_PROC = NAME_PROC_12;
                                        zap3.propID_PROC = vibProc_for_Event;

                                        zap3.propNAME_EVENT = vib_Name_Event_A;
                                        zap3.propID_EVENT = val_Id_Event;
                                        
                                        zap3.propH_KOD = (Int32)H_kod;
                                        // The Perfom row gets the rounded duration - increment, as
                                        // in the direct path.
                                        zap3.propINT_TIME = over_overTime_A;
                                        zap3.propKIND_EVENT = "Perfom";
                                        total_time_1 = 220;
                                        WriteBD.INSERT_MODELING_DATA(connectionString, zap3);
                                        zap3 = null;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Events not handled by the branches above end here with only the row
                            // written before dispatch.
                            total_time_1 = 221;
                        }
                    }
                }
             
                total_time_1 = 222;
                // Reached only when the event list empties; the header mark becomes 1.
                Cl_NEW_RUN.UPDATE_MARK_RUN_IN_MODELING_HEAD(connectionString, KeyDateTimeRun, 1);//все хорошо
            }//try
            catch (Exception Exc5)
            {
                // Mark 3 flags the failed run, and rows written before the exception stay. The
                // returned text is "Err - ", the last step marker, two spaces and the message.
                Cl_NEW_RUN.UPDATE_MARK_RUN_IN_MODELING_HEAD(connectionString, KeyDateTimeRun, 3);
                result4eq = "Err - " + Convert.ToString(total_time_1) + "  " + Exc5.Message;
            }

            // Returns "ok" or the error text; exceptions raised before the try propagate to the
            // caller instead.
            return result4eq;

        }



        
    }
}
