/*
 * Keeps, through SQL Server stored procedures, a tree of named nodes for each main object, plus
 * the parameter, resource, link and run rows attached to operations. The tree is stored as XML of
 * nested vroot elements, each carrying Name and id attributes. The tree editors read it with
 * READ_STRUCTURE_OBJECT, change an in-memory XElement, and write the whole serialized tree back
 * with UPDATE_STRUCTURE_OBJECT. The list readers flatten result rows into strings with '@' between
 * fields and '$' between rows, while WRITE_OBJECT_WORK_PARAM_FOR_OPERATION parses a similar string
 * that uses '#' between rows. Each method opens its own connection from the passed connection
 * string, so no state is shared between calls.
 */
using System;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Xml.Linq;
using System.Linq;
using System.Data;
using GaldaZa;

namespace GaldaZa
{
    /// <summary>
    /// Holds only static methods and no fields, so the methods can be called in any order without
    /// setup. The non-query wrappers rethrow a SqlException as an ApplicationException that keeps
    /// the server message. EDIT_NODE_FROM_GRAPH, RENAME_MAIN_OBJECT and DELETE_NODE_FROM_GRAPH
    /// report failure as negative return codes instead. The TAKE_..._FOR_OPERATION readers return
    /// an "Error -n" string in place of the value.
    /// </summary>
    public class Cl_OBJECT_OPERATION
    {
        //Объект - операция основной объект
        public static int INSERT_OBJECT(string pConnectionString, long pID_OBJECT, string pNAME_OBJECT, int pTypeObject)
        {
            // Creates a main object row together with its first tree, a single vroot element whose
            // Name and id attributes hold the passed name and id. Later tree edits that search for
            // pID_OBJECT find this root. For example, id 42 and name Pump give one vroot element
            // with Name="Pump" and id="42" and no children. The method returns the @parRETURN_COD
            // value that the stored procedure writes.
            int ret_val = 0;
            string m_strBuilder = "";
            string str_blank_xml = "<vroot></vroot>";
            // Parsing a blank vroot and then calling RemoveAll leaves an element with no
            // attributes and no content. The two attributes added below are therefore its only
            // ones, in the order Name then id.
            XElement xm_str = XElement.Parse(str_blank_xml);
            xm_str.RemoveAll();

            // The tree searches in this class compare ids as strings, so this plain decimal text
            // of the long is the form a later lookup must match; 42 becomes "42".
            string s_ID_OBJECT = System.Convert.ToString(pID_OBJECT);//преобразуем ID в строку
            string s_NAME_OBJECT = pNAME_OBJECT;

            XAttribute newNodeAttributeName = new XAttribute("Name", s_NAME_OBJECT);
            XAttribute newNodeAttributeId = new XAttribute("id", s_ID_OBJECT);
            xm_str.Add(newNodeAttributeName);
            xm_str.Add(newNodeAttributeId);
            // Convert.ToString on an XElement returns its XML text, and that text is what the
            // procedure receives as @parSTRUCTURE.
            m_strBuilder = System.Convert.ToString(xm_str);

            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_INSERT_OBJECT_OPERATION", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;


            myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OBJECT"].Value = pID_OBJECT;

            myCommand.Parameters.Add(new SqlParameter("@parTYPE_OBJECT", SqlDbType.Int, 4));
            myCommand.Parameters["@parTYPE_OBJECT"].Value = pTypeObject;

            // The same name goes into the row here and into the Name attribute of the XML root, so
            // both copies start out equal. RENAME_MAIN_OBJECT changes both of them, while
            // EDIT_NODE_FROM_GRAPH changes only the XML.
            myCommand.Parameters.Add(new SqlParameter("@parNAME_OBJECT", SqlDbType.VarChar, 500));
            myCommand.Parameters["@parNAME_OBJECT"].Value = pNAME_OBJECT;

            // The whole tree is sent as text. READ_STRUCTURE_OBJECT reads it back with GetSqlXml,
            // which means the result column it reads is of SQL type xml, so this string has to be
            // well-formed XML.
            myCommand.Parameters.Add(new SqlParameter("@parSTRUCTURE", SqlDbType.NVarChar, 300000000));
            myCommand.Parameters["@parSTRUCTURE"].Value = m_strBuilder;

            // This is an output-only parameter, read after ExecuteNonQuery because ADO.NET fills
            // output values once the command finishes. The procedure must assign it: a NULL
            // arrives as DBNull.Value, and the int cast below cannot unbox that.
            myCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, (byte)0, (byte)0, "RETURN_COD", DataRowVersion.Default, null));

            // Only SqlException is translated. Other exceptions from Open or ExecuteNonQuery, such
            // as InvalidOperationException, pass through unchanged, and the finally block closes
            // the connection in every case.
            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                // The new exception carries only the message text. The original SqlException, with
                // its error number, is not attached as the inner exception.
                throw new ApplicationException("INSERT_OBJECT error. " + ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
            // The output is read after the connection has been closed. This still works because
            // the value was already copied into the parameter object when the command completed.
            ret_val = (int)myCommand.Parameters["@parRETURN_COD"].Value;
            return ret_val;
        }

        public static void DELETE_OBJECT_FOR_ID(string pConnectionString, long pID_OBJECT)
        {///Удаление объекта по ID
            // Runs one delete procedure for a single id and returns nothing. A nonexistent id goes
            // unnoticed here because nothing is read back; only a SqlException, rethrown as
            // ApplicationException, signals failure.
            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_DELETE_OBJECT_FOR_ID", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OBJECT"].Value = pID_OBJECT;

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new ApplicationException("DELETE_OBJECT_FOR_ID error. " + ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
        }

        public static void DELETE_OBJECT_with_SUB_ID(string pConnectionString, long pID_OBJECT)
        {///Удаление объекта по ID
            // Has the same call shape as DELETE_OBJECT_FOR_ID but uses a different procedure.
            // DELETE_NODE_FROM_GRAPH calls it once for each node id in a removed subtree, so every
            // call handles exactly one id and the walk over the tree happens on the client side.
            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_DELETE_OBJECT_with_SUB_ID", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OBJECT"].Value = pID_OBJECT;

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new ApplicationException("DELETE_OBJECT_with_SUB_ID error. " + ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
        }




