/*
 * Builds the strings, lists and text files used to draw and report a modeling run, from a stored
 * process plan and from stored run results. One path parses a plan XML layer by layer into one
 * delimited string of process nodes, event nodes and edges. Almost every other method opens its
 * own SqlConnection, calls one stored procedure with the run id (plus event, process, role or
 * parameter values, or a table of process ids), and folds the rows into '='-joined strings,
 * min/max/average summaries or typed lists. Some methods call others: the role loaders call
 * GET_MODELING_WORKING_ROLE once per role, and both file writers call TAKE_MODELING_HEAD before
 * reading and writing the run rows. Every method is static and the class has no fields, so calls
 * share no state and need no set order.
 */
using System;using System.Collections.Generic;using System.Data;using System.Data.SqlClient;using System.IO;using System.Linq;using System.Text;using System.Xml;using System.Xml.Linq;using System.Windows.Forms;
using System.Web;using System.Windows.Forms.DataVisualization.Charting;using System.Drawing.Imaging;using System.Drawing;using System.Runtime.InteropServices;
namespace GaldaZa{public class Cl_MODELING{
#region   MODELING
#region   GET DATA FOR MODELING TO  REPORT
/// <summary>
/// Получить полный список данных для запуска
/// </summary>
/// <param name="pConnectionString">строка подключения к БД</param>
/// <param name="sXML_PLAN_PROCESS">план процессов в XML</param>
/// <returns>строка для промежуточной моделирования</returns>
public static string MAKING_STRING_LAYER_FOR_DRAW_MODEL(string pConnectionString, string sXML_PLAN_PROCESS)
{
    // npp records the last step reached, and the catch at the end shows it in the message box.
    // Steps 13 and 14 are set in both the first-layer and the later-layer branches, so those two
    // numbers alone do not tell which branch failed.
    int npp = 1;
    string Id_elemP = "";
    string Name_elemP = "";
    string Role_elemP = "";
    string sType_elemP = "";
    string sPlan = "";
    //выходные события, индекс рес
    string sIndex_res = "";
    // промежуточные выходные события, индекс рес.
    string sIndex_res_pr = "";
    // sBound1 collects edge tokens from every layer, each piece followed by '&'. sBound2 is the
    // same text without its last character. sFinalString is only assigned after every layer is
    // parsed, so any exception makes the method return "".
    string sBound1 = "";
    string sBound2 = "";
    string sFinalString = "";

    try
    {
        npp = 2;
        //******** XML ******************************************
        npp = 3;
        // Malformed XML makes Parse throw XmlException, which the catch below turns into a message
        // box and an empty result. Each direct child of the root counts as a layer, whatever its
        // element name, and must carry an "id" attribute or .Value throws.
        XElement plan_process = XElement.Parse(sXML_PLAN_PROCESS);
        npp = 4;
        // n_layer is 0 only while the first layer is processed. It is set to 1 at the end of every
        // pass, so every later layer takes the non-first branches. It is a first-layer flag, not a
        // layer index.
        int n_layer = 0;
        string sBegin_id_Proc = "";
        npp = 5;
        // Stays null until the end of the first pass, when it receives a copy of that layer's
        // out-event h_kod list. Later layers read it, which works only because the first layer
        // never reaches the branch that calls IndexOf on it.
        List<String> list_index_res_EVENT_OUT = null;
        // sIndex_res_procss gathers "=h_kod_eventId" for the first out event of each h_kod in the
        // current layer. It is reset per layer, not per proc, so a later proc in the same layer
        // with the same h_kod links to the first proc's event. sRoll_proc_chain carries the
        // previous layer's process-to-out-event tokens joined with '&'.
        string sIndex_res_procss = "";
        string sRoll_proc_chain = "";
        npp = 6;
        foreach (var layer in plan_process.Elements())
        {
            npp = 7;
            // All lists are rebuilt for each layer. list1 holds process tokens, list2 new in-event
            // nodes, list3 out-event h_kods already turned into nodes, list4 out-event nodes,
            // list5 in-event h_kods already turned into nodes, list7 process-to-out-event edges
            // and list8 in-event-to-process edges.
            List<String> list1 = new List<string>();
            List<String> list2 = new List<string>();
            List<String> list3 = new List<string>();
            List<String> list4 = new List<string>();
            List<String> list5 = new List<string>();
            List<String> list7 = new List<string>();
            List<String> list8 = new List<string>();
            sIndex_res_procss = "";
            //слоя, id
            sBegin_id_Proc = layer.Attribute("id").Value;
            // The converted value is discarded. The call only makes a non-numeric layer id throw
            // FormatException into the catch below.
            Convert.ToInt32(sBegin_id_Proc);
            npp = 8;
            // Only proc elements directly under the layer are visited, in document order. That
            // order decides which proc's event becomes the shared node when several events carry
            // the same h_kod.
            var procsNodes = from elProc in layer.Elements("proc")
                             select elProc;
            foreach (var proc in procsNodes)
            {
                npp = 9;
                // извлечение процедуры, id
                Id_elemP = proc.Attribute("id").Value;

                // извлечение процедуры, имя
                Name_elemP = proc.Attribute("Name").Value;
                // извлечение процедуры, роль
                Role_elemP = proc.Attribute("Role").Value;
                // извлечение процедуры, тип
                sType_elemP = proc.Attribute("type").Value;

                // Example: proc id 1, Name "A", Role "R", type 0 gives "p1:A:R:0". All four
                // attributes are required, because a missing one makes .Value throw.
                string R_PROCESS = "p" + Id_elemP + ":" + Name_elemP + ":" + Role_elemP + ":" + sType_elemP;
                list1.Add(R_PROCESS);
                R_PROCESS = "";

                // *********************** проверка - входной ли это layer -  если "0", то входной слой и полюс со 0
                npp = 10;
                // Selects the events of type "in" whose idp equals the current proc id, whatever
                // the variable name says. Both are compared as strings, so "5" and "05" do not
                // match. An event without these attributes casts to null and is simply skipped.
                var outEventsNodes = from elEventIn in layer.Elements("event")
                                     where (string)elEventIn.Attribute("type") == "in" && (string)elEventIn.Attribute("idp") == Id_elemP
                                     select elEventIn;
                npp = 11;
                foreach (var outEventsNode in outEventsNodes)
                {
                    //выходные события, названия
                    sIndex_res = outEventsNode.Attribute("Name").Value;
                    //выходные события, id
                    string sId_Event_in = outEventsNode.Attribute("id").Value;
                    // выходные события, вид
                    string sKind_event = outEventsNode.Attribute("kind").Value;
                    //выходные события, индекс рес
                    sIndex_res_pr = outEventsNode.Attribute("h_kod").Value;
                    // The h_kod prefixed with '='. The later-layer branch searches list5 for this
                    // form.
                    string sIndex_res_procssTOKEN = "=" + sIndex_res_pr;
                    npp = 12;
                    // In the first layer each distinct h_kod becomes one node in list2, but every
                    // in event still adds its own edge to list8. The pairing pass after the proc
                    // loop redirects repeated codes to the first node.
                    if (n_layer == 0)
                    {
                        int nSear = list5.IndexOf(sIndex_res_pr);
                        if (nSear == -1)
                        {
                            // Node token example: kind "x", h_kod 7, event id 3, Name "In" gives
                            // "ex:7_3:In", and the edge is "e7_3:p1". A second in event with h_kod
                            // 7 and id 9 on proc 2 adds only the edge "e7_9:p2".
                            R_PROCESS = "e" + sKind_event + ":" + sIndex_res_pr + "_" + sId_Event_in + ":" + sIndex_res;
                            list2.Add(R_PROCESS);
                            list5.Add(sIndex_res_pr);
                            R_PROCESS = "";
                            npp = 13;
                            sIndex_res = "e" + sIndex_res_pr + "_" + sId_Event_in + ":p" + Id_elemP;
                            list8.Add(sIndex_res);
                        }
                        else
                        {
                            npp = 14;
                            sIndex_res = "e" + sIndex_res_pr + "_" + sId_Event_in + ":p" + Id_elemP;
                            list8.Add(sIndex_res);
                        }
                    }
                    else
                    {
                        // For later layers, if the h_kod matches an out event of the previous
                        // layer, no node is added here. The edge is redirected to that earlier out
                        // node in the time-overlay pass further down.
                        int nSearch = list_index_res_EVENT_OUT.IndexOf(sIndex_res_pr);
                        if (nSearch == -1)
                        {
                            // If the code is not an out event of the previous layer, list5 is
                            // searched for the '='-prefixed token. When that search fails, a fresh
                            // in-event node and edge are added exactly as in the first layer.
                            int nSearch2 = list5.IndexOf(sIndex_res_procssTOKEN);
                            if (nSearch2 == -1)
                            {
                                R_PROCESS = "e" + sKind_event + ":" + sIndex_res_pr + "_" + sId_Event_in + ":" + sIndex_res;
                                list2.Add(R_PROCESS);
                                list5.Add(sIndex_res_pr);
                                R_PROCESS = "";
                                npp = 13;
                                sIndex_res = "e" + sIndex_res_pr + "_" + sId_Event_in + ":p" + Id_elemP;
                                list8.Add(sIndex_res);
                            }
                            else
                            {
                                npp = 14;
                                sIndex_res = "e" + sIndex_res_pr + "_" + sId_Event_in + ":p" + Id_elemP;
                                list8.Add(sIndex_res);
                            }
                        }
                        else
                        {
                            npp = 15;
                            sIndex_res = "e" + sIndex_res_pr + "_" + sId_Event_in + ":p" + Id_elemP;
                            list8.Add(sIndex_res);
                        }
                    }
                }
                npp = 16;
                // Selects the events of type "out" for the current proc, whatever the variable
                // name says.
                var inEventsNodes = from elEventOut in layer.Elements("event")
                                    where (string)elEventOut.Attribute("type") == "out" && (string)elEventOut.Attribute("idp") == Id_elemP
                                    select elEventOut;
                npp = 17;
                foreach (var inEventsNode in inEventsNodes)
                {
                    // входные события, имена
                    Name_elemP = inEventsNode.Attribute("Name").Value;
                    string sId_Event_out = inEventsNode.Attribute("id").Value;
                    string sKind_event = inEventsNode.Attribute("kind").Value;
                    //выходные события, индекс рес
                    sIndex_res_pr = inEventsNode.Attribute("h_kod").Value;
                    npp = 18;
                    // A first out event with this h_kod in the layer creates a node. A repeat
                    // links to that first node instead.
                    int nSearch4 = list3.IndexOf(sIndex_res_pr);
                    if (nSearch4 == -1)
                    {
                        // Example: kind "y", h_kod 8, event id 4, Name "Out" gives node
                        // "ey:8_4:Out" and edge "p1:e8_4".
                        R_PROCESS = "e" + sKind_event + ":" + sIndex_res_pr + "_" + sId_Event_out + ":" + Name_elemP;
                        list4.Add(R_PROCESS);
                        list3.Add(sIndex_res_pr);
                        R_PROCESS = "";
                        npp = 19;
                        // Records "=8_4" for the example, so that a later proc in this layer with
                        // out code 8 can find event id 4.
                        sIndex_res_procss = sIndex_res_procss + "=" + sIndex_res_pr + "_" + sId_Event_out;
                        sIndex_res = "p" + Id_elemP + ":e" + sIndex_res_pr + "_" + sId_Event_out;
                        list7.Add(sIndex_res);
                    }
                    else
                    {
                        npp = 20;
                        // Example: proc 1 has out event id 4 with h_kod 8, then proc 2 has out
                        // event id 6 with h_kod 8. list7 receives "p1:e8_4" and then "p2:e8_4", so
                        // both procs feed the same node.
                        if (!string.IsNullOrEmpty(sIndex_res_procss))
                        {
                            // Trimming the leading '=' keeps Split from producing an empty first
                            // entry, which would make substrings1[1] throw.
                            char[] charsToTrim = { '=', ' ' };
                            sIndex_res_procss = sIndex_res_procss.Trim(charsToTrim);
                            string[] substrings = sIndex_res_procss.Split('=');
                            foreach (string substring in substrings)
                            {
                                // Each entry is "h_kod_eventId". Index 0 is the code and index 1
                                // is the event id of the node created first.
                                string[] substrings1 = substring.Split('_');
                                string id_event_first = substrings1[0];
                                string idevent_end = substrings1[1];
                                if (id_event_first == sIndex_res_pr)
                                {
                                    sIndex_res = "p" + Id_elemP + ":e" + sIndex_res_pr + "_" + idevent_end;
                                    list7.Add(sIndex_res);
                                }
                            }
                        }
                        else
                        {
                            sIndex_res = "p" + Id_elemP + ":e" + sIndex_res_pr + "_" + sId_Event_out;
                            list7.Add(sIndex_res);
                        }
                    }
                }
            }
            //=== Point =
            npp = 21;

            // string.Join gives "" for an empty list, so a layer without new nodes contributes an
            // empty section.
            string[] arrayList1 = list2.ToArray();
            string stringList1 = string.Join("&", arrayList1);
            npp = 22;

            string[] arrayList2 = list1.ToArray();
            string stringList2 = string.Join("&", arrayList2);
            npp = 23;

            string[] arrayList3 = list4.ToArray();
            string stringList3 = string.Join("&", arrayList3);

            // The plan string is layer sections of "IN#PROCS#OUT". Example for two layers, where
            // the second adds no new in nodes:
            // "ex:7_3:In#p1:A:R:0#ey:8_4:Out#p2:B:R:0#ez:9_5:End". With new in nodes, "&" plus
            // those nodes comes before the second "#".
            if (n_layer == 0)
            {
                sPlan = sPlan + stringList1 + "#" + stringList2 + "#" + stringList3;
            }
            else
            {
                // Trim removes only whitespace here; this check decides whether the "&" separator
                // and the in-node section are written.
                stringList1 = stringList1.Trim();
                if (string.IsNullOrEmpty(stringList1))
                {
                    sPlan = sPlan + "#" + stringList2 + "#" + stringList3;
                }
                else
                {
                    sPlan = sPlan + "&" + stringList1 + "#" + stringList2 + "#" + stringList3;
                }

            }
            npp = 24;

            // A copy of this layer's out codes, used by the next layer's in-event check. list3
            // itself is replaced by a new list on the next pass.
            list_index_res_EVENT_OUT = new List<String>(list3);
            // ====
            npp = 25;

            // First layer only: for each pair k < j of edges whose event code is numerically
            // equal, entry j is rewritten to use entry k's event part. Example: ["e7_3:p1",
            // "e7_9:p2"] becomes ["e7_3:p1", "e7_3:p2"].
            if (n_layer == 0)
            {
                for (int k = 0; k < list8.Count; k++)
                {
                    string sEvent_proc = list8[k];
                    string[] substrings = sEvent_proc.Split(':');
                    string sF1 = substrings[0];
                    string sTime = substrings[1];


                    //convert id event to string
                    int ix0F1 = sF1.IndexOf("_");
                    // Takes the text between the leading 'e' and the first '_', so h_kod must be
                    // an int-range integer, or Convert throws into the catch. This comparison is
                    // numeric, so "07" and "7" pair here, while the string IndexOf checks earlier
                    // treat them as different.
                    string s1IDEvent = sF1.Substring(1, ix0F1 - 1);

                    //convert id event to int
                    int siEvent = Convert.ToInt32(s1IDEvent);

                    // Only entries after k are visited. Since entry k may itself have been
                    // rewritten earlier, every entry ends up pointing at the earliest event with
                    // its code.
                    for (int j = k + 1; j < list8.Count; j++)
                    {
                        string sEvent_proc2 = list8[j];
                        string[] substrings1 = sEvent_proc2.Split(':');
                        string sF1_2 = substrings1[0];
                        string sTime2 = substrings1[1];

                        int ix0F1_2 = sF1_2.IndexOf("_");
                        string s1IDEvent_2 = sF1_2.Substring(1, ix0F1_2 - 1);

                        int siEvent_2 = Convert.ToInt32(s1IDEvent_2);
                        if (siEvent_2 == siEvent)
                        {
                            // Keeps the later entry's own "p<id>" part, held in sTime2, and swaps
                            // only the event part.
                            list8[j] = sF1 + ":" + sTime2;
                        }

                    }
                }
            }

            // farray is a new array, so the overlay below changes farray and leaves list8 as it
            // is.
            string[] farray = list8.ToArray();
            int nArraysLength = farray.Length;



            //накладывание времени

            if (n_layer == 1)
            {
                // Splitting the previous layer's "p2:e7_12&p3:e9_14" on both '&' and ':' gives the
                // flat tokens "p2", "e7_12", "p3", "e9_14". If that string is empty, the single
                // empty token makes Substring(0, 1) throw as soon as there is an in edge. The
                // error then reaches the catch below with npp 25.
                string[] list_index_res_procssTOKEN_1 = sRoll_proc_chain.Split('&', ':');
                for (int j = 0; j < nArraysLength; j++)
                {
                    string ssF1 = farray[j];
                    string[] s11 = ssF1.Split(':');
                    string ss11 = s11[0];
                    string ss11_1 = ss11.Substring(0, 1);
                    string ssTime = s11[1];
                    string ss11_1_1 = ssTime.Substring(0, 1);
                    if (ss11_1 == "e")
                    {
                        string ss11_P = ss11.Substring(1);
                        string[] ss11_p2 = ss11_P.Split('_');
                        string ss11_p3 = ss11_p2[0];
                        string ss11_p4 = ss11_p2[1];

                        // The prefix includes '_', so code 7 looks for "e7_" and does not match
                        // "e71_". The split-and-compare step below also requires the token's code
                        // part to equal it exactly, not merely to contain it.
                        string ssIndex = "e" + ss11_p3 + "_";
                        foreach (string item in list_index_res_procssTOKEN_1)
                        {
                            string ss_e1 = item.Substring(0, 1);
                            if (ss_e1 == "e")
                            {
                                int nfindsearch = item.IndexOf(ssIndex);
                                if (nfindsearch > -1)
                                {
                                    string[] arr23 = item.Split('_');
                                    string st23 = arr23[0] + "_";
                                    string st23_1 = arr23[1];
                                    if (st23 == ssIndex)
                                    {
                                        // Redirects the edge to the previous layer's out node with
                                        // the same code. Example: previous token "e7_12" and
                                        // current edge "e7_20:p5" give "e7_12:p5". If several
                                        // tokens match, the last one wins.
                                        farray[j] = item + ":" + ssTime;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // This layer's in edges, joined with '&'.
            string sRes = string.Join("&", farray);
            //---------------------------------------------------------
            // выходной слой
            // четвертый слой
            string[] arrayList4 = list7.ToArray();
            string stringList4 = string.Join("&", arrayList4);

            // Handed to the next layer's overlay pass; only the immediately preceding layer is
            // ever consulted.
            sRoll_proc_chain = stringList4;
            // Each layer adds in edges, then out edges, each followed by '&'. An empty piece
            // leaves two '&' in a row.
            sBound1 = sBound1 + sRes + "&" + stringList4 + "&";
            n_layer = 1;
        }//ext - foreach in plan XDoc

        npp = 26;

        // Drops the final '&'. With no layers sBound1 is empty, sBound2 stays "", and the result
        // is "%".
        int nLength = sBound1.Length;
        if (nLength > 0)
            sBound2 = sBound1.Remove(nLength - 1, 1);

        // Plan and edges are split by '%'. Example for one layer with proc 1, in event 3 (h_kod 7)
        // and out event 4 (h_kod 8): "ex:7_3:In#p1:A:R:0#ey:8_4:Out%e7_3:p1&p1:e8_4".
        sFinalString = sPlan + "%" + sBound2;
    }
    catch (Exception ex)
    {
        // The failure is reported in a message box and not rethrown, so callers see an empty
        // string and no exception.
        MessageBox.Show("Err MAKING_STRING_LAYER_FOR_DRAW_MODEL - " + Convert.ToString(npp) + "  " + ex.Message);
    }
    return sFinalString;
}

/// <summary>
/// Reads one VarChar(1000) output parameter of the procedure for the given run. The value is read
/// after the finally block closes the connection; output values are held in the parameter once
/// ExecuteNonQuery returns. A NULL output is DBNull, and the string cast then throws
/// InvalidCastException, outside the SqlException wrapper.
/// </summary>
public static string TAKE_STRING_EVENT(string connectionString, string ID_RUN)
{
    string STRING_EVENT = "";
    SqlConnection myConnection = new SqlConnection(connectionString);
    SqlCommand myCommand = new SqlCommand("valtavanSP_TAKE_STRING_EVENT", myConnection);
    myCommand.CommandType = CommandType.StoredProcedure;
    myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
    myCommand.Parameters["@parID_RUN"].Value = ID_RUN;

    // Arguments: size 1000, output direction, not nullable, precision and scale 0, source column
    // "STRING_EVENT", default row version and no initial value.
    myCommand.Parameters.Add(new SqlParameter("@parSTRING_EVENT",  //1
                            SqlDbType.VarChar, 1000, ParameterDirection.Output, false, 0, 0, "STRING_EVENT",
                            DataRowVersion.Default, null));
    try
    {
        myConnection.Open();
        myCommand.ExecuteNonQuery();
    }
    catch (SqlException e)
    {
        throw new ApplicationException("TAKE_STRING_EVENT error. " + e.Message);
    }
    finally
    {
        myConnection.Close();
    }

    STRING_EVENT = (string)myCommand.Parameters["@parSTRING_EVENT"].Value;

    return STRING_EVENT;
}

/// <summary>
/// Returns the differences between consecutive times read from the procedure. Example: rows 5, 12,
/// 20 build "5=7=8=", the text up to the first '=' is cut off, and "7=8" is returned, so the first
/// value measured from zero is dropped. One row ("5=") or no rows (IndexOf gives -1, so
/// Substring(0, 0)) both leave "", which becomes "0".
/// </summary>
public static string TAKE_STRING_INTERVAL_EVENT_START_CHAIN(string pConnectionString, string ID_RUN, long ID_Event)
{
    int nstep = 0;
    string sReturn = "";
    int nINTERVAL_1;
    int nINTERVAL_2;
    int nINTERVAL_3;

    try
    {
        nstep = 1;
        nINTERVAL_1 = 0;
        nINTERVAL_2 = 0;
        nINTERVAL_3 = 0;
        // The using block disposes the connection even when ExecuteReader throws. The reader is
        // closed explicitly, and the connection's disposal also ends it.
        SqlConnection myConnection = new SqlConnection(pConnectionString);
        SqlCommand myCommand = new SqlCommand("valtavanSP_GET_LIST_MODELING_TIME_EVENT_START", myConnection);
        myCommand.CommandType = CommandType.StoredProcedure;
        myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
        myCommand.Parameters["@parID_RUN"].Value = ID_RUN;
        myCommand.Parameters.Add(new SqlParameter("@parID_EVENT", SqlDbType.BigInt, 8));
        myCommand.Parameters["@parID_EVENT"].Value = ID_Event;
        using (myConnection)
        {
            myConnection.Open();
            SqlDataReader reader = myCommand.ExecuteReader();
            while (reader.Read())
            {
                // GetInt32 needs an int column. A NULL throws SqlNullValueException, which is not
                // a SqlException and so is not wrapped below.
                int nLAST_RF_TIME = (int)reader.GetInt32(0);
                nINTERVAL_2 = nLAST_RF_TIME;
                nINTERVAL_3 = nINTERVAL_2 - nINTERVAL_1;
                sReturn = sReturn + Convert.ToString(nINTERVAL_3) + "="; ;
                nINTERVAL_1 = nLAST_RF_TIME;
            }
            reader.Close();
        }
        int SposNew = sReturn.IndexOf('=');
        string str2New = sReturn.Substring(SposNew + 1, sReturn.Length - (SposNew + 1));
        sReturn = str2New.TrimEnd('=');
        if (string.IsNullOrEmpty(sReturn))
        {
            sReturn = "0";
        }
    }
    catch (SqlException ex)
    {
        string stext = Convert.ToString(nstep);
        // nstep is only ever 1 in this method, so the message always carries step 1.
        throw new ApplicationException("valtavanSP_GET_LIST_MODELING_DATA_RUN: " + stext + " error.>>" + ex.Message);
    }
    return sReturn;
}

/// <summary>
/// Same interval algorithm as TAKE_STRING_INTERVAL_EVENT_START_CHAIN, against the FINISH procedure:
/// the first difference is dropped, and zero or one row gives "0".
/// </summary>
public static string TAKE_STRING_INTERVAL_EVENT_FINISH_CHAIN(string pConnectionString, string ID_RUN, long ID_Event)
{
    int nstep = 0;
    string sReturn = "";
    int nINTERVAL_1;
    int nINTERVAL_2;
    int nINTERVAL_3;

    try
    {
        nstep = 1;
        nINTERVAL_1 = 0;
        nINTERVAL_2 = 0;
        nINTERVAL_3 = 0;
        SqlConnection myConnection = new SqlConnection(pConnectionString);
        SqlCommand myCommand = new SqlCommand("valtavanSP_GET_LIST_MODELING_TIME_EVENT_FINISH", myConnection);
        myCommand.CommandType = CommandType.StoredProcedure;
        myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
        myCommand.Parameters["@parID_RUN"].Value = ID_RUN;
        myCommand.Parameters.Add(new SqlParameter("@parID_EVENT", SqlDbType.BigInt, 8));
        myCommand.Parameters["@parID_EVENT"].Value = ID_Event;
        using (myConnection)
        {
            myConnection.Open();
            SqlDataReader reader = myCommand.ExecuteReader();
            while (reader.Read())
            {
                int nLAST_RF_TIME = (int)reader.GetInt32(0);
                nINTERVAL_2 = nLAST_RF_TIME;
                nINTERVAL_3 = nINTERVAL_2 - nINTERVAL_1;
                sReturn = sReturn + Convert.ToString(nINTERVAL_3) + "="; ;
                nINTERVAL_1 = nLAST_RF_TIME;
            }
            reader.Close();
        }
        int SposNew = sReturn.IndexOf('=');
        string str2New = sReturn.Substring(SposNew + 1, sReturn.Length - (SposNew + 1));
        sReturn = str2New.TrimEnd('=');
        if (string.IsNullOrEmpty(sReturn))
        {
            sReturn = "0";
        }
    }
    catch (SqlException ex)
    {
        string stext = Convert.ToString(nstep);
        throw new ApplicationException("valtavanSP_GET_LIST_MODELING_TIME_EVENT_FINISH: " + stext + " error.>>" + ex.Message);
    }
    return sReturn;
}
/// <summary>
/// Same interval algorithm as the START and FINISH variants, against the OUT procedure. An empty
/// result is also replaced by "0".
/// </summary>
public static string TAKE_STRING_EVENT_OUT_MODELING(string pConnectionString, string ID_RUN, long ID_Event)
{
    int nstep = 0;
    string sReturn = "";
    int nINTERVAL_1;
    int nINTERVAL_2;
    int nINTERVAL_3;

    try
    {
        nstep = 1;
        nINTERVAL_1 = 0;
        nINTERVAL_2 = 0;
        nINTERVAL_3 = 0;
        SqlConnection myConnection = new SqlConnection(pConnectionString);
        SqlCommand myCommand = new SqlCommand("valtavanSP_GET_LIST_MODELING_TIME_EVENT_OUT", myConnection);
        myCommand.CommandType = CommandType.StoredProcedure;
        myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
        myCommand.Parameters["@parID_RUN"].Value = ID_RUN;
        myCommand.Parameters.Add(new SqlParameter("@parID_EVENT", SqlDbType.BigInt, 8));
        myCommand.Parameters["@parID_EVENT"].Value = ID_Event;
        using (myConnection)
        {
            myConnection.Open();
            SqlDataReader reader = myCommand.ExecuteReader();
            while (reader.Read())
            {
                int nLAST_RF_TIME = (int)reader.GetInt32(0);
                nINTERVAL_2 = nLAST_RF_TIME;
                nINTERVAL_3 = nINTERVAL_2 - nINTERVAL_1;
                sReturn = sReturn + Convert.ToString(nINTERVAL_3) + "="; ;
                nINTERVAL_1 = nLAST_RF_TIME;
            }
            reader.Close();
        }
        int SposNew = sReturn.IndexOf('=');
        string str2New = sReturn.Substring(SposNew + 1, sReturn.Length - (SposNew + 1));
        sReturn = str2New.TrimEnd('=');
        if (string.IsNullOrEmpty(sReturn))
        {
            sReturn = "0";
        }
    }
    catch (SqlException ex)
    {
        string stext = Convert.ToString(nstep);
        throw new ApplicationException("valtavanSP_GET_LIST_MODELING_DATA_RUN: " + stext + " error.>>" + ex.Message);
    }
    return sReturn;
}

/// <summary>
/// Same interval algorithm, but nothing replaces an empty result, so zero rows or one row return ""
/// rather than "0".
/// </summary>
public static string TAKE_STRING_EVENT_INTERIM_MODELING(string pConnectionString, string ID_RUN, long ID_Event)
{
    int nstep = 0;
    string sReturn = "";
    int nINTERVAL_1;
    int nINTERVAL_2;
    int nINTERVAL_3;

    try
    {
        nstep = 1;
        nINTERVAL_1 = 0;
        nINTERVAL_2 = 0;
        nINTERVAL_3 = 0;
        SqlConnection myConnection = new SqlConnection(pConnectionString);
        SqlCommand myCommand = new SqlCommand("valtavanSP_GET_LIST_MODELING_TIME_EVENT_INTERIM", myConnection);
        myCommand.CommandType = CommandType.StoredProcedure;
        myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
        myCommand.Parameters["@parID_RUN"].Value = ID_RUN;
        myCommand.Parameters.Add(new SqlParameter("@parID_EVENT", SqlDbType.BigInt, 8));
        myCommand.Parameters["@parID_EVENT"].Value = ID_Event;
        using (myConnection)
        {
            myConnection.Open();
            SqlDataReader reader = myCommand.ExecuteReader();
            while (reader.Read())
            {
                int nLAST_RF_TIME = (int)reader.GetInt32(0);
                nINTERVAL_2 = nLAST_RF_TIME;
                nINTERVAL_3 = nINTERVAL_2 - nINTERVAL_1;
                sReturn = sReturn + Convert.ToString(nINTERVAL_3) + "="; ;
                nINTERVAL_1 = nLAST_RF_TIME;
            }
            reader.Close();
        }
        int SposNew = sReturn.IndexOf('=');
        string str2New = sReturn.Substring(SposNew + 1, sReturn.Length - (SposNew + 1));
        sReturn = str2New.TrimEnd('=');
    }
    catch (SqlException ex)
    {
        string stext = Convert.ToString(nstep);
        throw new ApplicationException("valtavanSP_GET_LIST_MODELING_DATA_RUN: " + stext + " error.>>" + ex.Message);
    }
    return sReturn;
}

/// <summary>
/// Same as TAKE_STRING_EVENT_INTERIM_MODELING against the SYNCH procedure. Zero rows or one row
/// return "".
/// </summary>
public static string TAKE_STRING_EVENT_INTERIM_MODELING_SYNCH(string pConnectionString, string ID_RUN, long ID_Event)
{
    int nstep = 0;
    string sReturn = "";
    int nINTERVAL_1;
    int nINTERVAL_2;
    int nINTERVAL_3;
    try
    {
        nstep = 1;
        nINTERVAL_1 = 0;
        nINTERVAL_2 = 0;
        nINTERVAL_3 = 0;
        SqlConnection myConnection = new SqlConnection(pConnectionString);
        SqlCommand myCommand = new SqlCommand("valtavanSP_GET_LIST_MODELING_TIME_EVENT_INTERIM_SYNCH", myConnection);
        myCommand.CommandType = CommandType.StoredProcedure;
        myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
        myCommand.Parameters["@parID_RUN"].Value = ID_RUN;
        myCommand.Parameters.Add(new SqlParameter("@parID_EVENT", SqlDbType.BigInt, 8));
        myCommand.Parameters["@parID_EVENT"].Value = ID_Event;
        using (myConnection)
        {
            myConnection.Open();
            SqlDataReader reader = myCommand.ExecuteReader();
            while (reader.Read())
            {
                int nLAST_RF_TIME = (int)reader.GetInt32(0);
                nINTERVAL_2 = nLAST_RF_TIME;
                nINTERVAL_3 = nINTERVAL_2 - nINTERVAL_1;
                sReturn = sReturn + Convert.ToString(nINTERVAL_3) + "="; ;
                nINTERVAL_1 = nLAST_RF_TIME;
            }
            reader.Close();
        }
        int SposNew = sReturn.IndexOf('=');
        string str2New = sReturn.Substring(SposNew + 1, sReturn.Length - (SposNew + 1));
        sReturn = str2New.TrimEnd('=');
    }
    catch (SqlException ex)
    {
        string stext = Convert.ToString(nstep);
        throw new ApplicationException("valtavanSP_GET_LIST_MODELING_DATA_RUN: " + stext + " error.>>" + ex.Message);
    }
    return sReturn;
}

/// <summary>
/// Returns the raw values rather than differences, still dropping the first one. Example: rows 30,
/// 45, 50 give "45=50". Zero rows or one row give "".
/// </summary>
public static string TAKE_STRING_TIME_PERFOM_MODELING(string pConnectionString,
               string ID_RUN, long ID_Event_start, long ID_Event_fin)
{
    int nstep = 0;
    string sReturn = "";
    try
    {
        nstep = 1;
        SqlConnection myConnection = new SqlConnection(pConnectionString);
        SqlCommand myCommand = new SqlCommand("valtavanSP_GET_MODELING_TIME_PERFOM", myConnection);
        myCommand.CommandType = CommandType.StoredProcedure;
        myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
        myCommand.Parameters["@parID_RUN"].Value = ID_RUN;
        myCommand.Parameters.Add(new SqlParameter("@parID_EVENT_IN", SqlDbType.BigInt, 8));
        myCommand.Parameters["@parID_EVENT_IN"].Value = ID_Event_start;
        myCommand.Parameters.Add(new SqlParameter("@parID_EVENT_OUT", SqlDbType.BigInt, 8));
        myCommand.Parameters["@parID_EVENT_OUT"].Value = ID_Event_fin;
        using (myConnection)
        {
            myConnection.Open();
            SqlDataReader reader = myCommand.ExecuteReader();
            while (reader.Read())
            {
                int nLAST_RF_TIME = (int)reader.GetInt32(0);
                sReturn = sReturn + Convert.ToString(nLAST_RF_TIME) + "="; ;
            }
            reader.Close();
        }
        int SposNew = sReturn.IndexOf('=');
        string str2New = sReturn.Substring(SposNew + 1, sReturn.Length - (SposNew + 1));
        sReturn = str2New.TrimEnd('=');
    }
    catch (SqlException ex)
    {
        string stext = Convert.ToString(nstep);
        throw new ApplicationException("valtavanSP_GET_LIST_MODELING_DATA_RUN: " + stext + " error.>>" + ex.Message);
    }
    return sReturn;
}

/// <summary>
/// Same as TAKE_STRING_TIME_PERFOM_MODELING against the SYNCH procedure: raw values, first dropped,
/// "" for zero or one row.
/// </summary>
public static string TAKE_STRING_TIME_PERFOM_MODELING_SYNC(string pConnectionString,
               string ID_RUN, long ID_Event_start, long ID_Event_fin)
{
    int nstep = 0;
    string sReturn = "";
    try
    {
        nstep = 1;
        SqlConnection myConnection = new SqlConnection(pConnectionString);
        SqlCommand myCommand = new SqlCommand("valtavanSP_GET_MODELING_TIME_PERFOM_SYNCH", myConnection);
        myCommand.CommandType = CommandType.StoredProcedure;
        myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
        myCommand.Parameters["@parID_RUN"].Value = ID_RUN;
        myCommand.Parameters.Add(new SqlParameter("@parID_EVENT_IN", SqlDbType.BigInt, 8));
        myCommand.Parameters["@parID_EVENT_IN"].Value = ID_Event_start;
        myCommand.Parameters.Add(new SqlParameter("@parID_EVENT_OUT", SqlDbType.BigInt, 8));
        myCommand.Parameters["@parID_EVENT_OUT"].Value = ID_Event_fin;
        using (myConnection)
        {
            myConnection.Open();
            SqlDataReader reader = myCommand.ExecuteReader();
            while (reader.Read())
            {
                int nLAST_RF_TIME = (int)reader.GetInt32(0);
                sReturn = sReturn + Convert.ToString(nLAST_RF_TIME) + "="; ;
            }
            reader.Close();
        }
        int SposNew = sReturn.IndexOf('=');
        string str2New = sReturn.Substring(SposNew + 1, sReturn.Length - (SposNew + 1));
        sReturn = str2New.TrimEnd('=');
    }
    catch (SqlException ex)
    {
        string stext = Convert.ToString(nstep);
        throw new ApplicationException("valtavanSP_GET_LIST_MODELING_DATA_RUN: " + stext + " error.>>" + ex.Message);
    }
    return sReturn;
}

/// <summary>
/// Same as TAKE_STRING_TIME_PERFOM_MODELING against the TO_END procedure: raw values, first
/// dropped, "" for zero or one row.
/// </summary>
public static string TAKE_STRING_TIME_PERFOM_MODELING_TO_END(string pConnectionString,
               string ID_RUN, long ID_Event_start, long ID_Event_fin)
{
    int nstep = 0;
    string sReturn = "";
    try
    {
        nstep = 1;
        SqlConnection myConnection = new SqlConnection(pConnectionString);
        SqlCommand myCommand = new SqlCommand("valtavanSP_GET_MODELING_TIME_PERFOM_TO_END", myConnection);
        myCommand.CommandType = CommandType.StoredProcedure;
        myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
        myCommand.Parameters["@parID_RUN"].Value = ID_RUN;
        myCommand.Parameters.Add(new SqlParameter("@parID_EVENT_IN", SqlDbType.BigInt, 8));
        myCommand.Parameters["@parID_EVENT_IN"].Value = ID_Event_start;
        myCommand.Parameters.Add(new SqlParameter("@parID_EVENT_OUT", SqlDbType.BigInt, 8));
        myCommand.Parameters["@parID_EVENT_OUT"].Value = ID_Event_fin;
        using (myConnection)
        {
            myConnection.Open();
            SqlDataReader reader = myCommand.ExecuteReader();
            while (reader.Read())
            {
                int nLAST_RF_TIME = (int)reader.GetInt32(0);
                sReturn = sReturn + Convert.ToString(nLAST_RF_TIME) + "="; ;
            }
            reader.Close();
        }
        int SposNew = sReturn.IndexOf('=');
        string str2New = sReturn.Substring(SposNew + 1, sReturn.Length - (SposNew + 1));
        sReturn = str2New.TrimEnd('=');
    }
    catch (SqlException ex)
    {
        string stext = Convert.ToString(nstep);
        throw new ApplicationException("valtavanSP_GET_LIST_MODELING_DATA_RUN: " + stext + " error.>>" + ex.Message);
    }
    return sReturn;
}

/// <summary>
/// Keeps every value, because only the trailing '=' is trimmed. Example: rows 30, 45, 50 give
/// "30=45=50", and no rows give "".
/// </summary>
public static string TAKE_STRING_TIME_PERFOM_CHAIN(string pConnectionString,
               string ID_RUN, long ID_Event_start, long ID_Event_fin)
{
    int nstep = 0;
    string sReturn = "";
    try
    {
        nstep = 1;
        SqlConnection myConnection = new SqlConnection(pConnectionString);
        SqlCommand myCommand = new SqlCommand("valtavanSP_GET_MODELING_TIME_PERFOM_CHAIN", myConnection);
        // Raises the command timeout to 200 seconds from SqlCommand's default of 30 for this
        // procedure only.
        myCommand.CommandTimeout = 200;
        myCommand.CommandType = CommandType.StoredProcedure;
        myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
        myCommand.Parameters["@parID_RUN"].Value = ID_RUN;
        myCommand.Parameters.Add(new SqlParameter("@parID_EVENT_IN", SqlDbType.BigInt, 8));
        myCommand.Parameters["@parID_EVENT_IN"].Value = ID_Event_start;
        myCommand.Parameters.Add(new SqlParameter("@parID_EVENT_OUT", SqlDbType.BigInt, 8));
        myCommand.Parameters["@parID_EVENT_OUT"].Value = ID_Event_fin;
        using (myConnection)
        {
            myConnection.Open();
            SqlDataReader reader = myCommand.ExecuteReader();
            while (reader.Read())
            {
                int nLAST_RF_TIME = (int)reader.GetInt32(0);
                sReturn = sReturn + Convert.ToString(nLAST_RF_TIME) + "="; ;
            }
            reader.Close();
        }
        sReturn = sReturn.TrimEnd('=');
    }
    catch (SqlException ex)
    {
        string stext = Convert.ToString(nstep);
        throw new ApplicationException("valtavanSP_GET_LIST_MODELING_DATA_RUN: " + stext + " error.>>" + ex.Message);
    }
    return sReturn;
}
/// <summary>
/// Run-only query. All values are kept in row order and joined with '=', and no rows give "".
/// </summary>
public static string TAKE_STRING_TIME_QUEUE(string pConnectionString, string ID_RUN)
{
    int nstep = 0;
    string sReturn = "";
    try
    {
        nstep = 1;
        SqlConnection myConnection = new SqlConnection(pConnectionString);
        SqlCommand myCommand = new SqlCommand("valtavanSP_GET_TIME_QUEUE_CHAIN", myConnection);

        myCommand.CommandType = CommandType.StoredProcedure;
        myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
        myCommand.Parameters["@parID_RUN"].Value = ID_RUN;
        using (myConnection)
        {
            myConnection.Open();
            SqlDataReader reader = myCommand.ExecuteReader();
            while (reader.Read())
            {
                int nLAST_RF_TIME = (int)reader.GetInt32(0);
                sReturn = sReturn + Convert.ToString(nLAST_RF_TIME) + "="; ;
            }
            reader.Close();
        }
        sReturn = sReturn.TrimEnd('=');
    }
    catch (SqlException ex)
    {
        string stext = Convert.ToString(nstep);
        throw new ApplicationException("valtavanSP_GET_LIST_MODELING_DATA_RUN: " + stext + " error.>>" + ex.Message);
    }
    return sReturn;
}

/// <summary>
/// Same shape as TAKE_STRING_TIME_QUEUE against the BUNKER procedure; no rows give "".
/// </summary>
public static string TAKE_STRING_TIME_QUEUE_BUNKER(string pConnectionString, string ID_RUN)
{
    int nstep = 0;
    string sReturn = "";
    try
    {
        nstep = 1;
        SqlConnection myConnection = new SqlConnection(pConnectionString);
        SqlCommand myCommand = new SqlCommand("valtavanSP_GET_TIME_QUEUE_BUNKER", myConnection);

        myCommand.CommandType = CommandType.StoredProcedure;
        myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
        myCommand.Parameters["@parID_RUN"].Value = ID_RUN;
        using (myConnection)
        {
            myConnection.Open();
            SqlDataReader reader = myCommand.ExecuteReader();
            while (reader.Read())
            {
                int nLAST_RF_TIME = (int)reader.GetInt32(0);
                sReturn = sReturn + Convert.ToString(nLAST_RF_TIME) + "="; ;
            }
            reader.Close();
        }
        sReturn = sReturn.TrimEnd('=');
    }
    catch (SqlException ex)
    {
        string stext = Convert.ToString(nstep);
        throw new ApplicationException("valtavanSP_GET_LIST_MODELING_DATA_RUN: " + stext + " error.>>" + ex.Message);
    }
    return sReturn;
}
    //**********************************************************
    /// <summary>
/// Расчитать статистику "дельта время"
/// </summary>
/// <param name="pConnectionString">строка подключения к БД</param>
/// <param name="ID_RUN">№ номер запуска</param>
/// <param name="ID_EVENT_IN">№ события входа в моделирование (фиктивное событие)</param>
/// <param name="ID_EVENT_OUT">№ события выхода из моделирования (фиктивное событие)</param>
/// <returns>строка статистики  "дельта время"</returns>
public static string GET_MODELING_DO_TIME(string pConnectionString,
               string ID_RUN, long ID_EVENT_IN, long ID_EVENT_OUT)
{
    // Returns "min=max=average" of the int values read. Example: 4, 6, 11 give "4=11=7.00". The
    // average uses two decimals, and its decimal separator follows the current culture.
    int nstep = 0;
    string sReturn = "";
    List<int> listDoTime = new List<int>();
    try
    {
        nstep = 1;
        SqlConnection myConnection = new SqlConnection(pConnectionString);
        SqlCommand myCommand = new SqlCommand("valtavanSP_GET_MODELING_DO_TIME", myConnection);

        myCommand.CommandType = CommandType.StoredProcedure;
        myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
        myCommand.Parameters["@parID_RUN"].Value = ID_RUN;
        myCommand.Parameters.Add(new SqlParameter("@parID_EVENT_IN", SqlDbType.BigInt, 8));
        myCommand.Parameters["@parID_EVENT_IN"].Value = ID_EVENT_IN;
        myCommand.Parameters.Add(new SqlParameter("@parID_EVENT_OUT", SqlDbType.BigInt, 8));
        myCommand.Parameters["@parID_EVENT_OUT"].Value = ID_EVENT_OUT;
        using (myConnection)
        {
            myConnection.Open();
            SqlDataReader reader = myCommand.ExecuteReader();
            while (reader.Read())
            {
                int nDO_TIME = (int)reader.GetInt32(0);
                listDoTime.Add(nDO_TIME);
            }
            reader.Close();
        }
        int intCount = listDoTime.Count();
        // No rows give "0=0=0" instead of letting Min and Max throw on an empty list.
        if (intCount == 0)
        {
            sReturn = "0=0=0";
        }
        else
        {
            int nMin = listDoTime.Min();
            int nMax = listDoTime.Max();
            double dAvg = listDoTime.Average();
            string sMin = Convert.ToString(nMin);
            string sMax = Convert.ToString(nMax);
            string sAvg = string.Format("{0:0.00}", dAvg);
            sReturn = sMin + "=" + sMax + "=" + sAvg;
        }
    }
    catch (SqlException ex)
    {
        string stext = Convert.ToString(nstep);
        throw new ApplicationException("valtavanSP_GET_MODELING_DO_TIME: " + stext + " error.>>" + ex.Message);
    }
    return sReturn;
}
//**********************************************************
/// <summary>
/// Получить суммарные данные параметра или ресурса по всем выбранным процессам
/// </summary>
/// <param name="pConnectionString">строка подключения к БД</param>
/// <param name="ID_RUN">№ номер запуска</param>
/// <param name="ID_EVENT_IN">№ события входа в моделирование (фиктивное событие)</param>
/// <param name="ID_EVENT_OUT">№ события выхода из моделирования (фиктивное событие)</param>
/// <param name="pNAME_PARAM">имя параметра или ресурса</param>
/// <param name="pUNIT_MEASURE">ед.изм.</param>
/// <returns>полный список по всем процессам</returns>
public static List<double> GET_MODELING_LIST_SUM_PARAM(string pConnectionString,
               string ID_RUN, long ID_EVENT_IN, long ID_EVENT_OUT, string pNAME_PARAM, string pUNIT_MEASURE)
{
    // Sums are fetched for the processes of the chain, starting from the first one whose input
    // events include ID_EVENT_IN. The lookup of the chain runs before the try, so its exceptions
    // reach the caller unwrapped.
    int nstep = 0;
    List<Double> ListSum = new List<double>();
    List<CL_ID1_ID2> listProc2 = Cl_MODEL_SUM_PARAM_FOR_REPORT.GET_LIST_PROC_OF_MODELING_CHAIN(pConnectionString, ID_RUN, ID_EVENT_IN, ID_EVENT_OUT);
    int nID_STEP1 = 0;
    List<CL_ID1_ID2> listProc3 = new List<CL_ID1_ID2>();
    // Processes are skipped until one has ID_EVENT_IN among its '$'-separated input events. That
    // process and every one after it are kept. Example: chain A, B, C where B's list is "12$15"
    // and ID_EVENT_IN is 15 keeps B and C. If none matches, an empty table is sent.
    foreach (CL_ID1_ID2 vz in listProc2)
    {
        if (nID_STEP1 == 0)
        {
            string sID_EVENT_IN = System.Convert.ToString(ID_EVENT_IN);
            // collect process with input event
            string sIN_EVENT = Cl_MODEL_SUM_PARAM_FOR_REPORT.ListInputEventForProc(pConnectionString, vz.propID1);
            // The event id is compared as exact text against each '$' piece, so surrounding spaces
            // or leading zeros prevent a match.
            int nFind = Array.IndexOf(sIN_EVENT.Split('$'), sID_EVENT_IN);
            if (nFind == (-1))
            {
                continue;
            }
            else
            {
                nID_STEP1 = 1;
                // next we proc only this type proccess - with over input event
                listProc3.Add(vz);
            }
        }
        else
        {
            //  index 2 only this process
            listProc3.Add(vz);
        }

    }
    //
    try
    {
        nstep = 1;
        //
        DataTable dtProc3 = new DataTable();
        // Column order and types follow the table type dbo.ProcRunType set below, since the
        // DataTable is passed as that structured parameter.
        dtProc3.Columns.Add("ID_PROC", typeof(System.Int64));
        dtProc3.Columns.Add("H_KOD", typeof(System.Int32));
        dtProc3.Clear();
        foreach (var vz in listProc3)
        {
            Int64 lvalue1 = vz.propID1;
            // propID2 must fit in Int32, or Convert throws OverflowException. That exception is
            // not a SqlException, so it leaves this method unwrapped.
            int ivalue10 = System.Convert.ToInt32(vz.propID2);
            dtProc3.Rows.Add(lvalue1, ivalue10);
        }
        //
        SqlConnection myConnection = new SqlConnection(pConnectionString);
        SqlCommand myCommand = new SqlCommand("valtavanSP_GET_MODELING_LIST_SUM_PARAM", myConnection);
        myCommand.CommandType = CommandType.StoredProcedure;
        myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
        myCommand.Parameters["@parID_RUN"].Value = ID_RUN;
        myCommand.Parameters.Add(new SqlParameter("@NAME_PARAM", SqlDbType.VarChar, 500));
        myCommand.Parameters["@NAME_PARAM"].Value = pNAME_PARAM;
        myCommand.Parameters.Add(new SqlParameter("@UNIT_MEASURE", SqlDbType.VarChar, 150));
        myCommand.Parameters["@UNIT_MEASURE"].Value = pUNIT_MEASURE;
        // The structured parameter sends every kept process as one table-valued argument, in a
        // single call.
        myCommand.Parameters.Add(new SqlParameter("@ProcRun", SqlDbType.Structured));
        myCommand.Parameters["@ProcRun"].TypeName = "dbo.ProcRunType";
        myCommand.Parameters["@ProcRun"].Value = dtProc3;
        using (myConnection)
        {
            myConnection.Open();
            SqlDataReader reader = myCommand.ExecuteReader();
            while (reader.Read())
            {
                // GetDouble needs a float column, and a NULL throws here. The resource variants
                // map NULL to 0.0 instead.
                double dSumValue = (double)reader.GetDouble(0);
                ListSum.Add(dSumValue);
            }
            reader.Close();
        }
    }
    catch (SqlException ex)
    {
        string stext = Convert.ToString(nstep);
        throw new ApplicationException("valtavanSP_GET_MODELING_DO_TIME: " + stext + " error.>>" + ex.Message);
    }
    return ListSum;
}

/// <summary>
/// Получить суммарные данные параметра или ресурса по всем выбранным процессам для токена
/// </summary>
/// <param name="pConnectionString">строка подключения к БД</param>
/// <param name="ID_RUN">№ номер запуска</param>
/// <param name="ID_EVENT_IN">№ события входа в моделирование (фиктивное событие)</param>
/// <param name="ID_EVENT_OUT">№ события выхода из моделирования (фиктивное событие)</param>
/// <param name="pNAME_PARAM">имя параметра или ресурса</param>
/// <param name="pUNIT_MEASURE">ед.изм.</param>
/// <returns>полный список по всем процессам</returns>
public static List<double> GET_MODELING_LIST_SUM_PARAM_FOR_TOKEN(string pConnectionString,
               string ID_RUN, long ID_EVENT_IN, long ID_EVENT_OUT, string pNAME_PARAM, string pUNIT_MEASURE)
{
    // Sends only the run, parameter name and unit, without any process table. Each row's float
    // value becomes one list entry.
    int nstep = 0;
    List<Double> ListSum = new List<double>();
    try
    {
        nstep = 1;
        SqlConnection myConnection = new SqlConnection(pConnectionString);
        SqlCommand myCommand = new SqlCommand("valtavanSP_GET_MODELING_LIST_SUM_PARAM_TOKEN", myConnection);
        myCommand.CommandType = CommandType.StoredProcedure;
        myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
        myCommand.Parameters["@parID_RUN"].Value = ID_RUN;
        myCommand.Parameters.Add(new SqlParameter("@NAME_PARAM", SqlDbType.VarChar, 500));
        myCommand.Parameters["@NAME_PARAM"].Value = pNAME_PARAM;
        myCommand.Parameters.Add(new SqlParameter("@UNIT_MEASURE", SqlDbType.VarChar, 150));
        myCommand.Parameters["@UNIT_MEASURE"].Value = pUNIT_MEASURE;
        using (myConnection)
        {
            myConnection.Open();
            SqlDataReader reader = myCommand.ExecuteReader();
            while (reader.Read())
            {
                double dSumValue = (double)reader.GetDouble(0);
                ListSum.Add(dSumValue);
            }
            reader.Close();
        }
    }
    catch (SqlException ex)
    {
        string stext = Convert.ToString(nstep);
        throw new ApplicationException("GET_MODELING_LIST_SUM_PARAM_FOR_TOKEN: " + stext + " error.>>" + ex.Message);
    }
    return ListSum;
}
/// <summary>
/// Получить суммарные данные параметра или ресурса по всем выбранным процессам для токена
/// ресурсы (проц. INF1- ИС1)
/// </summary>
/// <param name="pConnectionString">строка подключения к БД</param>
/// <param name="ID_RUN">№ номер запуска</param>
/// <param name="ID_EVENT_IN">№ события входа в моделирование (фиктивное событие)</param>
/// <param name="ID_EVENT_OUT">№ события выхода из моделирования (фиктивное событие)</param>
/// <param name="pNAME_PARAM">имя параметра или ресурса</param>
/// <param name="pUNIT_MEASURE">ед.изм.</param>
/// <returns>полный список по всем процессам</returns>
public static List<double> GET_MODELING_LIST_SUM_RESOURCE_FOR_TOKEN(string pConnectionString,
               string ID_RUN, long ID_EVENT_IN, long ID_EVENT_OUT, string pNAME_PARAM, string pUNIT_MEASURE, string ROLL_PROC_CHAIN)
{
    int nstep = 0;
    List<Double> ListSum = new List<double>();
    // ROLL_PROC_CHAIN is a list of process ids separated by '='. Example: "3=5=9" becomes rows
    // (3,1), (5,1), (9,1). An empty or non-numeric piece makes ToInt64 throw FormatException
    // before the try, so it is not wrapped.
    string[] TEST_TIME = ROLL_PROC_CHAIN.Split('=');
    //
    DataTable dtProc3 = new DataTable();
    dtProc3.Columns.Add("ID_PROC", typeof(System.Int64));
    dtProc3.Columns.Add("H_KOD", typeof(System.Int32));
    dtProc3.Clear();
    foreach (string vz in TEST_TIME)
    {
        Int64 lvalue1 = System.Convert.ToInt64(vz);
        // H_KOD is fixed at 1 for every process sent from this chain.
        int ivalue10 = 1;
        dtProc3.Rows.Add(lvalue1, ivalue10);
    }
    //
    try
    {
        nstep = 1;
        double db_value = 0.0;
        SqlConnection myConnection = new SqlConnection(pConnectionString);
        SqlCommand myCommand = new SqlCommand("valtavanSP_GET_MODELING_LIST_SUM_RESOURCE_TOKEN", myConnection);
        myCommand.CommandType = CommandType.StoredProcedure;
        myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
        myCommand.Parameters["@parID_RUN"].Value = ID_RUN;
        myCommand.Parameters.Add(new SqlParameter("@NAME_RESOURCE", SqlDbType.VarChar, 500));
        myCommand.Parameters["@NAME_RESOURCE"].Value = pNAME_PARAM;
        myCommand.Parameters.Add(new SqlParameter("@UNIT_MEASURE", SqlDbType.VarChar, 150));
        myCommand.Parameters["@UNIT_MEASURE"].Value = pUNIT_MEASURE;
        myCommand.Parameters.Add(new SqlParameter("@ProcRun", SqlDbType.Structured));
        myCommand.Parameters["@ProcRun"].TypeName = "dbo.ProcRunType";
        myCommand.Parameters["@ProcRun"].Value = dtProc3;
        using (myConnection)
        {
            myConnection.Open();
            SqlDataReader reader = myCommand.ExecuteReader();
            while (reader.Read())
            {
                // A NULL sum is stored as 0.0, so the list always has one entry per returned row.
                if (reader.IsDBNull(0))
                {
                    db_value = 0.0;
                }
                else
                {
                    db_value = (double)reader.GetDouble(0);
                }
                ListSum.Add(db_value);
            }
            reader.Close();
        }
    }
    catch (SqlException ex)
    {
        string stext = Convert.ToString(nstep);
        throw new ApplicationException("GET_MODELING_LIST_SUM_RESOURCE_FOR_TOKEN: " + stext + " error.>>" + ex.Message);
    }
    return ListSum;
}
/// <summary>
/// Получить суммарные данные параметра или ресурса с кол. сумм. для токена
/// </summary>
/// <param name="pConnectionString">строка подключения к БД</param>
/// <param name="ID_RUN">№ номер запуска</param>
/// <param name="pNAME_PARAM">имя параметра или ресурса</param>
/// <param name="pUNIT_MEASURE">ед.изм.</param>
/// <returns>полный список по всем процессам с кол. сумм.</returns>
public static List<Cl_DOUBLE_LONG> GET_MODELING_LIST_DATA_SUM_PARAM_FOR_TOKEN(string pConnectionString,
               string ID_RUN, string pNAME_PARAM, string pUNIT_MEASURE)
{
    // Each row becomes a pair of the float sum and its bigint count. GetInt64 needs a bigint
    // column, and a NULL in either column throws.
    int nstep = 0;
    List<Cl_DOUBLE_LONG> ListSum = new List<Cl_DOUBLE_LONG>();
    try
    {
        nstep = 1;
        SqlConnection myConnection = new SqlConnection(pConnectionString);
        SqlCommand myCommand = new SqlCommand("valtavanSP_GET_MODELING_LIST_DATA_SUM_PARAM_FOR_TOKEN", myConnection);
        myCommand.CommandType = CommandType.StoredProcedure;
        myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
        myCommand.Parameters["@parID_RUN"].Value = ID_RUN;
        myCommand.Parameters.Add(new SqlParameter("@NAME_PARAM", SqlDbType.VarChar, 500));
        myCommand.Parameters["@NAME_PARAM"].Value = pNAME_PARAM;
        myCommand.Parameters.Add(new SqlParameter("@UNIT_MEASURE", SqlDbType.VarChar, 150));
        myCommand.Parameters["@UNIT_MEASURE"].Value = pUNIT_MEASURE;
        using (myConnection)
        {
            myConnection.Open();
            SqlDataReader reader = myCommand.ExecuteReader();
            while (reader.Read())
            {
                double dSumValue = (double)reader.GetDouble(0);
                long lCountSumValue = reader.GetInt64(1);
                Cl_DOUBLE_LONG cl = new Cl_DOUBLE_LONG();
                cl.propVol_double = dSumValue;
                cl.propVol_long = lCountSumValue;
                ListSum.Add(cl);
                cl = null;
            }
            reader.Close();
        }
    }
    catch (SqlException ex)
    {
        string stext = Convert.ToString(nstep);
        throw new ApplicationException("GET_MODELING_LIST_SUM_PARAM_FOR_TOKEN: " + stext + " error.>>" + ex.Message);
    }
    return ListSum;
}
/// <summary>
/// Получить суммарные данные параметра или ресурса с кол. сумм. для токена
/// </summary>
/// <param name="pConnectionString">строка подключения к БД</param>
/// <param name="ID_RUN">№ номер запуска</param>
/// <param name="pNAME_RESOURCE">имя ресурса</param>
/// <param name="pUNIT_MEASURE">ед.изм.</param>
/// <param name="ROLL_PROC_CHAIN">список процессов цепочки через "="</param>
/// <returns>полный список по всем процессам с кол. сумм.</returns>
public static List<Cl_DOUBLE_LONG> GET_MODELING_LIST_DATA_SUM_RESOURCE_FOR_TOKEN(string pConnectionString,
               string ID_RUN, string pNAME_RESOURCE, string pUNIT_MEASURE, string ROLL_PROC_CHAIN)
{
    int nstep = 0;
    List<Cl_DOUBLE_LONG> ListSum = new List<Cl_DOUBLE_LONG>();
    // Parsed the same way as in GET_MODELING_LIST_SUM_RESOURCE_FOR_TOKEN, and before the try, so
    // bad ids escape unwrapped.
    string[] TEST_TIME = ROLL_PROC_CHAIN.Split('=');
    //
    DataTable dtProc3 = new DataTable();
    dtProc3.Columns.Add("ID_PROC", typeof(System.Int64));
    dtProc3.Columns.Add("H_KOD", typeof(System.Int32));
    dtProc3.Clear();
    foreach (string vz in TEST_TIME)
    {
        Int64 lvalue1 = System.Convert.ToInt64(vz);
        int ivalue10 = 1;
        dtProc3.Rows.Add(lvalue1, ivalue10);
    }
    //
    try
    {
        nstep = 1;
        SqlConnection myConnection = new SqlConnection(pConnectionString);
        SqlCommand myCommand = new SqlCommand("valtavanSP_GET_MODELING_LIST_DATA_SUM_RESOURCE_FOR_TOKEN", myConnection);
        myCommand.CommandType = CommandType.StoredProcedure;
        myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
        myCommand.Parameters["@parID_RUN"].Value = ID_RUN;
        myCommand.Parameters.Add(new SqlParameter("@NAME_RESOURCE", SqlDbType.VarChar, 500));
        myCommand.Parameters["@NAME_RESOURCE"].Value = pNAME_RESOURCE;
        myCommand.Parameters.Add(new SqlParameter("@UNIT_MEASURE", SqlDbType.VarChar, 150));
        myCommand.Parameters["@UNIT_MEASURE"].Value = pUNIT_MEASURE;
        myCommand.Parameters.Add(new SqlParameter("@ProcRun", SqlDbType.Structured));
        myCommand.Parameters["@ProcRun"].TypeName = "dbo.ProcRunType";
        myCommand.Parameters["@ProcRun"].Value = dtProc3;
        // Steps 2 to 5 show how far the call got. The catch here takes any exception, not only
        // SqlException, so step 3 to 5 failures inside the row loop are reported too.
        nstep = 2;
        using (myConnection)
        {
            myConnection.Open();
            SqlDataReader reader = myCommand.ExecuteReader();
            while (reader.Read())
            {
                nstep = 3;
                double dSumValue = 0.0;
                // Both starting values are overwritten by the NULL checks below. A NULL sum
                // becomes 0.0 and a NULL count becomes 0.
                long lCountSumValue = 1;
                nstep = 4;
                if (reader.IsDBNull(0))
                {
                    dSumValue = 0.0;
                }
                else
                {
                    dSumValue = (double)reader.GetDouble(0);
                }
                nstep = 5;
                if (reader.IsDBNull(1))
                {
                    lCountSumValue = 0;
                }
                else
                {
                    lCountSumValue = reader.GetInt64(1);
                }
                Cl_DOUBLE_LONG cl = new Cl_DOUBLE_LONG();
                cl.propVol_double = dSumValue;
                cl.propVol_long = lCountSumValue;
                ListSum.Add(cl);
                cl = null;
            }
            reader.Close();
        }
    }
    catch (Exception ex)
    {
        string stext = Convert.ToString(nstep);
        throw new ApplicationException("GET_MODELING_LIST_DATA_SUM_RESOURCE_FOR_TOKEN: " + stext + " error.>>" + ex.Message);
    }
    return ListSum;
}
//**********************************************************
/// <summary>
/// Получить несуммарные данные параметра
/// </summary>
/// <param name="pConnectionString">строка подключения к БД</param>
/// <param name="ID_RUN">№ номер запуска</param>
/// <param name="ID_proc">№ номер процесса</param>
/// <param name="ID_operation">№ операции</param>
/// <param name="ID_object">номер объекта (элемента)</param>
/// <param name="pNAME_PARAM">имя параметра</param>
/// <param name="pUNIT_MEASURE">ед.изм.</param>
/// <returns>полный список по всем моделированиям</returns>
public static List<double> GET_MODELING_LIST_NONSUM_PARAM(string pConnectionString,
               string ID_RUN, long ID_proc, long ID_operation, long ID_object,
               string pNAME_PARAM, string pUNIT_MEASURE)
{
    // Fetches the individual values of one parameter for a process, operation and object. Name and
    // unit are trimmed before sending, so null arguments throw NullReferenceException, which is
    // not wrapped.
    int nstep = 0;
    List<Double> ListPARAM = new List<double>();
    try
    {
        nstep = 1;
        SqlConnection myConnection = new SqlConnection(pConnectionString);
        SqlCommand myCommand = new SqlCommand("valtavanSP_GET_MODELING_LIST_NONSUM_PARAM", myConnection);
        myCommand.CommandType = CommandType.StoredProcedure;

        myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
        myCommand.Parameters["@parID_RUN"].Value = ID_RUN;

        myCommand.Parameters.Add(new SqlParameter("@parID_PROC", SqlDbType.BigInt, 8));
        myCommand.Parameters["@parID_PROC"].Value = ID_proc;
        myCommand.Parameters.Add(new SqlParameter("@parID_OPERATION", SqlDbType.BigInt, 8));
        myCommand.Parameters["@parID_OPERATION"].Value = ID_operation;
        myCommand.Parameters.Add(new SqlParameter("@ID_OBJECT", SqlDbType.BigInt, 8));
        myCommand.Parameters["@ID_OBJECT"].Value = ID_object;
        myCommand.Parameters.Add(new SqlParameter("@NAME_PARAM", SqlDbType.VarChar, 500));
        myCommand.Parameters["@NAME_PARAM"].Value = pNAME_PARAM.Trim();
        myCommand.Parameters.Add(new SqlParameter("@UNIT_MEASURE", SqlDbType.VarChar, 150));
        myCommand.Parameters["@UNIT_MEASURE"].Value = pUNIT_MEASURE.Trim();
        using (myConnection)
        {
            myConnection.Open();
            SqlDataReader reader = myCommand.ExecuteReader();
            while (reader.Read())
            {
                double dValue = (double)reader.GetDouble(0);
                ListPARAM.Add(dValue);
            }
            reader.Close();
        }
    }
    catch (SqlException ex)
    {
        string stext = Convert.ToString(nstep);
        throw new ApplicationException("valtavanSP_GET_MODELING_LIST_NONSUM_PARAM: " + stext + " error.>>" + ex.Message);
    }
    return ListPARAM;
}
/// <summary>
/// Получить несуммарные данные ресурсы
/// </summary>
/// <param name="pConnectionString">строка подключения к БД</param>
/// <param name="ID_RUN">№ номер запуска</param>
/// <param name="ID_proc">№ номер процесса</param>
/// <param name="ID_operation">№ операции</param>
/// <param name="pNAME_RESOURCE">имя ресурса</param>
/// <param name="pUNIT_MEASURE">ед.изм.</param>
/// <returns>полный список по всем моделированиям</returns>
public static List<double> GET_MODELING_LIST_NONSUM_RESOURCE(string pConnectionString,
               string ID_RUN, long ID_proc, long ID_operation,
               string pNAME_RESOURCE, string pUNIT_MEASURE)
{
    // Same as GET_MODELING_LIST_NONSUM_PARAM but for a resource, with no object id. The wrapped
    // error text reuses the parameter procedure's name.
    int nstep = 0;
    List<Double> ListPARAM = new List<double>();
    try
    {
        nstep = 1;
        SqlConnection myConnection = new SqlConnection(pConnectionString);
        SqlCommand myCommand = new SqlCommand("valtavanSP_GET_MODELING_LIST_NONSUM_RESOURCE", myConnection);
        myCommand.CommandType = CommandType.StoredProcedure;

        myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
        myCommand.Parameters["@parID_RUN"].Value = ID_RUN;
        myCommand.Parameters.Add(new SqlParameter("@parID_PROC", SqlDbType.BigInt, 8));
        myCommand.Parameters["@parID_PROC"].Value = ID_proc;
        myCommand.Parameters.Add(new SqlParameter("@parID_OPERATION", SqlDbType.BigInt, 8));
        myCommand.Parameters["@parID_OPERATION"].Value = ID_operation;
        myCommand.Parameters.Add(new SqlParameter("@NAME_RESOURCE", SqlDbType.VarChar, 500));
        myCommand.Parameters["@NAME_RESOURCE"].Value = pNAME_RESOURCE.Trim();
        myCommand.Parameters.Add(new SqlParameter("@UNIT_MEASURE", SqlDbType.VarChar, 150));
        myCommand.Parameters["@UNIT_MEASURE"].Value = pUNIT_MEASURE.Trim();
        using (myConnection)
        {
            myConnection.Open();
            SqlDataReader reader = myCommand.ExecuteReader();
            while (reader.Read())
            {
                double dValue = (double)reader.GetDouble(0);
                ListPARAM.Add(dValue);
            }
            reader.Close();
        }
    }
    catch (SqlException ex)
    {
        string stext = Convert.ToString(nstep);
        throw new ApplicationException("valtavanSP_GET_MODELING_LIST_NONSUM_PARAM: " + stext + " error.>>" + ex.Message);
    }
    return ListPARAM;
}

/// <summary>
/// Расчитать статистику "дельта время"
/// </summary>
/// <param name="pConnectionString">строка подключения к БД</param>
/// <param name="ID_RUN">№ номер запуска</param>
/// <param name="ID_EVENT_IN">№ события входа в моделирование (фиктивное событие)</param>
/// <param name="ID_EVENT_OUT">№ промежуточного события</param>
/// <returns>строка статистики  "дельта время"</returns>
public static string GET_MODELING_DO_TIME_INTERIM_EVENT(string pConnectionString,
               string ID_RUN, long ID_EVENT_IN, long ID_EVENT_OUT)
{
    // Same statistics as GET_MODELING_DO_TIME. ID_EVENT_OUT is bound to @parID_EVENT_INTERIM, so
    // the second event is an intermediate one. Example: 2, 3, 7 give "2=7=4.00", and no rows give
    // "0=0=0".
    int nstep = 0;
    string sReturn = "";
    List<int> listDoTime = new List<int>();
    try
    {
        nstep = 1;
        SqlConnection myConnection = new SqlConnection(pConnectionString);
        SqlCommand myCommand = new SqlCommand("valtavanSP_GET_MODELING_DO_TIME_INTERIM_EVENT", myConnection);

        myCommand.CommandType = CommandType.StoredProcedure;
        myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
        myCommand.Parameters["@parID_RUN"].Value = ID_RUN;
        myCommand.Parameters.Add(new SqlParameter("@parID_EVENT_IN", SqlDbType.BigInt, 8));
        myCommand.Parameters["@parID_EVENT_IN"].Value = ID_EVENT_IN;
        myCommand.Parameters.Add(new SqlParameter("@parID_EVENT_INTERIM", SqlDbType.BigInt, 8));
        myCommand.Parameters["@parID_EVENT_INTERIM"].Value = ID_EVENT_OUT;
        using (myConnection)
        {
            myConnection.Open();
            SqlDataReader reader = myCommand.ExecuteReader();
            while (reader.Read())
            {
                int nDO_TIME = (int)reader.GetInt32(0);
                listDoTime.Add(nDO_TIME);
            }
            reader.Close();
        }
        int intCount = listDoTime.Count();
        if (intCount == 0)
        {
            sReturn = "0=0=0";
        }
        else
        {
            int nMin = listDoTime.Min();
            int nMax = listDoTime.Max();
            double dAvg = listDoTime.Average();
            string sMin = Convert.ToString(nMin);
            string sMax = Convert.ToString(nMax);
            string sAvg = string.Format("{0:0.00}", dAvg);
            sReturn = sMin + "=" + sMax + "=" + sAvg;
        }
    }
    catch (SqlException ex)
    {
        string stext = Convert.ToString(nstep);
        throw new ApplicationException("valtavanSP_GET_MODELING_DO_TIME: " + stext + " error.>>" + ex.Message);
    }
    return sReturn;
}
/// <summary>
/// Расчитать статистику "дельта время" Time1
/// </summary>
/// <param name="pConnectionString">строка подключения к БД</param>
/// <param name="ID_RUN">№ номер запуска</param>
/// <param name="ID_EVENT_IN">№ события входа в моделирование (фиктивное событие)</param>
/// <param name="ID_EVENT_OUT">№ промежуточного события</param>
/// <returns>строка статистики  "дельта время"</returns>
public static string GET_MODELING_DO_TIME_INTERIM_EVENT_SYNCH(string pConnectionString,
               string ID_RUN, long ID_EVENT_IN, long ID_EVENT_OUT)
{
    // Same as GET_MODELING_DO_TIME_INTERIM_EVENT against the SYNCH procedure.
    int nstep = 0;
    string sReturn = "";
    List<int> listDoTime = new List<int>();
    try
    {
        nstep = 1;
        SqlConnection myConnection = new SqlConnection(pConnectionString);
        SqlCommand myCommand = new SqlCommand("valtavanSP_GET_MODELING_DO_TIME_INTERIM_EVENT_SYNCH", myConnection);

        myCommand.CommandType = CommandType.StoredProcedure;
        myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
        myCommand.Parameters["@parID_RUN"].Value = ID_RUN;
        myCommand.Parameters.Add(new SqlParameter("@parID_EVENT_IN", SqlDbType.BigInt, 8));
        myCommand.Parameters["@parID_EVENT_IN"].Value = ID_EVENT_IN;
        myCommand.Parameters.Add(new SqlParameter("@parID_EVENT_INTERIM", SqlDbType.BigInt, 8));
        myCommand.Parameters["@parID_EVENT_INTERIM"].Value = ID_EVENT_OUT;
        using (myConnection)
        {
            myConnection.Open();
            SqlDataReader reader = myCommand.ExecuteReader();
            while (reader.Read())
            {
                int nDO_TIME = (int)reader.GetInt32(0);
                listDoTime.Add(nDO_TIME);
            }
            reader.Close();
        }
        int intCount = listDoTime.Count();
        if (intCount == 0)
        {
            sReturn = "0=0=0";
        }
        else
        {
            int nMin = listDoTime.Min();
            int nMax = listDoTime.Max();
            double dAvg = listDoTime.Average();
            string sMin = Convert.ToString(nMin);
            string sMax = Convert.ToString(nMax);
            string sAvg = string.Format("{0:0.00}", dAvg);
            sReturn = sMin + "=" + sMax + "=" + sAvg;
        }
    }
    catch (SqlException ex)
    {
        string stext = Convert.ToString(nstep);
        throw new ApplicationException("valtavanSP_GET_MODELING_DO_TIME: " + stext + " error.>>" + ex.Message);
    }
    return sReturn;
}
//*********************************************************************
/// <summary>
/// получить время нас. состояния на входе в моделирование
/// </summary>
/// <param name="pConnectionString">строка подключения к БД</param>
/// <param name="ID_RUN">номер запуска</param>
/// <returns>Time of stat mode</returns>
public static string GET_SPAN_ENTER_STATIC_MODE(string pConnectionString, string ID_RUN)
{
    // Only the first row is read, because of the break. No rows leave nRet at 0, so "0" is
    // returned.
    int nstep = 0;
    string sReturn = "";
    int nRet = 0;
    try
    {
        nstep = 1;
        nRet = 0;
        SqlConnection myConnection = new SqlConnection(pConnectionString);
        SqlCommand myCommand = new SqlCommand("valtavanSP_GET_SPAN_ENTER_STATIC_MODE_NEW", myConnection);
        myCommand.CommandType = CommandType.StoredProcedure;
        myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
        myCommand.Parameters["@parID_RUN"].Value = ID_RUN;
        using (myConnection)
        {
            myConnection.Open();
            SqlDataReader reader = myCommand.ExecuteReader();
            while (reader.Read())
            {
                nRet = (int)reader.GetInt32(0);
                break;
            }
            reader.Close();
        }
        sReturn = Convert.ToString(nRet);
    }
    catch (SqlException ex)
    {
        string stext = Convert.ToString(nstep);
        throw new ApplicationException("GET_SPAN_ENTER_STATIC_MODE: " + stext + " error.>>" + ex.Message);
    }
    return sReturn;
}
//*********************************************************************
/// <summary>
/// получить время нас. состояния на выходе из моделирования
/// </summary>
/// <param name="pConnectionString">строка подключения к БД</param>
/// <param name="ID_RUN">номер запуска</param>
/// <returns>Time of stat mode</returns>
public static string GET_SPAN_EXIT_STATIC_MODE(string pConnectionString, string ID_RUN)
{
    // With no break, every row is read and the last one wins. Example: rows 10 and 25 give "25",
    // where the ENTER variant would give "10".
    int nstep = 0;
    string sReturn = "";
    int nRet = 0;
    try
    {
        nstep = 1;
        nRet = 0;
        SqlConnection myConnection = new SqlConnection(pConnectionString);
        SqlCommand myCommand = new SqlCommand("valtavanSP_GET_SPAN_EXIT_STATIC_MODE_NEW", myConnection);
        myCommand.CommandType = CommandType.StoredProcedure;
        myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
        myCommand.Parameters["@parID_RUN"].Value = ID_RUN;
        using (myConnection)
        {
            myConnection.Open();
            SqlDataReader reader = myCommand.ExecuteReader();
            while (reader.Read())
            {
                nRet = (int)reader.GetInt32(0);
            }
            reader.Close();
        }
        sReturn = Convert.ToString(nRet);
    }
    catch (SqlException ex)
    {
        string stext = Convert.ToString(nstep);
        throw new ApplicationException("GET_SPAN_EXIT_STATIC_MODE: " + stext + " error.>>" + ex.Message);
    }
    return sReturn;
}

/// <summary>
/// Read from TABLE_MODELING_HEAD
/// </summary>
/// <param name="pConnectionString">строка подключения к БД</param>
/// <param name="ID_RUN">время запуска</param>
/// <returns>Заголовок моделироания</returns>
public static string TAKE_MODELING_HEAD(string pConnectionString, string ID_RUN)
{
    // Returns "inputEvent@rate@eventName@delta@modelingId". A SqlException makes it return "-1"
    // when it failed before any row was read and "-2" after; no row gives "". An event name
    // containing '@' shifts the fields that callers read by position.
    int nm = 0;
    string sBufferString = "";
    // строка подключения к БД 
    SqlConnection myConnection = new SqlConnection(pConnectionString);
    // Определение SQL запроса в БД
    SqlCommand myCommand = new SqlCommand("valtavanSP_TAKE_MODELING_HEAD", myConnection);
    myCommand.CommandType = CommandType.StoredProcedure;
    myCommand.Parameters.Add(new SqlParameter("@parDATE_TIME", SqlDbType.VarChar, 15));
    myCommand.Parameters["@parDATE_TIME"].Value = ID_RUN;
    try
    {
        nm = 1;
        // открываем подключение
        myConnection.Open();
        // SingleRow asks for at most one row, and the loop keeps whatever it read last. Columns 0,
        // 1 and 3 must be int, 2 string and 4 bigint.
        SqlDataReader reader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
        // READ a BUFFER
        while (reader.Read())
        {
            nm = 2;
            // EVENT_IN
            int nINPUT_EVENT = reader.GetInt32(0);
            string sINPUT_EVENT = Convert.ToString(nINPUT_EVENT);
            // RATE_MODELING
            int nRATE_MODELING = reader.GetInt32(1);
            string sRATE_MODELING = System.Convert.ToString(nRATE_MODELING);
            string Name_Input_event = reader.GetString(2);
            int nDELTA_T = reader.GetInt32(3);

            long ID_MODELING = reader.GetInt64(4);

            sBufferString = sINPUT_EVENT + "@" + sRATE_MODELING + "@" +
                    Name_Input_event + "@" + System.Convert.ToString(nDELTA_T) + "@" +
                    System.Convert.ToString(ID_MODELING);

        }
        reader.Close();
    }
    catch (SqlException)
    {
        // Example: a failure in Open leaves nm at 1, so the method returns "-1" instead of
        // throwing.
        int nsbuff = (-1) * nm;
        sBufferString = Convert.ToString(nsbuff);
    }
    finally
    {
        myConnection.Close();
    }
    return sBufferString;
}
//завершение процесса моделирования
/// <summary>
/// Read the span modeling
/// </summary>
/// <param name="connectionString">строка подключения к БД</param>
/// <param name="pID_RUN">время запуска</param>
/// <returns>span modeling</returns>
public static int GET_SPAN_MODELING(string connectionString, string pID_RUN)
{
    // Reads one int output parameter after the finally block has closed the connection. A NULL
    // output makes the (int) cast throw InvalidCastException outside the SqlException wrapper.
    int nReturn = 0;
    // строка подключения к БД 
    SqlConnection myConnection = new SqlConnection(connectionString);
    // Определение SQL запроса в БД
    SqlCommand myCommand = new SqlCommand("valtavanSP_GET_SPAN_MODELING", myConnection);
    // SP name
    myCommand.CommandType = CommandType.StoredProcedure;
    myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
    myCommand.Parameters["@parID_RUN"].Value = pID_RUN;

    myCommand.Parameters.Add(new SqlParameter("@parRETURN_SPAN_MODELING",  //1
                            SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_SPAN_MODELING",
                            DataRowVersion.Default, null));
    try
    {
        // открываем подключение
        myConnection.Open();
        myCommand.ExecuteNonQuery();
    }
    catch (SqlException e)
    {
        throw new ApplicationException("GET_SPAN_MODELING error. " + e.Message);
    }
    finally
    {
        myConnection.Close();
    }

    nReturn = (int)myCommand.Parameters["@parRETURN_SPAN_MODELING"].Value;

    return nReturn;
}

/// <summary>
/// время >нас<
/// </summary>
/// <param name="connectionString">строка подключения к БД</param>
/// <param name="pID_RUN">время запуска</param>
/// <returns>span static_mode</returns>
public static int GET_SPAN_STATIC_MODE(string connectionString, string pID_RUN) 
{
    // Same pattern as GET_SPAN_MODELING, with its own procedure and output parameter.
    int nReturn = 0;
    // строка подключения к БД 
    SqlConnection myConnection = new SqlConnection(connectionString);
    // Определение SQL запроса в БД
    SqlCommand myCommand = new SqlCommand("valtavanSP_GET_SPAN_STATIC_MODE", myConnection);
    // SP name
    myCommand.CommandType = CommandType.StoredProcedure;
    myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
    myCommand.Parameters["@parID_RUN"].Value = pID_RUN;

    myCommand.Parameters.Add(new SqlParameter("@parRETURN_SPAN_STATIC_MODE",  //1
                            SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_SPAN_STATIC_MODE",
                            DataRowVersion.Default, null));
    try
    {
        // открываем подключение
        myConnection.Open();
        myCommand.ExecuteNonQuery();

    }
    catch (SqlException e)
    {
        throw new ApplicationException("GET_SPAN_STATIC_MODE error. " + e.Message);
    }
    finally
    {
        myConnection.Close();
    }
    nReturn = (int)myCommand.Parameters["@parRETURN_SPAN_STATIC_MODE"].Value;
    return nReturn;
}


/// <summary>
/// Подготовка ролей для моделирования для загрузки в список
/// </summary>
/// <param name="connectionString">строка подключения</param>
/// <param name="pID_RUN">id модделирования</param>
/// <returns>id роли+название роли+кол. вакансий+загрузка</returns>
public static List<string> ZAGRUZRA_ROLE(string connectionString, string pID_RUN)
{
    // Works in two phases. All role rows are read first, then one load value per role is fetched,
    // so each nested call opens its own connection only after this reader is finished.
    int nstep = 0;
    List<string> liststrRole;
    List<Cl_POST_VACANCY> listStrRole = new List<Cl_POST_VACANCY>();
    try
    {
        nstep = 1;
        liststrRole = new List<string>();
        SqlConnection myConnection = new SqlConnection(connectionString);
        SqlCommand myCommand = new SqlCommand("valtavanSP_GET_LIST_MODELING_ROLE_FOR_RUN_DOP", myConnection);
        myCommand.CommandType = CommandType.StoredProcedure;
        myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
        myCommand.Parameters["@parID_RUN"].Value = pID_RUN;

        using (myConnection)
        {
            myConnection.Open();
            SqlDataReader reader = myCommand.ExecuteReader();
            while (reader.Read())
            {
                // Column types must match exactly: bigint, bigint, string, int. A mismatch throws
                // InvalidCastException, which is not wrapped.
                long P_P = (long)(reader.GetInt64(0));
                long ID_POST = (long)(reader.GetInt64(1));
                string NAME_POST = (string)(reader.GetString(2));
                int NUMBER_VACANCY = (int)(reader.GetInt32(3));
                Cl_POST_VACANCY clpv = new Cl_POST_VACANCY();
                clpv.propP_P = P_P;
                clpv.propID_POST = ID_POST;
                clpv.propNAME_POST = NAME_POST;
                clpv.propNUMBER_VACANCY = NUMBER_VACANCY;
                listStrRole.Add(clpv);
            }
            reader.Close();
        }
        nstep = 2;
        foreach (Cl_POST_VACANCY clps in listStrRole)
        {
            Int64 ID_ROLE = clps.propID_POST;
            //загрузка
            string sAverage_capacity = GET_MODELING_WORKING_ROLE(connectionString, pID_RUN, ID_ROLE);
            // Example: P_P 3, name "R", 2 vacancies and load 0.75 give "3=R=2=0.75". The load text
            // follows the current culture.
            string sReturn = Convert.ToString(clps.propP_P) + "=" + clps.propNAME_POST + "=" 
                + System.Convert.ToString(clps.propNUMBER_VACANCY) + "=" + sAverage_capacity;
            liststrRole.Add(sReturn);
        }
        return liststrRole;
    }
    catch (SqlException ex)
    {
        string stext = Convert.ToString(nstep);
        throw new ApplicationException("ZAGRUZRA_ROLE: " + stext + " error.>>" + ex.Message);
    }
}

/// <summary>
/// Подготовка ролей для моделирования для загрузки в список
/// new
/// </summary>
/// <param name="connectionString">строка подключения</param>
/// <param name="pID_RUN">id модделирования</param>
/// <returns>id роли+название роли+кол. вакансий+загрузка</returns>
public static List<string> ZAGRUZRA_ROLE1(string connectionString, string pID_RUN)
{
    // Same steps and output as ZAGRUZRA_ROLE, including its error text.
    int nstep = 0;
    List<string> liststrRole;
    List<Cl_POST_VACANCY> listStrRole = new List<Cl_POST_VACANCY>();
    try
    {
        nstep = 1;
        liststrRole = new List<string>();
        SqlConnection myConnection = new SqlConnection(connectionString);
        SqlCommand myCommand = new SqlCommand("valtavanSP_GET_LIST_MODELING_ROLE_FOR_RUN_DOP", myConnection);
        myCommand.CommandType = CommandType.StoredProcedure;
        myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
        myCommand.Parameters["@parID_RUN"].Value = pID_RUN;

        using (myConnection)
        {
            myConnection.Open();
            SqlDataReader reader = myCommand.ExecuteReader();
            while (reader.Read())
            {
                long P_P = (long)(reader.GetInt64(0));
                long ID_POST = (long)(reader.GetInt64(1));
                string NAME_POST = (string)(reader.GetString(2));
                int NUMBER_VACANCY = (int)(reader.GetInt32(3));
                Cl_POST_VACANCY clpv = new Cl_POST_VACANCY();
                clpv.propP_P = P_P;
                clpv.propID_POST = ID_POST;
                clpv.propNAME_POST = NAME_POST;
                clpv.propNUMBER_VACANCY = NUMBER_VACANCY;
                listStrRole.Add(clpv);
            }
            reader.Close();
        }
        nstep = 2;
        foreach (Cl_POST_VACANCY clps in listStrRole)
        {
            Int64 ID_ROLE = clps.propID_POST;
            string sAverage_capacity = GET_MODELING_WORKING_ROLE(connectionString, pID_RUN, ID_ROLE);
            string sReturn = Convert.ToString(clps.propP_P) + "=" + clps.propNAME_POST + "=" 
                + System.Convert.ToString(clps.propNUMBER_VACANCY) + "=" + sAverage_capacity;
            liststrRole.Add(sReturn);
        }
        return liststrRole;
    }
    catch (SqlException ex)
    {
        string stext = Convert.ToString(nstep);
        throw new ApplicationException("ZAGRUZRA_ROLE: " + stext + " error.>>" + ex.Message);
    }
}
/// <summary>
/// Get summary of element
/// </summary>
/// <param name="connectionString">строка подключения к БД </param>
/// <param name="pID_RUN">время запуска</param>
/// <param name="ID_ROLE">id_post</param>
/// <returns>average_capasity</returns>
public static string GET_MODELING_WORKING_ROLE(string connectionString, string pID_RUN, long ID_ROLE)
{
    // Reads a float output parameter as Double after closing the connection, then returns it as
    // text in the current culture. A NULL output makes the cast throw.
    Double dbReturn = 0.0;
    SqlConnection myConnection = new SqlConnection(connectionString);
    SqlCommand myCommand = new SqlCommand("valtavanSP_GET_MODELING_WORKING_ROLE", myConnection);
    myCommand.CommandType = CommandType.StoredProcedure;
    myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
    myCommand.Parameters["@parID_RUN"].Value = pID_RUN;
    myCommand.Parameters.Add(new SqlParameter("@parID_ROLE", SqlDbType.BigInt, 8));
    myCommand.Parameters["@parID_ROLE"].Value = ID_ROLE;
    myCommand.Parameters.Add(new SqlParameter("@parRETURN_ZAGRUZKA",  //1
                            SqlDbType.Float, 8, ParameterDirection.Output, false, 0, 0, "RETURN_ZAGRUZKA",
                            DataRowVersion.Default, null));
    try
    {
        // открываем подключение
        myConnection.Open();
        myCommand.ExecuteNonQuery();
    }
    catch (SqlException e)
    {
        throw new ApplicationException("GET_MODELING_WORKING_ROLE error. " + e.Message);
    }
    finally
    {
        myConnection.Close();
    }
    dbReturn = (Double)myCommand.Parameters["@parRETURN_ZAGRUZKA"].Value;
    string sReturn = Convert.ToString(dbReturn);
    return sReturn;
}

/// <summary>
/// READ BD (plan) -for chain - MODELINC
/// получить id and name event only startEvent
/// </summary>
/// <param name="connectionString">строка подключения к БД</param>
/// <param name="lnID_MODELING">код модели</param>
/// <param name="idEvent">код события, входной процедуры</param>
/// <param name="ID_PROC">номер процедуры</param>
/// <returns>код события, имя события</returns>
public static string Get_ID_NAME_EVENT_START(string connectionString, long lnID_MODELING, string idEvent, string ID_PROC)
{
    // Loads the plan for the model and returns "id=Name" of the first in-event with the given id
    // on the given proc. First throws InvalidOperationException when nothing matches, so the
    // initial "0" is never returned.
    string sReturn = "0";
    string sPlanProc = ReadBD.READ_PLAN_PROCESS_RUN(connectionString, lnID_MODELING);
    XElement el = XElement.Parse(sPlanProc);
    var elemEvent = el.Descendants("event").Where(elemIn => (string)elemIn.Attribute("id") == idEvent
        && (string)elemIn.Attribute("type") == "in"
        && (string)elemIn.Attribute("idp") == ID_PROC).First();
    string snamP = elemEvent.Attribute("id").Value;
    string scod = elemEvent.Attribute("Name").Value;
    sReturn = snamP + "=" + scod;
    return sReturn;
}

/// <summary>
/// READ BD (plan) -for chain - MODELING
/// получить id and name event only finishEvent
/// </summary>
/// <param name="connectionString">строка подключения к БД</param>
/// <param name="lnID_MODELING">код модели</param>
/// <param name="HASH_KOD">хэш-код события</param>
/// <param name="ID_PROC">номер процедуры</param>
/// <returns>код события, имя события</returns>

public static string Get_ID_NAME_EVENT_FINISH(string connectionString, long lnID_MODELING, string HASH_KOD, string ID_PROC)
{
    // Finds the out-event with the given h_kod on the proc, then looks in the next layer for an
    // in-event with the same code. The result is "code=eventId=outEventName", where code 0 means
    // no continuation. First throws when no such out-event exists.
    string sReturn = "0";
    string sPlanProc = ReadBD.READ_PLAN_PROCESS_RUN(connectionString, lnID_MODELING);
    XElement el = XElement.Parse(sPlanProc);
    //2 поиск события выход
    var elemEventout = el.Descendants("event").Where(elemIn => (string)elemIn.Attribute("h_kod") == HASH_KOD
        && (string)elemIn.Attribute("type") == "out"
        && (string)elemIn.Attribute("idp") == ID_PROC).First();
    string scodid = "";
    string sId_Proc_for_CoEvent = "";
    string scod = elemEventout.Attribute("id").Value;
    string scodName = elemEventout.Attribute("Name").Value;
    XElement parentLayer = elemEventout.Parent;
    string sid = parentLayer.Attribute("id").Value;
    // The parent layer's id must be numeric. The next layer is found by adding 1 and comparing as
    // text, so layer "4" leads to "5", but a layer stored as "05" would not be found.
    long nid = Convert.ToInt64(sid);
    long Next_idLayer1 = nid + 1;
    string Next_idLayer = System.Convert.ToString(Next_idLayer1);
    //3            
    var Nextlayer = el.Elements("layer").Where(elLayer => (string)elLayer.Attribute("id") == Next_idLayer);
    if (Nextlayer.Count() > 0)
    {
        // If several layers share the next id, the last one processed decides the result.
        foreach (XElement eEV in Nextlayer)
        {

            var elemEventNextLayer = eEV.Descendants("event").Where(elemVx => (string)elemVx.Attribute("h_kod") == HASH_KOD
                && (string)elemVx.Attribute("type") == "in");
            //4
            if (elemEventNextLayer.Count() > 0)
            {
                var elemEventNExtLayerIn = eEV.Descendants("event").Where(elem_coIn => (string)elem_coIn.Attribute("h_kod") == HASH_KOD
                && (string)elem_coIn.Attribute("type") == "in").First();
                scodid = elemEventNExtLayerIn.Attribute("id").Value;
                sId_Proc_for_CoEvent = elemEventNExtLayerIn.Attribute("idp").Value;
                // The consuming proc is looked up by the in-event's idp inside that next layer,
                // and First throws if it is missing.
                var test_Proc = eEV.Descendants("proc").Where(elem_ProcCo => (string)elem_ProcCo.Attribute("id") == sId_Proc_for_CoEvent).First();
                int nType_Proc = Convert.ToInt32(test_Proc.Attribute("type").Value);
                // Type 0 gives "1=...", type 1 gives "2=...", and any other type leaves the
                // earlier value, possibly "0". Example: out event 4 "Out" with h_kod 8, and
                // next-layer in event 20 on a type-1 proc, give "2=20=Out".
                if (nType_Proc == 0)
                {
                    sReturn = "1" + "=" + scodid + "=" + scodName;
                    /* если событие с названием имя проц. постдействия */
                }
                if (nType_Proc == 1)
                {
                    sReturn = "2" + "=" + scodid + "=" + scodName;
                    /* если событие с названием имя проц. постдействия */
                }
            }
            else
            {
                // Example: the next layer exists but has no in event with code 8, so "0=4=Out" is
                // returned with the out event's own id.
                sReturn = "0" + "=" + scod + "=" + scodName;
            }
        }
    }
    else
    {
        sReturn = "0" + "=" + scod + "=" + scodName;
    }

    return sReturn;
}
/// <summary>
/// READ BD (plan) -for chain - MODELING
/// получить id  событие, финиш
/// </summary>
/// <param name="connectionString">строка подключения к БД</param>
/// <param name="lnID_MODELING">код модели</param>
/// <param name="NameEvent">имя события</param>
/// <param name="ID_PROC">номер процедуры</param>
/// <returns>код события</returns>
public static string Get_ID_EVENT_FINISH(string connectionString, long lnID_MODELING, string NameEvent, string ID_PROC)
{
    // Returns the id of the first out-event with the given Name on the given proc. First throws
    // when there is none.
    string sPlanProc = ReadBD.READ_PLAN_PROCESS_RUN(connectionString, lnID_MODELING);
    XElement el = XElement.Parse(sPlanProc);
    var elemEventout = el.Descendants("event").Where(elemIn => (string)elemIn.Attribute("Name") == NameEvent
        && (string)elemIn.Attribute("type") == "out"
        && (string)elemIn.Attribute("idp") == ID_PROC).First();
    string scod = elemEventout.Attribute("id").Value;
    return scod;
}

// read BD xml "Unit"
/// <summary>
/// Получить список подразделений
/// для календарного плана
/// </summary>
/// <param name="connectionString">строка подключения к БД</param>
/// <param name="lnID_UNIT">код подразделениия</param>
/// <returns>"1. Первый детальный чертёж", список подразделений</returns>
public static List<string> GET_LIST_TABLE1(string connectionString, long lnID_UNIT)
{
    // Lists every "unit" vroot at any depth, numbered from 1 in document order. Example: two units
    // give "1.=First" and "2.=Second".
    List<string> listString = new List<string>();
    string sPlanUNIT = ReadBD.READ_PLAN_UNIT(connectionString, lnID_UNIT);
    XElement el = XElement.Parse(sPlanUNIT);
    var subroot = from elemUnit in el.Descendants("vroot")
                  where (string)elemUnit.Attribute("type") == "unit"
                  select elemUnit;
    int ncode = 0;
    foreach (var elem in subroot)
    {
        ncode = ncode + 1;
        string snamP = System.Convert.ToString(ncode);
        string sname = elem.Attribute("Name").Value;
        listString.Add(snamP + ".=" + sname);
    }
    return listString;
}
/// <summary>
/// Получить список должностей
/// для календарного плана
/// </summary>
/// <param name="connectionString">строка подключения к БД</param>
/// <param name="lnID_UNIT">код подразделениия</param>
/// <returns>"- Технарь (Количество шт. ед. роли -33)", список должностей</returns>
public static List<string> GET_LIST_TABLE2(string connectionString, long lnID_UNIT)
{
    // Only "post" vroots directly under the root are listed, and each makes its own vacancy-count
    // database call through ReadBD.
    List<string> listString = new List<string>();
    string sPlanUNIT = ReadBD.READ_PLAN_UNIT(connectionString, lnID_UNIT);
    XElement el = XElement.Parse(sPlanUNIT);
    var subroot = from elemUnitPost1 in el.Elements("vroot")
                  where (string)elemUnitPost1.Attribute("type") == "post"
                  select elemUnitPost1;
    foreach (var elem in subroot)
    {
        string sname = elem.Attribute("Name").Value;
        string ncode = elem.Attribute("id").Value;
        Int64 nIDPOST = Convert.ToInt64(ncode);
        int nNumberVacancy = ReadBD.GET_NUMBER_VACANCY_POST(connectionString, nIDPOST);
        string sNumberVacancy = System.Convert.ToString(nNumberVacancy);
        listString.Add("- " + sname + " ( Количество шт. ед. роли - " + sNumberVacancy + " )");
    }
    return listString;
}
/// <summary>
/// Получить список должностей с суммой количеств вакансий
/// для календарного плана
/// </summary>
/// <param name="connectionString">строка подключения к БД</param>
/// <param name="lnID_UNIT">код подразделениия</param>
/// <returns>"- Инженер-конструктор (Количество шт.ед. подр. - 2)", список должностей с суммой количеств вакансий</returns>
public static List<string> GET_LIST_TABLE3(string connectionString, long lnID_UNIT)
{
    // Lists units directly under the root with the total vacancies of every post at any depth
    // below each one. Example: posts with 2 and 3 give "... - 5 )". Posts in nested units also
    // count toward the outer unit, while nested units get no line of their own.
    List<string> listString = new List<string>();
    int nSumVacancy = 0;
    string sPlanUNIT = ReadBD.READ_PLAN_UNIT(connectionString, lnID_UNIT);
    XElement el = XElement.Parse(sPlanUNIT);
    var subroot = from elemUnit in el.Elements("vroot")
                  where (string)elemUnit.Attribute("type") == "unit"
                  select elemUnit;
    foreach (var elem in subroot)
    {
        // Reset per unit so each total covers only that unit's posts.
        nSumVacancy = 0;
        string sname = elem.Attribute("Name").Value;
        var subroot1 = from elemUnitPost1 in elem.Descendants("vroot")
                      where (string)elemUnitPost1.Attribute("type") == "post"
                      select elemUnitPost1;
        foreach (var elems in subroot1)
        {
            string sCode = elems.Attribute("id").Value;
            Int64 nCode = Convert.ToInt64(sCode);
            int nNumberVacancy = ReadBD.GET_NUMBER_VACANCY_POST(connectionString, nCode);
            nSumVacancy = nSumVacancy + nNumberVacancy;
        }
        listString.Add("- " + sname + " ( Количество шт.ед. подр. - " + nSumVacancy + " )");
    }
    return listString;
}
//**********************************************************

/// <summary>
/// Получить данные о моделировании-  не суммированные
/// </summary>
/// <param name="pConnectionString">строка подключения к БД</param>
/// <param name="ID_RUN">№ запуска</param>
/// <returns>набор записей</returns>
public static List<Cl_MODELING_DATA> GET_LIST_MODELING_DATA_RUN(string pConnectionString, string ID_RUN)
{
    // Maps the eleven columns by position into one object per row. A type mismatch or NULL throws
    // outside the SqlException wrapper.
    int nstep = 0;
    List<Cl_MODELING_DATA> listData;
    try
    {
        nstep = 1;
        listData = new List<Cl_MODELING_DATA>();

        SqlConnection myConnection = new SqlConnection(pConnectionString);
        SqlCommand myCommand = new SqlCommand("valtavanSP_GET_LIST_MODELING_DATA_RUN", myConnection);
        myCommand.CommandType = CommandType.StoredProcedure;
        myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
        myCommand.Parameters["@parID_RUN"].Value = ID_RUN;
        using (myConnection)
        {
            myConnection.Open();
            SqlDataReader reader = myCommand.ExecuteReader();
            while (reader.Read())
            {
                Cl_MODELING_DATA cl_model_data = new Cl_MODELING_DATA();
                cl_model_data.propDATE_TIME = reader.GetString(0);
                cl_model_data.propID_ROLE = reader.GetInt64(1);
                cl_model_data.propNAME_ROLE = reader.GetString(2);
                cl_model_data.propITEM_RES = reader.GetInt32(3);
                cl_model_data.propNAME_PROC = reader.GetString(4);
                cl_model_data.propID_PROC = reader.GetInt64(5);
                cl_model_data.propNAME_EVENT = reader.GetString(6);
                cl_model_data.propID_EVENT = reader.GetInt64(7);
                cl_model_data.propH_KOD = reader.GetInt32(8);
                cl_model_data.propINT_TIME = reader.GetInt32(9);
                cl_model_data.propKIND_EVENT = reader.GetString(10);

                listData.Add(cl_model_data);

            }
            reader.Close();
        }
        return listData;
    }
    catch (SqlException ex)
    {
        string stext = Convert.ToString(nstep);
        throw new ApplicationException("valtavanSP_GET_LIST_MODELING_DATA_RUN: " + stext + " error.>>" + ex.Message);
    }
}
//**********************************************************
/// <summary>
/// Получить данные о моделировании для лог-файла-  не суммированные
/// </summary>
/// <param name="pConnectionString">строка подключения к БД</param>
/// <param name="ID_RUN">№ запуска</param>
/// <returns>набор записей</returns>
public static List<Cl_LogModeling> GET_LIST_MODELING_DATA_RUN_FOR_LOG_FILE(string pConnectionString, string ID_RUN)
{
    // Same row reader for the log layout. The int columns are turned into text so that every field
    // is a string.
    int nstep = 0;
    List<Cl_LogModeling> listLogModeling;
    try
    {
        nstep = 1;
        listLogModeling = new List<Cl_LogModeling>();

        SqlConnection myConnection = new SqlConnection(pConnectionString);
        SqlCommand myCommand = new SqlCommand("valtavanSP_GET_LIST_MODELING_DATA_RUN_NEW", myConnection);
        myCommand.CommandType = CommandType.StoredProcedure;
        myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
        myCommand.Parameters["@parID_RUN"].Value = ID_RUN;
        using (myConnection)
        {
            myConnection.Open();
            SqlDataReader reader = myCommand.ExecuteReader();
            while (reader.Read())
            {
                Cl_LogModeling cl_data = new Cl_LogModeling();
                cl_data.name_ev = reader.GetString(0);
                cl_data.name_proc = reader.GetString(1);
                cl_data.name_subprocess = reader.GetString(2);
                cl_data.type_event = reader.GetString(3);
                cl_data.time_on_scale = Convert.ToString(reader.GetInt32(4));
                cl_data.role = reader.GetString(5);
                cl_data.num_hold_resources = Convert.ToString(reader.GetInt32(6));
                cl_data.count_free_resources = Convert.ToString(reader.GetInt32(7));
                cl_data.token = Convert.ToString(reader.GetInt32(8));
                listLogModeling.Add(cl_data);
            }
            reader.Close();
        }
        return listLogModeling;
    }
    catch (SqlException ex)
    {
        string stext = Convert.ToString(nstep);
        throw new ApplicationException("valtavanSP_GET_LIST_MODELING_DATA_RUN: " + stext + " error.>>" + ex.Message);
    }
}

/// <summary>
/// Получить данные о моделировании для лог-файла для прогон
/// Create FILE_PROGON
/// </summary>
/// <param name="pConnectionString">строка подключения к БД</param>
/// <param name="ID_RUN">№ запуска</param>
/// <param name="file_name_run">путь к файлу</param>
public static int MAKING_FILE_RUN(string pConnectionString, string ID_RUN, string file_name_run)
{
    // Writes a fixed-width text log of one run to file_name_run, replacing any existing file. It
    // returns 0 on success and otherwise throws ApplicationException, so callers never receive a
    // negative value.
    int nstep = 0;
    int nResult = 0;
    string sSpanMeasure = "";
    int intResult;
    string s_test = "";
    string s_Line_Events = "";
    try
    {
        nstep = 1;

        //** delete old file if there
        if (File.Exists(file_name_run))
        {
            // The file is deleted first, so the writer below, although opened with append set to
            // true, starts an empty file.
            File.Delete(file_name_run);
        }
        //**
        intResult = ReadBD.GET_RATE_TIME_FOR_RUN_PAR_STRING(pConnectionString, ID_RUN);
        // Rate code 1 labels the period in seconds and 2 in minutes. Any other code leaves the
        // label empty.
        if (intResult == 1)
        {
            sSpanMeasure = "сек.";
        }
        if (intResult == 2)
        {
            sSpanMeasure = "мин.";
        }
        //
        s_test = TAKE_MODELING_HEAD(pConnectionString, ID_RUN);
        // The head string must have at least three '@' fields. A "-1", "-2" or "" head from
        // TAKE_MODELING_HEAD has only one field, so farray[1] throws and the catch reports step 1.
        string[] farray = s_test.Split('@');


        string sev = farray[0];
        string sspan = farray[1];
        string sline = farray[2];
        //
        List<Cl_MODELING_DATA> listData = GET_LIST_MODELING_DATA_RUN(pConnectionString, ID_RUN);

        // Encoding.Default is the system's default encoding, so the Cyrillic text is written in
        // that code page.
        using (StreamWriter sw = new StreamWriter(file_name_run, true, System.Text.Encoding.Default))
        {
            string sTemp;
            sTemp = "                           ";
            sw.WriteLine(sTemp);
            sTemp = "-------------------------------------";
            sw.WriteLine(sTemp);
            sTemp = "Событий: " + sev + ", период " + sspan + "  " + sSpanMeasure + "  Строка событий (delta t) =" + sline;
            sw.WriteLine(sTemp);
            sTemp = "-------------------------------------";
            sw.WriteLine(sTemp);
            sTemp = "                           ";
            sw.WriteLine(sTemp);
            // convert string with datetime
            string yearStr = ID_RUN.Substring(0, 4);
            string monthStr = ID_RUN.Substring(4, 2);
            string dayStr = ID_RUN.Substring(6, 2);
            // ID_RUN is read as 15 characters. Characters 0 to 7 hold year, month and day,
            // character 8 is skipped, and 9 to 14 hold hour, minute and second. A shorter value or
            // an invalid date throws.
            string hourStr = ID_RUN.Substring(9, 2);
            string minuteStr = ID_RUN.Substring(11, 2);
            string secondStr = ID_RUN.Substring(13, 2);
            //

            // convert 
            DateTime MdP = new DateTime(Convert.ToInt32(yearStr), Convert.ToInt32(monthStr), Convert.ToInt32(dayStr),
                Convert.ToInt32(hourStr), Convert.ToInt32(minuteStr), Convert.ToInt32(secondStr));
            // Month names follow the current culture, and the '|' is copied as is because it is
            // not a date format character.
            string sDate = MdP.ToString("dd MMMM yyyy | HH:mm:ss");
            sw.WriteLine("************  Моделирование  " + sDate + "   ************");
            // In this header every argument is a string, so the ":d" specifiers have no effect and
            // only the widths apply. A negative width left-aligns and a positive one right-aligns.
            s_Line_Events = string.Format("{0,-15} | {1,5} | {2,-25} | {3,-7:d} | {4,-25} | {5,-7:d} | {6,-7:d} | {7,6:d} | {8,6}"
                , "Роль", "№ рес", "Процедура", "Id проц", "Имя события", "Id соб", "Код соб", "Время", "Вх-Вых");
            sw.WriteLine(s_Line_Events);
            s_Line_Events = string.Format("{0,-15} | {1,5} | {2,-25} | {3,-7:d} | {4,-25} | {5,-7:d} | {6,-7:d} | {7,6:d} | {8,6}"
                , new string('-', 15), new string('-', 5), new string('-', 25), new string('-', 7), new string('-', 25), 
                new string('-', 7), new string('-', 7), new string('-', 6), new string('-', 6));
            sw.WriteLine(s_Line_Events);
            foreach (Cl_MODELING_DATA v2 in listData)
            {
                // Ints and longs are formatted with "d". Values longer than their width are not
                // cut, so a long name pushes the later columns to the right.
                s_Line_Events = string.Format("{0,-15} | {1,5:d} | {2,-25} | {3,-7:d} | {4,-25} | {5,-7:d} | {6,-7:d} | {7,6:d} | {8,6}"
                    , v2.propNAME_ROLE, v2.propITEM_RES, v2.propNAME_PROC, v2.propID_PROC, v2.propNAME_EVENT, v2.propID_EVENT, 
                    v2.propH_KOD, v2.propINT_TIME, v2.propKIND_EVENT);
                sw.WriteLine(s_Line_Events);
            }
        }
        nResult = 0;
    }
    catch (Exception ex)
    {
        // nstep is never raised above 1 in this method, so every failure is reported as step 1.
        nResult = nstep * (-1);
        string stext = Convert.ToString(nstep);
        throw new ApplicationException("MAKING_FILE_RUN: " + stext + " error.>>" + ex.Message);
    }
    return nResult;

}
//**********************************************************
/// <summary>
/// Получить данные о моделировании для лог-файла для прогон (новая версия)
/// Create FILE_PROGON
/// </summary>
/// <param name="pConnectionString">строка подключения к БД</param>
/// <param name="ID_RUN">№ запуска</param>
/// <param name="file_name_run">путь к файлу</param>
public static int MAKING_FILE_RUN_NEW(string pConnectionString, string ID_RUN, string file_name_run)
{
    // Same steps as MAKING_FILE_RUN, but every line goes through Cl_CommonFunc with the file path,
    // and nstep advances from 1 to 14 to show where a failure happened. Callers get 0 or an
    // ApplicationException.
    int nstep = 0;
    int nResult = 0;
    string sSpanMeasure = "";
    int intResult;
    string s_test = "";
    string s_Line_Events = "";
    try
    {
        nstep = 1;

        //** delete old file if there
        if (File.Exists(file_name_run))
        {
            File.Delete(file_name_run);
        }
        nstep = 2;
        //**
        intResult = ReadBD.GET_RATE_TIME_FOR_RUN_PAR_STRING(pConnectionString, ID_RUN);
        if (intResult == 1)
        {
            sSpanMeasure = "сек.";
        }
        if (intResult == 2)
        {
            sSpanMeasure = "мин.";
        }
        nstep = 3;
        //
        s_test = TAKE_MODELING_HEAD(pConnectionString, ID_RUN);
        // Needs the same three '@' fields as MAKING_FILE_RUN. A failed or empty head throws here
        // and is reported as step 3.
        string[] farray = s_test.Split('@');


        string sev = farray[0];
        string sspan = farray[1];
        string sline = farray[2];
        nstep = 4;
        //
        List<Cl_LogModeling> listData = GET_LIST_MODELING_DATA_RUN_FOR_LOG_FILE(pConnectionString, ID_RUN);

        nstep = 5;
        // Same 15-character layout of ID_RUN as in MAKING_FILE_RUN. A bad value is reported as
        // step 5.
        string yearStr = ID_RUN.Substring(0, 4);
        string monthStr = ID_RUN.Substring(4, 2);
        string dayStr = ID_RUN.Substring(6, 2);
        string hourStr = ID_RUN.Substring(9, 2);
        string minuteStr = ID_RUN.Substring(11, 2);
        string secondStr = ID_RUN.Substring(13, 2);
        //
        // convert 
        DateTime MdP = new DateTime(Convert.ToInt32(yearStr), Convert.ToInt32(monthStr), Convert.ToInt32(dayStr),
            Convert.ToInt32(hourStr), Convert.ToInt32(minuteStr), Convert.ToInt32(secondStr));
        nstep = 6;
        string sDate = MdP.ToString("dd MMMM yyyy | HH:mm:ss");
        nstep = 7;
        DateTime NewDate = MdP;
        string sNow = NewDate.ToString("dd MMMM yyyy | HH:mm:ss");
        // The header text carries its own line breaks and is passed to WriteLogLine as one call.
        string test_1 = "-------------------------------------- \r\n Событий: " + sev
            + ", период: " + sspan + "  " + sSpanMeasure + "  Строка событий (delta t) " 
            + sline + "\r\n -------------------------\r\n";
        Cl_CommonFunc.WriteLogLine(test_1, file_name_run);
        string test_2 = "************  Моделирование  " + sDate + "   ************\r\n";
        Cl_CommonFunc.WriteLogLine(test_2, file_name_run);
        // A rule of 224 dashes; the width only pads, so the result is those dashes plus a trailing
        // space.
        s_Line_Events = string.Format("{0,-224} ", new string('-', 224));
        Cl_CommonFunc.WriteLogLine(s_Line_Events, file_name_run);
        nstep = 8;
        // The column titles are sent through the same WriteLogModeling call as the data rows, so
        // they get the same layout.
        Cl_LogModeling cl_data = new Cl_LogModeling();
        cl_data.name_ev = "Имя события";
        cl_data.name_proc = "Имя процедуры";
        cl_data.name_subprocess = "Имя подпроцесса";
        cl_data.type_event = "Тип события";
        cl_data.time_on_scale = "t моделир.по шкале";
        cl_data.role = "Роль";
        cl_data.num_hold_resources = "Индекс занят-го рес";
        cl_data.count_free_resources = "Кол. ресурсов";
        cl_data.token = "Токен";
        nstep = 9;
        Cl_CommonFunc.WriteLogModeling(cl_data, file_name_run);
        cl_data = null;
        nstep = 10;
        Cl_CommonFunc.WriteLogLine(s_Line_Events, file_name_run);
        // A second row that numbers the columns 1 to 9 through the same writer.
        cl_data = new Cl_LogModeling();
        cl_data.name_ev = "         1";
        cl_data.name_proc = "         2";
        cl_data.name_subprocess = "         3";
        cl_data.type_event = "         4";
        cl_data.time_on_scale = "         5";
        cl_data.role = "         6";
        cl_data.num_hold_resources = "      7";
        cl_data.count_free_resources = "      8";
        cl_data.token = "  9";
        nstep = 11;
        Cl_CommonFunc.WriteLogModeling(cl_data, file_name_run);
        cl_data = null;
        nstep = 12;
        Cl_CommonFunc.WriteLogLine(s_Line_Events, file_name_run);
        foreach (Cl_LogModeling v2 in listData)
        {
            // Every data row reports step 13, so a failure does not show which row it was.
            nstep = 13;
            Cl_CommonFunc.WriteLogModeling(v2, file_name_run);
        }
        nstep = 14;
        nResult = 0;
    }
    catch (Exception ex)
    {
        // This value is set just before the throw, so the caller sees only the exception, whose
        // message carries the step.
        nResult = nstep * (-1);
        string stext = Convert.ToString(nstep);
        throw new ApplicationException("MAKING_FILE_RUN_NEW: " + stext + " error.>>" + ex.Message);
    }
    return nResult;

}
#endregion
#endregion
}}
