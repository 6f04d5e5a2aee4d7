/*
 * Reads the list of types from the valtavanSP_ListType procedure in two forms. One instance method
 * binds the rows as a DataTable to a combo box. The static method builds a list of Cl_RowRollClass
 * objects. The combo box method reports a failure in a message box and returns with the box
 * untouched. The list method wraps SqlException into ApplicationException.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using System.Windows.Forms;

namespace MelvaLix
{
    public class Cl_LoadComboBoxType
    {

        /// <summary>
        /// The procedure's result must have columns named NameType and KodType, since those become
        /// the display and value members.
        /// </summary>
        public void RepaintComboboxType(ref ComboBox pComboBox, string connectionString)
        {
            SqlConnection DataConnection = new SqlConnection(connectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_ListType", DataConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            DataSet ds = new DataSet();
            SqlDataAdapter myDataAdapter = new SqlDataAdapter();
            myDataAdapter.SelectCommand = myCommand;
            try
            {
                // Fill opens and closes the connection itself, so no explicit Open or Close is
                // needed here.
                myDataAdapter.Fill(ds, "valtavanSP_ListType");
            }
            catch (Exception e)
            {
                MessageBox.Show("Ошибка RepaintComboboxType > " + e.Message);
                return;
            }

            // The data source is cleared first, because WinForms refuses Items.Clear on a bound
            // combo box.
            pComboBox.DataSource = null;
            pComboBox.Items.Clear();
            pComboBox.DataSource = ds.Tables[0];
            pComboBox.DisplayMember = "NameType";
            pComboBox.ValueMember = "KodType";
        }

        public static List<Cl_RowRollClass> ReadRollClassFormirovParam(string pConnectionString)
        {
            int i = 0;

            try
            {
                i = 1;
                List<Cl_RowRollClass> lstRollFormirovParam = new List<Cl_RowRollClass>();

                SqlConnection myConnection = new SqlConnection(pConnectionString);
                SqlCommand myCommand = new SqlCommand("valtavanSP_ListType", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                // using disposes the connection when the block exits, also when the reader throws.
                using (myConnection)
                {
                    myConnection.Open();
                    SqlDataReader myReader = myCommand.ExecuteReader();

                    while (myReader.Read())
                    {
                        Cl_RowRollClass clRow = new Cl_RowRollClass();
                        clRow.propNameObj = myReader.GetString(0);
                        // Column 0 must be a string and column 1 a bigint. The unchecked cast maps
                        // -1 to 18446744073709551615.
                        clRow.propIdObj = (UInt64)myReader.GetInt64(1);

                        lstRollFormirovParam.Add(clRow);
                    }
                    myReader.Close();
                }

                return lstRollFormirovParam;
            }
            catch (SqlException e11)
            {
                // i is already 1 before any SQL call, so the message always carries step 1.
                string err = Convert.ToString(i);
                throw new System.ApplicationException("ReadRollParam: " + err + " error.>>" + e11.Message);
            }
        }


    }
}
