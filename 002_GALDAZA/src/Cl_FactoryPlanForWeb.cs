/*
 * Fills an ASP.NET TreeView with an organisation tree built from XML that a stored procedure
 * returns. ReadRoot_To_TreeView fetches one XML value with @parID_ORG fixed at 1 and loads it into
 * an XmlDocument. It then adds a fixed root node and hands the document element to AddChildren,
 * which walks the XML recursively and mirrors each element as a TreeNode under its parent's node.
 * Post elements also trigger a Cl_MODEL_AUXILIARY call per node. The constructor sets the control
 * and the connection string once, and both methods use them.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Xml;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;




namespace GaldaZa
{
    public class Cl_FactoryPlanForWeb
    {
        private string connectionString;
        private TreeView treeView1;

        /// <summary>
        /// The stored field points at the same control object the caller passed, so nodes added
        /// later appear in the caller's TreeView.
        /// </summary>
        public Cl_FactoryPlanForWeb(ref TreeView TreeViewFormy, string connectionString)
        {
            this.connectionString = connectionString;
            this.treeView1 = TreeViewFormy;
        }

        /// <summary>
        /// Creates a node only for an XML element, then recurses into each child with that node as
        /// the parent, so the tree's nesting follows the element nesting.
        /// </summary>
        private void AddChildren(XmlNode xnod, TreeNode pNode)
        {

            string atrid = "";
            string atrname = "";
            string atrTypeName = "";
            string FIO_CHIEF = "";
            int k = 0;
            TreeNode lNode = null;


            string type;
            type = xnod.NodeType.ToString();
            XmlNode childxNode;
            string name;
            name = xnod.Name;
            if (xnod.NodeType == XmlNodeType.Element)
            {
                int i;
                XmlNamedNodeMap mapAtr;
                mapAtr = xnod.Attributes;
                // Only id, Name and type are picked up; all other attributes are ignored. Name is
                // stored with a " - " prefix, so Name="X" becomes the caption " - X".
                for (i = 0; i < mapAtr.Count; i++)
                {
                    string atrName;
                    string atrValue;
                    atrName = mapAtr.Item(i).Name;
                    atrValue = mapAtr.Item(i).Value;
                    if (atrName == "id")
                    {
                        atrid = atrValue;
                    }
                    if (atrName == "Name")
                    {
                        atrname = " - " + atrValue;
                    }
                    if (atrName == "type")
                    {
                        atrTypeName = atrValue;
                    }
                }
                // Caption and image are set only for elements named vroot. Any other element gets
                // an empty caption and k 0, so it shows the GRAPH_ORG image.
                if (name == "vroot")
                {
                    FIO_CHIEF = atrname;
                    k = 0;
                    if (atrTypeName == "org")
                    {
                        k = 0;
                    }
                    if (atrTypeName == "unit")
                    {
                        k = 1;
                    }
                    // For a post, the id must parse as Int64, so an empty id throws
                    // FormatException and ends the whole fill. The count from
                    // GET_COUNT_NUMBER_VACANCY_POST is appended: Name X with count 3 shows " - X
                    // (3)".
                    if (atrTypeName == "post")
                    {
                        k = 2;
                        long GKOD_POST_GP;
                        int COUNT_NUMBER_VACANCY_POST;

                        GKOD_POST_GP = Convert.ToInt64(atrid);
                        COUNT_NUMBER_VACANCY_POST = Cl_MODEL_AUXILIARY.GET_COUNT_NUMBER_VACANCY_POST(connectionString, GKOD_POST_GP);
                        string colvo_vacant;
                        colvo_vacant = Convert.ToString(COUNT_NUMBER_VACANCY_POST);
                        FIO_CHIEF = FIO_CHIEF + " (" + colvo_vacant + ")";
                    }
                }
                lNode = new TreeNode(FIO_CHIEF);
                if (k == 0)
                {
                    lNode.ImageUrl = "~/PictureSBM/GRAPH_ORG.png";
                }
                if (k == 1)
                {
                    lNode.ImageUrl = "~/PictureSBM/ADMIN.png";
                }
                if (k == 2)
                {
                    lNode.ImageUrl = "~/PictureSBM/FA_MYCOM.png";
                }

                // Value packs type and id as "type=id", for example "post=42"; an element without
                // a type attribute gives "=42".
                lNode.Value = atrTypeName + "=" + atrid;
                pNode.ChildNodes.Add(lNode);
            }
            if (xnod.HasChildNodes)
            {
                for (childxNode = xnod.FirstChild; childxNode != null; childxNode = childxNode.NextSibling)
                {
                    AddChildren(childxNode, lNode);
                }
            }
        }

        
        public void ReadRoot_To_TreeView()
        {
            try
            {
                SqlConnection objConnection;
                objConnection = new SqlConnection(connectionString);
                SqlCommand odCommand;
                odCommand = new SqlCommand("valtavanSP_GET_PLAN_ORGANIZATION", objConnection);
                odCommand.CommandType = CommandType.StoredProcedure;
                odCommand.Parameters.Add(new SqlParameter("@parID_ORG", SqlDbType.BigInt, 8));        
               // The organisation id is always 1; the method has no parameter to change it.
               odCommand.Parameters["@parID_ORG"].Value = 1; 

                using (objConnection)
                {
                    objConnection.Open();

                    // Load the SqlXml object from the database.
                    SqlDataReader reader;                    
                    // SingleRow limits the result to at most one row, and only its first column is
                    // read as XML. With no row, nothing is added to the tree.
                    reader = odCommand.ExecuteReader(CommandBehavior.SingleRow);
                    while (reader.Read())
                    {
                        SqlXml originalXmlData;
                        originalXmlData = reader.GetSqlXml(0);

                        XmlReader xr;
                        xr = originalXmlData.CreateReader();
                        XmlDocument doc;
                        doc = new XmlDocument();
                        doc.Load(xr);
                        XmlNode node;
                        node = doc.DocumentElement;
                        TreeNode rootNode;
                        rootNode = new TreeNode("Организационно-штатная структура");
                        // A new root node is appended on every call without clearing existing
                        // nodes, so calling twice shows the tree twice.
                        treeView1.Nodes.Add(rootNode);
                        AddChildren(node, rootNode);
                        xr.Close();
                    }
                    reader.Close();
                }
            }
            catch (Exception)
            {
                // Rethrows the same exception unchanged, keeping its stack trace.
                throw;
            }


        }


    }
}
