using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

namespace ARMCommonUtils
{
    /// <summary>
    /// Holds the recorded-data, configuration and error-code definitions read from the XML file.
    /// The constructor fills all three dictionaries once, and nothing here reloads or clears them.
    /// </summary>
    public class Definitions
    {
        /// <summary>
        /// The resource is looked up as "ARMCommonUtils." followed by this name, so the file must
        /// be embedded under that namespace or the lookup returns null.
        /// </summary>
        const string strFileName = "RecordedDataDefinition.xml";

        /// <summary>
        /// outer dictionary key is the definition version number and value is dictionary of Index (in the ARM Record, hex in the xml) and the datadefinition struct key=index, val= datadefinition struct
        /// </summary>
        public Dictionary<int, Dictionary<int, ArmDataDefinition>> velralorDataTypeDef = new Dictionary<int, Dictionary<int, ArmDataDefinition>>();
        /// <summary>
        /// The key comes from GetErrorKey(module code, error code). The tuple items are module
        /// name, module code, error text and error value, in that order.
        /// </summary>
        public Dictionary<int, Tuple<string, int, string, int>> velralorErrorTypeDef = new Dictionary<int, Tuple<string, int, string, int>>();
        /// <summary>
        /// Top-level entries are keyed by their TagName. Struct members added by the second pass
        /// are keyed as "&lt;element name&gt;-&lt;offset&gt;", e.g. "ARM2MotorCfg-4".
        /// </summary>
        public Dictionary<string, RmcDataDefinition> velralorConfigDataTypeDef = new Dictionary<string, RmcDataDefinition>();

        /// <summary>
        /// Construction can block on a file dialog and can end the process with exit code 1. A
        /// parse error in the XML is thrown from here.
        /// </summary>
        public Definitions()
        {
            // default Definitions
            LoadDataTypeInfo();
        }

        public List<string> GetConfigDefHeaders()
        {

            return new List<string>() { "Offset", "Name", "Size", "Type" };
        }

        /// <summary>
        /// There is one row per configuration entry, in GetConfigDefHeaders column order. Struct
        /// members appear as rows of their own beside the top-level entries.
        /// </summary>
        public List<List<string>> GetConfigDefsForDisplay()
        {
            List<List<string>> _vals = new List<List<string>>();
            
            foreach(string _d in velralorConfigDataTypeDef.Keys)
            {
                List<string> _l = new List<string>();
                _l.Add(velralorConfigDataTypeDef[_d].Offset.ToString());
                _l.Add(velralorConfigDataTypeDef[_d].TagName);
                _l.Add(velralorConfigDataTypeDef[_d].Size.ToString());
                _l.Add(velralorConfigDataTypeDef[_d].DataType);
                _vals.Add(_l);
            }

            return _vals;
        }

        public List<string> GetDataDefHeaders()
        {

            return new List<string>() { "Index", "Name", "Type", "Unit" };
        }

        /// <summary>
        /// generates the lists to be displayed on the grid of the defintions tab page with type and index of the defintion
        /// </summary>
        /// <returns></returns>
        public List<List<string>> GetDataTypeDefsForDisplay()
        {
            // header is copied from GetDataDefHeaders()
            List<List<string>> _vals = new List<List<string>>();

            // The displayed index is the position within its version, starting at 1, not the hex
            // Value from the XML. Rows of all versions are appended with no version column, so the
            // same index repeats once per version.
            int _indexCount = 0; // is the index position in the inner dictionary

            foreach(Dictionary<int, ArmDataDefinition> _d  in velralorDataTypeDef.Values)
            {
                _indexCount = 0;
                foreach (ArmDataDefinition _D in _d.Values)
                {
                    List<string> _l = new List<string>();
                    _indexCount++;
                    _l.Add(_indexCount.ToString());
                    _l.Add(_D.historyTagName);
                    _l.Add(_D.dataType);
                    _l.Add(_D.dataUnit);
                    _vals.Add(_l);
                }
            }

            return _vals;

        }




        /// <summary>
        /// Overwrites the file with no header row. Values are written unquoted, so names, types and
        /// units must not contain commas. Numbering restarts at 1 for each version, as on the
        /// display grid.
        /// </summary>
        public void ExportDataTypeDefsToCSV(string filename)
        {
            StreamWriter _outFile = new StreamWriter(filename, false);

            string _line = "";

            foreach(Dictionary<int, ArmDataDefinition> D in velralorDataTypeDef.Values)
            {
                int _index = 0;
                foreach(ArmDataDefinition D1 in D.Values)
                {
                    _index++;
                    
                    _line = _index.ToString() + ",";
                    _line = _line + D1.historyTagName + ",";
                    _line = _line + D1.dataType + ",";
                    _line += D1.dataUnit;

                    _outFile.WriteLine( _line);
                }
            }




            _outFile.Close();
        }



