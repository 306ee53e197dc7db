using System;
using System.Runtime.Serialization;

namespace CallBizDTO
{
    // SQLite has no time type: Duration is kept in the mapped text column DurationTime ("hh:mm:ss").
    public partial class SpecialCall
    {
        [DataMember]
        public TimeSpan Duration { get { return DurationTime == null ? TimeSpan.Zero : TimeSpan.Parse(DurationTime); } set { DurationTime = value.ToString(); } }
    }
}
