/*
 * Holds no state or logic; it has only a parameterless constructor.
 */
using CallBizDTO;

namespace DorvoFen
{
    public class CustomerPayWayManager
    {
        public CustomerPayWayManager()
        { 
        }
    }
}
