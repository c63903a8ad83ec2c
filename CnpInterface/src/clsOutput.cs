/*
 * Holds a transaction's output values as named string pairs for serialization. clsOutput is a flat
 * record of OField properties, and its constructor gives each one its own OField instance so none
 * is null after construction. Only status and ashStatus start with a name tag and the value "777";
 * the rest start with empty name and value. OField is a mutable name/value pair whose setters
 * overwrite the tags in place, so callers fill the record by changing the instances the
 * constructor created rather than replacing them.
 */
using System;

namespace CnpInterface
{
    #region Serializer
    /// <summary>
    /// Serializers that check for this attribute also need it on every type reachable from an
    /// instance; OField carries it too, and every property here is of that type.
    /// </summary>
    [Serializable]
    public class clsOutput
    {
        /// <summary>
        /// status is one of only two fields preset with both a name and a value. Reading
        /// status.valueTag right after construction yields "777" rather than an empty string until
        /// a caller replaces it.
        /// </summary>
        public OField status { get; set; }
        public OField ashStatus { get; set; }
        /// <summary>
        /// ashStatusDes starts fully empty, with no name tag, unlike status and ashStatus on either
        /// side of it.
        /// </summary>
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
        public OField ipayAmount{ get; set; }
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

        /// <summary>
        /// Allocating each property up front lets callers write, for example, pan.setOFieldValue(x)
        /// without a null check. Leaving out an assignment here would leave that property null and
        /// make such a call throw NullReferenceException.
        /// </summary>
        public clsOutput()
        {
            ashStatusDes = new OField();
            // 777.ToString() produces the string "777". ashStatus gets the same value on the next
            // line, and both keep it until a caller overwrites them.
            status = new OField("status", 777.ToString());
            ashStatus = new OField("ashStatus", 777.ToString());
            pan = new OField();
            brand = new OField();
            solek = new OField();
            expirationDate = new OField();
            responseId = new OField();
            responseCvv2 = new OField();
            amount = new OField();
            manpik = new OField();
            mti = new OField();
            tranType = new OField();
            creditTerms = new OField();
            cavvUcafResult  = new OField();
            currency = new OField();
            currencyName = new OField();
            authManpikNo = new OField();
            authSolekNo = new OField();
            authCodeSolek = new OField();
            authCodeManpik = new OField();
            firstPayment = new OField();
            notFirstPayment = new OField();
            noPayments = new OField();
            fileNo = new OField();
            termNo = new OField();
            termSeq = new OField();
            cardName = new OField();
            uid = new OField();
            rrn = new OField();
            addDspBalance = new OField();
            addDspF111 = new OField();
            authorizedAmount = new OField();
            addendum1 = new OField();
            addendum2 = new OField();
            addendum1Settl = new OField();
            addendum2Settl = new OField();
            addendum3Settl = new OField();
            addendum4Settl = new OField();
            addendum5Settl = new OField();
            aid = new OField();
            atc = new OField();
            appVersion = new OField();
            cashback = new OField();
            cardType = new OField();
            cardSeqNumber = new OField();
            compRetailerNum = new OField();
            deferred = new OField();
            dueDate = new OField();
            dspBalance = new OField();
            dateTime = new OField();
            f39Response = new OField();
            indxPayment = new OField();
            ipayAmount = new OField();
            ipayNumber = new OField();
            ipayPercent = new OField();
            mustTz = new OField();
            mustCvv = new OField();
            mustZip = new OField();
            mustAvs = new OField();
            phaseRequest2 = new OField();
            panEntryMode = new OField();
            parameterJ = new OField();
            responseAvs = new OField();
            retailer = new OField();
            spType = new OField();
            track2 = new OField();
            tranRecord = new OField();
            terminalName = new OField();
            telAuthAbility = new OField();
            telNoCom = new OField();
            tip = new OField();
            tvr = new OField();
            arc = new OField();
            tsi = new OField();
            xmlStr = new OField();
            zData = new OField();
            field55 = new OField();
            verifiedByPin = new OField();
        }
    }

    /// <summary>
    /// The parameterless constructor starts both tags as empty strings. The other constructor and
    /// the setters store whatever strings they receive, null included, with no trimming or
    /// checking.
    /// </summary>
    [Serializable]
    public class OField
    {
        public String nameTag { get; set; }
        public String valueTag { get; set; }

        public OField()
        {
            nameTag = "";
            valueTag = "";
        }

        public OField(string sName, string sValue)
        {
            nameTag = sName;
            valueTag = sValue;
        }

        /// <summary>
        /// Has the same effect as the two-argument constructor but works on an existing instance.
        /// clsOutput's properties are already allocated, so they are updated this way.
        /// </summary>
        public void setOField(string sName, string sValue)
        {
            nameTag = sName;
            valueTag = sValue;
        }

        /// <summary>
        /// Setting a name also resets valueTag to "", so calling this after setOFieldValue discards
        /// the value. Set the name first and the value afterwards.
        /// </summary>
        public void setOFieldName(string sName)
        {
            nameTag = sName;
            valueTag = "";
        }

        /// <summary>
        /// Changes only valueTag. nameTag keeps whatever the constructor or an earlier setter gave
        /// it, which is "" for most clsOutput fields.
        /// </summary>
        public void setOFieldValue(string sValue)
        {
            valueTag = sValue;
        }

        /// <summary>
        /// Ignores this instance's own tags and returns a separate new OField, so changes to the
        /// result never affect the instance it was called on.
        /// </summary>
        public OField getOField(string sName, string sValue)
        {
            return new OField{ nameTag = sName, valueTag = sValue};
        }
    }
    #endregion
}
