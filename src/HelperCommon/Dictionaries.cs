using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Xml.Linq;

namespace HelperCommon
{
    public static class Dictionaries
    {
        /// <summary>
        /// The Item elements of SubscriberRange in XmlFilesPath\Dictionaries.xml, in file order:
        /// [1] is the first and [2] the last subscriber number a new customer can get.
        /// </summary>
        public static List<KeyValuePair<int, string>> SubscriberRange
        {
            get { return ReadItems("SubscriberRange"); }
        }

        private static List<KeyValuePair<int, string>> ReadItems(string dictionaryName)
        {
            var result = new List<KeyValuePair<int, string>>();
            string path = Path.Combine(ConfigurationManager.AppSettings["XmlFilesPath"].Trim(), "Dictionaries.xml");
            XDocument xdocument = XDocument.Load(path);
            foreach (XElement xe in xdocument.Root.Element(dictionaryName).Elements("Item"))
            {
                result.Add(new KeyValuePair<int, string>(int.Parse(xe.Attribute("key").Value), xe.Value));
            }
            return result;
        }
    }
}
