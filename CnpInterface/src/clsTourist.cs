/*
 * Handles tourist cards. check marks the record as Tourist and then resolves the card name from
 * the vector file at cPath.vector, calling requestCardName when the lookup fails or gives nothing.
 * The card-type and club-limit steps are left empty.
 */
using System;
using DAL;
using ModelData;
using BLL;
using Model;
using TransEMV;


namespace CnpInterface
{
	internal class clsTourist:clsCreditCompany
	{
		#region Constructors

		internal clsTourist(clsInput inputObj, clsShareDetails shareObj, clsDoorStepExamination doorStepEx, clsPath path)
			: base(inputObj, shareObj, doorStepEx, path)
		{
		}

		#endregion

		#region Methodes

		protected override void setCardType()
		{
		}

		public override void check()
		{
			manpikD.spType = SpType.Tourist;

			setCardName();
		}

		protected override void setCardName()
		{
			try
			{
				ErrorGlobal status = ErrorGlobal.NONE;
				string errMsg = "";

				if (cardName.code > 0)
				{
					BLL.Vector_5_64 vectorObj = new BLL.Vector_5_64();
					Model.VectorInfo_5_64 vector = vectorObj.GetVector_5_64(ref errMsg, cPath.vector);
					if (vector == null)
					{
						status = ErrorGlobal.NO_VECTOR;

					}
					else if (cardName.code > vector.no_entries)
					{
						status = ErrorGlobal.VECT_0;
					}
					else if (vector.repetitions.Length != vector.no_entries)
					{
						status = ErrorGlobal.VECT_BAD;
					}
					else
					{

						// Codes are 1-based, so code 3 reads repetitions[2]; the checks above keep
						// code within 1..no_entries, which equals the array length.
						cardName.name = vector.repetitions[cardName.code - 1].Trim();


					}
				}

				// Code 0 skips the lookup, so it always ends in a request for the name.
				if((status != ErrorGlobal.NONE) || (cardName.code == 0) || (cardName.name.Equals("")))
				{
					requestCardName();
				}
			}
			catch (Exception ex)
			{
				// Failures are recorded in the shared status and message rather than thrown.
				_shareD.status = ErrorGlobal.General_exception;
				_shareD.sException = ex.Message;
			}

		}

		protected override void checkClubLimit()
		{
		}

		#endregion

		#region Properties

        public string sException
        {
            get;
            set;
        }

		#endregion
	}
}
