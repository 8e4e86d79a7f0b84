// Stand-in for the Team Foundation Server client library and server, which can't be had here.
using System.Collections.Generic;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Microsoft.TeamFoundation.TestManagement.Client
{
    public enum TestSuiteType
    {
        StaticTestSuite,
        DynamicTestSuite,
        RequirementTestSuite
    }

    public enum TestOutcome
    {
        Passed,
        Failed,
        Blocked
    }

    public enum TestResultState
    {
        Completed
    }

    public interface ITestManagementService
    {
        //the account the program runs as, domain\user
        string AuthorizedIdentity { get; }

        //the team project of that name, or null where the collection has none
        ITestManagementTeamProject GetTeamProject(string projectName);
    }

    public interface ITestManagementTeamProject
    {
        TestPlanCollection TestPlans { get; }

        //every suite of every plan of the project
        ITestSuiteCollection TestSuites { get; }
    }

    public interface ITestPlan
    {
        string Name { get; }
        int Id { get; }
        IStaticTestSuite RootSuite { get; }

        ITestPointCollection QueryTestPoints(string queryText);

        //a new run of this plan, written to the collection by its Save
        ITestRun CreateTestRun(bool isAutomated);
    }

    public interface ITestSuiteBase
    {
        string Title { get; }
        int Id { get; }
        TestSuiteType TestSuiteType { get; }

        //the test cases of the suite's points and of every suite under it, each once, leaving out
        //those that the project no longer has
        IReadOnlyCollection<WorkItem> AllTestCases { get; }
    }

    //only static suites hold other suites
    public interface IStaticTestSuite : ITestSuiteBase
    {
        ITestSuiteCollection SubSuites { get; }
    }

    public interface ITestSuiteCollection : IEnumerable<ITestSuiteBase>
    {
        int Count { get; }

        //the suite of that id, or null where there is none
        ITestSuiteBase Find(int id);
    }

    public interface ITestPointCollection : IEnumerable<ITestPoint>
    {
    }

    public interface ITestPoint
    {
        int Id { get; }
        int TestCaseId { get; }
        string ConfigurationName { get; }

        //false where the project no longer has the point's test case
        bool TestCaseExists { get; }
        WorkItem TestCaseWorkItem { get; }
    }

    public interface ITestRun
    {
        string Owner { get; set; }

        void AddTestPoint(ITestPoint testPoint, string tester);

        //writes the run, with one result per added point, to the collection
        void Save();

        //the results of the run once it is saved
        IReadOnlyCollection<ITestCaseResult> QueryResults();
    }

    public interface ITestCaseResult
    {
        string RunBy { get; set; }
        string Owner { get; set; }
        TestOutcome Outcome { get; set; }
        string Comment { get; set; }
        TestResultState State { get; set; }

        //writes the values set onto this result in the collection
        void Save();
    }
}
