/*
 * Fills a web TreeView with the saved structure of one tool. A stored procedure returns the tool's
 * structure as XML, and each element is added recursively as a tree node below a single top node
 * with a fixed label. The constructor records the tree, connection string and tool id, after which
 * ReadRoot_To_TreeView reads the XML and hands it to AddChildren.
 */
using System;
using System.Xml;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Data.SqlTypes;

namespace GaldaZa
{
	public class Cl_STRUCTURE_TOOL
	{
		private Int64 ID_TOOL;
		private string connectionString;
		private System.Web.UI.WebControls.TreeView treeView1;

		/// <summary>
		/// The stored tree view is the caller's own control, so the nodes added later appear there;
		/// reading waits for ReadRoot_To_TreeView.
		/// </summary>
		public Cl_STRUCTURE_TOOL(ref System.Web.UI.WebControls.TreeView TreeViewFormy, string connectionString, Int64 pID_TOOL)
		{
			this.connectionString = connectionString;
			this.treeView1 = TreeViewFormy;
			this.ID_TOOL = pID_TOOL;
		}

		/// <summary>
		/// For an XML element, adds a tree node under pNode with text " - " plus its Name attribute
		/// and value equal to its id attribute, both empty if that attribute is missing. Any other
		/// node kind, such as text or a comment, adds no tree node.
		/// </summary>
		private void AddChildren(XmlNode xnod, System.Web.UI.WebControls.TreeNode pNode)
		{
			String attrVal_id = "";
			String attrVal_name = "";
			String strTreeName = "";

			System.Web.UI.WebControls.TreeNode objTreeNode = null;

			String NodeType = xnod.NodeType.ToString();
			String NodeName = xnod.Name;

			if (xnod.NodeType == XmlNodeType.Element)
			{
				XmlNamedNodeMap attrCollection = xnod.Attributes;

				for (int i = 0; i < attrCollection.Count; i++)
				{
					string attrNam = attrCollection.Item(i).Name;
					string attrVal = attrCollection.Item(i).Value;
					if (attrNam == "id") attrVal_id = attrVal;

					if (attrNam == "Name") attrVal_name = " - " + attrVal;
				}

				strTreeName = attrVal_name;
				objTreeNode = new System.Web.UI.WebControls.TreeNode(strTreeName);
				objTreeNode.ImageUrl = "~/PictureSBM/gear.png";
				objTreeNode.Value = attrVal_id;

				pNode.ChildNodes.Add(objTreeNode);
			}

			if (xnod.HasChildNodes)
			{
				// Walking the children in document order under the node just added makes the tree
				// follow the XML's nesting.
				for (XmlNode xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
				{
					//Add the node and recurse
					AddChildren(xnodWorking, objTreeNode);
				}
			}
		}

		//Чтение записи с сохраненной структурой по ID-записи
		public void ReadRoot_To_TreeView()
		{
			// Requests one row and treats its first column as XML; when no row is returned, the
			// tree keeps its current nodes. A new top node is appended on every call, and nothing
			// is cleared first. Exceptions are rethrown unchanged.
			try
			{
				SqlConnection myConnection1 = new SqlConnection(connectionString);
				SqlCommand myCommand1 = new SqlCommand("valtavanSP_GET_STRUCTURE_TOOL", myConnection1);
				myCommand1.CommandType = CommandType.StoredProcedure;

				myCommand1.Parameters.Add(new SqlParameter("@parID_TOOL", SqlDbType.BigInt, 8));
				myCommand1.Parameters["@parID_TOOL"].Value = ID_TOOL;
				using (SqlConnection con = myConnection1)
				{
					con.Open();

					SqlDataReader reader = myCommand1.ExecuteReader(CommandBehavior.SingleRow);
					while (reader.Read())
					{
						SqlXml nisXml = reader.GetSqlXml(0);
						XmlReader xmlrdr = nisXml.CreateReader();
						XmlDocument myDoc = new XmlDocument();
						myDoc.Load(xmlrdr);
						XmlNode rootNod = myDoc.DocumentElement;

						System.Web.UI.WebControls.TreeNode objTreeNode1 = new System.Web.UI.WebControls.TreeNode("Структура инструмента");
						treeView1.Nodes.Add(objTreeNode1);
						AddChildren(rootNod, objTreeNode1);

						xmlrdr.Close();
					}
					reader.Close();
				}
			}
			catch (Exception )
			{
				throw;
			}
		}

	}
}
