/*
 * Turns a subprocess plan, fetched as XML text through Cl_SUBPROCESS_DOP and parsed, into the
 * in-memory lists a simulation run works from: outgoing and incoming events, one Center per
 * distinct role, and a role-to-procedure map. ChangeWorkList merges one subprocess into lists the
 * caller owns and keeps between calls, while ChangeListCenter adds a single procedure's center and
 * multiply_FutureEvent fans one future event out to every procedure that receives an event of the
 * same name. Center sizes come from Cl_CommonFunc.GetNumberVacancyRole. A second class sends a
 * table of procedure/priority pairs to a stored procedure and packs the rows it returns into a
 * delimited string.
 */
namespace GaldaZa {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Windows.Forms;
    using System.Xml.Linq;
    using DocumentFormat.OpenXml;
    using DocumentFormat.OpenXml.Spreadsheet;
    using DocumentFormat.OpenXml.Packaging;
    using DocumentFormat.OpenXml.Wordprocessing;
    
    //=============================================================
    public class Cl_MODEL_CHANGE_LIST {
        /// <summary>
        /// Reads the subprocess plan once and collects local lists first; only after all parsing
        /// succeeds does it merge into the caller's lists, so a missing attribute or a bad number
        /// throws before any caller list is touched. Centers are merged by ID_ROLE and proc-centers
        /// by the (ID_ROLE, ID_PROC) pair, but events are appended as they are, so calling this
        /// twice for the same subprocess duplicates its events.
        /// </summary>
        public void ChangeWorkList(string connectionString,
            long IdSubprocess,
            ref List<VxodEvent> par_list_VixodEvent,
            ref List<VxodEvent> par_list_VxodEvent,
            ref List<Center> par_list_Center,
            ref List<Cl_Proc_Center> par_listProc_Center) {
            string mysubProces_sp = Cl_SUBPROCESS_DOP.MAKE_XML_PLAN_FOR_SUBPRCESS_BY_ID(connectionString, IdSubprocess);
            XElement xDoc_Subprocess = XElement.Parse(mysubProces_sp);
            //---------------
            List<Center> list_Center = new List<Center>();
            List<Cl_Proc_Center> listProc_Center = new List<Cl_Proc_Center>();
            List<Cl_Synchron> list_Ivix = new List<Cl_Synchron>();
            List<VxodEvent> list_VixodEvent = new List<VxodEvent>();
            //список исходящих событий:
            var elementEvents_out =
                from elem_out_event in xDoc_Subprocess.Descendants("event")
                where (string)elem_out_event.Attribute("type") == "out"
                select elem_out_event;
            VxodEvent el;
            foreach(var vix_event in elementEvents_out) {
                el = new VxodEvent();
                // Each of these attributes is required: a missing one makes Attribute return null
                // and .Value throw, and a non-numeric value makes Convert throw FormatException.
                el.NameEvent = vix_event.Attribute("Name").Value;
                el.Id_Proc = Convert.ToInt64(vix_event.Attribute("idp").Value);
                el.Id_Event = Convert.ToInt64(vix_event.Attribute("id").Value);
                el.kind_event = Convert.ToInt32(vix_event.Attribute("kind").Value);
                el.h_kod = Convert.ToInt32(vix_event.Attribute("h_kod").Value);
                // Every event is stamped with the subprocess it came from, so events from several
                // merged subprocesses can still be told apart.
                el.subprocess = IdSubprocess;
                list_VixodEvent.Add(el);
            }
            //список входящих событий:
            List<VxodEvent> list_VxodEvent = new List<VxodEvent>();
            VxodEvent vx;
            var elementEvents_in =
                from elem_in_event in xDoc_Subprocess.Descendants("event")
                where (string)elem_in_event.Attribute("type") == "in"
                select elem_in_event;
            foreach(var vxod_event in elementEvents_in) {
                vx = new VxodEvent();
                vx.NameEvent = vxod_event.Attribute("Name").Value;
                vx.Id_Proc = Convert.ToInt64(vxod_event.Attribute("idp").Value);
                vx.Id_Event = Convert.ToInt64(vxod_event.Attribute("id").Value);
                vx.kind_event = Convert.ToInt32(vxod_event.Attribute("kind").Value);
                vx.h_kod = Convert.ToInt32(vxod_event.Attribute("h_kod").Value);
                vx.subprocess = IdSubprocess;
                list_VxodEvent.Add(vx);
            }
            //--------------------
            string vib_proc_role_all = "";
            //находимся в запрашиваемом подпроцессе
            //Перевыбор списка центров
            var elements =
                from elProc in xDoc_Subprocess.Descendants("proc")
                select elProc;
            foreach(var selProc in elements) {
                string Id_vibProc = selProc.Attribute("id").Value;
                long idp = Convert.ToInt64(Id_vibProc);
                string sName_Role = selProc.Attribute("Role").Value;
                string s_Name_Proc = selProc.Attribute("Name").Value;
                string s_idRole = selProc.Attribute("idRole").Value;          
                long idRole = Convert.ToInt64(s_idRole);
                string s_type_proc = selProc.Attribute("type").Value;
                int type_proc = Convert.ToInt32(s_type_proc);
                // Prefixing "=" to both sides makes every id delimited on both ends, so only whole
                // ids match. Example: after roles 5 and 12 the text is "=5=12="; searching "=12="
                // finds it, while "=2=" does not match inside 12.
                Int32 pvr = ("=" + vib_proc_role_all).IndexOf("=" + s_idRole + "=");
                if(pvr == -1) {
                    vib_proc_role_all += s_idRole + "=";
                    Center cnt = new Center {
                        NAME_ROLE = sName_Role,
                        ID_ROLE = idRole,
                        queue_center = new List<Event_from_queue>(),
                    };
                    // The role's vacancy count sets how many resource slots the center gets; a
                    // negative count would make new int[p1] throw OverflowException.
                    int p1 = Cl_CommonFunc.GetNumberVacancyRole(connectionString, idRole);
                    cnt.count_resource = p1;
                    cnt.resources = new int[p1];
                    // Every slot starts at 0, one per resource of the role.
                    for(int vsr = 0; vsr < p1; vsr++) {
                        cnt.resources[vsr] = 0;
                    }
                    list_Center.Add(cnt);
                }
                //--------------
                Cl_Proc_Center proc_center = new Cl_Proc_Center();
                proc_center.NAME_ROLE = sName_Role;
                proc_center.ID_ROLE = idRole;
                proc_center.NAME_PROC = s_Name_Proc;
                proc_center.ID_PROC = idp;
                listProc_Center.Add(proc_center);
                //если это синхронизатор-------
                if(type_proc == 1) {
                    Cl_Synchron sync = new Cl_Synchron();
                    sync.ID_SYNC = idp;
                    sync.NAME_SYNC = s_Name_Proc;
                    sync.tag_busy = 1;
                    sync.ROLL_INPUT_EVENT = new List<Int64>();
                    sync.list_perfom_token = new List<Int64>();
                    sync.list_token = new List<Cl_Token>();
                    XElement prnt = selProc.Parent;
                    var elementsEventSync =
                    from elEventSync in prnt.Descendants("event")
                    where (string)elEventSync.Attribute("idp") == Id_vibProc && (string)elEventSync.Attribute("type") == "in"
                    select elEventSync;
                    foreach(var eventInSync in elementsEventSync) {
                        long id_eventSync = Convert.ToInt64(eventInSync.Attribute("id").Value);
                        sync.ROLL_INPUT_EVENT.Add(id_eventSync);
                    }
                    list_Ivix.Add(sync);
                }
                //---------------
            }
            //проверка на уже существующий элемент
            foreach(var item_Center in list_Center) {
                long vib_role_center = item_Center.ID_ROLE;
                Center alreadyExistsPr = par_list_Center.FirstOrDefault(find_c => find_c.ID_ROLE == vib_role_center);
                if(alreadyExistsPr == null) {
                    par_list_Center.Add(item_Center);
                }
            }
            //проверка на уже существующий элемент
            foreach(var item_ProcCenter in listProc_Center) {
                long vib_role_ProcCenter = item_ProcCenter.ID_ROLE;
                long vib_proc_ProcCenter = item_ProcCenter.ID_PROC;
                Cl_Proc_Center alreadyExistsProcCenter =
                par_listProc_Center.FirstOrDefault(
                find_pc => find_pc.ID_ROLE == vib_role_ProcCenter && find_pc.ID_PROC == vib_proc_ProcCenter);
                if(alreadyExistsProcCenter == null) {
                    par_listProc_Center.Add(item_ProcCenter);
                }
            }
            //заполнить список исходящих событий
            foreach(var vix_event in list_VixodEvent) {
                par_list_VixodEvent.Add(vix_event);
            }
            //заполнить список вхдящих событий
            foreach(var vxod_event in list_VxodEvent) {
                par_list_VxodEvent.Add(vxod_event);
            }
        }
        /// <summary>
        /// Builds a center only for the single procedure whose id matches par_Id_Procedure; Single
        /// throws if that id is absent or appears on more than one proc element. The center is
        /// appended without checking whether its role is already in par_list_Center, so the caller
        /// must avoid duplicates.
        /// </summary>
        public void ChangeListCenter(string connectionString, long par_Id_Procedure,
            long par_id_subprocess,
            ref List<Center> par_list_Center) {
            string mysubProces_sp = Cl_SUBPROCESS_DOP.MAKE_XML_PLAN_FOR_SUBPRCESS_BY_ID(connectionString, par_id_subprocess);
            XElement xDoc_Subprocess = XElement.Parse(mysubProces_sp);
            string str_id_Procedure = Convert.ToString(par_Id_Procedure);
            //----------------------------
            var elements = from elProc_Subprocess in xDoc_Subprocess.Descendants("proc")
                           where (string)elProc_Subprocess.Attribute("id") == str_id_Procedure
                           select elProc_Subprocess;
            XElement elProc_ = elements.Single();
            string sName_Role = elProc_.Attribute("Role").Value;
            long idRole = Convert.ToInt64(elProc_.Attribute("idRole").Value);
            Center cnt = new Center {
                NAME_ROLE = sName_Role,
                ID_ROLE = idRole,
                queue_center = new List<Event_from_queue>(),
            };
            // Sized the same way as in ChangeWorkList: one zeroed slot per vacancy of the role.
            int p1 = Cl_CommonFunc.GetNumberVacancyRole(connectionString, idRole);
            cnt.count_resource = p1;
            cnt.resources = new int[p1];
            for(int vsr = 0; vsr < p1; vsr++) {
                cnt.resources[vsr] = 0;
            }
            par_list_Center.Add(cnt);
        }
        //----------Новой----03.01.2017------------------------------
        public int multiply_FutureEvent(XElement par_nodeRootProcess,
            ElementEvent first_FutureEvent,
            ref List<ElementEvent> par_FutureEvent) {
            int kol_event = 0;
            long first_IdEvent = first_FutureEvent.Id_Event;
            string first_NameEvent = first_FutureEvent.NameEvent;
            string str_first_IdEvent = Convert.ToString(first_IdEvent);
            var elementsEvent =
            from elEv in par_nodeRootProcess.Descendants("event")
            where (string)elEv.Attribute("id") == str_first_IdEvent
            select elEv;
            // Single requires exactly one event with this id in the whole process tree; none or
            // several throws InvalidOperationException.
            XElement elEVnt = elementsEvent.Single();
            XElement prnt = elEVnt.Parent;
            // Descendants searches the whole parent subtree, while the procedure lookup below uses
            // Elements and sees only the parent's direct proc children, so a matching event nested
            // deeper must still point to a proc at that level.
            var elementEvents_in_cur =
            from elEvent in prnt.Descendants("event")
            where (string)elEvent.Attribute("type") == "in"
            && (string)elEvent.Attribute("Name") == first_NameEvent
            select elEvent;
            //элементы этого события по остальным процессам:
            int count = elementEvents_in_cur.Count();
            if(count > 0) {
                foreach(var vix_event in elementEvents_in_cur) {
                    long id_proc_for_event = Convert.ToInt64(vix_event.Attribute("idp").Value);
                    string name_event_for_event = vix_event.Attribute("Name").Value;
                    long Id_event_for_event = Convert.ToInt64(vix_event.Attribute("id").Value);
                    int kind_event_for_event = Convert.ToInt32(vix_event.Attribute("kind").Value);
                    // Skips the event the search started from, so it is not queued a second time.
                    if(first_IdEvent != Id_event_for_event) {
                        string vib_id_proc_for_event = vix_event.Attribute("idp").Value;
                        var elementsProc_curs =
                        from elProc_spCur in prnt.Elements("proc")
                        where (string)elProc_spCur.Attribute("id") == vib_id_proc_for_event
                        select elProc_spCur;
                        XElement elProc = elementsProc_curs.Single();
                        string idRole_for_event = elProc.Attribute("idRole").Value;
                        long id_Role_vix = Convert.ToInt64(idRole_for_event);
                        kol_event++;
                        //--------
                        ElementEvent mev = new ElementEvent {
                            Id_Role = id_Role_vix,
                            Id_Proc = id_proc_for_event,
                            NameEvent = name_event_for_event,
                            Id_Event = Id_event_for_event,
                            token = first_FutureEvent.token,
                            time_event = first_FutureEvent.time_event,
                            subprocess = 0L,
                            label_subprocess = 0L,
                            label_calling_subprocess = 0L,
                            kind_event = 4,
                            item_resource = -1
                        };
                        par_FutureEvent.Add(mev);
                    }
                }
            }
            return kol_event;
        }
    }
	//==========2017–11-14 =========
    public class Cl_MODEL_DATA_TABLE_FOR_SUM_PARAM {
        /// <summary>
        /// The DataSet and table live as long as the object, so their schema is built once and
        /// reused by later calls.
        /// </summary>
        private System.Data.DataSet dsMYDS1 = new System.Data.DataSet("DS_LIST_PROC");
        private System.Data.DataTable dTableListProc = new System.Data.DataTable("tbListProc");
        public string INSERT_MODELING_TableListProcRun(string pConnectionString) {
            string _result = "";
            int ir = 0;
            long id_proc = 0;
            int h_kod = 0;
            //========================
            if(dTableListProc.DataSet == null) {
                dsMYDS1.Tables.Add(dTableListProc);
                dTableListProc.Columns.Add("ID_PROC", typeof(System.Int64));
                dTableListProc.Columns.Add("H_KOD", typeof(int));
            }
            // Drops the rows of the previous call, so each call sends only the three rows below.
            dTableListProc.Clear();
            //процесс ,код приоритета
            dTableListProc.Rows.Add(1111, 1);
            dTableListProc.Rows.Add(2222, 2);
            dTableListProc.Rows.Add(3333, 3);
            //---
            System.Data.SqlClient.SqlConnection sqlConnection1;
            System.Data.SqlClient.SqlCommand myCommand;
            System.Data.SqlClient.SqlDataReader reader;
            try {
                ir = 1;
                sqlConnection1 = new System.Data.SqlClient.SqlConnection(pConnectionString);
                myCommand = new System.Data.SqlClient.SqlCommand("InsertProcRun", sqlConnection1);
                myCommand.CommandType = CommandType.StoredProcedure;
                // The table is passed as a table-valued parameter; its columns are matched to
                // dbo.ProcRunType by position, so their order must match the type.
                myCommand.Parameters.Add(new System.Data.SqlClient.SqlParameter("@ProcRun", System.Data.SqlDbType.Structured));
                myCommand.Parameters["@ProcRun"].TypeName = "dbo.ProcRunType";
                myCommand.Parameters["@ProcRun"].Value = dTableListProc;
                // Disposing the connection at the end of the using block closes it even when
                // reading throws.
                using(sqlConnection1) {
                    sqlConnection1.Open();
                    reader = myCommand.ExecuteReader();
                    while(reader.Read()) {
                        // A NULL id or code is read as 0 instead of throwing from GetInt64 or
                        // GetInt32.
                        if(reader.IsDBNull(0)) {
                            id_proc = 0;
                        } else {
                            id_proc = reader.GetInt64(0);
                        }
                        //-----------
                        if(reader.IsDBNull(1)) {
                            h_kod = 0;
                        } else {
                            h_kod = reader.GetInt32(1);
                        }
                        // Each row becomes "id@code$". Example: rows (1111, 1) and (2222, 2) give
                        // "1111@1$2222@2$".
                        _result =
                        _result
                         + Convert.ToString(id_proc) + "@"
                         + Convert.ToString(h_kod) + "$";
                    }
                    reader.Close();
                }
                // Removes the trailing separator, giving "1111@1$2222@2"; with no rows the result
                // stays "".
                _result = _result.TrimEnd('$');
                return _result;
            } catch(System.Data.SqlClient.SqlException e) {
                string n_str = Convert.ToString(ir);
                // Only SqlException is wrapped, with the step number and the database message;
                // other exceptions reach the caller unchanged.
                throw new System.ApplicationException(
                "valtavanSP_GET_LIST_OBJECT_SUM_PARAM_FOR_RUN: " + n_str + " error.>>" + e.Message);
            }
        }
    }
}//namespace
