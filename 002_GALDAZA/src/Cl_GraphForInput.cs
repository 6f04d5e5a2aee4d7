using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;

using System.Xml;

namespace GaldaZa
{
    /// <summary>
    /// Класс для отображения графа:
    /// построения TreeView
    /// </summary>
    public class Cl_GraphForInput
    {
        private string connectionString;
        private System.Web.UI.WebControls.TreeView treeView1;

        /// <summary>
        /// Keeps a reference to the form's TreeView, and nodes are added to that control directly.
        /// </summary>
        public Cl_GraphForInput(ref System.Web.UI.WebControls.TreeView TreeViewFormy,
            string connectionString)
        {
            this.connectionString = connectionString;
            treeView1 = TreeViewFormy;
        }

        //--------------------------------------------
        //  Рекурсивная функция читает граф
        //  из XML-представления в БД 
        //--------------------------------------------
        private void AddChildren(XmlNode xnod, TreeNode pTreeNode)
        {
            string STR_ID = "";
            string STR_Name = "";
            string Str1 = "";

            TreeNode childTreeNode = null;

            string sTYPENODE = xnod.NodeType.ToString();

            XmlNode cNode;

            //Имя элемента;
            string Str0 = xnod.Name;

            // Проверяем, является ли этот узел узлом элемента.
            if (xnod.NodeType == XmlNodeType.Element)
            {
                //Элемент может иметь атрибуты. Чтение атрибутов.
                XmlNamedNodeMap xattrColl = xnod.Attributes;

                for (int i = 0; i < xattrColl.Count; i++)
                {
                    // имя и значение атрибута
                    string sNameMain = xattrColl.Item(i).Name;
                    string sValue = xattrColl.Item(i).Value;

                    if (sNameMain == "id") STR_ID = sValue;
                    // The " - " prefix becomes part of the node text, so Name="A" shows as " - A".
                    // An element without Name gets an empty label.
                    if (sNameMain == "Name") STR_Name = " - " + sValue;
                }
            }
            // Only elements named vroot become tree nodes. Any other element, and any text or
            // comment node, is dropped together with everything beneath it, so the nesting must be
            // vroot inside vroot all the way down.
            if (Str0 == "vroot")
            {
                Str1 = STR_Name;

                childTreeNode = new TreeNode(Str1);

                childTreeNode.ImageUrl = "~/PictureSBM/TXT.BMP";
                
                childTreeNode.Value = STR_ID;
                // A vroot element must carry an id attribute that holds an integer. Without one,
                // STR_ID stays empty and Convert.ToInt64 throws FormatException, which stops the
                // whole tree build.
                long nIdNode = Convert.ToInt64(STR_ID);

                // The node is attached to its parent before recursing, so its descendants are
                // built beneath it.
                pTreeNode.ChildNodes.Add(childTreeNode);

                // Если этот узел имеет дочерние узлы,
                // вызвать функцию для каждого из них.

                if (xnod.HasChildNodes)
                {
                    for (cNode = xnod.FirstChild; cNode != null;
                        cNode = cNode.NextSibling)
                        AddChildren(cNode, childTreeNode);
                }
            }
        }

        /// <summary>
        /// Построение TreeView
        /// </summary>
        public void ReadRoot_To_TreeView()
        {

            XmlNode cNode = null;
            try
            {
                SqlConnection myConnection = new SqlConnection(connectionString);

            // Создаем объект Command.
            SqlCommand myCommand = new SqlCommand("valtavanSP_GET_GRAPH_INPUT", myConnection);

                // Помечаем Command-объект как Хранимую процедуру
                myCommand.CommandType = CommandType.StoredProcedure;

                // Добавляем параметры к Command-объекту.
                myCommand.Parameters.Add(new SqlParameter("@parKOD_GRAPH", SqlDbType.BigInt, 8));

                // Присвойте параметрам значения, переданные как аргументы данному методу.
                myCommand.Parameters["@parKOD_GRAPH"].Value = 1;

                using (myConnection)
                {
                    // Открыли коннект
                    myConnection.Open();

                    // Вызов метода ExecuteReader объекта Command
                    SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                    // SingleRow lets the reader return at most one row, so each call adds at most
                    // one root node. The tree is not cleared first, so calling this twice leaves
                    // two roots.
                    while (myReader.Read())
                    {
                        // Читаем XML из первого столбца.
                        System.Data.SqlTypes.SqlXml sqlXmlx = myReader.GetSqlXml(0);

                        // From a SqlXml object, use CreateReader to create an XmlReader.
                        XmlReader xmlReader = sqlXmlx.CreateReader();
                        // Чтение XML-представления документа.
                        XmlDocument xdoc = new XmlDocument();

                        xdoc.Load(xmlReader);

                        XmlNode xnodRoot = xdoc.DocumentElement;

                        // Функция построения TreeView 
                        TreeNode Node000 = new TreeNode("Структура информационных элементов ");
                        
                        Node000.ImageUrl = "~/PictureSBM/Small.bmp";
                        
                        Node000.Value = "0";
                        
                        treeView1.Nodes.Add(Node000);

                        // The document element itself gets no tree node, and its children hang
                        // directly under Node000.
                        if (xnodRoot.HasChildNodes)
                        {
                            for (cNode = xnodRoot.FirstChild; cNode != null;
                                 cNode = cNode.NextSibling)
                                AddChildren(cNode, Node000);
                        }
                        xmlReader.Close();
                    }
                    myReader.Close();
                }
            }// закрывает try
            catch (Exception)
            {
                // The exception is rethrown unchanged. The using block has already closed the
                // connection by this point.
                throw;
            }
        }// закрывает  public void ReadRoot_To_TreeView()
    }
}