        // error code stuff here

        public List<string> GetErrorDefHeaders()
        {

            return new List<string>() { "Module Name", "Module Code", "Error", "Error Value" };
        }

        public List<List<string>> GetErrorDefsForDisplay()
        {
            
            List<List<string>> _vals = new List<List<string>>();

            int _indexCount = 0;

            // Each row starts with a running number, followed by module name, module code, error
            // text and error value.
            foreach (Tuple<string, int, string, int> _d in velralorErrorTypeDef.Values)
            {
                List<string> _l = new List<string>();
                
                _indexCount++;
                _l.Add(_indexCount.ToString());
                _l.Add(_d.Item1.ToString());
                _l.Add(_d.Item2.ToString());
                _l.Add(_d.Item3.ToString());
                _l.Add(_d.Item4.ToString());

                
                _vals.Add(_l);
            }

            return _vals;
        }

        /// <summary>
        /// Overwrites the file with one unquoted CSV line per error definition, running number
        /// first, with no header row.
        /// </summary>
        public void ExportErrorDefs(string filename)
        {
            StreamWriter _outFile = new StreamWriter(filename, false);

            string _line = "";
            int _index = 0;
            foreach (Tuple<string, int, string, int> D1 in velralorErrorTypeDef.Values)
            {
                _index++;

                _line = _index.ToString() + ",";
                _line = _line + D1.Item1.ToString() + ",";
                _line = _line + D1.Item2.ToString()  + ",";
                _line = _line + D1.Item3.ToString() + ",";
                _line += D1.Item4.ToString();

                _outFile.WriteLine(_line);
            }



            _outFile.Close();
        }





        /// <summary>
        /// Load from xml resource/embedded resource so we dont have to go find the file somewhere.
        /// requests the file from the user if it couldnt load the xml from resource, exits if that fails too.
        /// </summary>
        private void LoadDataTypeInfo()
        {
            XmlDocument doc = new XmlDocument();
            // A missing resource gives a null stream, so Load throws and the user is asked for the
            // file instead.
            using Stream _stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ARMCommonUtils." + strFileName);

            try
            {
                doc.Load(_stream);
            }
            catch
            {
                // not there, so gather it from the user
                OpenFileDialog _fileDialog = new OpenFileDialog();

                // Cancelling the dialog, or picking a file that fails to load, ends the process
                // with exit code 1. No exception reaches the caller.
                if (_fileDialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        doc.Load(_fileDialog.FileName);
                    }
                    catch
                    {
                        Environment.Exit(1);
                    }
                }
                else
                    Environment.Exit(1);
            }


            // The root element must be VelralorData. Otherwise all three dictionaries stay empty
            // and no error is raised.
            XmlNode _parentNode = doc.SelectSingleNode("VelralorData");

