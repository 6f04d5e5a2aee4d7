/*
 * Static helpers that give the rest of the program one-call access to SQL Server stored
 * procedures, plus two small UDP notifications. Each database method builds its own SqlConnection
 * from the caller's connection string, adds typed parameters, then opens, executes and closes it
 * in a finally, so no connection state is shared and the methods can be called in any order.
 * Results come back in one of three ways: an output parameter read after the connection closes,
 * the first column of the row read, or a step counter turned into a code when something throws.
 * Write_Event_Journal chains a procedure call into a UDP send of the returned id. The two
 * reference-book builders load an XML plan from one procedure and replay its elements into
 * ExchangeBD.
 */
using System;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using System.Xml.XPath;

namespace MelvaLix
{
    /// <summary>
    /// Declares no fields, so nothing carries over between calls; each method creates and closes
    /// its own connection or socket.
    /// </summary>
    public class Cl_CommonFunction
    {
        /// <summary>
        /// Calls the queue procedure with sound number, port and address, and returns the
        /// procedure's ERROR_COD output. A SqlException is rewrapped as ApplicationException with
        /// the driver message appended; other failures, such as a malformed connection string,
        /// escape unchanged.
        /// </summary>
        public  static int WRITE_QUEUE_SOUND(string rConnectionString, Int32 pNUMBER_SOUND, Int32 pPORT, string pIP_ADDRESS)
        {
            int iREZULT = 0;
            SqlConnection myPdariedConnection = new SqlConnection(rConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_WriteQueueSound", myPdariedConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parNUMBER_SOUND", SqlDbType.Int, 4));
            myCommand.Parameters["@parNUMBER_SOUND"].Value = pNUMBER_SOUND;
            myCommand.Parameters.Add(new SqlParameter("@parPORT", SqlDbType.Int, 4));
            myCommand.Parameters["@parPORT"].Value = pPORT;
            // VarChar(20) fits a dotted IPv4 string of at most 15 characters; longer text is cut
            // to the parameter Size.
            myCommand.Parameters.Add(new SqlParameter("@parIP_ADDRESS", SqlDbType.VarChar, 20));
            myCommand.Parameters["@parIP_ADDRESS"].Value = pIP_ADDRESS;
            // Output-only Int of size 0; the procedure fills it, and the "ERROR_COD" source column
            // argument only matters for DataAdapter use.
            myCommand.Parameters.Add(new SqlParameter("@parERROR_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "ERROR_COD", DataRowVersion.Default, null));

            try
            {
                myPdariedConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException maeEx)
            {
                throw new ApplicationException("WRITE_QUEUE_SOUND error. " + maeEx.Message);
            }
            finally
            {
                myPdariedConnection.Close();
            }
            // Output values are set once ExecuteNonQuery returns, so reading after Close works; if
            // the procedure leaves ERROR_COD NULL the value is DBNull and this cast throws
            // InvalidCastException.
            iREZULT = (int)myCommand.Parameters["@parERROR_COD"].Value;
            return iREZULT;
        }

        /// <summary>
        /// Empties T_QUEUE_SOUND with a plain TRUNCATE statement instead of a procedure; nothing is
        /// returned, and a SqlException comes back as ApplicationException.
        /// </summary>
        public static void Delete_Queue_Sound(string ConnectionString)
        {
            SqlConnection myPdariedConnection = new SqlConnection(ConnectionString);
            string sqlCommandDelete = "TRUNCATE TABLE  T_QUEUE_SOUND ";
            SqlCommand myCommand = new SqlCommand(sqlCommandDelete, myPdariedConnection);
            try
            {
                myPdariedConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException maeEx)
            {
                throw new ApplicationException("Delete_Queue_Sound error." + maeEx.Message);
            }
            finally
            {
                myPdariedConnection.Close();
            }
        }

        /// <summary>
        /// Sends one 9-byte UDP datagram to vIPserver:vPortServer carrying a fixed first byte, the
        /// sound number, the caller's own IPv4 address and its listen port. Nothing is returned and
        /// no reply is awaited.
        /// </summary>
        public static void QuerySoundSendUDP(Int32 iNumberSound, string vIPserver, string vPortServer, string vIPself, string vPortListen )
        {
            string vErr = "";
            int iErr = 0;
            // These conversions run before the try, so a non-numeric port, an own address with
            // fewer than four dotted parts, or a part above 255 throws straight to the caller.
            int vPortServerInt = Convert.ToInt32(vPortServer);
            // Octets keep their written order: the first dotted number lands in byte 0 and the
            // fourth in byte 3, unlike the two 16-bit fields below, which follow machine byte
            // order.
            string[] vParams =  vIPself.Split('.');
            Byte[] BTself = new Byte[4];
            BTself[0] = Convert.ToByte(vParams[0]);
            BTself[1] = Convert.ToByte(vParams[1]);
            BTself[2] = Convert.ToByte(vParams[2]);
            BTself[3] = Convert.ToByte(vParams[3]);

            // The cast keeps only the low 16 bits in the default unchecked context, so 65538
            // becomes 2 and -1 becomes 65535.
            UInt16 UINumberSound = (UInt16)iNumberSound;
            // BitConverter uses the machine's byte order; on little-endian hardware sound 258
            // gives 0x02 then 0x01, and the packet sends that first byte first.
            Byte[] BTNumberSound = System.BitConverter.GetBytes(UINumberSound);

            // Unlike the sound number, the port is range-checked: Convert.ToUInt16 throws
            // OverflowException for values below 0 or above 65535.
            UInt16 UIPortListen = Convert.ToUInt16(vPortListen);
            Byte[] BTPortListen = System.BitConverter.GetBytes(UIPortListen);         

            // Created before the try so the finally can close it on every path.
            UdpClient udpClient = new UdpClient();

            try
            {
                IPAddress IPAdressServer = IPAddress.Parse(vIPserver);
                IPEndPoint IPServer = new IPEndPoint(IPAdressServer, vPortServerInt);
                // iErr moves from 0 to 1 once the endpoint is built, so inside the catch 0 means
                // the server address or port was rejected and 1 means the send itself failed.
                iErr = 1;

                // Layout: byte 0 is 0x03, bytes 1-2 the sound number, bytes 3-6 the own IPv4
                // octets, bytes 7-8 the listen port.
                Byte[] sendBytes = { 0x03, BTNumberSound[0], BTNumberSound[1],
                                BTself[0], BTself[1], BTself[2], BTself[3], BTPortListen[0], BTPortListen[1] };

                udpClient.Send(sendBytes, sendBytes.Length, IPServer);

            }
            catch (Exception es)
            {
                // Any failure inside the try ends here and the method still returns normally, so
                // the caller sees no difference between a sent datagram and a failed one.
                vErr = Convert.ToString(iErr);
                string vErrText = "Err-"+vErr+"->"+es;
            }
            finally
            {
                udpClient.Close();
            } 
        }

        /// <summary>
        /// Records an event through a procedure, then sends the returned record id to a UDP server.
        /// Returns that id on success, or the negated progress marker iPART when anything in the
        /// try throws. Example: if the server address fails to parse, iPART is 8 at that moment and
        /// -8 is returned; a failed send returns -11.
        /// </summary>
        public static int Write_Event_Journal(string rConnectionString, int pKOD_EVENT, string pNAME_EVENT, UInt64 pID_USER, string vIPserver, string vPortServer )
        {
            int iREZULT = 0;
            int iERR = 0;
            int iPART = 0;
            UdpClient udpClient = null;
            

                // iPART records how far the work got; values 2 to 12 are set inside the try, so a
                // caught failure returns a number between -12 and -2, while errors before the try
                // propagate.
                iPART = 1;
                SqlConnection myPdariedConnection = new SqlConnection(rConnectionString);
                SqlCommand myCommand = new SqlCommand("valtavanSP_Write_Event_Journal", myPdariedConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add(new SqlParameter("@parKOD_EVENT", SqlDbType.Int, 4));
                myCommand.Parameters["@parKOD_EVENT"].Value = pKOD_EVENT;
                // Names longer than 300 characters are cut to the parameter Size.
                myCommand.Parameters.Add(new SqlParameter("@parNAME_EVENT", SqlDbType.VarChar, 300));
                myCommand.Parameters["@parNAME_EVENT"].Value = pNAME_EVENT;
                // BigInt is signed, so pID_USER values above Int64.MaxValue cannot be represented.
                myCommand.Parameters.Add(new SqlParameter("@parID_USER", SqlDbType.BigInt, 8));
                myCommand.Parameters["@parID_USER"].Value = pID_USER;

                    try
                    {
                        iPART = 2;
                        myPdariedConnection.Open();
                       
                        // The last row read wins; with no row, iREZULT stays 0 and 0 is still sent
                        // over UDP.
                        SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                        iPART = 3;
                        while (myReader.Read())
                        {
                            iPART = 4;
                            // The first column must arrive as a SQL decimal or numeric; any other
                            // type makes GetDecimal throw, and so does a value outside Int32 range
                            // on the cast. Either way the method returns -4.
                            iREZULT = (Int32)myReader.GetDecimal(0);
                        }
                        iPART = 5;
                        myReader.Close();
                    iPART = 6;
                                                
                    // The UDP steps share the try with the procedure call, so when they fail the
                    // procedure has already run, yet a negative code is returned.
                    int ServerPortInt = Convert.ToInt32(vPortServer);
                    iPART = 7;
                     udpClient = new UdpClient();
                    iPART = 8;
                    IPAddress IPAdressServer = IPAddress.Parse(vIPserver);
                    IPEndPoint IPServer = new IPEndPoint(IPAdressServer, ServerPortInt);

                    iPART = 9;
                    // BitConverter gives the id in machine byte order; on little-endian hardware
                    // id 300 becomes 0x2C, 0x01, 0x00, 0x00.
                    Byte[] BTIDJurnal = System.BitConverter.GetBytes(iREZULT); 
                    Byte[] sendBytes =  new Byte[5];
                    iPART = 10; 
                    // Five-byte datagram: fixed byte 0x09 followed by the four id bytes.
                    sendBytes[0] = 0x09; 
                    sendBytes[1] = BTIDJurnal[0]; 
                    sendBytes[2] = BTIDJurnal[1];
                    sendBytes[3] = BTIDJurnal[2];
                    sendBytes[4] = BTIDJurnal[3];
                    iPART = 11; 
                        udpClient.Send(sendBytes, sendBytes.Length, IPServer);

                    iPART = 12;
                 }
                    catch (Exception maeEx)
                    {                       
                        // Negating marks the result as a failure while keeping the step; for
                        // example, a failed Open leaves 2 and returns -2.
                        iPART *= -1;
                    }
                    finally
                    {
                        // udpClient is still null when the failure came before step 7, hence the
                        // check before closing it.
                        myPdariedConnection.Close();
                        if (udpClient != null)
                        {
                            udpClient.Close();
                        }
                    }
            // A negative iPART can only come from the catch, so it replaces the id; otherwise the
            // id read from the procedure is returned.
            if (iPART < 0)
            {
                iREZULT = iPART;
            }
            else
            {
                iREZULT = iREZULT;
            }
            return iREZULT;
        }

        /// <summary>
        /// Fetches one journal record by number and formats it as date, " &gt;&gt; ", name, with
        /// the date rendered by Convert.ToString in the current culture. With no matching row the
        /// date stays the DateTime.Now captured on entry and the name stays empty, so the text is
        /// the current time followed by " &gt;&gt; ".
        /// </summary>
        public static string Read_Event_Journal(string rConnectionString, int pNUMBER_RECORD)
        {
            int iSTEP = 0;
            DateTime DATE_EVENT = DateTime.Now;
            string vDATE_EVENT = "";
            string vNAME_EVENT = "";
            string vRezultEvent = "";

            iSTEP = 1;
            SqlConnection myPdariedConnection = new SqlConnection(rConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_ReadRecordJournal", myPdariedConnection);
            myCommand.CommandType = CommandType.StoredProcedure;
            myCommand.Parameters.Add(new SqlParameter("@parNumRecord", SqlDbType.Int, 4));
            myCommand.Parameters["@parNumRecord"].Value = pNUMBER_RECORD;
            
            try
            {
                    // iSTEP is already 2 before anything in the try can throw, so every caught
                    // failure gives step -2, including a NULL name that makes GetString throw.
                    iSTEP = 2;
                    myPdariedConnection.Open();
                    SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);

                    while (myReader.Read())
                    {
                        DATE_EVENT = myReader.GetDateTime(0);
                        vNAME_EVENT = myReader.GetString(1);
                    }

                    myReader.Close();
                
                    vDATE_EVENT = Convert.ToString(DATE_EVENT);
                    vRezultEvent = vDATE_EVENT + " >> " +  vNAME_EVENT; 

                    
            }
            catch (Exception)
            {
                iSTEP *= -1;
            }
            finally
            {
                myPdariedConnection.Close();
                
            }

            if (iSTEP < 0)
            {
                // The error text is a fixed prefix followed by the negative step, in practice
                // "-2".
                vRezultEvent = "Ошибка считывания журнала " + Convert.ToString(iSTEP);
            }
          
            return vRezultEvent; ;
        }

        /// <summary>
        /// Runs the connection test procedure and returns its first column as an unsigned number.
        /// Any exception gives 0, and so does an empty result, so callers see 0 for both.
        /// </summary>
        public static UInt64 TestConnectBD(string rConnectionString)
        {
            UInt64 REZULT_COMMAND = 0;
            SqlConnection myPdariedConnection = new SqlConnection(rConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_Test_Connect", myPdariedConnection);
            myCommand.CommandType = CommandType.StoredProcedure;
           
                try
                {
                    myPdariedConnection.Open();
                    SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);

                    while (myReader.Read())
                    {
                        // GetInt64 needs a bigint column; the UInt64 cast is unchecked by default,
                        // so a negative value comes back as a very large number.
                        REZULT_COMMAND = (UInt64)myReader.GetInt64(0);
                    }

                    myReader.Close();
                }
                catch (Exception)
                {
                    REZULT_COMMAND = 0;
                }
                finally
                {
                    myPdariedConnection.Close();
                }
            return REZULT_COMMAND;
        }

        /// <summary>
        /// Rebuilds reference book 2 from the XML plan returned by the system-object procedure. It
        /// loads the XML, calls ExchangeBD.CLEAR_HAND_BOOK, then writes one entry per descendant of
        /// the first vobjectes element through ExchangeBD.WRITE_OBJECT_TO_HB. Returns 0 on success,
        /// or the NPART value at the failure: 1 before the reader starts; 2 while loading, clearing
        /// or locating vobjectes; 4 inside the write loop.
        /// </summary>
        public static int FormSystReferenceBook(string pConnectionString)
        {
            int iREZULT = 0;
            // NREFER selects the reference book that is cleared and filled; this method uses 2 and
            // FormInfReferenceBook uses 1.
            int NREFER = 2;

            string ParamPath = "";
            XElement NODEpath = null;
            int NPART = 0;
            XDocument XDOCUMENT = null;
            string vID = "";
            string vName = "";

            try
            {
                NPART = 1;
                SqlConnection myPdariedConnection = new SqlConnection(pConnectionString);
                SqlCommand myCommand = new SqlCommand("valtavanSP_Get_PLAN_SYSTEM_OBJ", myPdariedConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                myCommand.Parameters.Add(new SqlParameter("@parKOD_PLAN_SYSTEM_OBJ", SqlDbType.Int, 4));
                // The plan code sent is fixed at 1.
                myCommand.Parameters["@parKOD_PLAN_SYSTEM_OBJ"].Value = 1;
                

                // The using block disposes the connection even if Open or ExecuteReader throws;
                // the outer catch then reports NPART 1.
                using (myPdariedConnection)
                {
                    myPdariedConnection.Open();
                    SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);

                    NPART = 2;
                    // Only the last row's XML is kept; with no row, XDOCUMENT stays null, the
                    // XPath call below throws and 2 is returned.
                    while (myReader.Read())
                    {
                        System.Data.SqlTypes.SqlXml xmTEST = myReader.GetSqlXml(0);
                        System.Xml.XmlReader XREADER = xmTEST.CreateReader();
                        XDOCUMENT = XDocument.Load(XREADER);
                    }
                    myReader.Close();
                    myPdariedConnection.Close();
                }
                    // Clearing comes after the XML loads but before any write, so a failure in the
                    // loop leaves the book holding only the entries written so far.
                    ExchangeBD.CLEAR_HAND_BOOK(pConnectionString, NREFER);

                    ParamPath = "//vobjectes";
                    // XPathSelectElement returns the first vobjectes element in document order, or
                    // null, which also ends with return code 2.
                    NODEpath = XDOCUMENT.XPathSelectElement(ParamPath);
                    // Descendants() walks every nested level, not just direct children, so nested
                    // elements become flat entries. Each one needs a numeric id and a Name
                    // attribute; otherwise the missing attribute or Convert.ToInt64 throws and 4
                    // is returned.
                    foreach (XElement segment in NODEpath.Descendants())
                    {
                        NPART = 4;
                        vID = segment.Attribute("id").Value;
                        vName = segment.Attribute("Name").Value;
                        long IDNODE1 = Convert.ToInt64(vID);
                        ExchangeBD.WRITE_OBJECT_TO_HB(pConnectionString, IDNODE1, vName, NREFER);
                    
                        
                    }
                    iREZULT = 0;
            }
            catch (Exception)
            {
                // Failures here come back as small positive codes, unlike the negative codes
                // elsewhere in the class; only 0 means success.
                iREZULT = NPART;
               
            }
            return iREZULT;
        }

        /// <summary>
        /// Same steps as FormSystReferenceBook, but it reads the plan from the object procedure and
        /// fills reference book 1; the return codes match: 0 for success, or 1, 2 or 4 for the
        /// stage that threw.
        /// </summary>
        public static int FormInfReferenceBook(string pConnectionString)
        {
            int iREZULT = 0;
            int NREFER = 1;

            string ParamPath = "";
            XElement NODEpath = null;
            int NPART = 0;
            XDocument XDOCUMENT = null;

            string vID = "";
            string vName = "";

            try
            {
                NPART = 1;
                SqlConnection myPdariedConnection = new SqlConnection(pConnectionString);
                SqlCommand myCommand = new SqlCommand("valtavanSP_Get_PLAN_OBJECT", myPdariedConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                
                myCommand.Parameters.Add(new SqlParameter("@parKOD_PLAN_OBJECT", SqlDbType.Int, 4));
                myCommand.Parameters["@parKOD_PLAN_OBJECT"].Value = 1;


                using (myPdariedConnection)
                {
                    myPdariedConnection.Open();
                    SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);

                    NPART = 2;
                    while (myReader.Read())
                    {
                        System.Data.SqlTypes.SqlXml xmTEST = myReader.GetSqlXml(0);
                        System.Xml.XmlReader XREADER = xmTEST.CreateReader();
                        XDOCUMENT = XDocument.Load(XREADER);
                    }
                    myReader.Close();
                    myPdariedConnection.Close();
                }
                // CLEAR_HAND_BOOK runs with NPART still 2, so a failure there is reported the same
                // way as a failed XML load.
                ExchangeBD.CLEAR_HAND_BOOK(pConnectionString, NREFER);

                ParamPath = "//vobjectes";
                NODEpath = XDOCUMENT.XPathSelectElement(ParamPath);
                // A non-numeric id makes Convert.ToInt64 throw and stops the loop with code 4,
                // after earlier entries were already written.
                foreach (XElement segment in NODEpath.Descendants())
                {
                    NPART = 4;
                    vID = segment.Attribute("id").Value;
                    vName = segment.Attribute("Name").Value;

                    long IDNODE1 = Convert.ToInt64(vID);
                    ExchangeBD.WRITE_OBJECT_TO_HB(pConnectionString, IDNODE1, vName, NREFER);


                }
                iREZULT = 0;
            }
            catch (Exception)
            {
                iREZULT = NPART;

            }
            return iREZULT;
        }

        /// <summary>
        /// Looks up a user id by login through a BigInt output parameter; a SqlException becomes
        /// ApplicationException. If the procedure leaves the output NULL, ToString gives an empty
        /// string and Convert.ToUInt64 throws FormatException to the caller; a negative id throws
        /// OverflowException.
        /// </summary>
        public static UInt64 Read_ID_USER_BY_LOGIN(string pConnectionString, string pLoginUser)
        {
            UInt64 rezult = 0;
            SqlConnection myPdariedConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_Get_IDuser_By_Login", myPdariedConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            // Logins longer than 150 characters are cut to the parameter Size before being sent.
            myCommand.Parameters.Add(new SqlParameter("@parLOGIN_USER", SqlDbType.VarChar, 150));
            myCommand.Parameters["@parLOGIN_USER"].Value = pLoginUser;
            myCommand.Parameters.Add(new SqlParameter("@parID_USER", SqlDbType.BigInt, 8, ParameterDirection.Output, false, 0, 0, "ID_USER", DataRowVersion.Default, null));

            try
            {
                myPdariedConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException maeEx)
            {
                throw new ApplicationException("Read_ID_USER_BY_LOGIN error. " + maeEx.Message);
            }
            finally
            {
                myPdariedConnection.Close();
            }

            string vIDuser = myCommand.Parameters["@parID_USER"].Value.ToString();
            rezult = Convert.ToUInt64(vIDuser);
            return rezult;
        }
  
        /// <summary>
        /// Finds the element whose id attribute equals ID_ODJECT in one of three XML plans and
        /// reports the id of its highest ancestor that still carries an id. PrizObj picks the
        /// procedure: 0 object plan, 1 system-object plan, 2 class plan, each asked for plan code
        /// 1.
        /// </summary>
        public static UInt64 GetID_RootNode(string pConnectionString, int PrizObj, string ID_ODJECT)
        {
            UInt64 rezult = 0;
            int iSTEP = 0;
            XDocument XDOCUMENT = null;
            string Pathstr = "";
            string ParamProc = "";
            string ParamProcName = "";

            try
            {
                iSTEP = 1;
                // Any other PrizObj leaves the procedure and parameter names empty, so the command
                // fails before the reader opens and the step-1 code is returned.
                if (PrizObj == 0) 
                {
                    ParamProc = "valtavanSP_Get_PLAN_OBJECT";
                    ParamProcName = "@parKOD_PLAN_OBJECT";
                }
                if (PrizObj == 1)
                {
                    ParamProc = "valtavanSP_Get_PLAN_SYSTEM_OBJ";
                    ParamProcName = "parKOD_PLAN_SYSTEM_OBJ";
                }
                if (PrizObj == 2)
                {
                    ParamProc = "valtavanSP_Get_PLAN_CLASS";
                    ParamProcName = "@parKOD_PLAN_CLASS";
                }

                SqlConnection myPdariedConnectionZ = new SqlConnection(pConnectionString);
                SqlCommand myCommandZ = new SqlCommand(ParamProc, myPdariedConnectionZ);
                myCommandZ.CommandType = CommandType.StoredProcedure;

                myCommandZ.Parameters.Add(new SqlParameter(ParamProcName, SqlDbType.Int, 4));
                myCommandZ.Parameters[ParamProcName].Value = 1;

                using (myPdariedConnectionZ)
                {
                    myPdariedConnectionZ.Open();
                    SqlDataReader myReader = myCommandZ.ExecuteReader(CommandBehavior.SingleRow);

                    iSTEP = 2;
                    while (myReader.Read())
                    {
                        System.Data.SqlTypes.SqlXml xmTEST = myReader.GetSqlXml(0);
                        System.Xml.XmlReader XREADER = xmTEST.CreateReader();
                        XDOCUMENT = XDocument.Load(XREADER);
                    }
                    myReader.Close();
                    myPdariedConnectionZ.Close();
                }
                // The XPath searches the whole document for any element with that id and takes the
                // first match in document order.
                Pathstr = string.Format("//*[@id=\"{0}\"]", ID_ODJECT);

                XElement NODEpath = XDOCUMENT.XPathSelectElement(Pathstr);

                // "0000" converts to 0. If no element matched, NODEpath is null and the Ancestors
                // call throws at once, giving 0.
                string vIDrezult = "0000";
                try
                {
                    // Ancestors() runs from the nearest parent up to the document root, and each
                    // pass overwrites vIDrezult. The first ancestor without an id attribute makes
                    // .Value throw, and the catch converts the last id stored. rezult is set only
                    // in that catch, so if every ancestor has an id the method returns 0.
                    foreach (XElement segment in NODEpath.Ancestors())
                    {
                        string vIDZ = segment.Attribute("id").Value;
                        vIDrezult = vIDZ;
                    }
                }
                catch (Exception)
                {
                    // If the stored id is not numeric, this conversion throws out of the inner
                    // catch to the outer one, which reports step 2.
                    rezult = Convert.ToUInt64(vIDrezult);
                }
            }
            catch (Exception)	
            {
                // Converting the negative step wraps in the default unchecked context: step 1
                // returns 18446744073709551615 and step 2 returns 18446744073709551614.
                rezult = (UInt64)(-1 * iSTEP);
            }
            return rezult;
        }




        /// <summary>
        /// Writes one row of two 64-bit values for a parameter and object through the HBInt
        /// procedure and returns its ERROR_COD output. A SqlException is rewrapped as
        /// ApplicationException, and a NULL ERROR_COD makes the final cast throw
        /// InvalidCastException.
        /// </summary>
        public static int WRITE_ROW_PARAM_HBINT(string pConnectionString, UInt64 pID_PARAM, DateTime pDATE_CREATE, UInt64 ulVARVALUE_1, UInt64 ulVARVALUE_2, UInt64 pID_OBJECT)
        {
            int iREZULT = 0;
            SqlConnection myPdariedConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_WriteParam_HBInt", myPdariedConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            // All five inputs are BigInt, which is signed, so UInt64 arguments above
            // Int64.MaxValue cannot be represented.
            myCommand.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_PARAM"].Value = pID_PARAM;
            myCommand.Parameters.Add(new SqlParameter("@parDATE_CREATE", SqlDbType.DateTime, 8));
            myCommand.Parameters["@parDATE_CREATE"].Value = pDATE_CREATE;
            myCommand.Parameters.Add(new SqlParameter("@parVALUE_1", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parVALUE_1"].Value = ulVARVALUE_1;
            myCommand.Parameters.Add(new SqlParameter("@parVALUE_2", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parVALUE_2"].Value = ulVARVALUE_2;
            myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OBJECT"].Value = pID_OBJECT; 
            myCommand.Parameters.Add(new SqlParameter("@parERROR_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "ERROR_COD", DataRowVersion.Default, null));

            try
            {
                myPdariedConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException maeEx)
            {
                throw new ApplicationException("WRITE_ROW_PARAM_HBINT error. " + maeEx.Message);
            }
            finally
            {
                myPdariedConnection.Close();
            }
            iREZULT = (int)myCommand.Parameters["@parERROR_COD"].Value;
            return iREZULT;
        }

        /// <summary>
        /// Same call shape as WRITE_ROW_PARAM_HBINT, except that the second value is text of up to
        /// 200 characters, sent to the HT write procedure; ERROR_COD is relayed the same way.
        /// </summary>
        public static int WRITE_ROW_PARAM_HT(string pConnectionString, UInt64 pID_PARAM, DateTime pDATE_CREATE, UInt64 ulVARVALUE_1, string sVARVALUE_2, UInt64 pID_OBJECT)
        {
            int iREZULT = 0;
            SqlConnection myPdariedConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_WriteParam_HT", myPdariedConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_PARAM"].Value = pID_PARAM;
            myCommand.Parameters.Add(new SqlParameter("@parDATE_CREATE", SqlDbType.DateTime, 8));
            myCommand.Parameters["@parDATE_CREATE"].Value = pDATE_CREATE;
            myCommand.Parameters.Add(new SqlParameter("@parVALUE_1", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parVALUE_1"].Value = ulVARVALUE_1;
            myCommand.Parameters.Add(new SqlParameter("@parVALUE_2", SqlDbType.VarChar, 200));
            myCommand.Parameters["@parVALUE_2"].Value = sVARVALUE_2;
            myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OBJECT"].Value = pID_OBJECT; 
            myCommand.Parameters.Add(new SqlParameter("@parERROR_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "ERROR_COD", DataRowVersion.Default, null));

            try
            {
                myPdariedConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException maeEx)
            {
                throw new ApplicationException("WRITE_ROW_PARAM_HBINT error. " + maeEx.Message);
            }
            finally
            {
                myPdariedConnection.Close();
            }
            iREZULT = (int)myCommand.Parameters["@parERROR_COD"].Value;
            return iREZULT;
        }

        /// <summary>
        /// Takes the same arguments as WRITE_ROW_PARAM_HT but calls valtavanSP_WriteParamRow_HT
        /// instead; this method only relays that procedure's ERROR_COD, and a SqlException still
        /// becomes ApplicationException.
        /// </summary>
        public static int WRITE_ROW_PARAM_HT_WITH_CHECK(string pConnectionString, UInt64 pID_PARAM, DateTime pDATE_CREATE, UInt64 ulVARVALUE_1, string sVARVALUE_2, UInt64 pID_OBJECT)
        {
            int iREZULT = 0;
            SqlConnection myPdariedConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_WriteParamRow_HT", myPdariedConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_PARAM"].Value = pID_PARAM;
            myCommand.Parameters.Add(new SqlParameter("@parDATE_CREATE", SqlDbType.DateTime, 8));
            myCommand.Parameters["@parDATE_CREATE"].Value = pDATE_CREATE;
            myCommand.Parameters.Add(new SqlParameter("@parVALUE_1", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parVALUE_1"].Value = ulVARVALUE_1;
            myCommand.Parameters.Add(new SqlParameter("@parVALUE_2", SqlDbType.VarChar, 200));
            myCommand.Parameters["@parVALUE_2"].Value = sVARVALUE_2;
            myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OBJECT"].Value = pID_OBJECT; 
            myCommand.Parameters.Add(new SqlParameter("@parERROR_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "ERROR_COD", DataRowVersion.Default, null));

            try
            {
                myPdariedConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException maeEx)
            {
                throw new ApplicationException("WRITE_ROW_PARAM_HBINT error. " + maeEx.Message);
            }
            finally
            {
                myPdariedConnection.Close();
            }
            iREZULT = (int)myCommand.Parameters["@parERROR_COD"].Value;
            return iREZULT;
        }

        /// <summary>
        /// Returns the COUNT_OBJECT output for a document, or -1 when the call raises a
        /// SqlException. The cast is inside the try, but a NULL count raises InvalidCastException,
        /// which this catch does not take, so it reaches the caller.
        /// </summary>
        public static int CHECK_DOCUMENT_INTO_SECTION(string pConnectionString, UInt64 pID_DOC)
        {
            int iREZULT = 0;
            SqlConnection myPdariedConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_CHECK_DOCUMENT_INTO_SECTION", myPdariedConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_DOCUMENT", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_DOCUMENT"].Value = pID_DOC; 
            myCommand.Parameters.Add(new SqlParameter("@COUNT_OBJECT", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "COUNT_OBJECT", DataRowVersion.Default, null));

            try
            {
                myPdariedConnection.Open();
                myCommand.ExecuteNonQuery();
                iREZULT = (int)myCommand.Parameters["@COUNT_OBJECT"].Value;
            }
            catch (SqlException)
            {
                iREZULT = -1;
            }
            finally
            {
                myPdariedConnection.Close();
            }
          
            return iREZULT;
        }

        /// <summary>
        /// Same pattern for a section, with a BigInt count returned as long; -1 marks a
        /// SqlException, and a NULL count throws InvalidCastException to the caller.
        /// </summary>
        public static long CHECK_NUMBER_DOCUMENT_INTO_SECTION(string pConnectionString, UInt64 pID_SECTION)
        {
            long iREZULT = 0;
            SqlConnection myPdariedConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_CHECK_PRESENT_DOCUMENT_INTO_SECTION", myPdariedConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_SECTION", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_SECTION"].Value = pID_SECTION;
            
            myCommand.Parameters.Add(new SqlParameter("@COUNT_OBJECT", SqlDbType.BigInt, 0, ParameterDirection.Output, false, 0, 0, "COUNT_OBJECT", DataRowVersion.Default, null));

            try
            {
                myPdariedConnection.Open();
                myCommand.ExecuteNonQuery();
                iREZULT = (long)myCommand.Parameters["@COUNT_OBJECT"].Value;
            }
            catch (SqlException)
            {
                iREZULT = -1;
            }
            finally
            {
                myPdariedConnection.Close();
            }
           
            return iREZULT;
        }

        /// <summary>
        /// Deletes the row matching parameter, first value and object. Returns ERROR_COD, or -1 on
        /// a SqlException instead of throwing, unlike the write methods.
        /// </summary>
        public static int DELETE_ROW_PARAM_HT(string pConnectionString, UInt64 pID_PARAM, UInt64 ulVARVALUE_1, UInt64 pID_OBJECT)
        {
            int iREZULT = 0;
                SqlConnection myPdariedConnection = new SqlConnection(pConnectionString);
                SqlCommand myCommand = new SqlCommand("valtavanSP_DeleteRowParam_HT", myPdariedConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                myCommand.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.BigInt, 8));
                myCommand.Parameters["@parID_PARAM"].Value = pID_PARAM;
                myCommand.Parameters.Add(new SqlParameter("@parVALUE_1", SqlDbType.BigInt, 8));
                myCommand.Parameters["@parVALUE_1"].Value = ulVARVALUE_1;
                myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.BigInt, 8));
                myCommand.Parameters["@parID_OBJECT"].Value = pID_OBJECT; 
                myCommand.Parameters.Add(new SqlParameter("@parERROR_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "ERROR_COD", DataRowVersion.Default, null));
                try
                {
                    myPdariedConnection.Open();
                    myCommand.ExecuteNonQuery();
                    iREZULT = (int)myCommand.Parameters["@parERROR_COD"].Value;
                }
                catch (SqlException)
                {
                    iREZULT = -1;
                }
                finally
                {
                    myPdariedConnection.Close();
                }
            return iREZULT;
        }

        /// <summary>
        /// Sends the same six values as WRITE_ROW_PARAM_HT to the update procedure and returns
        /// ERROR_COD; a SqlException becomes ApplicationException.
        /// </summary>
        public static int UPDATE_ROW_PARAM_HT(string pConnectionString, UInt64 pID_PARAM, DateTime pDATE_CREATE, UInt64 ulVARVALUE_1, string sVARVALUE_2, UInt64 pID_OBJECT)
        {
            int iREZULT = 0;
            SqlConnection myPdariedConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_UpdateParam_HT", myPdariedConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_PARAM"].Value = pID_PARAM;
            myCommand.Parameters.Add(new SqlParameter("@parDATE_CREATE", SqlDbType.DateTime, 8));
            myCommand.Parameters["@parDATE_CREATE"].Value = pDATE_CREATE;
            myCommand.Parameters.Add(new SqlParameter("@parVALUE_1", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parVALUE_1"].Value = ulVARVALUE_1;
            myCommand.Parameters.Add(new SqlParameter("@parVALUE_2", SqlDbType.VarChar, 200));
            myCommand.Parameters["@parVALUE_2"].Value = sVARVALUE_2;
            myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OBJECT"].Value = pID_OBJECT; 
            myCommand.Parameters.Add(new SqlParameter("@parERROR_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "ERROR_COD", DataRowVersion.Default, null));

            try
            {
                myPdariedConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException maeEx)
            {
                throw new ApplicationException("UPDATE_ROW_PARAM_HBINT error. " + maeEx.Message);
            }
            finally
            {
                myPdariedConnection.Close();
            }
            iREZULT = (int)myCommand.Parameters["@parERROR_COD"].Value;
            return iREZULT;
        }

        /// <summary>
        /// Variant with two text values, each VarChar(100) and cut to that Size, sent to the HBStr
        /// write procedure; returns ERROR_COD.
        /// </summary>
        public static int WRITE_ROW_PARAM_HBSTR(string pConnectionString, UInt64 pID_PARAM, DateTime pDATE_CREATE, string pVARVALUE_1, string pVARVALUE_2, UInt64 pID_OBJECT)
        {
            int iREZULT = 0;
            SqlConnection myPdariedConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_WriteParam_HBStr", myPdariedConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_PARAM"].Value = pID_PARAM;
            myCommand.Parameters.Add(new SqlParameter("@parDATE_CREATE", SqlDbType.DateTime, 8));
            myCommand.Parameters["@parDATE_CREATE"].Value = pDATE_CREATE;
            myCommand.Parameters.Add(new SqlParameter("@parVALUE_1", SqlDbType.VarChar, 100));
            myCommand.Parameters["@parVALUE_1"].Value = pVARVALUE_1;
            myCommand.Parameters.Add(new SqlParameter("@parVALUE_2", SqlDbType.VarChar, 100));
            myCommand.Parameters["@parVALUE_2"].Value = pVARVALUE_2;
            myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OBJECT"].Value = pID_OBJECT; 
            myCommand.Parameters.Add(new SqlParameter("@parERROR_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "ERROR_COD", DataRowVersion.Default, null));

            try
            {
                myPdariedConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException maeEx)
            {
                throw new ApplicationException("WRITE_ROW_PARAM_HBINT error. " + maeEx.Message);
            }
            finally
            {
                myPdariedConnection.Close();
            }
            iREZULT = (int)myCommand.Parameters["@parERROR_COD"].Value;
            return iREZULT;
        }

        /// <summary>
        /// Removes entries by parameter id alone through the HBStr delete procedure and returns
        /// ERROR_COD; a SqlException becomes ApplicationException.
        /// </summary>
        public static int Delete_PARAM_HBSTR(string pConnectionString, UInt64 pID_PARAM)
        {
            int iREZULT = 0;
            SqlConnection myPdariedConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_DeleteParam_HBStr", myPdariedConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_PARAM"].Value = pID_PARAM;
            myCommand.Parameters.Add(new SqlParameter("@parERROR_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "ERROR_COD", DataRowVersion.Default, null));

            try
            {
                myPdariedConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException maeEx)
            {
                throw new ApplicationException("DeleteFCP error." + maeEx.Message);
            }
            finally
            {
                myPdariedConnection.Close();
            }
            iREZULT = (int)myCommand.Parameters["@parERROR_COD"].Value;
            return iREZULT;
        }

        /// <summary>
        /// Same as Delete_PARAM_HBSTR but calls the HBInt delete procedure.
        /// </summary>
        public static int Delete_PARAM_HBINT(string pConnectionString, UInt64 pID_PARAM)
        {
            int iREZULT = 0;
            SqlConnection myPdariedConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_DeleteParam_HBInt", myPdariedConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_PARAM"].Value = pID_PARAM;
            myCommand.Parameters.Add(new SqlParameter("@parERROR_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "ERROR_COD", DataRowVersion.Default, null));

            try
            {
                myPdariedConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException maeEx)
            {
                throw new ApplicationException("DeleteFCP error." + maeEx.Message);
            }
            finally
            {
                myPdariedConnection.Close();
            }
            iREZULT = (int)myCommand.Parameters["@parERROR_COD"].Value;
            return iREZULT;
        }


        /// <summary>
        /// Same as Delete_PARAM_HBSTR but calls the HT delete procedure, keyed only on the
        /// parameter id.
        /// </summary>
        public static int Delete_PARAM_HT(string pConnectionString, UInt64 pID_PARAM)
        {
            int iREZULT = 0;
            SqlConnection myPdariedConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_DeleteParam_HT", myPdariedConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_PARAM"].Value = pID_PARAM;
            myCommand.Parameters.Add(new SqlParameter("@parERROR_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "ERROR_COD", DataRowVersion.Default, null));

            try
            {
                myPdariedConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException maeEx)
            {
                throw new ApplicationException("DeleteHT error." + maeEx.Message);
            }
            finally
            {
                myPdariedConnection.Close();
            }
            iREZULT = (int)myCommand.Parameters["@parERROR_COD"].Value;
            return iREZULT;
        }

    }
}
