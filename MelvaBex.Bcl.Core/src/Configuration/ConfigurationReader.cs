/*
 * Reads one named section of an XML configuration file or stream into a case-insensitive
 * dictionary of strings. Both Load overloads parse the whole document and hand it to LoadConfig.
 * LoadConfig runs the first matching element that succeeds through DictionarySectionHandler and
 * copies its entries, or returns null when no element yields a dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Xml;

namespace MelvaBex.Bcl.Core.Configuration {
    public static class ConfigurationReader
    {
        public static IDictionary<string, string> Load(string productFile, string sectionName)
        {
            XmlDocument doc = new XmlDocument();
            // A null XmlResolver keeps the reader from fetching external DTDs or entities while
            // the document loads.
            using (XmlReader reader = new XmlTextReader(productFile) { XmlResolver = null })
            {
                doc.Load(reader);
            }
            return LoadConfig(doc, sectionName);
        }

        public static IDictionary<string, string> Load(Stream configuration, string sectionName)
        {
            XmlDocument doc = new XmlDocument();
            using (XmlReader reader = new XmlTextReader(configuration) { XmlResolver = null })
            {
                doc.Load(reader);
            }
            return LoadConfig(doc, sectionName);
        }

        private static IDictionary<string, string> LoadConfig(XmlDocument doc, string sectionName)
        {
            try
            {
                var elemList = doc.GetElementsByTagName(sectionName);
                for (var i = 0; i < elemList.Count; i++)
                {
                    var node = elemList[i];

                    if (node.LocalName == sectionName)
                    {
                        var handler = new DictionarySectionHandler();
                        try
                        {
                            // If this element fails to parse, or its entries cannot be copied (a
                            // null key, or two keys equal when case is ignored), the empty catch
                            // moves on to the next element with the same name.
                            var dictionary = (IDictionary)handler.Create(null, null, node);
                            var outDictionary = new SortedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                            foreach (DictionaryEntry de in dictionary)
                            {
                                outDictionary.Add(de.Key as string, de.Value as string);
                            }
                            return outDictionary;
                        }
                        catch (System.Exception) { }
                    }
                }
            }
            catch (System.Exception) { }

            return null;
        }
    }
}
