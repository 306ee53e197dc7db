// Stand-in for EasyRunDal.ERDal, the data layer of the "EasyRun" call-centre system (its own
// database). It answers from the <Call> records of an XML file instead:
//   appSetting "EasyRunCallsFile" when set, else EasyRunCalls.xml beside this assembly.
// Record: <Call Id="1001" Start="2024-03-01T10:00:00" End="2024-03-01T10:03:30" AudioUrl="..."/>
// A call (or time) that the file does not hold answers 1900-01-01; a missing AudioUrl answers "".
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace EasyRunDal
{
    public static class ERDal
    {
        static readonly DateTime NotFound = new DateTime(1900, 1, 1);

        /// <summary>Start (start = true) or end time of an outbound call.</summary>
        public static DateTime GetOutCallsDetails(long callCenterId, bool start)
        {
            return ReadTime(FindCall(callCenterId), start ? "Start" : "End");
        }

        /// <summary>Returns the end time of a conference call and writes its start time.</summary>
        public static DateTime GetConferenceDetails(long callCenterId, ref DateTime startTime)
        {
            XElement call = FindCall(callCenterId);
            startTime = ReadTime(call, "Start");
            return ReadTime(call, "End");
        }

        /// <summary>The recording URL of a call, or "" when there is none.</summary>
        public static string GetAudioFileUrl(long callCenterId)
        {
            XElement call = FindCall(callCenterId);
            return (string)call?.Attribute("AudioUrl") ?? "";
        }

        public static string DataFile
        {
            get
            {
                string path = ConfigurationManager.AppSettings["EasyRunCallsFile"];
                if (!string.IsNullOrEmpty(path))
                    return path;
                return Path.Combine(Path.GetDirectoryName(typeof(ERDal).Assembly.Location), "EasyRunCalls.xml");
            }
        }

        // The file is read on every call, so changes to it are seen at once.
        static XElement FindCall(long callCenterId)
        {
            string path = DataFile;
            if (!File.Exists(path))
                return null;
            string id = callCenterId.ToString(CultureInfo.InvariantCulture);
            return XDocument.Load(path).Descendants("Call").FirstOrDefault(c => ((string)c.Attribute("Id") ?? "").Trim() == id);
        }

        static DateTime ReadTime(XElement call, string attribute)
        {
            string text = (string)call?.Attribute(attribute);
            DateTime value;
            if (string.IsNullOrWhiteSpace(text) || !DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out value))
                return NotFound;
            return value;
        }
    }
}
