/*
 * Simulates one pass through a stored process model and reports the route taken together with a
 * randomly drawn total duration. Each distinct element of the process gets a number from 1 upward.
 * Each element's minimum and maximum duration is fetched according to its type code. The stored
 * connections between elements are loaded into a square matrix whose cells hold codes 1, 5 or 7. A
 * walk then starts at a given element, draws a duration for each element it visits, records
 * operation data for type 1 elements, and follows matching cells until it reaches a type 6 or 7
 * element or finds no link. TAKE_ATTRIB_EVENT_OUTPUT_DELAY_DAY supplies the range for type 6
 * elements, and GetTimePerfomProc_TEST repeats the main method step for step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace GaldaZa
{
  /// <summary>
  /// Holds only static methods and no fields, so calls share no state inside this class; each
  /// database read opens its own connection.
  /// </summary>
  public class CL_PERFOM_PROC_DAY

  {
    #region static
    /// <summary>
    /// Returns four parts joined by '=': the visited element numbers, each followed by '-'; the
    /// summed drawn duration; the id of the last visited element; and the last drawn duration. For
    /// example, a walk over numbers 3, 1 and 4 with draws 2.5, 4 and 1.25 yields "3-1-4-=7.75="
    /// followed by element 4's id and "=1.25".
    /// </summary>
    public static string GetTimePerfomProc(
string connectionString
        , long IdCurrentProc
        , long IdInputEvent
        , int Rate_Time
        , string KeyDateTime
        , long pToken
)
    {
      int iStep = 0;
      string sRet = "";
      string sIdInputEvent = "";
      double dSumDurationProc = 0;
      double dLastDuration = 0;
      Cl_RollBO cls = (new Cl_RollBO(connectionString));
      var g_BOList = cls.ReadRollBO_ADD(IdCurrentProc);
      // Maps each element id, boxed as long, to its sequence number; lookups must pass a long,
      // because a boxed int key never equals a boxed long key.
      Hashtable htNum = new Hashtable();
      int iNum = 0;
      foreach (Cl_Name_Id_Kod_Sygn el in g_BOList)
      {
        long lnKey = el.propID_BO;
        if (!htNum.ContainsKey(lnKey))
        {
          iNum += 1;
          htNum.Add(lnKey, iNum);
        }


      }

      // l is the count of distinct ids, which is the highest sequence number handed out.
      int l = iNum;
      List<Cl_BO_for_Model> g_Rand = new List<Cl_BO_for_Model>();

      // Hashtable enumeration order is not insertion order, so g_Rand is unordered; later lookups
      // go by propKOD_M, so the order does not matter.
      foreach (long lnKey in htNum.Keys)
      {
        string ssKey = Convert.ToString(lnKey);
        int iValue = (int)htNum[lnKey];
        // Single throws InvalidOperationException if g_BOList holds the same id more than once, so
        // each id must appear exactly once in the list.
        Cl_Name_Id_Kod_Sygn pp = g_BOList.Where(elNameId => elNameId.propID_BO == lnKey).Single<Cl_Name_Id_Kod_Sygn>();
        Cl_BO_for_Model pk;
        pk = new Cl_BO_for_Model();
        pk.propNAME_BO = pp.propNAME_BO;
        pk.propID_BO = lnKey;
        pk.propKOD_TYPE_BO = pp.propKOD_TYPE_BO;
        pk.propSYGN_Y = pp.propSYGN_Y;
        pk.propKOD_M = iValue;
        // The reader returns text "min-max" in the unit chosen by Rate_Time; both parts must parse
        // as Int32 or Convert throws FormatException.
        if (pp.propKOD_TYPE_BO == 1)
        {
          string sAttrib = ReadBD.TAKE_ATTRIB_BO_TIME(connectionString, lnKey, Rate_Time);

          string[] sParam = sAttrib.Split('-');

          pk.propMIN_DURATION = Convert.ToInt32(sParam[0]);
          pk.propMAX_DURATION = Convert.ToInt32(sParam[1]);

        }

        // Types 2 and 3 carry a third part, a percentage that the walk later compares with a roll
        // from 1 to 100.
        if (pp.propKOD_TYPE_BO == 2 || pp.propKOD_TYPE_BO == 3)
        {
          string sAttrib = ReadBD.TAKE_ATTRIB_IF_TIME(connectionString, lnKey, Rate_Time);

          string[] sParam = sAttrib.Split('-');

          pk.propMIN_DURATION = Convert.ToInt32(sParam[0]);
          pk.propMAX_DURATION = Convert.ToInt32(sParam[1]);
          pk.propPROBABILITY_YES = Convert.ToInt32(sParam[2]);

        }

        if (pp.propKOD_TYPE_BO == 6)
        {
          string sAttrib = TAKE_ATTRIB_EVENT_OUTPUT_DELAY_DAY(connectionString, lnKey, Rate_Time);

          string[] sParam = sAttrib.Split('-');

          pk.propMIN_DURATION = Convert.ToInt32(sParam[0]);
          pk.propMAX_DURATION = Convert.ToInt32(sParam[1]);
        }

        // Four parts are expected; only the first two reach the model, but the third must still
        // parse as Int32 or the conversion throws.
        if (pp.propKOD_TYPE_BO == 7)
        {
          string sAttrib = ReadBD.TAKE_ATTR_EVENT_OUT_TIME_DELAY(connectionString, lnKey, Rate_Time);
          string[] sParam = sAttrib.Split('-');

          pk.propMIN_DURATION = Convert.ToInt32(sParam[0]);
          pk.propMAX_DURATION = Convert.ToInt32(sParam[1]);
          int iDate = Convert.ToInt32(sParam[2]);
          string sFormatType = sParam[3];
        }
        if (pp.propKOD_TYPE_BO == 8)
        {
          pk.propMIN_DURATION = 0;
          pk.propMAX_DURATION = 0;
        }
        g_Rand.Add(pk);
      }



      // Sequence numbers start at 1, so the matrix needs one extra row and column, and index 0
      // stays unused; three elements give a 4 by 4 matrix.
      int lenMatrix = l + 1;
      int[,] matrixEvent = new int[lenMatrix, lenMatrix];
      for (int i = 0; i < lenMatrix; i++)
      {
        for (int j = 0; j < lenMatrix; j++)
        {
          matrixEvent[i, j] = 0;
        }

      }

      // Declared outside the read loop, so a row whose kind is not 0, 1 or 2 writes whatever value
      // the previous row set, or -1 if it is the first row.
      int iTypeOy = -1;
      try
      {
        {
          iStep = 1;
          SqlConnection sqlConnection1 = new SqlConnection(connectionString);
          // Each row describes one connection of the process: column 2 is the source id, column 3
          // the target id and column 4 the connection kind; GetInt64, GetInt32 and GetString throw
          // on a database null.
          SqlCommand sqlSelectCommand1 = new SqlCommand("valtavanSP_READ_DATA_CONNECTION", sqlConnection1)
          {
            CommandType =
            System.Data.CommandType.StoredProcedure
          };
          sqlSelectCommand1.Parameters.Add(new SqlParameter("@parID_BP", System.Data.SqlDbType.BigInt, 8));
          sqlSelectCommand1.Parameters["@parID_BP"].Value = IdCurrentProc;
          using (sqlConnection1)
          {
            sqlConnection1.Open();
            {
              SqlDataReader reader = sqlSelectCommand1.ExecuteReader();

              while (reader.Read())
              {
                string sKey = Convert.ToString(reader.GetInt64(0));
                string sValue = Convert.ToString(reader.GetInt32(1));
                long lnIdIn = reader.GetInt64(2);
                long lnIdOut = reader.GetInt64(3);
                int iTypeSTValtavan = reader.GetInt32(4);
                string sKeyEvent = reader.GetString(5);
                // Links whose source or target is not an element of this process are skipped; a
                // later row for the same pair overwrites the cell.
                if (htNum.ContainsKey(lnIdIn) && htNum.ContainsKey(lnIdOut))
                {
                  int iO = (int)htNum[lnIdIn];
                  int iP = (int)htNum[lnIdOut];
                  if (iTypeSTValtavan == 0)
                  {
                    iTypeOy = 1; ///.OK
                  }
                  if (iTypeSTValtavan == 1)
                  {
                    iTypeOy = 5; ///.FALSE
                  }
                  if (iTypeSTValtavan == 2)
                  {
                    iTypeOy = 7; ///.ALT
                  }
                  // Example: a kind 1 row from the element numbered 2 to the element numbered 4
                  // sets matrixEvent[2, 4] to 5.
                  matrixEvent[iO, iP] = iTypeOy;

                }
              }
              reader.Close();


            }
          }


          {
            string sPathEvent = "";

            // Unboxing the Hashtable result throws NullReferenceException when IdInputEvent is not
            // one of the process's elements.
            int iStartIndex = (int)htNum[IdInputEvent];
            int iIndex = 0;
            int iKodEventFromMatrix = iStartIndex;
            int iOy = 0;
            int iExit = 1;
            // iExit is reset at the top of each pass and set back to 1 only when a next element is
            // found, so the walk ends at the first element without a matching link.
            while (iExit == 1)
            {
              iExit = 0;
              int iKodType = 0;
              Cl_BO_for_Model pElement = null;
              iKodType = 0;



              // The path records sequence numbers, not element ids.
              sPathEvent += Convert.ToString(iKodEventFromMatrix) + "-";
              {
                pElement = g_Rand.Where(elNameId_M => elNameId_M.propKOD_M == iKodEventFromMatrix).Single<Cl_BO_for_Model>();
                iKodType = pElement.propKOD_TYPE_BO;
                // Overwritten on every pass, so after the loop it holds the id of the last element
                // visited.
                sIdInputEvent = Convert.ToString(pElement.propID_BO);
                long lIdBO = pElement.propID_BO;

                if (iKodType == 1)
                {
                  // Only type 1 elements record operation parameters and resources, keyed by
                  // KeyDateTime, the process id and pToken; this happens before their duration is
                  // drawn.
                  Cl_OBJECT_OPERATION.SAVE_PARAM_OBJECT_FOR_OPERATION_TO_RUN(connectionString, KeyDateTime, IdCurrentProc, lIdBO, pToken);
                }


                int iQ = 0;
                int iW = 0;
                if (iKodType == 1)
                {
                  // iQ and iW are always zero here.
                  Cl_OBJECT_OPERATION.SAVE_RESOURCE_FOR_OPERATION_TO_RUN(connectionString, KeyDateTime, IdCurrentProc, lIdBO, pToken, iQ, iW);
                }

                // Types 4 and 5 add no time and leave dLastDuration unchanged, so the last
                // duration can belong to an earlier element.
                int iIsConnectionNoAndMix = 0;
                if (iKodType == 4 || iKodType == 5)
                {
                  iIsConnectionNoAndMix = 1;
                }

                if (iIsConnectionNoAndMix != 1)
                {
                  int iMin = pElement.propMIN_DURATION;
                  int iMax = pElement.propMAX_DURATION;

                  double dNum = Cl_CommonFunction.GetRandomNormValue(iMin, iMax);

                  dSumDurationProc += dNum;
                  dLastDuration = dNum;
                }

                // Types 6 and 7 end the walk after their duration is counted, so their outgoing
                // links are never read.
                if (iKodType == 6 || iKodType == 7)
                {
                  iExit = 0;
                  break;
                }

                // A roll at or below the element's probability follows the first cell coded 5;
                // otherwise the walk follows the first cell coded 7. With a probability of 30, a
                // roll of 30 or less takes the code 5 link.
                if (iKodType == 2 || iKodType == 3)
                {
                  int iProbability = pElement.propPROBABILITY_YES;
                  int iResult = Cl_Random_VALTAVAN.GetRandomNum(1, 100);
                  if (iResult <= iProbability)
                  {
                    // The scan runs from column 0 upward, so when several links share a code the
                    // lowest number wins; if none matches, the walk stops here.
                    for (int i = 0; i < lenMatrix; i++)
                    {
                      iOy = matrixEvent[iKodEventFromMatrix, i];
                      if (iOy == 5)
                      {
                        iKodEventFromMatrix = i;
                        iExit = 1;
                        break;
                      }


                    }
                  }
                  else
                  {
                    for (int i = 0; i < lenMatrix; i++)
                    {
                      iOy = matrixEvent[iKodEventFromMatrix, i];
                      if (iOy == 7)
                      {
                        iKodEventFromMatrix = i;
                        iExit = 1;
                        break;
                      }


                    }

                  }

                }
                else
                {
                  // Every other type follows its first link coded 1.
                  for (int i = 0; i < lenMatrix; i++)
                  {
                    iIndex = matrixEvent[iKodEventFromMatrix, i];
                    if (iIndex == 1)
                    {
                      iKodEventFromMatrix = i;
                      iExit = 1;
                      break;
                    }


                  }


                }
              }

            }
            // "0.00" rounds to two decimal places with the current culture's decimal separator, so
            // 7.456 becomes "7.46", or "7,46" under a culture that uses a comma.
            string sTotalDuration = string.Format("{0:0.00}", dSumDurationProc);
            string sLastDurationDuration = string.Format("{0:0.00}", dLastDuration);
            sRet = sPathEvent + "=" + sTotalDuration + "=" + sIdInputEvent + "=" + sLastDurationDuration;

            return sRet;

          }
        }
      }
      catch (SqlException se)
      {
        // iStep is set to 1 before any call that can fail, so this message always carries 1. Only
        // SqlException is wrapped; failures in the attribute readers above happen before the try
        // block and propagate unchanged.
        string ss = Convert.ToString(iStep);
        throw new ApplicationException("GetTimePerfomProc: " + ss + " error.>>" + se.Message);

      }


    }



    /// <summary>
    /// Returns the element's delay range as "min-max" in whole seconds when Rate_Time is 1, or in
    /// whole minutes when it is 2; any other rate gives "0-0".
    /// </summary>
    public static string TAKE_ATTRIB_EVENT_OUTPUT_DELAY_DAY(
string pConnectionString
, long pID_BO
, int Rate_Time

)
    {
      int iStep = 0;
      string sRet = "";

      // These stay zero when the procedure returns no row, which gives "0-0".
      TimeSpan d_Max_TimeSpan = new TimeSpan(0, 0, 0);
      TimeSpan d_Min_TimeSpan = new TimeSpan(0, 0, 0);
      SqlConnection sqlConnection1 = new SqlConnection(pConnectionString);
      SqlCommand sqlSelectCommand1 = new SqlCommand("DAY_TAKE_ATTRIB_EVENT_OUTPUT_DELAY", sqlConnection1)
      {
        CommandType =
            System.Data.CommandType.StoredProcedure
      };
      sqlSelectCommand1.Parameters.Add(new SqlParameter("@parID_BO", System.Data.SqlDbType.BigInt, 8));
      sqlSelectCommand1.Parameters["@parID_BO"].Value = pID_BO;

      try
      {
        {

          iStep = 1;
          sqlConnection1.Open();
          // SingleRow limits the result to at most one row, so the loop body runs at most once.
          SqlDataReader reader = sqlSelectCommand1.ExecuteReader(System.Data.CommandBehavior.SingleRow);

          while (reader.Read())
          {
            iStep = 2;
            long t_MIN = 0;
            long t_MAX = 0;
            // Column 0 holds the maximum and column 1 the minimum, both as ticks; a database null
            // counts as zero ticks.
            if (reader.IsDBNull(0))
            {
              t_MAX = 0;
            }
            else
            {
              t_MAX = reader.GetInt64(0);
            }
            d_Max_TimeSpan = TimeSpan.FromTicks(t_MAX);

            if (reader.IsDBNull(1))
            {
              t_MIN = 0;
            }
            else
            {
              t_MIN = reader.GetInt64(1);
            }
            d_Min_TimeSpan = TimeSpan.FromTicks(t_MIN);


          }
          reader.Close();
          int iMin = 0;
          int iMax = 0;
          if (Rate_Time == 1)
          {
            // Convert.ToInt32 on a double rounds to the nearest integer, with halves going to the
            // even value. For example, 90 seconds is 1.5 minutes and becomes 2, while 150 seconds
            // is 2.5 minutes and also becomes 2.
            iMin = Convert.ToInt32(d_Min_TimeSpan.TotalSeconds);
            iMax = Convert.ToInt32(d_Max_TimeSpan.TotalSeconds);
          }
          if (Rate_Time == 2)
          {
            iMin = Convert.ToInt32(d_Min_TimeSpan.TotalMinutes);
            iMax = Convert.ToInt32(d_Max_TimeSpan.TotalMinutes);
          }

          sRet = Convert.ToString(iMin) + "-" + Convert.ToString(iMax);



        }

      }
      catch (SqlException)
      {

        // Returns "-1" when opening the connection or executing fails, or "-2" when reading the
        // row fails. GetTimePerfomProc splits this on '-', gets an empty first part, and
        // Convert.ToInt32 then throws FormatException.
        sRet = Convert.ToString(-1 * iStep);



      }
      finally
      {
        // Runs on both the success path and the error path; on the success path the reader has
        // already been closed.
        sqlConnection1.Close();

      }

      return sRet;


    }



    /// <summary>
    /// Follows the same steps as GetTimePerfomProc and returns the same four-part string, and its
    /// error message uses the same "GetTimePerfomProc:" prefix. A change made to one method is not
    /// carried over to the other.
    /// </summary>
    public static string GetTimePerfomProc_TEST(
string connectionString
       , long IdCurrentProc
       , long IdInputEvent
       , int Rate_Time
       , string KeyDateTime
        , long pToken
)
    {
      int iStep = 0;
      string sRet = "";
      string sIdInputEvent = "";
      double dSumDurationProc = 0;
      double dLastDuration = 0;
      Cl_RollBO cls = (new Cl_RollBO(connectionString));
      // The same element list drives both the numbering and the model, so every element the walk
      // can reach has a number and a duration range.
      var g_BOList = cls.ReadRollBO_ADD(IdCurrentProc);
      Hashtable htNum = new Hashtable();
      int iNum = 0;
      foreach (Cl_Name_Id_Kod_Sygn el in g_BOList)
      {
        long lnKey = el.propID_BO;
        if (!htNum.ContainsKey(lnKey))
        {
          iNum += 1;
          htNum.Add(lnKey, iNum);
        }
      }

      int l = iNum;
      List<Cl_BO_for_Model> g_Rand = new List<Cl_BO_for_Model>();

      foreach (long lnKey in htNum.Keys)
      {
        string ssKey = Convert.ToString(lnKey);
        int iValue = (int)htNum[lnKey];
        Cl_Name_Id_Kod_Sygn pp = g_BOList.Where(elNameId => elNameId.propID_BO == lnKey).Single<Cl_Name_Id_Kod_Sygn>();
        Cl_BO_for_Model pk;
        pk = new Cl_BO_for_Model();
        pk.propNAME_BO = pp.propNAME_BO;
        pk.propID_BO = lnKey;
        pk.propKOD_TYPE_BO = pp.propKOD_TYPE_BO;
        pk.propSYGN_Y = pp.propSYGN_Y;
        pk.propKOD_M = iValue;
        if (pp.propKOD_TYPE_BO == 1)
        {
          string sAttrib = ReadBD.TAKE_ATTRIB_BO_TIME(connectionString, lnKey, Rate_Time);

          string[] sParam = sAttrib.Split('-');

          pk.propMIN_DURATION = Convert.ToInt32(sParam[0]);
          pk.propMAX_DURATION = Convert.ToInt32(sParam[1]);

        }

        if (pp.propKOD_TYPE_BO == 2 || pp.propKOD_TYPE_BO == 3)
        {
          string sAttrib = ReadBD.TAKE_ATTRIB_IF_TIME(connectionString, lnKey, Rate_Time);

          string[] sParam = sAttrib.Split('-');
          pk.propMIN_DURATION = Convert.ToInt32(sParam[0]);
          pk.propMAX_DURATION = Convert.ToInt32(sParam[1]);
          pk.propPROBABILITY_YES = Convert.ToInt32(sParam[2]);
        }

        if (pp.propKOD_TYPE_BO == 6)
        {
          string sAttrib = TAKE_ATTRIB_EVENT_OUTPUT_DELAY_DAY(connectionString, lnKey, Rate_Time);

          string[] sParam = sAttrib.Split('-');
          pk.propMIN_DURATION = Convert.ToInt32(sParam[0]);
          pk.propMAX_DURATION = Convert.ToInt32(sParam[1]);
        }

        if (pp.propKOD_TYPE_BO == 7)
        {
          string sAttrib = ReadBD.TAKE_ATTR_EVENT_OUT_TIME_DELAY(connectionString, lnKey, Rate_Time);

          string[] sParam = sAttrib.Split('-');
          pk.propMIN_DURATION = Convert.ToInt32(sParam[0]);
          pk.propMAX_DURATION = Convert.ToInt32(sParam[1]);
          int iDate = Convert.ToInt32(sParam[2]);
          string sFormatType = sParam[3];
        }

        if (pp.propKOD_TYPE_BO == 8)
        {
          pk.propMIN_DURATION = 0;
          pk.propMAX_DURATION = 0;
        }
        g_Rand.Add(pk);
      }



      // One row and one column are added because numbering starts at 1.
      int lenMatrix = l + 1;
      int[,] matrixEvent = new int[lenMatrix, lenMatrix];
      for (int i = 0; i < lenMatrix; i++)
      {
        for (int j = 0; j < lenMatrix; j++)
        {
          matrixEvent[i, j] = 0;
        }

      }

      int iTypeOy = -1;
      try
      {
        {
          iStep = 1;
          SqlConnection sqlConnection1 = new SqlConnection(connectionString);
          SqlCommand sqlSelectCommand1 = new SqlCommand("valtavanSP_READ_DATA_CONNECTION", sqlConnection1)
          {
            CommandType =
            System.Data.CommandType.StoredProcedure
          };
          sqlSelectCommand1.Parameters.Add(new SqlParameter("@parID_BP", System.Data.SqlDbType.BigInt, 8));
          sqlSelectCommand1.Parameters["@parID_BP"].Value = IdCurrentProc;
          using (sqlConnection1)
          {
            sqlConnection1.Open();
            {
              SqlDataReader reader = sqlSelectCommand1.ExecuteReader();

              while (reader.Read())
              {
                string sKey = Convert.ToString(reader.GetInt64(0));
                string sValue = Convert.ToString(reader.GetInt32(1));
                long lnIdIn = reader.GetInt64(2);
                long lnIdOut = reader.GetInt64(3);
                int iTypeSTValtavan = reader.GetInt32(4);
                string sKeyEvent = reader.GetString(5);
                if (htNum.ContainsKey(lnIdIn) && htNum.ContainsKey(lnIdOut))
                {
                  int iO = (int)htNum[lnIdIn];
                  int iP = (int)htNum[lnIdOut];
                  if (iTypeSTValtavan == 0)
                  {
                    iTypeOy = 1; ///.OK
                  }
                  if (iTypeSTValtavan == 1)
                  {
                    iTypeOy = 5; ///.FALSE
                  }
                  if (iTypeSTValtavan == 2)
                  {
                    iTypeOy = 7; ///.ALT
                  }
                  matrixEvent[iO, iP] = iTypeOy;

                }
              }
              reader.Close();


            }
          }


          {
            string sPathEvent = "";

            // The start element's type decides the first draw; a start of type 6 or 7 gives a
            // one-element path.
            int iStartIndex = (int)htNum[IdInputEvent];
            int iIndex = 0;
            int iKodEventFromMatrix = iStartIndex;
            int iOy = 0;
            int iExit = 1;
            while (iExit == 1)
            {
              iExit = 0;
              int iKodType = 0;
              Cl_BO_for_Model pElement = null;
              iKodType = 0;



              sPathEvent += Convert.ToString(iKodEventFromMatrix) + "-";
              {
                // Each number maps to exactly one model entry, because numbers were assigned once
                // per distinct id.
                pElement = g_Rand.Where(elNameId_M => elNameId_M.propKOD_M == iKodEventFromMatrix).Single<Cl_BO_for_Model>();
                iKodType = pElement.propKOD_TYPE_BO;
                sIdInputEvent = Convert.ToString(pElement.propID_BO);
                long lIdBO = pElement.propID_BO;

                if (iKodType == 1)
                {
                  Cl_OBJECT_OPERATION.SAVE_PARAM_OBJECT_FOR_OPERATION_TO_RUN(connectionString, KeyDateTime, IdCurrentProc, lIdBO, pToken);
                }


                int iQ = 0;
                int iW = 0;
                if (iKodType == 1)
                {
                  Cl_OBJECT_OPERATION.SAVE_RESOURCE_FOR_OPERATION_TO_RUN(connectionString, KeyDateTime, IdCurrentProc, lIdBO, pToken, iQ, iW);
                }

                int iIsConnectionNoAndMix = 0;
                if (iKodType == 4 || iKodType == 5)
                {
                  iIsConnectionNoAndMix = 1;
                }

                if (iIsConnectionNoAndMix != 1)
                {
                  int iMin = pElement.propMIN_DURATION;
                  int iMax = pElement.propMAX_DURATION;

                  // The draw uses the element's minimum and maximum in the Rate_Time unit, so the
                  // totals come out in that unit too.
                  double dNum = Cl_CommonFunction.GetRandomNormValue(iMin, iMax);

                  dSumDurationProc += dNum;
                  dLastDuration = dNum;
                }

                if (iKodType == 6 || iKodType == 7)
                {
                  iExit = 0;
                  break;
                }

                // Branch types choose between code 5 and code 7 links by one random roll per
                // visit, so repeated calls can take different routes.
                if (iKodType == 2 || iKodType == 3)
                {
                  int iProbability = pElement.propPROBABILITY_YES;
                  int iResult = Cl_Random_VALTAVAN.GetRandomNum(1, 100);
                  if (iResult <= iProbability)
                  {
                    for (int i = 0; i < lenMatrix; i++)
                    {
                      iOy = matrixEvent[iKodEventFromMatrix, i];
                      if (iOy == 5)
                      {
                        iKodEventFromMatrix = i;
                        iExit = 1;
                        break;
                      }


                    }
                  }
                  else
                  {
                    for (int i = 0; i < lenMatrix; i++)
                    {
                      iOy = matrixEvent[iKodEventFromMatrix, i];
                      if (iOy == 7)
                      {
                        iKodEventFromMatrix = i;
                        iExit = 1;
                        break;
                      }


                    }

                  }

                }
                else
                {
                  for (int i = 0; i < lenMatrix; i++)
                  {
                    iIndex = matrixEvent[iKodEventFromMatrix, i];
                    if (iIndex == 1)
                    {
                      iKodEventFromMatrix = i;
                      iExit = 1;
                      break;
                    }


                  }


                }
              }

            }
            // Totals are formatted only after the loop ends, so the sum covers every element
            // visited except those of types 4 and 5.
            string sTotalDuration = string.Format("{0:0.00}", dSumDurationProc);
            string sLastDurationDuration = string.Format("{0:0.00}", dLastDuration);
            sRet = sPathEvent + "=" + sTotalDuration + "=" + sIdInputEvent + "=" + sLastDurationDuration;

            return sRet;

          }
        }
      }
      catch (SqlException se)
      {
        // As in GetTimePerfomProc, iStep is 1 at any point where a SqlException can reach this
        // handler.
        string ss = Convert.ToString(iStep);
        throw new ApplicationException("GetTimePerfomProc: " + ss + " error.>>" + se.Message);

      }
    }

    #endregion
  }
}
