/*
 * Two static methods edit the graph stored as XML in the database. Each loads graph 1 through the
 * stored procedure, finds the element whose id attribute matches the given id, changes the tree in
 * memory and writes the whole serialized XML back under key 1 via
 * ClWriteRootClass.WriteGraphInput. Renaming sets the Name attribute, while deletion removes the
 * element and then calls DELETE_GRAPH_ELEMENT for each vroot element beneath it. Both return 0 on
 * success, or the stage code held in iErr when a SqlException is caught.
 */
using GaldaZa;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace GaldaZa
{
    public partial class WriteBD
    {
        public static long UPDATE_NODE_TO_GRAPH(string pConnectionString, string sCompositParam)
        {
            int iErr = 0;
            long iRes = 0;
            XElement gml = null;
            // The parameter packs the new name and the node id separated by the U+0001 character,
            // so "Alpha\x001" followed by "42" yields name "Alpha" and id "42"; a string without
            // the separator throws here, outside the try block.
            string[] Words = sCompositParam.Split('\x001');
            string NewNameNode = Words[0];
            string ID_Selected_Node = Words[1];
            // iErr records progress for the catch block: 1 before the query runs, 2 once the
            // reader is open, 5 after the XML is read, so a failure in Open returns 1.
            iErr = 1;
            try
            {
                SqlConnection norradexConn = new SqlConnection(pConnectionString);
                SqlCommand getGraphCommand = new SqlCommand("valtavanSP_GET_GRAPH_INPUT", norradexConn);
                getGraphCommand.CommandType = CommandType.StoredProcedure;
                getGraphCommand.Parameters.Add(new SqlParameter("@parKOD_GRAPH", SqlDbType.BigInt, 8));
                getGraphCommand.Parameters["@parKOD_GRAPH"].Value = 1;
                using (norradexConn)
                {
                    norradexConn.Open();
                    SqlDataReader rdr = getGraphCommand.ExecuteReader(CommandBehavior.SingleRow);
                    iErr = 2;
                    // SingleRow limits the result to one row; if no row comes back, gml stays null
                    // and the query below throws a NullReferenceException, which the catch does
                    // not handle.
                    while (rdr.Read())
                    {
                        SqlXml XmlGraphInput = rdr.GetSqlXml(0);
                        XmlReader xmlGraphInput = XmlGraphInput.CreateReader();
                        gml = XElement.Load(xmlGraphInput);
                    }
                    iErr = 5;
                    rdr.Close();
                }
                // Elements without an id cast to null and never match; Single throws unless
                // exactly one element, possibly the root, has the id.
                XElement currentNode =
    (from el in gml.DescendantsAndSelf()
    where (string)el.Attribute("id") == ID_Selected_Node
    select el).Single();
                currentNode.Attribute("Name").Value = NewNameNode;
                string sXmlForBD = gml.ToString();
                long pKOD_GRAPH_NEW = 1;
                // The full serialized graph replaces the stored XML for key 1.
                ClWriteRootClass.WriteGraphInput(pConnectionString, pKOD_GRAPH_NEW, sXmlForBD);
                return iRes;
            }
            catch (System.Data.SqlClient.SqlException e)
            {
                // Only SqlException is caught; its return value is the stage number, for example 2
                // when reading fails.
                iRes = (uint)iErr;
                return iRes;
            }
        }
        public static long DELETE_NODE_FROM_GRAPH(string pConnectionString, string ID_Selected_Node)
        {
            int iErr = 0;
            long iRes = 0;
            XElement gml = null;
            iErr = 1;
            try
            {
                SqlConnection norradexConn = new SqlConnection(pConnectionString);
                SqlCommand getGraphCommand = new SqlCommand("valtavanSP_GET_GRAPH_INPUT", norradexConn);
                getGraphCommand.CommandType = CommandType.StoredProcedure;
                getGraphCommand.Parameters.Add(new SqlParameter("@parKOD_GRAPH", SqlDbType.BigInt, 8));
                getGraphCommand.Parameters["@parKOD_GRAPH"].Value = 1;
                using (norradexConn)
                {
                    norradexConn.Open();
                    SqlDataReader rdr = getGraphCommand.ExecuteReader(CommandBehavior.SingleRow);
                    iErr = 2;
                    while (rdr.Read())
                    {
                        SqlXml XmlGraphInput = rdr.GetSqlXml(0);
                        XmlReader xmlGraphInput = XmlGraphInput.CreateReader();
                        gml = XElement.Load(xmlGraphInput);
                    }
                    iErr = 5;
                    rdr.Close();
                }
                XElement currentNode =
                    (from el in gml.DescendantsAndSelf()
                    where (string)el.Attribute("id") == ID_Selected_Node
                    select el).Single();
                // This query is lazy and runs in the loop after Remove; the detached node keeps
                // its subtree, so the vroot descendants are still found.
                IEnumerable<XElement> elements_to_delete =
                    from delEl in currentNode.Descendants("vroot")
                    select delEl;
                currentNode.Remove();
                string sXmlForBD = gml.ToString();
                long pKOD_GRAPH_NEW = 1;
                ClWriteRootClass.WriteGraphInput(pConnectionString, pKOD_GRAPH_NEW, sXmlForBD);
                // The child elements are handled only after the pruned XML has been saved.
                foreach (var el in elements_to_delete)
                {
                    string ID_del_Node = el.Attribute("id").Value;
                    // A vroot id that is not numeric makes Convert.ToInt64 throw a
                    // FormatException.
                    long idel = Convert.ToInt64(ID_del_Node);
                    DELETE_GRAPH_ELEMENT(pConnectionString, idel);
                }
                return iRes;
            }
            catch (System.Data.SqlClient.SqlException e)
            {
                iRes = (uint)iErr;
                return iRes;
            }
        }
    }
}
