/*
 * Converts between objects and XML strings with XmlSerializer, building a new serializer on each
 * call. Errors are caught and written to the console rather than thrown.
 */
using System;

using BattleHighLibrary.Characters;
using System.IO;
using System.Xml.Serialization;
using CydeVex.Characters.Individual;

namespace CydeVex
{
    public class XMLHelper
    {
        /// <summary>
        /// Returns default(T), which is null for reference types, when deserializing throws.
        /// </summary>
        public static T ConvertXMLString<T>(string s)
        {
            T result = default(T);
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                using (StringReader txtReader = new StringReader(s))
                {
                    result = (T)serializer.Deserialize(txtReader);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return result;
        }

        /// <summary>
        /// Returns string.Empty when serialization throws, so callers cannot tell a failure apart
        /// from empty output.
        /// </summary>
        public static string ConvertObjectToXMLString<T>(T obj)
        {
            string XMLString = string.Empty;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                using (StringWriter txtWriter = new StringWriter())
                {
                    serializer.Serialize(txtWriter, obj);
                    XMLString = txtWriter.ToString();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return XMLString;
        }
    }
}
