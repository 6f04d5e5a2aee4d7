/*
 * Loads a role object's XML from the database and reads the value of its Список_работ parameter.
 * It then fetches the role's works through CTransferRoll and binds them to the grid given at
 * construction. GetDataSet is the static step that turns the work list into the tViewWork table
 * the grid binds to. FormGridView then sets widths and headers by column position, so those
 * settings depend on the column order GetDataSet creates. Any exception is caught and shown in a
 * message box together with the progress marker p.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Xml;
using System.Xml.Linq;
using System.Windows.Forms;
using System.Data;

namespace MelvaLix
{
    public class Cl_FormGridViewForListWork
    {
        /// <summary>
        /// Passed to the stored procedure call, to Cl_READ_PARAM and to CTransferRoll.
        /// </summary>
        private string connectionString;
        /// <summary>
        /// The grid that FormGridView fills; the constructor stores the reference it is given, so
        /// later changes show in the caller's grid.
        /// </summary>
        private DataGridView dataGridView1;

        public Cl_FormGridViewForListWork(ref DataGridView pDataGridView, string connectionString)
        {
            this.connectionString = connectionString;
            dataGridView1 = pDataGridView;
        }

        /// <summary>
        /// Builds a DataSet with one table, tViewWork, with one row per list element in list order.
        /// An empty list gives a table with columns but no rows. The column order here is what
        /// FormGridView relies on when it indexes Columns[0] to Columns[3].
        /// </summary>
        public static DataSet GetDataSet(List<Cl_Work_For_List> listWork)
        {
            DataSet ds = new DataSet("dsViewWork");

            var dT = new DataTable("tViewWork");
            ds.Tables.Add(dT);
            dT.Columns.Add("NameWork", typeof(string));
            dT.Columns.Add("DateOpen", typeof(DateTime));
            dT.Columns.Add("Regime", typeof(string));
            dT.Columns.Add("IdWork", typeof(UInt64));

            string NameWork = "";
            DateTime DOpen;
            string Regime = "";
            long IdWork = 0;

            foreach (var ListElem in listWork)
            {
                NameWork = ListElem.propNAME_WORK;
                DOpen = ListElem.propDATEREG;
                Regime = ListElem.propREGIME;
                IdWork = ListElem.propID_WORK;

                dT.Rows.Add(new object[]{NameWork,DOpen,Regime, IdWork});
            }

            return ds;
        }

        //Представление списка работ для исполнения по ролевой таблице
        public void FormGridView(string ID_MASTER_LIST, int SignAll)
        {
            //Передается содержимое ID_MASTER_LIST
            //объекта класса Cl_MASTER_LIST в виде строки
            //объект класса Cl_MASTER_LIST - содержит функцию,
            //обращающуюся к БД и считывающую список роли, которая является 
            //объектом такого же класса Cl_MASTER_LIST.
            //ID_MASTER_LIST является в нем полем
            int p = 0;
            string sq3 = "";
            UInt64 by5 = 0;
            XElement objListID = null;
            int Spisok_rabot = 0;
            string Id_Spisok_rabot = "";
            try
            {
                //Работа с БД  - получение Xml- списка в объект класса XElement
                SqlConnection cn2 = new SqlConnection(connectionString);
                SqlCommand cmd2 = new SqlCommand("valtavanSP_Get_SYSTEM_OBJECT_BY_ID", cn2);
                cmd2.CommandType = System.Data.CommandType.StoredProcedure;
                cmd2.Parameters.Add(new SqlParameter("@parID_OBJECT", System.Data.SqlDbType.VarChar, 10));
                cmd2.Parameters["@parID_OBJECT"].Value = ID_MASTER_LIST;
                using (cn2)
                {
                    cn2.Open();
                    // SingleRow asks for at most one row, whose first column holds the XML. If no
                    // row comes back, objListID stays null and the Descendants call below throws;
                    // the message box then reports point 5.
                    var reader2 = cmd2.ExecuteReader(System.Data.CommandBehavior.SingleRow);
                    // p is the progress marker printed by the catch block: 4 means the reader is
                    // open, 5 that the XML row has been read.
                    p = 4;
                    while (reader2.Read())
                    {
                        var sqlXml2 = reader2.GetSqlXml(0);
                        var xmlReader2 = sqlXml2.CreateReader();
                        objListID = XElement.Load(xmlReader2);
                    }
                    p = 5;
                    reader2.Close();
                }

                //Работа с элементами XML-списка
                Cl_READ_PARAM ClP = new Cl_READ_PARAM();
                // Matches paramOb elements at any depth whose NameCl is Список_работ. Each id is
                // parsed as UInt64 and passed to ViborParamInt, and propVARVALUE_INT is read back.
                // With several matches Spisok_rabot keeps the last value; with none it stays 0. A
                // non-numeric id makes Convert.ToUInt64 throw into the catch.
                var List_Param = objListID.Descendants("paramOb").Where
                                 (el => (string)el.Attribute("NameCl") == "Список_работ");
                foreach (var ListP in List_Param)
                {
                    sq3 = ListP.Attribute("id").Value;
                    by5 = Convert.ToUInt64(sq3);
                    ClP.ViborParamInt(connectionString, by5);
                    Spisok_rabot = ClP.propVARVALUE_INT;
                }
                Id_Spisok_rabot = Convert.ToString(Spisok_rabot);

                {
                    CTransferRoll CTransfer_C1 = new CTransferRoll(connectionString);
                    // The works are read by ReadRollWork using the same ID_MASTER_LIST, not taken
                    // from the XML read above.
                    var list_works = CTransfer_C1.ReadRollWork(ID_MASTER_LIST);
                    p = 16;
                    dataGridView1.AutoGenerateColumns = true;
                    // DataSource takes the whole DataSet and DataMember picks its tViewWork table.
                    // With AutoGenerateColumns on, the grid creates one column per table column,
                    // in GetDataSet's order.
                    dataGridView1.DataSource = GetDataSet(list_works);
                    dataGridView1.DataMember = "tViewWork";
                    p = 17;
                    dataGridView1.Columns[0].Width = 500;
                    dataGridView1.Columns[0].HeaderText = "Наименование работы";
                    dataGridView1.Columns[1].Width = 260;
                    dataGridView1.Columns[1].HeaderText = "Дата регистрации";
                    dataGridView1.Columns[2].Width = 240;
                    dataGridView1.Columns[2].HeaderText = "Режим";
                    dataGridView1.Columns[3].Width = 50;
                    dataGridView1.Columns[3].HeaderText = "ID";
                    // The ID column stays in the grid but is hidden, so each row still carries its
                    // work id.
                    dataGridView1.Columns[3].Visible = false;
                }
            }
            catch (Exception ee)
            {
                // The exception is not rethrown. The caller gets only this message with the point
                // reached and the exception text.
                MessageBox.Show("Err FormGridView forWork - " + Convert.ToString(p) + "  " + ee.Message);
            }
        }
    }
}
