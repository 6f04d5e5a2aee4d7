/*
 * Loads an object tree as XML from one of two root stored procedures and turns the direct children
 * of the root element into Cl_RowRollObj rows, optionally filtered by a class id. The connection
 * string is fixed at construction and reused by every call. A stage counter advances as the work
 * proceeds, so a SQL error message shows how far the call got.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Xml.Linq;
using System.Data;
using System.Windows.Forms;

namespace MelvaLix
{
    public class Cl_RollObj
    {
        private string connectionString;
        public Cl_RollObj(string ConnectionString)
        {
            connectionString = ConnectionString;
        }
        public List<Cl_RowRollObj> ReadRollObj(int PrizObj, ulong pIdClass)
        {
            int NumbProc = 0;
            XElement Ename = null;
            string StoreName = "";
            try
            {   // 0- ПИ, 1- ОСИ
                NumbProc = 1;
                // PrizObj 0 and 1 pick between the information-node and the system-node root
                // procedure.
                if (PrizObj==0) { StoreName = "valtavanSP_Get_INFORM_NODE_ROOT"; }
                if (PrizObj==1) {  StoreName = "valtavanSP_Get_SYSTEM_NODE_ROOT"; }

                SqlConnection sqlCon = new SqlConnection(connectionString);
               
                SqlCommand sqlCom = new SqlCommand(StoreName, sqlCon);
                sqlCom.CommandType = CommandType.StoredProcedure;
                
                // The using block disposes the connection when it ends, so the XML has already
                // been parsed into memory before the connection closes.
                using (SqlConnection use_sqlCon = sqlCon)
                {
                    sqlCon.Open();
                    SqlDataReader oDataReader = sqlCom.ExecuteReader(CommandBehavior.SingleRow);
                    NumbProc = 2;
                    while (oDataReader.Read())
                    {
                        // Column 0 is read as SQL xml and parsed into an XElement. If no row comes
                        // back, Ename stays null and the loop below cannot run over it.
                        System.Data.SqlTypes.SqlXml op = oDataReader.GetSqlXml(0);
                        System.Xml.XmlReader xsrd =  op.CreateReader();
                        Ename = XElement.Load(xsrd);
                    }
                    NumbProc = 3;
                    oDataReader.Close();
                }

                List<Cl_RowRollObj> NewList = new List<Cl_RowRollObj> ();
                // Only direct children of the root are visited. Each needs Name, id and idCl
                // attributes, with id and idCl parseable as unsigned 64-bit numbers; otherwise a
                // non-SQL exception escapes without the stage number.
                foreach (XElement itemX in Ename.Elements())
                {
                    NumbProc = 4;
                    Cl_RowRollObj  TKLtemp=new Cl_RowRollObj ();
                    TKLtemp.propNameObj = itemX.Attribute("Name").Value;
                    String str1 = itemX.Attribute ("id").Value ;
                    TKLtemp.propIdObj = Convert.ToUInt64( str1);
                 
                    String str2 = itemX.Attribute("idCl").Value;
                    UInt64 idC = Convert.ToUInt64(str2);
                    // A class id of 0 means no filter: idC is forced to 0 so every element
                    // matches. For example, with pIdClass 5, an element with idCl="5" is kept and
                    // one with idCl="7" is skipped.
                    if (pIdClass == 0)
                    {
                        idC = 0;
                    }
                    
                   if (pIdClass == idC)
                    {

                        NewList.Add(TKLtemp);
                    }
                }
                return NewList;
            }
            catch (SqlException eException)
            {
                string est = Convert.ToString(NumbProc);
                // The stage number locates the SQL error: 1 before or while opening the
                // connection, 2 once the reader is open, 3 after the rows have been read.
                throw new ApplicationException("ReadRollObj: " + est + " error.>>" + eException.Message);
            }             
        }
    }
}
