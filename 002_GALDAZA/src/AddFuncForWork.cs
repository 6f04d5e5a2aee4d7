/*
 * Reads a layered plan stored as XML in SQL Server and flattens it into one delimited string of
 * nodes and arrows. Both methods run the same steps and differ only in the stored procedure they
 * call and its parameter: a fixed process id in one, a caller-supplied user id in the other. Each
 * method loads the XML column of the returned row into an XElement. It then walks the layer
 * elements in document order, and the proc elements inside each layer, collecting process nodes,
 * input and output event nodes, and the arrows that link them. Event names are deduplicated per
 * layer, and an input whose name matches an output of the immediately preceding layer is linked to
 * that output instead of becoming a new node. The result is the node part, then "%", then the
 * arrow part; any exception yields an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Diagnostics;
using System.Data.SqlClient;

using System.Windows.Forms.DataVisualization.Charting;


using System.Xml.Linq;

namespace GaldaZa
{
    public partial class ReadBD
    {
        /// <summary>
        /// Строка слоёв процессов и событий плана (процессы, входные/выходные события, стрелки)
        /// </summary>
        /// <param name="pConnectionString">строка подключения к базе данных</param>
        /// <returns>строка слоёв или пустая строка при ошибке</returns>
        public static string MAKING_STRING_LAYER_PROC_EVENT(string pConnectionString)
        {
            // Every failure ends in the catch below and returns "". That covers the connection,
            // the stored procedure call, a missing XML row, a missing attribute, a non-numeric id
            // and an ambiguous lookup, so the caller cannot tell which step failed.
            try
            {
                int i_Attempt = 1;

                string Id_elemP = "";
                string Name_elemProc = "";
                string Role_elemProc = "";

                string Name_elemInputEvent = "";
                string Id_elemInputEvent = "";
                string Kind_elemInputEvent = "";

                string Name_elemOutputEvent = "";
                string Id_elemOutputEvent = "";
                string Kind_elemOutputEvent = "";

                // The second of these two strings collects each layer's arrows followed by a
                // trailing "&". The first receives that text without its last "&" after the loop,
                // and it stays "" when no layer was processed.
                string prmStr_Ident_E_In_C_In_A_In = "";
                string prmStr_Ident_E_Out_C_Out_A_Out = "";

                string strRet_ALL_Layer = "";

                // Stays null if the reader returns no row; the layer loop below then throws on it,
                // and the call returns "".
                XElement xmlproc_case = null;
                i_Attempt = 2;
                //------------------------------------------------------------   
                //Точка подключения к базе данных      
                using (SqlConnection conn_proc = new SqlConnection(pConnectionString))
                {
                    //Пакет sql-запроса процедуры "получения сформированного ранее Frame-xml документа" (бизнес-процесса)
                    SqlCommand cmd = new SqlCommand("valtavanSP_GET_PLAN_PROCESSES", conn_proc);
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add(new SqlParameter("@parID_PROCESS", SqlDbType.BigInt, 8));
                    // The parameter is fixed at 1, so every call requests the same stored
                    // document; the user variant below passes its argument instead.
                    cmd.Parameters["@parID_PROCESS"].Value = 1; //определение какой конкретно Frame-xml документ

                    conn_proc.Open();
                    //Для построения процедуры использовать "SqlCommand" с методом "ExecuteReader"
                    SqlDataReader drproc_select = cmd.ExecuteReader(CommandBehavior.SingleRow);
                    i_Attempt = 4;

                    //Чтение содержимого ячеек для полей данной таблицы базы данных      
                    while (drproc_select.Read())  //считывание записанного xml-документа - Frame-файла
                    {
                        // Column 0 of the row is read as SqlXml and parsed into an XElement. If
                        // more rows came back, each would overwrite xmlproc_case and only the last
                        // would be kept.
                        System.Data.SqlTypes.SqlXml sqlXmlproc = drproc_select.GetSqlXml(0);
                        System.Xml.XmlReader xmlReproc = sqlXmlproc.CreateReader();
                        xmlproc_case = XElement.Load(xmlReproc); //Укрупненная структура xml-файла процессов (строка - xml-документ)
                    }
                    i_Attempt = 5;
                    // The reader is closed before the using block disposes the connection. The
                    // parsed XElement outlives both, so everything after this block works in
                    // memory only.
                    drproc_select.Close();
                }//using (SqlConnection conn_proc = new SqlConnection

                // Is 0 only while the first layer is processed and is set to 1 at the end of every
                // layer. It selects both the input-linking rule and the separator used when a
                // layer is appended to the result.
                int i_Flag_FirstAddIn = 0;//формирование 1-ой атрибутики событий "process"

                // Name sets are strings of the form "=A=B". Membership is tested by searching for
                // "=Name=" in the set with "=" appended, so only whole names match: "=A=B="
                // contains "=B=" at index 2 but does not contain "=AB=".
                string crt_ident_E_In_previous_OnP = "";
                string crt_ident_E_Out_previous_OnP = "";//имена событий текущего слоя
                // Holds the output name set of the layer just finished, copied from the current
                // set before that set is cleared.
                string crt_ident_E_Out_previous_Layer = "";//имена выходных событий предыдущего слоя

                // These name/id lists are rebuilt for each layer and kept in step with the name
                // strings. A name enters both at the same moment, so a later Single lookup by name
                // finds exactly one entry.
                List<Cl_Name_Id> ls_El_E_In_Id_Pr = null;
                List<Cl_Name_Id> ls_El_E_Out_Id_Pr = null;

                // Holds the previous layer's outputs. It is null during the first layer but is
                // read only once the flag is 1, by which time a layer has assigned it.
                List<Cl_Name_Id> ls_El_E_Out_Id_Pr_Previous = null;

                // Every child element of the root is treated as a layer, whatever its tag.
                // Document order decides which layer counts as "previous" for linking inputs to
                // outputs.
                foreach (XElement xml_Layers in xmlproc_case.Elements())// XML
                {
                    //тег : "Layer"
                    string tag_Layer_id = xml_Layers.Attribute("id").Value;//
                    // A missing or non-numeric layer id throws here, and the whole call returns
                    // "".
                    int int_Layer_id = System.Convert.ToInt32(tag_Layer_id);
                    //Все элементы "proc"
                    var elem_X = from px in xml_Layers.Elements("proc")
                                 select px;
                    // Per layer there are five collections: process nodes, new input nodes, new
                    // output nodes, arrows into processes and arrows out of processes.
                    string str_Process = "";
                    List<string> lsStr_ElementProc = new List<string>();
                    List<string> lsStr_ElementEv_In = new List<string>();
                    List<string> lsStr_ElementEv_Out = new List<string>();

                    List<string> lsStr_ArrowEvIn_EvOut = new List<string>();
                    List<string> lsStr_ArrowProc = new List<string>();

                    ls_El_E_In_Id_Pr = new List<Cl_Name_Id>();
                    ls_El_E_Out_Id_Pr = new List<Cl_Name_Id>();

                    // Processes are visited in document order, and each one's inputs are handled
                    // before its outputs. So the first occurrence of a name fixes the id that
                    // later duplicates in the layer point to.
                    foreach (XElement xml_elProc in elem_X)
                    {
                        //------------------------------------------------------Определение-Элемент-Process
                        Id_elemP = xml_elProc.Attribute("id").Value; //Id элемента process
                        // Attribute(...).Value throws when the attribute is absent, so id, Name
                        // and Role are required on every proc element.
                        Name_elemProc = xml_elProc.Attribute("Name").Value; //Name элемента process
                        Role_elemProc = xml_elProc.Attribute("Role").Value;

                        // The process node text is "p" + id + ":" + Name + ":" + Role; for
                        // example, id 4, Name X and Role R give "p4:X:R".
                        str_Process = "p" + Id_elemP + ":" + Name_elemProc + ":" + Role_elemProc;
                        lsStr_ElementProc.Add(str_Process);
                        str_Process = "";

                        //------------------------------------------------------Определение-Элемент-InputEvent
                        //выбор сразу всех входных событий слоя для выбранного процесса
                        var elem_EvIn = from px in xml_Layers.Elements("event")
                                        where (string)px.Attribute("type") == "in"
                                           && (string)px.Attribute("idp") == Id_elemP
                                        select px;

                        //значения полей результирующего набора
                        foreach (XElement xml_Input_Event in elem_EvIn)//XElement using System.Xml.Linq;
                        {
                            // Events are tied to a process by their idp text equalling the process
                            // id text. Events without a type or idp attribute are skipped because
                            // the string cast yields null, while Name, id and kind are required on
                            // events that match.
                            Name_elemInputEvent = xml_Input_Event.Attribute("Name").Value; //Name элемента Event In
                            Id_elemInputEvent = xml_Input_Event.Attribute("id").Value;
                            Kind_elemInputEvent = xml_Input_Event.Attribute("kind").Value;


                            //одинаковое имя событий - только второе пропустить
                            string Name_eEv_In_end = "=" + Name_elemInputEvent;

                            // The first layer has no predecessor, so an input is either new to
                            // this layer or repeats a name already taken by an earlier input of
                            // the same layer.
                            if (i_Flag_FirstAddIn == 0)
                            {
                                int ist_next_name_E_In = (crt_ident_E_In_previous_OnP + "=").IndexOf(Name_eEv_In_end + "=");
                                if (ist_next_name_E_In == -1)
                                {//ArrowEvIn/EvOut - CБОР СТАНДАРТНЫХ ЭК-ВОЙСТВ СОБЫТИЙ - ПО Id-ПРОЦЕССА


                                    //СБОР atr-атрибутики - ArrowEvIn/EvOut
                                    string prmStrEv_In = "e" + Kind_elemInputEvent + ":" + Id_elemInputEvent + ":" + Name_elemInputEvent;
                                    // A new input becomes the node "e" + kind + ":" + id + ":" +
                                    // Name, so kind K, id 1 and name A give "eK:1:A". Recording
                                    // the name here makes later inputs with the same name reuse
                                    // this node.
                                    lsStr_ElementEv_In.Add(prmStrEv_In);//prmStrEv_In
                                    crt_ident_E_In_previous_OnP += "=" + Name_elemInputEvent;//одинаковое имя событий
                                    prmStrEv_In = "";

                                    //Определение-After-Arrow-Данного события (варианты)
                                    string prmStrArrowEv_In = "e" + Id_elemInputEvent + ":" + "p" + Id_elemP;
                                    // The arrow runs from the event to the process: event 1
                                    // feeding process 4 gives "e1:p4".
                                    lsStr_ArrowEvIn_EvOut.Add(prmStrArrowEv_In);

                                    Cl_Name_Id obj = new Cl_Name_Id();

                                    obj.propNameObj = Name_elemInputEvent;
                                    // The id must parse as Int32, otherwise the call returns "".
                                    // The pair stored here is what a repeated name resolves to.
                                    obj.propIdObj = System.Convert.ToInt32(Id_elemInputEvent);
                                    ls_El_E_In_Id_Pr.Add(obj);
                                }
                                else
                                {
                                    //вместо текущего -  "входное событие"
                                    var item = ls_El_E_In_Id_Pr.Where(el_E_R => el_E_R.propNameObj == Name_elemInputEvent).Single();
                                    // A repeated input name creates no new node. Its arrow starts
                                    // at the id stored for the first input with that name, so two
                                    // processes both taking input A get arrows from the same
                                    // event.
                                    int in_id_From_E = item.propIdObj;//находим id события, из которого оходит связь на текущее событие 
                                    Id_elemInputEvent = System.Convert.ToString(in_id_From_E);

                                    //Определение-After-Arrow-Данного события (варианты)

                                    string prmStrArrowEv_In = "e" + Id_elemInputEvent + ":" + "p" + Id_elemP;
                                    lsStr_ArrowEvIn_EvOut.Add(prmStrArrowEv_In);
                                }
                            }
                            else//(i_Flag_FirstAddIn != 0) - Приращение атрибутики!!!
                            {
                                //событие - не выходное событие предыдущего слоя
                                int ist_next_name_E_In_Plus = (crt_ident_E_Out_previous_Layer + "=").IndexOf(Name_eEv_In_end + "=");
                                // Later layers check the previous layer's output names first. For
                                // example, if layer 1 produced output B with id 3 and process 6 in
                                // layer 2 takes input B, the arrow becomes "e3:p6" and no input
                                // node is emitted. Only the immediately preceding layer is
                                // consulted, not earlier ones.
                                if (ist_next_name_E_In_Plus == -1)
                                {
                                    // An input not fed by the previous layer falls back to the
                                    // same per-layer deduplication as in the first layer.
                                    int ist_next_name_E_In_ToSame_P = (crt_ident_E_In_previous_OnP + "=").IndexOf(Name_eEv_In_end + "=");
                                    if (ist_next_name_E_In_ToSame_P == -1)
                                    {    //ArrowEvIn/EvOut - CБОР СТАНДАРТНЫХ ЭК-ВОЙСТВ СОБЫТИЙ - ПО Id-ПРОЦЕССА

                                        //СБОР atr-атрибутики - ArrowEvIn/EvOut
                                        string prmStrEv_In = "e" + Kind_elemInputEvent + ":" + Id_elemInputEvent + ":" + Name_elemInputEvent;
                                        // Recorded in both the name set and the list, so a second
                                        // process in this layer with the same input is handled by
                                        // the branch below.
                                        lsStr_ElementEv_In.Add(prmStrEv_In);//prmStrEv_In
                                        crt_ident_E_In_previous_OnP += "=" + Name_elemInputEvent; //одинаковое имя событий
                                        prmStrEv_In = "";

                                        //Определение-After-Arrow-Данного события (варианты)
                                        string prmStrArrowEv_In = "e" + Id_elemInputEvent + ":" + "p" + Id_elemP;
                                        lsStr_ArrowEvIn_EvOut.Add(prmStrArrowEv_In);

                                        Cl_Name_Id obj = new Cl_Name_Id();

                                        obj.propNameObj = Name_elemInputEvent;
                                        obj.propIdObj = System.Convert.ToInt32(Id_elemInputEvent);
                                        ls_El_E_In_Id_Pr.Add(obj);
                                    }
                                    else
                                    {//вместо текущего -  "входное событие" текущего слоя
                                        // The id is taken from the first input of this layer with
                                        // the same name, so the arrow reuses that node.
                                        var item = ls_El_E_In_Id_Pr.Where(el_E_R => el_E_R.propNameObj == Name_elemInputEvent).Single();
                                        int in_id_From_E = item.propIdObj;//находим id события, из которого оходит связь на текущее событие 
                                        Id_elemInputEvent = System.Convert.ToString(in_id_From_E);

                                        //Определение-After-Arrow-Данного события (варианты)

                                        string prmStrArrowEv_In = "e" + Id_elemInputEvent + ":" + "p" + Id_elemP;
                                        lsStr_ArrowEvIn_EvOut.Add(prmStrArrowEv_In);
                                    }
                                }
                                else
                                {//вместо текущего -  выходное событие предыдущего слоя
                                    // This linked input is never added to this layer's input name
                                    // set. Every later input of the layer with the same name
                                    // therefore also resolves to the previous layer's output and
                                    // not to a new node.
                                    var item = ls_El_E_Out_Id_Pr_Previous.Where(el_E_R => el_E_R.propNameObj == Name_elemInputEvent).Single();
                                    int in_id_From_E = item.propIdObj;//находим id события, из которого оходит связь на текущее событие 
                                    Id_elemInputEvent = System.Convert.ToString(in_id_From_E);

                                    //Определение-After-Arrow-Данного события (варианты)

                                    string prmStrArrowEv_In = "e" + Id_elemInputEvent + ":" + "p" + Id_elemP;
                                    lsStr_ArrowEvIn_EvOut.Add(prmStrArrowEv_In);
                                }
                            }// (if i_Flag_FirstAddIn = 0) - Приращение атрибутики!!!


                        }//foreach (XElement xml_Input_Event in event)

                        //------------------------------------------------------Определение-Элемент-OutputEvent
                        var elem_EvOut = from px in xml_Layers.Elements("event")
                                         where (string)px.Attribute("type") == "out"
                                         && (string)px.Attribute("idp") == Id_elemP
                                         select px;

                        // Outputs are deduplicated only against outputs of this layer. They are
                        // not compared with this layer's inputs or with earlier layers, so such
                        // names produce separate nodes.
                        foreach (XElement xml_Output_Event in elem_EvOut)//XElement using System.Xml.Linq;
                        {
                            //одинаковые события - только второе пропустить
                            Name_elemOutputEvent = xml_Output_Event.Attribute("Name").Value; //Name элемента Event Out
                            Id_elemOutputEvent = xml_Output_Event.Attribute("id").Value;
                            Kind_elemOutputEvent = xml_Output_Event.Attribute("kind").Value;//"k2": 
                            string Name_eEv_Out_end = "=" + Name_elemOutputEvent;
                            //
                            int ist_next_name_E_Out = (crt_ident_E_Out_previous_OnP + "=").IndexOf(Name_eEv_Out_end + "=");
                            // Same "=Name=" membership test as for inputs, applied to the current
                            // layer's output name set.
                            if(ist_next_name_E_Out == -1)
                            {//ArrowEvIn/EvOut - CБОР СТАНДАРТНЫХ ЭК-ВОЙСТВ СОБЫТИЙ - ПО Id-ПРОЦЕССА

                                //СБОР atr-атрибутики - ArrowEvIn/EvOut
                                string prmStrEv_Out = "e" + Kind_elemOutputEvent + ":" + Id_elemOutputEvent + ":" + Name_elemOutputEvent;
                                // The output node has the same form as an input node: kind K, id 3
                                // and name B give "eK:3:B".
                                lsStr_ElementEv_Out.Add(prmStrEv_Out);//prmStrEv_In

                                crt_ident_E_Out_previous_OnP += "=" + Name_elemOutputEvent; //одинаковое имя событий

                                prmStrEv_Out = "";

                                //Определение-After-Arrow-Данного события (варианты)

                                string prmStrArrowEv_Out = "p" + Id_elemP + ":" + "e" + Id_elemOutputEvent;
                                // The arrow runs from the process to the event: process 2
                                // producing event 3 gives "p2:e3".
                                lsStr_ArrowProc.Add(prmStrArrowEv_Out);
                                //----------

                                Cl_Name_Id obj = new Cl_Name_Id();

                                obj.propNameObj = Name_elemOutputEvent;
                                obj.propIdObj = System.Convert.ToInt32(Id_elemOutputEvent);
                                // The stored pair serves both later duplicates in this layer and,
                                // after the handover at the end of the layer, the next layer's
                                // inputs.
                                ls_El_E_Out_Id_Pr.Add(obj);
                            }
                            else
                            {//вместо текущего -  "выходное событие"
                                var item = ls_El_E_Out_Id_Pr.Where(el_E_R => el_E_R.propNameObj == Name_elemOutputEvent).Single();
                                // A second process producing an output name already seen in this
                                // layer gets an arrow to the first event's id, and no new node is
                                // made.
                                int out_id_From_E = item.propIdObj;//находим id события, из которого оходит связь на текущее событие 
                                Id_elemOutputEvent = System.Convert.ToString(out_id_From_E);

                                //Определение-After-Arrow-Данного события (варианты)

                                string prmStrArrowEv_In = "p" + Id_elemP + ":" + "e" + Id_elemOutputEvent;
                                lsStr_ArrowProc.Add(prmStrArrowEv_In);
                            }

                        }// foreach (XElement xml_Output_Event in e)

                        //----------------------------------------------------------------------------
                    }//foreach (elem_X)

                    //-------------------------

                    string[] result_Event_In = lsStr_ElementEv_In.ToArray();
                    // Each category is joined with "&" into one string; an empty list joins to "".
                    string jointElEn = String.Join("&", result_Event_In);

                    string[] result_Proc = lsStr_ElementProc.ToArray();
                    string jointProc = String.Join("&", result_Proc);

                    string[] result_Event_Out = lsStr_ElementEv_Out.ToArray();
                    string jointEvOut = String.Join("&", result_Event_Out);

                    // Layers are concatenated so that columns alternate inputs, processes and
                    // outputs, separated by "#". A later layer's new inputs share a column with
                    // the previous layer's outputs.
                    if (i_Flag_FirstAddIn == 0)
                    {
                        // The first layer gives "in#proc#out", for example "eK:1:A#p2:X:R#eK:3:B".
                        strRet_ALL_Layer += jointElEn + "#" + jointProc + "#" + jointEvOut;
                    }
                    else//(i_Flag_FirstAddIn != 0) - Приращение атрибутики!!!
                    {
                        jointElEn = jointElEn.Trim();//удаление начальных и конечных пробелов!!!
                        // If this layer adds no new input node, nothing is joined to the previous
                        // outputs. Continuing the example, layer 2 with proc "p4:Y:R" and output
                        // "eK:5:C" appends "#p4:Y:R#eK:5:C".
                        if (string.IsNullOrEmpty(jointElEn))
                        {
                            //Пропуск приращения по символу "&" 
                            strRet_ALL_Layer += "#" + jointProc + "#" + jointEvOut;
                        }
                        else
                        {
                            // New inputs are glued to the previous layer's output column with "&",
                            // for example "...#eK:3:B&eK:6:D#p4:Y:R#...".
                            strRet_ALL_Layer += "&" + jointElEn + "#" + jointProc + "#" + jointEvOut;
                        }
                    }//(i_Flag_FirstAddIn = 0) - Приращение атрибутики!!!

                    i_Flag_FirstAddIn = 1;

                    // The handover must come before the resets below. Done afterwards, the next
                    // layer would see an empty name set and a null list, and its Single lookup
                    // would throw.
                    crt_ident_E_Out_previous_Layer = crt_ident_E_Out_previous_OnP;//выходные события слоя - для следующего слоя
                    ls_El_E_Out_Id_Pr_Previous = ls_El_E_Out_Id_Pr;

                    // The resets make deduplication per layer: an unlinked name that appears again
                    // in a later layer becomes a new node there.
                    crt_ident_E_In_previous_OnP = "";
                    crt_ident_E_Out_previous_OnP = "";
                    ls_El_E_In_Id_Pr = null;
                    ls_El_E_Out_Id_Pr = null;

                    //Определение-After-Arrow-Данного события (варианты)-Стрелки
                    string[] result_EventSPr_In_Out = lsStr_ArrowEvIn_EvOut.ToArray();
                    string jointEvSPr_In_Out = String.Join("&", result_EventSPr_In_Out);

                    string[] result_PrSEv_Out = lsStr_ArrowProc.ToArray();
                    string jointPrSEv_Out = String.Join("&", result_PrSEv_Out);

                    // Each layer contributes "inArrows&outArrows&". A layer with no input arrows
                    // adds a leading empty item, such as "&p2:e3&".
                    prmStr_Ident_E_Out_C_Out_A_Out += jointEvSPr_In_Out + "&" + jointPrSEv_Out + "&";
                    //----------------------------------------
                }//foreach (XElement xml_Layers)

                int lengthPrStr = prmStr_Ident_E_Out_C_Out_A_Out.Length;

                // Only the single trailing "&" is removed: "e1:p2&p2:e3&e3:p4&p4:e5&" becomes
                // "e1:p2&p2:e3&e3:p4&p4:e5".
                if (lengthPrStr > 0)
                {
                    //удаление - "&"-символа в конце строки 
                    prmStr_Ident_E_In_C_In_A_In = prmStr_Ident_E_Out_C_Out_A_Out.Remove(lengthPrStr - 1, 1);
                }

                // The node part and the arrow part are joined by "%". A root with no child
                // elements yields just "%", which differs from the "" returned on failure.
                string retXml = strRet_ALL_Layer + "%" + prmStr_Ident_E_In_C_In_A_In;

                return retXml;
            }
            catch (Exception)
            {
                // The exception is discarded, and callers receive "" with no "%" separator.
                return "";
            }
        }//MAKING_STRING_LAYER_PROC_EVENT



        /// <summary>
        /// Строка слоёв процессов и событий плана пользователя (процессы, входные/выходные события, стрелки)
        /// </summary>
        /// <param name="pConnectionString">строка подключения к базе данных</param>
        /// <param name="pID_USER">идентификатор пользователя</param>
        /// <returns>строка слоёв или пустая строка при ошибке</returns>
        public static string MAKING_STRING_LAYER_PARTLY_PROC_EVENT(string pConnectionString, Int64 pID_USER)
        {
            // Runs the same steps, string format and failure handling as
            // MAKING_STRING_LAYER_PROC_EVENT; only the stored procedure and its parameter differ.
            // A change to the parsing or the format in one method has to be repeated in the other
            // for both results to keep one shape.
            try
            {
                Int32 iAttempt = 1;
                string Id_elemP = "";
                string Name_elemProc = "";
                string Role_elemProc = "";

                string Name_elemInputEvent = "";
                string Id_elemInputEvent = "";
                string Kind_elemInputEvent = "";

                string Name_elemOutputEvent = "";
                string Id_elemOutputEvent = "";
                string Kind_elemOutputEvent = "";

                string prmStr_Ident_E_In_C_In_A_In = "";
                string prmStr_Ident_E_Out_C_Out_A_Out = "";

                // Collects the node part across layers in the same "#"/"&" column layout as the
                // first method.
                string strRet_Layer = "";

                // Stays null when no row is returned, which makes the layer loop throw and the
                // call return "".
                XElement xmlproc_case = null;
                iAttempt = 2;
                //------------------------------------------------------------   
                //Точка подключения к базе данных      
                using (SqlConnection conn_proc = new SqlConnection(pConnectionString))
                {
                    //Пакет sql-запроса процедуры "получения сформированного ранее Frame-xml документа" (бизнес-процесса)
                    SqlCommand cmd = new SqlCommand("valtavanSP_GET_PLAN_PARTLY_PROCESSES", conn_proc);
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add(new SqlParameter("@parID_USER", SqlDbType.BigInt, 8));
                    // The user id is passed unchanged as a BigInt, and the stored procedure
                    // decides which document it selects.
                    cmd.Parameters["@parID_USER"].Value = pID_USER; //определение какой конкретно Frame-xml документ

                    conn_proc.Open();
                    //Для построения процедуры использовать "SqlCommand" с методом "ExecuteReader"
                    SqlDataReader drproc_select = cmd.ExecuteReader(CommandBehavior.SingleRow);
                    //=============
                    iAttempt = 4;
                    //=============
                    //Чтение содержимого ячеек для полей данной таблицы базы данных      
                    while (drproc_select.Read())  //считывание записанного xml-документа - Frame-файла
                    {
                        // The XML in column 0 is parsed into an XElement; a later row, if any,
                        // would replace an earlier one.
                        System.Data.SqlTypes.SqlXml sqlXmlproc = drproc_select.GetSqlXml(0);
                        System.Xml.XmlReader xmlReproc = sqlXmlproc.CreateReader();
                        xmlproc_case = XElement.Load(xmlReproc); //Укрупненная структура xml-файла процессов (строка - xml-документ)
                    }
                    //=============
                    iAttempt = 5;
                    //==============
                    drproc_select.Close();
                }//using (SqlConnection conn_proc = new SqlConnection

                // Is 0 only for the first layer and selects the linking rule and the layer
                // separator, as in the method above.
                int i_Flag_FirstAddIn = 0;//формирование 1-ой атрибутики событий "process"

                // Name sets use the "=A=B" form, and membership is tested as "=Name=" against the
                // set with "=" appended, so only whole names match.
                string crt_ident_E_In_previous_OnP = "";
                string crt_ident_E_Out_previous_OnP = "";//имена событий текущего слоя
                string crt_ident_E_Out_previous_Layer = "";//имена выходных событий предыдущего слоя

                List<Cl_Name_Id> ls_El_E_In_Id_Pr = null;
                List<Cl_Name_Id> ls_El_E_Out_Id_Pr = null;

                // Holds the previous layer's outputs. It is null during the first layer and read
                // only after the flag becomes 1.
                List<Cl_Name_Id> ls_El_E_Out_Id_Pr_Previous = null;

                // Every child of the root is a layer, and its order decides which layer is
                // "previous".
                foreach (XElement xml_Layers in xmlproc_case.Elements())// XML
                {
                    //тег : "Layer"
                    string tag_Layer_id = xml_Layers.Attribute("id").Value;//
                    // A missing or non-numeric layer id throws and makes the call return "".
                    int int_Layer_id = System.Convert.ToInt32(tag_Layer_id);
                    //Все элементы "proc"
                    var elem_X = from px in xml_Layers.Elements("proc")
                                 select px;
                    string str_Process = "";
                    List<string> lsStr_ElementProc = new List<string>();
                    List<string> lsStr_ElementEv_In = new List<string>();
                    List<string> lsStr_ElementEv_Out = new List<string>();

                    List<string> lsStr_ArrowEvIn_EvOut = new List<string>();
                    List<string> lsStr_ArrowProc = new List<string>();

                    ls_El_E_In_Id_Pr = new List<Cl_Name_Id>();
                    ls_El_E_Out_Id_Pr = new List<Cl_Name_Id>();

                    // Processes are handled in document order, with inputs before outputs, so the
                    // first occurrence of a name owns the node id.
                    foreach (XElement xml_elProc in elem_X)
                    {
                        //------------------------------------------------------Определение-Элемент-Process
                        Id_elemP = xml_elProc.Attribute("id").Value; //Id элемента process
                        Name_elemProc = xml_elProc.Attribute("Name").Value; //Name элемента process
                        Role_elemProc = xml_elProc.Attribute("Role").Value;

                        str_Process = "p" + Id_elemP + ":" + Name_elemProc + ":" + Role_elemProc;
                        lsStr_ElementProc.Add(str_Process);
                        str_Process = "";

                        //------------------------------------------------------Определение-Элемент-InputEvent
                        //выбор сразу всех входных событий слоя для выбранного процесса
                        var elem_EvIn = from px in xml_Layers.Elements("event")
                                        where (string)px.Attribute("type") == "in"
                                           && (string)px.Attribute("idp") == Id_elemP
                                        select px;

                        //значения полей результирующего набора
                        foreach (XElement xml_Input_Event in elem_EvIn)//XElement using System.Xml.Linq;
                        {
                            // Name, id and kind are required on every matched event; a missing one
                            // throws and the call returns "".
                            Name_elemInputEvent = xml_Input_Event.Attribute("Name").Value; //Name элемента Event In
                            Id_elemInputEvent = xml_Input_Event.Attribute("id").Value;
                            Kind_elemInputEvent = xml_Input_Event.Attribute("kind").Value;


                            //одинаковое имя событий - только второе пропустить
                            string Name_eEv_In_end = "=" + Name_elemInputEvent;

                            // In the first layer an input is either new or repeats an earlier
                            // input name of the same layer.
                            if (i_Flag_FirstAddIn == 0)
                            {
                                int ist_next_name_E_In = (crt_ident_E_In_previous_OnP + "=").IndexOf(Name_eEv_In_end + "=");
                                if (ist_next_name_E_In == -1)
                                {//ArrowEvIn/EvOut - CБОР СТАНДАРТНЫХ ЭК-ВОЙСТВ СОБЫТИЙ - ПО Id-ПРОЦЕССА


                                    //СБОР atr-атрибутики - ArrowEvIn/EvOut
                                    string prmStrEv_In = "e" + Kind_elemInputEvent + ":" + Id_elemInputEvent + ":" + Name_elemInputEvent;
                                    // A new input node has the form "eK:1:A", and its name is
                                    // recorded for later duplicates.
                                    lsStr_ElementEv_In.Add(prmStrEv_In);//prmStrEv_In
                                    crt_ident_E_In_previous_OnP += "=" + Name_elemInputEvent;//одинаковое имя событий
                                    prmStrEv_In = "";

                                    //Определение-After-Arrow-Данного события (варианты)
                                    string prmStrArrowEv_In = "e" + Id_elemInputEvent + ":" + "p" + Id_elemP;
                                    lsStr_ArrowEvIn_EvOut.Add(prmStrArrowEv_In);

                                    Cl_Name_Id obj = new Cl_Name_Id();

                                    obj.propNameObj = Name_elemInputEvent;
                                    obj.propIdObj = System.Convert.ToInt32(Id_elemInputEvent);
                                    ls_El_E_In_Id_Pr.Add(obj);
                                }
                                else
                                {
                                    //вместо текущего -  "входное событие"
                                    var item = ls_El_E_In_Id_Pr.Where(el_E_R => el_E_R.propNameObj == Name_elemInputEvent).Single();
                                    // A repeated name reuses the first input's id, adding an arrow
                                    // but no node.
                                    int in_id_From_E = item.propIdObj;//находим id события, из которого оходит связь на текущее событие 
                                    Id_elemInputEvent = System.Convert.ToString(in_id_From_E);

                                    //Определение-After-Arrow-Данного события (варианты)

                                    string prmStrArrowEv_In = "e" + Id_elemInputEvent + ":" + "p" + Id_elemP ;
                                    lsStr_ArrowEvIn_EvOut.Add(prmStrArrowEv_In);
                                }
                            }
                            else//(i_Flag_FirstAddIn != 0) - Приращение атрибутики!!!
                            {
                                //событие - не выходное событие предыдущего слоя
                                int ist_next_name_E_In_Plus = (crt_ident_E_Out_previous_Layer + "=").IndexOf(Name_eEv_In_end + "=");
                                // Inputs named like an output of the immediately preceding layer
                                // link to that output's id; for example, output B with id 3
                                // feeding process 6 gives "e3:p6".
                                if (ist_next_name_E_In_Plus == -1)
                                {
                                    int ist_next_name_E_In_ToSame_P = (crt_ident_E_In_previous_OnP + "=").IndexOf(Name_eEv_In_end + "=");
                                    // Otherwise the same per-layer deduplication as in the first
                                    // layer applies.
                                    if (ist_next_name_E_In_ToSame_P == -1)
                                    {    //ArrowEvIn/EvOut - CБОР СТАНДАРТНЫХ ЭК-ВОЙСТВ СОБЫТИЙ - ПО Id-ПРОЦЕССА

                                        //СБОР atr-атрибутики - ArrowEvIn/EvOut
                                        string prmStrEv_In = "e" + Kind_elemInputEvent + ":" + Id_elemInputEvent + ":" + Name_elemInputEvent;
                                        lsStr_ElementEv_In.Add(prmStrEv_In);//prmStrEv_In
                                        crt_ident_E_In_previous_OnP += "=" + Name_elemInputEvent; //одинаковое имя событий
                                        prmStrEv_In = "";

                                        //Определение-After-Arrow-Данного события (варианты)
                                        string prmStrArrowEv_In = "e" + Id_elemInputEvent + ":" + "p" + Id_elemP ;
                                        lsStr_ArrowEvIn_EvOut.Add(prmStrArrowEv_In);

                                        Cl_Name_Id obj = new Cl_Name_Id();

                                        obj.propNameObj = Name_elemInputEvent;
                                        obj.propIdObj = System.Convert.ToInt32(Id_elemInputEvent);
                                        ls_El_E_In_Id_Pr.Add(obj);
                                    }
                                    else
                                    {//вместо текущего -  "входное событие" текущего слоя
                                        var item = ls_El_E_In_Id_Pr.Where(el_E_R => el_E_R.propNameObj == Name_elemInputEvent).Single();
                                        int in_id_From_E = item.propIdObj;//находим id события, из которого оходит связь на текущее событие 
                                        Id_elemInputEvent = System.Convert.ToString(in_id_From_E);

                                        //Определение-After-Arrow-Данного события (варианты)

                                        string prmStrArrowEv_In = "e" + Id_elemInputEvent + ":" + "p" + Id_elemP;
                                        lsStr_ArrowEvIn_EvOut.Add(prmStrArrowEv_In);
                                    }
                                }
                                else
                                {//вместо текущего -  выходное событие предыдущего слоя
                                    // A linked input is not added to this layer's input set, so
                                    // later inputs with the same name link to the same previous
                                    // output.
                                    var item = ls_El_E_Out_Id_Pr_Previous.Where(el_E_R => el_E_R.propNameObj == Name_elemInputEvent).Single();
                                    int in_id_From_E = item.propIdObj;//находим id события, из которого оходит связь на текущее событие 
                                    Id_elemInputEvent = System.Convert.ToString(in_id_From_E);

                                    //Определение-After-Arrow-Данного события (варианты)

                                    string prmStrArrowEv_In = "e" + Id_elemInputEvent + ":" + "p" + Id_elemP;
                                    lsStr_ArrowEvIn_EvOut.Add(prmStrArrowEv_In);
                                }
                            }// (if i_Flag_FirstAddIn = 0) - Приращение атрибутики!!!


                        }//foreach (XElement xml_Input_Event in event)

                        //------------------------------------------------------Определение-Элемент-OutputEvent
                        var elem_EvOut = from px in xml_Layers.Elements("event")
                                         where (string)px.Attribute("type") == "out"
                                         && (string)px.Attribute("idp") == Id_elemP
                                         select px;

                        // Outputs are deduplicated only within this layer, and a repeated name
                        // adds an arrow "p<proc>:e<first id>" without a node.
                        foreach (XElement xml_Output_Event in elem_EvOut)//XElement using System.Xml.Linq;
                        {
                            //одинаковые события - только второе пропустить
                            Name_elemOutputEvent = xml_Output_Event.Attribute("Name").Value; //Name элемента Event Out
                            Id_elemOutputEvent = xml_Output_Event.Attribute("id").Value;
                            Kind_elemOutputEvent = xml_Output_Event.Attribute("kind").Value;//"k2": 
                            string Name_eEv_Out_end = "=" + Name_elemOutputEvent;
                            //
                            int ist_next_name_E_Out = (crt_ident_E_Out_previous_OnP + "=").IndexOf(Name_eEv_Out_end + "=");
                            if(ist_next_name_E_Out == -1)
                            {//ArrowEvIn/EvOut - CБОР СТАНДАРТНЫХ ЭК-ВОЙСТВ СОБЫТИЙ - ПО Id-ПРОЦЕССА

                                //СБОР atr-атрибутики - ArrowEvIn/EvOut
                                string prmStrEv_Out = "e" + Kind_elemOutputEvent + ":" + Id_elemOutputEvent  + ":" + Name_elemOutputEvent;
                                lsStr_ElementEv_Out.Add(prmStrEv_Out);//prmStrEv_In

                                crt_ident_E_Out_previous_OnP += "=" + Name_elemOutputEvent ; //одинаковое имя событий

                                prmStrEv_Out = "";

                                //Определение-After-Arrow-Данного события (варианты)

                                string prmStrArrowEv_Out = "p" + Id_elemP + ":" + "e" + Id_elemOutputEvent ;
                                lsStr_ArrowProc.Add(prmStrArrowEv_Out);
                                //----------

                                Cl_Name_Id obj = new Cl_Name_Id();

                                obj.propNameObj = Name_elemOutputEvent;
                                obj.propIdObj = System.Convert.ToInt32(Id_elemOutputEvent);
                                // The stored pair lets the next layer's inputs resolve to this
                                // output after the handover.
                                ls_El_E_Out_Id_Pr.Add(obj);
                            }
                            else
                            {//вместо текущего -  "выходное событие"
                                var item = ls_El_E_Out_Id_Pr.Where(el_E_R => el_E_R.propNameObj == Name_elemOutputEvent).Single();
                                int out_id_From_E = item.propIdObj;//находим id события, из которого оходит связь на текущее событие 
                                Id_elemOutputEvent = System.Convert.ToString(out_id_From_E);

                                //Определение-After-Arrow-Данного события (варианты)

                                string prmStrArrowEv_In = "p" + Id_elemP + ":" + "e" + Id_elemOutputEvent;
                                lsStr_ArrowProc.Add(prmStrArrowEv_In);
                            }

                        }// foreach (XElement xml_Output_Event in e)

                        //----------------------------------------------------------------------------
                    }//foreach (elem_X)

                    //-------------------------

                    string[] result_Event_In = lsStr_ElementEv_In.ToArray();
                    string jointElEn = String.Join("&", result_Event_In);

                    string[] result_Proc = lsStr_ElementProc.ToArray();
                    string jointProc = String.Join("&", result_Proc);

                    string[] result_Event_Out = lsStr_ElementEv_Out.ToArray();
                    string jointEvOut = String.Join("&", result_Event_Out);

                    // The first layer is written as "in#proc#out", and later layers are appended
                    // with "&" before any new inputs or "#" when there are none.
                    if (i_Flag_FirstAddIn == 0)
                    {
                        strRet_Layer += jointElEn + "#" + jointProc + "#" + jointEvOut;
                    }
                    else//(i_Flag_FirstAddIn != 0) - Приращение атрибутики!!!
                    {
                        jointElEn = jointElEn.Trim();//удаление начальных и конечных пробелов!!!
                        if (string.IsNullOrEmpty(jointElEn))
                        {
                            //Пропуск приращения по символу "&" 
                            strRet_Layer += "#" + jointProc + "#" + jointEvOut;
                        }
                        else
                        {
                            strRet_Layer += "&" + jointElEn + "#" + jointProc + "#" + jointEvOut;
                        }
                    }//(i_Flag_FirstAddIn = 0) - Приращение атрибутики!!!

                    i_Flag_FirstAddIn = 1;

                    // Must precede the resets below, otherwise the next layer would see no
                    // previous outputs and a null list.
                    crt_ident_E_Out_previous_Layer = crt_ident_E_Out_previous_OnP;//выходные события слоя - для следующего слоя
                    ls_El_E_Out_Id_Pr_Previous = ls_El_E_Out_Id_Pr;

                    crt_ident_E_In_previous_OnP = "";
                    crt_ident_E_Out_previous_OnP = "";
                    ls_El_E_In_Id_Pr = null;
                    ls_El_E_Out_Id_Pr = null;

                    //Определение-After-Arrow-Данного события (варианты)-Стрелки
                    string[] result_EventSPr_In_Out = lsStr_ArrowEvIn_EvOut.ToArray();
                    string jointEvSPr_In_Out = String.Join("&", result_EventSPr_In_Out);

                    string[] result_PrSEv_Out = lsStr_ArrowProc.ToArray();
                    string jointPrSEv_Out = String.Join("&", result_PrSEv_Out);

                    // Arrows are appended per layer as "inArrows&outArrows&", and the single
                    // trailing "&" is stripped after the loop.
                    prmStr_Ident_E_Out_C_Out_A_Out += jointEvSPr_In_Out + "&" + jointPrSEv_Out + "&";
                    //----------------------------------------
                }//foreach (XElement xml_Layers)

                int lengthPrStr = prmStr_Ident_E_Out_C_Out_A_Out.Length;

                if (lengthPrStr > 0)
                {
                    //удаление - "&"-символа в конце строки 
                    prmStr_Ident_E_In_C_In_A_In = prmStr_Ident_E_Out_C_Out_A_Out.Remove(lengthPrStr - 1, 1);
                }

                // The result is the node part, "%" and the arrow part; an empty plan gives "%".
                string retXml = strRet_Layer + "%" + prmStr_Ident_E_In_C_In_A_In;

                return retXml;
            }
            catch (Exception)
            {
                // Any exception returns "", with no "%" separator.
                return "";
            }
        }//MAKING_STRING_LAYER_PARTLY_PROC_EVENT
    }
}
