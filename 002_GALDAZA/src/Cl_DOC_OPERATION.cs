using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using DocumentFormat.OpenXml.Wordprocessing;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;



namespace GaldaZa
{
    /// <summary>
    /// A document structure is an XML tree of "vroot" elements, each with Name and id attributes.
    /// Every method here finds nodes by id with Single(), so ids must be unique within one
    /// structure. A missing or duplicate id makes the lookup throw InvalidOperationException.
    /// </summary>
    public class Cl_DOC_OPERATION
    {
        /// <summary>INSERT_OBJECT  функция вернет код возврата процедуры</summary>
        public static int INSERT_DOC(string pConnectionString, string pNAME_DOC)
        {
            int rez = 0;
            // Convert.ToInt64 throws OverflowException if the identifier exceeds Int64.MaxValue.
            ulong rez_gin = Cl_CommonFunc.GetIdentifier(pConnectionString); // Генерировать ID
            Int64 ID_DOC_Int64 = Convert.ToInt64(rez_gin);

            string tmp_xml_par = "";

            // Создаем простой XML
            string tmp_xml = "<vroot></vroot>";
            // Парсим его в структуру для последующей работы со структурой
            XElement lvl = XElement.Parse(tmp_xml);
            lvl.RemoveAll();
            // Задаем необходимые атрибуты для первого Node
            string s_ID = Convert.ToString(ID_DOC_Int64);
            string s_NAME_Main_Node = pNAME_DOC;
            var xName = new XAttribute("Name", s_NAME_Main_Node);
            // The root node gets the same id as the document row. RENAME_MAIN_DOCUMENT relies on
            // this to find the root by the document id.
            var xID = new XAttribute("id", s_ID);
            // Добавляем атрибуты к основному 
            lvl.Add(xName);
            lvl.Add(xID);
            tmp_xml_par = lvl.ToString();

            SqlConnection sc = new SqlConnection(pConnectionString);
            SqlCommand scCommand = new SqlCommand("valtavanSP_INSERT_DOC_OPERATION", sc);
            scCommand.CommandType = CommandType.StoredProcedure;
            scCommand.Parameters.Add(new SqlParameter("@parID_DOC", SqlDbType.BigInt, 8));
            scCommand.Parameters["@parID_DOC"].Value = ID_DOC_Int64;
            scCommand.Parameters.Add(new SqlParameter("@parNAME_DOC", SqlDbType.VarChar, 500));
            scCommand.Parameters["@parNAME_DOC"].Value = pNAME_DOC;
            scCommand.Parameters.Add(new SqlParameter("@parSTRUCTURE", SqlDbType.NVarChar, 300000000));
            scCommand.Parameters["@parSTRUCTURE"].Value = tmp_xml_par;
            scCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));
            try
            {
                sc.Open();
                scCommand.ExecuteNonQuery();
            }
            catch (SqlException k)
            {
                throw new ApplicationException("INSERT_OBJECT error. " + k.Message);
            }
            finally
            {
                sc.Close();
            }
            // The output is read after Close. If it is NULL, the cast throws InvalidCastException.
            rez = (int)scCommand.Parameters["@parRETURN_COD"].Value;
            return rez;
        }
        /// <summary>Получить Roll документов</summary>
        public static List<Cl_RowNameId> ReadRollDoc(string pConnectionString)
        {
            Int32 stageNumberLocal = 0;
            try
            {
                stageNumberLocal = 1;

                List<Cl_RowNameId> Roll = new List<Cl_RowNameId>();
                // Entry 0 is a prompt with id 0 and not a document, so real documents start at
                // index 1.
                Cl_RowNameId rNameId = new Cl_RowNameId();
                rNameId.propNameObj = "Выбор документа";
                rNameId.propIdObj = 0;
                Roll.Add(rNameId);

                SqlConnection sc = new SqlConnection(pConnectionString);
                SqlCommand scCommand = new SqlCommand("valtavanSP_Read_Roll_DOC", sc);
                scCommand.CommandType = CommandType.StoredProcedure;

                using (sc)
                {
                    sc.Open();

                    SqlDataReader dr = scCommand.ExecuteReader();
                    while (dr.Read())
                    {
                        rNameId = new Cl_RowNameId();
                        // Column 0 must be a string and column 1 a bigint. A NULL name makes
                        // GetString throw, and only SqlException is wrapped below.
                        rNameId.propNameObj = dr.GetString(0);
                        rNameId.propIdObj = dr.GetInt64(1);
                        Roll.Add(rNameId);
                    }
                    dr.Close();
                }
                return Roll;
            }
            catch (SqlException m)
            {
                string snumAtt = Convert.ToString(stageNumberLocal);
                throw new ApplicationException("ReadRollSubProcessForCombobox: "
                    + snumAtt + " error.>>" + m.Message);
            }
        }
        /// <summary>Создать подчиненный документ ID_MAIN_DOC - id главного документа. pID_SELECT_SUB_DOC - ID документа, для которого вызвана команда Создать подчиненные.
        /// Структуру документа ПОЛУЧАЕМ. В документе SELECT_SUB_DOC находим. Добавляем элемент. Обновляем в БД.</summary>
        public static int INSERT_SUB_DOC(string pConnectionString, Int64 pID_MAIN_DOC, Int64 pID_SELECT_SUB_DOC, string pNAME_NEW_SUB_DOC)
        {
            // The whole structure is read, changed in memory and written back. A change written by
            // another caller between the read and the write is overwritten. The method always
            // returns 0. A missing or duplicate pID_SELECT_SUB_DOC throws from Single() before
            // anything is written.
            int rez = 0;
            string tmp_XML = "";
            //Преобразование id выбранного в строку 
            string sID_SELECT_SUB_DOC = Convert.ToString(pID_SELECT_SUB_DOC);
            //Преобразование уникального кода в строку
            ulong rez_gin = Cl_CommonFunc.GetIdentifier(pConnectionString);
            string sID_NEW_NODE = Convert.ToString(rez_gin);
            //Получаем документ по id главного документа. Структура документа при этом в формате XML.
            string S_STRUCTURE = READ_STRUCTURE_DOC(pConnectionString, pID_MAIN_DOC);
            //Загрузка данных XML из строки в структуру элементов
            XElement allNode = XElement.Parse(S_STRUCTURE);
            /// <summary> Поиск элемента. Получает ссылку на элемент, для которого вызвана команда Создать подчиненные</summary>
            XElement SELECT_ELEMENT =
                          (from el in allNode.DescendantsAndSelf("vroot")
                           where (string)el.Attribute("id") == sID_SELECT_SUB_DOC
                           select el).Single();
            // Создание нового элемента и добавление атрибутов
            XElement newElemNode = new XElement("vroot",
                            new XAttribute("Name", pNAME_NEW_SUB_DOC),
                            new XAttribute("id", sID_NEW_NODE));
            /// <summary>Добавляем в найденный элемент новый элемент</summary>
            SELECT_ELEMENT.Add(newElemNode);
            //СОЗДАЕМ РЕЗУЛЬТ
            tmp_XML = allNode.ToString();
            // The new node is the last child of the selected node. Nothing is stored until this
            // call.
            UPDATE_STRUCTURE_DOC(pConnectionString, pID_MAIN_DOC, tmp_XML);
            return rez;
        }
        /// <summary>1)Переименование выбранного элемента по id в структуре документа.
        /// 2) Запись в БД результирующей структуры</summary>
        public static int EDIT_NODE_FROM_GRAPH(string pConnectionString, Int64 pID_MAIN_DOC, Int64 pID_SUB_DOC, string NewNAME)
        {
            // Returns 0 on success and -1 on any failure. Failures include a missing node, a node
            // without a Name attribute and a database error. stageNumberLocal is always 1 inside
            // the try.
            Int32 stageNumberLocal = 0;
            Int32 rez = 0;
            string sID_Selected_Node = Convert.ToString(pID_SUB_DOC);
            stageNumberLocal = 1;
            try
            {
                //Получаем документ по id главного документа. Структура документа при этом в формате XML.
                string STRUCTURE = READ_STRUCTURE_DOC(pConnectionString, pID_MAIN_DOC);
                //Загрузка структуры XML из строки в элементы STRUCTURE
                XElement allNodes = XElement.Parse(STRUCTURE);
                /// <summary>
                /// Поиск элемента. Получает ссылку на элемент, который надо переименовать
                /// </summary>
                XElement EditEl =
                              (from el in allNodes.DescendantsAndSelf("vroot")
                               where (string)el.Attribute("id") == sID_Selected_Node
                               select el).Single();

                // Only the structure changes. For the root node the name in the table stays as it
                // was; RENAME_MAIN_DOCUMENT updates both.
                EditEl.Attribute("Name").Value = NewNAME;
                //СОЗДАЕМ РЕЗУЛЬТ
                string RezStructura = allNodes.ToString();

                UPDATE_STRUCTURE_DOC(pConnectionString, pID_MAIN_DOC, RezStructura);
            }
            catch (Exception f)
            {
                Int32 temp = -1 * stageNumberLocal;
                rez = temp;
            }
            return rez;
        }
        /// <summary>Получение STRUCTURE_DOC документа по id главного документа</summary>
        public static string READ_STRUCTURE_DOC(string pConnectionString, long pID_MAIN_DOC)
        {
            // The stage in the error message shows how far the read got. 2 means failure while
            // opening or executing, 4 while reading the XML, and 5 after reading.
            int stageNumberLocal = 1;
            XElement docOperation = null;
            string docOperationFromXML = "";
            stageNumberLocal = 2;
            try
            {
                SqlConnection scGetStructureDoc = new SqlConnection(pConnectionString);
                SqlCommand scCommandGetStructureDoc = new SqlCommand("valtavanSP_GET_STRUCTURE_DOC", scGetStructureDoc);
                scCommandGetStructureDoc.CommandType = CommandType.StoredProcedure;
                scCommandGetStructureDoc.Parameters.Add(new SqlParameter("@parID_DOC", SqlDbType.BigInt, 8));
                scCommandGetStructureDoc.Parameters["@parID_DOC"].Value = pID_MAIN_DOC;

                using (scGetStructureDoc)
                {
                    scGetStructureDoc.Open();
                    /// <summary>
                    /// Объявление класса Reader и чтение в него данных.
                    /// CommandBehavior.SingleRow - возвращает только одну строку потому что код уникальный
                    /// </summary>
                    SqlDataReader drGraph = scCommandGetStructureDoc.ExecuteReader(CommandBehavior.SingleRow);
                    stageNumberLocal = 4;
                    while (drGraph.Read())
                    {
                        // GetSqlXml requires column 0 to be of SQL xml type.
                        SqlXml FromSQLXML_GRAPH_OBJECT = drGraph.GetSqlXml(0);// Прочтенное поле - это SqlType. Его надо преобразоать в XML
                        XmlReader FromSQLXMLREAD = FromSQLXML_GRAPH_OBJECT.CreateReader(); // Создаем XMLReader на основе SqlXml
                        docOperation = XElement.Load(FromSQLXMLREAD);
                    }
                    stageNumberLocal = 5;
                    drGraph.Close();
                }
                // If no row comes back, docOperation stays null. This line then throws
                // NullReferenceException, which is reported as stage 5.
                docOperationFromXML = docOperation.ToString();
            }
            catch (Exception g)
            {
                throw new ApplicationException("READ_STRUCTURE_DOC: " + Convert.ToString(stageNumberLocal) + " error.>>" + g.Message);
            }
            return docOperationFromXML;
        }
        /// <summary>UPDATE_STRUCTURE_GRAPH_OBJECT+ Обновление STRUCTURE_GRAPH_OBJECT объекта БД</summary>
        public static void UPDATE_STRUCTURE_DOC(string rConnectionString, long KOD_GRAPH, string GRAPH_OBJECT)
        {
            // Replaces the stored structure as a whole with GRAPH_OBJECT. KOD_GRAPH is the
            // document id.
            SqlConnection sc = new SqlConnection(rConnectionString);
            SqlCommand scCommand = new SqlCommand("valtavanSP_UPDATE_STRUCTURE_DOC_OPERATION", sc);
            scCommand.CommandType = CommandType.StoredProcedure;
            scCommand.Parameters.Add(new SqlParameter("@parID_DOC", SqlDbType.BigInt, 8));
            scCommand.Parameters["@parID_DOC"].Value = KOD_GRAPH;
            scCommand.Parameters.Add(new SqlParameter("@parSTRUCTURE", SqlDbType.NVarChar, 300000000));
            scCommand.Parameters["@parSTRUCTURE"].Value = GRAPH_OBJECT;
            try
            {
                sc.Open();
                scCommand.ExecuteNonQuery();
            }
            catch (SqlException k)
            {
                throw new ApplicationException("UPDATE_STRUCTURE_OBJECT error." + k.Message);
            }
            finally
            {
                sc.Close();
            }
        }
        /// <summary>Удаление выбранного элемента по id из структуры документа. При этом удаление выбранного элемент вместе со всеми потомками.
        /// Запись в БД результирующей структуры</summary>
        public static Int64 DELETE_SUB_DOC_FROM_GRAPH(string pConnectionString, Int64 pID_MAIN_DOC, Int64 pID_SUB_DOC)
        {
            // Returns 0 on success and -1 on any failure.
            Int32 stageNumberLocal = 0;
            Int64 rez = 0;
            string sID_Selected_Node = Convert.ToString(pID_SUB_DOC);
            stageNumberLocal = 1;
            try
            {
                //Получаем документ по id главного документа. Структура документа при этом в формате XML.
                string STRUCTURE = READ_STRUCTURE_DOC(pConnectionString, pID_MAIN_DOC);
                //Загрузка структуры XML из строки в элементы STRUCTURE
                XElement allNodes = XElement.Parse(STRUCTURE);
                /// <summary>
                /// Поиск элемента. Получает ссылку на элемент, который надо удалить
                /// </summary>
                XElement DEL_ELEMENT =
                              (from el in allNodes.DescendantsAndSelf("vroot")
                               where (string)el.Attribute("id") == sID_Selected_Node
                               select el).Single();

                /// <summary>
                /// После удаления элемента из структуры удаляем все документы соотвествующих документу элемента
                /// </summary>
                IEnumerable<XElement> AllNodeInDocDEL = DEL_ELEMENT.DescendantsAndSelf("vroot").Select(
                        delEl => delEl);
                // For the root node, Remove throws InvalidOperationException because the root has
                // no parent. Deleting the whole structure therefore returns -1 and changes
                // nothing. AllNodeInDocDEL is evaluated lazily, and the removed element keeps its
                // own subtree. Enumerating it after Remove still yields the node and all its
                // descendants.
                DEL_ELEMENT.Remove();
                //СОЗДАЕМ РЕЗУЛЬТ
                string RezStructura = allNodes.ToString();
                // The structure is saved before the documents are deleted. If a deletion fails
                // part-way, the nodes are already gone from the structure, the remaining documents
                // stay, and the method returns -1.
                UPDATE_STRUCTURE_DOC(pConnectionString, pID_MAIN_DOC, RezStructura);
                foreach (var itemFromAllNodeInDocDEL in AllNodeInDocDEL)
                {
                    string sGetAttribID = itemFromAllNodeInDocDEL.Attribute("id").Value;
                    // A non-numeric id throws FormatException, which the catch below turns into
                    // -1.
                    Int64 GetAttribID = Convert.ToInt64(sGetAttribID);
                    DELETE_DOCUMENT_with_SUB_ID(pConnectionString, GetAttribID);
                }
            }
            catch (Exception f)
            {
                Int32 temp = -1 * stageNumberLocal;
                rez = temp;
            }
            return rez;
        }
        /// <summary>Удаление документов по ID_DOCUMENT и все ниже лежащих</summary>
        public static void DELETE_DOCUMENT_FOR_ID(string pConnectionString, long pID_DOCUMENT)
        {
            SqlConnection sc = new SqlConnection(pConnectionString);
            SqlCommand scCommand = new SqlCommand("valtavanSP_DELETE_DOCUMENT_FOR_ID", sc);
            scCommand.CommandType = CommandType.StoredProcedure;
            scCommand.Parameters.Add(new SqlParameter("@parID_DOCUMENT", SqlDbType.BigInt, 8));
            scCommand.Parameters["@parID_DOCUMENT"].Value = pID_DOCUMENT;
            try
            {
                sc.Open();
                scCommand.ExecuteNonQuery();
            }
            catch (SqlException k)
            {
                throw new ApplicationException("DELETE_OBJECT_FOR_ID error. " + k.Message);
            }
            finally
            {
                sc.Close();
            }
        }
        /// <summary>Удаление документов по ID_DOCUMENT и все ниже лежащих</summary>
        public static void DELETE_DOCUMENT_with_SUB_ID(string pConnectionString, long pID_DOCUMENT)
        {
            SqlConnection sc = new SqlConnection(pConnectionString);
            SqlCommand scCommand = new SqlCommand("valtavanSP_DELETE_DOCUMENT_with_SUB_ID", sc);
            scCommand.CommandType = CommandType.StoredProcedure;
            scCommand.Parameters.Add(new SqlParameter("@parID_DOCUMENT", SqlDbType.BigInt, 8));
            scCommand.Parameters["@parID_DOCUMENT"].Value = pID_DOCUMENT;
            try
            {
                sc.Open();
                scCommand.ExecuteNonQuery();
            }
            catch (SqlException k)
            {
                throw new ApplicationException("DELETE_OBJECT_with_SUB_ID error. " + k.Message);
            }
            finally
            {
                sc.Close();
            }
        }
        /// <summary>Вставка команды Вставить документ</summary>
        public static int PAST_DOC(string pConnectionString, long pID_MAIN_DOC, long pID_SUB_DOC, string pCOPY_DOC)
        {
            /// <summary>
            /// Разделяем строковое значение pCOPY_DOC на 2 строковые части
            /// sID_MAINNN_DOC - ID главного документа, из которого копируется элемент
            /// past_ID_SUB_DOC - ID документа, для которого вызвана команда Копировать
            /// </summary>
            int rez = 0;
            // pCOPY_DOC has the form "sourceDocId=nodeId". For example, "100=205" copies node 205
            // from document 100. Without '=' split[1] throws IndexOutOfRangeException, and text
            // after a second '=' is ignored. No exception in this method is caught.
            string[] split = pCOPY_DOC.Split(new Char[] { '=' });
            string sID_MAINNN_DOC = split[0];
            Int64 ID_MAINNN_DOC = Convert.ToInt64(sID_MAINNN_DOC);
            string past_ID_SUB_DOC = split[1];

            // Получаем документ по id главного документа. Структура документа при этом в формате XML
            string sSTRUCTURE = READ_STRUCTURE_DOC(pConnectionString, ID_MAINNN_DOC);
            //Загружаем данные XML из строки в структуру элементов
            XElement allNode = XElement.Parse(sSTRUCTURE);


            /// <summary>
            ///  Поиск элемента для копирования. Из структуры выбирается элемент для копирования past_ID_SUB_DOC
            ///  В DEL_NEW_ELEMENT копируем и выполняем перенумерацию элементов
            /// </summary>
            XElement found_Element =
                          (from elPast in allNode.DescendantsAndSelf("vroot")
                           where (string)elPast.Attribute("id") == past_ID_SUB_DOC
                           select elPast).Single();
            // На основании найденного узла создаем совершенно новый независимый узел            
            XElement DEL_NEW_ELEMENT = new XElement(found_Element);
            /// <summary>
            /// Интересующий элемент (DEL_NEW_ELEMENT) надо обойти и перебить id всех его элементов
            /// </summary>
            IEnumerable<XElement> AllNodeFromcancopydoc = DEL_NEW_ELEMENT.DescendantsAndSelf("vroot").Select(
                    // Берем интересующий документ, начинаем перебирать элементы интересующего документа 
           itemFromAllNodePast => itemFromAllNodePast);
            // The copy is deep and detached, so renumbering never touches the source structure,
            // and that structure is never saved. Changing attribute values does not alter the
            // tree, so the lazy query can be enumerated while ids are rewritten. Each copied node
            // costs one GetIdentifier call.
            foreach (var itemFromAllNodePast in AllNodeFromcancopydoc)
            {
                ulong rez_gin = Cl_CommonFunc.GetIdentifier(pConnectionString);
                string sGinGetId = Convert.ToString(rez_gin);
                // Каждый элемент перенумеровываем
                itemFromAllNodePast.Attribute("id").Value = sGinGetId;
            }

            /// <summary>
            ///  Поиск элемента для вставки. Получаем структуру главного документа
            /// </summary>
            string tmpSTRUCTURE = READ_STRUCTURE_DOC(pConnectionString, pID_MAIN_DOC);
            // The target structure is read separately even when it is the source document. This
            // lets a paste work within one document, including into the copied node's own subtree.
            XElement tmpALLELEMENT = XElement.Parse(tmpSTRUCTURE);

            string s_ID_SUB_DOC = Convert.ToString(pID_SUB_DOC); // id элемента, в который выполняется вставка

            /// <summary>
            ///  Поиск элемента. Получает ссылку на элемент, для которого вызвана команда Вставить
            ///  Добавляем в найденный элемент новый элемент
            /// </summary>
            XElement FIND_ELEMENT =
                (from el in tmpALLELEMENT.DescendantsAndSelf("vroot")
                 where (string)el.Attribute("id") == s_ID_SUB_DOC
                 select el).Single();
            // The copy becomes the last child of the target. The method always returns 0 when it
            // gets this far.
            FIND_ELEMENT.Add(DEL_NEW_ELEMENT);

            /// <summary>Получаем строку из объекта element</summary>
            /// <summary>Обновляем документ в БД соответствующей по id главного документа</summary>
            string RezOK = tmpALLELEMENT.ToString();
            UPDATE_STRUCTURE_DOC(pConnectionString, pID_MAIN_DOC, RezOK);

            return rez;
        }
        /// <summary>Переименовать главный документ в контуре</summary>
        public static int RENAME_MAIN_DOCUMENT(string pConnectionString, long pID_MAIN_DOC, string NewNAME)
        {
            // Returns 0 on success, -1 if the table update fails, and -2 if reading or rewriting
            // the structure fails.
            Int32 stageNumberLocal = 0;
            Int32 rez_work = 0;
            string sID_Main_Node = Convert.ToString(pID_MAIN_DOC);
            try
            {

                stageNumberLocal = 1;
                /// <summary>Обновляем имя документа в БД.
                /// Если не обновлять его вместе с граф объектом, тогда нет никакой синхронизации. Таблица будет иметь одно
                /// имя, а граф объект другое.
                /// </summary>
                UPDATE_NAME_DOC(pConnectionString, pID_MAIN_DOC, NewNAME);

                // The table name is already changed here. A failure after this point leaves the
                // table and the structure with different names. The return code of UPDATE_NAME_DOC
                // is not checked.
                stageNumberLocal = 2;
                // Получаем документ по id главного документа. Структура документа при этом в формате XML
                string STRUCTURE = READ_STRUCTURE_DOC(pConnectionString, pID_MAIN_DOC);
                //Загрузка STRUCTURE XML из строки в элементы STRUCTURE
                XElement allNodes = XElement.Parse(STRUCTURE);
                /// <summary>
                /// Поиск элемента. Получает ссылку на элемент главного документа
                /// </summary>
                XElement ALLELEMENT =
                              (from el in allNodes.DescendantsAndSelf("vroot")
                               where (string)el.Attribute("id") == sID_Main_Node
                               select el).Single();
                // The root id equals the document id, as set in INSERT_DOC, so this finds the root
                // node.
                ALLELEMENT.Attribute("Name").Value = NewNAME;

                /// <summary>Создаем результат. STRUCTURE..</summary>
                string RezOK = allNodes.ToString();
                UPDATE_STRUCTURE_DOC(pConnectionString, pID_MAIN_DOC, RezOK);
            }
            catch (Exception f)
            {
                Int32 temp = -1 * stageNumberLocal;
                rez_work = temp;
            }
            return rez_work;
        }
        /// <summary>Обновление имени документа по коду документа (когда идет переименование документа)</summary>
        public static int UPDATE_NAME_DOC(string pConnectionString, long pID_MAIN_DOC, string pNAME_DOC)
        {
            int rez = 0;
            SqlConnection sc = new SqlConnection(pConnectionString);
            SqlCommand scCommand = new SqlCommand("valtavanSP_UPDATE_NAME_DOC_OPERATION", sc);
            scCommand.CommandType = CommandType.StoredProcedure;
            scCommand.Parameters.Add(new SqlParameter("@parID_DOC", SqlDbType.BigInt, 8));
            scCommand.Parameters["@parID_DOC"].Value = pID_MAIN_DOC;
            scCommand.Parameters.Add(new SqlParameter("@parNAME", SqlDbType.VarChar, 500));
            scCommand.Parameters["@parNAME"].Value = pNAME_DOC;
            scCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));
            try
            {
                sc.Open();
                scCommand.ExecuteNonQuery();
            }
            catch (SqlException k)
            {
                throw new ApplicationException("valtavanSP_UPDATE_NAME_DOC_OPERATION error. " + k.Message);
            }
            finally
            {
                sc.Close();
            }
            rez = (int)scCommand.Parameters["@parRETURN_COD"].Value;
            return rez;
        }
        /// <summary>Записать документ для операции. Тех. карта, операционная карта и т.п.</summary>
        public static int WRITE_DOC_FOR_OPERATION(string pConnectionString, long pID_BO, long pID_MAIN_DOC, long pID_DOC, string pNAME_DOC)
        {
            int rez = 0;
            SqlConnection sc = new SqlConnection(pConnectionString);
            SqlCommand scCommand = new SqlCommand("valtavanSP_WRITE_DOCUMENT_FOR_OPERATION", sc);
            scCommand.CommandType = CommandType.StoredProcedure;
            scCommand.Parameters.Add(new SqlParameter("@parID_OPERATION", SqlDbType.BigInt, 8));
            scCommand.Parameters["@parID_OPERATION"].Value = pID_BO;
            scCommand.Parameters.Add(new SqlParameter("@parID_MAIN_DOC", SqlDbType.BigInt, 8));
            scCommand.Parameters["@parID_MAIN_DOC"].Value = pID_MAIN_DOC;
            scCommand.Parameters.Add(new SqlParameter("@parID_DOC", SqlDbType.BigInt, 8));
            scCommand.Parameters["@parID_DOC"].Value = pID_DOC;
            scCommand.Parameters.Add(new SqlParameter("@parNAME_DOCUMENT", SqlDbType.VarChar, 500));
            // A null name throws NullReferenceException before any database call.
            scCommand.Parameters["@parNAME_DOCUMENT"].Value = pNAME_DOC.Trim();
            scCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));
            try
            {
                sc.Open();
                scCommand.ExecuteNonQuery();
            }
            catch (SqlException k)
            {
                throw new ApplicationException("WRITE_DOC_FOR_OPERATION error. " + k.Message);
            }
            finally
            {
                sc.Close();
            }
            rez = (int)scCommand.Parameters["@parRETURN_COD"].Value;
            return rez;
        }
        /// <summary>Получить имя документа подключения конкретной операции</summary>
        public static string TAKE_DOCUMENT_FOR_OPERATION(string pConnectionString, long pID_BO)
        {
            // Returns the document name, or one of these: "Не выбран" when the stored value is
            // NULL, "" when there is no row, "Error -1" for a SqlException before a row was read,
            // "Error -2" for one after. Other exceptions propagate after the connection is closed.
            int stageStep = 0;
            string rezString = "";
            SqlConnection sc = new SqlConnection(pConnectionString);
            SqlCommand scCommand = new SqlCommand("valtavanSP_TAKE_DOCUMENT_FOR_OPERATION", sc);
            scCommand.CommandType = CommandType.StoredProcedure;
            scCommand.Parameters.Add(new SqlParameter("@parID_OPERATION", SqlDbType.BigInt, 8));
            scCommand.Parameters["@parID_OPERATION"].Value = pID_BO;
            try
            {
                stageStep = 1;
                sc.Open();
                // SingleRow limits the read to one row, so the loop runs at most once.
                SqlDataReader drDocument = scCommand.ExecuteReader(CommandBehavior.SingleRow);
                while (drDocument.Read())
                {
                    stageStep = 2;
                    if (drDocument.IsDBNull(0))
                        rezString = "Не выбран";
                    else rezString = drDocument.GetString(0);
                }
                drDocument.Close();

            }
            catch (SqlException k)
            {
                rezString = "Error " + Convert.ToString(-1 * stageStep);
            }
            finally
            {
                sc.Close();
            }
            return rezString;
        }
    }
}
