/*
 * Manages tool records whose sub-tools form a tree. Each main tool's tree is stored in SQL Server
 * as one XML document, and the code reaches the database only through stored procedures.
 * INSERT_TOOL creates the row with a one-node tree. The structural edits each read the whole tree
 * with READ_STRUCTURE_TOOL, change it with LINQ to XML, and write it back whole with
 * UPDATE_STRUCTURE_TOOL. Nodes are vroot elements found by their id attribute, which must be
 * unique within a tree because every lookup uses Single(). New ids come from
 * Cl_CommonFunc.GetIdentifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;

namespace GaldaZa
{

    public class Cl_TOOL_OPERATION
    {
        static public int INSERT_TOOL(string pConnectionString, string	pNAME_TOOL)
        {	
		int return_code = 0;
		ulong ul = Cl_CommonFunc.GetIdentifier(pConnectionString);
	        // Convert.ToInt64 throws OverflowException if the identifier exceeds long.MaxValue,
	        // and this happens before any database work.
	        Int64	m_KOD_GRAPH = Convert.ToInt64 (ul);
            string	m_GRAPH = "";
            string m_Root = "<vroot></vroot>";
		XElement sub_work = XElement.Parse(m_Root);
		sub_work.RemoveAll();
                string	s_KOD = Convert.ToString(m_KOD_GRAPH);
		string Name_node = pNAME_TOOL;
                XAttribute Name = new XAttribute("Name", Name_node);
                XAttribute id = new XAttribute("id", s_KOD);
		sub_work.Add(Name);
		sub_work.Add(id);
                // Example: the name Drill with id 123 serializes as <vroot Name="Drill" id="123"
                // />, which is stored as the whole tree.
                m_GRAPH = sub_work.ToString();
			SqlConnection thisConnection = new SqlConnection(pConnectionString);
			SqlCommand cmdProcess = new SqlCommand("valtavanSP_INSERT_TOOL_OPERATION", thisConnection);
			cmdProcess.CommandType = CommandType.StoredProcedure;

			cmdProcess.Parameters.Add(new SqlParameter("@parID_TOOL", SqlDbType.BigInt, 8));
		    cmdProcess.Parameters["@parID_TOOL"].Value = m_KOD_GRAPH;

			cmdProcess.Parameters.Add(new SqlParameter("@parNAME_TOOL", SqlDbType.VarChar, 500));
		    cmdProcess.Parameters["@parNAME_TOOL"].Value = pNAME_TOOL;

			cmdProcess.Parameters.Add(new SqlParameter("@parSTRUCTURE", SqlDbType.NVarChar, 300000000));
		    cmdProcess.Parameters["@parSTRUCTURE"].Value = m_GRAPH;

			cmdProcess.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

			try
			{
				thisConnection.Open();
				cmdProcess.ExecuteNonQuery();
			}
			catch (System.Data.SqlClient.SqlException ex)
			{
				// Only SqlException is wrapped here; any other exception passes through unchanged.
				// The finally block closes the connection in either case.
				throw new System.ApplicationException("INSERT_OBJECT error. " + ex.Message);
			}
			finally
			{
				thisConnection.Close();
			}

			// Output parameters are filled once ExecuteNonQuery completes, so reading this one
			// after Close works. The cast needs the procedure to have set an int.
			return_code = (int)cmdProcess.Parameters["@parRETURN_COD"].Value;
			return return_code;
        }

        /// <summary>
        /// Returns a fixed prompt entry with id 0 first, then one entry per row, taking the name
        /// from column 0 and the id from column 1. An empty table therefore still yields a one-item
        /// list.
        /// </summary>
        static public List<Cl_RowNameId> ReadRollTool(string pConnectionString)
        {
            int iC = 0;
            try
            {
                iC = 1;
                List<Cl_RowNameId> m_RSI = new List<Cl_RowNameId>();
                Cl_RowNameId RSI = new Cl_RowNameId();
                RSI.propNameObj = "Выбор инструмента";
                RSI.propIdObj = 0;
                m_RSI.Add(RSI);
                SqlConnection thisConnection = new SqlConnection(pConnectionString);
                SqlCommand cmdProcess = new SqlCommand("valtavanSP_Read_Roll_TOOL", thisConnection);
                cmdProcess.CommandType = CommandType.StoredProcedure;

                // The using block disposes the connection, which closes it even if reading throws.
                using (thisConnection)
                {
                thisConnection.Open();
                SqlDataReader myReader = cmdProcess.ExecuteReader();
                while (myReader.Read())
                {
                        RSI = new Cl_RowNameId();
                        RSI.propNameObj  = myReader.GetString(0);
                        // GetString and GetInt64 need non-null values of exactly those types. A
                        // null or mistyped column throws an exception that is not a SqlException,
                        // so the catch below does not wrap it.
                        RSI.propIdObj = myReader.GetInt64(1);
                        m_RSI.Add(RSI);
                }
                myReader.Close();
                }
                return m_RSI;
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
		        String Err_Msg = Convert.ToString(iC);
                throw new System.ApplicationException("ReadRollSubProcessForCombobox: " + Err_Msg + " error.>>" + ex.Message);
            }

        }

        /// <summary>
        /// Appends a new leaf node with a fresh id as the last child of node pID_SELECT_SUB_TOOL,
        /// then saves the tree. It always returns 0. Failures surface as exceptions, for example
        /// InvalidOperationException from Single() when no node, or more than one node, has that
        /// id.
        /// </summary>
        static public int INSERT_SUB_TOOL(string pConnectionString, long pID_MAIN_TOOL, long pID_SELECT_SUB_TOOL, string pNAME_NEW_SUB_TOOL)
        {
            int return_code = 0;
            string xml_graph = "";
            string sID_SELECT_SUB_TOOL = Convert.ToString(pID_SELECT_SUB_TOOL);  // ИД выбранного узла. Выбор куда добавлять.
            ulong ul = Cl_CommonFunc.GetIdentifier(pConnectionString);
            string iul = Convert.ToString(ul);

            string sTOOL = READ_STRUCTURE_TOOL(pConnectionString, pID_MAIN_TOOL); //Сбор всего Графа в кучу

           XElement Root_Node      = XElement.Parse(sTOOL);
            // Ids are compared as strings, so a match needs the exact decimal text that
            // Convert.ToString produces: 42 matches "42" but not "042".
            XElement  Selected_Node = Root_Node.DescendantsAndSelf("vroot").Where(el => (string)el.Attribute("id") == sID_SELECT_SUB_TOOL).Single();

            XElement  New_element = new XElement("vroot",
                new XAttribute("Name", pNAME_NEW_SUB_TOOL),
                new XAttribute("id", iul));
             Selected_Node.Add(New_element);

             xml_graph = Root_Node.ToString();
             UPDATE_STRUCTURE_TOOL(pConnectionString, pID_MAIN_TOOL, xml_graph);
            return return_code;
        }

        /// <summary>
        /// Renames one node in place, keeping its id and children, and saves the tree. It returns 0
        /// when the save succeeds. Any exception is swallowed and turned into -1, because iC is
        /// already 1 before anything can fail.
        /// </summary>
        static public int EDIT_NODE_FROM_GRAPH(string pConnectionString, long pID_MAIN_TOOL, long pID_SUB_TOOL, string NewNAME)
        {
            int iC = 0;
            int return_code = 0;
            try
            {
                string sID_Selected_Node = Convert.ToString(pID_SUB_TOOL);
                iC = 1;
                string xml_structura = READ_STRUCTURE_TOOL(pConnectionString, pID_MAIN_TOOL); //Сбор всего Графа в кучу
                XElement Root_Node = XElement.Parse(xml_structura);
                XElement Selected_Node = Root_Node.DescendantsAndSelf("vroot").Where(el => (string)el.Attribute("id") == sID_Selected_Node).Single();
                // If the node has no Name attribute, this throws NullReferenceException, which the
                // catch below turns into -1.
                Selected_Node.Attribute("Name").Value = NewNAME;

                string m_GRAPH = Root_Node.ToString();
		        UPDATE_STRUCTURE_TOOL(pConnectionString, pID_MAIN_TOOL, m_GRAPH);

            }
            catch (Exception)
            {
		        return_code = -1*iC;
            }
	    return return_code;
        }

        /// <summary>
        /// Fetches one tool's tree from the database and returns it as text, which callers re-parse
        /// with XElement.Parse. Every failure is rethrown as ApplicationException tagged with the
        /// last stage reached: 2 before or during the query, 4 while reading rows, 5 after reading.
        /// </summary>
        static public string READ_STRUCTURE_TOOL(string pConnectionString, long pID_MAIN_TOOL)
        {
            int iC = 1;
            XElement m_GRAPH = null;
            string sGraph = "";
            iC = 2;
            try
            {
                SqlConnection thisConnection = new SqlConnection(pConnectionString);
                SqlCommand cmdProcess = new SqlCommand("valtavanSP_GET_STRUCTURE_TOOL", thisConnection);
                cmdProcess.CommandType = CommandType.StoredProcedure;
                cmdProcess.Parameters.Add(new SqlParameter("@parID_TOOL", SqlDbType.BigInt, 8));
                cmdProcess.Parameters["@parID_TOOL"].Value = pID_MAIN_TOOL;
                using (thisConnection)
                {
                    thisConnection.Open();
                    // SingleRow asks the provider for at most one row. If more rows arrive anyway,
                    // the loop keeps the last element it loaded.
                    SqlDataReader myReader = cmdProcess.ExecuteReader(CommandBehavior.SingleRow);
                    iC = 4;
                    while (myReader.Read())
                    {
                    // A database null becomes a null SqlXml, and CreateReader on it throws; that
                    // failure is reported as stage 4.
                    SqlXml sxml = myReader.GetSqlXml(0);
                    XmlReader rdr = sxml.CreateReader();
                    m_GRAPH = XElement.Load(rdr);
                    }
                    iC = 5;
                    myReader.Close();
                }
                // When the procedure returns no row, m_GRAPH stays null and this line throws,
                // reported as stage 5.
                sGraph = m_GRAPH.ToString();
            }

            catch (Exception ex)
            {
                throw new System.ApplicationException("READ_STRUCTURE_TOOL error. " + Convert.ToString(iC) + " " + ex.Message);
            }

            return sGraph;
        }

        /// <summary>
        /// Replaces one tool's stored tree with the given text. Every structural edit in this class
        /// ends here, and it writes the whole document each time.
        /// </summary>
        static public void UPDATE_STRUCTURE_TOOL(string rConnectionString, Int64 KOD_GRAPH, string GRAPH_OBJECT)
        {
        SqlConnection thisConnection = new SqlConnection(rConnectionString);
        SqlCommand cmdProcess = new SqlCommand("valtavanSP_UPDATE_STRUCTURE_TOOL_OPERATION", thisConnection);
        cmdProcess.CommandType = CommandType.StoredProcedure;

        cmdProcess.Parameters.Add(new SqlParameter("@parID_TOOL", SqlDbType.BigInt, 8));
        cmdProcess.Parameters["@parID_TOOL"].Value = KOD_GRAPH;

        cmdProcess.Parameters.Add(new SqlParameter("@parSTRUCTURE", SqlDbType.NVarChar, 300000000));
        cmdProcess.Parameters["@parSTRUCTURE"].Value = GRAPH_OBJECT;

        try
        {
            thisConnection.Open();
            cmdProcess.ExecuteNonQuery();
        }
        catch (System.Data.SqlClient.SqlException ex)
        {
            // Only SqlException is wrapped here; the finally block closes the connection either
            // way.
            throw new System.ApplicationException("UPDATE_STRUCTURE_TOOL error." + ex.Message);
        }
        finally
        {
            thisConnection.Close();
        }
        }

        /// <summary>
        /// Removes a node together with its whole subtree and saves the tree. It then calls
        /// DELETE_TOOL_with_SUB_ID for every removed node id, including the removed node itself.
        /// Any exception yields -1. Because the tree is saved before the row deletions, a failure
        /// during those deletions leaves the tree already changed.
        /// </summary>
        static public Int64 DELETE_SUB_TOOL_FROM_GRAPH(string pConnectionString, long pID_MAIN_TOOL, long pID_SUB_TOOL)  //Удаление  вложенного инструмента из графа
        {
            Int64 return_code = 0;
            int iC = 0;
            try
            {
                string sID_Selected_Node = Convert.ToString(pID_SUB_TOOL);
                iC = 1;
                string str_xml = READ_STRUCTURE_TOOL(pConnectionString, pID_MAIN_TOOL); //Сбор всего Графа в кучу
                XElement Root = XElement.Parse(str_xml);
                XElement UpDel_Node = Root.DescendantsAndSelf("vroot").Where(el => (string)el.Attribute("id") == sID_Selected_Node).Single();

                // The query is lazy but still works after Remove(), because a detached element
                // keeps its own descendants. Example: removing B from A(B(C,D)) yields B, C, D in
                // that order.
                IEnumerable<XElement> DelItemsChild = UpDel_Node.DescendantsAndSelf("vroot").Select(delEl => delEl);

                string del_ID = "";
                Int64 prm_del_ID;

                 // The root has no parent, so removing it throws InvalidOperationException. The
                 // root therefore cannot be deleted this way: the call returns -1 with nothing
                 // saved or deleted.
                 UpDel_Node.Remove();
                string m_GRAPH = Root.ToString();
                UPDATE_STRUCTURE_TOOL(pConnectionString, pID_MAIN_TOOL, m_GRAPH);
                foreach (XElement index in DelItemsChild)
                {
                    del_ID = index.Attribute("id").Value;  //ИД удаляемой подъинструкции.
                    // A non-numeric id makes Convert.ToInt64 throw, which stops the remaining
                    // deletions and returns -1.
                    prm_del_ID = Convert.ToInt64(del_ID);
                    DELETE_TOOL_with_SUB_ID(pConnectionString, prm_del_ID);
                 }
            }
            catch (Exception)
            {
                return_code = -1 * iC;
            }
            return return_code;
        }

        /// <summary>
        /// Copies a subtree from one tree, possibly the same tree, under node pID_SUB_TOOL of tool
        /// pID_MAIN_TOOL. pCOPY_TOOL has the form sourceToolId=sourceNodeId; for example, 1001=1005
        /// copies node 1005 of tool 1001. Always returns 0. Errors propagate, for example
        /// IndexOutOfRangeException when there is no '='.
        /// </summary>
        static public int PAST_TOOL(string pConnectionString, long pID_MAIN_TOOL, long pID_SUB_TOOL, string pCOPY_TOOL)
        {
            int return_code = 0;
            string[] ss = pCOPY_TOOL.Split(new char[] { '=' });
            string s_MAIN_TOOL = ss[0];
            Int64 iK_MAIN_TOOL = Convert.ToInt64(s_MAIN_TOOL);  //Код Графа для вставки
            string past_ID_SUB_TOOL  = ss[1];
            string str_xml = READ_STRUCTURE_TOOL(pConnectionString, iK_MAIN_TOOL); //Вытаскиваем из БД XML
            XElement xRoot = XElement.Parse(str_xml);
            XElement PastedNode = xRoot.DescendantsAndSelf("vroot").Where(elPast => (string)elPast.Attribute("id") == past_ID_SUB_TOOL).Single();  //Здесь хранится нужный Фрагмент.

            // The XElement copy constructor makes a deep, parentless copy, so the id changes below
            // never touch xRoot.
            XElement elPasted = new XElement(PastedNode);   //Делать буфер обмена - создание нового объекта элемента

            IEnumerable<XElement> newItemsFromPastNodeX = elPasted.DescendantsAndSelf("vroot").Select(itemFromAllNodePast => itemFromAllNodePast);

            //Генерация новых корректных кодов для вставки
            foreach (XElement item_x in newItemsFromPastNodeX)
            {
                // Makes one GetIdentifier call per copied node. The fresh ids keep every id in the
                // target tree unique, as the Single() lookups require, even when pasting back into
                // the source tree.
                ulong ul = Cl_CommonFunc.GetIdentifier(pConnectionString);
                string iul = Convert.ToString(ul);
                item_x.Attribute("id").Value = iul;
            }
            // The target tree is read anew from the database, so the copy is added to that tree
            // and not to xRoot.
            string str_xml_SAVE = READ_STRUCTURE_TOOL(pConnectionString, pID_MAIN_TOOL); //Вытаскиваем из БД XML
            XElement xRoot_SAVE = XElement.Parse(str_xml_SAVE);
            string s_ID_SUB_TOOL = Convert.ToString(pID_SUB_TOOL);  //КуДа вставляем

            XElement Selected_Node = xRoot_SAVE.DescendantsAndSelf("vroot").Where(el => (string)el.Attribute("id") == s_ID_SUB_TOOL).Single();  //Выбор узла для вставки, куда передаём буфер обмена

            Selected_Node.Add(elPasted);  //Собственно вставка
            string m_GRAPH = xRoot_SAVE.ToString();
            UPDATE_STRUCTURE_TOOL(pConnectionString, pID_MAIN_TOOL, m_GRAPH); //Сохраняем в БД XML
            return return_code;
           
        }
        /// <summary>
        /// Calls the delete procedure for one tool id without reading or changing any tree. Only
        /// SqlException is wrapped.
        /// </summary>
        static public void DELETE_TOOL_FOR_ID(string pConnectionString, long pID_TOOL)  //Удаление  вложенного инструмента из таблицы БД
        {
            SqlConnection thisConnection = new SqlConnection(pConnectionString);
            SqlCommand cmdProcess = new SqlCommand("valtavanSP_DELETE_TOOL_FOR_ID", thisConnection);
            cmdProcess.CommandType = CommandType.StoredProcedure;

            cmdProcess.Parameters.Add(new SqlParameter("@parID_TOOL", SqlDbType.BigInt, 8));
            cmdProcess.Parameters["@parID_TOOL"].Value = pID_TOOL;

            try
            {
                thisConnection.Open();
                cmdProcess.ExecuteNonQuery();
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                throw new System.ApplicationException("DELETE_TOOL_FOR_ID error. " + ex.Message);
            }
            finally
            {
                thisConnection.Close();
            }

        }
        /// <summary>
        /// DELETE_SUB_TOOL_FROM_GRAPH calls this once for each node id it removed from a tree.
        /// </summary>
        static public void DELETE_TOOL_with_SUB_ID(string pConnectionString, Int64 pID_TOOL)  //Удаление  вложенного инструмента из таблицы БД
        {
            SqlConnection thisConnection = new SqlConnection(pConnectionString);
            SqlCommand cmdProcess = new SqlCommand("valtavanSP_DELETE_TOOL_with_SUB_ID", thisConnection);
            cmdProcess.CommandType = CommandType.StoredProcedure;

            cmdProcess.Parameters.Add(new SqlParameter("@parID_TOOL", SqlDbType.BigInt, 8));
            cmdProcess.Parameters["@parID_TOOL"].Value = pID_TOOL;

            try
            {
                thisConnection.Open();
                cmdProcess.ExecuteNonQuery();
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                throw new System.ApplicationException("DELETE_OBJECT_with_SUB_ID error. " + ex.Message);
            }
            finally
            {
                thisConnection.Close();
            }
        }

        /// <summary>
        /// Renames a tool with two writes: first the name column through UPDATE_NAME_TOOL, then the
        /// root node's Name, found by using pID_MAIN_TOOL as its id. Returns 0 on success, -1 if
        /// the first write fails, and -2 if reading or saving the tree fails. On -2 the name column
        /// has already changed.
        /// </summary>
        static public int RENAME_MAIN_TOOL(string pConnectionString, long pID_MAIN_TOOL, string NewNAME)  //Переименовать корневой элемент графа
        {
            int iC = 0;
            int return_code = 0;
            try
            {
                string sID_Main_Node = Convert.ToString(pID_MAIN_TOOL);
                iC = 1;

                // The procedure's return code is discarded here; only an exception changes the
                // result.
                UPDATE_NAME_TOOL(pConnectionString, pID_MAIN_TOOL, NewNAME); // Обновляем имя операции
                iC = 2;
                string xml_structura = READ_STRUCTURE_TOOL(pConnectionString, pID_MAIN_TOOL); //Сбор всего Графа в кучу
                XElement Root_Node = XElement.Parse(xml_structura);
                XElement Selected_Node = Root_Node.DescendantsAndSelf("vroot").Where(el => (string)el.Attribute("id") == sID_Main_Node).Single();
                Selected_Node.Attribute("Name").Value = NewNAME;

                string m_GRAPH = Root_Node.ToString();
                UPDATE_STRUCTURE_TOOL(pConnectionString, pID_MAIN_TOOL, m_GRAPH);
            }
            catch (Exception)
            {
                return_code = -1 * iC;
            }
            return return_code;
        }
        /// <summary>
        /// Sets a tool's name through the procedure and returns its output code. It leaves the tree
        /// untouched, which is why RENAME_MAIN_TOOL follows it with a tree update.
        /// </summary>
        static public int UPDATE_NAME_TOOL(string	pConnectionString, long	pID_MAIN_TOOL, string	pNAME_TOOL)
        {	int return_code = 0;

		SqlConnection thisConnection = new SqlConnection(pConnectionString);
		SqlCommand cmdProcess = new SqlCommand("valtavanSP_UPDATE_NAME_TOOL_OPERATION", thisConnection );
		cmdProcess.CommandType = CommandType.StoredProcedure;

			cmdProcess.Parameters.Add(new SqlParameter("@parID_TOOL", SqlDbType.BigInt, 8));
		    cmdProcess.Parameters["@parID_TOOL"].Value = pID_MAIN_TOOL;

			cmdProcess.Parameters.Add(new SqlParameter("@parNAME", SqlDbType.VarChar, 500));
		    cmdProcess.Parameters["@parNAME"].Value = pNAME_TOOL;

			cmdProcess.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));
			try
			{
				thisConnection.Open();
				cmdProcess.ExecuteNonQuery();
			}
			catch (System.Data.SqlClient.SqlException ex)
			{
				throw new System.ApplicationException("valtavanSP_UPDATE_NAME_TOOL_OPERATION error. " + ex.Message);
			}
			finally
			{
				thisConnection.Close();
			}
			return_code = (int)cmdProcess.Parameters["@parRETURN_COD"].Value;
            return return_code;
        }

        /// <summary>
        /// Links tool pID_TOOL of tree pID_MAIN_TOOL to operation pID_BO under the given name, and
        /// returns the procedure's output code.
        /// </summary>
        static public int WRITE_TOOL_FOR_OPERATION(string pConnectionString, long pID_BO, long pID_MAIN_TOOL, long pID_TOOL, string pNAME_TOOL)	
                {
			int return_code = 0;
			SqlConnection thisConnection = new SqlConnection(pConnectionString);
			SqlCommand cmdProcess = new SqlCommand("valtavanSP_WRITE_TOOL_FOR_OPERATION", thisConnection);
			cmdProcess.CommandType = CommandType.StoredProcedure;

			cmdProcess.Parameters.Add(new SqlParameter("@parID_OPERATION", SqlDbType.BigInt, 8));
		    cmdProcess.Parameters["@parID_OPERATION"].Value = pID_BO;//Код операции BO

			cmdProcess.Parameters.Add(new SqlParameter("@parID_MAIN_TOOL", SqlDbType.BigInt, 8));
		    cmdProcess.Parameters["@parID_MAIN_TOOL"].Value = pID_MAIN_TOOL;//ID графа массового

			cmdProcess.Parameters.Add(new SqlParameter("@parID_TOOL", SqlDbType.BigInt, 8));
		    cmdProcess.Parameters["@parID_TOOL"].Value = pID_TOOL;//ID операции графа массового
 			cmdProcess.Parameters.Add(new SqlParameter("@parNAME_TOOL", SqlDbType.VarChar, 500));
		    // Trim removes leading and trailing whitespace before the name is stored. A null name
		    // throws NullReferenceException here, before the connection opens.
		    cmdProcess.Parameters["@parNAME_TOOL"].Value = pNAME_TOOL.Trim();

			cmdProcess.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

			try
			{
				thisConnection.Open();
				cmdProcess.ExecuteNonQuery();
			}
			catch (System.Data.SqlClient.SqlException ex)
			{
				throw new System.ApplicationException("WRITE_TOOL_FOR_OPERATION error. " + ex.Message);
			}
			finally
			{
				thisConnection.Close();
			}
			return_code = (int)cmdProcess.Parameters["@parRETURN_COD"].Value;
            return return_code;
       }

        /// <summary>
        /// Returns the tool name linked to an operation and never throws on SQL errors. A database
        /// null gives a fixed placeholder text and no row gives the empty string. A SqlException
        /// gives "Error -1" when opening or executing failed, and "Error -2" when reading failed.
        /// </summary>
        static public string TAKE_TOOL_FOR_OPERATION(string pConnectionString, long pID_BO)
        {int iC = 0;
         string uNAME_TOOL = "";
         SqlConnection thisConnection = new SqlConnection(pConnectionString);
         SqlCommand cmdProcess = new SqlCommand("valtavanSP_TAKE_TOOL_FOR_OPERATION", thisConnection);
         cmdProcess.CommandType = CommandType.StoredProcedure;

         cmdProcess.Parameters.Add(new SqlParameter("@parID_OPERATION", SqlDbType.BigInt, 8));
         cmdProcess.Parameters["@parID_OPERATION"].Value = pID_BO;

         try
            {
            iC = 1;
            thisConnection.Open();
            SqlDataReader myReader = cmdProcess.ExecuteReader(CommandBehavior.SingleRow);
            while (myReader.Read())
        	{
                iC = 2;
                if (myReader.IsDBNull(0))
                            {
                    uNAME_TOOL = "Не выбран";
		    } else
		    {
			uNAME_TOOL = myReader.GetString(0);
		    }
            }
            myReader.Close();
            }
            catch (System.Data.SqlClient.SqlException)
		{
		uNAME_TOOL = "Error " + Convert.ToString(-1*iC);
		}
		finally
		{
		thisConnection.Close();
		}
		return uNAME_TOOL;
        }


    }
}
