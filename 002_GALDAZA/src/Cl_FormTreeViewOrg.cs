/*
 * Builds a Windows Forms TreeView from an XML string describing an organisation.
 * ReadInformObject_To_Treevie parses the string, converts it to an XmlDocument, clears the control
 * and adds a fixed root node. AddChildren then recursively adds one node per XML element, with an
 * image index and an integer Tag. Errors end up in a message box instead of being thrown to the
 * caller.
 */
using System;

using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;

using System.Data.SqlClient;
using System.Data.SqlTypes;

using System.Drawing;


namespace GaldaZa
{
    public class Cl_FormTreeViewOrg
    {
        private TreeView treeView1;
       

        public Cl_FormTreeViewOrg( ref TreeView TreeViewFormy)
        {
            //treeView1 - локальная
            //TreeViewFormy - ссылочная
            this.treeView1 = TreeViewFormy;            
        }

        /// <summary>
        /// Recursive walk: each element becomes a node under pNode, and its children are added
        /// under that new node.
        /// </summary>
        private void AddChildren(XmlNode xnod, TreeNode pNode)
        {

            string atrid = "";
            string atrname = "";
            string atrTypeName = "";
            string FIO_CHIEF = "";
            int k = 0;
            TreeNode childNode = null;

            string type; type = xnod.NodeType.ToString();

            XmlNode childxNode;

            string name; name = xnod.Name;

            if (xnod.NodeType == XmlNodeType.Element)
            {
                int i;
                XmlNamedNodeMap mapAtr;
                mapAtr = xnod.Attributes;

                for (i = 0; i < mapAtr.Count; i++)
                {
                    string atrName; string atrValue;
                    atrName = mapAtr.Item(i).Name;
                    atrValue = mapAtr.Item(i).Value;

                    if (atrName == "id") { atrid = atrValue; }
                    if (atrName == "Name") { atrname = atrValue; }
                    if (atrName == "type") { atrTypeName = atrValue; }
                }

                // Only vroot elements get a caption and an image index: org 0, unit 2, post 3.
                // Anything else has empty text and index 0.
                if (name == "vroot")
                {
                    FIO_CHIEF = atrname;
                    k = 0;
                    if (atrTypeName == "org") { k = 0; }
                    if (atrTypeName == "post") { k = 3; }
                    if (atrTypeName == "unit") { k = 2; }
                }

                // The same index serves as both the normal and the selected image, so selecting a
                // node does not change its icon. Index-0 nodes, including non-vroot elements, also
                // get a tinted background.
                childNode = new TreeNode(FIO_CHIEF, k, k);
                
                if ( k == 0 ) { childNode.BackColor = Color.FromArgb(255, 255, 229, 215); }
                               

                // Tag holds the id as an int. A missing id gives Convert.ToInt32("") and a
                // FormatException, and an id beyond the Int32 range gives an OverflowException;
                // either one ends up in the caller's message box.
                childNode.Tag = Convert.ToInt32(atrid);
                pNode.Nodes.Add(childNode);

                childNode.Nodes.Clear();

            }
            if (xnod.HasChildNodes)
            {

                for (childxNode = xnod.FirstChild; childxNode != null; childxNode = childxNode.NextSibling)
                {
                    AddChildren(childxNode, childNode);
                }
            }
      }

        public void ReadInformObject_To_Treevie(  string XML_PLAN_OBJECT)
        {
            int a = 0;  
            XElement xel = null;
                       
            
            try
            {
                a = 1;

                xel = XElement.Parse(XML_PLAN_OBJECT);
                // Reading Name first makes a root without that attribute fail with
                // NullReferenceException before the tree is touched.
                string rootname = xel.Attribute("Name").Value;

                // The XElement goes through an XDocument so that its reader can load an
                // XmlDocument, whose XmlNode API is what AddChildren walks.
                XDocument xDoc = new XDocument();
                xDoc.Add(xel);

                XmlDocument doc = new XmlDocument();

                 doc.Load(xDoc.CreateReader());
    
                XmlNode node = doc.DocumentElement;


                // BeginUpdate/EndUpdate suppress redraws while nodes are added, and Clear makes
                // each call replace the previous tree.
                treeView1.BeginUpdate();
                treeView1.Nodes.Clear();

                TreeNode rootNode = new TreeNode("Организационно-штатная структура", 4, 4);
                treeView1.Nodes.Add(rootNode);
                AddChildren(node, rootNode);
                treeView1.Nodes[0].Collapse();
                treeView1.EndUpdate();

                // Selects the node built from the XML root. AddChildren always adds it, because
                // the document element is an element.
                treeView1.SelectedNode = treeView1.Nodes[0].Nodes[0];
            }
            catch (Exception ex)
            {
                // a is already 1 inside the try, so the text reads "Err
                // ReadInformObject_To_Treevie - 1  <message>"; the exception is not rethrown.
                MessageBox.Show("Err ReadInformObject_To_Treevie - " + Convert.ToString(a) + "  " + ex.Message);
            }
        }//eof
    }
}
