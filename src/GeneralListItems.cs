/*
 * A plain list entry with an ID, a Name that defaults to empty, and an OrderID, all set by the
 * three-argument constructor.
 */
namespace DorvoFen
{
    public class GeneralListItems
    {
        public int ID;
        public string Name="";
        public int OrderID;

        public GeneralListItems()
        {
        }
        public GeneralListItems(string name, int id, int orderId)
        {
            Name = name;
            ID = id;
            OrderID = orderId;

        }

    }
}