            if (_parentNode != null)
            {
                // parse the ARM config artifact first
                XmlNode _armConfigFormatNode = _parentNode.SelectSingleNode("ArmConfigFormat");

                // ArmConfigFormat, ArmDataFormat and ErrorCodes are each required under the root.
                // A missing one gives a null node and its loop throws.
                foreach (XmlNode _n in _armConfigFormatNode.ChildNodes)
                {
                    // Only ArmConfigData elements are top-level entries. The other children of
                    // ArmConfigFormat are struct member definitions, read in the second pass
                    // below.
                    if (_n.Name == "ArmConfigData")
                    {
                        string _tagName = "";
                        string _type = "";
                        int _size = 0;
                        int _offset = 0;

                        foreach (XmlNode _n1 in _n)
                        {


                            if (_n1.Name == "TagName")
                                _tagName = _n1.InnerText;
                            if (_n1.Name == "Offset")
                            {
                                // An empty or blank Offset or Size is read as 0. Non-numeric text
                                // throws FormatException out of the constructor.
                                if (!string.IsNullOrWhiteSpace(_n1.InnerText.Trim()))
                                    _offset = Convert.ToInt32(_n1.InnerText);
                                else
                                    _offset = 0;
                            }

                            if (_n1.Name == "Size")
                            {
                                if (!string.IsNullOrWhiteSpace(_n1.InnerText.Trim()))
                                    _size = Convert.ToInt32(_n1.InnerText);
                                else
                                    _size = 0;
                            }
                            if (_n1.Name == "Type")
                                _type = _n1.InnerText;

                        }


                        // TagName must be unique across ArmConfigData entries, or Add throws.
                        velralorConfigDataTypeDef.Add(_tagName, new RmcDataDefinition(_tagName,
                            _type,
                            _size,
                            _offset));
                    }

                }

                // iteratve through the dictinary to see which one is composite, these are the aggregate or structs that make up the bigger picture
                Dictionary<string, RmcDataDefinition> _structDefs = new Dictionary<string, RmcDataDefinition>();
                // Second pass: matching uses Contains, so any element whose name is a substring of
                // an entry's Type is taken as that entry's struct. An element named "Cfg" would
                // match every Type containing "Cfg". If two top-level entries reference the same
                // struct, its members are stored once, under the same keys.
                foreach (KeyValuePair<string, RmcDataDefinition> _kvp in velralorConfigDataTypeDef)
                {
                    foreach (XmlNode _n in _armConfigFormatNode.ChildNodes)
                    {
                        if (_kvp.Value.DataType.Contains(_n.Name))
                        {
                            // this is an aggregate so got ahead and add the entry into the dictionary for its children

                            string _tagName = "";
                            string _type = "";
                            int _size = 0;
                            int _offset = 0;

                            

                            foreach (XmlNode _n1 in _n)
                            {


                                if (_n1.Name == "TagName")
                                    _tagName = _n1.InnerText;
                                if (_n1.Name == "Offset")
                                {
                                    if(!string.IsNullOrWhiteSpace(_n1.InnerText.Trim()))
                                        _offset = Convert.ToInt32(_n1.InnerText);
                                    else
                                        _offset = 0;
                                }
                                   

                                if (_n1.Name == "Size")
                                {
                                    if (!string.IsNullOrWhiteSpace(_n1.InnerText.Trim()))
                                        _size = Convert.ToInt32(_n1.InnerText);
                                    else
                                        _size = 0;
                                }
                                    
                                if (_n1.Name == "Type")
                                    _type = _n1.InnerText;

                            }


                            // Members of one struct are told apart only by offset. A second entry
                            // of the same struct writes the same members again under the same keys.
                            _structDefs[string.Format("{0}-{1}",_n.Name,_offset)] = new RmcDataDefinition(_tagName,
                                _type,
                                _size,
                                _offset);
                        }
                    }

                    
                }
                    
                // add the flattened dictionary to our data dictionary
                foreach(KeyValuePair<string, RmcDataDefinition> kvp in _structDefs)
                {
                    // Members are collected separately and added only here, because adding to
                    // velralorConfigDataTypeDef while it is being enumerated throws
                    // InvalidOperationException. A member key equal to an existing tag name also
                    // throws.
                    velralorConfigDataTypeDef.Add(kvp.Key, kvp.Value);
                }

                    

                // there can be multiple child nodes with same name
                XmlNode _dataDefsNode = _parentNode.SelectSingleNode("ArmDataFormat");

                // Each child is one data definition. Value is its hex index, and the Version
                // element's Number attribute picks the outer dictionary.
                foreach(XmlNode _d in _dataDefsNode.ChildNodes)
                {
                    int _version = 0;
                    int _index = 0;
                    string _historyTagName ="";
                    string _dataType = "";
                    string _dataUnit = "";

                    

                    foreach (XmlNode _d1 in _d)
                    {
                        if(_d1.Name == "Value")
                        {
                            // Value is parsed as hex, e.g. "1A" gives index 26. A missing Value
                            // leaves index 0.
                            _index = Convert.ToInt32(_d1.InnerText, 16);
                        }
                        
                        if(_d1.Name == "Version" && _d1.Attributes != null)
                        {
                            
                            XmlAttribute _attrib = (_d1.Attributes["Number"]);
                            if (_attrib != null)
                                _version = short.Parse(_attrib.Value);


                            // If a definition has several Version elements, only one entry is
                            // still added, using the last Number and the last values seen.
                            foreach (XmlNode _d2 in _d1)
                            {
                                if(_d2.Name == "HistoryTagName")
                                {
                                    _historyTagName = _d2.InnerText;
                                }
                                if(_d2.Name == "Type")
                                {
                                    _dataType = _d2.InnerText;
                                }
                                // Element names are compared case-sensitively, so the unit element
                                // must be lower-case "unit".
                                if( _d2.Name == "unit")
                                {
                                    _dataUnit = _d2.InnerText;
                                }

                                
                            }
                        }
                    }



                    // add the definition to the velralorDatatype dictionary
                    ArmDataDefinition _def = new ArmDataDefinition(_index, _historyTagName, _dataType, _dataUnit);

                    if(velralorDataTypeDef.ContainsKey(_version))
                    {
                        // An index may appear only once per version; a repeat makes Add throw.
                        velralorDataTypeDef[_version].Add( _index, _def);
                    }
                    else
                    {
                        // add the definition outer dictionary since the definition type and the inner dictionary needs to be added
                        velralorDataTypeDef.Add(_version, new Dictionary<int, ArmDataDefinition>());

                        velralorDataTypeDef[_version].Add(_index, _def);
                    }

                    
                }


                // add the error codes
                XmlNode _errorCodesNode = _parentNode.SelectSingleNode("ErrorCodes");

                foreach (XmlNode _n in _errorCodesNode.ChildNodes)
                {

                    string _moduleName = null;
                    string _error = null;
                    int _moduleCode = 0;
                    int _errorCode = 0;

                    foreach (XmlNode _n1 in _n)
                    {
                        if (_n1.Name == "ModuleName")
                            _moduleName = _n1.InnerText;

                        if (_n1.Name == "ModuleCode")
                            _moduleCode = Convert.ToInt16(_n1.InnerText);

                        if (_n1.Name == "Error")
                            _error = _n1.InnerText;

                        if (_n1.Name == "ErrorValue")
                            _errorCode = Convert.ToInt16(_n1.InnerText);


                    }


                    int _errorKey = GetErrorKey(_moduleCode, _errorCode);

                    

                    Tuple<string, int, string, int> _errorDef = new Tuple<string, int, string, int>(_moduleName, 
                        _moduleCode, _error, _errorCode);

                    try
                    {
                        // Duplicate keys are dropped silently, so the first definition loaded for
                        // a key wins.
                        velralorErrorTypeDef.Add(_errorKey, _errorDef);
                    }
                    catch(Exception)// duplicate key
                    {

                    }
                }
            }


        }


