// Stand-in for the Team Foundation Server client library and server, which can't be had here.
// This is the server part: a team project collection kept in one XML file.
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.TeamFoundation
{
    /// <summary>
    /// A team project collection read from its file when it is picked and written back whenever
    /// the program saves. The client classes work on its elements.
    /// </summary>
    internal class CollectionFile
    {
        private readonly string path;

        private CollectionFile(string Path)
        {
            path = Path;
            Root = XDocument.Load(Path).Root;
        }

        //the <collection> element
        public XElement Root { get; private set; }

        //gives the collection kept in the file at Path, or null where there is no such file
        public static CollectionFile Open(string Path)
        {
            return File.Exists(Path) ? new CollectionFile(Path) : null;
        }

        //writes the whole collection back to its file
        public void Save()
        {
            Root.Document.Save(path);
        }

        //the id attribute of a plan, suite, point or run
        public static int Id(XElement element)
        {
            return (int)element.Attribute("id");
        }

        //the <testcase> of that id in the project that holds element, or null where the project has none
        public static XElement TestCase(XElement element, int id)
        {
            return element.AncestorsAndSelf("project").First().Elements("testcase").FirstOrDefault(t => Id(t) == id);
        }
    }
}
