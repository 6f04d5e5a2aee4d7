/*
 * Loads one object's XML description through the stored procedure valtavanSP_Get_OBJECT_BY_ID and
 * walks every element below the root. For each paramOb element it replaces the content with the
 * current parameter value read through Cl_READ_PARAM, with the read chosen by the element's type
 * attribute. The filled XML is returned as text. A step counter moves forward as the work goes on,
 * and any exception is rethrown as an ApplicationException whose message carries the last step
 * reached, so a failure while reading reports 4 and one while filling reports 5.
 */
using System;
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
    public class Cl_READ_FILL_OBJECT
    {
        /// <summary>
        /// Returns the XML text of the object with ID_OBJECT after filling its parameter values;
        /// the id is sent to the procedure as varchar(10).
        /// </summary>
        public static string READ_FILL_OBJECT(string ConnectionString, string ID_OBJECT)
        {
            // Step marker put into the error message: 1 before the reader runs, 4 after
            // ExecuteReader, and 5 once the rows are read and for the whole fill loop.
            int StroCod = 1;
            XElement XmlDoc = null;
            string ID_PARAM_TI = "";
            string TypeEl = "";
            string wsdl = "";
            try
            {

                SqlConnection VcConnection = new SqlConnection(ConnectionString);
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
                    // SingleRow asks for at most one row, and its first column must hold an xml
                    // value. If no row comes back, XmlDoc stays null and the loop below throws,
                    // which is reported with step 5.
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
                // Descendants skips the root itself, so only nested elements are visited. Every
                // one of them must carry id and type attributes, since a missing one makes
                // Attribute return null and the Value access throws.
                foreach (XElement descendElem in XmlDoc.Descendants())
                {

                    TypeEl = descendElem.Name.ToString();

                    // For a paramOb the id text is later converted to UInt64, so id="42" selects
                    // parameter 42, and a non-numeric id throws a FormatException that ends up
                    // wrapped below.
                    ID_PARAM_TI = descendElem.Attribute("id").Value;
                    wsdl = descendElem.Attribute("type").Value;

                    //-----------
                    if (TypeEl == "paramOb")
                    {

                        //-------
                        UInt64 ID_PARAM = Convert.ToUInt64(ID_PARAM_TI);
                        Cl_READ_PARAM pClass = new Cl_READ_PARAM();

                        // Each typed case calls the matching ViborParam method, which fills the
                        // matching propVARVALUE property, and writes that value back as the
                        // element's text. The bin and method cases take a string straight from
                        // static calls. Any other type value leaves the element as it is.
                        switch (wsdl)
                        {
                            case "int":
                                {
                                    pClass.ViborParamInt(ConnectionString, ID_PARAM);
                                    descendElem.Value = Convert.ToString(pClass.propVARVALUE_INT);

                                    break;
                                }

                            case "float":
                                {
                                    pClass.ViborParamFloat(ConnectionString, ID_PARAM);
                                    descendElem.Value = Convert.ToString(pClass.propVARVALUE_FLOAT);
                                    break;
                                }

                            case "string":
                                {
                                    pClass.ViborParamString(ConnectionString, ID_PARAM);
                                    descendElem.Value = Convert.ToString(pClass.propVARVALUE_STRING);
                                    break;
                                }

                            case "datetime":
                                {
                                    pClass.ViborParamDateTime(ConnectionString, ID_PARAM);
                                    descendElem.Value = Convert.ToString(pClass.propVARVALUE_DATETIME);
                                    break;
                                }
                            case "bit":
                                {
                                    pClass.ViborParamBit(ConnectionString, ID_PARAM);
                                    descendElem.Value = Convert.ToString(pClass.propVARVALUE_BIT);
                                    break;
                                }

                            case "bin":
                                {
                                    descendElem.Value = Cl_READ_PARAM.ViborParamNameFileBinType(ConnectionString, ID_PARAM);
                                    break;
                                }

                            case "method":
                                {
                                    descendElem.Value = Cl_READ_PARAM.ViborParamNameFileMethodType(ConnectionString, ID_PARAM);
                                    break;
                                }

                            default:
                                break;
                        }
                    }
                    //---------

                }

                // Serializes the root together with its filled children; XElement.ToString indents
                // the output.
                string res = XmlDoc.ToString();

                return res;


            }
            catch (Exception e)
            {
                // Wraps every failure, including null and format errors, in one exception type;
                // only the message of the inner exception is kept, not the exception itself.
                string stroka = Convert.ToString(StroCod);
                throw new System.ApplicationException(
                  "READ_FILL_OBJECT: " + stroka + " error.>>" + e.Message);
            }

            //--------  

        }  //       public static string READ_FILL_OBJECT()

    } // public class Cl_READ_FILL_OBJECT

} // namespace MelvaLix
