/*
 * Holds a process id and two bit arrays, input and output, each Razmer bits long and cleared to
 * false on construction.
 */
using System;
using System.Data.SqlClient;
using System.Collections;


namespace GaldaZa
{
	/// <summary>
	/// Описывает класс Событие- одно
	/// </summary>
	public class CL_SCALE_EVENT
	{
		private Int64 IdProc;                         

		public Int64 propIdProc
		{
			get { return IdProc; }
			set { IdProc = value; }
		}

		public BitArray ScaleInput;
		public BitArray ScaleOutput;

		public CL_SCALE_EVENT(int Razmer)
		{
			ScaleInput = new BitArray(Razmer);
			ScaleInput.SetAll(false);

			ScaleOutput = new BitArray(Razmer);
			ScaleOutput.SetAll(false);
		}
	}
}
