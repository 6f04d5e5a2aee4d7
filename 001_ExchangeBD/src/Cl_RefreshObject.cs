/*
 * Brings an object in a plan XML document up to date with its class. Each class param with no
 * paramOb of the same NameCl under the object gets a new paramOb with a fresh id, and a default
 * value container of its type is written to the database. Both methods follow the same path: load
 * the whole plan XML, find the object by its id attribute, load the object's class XML, add what
 * is missing, then write the whole plan back. They differ only in the stored procedures used and
 * the plan writer class. Failures are caught and shown with the progress marker p.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Xml.Linq;
using System.Xml.XPath;

namespace MelvaLix
{
    public class Cl_RefreshObject
    {
        /// <summary>
        /// Used for every connection opened here, and passed on to the id generator, the parameter
        /// writers and the plan writer.
        /// </summary>
        private string connectionString;

        public Cl_RefreshObject(string connectionString)
        {
            this.connectionString = connectionString;
        }

        //Укомплектация системных объектов параметрами
        //парметрами являются параметры функциональных объектов
        public void AddParametrToSystemObject(string ID_Object)
        {
            // p marks the last step reached and the catch shows it. For example, a failure
            // reported at point 14 happened while requesting a new id.
            int p = 0;
            // Declared outside the loop because the Where lambda below captures it. Count() runs
            // that query in the same loop pass, so the query sees the current class parameter
            // name.
            string Name_elemParam = "";
            try
            {
                p = 1;
                XDocument ObXmlP = null;
                SqlConnection cn = new SqlConnection(connectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_Get_PLAN_SYSTEM_OBJ", cn);
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@parKOD_PLAN_SYSTEM_OBJ", System.Data.SqlDbType.Int, 4));
                // The plan code is fixed to 1, so every call looks up objects in that one system
                // plan.
                cmd.Parameters["@parKOD_PLAN_SYSTEM_OBJ"].Value = 1;
                p = 2;

                using (cn)
                {
                    cn.Open();
                    // At most one row is read; its first column is the XML of the whole plan. If
                    // no row comes back, ObXmlP stays null and the XPath call below throws while p
                    // is still 4.
                    var reader = cmd.ExecuteReader(System.Data.CommandBehavior.SingleRow);

                    p = 3;
                    while (reader.Read())
                    {
                        var sqlXml = reader.GetSqlXml(0);
                        var xmlReader = sqlXml.CreateReader();
                        ObXmlP = XDocument.Load(xmlReader);
                    }
                    p = 4;
                    reader.Close();
                }

                // Selects the first element at any depth whose id attribute equals ID_Object
                // exactly. If none matches, objP is null and the first use of it inside the loop
                // throws.
                string xPath = string.Format("//*[@id=\"{0}\"]", ID_Object);
                // objP is a node inside ObXmlP, not a copy, so paramOb elements added to it below
                // change ObXmlP. ObXmlP is what gets saved at the end.
                var objP = ObXmlP.XPathSelectElement(xPath);
                p = 5;

                XElement ObXmlCl = null;
                SqlConnection cn1 = new SqlConnection(connectionString);
                string cmd_param1 = "valtavanSP_Get_CLASS_SYSTEM_OBJECT_BY_ID";

                SqlCommand cmd1 = new SqlCommand(cmd_param1, cn1);
                cmd1.CommandType = System.Data.CommandType.StoredProcedure;
                cmd1.Parameters.Add(new SqlParameter("@parID_OBJECT", System.Data.SqlDbType.VarChar, 10));
                // Loads the class description for the same object id. Its direct param children
                // list the parameters the object must have, each with Name, id and type
                // attributes.
                cmd1.Parameters["@parID_OBJECT"].Value = ID_Object;
                p = 6;

                using (cn1)
                {
                    cn1.Open();
                    // As above, with no row ObXmlCl stays null and ObXmlCl.Elements() throws,
                    // which is reported as point 8.
                    var reader = cmd1.ExecuteReader(System.Data.CommandBehavior.SingleRow);
                    p = 7;
                    while (reader.Read())
                    {
                        var sqlXml = reader.GetSqlXml(0);
                        var xmlReader1 = sqlXml.CreateReader();
                        ObXmlCl = XElement.Load(xmlReader1);
                    }
                    p = 8;
                    reader.Close();
                }

                string Name_param = "";
                string Name_id = "";
                string Name_par = "";
                UInt64 Name_idd;
                string Name_id_par;
                string Name_type;

                // Only direct children of the class element are checked, and only those whose name
                // is param. Name.ToString() puts a namespace in braces, so a namespaced param
                // would not match.
                foreach (var elem in ObXmlCl.Elements())
                {
                    p = 9;
                    Name_param = elem.Name.ToString();
                    if (Name_param == "param")
                    {
                        p = 10;
                        // Name, id and type must all be present; a missing one makes .Value throw
                        // a NullReferenceException, reported at point 10.
                        Name_elemParam = elem.Attribute("Name").Value;
                        Name_id = elem.Attribute("id").Value;
                        Name_type = elem.Attribute("type").Value;
                        // A parameter counts as present if any paramOb at any depth under the
                        // object has a NameCl equal to the class parameter name; its type is not
                        // compared. With class params Color and Size and only a NameCl="Color"
                        // paramOb present, only Size is added.
                        var List_Param = objP.Descendants("paramOb").Where
                                         (el => (string)el.Attribute("NameCl") == Name_elemParam);
                        p = 11;
                        if (List_Param.Count() == 0)
                        {
                            p = 12;
                            XElement new_param = new XElement("paramOb");
                            // dt serves as the timecr mark and as the time given to the writer, so
                            // the XML and the database container carry the same moment.
                            // Convert.ToString formats it with the current culture.
                            DateTime dt = DateTime.Now;
                            string ss = Convert.ToString(dt);

                            //Генерация имени параметра
                            p = 13;
                            // For a class parameter named Size the new parameter name is parSize.
                            Name_par = "par" + Name_elemParam;

                            //Запрос на генерацию id параметра
                            p = 14;
                            // A new id is requested from the database for each missing parameter.
                            // It becomes the XML id attribute and the key passed to the writer.
                            Name_idd = ExchangeBD.GetIdentifier(connectionString);
                            Name_id_par = Convert.ToString(Name_idd);

                            p = 15;
                            p = 16;
                            var xa = new XAttribute("NameCl", Name_elemParam);  //Имя класса
                            var xa4 = new XAttribute("idCl", Name_id);          //id класса
                            p = 17;
                            var xa1 = new XAttribute("Name", Name_par);         //имя параметра
                            var xa2 = new XAttribute("id", Name_id_par);        //id параметра
                            var xa3 = new XAttribute("timecr", ss);             //метка времени
                            var xa5 = new XAttribute("type", Name_type);        //тип параметра
                            // The attributes are added in the order NameCl, idCl, type, Name, id,
                            // timecr, and the saved XML keeps that order.
                            new_param.Add(xa);
                            new_param.Add(xa4);                                 //id класса
                            new_param.Add(xa5);                                 //тип параметра
                            new_param.Add(xa1);                                 //имя параметра
                            new_param.Add(xa2);                                 //id параметра
                            new_param.Add(xa3);                                 //метка времени
                            p = 18;
                            // The owner id is read from the object's own id attribute, which
                            // matched ID_Object in the XPath search. If it does not parse as
                            // UInt64, the method stops at point 18: the new id has been generated,
                            // but the paramOb is not yet attached.
                            UInt64 Name_idd1 = Convert.ToUInt64(objP.Attribute("id").Value);

                            p = 19;
                            // The text content only marks the value as unset; the value itself
                            // lives in the container written below.
                            var s1 = new XText("Нет значения");                 //значение параметра

                            new_param.Add(s1);
                            // From here the in-memory plan holds the new paramOb, but it reaches
                            // the database only when UpdatePlan runs after the loop.
                            objP.Add(new_param);

                            //Запись параметра в БД
                            p = 20;
                            string v_bin_string;
                            byte[] vBin_String;
                            string vbin_name;

                            //Формирование контейнера для хранения параметра
                            string VALUE = "Нет значения";
                            // Each type gets a default container: 0, 0.0, the text Нет значения,
                            // the current time, false, a placeholder text file, a one-element
                            // list, or one row of two "0" strings. Every writer receives the new
                            // parameter id, dt and the owner id Name_idd1.
                            switch (Name_type)
                            {
                                case "int":    //однозначное целое
                                    Cl_WRITE_PARAM.WRITE_PARAM_INT(connectionString, Name_idd, dt,  0, Name_idd1);
                                    break;
                                case "float":    //вещественное
                                    Cl_WRITE_PARAM.WRITE_PARAM_FLOAT(connectionString, Name_idd, dt, 0.0, Name_idd1);
                                    break;
                                case "string":    //однозначная строка
                                    Cl_WRITE_PARAM.WRITE_PARAM_STRING(connectionString, Name_idd, dt, VALUE, Name_idd1);
                                    break;
                                case "datetime":    //дата
                                    Cl_WRITE_PARAM.WRITE_PARAM_DATETIME(connectionString, Name_idd, dt, dt, Name_idd1);
                                    break;
                                case "bit":         //логическое
                                    Cl_WRITE_PARAM.WRITE_PARAM_BIT(connectionString, Name_idd, dt, false, Name_idd1);
                                    break;
                                case "text":        //многострочный текст
                                    Cl_WRITE_PARAM.WRITE_PARAM_TEXT(connectionString, Name_idd, dt, VALUE, Name_idd1);
                                    break;
                                case "bin":         //текстовый файл, контейнер binary
                                    v_bin_string = "Значение не определено";
                                    //однозначно связанный с именем переменной
                                    //контейнер, который может быть только текстовым файлом
                                    vBin_String = System.Text.Encoding.ASCII.GetBytes(v_bin_string);
                                    vbin_name = "нет.txt";
                                    // The placeholder file name нет.txt and its bytes are stored
                                    // as a text-file container for this parameter.
                                    Cl_WRITE_PARAM.WRITE_PARAM_BIN(connectionString, Name_idd, dt, vbin_name, vBin_String, Name_idd1);
                                    break;
                                case "method":      //текстовый файл, контейнер binary
                                    string vMethod_string = "Значение не определено";
                                    //однозначно связанный с именем переменной
                                    //контейнер, который может быть только текстовым файлом
                                    byte[] vMethod = System.Text.Encoding.ASCII.GetBytes(vMethod_string);
                                    string vmethod_name = "нет.txt";
                                    Cl_WRITE_PARAM.WRITE_PARAM_METHOD(connectionString, Name_idd, dt, vmethod_name, vMethod, Name_idd1);
                                    break;
                                case "intList": //список целых чисел
                                    //Массив intList[0]
                                    var List_Clxml_intList = new List<int>();
                                    int sint = 0;
                                    List_Clxml_intList.Add(sint);
                                    // The list is serialized with BinaryFormatter into a memory
                                    // stream, and the stream itself is handed to WRITE_PARAM_LIST.
                                    // The stream is closed only after that call returns, so the
                                    // writer must consume it during the call.
                                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter Ss_intList = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                                    System.IO.MemoryStream Sm_intList = new System.IO.MemoryStream();
                                    Ss_intList.Serialize(Sm_intList, List_Clxml_intList);

                                    //Запись в таблицу
                                    string vintList_name = "intList";
                                    Cl_WRITE_PARAM.WRITE_PARAM_LIST(connectionString, Name_idd, dt, vintList_name, Sm_intList, Name_idd1);
                                    Sm_intList.Close();
                                    List_Clxml_intList.Clear();

                                    break;
                                case "strList": //список строк
                                    //Массив strList[]
                                    var List_Clxml_strList = new List<string>();
                                    // A string list starts with the single entry absence, not
                                    // empty.
                                    String sstr = "absence";
                                    List_Clxml_strList.Add(sstr);
                                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter Ss_strList = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                                    System.IO.MemoryStream Sm_strList = new System.IO.MemoryStream();
                                    Ss_strList.Serialize(Sm_strList, List_Clxml_strList);

                                    //Запись в таблицу
                                    string vstrList_name = "strList";
                                    Cl_WRITE_PARAM.WRITE_PARAM_LIST(connectionString, Name_idd, dt, vstrList_name, Sm_strList, Name_idd1);
                                    Sm_strList.Close();
                                    List_Clxml_strList.Clear();

                                    break;
                                case "floatList": //список float
                                    //Массив floatList
                                    var List_Clxml_floatList = new List<double>();
                                    double sfl = 0;
                                    List_Clxml_floatList.Add(sfl);
                                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter Ss_floatList = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                                    System.IO.MemoryStream Sm_floatList = new System.IO.MemoryStream();
                                    Ss_floatList.Serialize(Sm_floatList, List_Clxml_floatList);

                                    //Запись в таблицу
                                    string vfloatList_name = "floatList";
                                    Cl_WRITE_PARAM.WRITE_PARAM_LIST(connectionString, Name_idd, dt, vfloatList_name, Sm_floatList, Name_idd1);
                                    Sm_floatList.Close();
                                    List_Clxml_floatList.Clear();

                                    break;
                                case "hbstr":       //двутактная гистограмма
                                    // Histogram types start with a single row whose two values are
                                    // the string 0. The hbstr and hbint cases build the same row
                                    // and differ only in the writer called.
                                    var RR_strings = new List<Cl_RowHB>();
                                    Cl_RowHB R_row_hbstr = new Cl_RowHB();
                                    R_row_hbstr.propVALUE_1 = "0";
                                    R_row_hbstr.propVALUE_2 = "0";
                                    RR_strings.Add(R_row_hbstr);
                                    Cl_WRITE_PARAM.WRITE_PARAM_HBSTR(connectionString, Name_idd, dt, Name_idd1, RR_strings);
                                    RR_strings.Clear();
                                    RR_strings = null;
                                    break;
                                case "hbint":       //double hbar int
                                    var RR_int = new List<Cl_RowHB>();
                                    Cl_RowHB R_row_hbint = new Cl_RowHB();
                                    R_row_hbint.propVALUE_1 = "0";
                                    R_row_hbint.propVALUE_2 = "0";
                                    RR_int.Add(R_row_hbint);
                                    Cl_WRITE_PARAM.WRITE_PARAM_HBINT(connectionString, Name_idd, dt, Name_idd1, RR_int);
                                    RR_int.Clear();
                                    RR_int = null;
                                    break;
                                default:
                                    // An unknown type returns from the whole method, not just the
                                    // switch. The paramOb just added to objP is dropped along with
                                    // ObXmlP, later class parameters are not processed and
                                    // UpdatePlan is not called. Containers already written for
                                    // earlier parameters in this call stay in the database.
                                    return;
                            }

                        }
                    }
                }

                //Сохраняем изменения в БД
                p = 21;
                // The whole plan document, not just the changed object, is serialized and sent to
                // UpdatePlan. This happens even when no parameter was added.
                string new_XmlO = ObXmlP.ToString();
                p = 22;
                ClWritePlanSystemObj ClW = new ClWritePlanSystemObj(connectionString);
                ClW.UpdatePlan(new_XmlO);
            }
            catch (Exception ee)
            {
                // The message names the method and the point reached; the exception is not
                // rethrown.
                MessageBox.Show("Err - AddParametrToSystemObject. Точка " + Convert.ToString(p) + ".  " + ee.Message);
            }
        }

        //Укомплектация функциональных объектов параметрами
        public void AddParametrToFunctionalObject(string ID_Object)
        {
            // Same steps and point numbers as AddParametrToSystemObject. Here the plan comes from
            // valtavanSP_Get_PLAN_OBJECT and the class from valtavanSP_Get_CLASS_OBJECT_BY_ID, and
            // the result is saved through ClWritePlanObject.
            int p = 0;
            // Kept outside the loop for the same reason as in the system-object method: the Where
            // lambda captures it and is run by Count() in the same loop pass.
            string Name_elemParam = "";
            try
            {
                p = 1;
                XDocument ObXmlP = null;
                SqlConnection cn = new SqlConnection(connectionString);

                SqlCommand cmd = new SqlCommand("valtavanSP_Get_PLAN_OBJECT", cn);
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@parKOD_PLAN_OBJECT", System.Data.SqlDbType.Int, 4));
                // The plan code is fixed to 1 here as well, so every functional object is looked
                // up in that one plan.
                cmd.Parameters["@parKOD_PLAN_OBJECT"].Value = 1;
                p = 2;

                using (cn)
                {
                    cn.Open();
                    // With no row, ObXmlP stays null and the XPath call below fails while p is
                    // still 4.
                    var reader = cmd.ExecuteReader(System.Data.CommandBehavior.SingleRow);

                    p = 3;
                    while (reader.Read())
                    {
                        var sqlXml = reader.GetSqlXml(0);
                        var xmlReader = sqlXml.CreateReader();
                        ObXmlP = XDocument.Load(xmlReader);
                    }
                    p = 4;
                    reader.Close();
                }

                string xPath = string.Format("//*[@id=\"{0}\"]", ID_Object);
                // objP belongs to ObXmlP, so additions to it are part of the document written back
                // at the end. A missing id leaves objP null and the loop throws at its first use.
                var objP = ObXmlP.XPathSelectElement(xPath);
                p = 5;

                XElement ObXmlCl = null;
                SqlConnection cn1 = new SqlConnection(connectionString);
                string cmd_param1 = "valtavanSP_Get_CLASS_OBJECT_BY_ID";

                SqlCommand cmd1 = new SqlCommand(cmd_param1, cn1);
                cmd1.CommandType = System.Data.CommandType.StoredProcedure;
                cmd1.Parameters.Add(new SqlParameter("@parID_OBJECT", System.Data.SqlDbType.VarChar, 10));
                cmd1.Parameters["@parID_OBJECT"].Value = ID_Object;
                p = 6;

                using (cn1)
                {
                    cn1.Open();
                    // With no row, ObXmlCl stays null and iterating its elements throws at point
                    // 8.
                    var reader = cmd1.ExecuteReader(System.Data.CommandBehavior.SingleRow);
                    p = 7;
                    while (reader.Read())
                    {
                        var sqlXml = reader.GetSqlXml(0);
                        var xmlReader1 = sqlXml.CreateReader();
                        ObXmlCl = XElement.Load(xmlReader1);
                    }
                    p = 8;
                    reader.Close();
                }

                string Name_param = "";
                string Name_id = "";
                string Name_par = "";
                UInt64 Name_idd;
                string Name_id_par;
                string Name_type;

                // Only direct children named param are treated as class parameters.
                foreach (var elem in ObXmlCl.Elements())
                {
                    p = 9;
                    Name_param = elem.Name.ToString();
                    if (Name_param == "param")
                    {
                        p = 10;
                        Name_elemParam = elem.Attribute("Name").Value;
                        Name_id = elem.Attribute("id").Value;
                        Name_type = elem.Attribute("type").Value;
                        // Presence is decided by NameCl alone, at any depth under the object; an
                        // existing paramOb of the same name but another type is left as it is.
                        var List_Param = objP.Descendants("paramOb").Where
                                         (el => (string)el.Attribute("NameCl") == Name_elemParam);
                        p = 11;
                        if (List_Param.Count() == 0)
                        {
                            p = 12;
                            XElement new_param = new XElement("paramOb");
                            DateTime dt = DateTime.Now;
                            string ss = Convert.ToString(dt);

                            //Генерация имени параметра
                            p = 13;
                            Name_par = "par" + Name_elemParam;

                            //Запрос на генерацию id параметра
                            p = 14;
                            // One new id per missing parameter, used both in the XML and as the
                            // database key of its container.
                            Name_idd = ExchangeBD.GetIdentifier(connectionString);
                            Name_id_par = Convert.ToString(Name_idd);

                            p = 15;
                            p = 16;
                            var xa = new XAttribute("NameCl", Name_elemParam);  //Имя класса
                            var xa4 = new XAttribute("idCl", Name_id);          //id класса
                            p = 17;
                            var xa1 = new XAttribute("Name", Name_par);         //имя параметра
                            var xa2 = new XAttribute("id", Name_id_par);        //id параметра
                            var xa3 = new XAttribute("timecr", ss);             //метка времени
                            var xa5 = new XAttribute("type", Name_type);        //тип параметра
                            new_param.Add(xa);
                            new_param.Add(xa4);                                 //id класса
                            new_param.Add(xa5);                                 //тип параметра
                            new_param.Add(xa1);                                 //имя параметра
                            new_param.Add(xa2);                                 //id параметра
                            new_param.Add(xa3);                                 //метка времени
                            p = 18;
                            // The owner id must parse as UInt64. Otherwise the method stops at
                            // point 18, after the new id was generated and before the paramOb is
                            // attached.
                            UInt64 Name_idd1 = Convert.ToUInt64(objP.Attribute("id").Value);

                            p = 19;
                            var s1 = new XText("Нет значения");                 //значение параметра

                            new_param.Add(s1);
                            // The added element lives only in memory until UpdatePlan saves the
                            // whole plan after the loop.
                            objP.Add(new_param);

                            //Запись параметра в БД
                            p = 20;
                            string v_bin_string;
                            byte[] vBin_String;
                            string vbin_name;

                            //Формирование контейнера для хранения параметра
                            string VALUE = "Нет значения";
                            // Defaults per type are the same as for system objects, and each
                            // writer gets the new id, dt and the owner id.
                            switch (Name_type)
                            {
                                case "int":    //однозначное целое
                                    Cl_WRITE_PARAM.WRITE_PARAM_INT(connectionString, Name_idd, dt,  0, Name_idd1);
                                    break;
                                case "float":    //вещественное
                                    Cl_WRITE_PARAM.WRITE_PARAM_FLOAT(connectionString, Name_idd, dt, 0.0, Name_idd1);
                                    break;
                                case "string":    //однозначная строка
                                    Cl_WRITE_PARAM.WRITE_PARAM_STRING(connectionString, Name_idd, dt, VALUE, Name_idd1);
                                    break;
                                case "datetime":    //дата
                                    Cl_WRITE_PARAM.WRITE_PARAM_DATETIME(connectionString, Name_idd, dt, dt, Name_idd1);
                                    break;
                                case "bit":         //логическое
                                    Cl_WRITE_PARAM.WRITE_PARAM_BIT(connectionString, Name_idd, dt, false, Name_idd1);
                                    break;
                                case "text":        //многострочный текст
                                    Cl_WRITE_PARAM.WRITE_PARAM_TEXT(connectionString, Name_idd, dt, VALUE, Name_idd1);
                                    break;
                                case "bin":         //текстовый файл, контейнер binary
                                    v_bin_string = "Значение не определено";
                                    //однозначно связанный с именем переменной
                                    //контейнер, который может быть только текстовым файлом
                                    vBin_String = System.Text.Encoding.ASCII.GetBytes(v_bin_string);
                                    vbin_name = "нет.txt";
                                    Cl_WRITE_PARAM.WRITE_PARAM_BIN(connectionString, Name_idd, dt, vbin_name, vBin_String, Name_idd1);
                                    break;
                                case "method":      //текстовый файл, контейнер binary
                                    string vMethod_string = "Значение не определено";
                                    //однозначно связанный с именем переменной
                                    //контейнер, который может быть только текстовым файлом
                                    byte[] vMethod = System.Text.Encoding.ASCII.GetBytes(vMethod_string);
                                    string vmethod_name = "нет.txt";
                                    Cl_WRITE_PARAM.WRITE_PARAM_METHOD(connectionString, Name_idd, dt, vmethod_name, vMethod, Name_idd1);
                                    break;
                                case "intList": //список целых чисел
                                    //Массив intList[0]
                                    var List_Clxml_intList = new List<int>();
                                    int sint = 0;
                                    List_Clxml_intList.Add(sint);
                                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter Ss_intList = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                                    System.IO.MemoryStream Sm_intList = new System.IO.MemoryStream();
                                    // The serialized list stays in the memory stream that
                                    // WRITE_PARAM_LIST receives. The stream is closed right after
                                    // that call.
                                    Ss_intList.Serialize(Sm_intList, List_Clxml_intList);

                                    //Запись в таблицу
                                    string vintList_name = "intList";
                                    Cl_WRITE_PARAM.WRITE_PARAM_LIST(connectionString, Name_idd, dt, vintList_name, Sm_intList, Name_idd1);
                                    Sm_intList.Close();
                                    List_Clxml_intList.Clear();

                                    break;
                                case "strList": //список строк
                                    //Массив strList[]
                                    var List_Clxml_strList = new List<string>();
                                    String sstr = "absence";
                                    List_Clxml_strList.Add(sstr);
                                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter Ss_strList = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                                    System.IO.MemoryStream Sm_strList = new System.IO.MemoryStream();
                                    Ss_strList.Serialize(Sm_strList, List_Clxml_strList);

                                    //Запись в таблицу
                                    string vstrList_name = "strList";
                                    Cl_WRITE_PARAM.WRITE_PARAM_LIST(connectionString, Name_idd, dt, vstrList_name, Sm_strList, Name_idd1);
                                    Sm_strList.Close();
                                    List_Clxml_strList.Clear();

                                    break;
                                case "floatList": //список float
                                    //Массив floatList
                                    var List_Clxml_floatList = new List<double>();
                                    double sfl = 0;
                                    List_Clxml_floatList.Add(sfl);
                                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter Ss_floatList = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                                    System.IO.MemoryStream Sm_floatList = new System.IO.MemoryStream();
                                    Ss_floatList.Serialize(Sm_floatList, List_Clxml_floatList);

                                    //Запись в таблицу
                                    string vfloatList_name = "floatList";
                                    Cl_WRITE_PARAM.WRITE_PARAM_LIST(connectionString, Name_idd, dt, vfloatList_name, Sm_floatList, Name_idd1);
                                    Sm_floatList.Close();
                                    List_Clxml_floatList.Clear();

                                    break;
                                case "hbstr":       //двутактная гистограмма
                                    var RR_strings = new List<Cl_RowHB>();
                                    Cl_RowHB R_row_hbstr = new Cl_RowHB();
                                    R_row_hbstr.propVALUE_1 = "0";
                                    R_row_hbstr.propVALUE_2 = "0";
                                    RR_strings.Add(R_row_hbstr);
                                    Cl_WRITE_PARAM.WRITE_PARAM_HBSTR(connectionString, Name_idd, dt, Name_idd1, RR_strings);
                                    RR_strings.Clear();
                                    RR_strings = null;
                                    break;
                                case "hbint":       //double hbar int
                                    var RR_int = new List<Cl_RowHB>();
                                    Cl_RowHB R_row_hbint = new Cl_RowHB();
                                    R_row_hbint.propVALUE_1 = "0";
                                    R_row_hbint.propVALUE_2 = "0";
                                    RR_int.Add(R_row_hbint);
                                    Cl_WRITE_PARAM.WRITE_PARAM_HBINT(connectionString, Name_idd, dt, Name_idd1, RR_int);
                                    RR_int.Clear();
                                    RR_int = null;
                                    break;
                                default:
                                    // An unknown type leaves the method at once: the plan is not
                                    // saved, but containers already written earlier in this call
                                    // remain.
                                    return;
                            }

                        }
                    }
                }

                //Сохраняем изменения в БД
                p = 21;
                string new_XmlO = ObXmlP.ToString();
                p = 22;
                ClWritePlanObject ClW = new ClWritePlanObject(connectionString);
                // The whole object plan is written back, whether or not any parameter was added.
                ClW.UpdatePlan(new_XmlO);
            }
            catch (Exception ee)
            {
                MessageBox.Show("Err - AddParametrToInformObject. Точка " + Convert.ToString(p) + ".  " + ee.Message);
            }
        }
    }
}
