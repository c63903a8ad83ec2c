/*
 * Holds the shared state and helpers for the credit-company classes. The constructor takes the
 * card details from the door-step examination, and subclasses implement check and its steps.
 * requestCardName and setCreditCompanyRequestParameter write their outcome into _shareD: codes,
 * info requests, online demand and stop flags.
 */
using System;

using DAL;
using BLL;
using ModelInsideData;
using ModelData;

namespace CnpInterface
{
    abstract class clsCreditCompany
    {


        public clsShareDetails _shareD;

        public clsInput inputObj;

        /// <summary>
        /// Starts empty. Subclasses replace it with the lookup row before calling
        /// setCreditCompanyRequestParameter with CARD_CLUB.
        /// </summary>
        public clsManpikD manpikD;
        //------------------------
        //out parameters
        public clsItem manpik;

        public clsItem brand;

        public clsPath cPath;

        public clsItem cardName;

        public int cardType;

        public abstract void check();

        protected abstract void setCardName();

        protected abstract void checkClubLimit();

        protected abstract void setCardType();

        protected void requestCardName()
        {
            try
            {
                _shareD.ashtsiCode = Ashtsi.CARD_NAME_REQUEST;

                // When there is no name code and manpik code 6, a fixed name is chosen by brand,
                // and the method returns without raising an info request.
                if (cardName.code.Equals(0) && manpik.code.Equals(6))
                {
                    switch ((Brand)brand.code)
                    {
                        case Brand.visa:
                            cardName.name = "VI לאומיקארד";
                            break;
                        case Brand.MASTERCARD:
                            cardName.name = "MC לאומיקארד";
                            break;
                        default:
                            cardName.name = "לאומיקארד";
                            break;
                    }
                    return;
                }

                _shareD.infoRequest = 1;
                _shareD.ashReason = AshReason.REQUEST_INFO;
            }
            catch (Exception e)
            {
                _shareD.status = ErrorGlobal.ERROR_CASHIER_CONTROL;
                _shareD.sException = e.Message;
            }
        }

        protected void setCreditCompanyRequestParameter(CreditCompanyRequestCode check)
        {
            try
            {
                switch (check)
                {
                    case CreditCompanyRequestCode.SETTLEMENT_CARD:
                        _shareD.infoRequest = 8;
                        _shareD.ashReason = AshReason.REQUEST_INFO;
                        _shareD.ashReason = AshReason.SETTLEMENT_CARD;
                        _shareD.serverOffDemand = ServerOffMsg.DEMAND_ONLINE;
                        _shareD.bTelAuthAbility = false;
                        // An authorization number is rejected unless authorizationCodeManpik is
                        // "7". An empty or blank number always passes.
                        if (!inputObj.authorizationNo.Trim().Equals("") && !inputObj.authorizationCodeManpik.Equals("7"))
                        {
                            _shareD.status = ErrorGlobal.AUTHORIZATION_NOT_ALLOWED_FOR_SETTLEMENT_CARD;
                            _shareD.ashStatus = ErrorGlobal.ASH_AUTHORIZATION_NOT_ALLOWED;
                        }
                        break;

                    case CreditCompanyRequestCode.CARD_CLUB:
                        _shareD.ashtsiCode = Ashtsi.CLUB_CARD;
                        // Splits dcode into digits, so dcode 23 records tens 2 and units 3.
                        _shareD.ashtvrCode(Ashtvr.CLUB_DCODE_TENS, manpikD.dcode / 10);
                        _shareD.ashtvrCode(Ashtvr.CLUB_DCODE_UNITS, manpikD.dcode % 10);
                        _shareD.bTelAuthAbility = false;
                        // Only a tens digit of 2 turns a club miss into an online info request.
                        // Any other value rejects the card and stops the examination.
                        if ((manpikD.dcode / 10).Equals(2))
                        {
                            _shareD.infoRequest = 2;
                            _shareD.ashReason = AshReason.REQUEST_INFO;
                            _shareD.ashReason = AshReason.CARD_CLUB;
                            _shareD.serverOffDemand = ServerOffMsg.DEMAND_ONLINE;
                        }
                        else
                        {
                            _shareD.status = ErrorGlobal.CARD_NOT_IN_CLUB;
                            _shareD.ashStatus = ErrorGlobal.ASH_CARD_NOT_IN_CLUB;
                            _shareD.bStopExamine = true;
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                _shareD.status = ErrorGlobal.ERROR_CASHIER_CONTROL;
                _shareD.sException = e.Message;
            }
        }

        public clsCreditCompany(clsInput inputObj1, clsShareDetails shareObj, clsDoorStepExamination doorStepEx, clsPath path)
        {
            _shareD = shareObj;
            inputObj = inputObj1;
            //---------------
            manpikD = new clsManpikD();
            // The card identity (manpik, brand, card name and type) comes from the door-step
            // examination, not from the input.
            manpik = doorStepEx.manpik;
            brand = doorStepEx.brand;
            cPath = path;

            cardName = new clsItem();
            cardName = doorStepEx.cardName;
            cardType = doorStepEx.cardType;

        }
    }// clsCreditCompany
}// CnpInterface
