/*
 * Reads one object's XML description through valtavanSP_Get_OBJECT_BY_ID and shows its nested
 * elements as rows in a DataGridView. FormGridView turns each element into a Cl_El_RollSubObject,
 * and GetDataSet copies those items into a table named tViewParam. The grid is then bound to that
 * table and its columns are sized by position. Errors are not thrown to the caller; they are shown
 * in a message box together with a step number that tells how far the work got.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Xml.Linq;
using System.Xml;
using System.Data;
using System.Data.OleDb;
using System.Data.Common;

namespace MelvaLix
{
    /// <summary>
    /// Класс-элемент для DataGridView
    /// </summary>
    public class Cl_FormGridViewForObject
    {

        private string connectionString;
        /// <summary>
        /// The grid passed in by the caller; FormGridView rebinds it on each call.
        /// </summary>
        private DataGridView dataGridView1;


        //supported class constructor
        public Cl_FormGridViewForObject(ref DataGridView pDataGridView, string connectionString)
        {
            this.connectionString = connectionString;
            this.dataGridView1 = pDataGridView;
        }
        // END public Cl_FormGridViewForObject

        //----------------------------
        public static DataSet GetDataSet(List<Cl_El_RollSubObject> listNode)
        {

            // Создаем новый набор данных.
            DataSet dataSet = new DataSet("dsViewParam");

            //  Создаем DataTable.
            DataTable table = new DataTable("tViewParam");
            //  Добавляем таблицу в коллекцию Tables.
            dataSet.Tables.Add(table);
            //  Добавляем столбцы в коллекцию Columns.
            table.Columns.Add("Mark", typeof(bool));
            table.Columns.Add("NameType", typeof(string));
            table.Columns.Add("TypeOb", typeof(string));
            table.Columns.Add("NameOb", typeof(string));
            table.Columns.Add("IdOb", typeof(UInt64));

            //--------
            bool bMark = false;
            string NameType = "";
            string TypeOb = "";
            string NameOb = "";
            UInt64 IdOb = 0;
            //----------------------------

            foreach (Cl_El_RollSubObject elRollSubObject in listNode)
            {
                bMark = elRollSubObject.propMark;
                NameType = elRollSubObject.propNameType;
                TypeOb = elRollSubObject.propTypeOb;
                NameOb = elRollSubObject.propNameOb;
                IdOb = elRollSubObject.propIdOb;
                // Values are given by position, so this array must follow the column order above.
                table.Rows.Add(new object[] { bMark, NameType, TypeOb, NameOb, IdOb });
            } // foreach (Cl_El_RollSubObject elRollSubObject in listNode)

            return dataSet;
        }
        // END public static DataSet GetDataSet()

        //----------------------------
        public void FormGridView(string ID_OBJECT, int SignAll)
        {

            // Step marker for the message box: 0 before reading, 4 and 5 around the reader, 9 and
            // 10 inside the element loop, 16 before binding and 17 before the column setup.
            int StroCod = 0;
            string wsdl = "";
            string TypeEl = "";
            string NameOb = "";
            string ID_OB_TI = "";
            string wsd = "";
            XElement XmlDoc = null;

            try
            {

                SqlConnection VcConnection = new SqlConnection(connectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_Get_OBJECT_BY_ID", VcConnection);
                cmd.CommandType = CommandType.StoredProcedure;
                //------------------
                cmd.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.VarChar, 10));
                cmd.Parameters["@parID_OBJECT"].Value = ID_OBJECT;
                //-----------------
                using (VcConnection)
                {
                    //-------------------
                    VcConnection.Open();
                    // At most one row is read, and its first column must hold xml. With no row,
                    // XmlDoc stays null and the loop fails at step 5.
                    SqlDataReader myXMLReader = cmd.ExecuteReader(CommandBehavior.SingleRow);
                    StroCod = 4;
                    while (myXMLReader.Read())
                    {
                        SqlXml sqx = myXMLReader.GetSqlXml(0);
                        XmlReader xmlr = sqx.CreateReader();
                        XmlDoc = XElement.Load(xmlr);
                    }
                    StroCod = 5;
                    myXMLReader.Close();
                    //-------------------
                }

                List<Cl_El_RollSubObject> listRollSubObject = new List<Cl_El_RollSubObject>();
                // Every nested element becomes a row, not only vobject and paramOb elements, and
                // each one must carry id, type and Name attributes, or reading them throws.
                foreach (XElement descendElem in XmlDoc.Descendants())
                {
                    
                    TypeEl = descendElem.Name.ToString();
                    // wsdl gets a display label for the two known element names.
                    if (TypeEl == "vobject")
                    {
                        wsdl = "О Б Ъ Е К Т";
                    }
                    if (TypeEl == "paramOb")
                    {
                        wsdl = "параметр";
                    }
                    //---
                    ID_OB_TI = descendElem.Attribute("id").Value;
                    wsd = descendElem.Attribute("type").Value;
                    NameOb = descendElem.Attribute("Name").Value;
                    StroCod = 9;
                    Cl_El_RollSubObject elRollSubObject = new Cl_El_RollSubObject();
                    elRollSubObject.propMark = false;
                    if (TypeEl == "vobject")
                    {
                        elRollSubObject.propMark = false;
                    }
                    // Example: with SignAll 1, <paramOb id="7" type="int" Name="Speed"> becomes a
                    // checked row with type int, name Speed and id 7. A vobject row is never
                    // checked.
                    if (TypeEl == "paramOb" && SignAll == 1)
                    {
                        elRollSubObject.propMark = true;
                    }
                    elRollSubObject.propNameType = wsdl;
                    elRollSubObject.propTypeOb = wsd;
                    elRollSubObject.propNameOb = NameOb;
                    // The id must parse as an unsigned number; otherwise Convert throws before
                    // binding and the grid keeps its earlier contents.
                    elRollSubObject.propIdOb = Convert.ToUInt64(ID_OB_TI);

                    StroCod = 10;
                    listRollSubObject.Add(elRollSubObject);
                }

                StroCod = 16;
                // Размещение в DataGridView доступных данных

                dataGridView1.AutoGenerateColumns = true;
                // The data member names the single table that GetDataSet creates. With
                // AutoGenerateColumns on, the grid makes one column per table column.
                dataGridView1.DataSource = GetDataSet(listRollSubObject);
                dataGridView1.DataMember = "tViewParam";

                StroCod = 17;

                // Columns are addressed by index, so this relies on GetDataSet's column order.
                // Index 0 comes from the bool Mark field and is shown as a check box column.
                dataGridView1.Columns[0].Width = 50;
                dataGridView1.Columns[0].HeaderText = "Выбор";    
                dataGridView1.Columns[1].Width = 70;
                dataGridView1.Columns[1].HeaderText = "Имя типа";
                dataGridView1.Columns[2].Width = 50;
                dataGridView1.Columns[2].HeaderText = "Тип";
                dataGridView1.Columns[3].Width = 300;
                dataGridView1.Columns[3].HeaderText = "Наименование";
                dataGridView1.Columns[4].Width = 50;
                dataGridView1.Columns[4].HeaderText = "ID";

            }
            catch (Exception e)
            {

                // The exception ends here after the message is shown, so the caller cannot tell
                // that the grid was not filled.
                MessageBox.Show("Err FormGridView - " + Convert.ToString(StroCod) + "  " + e.Message);
            }

            //--------  
            // END Размещение в DataGridView доступных данных
        }

    } //   public class Cl_FormGridViewForObject

} // namespace MelvaLix
