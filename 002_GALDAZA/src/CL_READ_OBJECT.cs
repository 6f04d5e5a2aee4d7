/*
 * Reads the organization structure from a stored procedure as one XML value and returns it
 * GZip-compressed in a memory stream. The connection and reader live only inside the using block.
 * After that block, the loaded XML is serialized to text, encoded with code page 1251 and
 * compressed. The stream is then rewound so the caller can read it from the start.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.CodeDom.Compiler;
using System.Xml.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GaldaZa
    {
    public class Cl_READ_OBJECT
        {
        //*************************************************************
        //  ПРОЦЕДУРА ЧТЕНИЯ ШТАТНОГО РАСПИСАНИЯ ИЗ БАЗЫ В self.XLinq
        //*************************************************************
        public static Stream READ_PLAN_Organization(string pConnectionString)
            {
            int iF = 1;
            XElement xRollOrg = null;

            string L_STR = "";
            MemoryStream MS_GZIP = null;

            iF = 2;
            try
                {
                // Читаем структуру организации
                SqlConnection myConnection1 = new SqlConnection(pConnectionString);
                SqlCommand cmd1 = new SqlCommand("valtavanSP_GET_PLAN_ORGANIZATION", myConnection1);
                cmd1.CommandType = CommandType.StoredProcedure;
                cmd1.Parameters.Add(new SqlParameter("@parID_ORG", SqlDbType.BigInt, 8));
                // The organization id is fixed at 1, and the method has no parameter for it.
                cmd1.Parameters["@parID_ORG"].Value = (Int64)1;

                using (myConnection1)
                    {
                    myConnection1.Open();
                    SqlDataReader myReader1;
                    // If no row comes back, xRollOrg stays null, and the ToString call below
                    // throws a NullReferenceException that the catch rethrows.
                    myReader1 = cmd1.ExecuteReader(CommandBehavior.SingleRow);
                    iF = 4;
                    while (myReader1.Read())
                        {
                        System.Data.SqlTypes.SqlXml xml1;

                        xml1 = myReader1.GetSqlXml(0);
                        System.Xml.XmlReader xmlread1 = xml1.CreateReader();

                        xRollOrg = XElement.Load(xmlread1);

                        } //while (myReader.Read())
                    iF = 5;
                    myReader1.Close();
                    }

                L_STR = xRollOrg.ToString();

                // Сжатие GZIP

                byte[] BufGZip = Encoding.GetEncoding(1251).GetBytes(L_STR);
                MS_GZIP = new MemoryStream();
                // leaveOpen is true, so closing the GZip stream writes its final block without
                // closing MS_GZIP, which is the stream returned to the caller.
                GZipStream CompGZip = new GZipStream(MS_GZIP, System.IO.Compression.CompressionMode.Compress, true);
                iF = 3;
                CompGZip.Write(BufGZip, 0, BufGZip.Length);
                iF = 4;
                CompGZip.Close();
                // The rewind comes after Close because Close flushes the compressed data, and
                // without it the caller would start reading at the end and get nothing.
                MS_GZIP.Position = 0;
                }
            catch (System.Exception e)
                {
                throw;
                }
            return MS_GZIP;
            }//READ_PLAN_Organization
        }
    }
