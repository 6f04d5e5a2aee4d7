/*
 * Reads XML plans stored in SQL Server through stored procedures and turns them into database
 * writes or into delimited strings. CREAT_PARTLY_LIST_PROC loads the organisation plan, clears the
 * user's process selection, then walks the post nodes under each unit listed for the user and
 * inserts every business process tied to those posts. The four string builders each load the
 * process plan and serialise its nodes: procs as "p{id}:{Name}:{Role}" and events as
 * "e:{idp}:{Name}:{id}", items joined by "&", procs and out events split by "$", and groups
 * separated by "#". The MAKING_ variants cover the children of one thread chosen by id, and the
 * NEW_ variants cover children of the plan root. The string builders return an empty string when
 * anything inside their try block throws, while the list procedure rethrows only SQL errors,
 * tagged with a stage number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Data;
using System.Threading;
using System.Windows.Forms;

namespace GaldaZa
{
    public partial class ReadBD
    {
        /// <summary>
        /// Rebuilds the user's selected-process list from the organisation plan and the posts of
        /// the user's units. Returns 0 on success. A SqlException is rethrown as
        /// ApplicationException with the stage reached, and any other exception propagates
        /// unchanged.
        /// </summary>
        static public Int32 CREAT_PARTLY_LIST_PROC(string pConnectionString, long pID_USER)
        {
            // Stage marker reported on SQL failure: 1 before the plan is read, 2 once the reader
            // is open, 3 after rows are read, 4 after the reader is closed, and 5 inside the unit
            // loop.
            Int32 err = 0;
            XElement TreeGeneralBPM = null;
            err = 1;
            try
            {
                SqlConnection con = new SqlConnection(pConnectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_GET_PLAN_ORGANIZATION", con);
                cmd.CommandType = CommandType.StoredProcedure;
                // The organisation id is fixed at 1, so the same plan is loaded whatever user is
                // passed.
                cmd.Parameters.Add(new SqlParameter("@parID_ORG", SqlDbType.BigInt)); cmd.Parameters["@parID_ORG"].Value = 1;
                // The using block disposes con, which is the same object as cn, so the connection
                // is closed when the block exits even if reading fails.
                using (SqlConnection cn = con)
                {
                    SqlDataReader rdr = null;
                    con.Open();
                    // SingleRow asks for at most one row. If no row comes back, TreeGeneralBPM
                    // stays null and the Descendants query below throws, which the SqlException
                    // handler does not catch.
                    rdr = cmd.ExecuteReader(CommandBehavior.SingleRow);
                    err = 2;
                    while (rdr.Read())
                    {
                        // Column 0 is read as XML and parsed into a tree, and it is kept after the
                        // reader is closed.
                        SqlXml xml = rdr.GetSqlXml(0);
                        System.Xml.XmlReader XMLReaderData = xml.CreateReader();
                        TreeGeneralBPM = XElement.Load(XMLReaderData);
                    }
                    err = 3;
                    rdr.Close();
                }
                err = 4;
                // The user's existing selections are cleared before any inserts, so the result
                // reflects only the current posts and not earlier runs.
                WriteBD.CLEAR_BP_FOR_POST(pConnectionString, pID_USER);
                // Each unit id is compared as text with the "id" attribute of vroot nodes at any
                // depth, so a unit id of 42 matches id="42" only, with no numeric normalisation.
                List<long> idsUnitPartly = GET_LIST_UNIT_PARTLY(pConnectionString, pID_USER);
                foreach (long id_unit in idsUnitPartly)
                {
                    string sID_UNIT = Convert.ToString(id_unit);
                    err = 5;
                    System.Collections.Generic.IEnumerable<XElement> dep =
                    from elem in TreeGeneralBPM.Descendants("vroot")
                    where (string)elem.Attribute("id") == sID_UNIT
                    select elem;
                    // When no vroot carries this id, the unit is skipped without error.
                    int all_el=dep.Count();
                    if (all_el > 0)
                    {
                        foreach (XElement uOrg in dep)
                        {
                            // Only direct vroot children of the unit with type="post" are taken,
                            // so posts in nested sub-units are not reached from this unit.
                            IEnumerable<XElement> childRolesO =
                            from elRole in uOrg.Elements("vroot")
                            where (string)elRole.Attribute("type") == "post"
                            select elRole;
                            foreach (XElement uOrgRole in childRolesO)
                            {
                                // The post id must parse as Int64. A missing attribute or
                                // non-numeric text throws a non-SQL exception that leaves the
                                // method uncaught.
                                string s_id_role = uOrgRole.Attribute("id").Value;
                                long id_role = Convert.ToInt64(s_id_role);
                                // Each business process of the post is inserted for the user. A
                                // process shared by several posts is requested once per post, and
                                // the inline note relies on the insert skipping rows already
                                // present.
                                List<long> ids_business_process = GET_LIST_BP_FOR_POST(pConnectionString, id_role);
                                foreach (long id_proc in ids_business_process)
                                {
                                    //добавить процесс id_proc пользователю id_user в таблицу TSELECT_PROC если его там нет
                                    WriteBD.INSERT_USER_PROC_TO_TSELECT_PROC(pConnectionString, pID_USER, id_proc);
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Data.SqlClient.SqlException SQLex)
            {
                // The stage number goes in front of the SQL message, for example
                // "CREAT_PARTLY_LIST_PROC: 5 error.>>..." for a failure during the inserts.
                string s_i = Convert.ToString(err);
                 throw new System.ApplicationException("CREAT_PARTLY_LIST_PROC: " + s_i + " error.>>" + SQLex.Message);
            }
            // Reached only when no exception escaped, so 0 always means the rebuild finished.
            return 0;
        }

        /// <summary>
        /// Builds the proc and out-event string for the single thread whose id equals
        /// pNumberProcess. Single() throws when zero or several threads match, and the catch then
        /// yields an empty string.
        /// </summary>
        static public string MAKING_STRING_LAYER(string pConnectionString, string pNumberProcess)
        {
            int num = 1;
            string id_process = "";
            string s_name_item = "";
            string role_item = "";
            string s_id_out = "";
            string name_out = "";
            string id_out = "";
            string s_process_in_return_str = "";
            string s_process_out_return_str = "";
            XElement TreeLayers = null;
            // BUILD_PROCESS runs before the try block, so its failures reach the caller instead of
            // producing an empty string.
            WriteBD.BUILD_PROCESS(pConnectionString);
            // Pauses the thread for 2 milliseconds before the plan is read.
            Thread.Sleep(2);
            num = 2;
            try
            {
                SqlConnection con = new SqlConnection(pConnectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_GET_PLAN_PROCESSES", con);
                cmd.CommandType = CommandType.StoredProcedure;
                // The process id is fixed at 1, so every call reads the same plan and selects the
                // thread only in memory.
                cmd.Parameters.Add(new SqlParameter("@parID_PROCESS", SqlDbType.BigInt)); cmd.Parameters["@parID_PROCESS"].Value = 1;
                using (SqlConnection cn = con)
                {
                    SqlDataReader rdr = null;
                    con.Open();
                    rdr = cmd.ExecuteReader(CommandBehavior.SingleRow);
                    num = 4;
                    // At most one row is read. With no row TreeLayers stays null, the thread query
                    // throws, and the method returns "".
                    while (rdr.Read())
                    {
                        SqlXml xml = rdr.GetSqlXml(0);
                        System.Xml.XmlReader XMLReaderDataP = xml.CreateReader();
                        TreeLayers = XElement.Load(XMLReaderDataP);
                    }
                    num = 5;
                    rdr.Close();
                }
                //-------     выявляем thread id=pNumberProcess     -------------
                XElement elLayer = (from elThread in TreeLayers.Elements("thread")
                                     where (string)elThread.Attribute("id") == pNumberProcess
                                     select elThread).Single();
                //------ выявляем вершины с ролями-создателями выбранного глобального процесса ------- 
                foreach (XElement elProc in elLayer.Elements())
                {

                    //--------     получение списков параметров вершин layer     ------------
                    IEnumerable<XElement> elProcesses = from elProc1 in elProc.Elements("proc")
                                                        select elProc1;
                    // Every child element of the thread is handled, whatever its name. A child
                    // with no procs and no out events still adds a "$#" segment, so segment
                    // positions match child positions.
                    string only_node_str1 = "";
                    List<string> llist_node_str1 = new List<string>();
                    foreach (XElement el1 in elProcesses)
                    {
                        id_process = el1.Attribute("id").Value;
                        s_name_item = el1.Attribute("Name").Value;
                        role_item = el1.Attribute("Role").Value;
                        // For id="5" Name="Check" Role="Clerk" this gives "p5:Check:Clerk". No
                        // text is escaped, so a ':', '&', '$' or '#' inside a value appears
                        // unchanged in the output.
                        only_node_str1 = "p" + id_process + ":" + s_name_item + ":" + role_item;
                        llist_node_str1.Add(only_node_str1);
                    }
                    string[] aa = llist_node_str1.ToArray();
                    string process_all_out_str = string.Join("&", aa);
                    IEnumerable<XElement> elEv = from elEvent in elProc.Elements("event")
                                                 where (string)elEvent.Attribute("type") == "out"
                                                 select elEvent;
                    string only_ev_str = "";
                    List<string> llist_ev_str = new List<string>();
                    foreach (XElement el2 in elEv)
                    {
                        s_id_out = el2.Attribute("idp").Value;
                        name_out = el2.Attribute("Name").Value;
                        id_out = el2.Attribute("id").Value;
                        // An out event with idp="5" Name="Done" id="9" gives "e:5:Done:9".
                        only_ev_str = "e:" + s_id_out + ":" + name_out + ":" + id_out;
                        llist_ev_str.Add(only_ev_str);
                    }
                    string[] ab = llist_ev_str.ToArray();
                    string s_event_out_str = string.Join("&", ab);
                    // One child with procs 5 and 6 and the event above adds
                    // "p5:Check:Clerk&p6:Sign:Head$e:5:Done:9#".
                    s_process_in_return_str += (process_all_out_str +
                        "$" + s_event_out_str + "#");
                }
                // Drops the final "#" so groups are only separated. An empty accumulator leaves
                // the result "".
                int sr_len_in = s_process_in_return_str.Length;
                if (sr_len_in > 0)
                {
                    s_process_out_return_str = s_process_in_return_str.Remove(sr_len_in - 1, 1);
                }
            }
            catch (Exception ex1)
            {
            }
            // The result is assigned only as the last step in the try block, so any earlier
            // exception, including a missing attribute, gives "".
            return s_process_out_return_str;
        }

        /// <summary>
        /// Builds the in-event string for the thread whose id equals pNumberProcess, one
        /// "#"-separated group per child of the thread, in child order. Unlike MAKING_STRING_LAYER,
        /// it does not call BUILD_PROCESS first.
        /// </summary>
        static public string MAKING_STRING_IN_EVENTS(string pConnectionString, string pNumberProcess)
        {
            int num = 1;
            string id_in = "";
            string name_in = "";
            string id_process = "";
            string process_return_str = "";
            string process_return_str_out = "";
            XElement TreeLayers = null;
            Thread.Sleep(2);
            num = 2;
            try
            {
                SqlConnection con = new SqlConnection(pConnectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_GET_PLAN_PROCESSES", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@parID_PROCESS", SqlDbType.BigInt)); cmd.Parameters["@parID_PROCESS"].Value = 1;
                using (SqlConnection cn = con)
                {
                    SqlDataReader rdr = null;
                    con.Open();
                    rdr = cmd.ExecuteReader(CommandBehavior.SingleRow);
                    num = 4;
                    while (rdr.Read())
                    {
                        SqlXml xml = rdr.GetSqlXml(0);
                        System.Xml.XmlReader XMLReaderDataP = xml.CreateReader();
                        TreeLayers = XElement.Load(XMLReaderDataP);
                    }
                    num = 5;
                    rdr.Close();
                }
                //-------     выявляем thread id=pNumberProcess     -------------
                XElement elLayer = (from elThread in TreeLayers.Elements("thread")
                                    where (string)elThread.Attribute("id") == pNumberProcess
                                    select elThread).Single();
                //------ выявляем вершины с событиями-потребителями выбранного глобального процесса ------- 
                foreach (XElement elProc in elLayer.Elements())
                {
                    // Only events with type="in" are kept. A child with none adds an empty group,
                    // so two children where only the second has one event give "#e:3:Start:4".
                    IEnumerable<XElement> elEv = from elEvent in elProc.Elements("event")
                                                 where (string)elEvent.Attribute("type") == "in"
                                                 select elEvent;
                    string only_ev_str = "";
                    List<string> llist_ev_str = new List<string>();
                    foreach (XElement el2 in elEv)
                    {
                        id_process = el2.Attribute("idp").Value;
                        name_in = el2.Attribute("Name").Value;
                        id_in = el2.Attribute("id").Value;
                        only_ev_str = "e:" + id_process + ":" + name_in + ":" + id_in;
                        llist_ev_str.Add(only_ev_str);
                    }
                    string[] ab = llist_ev_str.ToArray();
                    string s_event_out_str = string.Join("&", ab);
                    // Each group gets a trailing "#" even when empty, so the group count equals
                    // the number of thread children.
                    process_return_str += s_event_out_str + "#";
                }
                // Removes the final separator. When the thread has no children the result stays
                // "".
                int sr_len = process_return_str.Length;
                if (sr_len > 0)
                {
                    process_return_str_out = process_return_str.Remove(sr_len - 1, 1);
                }
            }
            catch (Exception ex1)
            {
            }
            return process_return_str_out;
        }

        /// <summary>
        /// Builds in-event groups for every direct "layer" child of the plan root, without
        /// selecting a thread. The format matches MAKING_STRING_IN_EVENTS, and any exception gives
        /// "".
        /// </summary>
        static public string NEW_MAKING_STRING_IN_EVENTS_LAYER(string pConnectionString)
        {
            int num = 1;
            string id_in = "";
            string name_in = "";
            string id_process = "";
            string process_return_str = "";
            string process_return_str_out = "";
            XElement TreeLayers = null;
            Thread.Sleep(2);
            num = 2;
            try
            {
                SqlConnection con = new SqlConnection(pConnectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_GET_PLAN_PROCESSES", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@parID_PROCESS", SqlDbType.BigInt)); cmd.Parameters["@parID_PROCESS"].Value = 1;
                using (SqlConnection cn = con)
                {
                    SqlDataReader rdr = null;
                    con.Open();
                    rdr = cmd.ExecuteReader(CommandBehavior.SingleRow);
                    num = 4;
                    while (rdr.Read())
                    {
                        SqlXml xml = rdr.GetSqlXml(0);
                        System.Xml.XmlReader XMLReaderDataP = xml.CreateReader();
                        TreeLayers = XElement.Load(XMLReaderDataP);
                    }
                    num = 5;
                    rdr.Close();
                }

                List<string> llist_process;
                string[] aProc;
                string s_stroka;
                //------ выявляем события-потребители каждого layer ------- 
                foreach (XElement elLayer in TreeLayers.Elements("layer"))
                {
                    // Only root children named "layer" count here, and elements nested deeper are
                    // not examined.
                    IEnumerable<XElement> elEv = from elEvent in elLayer.Elements("event")
                                                 where (string)elEvent.Attribute("type") == "in"
                                                 select elEvent;
                    string only_ev_str = "";
                    llist_process = new List<string>();
                    foreach (XElement el2 in elEv)
                    {
                        id_process = el2.Attribute("idp").Value;
                        name_in = el2.Attribute("Name").Value;
                        id_in = el2.Attribute("id").Value;
                        only_ev_str = "e:" + id_process + ":" + name_in + ":" + id_in;
                        llist_process.Add(only_ev_str);
                    }
                    aProc = llist_process.ToArray();
                    s_stroka = string.Join("&", aProc);
                    // A layer with no in events still adds "#", so group positions follow layer
                    // order.
                    process_return_str += s_stroka + "#";
                }
                int sr_len = process_return_str.Length;
                if (sr_len > 0)
                {
                    // Trims the last "#". With no layer children the method returns "".
                    process_return_str_out = process_return_str.Remove(sr_len - 1, 1);
                }
            }
            catch (Exception ex1)
            {
            }
            return process_return_str_out;
        }
        /// <summary>
        /// Builds proc and out-event groups for every direct child of the plan root, in the same
        /// "procs$events#" format as MAKING_STRING_LAYER. It does not call BUILD_PROCESS or pause
        /// first.
        /// </summary>
        static public string NEW_MAKING_STRING_LAYER(string pConnectionString)
        {
            int num = 1;
            string id_process = "";
            string s_name_item = "";
            string role_item = "";
            string s_id_out = "";
            string name_out = "";
            string id_out = "";
            string s_process_in_return_str = "";
            string s_process_out_return_str = "";
            XElement TreeLayers = null;
            num = 2;
            try
            {
                SqlConnection con = new SqlConnection(pConnectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_GET_PLAN_PROCESSES", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@parID_PROCESS", SqlDbType.BigInt)); cmd.Parameters["@parID_PROCESS"].Value = 1;
                using (SqlConnection cn = con)
                {
                    SqlDataReader rdr = null;
                    con.Open();
                    rdr = cmd.ExecuteReader(CommandBehavior.SingleRow);
                    num = 4;
                    while (rdr.Read())
                    {
                        SqlXml xml = rdr.GetSqlXml(0);
                        System.Xml.XmlReader XMLReaderDataP = xml.CreateReader();
                        TreeLayers = XElement.Load(XMLReaderDataP);
                    }
                    num = 5;
                    rdr.Close();
                }
                // Elements() takes root children of any name, while
                // NEW_MAKING_STRING_IN_EVENTS_LAYER takes only "layer". Group positions in the two
                // strings line up only when every root child is a layer.
                foreach (XElement elLayer in TreeLayers.Elements())
                {
                    //--------     получение списков параметров вершин layer     ------------
                    IEnumerable<XElement> elProcesses = from elProc1 in elLayer.Elements("proc")
                                                        select elProc1;
                    string only_node_str = "";
                    List<string> llist_node_str = new List<string>();
                    foreach (XElement el1 in elProcesses)
                    {
                        id_process = el1.Attribute("id").Value;
                        s_name_item = el1.Attribute("Name").Value;
                        role_item = el1.Attribute("Role").Value;
                        // A proc with id="12" Name="Review" Role="Manager" becomes
                        // "p12:Review:Manager". A missing Name or Role attribute throws, and the
                        // method then returns "".
                        only_node_str = "p" + id_process + ":" + s_name_item + ":" + role_item;
                        llist_node_str.Add(only_node_str);
                    }
                    string[] aa = llist_node_str.ToArray();
                    string process_all_out_str = string.Join("&", aa);
                    IEnumerable<XElement> elEv = from elEvent in elLayer.Elements("event")
                                                 where (string)elEvent.Attribute("type") == "out"
                                                 select elEvent;
                    string only_ev_str = "";
                    List<string> llist_ev_str = new List<string>();
                    foreach (XElement el2 in elEv)
                    {
                        s_id_out = el2.Attribute("idp").Value;
                        name_out = el2.Attribute("Name").Value;
                        id_out = el2.Attribute("id").Value;
                        only_ev_str = "e:" + s_id_out + ":" + name_out + ":" + id_out;
                        llist_ev_str.Add(only_ev_str);
                    }
                    string[] ab = llist_ev_str.ToArray();
                    string s_event_out_str = string.Join("&", ab);
                    // A child with no procs and no out events still adds "$#", which keeps one
                    // group per root child.
                    s_process_in_return_str += (process_all_out_str +
                        "$" + s_event_out_str + "#");
                }
                int sr_len_in = s_process_in_return_str.Length;
                if (sr_len_in > 0)
                {
                    // Drops the trailing "#". For a single layer with proc 12 and no events, the
                    // result is "p12:Review:Manager$".
                    s_process_out_return_str = s_process_in_return_str.Remove(sr_len_in - 1, 1);
                }
            }
            catch (Exception ex1)
            {
            }
            // Returns "" when the plan has no root children or when any step inside the try block
            // threw.
            return s_process_out_return_str;
        }
    }
}
