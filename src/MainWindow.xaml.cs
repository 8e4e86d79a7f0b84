using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.TeamFoundation;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Microsoft.TeamFoundation.TestManagement.Client;
using System.Linq;
using System.Windows.Data;
using System.Windows.Forms;

namespace Test_Case_Marker
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Set when a project is connected and read by Show_Test_Cases when saving, so it must be
        /// set before that window opens.
        /// </summary>
        public static ITestManagementService test_service = null;
        /// <summary>
        /// Set whenever a plan is selected. Show_Test_Cases queries points and creates the run
        /// against it, so the run always belongs to the last selected plan.
        /// </summary>
        public static ITestPlan TP = null;

        //TeamFoundation objects
        TfsTeamProjectCollection _tfs = null;
        WorkItemStore _store = null;
        ITestManagementTeamProject _testproject = null;

        public MainWindow()
        {
            InitializeComponent();
        }

        //Click event for button. Allows the user to enter the TeamFoundation location. Once a location has been entered and a TFS server is selected,
        //then the text field next to the button will display the server name.
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the plan combobox below raises SelectionChanged with no selection, which
            // Test_Plan_Sel_SelectionChanged ignores.
            _tfs = null;
            test_suite_label.Content = null; //reset label for suites
            tfs_text.Content = null; //reset label for tfs server name
            Test_Plan_Sel.Items.Clear(); //reset combobox to ensure required test plans are displayed
            treeView_suite.Items.Clear(); //reset the treeview for the test suites
            Load_TC.IsEnabled = false; //disabled load test cases button until user selects a valid test plan and test suite

            //GUI to select in built Team Projects
            TeamProjectPicker picker = new TeamProjectPicker(TeamProjectPickerMode.SingleProject, false);

            //if the user selects a TFS server name and clicks the ok button on the dialog box - execute block otherwise indetify that user cancelled selection
            //display a message box to the user
            if(picker.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                //if a valid Team Project collection has been selected by the user(if that particular tfs location does not exist then this will be false)
                if(picker.SelectedTeamProjectCollection != null)
                {
                    _tfs = picker.SelectedTeamProjectCollection; //store the server name
                    // Kept static because Show_Test_Cases takes the run owner's identity from it.
                    test_service = (ITestManagementService)_tfs.GetService(typeof(ITestManagementService)); //obtain access to the testmanagement service that allow you to perform test related tasks operating on a TFS server                    
                    _store = (WorkItemStore)_tfs.GetService(typeof(WorkItemStore)); // get access to the work item store service

                    //if the user dosen't choose a valid team project within the server identified above then display error messsage. Otherwise display the tfs 
                    //server name within the textbox.
                    if (picker.SelectedProjects[0] == null)
                        System.Windows.MessageBox.Show("Select a valid Team Project");
                    else
                    {
                        //obtain access to the team project list
                        string project_name = picker.SelectedProjects[0].Name;
                        _testproject = test_service.GetTeamProject(project_name);

                        //if a team project exists then - continue or otherwise display a message to inform the user the project was not found
                        if (_testproject != null)
                        {
                            tfs_text.Content = "connected to " + _tfs.Name + "\\" + _testproject.ToString(); //display tfs server name within the textbox
                            Test_Plan_Sel.IsEnabled = true; //enable combobox so user can select a test plan

                            // Plans are listed only after Test_Plan_Sel has been cleared above, so
                            // reconnecting never mixes plans from two projects.
                            Get_TestPlans(_testproject); //method that takes an ITestManagementTeamProject object to extract and display all test plans within the combobox

                            //if no test plans identified then database is empty and present message
                            if (Test_Plan_Sel.Items.Count == 0)
                            {
                                System.Windows.MessageBox.Show("No Test Plans Found");
                            }

                        }//end if
                        else
                            System.Windows.MessageBox.Show("Please select a valid Team Project");

                    }//end else
                }//end if
            }//end if
            else
                System.Windows.MessageBox.Show("This action has been cancelled by the user");
        }

        //Method that takes an ITestManagementTeamProject object and extracts all available test plans within the team project
        private void Get_TestPlans(ITestManagementTeamProject project)
        {
            //itererate through all info held within TestPlans collection within the team project.
            //All queries must follow the below mentioned syntax
            foreach(ITestPlan plan in project.TestPlans.Query("Select * from TestPlan"))
            {
                // The " <ID: n >" suffix is the only place the plan ID is kept. get_ID parses it
                // back, so the format must stay exactly as written.
                Test_Plan_Sel.Items.Add(plan.Name + " <ID: " + plan.Id.ToString() + " >"); //add testplan name and id to combobox
            }
        }

        //Click event that uses the value selected within the combobox to query all its test suites
        private void Test_Plan_Sel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedValue is null while the combobox is being cleared. Without this check,
            // get_ID would run on a null value.
            if(Test_Plan_Sel.SelectedValue != null)
            {
                test_suite_label.Content = "Please select one of the below identified test suites"; //set label to inform user to select a test suite with in the treeview
                treeView_suite.Items.Clear(); //clear treeview data - in case user selects a different test plan
                Load_TC.IsEnabled = false; //disable button initially
                // The ID is parsed from the display text, as the combobox holds plain strings and
                // no plan objects.
                GetTestSuites_Plan(get_ID(Test_Plan_Sel.SelectedValue.ToString())); //get test suites associated with that test plan
            }
        }

        //Method that takes a string (Test plan ID with spaces - < ID: 228 >)- extract the ID value and returns an integer
        private int get_ID(string name)
        {
            // For "Plan A <ID: 228 >", the start is 7 + 5 = 12 and the end is 15, so the text is
            // "228". LastIndexOf lets a title that itself contains "<ID: " still parse. A missing
            // marker or non-numeric text throws.
            return Convert.ToInt32(name.Substring(name.LastIndexOf("<ID: ") + 5, name.LastIndexOf(" >") - (name.LastIndexOf("<ID: ")+5)));
        }

        //Method that uses the user defined test plan ID to retreieve all test suites by accessing the test plan object
        private void GetTestSuites_Plan(int ID)
        {
            // The same TP is later used by Load_TC_Click and save_Click.
            TP = _testproject.TestPlans.Find(ID); //search for an object based on the ID
            if(TP != null)
            {
                //if there is an object and the root suite is not empty - contine
                if (TP.RootSuite != null)
                {
                    TreeViewItem item = new TreeViewItem(); //Create a root node for the treeview
                    // The root node uses the same " <ID: n >" suffix, so it can be chosen and
                    // loaded like any other suite.
                    item.Header = TP.RootSuite.Title.ToString() + " <ID: " + TP.RootSuite.Id.ToString() + " >"; //set the name of the node as the plan name and id
                    treeView_suite.Items.Add(item); //add the item to the tree view

                    //call method that iterates through total children
                    GetSuiteEntries(TP.RootSuite.SubSuites, item);
                }
            }
            else
                System.Windows.MessageBox.Show("unable to retrieve Test Plan information");
        }

        //Method that looks at the children of the root node and their children - this allow you to navigate through all test suites
        //within a test plan
        private void GetSuiteEntries(ITestSuiteCollection suite_entries, TreeViewItem root)
        {
            // Recurses depth-first. Each call appends nodes only under the TreeViewItem passed to
            // it.
            foreach (ITestSuiteBase entry in suite_entries)
            {
                if (entry != null)
                {
                    TreeViewItem item = new TreeViewItem(); //create an item for the tree view
                    item.Header = entry.Title.ToString() + " <ID: " + entry.Id.ToString() + " >"; //set the name of the child node as the suite plan name and id

                    //if the node is a parent node - add it as a child of the test plan otherwise add it as a child of the dynamic or static test suite. In addition
                    //if the parent node has children - check that it is a static test suite as this is the only case a test plan can consist of children (they are
                    //specificed by the user
                    if (entry.TestSuiteType == TestSuiteType.StaticTestSuite)
                    {
                        // Only static suites hold child suites. Dynamic and requirement suites are
                        // added as leaves.
                        IStaticTestSuite static_suite = entry as IStaticTestSuite;
                        if ((static_suite != null) && (static_suite.SubSuites.Count > 0))
                        {
                            GetSuiteEntries(static_suite.SubSuites, item); //revursvive method that passs the children(test suite collectiond) object and the child node of the treeview
                                                                            //that way you can continue to add nodes for the next set of children and their children
                        }
                    }
                    // The node is attached after its children are built, so the whole subtree
                    // appears at once.
                    root.Items.Add(item); //add last node to the tree view
                }
            }
        }

        //Click event for the load test case button - once activated allow the user to load thee test cases
        private void Load_TC_Click(object sender, RoutedEventArgs e)
        {
            //if the user has selected an item from the treeview - continue - otherwise display message to the user
            if (treeView_suite.SelectedItem != null)
            {
                //obtain the test suite selection from the list, by matching the ID value
                ITestSuiteBase suite_select = _testproject.TestSuites.Find(get_ID(treeView_suite.SelectedItem.ToString()));

                //caters for a scenario where the user selects a static test suite and that suite does not comprise of any test cases - otherwise continue process
                if(suite_select.AllTestCases.Count == 0)
                    System.Windows.MessageBox.Show("No Test Cases Found");
                else
                {
                    //obtain all test points associated with the test suite selected. To accomplish use tf.exe syntax for tfs and
                    //use the test plan object to execute the query
                    ITestPointCollection TPC = TP.QueryTestPoints(String.Format("select * from TestPoint where RecursiveSuiteId = {0}",suite_select.Id));
                    // Points whose test case no longer exists are skipped, so the grid can hold
                    // fewer rows than TPC.
                    List<Test_Case> temp = new List<Test_Case>(); //create a temp list to store test cases

                    //Extract the test case id and title and configuration name by iterating through the Test Point Collection.
                    foreach (var test_point in TPC)
                    {
                        //if the test case exists then generate add the test case to the list otherwise it is deactivated
                        if (test_point.TestCaseExists)
                            temp.Add(new Test_Case(test_point.TestCaseId, test_point.TestCaseWorkItem.Title, test_point.ConfigurationName, test_point.Id));
                    }

                    // The order below matters. Sort reads ItemsSource, so ItemsSource must be set
                    // first, and Set_Main_Window must run before Show so that closing the new
                    // window can reveal this one again.
                    Show_Test_Cases window = new Show_Test_Cases(); //create the test case window

                    window.TC_DataGrid.ItemsSource = temp; //set the source for the windows datagrid as the temp list

                    // This window is only hidden, not closed, so Show_Test_Cases can show it again
                    // with the same connection and selections.
                    this.Hide(); //hide this window

                    window.Set_Main_Window(this); //pass the window

                    // Sorts on the Test_Case property "ID", meaning test case ID and not test
                    // point ID. One case with several configurations gives adjacent rows.
                    Sort(window.TC_DataGrid); //sort the data grid by test case ID

                    window.Show(); //display window

                }
            }
            else
                System.Windows.MessageBox.Show("Please select a test suite");
        }

        //adle with the treeview item changed events - once a node is selected the Load Test Case button is enabled
        private void treeView_suite_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Enabled on any selection change. Load_TC_Click therefore checks for a null selection
            // itself.
            Load_TC.IsEnabled = true;
        }

        //Method that takes a DataGrid object and sorts the content by ID
        private void Sort(System.Windows.Controls.DataGrid Datagrid_obj)
        {
            ICollectionView dataView = System.Windows.Data.CollectionViewSource.GetDefaultView(Datagrid_obj.ItemsSource); //access the data grid source
            dataView.SortDescriptions.Clear(); //Clear the sorting properties set
            // "ID" must match a public property name of Test_Case, or the sort has no key to use.
            dataView.SortDescriptions.Add(new SortDescription("ID", ListSortDirection.Ascending)); // add a new sorting rule where the items are sorted from smallest to largest based on the parameter passed at initialisation
            dataView.Refresh(); //refresh the data grid
        }

        /// <summary>
        /// Named in MainWindow.xaml, so it must exist even though it is empty.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Named in MainWindow.xaml, so it must exist even though it is empty.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
