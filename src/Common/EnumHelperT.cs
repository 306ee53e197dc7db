using System;

namespace EM.Common
{
    public static class EnumHelperT<T> where T : struct, Enum
    {
        /// <summary>
        /// The enum value with this number; a number no member has gives a value that matches no member.
        /// </summary>
        public static T GetEnum(int value)
        {
            return (T)Enum.ToObject(typeof(T), value);
        }
    }
}