        public static System.Collections.Generic.List<Cl_RowNameId> ReadRollObject(string pConnectionString, int pType)
        {///Выборка объектов по типу
            // Builds a list for a selector. Element 0 is always a placeholder with id 0 and the
            // text "Выбор объекта". It is followed by one entry per returned row, in the order the
            // procedure returns them. With no matching rows the list still holds the placeholder,
            // so a count of one means no objects of that type exist.
            int tNum = 0;
            try
            {
                tNum = 1;
                System.Collections.Generic.List<Cl_RowNameId> rl = new System.Collections.Generic.List<Cl_RowNameId>();
                Cl_RowNameId rec0 = new Cl_RowNameId();
                rec0.propNameObj = "Выбор объекта";
                rec0.propIdObj = 0;
                rl.Add(rec0);

                SqlConnection myConnection = new SqlConnection(pConnectionString);
                SqlCommand myCommand = new SqlCommand("valtavanSP_Read_Roll_OBJECT", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add(new SqlParameter("@parType", SqlDbType.Int, 4));
                myCommand.Parameters["@parType"].Value = pType;
                // The using block disposes the connection once the rows are read. The list is
                // returned after that, so the caller gets plain objects with no open reader.
                using (myConnection)
                {
                    myConnection.Open();
                    SqlDataReader myReader = myCommand.ExecuteReader();
                    while (myReader.Read())
                    {
                        Cl_RowNameId rec1 = new Cl_RowNameId();
                        // Column 0 must be a non-NULL string and column 1 a non-NULL bigint. A
                        // NULL makes GetString or GetInt64 throw SqlNullValueException, which is
                        // not a SqlException, so it leaves this method unwrapped.
                        rec1.propNameObj = myReader.GetString(0);
                        rec1.propIdObj = myReader.GetInt64(1);
                        rl.Add(rec1);
                    }
                    myReader.Close();
                }
                return rl;
            }
            catch (SqlException ex)
            {
                // tNum is set to 1 before anything that can fail, so the number in this message is
                // always 1.
                string sNum = System.Convert.ToString(tNum);
                throw new ApplicationException("ReadRollSubProcessForCombobox: " + sNum + " error.>>" + ex.Message);
            }
        }

        public static int INSERT_SUBOBJECT(string pConnectionString, long pID_MAIN_OBJECT, long pID_SUBOBJECT, string pNAME_SUBOBJECT, int pTypeObject)
        {
            // Adds a child node under an existing node of the main object's tree. pID_SUBOBJECT
            // names the parent node, not the new one. The new node takes its id from
            // Cl_CommonFunc.GetIdentifier and its Name from pNAME_SUBOBJECT. For example, with
            // parent 1005 and identifier 2001, a vroot with id="2001" is appended as the last
            // child of the node with id="1005", and the whole tree is saved. The result is always
            // 0; failures come as exceptions.
            int ret_val = 0;
            string m_strBuilder = "";
            //инфраструктура - главный документ ID_OBJECT
            //Преобразуем id для идентификации
            ulong keyID_SUBOBJECT = Cl_CommonFunc.GetIdentifier(pConnectionString);
            // The identifier is a ulong, turned into decimal text so it can be compared with the
            // string form of long ids in later searches.
            string s_ID_SUBOBJECT = System.Convert.ToString(keyID_SUBOBJECT);
            // If the main object has no stored structure, READ_STRUCTURE_OBJECT returns an empty
            // string. XElement.Parse then throws an XmlException, which nothing here catches.
            string w0 = READ_STRUCTURE_OBJECT(pConnectionString, pID_MAIN_OBJECT);
            XElement xm_str = XElement.Parse(w0);
            string sParent_ID_SUBOBJECT = System.Convert.ToString(pID_SUBOBJECT);//sParent_=parent

            // DescendantsAndSelf includes the root, so the parent may be the root itself. Single
            // throws InvalidOperationException when no node, or more than one node, carries the
            // parent id. A node without an id attribute casts to null and never matches.
            XElement xmlTree1 = (from el in xm_str.DescendantsAndSelf("vroot")
                                 where (string)el.Attribute("id") == sParent_ID_SUBOBJECT
                                 select el).Single();
            // The new node starts with no children. Add places it after any existing children of
            // the parent, so children keep their insertion order.
            XElement newChild = new XElement("vroot", new XAttribute("Name", pNAME_SUBOBJECT), new XAttribute("id", s_ID_SUBOBJECT));
            xmlTree1.Add(newChild);
            m_strBuilder = System.Convert.ToString(xm_str);

            // The serialized tree replaces the stored structure as a whole. After this call the
            // database holds exactly this in-memory copy.
            UPDATE_STRUCTURE_OBJECT(pConnectionString, pID_MAIN_OBJECT, m_strBuilder);

            return ret_val;
        }

        public static int EDIT_NODE_FROM_GRAPH(string pConnectionString, long pID_MAIN_OBJECT, long pID_SUBOBJECT, string NewNAME)
        {
            // Renames one node by changing its Name attribute and saving the tree. The result is 0
            // on success and -1 on any exception, because tNum stays 1 for the whole try block;
            // the exception itself is discarded. Only the XML changes, so the main object's row
            // name is untouched even when the edited node is the root.
            int tNum = 0;
            int ret_val = 0;
            // The id is turned into text once, because the search below compares it with attribute
            // strings.
            string sID_Selected_Node = System.Convert.ToString(pID_SUBOBJECT);
            tNum = 1;
            try
            {
                string w1 = READ_STRUCTURE_OBJECT(pConnectionString, pID_MAIN_OBJECT);
                XElement xm_str = XElement.Parse(w1);

                // A missing or duplicated id makes Single throw inside the try, and the method
                // then returns -1 with nothing saved.
                XElement xmlTree1 = (from el in xm_str.DescendantsAndSelf("vroot")
                                     where (string)el.Attribute("id") == sID_Selected_Node
                                     select el).Single();
                //----------------------------
                xmlTree1.Attribute("Name").Value = NewNAME;

                //----------------------------
                string m_strBuilder = xm_str.ToString();

                // A node without a Name attribute makes the assignment above throw
                // NullReferenceException. A null NewNAME makes the XAttribute.Value setter throw
                // ArgumentNullException. Both end in -1 before this save runs.
                UPDATE_STRUCTURE_OBJECT(pConnectionString, pID_MAIN_OBJECT, m_strBuilder);
            }
            catch (System.Exception)
            {
                ret_val = -1*tNum;
            }
            return ret_val;
        }

        public static int RENAME_MAIN_OBJECT(string pConnectionString, long pID_MAIN_OBJECT, string NewNAME)
        {
            // Renames a main object in two places: first the object row through
            // UPDATE_NAME_OBJECT, then the Name of the tree node whose id equals the main object's
            // id. tNum marks the step. A failure in the row update returns -1; a failure in
            // reading, searching or saving the tree returns -2. After -2 the row already carries
            // the new name while the tree keeps the old one, since the first update is not undone.
            int tNum = 0;
            int ret_val = 0;
            string sID_Main_Node = System.Convert.ToString(pID_MAIN_OBJECT);
            tNum = 1;
            try
            {
                // This runs before the tree is touched, so an error here leaves both the row and
                // the tree as they were. Its @parRETURN_COD result is not examined by this method.
                UPDATE_NAME_OBJECT(pConnectionString, pID_MAIN_OBJECT, NewNAME);
                tNum = 2;
                string w1 = READ_STRUCTURE_OBJECT(pConnectionString, pID_MAIN_OBJECT);
                XElement xm_str = XElement.Parse(w1);

                // The search covers the whole tree, so the main id must appear on exactly one
                // node. INSERT_OBJECT puts it on the root, and INSERT_SUBOBJECT gives new nodes
                // other identifiers.
                XElement xmlTree1 = (from el in xm_str.DescendantsAndSelf("vroot")
                                     where (string)el.Attribute("id") == sID_Main_Node
                                     select el).Single();
                //----------------------------
                xmlTree1.Attribute("Name").Value = NewNAME;

                //----------------------------
                string m_strBuilder = xm_str.ToString();

                // Saving is the last step, so a -2 caused here still leaves the row renamed and
                // the stored tree unchanged.
                UPDATE_STRUCTURE_OBJECT(pConnectionString, pID_MAIN_OBJECT, m_strBuilder);
            }
            catch (System.Exception)
            {
                ret_val = -1 * tNum;
            }
            return ret_val;
        }

        public static long DELETE_NODE_FROM_GRAPH(string pConnectionString, long pID_MAIN_OBJECT, long pID_SUBOBJECT)
        {///Удаление узла из графа вместе с подчинёнными объектами
            // Removes a node and its whole subtree from the tree, saves the tree, then calls
            // DELETE_OBJECT_with_SUB_ID for the removed node and every descendant. The result is 0
            // on success and -1 on any exception. Because the tree is saved first, a failure part
            // way through leaves the saved tree without the subtree while only some of its ids
            // have been deleted.
            int tNum = 0;
            long ret_val = 0;
            string sID_Selected_Node = System.Convert.ToString(pID_SUBOBJECT);

            tNum = 1;
            try
            {
                // An empty or unparsable structure throws here, and the method returns -1 with
                // nothing saved or deleted.
                string w1 = READ_STRUCTURE_OBJECT(pConnectionString, pID_MAIN_OBJECT);
                XElement xm_str = XElement.Parse(w1);
                XElement xmlTree1 = (from el in xm_str.DescendantsAndSelf("vroot")
                                     where (string)el.Attribute("id") == sID_Selected_Node
                                     select el).Single();


                //----------------------------
                xmlTree1.Remove();

                //----------------------------
                string m_strBuilder = xm_str.ToString();

                // Passing the root's id fails one step earlier, at Remove, because a root element
                // has no parent and XNode.Remove throws; nothing is saved in that case. Otherwise
                // Remove detached xmlTree1 from the tree but kept its own children, so the subtree
                // is still there to collect ids from after the trimmed tree is written.
                UPDATE_STRUCTURE_OBJECT(pConnectionString, pID_MAIN_OBJECT, m_strBuilder);
                //--------Группируем в коллекцию для ID_OBJECT--------------
                var delParamFromNode = from delEl in xmlTree1.DescendantsAndSelf("vroot") select delEl;
                // DescendantsAndSelf yields the removed node first, then its descendants in
                // document order. For a node 7 with children 8 and 9, the deletes go to 7, 8 and
                // 9. Each id attribute must exist and parse as a long; otherwise Convert.ToInt64
                // or the Value access throws, and the method returns -1 after the tree is already
                // saved.
                foreach (var itemDelParamFromNode in delParamFromNode)
                {
                    string m_ID_OBJECT = itemDelParamFromNode.Attribute("id").Value;
                    long delID_OBJECT = System.Convert.ToInt64(m_ID_OBJECT);
                    //----- Удаление параметров
                    DELETE_OBJECT_with_SUB_ID(pConnectionString, delID_OBJECT);
                }


            }
            catch (System.Exception)
            {
                ret_val = -1 * tNum;
            }
            // The return type is long, but the value is only ever 0 or -1.
            return ret_val;
        }

        ///Выбор и запись структуры объекта из и в БД
        public static string READ_STRUCTURE_OBJECT(string pConnectionString, long pID_OBJECT)
        {
            // Returns the XML tree of one main object as text. Every exception, including SQL, XML
            // and null-value errors, is rethrown as ApplicationException whose message carries
            // tNum. A 2 covers building the command, opening and executing; a 4 covers reading the
            // row; a 5 marks a failure after the read loop. The initial value 1 never reaches a
            // message, because tNum is set to 2 before the try.
            int tNum = 1;
            XElement xmlStr = null;
            string retStr = "";

            tNum = 2;
            try
            {
                SqlConnection myConnection = new SqlConnection(pConnectionString);
                SqlCommand myCommand = new SqlCommand("valtavanSP_GET_STRUCTURE_OBJECT", myConnection);

                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", System.Data.SqlDbType.BigInt, 8));
                myCommand.Parameters["@parID_OBJECT"].Value = pID_OBJECT;

                using (myConnection)
                {
                    myConnection.Open();

                    // SingleRow tells the provider that one row is expected, so the loop below
                    // runs at most once and extra rows are not read.
                    SqlDataReader myReader = myCommand.ExecuteReader(System.Data.CommandBehavior.SingleRow);

                    tNum = 4;
                    while (myReader.Read())
                    {
                        // Column 0 must be of type xml. A NULL value gives SqlXml.Null, and
                        // CreateReader on it throws, which surfaces with step number 4.
                        SqlXml sHierarchy = myReader.GetSqlXml(0);

                        var strReader = sHierarchy.CreateReader();
                        // The tree is rebuilt from the XmlReader. Converting it back to a string
                        // gives XElement's own formatting, not the stored text byte for byte.
                        xmlStr = XElement.Load(strReader);
                    }
                    tNum = 5;
                    myReader.Close();
                }
                // xmlStr is still null here when no row came back. Convert.ToString maps a null
                // object to an empty string, and XElement.Parse in the editors rejects that.
                retStr = System.Convert.ToString(xmlStr);
            }
            catch (System.Exception e)
            {
                // The original message follows the step number. A text such as
                // "READ_STRUCTURE_OBJECT: 4 error.>>" therefore points at reading the xml value.
                throw new ApplicationException("READ_STRUCTURE_OBJECT: " + Convert.ToString(tNum) + " error.>>" + e.Message);
            }
            return retStr;
        }

        ///обновление графа структуры
        public static void UPDATE_STRUCTURE_OBJECT(string rConnectionString, long KOD_GRAPH, string GRAPH_OBJECT)
        {
            // Writes a complete serialized tree for one main object and replaces whatever is
            // stored for that id. INSERT_SUBOBJECT, EDIT_NODE_FROM_GRAPH, RENAME_MAIN_OBJECT,
            // DELETE_NODE_FROM_GRAPH and PAST_OBJECT all end with this call. The string is sent
            // as-is with no XML check on this side, so callers pass serialized XElement text.
            SqlConnection myConnection = new SqlConnection(rConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_UPDATE_STRUCTURE_OBJECT_OPERATION", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OBJECT"].Value = KOD_GRAPH;
            myCommand.Parameters.Add(new SqlParameter("@parSTRUCTURE", SqlDbType.NVarChar, 300000000));
            myCommand.Parameters["@parSTRUCTURE"].Value = GRAPH_OBJECT;
            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new ApplicationException("UPDATE_STRUCTURE_OBJECT error." + ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
        }

        //переименование главного объекта
        public static int UPDATE_NAME_OBJECT(string pConnectionString, long pID_MAIN_OBJECT, string pNAME_OBJECT)
        {
            // Changes only the stored name of a main object and returns the procedure's
            // @parRETURN_COD. RENAME_MAIN_OBJECT pairs this with the matching change to the Name
            // attribute in the tree.
            int ret_val = 0;
            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_UPDATE_NAME_OBJECT_OPERATION", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;


            myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OBJECT"].Value = pID_MAIN_OBJECT;

            myCommand.Parameters.Add(new SqlParameter("@parNAME", SqlDbType.VarChar, 500));
            myCommand.Parameters["@parNAME"].Value = pNAME_OBJECT;

            myCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, (byte)0, (byte)0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new ApplicationException("valtavanSP_UPDATE_NAME_OBJECT_OPERATION error. " + ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
            ret_val = (int)myCommand.Parameters["@parRETURN_COD"].Value;
            return ret_val;
        }




        public static int PAST_OBJECT(string pConnectionString, long pID_MAIN_OBJECT, long pID_SUBOBJECT, string pCOPY_OBJECT)
        {

            // Pastes a copy of a subtree from one main object's tree under a node of the same or
            // another tree. pCOPY_OBJECT has the form sourceMainId=nodeId. Each node of the copy
            // gets a new id from Cl_CommonFunc.GetIdentifier; the copy is appended as the last
            // child of node pID_SUBOBJECT in the tree of pID_MAIN_OBJECT, and that tree is saved.
            // The source tree is only read. The result is 0, and failures come as exceptions.
            int ret_val = 0;

            // For "1001=1005" the parts are "1001" and "1005". A string without '=' leaves
            // array[1] missing and throws IndexOutOfRangeException. Parts after the second are
            // ignored. The second part is compared without trimming, so surrounding spaces prevent
            // a match.
            string[] array = pCOPY_OBJECT.Split('=');

            string sID_SUBOBJECT_FROM_PROC = array[0];
            // A non-numeric first part throws FormatException here, before any database call.
            long copy_ID_SUBOBJECT = System.Convert.ToInt64(sID_SUBOBJECT_FROM_PROC);
            string past_ID_SUBOBJECT = array[1];

            // The tree of the source main object is read, and the node with id 1005 is then taken
            // with all its descendants; Single throws if that id is absent or repeated.
            string w0 = READ_STRUCTURE_OBJECT(pConnectionString, copy_ID_SUBOBJECT);
            XElement getWithNodesFromProc = XElement.Parse(w0);

            //---- Выбираем все блоки параметров в копии---
            XElement selectedNodeFromProc = (from el in getWithNodesFromProc.DescendantsAndSelf("vroot")
                                             where (string)el.Attribute("id") == past_ID_SUBOBJECT
                                             select el).Single();

            //-----Копируем в память для создания уникальных id
            XElement d_copyForGenNewId = new XElement(selectedNodeFromProc);
            // The XElement copy constructor made a deep copy that is not attached to any tree, so
            // rewriting ids in it leaves the source untouched. DescendantsAndSelf covers the
            // copied top node and every node under it. Changing an attribute value does not alter
            // the element structure, so the ids can be rewritten while the sequence is being
            // enumerated.
            var resetIDFromAllNodePast = from itemFromAllNodePast in d_copyForGenNewId.DescendantsAndSelf("vroot") select itemFromAllNodePast;
            // GetIdentifier is called once per copied node, so a subtree of three nodes takes
            // three identifiers. A node without an id attribute makes the Value access throw
            // NullReferenceException.
            foreach (var nodeFromAllNodePast in resetIDFromAllNodePast)
            {
                //сброс в блоке где нужно создать уник ID
                ulong g_resetID = Cl_CommonFunc.GetIdentifier(pConnectionString);
                string g_ID_SUBOBJECT = System.Convert.ToString(g_resetID);
                // Only the id attribute changes. Names and child order are kept, so the pasted
                // subtree has the same shape and labels as the source.
                nodeFromAllNodePast.Attribute("id").Value = g_ID_SUBOBJECT;
            }
            //-----Конец копирования в память для создания уникальных id

            //------Читаем текущую структуру
            string w1 = READ_STRUCTURE_OBJECT(pConnectionString, pID_MAIN_OBJECT);
            // The target tree is read only after the copy is ready. When source and target are the
            // same object, the source node is still present unchanged, since only the detached
            // copy was edited.
            XElement xm_str = XElement.Parse(w1);

            //---Находим новую точку копирования структур
            string sPasteNode = System.Convert.ToString(pID_SUBOBJECT);
            // The paste point must be exactly one node, as in INSERT_SUBOBJECT; Single throws
            // otherwise.
            XElement PastePlaceFromProc = (from el in xm_str.DescendantsAndSelf("vroot")
                                           where (string)el.Attribute("id") == sPasteNode
                                           select el).Single();
            //-----Конец находим точку копирования структур
            //создаем новый процесс относительно текущего
            PastePlaceFromProc.Add(d_copyForGenNewId);
            //сброс блока структуры
            string m_strBuilder = System.Convert.ToString(xm_str);
            // Only the target tree is written; the stored source structure stays as it was.
            UPDATE_STRUCTURE_OBJECT(pConnectionString, pID_MAIN_OBJECT, m_strBuilder);

            return ret_val;
        }

        //Параметры операции
        //Добавить параметры объекта
        public static int INSERT_PARAM_OBJECT_OPERATION(string pConnectionString, long pID_MAIN_OBJECT, long pID_OBJECT, string pNAME_PARAM, string pUNIT_MEASURE, double pMIN_VALUE, double pMAX_VALUE, int pMark_Sum)
        {
            // Adds one parameter row for node pID_OBJECT of main object pID_MAIN_OBJECT, with a
            // unit, a range and a mark, and returns @parRETURN_COD. Only the name is trimmed; the
            // unit is passed as given. A null name throws NullReferenceException at Trim, before
            // any connection is opened. The minimum and maximum are sent as SQL float and are not
            // compared with each other here.
            int ret_val = 0;
            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_INSERT_PARAM_OBJECT_OPERATION", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_MAIN_OBJECT", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_MAIN_OBJECT"].Value = pID_MAIN_OBJECT;

            myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OBJECT"].Value = pID_OBJECT;

            myCommand.Parameters.Add(new SqlParameter("@parNAME_PARAM", SqlDbType.VarChar, 500));
            myCommand.Parameters["@parNAME_PARAM"].Value = pNAME_PARAM.Trim();

            myCommand.Parameters.Add(new SqlParameter("@parUNIT_MEASURE", SqlDbType.VarChar, 150));
            myCommand.Parameters["@parUNIT_MEASURE"].Value = pUNIT_MEASURE;

            // A stored procedure call binds parameters by name, so adding @parMAX_VALUE before
            // @parMIN_VALUE does not swap them.
            myCommand.Parameters.Add(new SqlParameter("@parMAX_VALUE", SqlDbType.Float, 8));
            myCommand.Parameters["@parMAX_VALUE"].Value = pMAX_VALUE;
            myCommand.Parameters.Add(new SqlParameter("@parMIN_VALUE", SqlDbType.Float, 8));
            myCommand.Parameters["@parMIN_VALUE"].Value = pMIN_VALUE;

            // The mark is sent as int. StringListParamObject prints it as the last of six fields,
            // and StringListParamObjectWork prints it first.
            myCommand.Parameters.Add(new SqlParameter("@parMARK_SUM", SqlDbType.Int, 4));
            myCommand.Parameters["@parMARK_SUM"].Value = pMark_Sum;

            myCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, (byte)0, (byte)0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new ApplicationException("INSERT_ORDER error. " + ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
            ret_val = (int)myCommand.Parameters["@parRETURN_COD"].Value;
            return ret_val;
        }

        //Добавить ресурсы операции
        public static int INSERT_RESOURCE_OPERATION(string pConnectionString, long pID_PROC, long pID_OPERATION, string pNAME_RESOURCE, string pUNIT_MEASURE, double pMIN_VALUE, double pMAX_VALUE, int pMark_Sum)
        {
            // Adds one resource row for operation pID_OPERATION within pID_PROC, with the same
            // unit, range and mark fields as a parameter row, and returns @parRETURN_COD.
            // READ_LIST_RESOURCE_FOR_OPERATION later reads these ranges back for a run. Only the
            // resource name is trimmed.
            int ret_val = 0;
            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_INSERT_RESOURCE_OPERATION", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_PROCEDURE", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_PROCEDURE"].Value = pID_PROC;

            myCommand.Parameters.Add(new SqlParameter("@parID_OPERATION", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OPERATION"].Value = pID_OPERATION;

            myCommand.Parameters.Add(new SqlParameter("@parNAME_RESOURCE", SqlDbType.VarChar, 500));
            myCommand.Parameters["@parNAME_RESOURCE"].Value = pNAME_RESOURCE.Trim();

            myCommand.Parameters.Add(new SqlParameter("@parUNIT_MEASURE", SqlDbType.VarChar, 150));
            myCommand.Parameters["@parUNIT_MEASURE"].Value = pUNIT_MEASURE;

            myCommand.Parameters.Add(new SqlParameter("@parMAX_VALUE", SqlDbType.Float, 8));
            myCommand.Parameters["@parMAX_VALUE"].Value = pMAX_VALUE;
            myCommand.Parameters.Add(new SqlParameter("@parMIN_VALUE", SqlDbType.Float, 8));
            myCommand.Parameters["@parMIN_VALUE"].Value = pMIN_VALUE;

            myCommand.Parameters.Add(new SqlParameter("@parMARK_SUM", SqlDbType.Int, 4));
            myCommand.Parameters["@parMARK_SUM"].Value = pMark_Sum;

            myCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, (byte)0, (byte)0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new ApplicationException("valtavanSP_INSERT_RESOURCE_OPERATION error. " + ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
            ret_val = (int)myCommand.Parameters["@parRETURN_COD"].Value;
            return ret_val;
        }

        //Получить все параметры объекта операции
        public static string StringListParamObject(string pConnectionString, long pID_MAIN_OBJECT, long pID_OBJECT)
        {
            //строка так - Имя параметра @ Единица измерения @ Верхняя граница @ Нижняя граница @ ИД параметра @ Маркер суммы
            //строки разделяются знаком $ 
            int tNum = 0;
            string stroki = "";
            string var_NAME_PARAM = "";
            string var_UNIT_MEASURE = "";
            double var_MAX_VALUE = 0;
            double var_MIN_VALUE = 0;
            long var_ID_AUX = 0;
            int var_MARK_SUM = 0;
            tNum = 1;
            try
            {
                SqlConnection myConnection = new SqlConnection(pConnectionString);
                // The pair of ids selects one node of one main object, the same pair that
                // INSERT_PARAM_OBJECT_OPERATION writes.
                SqlCommand myCommand = new SqlCommand("valtavanSP_GET_LIST_OBJECT_PARAM_OPERATION", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add(new SqlParameter("@parID_MAIN_OBJECT", SqlDbType.BigInt, 8));
                myCommand.Parameters["@parID_MAIN_OBJECT"].Value = pID_MAIN_OBJECT;
                myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.BigInt, 8));
                myCommand.Parameters["@parID_OBJECT"].Value = pID_OBJECT;

                using (myConnection)
                {
                    myConnection.Open();
                    SqlDataReader myReader = myCommand.ExecuteReader();
                    // Each branch assigns its variable, so no value carries over from the previous
                    // row. Columns 2 and 3 must be SQL float, because GetDouble does not convert
                    // other numeric types and throws InvalidCastException, which the SqlException
                    // handler does not catch.
                    while (myReader.Read())
                    {
                        if (myReader.IsDBNull(0)) { var_NAME_PARAM = "-"; } else { var_NAME_PARAM = myReader.GetString(0); }
                        if (myReader.IsDBNull(1)) { var_UNIT_MEASURE = "-"; } else { var_UNIT_MEASURE = myReader.GetString(1); }
                        if (myReader.IsDBNull(2)) { var_MAX_VALUE = 0; } else { var_MAX_VALUE = (double)myReader.GetDouble(2); }
                        if (myReader.IsDBNull(3)) { var_MIN_VALUE = 0; } else { var_MIN_VALUE = (double)myReader.GetDouble(3); }
                        if (myReader.IsDBNull(4)) { var_ID_AUX = 0; } else { var_ID_AUX = myReader.GetInt64(4); }
                        if (myReader.IsDBNull(5)) { var_MARK_SUM = 0; } else { var_MARK_SUM = myReader.GetInt32(5); }
                        // The f4 format uses the current culture, so under a culture with a comma
                        // separator 10.5 is written as 10,5000; code that parses these strings
                        // back must use the same culture. Names and units must not contain '@' or
                        // '$' for a row to split back into six fields.
                        string fS_MIN_VALUE = string.Format("{0:f4}", var_MIN_VALUE);
                        string fS_MAX_VALUE = string.Format("{0:f4}", var_MAX_VALUE);
                        stroki = stroki + var_NAME_PARAM + "@" + var_UNIT_MEASURE + "@" + fS_MAX_VALUE + "@" + fS_MIN_VALUE + "@" + System.Convert.ToString(var_ID_AUX) + "@" + System.Convert.ToString(var_MARK_SUM) + "$";
                    }
                    myReader.Close();
                }
                // Only the separator after the last row is removed here. The last field is the
                // integer mark, so TrimEnd never eats part of a value.
                stroki = stroki.TrimEnd('$');
                return stroki;
            }
            catch (SqlException ex)
            {
                string sNum = System.Convert.ToString(tNum);
                throw new ApplicationException("valtavanSP_GET_LIST_OBJECT_PARAM_OPERATION: " + sNum + " error.>>" + ex.Message);
            }
        }

        //Для запуска получить все параметры с суммарным маркером  параметров объекта операции
        public static string StringListSumParamObjectForRun(string pConnectionString, string par_run_date_time)
        {
            //строка так - Имя параметра @ Единица измерения
            //строки разделяются знаком $ 
            int tNum = 0;
            // Returns one name@unit entry per returned row for the run whose key is
            // par_run_date_time, with entries joined by '$'. NULL fields become '-', and no rows
            // give an empty string.
            string stroki = "";
            string var_NAME_PARAM = "";
            string var_UNIT_MEASURE = "";
            tNum = 1;
            try
            {
                SqlConnection myConnection = new SqlConnection(pConnectionString);
                SqlCommand myCommand = new SqlCommand("valtavanSP_GET_LIST_OBJECT_SUM_PARAM_FOR_RUN", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                
                // The key is sent as varchar with size 15, the same type and size that
                // INSERT_MODELING_WORK_PARAM_FOR_OPERATION uses for its pDATE_TIME. The same
                // string can therefore be passed to both.
                myCommand.Parameters.Add(new SqlParameter("@parDATE_TIME", SqlDbType.VarChar, 15));
                myCommand.Parameters["@parDATE_TIME"].Value = par_run_date_time;
 
                using (myConnection)
                {
                    myConnection.Open();
                    SqlDataReader myReader = myCommand.ExecuteReader();
                    while (myReader.Read())
                    {
                        if (myReader.IsDBNull(0)) { var_NAME_PARAM = "-"; } else { var_NAME_PARAM = myReader.GetString(0); }
                        if (myReader.IsDBNull(1)) { var_UNIT_MEASURE = "-"; } else { var_UNIT_MEASURE = myReader.GetString(1); }
                        
                        stroki = stroki + var_NAME_PARAM + "@" + var_UNIT_MEASURE + "$";
                    }
                    myReader.Close();
                }
                stroki = stroki.TrimEnd('$');
                return stroki;
            }
            catch (SqlException ex)
            {
                string sNum = System.Convert.ToString(tNum);
                throw new ApplicationException("valtavanSP_GET_LIST_OBJECT_SUM_PARAM_FOR_RUN: " + sNum + " error.>>" + ex.Message);
            }
        }

        //Для работы получить массив входных объектов
        public static string TAKE_ARRAY_INPUT_OBJECT_FOR_OPERATION(string pConnectionString, long pID_OPERATION)
        {
            //строка так - Имя объекта @ Ид объекта @ ИД записи
            //строки разделяются знаком $ 
            int tNum = 0;
            // Lists the input objects linked to an operation as name@objectId@rowId entries joined
            // by '$'. A row Pump, 1005, 88 gives Pump@1005@88. A NULL name becomes '-', and NULL
            // ids become 0.
            string stroki = "";
            string var_NAME_PARAM = "";//имя параметра
            long var_ID_OBJECT = 0;//id объекта
            long var_ID_AUX = 0;
            tNum = 1;
            try
            {
                SqlConnection myConnection = new SqlConnection(pConnectionString);
                SqlCommand myCommand = new SqlCommand("valtavanSP_TAKE_ARRAY_INPUT_OBJECT_FOR_OPERATION", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add(new SqlParameter("@parID_OPERATION", SqlDbType.BigInt, 8));
                myCommand.Parameters["@parID_OPERATION"].Value = pID_OPERATION;

                using (myConnection)
                {
                    myConnection.Open();
                    SqlDataReader myReader = myCommand.ExecuteReader();
                    while (myReader.Read())
                    {
                        if (myReader.IsDBNull(0)) { var_NAME_PARAM = "-"; } else { var_NAME_PARAM = myReader.GetString(0); }
                        if (myReader.IsDBNull(1)) { var_ID_OBJECT = 0; } else { var_ID_OBJECT = myReader.GetInt64(1); }
                        if (myReader.IsDBNull(2)) { var_ID_AUX = 0; } else { var_ID_AUX = myReader.GetInt64(2); }
                        // The rowId is the third field here, unlike the six-field lists where the
                        // row id is fifth. Code that splits these strings must use the count that
                        // matches the method it called.
                        stroki = stroki + var_NAME_PARAM + "@" + System.Convert.ToString(var_ID_OBJECT) + "@" + System.Convert.ToString(var_ID_AUX) + "$";

                    }
                    myReader.Close();
                }
                stroki = stroki.TrimEnd('$');
                return stroki;
            }
            catch (SqlException ex)
            {
                string sNum = System.Convert.ToString(tNum);
                throw new ApplicationException("valtavanSP_TAKE_ARRAY_INPUT_OBJECT_FOR_OPERATION: " + sNum + " error.>>" + ex.Message);
            }
        }

        //Для работы получить массив выходных объектов
        public static string TAKE_ARRAY_OUTNPUT_OBJECT_FOR_OPERATION(string pConnectionString, long pID_OPERATION)
        {
            //строка так - Имя объекта @ Ид объекта @ ИД записи
            //строки разделяются знаком $ 
            int tNum = 0;
            // Uses the same three-field format and NULL handling as
            // TAKE_ARRAY_INPUT_OBJECT_FOR_OPERATION. Only the procedure and the error text differ.
            string stroki = "";
            string var_NAME_PARAM = "";//имя параметра
            long var_ID_OBJECT = 0;//id объекта
            long var_ID_AUX = 0;
            tNum = 1;
            try
            {
                SqlConnection myConnection = new SqlConnection(pConnectionString);
                SqlCommand myCommand = new SqlCommand("valtavanSP_TAKE_ARRAY_OUTPUT_OBJECT_FOR_OPERATION", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;



                myCommand.Parameters.Add(new SqlParameter("@parID_OPERATION", SqlDbType.BigInt, 8));
                myCommand.Parameters["@parID_OPERATION"].Value = pID_OPERATION;

                using (myConnection)
                {
                    myConnection.Open();
                    SqlDataReader myReader = myCommand.ExecuteReader();
                    while (myReader.Read())
                    {
                        if (myReader.IsDBNull(0)) { var_NAME_PARAM = "-"; } else { var_NAME_PARAM = myReader.GetString(0); }
                        if (myReader.IsDBNull(1)) { var_ID_OBJECT = 0; } else { var_ID_OBJECT = myReader.GetInt64(1); }
                        if (myReader.IsDBNull(2)) { var_ID_AUX = 0; } else { var_ID_AUX = myReader.GetInt64(2); }
                        stroki = stroki + var_NAME_PARAM + "@" + System.Convert.ToString(var_ID_OBJECT) + "@" + System.Convert.ToString(var_ID_AUX) + "$";

                    }
                    myReader.Close();
                }
                stroki = stroki.TrimEnd('$');
                return stroki;
            }
            catch (SqlException ex)
            {
                string sNum = System.Convert.ToString(tNum);
                throw new ApplicationException("valtavanSP_TAKE_ARRAY_OUTPUT_OBJECT_FOR_OPERATION: " + sNum + " error.>>" + ex.Message);
            }
        }




        //Для рассчетов получить все параметры объекта операции
        public static string StringListParamObjectWork(string pConnectionString, long pID_OPERATION, long pID_MAIN_OBJECT, long pID_OBJECT)
        {
            //строка так - Маркер суммы @ Имя параметра @ Единица измерения @ Верхняя граница @ Нижняя граница @ ИД параметра
            //строки разделяются знаком $ 
            int tNum = 0;
            // Returns the working parameter rows of one operation and node as
            // mark@name@unit@max@min@rowId, with rows joined by '$'. Unlike StringListParamObject,
            // the mark comes first and the limits are read as bigint and written as plain
            // integers. The first five fields follow the order
            // WRITE_OBJECT_WORK_PARAM_FOR_OPERATION parses, although that method expects '#'
            // between rows.
            string stroki = "";
            string var_NAME_PARAM = "";
            string var_UNIT_MEASURE = "";
            long var_MAX_VALUE = 0;
            long var_MIN_VALUE = 0;
            long var_ID_AUX = 0;
            int var_Mark_Sum = 0;
            tNum = 1;
            try
            {
                SqlConnection myConnection = new SqlConnection(pConnectionString);
                SqlCommand myCommand = new SqlCommand("valtavanSP_GET_LIST_OBJECT_PARAM_OPERATION_WORK", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                myCommand.Parameters.Add(new SqlParameter("@parID_OPERATION", SqlDbType.BigInt, 8));
                // Three ids select the rows: the operation, then the main object and node pair.
                myCommand.Parameters["@parID_OPERATION"].Value = pID_OPERATION;

                myCommand.Parameters.Add(new SqlParameter("@parID_MAIN_OBJECT", SqlDbType.BigInt, 8));
                myCommand.Parameters["@parID_MAIN_OBJECT"].Value = pID_MAIN_OBJECT;

                myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.BigInt, 8));
                myCommand.Parameters["@parID_OBJECT"].Value = pID_OBJECT;

                using (myConnection)
                {
                    myConnection.Open();
                    SqlDataReader myReader = myCommand.ExecuteReader();

                    while (myReader.Read())
                    {
                        if (myReader.IsDBNull(0)) { var_Mark_Sum = 0; } else { var_Mark_Sum = myReader.GetInt32(0); }
                        if (myReader.IsDBNull(1)) { var_NAME_PARAM = "-"; } else { var_NAME_PARAM = myReader.GetString(1); }
                        if (myReader.IsDBNull(2)) { var_UNIT_MEASURE = "-"; } else { var_UNIT_MEASURE = myReader.GetString(2); }
                        // Columns 3 and 4 must be bigint. A float column makes GetInt64 throw
                        // InvalidCastException, which passes through the SqlException handler.
                        if (myReader.IsDBNull(3)) { var_MAX_VALUE = 0; } else { var_MAX_VALUE = myReader.GetInt64(3); }
                        if (myReader.IsDBNull(4)) { var_MIN_VALUE = 0; } else { var_MIN_VALUE = myReader.GetInt64(4); }
                        if (myReader.IsDBNull(5)) { var_ID_AUX = 0; } else { var_ID_AUX = myReader.GetInt64(5); }

                        // A row 1, Pressure, bar, 10, 2, 77 becomes 1@Pressure@bar@10@2@77, with
                        // no decimals and no culture-dependent separator.
                        stroki = stroki + System.Convert.ToString(var_Mark_Sum) + "@" + var_NAME_PARAM + "@" + var_UNIT_MEASURE + "@" + System.Convert.ToString(var_MAX_VALUE) + "@" + System.Convert.ToString(var_MIN_VALUE) + "@" + System.Convert.ToString(var_ID_AUX) + "$";
                    }
                    myReader.Close();
                }
                stroki = stroki.TrimEnd('$');
                return stroki;
            }
            catch (SqlException ex)
            {
                string sNum = System.Convert.ToString(tNum);
                throw new ApplicationException("valtavanSP_GET_LIST_OBJECT_PARAM_OPERATION_WORK: " + sNum + " error.>>" + ex.Message);
            }
        }

        //редактировать параметры после передачи
        public static int UPDATE_PARAM_OBJECT_OPERATION(string pConnectionString, long pID_AUX, string pNAME_PARAM, string pUNIT_MEASURE, double pMIN_VALUE, double pMAX_VALUE, int pMark_Sum)
        {
            // Updates one parameter row chosen by pID_AUX, the row id that StringListParamObject
            // prints as its fifth field, and returns @parRETURN_COD. The name is trimmed and the
            // unit is not. StringListParamObjectAfterUpdate reads the row back in the list format.
            int ret_val = 0;
            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_UPDATE_PARAM_OBJECT_OPERATION", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;


            myCommand.Parameters.Add(new SqlParameter("@parID_AUX", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_AUX"].Value = pID_AUX;

            myCommand.Parameters.Add(new SqlParameter("@parNAME_PARAM", SqlDbType.VarChar, 500));
            myCommand.Parameters["@parNAME_PARAM"].Value = pNAME_PARAM.Trim();

            myCommand.Parameters.Add(new SqlParameter("@parUNIT_MEASURE", SqlDbType.VarChar, 150));
            myCommand.Parameters["@parUNIT_MEASURE"].Value = pUNIT_MEASURE;

            myCommand.Parameters.Add(new SqlParameter("@parMAX_VALUE", SqlDbType.Float, 8));
            myCommand.Parameters["@parMAX_VALUE"].Value = pMAX_VALUE;
            myCommand.Parameters.Add(new SqlParameter("@parMIN_VALUE", SqlDbType.Float, 8));
            myCommand.Parameters["@parMIN_VALUE"].Value = pMIN_VALUE;

            myCommand.Parameters.Add(new SqlParameter("@parMARK_SUM", SqlDbType.Int, 4));
            myCommand.Parameters["@parMARK_SUM"].Value = pMark_Sum;

            myCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, (byte)0, (byte)0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new ApplicationException("valtavanSP_UPDATE_PARAM_OBJECT_OPERATION error. " + ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
            ret_val = (int)myCommand.Parameters["@parRETURN_COD"].Value;
            return ret_val;
        }

        //Обновление данных в тбл ресурсов
        public static int UPDATE_RESOURCE_OPERATION(string pConnectionString, long pID_AUX, string pNameResource, string pUNIT_MEASURE, double pMIN_VALUE, double pMAX_VALUE, int pMark_Sum)
        {
            // Updates one resource row by pID_AUX, with the same fields and trimming as the
            // parameter update, and returns @parRETURN_COD. The row id is the fifth field of
            // StringListRESOURCE_OPERATION output.
            int ret_val = 0;
            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_UPDATE_RESOURCE_OPERATION", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;


            myCommand.Parameters.Add(new SqlParameter("@parID_AUX", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_AUX"].Value = pID_AUX;

            myCommand.Parameters.Add(new SqlParameter("@parNAME_RESOURCE", SqlDbType.VarChar, 500));
            myCommand.Parameters["@parNAME_RESOURCE"].Value = pNameResource.Trim();

            myCommand.Parameters.Add(new SqlParameter("@parUNIT_MEASURE", SqlDbType.VarChar, 150));
            myCommand.Parameters["@parUNIT_MEASURE"].Value = pUNIT_MEASURE;

            myCommand.Parameters.Add(new SqlParameter("@parMAX_VALUE", SqlDbType.Float, 8));
            myCommand.Parameters["@parMAX_VALUE"].Value = pMAX_VALUE;
            myCommand.Parameters.Add(new SqlParameter("@parMIN_VALUE", SqlDbType.Float, 8));
            myCommand.Parameters["@parMIN_VALUE"].Value = pMIN_VALUE;

            myCommand.Parameters.Add(new SqlParameter("@parMARK_SUM", SqlDbType.Int, 4));
            myCommand.Parameters["@parMARK_SUM"].Value = pMark_Sum;

            myCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, (byte)0, (byte)0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new ApplicationException("valtavanSP_UPDATE_PARAM_OBJECT_OPERATION error. " + ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
            ret_val = (int)myCommand.Parameters["@parRETURN_COD"].Value;
            return ret_val;
        }

        //Выбрать строку параметра после обновления
        public static string StringListParamObjectAfterUpdate(string pConnectionString, long pID_AUX)
        {
            // Reads the rows for pID_AUX and formats them exactly like StringListParamObject: six
            // '@'-separated fields with four-decimal limits. A caller can use the result to
            // replace one displayed row after an update. Several returned rows are joined with
            // '$', and none gives an empty string.
            int tNum = 0;
            string stroki = "";
            string var_NAME_PARAM = "";
            string var_UNIT_MEASURE = "";
            double var_MAX_VALUE = 0;
            double var_MIN_VALUE = 0;
            long var_ID_AUX = 0;
            int var_MARK_SUM = 0;
            tNum = 1;
            try
            {
                SqlConnection myConnection = new SqlConnection(pConnectionString);
                SqlCommand myCommand = new SqlCommand("valtavanSP_GET_LIST_OBJECT_PARAM_OPERATION_AFTER_UPDATE", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;


                myCommand.Parameters.Add(new SqlParameter("@parID_AUX", SqlDbType.BigInt, 8));
                myCommand.Parameters["@parID_AUX"].Value = pID_AUX;

                using (myConnection)
                {
                    myConnection.Open();
                    SqlDataReader myReader = myCommand.ExecuteReader();
                    while (myReader.Read())
                    {
                        if (myReader.IsDBNull(0)) { var_NAME_PARAM = "-"; } else { var_NAME_PARAM = myReader.GetString(0); }
                        if (myReader.IsDBNull(1)) { var_UNIT_MEASURE = "-"; } else { var_UNIT_MEASURE = myReader.GetString(1); }
                        if (myReader.IsDBNull(2)) { var_MAX_VALUE = 0; } else { var_MAX_VALUE = (double)myReader.GetDouble(2); }
                        if (myReader.IsDBNull(3)) { var_MIN_VALUE = 0; } else { var_MIN_VALUE = (double)myReader.GetDouble(3); }
                        if (myReader.IsDBNull(4)) { var_ID_AUX = 0; } else { var_ID_AUX = myReader.GetInt64(4); }
                        if (myReader.IsDBNull(5)) { var_MARK_SUM = 0; } else { var_MARK_SUM = myReader.GetInt32(5); }

                        string fS_MIN_VALUE = string.Format("{0:f4}", var_MIN_VALUE);
                        string fS_MAX_VALUE = string.Format("{0:f4}", var_MAX_VALUE);

                        stroki = stroki + var_NAME_PARAM + "@" + var_UNIT_MEASURE + "@" + fS_MAX_VALUE + "@" + fS_MIN_VALUE + "@" + System.Convert.ToString(var_ID_AUX) + "@" + System.Convert.ToString(var_MARK_SUM) + "$";
                    }
                    myReader.Close();
                }
                stroki = stroki.TrimEnd('$');
                return stroki;
            }
            catch (SqlException ex)
            {
                string sNum = System.Convert.ToString(tNum);
                throw new ApplicationException("valtavanSP_GET_LIST_OBJECT_PARAM_OPERATION_AFTER_UPDATE: " + sNum + " error.>>" + ex.Message);
            }
        }

        ///Удалить параметр объекта
        public static int DELETE_PARAM_OBJECT_OPERATION(string pConnectionString, long pID_AUX)
        {///Удаление параметра
            // Deletes one parameter row by its row id. The result is always 0. Errors come only as
            // ApplicationException, and a nonexistent id goes unnoticed because nothing is read
            // back.
            int ret_val = 0;
            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_DELETE_PARAM_OBJECT_OPERATION", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_AUX", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_AUX"].Value = pID_AUX;

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new ApplicationException("valtavanSP_DELETE_PARAM_OBJECT_OPERATION error. " + ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
            return ret_val;
        }

        //Удалить ресурсы после передачи
        public static int DELETE_RESOURCE_OPERATION(string pConnectionString, long pID_AUX)
        {///Удаление ресурса
            // Deletes one resource row by its row id, under the same terms as
            // DELETE_PARAM_OBJECT_OPERATION: 0 on return, an ApplicationException on a SQL
            // failure.
            int ret_val = 0;
            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_DELETE_RESOURCE_OPERATION", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_AUX", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_AUX"].Value = pID_AUX;

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new ApplicationException("valtavanSP_DELETE_RESOURCE_OPERATION error. " + ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
            return ret_val;
        }

        //Удалить входные объекты для операции
        public static int DELETE_INPUT_OBJECT_FOR_OPERATION(string pConnectionString, long pID_OPERATION)
        {///Удаление списка входных объектов  из операции
            // Removes all input-object links of one operation in a single call. A caller can clear
            // the list this way before writing a new set row by row with
            // WRITE_INPUT_OBJECT_FOR_OPERATION. The result is always 0.
            int ret_val = 0;
            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_DELETE_INPUT_OBJECT_FOR_OPERATION", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_OPERATION", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OPERATION"].Value = pID_OPERATION;

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new ApplicationException("valtavanSP_DELETE_INPUT_OBJECT_FOR_OPERATION error. " + ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
            return ret_val;
        }
        //Удалить выходные объекты для операции
        public static int DELETE_OUTPUT_OBJECT_FOR_OPERATION(string pConnectionString, long pID_OPERATION)
        {///Удаление списка выходных объектов  из операции
            // Output counterpart of DELETE_INPUT_OBJECT_FOR_OPERATION. It clears the links written
            // by WRITE_OUTPUT_OBJECT_FOR_OPERATION and returns 0.
            int ret_val = 0;
            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_DELETE_OUTPUT_OBJECT_FOR_OPERATION", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_OPERATION", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OPERATION"].Value = pID_OPERATION;

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new ApplicationException("valtavanSP_DELETE_INPUT_OBJECT_FOR_OPERATION error. " + ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
            return ret_val;
        }

        //Записать входной объект для операции
        public static int WRITE_INPUT_OBJECT_FOR_OPERATION(string pConnectionString, long pID_OPERATION, long pID_MAIN_OBJECT, long pID_OBJECT, string pNAME_OBJECT)
        {//запись новых данных из коллекции
            // Links one node, given as main object id plus node id, and its trimmed name to an
            // operation as an input, and returns @parRETURN_COD.
            // TAKE_ARRAY_INPUT_OBJECT_FOR_OPERATION lists these links. A null name throws at Trim
            // before the connection opens.
            int ret_val = 0;
            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_WRITE_INPUT_OBJECT_FOR_OPERATION", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_OPERATION", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OPERATION"].Value = pID_OPERATION;

            myCommand.Parameters.Add(new SqlParameter("@parID_MAIN_OBJECT", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_MAIN_OBJECT"].Value = pID_MAIN_OBJECT;

            myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OBJECT"].Value = pID_OBJECT;

            myCommand.Parameters.Add(new SqlParameter("@parNAME_OBJECT", SqlDbType.VarChar, 500));
            myCommand.Parameters["@parNAME_OBJECT"].Value = pNAME_OBJECT.Trim();

            myCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, (byte)0, (byte)0, "RETURN_COD", DataRowVersion.Default, null));


            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new ApplicationException("WRITE_OBJECT_FOR_EVENT error. " + ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
            ret_val = (int)myCommand.Parameters["@parRETURN_COD"].Value;
            return ret_val;
        }

        //Записать выходной объект для операции
        public static int WRITE_OUTPUT_OBJECT_FOR_OPERATION(string pConnectionString, long pID_OPERATION, long pID_MAIN_OBJECT, long pID_OBJECT, string pNAME_OBJECT)
        {//запись новых данных из коллекции
            // Output counterpart of WRITE_INPUT_OBJECT_FOR_OPERATION, with the same parameters,
            // trimming and return code. TAKE_ARRAY_OUTNPUT_OBJECT_FOR_OPERATION lists what it
            // writes.
            int ret_val = 0;
            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_WRITE_OUTPUT_OBJECT_FOR_OPERATION", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_OPERATION", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OPERATION"].Value = pID_OPERATION;

            myCommand.Parameters.Add(new SqlParameter("@parID_MAIN_OBJECT", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_MAIN_OBJECT"].Value = pID_MAIN_OBJECT;

            myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OBJECT"].Value = pID_OBJECT;

            myCommand.Parameters.Add(new SqlParameter("@parNAME_OBJECT", SqlDbType.VarChar, 500));
            myCommand.Parameters["@parNAME_OBJECT"].Value = pNAME_OBJECT.Trim();

            myCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, (byte)0, (byte)0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new ApplicationException("WRITE_OBJECT_FOR_EVENT error. " + ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
            ret_val = (int)myCommand.Parameters["@parRETURN_COD"].Value;
            return ret_val;
        }
        //Записать объект для операции
        public static int WRITE_OBJECT_FOR_OPERATION(string pConnectionString, long pID_EVENT, int pKOD_TYPE_EVENT, long pID_MAIN_OBJECT, long pID_OBJECT, string pNAME_OBJECT)
        {//запись новых данных из коллекции
            // Links a single object to an operation together with a type code, and returns
            // @parRETURN_COD. The argument pID_EVENT is what goes out as @parID_OPERATION.
            // TAKE_OBJECT_FOR_OPERATION and TAKE_OBJECT_FOR_OPERATION_DOP read the link back by
            // that same id.
            int ret_val = 0;
            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_WRITE_OBJECT_FOR_OPERATION", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_OPERATION", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OPERATION"].Value = pID_EVENT;

            myCommand.Parameters.Add(new SqlParameter("@parKOD_TYPE_EVENT", SqlDbType.Int, 4));
            myCommand.Parameters["@parKOD_TYPE_EVENT"].Value = pKOD_TYPE_EVENT;

            myCommand.Parameters.Add(new SqlParameter("@parID_MAIN_OBJECT", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_MAIN_OBJECT"].Value = pID_MAIN_OBJECT;

            myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OBJECT"].Value = pID_OBJECT;

            myCommand.Parameters.Add(new SqlParameter("@parNAME_OBJECT", SqlDbType.VarChar, 500));
            myCommand.Parameters["@parNAME_OBJECT"].Value = pNAME_OBJECT.Trim();

            myCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, (byte)0, (byte)0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new ApplicationException("WRITE_OBJECT_FOR_EVENT error. " + ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
            ret_val = (int)myCommand.Parameters["@parRETURN_COD"].Value;
            return ret_val;
        }

        //Получить объект по ИД операции
        public static string TAKE_OBJECT_FOR_OPERATION(string pConnectionString, long pID_OPERATION)
        {
            // Returns the name of the object linked to an operation. It gives "Не выбран" when the
            // name column is NULL, an empty string when there is no row, and "Error -1" or "Error
            // -2" on a SqlException. Names and error text share one string result, so callers tell
            // them apart by content. Other exceptions propagate, after the finally block has
            // closed the connection.
            int errPlace = 0;
            string m_OBJECT = "";
            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_TAKE_OBJECT_FOR_OPERATION", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;


            myCommand.Parameters.Add(new SqlParameter("@parID_OPERATION", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OPERATION"].Value = pID_OPERATION;

            try
            {
                // errPlace 1 covers opening and executing. It becomes 2 only once a row has been
                // read, so "Error -2" means the failure came after that point.
                errPlace = 1;
                myConnection.Open();
                SqlDataReader myReader = myCommand.ExecuteReader(System.Data.CommandBehavior.SingleRow);

                while (myReader.Read())
                {
                    errPlace = 2;
                    if (myReader.IsDBNull(0))
                    {
                        m_OBJECT = "Не выбран";
                    }
                    else
                    {
                        m_OBJECT = myReader.GetString(0);
                    }

                }
                myReader.Close();
            }
            catch (SqlException)
            {
                m_OBJECT = "Error " + System.Convert.ToString(-1 * errPlace);
            }
            finally
            {
                myConnection.Close();
            }
            return m_OBJECT;
        }

        //Получить входной объект по ИД операции
        public static string TAKE_INPUT_OBJECT_FOR_OPERATION(string pConnectionString, long pID_OPERATION)
        {
            // Follows the same result rules as TAKE_OBJECT_FOR_OPERATION, read from the
            // input-object procedure: the name, "Не выбран" for NULL, an empty string for no row,
            // and "Error -1" or "Error -2" on a SqlException.
            int errPlace = 0;
            string m_OBJECT = "";
            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_TAKE_INPUT_OBJECT_FOR_OPERATION", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;


            myCommand.Parameters.Add(new SqlParameter("@parID_OPERATION", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OPERATION"].Value = pID_OPERATION;

            try
            {
                errPlace = 1;
                myConnection.Open();
                SqlDataReader myReader = myCommand.ExecuteReader(System.Data.CommandBehavior.SingleRow);

                while (myReader.Read())
                {
                    errPlace = 2;
                    if (myReader.IsDBNull(0))
                    {
                        m_OBJECT = "Не выбран";
                    }
                    else
                    {
                        m_OBJECT = myReader.GetString(0);
                    }

                }
                myReader.Close();
            }
            catch (SqlException)
            {
                m_OBJECT = "Error " + System.Convert.ToString(-1 * errPlace);
            }
            finally
            {
                myConnection.Close();
            }
            return m_OBJECT;
        }

        //Получить выходной объект по ИД операции
        public static string TAKE_OUTPUT_OBJECT_FOR_OPERATION(string pConnectionString, long pID_OPERATION)
        {
            // Follows the same result rules as TAKE_OBJECT_FOR_OPERATION, read from the
            // output-object procedure.
            int errPlace = 0;
            string m_OBJECT = "";
            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_TAKE_OUTPUT_OBJECT_FOR_OPERATION", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;


            myCommand.Parameters.Add(new SqlParameter("@parID_OPERATION", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OPERATION"].Value = pID_OPERATION;

            try
            {
                errPlace = 1;
                myConnection.Open();
                SqlDataReader myReader = myCommand.ExecuteReader(System.Data.CommandBehavior.SingleRow);

                while (myReader.Read())
                {
                    errPlace = 2;
                    if (myReader.IsDBNull(0))
                    {
                        m_OBJECT = "Не выбран";
                    }
                    else
                    {
                        m_OBJECT = myReader.GetString(0);
                    }

                }
                myReader.Close();
            }
            catch (SqlException)
            {
                m_OBJECT = "Error " + System.Convert.ToString(-1 * errPlace);
            }
            finally
            {
                myConnection.Close();
            }
            return m_OBJECT;
        }

        //Получить объект ДОП по ИД операции
        public static string TAKE_OBJECT_FOR_OPERATION_DOP(string pConnectionString, long pID_OPERATION)
        {
            // Calls the same procedure as TAKE_OBJECT_FOR_OPERATION but reads three columns and
            // returns name#mainId#objectId, for example Pump#1001#1005. A NULL name becomes "Не
            // выбран" and NULL ids become 0. No row gives an empty string, and a SqlException
            // gives "Error -1" or "Error -2". Here '#' separates the parts, not '@'.
            int errPlace = 0;
            string m_OBJECT = "";
            string var_NAME_OBJECT = "";
            long var_ID_MAIN_OBJECT = 0;
            long var_ID_OBJECT = 0;


            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_TAKE_OBJECT_FOR_OPERATION", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_OPERATION", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OPERATION"].Value = pID_OPERATION;

            try
            {
                errPlace = 1;
                myConnection.Open();
                SqlDataReader myReader = myCommand.ExecuteReader(System.Data.CommandBehavior.SingleRow);

                while (myReader.Read())
                {
                    errPlace = 2;
                    if (myReader.IsDBNull(0))
                    {
                        var_NAME_OBJECT = "Не выбран";
                    }
                    else
                    {
                        var_NAME_OBJECT = myReader.GetString(0);
                    }
                    // Columns 1 and 2 must be bigint for GetInt64. Any other type throws
                    // InvalidCastException, which passes through the SqlException handler.
                    if (myReader.IsDBNull(1))
                    {
                        var_ID_MAIN_OBJECT = 0;
                    }
                    else
                    {
                        var_ID_MAIN_OBJECT = myReader.GetInt64(1);
                    }
                    if (myReader.IsDBNull(2))
                    {
                        var_ID_OBJECT = 0;
                    }
                    else
                    {
                        var_ID_OBJECT = myReader.GetInt64(2);
                    }
                    m_OBJECT = var_NAME_OBJECT + "#" + System.Convert.ToString(var_ID_MAIN_OBJECT) + "#" + System.Convert.ToString(var_ID_OBJECT);
                }
                myReader.Close();
            }
            catch (SqlException)
            {
                m_OBJECT = "Error " + System.Convert.ToString(-1 * errPlace);
            }
            finally
            {
                myConnection.Close();
            }
            return m_OBJECT;
        }

        ///**Рабочие параметры для запуска
        ///Удалить рабочие параметры объекта для операции
        public static int DELETE_WORK_PARAM_FOR_OPERATION(string pConnectionString, long pID_OPERATION)
        {///Удаление списка рабочих параметров объекта из операции
            // Clears all working parameter rows of one operation in one call. The result is 0, and
            // a SQL failure throws ApplicationException.
            int ret_val = 0;
            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_DELETE_WORK_PARAM_FOR_OPERATION", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_OPERATION", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OPERATION"].Value = pID_OPERATION;

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new ApplicationException("valtavanSP_DELETE_WORK_PARAM_FOR_OPERATION error. " + ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
            return ret_val;
        }

        //Записать строку рабочего параметра объекта для операции
        public static int WRITE_ROW_WORK_PARAM_FOR_OPERATION(string pConnectionString, long pID_OPERATION, long pID_MAIN_OBJECT, long pID_OBJECT, string pNAME_PARAM, string pUNIT_MEASURE, long pMAX_VALUE, long pMIN_VALUE, int pMARK)
        {//запись новых данных из коллекции
            // Writes one working parameter row for an operation and node, and returns
            // @parRETURN_COD. Both name and unit are trimmed here, and a null name or unit throws
            // NullReferenceException before any connection is opened.
            int ret_val = 0;
            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_WRITE_OBJECT_WORK_PARAM_FOR_OPERATION", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_OPERATION", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OPERATION"].Value = pID_OPERATION;

            myCommand.Parameters.Add(new SqlParameter("@parID_MAIN_OBJECT", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_MAIN_OBJECT"].Value = pID_MAIN_OBJECT;

            myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OBJECT"].Value = pID_OBJECT;

            myCommand.Parameters.Add(new SqlParameter("@parNAME_PARAM", SqlDbType.VarChar, 500));
            myCommand.Parameters["@parNAME_PARAM"].Value = pNAME_PARAM.Trim();

            myCommand.Parameters.Add(new SqlParameter("@parUNIT_MEASURE", SqlDbType.VarChar, 150));
            myCommand.Parameters["@parUNIT_MEASURE"].Value = pUNIT_MEASURE.Trim();

            myCommand.Parameters.Add(new SqlParameter("@parMAX_VALUE", SqlDbType.BigInt, 8));
            // The limits go out as bigint here, while the definition inserts send float.
            // WRITE_OBJECT_WORK_PARAM_FOR_OPERATION therefore parses them with Convert.ToInt64.
            myCommand.Parameters["@parMAX_VALUE"].Value = pMAX_VALUE;

            myCommand.Parameters.Add(new SqlParameter("@parMIN_VALUE", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parMIN_VALUE"].Value = pMIN_VALUE;

            myCommand.Parameters.Add(new SqlParameter("@parMARK", SqlDbType.Int, 4));
            myCommand.Parameters["@parMARK"].Value = pMARK;

            myCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, (byte)0, (byte)0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new ApplicationException("WRITE_OBJECT_WORK_PARAM_FOR_OPERATION error. " + ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
            ret_val = (int)myCommand.Parameters["@parRETURN_COD"].Value;
            return ret_val;
        }

        //Записать рабочий параметр объекта для операции со строкой из разделителями
        public static int WRITE_OBJECT_WORK_PARAM_FOR_OPERATION(string pConnectionString, long pID_OPERATION, long pID_MAIN_OBJECT, long pID_OBJECT, string stroka_parameter)
        {//запись новых данных из коллекции
            // Parses a list of working parameters and writes each with
            // WRITE_ROW_WORK_PARAM_FOR_OPERATION. Rows are separated by '#' and fields by '@', in
            // the order mark, name, unit, max, min; later fields such as a row id are ignored. For
            // "1@Pressure@bar@10@2#0@Temp@C@90@20" it writes Pressure with mark 1 and limits 10
            // and 2, then Temp with mark 0 and limits 90 and 20. The result is 0, and per-row
            // return codes are not examined.
            int ret_val = 0;

            try
            {
                // Any exception becomes an ApplicationException, including a missing field or a
                // number that is not a plain integer such as 10.5000. Rows are written one at a
                // time, so rows before a failing one stay written. An empty string yields one
                // empty row, which fails on the missing fields.
                string[] array1 = stroka_parameter.Split('#');
                foreach (string STR in array1)
                {
                    // Trim works on the whole row only. Spaces around '@' stay in the fields: name
                    // and unit are trimmed later, and Convert.ToInt64 accepts leading and trailing
                    // spaces in numbers.
                    string STR0 = STR.Trim();

                    string[] array2 = STR0.Split('@');

                    string strmarkSumParam = array2[0];
                    string strnameParam = array2[1];
                    string strunitMeasure = array2[2];
                    string strmaxValue = array2[3];
                    string strminValue = array2[4];

                    long lng_maxValue = System.Convert.ToInt64(strmaxValue);
                    long lng_minValue = System.Convert.ToInt64(strminValue);
                    // The mark in field 0 is parsed as int, so a value outside the int range
                    // throws OverflowException.
                    int int_markSum = System.Convert.ToInt32(strmarkSumParam);
                    WRITE_ROW_WORK_PARAM_FOR_OPERATION(pConnectionString, pID_OPERATION, pID_MAIN_OBJECT, pID_OBJECT, strnameParam, strunitMeasure, lng_maxValue, lng_minValue, int_markSum);
                }
            }
            catch (System.Exception ex)
            {
                throw new ApplicationException("WRITE_OBJECT_WORK_PARAM_FOR_OPERATION error. " + ex.Message);
            }
            return ret_val;
        }





        //Запуск расчетов
        //Функция вставки расчетных параметров
        public static int INSERT_MODELING_WORK_PARAM_FOR_OPERATION(string pConnectionString, string pDATE_TIME, long pID_PROC, long pID_OPERATION, long pID_MAIN_OBJECT, long pID_OBJECT,
            string pNAME_PARAM, string pUNIT_MEASURE, double pVALUE_PARAM, int pMARK_SUM, long pTOKEN)
        {
            // Inserts one generated parameter value and returns @parRETURN_COD. pDATE_TIME, sent
            // as varchar(15), and pTOKEN, sent as bigint, are stored with the process, operation,
            // main object and node ids. Name and unit are trimmed, and the value goes as SQL
            // float. SAVE_PARAM_OBJECT_FOR_OPERATION_TO_RUN calls this once per parameter row.
            int ret_val = 0;
            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_INSERT_MODELING_WORK_PARAM_FOR_OPERATION", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parDATE_TIME", SqlDbType.VarChar, 15));
            // This is the same key type and size that StringListSumParamObjectForRun sends as
            // @parDATE_TIME.
            myCommand.Parameters["@parDATE_TIME"].Value = pDATE_TIME;

            myCommand.Parameters.Add(new SqlParameter("@parID_PROC", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_PROC"].Value = pID_PROC;

            myCommand.Parameters.Add(new SqlParameter("@parID_OPERATION", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OPERATION"].Value = pID_OPERATION;

            myCommand.Parameters.Add(new SqlParameter("@parID_MAIN_OBJECT", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_MAIN_OBJECT"].Value = pID_MAIN_OBJECT;

            myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OBJECT"].Value = pID_OBJECT;

            myCommand.Parameters.Add(new SqlParameter("@parNAME_PARAM", SqlDbType.VarChar, 500));
            myCommand.Parameters["@parNAME_PARAM"].Value = pNAME_PARAM.Trim();

            myCommand.Parameters.Add(new SqlParameter("@parUNIT_MEASURE", SqlDbType.VarChar, 150));
            myCommand.Parameters["@parUNIT_MEASURE"].Value = pUNIT_MEASURE.Trim();

            myCommand.Parameters.Add(new SqlParameter("@parVALUE_PARAM", SqlDbType.Float, 8));
            myCommand.Parameters["@parVALUE_PARAM"].Value = pVALUE_PARAM;

            myCommand.Parameters.Add(new SqlParameter("@parMARK_SUM", SqlDbType.Int, 4));
            myCommand.Parameters["@parMARK_SUM"].Value = pMARK_SUM;

            myCommand.Parameters.Add(new SqlParameter("@parTOKEN", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parTOKEN"].Value = pTOKEN;

            myCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, (byte)0, (byte)0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new ApplicationException("INSERT_MODELING_WORK_PARAM_FOR_OPERATION error. " + ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
            ret_val = (int)myCommand.Parameters["@parRETURN_COD"].Value;
            return ret_val;
        }

        //Функция вставки расчетных ресурсов
        public static int INSERT_MODELING_WORK_RESOURCE_FOR_OPERATION(string pConnectionString, string pDATE_TIME, long pID_PROC, long pID_OPERATION,
            string pNAME_RESOURCE, string pUNIT_MEASURE, double pVALUE_PARAM, int pMARK_SUM, long pTOKEN)
        {
            // Resource counterpart of the parameter insert. It takes the same date-time key,
            // process, operation, value, mark and token, but no main object or node id.
            // SAVE_RESOURCE_FOR_OPERATION_TO_RUN calls it once per resource row, after any
            // division of the value.
            int ret_val = 0;
            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_INSERT_MODELING_WORK_RESOURCE_FOR_OPERATION", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parDATE_TIME", SqlDbType.VarChar, 15));
            myCommand.Parameters["@parDATE_TIME"].Value = pDATE_TIME;

            myCommand.Parameters.Add(new SqlParameter("@parID_PROC", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_PROC"].Value = pID_PROC;

            myCommand.Parameters.Add(new SqlParameter("@parID_OPERATION", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OPERATION"].Value = pID_OPERATION;

            myCommand.Parameters.Add(new SqlParameter("@parNAME_RESOURCE", SqlDbType.VarChar, 500));
            myCommand.Parameters["@parNAME_RESOURCE"].Value = pNAME_RESOURCE.Trim();

            myCommand.Parameters.Add(new SqlParameter("@parUNIT_MEASURE", SqlDbType.VarChar, 150));
            myCommand.Parameters["@parUNIT_MEASURE"].Value = pUNIT_MEASURE.Trim();

            myCommand.Parameters.Add(new SqlParameter("@parVALUE_PARAM", SqlDbType.Float, 8));
            myCommand.Parameters["@parVALUE_PARAM"].Value = pVALUE_PARAM;

            myCommand.Parameters.Add(new SqlParameter("@parMARK_SUM", SqlDbType.Int, 4));
            myCommand.Parameters["@parMARK_SUM"].Value = pMARK_SUM;

            myCommand.Parameters.Add(new SqlParameter("@parTOKEN", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parTOKEN"].Value = pTOKEN;

            myCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, (byte)0, (byte)0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new ApplicationException("INSERT_MODELING_WORK_PARAM_FOR_OPERATION error. " + ex.Message);
            }
            finally
            {
                myConnection.Close();
            }
            ret_val = (int)myCommand.Parameters["@parRETURN_COD"].Value;
            return ret_val;
        }

        //---------Для запуска--------
        //Перечитать все параметры ОО
        public static System.Collections.Generic.List<Cl_PARAM_OBJECT_FOR_OPERATION> READ_LIST_PARAM_OBJECT_FOR_OPERATION_FOR_RUN(string pConnectionString, long pID_OPERATION)
        {///Список параметров объекта операции
            // Reads every parameter row of an operation into Cl_PARAM_OBJECT_FOR_OPERATION
            // objects, in column order: operation id, main object id, node id, name, unit, max,
            // min, mark. Only the two limits may be NULL, and they become 0.0. A NULL in any other
            // column makes the Get call throw SqlNullValueException, which passes through
            // unwrapped. No rows give an empty list.
            int tNum = 0;
            try
            {
                tNum = 1;
                System.Collections.Generic.List<Cl_PARAM_OBJECT_FOR_OPERATION> rl = new System.Collections.Generic.List<Cl_PARAM_OBJECT_FOR_OPERATION>();

                SqlConnection myConnection = new SqlConnection(pConnectionString);
                SqlCommand myCommand = new SqlCommand("valtavanSP_READ_LIST_PARAM_OBJECT_FOR_OPERATION_FOR_RUN", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add(new SqlParameter("@parID_OPERATION", SqlDbType.BigInt, 8));
                myCommand.Parameters["@parID_OPERATION"].Value = pID_OPERATION;
                using (myConnection)
                {
                    myConnection.Open();
                    SqlDataReader myReader = myCommand.ExecuteReader();
                    while (myReader.Read())
                    {
                        Cl_PARAM_OBJECT_FOR_OPERATION rec1 = new Cl_PARAM_OBJECT_FOR_OPERATION();
                        // GetInt64, GetString and GetInt32 need non-NULL values of exactly these
                        // SQL types; only columns 5 and 6 are checked with IsDBNull.
                        rec1.propID_OPERATION = myReader.GetInt64(0);
                        rec1.propID_MAIN_OBJECT = myReader.GetInt64(1);
                        rec1.propID_OBJECT = myReader.GetInt64(2);
                        rec1.propNAME_PARAM = myReader.GetString(3);
                        rec1.propUNIT_MEASURE = myReader.GetString(4);
                        if (myReader.IsDBNull(5)) { rec1.propMAX_VALUE = 0.0; } else { rec1.propMAX_VALUE = (double)myReader.GetDouble(5); }
                        if (myReader.IsDBNull(6)) { rec1.propMIN_VALUE = 0.0; } else { rec1.propMIN_VALUE = (double)myReader.GetDouble(6); }
                        rec1.propMARK_SUM = myReader.GetInt32(7);
                        rl.Add(rec1);
                    }
                    myReader.Close();
                }
                return rl;
            }
            catch (SqlException ex)
            {
                string sNum = System.Convert.ToString(tNum);
                throw new ApplicationException("valtavanSP_READ_LIST_PARAM_OBJECT_FOR_OPERATION_FOR_RUN: " + sNum + " error.>>" + ex.Message);
            }
        }

        ///Перечитать все Ресурстов для заливки расчетной таблицы
        public static System.Collections.Generic.List<Cl_RESOURCE_FOR_OPERATION> READ_LIST_RESOURCE_FOR_OPERATION(string pConnectionString, long pID_OPERATION)
        {///Список ресурсов операции
            // Reads the resource rows of an operation: operation id, name, unit, max, min, mark.
            // As in the parameter reader, only the limits may be NULL and become 0.0. A
            // SqlException is wrapped with step number 1.
            int tNum = 0;
            try
            {
                tNum = 1;
                System.Collections.Generic.List<Cl_RESOURCE_FOR_OPERATION> rl = new System.Collections.Generic.List<Cl_RESOURCE_FOR_OPERATION>();

                SqlConnection myConnection = new SqlConnection(pConnectionString);
                SqlCommand myCommand = new SqlCommand("valtavanSP_READ_LIST_RESOURCE_FOR_OPERATION", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add(new SqlParameter("@parID_OPERATION", SqlDbType.BigInt, 8));
                myCommand.Parameters["@parID_OPERATION"].Value = pID_OPERATION;
                using (myConnection)
                {
                    myConnection.Open();
                    SqlDataReader myReader = myCommand.ExecuteReader();
                    while (myReader.Read())
                    {
                        Cl_RESOURCE_FOR_OPERATION rec1 = new Cl_RESOURCE_FOR_OPERATION();
                        rec1.propID_OPERATION = myReader.GetInt64(0);
                        rec1.propNAME_RESOURCE = myReader.GetString(1);
                        rec1.propUNIT_MEASURE = myReader.GetString(2);
                        if (myReader.IsDBNull(3)) { rec1.propMAX_VALUE = 0.0; } else { rec1.propMAX_VALUE = (double)myReader.GetDouble(3); }
                        if (myReader.IsDBNull(4)) { rec1.propMIN_VALUE = 0.0; } else { rec1.propMIN_VALUE = (double)myReader.GetDouble(4); }
                        rec1.propMARK_SUM = myReader.GetInt32(5);
                        rl.Add(rec1);
                    }
                    myReader.Close();
                }
                return rl;
            }
            catch (SqlException ex)
            {
                string sNum = System.Convert.ToString(tNum);
                throw new ApplicationException("valtavanSP_READ_LIST_PARAM_OBJECT_FOR_OPERATION_FOR_RUN: " + sNum + " error.>>" + ex.Message);
            }
        }

        //Для Запуска - Записать ресурсы операции в расчетную таблицу
        public static int SAVE_RESOURCE_FOR_OPERATION_TO_RUN(string pConnectionString, string pKeyDateTime, long IdCurrentProc, long pID_OPERATION, long pTOKEN, int markResource, int work_NUMBER_ORDER_COLLECT)
        {
            // For each resource row of pID_OPERATION, draws a value with
            // Cl_CommonFunction.GetRandomNormValue from the row's minimum and maximum. It inserts
            // the value under key pKeyDateTime, process IdCurrentProc and pTOKEN, using the
            // operation id read from the row. Rows are inserted one by one with no transaction, so
            // a failure leaves earlier inserts in place. The result is 0.
            int ret_val = 0;
            // All resource rows are read into a list first, and that reader's connection is closed
            // before any insert begins, so no reader stays open during the inserts.
            System.Collections.Generic.List<Cl_RESOURCE_FOR_OPERATION> Collection_DATA_RESOURCE_FOR_OPERATION = READ_LIST_RESOURCE_FOR_OPERATION(pConnectionString, pID_OPERATION);
            foreach (Cl_RESOURCE_FOR_OPERATION item_DATA_RESOURCE_FOR_OPERATION in Collection_DATA_RESOURCE_FOR_OPERATION)
            {
                long aID_OPERATION = item_DATA_RESOURCE_FOR_OPERATION.propID_OPERATION;
                string aNAME_RESOURCE = item_DATA_RESOURCE_FOR_OPERATION.propNAME_RESOURCE;
                string aUNIT_MEASURE = item_DATA_RESOURCE_FOR_OPERATION.propUNIT_MEASURE;
                double aMAX_VALUE = item_DATA_RESOURCE_FOR_OPERATION.propMAX_VALUE;
                double aMIN_VALUE = item_DATA_RESOURCE_FOR_OPERATION.propMIN_VALUE;
                int aMARK_SUM = item_DATA_RESOURCE_FOR_OPERATION.propMARK_SUM;

                double auxVALUE_PARAM = Cl_CommonFunction.GetRandomNormValue(aMIN_VALUE, aMAX_VALUE);
                // When markResource is 1, the drawn value is divided by work_NUMBER_ORDER_COLLECT,
                // so a draw of 12.0 with a count of 4 is stored as 3.0. Any other markResource
                // value keeps the full draw. The division is done in double, so a count of 0
                // yields infinity or NaN rather than an exception.
                if (markResource == 1)
                {//если отмечена работа с параметрами ресурсов
                    auxVALUE_PARAM = auxVALUE_PARAM / work_NUMBER_ORDER_COLLECT;
                }
                //write param
                INSERT_MODELING_WORK_RESOURCE_FOR_OPERATION(pConnectionString, pKeyDateTime, IdCurrentProc, aID_OPERATION, aNAME_RESOURCE, aUNIT_MEASURE, auxVALUE_PARAM, aMARK_SUM, pTOKEN);
            }
            return ret_val;
        }


        //Для Запуска - Записать параметры объекта операции
        public static int SAVE_PARAM_OBJECT_FOR_OPERATION_TO_RUN(string pConnectionString, string pKeyDateTime, long IdCurrentProc, long pID_OPERATION, long pTOKEN)
        {
            // For each parameter row of pID_OPERATION, draws one value from the row's minimum and
            // maximum with Cl_CommonFunction.GetRandomNormValue. It inserts that value with the
            // row's operation, main object and node ids under pKeyDateTime, IdCurrentProc and
            // pTOKEN. Unlike the resource version, nothing is divided. Inserts run one per row
            // without a transaction, and the result is 0.
            int ret_val = 0;

            // The full list is read and its connection closed before the first insert, so the loop
            // below works on a snapshot of the rows.
            System.Collections.Generic.List<Cl_PARAM_OBJECT_FOR_OPERATION> Collection_PARAM_OBJECT =
                READ_LIST_PARAM_OBJECT_FOR_OPERATION_FOR_RUN(pConnectionString, pID_OPERATION);

            foreach (Cl_PARAM_OBJECT_FOR_OPERATION item_PARAM_OBJECT in Collection_PARAM_OBJECT)
            {
                Cl_PARAM_OBJECT_FOR_OPERATION rec1 = new Cl_PARAM_OBJECT_FOR_OPERATION();
                long aID_OPERATION = item_PARAM_OBJECT.propID_OPERATION;
                long aID_MAIN_OBJECT = item_PARAM_OBJECT.propID_MAIN_OBJECT;
                long aID_OBJECT = item_PARAM_OBJECT.propID_OBJECT;
                string aNAME_PARAM = item_PARAM_OBJECT.propNAME_PARAM;
                string aUNIT_MEASURE = item_PARAM_OBJECT.propUNIT_MEASURE;
                double aMAX_VALUE = item_PARAM_OBJECT.propMAX_VALUE;
                double aMIN_VALUE = item_PARAM_OBJECT.propMIN_VALUE;
                int aMARK_SUM = item_PARAM_OBJECT.propMARK_SUM;

                // The minimum goes as the first argument and the maximum as the second, the same
                // order the resource version uses.
                double auxVALUE_PARAM = Cl_CommonFunction.GetRandomNormValue(aMIN_VALUE, aMAX_VALUE);
                INSERT_MODELING_WORK_PARAM_FOR_OPERATION(pConnectionString, pKeyDateTime, IdCurrentProc, aID_OPERATION, aID_MAIN_OBJECT, aID_OBJECT, aNAME_PARAM, aUNIT_MEASURE, auxVALUE_PARAM, aMARK_SUM, pTOKEN);


            }
            return ret_val;
        }


        //Ресурсные параметры применяемые для нагрузки станков - начало ---------------------------------------------
        //Получить все времязатраты по операции списком
        public static string StringListRESOURCE_OPERATION(string pConnectionString, string par_id_operation)
        {
            // Lists the resource rows of one operation in the six-field form of
            // StringListParamObject: name@unit@max@min@rowId@mark, with four-decimal limits and
            // rows joined by '$'. The operation id arrives as a string and is converted before the
            // try block, so a non-numeric id throws FormatException unwrapped. The converted id is
            // sent as @parID_BO.
            int tNum = 0;
            string stroki = "";
            string var_NAME_PARAM = "";
            string var_UNIT_MEASURE = "";
            double var_MAX_VALUE = 0;
            double var_MIN_VALUE = 0;
            long var_ID_AUX = 0;
            int var_MARK_SUM = 0;
            // An id such as "501" becomes 501L; a value with spaces around it still parses,
            // because Convert.ToInt64 allows leading and trailing white space.
            long aParBusinessObject = System.Convert.ToInt64(par_id_operation);
            tNum = 1;
            try
            {
                SqlConnection myConnection = new SqlConnection(pConnectionString);
                SqlCommand myCommand = new SqlCommand("valtavanSP_GET_LIST_RESOURCE_OPERATION", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
                myCommand.Parameters["@parID_BO"].Value = aParBusinessObject;

                using (myConnection)
                {
                    myConnection.Open();
                    SqlDataReader myReader = myCommand.ExecuteReader();
                    while (myReader.Read())
                    {
                        if (myReader.IsDBNull(0)) { var_NAME_PARAM = "-"; } else { var_NAME_PARAM = myReader.GetString(0); }
                        if (myReader.IsDBNull(1)) { var_UNIT_MEASURE = "-"; } else { var_UNIT_MEASURE = myReader.GetString(1); }
                        if (myReader.IsDBNull(2)) { var_MAX_VALUE = 0; } else { var_MAX_VALUE = (double)myReader.GetDouble(2); }
                        if (myReader.IsDBNull(3)) { var_MIN_VALUE = 0; } else { var_MIN_VALUE = (double)myReader.GetDouble(3); }
                        if (myReader.IsDBNull(4)) { var_ID_AUX = 0; } else { var_ID_AUX = myReader.GetInt64(4); }
                        if (myReader.IsDBNull(5)) { var_MARK_SUM = 0; } else { var_MARK_SUM = myReader.GetInt32(5); }
                        string fS_MIN_VALUE = string.Format("{0:f4}", var_MIN_VALUE);
                        string fS_MAX_VALUE = string.Format("{0:f4}", var_MAX_VALUE);
                        stroki = stroki + var_NAME_PARAM + "@" + var_UNIT_MEASURE + "@" + fS_MAX_VALUE + "@" + fS_MIN_VALUE + "@" + System.Convert.ToString(var_ID_AUX) + "@" + System.Convert.ToString(var_MARK_SUM) + "$";
                    }
                    myReader.Close();
                }
                stroki = stroki.TrimEnd('$');
                return stroki;
            }
            catch (SqlException ex)
            {
                string sNum = System.Convert.ToString(tNum);
                throw new ApplicationException("valtavanSP_GET_LIST_OBJECT_PARAM_OPERATION: " + sNum + " error.>>" + ex.Message);
            }
        }

        //Для запуска получить все времязатраты по списку операций с суммированием по наименованиям
        public static string StringListRESOURCE_OPERATION_FOR_CHAIN(string pConnectionString, string ROLL_PROC_CHAIN)
        {//Получить все времязатраты по списку операций с суммированием по наименованиям
            // Sends a list of process ids as a table-valued parameter and returns name@unit
            // entries joined by '$'. ROLL_PROC_CHAIN holds ids separated by '='; "11=12=13"
            // becomes the three rows (11,1), (12,1) and (13,1). Parsing happens before the try
            // block, so an empty string or a non-numeric part throws FormatException unwrapped,
            // and repeated ids become repeated rows.
            int tNum = 0;
            string stroki = "";
            string var_NAME_PARAM = "";
            string var_UNIT_MEASURE = "";
            tNum = 1;
            string[] array1 = ROLL_PROC_CHAIN.Split('=');
            System.Data.DataTable tableProcRun = new System.Data.DataTable();
            //определяем структуру таблицы, передаваемой параметром
            tableProcRun.Columns.Add("ID_PROC", typeof(long));
            // The columns must match the table type dbo.ProcRunType named below in count, order
            // and type, because the DataTable is sent as that type with columns taken by position.
            tableProcRun.Columns.Add("H_KOD", typeof(int));
            tableProcRun.Clear();//удаляем все данные в таблице

            foreach (string sID_PROC in array1)
            {
                long lID_PROC = System.Convert.ToInt64(sID_PROC);
                // H_KOD is 1 for every row this method sends.
                tableProcRun.Rows.Add(new object[] { lID_PROC, 1 });
            }
            

            try
            {
                SqlConnection myConnection = new SqlConnection(pConnectionString);
                SqlCommand myCommand = new SqlCommand("valtavanSP_GET_LIST_RESOURCE_OPERATION_FOR_CHAIN", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                // SqlDbType.Structured with a TypeName sends the whole DataTable as one table
                // value in a single call, instead of one call per id.
                myCommand.Parameters.Add(new SqlParameter("@ProcRun", SqlDbType.Structured, 0));
                myCommand.Parameters["@ProcRun"].TypeName = "dbo.ProcRunType";//имя типа тбл параметра 
                myCommand.Parameters["@ProcRun"].Value = tableProcRun;//сам объект, тип System.Data.DataTable

                using (myConnection)
                {
                    myConnection.Open();
                    SqlDataReader myReader = myCommand.ExecuteReader();
                    while (myReader.Read())
                    {
                        if (myReader.IsDBNull(0)) { var_NAME_PARAM = "-"; } else { var_NAME_PARAM = myReader.GetString(0); }
                        if (myReader.IsDBNull(1)) { var_UNIT_MEASURE = "-"; } else { var_UNIT_MEASURE = myReader.GetString(1); }
                        stroki = stroki + var_NAME_PARAM + "@" + var_UNIT_MEASURE + "$";
                    }
                    myReader.Close();
                }
                // An empty result stays empty, and a non-empty one loses only the final separator.
                stroki = stroki.TrimEnd('$');
                return stroki;
            }
            catch (SqlException ex)
            {
                string sNum = System.Convert.ToString(tNum);
                throw new ApplicationException("valtavanSP_GET_LIST_RESOURCE_OPERATION_FOR_CHAIN: " + sNum + " error.>>" + ex.Message);
            }
        }
        //Ресурсные параметры применяемые для нагрузки станков - конец   ---------------------------------------------
    }
}
