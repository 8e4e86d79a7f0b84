// Stand-in for the Team Foundation Server client library and server, which can't be had here.
using System.Xml.Linq;

namespace Microsoft.TeamFoundation.WorkItemTracking.Client
{
    /// <summary>
    /// The collection's work item service. The program keeps it and asks nothing of it.
    /// </summary>
    public class WorkItemStore
    {
        internal WorkItemStore()
        {
        }
    }

    /// <summary>
    /// A test case work item: a &lt;testcase&gt; of the project.
    /// </summary>
    public class WorkItem
    {
        private readonly XElement element;

        internal WorkItem(XElement Element)
        {
            element = Element;
        }

        public string Title
        {
            get { return (string)element.Attribute("title"); }
        }
    }
}
