/*
 * Holds the engine's settings in four XML-backed containers: the general sections, the CA key
 * list, the BIN table and the Visa DRL table. Forwarding properties expose each container, so
 * callers and a property grid edit the live objects. Each container is read and written as a
 * separate XML file through XmlFileHelper, whose root element name is chosen per call. Loads fall
 * back to a fixed default root name when the file's actual root differs from the caller's name,
 * and saves stamp the current engine version first. Validate runs the checks of the settings, CA
 * key and BIN containers and then cross-field rules, while the GetBinRange methods search the
 * loaded BIN table by card number prefix.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using TELNOVO.PaymentTransactionEngine.PINPadDrivers;

namespace TELNOVO.PaymentTransactionEngine
{
	/// <summary>
	/// One instance owns the four containers for its whole life; the constructor fills them with
	/// empty objects so every forwarding property works before any file is loaded.
	/// </summary>
	public class PTxCoreConfig
	{
		#region Internal Properties

		/// <summary>
		/// Replaced as a whole by LoadFromFile, so section objects read through Merchant, Terminal
		/// and the other properties before a load stay attached to the discarded instance.
		/// </summary>
		private ConfigObject _configObj;
		/// <summary>
		/// Unlike _configObj, this instance is kept across loads; LoadCaKeysFromFile swaps only its
		/// CAKeys list.
		/// </summary>
		private CaKeyListObject _caKeyListObj;
		/// <summary>
		/// Kept across loads like _caKeyListObj; only its BinTable list is swapped.
		/// </summary>
		private BinTableObject _binTableObj;
		private VisaDRLTableObject _visaDRLTableObj;
		#endregion

		#region Public Properties

		/// <summary>
		/// ExpandableObjectConverter lets a property grid open the section as a nested node; the
		/// getter and setter go straight to _configObj, so a setter call changes what SaveToFile
		/// writes.
		/// </summary>
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[Category("PTxCore Configuration Properties")]
		public PTxCoreConfigMerchant Merchant {
			get { return _configObj.Merchant; }
			set { _configObj.Merchant = value; }
		}

		[TypeConverter(typeof(ExpandableObjectConverter))]
		[Category("PTxCore Configuration Properties")]
		public PTxCoreConfigTerminal Terminal {
			get { return _configObj.Terminal; }
			set { _configObj.Terminal = value; }
		}

		[TypeConverter(typeof(ExpandableObjectConverter))]
		[Category("PTxCore Configuration Properties")]
		public PTxCoreConfigHost Host {
			get { return _configObj.Host; }
			set { _configObj.Host = value; }
		}

		[TypeConverter(typeof(ExpandableObjectConverter))]
		[Category("PTxCore Configuration Properties")]
		public PTxCoreConfigPINPad PINPad {
			get { return _configObj.PINPad; }
			set { _configObj.PINPad = value; }
		}

		[TypeConverter(typeof(ExpandableObjectConverter))]
		[Category("PTxCore Configuration Properties")]
		public PTxCoreConfigEmv EMV {
			get { return _configObj.EMV; }
			set { _configObj.EMV = value; }
		}

		[TypeConverter(typeof(ExpandableObjectConverter))]
		[Category("PTxCore Configuration Properties")]
		public PTxCoreConfigContactless Contactless {
			get { return _configObj.Contactless; }
			set { _configObj.Contactless = value; }
		}

		[TypeConverter(typeof(ExpandableObjectConverter))]
		[Category("PTxCore Configuration Properties")]
		public PTxCoreConfigReceipt Receipt {
			get { return _configObj.Receipt; }
			set { _configObj.Receipt = value; }
		}


		[TypeConverter(typeof(ExpandableObjectConverter))]
		[Category("PTxCore Configuration Properties")]
		public PTxCoreConfigCommsAgent CommsAgent {
			get { return _configObj.CommsAgent; }
			set { _configObj.CommsAgent = value; }
		}

		[TypeConverter(typeof(ExpandableObjectConverter))]
		[Category("PTxCore Configuration Properties")]
		public List<PTxCoreConfigCaKey> CAKeys {
			get { return _caKeyListObj.CAKeys; }
			set { _caKeyListObj.CAKeys = value; }
		}

		[TypeConverter(typeof(ExpandableObjectConverter))]
		[Category("PTxCore Configuration Properties")]
		public List<PTxCoreConfigBinRange> BinTable {
			// The GetBinRange methods read this list on every call, so changes here affect lookups
			// at once.
			get { return _binTableObj.BinTable; }
			set { _binTableObj.BinTable = value; }
		}

		[TypeConverter(typeof(ExpandableObjectConverter))]
		[Category("PTxCore Configuration Properties")]
		public List<PTxCoreConfigDynamicReaderLimit> VisaDRLTable {
			get { return _visaDRLTableObj.VisaDRLTable; }
			set { _visaDRLTableObj.VisaDRLTable = value; }
		}
		#endregion

		/// <summary>
		/// The containers built here hold only their constructors' values; SetDefaultValues or a
		/// load method must fill the general settings before Validate can pass.
		/// </summary>
		public PTxCoreConfig() {
			_configObj = new ConfigObject();
			_caKeyListObj = new CaKeyListObject();
			_binTableObj = new BinTableObject();
			_visaDRLTableObj = new VisaDRLTableObject();
		}


		/// <summary>
		/// Reads the settings file into a new ConfigObject. The file's first element name is read
		/// first: if it equals xmlRootAttributeName that name is used, otherwise
		/// "PTxEngineSettings", and deserializing fails unless the file's root matches the chosen
		/// name. For example a root of "MySettings" with xmlRootAttributeName "MySettings" loads
		/// under that name, while a root of "PTxEngineSettings" loads under the default whatever
		/// name is passed. Any failure, including a missing file, is rethrown as PTxCoreException.
		/// </summary>
		public void LoadFromFile(string configFileName, string xmlRootAttributeName) {
			try {
				string defaultRootAttributeName = "PTxEngineSettings";
				if (GetRootElement(configFileName) == xmlRootAttributeName)
					defaultRootAttributeName = xmlRootAttributeName;
				XmlFileHelper<ConfigObject> xmlHelper = new XmlFileHelper<ConfigObject>(defaultRootAttributeName);
				// Replaces the whole object; sections absent from the file keep the values
				// ConfigObject's constructor gave them, not earlier in-memory edits.
				_configObj = xmlHelper.LoadFromFile(configFileName);
			}
			catch (Exception e) {
				// Only the inner exception's message survives in the new exception, appended to
				// the operator text.
				throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.LOAD_CONFIG_FILE_ERROR) + ": " + e.Message);
			}
		}


		/// <summary>
		/// Writes the settings under exactly xmlRootAttributeName, with no default substitution,
		/// after stamping the current engine version so the file records the writer's version.
		/// </summary>
		public void SaveToFile(string configFileName, string xmlRootAttributeName) {
			try {
				_configObj.PTxCoreVersion = PTxCoreProperties.Version;
				XmlFileHelper<ConfigObject> xmlHelper = new XmlFileHelper<ConfigObject>(xmlRootAttributeName);
				xmlHelper.SaveToFile(configFileName, _configObj);
			}
			catch (Exception e) {
				throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.SAVE_CONFIG_FILE_ERROR) + ": " + e.Message);
			}
		}

		/// <summary>
		/// Runs the settings, CA key and BIN table checks first, each throwing PTxCoreException on
		/// its first problem. It then checks the chosen E2EE mode against the PIN pad driver and
		/// the cashback flags against the EMV capabilities.
		/// </summary>
		public void Validate() {
			_configObj.Validate();
			_caKeyListObj.Validate();
			_binTableObj.Validate();

			// Each E2EE mode listed accepts only the drivers tested in its case; modes without a
			// case pass with any driver.
			switch (Terminal.E2EEMode) {
				case PTxCore.E2EEMode.IngenicoKME:
				case PTxCore.E2EEMode.IngenicoIngeCrypt:
					if (PINPad.PINPadDriverType != PTxCorePINPadDriverType.IngenicoCPX)
						throw new PTxCoreException("Invalid E2EE Mode for this PINPad Driver: " + PINPad.PINPadDriverType.ToString());
					break;

				case PTxCore.E2EEMode.VerifoneVSP:
				case PTxCore.E2EEMode.VerifoneVSD_ADE:
					if (PINPad.PINPadDriverType != PTxCorePINPadDriverType.VeriFoneXPI && PINPad.PINPadDriverType != PTxCorePINPadDriverType.VeriFoneCXPI)
						throw new PTxCoreException("Invalid E2EE Mode for this PINPad Driver: " + PINPad.PINPadDriverType.ToString());
					break;

                case PTxCore.E2EEMode.Voltage:
                    if (PINPad.PINPadDriverType != PTxCorePINPadDriverType.IngenicoRBA && PINPad.PINPadDriverType != PTxCorePINPadDriverType.VeriFoneCXPI)
                        throw new PTxCoreException("Invalid E2EE Mode for this PINPad Driver: " + PINPad.PINPadDriverType.ToString());
                    break;

			}

			// When either cashback flag is on, the first byte of the array produced from
			// EMV.AddTerminalCapabilities must have bit 0x10 set, otherwise validation fails.
			if (Terminal.EnableDebitCashback || Terminal.EnableCreditCashback) {
				byte[] addTermCaps = B2Utilities.StringToHexArray(EMV.AddTerminalCapabilities);
				if ((addTermCaps[0] & 0x10) == 0)
					throw new PTxCoreException("EMV AdditionalTerminalCapabilities field does not support Debit Cashback");
			}
		}

		/// <summary>
		/// Fills only the general settings sections; the CA key, BIN and Visa DRL lists are left as
		/// they are.
		/// </summary>
		public void SetDefaultValues() {
			_configObj.SetDefaultValues();
		}


		/// <summary>
		/// Uses the same root-name selection as LoadFromFile, with "PTxEngineCAKeys" as the
		/// fallback. Only the CAKeys list is taken from the file, so the retained container's
		/// PTxCoreVersion keeps its in-memory value.
		/// </summary>
		public void LoadCaKeysFromFile(string caKeyFileName, string xmlCAKeysRootAttributeName) {
			try {
				string defaultRootAttributeName = "PTxEngineCAKeys";
				if (GetRootElement(caKeyFileName) == xmlCAKeysRootAttributeName)
					defaultRootAttributeName = xmlCAKeysRootAttributeName;
				XmlFileHelper<CaKeyListObject> xmlHelper = new XmlFileHelper<CaKeyListObject>(defaultRootAttributeName);
				_caKeyListObj.CAKeys = xmlHelper.LoadFromFile(caKeyFileName).CAKeys;
			}
			catch (Exception e) {
				throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.LOAD_CAKEY_FILE_ERROR) + ": " + e.Message);
			}
		}


		/// <summary>
		/// Stamps the version, then writes the whole CA key container under the caller's root name;
		/// each list item becomes a CAKey element.
		/// </summary>
		public void SaveCaKeysToFile(string caKeyFileName, string xmlCAKeysRootAttributeName) {
			try {
				_caKeyListObj.PTxCoreVersion = PTxCoreProperties.Version;
				XmlFileHelper<CaKeyListObject> xmlHelper = new XmlFileHelper<CaKeyListObject>(xmlCAKeysRootAttributeName);
				xmlHelper.SaveToFile(caKeyFileName, _caKeyListObj);
			}
			catch (Exception e) {
				throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.SAVE_CAKEY_FILE_ERROR) + ": " + e.Message);
			}
		}


		/// <summary>
		/// Follows the same pattern as LoadCaKeysFromFile with fallback root "PTxEngineBinTable";
		/// the loaded list replaces BinTable, so lookups use it at once.
		/// </summary>
		public void LoadBinTableFromFile(string binTableFileName, string xmlBinTableRootAttributeName) {
			try {
				string defaultRootAttributeName = "PTxEngineBinTable";
				if (GetRootElement(binTableFileName) == xmlBinTableRootAttributeName)
					defaultRootAttributeName = xmlBinTableRootAttributeName;
				XmlFileHelper<BinTableObject> xmlHelper = new XmlFileHelper<BinTableObject>(defaultRootAttributeName);
				_binTableObj.BinTable = xmlHelper.LoadFromFile(binTableFileName).BinTable;
			}
			catch (Exception e) {
				throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.LOAD_BINTABLE_FILE_ERROR) + ": " + e.Message);
			}
		}

		/// <summary>
		/// Mirrors SaveCaKeysToFile; list items are written as BINRange elements.
		/// </summary>
		public void SaveBinTableToFile(string binTableFileName, string xmlBinTableRootAttributeName) {
			try {
				_binTableObj.PTxCoreVersion = PTxCoreProperties.Version;
				XmlFileHelper<BinTableObject> xmlHelper = new XmlFileHelper<BinTableObject>(xmlBinTableRootAttributeName);
				xmlHelper.SaveToFile(binTableFileName, _binTableObj);
			}
			catch (Exception e) {
				throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.SAVE_BINTABLE_FILE_ERROR) + ": " + e.Message);
			}
		}

		/// <summary>
		/// Fallback root is "PTxEngineVisaDRLTable"; only the VisaDRL list is taken over into the
		/// retained container.
		/// </summary>
		public void LoadVisaDRLTableFromFile(string visaDRLTableFileName, string xmlVisaDRLTableRootAttributeName)
		{
			try
			{
				string defaultRootAttributeName = "PTxEngineVisaDRLTable";
				if (GetRootElement(visaDRLTableFileName) == xmlVisaDRLTableRootAttributeName)
					defaultRootAttributeName = xmlVisaDRLTableRootAttributeName;
				XmlFileHelper<VisaDRLTableObject> xmlHelper = new XmlFileHelper<VisaDRLTableObject>(defaultRootAttributeName);
				_visaDRLTableObj.VisaDRLTable = xmlHelper.LoadFromFile(visaDRLTableFileName).VisaDRLTable;
			}
			catch (Exception e)
			{
				throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.LOAD_VISADRLTABLE_FILE_ERROR) + ": " + e.Message);
			}
		}

		/// <summary>
		/// Mirrors SaveCaKeysToFile; list items are written as VisaDRL elements.
		/// </summary>
		public void SaveVisaDRLTableToFile(string visaDRLTableFileName, string xmlVisaDRLTableRootAttributeName)
		{
			try
			{
				_visaDRLTableObj.PTxCoreVersion = PTxCoreProperties.Version;
				XmlFileHelper<VisaDRLTableObject> xmlHelper = new XmlFileHelper<VisaDRLTableObject>(xmlVisaDRLTableRootAttributeName);
				xmlHelper.SaveToFile(visaDRLTableFileName, _visaDRLTableObj);
			}
			catch (Exception e)
			{
				throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.SAVE_VISADRLTABLE_FILE_ERROR) + ": " + e.Message);
			}
		}


		/// <summary>
		/// Returns the index of the first BIN range that holds the card number's first six
		/// characters, or -1. The card number must be longer than six characters, so a
		/// six-character value returns -1. Bounds are inclusive and compared ordinally character by
		/// character, which agrees with numeric order when Low and High are six-digit strings:
		/// "411111" falls in "400000".."499999". Overlapping ranges resolve to the earliest entry.
		/// </summary>
		public int GetBinRange(string pan) {
			int ret = -1;

			if (BinTable != null && BinTable != null && pan != null && pan.Length > 6) {
				string panBin = pan.Substring(0, 6);
				for (int i = 0; i < BinTable.Count; i++) {
					if (String.Compare(panBin, BinTable[i].Low, StringComparison.Ordinal) >= 0 && String.Compare(panBin, BinTable[i].High, StringComparison.Ordinal) <= 0) {
						ret = i;
						break;
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// Same search, but a range counts only when its CardBrand equals cardBrand, so a prefix
		/// inside a range of another brand is skipped and the scan continues.
		/// </summary>
		public int GetBinRangeByCardBrand(string pan, PTxCore.CardBrand cardBrand) {
			int ret = -1;

			if (BinTable != null && BinTable != null && pan != null && pan.Length > 6) {
				string panBin = pan.Substring(0, 6);
				for (int i = 0; i < BinTable.Count; i++) {
					if (BinTable[i].CardBrand == cardBrand &&
						String.Compare(panBin, BinTable[i].Low, StringComparison.Ordinal) >= 0 && String.Compare(panBin, BinTable[i].High, StringComparison.Ordinal) <= 0) {
						ret = i;
						break;
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// Same search, filtered on the range's CardType matching the given transaction class.
		/// </summary>
		public int GetBinRangeByCardType(string pan, PTxCore.TxnClass cardType) {
			int ret = -1;

			if (BinTable != null && BinTable != null && pan != null && pan.Length > 6) {
				string panBin = pan.Substring(0, 6);
				for (int i = 0; i < BinTable.Count; i++) {
					if (BinTable[i].CardType == cardType &&
						String.Compare(panBin, BinTable[i].Low, StringComparison.Ordinal) >= 0 && String.Compare(panBin, BinTable[i].High, StringComparison.Ordinal) <= 0) {
						ret = i;
						break;
					}
				}
			}

			return ret;
		}


		/// <summary>
		/// Returns the first element's name, skipping the declaration, comments and other
		/// non-element nodes, or an empty string when the file has no element.
		/// </summary>
		private static string GetRootElement(string xmlFile) {
			using (XmlReader reader = XmlReader.Create(xmlFile)) {
				while (reader.Read()) {
					if (reader.NodeType == XmlNodeType.Element)
						return reader.Name;
				}
			}

			return "";
		}


		/// <summary>
		/// XmlFileHelper always passes its own root name to the serializer, which overrides this
		/// attribute.
		/// </summary>
		[XmlRoot("PTxEngineSettings")]
		public class ConfigObject
		{
			/// <summary>
			/// Public field serialized as an attribute of the root; starts at the running version,
			/// takes the file's value on load, and is restamped by SaveToFile.
			/// </summary>
			[XmlAttribute] public string PTxCoreVersion = PTxCoreProperties.Version;
			private PTxCoreConfigMerchant _merchantProperties;
			private PTxCoreConfigTerminal _terminalProperties;
			private PTxCoreConfigHost _hostProperties;
			private PTxCoreConfigPINPad _pinpadProperties;
			private PTxCoreConfigEmv _emvProperties;
			private PTxCoreConfigReceipt _receiptProperties;
			private PTxCoreConfigCommsAgent _commsAgentProperties;
			private PTxCoreConfigContactless _contactlessProperties;

			/// <summary>
			/// Every section starts as a fresh object so SetDefaultValues and Validate can call
			/// into each without null checks; a null assigned later through a setter would make
			/// them throw.
			/// </summary>
			public ConfigObject() {
				_merchantProperties = new PTxCoreConfigMerchant();
				_terminalProperties = new PTxCoreConfigTerminal();
				_hostProperties = new PTxCoreConfigHost();
				_pinpadProperties = new PTxCoreConfigPINPad();
				_emvProperties = new PTxCoreConfigEmv();
				_contactlessProperties = new PTxCoreConfigContactless();
				_receiptProperties = new PTxCoreConfigReceipt();
				_commsAgentProperties = new PTxCoreConfigCommsAgent();
			}

			public PTxCoreConfigMerchant Merchant {
				get { return _merchantProperties; }
				set { _merchantProperties = value; }
			}

			public PTxCoreConfigTerminal Terminal {
				get { return _terminalProperties; }
				set { _terminalProperties = value; }
			}

			public PTxCoreConfigHost Host {
				get { return _hostProperties; }
				set { _hostProperties = value; }
			}

			public PTxCoreConfigPINPad PINPad {
				get { return _pinpadProperties; }
				set { _pinpadProperties = value; }
			}

			public PTxCoreConfigEmv EMV {
				get { return _emvProperties; }
				set { _emvProperties = value; }
			}

			public PTxCoreConfigContactless Contactless {
				get { return _contactlessProperties; }
				set { _contactlessProperties = value; }
			}

			public PTxCoreConfigReceipt Receipt {
				get { return _receiptProperties; }
				set { _receiptProperties = value; }
			}

			public PTxCoreConfigCommsAgent CommsAgent {
				get { return _commsAgentProperties; }
				set { _commsAgentProperties = value; }
			}


			public override string ToString()
			{
				return "PTxCore Config Object";
			}
			/// <summary>
			/// Calls each section in a fixed order; the EMV section's call appends one AID, so
			/// repeated calls add more AIDs.
			/// </summary>
			public void SetDefaultValues()
			{
				_merchantProperties.SetDefaultValues();
				_terminalProperties.SetDefaultValues();
				_hostProperties.SetDefaultValues();
				_pinpadProperties.SetDefaultValues();
				_emvProperties.SetDefaultValues();
				_contactlessProperties.SetDefaultValues();
				_receiptProperties.SetDefaultValues();
				_commsAgentProperties.SetDefaultValues();
			}

			/// <summary>
			/// Stops at the first section that throws, so later sections are not checked in that
			/// run.
			/// </summary>
			public void Validate()
			{
				_merchantProperties.Validate();
				_terminalProperties.Validate();
				_hostProperties.Validate();
				_pinpadProperties.Validate();
				_emvProperties.Validate();
				_contactlessProperties.Validate();
				_receiptProperties.Validate();
				_commsAgentProperties.Validate();
			}
		}


		[XmlRoot("PTxEngineCAKeys")]
		public class CaKeyListObject
		{
			private List<PTxCoreConfigCaKey> _caKeys;
			[XmlAttribute]
			public string PTxCoreVersion = PTxCoreProperties.Version;

			/// <summary>
			/// Starts with an empty list, which Validate rejects, so CA keys must be loaded or
			/// added before validation passes.
			/// </summary>
			public CaKeyListObject() {
				_caKeys = new List<PTxCoreConfigCaKey>();
			}

			/// <summary>
			/// Keeps the caller's list object itself, so later changes to that list show here.
			/// </summary>
			public CaKeyListObject(List<PTxCoreConfigCaKey> caKeys) {
				_caKeys = caKeys;
			}

			[XmlElement("CAKey")]
			public List<PTxCoreConfigCaKey> CAKeys {
				get { return _caKeys; }
				set { _caKeys = value; }
			}

			public override string ToString() {
				return "PTxCore CAKey Config Object";
			}

			/// <summary>
			/// Null and empty lists are rejected with separate messages before each key checks
			/// itself.
			/// </summary>
			public void Validate() {
				if (_caKeys == null)
					throw new PTxCoreException("CA Key Table is null");
				if (_caKeys.Count == 0)
					throw new PTxCoreException(Message.GetOperatorText(Message.OperatorMessageID.CAKEY_LIST_EMPTY));

				foreach (PTxCoreConfigCaKey caKey in _caKeys)
					caKey.Validate();
			}
		}

		[XmlRoot("PTxEngineBinTable")]
		public class BinTableObject
		{
			private List<PTxCoreConfigBinRange> _binTable;
			[XmlAttribute]
			public string PTxCoreVersion = PTxCoreProperties.Version;

			/// <summary>
			/// Starts empty; Validate rejects an empty table.
			/// </summary>
			public BinTableObject() {
				_binTable = new List<PTxCoreConfigBinRange>();
			}

			public BinTableObject(List<PTxCoreConfigBinRange> binTable)
			{
				_binTable = binTable;
			}

			[XmlElement("BINRange")]
			public List<PTxCoreConfigBinRange> BinTable
			{
				get { return _binTable; }
				set { _binTable = value; }
			}

			public override string ToString()
			{
				return "PTxCore BIN Table Object";
			}

			public void Validate()
			{
				if (_binTable == null)
					throw new PTxCoreException("BIN Table is null");
				if (_binTable.Count == 0)
					throw new PTxCoreException("BIN Table is empty");

				foreach (PTxCoreConfigBinRange binRange in _binTable)
					binRange.Validate();
			}
		}

		[XmlRoot("PTxEngineVisaDRLTable")]
		public class VisaDRLTableObject
		{
			private List<PTxCoreConfigDynamicReaderLimit> _visaDRLTable;
			[XmlAttribute]
			public string PTxCoreVersion = PTxCoreProperties.Version;

			public VisaDRLTableObject()
			{
				_visaDRLTable = new List<PTxCoreConfigDynamicReaderLimit>();
			}

			public VisaDRLTableObject(List<PTxCoreConfigDynamicReaderLimit> visaDRLTable)
			{
				_visaDRLTable = visaDRLTable;
			}

			[XmlElement("VisaDRL")]
			public List<PTxCoreConfigDynamicReaderLimit> VisaDRLTable
			{
				get { return _visaDRLTable; }
				set { _visaDRLTable = value; }
			}

			public override string ToString()
			{
				return "PTxCore Visa Dynamic Reader Limit Table Object";
			}

			/// <summary>
			/// Rejects a null or empty list, then lets each entry validate itself.
			/// </summary>
			public void Validate()
			{
				if (_visaDRLTable == null)
					throw new PTxCoreException("BIN Table is null");
				if (_visaDRLTable.Count == 0)
					throw new PTxCoreException("BIN Table is empty");

				foreach (PTxCoreConfigDynamicReaderLimit binRange in _visaDRLTable)
					binRange.Validate();
			}
		}
	}


	/// <summary>
	/// Reads and writes one XML file as an object of type T under a root element name fixed at
	/// construction; the name overrides any XmlRoot on T, so the file's root must match it to load.
	/// </summary>
	internal class XmlFileHelper<T>
	{
		#region Internal Properties

		private string _xmlRootAttributeName;
		#endregion
		public XmlFileHelper(string xmlRootAttributeName) {
			_xmlRootAttributeName = xmlRootAttributeName;
		}

		/// <summary>
		/// Checks that the file exists, then deserializes with DTD processing prohibited and no
		/// resolver, so a file with a DOCTYPE fails to load; the root element must equal the stored
		/// name or Deserialize throws.
		/// </summary>
		public T LoadFromFile(string fileName) {
			if (!File.Exists(fileName))
				throw new PTxCoreException("File does not exist: " + fileName);

			using (TextReader reader = new StreamReader(fileName))
			using (XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null })) {
				XmlSerializer serializer = new XmlSerializer(typeof (T), new XmlRootAttribute(_xmlRootAttributeName));
				T retObj = (T) serializer.Deserialize(xmlReader);
				return retObj;
			}
		}

		/// <summary>
		/// Returns true on success; every failure surfaces as an exception instead of a false
		/// result.
		/// </summary>
		public bool SaveToFile(string fileName, T xmlDataObject) {
			if (fileName.Length == 0)
				throw new PTxCoreException("FileName is empty");

			// Creates a missing folder and an empty file before writing. A file name with no
			// folder part makes GetDirectoryName return an empty string: the current folder.
			if (!File.Exists(fileName)) {
				if (Path.GetDirectoryName(fileName).Length > 0 && !Directory.Exists(Path.GetDirectoryName(fileName)))
					Directory.CreateDirectory(Path.GetDirectoryName(fileName));
				// Closed at once, so the writer below opens the file with no handle left from this
				// step.
				FileStream file = File.Create(fileName);
				file.Close();
			}

			// The writer opens the path afresh, replacing earlier content. Output is UTF-8,
			// indented two spaces, with an XML declaration and a comment from
			// PTxCoreProperties.xmlCommentText before the root.
			using (XmlTextWriter xmlWriter = new XmlTextWriter(fileName, Encoding.UTF8)) {
				xmlWriter.Formatting = Formatting.Indented;
				xmlWriter.Indentation = 2;
				xmlWriter.WriteStartDocument();
				xmlWriter.WriteComment(PTxCoreProperties.xmlCommentText);
				XmlSerializer serializer = new XmlSerializer(typeof (T), new XmlRootAttribute(_xmlRootAttributeName));
				// Mapping the empty prefix to the empty namespace stops the serializer adding
				// xmlns:xsi and xmlns:xsd to the root element.
				XmlSerializerNamespaces Namespaces = new XmlSerializerNamespaces();
				Namespaces.Add("", "");
				serializer.Serialize(xmlWriter, xmlDataObject, Namespaces);
				xmlWriter.WriteEndDocument();
			}

			return true;
		}
	}
}
