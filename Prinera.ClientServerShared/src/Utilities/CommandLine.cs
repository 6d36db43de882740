/*
 * Parses command-line arguments into a map from switch names to string values, then reads them
 * back as strings, integers or booleans with defaults. The constructor runs Parse once. Parse
 * splits each argument on a leading "-", "--" or "/" and on "=" or ":". It carries a pending
 * switch name from one argument to the next, so "-key value" and "-key:value" both work. A switch
 * left without a value is stored as an empty string, which BooleanParam reads as true.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;

namespace Prinera.ClientServerShared.Utilities
{
    public class CommandLine
    {
        /// <summary>
        /// Keys are lowercased by NormalizeName. A repeated switch overwrites its earlier value.
        /// </summary>
        private Dictionary<string, string> parameters;

        public CommandLine(IEnumerable<string> args)
        {
            parameters = new Dictionary<string, string>();

            Parse(args);
        }

        public string this[string name]
        {
            get
            {
                string value = null;

                // Returns null when the name is absent. A null name fails inside NormalizeName.
                parameters.TryGetValue(NormalizeName(name), out value);

                return value;
            }

            private set
            {
                parameters[NormalizeName(name)] = value;
            }
        }

        public string StringParam(string name, string defaultValue)
        {
            return this[name] ?? defaultValue;
        }

        public int NumericParam(string name, int defaultValue)
        {
            int result = defaultValue;
            string val = this[name];

            if (val == null)
            {
                return result;
            }

                // When the text does not parse, TryParse sets result to 0 rather than leaving the
                // default. For example, "-n abc" yields 0.
                Int32.TryParse(val, NumberStyles.Integer, CultureInfo.CurrentCulture, out result);
            

            return result;

        }


        public bool BooleanParam(string name, bool defaultValue)
        {

            bool result = defaultValue;
            string val = this[name];

            if (val == null)
            {
                return result;
            }

            // A bare switch such as "/verbose" is stored as an empty string and is read as true.
            if (val.Length == 0)
            {
                return true;
            }

            // Unparseable text such as "yes" sets result to false, whatever the default.
            Boolean.TryParse(val, out result);
           
            return result;


        }

        public bool BooleanParam(string name)
        {
            return BooleanParam(name, false);
        }
        #region ToString extension
        public override string ToString()
        {
            var sb = new StringBuilder();

            foreach (string key in parameters.Keys)
            {
                if (sb.Length > 0)
                {
                    sb.Append(' ');
                }

                sb.AppendFormat("{0}={1}", key, parameters[key]);
            }

            return sb.ToString();

        }

        #endregion
        
        #region private utility methods ... parameter parse

        private void Parse(IEnumerable<string> args)
        {
            var splitter = new Regex(@"^-{1,2}|^/|=|:"); //to split keys passed

            // Strips one optional leading quote and one optional trailing quote, so "'abc'"
            // becomes abc.
            var remover = new Regex(@"^['""]?(.*?)['""]?$");// to remove quotes

            string currentKey = null;

            foreach (string arg in args)
            {
                string[] parts = splitter.Split(arg, 3);

                // After a switch, text without a switch prefix, or a negative number, is its value.
                if (currentKey != null && (parts[0].Length > 0 || Regex.IsMatch(arg, @"^-\.?\d")))
                {
                    // For example, with "-n -5", the argument "-5" would otherwise split into ["",
                    // "5"] and start a new switch. Here it becomes the whole value of n.
                    parts = new string[] { arg };
                }

                // The part count decides what an argument is. One part is the value of the pending
                // switch and is dropped when no switch is pending. Two parts are a switch that
                // waits for a value. Three parts are a switch with its value inline.
                switch (parts.Length)
                {
                    case 1 :
                        if (currentKey != null)
                        {
// like myProg.exe -key abc   where long flag name key was passed setting ... 
                            parts[0] = remover.Replace(parts[0], "$1"); //remove quotes

                            this[currentKey] = parts[0];

                            currentKey = null;
                            
                        }
                        break;
                        
                      case 2 : 
                        if (currentKey != null)
                        {
                            // handle IF the previous switch had no value passed
                            // like in myProg.exe /y /x:23  ... x has value where as y does not  
                            this[currentKey] = string.Empty;
                        }

                        currentKey = parts[1];
                        
                        break;
                   
                        case 3 :    
                        if (currentKey != null)
                        {
                            // previous switch had no value passed
                            this[currentKey] = string.Empty;
                        }

                        currentKey = parts[1];
                        parts[2] = remover.Replace(parts[2], "$1");
                        this[currentKey] = parts[2];

                        currentKey = null;

                        break;


                }
            }

            if (currentKey != null)
            {
//handle the last switch that had no value passed
                this[currentKey] = string.Empty;
            }
        }

        #endregion
        
        #region private normalization methods

        /// <summary>
        /// Lowercasing with the invariant culture makes lookups case-insensitive, so "-Port" is
        /// found by this["port"].
        /// </summary>
        private static string NormalizeName(string name)
        {
            return name.ToLowerInvariant();
        }
        #endregion
    }
}
