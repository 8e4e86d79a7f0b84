/*
 * Holds one test point's case ID, title, configuration name and point ID as a row for the test
 * case data grid, filled through the four-argument constructor for each test point whose test case
 * exists.
 */
using Microsoft.TeamFoundation.TestManagement.Client;

namespace Test_Case_Marker
{
    class Test_Case
    {
        //members
        private int id = 0;
        private string title = null;
        private string config_name = null;
        private int testpoint_id = 0;

        public Test_Case()
        { }

        public Test_Case(int ID, string Title, string Config_Name, int TestPoint_ID)
        {
            id = ID;
            title = Title;
            config_name = Config_Name;
            testpoint_id = TestPoint_ID;
        }

        //properties
        public int ID
        {
            // The grid's view sorts by the property name "ID", so renaming this property breaks
            // that sort.
            get { return id; }
            set { id = value; }
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public string Config_Name
        {
            get { return config_name; }
            set { config_name = value; }
        }

        public int TestPoint_Id
        {
            get { return testpoint_id; }
            set { testpoint_id = value; }
        }
    }
}
