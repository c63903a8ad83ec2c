using System;

namespace EmvInterface
{
    /// <summary>
    /// The transaction result handed back to the client: one OField per output tag. Every field
    /// is named after its property, so the steps fill values only (setOFieldValue) and
    /// clsXml.buildXmlFileFromObj writes each named field as a tag. Only OField members may be
    /// added here: that writer reads every private field of this class as an OField.
    /// </summary>
    [Serializable]
    public class clsOutput
    {
        /// <summary>
        /// Every property here needs its own line in the constructor. A property left out stays
        /// null rather than holding an empty field. It must also stay an OField, because the XML
        /// writer reads each field of this class as one.
        /// </summary>
        public OField status { get; set; }
        public OField ashStatus { get; set; }
        public OField ashStatusDes { get; set; }
        public OField pan { get; set; }
        public OField cardName { get; set; }
        public OField expirationDate { get; set; }
        public OField manpik { get; set; }
        public OField brand { get; set; }
        public OField solek { get; set; }
        public OField amount { get; set; }
        public OField tranType { get; set; }
        public OField mti { get; set; }
        public OField creditTerms { get; set; }
        public OField currency { get; set; }
        public OField currencyName { get; set; }
        public OField fileNo { get; set; }
        public OField termNo { get; set; }
        public OField termSeq { get; set; }
        public OField responseId { get; set; }
        public OField responseCvv2 { get; set; }
        public OField cavvUcafResult { get; set; }
        public OField authManpikNo { get; set; }
        public OField authCodeManpik { get; set; }
        public OField authSolekNo { get; set; }
        public OField authCodeSolek { get; set; }
        public OField firstPayment { get; set; }
        public OField notFirstPayment { get; set; }
        public OField noPayments { get; set; }
        public OField uid { get; set; }
        public OField rrn { get; set; }
        public OField addDspBalance { get; set; }
        public OField addDspF111 { get; set; }
        public OField authorizedAmount { get; set; }
        public OField addendum1 { get; set; }
        public OField addendum2 { get; set; }
        public OField addendum1Settl { get; set; }
        public OField addendum2Settl { get; set; }
        public OField addendum3Settl { get; set; }
        public OField addendum4Settl { get; set; }
        public OField addendum5Settl { get; set; }
        public OField addendumP2PE { get; set; }
        public OField aid { get; set; }
        public OField atc { get; set; }
        public OField appVersion { get; set; }
        public OField cashback { get; set; }
        public OField cardType { get; set; }
        public OField cardSeqNumber { get; set; }
        public OField compRetailerNum { get; set; }
        public OField deferred { get; set; }
        public OField dueDate { get; set; }
        public OField dspBalance { get; set; }
        public OField dateTime { get; set; }
        public OField f39Response { get; set; }
        public OField indxPayment { get; set; }
        public OField ipayAmount { get; set; }
        public OField ipayNumber { get; set; }
        public OField ipayPercent { get; set; }
        public OField mustTz { get; set; }
        public OField mustCvv { get; set; }
        public OField mustZip { get; set; }
        public OField mustAvs { get; set; }
        public OField phaseRequest2 { get; set; }
        public OField panEntryMode { get; set; }
        public OField parameterJ { get; set; }
        public OField responseAvs { get; set; }
        public OField retailer { get; set; }
        public OField spType { get; set; }
        public OField track2 { get; set; }
        public OField tranRecord { get; set; }
        public OField terminalName { get; set; }
        public OField telAuthAbility { get; set; }
        public OField telNoCom { get; set; }
        public OField tip { get; set; }
        public OField tvr { get; set; }
        public OField tsi { get; set; }
        public OField arc { get; set; }
        public OField verifiedByPin { get; set; }
        public OField xmlStr { get; set; }
        public OField zData { get; set; }
        public OField field55 { get; set; }
        public OField dccEnabled { get; set; }
        public OField addOnParamDemand { get; set; }
        public OField conversionProvider { get; set; }
        public OField integrated { get; set; }

