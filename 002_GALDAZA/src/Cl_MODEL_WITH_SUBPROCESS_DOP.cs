/*
 * Builds follow-up queue events and writes simulation log records for a bunker procedure, reading
 * procedure and event definitions from an XML process tree. BLOCK_PERFORM_PROCEDURE_FOR_BUNKER
 * follows the bunker's out event to the in event that shares its h_kod, and creates one queued
 * event per input event for the procedure that owns that in event. It writes per-token and summary
 * records through WriteBD.INSERT_MODELING_DATA. The two BLOCK_WRITE_MESSAGE methods write one
 * record per input event with their own kind codes. GET_ID_BO_BUNKER reads an id from a SQL Server
 * scalar function.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Forms;

namespace GaldaZa
{
    public class Cl_MODEL_WITH_SUBPROCESS_DOP
    {
        //блок  вставки элементов событий в очередь выполнения процедуры , присутствующей в модели,
        //но не заданной в сценарии  //работа процедуры для бункера для активации процедуры, когда бункер освободился 
        public static List<ElementEvent> BLOCK_PERFORM_PROCEDURE_FOR_BUNKER(String connectionString, String parKeyDateTime,
        Int32 minTime, Int32 maxTime, String sId_Proc_Bunker, List<ElementEvent> ListEventForPerfom,
        Int32 IndexFreeResource, List<Center> list_Center, XElement nodeRootProcess, Int32 LastTimeEvent,
        ref Int32 following_time_on_scale_event)
        {
            // Stage marker shown in the error message box; the values jump (1, 5, 6, 7, 8, 104,
            // 112, 116) and only show the last step reached.
            Int32 count_busyCenterRole = 0;

            List<ElementEvent> ListEventEnterToQueue = new List<ElementEvent>();
            // This conversion runs before the try, so a non-numeric id throws FormatException to
            // the caller instead of reaching the message box.
            Int64 LargeIdProc = Convert.ToInt64(sId_Proc_Bunker); //идентификатор процедуры для бункера полученный в теле модели

            try
            {
                count_busyCenterRole = 1;
                XElement proc;
                // First() throws InvalidOperationException when no proc has this id; the catch
                // shows the error and the method returns the still-empty list, with no records
                // written.
                proc = nodeRootProcess.Descendants("proc").Where(elem => (String)elem.Attribute("id") == sId_Proc_Bunker).First();

                string nameProc = proc.Attribute("Name").Value;
                string RoleProc = proc.Attribute("Role").Value;
                string idRoleProc = proc.Attribute("idRole").Value;

                // A random duration from the shared helper over minTime..maxTime; it sets both the
                // new event time and the duration stored in the last record.
                Double tmp_seull = Cl_CommonFunction.GetRandomNormValue(minTime, maxTime);

                Double out_Double = Convert.ToDouble(LastTimeEvent);
                out_Double = out_Double + tmp_seull;
                // Math.Round rounds halves to even; LastTimeEvent 100 plus 12.6 gives 112.6, so
                // IntTime is 113.
                Double out_Double_2 = Math.Round(out_Double);
                Int32 IntTime = Convert.ToInt32(out_Double_2);

                //извлечение данных о событии
                XElement ev_out_Bunker;
                // The bunker's outgoing event is the first event whose idp is the bunker procedure
                // and whose type is out.
                ev_out_Bunker = nodeRootProcess.Descendants("event").Where(elem => (String)elem.Attribute("idp") == sId_Proc_Bunker
                    && (String)elem.Attribute("type") == "out").First();

                count_busyCenterRole = 5;
                String nameEvent_out_Bunker = ev_out_Bunker.Attribute("Name").Value;
                String idEvent_out_Bunker = ev_out_Bunker.Attribute("id").Value;
                // h_kod links this out event to the in event of the procedure after the buffer; if
                // no in event carries the same h_kod, First() throws before anything is written.
                string hash_kod = ev_out_Bunker.Attribute("h_kod").Value;

                //получение данных о событии, которое помещает объект в буфер
                XElement ev_in_Buffer = nodeRootProcess.Descendants("event").Where(elem => (String)elem.Attribute("h_kod") == hash_kod
                && (String)elem.Attribute("type") == "in").First();
                count_busyCenterRole = 6;
                String nameEvent_in_Bufer = ev_in_Buffer.Attribute("Name").Value;
                String idEvent_in_Bufer = ev_in_Buffer.Attribute("id").Value;

                //id роли, для выполнения активированной процедуры в бункере
                string id_proc_after_bufer = ev_in_Buffer.Attribute("idp").Value;
                // The procedure that owns the in event supplies the role for the new queued
                // events, and that role can differ from the bunker procedure's role used in the
                // log records.
                XElement proc_after_buffer = nodeRootProcess.Descendants("proc").Where(eProc => (String)eProc.Attribute("id") == id_proc_after_bufer).First();
                string id_role_proc_after_buffer = proc_after_buffer.Attribute("idRole").Value;

                count_busyCenterRole = 7;
                Int64 Token = 0;
                // Produces one queued event and writes one record per input event; an empty list
                // produces no queued events, but the two records after the loop are still written.
                foreach (ElementEvent evEl in ListEventForPerfom)
                {
                    //собираем для записи в БД список событий ы_после_замены_входа_на_выход
                    Token = evEl.token;
                    // Each new event is the receiving procedure's in event at IntTime, keeping the
                    // token and subprocess labels of its input event, with kind_event 4 and
                    // item_resource -1.
                    ElementEvent eventForPerf = new ElementEvent();
                    eventForPerf.Id_Role = Convert.ToInt64(id_role_proc_after_buffer);
                    eventForPerf.Id_Proc = Convert.ToInt64(id_proc_after_bufer);
                    eventForPerf.NameEvent = nameEvent_in_Bufer;
                    eventForPerf.Id_Event = Convert.ToInt64(idEvent_in_Bufer);
                    eventForPerf.token = evEl.token;
                    eventForPerf.time_event = IntTime;
                    eventForPerf.subprocess = evEl.subprocess;
                    eventForPerf.label_subprocess = evEl.label_subprocess;
                    eventForPerf.label_calling_subprocess = evEl.label_calling_subprocess;
                    eventForPerf.kind_event = 4;
                    eventForPerf.item_resource = -1;

                    // The event is added before its record is written, so if the insert throws,
                    // the returned list holds an event whose record was never written.
                    ListEventEnterToQueue.Add(eventForPerf);
                    count_busyCenterRole = 8;
                    // A fresh record for each input event carries the bunker procedure's role,
                    // name and free resource index together with the out event, at IntTime.
                    Cl_MODELING_DATA f1 = new Cl_MODELING_DATA();
                    count_busyCenterRole = 104;
                    f1.propDATE_TIME = parKeyDateTime;
                    f1.propID_ROLE = Convert.ToInt64(idRoleProc);
                    f1.propNAME_ROLE = RoleProc;
                    f1.propITEM_RES = IndexFreeResource;
                    f1.propNAME_PROC = nameProc;
                    f1.propID_PROC = LargeIdProc;
                    f1.propNAME_EVENT = nameEvent_out_Bunker;
                    f1.propID_EVENT = Convert.ToInt64(idEvent_out_Bunker);
                    // Convert.ToInt32 throws OverflowException for a token outside the Int32
                    // range, which ends the loop and goes to the message box.
                    f1.propH_KOD = Convert.ToInt32(evEl.token);
                    f1.propINT_TIME = IntTime;
                    f1.propKIND_EVENT = Convert.ToString(73);  //Enter
                    WriteBD.INSERT_MODELING_DATA(connectionString, f1);
                    f1 = null;
                }
                // The ref parameter is set only when every step up to here succeeds; after an
                // earlier failure the caller's value is left as it was.
                following_time_on_scale_event = IntTime;
                count_busyCenterRole = 112;
                // Written once after the loop, with the same fields as the per-token records but
                // the last token and a different kind code.
                Cl_MODELING_DATA f2 = new Cl_MODELING_DATA();
                f2.propDATE_TIME = parKeyDateTime;

                f2.propID_ROLE = Convert.ToInt64(idRoleProc);
                f2.propNAME_ROLE = RoleProc;
                f2.propITEM_RES = IndexFreeResource;
                f2.propNAME_PROC = nameProc;
                f2.propID_PROC = LargeIdProc;
                f2.propNAME_EVENT = nameEvent_out_Bunker;
                f2.propID_EVENT = Convert.ToInt64(idEvent_out_Bunker);
                // After the loop Token holds the last input event's token, or 0 when the list was
                // empty.
                f2.propH_KOD = Convert.ToInt32(Token);
                f2.propINT_TIME = IntTime;
                f2.propKIND_EVENT = Convert.ToString(60); // Out_From_Model    
                count_busyCenterRole = 116;
                WriteBD.INSERT_MODELING_DATA(connectionString, f2);
                f2 = null;
                Cl_MODELING_DATA f3 = new Cl_MODELING_DATA(); //с кодом 55555 будем находить 
                //выполнение процедуры, активированной бункером, для записи длительности
                //выполнения процедуры на дорожке активатора
                f3.propDATE_TIME = parKeyDateTime;

                f3.propID_ROLE = Convert.ToInt64(idRoleProc);
                f3.propNAME_ROLE = RoleProc;
                f3.propITEM_RES = IndexFreeResource;
                f3.propNAME_PROC = nameProc;
                f3.propID_PROC = LargeIdProc;
                f3.propNAME_EVENT = nameEvent_out_Bunker;
                f3.propID_EVENT = Convert.ToInt64(idEvent_out_Bunker);
                f3.propH_KOD = 55555;

                // The duration is rounded on its own, so it can differ by one from IntTime minus
                // LastTimeEvent: 101 plus 12.5 gives 113.5 and IntTime 114, while 12.5 rounds to
                // 12.
                Double Time_Sercis = Math.Round(tmp_seull); //- количество времени между двумя событиями

                Int32 Time_ser = Convert.ToInt32(Time_Sercis);
                f3.propINT_TIME = Time_ser;

                f3.propKIND_EVENT = "Perfom";  //Перфом
                WriteBD.INSERT_MODELING_DATA(connectionString, f3);
                f3 = null;
            }
            catch (Exception ex)
            {
                // Nothing is rethrown: records already inserted stay in the database, and the
                // caller receives whatever events were added before the failure.
                MessageBox.Show("Err BLOCK_PERFORM_PROCEDURE_FOR_BUNKER - " + Convert.ToString(count_busyCenterRole) + "  " + ex.Message);
            }
            return ListEventEnterToQueue;
        }

        //Получение идентификатора планируемого объекта
        public static Int64 GET_ID_BO_BUNKER(
       String pConnectionString,
       Int64 pID_PROC_BUNKER)
        {
            // The connection is opened only inside the try and is closed and disposed in finally,
            // so it is released on both success and failure.
            System.Data.SqlClient.SqlConnection myConnection = new System.Data.SqlClient.SqlConnection(pConnectionString);
            String mySql = "SELECT dbo.genfun_GET_ID_BO_FOR_BUNKER(@parID_PROC_BUNKER)";
            System.Data.SqlClient.SqlCommand myCommand = new System.Data.SqlClient.SqlCommand(mySql, myConnection);
            // The procedure id is passed as a bigint parameter rather than placed in the SQL text.
            myCommand.Parameters.Add(
               new System.Data.SqlClient.SqlParameter("@parID_PROC_BUNKER", System.Data.SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_PROC_BUNKER"].Value = pID_PROC_BUNKER;
            Int64 iRows = 0;
            try
            {
                myConnection.Open();
                Object obj = myCommand.ExecuteScalar();
                // A NULL result from the function leaves the return value at 0; a non-null result
                // must be a boxed bigint for the (Int64) cast to succeed.
                if (obj != System.DBNull.Value)
                {
                    iRows = (Int64)obj;
                }
            }
            catch (System.Data.SqlClient.SqlException SQLexc)
            {
                // Only SqlException is wrapped with the function name; any other exception
                // propagates unchanged.
                throw new System.ApplicationException("genfun_GET_ID_BO_FOR_BUNKER error. " + SQLexc.Message);
            }
            finally
            {
                myConnection.Close();
                myConnection.Dispose();
            }
            return iRows;
        }

        //блок - записи сообщения о захвате ресурса с целью исполнения процедуры, активируемой бункером
        public static Int32 BLOCK_WRITE_MESSAGE_TAKE_RES_BUNKER(
            String connectionString,
            String parKeyDateTime,
            String sId_Proc_Bunker,
            List<ElementEvent> ListEventForPerfom,
            Int32 IndexFreeResource,
            XElement nodeRootProcess,
            Int32 LastTimeEvent)
        {
            Int32 count_busyCenterRole = 0;
            Int32 countRec = 0;
            // As in the method above, a non-numeric id throws FormatException here, outside the
            // try.
            Int64 LargeIdProc = Convert.ToInt64(sId_Proc_Bunker); //идентификатор процедуры полученный в теле модели

            try
            {
                count_busyCenterRole = 1;
                XElement proc;
                // Role id, role and name come from the bunker procedure element, using the same
                // lookup as BLOCK_PERFORM_PROCEDURE_FOR_BUNKER.
                proc = nodeRootProcess.Descendants("proc").Where(elem => (String)elem.Attribute("id") == sId_Proc_Bunker).First();
                string idRoleProc = proc.Attribute("idRole").Value;
                string procRole = proc.Attribute("Role").Value;
                string procName = proc.Attribute("Name").Value;

                count_busyCenterRole = 7;
                // Writes one record per input event at LastTimeEvent with the free resource index,
                // using each event's own name, id and token; no queued events are produced.
                foreach (ElementEvent evEl in ListEventForPerfom)
                {
                    Cl_MODELING_DATA f4 = new Cl_MODELING_DATA();
                    f4.propDATE_TIME = parKeyDateTime;
                    f4.propID_ROLE = Convert.ToInt64(idRoleProc);
                    f4.propNAME_ROLE = procRole;
                    f4.propITEM_RES = IndexFreeResource;
                    f4.propNAME_PROC = procName;
                    f4.propID_PROC = LargeIdProc;
                    f4.propNAME_EVENT = evEl.NameEvent;
                    f4.propID_EVENT = evEl.Id_Event;
                    f4.propH_KOD = (Int32)(evEl.token);
                    f4.propINT_TIME = LastTimeEvent;
                    f4.propKIND_EVENT = Convert.ToString(-6);  //забираем ресурс для работы
                    count_busyCenterRole = 203;
                    WriteBD.INSERT_MODELING_DATA(connectionString, f4);
                    f4 = null;
                }
            }
            catch (Exception ex)
            {
                // The error is shown instead of rethrown, so records written before the failure
                // remain and the loop stops at the failing event.
                MessageBox.Show("Err BLOCK_WRITE_MESSAGE_TAKE_RES_BUNKER - " + Convert.ToString(count_busyCenterRole) + "  " + ex.Message);
            }
            // countRec is never changed, so the method returns 0 in every case, including after an
            // error.
            return countRec;
        }

        //блок - записи сообщения о занесении в очередь события, 
        //порождения элемента для исполнения процедуры, запускаемой бункером
        public static Int32 BLOCK_WRITE_MESSAGE_ENTER_TO_QUEUE_FOR_BUNKER(String connectionString, String parKeyDateTime,
        String sId_Proc_Bunker, List<ElementEvent> ListEventForPerfom, XElement nodeRootProcess, Int32 LastTimeEvent)
        {
            Int32 count_busyCenterRole = 0;
            Int32 countRec = 0;
            // A non-numeric id throws FormatException here, before the try and its message box.
            Int64 LargeIdProc = Convert.ToInt64(sId_Proc_Bunker); //идентификатор процедуры полученный в теле модели

            try
            {
                count_busyCenterRole = 1;
                XElement proc;
                proc = nodeRootProcess.Descendants("proc").Where(elem => (String)elem.Attribute("id") == sId_Proc_Bunker).First();
                string idRoleProc = proc.Attribute("idRole").Value;
                string procRole = proc.Attribute("Role").Value;
                string procName = proc.Attribute("Name").Value;

                count_busyCenterRole = 7;
                // Writes one record per input event at LastTimeEvent with kind code 50; an empty
                // list writes nothing.
                foreach (ElementEvent evEl in ListEventForPerfom)
                {
                    Cl_MODELING_DATA f5 = new Cl_MODELING_DATA();
                    count_busyCenterRole = 102;
                    f5.propDATE_TIME = parKeyDateTime;
                    // The role id comes from each input event, while the role name below comes
                    // from the bunker procedure element.
                    f5.propID_ROLE = evEl.Id_Role;
                    f5.propNAME_ROLE = procRole;
                    f5.propITEM_RES = -1;  //-1 так как дорожка не определена
                    f5.propNAME_PROC = procName;
                    f5.propID_PROC = LargeIdProc;
                    f5.propNAME_EVENT = evEl.NameEvent;
                    f5.propID_EVENT = evEl.Id_Event;
                    f5.propH_KOD = (Int32)evEl.token;
                    f5.propINT_TIME = LastTimeEvent;
                    f5.propKIND_EVENT = Convert.ToString(50);
                    count_busyCenterRole = 103;
                    WriteBD.INSERT_MODELING_DATA(connectionString, f5);
                    f5 = null;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Err BLOCK_WRITE_MESSAGE_ENTER_TO_QUEUE_FOR_BUNKER - " + Convert.ToString(count_busyCenterRole) + "  " + ex.Message);
            }
            // Like BLOCK_WRITE_MESSAGE_TAKE_RES_BUNKER, this returns 0 in every case.
            return countRec;
        }
    }
                             
}
