/*
 * Turns an XML process plan into one text string that describes a layered graph for drawing: node
 * rows for each layer, plus edges between events and processes. MAKING_STRING_DATA_FOR_DRAW_GRAF
 * treats each child element of the plan as a layer. It writes that layer's input events, processes
 * and output events as '&'-joined rows in an intermediate XML tree, and collects event–process
 * edges as Cl_Join objects. The tree is then passed as a string to CLEAN_NODE_GRAF, which keeps
 * each event hash code only once, and then to CORRECT_NODE_GRAF, which re-marks kind-6 events that
 * feed a process. Some event kinds are rewritten to 9999 or 8888 through the CHECK_DELAY helpers:
 * 9999 when TAKE_DELAY_ATTRIB_EVENT_OUTPUT_DAY returns a positive value from a stored procedure,
 * otherwise 8888.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Data.SqlClient;
using System.Data;
using GaldaZa;


namespace GaldaZa 
{
    /// <summary>
    /// Has only static methods and no fields, so each call works only on its arguments and on what
    /// the database returns.
    /// </summary>
    public class Cl_GENERATE_GRAF
    {
        /// <summary>
        /// Returns "nodes%edges". Nodes are all row values joined by '#', and each row joins its
        /// items with '&amp;'. Items look like "e&lt;kind&gt;:&lt;hash&gt;_&lt;id&gt;:&lt;name&gt;"
        /// or "p&lt;id&gt;:&lt;Name&gt;:&lt;Role&gt;:&lt;type&gt;". Edges look like
        /// "e&lt;hash&gt;_&lt;id&gt;:p0_&lt;idp&gt;" or "p0_&lt;idp&gt;:e&lt;hash&gt;_&lt;id&gt;",
        /// joined by '&amp;'. On any exception it shows a message box and returns an empty string.
        /// </summary>
        public static string MAKING_STRING_DATA_FOR_DRAW_GRAF(string pConnectionString, string sXML_PLAN_PROCESS)
        {
            // Step marker that is updated as the method runs; the failing step's number is shown
            // in the error message.
            int IdError = 1;
            string mStringData = "";

            string g_id_proc = "";
            string g_name_proc = "";
            string g_role_proc = "";
            string g_type_proc = "";
            string s_id_ev = "";
            string s_name_ev = "";
            string s_id_node_ev = "";
            string s_h_kod = "";


            try
            {
                IdError = 2;
                // Every child element of the plan root counts as a layer, whatever its element
                // name.
                XElement el = XElement.Parse(sXML_PLAN_PROCESS);

                IdError = 3;
                string sKindEvent = "";
                List<Cl_Join> JoinForGraf = new List<Cl_Join>();

                IdError = 4;
                string vBaseRootxml = "<vroot><layer id=\"1\"></layer></vroot>";
                // The template is parsed and then emptied with RemoveAll, which leaves a bare
                // <vroot> that the generated layers are appended to.
                XElement nodeRootnPLAN_GRAF = XElement.Parse(vBaseRootxml);
                nodeRootnPLAN_GRAF.RemoveAll();

                int nLayer = 0;
                // Hash codes already written to the row being built; it is cleared before each row
                // so that only duplicates inside one row are skipped.
                List<string> gList_h_kod_Add = new List<string>();
                // Hash codes of the previous layer's output events, rebuilt for each layer.
                List<string> gList_h_kod_Out_Layer = new List<string>();


                IdError = 5;
                foreach (XElement layer in el.Elements())
                {
                    // Layer ids are assigned by position from 1 and are not read from the input,
                    // so the previous-layer lookup below can rely on id = nLayer - 1.
                    nLayer = nLayer + 1;
                    string sLayer = Convert.ToString(nLayer);

                    IdError = 6;
                    XElement L1_newData = new XElement("layer", new XAttribute("id", sLayer));

                    IdError = 7;
                    List<string> List_gString1 = new List<string>();


                    List<string> List_gString2 = new List<string>();
                    List<string> List_gString3 = new List<string>();

                    IdError = 8;
                    string s_event_out = "";
                    gList_h_kod_Out_Layer.Clear();

                    // From the second layer on, the previous layer's output row is taken out of
                    // the tree. Its events either match an input of this layer or are carried into
                    // this layer's input row below. As a result, only the last layer keeps an
                    // output_event row.
                    if (nLayer > 1)
                    {
                        int PrevLayer = nLayer - 1;
                        string nomPrevLayer = Convert.ToString(PrevLayer);

                        IdError = 9;
                        // First cannot come up empty here, because each earlier iteration appended
                        // a layer with exactly one output_event row.
                        XElement PrevLayerElements = nodeRootnPLAN_GRAF.Elements("layer").Where(elemL => (string)elemL.Attribute("id") == nomPrevLayer).First();
                        IdError = 10;
                        XElement pr_el = PrevLayerElements.Elements("row").Where(elemL => (string)elemL.Attribute("sort") == "output_event").First();

                        IdError = 11;
                        s_event_out = pr_el.Value;
                        IdError = 12;
                        pr_el.Remove();

                        IdError = 14;
                        string[] sEvents = s_event_out.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
                        IdError = 15;
                        foreach (string s in sEvents)
                        {
                            // Items have the form kind:hash_id:name, and the hash is the text
                            // before the first '_'. For example, "e3:A1_17:Start" gives "A1". An
                            // item without ':' would throw here.
                            string[] ev = s.Split(':');
                            string hev = ev[1];
                            string h = hev.Split('_')[0];
                            gList_h_kod_Out_Layer.Add(h);
                        }


                    }

                    gList_h_kod_Add.Clear();

                    IdError = 16;
                    var inEvents = from eIn in layer.Elements("event")
                                   where (string)eIn.Attribute("type") == "in"
                                   select eIn;


                    IdError = 17;
                    // An e→p edge is recorded for every input event, even when its node text is
                    // skipped below as a duplicate.
                    foreach (XElement Ein in inEvents)
                    {
                        s_id_ev = Ein.Attribute("idp").Value;
                        s_name_ev = Ein.Attribute("Name").Value;
                        s_id_node_ev = Ein.Attribute("id").Value;
                        sKindEvent = Ein.Attribute("kind").Value;
                        s_h_kod = Ein.Attribute("h_kod").Value;

                        Cl_Join rebro = new Cl_Join();
                        rebro.propNode1_kind = "e";
                        rebro.propNode1_Hash = s_h_kod;
                        rebro.propNode1_Id = s_id_node_ev;
                        rebro.propNode2_kind = "p";
                        // The process end of the edge uses hash "0", so its text becomes
                        // "p0_<idp>".
                        rebro.propNode2_Hash = "0";                      
                        rebro.propNode2_Id = s_id_ev;

                        JoinForGraf.Add(rebro);

                        IdError = 18;
                        // NumAdd finds duplicates within this layer's input row; NumAdd2 tells
                        // whether the previous layer produced this hash as an output.
                        int NumAdd = gList_h_kod_Add.IndexOf(s_h_kod);
                        int NumAdd2 = gList_h_kod_Out_Layer.IndexOf(s_h_kod);


                        IdError = 19;
                        // In the first layer the item keeps its own kind, because there is no
                        // previous layer to compare with.
                        if (nLayer == 1 && NumAdd == -1)
                        {
                            string ss_in = "e" + sKindEvent + ":" + s_h_kod + "_" + s_id_node_ev + ":" + s_name_ev;
                            List_gString1.Add(ss_in);

                            gList_h_kod_Add.Add(s_h_kod);
                        }



                        IdError = 20;
                        if (nLayer > 1 && NumAdd == -1)
                        {
                            string ss_in = "e" + sKindEvent + ":" + s_h_kod + "_" + s_id_node_ev + ":" + s_name_ev;

                            // An input that continues a previous output loses its kind. For
                            // example, if the previous layer output A1 and this layer has input A1
                            // with id 20, the item becomes "e9999:A1_20:<name>" when a positive
                            // delay is found, otherwise "e8888:A1_20:<name>".
                            if (NumAdd2 > -1)
                            {
                                int res = CHECK_DELAY_OUTPUT_EVENT(pConnectionString, el, s_h_kod);
                                if (res == 1)
                                {
                                    ss_in = "e" + "9999" + ":" + s_h_kod + "_" + s_id_node_ev + ":" + s_name_ev;
                                }
                                else
                                {
                                    ss_in = "e" + "8888" + ":" + s_h_kod + "_" + s_id_node_ev + ":" + s_name_ev;
                                }
                            }

                            List_gString1.Add(ss_in);

                            gList_h_kod_Add.Add(s_h_kod);
                        }
                    }
                    IdError = 21;
                    // Previous-layer outputs that no input of this layer consumes are copied
                    // unchanged into this layer's input row. For example, if the outputs were A1
                    // and B2 and the only input is A1, B2's original item text is appended.
                    if (nLayer > 1)
                    {

                        // This reuses s_event_out, the text of the previous output row that was
                        // removed above.
                        string[] sEvents = s_event_out.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string s in sEvents)
                        {
                            IdError = 22;
                            string[] ev = s.Split(':');
                            IdError = 23;
                            string sKindEvent22 = ev[0];
                            string hev = ev[1];
                            string sRoleEvent22 = ev[2];
                            string h = hev.Split('_')[0];

                            IdError = 24;
                            int NumAdd3 = gList_h_kod_Add.IndexOf(h);
                            if (NumAdd3 <= -1)
                            {
                                string ss22 = sKindEvent22 + ":" + hev + ":" + sRoleEvent22;
                                List_gString1.Add(ss22);

                            }
                        }
                    }


                    IdError = 25;
                    string s_e_In = "";
                    s_e_In = string.Join("&", List_gString1);

                    IdError = 26;
                    XElement row_e_In = new XElement("row", s_e_In);
                    XAttribute ida_In = new XAttribute("sort", "input_event");

                    row_e_In.Add(ida_In);

                    L1_newData.Add(row_e_In);

                    IdError = 27;
                    // The where clause keeps every proc element. Process items are not
                    // deduplicated.
                    var Q1 = from p in layer.Elements("proc")
                             where true
                             select p;

                    foreach (XElement p in Q1)
                    {
                        IdError = 28;
                        g_id_proc = p.Attribute("id").Value;
                        g_name_proc = p.Attribute("Name").Value;
                        g_role_proc = p.Attribute("Role").Value;
                        g_type_proc = p.Attribute("type").Value;
                        string sString = "p" + g_id_proc + ":" + g_name_proc + ":" + g_role_proc + ":" + g_type_proc;
                        List_gString2.Add(sString);
                    }
                    IdError = 29;
                    string s2 = string.Join("&", List_gString2);
                    IdError = 30;
                    XElement qRow2 = new XElement("row", s2);
                    XAttribute ida2 = new XAttribute("sort", "proc");
                    qRow2.Add(ida2);
                    L1_newData.Add(qRow2);
                    // The set is cleared so that output deduplication is separate from input
                    // deduplication; one hash may appear in both rows of a layer.
                    gList_h_kod_Add.Clear();

                    IdError = 31;
                    var outEvents = from eOut in layer.Elements("event")
                                    where (string)eOut.Attribute("type") == "out"
                                    select eOut;

                    IdError = 32;
                    // A p→e edge is recorded for every output event, including duplicates whose
                    // node text is skipped.
                    foreach (XElement Ev in outEvents)
                    {
                        IdError = 33;
                        s_id_ev = Ev.Attribute("idp").Value;
                        s_name_ev = Ev.Attribute("Name").Value;
                        string s_id = Ev.Attribute("id").Value;
                        sKindEvent = Ev.Attribute("kind").Value;

                        s_h_kod = Ev.Attribute("h_kod").Value;

                        Cl_Join rebro = new Cl_Join();
                        rebro.propNode1_kind = "p";
                        rebro.propNode1_Hash = "0";
                        rebro.propNode1_Id = s_id_ev;
                        rebro.propNode2_kind = "e";
                        rebro.propNode2_Hash = s_h_kod;
                        rebro.propNode2_Id = s_id;
                        JoinForGraf.Add(rebro);
                        IdError = 34;
                        int NumAdd = gList_h_kod_Add.IndexOf(s_h_kod);
                        IdError = 35;
                        if (NumAdd == -1)
                        {
                            string ss_out = "e" + sKindEvent + ":" + s_h_kod + "_" + s_id + ":" + s_name_ev;
                            List_gString3.Add(ss_out);
                            gList_h_kod_Add.Add(s_h_kod);
                        }
                    }
                    IdError = 36;
                    string s_e_Out = "";
                    s_e_Out = string.Join("&", List_gString3);

                    IdError = 37;
                    XElement row_e_Out = new XElement("row", s_e_Out);
                    XAttribute ida_Out = new XAttribute("sort", "output_event");

                    row_e_Out.Add(ida_Out);

                    L1_newData.Add(row_e_Out);
                    nodeRootnPLAN_GRAF.Add(L1_newData);
                }

                // The tree is passed between the helpers as XML text and re-parsed after each
                // step.
                string RootnPLAN_GRAF = nodeRootnPLAN_GRAF.ToString();
                IdError = 371;

                // CLEAN_NODE_GRAF removes repeated hash codes across all layers.
                string sMYGRAF = CLEAN_NODE_GRAF(RootnPLAN_GRAF);
                nodeRootnPLAN_GRAF = null;
                nodeRootnPLAN_GRAF = XElement.Parse(sMYGRAF);
                RootnPLAN_GRAF = nodeRootnPLAN_GRAF.ToString();

                IdError  = 372;

                // CORRECT_NODE_GRAF needs the edge list to know which event hashes feed a process.
                string sMyGraf2 = CORRECT_NODE_GRAF(RootnPLAN_GRAF, JoinForGraf, pConnectionString);
                

                
                nodeRootnPLAN_GRAF = null;
                nodeRootnPLAN_GRAF = XElement.Parse(sMyGraf2);

                {
                    string GraphString = "";
                    IdError = 38;
                    // Rows are read in document order: for each layer the input row, then the proc
                    // row, and the output row only for the last layer.
                    var q = from rows in nodeRootnPLAN_GRAF.Descendants("row")
                            where true
                            select rows;

                    IdError = 3;
                    foreach (XElement r in q)
                    {
                        // Empty rows still add a '#', so the node part can contain "##". TrimEnd
                        // below strips only the trailing run of '#'.
                        GraphString = GraphString + r.Value + "#";
                    }

                    IdError = 42;
                    string GraphDataNode = GraphString.TrimEnd('#');

                    IdError = 43;
                    string sRebro = "";
                    foreach (Cl_Join r in JoinForGraf)
                    {
                        string s1 = r.propNode1_kind;
                        string hash1 = r.propNode1_Hash;
                        string id1 = r.propNode1_Id;

                        string s2 = r.propNode2_kind;
                        string hash2 = r.propNode2_Hash;
                        string id2 = r.propNode2_Id;

                        // Each edge becomes, for example, "eA1_17:p0_5&"; the final trailing '&'
                        // is trimmed afterwards.
                        string ssRebro = s1 + hash1 + "_" + id1 + ":" + s2 + hash2 + "_" + id2 + "&";

                        sRebro = sRebro + ssRebro;
                    }

                    IdError = 44;
                    string Graph2 = sRebro;
                    string GraphDataRebro = Graph2.TrimEnd('&');
                    // '%' separates the node part from the edge part, for example
                    // "eX:A1_17:Start#p5:Run:R:T%eA1_17:p0_5".
                    mStringData = GraphDataNode + "%" + GraphDataRebro;

                }

            }
            catch (Exception ex)
            {
                // ApplicationExceptions from the helpers also end up here, carrying their own step
                // numbers in the message. mStringData is set only at the last step, so a failure
                // returns an empty string.
                MessageBox.Show("Err MAKING_STRING_DATA_FOR_DRAW_GRAF - " + Convert.ToString(IdError) + "  " + ex.Message);
            }

            return mStringData;
        }


        /// <summary>
        /// Takes the layer tree as text and returns it with every event hash code kept in only one
        /// input or output row. Items are first flattened into event elements, then the rows are
        /// rebuilt without the dropped ones. Process rows are left untouched.
        /// </summary>
        public static string CLEAN_NODE_GRAF(string SourceRootPLAN_GRAF)
        {
            string outstr = "";
            int IdError = 0;

            XElement nodeRoot_  = null;
            XElement nodeLayerP = null;

            // The parse happens before the try block, so malformed text throws its own exception
            // instead of the wrapped ApplicationException.
            nodeRoot_ = XElement.Parse(SourceRootPLAN_GRAF);


            try
            {
                
                string sDATA_ev = "";

                IdError = 1;
                string vBaseRootxml = "<vroot><layer id=\"1\"></layer></vroot>";
                // Flat working list of event elements, one per row item, in document order.
                XElement nodeRootnCLEAN_GRAF = XElement.Parse(vBaseRootxml);
                nodeRootnCLEAN_GRAF.RemoveAll();

                IdError = 2;
                var allLayers = from el in nodeRoot_.Elements("layer")
                                select el;

                IdError = 3;
                foreach (var layer in allLayers)
                {
                    string id_layer = layer.Attribute("id").Value;

                    IdError = 4;
                    // Only input and output rows are read; proc rows take no part in
                    // deduplication.
                    var Q_ev_node_layer = from ev in layer.Descendants("row")
                                          where (string)ev.Attribute("sort") == "input_event" || (string)ev.Attribute("sort") == "output_event"
                                          select ev;

                    IdError = 5;
                    foreach (var q_ev_node in Q_ev_node_layer)
                    {
                        sDATA_ev = q_ev_node.Value;
                        string s_row_srt = q_ev_node.Attribute("sort").Value;

                        IdError = 6;
                        string[] ses = sDATA_ev.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
                        IdError = 7;
                        foreach (string e in ses)
                        {
                            string[] Parts = e.Split(':');
                            IdError = 8;
                            string pkind = Parts[0];
                            // kod is the kind without its leading 'e', so "e9999" becomes "9999";
                            // the rebuilt item adds the 'e' back.
                            string skind = pkind.Substring(1);
                            string sKodIdhash = Parts[1];
                            string sNameEv = Parts[2];
                            // The second field must contain '_', or mm[1] throws.
                            string[] mm = sKodIdhash.Split('_');

                            string sKodhash = mm[0];
                            string snmeEvID = mm[1];

                            IdError = 9;
                            XElement newData = new XElement("event", new object[] {
                                                                                   new XAttribute("id_layer",id_layer),
                                                                                   new XAttribute("sort",s_row_srt),
                                                                                   new XAttribute("kod",skind),
                                                                                   new XAttribute("h_kod_Id",sKodIdhash),
                                                                                   new XAttribute("h_kod",sKodhash),
                                                                                   new XAttribute("nameEvent",sNameEv)
                                                                                                                        });

                            nodeRootnCLEAN_GRAF.Add(newData);

                        }
                            
                    }
                }

                IdError = 10;
                List<string> list_h_kod_Add = new List<string>();

                IdError = 11;
                // Walking in reverse keeps the last occurrence in document order: the latest
                // layer, and within one layer the output row over the input row. Earlier copies
                // get h_kod_Id "0". For example, if A1 is in the inputs of layers 2 and 3, the
                // layer 2 copy is dropped.
                foreach (XElement q_ev_node in nodeRootnCLEAN_GRAF.Elements("event").Reverse())
                {
                    
                    string s_h_kod = q_ev_node.Attribute("h_kod").Value;
                    string s_id_layer = q_ev_node.Attribute("id_layer").Value;
                    IdError = 12;
                    int NumAdd = list_h_kod_Add.IndexOf(s_h_kod);
                    if (NumAdd == -1)
                    {
                        list_h_kod_Add.Add(s_h_kod);
                    }
                    else
                    {
                        IdError = 13;
                        q_ev_node.Attribute("h_kod_Id").Value = "0";
                        
                    }
                }

                IdError = 14;
                // Every row is revisited, but only input and output rows are rewritten, each from
                // the flat events with the same layer id and sort, in their original order.
                var Q = from rows in nodeRoot_.Descendants("row")
                        where true
                        select rows;


                IdError = 15;
                foreach (XElement r in Q)
                {
                    nodeLayerP = r.Parent;
                    string idLayerP = nodeLayerP.Attribute("id").Value;

                    string s_row_kind = r.Attribute("sort").Value;
                    IdError = 16;
                    List<string> List_gMy = new List<string>();

                    if (s_row_kind == "input_event")
                    {
                        IdError = 17;
                        var q_ev_clean =
                               from q_ev in nodeRootnCLEAN_GRAF.Elements("event")
                               where (string)q_ev.Attribute("id_layer") == idLayerP &&
                                     (string)q_ev.Attribute("sort") == "input_event"
                               select q_ev;

                        foreach (XElement q in q_ev_clean)
                        {
                            IdError = 18;
                            // Here s_h_kod is read from the kod attribute, so m_data2 rebuilds the
                            // item in its original "e<kind>:<hash>_<id>:<name>" form.
                            string s_h_kod = q.Attribute("kod").Value;
                            string s_id_node = q.Attribute("h_kod_Id").Value;
                            string s_h_kod_row = q.Attribute("h_kod").Value;
                            string s_nameEvent_row = q.Attribute("nameEvent").Value;

                            string m_data2 = "e" + s_h_kod + ":" + s_id_node + ":" + s_nameEvent_row;
                            // Items marked "0" in the reverse pass are left out. A row whose items
                            // are all dropped becomes empty.
                            if (s_id_node != "0")
                            {
                                List_gMy.Add(m_data2);
                            }
                        }
                        IdError = 19;
                        string s_my = string.Join("&", List_gMy);
                        r.Value = s_my;
                    }
                    if (s_row_kind == "output_event")
                    {
                        IdError = 20;
                        var q_ev_clean =
                        from q_ev in nodeRootnCLEAN_GRAF.Elements("event")
                        where (string)q_ev.Attribute("id_layer") == idLayerP &&
                              (string)q_ev.Attribute("sort") == "output_event"
                        select q_ev;

                        IdError = 21;
                        foreach (XElement q in q_ev_clean)
                        {
                            IdError = 22;
                            string s_h_kod = q.Attribute("kod").Value;
                            string s_id_node = q.Attribute("h_kod_Id").Value;
                            string s_h_kod_row = q.Attribute("h_kod").Value;
                            string s_nameEvent_row = q.Attribute("nameEvent").Value;

                            string m_data2 = "e" + s_h_kod + ":" + s_id_node + ":" + s_nameEvent_row;
                            if (s_id_node != "0")
                            {
                                List_gMy.Add(m_data2);
                            }
                        }
                        IdError = 23;
                        string s_my = string.Join("&", List_gMy);
                        r.Value = s_my;
                    }
                }

                outstr =  nodeRoot_.ToString();
                return outstr;



            }
            catch (Exception ex)
            {
                // Wraps the failure with the step number; the caller's handler shows it.
                throw new System.ApplicationException("CLEAN_NODE_GRAF error. " + Convert.ToString(IdError) + ">>>" + ex.Message);
            }


        }


        /// <summary>
        /// Rewrites kind-6 items that are the source of some e→p edge, setting them to 9999 or 8888
        /// based on the delay lookup for that item's own id. All other items are copied unchanged,
        /// in order.
        /// </summary>
        public static string CORRECT_NODE_GRAF(string SourceRootPLAN_GRAF, List<Cl_Join> listJoinForGraf, string pConnectionString)
        {
            string outstr = "";

            XElement nodeRoot_ = null;
            // As in CLEAN_NODE_GRAF, a parse failure here is thrown before the try block and is
            // not wrapped.
            nodeRoot_ = XElement.Parse(SourceRootPLAN_GRAF);

            int IdError = 0; 


            try
            {

                string sDATA_ev = "";
                IdError = 1;

                IdError = 4;
                var Q = from rows in nodeRoot_.Descendants("row")
                        where (string)rows.Attribute("sort") == "input_event" ||
                              (string)rows.Attribute("sort") == "output_event"
                        select rows;

                
                IdError = 5;
                foreach (XElement r in Q)
                {
                    sDATA_ev = r.Value;
                    // Empty rows are skipped and stay empty.
                    if (!string.IsNullOrEmpty(sDATA_ev))
                    { 
                        IdError = 6;
                        string[] ses = sDATA_ev.Split('&');
                        IdError = 7;
                        List<string> List_gMy = new List<string>();
                        foreach (string e in ses)
                        {
                            string[] Parts = e.Split(':');
                            IdError = 8;

                            string sev_ind = Parts[0];
                            // skind is the kind without the leading 'e'.
                            string skind = sev_ind.Substring(1);
                            string sKodIdhash = Parts[1];
                            string sRoleEvent = Parts[2];

                            string[] mm = sKodIdhash.Split('_');

                            string sKodhash = mm[0];
                            // The id after '_' is passed to the delay lookup, so it must be
                            // integer text, or the AUX helper throws.
                            string s_id_node = mm[1];

                            IdError = 9;

                                string m_data2 = "";

                                // Checks whether the hash starts any e→p edge, meaning the event
                                // is an input to some process. The query runs when Count() is
                                // called.
                                var q_01 = from q_rebro in listJoinForGraf
                                           where q_rebro.propNode1_kind == "e" &&
                                                 q_rebro.propNode1_Hash == sKodhash
                                           select q_rebro;

                                // Only the literal kind "6" is changed. Items already rewritten to
                                // 9999 or 8888 in the first pass do not match and keep their kind.
                                if (q_01.Count() > 0 && skind == "6")
                                {
                                    int res = CHECK_DELAY_OUTPUT_EVENT_AUX(pConnectionString, s_id_node);
                                    if (res == 1)
                                    {
                                        m_data2 = "e" + "9999" + ":" + sKodIdhash + ":" + sRoleEvent;
                                    }
                                    else
                                    {
                                        m_data2 = "e" + "8888" + ":" + sKodIdhash + ":" + sRoleEvent;
                                    }
                                    List_gMy.Add(m_data2);
                                    IdError = 45;
                                }
                                else
                                {
                                    // Every other item is written back exactly as read.
                                    m_data2 = sev_ind + ":" + sKodIdhash + ":" + sRoleEvent;
                                    List_gMy.Add(m_data2);
                                 }
                        }
                        


                        string s_my = string.Join("&", List_gMy);
                        r.Value = s_my;

                    };
                
                }
                outstr = nodeRoot_.ToString();
                return outstr;

            }
            catch (Exception ex)
            {
                throw new System.ApplicationException("CORRECT_NODE_GRAF error. " + Convert.ToString(IdError) + ">>>" + ex.Message);
            }
        }


        /// <summary>
        /// Looks up the first out event in the whole plan with the given hash (Descendants, so any
        /// depth) and checks its id's delay. Returns 1 when the delay is positive. Returns 0
        /// otherwise, including when the query reported a negative error code.
        /// </summary>
        public static int CHECK_DELAY_OUTPUT_EVENT(string ConnectionString, XElement nodeRootProcess, string s_h_kod)
        {
            int outresult = 0;
            int IdError = 0;
           

            try
            {
                IdError = 1;
            var q_CONNEXION = from elem in nodeRootProcess.Descendants("event")
                        where (string)elem.Attribute("h_kod") == s_h_kod &&
                              (string)elem.Attribute("type") == "out"
                        select elem;

            // First throws when no out event has this hash; that exception is wrapped below.
            XElement res_CONNEXION = q_CONNEXION.First();

            string sId_BO = res_CONNEXION.Attribute("id").Value;

            // The event's id attribute must be integer text.
            long lId_BO = Convert.ToInt64(sId_BO);

            IdError = 2;
            long IdDayBO_take = TAKE_DELAY_ATTRIB_EVENT_OUTPUT_DAY(ConnectionString, lId_BO);

            IdError = 3;
            if (IdDayBO_take > 0)
            {
                outresult = 1;     //данные есть
            }
            else
            {
                outresult = 0;     //данных нету
            }
            }
            catch (Exception ex)
            {
                throw new System.ApplicationException("CHECK_DELAY_OUTPUT_EVENT error. " + Convert.ToString(IdError) + ">>>" + ex.Message);
            }


            return outresult;
        }


        /// <summary>
        /// Same check as CHECK_DELAY_OUTPUT_EVENT, but the caller already has the event id as text,
        /// so no XML lookup is needed.
        /// </summary>
        public static int CHECK_DELAY_OUTPUT_EVENT_AUX(string ConnectionString, string s_Id_Event)
        {
            int outresult = 0;
            int IdError = 0;

            try
            {
                IdError = 1;
                long lId_BO = Convert.ToInt64(s_Id_Event);

                IdError = 2;
                long IdDayBO_take = TAKE_DELAY_ATTRIB_EVENT_OUTPUT_DAY(ConnectionString, lId_BO);

                IdError = 3;
                if (IdDayBO_take > 0)
                {
                    outresult = 1;     //данные есть
                }
                else
                {
                    outresult = 0;     //данных нету
                }
            }
            catch (Exception ex)
            {
                throw new System.ApplicationException("CHECK_DELAY_OUTPUT_EVENT_AUX error. " + Convert.ToString(IdError) + ">>>" + ex.Message);
            }


            return outresult;
        }


        /// <summary>
        /// Calls the stored procedure DAY_TAKE_ATTRIB_EVENT_OUTPUT with the id as a bigint
        /// parameter. It returns the integer average of result columns at ordinals 3 and 4, with
        /// NULL read as 0, and returns 0 when no row comes back. A SqlException returns -IdError
        /// instead: -1 if opening or executing failed, -2 if reading failed. Other exceptions
        /// propagate after the connection is closed.
        /// </summary>
        public static long TAKE_DELAY_ATTRIB_EVENT_OUTPUT_DAY(string pConnectionString, long pID_BO)
        {
            int IdError = 0;

            long iRes = 0;

            SqlConnection con = new SqlConnection(pConnectionString);


            {
                SqlCommand cmd = new SqlCommand("DAY_TAKE_ATTRIB_EVENT_OUTPUT", con);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
                cmd.Parameters["@parID_BO"].Value = pID_BO;

                try
                {
                    IdError = 1;
                    con.Open();
                    SqlDataReader r = cmd.ExecuteReader(CommandBehavior.SingleRow);

                    while (r.Read())
                    {
                        IdError = 2;
                        long minDur = 0;
                        long maxDur = 0;

                        // GetInt64 needs bigint columns; any other type throws
                        // InvalidCastException, which the SqlException handler does not catch.
                        if (r.IsDBNull(3))
                        {
                            minDur = 0;
                        }
                        else
                        {
                            minDur = r.GetInt64(3);
                        }

                        if (r.IsDBNull(4))
                        {
                            maxDur = 0;
                        }
                        else
                        {
                            maxDur = r.GetInt64(4);
                        }

                        // Integer division truncates, so 3 and 6 give 4, and 0 and 1 give 0, which
                        // callers treat as no delay. If several rows came back, the last one read
                        // would set the result.
                        iRes = (minDur + maxDur) / 2;
                    }
                    r.Close();
                }
                catch (SqlException)
                {
                    // Negative codes keep errors apart from real values, which the query computes
                    // as non-negative whenever both columns are non-negative. Callers only check >
                    // 0, so an error counts as no delay.
                    iRes = (-1) * IdError;
                }
                finally
                {
                    // The finally block closes the connection on success, on a SqlException and on
                    // any other exception.
                    con.Close();
                }
            }

            return iRes;

        }
    }
}
