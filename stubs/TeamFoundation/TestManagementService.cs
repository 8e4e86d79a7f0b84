// Stand-in for the Team Foundation Server client library and server, which can't be had here.
// Every plan, suite, point and result is read from or written to the collection file.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Microsoft.TeamFoundation.TestManagement.Client
{
    /// <summary>
    /// Serves the test management interfaces from the collection file. Plans, suites, points and
    /// runs wrap their XML elements and read attributes on each access. Writes go through the
    /// shared CollectionFile, whose Save rewrites the whole file. A run gets its element only in
    /// its Save, so QueryResults needs Save first. Values set on a TestCaseResult reach the file
    /// only through that result's Save.
    /// </summary>
    internal class TestManagementService : ITestManagementService
    {
        private readonly CollectionFile file;

        public TestManagementService(CollectionFile File)
        {
            file = File;
        }

        public string AuthorizedIdentity
        {
            // Built from the local Windows account, whereas the library gives the identity the
            // server authenticated the connection as.
            get { return Environment.UserDomainName + "\\" + Environment.UserName; }
        }

        public ITestManagementTeamProject GetTeamProject(string projectName)
        {
            XElement project = file.Root.Elements("project").FirstOrDefault(p => (string)p.Attribute("name") == projectName);
            return project == null ? null : new TeamProject(file, project);
        }
    }

    internal class TeamProject : ITestManagementTeamProject
    {
        private readonly CollectionFile file;
        private readonly XElement element;

        public TeamProject(CollectionFile File, XElement Element)
        {
            file = File;
            element = Element;
        }

        public TestPlanCollection TestPlans
        {
            get { return new TestPlanCollection(file, element); }
        }

        public ITestSuiteCollection TestSuites
        {
            get { return new TestSuiteCollection(element.Descendants("suite")); }
        }

        public override string ToString()
        {
            return (string)element.Attribute("name");
        }
    }

    /// <summary>
    /// The plans of a team project.
    /// </summary>
    public class TestPlanCollection
    {
        private readonly CollectionFile file;
        private readonly XElement project;

        internal TestPlanCollection(CollectionFile File, XElement Project)
        {
            file = File;
            project = Project;
        }

        //"select * from TestPlan": all the plans, in file order
        public List<ITestPlan> Query(string queryText)
        {
            int[] ids;
            // Only the bare select is accepted here and any where clause throws, whereas the
            // library's plan queries can filter on fields.
            TestQuery.Parse(queryText, "TestPlan", new string[0], out ids);
            return project.Elements("plan").Select(p => (ITestPlan)new TestPlan(file, p)).ToList();
        }

        //the plan of that id, or null where there is none
        public ITestPlan Find(int id)
        {
            XElement plan = project.Elements("plan").FirstOrDefault(p => CollectionFile.Id(p) == id);
            return plan == null ? null : new TestPlan(file, plan);
        }
    }

    internal class TestPlan : ITestPlan
    {
        private readonly CollectionFile file;
        private readonly XElement element;

        public TestPlan(CollectionFile File, XElement Element)
        {
            file = File;
            element = Element;
        }

        public string Name
        {
            get { return (string)element.Attribute("name"); }
        }

        public int Id
        {
            get { return CollectionFile.Id(element); }
        }

        //a plan's one top suite
        public IStaticTestSuite RootSuite
        {
            get
            {
                XElement root = element.Element("suite");
                return root == null ? null : new StaticTestSuite(root);
            }
        }

        //"select * from TestPoint [where RecursiveSuiteId = n | where PointId in ( a,b )]": the plan's
        //points in suite n and every suite under it, or those of the ids given, depth first in file order
        public ITestPointCollection QueryTestPoints(string queryText)
        {
            int[] ids;
            // Only these two fields may follow where, each with = or in. The library's point
            // queries take other fields and conditions, which throw here.
            string field = TestQuery.Parse(queryText, "TestPoint", new string[] { "RecursiveSuiteId", "PointId" }, out ids);
            IEnumerable<XElement> points = element.Descendants("point");
            if (field == "PointId")
                points = points.Where(p => ids.Contains(CollectionFile.Id(p)));
            else if (field == "RecursiveSuiteId")
                points = element.Descendants("suite").Where(s => ids.Contains(CollectionFile.Id(s))).SelectMany(s => s.Descendants("point")).Distinct();

            TestPointCollection result = new TestPointCollection();
            result.AddRange(points.Select(p => new TestPoint(p)));
            return result;
        }

        public ITestRun CreateTestRun(bool isAutomated)
        {
            // isAutomated is ignored here, whereas the library records it on the run.
            return new TestRun(file, element);
        }
    }

    internal class TestSuite : ITestSuiteBase
    {
        protected readonly XElement element;

        public TestSuite(XElement Element)
        {
            element = Element;
        }

        //only a static suite is made an IStaticTestSuite
        public static ITestSuiteBase For(XElement element)
        {
            TestSuite suite = new TestSuite(element);
            // Suites of other types come back as plain ITestSuiteBase, whereas the library gives
            // dynamic and requirement suites their own interfaces.
            return suite.TestSuiteType == TestSuiteType.StaticTestSuite ? new StaticTestSuite(element) : suite;
        }

        public string Title
        {
            get { return (string)element.Attribute("title"); }
        }

        public int Id
        {
            get { return CollectionFile.Id(element); }
        }

        public TestSuiteType TestSuiteType
        {
            get { return (TestSuiteType)Enum.Parse(typeof(TestSuiteType), (string)element.Attribute("type")); }
        }

        public IReadOnlyCollection<WorkItem> AllTestCases
        {
            get
            {
                return element.Descendants("point").Select(p => (int)p.Attribute("testcase")).Distinct()
                    .Select(id => CollectionFile.TestCase(element, id)).Where(t => t != null).Select(t => new WorkItem(t)).ToList();
            }
        }
    }

    internal class StaticTestSuite : TestSuite, IStaticTestSuite
    {
        public StaticTestSuite(XElement Element) : base(Element)
        {
        }

        public ITestSuiteCollection SubSuites
        {
            get { return new TestSuiteCollection(element.Elements("suite")); }
        }
    }

    internal class TestSuiteCollection : List<ITestSuiteBase>, ITestSuiteCollection
    {
        public TestSuiteCollection(IEnumerable<XElement> suites) : base(suites.Select(TestSuite.For))
        {
        }

        public ITestSuiteBase Find(int id)
        {
            return this.FirstOrDefault(s => s.Id == id);
        }
    }

    internal class TestPointCollection : List<ITestPoint>, ITestPointCollection
    {
    }

    internal class TestPoint : ITestPoint
    {
        private readonly XElement element;

        public TestPoint(XElement Element)
        {
            element = Element;
        }

        public int Id
        {
            get { return CollectionFile.Id(element); }
        }

        public int TestCaseId
        {
            get { return (int)element.Attribute("testcase"); }
        }

        public string ConfigurationName
        {
            get { return (string)element.Attribute("configuration"); }
        }

        public bool TestCaseExists
        {
            get { return CollectionFile.TestCase(element, TestCaseId) != null; }
        }

        public WorkItem TestCaseWorkItem
        {
            get { return new WorkItem(CollectionFile.TestCase(element, TestCaseId)); }
        }
    }

    internal class TestRun : ITestRun
    {
        private readonly CollectionFile file;
        private readonly XElement plan;
        private readonly List<ITestPoint> points = new List<ITestPoint>();
        private XElement run = null; //set by Save

        public TestRun(CollectionFile File, XElement Plan)
        {
            file = File;
            plan = Plan;
        }

        public string Owner { get; set; }

        public void AddTestPoint(ITestPoint testPoint, string tester)
        {
            points.Add(testPoint);
        }

        //the run takes the next free run id of the project
        public void Save()
        {
            XElement project = plan.Parent;
            run = new XElement("run", new XAttribute("id", project.Elements("run").Select(CollectionFile.Id).DefaultIfEmpty(0).Max() + 1),
                new XAttribute("plan", CollectionFile.Id(plan)), new XAttribute("owner", Owner),
                points.Select(p => new XElement("result", new XAttribute("point", p.Id), new XAttribute("testcase", p.TestCaseId),
                    new XAttribute("configuration", p.ConfigurationName))));
            project.Add(run);
            file.Save();
        }

        public IReadOnlyCollection<ITestCaseResult> QueryResults()
        {
            return run.Elements("result").Select(r => (ITestCaseResult)new TestCaseResult(file, r)).ToList();
        }
    }

    internal class TestCaseResult : ITestCaseResult
    {
        private readonly CollectionFile file;
        private readonly XElement element;

        public TestCaseResult(CollectionFile File, XElement Element)
        {
            file = File;
            element = Element;
        }

        public string RunBy { get; set; }
        public string Owner { get; set; }
        public TestOutcome Outcome { get; set; }
        public string Comment { get; set; }
        public TestResultState State { get; set; }

        public void Save()
        {
            element.SetAttributeValue("outcome", Outcome);
            element.SetAttributeValue("state", State);
            element.SetAttributeValue("owner", Owner);
            element.SetAttributeValue("runby", RunBy);
            element.SetAttributeValue("comment", Comment);
            file.Save();
        }
    }

    /// <summary>
    /// The one query form the server runs: "select * from Table", then an optional where with one
    /// field compared by = to a number or by in to a list of numbers. Keywords may be in any case.
    /// </summary>
    internal static class TestQuery
    {
        private static readonly Regex shape = new Regex(@"^\s*select\s+\*\s+from\s+(\w+)(?:\s+where\s+(\w+)\s*(?:=\s*(\d+)|in\s*\(\s*(\d+(?:\s*,\s*\d+)*)\s*\)))?\s*$", RegexOptions.IgnoreCase);

        //gives the where field as named in fields, or null where there is none, and its numbers in ids;
        //throws, quoting the query, where it has another shape, table or field
        public static string Parse(string queryText, string table, string[] fields, out int[] ids)
        {
            Match m = shape.Match(queryText);
            string field = fields.FirstOrDefault(f => f.Equals(m.Groups[2].Value, StringComparison.OrdinalIgnoreCase));
            if (!m.Success || !m.Groups[1].Value.Equals(table, StringComparison.OrdinalIgnoreCase) || (m.Groups[2].Success && field == null))
                throw new ArgumentException("The server cannot run the query \"" + queryText + "\"");
            ids = (m.Groups[3].Value + m.Groups[4].Value).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(n => int.Parse(n)).ToArray();
            return field;
        }
    }
}
