/*
 * Several static methods rewrite the "kind" attribute of "event" elements in a plan-process XML
 * tree. The Paint...PlanProcess methods load the tree from a stored procedure, change it and save
 * it through ClWriteRootClass. They return 0 on success or a progress stage number on failure. The
 * Change... and ...Dynamic methods take the XML as a string and return the changed string, or an
 * error text. Three rules are used: pairing "in" and "out" events by Name under a shared number,
 * marking same-named "out" events in the layer whose id is one lower, and grouping events by their
 * h_kod attribute.
 */
using System;
using System.Collections.Generic;
using DocumentFormat.OpenXml.Wordprocessing;
using System.Linq;
using System.Xml.Linq;
using System.Data.SqlClient;
using System.Data;
using System.Data.SqlTypes;
using System.Xml;


namespace GaldaZa
{
    //Класс для операции в БД с помощью хранимых процедур
    public partial class ReadBD
    {
        /// <summary>
        /// Loads the plan of process 1, gives paired events a shared kind number, and saves the
        /// whole tree with WritePlanProcess. The return value is 0 on success; otherwise it is the
        /// stage held in p when an exception was caught: 2 before the reader runs, 4 while the row
        /// is read, and 5 while the tree is renumbered or saved.
        /// </summary>
        public static int PaintPairTimePlanProcess(string pConnectionString)
        {
            // g stays 0 unless the catch copies the stage marker p into it.
            int g = 0;
            int p = 1;
            XElement ComplexXml = null;
            string s1 = "";
            // p is the progress marker reported on failure. It moves to 4 once the reader is open
            // and to 5 once the XML is loaded.
            p = 2;
            try
            {
                SqlConnection conn = new SqlConnection(pConnectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_GET_PLAN_PROCESSES", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@parID_PROCESS", SqlDbType.BigInt, 8));
                // The process id is fixed at 1 here, and the same value 1 is passed to the writer
                // at the end.
                cmd.Parameters["@parID_PROCESS"].Value = 1;



                // The using block disposes the connection even when reading throws. The reader is
                // closed explicitly only on the normal path.
                using (conn)
                {
                    conn.Open();
                    SqlDataReader rdr = cmd.ExecuteReader(CommandBehavior.SingleRow);
                    p = 4;
                    // With SingleRow at most one row is expected, and the XML in its first column
                    // becomes the whole tree. If no row comes back, ComplexXml stays null, the
                    // first Descendants call throws, and the method returns 5.
                    while (rdr.Read())
                    {
                        SqlXml result = rdr.GetSqlXml(0);
                        using (XmlReader reader = result.CreateReader())
                        {
                            ComplexXml = XElement.Load(reader);

                        };
                    }
                    p = 5;
                    rdr.Close();
                }

                int NumEvent;
                NumEvent = 9;
                string stmp;
                int idel;
                idel = 0;
                // The first pass takes "in" events of kind 5 anywhere in the tree and looks for
                // "out" events of kind 7 with the same Name.
                IEnumerable<XElement> Events1 = ComplexXml.Descendants("event")
                    .Where(el => (string)el.Attribute("type") == "in" && (string)el.Attribute("kind") == "5");
                foreach (XElement Event in Events1)
                {
                    // NumEvent starts at 9, so the numbers run 10 to 16 and then wrap to 10. An
                    // "in" event with no partner still uses up a number: if the first "in" event
                    // finds no match and the second does, that second pair gets 11.
                    NumEvent = NumEvent + 1;
                    if (NumEvent > 16) NumEvent = 10;
                    idel = 0;
                    stmp = Convert.ToString(NumEvent);
                    string NameInEvent = Event.Attribute("Name").Value;
                    // Out events are searched across the whole tree, not only within one layer.
                    // Once matched, they carry the new number instead of 7. A later "in" event
                    // with the same Name therefore finds none and keeps kind 5.
                    IEnumerable<XElement> EventsOut = ComplexXml.Descendants("event")
                       .Where(el => (string)el.Attribute("type") == "out" && (string)el.Attribute("kind") == "7" && (string)el.Attribute("Name") == NameInEvent);
                    foreach (XElement EventOut in EventsOut)
                    {
                        idel = 1;
                        EventOut.Attribute("kind").Value = stmp;
                    }
                    // The "in" event is renumbered only when at least one "out" partner was found;
                    // otherwise it keeps kind 5.
                    if (idel == 1)
                        Event.Attribute("kind").Value = stmp;
                }

                {
                    {
                        // The second pass starts at 19, so it hands out 20 to 26, a range apart
                        // from the first pass. Its filters look only for kinds 4 and 6, so events
                        // renumbered in the first pass are not touched again.
                        NumEvent = 19;
                        {
                            idel = 0;
                            {
                                IEnumerable<XElement> Events4 = ComplexXml.Descendants("event")
                                    .Where(el => (string)el.Attribute("type") == "in" && (string)el.Attribute("kind") == "4");
                                foreach (XElement Event in Events4)
                                {
                                    NumEvent = NumEvent + 1;
                                    if (NumEvent > 26) NumEvent = 20;
                                    idel = 0;
                                    stmp = Convert.ToString(NumEvent);
                                    string NameInEvent = Event.Attribute("Name").Value;
                                    IEnumerable<XElement> EventsOut = ComplexXml.Descendants("event")
                                       .Where(el => (string)el.Attribute("type") == "out" && (string)el.Attribute("kind") == "6" && (string)el.Attribute("Name") == NameInEvent);
                                    foreach (XElement EventOut in EventsOut)
                                    {
                                        idel = 1;
                                        EventOut.Attribute("kind").Value = stmp;
                                    }
                                    if (idel == 1)
                                        Event.Attribute("kind").Value = stmp;
                                }

                                // The serialized tree is saved whole, with the fixed value 1
                                // passed as the id.
                                s1 = ComplexXml.ToString();
                                {
                                    long ID_USER = 1;
                                    ClWriteRootClass.WritePlanProcess(pConnectionString, ID_USER, s1);

                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex2)
            {
                // Any exception is swallowed and only the stage number is returned. For example,
                // an "in" event without a Name attribute throws during renumbering and gives 5.
                g = p;
            }
            return g;
        }
        /// <summary>
        /// Uses the same two pairing passes as PaintPairTimePlanProcess. The plan comes from the
        /// partly-process procedure filtered by ID_USER and is saved with WritePlanPartlyProcess
        /// under the same user id. Return codes follow the same 0, 2, 4, 5 scheme.
        /// </summary>
        public static int PaintPairTimePlanPartlyProcess(string pConnectionString, long ID_USER)
        {
            int g = 0;
            int p = 1;
            XElement ComplexXml = null;
            string s1 = "";
            p = 2;
            try
            {
                SqlConnection conn = new SqlConnection(pConnectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_GET_PLAN_PARTLY_PROCESSES", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@parID_USER", SqlDbType.BigInt, 8));
                cmd.Parameters["@parID_USER"].Value = ID_USER;



                using (conn)
                {
                    conn.Open();
                    // If the procedure returns no row, ComplexXml stays null and the first query
                    // below throws, so the method returns 5.
                    SqlDataReader rdr = cmd.ExecuteReader(CommandBehavior.SingleRow);
                    p = 4;
                    while (rdr.Read())
                    {
                        SqlXml result = rdr.GetSqlXml(0);
                        using (XmlReader reader = result.CreateReader())
                        {
                            ComplexXml = XElement.Load(reader);

                        };
                    }
                    p = 5;
                    rdr.Close();
                }

                int NumEvent;
                NumEvent = 9;
                string stmp;
                int idel;
                idel = 0;
                // First pass: "in" events of kind 5 are paired with same-named "out" events of
                // kind 7.
                IEnumerable<XElement> Events1 = ComplexXml.Descendants("event")
                    .Where(el => (string)el.Attribute("type") == "in" && (string)el.Attribute("kind") == "5");
                foreach (XElement Event in Events1)
                {
                    // Numbers cycle 10 to 16; each "in" event of kind 5 consumes one, even when it
                    // ends up unpaired.
                    NumEvent = NumEvent + 1;
                    if (NumEvent > 16) NumEvent = 10;
                    idel = 0;
                    stmp = Convert.ToString(NumEvent);
                    string NameInEvent = Event.Attribute("Name").Value;
                    IEnumerable<XElement> EventsOut = ComplexXml.Descendants("event")
                       .Where(el => (string)el.Attribute("type") == "out" && (string)el.Attribute("kind") == "7" && (string)el.Attribute("Name") == NameInEvent);
                    foreach (XElement EventOut in EventsOut)
                    {
                        idel = 1;
                        EventOut.Attribute("kind").Value = stmp;
                    }
                    if (idel == 1)
                        Event.Attribute("kind").Value = stmp;
                }

                {
                    {
                        // The second pass uses 20 to 26 for "in" kind 4 and "out" kind 6 pairs, so
                        // its numbers never collide with those of the first pass.
                        NumEvent = 19;
                        {
                            idel = 0;
                            {
                                IEnumerable<XElement> Events4 = ComplexXml.Descendants("event")
                                    .Where(el => (string)el.Attribute("type") == "in" && (string)el.Attribute("kind") == "4");
                                foreach (XElement Event in Events4)
                                {
                                    NumEvent = NumEvent + 1;
                                    if (NumEvent > 26) NumEvent = 20;
                                    idel = 0;
                                    stmp = Convert.ToString(NumEvent);
                                    string NameInEvent = Event.Attribute("Name").Value;
                                    IEnumerable<XElement> EventsOut = ComplexXml.Descendants("event")
                                       .Where(el => (string)el.Attribute("type") == "out" && (string)el.Attribute("kind") == "6" && (string)el.Attribute("Name") == NameInEvent);
                                    foreach (XElement EventOut in EventsOut)
                                    {
                                        idel = 1;
                                        EventOut.Attribute("kind").Value = stmp;
                                    }
                                    if (idel == 1)
                                        Event.Attribute("kind").Value = stmp;
                                }

                                s1 = ComplexXml.ToString();
                                // The tree is written back for the same ID_USER it was read for.
                                ClWriteRootClass.WritePlanPartlyProcess(pConnectionString, ID_USER, s1);



                            }
                        }
                    }
                }
            }

            catch (Exception ex2)
            {
                // p is 5 here for any failure after loading, including an exception thrown by the
                // writer.
                g = p;
            }
            return g;
        }
        /// <summary>
        /// Loads the plan of process 1 and processes every layer after the first. For each "in"
        /// event of kind 4 in such a layer, it changes same-named "out" events of kind 6 in the
        /// layer whose id is one less to kind 8, then saves the tree. Return codes match the other
        /// loaders: 0, or the stage 2, 4 or 5.
        /// </summary>
        public static int PaintMatchEventPlanProcess(string pConnectionString)
        {
            int g = 0;
            int p = 1;
            XElement ComplexXml = null;
            string s1 = "";
            p = 2;
            try
            {

                SqlConnection conn = new SqlConnection(pConnectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_GET_PLAN_PROCESSES", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@parID_PROCESS", SqlDbType.BigInt, 8));
                cmd.Parameters["@parID_PROCESS"].Value = 1;



                using (conn)
                {
                    conn.Open();
                    // If no row is returned, ComplexXml stays null and Elements below throws,
                    // giving 5.
                    SqlDataReader rdr = cmd.ExecuteReader(CommandBehavior.SingleRow);
                    p = 4;
                    while (rdr.Read())
                    {
                        SqlXml result = rdr.GetSqlXml(0);
                        using (XmlReader reader = result.CreateReader())
                        {
                            ComplexXml = XElement.Load(reader);

                        };
                    }
                    p = 5;
                    rdr.Close();
                }



                // ищем Name из kind=4 и в предыдущем слое заменяем kind=6 на 8
                XElement layerProcess;
                string sidProc;
                int idProc;
                idProc = 0;
                sidProc = "";
                int be;
                be = 0;
                // Only direct children of the root are walked. The first child is skipped whatever
                // its id, so its "in" events are never matched.
                foreach (XElement elProcLayer in ComplexXml.Elements())
                {
                    if (be == 0)
                    {
                        be = 1; //чтобы первый не взять
                    }
                    else
                    {

                        sidProc = elProcLayer.Attribute("id").Value;
                        // The id must parse as an integer. A missing or non-numeric id throws, and
                        // the method returns 5.
                        idProc = Convert.ToInt32(sidProc);
                        IEnumerable<XElement> Events4 = elProcLayer.Descendants("event")
                                .Where(el => (string)el.Attribute("type") == "in" && (string)el.Attribute("kind") == "4");

                        foreach (XElement el in Events4)
                        {
                            int N_for_pred_event = idProc - 1; //материал из предыдущего слоя, найти его события
                            string sidPreLayer;
                            sidPreLayer = Convert.ToString(N_for_pred_event);
                            // The previous layer is looked up among all "layer" elements in the
                            // tree by id equal to the current id minus one; for example, id 3
                            // looks up "2". Single throws if zero or several layers have that id,
                            // which ends the run with code 5.
                            layerProcess = ComplexXml.Descendants("layer").Where(elPreLayer => (string)elPreLayer.Attribute("id") == sidPreLayer).Single();
                            string NameInEvent = el.Attribute("Name").Value;

                            IEnumerable<XElement> EventsFromProc = layerProcess.Descendants("event")
                                    .Where(el_6 => (string)el_6.Attribute("type") == "out" && (string)el_6.Attribute("kind") == "6" && (string)el_6.Attribute("Name") == NameInEvent);
                            foreach (XElement EventFromProc in EventsFromProc)
                            {
                                // Only "out" events still of kind 6 with the same Name change.
                                // Kind 8 no longer matches the filter, so a repeated run leaves
                                // them alone.
                                EventFromProc.Attribute("kind").Value = "8";
                            }
                        }
                    }
                }

                s1 = ComplexXml.ToString(); // My news complex XML


                long ID_PROCESS = 1;
                // The tree is saved under process id 1, the same id it was loaded with.
                ClWriteRootClass.WritePlanProcess(pConnectionString, ID_PROCESS, s1);
            }
            catch (Exception ex2)
            {
                g = p;
            }
            return g;
        }

        /// <summary>
        /// Applies the same previous-layer rule (kind 4 "in" marks kind 6 "out" as 8) to an XML
        /// string and returns the changed XML. Nothing is read from or written to the database. p
        /// never advances past 2, so every failure returns "Err Kod=2".
        /// </summary>
        public static string ChangeMatchEventPlanProcess(string XML_PROCESS)
        {
            int p = 1;
            XElement ComplexXml = null;
            string g = "";
            p = 2;
            try
            {
                // Malformed input makes Parse throw, which is caught and gives the error text.
                ComplexXml = XElement.Parse(XML_PROCESS);

                // ищем Name из kind=4 и в предыдущем слое заменяем kind=6 на 8
                XElement layerProcess;
                int idProc;
                idProc = 0;
                string sidProc;
                sidProc = "";
                int be;
                be = 0;
                // The first direct child of the root is skipped; every later child must carry a
                // numeric id.
                foreach (XElement elProcLayer in ComplexXml.Elements())
                {
                    if (be == 0)
                    {
                        be = 1; //чтобы первый не взять
                    }
                    else
                    {

                        sidProc = elProcLayer.Attribute("id").Value;
                        idProc = Convert.ToInt32(sidProc);
                        IEnumerable<XElement> Events4 = elProcLayer.Descendants("event")
                                .Where(el => (string)el.Attribute("type") == "in" && (string)el.Attribute("kind") == "4");

                        foreach (XElement el in Events4)
                        {
                            int N_for_pred_event = idProc - 1; //материал из предыдущего слоя, найти его события
                            string sidPreLayer;
                            sidPreLayer = Convert.ToString(N_for_pred_event);
                            // Single throws when no layer, or more than one, has id one lower. An
                            // "in" kind 4 event in the second child whose id is 1 therefore needs
                            // a layer with id "0".
                            layerProcess = ComplexXml.Descendants("layer").Where(elPreLayer => (string)elPreLayer.Attribute("id") == sidPreLayer).Single();
                            string NameInEvent = el.Attribute("Name").Value;

                            IEnumerable<XElement> EventsFromProc = layerProcess.Descendants("event")
                                    .Where(el_6 => (string)el_6.Attribute("type") == "out" && (string)el_6.Attribute("kind") == "6" && (string)el_6.Attribute("Name") == NameInEvent);
                            foreach (XElement EventFromProc in EventsFromProc)
                            {
                                // Kind 8 is set only on "out" events still of kind 6 that share
                                // the Name of the "in" event.
                                EventFromProc.Attribute("kind").Value = "8";
                            }
                        }
                    }
                }
                g = ComplexXml.ToString(); // My news complex XML

            }
            catch (Exception ex2)
            {
                // Because p is still 2 at any point of failure, the text is always "Err Kod=2".
                g = "Err Kod=" + Convert.ToString(p);
            }
            return g;
        }
        /// <summary>
        /// Follows the previous-layer rule with other kinds: each "in" event of kind 5 in a layer
        /// after the first turns same-named "out" events of kind 7 in the layer with id one lower
        /// into kind 9. It returns the changed XML string, or "Err Kod=2" on any failure.
        /// </summary>
        public static string ChangeMatchEventTimePlanProcess(string XML_PROCESS)
        {
            int p = 1;
            XElement ComplexXml = null;
            string g = "";
            p = 2;
            try
            {
                ComplexXml = XElement.Parse(XML_PROCESS);

                // ищем Name из kind=5 и в предыдущем слое заменяем kind=7 на 9
                XElement layerProcess;
                int idProc;
                idProc = 0;
                string sidProc;
                sidProc = "";
                int be;
                be = 0;
                // The first direct child is skipped; the others must have an integer id attribute.
                foreach (XElement elProcLayer in ComplexXml.Elements())
                {
                    if (be == 0)
                    {
                        be = 1; //чтобы первый не взять
                    }
                    else
                    {

                        sidProc = elProcLayer.Attribute("id").Value;
                        idProc = Convert.ToInt32(sidProc);
                        IEnumerable<XElement> Events5 = elProcLayer.Descendants("event")
                                .Where(el => (string)el.Attribute("type") == "in" && (string)el.Attribute("kind") == "5");

                        foreach (XElement el in Events5)
                        {
                            int N_for_pred_event = idProc - 1; //материал из предыдущего слоя, найти его события
                            string sidPreLayer;
                            sidPreLayer = Convert.ToString(N_for_pred_event);
                            // For a child with id 5, the lookup needs exactly one "layer" element
                            // with id "4"; otherwise Single throws and the error text is returned.
                            layerProcess = ComplexXml.Descendants("layer").Where(elPreLayer => (string)elPreLayer.Attribute("id") == sidPreLayer).Single();
                            string NameInEvent = el.Attribute("Name").Value;

                            IEnumerable<XElement> EventsFromProc = layerProcess.Descendants("event")
                                    .Where(el_6 => (string)el_6.Attribute("type") == "out" && (string)el_6.Attribute("kind") == "7" && (string)el_6.Attribute("Name") == NameInEvent);
                            foreach (XElement EventFromProc in EventsFromProc)
                            {
                                // Only "out" events still of kind 7 with the same Name become 9,
                                // so other "out" events in that layer keep their kind.
                                EventFromProc.Attribute("kind").Value = "9";
                            }
                        }
                    }
                }
                g = ComplexXml.ToString(); // My news complex XML

            }
            catch (Exception ex2)
            {
                g = "Err Kod=" + Convert.ToString(p);
            }
            return g;
        }
        /// <summary>
        /// Раскраска событий в план процессе для "входные и время"
        /// </summary>
        /// <param name="XML_PROCESS">XML процесса сборки</param>
        public static string PaintPairTimePlanProcessDynamic(string XML_PROCESS)
        {
            // p stays 2 throughout, so any failure returns "Err Kod=2".
            int p = 1;
            XElement ComplexXml = null;
            string g = "";
            p = 2;
            try
            {
                //1. XML-процесса сборки получили
                ComplexXml = XElement.Parse(XML_PROCESS);
                // Applies the same two pairing passes as PaintPairTimePlanProcess to the given
                // string instead of a database row, and returns the result.
                int NumEvent;
                NumEvent = 9;
                string stmp;
                int idel;
                idel = 0;
                //2. Все EVENT's type = 'in' and kind = '5'
                IEnumerable<XElement> Events1 = ComplexXml.Descendants("event")
                    .Where(el => (string)el.Attribute("type") == "in" && (string)el.Attribute("kind") == "5");
                //3. перекрашивание входных событий с типом 5  в ту же цвету
                foreach (XElement Event in Events1)
                {
                    NumEvent = NumEvent + 1;
                    // Numbers wrap from 16 back to 10, so the eighth "in" kind 5 event reuses 10.
                    if (NumEvent > 16) NumEvent = 10;
                    idel = 0;
                    stmp = Convert.ToString(NumEvent);
                    string NameInEvent = Event.Attribute("Name").Value;
                    IEnumerable<XElement> EventsOut = ComplexXml.Descendants("event")
                       .Where(el => (string)el.Attribute("type") == "out" && (string)el.Attribute("kind") == "7" && (string)el.Attribute("Name") == NameInEvent);
                    foreach (XElement EventOut in EventsOut)
                    {
                        idel = 1;
                        // Once changed, these "out" events no longer have kind 7, so a later "in"
                        // event with the same Name finds no partner and stays kind 5.
                        EventOut.Attribute("kind").Value = stmp;
                    }
                    if (idel == 1)
                        Event.Attribute("kind").Value = stmp;
                }

                {
                    {
                        // Restarting at 19 gives the kind 4 and kind 6 pairs numbers 20 to 26,
                        // which do not overlap the 10 to 16 used above.
                        NumEvent = 19;
                        {
                            idel = 0;
                            {
                                IEnumerable<XElement> Events4 = ComplexXml.Descendants("event")
                                    .Where(el => (string)el.Attribute("type") == "in" && (string)el.Attribute("kind") == "4");
                                foreach (XElement Event in Events4)
                                {
                                    NumEvent = NumEvent + 1;
                                    if (NumEvent > 26) NumEvent = 20;
                                    idel = 0;
                                    stmp = Convert.ToString(NumEvent);
                                    string NameInEvent = Event.Attribute("Name").Value;
                                    IEnumerable<XElement> EventsOut = ComplexXml.Descendants("event")
                                       .Where(el => (string)el.Attribute("type") == "out" && (string)el.Attribute("kind") == "6" && (string)el.Attribute("Name") == NameInEvent);
                                    foreach (XElement EventOut in EventsOut)
                                    {
                                        idel = 1;
                                        EventOut.Attribute("kind").Value = stmp;
                                    }
                                    if (idel == 1)
                                        Event.Attribute("kind").Value = stmp;
                                }
                            }
                        }
                    }
                }

                // The returned string includes every change from both passes.
                g = ComplexXml.ToString(); // My news complex XML

            }
            catch (Exception ex2)
            {
                g = "Err Kod=" + Convert.ToString(p);
            }
            return g;
        }
        /// <summary>
        /// Раскраска "Сопряжение событий в план процессе для Входные событиия"
        /// </summary>
        /// <param name="XML_PROCESS">XML процесса сборки</param>
        public static string PaintPairEventPlanProcessDynamic(string XML_PROCESS)
        {
            // p stays 2, so any failure returns "Err Kod=2".
            int p = 1;
            XElement ComplexXml = null;
            string g = "";
            p = 2;
            try
            {
                //1. XML-процесса сборки получили
                ComplexXml = XElement.Parse(XML_PROCESS);
                // myDict1 holds one entry per distinct h_kod, in document order, with the type of
                // that hash's first event and a counter. myDict2 later holds the kind number
                // assigned to each hash that counts as paired.
                List<Cl_Dict> myDict1 = new List<Cl_Dict> { };
                List<Cl_Dict> myDict2 = new List<Cl_Dict> { };

                // Events is a lazy query and is enumerated twice: once to count hashes and once to
                // write kinds.
                IEnumerable<XElement> Events = ComplexXml.Descendants("event").Select(el => el);
                foreach (XElement Event in Events)
                {//найти родителя
                    XElement vib_event_par = (XElement)Event.Parent;
                    // The parent must have a numeric id, otherwise the call fails with "Err
                    // Kod=2". The parsed value is not used further.
                    string vib_idProcLay = vib_event_par.Attribute("id").Value; int vib_idProcLay_int = Convert.ToInt32(vib_idProcLay);//найти родителя id
                    string vib_h_kod = Event.Attribute("h_kod").Value; //ищу hash
                    string vib_type = Event.Attribute("type").Value; //ищу type входной или выходной
                    IEnumerable<Cl_Dict> itemsCodes = myDict1.Where(item_d => item_d.propHash_kod == vib_h_kod);
                    int itemsCodesCount = itemsCodes.Count();
                    if (itemsCodesCount > 0)
                    {
                        // Single finds exactly one entry, because an entry is added only when its
                        // hash is absent.
                        Cl_Dict Find_el_Dict = myDict1.Where(elem_dict => elem_dict.propHash_kod == vib_h_kod).Single();
                        int Val_next = Find_el_Dict.propIntValue;
                        string type_old = Find_el_Dict.propTypeEvent;
                        // The stored type is the type of the first event with this hash and is
                        // never updated. The counter therefore grows only when that first event
                        // was "in", once per later "out" event. For example, the sequence in, out,
                        // out for one hash gives 3, while out, in gives 1.
                        if (type_old == "in" && vib_type == "out")
                        {
                            Val_next++;
                            Find_el_Dict.propIntValue = Val_next;
                        }
                    }
                    else
                    {
                        Cl_Dict DictNext = new Cl_Dict();
                        // Each new hash starts at 1 with the type of the event that introduced it.
                        DictNext.propHash_kod = vib_h_kod; DictNext.propIntValue = 1; DictNext.propTypeEvent = vib_type;
                        myDict1.Add(DictNext);
                    }


                }


                // Hashes with a count above 1 get numbers 20 to 26 in order of first appearance,
                // wrapping after 26. With eight such hashes, the eighth gets 20 again.
                int NumberEvent = 19;
                foreach (Cl_Dict vib_el_1 in myDict1)
                {
                    string vib_hash_kod = vib_el_1.propHash_kod; //ищу hash
                    int vib_val_int = vib_el_1.propIntValue; //текущее значение
                    if (vib_val_int > 1)
                    {
                        NumberEvent++;
                        if (NumberEvent > 26)
                            NumberEvent = 20;
                        Cl_Dict DictNext2 = new Cl_Dict();
                        DictNext2.propHash_kod = vib_hash_kod; DictNext2.propIntValue = NumberEvent;
                        myDict2.Add(DictNext2);
                    }

                }

                // Every event carrying a paired hash gets that number, whether it is "in" or "out"
                // and whatever its current kind. Events with other hashes keep their kind.
                foreach (XElement Event in Events)
                {
                    string select_h_kod = Event.Attribute("h_kod").Value; //ищу hash
                    IEnumerable<Cl_Dict> itemsCodesPic = myDict2.Where(item_p => item_p.propHash_kod == select_h_kod);
                    int itemsHCodesPicCount = itemsCodesPic.Count();
                    if (itemsHCodesPicCount > 0)
                    {
                        Cl_Dict Find_el_Dict_pic = myDict2.Where(elem_dict_pic => elem_dict_pic.propHash_kod == select_h_kod).Single();
                        int Val_select = Find_el_Dict_pic.propIntValue;
                        Event.Attribute("kind").Value = Convert.ToString(Val_select);
                    }


                }
                myDict1 = null; myDict2 = null;
                // The string holds the tree with the hash-based kinds applied.
                g = ComplexXml.ToString(); // My news complex XML

            }
            catch (Exception ex2)
            {
                g = "Err Kod=" + Convert.ToString(p);
            }
            return g;
        }
    }
}
