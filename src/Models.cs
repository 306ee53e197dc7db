using System;

namespace DorvoFen
{
    /// <summary>
    /// Shape of the time-clock answer to a new time entry or break; data.id is the new record's ID.
    /// </summary>
    public class SingleTimeEntryResponse
    {
        public bool status { get; set; }

        public TimeEntryData data { get; set; }
    }

    public class TimeEntryData
    {
        public int id { get; set; }
    }

    public class ServerDateTime
    {
        public DateTime ServerTime()
        {
            return DateTime.Now;
        }
    }
}

namespace DorvoFen.Util
{
    /// <summary>
    /// JSON body of a WhatsApp Cloud API text message; the member names are its field names.
    /// </summary>
    public class WhatsappModel
    {
        public string messaging_product { get; set; }

        public string recipient_type { get; set; }

        public string to { get; set; }

        public string type { get; set; }

        public WhatsappTextModel text { get; set; }
    }

    public class WhatsappTextModel
    {
        public bool preview_url { get; set; }

        public string body { get; set; }
    }
}
