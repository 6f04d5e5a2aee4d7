/*
 * Keeps the connection string, grid and data set handed to its constructor. The ref parameters are
 * only read, so the instance shares the caller's grid and data set objects instead of holding
 * copies.
 */
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Data;
using System.Data.OleDb;
using System.Data.Common;

namespace MelvaLix
{
    public class Cl_FormGridViewForListFP
    {
        private string connectionString;
        private DataGridView dataGridView1;
        private DataSet datesetViewObject;

        //----------------------
        public Cl_FormGridViewForListFP(ref DataGridView pDataGridView, ref DataSet par_datesetViewObject, string connectionString)
        {
            this.connectionString = connectionString;
            this.dataGridView1 = pDataGridView;
            this.datesetViewObject = par_datesetViewObject;
        }

    } //     public class Cl_FormGridViewForListFP
     
} // namespace MelvaLix
