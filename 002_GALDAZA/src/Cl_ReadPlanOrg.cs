/*
 * Fills a WinForms TreeView with the organization structure that a stored procedure returns as one
 * XML value for a given root id. The public method loads that XML into an XmlDocument, clears the
 * tree and adds a fixed top node. It then calls AddChildren, which walks the XML recursively and
 * mirrors each element as a tree node under the node made for its parent. The tree and connection
 * string are fixed at construction. Errors are shown in a message box with a step number rather
 * than thrown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.CodeDom.Compiler;

namespace GaldaZa
    {
    public class Cl_ReadPlanOrg
        {
        // Строка связи с базой данных
        private readonly string connectionString;
        private TreeView treeView1;

        #region *** CONSTRUCTOR ***
        /// <summary>
        /// ref only lets the caller pass its variable; the constructor stores the reference, so
        /// later calls change that same control.
        /// </summary>
        public Cl_ReadPlanOrg(ref TreeView  TreeViewFormy, string connectionString)
            {
            this.connectionString = connectionString;
            treeView1 = TreeViewFormy;
            }
        #endregion

        /// <summary>
        /// Each element node gets a tree node whose Tag is the element's id attribute. The
        /// recursion passes that node as the parent for each XML child, so nesting in the tree
        /// follows nesting in the XML.
        /// </summary>
        private void AddChildren(XmlNode xnod,TreeNode pNode)
            {
            string l_id = "";
            string l_name = "";
            string t_rec = "";
            int k_rec = 0;
            TreeNode tNode = null;
            string l_t = xnod.NodeType.ToString();

            if (xnod.NodeType == XmlNodeType.Element)
                {
                string l_name_node = xnod.Name;

                // Определяем параметры узла: имя, тип организации и пр.
                XmlNamedNodeMap mapAtrib = xnod.Attributes;
                for (int k = 0; k < mapAtrib.Count; k++)
                    {
                    string l_namA = mapAtrib.Item(k).Name;
                    string l_valA = mapAtrib.Item(k).Value;

                    if (l_namA == "id")
                        {
                        l_id = l_valA;
                        }

                    if (l_namA == "Name")
                        {
                        l_name = l_valA;
                        }
                    }//mapAtrib.Count

                 

                // Only vroot elements take their Name attribute as the caption, and other elements
                // get an empty caption.
                if (l_name_node == "vroot")
                    {
                    t_rec = l_name;
                    k_rec = 0;
                    }

                // Заполняем node ом treeview
                tNode = new TreeNode(t_rec, k_rec, k_rec);

                // k_rec is 0 on every path shown, so every added node gets this background colour
                // and image index 0.
                if (k_rec == 0)
                {
                    tNode.BackColor = Color.FromArgb(255, 255, 229, 215);
                }
                    

                // An element without a numeric id attribute makes this conversion throw, and the
                // caller's catch then reports the error.
                tNode.Tag = Convert.ToInt32(l_id);
                // Добавляем node  в tree
                pNode.Nodes.Add(tNode);
                tNode.Nodes.Clear();
                }// xnod.NodeType == XmlNodeType.Element

            // 2
            if (xnod.HasChildNodes)
                {
                // 2.1
                for (XmlNode xN= xnod.FirstChild; xN!= null; xN= xN.NextSibling)
                    {
                    AddChildren(xN, tNode);
                    }
                //2.1
                }//2

            }//AddChildren


         

        //*************************************************************
        // ПРОЦЕДУРА ЧТЕНИЯ ШТАТНОГО РАСПИСАНИЯ В treeview
        //*************************************************************
        public void ReadPLAN_ORGANIZATION_To_Treevie(Int64 ID_ROOT_ORG)
            {
            int iF = 0;

            try
                {
                #region //
                iF = 1;
                SqlConnection myConnection = new SqlConnection(connectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_GET_PLAN_ORGANIZATION", myConnection);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@parID_ORG", SqlDbType.BigInt, 8));
                cmd.Parameters["@parID_ORG"].Value = ID_ROOT_ORG;

                using (myConnection)
                    {
                    iF = 2;
                    myConnection.Open();
                    SqlDataReader myReader;
                    // With no row, the tree is not rebuilt; if it was empty, the indexing below
                    // throws and the catch reports step 2.
                    myReader = cmd.ExecuteReader(CommandBehavior.SingleRow);
                    while (myReader.Read())
                        {
                        iF = 3;
                        System.Data.SqlTypes.SqlXml xmlPlanOrganization;
                        xmlPlanOrganization = myReader.GetSqlXml(0);
                        System.Xml.XmlReader xmlreadPlanOrganization = xmlPlanOrganization.CreateReader();

                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.Load(xmlreadPlanOrganization);

                        XmlNode rootNode = xmlDoc.DocumentElement;
                        // BeginUpdate and EndUpdate hold back redrawing while the whole tree is
                        // cleared and rebuilt.
                        treeView1.BeginUpdate();
                        treeView1.Nodes.Clear();
                        //** 
                        TreeNode oRootNode = new TreeNode("Организационно-штатная структура", 0, 0);
                        // Tag 0 marks the fixed top node, while nodes built from the XML carry
                        // their element id in Tag.
                        oRootNode.Tag = 0;
                        treeView1.Nodes.Add(oRootNode);

                        AddChildren(rootNode, oRootNode);
                        xmlreadPlanOrganization.Close();
                        treeView1.ExpandAll();
                        treeView1.EndUpdate();
                        }
                    myReader.Close();
                    // Selects the node made from the XML document element, which is the first
                    // child of the fixed top node.
                    treeView1.SelectedNode = treeView1.Nodes[0].Nodes[0];
                    }


                #endregion
                }
            catch (System.Exception exp)
                {
                // iF shows the stage reached: 1 while building the command, 2 while opening and
                // executing, and 3 while loading the XML and building the tree.
                MessageBox.Show("Err Cl_ReadPlanOrg - " + Convert.ToString(iF) + "  " + exp.Message);
                }
            }//ReadPLAN_ORGANIZATION_To_Treevie

        }//Cl_ReadPlanOrg
    }
