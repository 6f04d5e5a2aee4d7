/*
 * Simulates one pass of a process for the imitation model: from the given event node it walks the
 * process graph, choosing each next node by the current node's type code, and records every node
 * visited until it reaches an end node of type 6, 7 or 73. Branches depend on a random draw
 * against a yes-probability, a queue length read from the database, or a parameter value read from
 * the database, while plain operations save their parameters and resources. Time_execute_procedure
 * then turns the visited nodes into random durations for the returned string.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;



namespace GaldaZa
{
	public class Cl_RUN_TIME_PROC
	{
		//------------ Получить с сервера - для Имитационной модели

		public static string Get_Runtime_Proc(string connectionString, string KeyDateTime, Int64 pToken, Int64 pId_BP, Int64 pIdEvent, int time_on_scale_event)
		{
			// Returns "total time=end node id=end node time". Every node reached must be in
			// ListBOanATTR and every branch taken must have a matching connection, because the
			// FirstOrDefault results are used directly.
			int rowIndex = 0;
			// Cleared after the first parameter node, so Reset_Param_Operation runs at most once
			// per call, for the first node of type 14 or 15 met.
			int var = 0;
			string strError = "";
			string strReturn = "";

			Int64 IdFinEvent = 0;
			double TimeEvent = 0;
			double TimeFinEvent = 0;

			try
			{
				rowIndex = 1;

				List<Cl_BO_for_Model> ListBOanATTR = CLASS_MISC_FUNC.ReadRollBO_WITH_ATTR(connectionString, pId_BP);
				List<CL_CONNECT_OPER> GetConnectionOperation = CLASS_MISC_FUNC.GetConnectionOperation(connectionString, pId_BP);

				var = 1;
				int next_var = 1;

				Int64 vib_node = 0;
				// Visited nodes in order, start and end included; a node reached twice is listed
				// twice and so gets two durations.
				List<Int64> list_vib_node = new List<long>();
				Int64 start_node = pIdEvent;
				vib_node = start_node;//-этой переменной гоняем

				// The loop ends only by the break at an end node, so every path from the start
				// node must reach a node of type 6, 7 or 73.
				while (next_var == 1)
				{
					list_vib_node.Add(vib_node);

					Cl_BO_for_Model cur_BO = ListBOanATTR.FirstOrDefault(find_BO => find_BO.propID_BO == vib_node);
					//KOD_TYPE-- конец процедуры
					int kod_type = cur_BO.propKOD_TYPE_BO;
					if (kod_type == 6 || kod_type == 7 || kod_type == 73)
					{
						IdFinEvent = cur_BO.propID_BO;
						next_var = 0;
						break;
					}
					//- Решение о того или иного направления
					else if (kod_type == 2 || kod_type == 3)
					{
						int prob_yes = cur_BO.propPROBABILITY_YES;
						// Tag 1 connections are the yes branch and tag 2 the no branch. With
						// propPROBABILITY_YES 70, a draw of 42 follows tag 1 and a draw of 85
						// follows tag 2.
						int random = Cl_Random_VALTAVAN.GetRandomNum(1, 100);
						if (random <= prob_yes)
						{
							CL_CONNECT_OPER oper_da = GetConnectionOperation.FirstOrDefault(find_BOda => find_BOda.propID_START_BO == vib_node && find_BOda.propTAG_Y_N == 1);
							vib_node = oper_da.propID_FIN_BO;
						}
						else
						{
							CL_CONNECT_OPER oper_net = GetConnectionOperation.FirstOrDefault(find_BOnet => find_BOnet.propID_START_BO == vib_node && find_BOnet.propTAG_Y_N == 2);
							vib_node = oper_net.propID_FIN_BO;
						}
					}

					//- Решение в зависимости от длины очереди 
					//KOD_TYPE -17- очередь
					else if (kod_type == 17)
					{
						Int64 ROLE_ID = cur_BO.propID_ROLE;
						// Queue length for the node's role at time_on_scale_event in this run.
						int LENGTH_QUEUE = FETCH_LENGTH_QUEUE(connectionString, KeyDateTime, ROLE_ID, time_on_scale_event);
						int max_value_queue = cur_BO.propMIN_VALUE_QUEUE;
						int min_value_queue = cur_BO.propMAX_VALUE_QUEUE;
						// The threshold is drawn between the node's MIN and MAX queue values,
						// passed in that order. A queue of 5 against a draw of 3 follows tag 1;
						// against a draw of 8 it follows tag 2.
						int rnd = Cl_Random_VALTAVAN.GetRandomNum(max_value_queue, min_value_queue);
						if (LENGTH_QUEUE >= rnd)
						{
							CL_CONNECT_OPER oper_da = GetConnectionOperation.FirstOrDefault(find_BOda => find_BOda.propID_START_BO == vib_node && find_BOda.propTAG_Y_N == 1);
							vib_node = oper_da.propID_FIN_BO;
						}
						else
						{
							CL_CONNECT_OPER oper_net = GetConnectionOperation.FirstOrDefault(find_BOnet => find_BOnet.propID_START_BO == vib_node && find_BOnet.propTAG_Y_N == 2);
							vib_node = oper_net.propID_FIN_BO;
						}
					}
					//-Параметр
					//----- KOD_TYPE= 14-- Ветрячок
					//----- KOD_TYPE= 15-- Солнечная электростанция
					else if (kod_type == 14 || kod_type == 15)
					{
						//----- KOD_TYPE= 14-- Ветрячок
						//----- KOD_TYPE= 15-- Солнечная электростанция
						//--Очистить данные- предварительно для старта модели-- 1 раз при входе-- тег - з
						if (var == 1)
						{
							// Clears stored parameter data for this run, process and node before
							// the first parameter check.
							int retValy = Reset_Param_Operation(connectionString, KeyDateTime, pId_BP, cur_BO.propID_BO);
							var = 0;
						}
						//---Проверить выполнение параметра по объекту в модели
						int VALUE_PARAM = FETCH_VALUE_PARAM_FOR_OPERATION(connectionString, KeyDateTime, pId_BP, cur_BO.propID_BO);/*Передать модели*/;

						//--- Анализ выполения параметра
						if (VALUE_PARAM <= 0)
						{
							// A parameter value of 0 or below follows tag 1, and any positive
							// value follows tag 2.
							CL_CONNECT_OPER oper_da = GetConnectionOperation.FirstOrDefault(find_BOda => find_BOda.propID_START_BO == vib_node && find_BOda.propTAG_Y_N == 1);
							vib_node = oper_da.propID_FIN_BO;
						}
						else
						{
							CL_CONNECT_OPER oper_net = GetConnectionOperation.FirstOrDefault(find_BOnet => find_BOnet.propID_START_BO == vib_node && find_BOnet.propTAG_Y_N == 2);
							vib_node = oper_net.propID_FIN_BO;
						}
					}
					//-Затраты времени- обычная операция 
					else if (kod_type == 1)
					{
						//--- 1. Параметры
						Cl_OBJECT_OPERATION.SAVE_PARAM_OBJECT_FOR_OPERATION_TO_RUN(connectionString, KeyDateTime, pId_BP, vib_node, pToken);
						//--- 2. Ресурсы
						int next = 0;
						int actual_int = 0;
						// Parameters are saved before resources, both for this node and token.
						Cl_OBJECT_OPERATION.SAVE_RESOURCE_FOR_OPERATION_TO_RUN(connectionString, KeyDateTime, pId_BP, vib_node, pToken, next, actual_int);

						// Operations, start nodes and trigger events have one onward connection,
						// tagged 0, which is followed without a choice.
						CL_CONNECT_OPER oper_net = GetConnectionOperation.FirstOrDefault(find_BOnet => find_BOnet.propID_START_BO == vib_node && find_BOnet.propTAG_Y_N == 0);
						vib_node = oper_net.propID_FIN_BO;
					}
					//- Начало процедуры 
					//---- ATTR-KOD_TYPE <> 6 -- 7-- не конец
					//---- ATTR-KOD_TYPE <> 2 -- 3-- не решение
					//---- ATTR-KOD_TYPE <> 17-- очередь
					//---- ATTR-KOD_TYPE <> 14 -- 15-- не параметр - Ветрячок
					//---- ATTR-KOD_TYPE <> 1-- не затраты времени- Работа
					else if (kod_type == 4 || kod_type == 5)
					{
						CL_CONNECT_OPER oper_net = GetConnectionOperation.FirstOrDefault(find_BOnet => find_BOnet.propID_START_BO == vib_node && find_BOnet.propTAG_Y_N == 0);
						vib_node = oper_net.propID_FIN_BO;
					}
					//- Событие- триггер
					else if (kod_type == 8 || kod_type == 9 || kod_type == 10 || kod_type == 11 || kod_type == 12 || kod_type == 13)
					{
						CL_CONNECT_OPER oper_net = GetConnectionOperation.FirstOrDefault(find_BOnet => find_BOnet.propID_START_BO == vib_node && find_BOnet.propTAG_Y_N == 0);
						vib_node = oper_net.propID_FIN_BO;
					}
				}
				//Чтение node для расчета времени
				Time_execute_procedure(list_vib_node, ListBOanATTR, out TimeEvent, out TimeFinEvent);
				// Four decimals in the current culture, for example 12.5000=40=3.0000 where the
				// separator is a dot. The total already includes the end node's time.
				string StrTimeEvent = string.Format("{0:0.0000}", TimeEvent);
				string StrTimeFinEvent = string.Format("{0:0.0000}", TimeFinEvent);

				strReturn = StrTimeEvent + "=" + Convert.ToString(IdFinEvent) + "=" + StrTimeFinEvent;

				return strReturn;
			}
			catch (SqlException sqe)
			{
				// Only SqlException is wrapped, with rowIndex 1. Other exceptions, such as those
				// from a missing node or connection, pass through unchanged.
				strError = Convert.ToString(rowIndex);
				throw new System.ApplicationException("Get_Runtime_Proc: " + strError + " error.>>" + sqe.Message);
			}
		}


		//------------ Вычислить по нодам - для Имитационной модели

		public static void Time_execute_procedure(List<Int64> list_vib_node, List<Cl_BO_for_Model> ListBOanATTR, out double ReturnTimeProc, out double ReturnTimeVixodnoyEvent)
		{
			// Sums one Cl_CommonFunction.GetRandomNormValue draw per listed node between its min
			// and max duration, and also returns the end node's draw alone. Draws of 2.0, 5.5 and
			// 3.0, the last for the end node, give 10.5 and 3.0. An empty list gives 0 and 0.
			int rowIndex = 0;
			double TimeProc = 0;
			double TimeVixodnoyEvent = 0;

			int min_time = 0;
			int max_time = 0;


			string strError = "";
			try
			{
				rowIndex = 1;
				foreach (Int64 vib_NODE in list_vib_node)
				{
					Cl_BO_for_Model cur_BO = ListBOanATTR.FirstOrDefault(find_BO => find_BO.propID_BO == vib_NODE);
					//KOD_TYPE
					int kod_type = cur_BO.propKOD_TYPE_BO;

					min_time = cur_BO.propMIN_DURATION;
					max_time = cur_BO.propMAX_DURATION;

					double rnd_min_max = Cl_CommonFunction.GetRandomNormValue(min_time, max_time);

					TimeProc = TimeProc + rnd_min_max;

					if (kod_type == 6 || kod_type == 7 || kod_type == 73)
					{
						// The end node's draw is kept separately as the end time.
						TimeVixodnoyEvent = rnd_min_max;
					}
				}
				ReturnTimeProc = TimeProc;
				ReturnTimeVixodnoyEvent = TimeVixodnoyEvent;
			}
			catch (SqlException sqe)
			{
				strError = Convert.ToString(rowIndex);
				throw new System.ApplicationException("Time_execute_procedure: " + strError + " error.>>" + sqe.Message);
			}
		}


		//Сигналы обновляем заново
		//--------- 01.10.2019

		public static int Reset_Param_Operation(string pConnectionString, string DATE_TIME, Int64 pID_PROC, Int64 pID_BO)
		{
			// Runs AGSP_DROP_PARAM for the run key, process and node and returns its RETURN_COD
			// output. The output is read after the connection closes, since ExecuteNonQuery has
			// already filled it. SQL errors are rethrown as ApplicationException.
			int RETURN_COD = 0;

			SqlConnection myConnection = new SqlConnection(pConnectionString);
			SqlCommand myCommand = new SqlCommand("AGSP_DROP_PARAM", myConnection);

			myCommand.CommandType = CommandType.StoredProcedure;

			myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
			myCommand.Parameters["@parID_RUN"].Value = DATE_TIME;

			myCommand.Parameters.Add(new SqlParameter("@parID_PROC", SqlDbType.BigInt, 8));
			myCommand.Parameters["@parID_PROC"].Value = pID_PROC;

			myCommand.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
			myCommand.Parameters["@parID_BO"].Value = pID_BO;

			myCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

			try
			{
				myConnection.Open();

				myCommand.ExecuteNonQuery();
			}
			catch (SqlException sqe)
			{
				throw new System.ApplicationException("INSERT_MODELING_TIME_LINE error. " + sqe.Message);
			}
			finally
			{
				myConnection.Close();
			}

			RETURN_COD = (int)myCommand.Parameters["@parRETURN_COD"].Value;
			return RETURN_COD;
		}


		//------------ Определит состояние ресурса- параметр

		//--------- 01.10.2019

		public static int FETCH_VALUE_PARAM_FOR_OPERATION(string pConnectionString, string DATE_TIME, Int64 pID_PROC, Int64 pID_BO)
		{
			// Same call pattern as Reset_Param_Operation, returning the VALUE_PARAM output that
			// Get_Runtime_Proc uses to choose a parameter node's branch.
			int RETURN_VALUE_PARAM = 0;
			SqlConnection myConnection = new SqlConnection(pConnectionString);
			SqlCommand myCommand = new SqlCommand("AGSP_FETCH_VALUE_PARAM_FOR_OPERATION", myConnection);

			myCommand.CommandType = CommandType.StoredProcedure;

			myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
			myCommand.Parameters["@parID_RUN"].Value = DATE_TIME;

			myCommand.Parameters.Add(new SqlParameter("@parID_PROC", SqlDbType.BigInt, 8));
			myCommand.Parameters["@parID_PROC"].Value = pID_PROC;

			myCommand.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
			myCommand.Parameters["@parID_BO"].Value = pID_BO;

			myCommand.Parameters.Add(new SqlParameter("@parVALUE_PARAM", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "VALUE_PARAM", DataRowVersion.Default, null));

			try
			{
				myConnection.Open();

				myCommand.ExecuteNonQuery();
			}
			catch (SqlException sqe)
			{
				throw new System.ApplicationException("AGSP_FETCH_VALUE_PARAM_FOR_OPERATION error. " + sqe.Message);
			}
			finally
			{
				myConnection.Close();
			}

			RETURN_VALUE_PARAM = (int)myCommand.Parameters["@parVALUE_PARAM"].Value;
			return RETURN_VALUE_PARAM;
		}

		//------------  Определит состояние ресурса- длина очереди

		//--------- 01.10.2019

		public static int FETCH_LENGTH_QUEUE(string pConnectionString, string DATE_TIME, Int64 pID_ROLE_FOR_BO, int pTIME_on_scale_event)
		{
			// Reads the first column of the AGSP_FETCH_LENGTH_QUEUE_FOR_ROLE result for the run,
			// role and time point. With several rows the last one wins, and no row or a NULL gives
			// 0.
			int RETURN_LENGTH_QUEUE = 0;
			int rowIndex = 0;

			string strError = "";
			try
			{
				rowIndex = 1;
				SqlConnection myConnection = new SqlConnection(pConnectionString);
				SqlCommand myCommand = new SqlCommand("AGSP_FETCH_LENGTH_QUEUE_FOR_ROLE", myConnection);

				myCommand.CommandType = CommandType.StoredProcedure;

				myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
				myCommand.Parameters["@parID_RUN"].Value = DATE_TIME;

				myCommand.Parameters.Add(new SqlParameter("@parID_ROLE", SqlDbType.BigInt, 8));
				myCommand.Parameters["@parID_ROLE"].Value = pID_ROLE_FOR_BO;

				myCommand.Parameters.Add(new SqlParameter("@parTIME_POINT", SqlDbType.Int, 4));
				myCommand.Parameters["@parTIME_POINT"].Value = pTIME_on_scale_event;

				using (SqlConnection con = myConnection)
				{
					con.Open();
					SqlDataReader myDataReaded = myCommand.ExecuteReader();
					while (myDataReaded.Read())
					{
						rowIndex = 3;
						if (myDataReaded.IsDBNull(0)) RETURN_LENGTH_QUEUE = 0; else RETURN_LENGTH_QUEUE = myDataReaded.GetInt32(0);
					}
					myDataReaded.Close();
				}
				return RETURN_LENGTH_QUEUE;
			}
			catch (Exception e)
			{
				// rowIndex 3 means at least one row was read before the failure, and 1 means it
				// failed earlier. Every exception type is wrapped here.
				strError = Convert.ToString(rowIndex);
				throw new System.ApplicationException("FETCH_LENGTH_QUEUE: " + strError + " error.>>" + e.Message);
			}
		}
	}
}
