/*
 * Writes attributes of business procedures and operations through stored procedures, and rebuilds
 * the stored process plan XML from how procedures' finish events feed other procedures' start
 * events. The three Rewrite methods share one pattern: open a connection per call, run a stored
 * procedure with typed parameters, wrap any SqlException in an ApplicationException, close the
 * connection in finally, then return the procedure's integer output code. MAKE_LIST_PROCESS builds
 * linear chains of procedures (vroot/leaf elements). BUILD_PROCESS builds layered threads
 * (thread/layer/proc/event elements) using per-procedure event bit scales. Both reuse the root
 * element of the plan read by ReadBD.READ_PLAN_PROCESS, clear it, fill it, pass 1 as the plan key
 * to ClWriteRootClass.WritePlanProcess, and return 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Xml.Linq;
using System.Linq;
using System.Windows.Forms;
using DocumentFormat.OpenXml.Wordprocessing;
using System.Xml.Schema;

namespace GaldaZa
{
    public partial class WriteBD
    {
        public static int RewriteAttrProc(string pConnectionString, clPROCEDURE P_clPROCEDURE)
        {
            int result = 0;

            SqlConnection cn = new SqlConnection(pConnectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_REWRITE_ATTR_PROC", cn);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@parID_BP", SqlDbType.BigInt, 8));
            cmd.Parameters["@parID_BP"].Value = P_clPROCEDURE.propID_BP;
            cmd.Parameters.Add(new SqlParameter("@parNAME_BP", SqlDbType.VarChar, 500));
            cmd.Parameters["@parNAME_BP"].Value = P_clPROCEDURE.propNAME_BP;
            cmd.Parameters.Add(new SqlParameter("@parFULL_NAME_BP", SqlDbType.VarChar, 1000));
            cmd.Parameters["@parFULL_NAME_BP"].Value = P_clPROCEDURE.propFULL_NAME_BP;
            cmd.Parameters.Add(new SqlParameter("@parPRIORITY", SqlDbType.Int, 4));
            cmd.Parameters["@parPRIORITY"].Value = P_clPROCEDURE.propPRIORITY;
            cmd.Parameters.Add(new SqlParameter("@parDESCRIPTION", SqlDbType.VarChar, 1500));
            cmd.Parameters["@parDESCRIPTION"].Value = P_clPROCEDURE.propDESCRIPTION;
            cmd.Parameters.Add(new SqlParameter("@parTYPE_BP", SqlDbType.Int, 4));
            cmd.Parameters["@parTYPE_BP"].Value = P_clPROCEDURE.propTYPE_BP;
            // Output-only parameter; its value is available in the parameter collection once
            // ExecuteNonQuery has returned.
            cmd.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));


            try
            {
                cn.Open();
                cmd.ExecuteNonQuery();
            }

            catch (SqlException Excp)
            {
                throw new ApplicationException("valtavanSP_REWRITE_ATTR_PROC error. " + Excp.Message);
            }

            finally
            {
                // Runs on success and on failure, so the connection is closed even when the
                // wrapped exception is thrown.
                cn.Close();
            }
            // Read after the connection is closed, which works because output values are copied
            // into the parameter when execution finishes. The stored procedure must set the code:
            // a DBNull value here would make the int cast throw InvalidCastException.
            result = (int)cmd.Parameters["@parRETURN_COD"].Value;
            return result;
        }


        /// <summary>
        /// Same pattern as RewriteAttrProc, passing only the operation id and name to
        /// valtavanSP_REWRITE_ATTR_OPERATION and returning its output code.
        /// </summary>
        public static int RewriteAttrOperation(string pConnectionString, long pID_BO, string pNAME_BO)
        {
            int result = 0;

            SqlConnection cn = new SqlConnection(pConnectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_REWRITE_ATTR_OPERATION", cn);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            cmd.Parameters["@parID_BO"].Value = pID_BO;
            cmd.Parameters.Add(new SqlParameter("@parNAME_BO", SqlDbType.VarChar, 500));
            cmd.Parameters["@parNAME_BO"].Value = pNAME_BO;
            cmd.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));


            try
            {
                cn.Open();
                cmd.ExecuteNonQuery();
            }

            catch (SqlException Excp)
            {
                throw new ApplicationException("valtavanSP_REWRITE_ATTR_OPERATION error. " + Excp.Message);
            }

            finally
            {
                cn.Close();
            }
            result = (int)cmd.Parameters["@parRETURN_COD"].Value;
            return result;
        }


        /// <summary>
        /// Same pattern and parameters as RewriteAttrOperation, but runs
        /// valtavanSP_REWRITE_ATTR_OPERATION_SUBPROCESS.
        /// </summary>
        public static int RewriteAttrOperationSubprocess(string pConnectionString, long pID_BO, string pNAME_BO)
        {
            int result = 0;

            SqlConnection cn = new SqlConnection(pConnectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_REWRITE_ATTR_OPERATION_SUBPROCESS", cn);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            cmd.Parameters["@parID_BO"].Value = pID_BO;
            cmd.Parameters.Add(new SqlParameter("@parNAME_BO", SqlDbType.VarChar, 500));
            cmd.Parameters["@parNAME_BO"].Value = pNAME_BO;
            cmd.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));


            try
            {
                cn.Open();
                cmd.ExecuteNonQuery();
            }

            catch (SqlException Excp)
            {
                throw new ApplicationException("valtavanSP_REWRITE_ATTR_OPERATION error. " + Excp.Message);
            }

            finally
            {
                cn.Close();
            }
            result = (int)cmd.Parameters["@parRETURN_COD"].Value;
            return result;
        }


        /// <summary>
        /// Groups procedures into chains where each procedure's finish event is the next one's
        /// start event, writes the chains as the plan XML, and returns 0. The variable num is a
        /// stage marker: 1 while reading the procedure list and 2 once the first procedure has been
        /// processed. It ends up in the error message.
        /// </summary>
        public static long MAKE_LIST_PROCESS(string pConnectionString)
        {
            int num = 0;
            int num2 = 0;
            string text = "";
            string text2 = "";
            string ImyEventFin = "";
            long num3 = 0L;
            long num4 = 0L;
            string text3 = "";
            string text4 = "";
            long lnIdEl_StartProc = 0L;
            long num5 = 0L;
            string str = "";

            try
            {
                num = 1;
                Cl_RollBP cl_RollBP = new Cl_RollBP(pConnectionString);
                // Each item of this list adds exactly one entry to both list2 (start events) and
                // list3 (finish events), so both lists are indexed by the same procedure ids.
                List<Cl_ListBusinessProc> list = cl_RollBP.ReadRollBusinessProc();

                List<CL_PROC_EVENT> list2 = new List<CL_PROC_EVENT>();
                List<CL_PROC_EVENT> list3 = new List<CL_PROC_EVENT>();

                int num6 = -1;
                foreach (Cl_ListBusinessProc item in list)
                {
                    num = 2;
                    num6++;
                    CL_PROC_EVENT cL_PROC_EVENT = new CL_PROC_EVENT();
                    CL_PROC_EVENT cL_PROC_EVENT2 = new CL_PROC_EVENT();
                    cL_PROC_EVENT.propIdProc = item.propID_BP;
                    cL_PROC_EVENT.propEVENT = item.propNAME_START_EVENT;
                    list2.Add(cL_PROC_EVENT);
                    cL_PROC_EVENT2.propIdProc = item.propID_BP;
                    cL_PROC_EVENT2.propEVENT = item.propNAME_FIN_EVENT;
                    list3.Add(cL_PROC_EVENT2);
                }

                cl_RollBP = null;
                string source = ReadBD.READ_PLAN_PROCESS(pConnectionString);
                XElement xElement = XElement.Parse(source);
                // RemoveAll drops both the children and the attributes, so only the root element's
                // name is kept from the stored plan.
                xElement.RemoveAll();

                int num9 = 0;
                int num10 = 0;
                // A procedure starts a chain when its start event is not the finish event of any
                // procedure, itself included. Example: A (start e1, finish e2) and B (start e2,
                // finish e3): e1 is no one's finish, so A is a head, while B is not. Procedures
                // whose start events are all fed by others, including those in a closed loop,
                // never get a vroot of their own.
                foreach (CL_PROC_EVENT item2 in list2)
                {
                    text = item2.propEVENT;
                    text2 = Convert.ToString(item2.propIdProc);
                    num9 = 0;
                    foreach (CL_PROC_EVENT item3 in list3)
                    {
                        string text5 = item3.propEVENT;
                        if (text5 == text)
                        {
                            num9 = 2;
                            break;
                        }
                    }
                    if (num9 == 0)
                    {
                        // Chains are numbered 1, 2, 3 in the order of the procedure list; the
                        // number becomes both the id and the displayed name.
                        num10++;
                        string text6 = Convert.ToString(num10);
                        string text7 = "Процесс №" + Convert.ToString(num10);
                        XElement xElement2 = new XElement("vroot");
                        XAttribute content = new XAttribute("Name", text7);
                        XAttribute content2 = new XAttribute("id", text6);
                        XAttribute content3 = new XAttribute("type", "process");
                        xElement2.Add(content);
                        xElement2.Add(content2);
                        xElement2.Add(content3);
                        XElement xElement3 = new XElement("leaf");
                        XAttribute content4 = new XAttribute("Name", "******");
                        XAttribute content5 = new XAttribute("id", text2);
                        XAttribute content6 = new XAttribute("type", "procedure");
                        XAttribute content7 = new XAttribute("Role", "Обработка");
                        xElement3.Add(content4);
                        xElement3.Add(content5);
                        xElement3.Add(content6);
                        xElement3.Add(content7);
                        xElement2.Add(xElement3);
                        xElement.Add(xElement2);
                    }
                }

                // Every vroot added above has type "process", so this collects all chains built in
                // the previous loop.
                List<XElement> list4 = xElement.Elements("vroot").Where((XElement elProcess) => (string)elProcess.Attribute("type") == "process").ToList();
                foreach (XElement item4 in list4)
                {
                    // The first procedure leaf of each chain is its head, added when the vroot was
                    // created.
                    XElement xElement4 = item4.Descendants("leaf").Where((XElement elStart) => (string)elStart.Attribute("type") == "procedure").First();
                    text4 = xElement4.Attribute("id").Value;
                    lnIdEl_StartProc = Convert.ToInt64(text4);
                    // Holds the procedure ids already in this chain; stopping when an id repeats
                    // keeps a cycle of events from looping forever.
                    HashSet<long> visitedProc = new HashSet<long> { lnIdEl_StartProc };

                    num2 = 1;
                    while (num2 == 1)
                    {
                        // Looks up the current procedure's finish event. Since list3 has an entry
                        // for every procedure, this branch is taken for each id reached here.
                        if (list3.Where((CL_PROC_EVENT Elem) => Elem.propIdProc == lnIdEl_StartProc).Count() > 0)
                        {
                            CL_PROC_EVENT cL_PROC_EVENT3 = list3.Where((CL_PROC_EVENT ElemFinEvent) => ElemFinEvent.propIdProc == lnIdEl_StartProc).First();
                            ImyEventFin = cL_PROC_EVENT3.propEVENT;
                            num3 = cL_PROC_EVENT3.propIdProc;
                            Convert.ToString(num3);
                        }

                        // Follows the link to the first procedure whose start event equals that
                        // finish event. Example: A finishes with e2 and B starts with e2, so B is
                        // appended after A; B finishes with e3 and nothing starts with e3, so the
                        // chain ends at A, B.
                        if (list2.Where((CL_PROC_EVENT Elem1) => Elem1.propEVENT == ImyEventFin).Count() > 0)
                        {
                            CL_PROC_EVENT cL_PROC_EVENT4 = (from ElemStartEvent in list2
                                                            where ElemStartEvent.propEVENT == ImyEventFin
                                                            select ElemStartEvent).First();
                            _ = cL_PROC_EVENT4.propEVENT;
                            num4 = cL_PROC_EVENT4.propIdProc;
                            // A procedure already in the chain ends the walk without adding a
                            // duplicate leaf.
                            if (!visitedProc.Add(num4)) { num2 = 0; continue; }
                            text2 = Convert.ToString(num4);
                            XElement xElement5 = new XElement("leaf");
                            XAttribute content8 = new XAttribute("Name", "******");
                            XAttribute content9 = new XAttribute("id", text2);
                            XAttribute content10 = new XAttribute("type", "procedure");
                            XAttribute content11 = new XAttribute("Role", "Обработка");
                            xElement5.Add(content8);
                            xElement5.Add(content9);
                            xElement5.Add(content10);
                            xElement5.Add(content11);
                            item4.Add(xElement5);
                            // The appended procedure becomes the current one, so the next pass
                            // looks up its finish event.
                            lnIdEl_StartProc = num4;
                            num2 = 1;
                        }
                        else
                        {
                            // No procedure starts with the current finish event, so the chain is
                            // complete.
                            num2 = 0;
                        }
                    }
                }

                text3 = xElement.ToString();
                num5 = 1L;
                // The whole rebuilt tree replaces the plan content under key 1.
                ClWriteRootClass.WritePlanProcess(pConnectionString, num5, text3);
                long result = 0L;
                return result;
            }
            catch (SqlException ex2)
            {
                // Only database errors are wrapped; an XML parse failure or a failed lookup
                // propagates as it is.
                str = Convert.ToString(num);
                throw new ApplicationException("MAKE_LIST_PROCESS: " + str + " error.>>" + ex2.Message);
            }
        }


        /// <summary>
        /// Builds threads of procedures arranged in layers. A procedure's position in a thread
        /// follows from which procedures' finish events match its start events, computed as bitwise
        /// intersections of event scales. The result is written as the plan XML, and the method
        /// returns 0.
        /// </summary>
        public static long BUILD_PROCESS(string pConnectionString)
        {
            int num = 0;
            int num2 = 0;
            string text = "";
            long num3 = 0L;
            int num4 = 0;
            string text2 = "";
            int num5 = 0;
            string text3 = "";
            string text4 = "";
            string text5 = "";
            Hashtable hashtable = new Hashtable();
            Hashtable hashtable2 = new Hashtable();
            List<CL_SCALE_EVENT> list = new List<CL_SCALE_EVENT>();

            try
            {
                num = 1;
                // hashtable maps an event name to its bit index and hashtable2 maps the index back
                // to the name; they must describe the same set of events.
                hashtable = ReadBD.ReadHB_EVENT(pConnectionString);
                hashtable2 = ReadBD.ReadHB_EVENT_REVERSE(pConnectionString);
                List<CL_NAME_ROLE_ID> list2 = ReadBD.GET_LIST_BP(pConnectionString);
                List<CL_PROC_EVENT> list3 = ReadBD.GET_LIST_PROC_START_EVENT(pConnectionString);
                List<CL_PROC_EVENT> list4 = ReadBD.GET_LIST_PROC_FIN_EVENT(pConnectionString);

                foreach (CL_NAME_ROLE_ID item in list2)
                {
                    _ = item.propNameProc;
                    long Id_BP = item.propIdProc;
                    int count = hashtable.Count;
                    // Each scale is sized by the number of known events, so every input and output
                    // scale has the same length, as BitArray.And requires.
                    CL_SCALE_EVENT cL_SCALE_EVENT = new CL_SCALE_EVENT(count);
                    cL_SCALE_EVENT.propIdProc = Id_BP;

                    var _item1 = from item_s in list3
                                 where item_s.propIdProc == Id_BP
                                 select item_s;
                    foreach (CL_PROC_EVENT item_s in _item1)
                    {
                        string eventName = item_s.propEVENT;
                        // Every start and finish event name must be a key in hashtable: unboxing a
                        // missing key's null value throws NullReferenceException.
                        int num7 = (int)hashtable[eventName];
                        cL_SCALE_EVENT.ScaleInput[num7] = true;
                    }

                    var _item2 = from item_f in list4
                                 where item_f.propIdProc == Id_BP
                                 select item_f;

                    foreach (CL_PROC_EVENT item_f in _item2)
                    {
                        string eventName = item_f.propEVENT;
                        int num8 = (int)hashtable[eventName];
                        cL_SCALE_EVENT.ScaleOutput[num8] = true;
                    }
                    list.Add(cL_SCALE_EVENT);
                }

                string pz = ReadBD.READ_PLAN_PROCESS(pConnectionString);
                XElement xElement = XElement.Parse(pz);
                xElement.RemoveAll();
                int num9 = 0;
                int num10 = 0;
                int num11 = 0;
                foreach (CL_NAME_ROLE_ID item2 in list2)
                {
                    string nameProc = item2.propNameProc;
                    string roleProc = item2.propRoleProc;
                    long Id_BP = item2.propIdProc;
                    string text6 = Convert.ToString(Id_BP);
                    // Single requires each procedure id to appear once in the procedure list; a
                    // duplicate id throws InvalidOperationException.
                    CL_SCALE_EVENT cL_SCALE_EVENT2 = (from el_SE in list
                                                      where el_SE.propIdProc == Id_BP
                                                      select el_SE).Single();
                    // The scales are copied into new BitArrays because And changes the array it is
                    // called on; working on copies leaves the stored scales intact for the later
                    // passes.
                    BitArray bitArray = new BitArray(cL_SCALE_EVENT2.ScaleInput);
                    num9 = 0;
                    foreach (CL_SCALE_EVENT item3 in list)
                    {
                        _ = item3.propIdProc;
                        BitArray value = new BitArray(item3.ScaleOutput);
                        // Non-empty intersection means some procedure, possibly this one, produces
                        // an event this procedure consumes.
                        BitArray bitArray2 = new BitArray(value.And(bitArray));

                        foreach (bool Expression1 in bitArray2)
                        {
                            if (Expression1)
                            {
                                num9 = 2;
                                break;
                            }
                        }

                        if (num9 == 2)
                        {
                            break;
                        }
                    }

                    // A procedure that nothing feeds starts a new thread. Example with events
                    // e1=0, e2=1: A has inputs 100 and outputs 010, and B has inputs 010. No
                    // output overlaps A's inputs, so A is a head, while A's outputs AND B's inputs
                    // give 010, so B is not a head. A procedure with no input events is always a
                    // head.
                    if (num9 == 0)
                    {
                        num10++;
                        num11 = 1;
                        text2 = Convert.ToString(num11);
                        text3 = Convert.ToString(num10);
                        // A new thread always starts with layer 1 holding only the head procedure.
                        XElement xElement2 = new XElement("thread", new XAttribute("id", text3), new XElement("layer", new XAttribute("id", text2), new XElement("proc", new XAttribute("Name", nameProc), new XAttribute("id", text6), new XAttribute("Role", roleProc))));
                        int num13 = -1;

                        // Adds one "in" event per set input bit; the event id is the bit index and
                        // the name comes from the reverse table.
                        foreach (bool item4 in bitArray)
                        {
                            num13++;
                            text4 = Convert.ToString(num13);
                            if (item4)
                            {
                                text5 = (string)hashtable2[num13];
                                XElement xElement3 = new XElement("event", new XAttribute("Name", text5), new XAttribute("idp", text6), new XAttribute("id", text4), new XAttribute("type", "in"));
                                var _xElement = from el_0 in xElement2.Descendants("layer")
                                                where (string)el_0.Attribute("id") == text2
                                                select el_0;
                                XElement xElement4 = _xElement.Single();
                                xElement4.Add(xElement3);
                            }
                        }
                        xElement.Add(xElement2);
                    }
                }

                var _list4 = from elThread in xElement.Elements("thread")
                             select elThread;

                foreach (XElement item5 in _list4)
                {
                    // Re-read from the database for every thread; this list supplies candidates
                    // for the following layers.
                    List<CL_NAME_ROLE_ID> list5 = ReadBD.GET_LIST_BP(pConnectionString);
                    num4 = 0;
                    num2 = 1;
                    // Ids already placed in this thread. Each procedure can join a thread at most
                    // once, which makes the layer loop end.
                    HashSet<long> visitedLayerProc = new HashSet<long>();

                    while (num2 == 1)
                    {
                        // Layers are visited in order 1, 2, 3. Single finds the current one
                        // because it is layer 1 or was appended on the previous pass.
                        num4++;
                        text2 = Convert.ToString(num4);
                        var _item5 = from elProcLayer in item5.Descendants("layer")
                                     where (string)elProcLayer.Attribute("id") == text2
                                     select elProcLayer;
                        XElement xElement5 = _item5.Single();
                        num5 = num4 + 1;
                        text3 = Convert.ToString(num5);
                        XElement xElement6 = new XElement("layer", new XAttribute("id", text3));
                        // Stays 0 unless some procedure is placed in the next layer, which ends
                        // the loop for this thread.
                        num2 = 0;

                        foreach (XElement item6 in xElement5.Elements("proc"))
                        {
                            text = item6.Attribute("id").Value;
                            long lnId_Proc_from_Layer = Convert.ToInt64(text);
                            visitedLayerProc.Add(lnId_Proc_from_Layer);
                            var _item7 = from el_SE in list
                                         where el_SE.propIdProc == lnId_Proc_from_Layer
                                         select el_SE;
                            CL_SCALE_EVENT cL_SCALE_EVENT3 = _item7.Single();
                            BitArray bitArray3 = new BitArray(cL_SCALE_EVENT3.ScaleOutput);
                            int num7 = -1;

                            // Records every output event of the current procedure as an "out"
                            // event on the current layer.
                            foreach (bool Expression1 in bitArray3)
                            {
                                num7++;
                                text4 = Convert.ToString(num7);
                                if (Expression1)
                                {
                                    text5 = (string)hashtable2[num7];
                                    XElement xElement7 = new XElement("event", new XAttribute("Name", text5), new XAttribute("idp", text), new XAttribute("id", text4), new XAttribute("type", "out"));
                                    xElement5.Add(xElement7);
                                }
                            }

                            // Tests every known procedure as a consumer of the current procedure's
                            // outputs.
                            foreach (CL_NAME_ROLE_ID item7 in list5)
                            {
                                string nameProc2 = item7.propNameProc;
                                string roleProc2 = item7.propRoleProc;
                                long Id_BP = item7.propIdProc;
                                string text6 = Convert.ToString(Id_BP);
                                _item7 = from el_SE in list
                                         where el_SE.propIdProc == Id_BP
                                         select el_SE;
                                CL_SCALE_EVENT cL_SCALE_EVENT4 = _item7.Single();
                                BitArray bitArray4 = new BitArray(cL_SCALE_EVENT4.ScaleInput);
                                // A second copy is kept because the And below overwrites
                                // bitArray4, yet the consumer's full input scale is still needed
                                // to list its "in" events.
                                BitArray bitArray5 = new BitArray(cL_SCALE_EVENT4.ScaleInput);
                                num9 = 0;
                                BitArray value2 = new BitArray(bitArray4.And(bitArray3));
                                foreach (bool Expression2 in value2)
                                {
                                    if (Expression2)
                                    {
                                        num9 = 2;
                                        break;
                                    }
                                }
                                // Add both tests and marks the consumer, so a procedure fed by two
                                // procedures of one layer, or already placed earlier, is not
                                // placed again. Example: A in layer 1 outputs 010 and B's inputs
                                // are 010, so B and its e2 "in" event go into layer 2.
                                if (num9 == 2 && visitedLayerProc.Add(Id_BP))
                                {
                                    int num13 = -1;

                                    foreach (bool Expression3 in bitArray5)
                                    {
                                        num13++;
                                        text2 = Convert.ToString(num13);
                                        if (Expression3)
                                        {
                                            text3 = (string)hashtable2[num13];
                                            XElement xElement8 = new XElement("event", new XAttribute("Name", text3), new XAttribute("idp", Id_BP), new XAttribute("id", text2), new XAttribute("type", "in"));
                                            xElement6.Add(xElement8);
                                        }
                                    }
                                    XElement xElement9 = new XElement("proc", new XAttribute("Name", nameProc2), new XAttribute("id", text6), new XAttribute("Role", roleProc2));
                                    xElement6.Add(xElement9);
                                    num2 = 1;
                                }
                            }
                        }
                        // Layer N+1 is attached only when it holds at least one procedure; an
                        // empty next layer ends the thread.
                        if (num2 == 1)
                        {
                            item5.Add(xElement6);
                        }
                    }
                }

                text4 = xElement.ToString();
                num3 = 1L;
                // The rebuilt tree of all threads replaces the plan content under key 1.
                ClWriteRootClass.WritePlanProcess(pConnectionString, num3, text4);
                long result = 0L;
                return result;
            }
            catch (SqlException ex)
            {
                // The stage marker is always 1 here, so the message identifies the method rather
                // than the step.
                text5 = Convert.ToString(num);
                throw new ApplicationException("BUILD_PROCESS: " + text5 + " error.>>" + ex.Message);
            }
        }
    }
}