        /// <summary>
        /// status and ashStatus start at 777, a placeholder that stays until a real result
        /// overwrites it; every other field starts empty.
        /// </summary>
        public clsOutput()
        {
            // The value is kept as text like every other field, so 777.ToString() stores the
            // string "777". It stays until a result overwrites it.
            status = new OField("status", 777.ToString());
            ashStatus = new OField("ashStatus", 777.ToString());
            // The first argument becomes the tag name in the output and must equal the property
            // name exactly, case included. If a property is renamed without changing this literal,
            // its tag keeps the old name.
            ashStatusDes = new OField("ashStatusDes", "");
            pan = new OField("pan", "");
            cardName = new OField("cardName", "");
            expirationDate = new OField("expirationDate", "");
            manpik = new OField("manpik", "");
            brand = new OField("brand", "");
            solek = new OField("solek", "");
            amount = new OField("amount", "");
            tranType = new OField("tranType", "");
            mti = new OField("mti", "");
            creditTerms = new OField("creditTerms", "");
            currency = new OField("currency", "");
            currencyName = new OField("currencyName", "");
            fileNo = new OField("fileNo", "");
            termNo = new OField("termNo", "");
            termSeq = new OField("termSeq", "");
            responseId = new OField("responseId", "");
            responseCvv2 = new OField("responseCvv2", "");
            cavvUcafResult = new OField("cavvUcafResult", "");
            authManpikNo = new OField("authManpikNo", "");
            authCodeManpik = new OField("authCodeManpik", "");
            authSolekNo = new OField("authSolekNo", "");
            authCodeSolek = new OField("authCodeSolek", "");
            firstPayment = new OField("firstPayment", "");
            notFirstPayment = new OField("notFirstPayment", "");
            noPayments = new OField("noPayments", "");
            uid = new OField("uid", "");
            rrn = new OField("rrn", "");
            addDspBalance = new OField("addDspBalance", "");
            addDspF111 = new OField("addDspF111", "");
            authorizedAmount = new OField("authorizedAmount", "");
            addendum1 = new OField("addendum1", "");
            addendum2 = new OField("addendum2", "");
            addendum1Settl = new OField("addendum1Settl", "");
            addendum2Settl = new OField("addendum2Settl", "");
            addendum3Settl = new OField("addendum3Settl", "");
            addendum4Settl = new OField("addendum4Settl", "");
            addendum5Settl = new OField("addendum5Settl", "");
            addendumP2PE = new OField("addendumP2PE", "");
            aid = new OField("aid", "");
            atc = new OField("atc", "");
            appVersion = new OField("appVersion", "");
            cashback = new OField("cashback", "");
            cardType = new OField("cardType", "");
            cardSeqNumber = new OField("cardSeqNumber", "");
            compRetailerNum = new OField("compRetailerNum", "");
            deferred = new OField("deferred", "");
            dueDate = new OField("dueDate", "");
            dspBalance = new OField("dspBalance", "");
            dateTime = new OField("dateTime", "");
            f39Response = new OField("f39Response", "");
            indxPayment = new OField("indxPayment", "");
            ipayAmount = new OField("ipayAmount", "");
            ipayNumber = new OField("ipayNumber", "");
            ipayPercent = new OField("ipayPercent", "");
            mustTz = new OField("mustTz", "");
            mustCvv = new OField("mustCvv", "");
            mustZip = new OField("mustZip", "");
            mustAvs = new OField("mustAvs", "");
            phaseRequest2 = new OField("phaseRequest2", "");
            panEntryMode = new OField("panEntryMode", "");
            parameterJ = new OField("parameterJ", "");
            responseAvs = new OField("responseAvs", "");
            retailer = new OField("retailer", "");
            spType = new OField("spType", "");
            track2 = new OField("track2", "");
            tranRecord = new OField("tranRecord", "");
            terminalName = new OField("terminalName", "");
            telAuthAbility = new OField("telAuthAbility", "");
            telNoCom = new OField("telNoCom", "");
            tip = new OField("tip", "");
            tvr = new OField("tvr", "");
            tsi = new OField("tsi", "");
            arc = new OField("arc", "");
            verifiedByPin = new OField("verifiedByPin", "");
            xmlStr = new OField("xmlStr", "");
            zData = new OField("zData", "");
            field55 = new OField("field55", "");
            dccEnabled = new OField("dccEnabled", "");
            addOnParamDemand = new OField("addOnParamDemand", "");
            conversionProvider = new OField("conversionProvider", "");
            // A new output field needs a property above and a line here. The names in both places
            // must match.
            integrated = new OField("integrated", "");
        }
    }

    /// <summary>
    /// One name/value pair of the transaction output; both parts are strings and never null after
    /// either constructor.
    /// </summary>
    [Serializable]
    public class OField
    {
        /// <summary>
        /// This is the tag name, fixed at construction. setOFieldValue never changes it. The class
        /// is [Serializable], so each member added here must itself be serializable, or serializing
        /// clsOutput fails.
        /// </summary>
        public String nameTag { get; set; }
        public String valueTag { get; set; }

        /// <summary>
        /// Both parts start as empty strings, not null.
        /// </summary>
        public OField()
        {
            nameTag = "";
            valueTag = "";
        }

        /// <summary>
        /// Both arguments are stored as given, with no check or trimming.
        /// </summary>
        public OField(string sName, string sValue)
        {
            nameTag = sName;
            valueTag = sValue;
        }

        /// <summary>
        /// This replaces the name as well as the value. On a clsOutput field it changes the tag the
        /// field is written under, so steps that only fill results use setOFieldValue.
        /// </summary>
        public void setOField(string sName, string sValue)
        {
            nameTag = sName;
            valueTag = sValue;
        }

        /// <summary>
        /// Changes only the value and keeps the field's name.
        /// </summary>
        public void setOFieldValue(string sValue)
        {
            valueTag = sValue;
        }
    }
}