        /// <summary>
        /// Error key is the module code in the upper 16 bits and the error code in the lower 16, i.e. module code 1 and error code 4 give 0x10004
        /// </summary>
        public int GetErrorKey(int moduleCode, int errorCode)
        {
            // Negative codes map to 0, the same key as module 0 with error 0.
            if (moduleCode < 0 || errorCode < 0)
                return 0;

            // Each code keeps its own half, so different pairs never share a key: (1, 14) gives
            // 0x1000E and (11, 4) gives 0xB0004. The codes read from the XML are 16-bit.
            return (moduleCode << 16) + errorCode;
        }

        /// <summary>
        /// Pulls the errors after a DataSet has been loaded.
        /// </summary>
        /// <returns></returns>
        public List<DeviceError> GetDataSetErrors(DataEvent _dataEvent)
        {
            // Only the first eventCt entries of TagList are read, and tags not named ERROR are
            // skipped. Results keep tag order.
            List<DeviceError> _retValue = new List<DeviceError>();

            for (int _i = 0; _i < _dataEvent.eventCt; _i++)
            {
                if (_dataEvent.TagList[_i].dataName == "ERROR")
                {
                    long _damSeverity = 0;
                    long _damMode = 0;
                    long _damModuleIdErrorId = 0;
                    long _damModuleId = 0;
                    long _damErrorId = 0;


                    DataTag _dt = _dataEvent.TagList[_i];
                    _damModuleIdErrorId = _dt.GetDataValue();
                    // Layout of the 16-bit value: bit 15 is severity, bits 14-13 mode, bits 12-8
                    // module id (0-31), bits 7-0 error id. For example, 0xA305 gives severity 1,
                    // mode 1, module 3, error 5 and key 0x30005. Severity is not masked, so any bits
                    // above 15 end up in it.
                    _damSeverity = _damModuleIdErrorId >> 15; //Extract severity bit
                    _damMode = (_damModuleIdErrorId >> 13) & 0x3; //Extract mode bit
                    _damModuleId = (_damModuleIdErrorId >> 8) & 0x1F; //Extract module id filed
                    _damErrorId = _damModuleIdErrorId & 0xFF;

                    int _key = GetErrorKey((int)_damModuleId, (int)_damErrorId);


                    // An exception while building one entry drops only that tag, and decoding
                    // continues with the next one.
                    try
                    {
                        // There are three outcomes. An exact match uses the defined text. A known
                        // module without that error uses its error-0 entry for the name, plus the
                        // raw hex. An unknown module reports MODULE NOT FOUND with the raw hex.
                        if(velralorErrorTypeDef.ContainsKey(_key))
                        {
                            Tuple<string, int, string, int> _errorDef = velralorErrorTypeDef[_key];

                            DeviceError _err = new DeviceError();
                            _err.severity = _damSeverity;
                            _err.persistent = _damMode;
                            _err.moduleCode = _damModuleId;
                            _err.errorCode = _damErrorId;
                            _err.moduleName = _errorDef.Item1;
                            _err.error = _errorDef.Item3;
                            _err.timestamp = _dt.GetDateTimeValue();
                            _err.rawErrorValue = _damModuleIdErrorId;

                            // The service table is looked up by module and error code joined in
                            // decimal, as a string, e.g. "35".
                            if (_err.serviceRescueLookupTable.ContainsKey(_err.moduleCode.ToString() + _err.errorCode.ToString()))
                            {
                                _err.requiresService = true;
                                _err.unitCanPerformRescue = _err.serviceRescueLookupTable[_err.moduleCode.ToString() + _err.errorCode.ToString()];
                            }

                            _retValue.Add(_err);
                        }
                        else // check if the module exists at least ,then we only need to display the raw error value
                        {
                            // A module's error-0 entry serves as its name row, e.g. module 3 looks
                            // up the key of (3, 0).
                            _key = GetErrorKey((int)_damModuleId, 0);

                            if(velralorErrorTypeDef.ContainsKey(_key))
                            {
                                Tuple<string, int, string, int> _errorDef = Tuple.Create(velralorErrorTypeDef[_key].Item1, 
                                    velralorErrorTypeDef[_key].Item2,
                                    string.Format("MODULE ({0})  RAW CODE ({1}) ", velralorErrorTypeDef[_key].Item1, 
                                    _damModuleIdErrorId.ToString("X")),
                                    (int)_damErrorId);
                                DeviceError _err = new DeviceError();
                                _err.severity = _damSeverity;
                                _err.persistent = _damMode;
                                _err.moduleCode = _damModuleId;
                                _err.errorCode = _damErrorId;
                                _err.moduleName = _errorDef.Item1;
                                _err.error = _errorDef.Item3;
                                _err.timestamp = _dt.GetDateTimeValue();
                                _err.rawErrorValue = _damModuleIdErrorId;

                                if (_err.serviceRescueLookupTable.ContainsKey(_err.moduleCode.ToString() + _err.errorCode.ToString()))
                                {
                                    _err.requiresService = true;
                                    _err.unitCanPerformRescue = _err.serviceRescueLookupTable[_err.moduleCode.ToString() + _err.errorCode.ToString()];
                                }

                                _retValue.Add(_err);
                            }
                            else // module doesnt exist or raw code, just display raw code
                            {
                                Tuple<string, int, string, int> _errorDef = Tuple.Create(string.Format("MODULE NOT FOUND ({0})", _damModuleId), 
                                    (int)_damModuleId, string.Format("RAW CODE ({0}) ", _damModuleIdErrorId.ToString("X")),
                                    (int)_damErrorId);


                                DeviceError _err = new DeviceError();
                                _err.severity = _damSeverity;
                                _err.persistent = _damMode;
                                _err.moduleCode = _damModuleId;
                                _err.errorCode = _damErrorId;
                                _err.moduleName = _errorDef.Item1;
                                _err.error = _errorDef.Item3;
                                _err.timestamp = _dt.GetDateTimeValue();
                                _err.rawErrorValue = _damModuleIdErrorId;

                                if (_err.serviceRescueLookupTable.ContainsKey(_err.moduleCode.ToString() + _err.errorCode.ToString()))
                                {
                                    _err.requiresService = true;
                                    _err.unitCanPerformRescue = _err.serviceRescueLookupTable[_err.moduleCode.ToString() + _err.errorCode.ToString()];
                                }

                                _retValue.Add(_err);
                            }

                        }
                    }
                    catch
                    {

                    }
                }


            }

            return _retValue;

        }
    } // class
}
