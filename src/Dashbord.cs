/*
 * Carries one named value for a dashboard form, identified by FormID. StartDate stays null unless
 * the four-argument constructor supplies one, and Name and Value default to empty strings.
 */
using System;

namespace DorvoFen
{
    public class Dashbord
    {
        public int FormID;
        public string Name = "";
        public string Value = "";
        public DateTime? StartDate=null;
        public Dashbord()
        {
        }
        public Dashbord(string name, string value, int formID)
        {

            Name = name;
            Value = value;
            FormID = formID;
        }
        public Dashbord(string name, string value, int formID,DateTime startdate)
        {

            Name = name;
            Value = value;
            FormID = formID;
            StartDate = startdate;
        }


    }
}
