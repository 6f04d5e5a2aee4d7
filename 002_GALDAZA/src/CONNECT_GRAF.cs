/*
 * Turns an XML process plan into text strings that describe a layered graph of events and
 * procedures, and writes business procedures, their operations and their connections to the
 * database from delimiter-packed strings through WriteBD and ReadBD. The first graph builder walks
 * the plan's top-level elements as numbered layers, each with an input-event row, a procedure row
 * and an output-event row. It carries output events that one layer does not consume into the next
 * layer, hands the layered XML to Cl_GENERATE_GRAF for cleaning and correction, and appends an
 * edge list built from every event-to-procedure link. The second builder emits only the edge list.
 * The ObmenBD methods parse '*'-separated records with fixed markers; graph errors are shown in a
 * message box and yield an empty string, while database errors are rethrown as
 * ApplicationException carrying the step reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;


namespace GaldaZa
{
    /// <summary>
    /// Holds only static builders; nothing is kept between calls.
    /// </summary>
    public class CONNECT_GRAF
    {
        /// <summary>
        /// Builds "rows%edges". The rows part is the text of every row element after cleaning and
        /// correction, joined by '#'. The edges part has one "kind hash_id:kind hash_id" entry per
        /// in or out event, joined by '&amp;'. If any step throws, the failing p_step is shown in a
        /// message box and the method returns an empty string.
        /// </summary>
        public static string MAKING_STRING_CONNECT_GRAF(string pConnectionString, string sXML_PLAN_PROCESS)
        {
            // p_step records the last stage reached so the message box can tell which stage threw;
            // the values are labels rather than a strict sequence.
            int p_step = 1; 
            // rez stays "" unless the final assignment after both transformations is reached.
            string rez = "";
            string sID_Proc="";
            string sName_Proc="";
            string sRole = "";
            string sType_Proc = "";
            string sID_Event = "";
            string sName_Event ="";
            string sWhere = "";
            string Id_Proc_Event = "";
            string sZBD_Role_Proc = "";
            string sKind_event = "";
            string sWhere_row_next = "";
            string sData = "";


            XElement oPlanProcess = null; 

            try
            {
                p_step = 2; 
                // Malformed XML throws here, lands in the catch and leaves the result empty.
                oPlanProcess = XElement.Parse(sXML_PLAN_PROCESS);
                p_step = 3; 

                string sWhere_row_last = "";

                // Every in and out event adds one join, even when its h_kod is a duplicate left
                // out of the row text, so the edge list can hold more links than the rows show.
                List<Cl_Join> oListJoin = new List<Cl_Join>();

                p_step = 4; 
                // RemoveAll drops the template's layer child, leaving an empty vroot element that
                // then collects one layer per plan element.
                string sFirstLayer = "<vroot><layer id=\"1\"></layer></vroot>";
                XElement oXElement = XElement.Parse(sFirstLayer);
                oXElement.RemoveAll();

                int k = 0;
                // oListLocal_for_on holds the h_kod values already written into the row being
                // built, so each h_kod appears at most once per row. oListLocal_for_on9999 holds
                // the h_kod values of the previous layer's output events.
                List<string> oListLocal_for_on = new List<string>();
                List<string> oListLocal_for_on9999 = new List<string>();

                p_step = 5; 
                // Each direct child of the plan root becomes one layer, numbered from 1 by k in
                // document order; only its own event and proc children feed that layer's three
                // rows.
                foreach (XElement oElm in oPlanProcess.Elements())
                {
                    k++;
                    string sk = Convert.ToString(k);

                    p_step = 6; 
                    // The layer's id is the text of k, which is how the next pass finds it again.
                    XElement oLayer = new XElement("layer", new XAttribute("id", sk));

                    p_step = 7; 
                    List<string> oListLocalPoint = new List<string>();
                    List<string> oListLocalEvent = new List<string>();
                    List<string> oListLocalNEWEvent = new List<string>();

                    p_step = 8; 
                    string sLastRow = "";
                    oListLocal_for_on9999.Clear();

                    // From the second layer on, the previous layer's output_event row is read and
                    // then removed. Only the final layer keeps an output_event row; earlier
                    // outputs reappear in the following layer's input row instead.
                    if (k > 1)
                    {

                        int kPrev = k - 1;
                        string nomPrevLayer = Convert.ToString(kPrev);

                        p_step = 9; 
                        // First finds the layer added on the previous pass, which exists because
                        // each completed pass adds one layer holding one output_event row.
                        XElement oLastLayer = oXElement.Elements("layer").Where(elemL => (string)elemL.Attribute("id") == nomPrevLayer).First();
                        
                        p_step = 10;
                        XElement oLastRow = oLastLayer.Elements("row").Where(elemL => (string)elemL.Attribute("sort") == "output_event").First();
                        p_step = 11; 
                        sLastRow = oLastRow.Value;
                        p_step = 12;
                        oLastRow.Remove();
                        p_step = 14; 
                        // Entries have the form "e<kind>:<h_kod>_<id>:<name>". For "e1:A_5:X", the
                        // second part "A_5" split on '_' gives the h_kod "A". RemoveEmptyEntries
                        // makes an empty output row yield no entries.
                        string[] mas = sLastRow.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
                        p_step = 15; 
                        foreach (string wEl in mas)
                        {
                            string[] massFirst = wEl.Split(':');
                            string Right_2 = massFirst[1];
                            string[] masRight_1 = Right_2.Split('_');
                            oListLocal_for_on9999.Add(masRight_1[0]);
                        }
                    }
                    oListLocal_for_on.Clear();
                    p_step = 16; 
                    // Only events whose type attribute is exactly "in" are taken. If a required
                    // attribute is missing, .Value throws and the whole build aborts.
                    IEnumerable<XElement> oRowsEventIn = from elEventIn in oElm.Elements("event")
                                                          where (string)elEventIn.Attribute("type") == "in"
                                                          select elEventIn;
                    p_step = 17; 
                    foreach (XElement oRowEventIn in oRowsEventIn)
                    {
                        Id_Proc_Event = oRowEventIn.Attribute("idp").Value;
                        sName_Event = oRowEventIn.Attribute("Name").Value;
                        sID_Event = oRowEventIn.Attribute("id").Value;
                        sKind_event = oRowEventIn.Attribute("kind").Value;
                        sZBD_Role_Proc = oRowEventIn.Attribute("h_kod").Value;

                        // Input link from the event node (kind "e", hash h_kod, event id) to its
                        // procedure (kind "p", hash "0", id taken from idp).
                        Cl_Join cl = new Cl_Join();
                        cl.propNode1_kind = "e";
                        cl.propNode1_Hash = sZBD_Role_Proc;
                        cl.propNode1_Id = sID_Event;
                        cl.propNode2_kind = "p";
                        cl.propNode2_Hash = "0";
                        cl.propNode2_Id = Id_Proc_Event;
                        oListJoin.Add(cl);
                     
                        p_step = 18; 
                        // nID tests whether this h_kod is already in the current input row;
                        // nID_9999 tests whether it came out of the previous layer.
                        int nID = oListLocal_for_on.IndexOf(sZBD_Role_Proc);
                        int nID_9999 = oListLocal_for_on9999.IndexOf(sZBD_Role_Proc);


                        p_step = 19; 
                        // On the first layer there is no previous output, so each new h_kod is
                        // written with its own kind.
                        if ( k == 1 && nID == -1)
                        {
                            sWhere = "e" + sKind_event + ":" + sZBD_Role_Proc + "_" + sID_Event + ":" + sName_Event;
                            oListLocalEvent.Add(sWhere);
                            oListLocal_for_on.Add(sZBD_Role_Proc);
                        }

                        p_step = 20; 
                        // On later layers, an h_kod that the previous layer output is written with
                        // kind 9999 instead. For h_kod "A", id 7 and name "Z", the entry becomes
                        // "e9999:A_7:Z".
                        if (k > 1 && nID == -1)
                        {
                            sWhere = "e" + sKind_event + ":" + sZBD_Role_Proc + "_" + sID_Event + ":" + sName_Event;
                            if (nID_9999 > -1)
                            {
                                sWhere = "e9999:" + sZBD_Role_Proc + "_" + sID_Event + ":" + sName_Event;
                            }
                            oListLocalEvent.Add(sWhere);
                            oListLocal_for_on.Add(sZBD_Role_Proc);
                        }
                    }

                    p_step = 21; 
                    // Previous-layer outputs whose h_kod no input event of this layer uses are
                    // carried forward unchanged, after this layer's own events. Example: previous
                    // output "e1:A_5:X&e2:B_6:Y" and a single in event for A with id 7 and name Z
                    // give the input row "e9999:A_7:Z&e2:B_6:Y".
                    if (k > 1)
                    {

                        string[] massFirst = sLastRow.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries);

                        foreach (string element in massFirst)
                        {

                            p_step = 22; 
                            // The carried entry is rebuilt from its first three ':'-separated
                            // parts.
                            string[] massSecond = element.Split(':');

                            p_step = 23; 
                            string Left_1 = massSecond[0];
                            string Right_1 = massSecond[1];
                            string Right_2 = massSecond[2];
                            string[] masRight_1 = Right_1.Split('_');

                            p_step = 24; 
                            string num_kod = masRight_1[0];
                            string snum_kod = "=" + num_kod;
                            // nRole is -1 when none of this layer's input events has this h_kod.
                            int nRole = oListLocal_for_on.IndexOf(num_kod);
                            if (nRole <= -1)
                            {
                                sWhere = Left_1 + ":" + Right_1 + ":" + Right_2;
                                oListLocalEvent.Add(sWhere);
                            }
                        }
                    }

                    p_step = 25; 
                    string sRowInput_Event = "";
                    // An empty list gives an empty string, so the input_event row is still added,
                    // just with no text.
                    sRowInput_Event = String.Join("&", oListLocalEvent);

                    p_step = 26; 
                    // The sort attribute names the row kind; the next pass looks up its
                    // predecessor's output by sort "output_event".
                    XElement oNewRow = new XElement("row", sRowInput_Event);
                    XAttribute oSort = new XAttribute("sort", "input_event");
                    oNewRow.Add(oSort);
                    oLayer.Add(oNewRow);
                    p_step = 27; 
                    // Every proc child is listed, without de-duplication, as
                    // "p<id>:<Name>:<Role>:<type>".
                    IEnumerable<XElement> oRowsProc = from elProc in oElm.Elements("proc")
                                                       select elProc;
                    foreach (XElement oRowProc in oRowsProc)
                    {
                        p_step = 28; 
                        sID_Proc = oRowProc.Attribute("id").Value;
                        sName_Proc = oRowProc.Attribute("Name").Value;
                        sRole = oRowProc.Attribute("Role").Value;
                        sType_Proc = oRowProc.Attribute("type").Value;

                        sWhere = "p" + sID_Proc + ":" + sName_Proc + ":" + sRole + ":" + sType_Proc;
                        oListLocalPoint.Add(sWhere);
                    }
                    p_step = 29; 
                    String sRowProc = String.Join("&", oListLocalPoint);

                    p_step = 30; 
                    XElement oRow = new XElement("row", sRowProc);
                    XAttribute oSortProc = new XAttribute("sort", "proc");
                    oRow.Add(oSortProc);
                    oLayer.Add(oRow);
                    // Cleared again so output events are de-duplicated only against each other,
                    // not against the input row.
                    oListLocal_for_on.Clear();
                    
                    p_step = 31; 
                    IEnumerable<XElement> oRowsEventOut = from elEventOut in oElm.Elements("event")
                                                          where (string)elEventOut.Attribute("type") == "out"
                                                          select elEventOut;
                    p_step = 32; 
                    foreach (XElement oRowEventOut in oRowsEventOut)
                    {
                        p_step = 33;
                        Id_Proc_Event = oRowEventOut.Attribute("idp").Value;
                        sName_Event = oRowEventOut.Attribute("Name").Value;
                        sID_Event = oRowEventOut.Attribute("id").Value;
                        sKind_event = oRowEventOut.Attribute("kind").Value;
                        sZBD_Role_Proc = oRowEventOut.Attribute("h_kod").Value;

                        // Output link runs the other way: from the procedure (kind "p", hash "0")
                        // to the event node.
                        Cl_Join cl = new Cl_Join();
                        cl.propNode1_kind = "p";
                        cl.propNode1_Hash = "0";
                        cl.propNode1_Id = Id_Proc_Event;
                        cl.propNode2_kind = "e";
                        cl.propNode2_Hash = sZBD_Role_Proc;
                        cl.propNode2_Id = sID_Event;
                        oListJoin.Add(cl);
                        p_step = 34;
                        int nIDOut = oListLocal_for_on.IndexOf(sZBD_Role_Proc);

                        p_step = 35; 
                        // Only the first out event per h_kod in this layer enters the output row,
                        // and its kind is kept as given, never 9999.
                        if (nIDOut == -1)
                        {
                            sWhere = "e" + sKind_event + ":" + sZBD_Role_Proc + "_" + sID_Event + ":" + sName_Event;
                            oListLocalNEWEvent.Add(sWhere);
                            oListLocal_for_on.Add(sZBD_Role_Proc);
                        }
                    }

                    p_step = 36; 
                    String sRowOut = String.Join("&", oListLocalNEWEvent);

                    p_step = 37; 
                    XElement oNewRowOut = new XElement("row", sRowOut);
                    XAttribute oSortOut = new XAttribute("sort", "output_event");
                    oNewRowOut.Add(oSortOut);
                    oLayer.Add(oNewRowOut);
                    // The layer is attached only after all three rows exist, which lets the next
                    // pass find it by id.
                    oXElement.Add(oLayer);
                }
            
                string dData = "";

                dData = oXElement.ToString();
                p_step = 371; 
                // The layered XML is round-tripped as text. It is serialized, transformed by
                // CLEAN_NODE_GRAF and reparsed. It is then serialized again for CORRECT_NODE_GRAF,
                // which also receives the join list and the connection string.
                string sXmlClean = Cl_GENERATE_GRAF.CLEAN_NODE_GRAF(dData);

                oXElement = null;
                oXElement = XElement.Parse(sXmlClean);

                dData = oXElement.ToString();
                p_step = 372;
                sXmlClean = Cl_GENERATE_GRAF.CORRECT_NODE_GRAF(dData, oListJoin, pConnectionString);

                oXElement = null;
                oXElement = XElement.Parse(sXmlClean);

                string sResult = "";

                p_step = 38;
                // Descendants yields rows in document order, so the '#'-separated pieces follow
                // the layer order of the XML returned by CORRECT_NODE_GRAF.
                IEnumerable<XElement> sXmlResult = from elRow in oXElement.Descendants("row")
                                                     select elRow;
                p_step = 3;
                foreach (XElement cItemElement in sXmlResult)
                {
                    sResult = sResult + cItemElement.Value + "#";
                }
                p_step = 42;
                // TrimEnd removes every trailing '#', so empty rows at the very end leave no
                // separator behind.
                string sResult_2 = sResult.TrimEnd('#');
                string sConcat = "";

                p_step = 43; 
                foreach (Cl_Join cItem_Join in oListJoin)
                {
                    string pnode1_kind = cItem_Join.propNode1_kind;
                    string pnode1_Hash = cItem_Join.propNode1_Hash;
                    string pnode1_Id = cItem_Join.propNode1_Id;
                    string pnode2_kind = cItem_Join.propNode2_kind;
                    string pnode2_Hash = cItem_Join.propNode2_Hash;
                    string pnode2_Id = cItem_Join.propNode2_Id;

                    // For an in event with h_kod "A", id 7 and idp 3, this yields "eA_7:p0_3&".
                    string svis = pnode1_kind + pnode1_Hash + "_" + pnode1_Id + ":" + pnode2_kind + pnode2_Hash + "_" + pnode2_Id + "&";

                    sConcat = sConcat + svis;
                }
                p_step = 44; 
                string sConcat_2 = sConcat.TrimEnd('&');

                // '%' splits the row text from the edge list; with no joins the result ends with
                // '%'.
                rez = sResult_2 + "%" + sConcat_2;

            }
            catch (Exception oEx)
            {
                // After the message box rez is still empty, so callers receive "" on any failure.
                MessageBox.Show("Err MAKING_STRING_DATA_FOR_DRAW_GRAF - " + Convert.ToString(p_step) +
                    "  " + oEx.Message);
            }

            return rez;
         }

        /// <summary>
        /// Builds only an edge list, one entry per event anywhere in the plan, joined by '&amp;'.
        /// Unlike the layered builder, it puts the procedure's type rather than "0" after "p" and
        /// does no de-duplication. It returns an empty string after a message box when anything
        /// throws.
        /// </summary>
        public static string MAKING_STRING_CONNECT_GRAF_NEW(string pConnectionString, string sXML_PLAN_PROCESS)
        {
            int p_step = 1; 
            string rez = "";
            List<string> oListLocalNEWEvent = new List<string>();

            XElement oPlanProcess = null; 

            try
            {
                p_step = 2;
                oPlanProcess = XElement.Parse(sXML_PLAN_PROCESS);

                // Descendants reaches events at any depth, not only children of the top-level
                // elements.
                IEnumerable<XElement> oRowsEvent = from el in oPlanProcess.Descendants("event")
                                                   select el;

                foreach (XElement oRowEvent in oRowsEvent)
                {
                    string sID_Event = oRowEvent.Attribute("id").Value;
                    string sType = oRowEvent.Attribute("type").Value;
                    string sZBD_Role_Proc = oRowEvent.Attribute("h_kod").Value;

                    string id_proc_event = oRowEvent.Attribute("idp").Value;

                    // The event's procedure is looked up by id among all proc elements. First
                    // throws when none matches, which aborts the whole list.
                    XElement oRowsEvent_proc = oPlanProcess.Descendants("proc").Where(elem => (string)elem.Attribute("id") == id_proc_event).First();
                    string sKindProc = oRowsEvent_proc.Attribute("type").Value;

                    string sNewEvent_InPoint = "";
                    string sNewEvent_ProcOut = "";

                    // For type "in" with h_kod "A", id 7, idp 3 and proc type "2", the entry is
                    // "eA_7:p2_3"; for "out" the same parts give "p2_3:eA_7". Events of any other
                    // type add nothing.
                    if (sType == "in")
                    {
                        sNewEvent_InPoint = "e" + sZBD_Role_Proc + "_" + sID_Event + ":" + "p" + sKindProc + "_" + id_proc_event;
                        oListLocalNEWEvent.Add(sNewEvent_InPoint);
                    }

                    if (sType == "out")
                    {
                        sNewEvent_ProcOut = "p" + sKindProc + "_" + id_proc_event + ":" + "e" + sZBD_Role_Proc + "_" + sID_Event;
                        oListLocalNEWEvent.Add(sNewEvent_ProcOut);
                    }
                }
                rez = String.Join("&", oListLocalNEWEvent);
            }
            catch (Exception oEx)
            {
                // p_step is never changed after 2, so the message does not tell which event
                // failed.
                MessageBox.Show("Err MAKING_STRING_DATA_FOR_DRAW_GRAF - " + Convert.ToString(p_step) +
                    "  " + oEx.Message);
            }

            return rez;
        }
        public CONNECT_GRAF()
        {
        }
    }
    /// <summary>
    /// Plain record of event fields with public members; this file neither reads nor writes it.
    /// </summary>
    public class ElementEvent
    {
        public long Id_Role;
        public long Id_Proc;
        public string NameEvent;
        public long Id_Event;
        public long token;
        public Int32 time_event;
        public long subprocess;
        public long label_subprocess;
        public long label_calling_subprocess;
        public Int32 kind_event;
        public Int32 item_resource;
        public ElementEvent()
        {
        }
    }
    /// <summary>
    /// Same fields as ElementEvent plus priority_proc.
    /// </summary>
    public class Event_from_queue
    {
        public long Id_Role;
        public long Id_Proc;
        public string NameEvent;
        public long Id_Event;
        public long token;
        public Int32 time_event;
        public long subprocess;
        public long label_subprocess;
        public long label_calling_subprocess;
        public Int32 kind_event;
        public Int32 item_resource;
        public Int32 priority_proc;
        public Event_from_queue()
        {
        }
    }
    /// <summary>
    /// [Serializable] makes it usable with .NET runtime serialization; it holds a subset of the
    /// Event_from_queue fields.
    /// </summary>
    [Serializable]
    public class Event_from_queue_serialized
    {
        public long Id_Proc;
        public string NameEvent;
        public long Id_Event;
        public long token;
        public Int32 time_event;
        public Int32 priority_proc;
        public Event_from_queue_serialized()
        {
        }
    }
    /// <summary>
    /// Pairs a PRIORITY value with an Event_from_queue; EventFromQueue is null until assigned.
    /// </summary>
    public class Event_from_queue_with_priority
    {
        public Int32 PRIORITY;
        public Event_from_queue EventFromQueue;
        public Event_from_queue_with_priority()
        {
        }
    }
    /// <summary>
    /// Static methods that write a business procedure, its operations and its connections to the
    /// database by parsing the caller's packed strings. Each returns 0 or throws an
    /// ApplicationException whose text starts with the method name and the p_step reached.
    /// </summary>
    public class ObmenBD
    {
        /// <summary>
        /// Inserts the procedure row first, then one operation per '*'-separated record, then calls
        /// WriteCurrentProc with "555" and the procedure id. Each record has the form
        /// "&lt;type&gt;&gt;&lt;name&gt;id&lt;id&gt;l&lt;left&gt;t&lt;top&gt;s_y&lt;sign&gt;". For
        /// example, "3&gt;Check id12l100.5t40s_y1" gives type 3, name "Check", id 12, left 101, top
        /// 40 and sign 1.
        /// </summary>
        public static Int32 PROC_INSERT_BO(string pConnectionString, long P_lnID_BP,
            string sNameProc, string sSendData, long pID_POST)
        {
            Int32 p_step = 0;
            Int32 nStatus_Q = 0;
            int rez = -99;

            string sType_BP = "";
            string sRight = "";
            string sRight_2 = "";
            string sRight_3 = "";
            string sRight_4 = "";
            string sRight_5 = "";
            string sRight_6 = "";
            string sRight_7 = "";
            string sRight_8 = "";

            clPROCEDURE objRol; 

            try
            {
                p_step = 1;
                objRol = new clPROCEDURE();

                // Only the id, name and post come from the caller; key code, priority and type are
                // 0, and the full name and description are fixed texts.
                objRol.propKOD_TP = 0L;
                objRol.propID_BP = P_lnID_BP;
                objRol.propNAME_BP = sNameProc.Trim();
                objRol.propFULL_NAME_BP = "Не определено";
                objRol.propPRIORITY = 0;
                objRol.propDATE_CREATE = System.DateTime.Now;
                objRol.propDESCRIPTION = "Описание отсутствует";
                objRol.propFK_ID_POST = pID_POST;
                objRol.propTYPE_BP = 0;

                int nRet = WriteBD.INSERT_BP(pConnectionString, objRol);
                objRol = null;
                // A negative status from INSERT_BP stops the method before any operation is
                // parsed.
                if (nRet < 0)
                {
                    System.Exception ex = new System.Exception("Ошибка записи бизнес процедуры в БД");
                    throw ex;
                }

                // Every piece between '*' must be a full record. An empty piece, such as one from
                // an empty sSendData or a trailing '*', has no '>', so Substring throws.
                string[] masOperation = sSendData.Split('*');
                foreach (string element in masOperation)
                {
                    p_step = 2; 
                    // Markers are searched left to right, each in the remainder after the previous
                    // one. The name therefore ends at its first "id", and the id ends at the first
                    // 'l' after that.
                    Int32 n1 = element.IndexOf('>');
                    sType_BP = element.Substring(0, n1);
                    sRight = element.Substring(n1 + 1, element.Length - (n1 + 1));
                    Int32 n2 = sRight.IndexOf("id");
                    sRight_2 = sRight.Substring(0, n2);
                    sRight_3 = sRight.Substring(n2 + 2, sRight.Length - (n2 + 2));
                    Int32 n3 = sRight_3.IndexOf('l');
                    sRight_4 = sRight_3.Substring(0, n3);
                    sRight = sRight_3.Substring(n3 + 1, sRight_3.Length - (n3 + 1));
                    Int32 n4 = sRight.IndexOf('t');
                    sRight_5 = sRight.Substring(0, n4);
                    sRight_6 = sRight.Substring(n4 + 1, sRight.Length - (n4 + 1));
                    Int32 n5 = sRight_6.IndexOf("s_y");
                    sRight_7 = sRight_6.Substring(0, n5);
                    sRight_8 = sRight_6.Substring(n5 + 3, sRight_6.Length - (n5 + 3));
                    p_step = 3; 

                    clOPERATION objOperation = new clOPERATION();
                    
                    objOperation.propID_BO = Convert.ToInt64(sRight_4);
                    objOperation.propFK_ID_BP = P_lnID_BP;
                    objOperation.propNAME_BO = sRight_2.Trim();
                    objOperation.propKOD_TYPE_BO = Convert.ToInt32(sType_BP);
                    objOperation.propSYGN_Y = Convert.ToInt32(sRight_8);


                    char sDecPoint = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator[0];
                    Int32 nzif_left = sRight_5.IndexOf('.');
                    if (nzif_left > -1)
                    {
                        string sX = sRight_5.Replace('.', sDecPoint);
                        double dX1 = Convert.ToDouble(sX);
                        // Fractional coordinates are rounded up, so 100.2 becomes 101 and -3.5
                        // becomes -3; whole-number text is converted directly.
                        objOperation.propPOS_LEFT = Convert.ToInt32(Math.Ceiling(dX1));
                    }
                    else
                    {
                        objOperation.propPOS_LEFT = Convert.ToInt32(sRight_5);
                    }

                    Int32 nzif_top = sRight_7.IndexOf('.');
                    if (nzif_top > -1)
                    {
                        string sY = sRight_7.Replace('.', sDecPoint);
                        double dY1 = Convert.ToDouble(sY);
                        objOperation.propPOS_TOP = Convert.ToInt32(Math.Ceiling(dY1));
                    }
                    else
                    {
                        objOperation.propPOS_TOP = Convert.ToInt32(sRight_7);
                    }

                    objOperation.propDATE_CREATE = System.DateTime.Now;

                    p_step = 4;
                    nStatus_Q = WriteBD.INSERT_BO(pConnectionString, objOperation);
                    objOperation = null;
                    // A negative status aborts the remaining records; records written before it
                    // are not undone here.
                    if (nStatus_Q < 0)
                    {
                        System.Exception ex = new System.Exception("Ошибка записи в БД");
                        throw ex;
                    }
                }
                // Reached only after every operation was written.
                Cl_CommonFunc.WriteCurrentProc(pConnectionString, "555", P_lnID_BP);
                rez = 0;
            }
            catch (System.Exception oEx1)
            {
                // The wrapper keeps only the inner message text, with the step number in front.
                string s1 = Convert.ToString(p_step); 
                throw new System.ApplicationException("PROC_INSERT_BO: " + s1 + " error.>>" + oEx1.Message);
            }
            return rez;
        }

        /// <summary>
        /// Updates a procedure's operations from the same record format as PROC_INSERT_BO.
        /// Operations absent from sSendData are deleted first, then each listed record is passed to
        /// UPDATA_OPERATION. The procedure row itself is not written here.
        /// </summary>
        public static Int32 PROC_UPDATA_BO(string pConnectionString, long P_lnID_BP, 
            string sNameProc, string sSendData)
        {
            Int32 p_step = 0;
            Int32 nStatus_Q = 0;
            int rez = -99;

            string sType_BP = "";
            string sRight = "";
            string sRight_2 = "";

            string sRight_3 = "";

            string sRight_4 = "";
            string sRight_5 = "";
            string sRight_6 = "";
            string sRight_7 = "";
            string sRight_8 = "";

            try
            {
                //определить какие бизнес объекты удалить
                p_step = 1;
                // Runs before any update, so a failure during deletion stops the method before any
                // operation is updated.
                PROC_DELETE_NOT_ACTIV_BO(pConnectionString, P_lnID_BP, sSendData);
                p_step = 2;
                // The parsing repeats PROC_INSERT_BO. A record missing '>', "id", 'l' or 't'
                // already fails in the delete step, while one missing "s_y" fails only here, after
                // deletions.
                string[] masOperation = sSendData.Split('*');
                foreach (string element in masOperation)
                {
                    p_step = 3;
                    Int32 n1 = element.IndexOf('>');
                    sType_BP = element.Substring(0, n1);
                    sRight = element.Substring(n1 + 1, element.Length - (n1 + 1));
                    Int32 n2 = sRight.IndexOf("id");
                    sRight_2 = sRight.Substring(0, n2);
                    sRight_3 = sRight.Substring(n2 + 2, sRight.Length - (n2 + 2));
                    Int32 n3 = sRight_3.IndexOf('l');
                    sRight_4 = sRight_3.Substring(0, n3);
                    sRight = sRight_3.Substring(n3 + 1, sRight_3.Length - (n3 + 1));
                    Int32 n4 = sRight.IndexOf('t');
                    sRight_5 = sRight.Substring(0, n4);
                    sRight_6 = sRight.Substring(n4 + 1, sRight.Length - (n4 + 1));
                    Int32 n5 = sRight_6.IndexOf("s_y");
                    sRight_7 = sRight_6.Substring(0, n5);
                    sRight_8 = sRight_6.Substring(n5 + 3, sRight_6.Length - (n5 + 3));
                    p_step = 4;
                    clOPERATION objOperation = new clOPERATION();
                    objOperation.propID_BO = Convert.ToInt64(sRight_4);
                    objOperation.propFK_ID_BP = P_lnID_BP;
                    objOperation.propNAME_BO = sRight_2.Trim();
                    objOperation.propKOD_TYPE_BO = Convert.ToInt32(sType_BP);
                    objOperation.propSYGN_Y = Convert.ToInt32(sRight_8);

                    char sDecPoint = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator[0];
                    Int32 nzif_left = sRight_5.IndexOf('.');
                    if (nzif_left > -1)
                    {
                        string sX = sRight_5.Replace('.', sDecPoint);
                        double dX1 = Convert.ToDouble(sX);
                        objOperation.propPOS_LEFT = Convert.ToInt32(Math.Ceiling(dX1));
                    }
                    else
                    {
                        objOperation.propPOS_LEFT = Convert.ToInt32(sRight_5);
                    }

                    Int32 nzif_top = sRight_7.IndexOf('.');
                    if (nzif_top > -1)
                    {
                        string sY = sRight_7.Replace('.', sDecPoint);
                        double dY1 = Convert.ToDouble(sY);
                        objOperation.propPOS_TOP = Convert.ToInt32(Math.Ceiling(dY1));
                    }
                    else
                    {
                        objOperation.propPOS_TOP = Convert.ToInt32(sRight_7);
                    }

                    objOperation.propDATE_CREATE = System.DateTime.Now;
                    
                    p_step = 5;
                    nStatus_Q = WriteBD.UPDATA_OPERATION(pConnectionString, objOperation);
                    objOperation = null;
                    if (nStatus_Q < 0)
                    {
                        System.Exception ex = new System.Exception("Ошибка обновления записи в БД");
                        throw ex;
                    }
                }
                rez = 0;
            }
            catch (System.Exception oEx)
            {
                string s1 = Convert.ToString(p_step); 
                throw new System.ApplicationException("PROC_UPDATA_BO: " + s1 + " error.>>" + oEx.Message);
            }
            return rez;
        }

        /// <summary>
        /// Empties the receive table, then writes into it the id of every operation listed in
        /// sSendData together with the procedure id. It then reads pairs through
        /// ReadRoll_NOT_ACTIVE_BO and, for each pair's first id, deletes the operation's attributes
        /// and then the operation row.
        /// </summary>
        public static Int32 PROC_DELETE_NOT_ACTIV_BO(string pConnectionString, long P_lnID_BP,  string sSendData)
        {
            Int32 p_step = 0;
            Int32 nStatus_Q = 0;
            int rez = -99;

            string sType_BP = "";
            string sRight = "";
            string sRight_2 = "";

            string sRight_3 = "";

            string sRight_4 = "";
            string sRight_5 = "";
            string sRight_6 = "";

            List<CL_ID1_ID2> olist;

            try
            {
                p_step = 1;
                // Truncating first means the table holds only this call's ids when
                // ReadRoll_NOT_ACTIVE_BO runs.
                WriteBD.TRUNCATE_TOPERATION_RECEIVE(pConnectionString);
                p_step = 2;
                string[] masOperation = sSendData.Split('*');
                foreach (string element in masOperation)
                {
                    p_step = 3;
                    // Same marker parsing as PROC_INSERT_BO, but it stops after 't' and uses only
                    // the id between "id" and 'l'.
                    Int32 n1 = element.IndexOf('>');
                    sType_BP = element.Substring(0, n1);
                    sRight = element.Substring(n1 + 1, element.Length - (n1 + 1));
                    Int32 n2 = sRight.IndexOf("id");
                    sRight_2 = sRight.Substring(0, n2);
                    sRight_3 = sRight.Substring(n2 + 2, sRight.Length - (n2 + 2));
                    Int32 n3 = sRight_3.IndexOf('l');
                    sRight_4 = sRight_3.Substring(0, n3);
                    sRight = sRight_3.Substring(n3 + 1, sRight_3.Length - (n3 + 1));
                    Int32 n4 = sRight.IndexOf('t');
                    sRight_5 = sRight.Substring(0, n4);
                    sRight_6 = sRight.Substring(n4 + 1, sRight.Length - (n4 + 1));
                    
                    p_step = 4;
                    long lIdOper = Convert.ToInt64(sRight_4);

                    p_step = 5;
                    // A negative status stops the method before any deletion.
                    nStatus_Q = WriteBD.INSERT_BO_TO_OPERATION_RECEIV(pConnectionString, lIdOper, P_lnID_BP);
                    if (nStatus_Q < 0)
                    {
                        System.Exception ex = new System.Exception("Ошибка записи в БД");
                        throw ex;
                    }
                }

                //удаление атрибутов и самих операций
                olist = ReadBD.ReadRoll_NOT_ACTIVE_BO(pConnectionString, P_lnID_BP);
                // Each operation's attributes are deleted before the operation itself. Split
                // always yields at least one piece, so errors in this phase report p_step 5, the
                // last value set in the loop.
                foreach (CL_ID1_ID2 oItem in olist)
                {
                    long lID_Oper = oItem.propID1;
                    long lIdNom = oItem.propID2;
                    WriteBD.DELETE_ATTR_OPERATION(pConnectionString, lID_Oper);
                    WriteBD.DELETE_OPERATION_FROM_TOPERATION(pConnectionString, lID_Oper);
                }
                rez = 0;

            }
            catch (System.Exception oEx1)
            {
                string s1 = Convert.ToString(p_step); 
                throw new System.ApplicationException("PROC_DELETE_NOT_ACTIV_BO: " + s1 + " error.>>" + oEx1.Message);
            }
            return rez;
        }

        /// <summary>
        /// Writes one connection per '*'-separated record of the form
        /// "&lt;id&gt;:&lt;type&gt;:&lt;start&gt;:&lt;finish&gt;:&lt;tag&gt;:&lt;figures&gt;". For
        /// example, "7:1:12:15:0:10,20;30,40" gives id 7, type 1, start 12, finish 15, tag 0 and
        /// figures "10,20;30,40". Returns 0 or throws an ApplicationException with the step
        /// reached.
        /// </summary>
        public static Int32 PROC_INSERT_CONNECT(string pConnectionString, long P_lnID_BP, string pSendDataConnnect)
        {
            Int32 p_step = 0;
            Int32 nStatus_Q = 0;
            int rez = -99; 
            string[] strVector;
            string[] strTag;

            try
            {
                p_step = 1;
                strVector = pSendDataConnnect.Split('*');
                foreach (string cItemVector in strVector)
                {
                    p_step = 2;
                    // Only the first five parts are converted; a record with fewer than five fails
                    // at strTag[4] with an index error.
                    strTag = cItemVector.Split(':');
                    p_step = 3;
                    clCONNECTION oRol = new clCONNECTION();
                    oRol.propKOD_CONNECT = 0L;
                    oRol.propID_CONNECT = Convert.ToInt64(strTag[0]);
                    oRol.propFK_ID_BP = P_lnID_BP;
                    oRol.propTYPE_CONNECT = Convert.ToInt32(strTag[1]);
                    oRol.propID_START_BO = Convert.ToInt64(strTag[2]);
                    oRol.propID_FIN_BO = Convert.ToInt64(strTag[3]);
                    oRol.propTAG_Y_N = Convert.ToInt32(strTag[4]);
                    // The five IndexOf/Substring steps skip exactly five ':', so the figure text
                    // keeps any ':' of its own, which a plain split would have cut. If there is no
                    // fifth ':', IndexOf returns -1 and the whole remainder, the tag text, becomes
                    // the figures.
                    Int32 n1 = cItemVector.IndexOf(':');
                    string xsTmp_1 = cItemVector.Substring(n1 + 1, cItemVector.Length - (n1 + 1));
                    
                    Int32 n2 = xsTmp_1.IndexOf(':');
                    string xsTmp_2 = xsTmp_1.Substring(n2 + 1, xsTmp_1.Length - (n2 + 1));
                    
                    Int32 n3 = xsTmp_2.IndexOf(':');
                    string xsTmp_3 = xsTmp_2.Substring(n3 + 1, xsTmp_2.Length - (n3 + 1));

                    Int32 n4 = xsTmp_3.IndexOf(':');
                    string xsTmp_4 = xsTmp_3.Substring(n4 + 1, xsTmp_3.Length - (n4 + 1));

                    Int32 n5 = xsTmp_4.IndexOf(':');
                    string xsTmp_5 = xsTmp_4.Substring(n5 + 1, xsTmp_4.Length - (n5 + 1));

                    oRol.propDATA_FIGURES = xsTmp_5; 
                    p_step = 4;
                    // A negative status aborts the remaining records.
                    nStatus_Q = WriteBD.INSERT_CONNECT(pConnectionString, oRol);
                    oRol = null;
                    if (nStatus_Q < 0)
                    {
                        System.Exception ex = new System.Exception("Ошибка записи в БД");
                        throw ex;
                    }
                }
                rez = 0;
            }
            catch (System.Exception oEx)
            {
                string s1 = Convert.ToString(p_step);
                throw new System.ApplicationException("PROC_INSERT_CONNECT: " + s1 + " error.>>" + oEx.Message);
            }
            return rez;
        }
        public ObmenBD()
        {
        }
    }
}
