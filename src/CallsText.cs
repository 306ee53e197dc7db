/*
 * Holds one question-and-answer record: an integer id plus two publicly settable strings.
 */
namespace DorvoFen
{
    public class CallsText
    {
        public int id  { set; get; }
        public string question { set; get; }
        public string answer { set; get; }
    }
}
