// Stand-in for the Team Foundation Server client library and server, which can't be had here.
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.TeamFoundation.TestManagement.Client;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Microsoft.TeamFoundation.Client
{
    public enum TeamProjectPickerMode
    {
        SingleProject
    }

    /// <summary>
    /// A team project typed into the picker. It may not exist in the collection.
    /// </summary>
    public class SelectedProject
    {
        public SelectedProject(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>
    /// Dialog that asks for a collection (the path of its file) and the name of one team project.
    /// </summary>
    public class TeamProjectPicker
    {
        public TeamProjectPicker(TeamProjectPickerMode mode, bool disableCollectionChange)
        {
        }

        //after OK: the collection read from the file typed, or null where there is no such file
        public TfsTeamProjectCollection SelectedTeamProjectCollection { get; private set; }

        //after OK: one entry, the project typed, or null where none was typed
        public SelectedProject[] SelectedProjects { get; private set; }

        public DialogResult ShowDialog()
        {
            using (Form form = new Form())
            {
                TextBox collection = new TextBox { Left = 110, Top = 12, Width = 310 };
                TextBox project = new TextBox { Left = 110, Top = 44, Width = 310 };
                Button ok = new Button { Text = "OK", Left = 264, Top = 80, DialogResult = DialogResult.OK };
                Button cancel = new Button { Text = "Cancel", Left = 345, Top = 80, DialogResult = DialogResult.Cancel };
                form.Controls.AddRange(new Control[] { new Label { Text = "Collection file:", Left = 12, Top = 15, AutoSize = true }, collection,
                    new Label { Text = "Team project:", Left = 12, Top = 47, AutoSize = true }, project, ok, cancel });
                form.Text = "Connect to a Team Project";
                form.ClientSize = new Size(432, 115);
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.AcceptButton = ok;
                form.CancelButton = cancel;

                DialogResult result = form.ShowDialog();
                if (result == DialogResult.OK)
                {
                    CollectionFile file = CollectionFile.Open(collection.Text);
                    SelectedTeamProjectCollection = file == null ? null : new TfsTeamProjectCollection(file);
                    SelectedProjects = new SelectedProject[] { project.Text.Length == 0 ? null : new SelectedProject(project.Text) };
                }
                return result;
            }
        }
    }

    /// <summary>
    /// A connection to a collection, giving its services.
    /// </summary>
    public class TfsTeamProjectCollection
    {
        private readonly CollectionFile file;

        internal TfsTeamProjectCollection(CollectionFile File)
        {
            file = File;
        }

        public string Name
        {
            get { return (string)file.Root.Attribute("name"); }
        }

        //the service of that type for this collection, or null where there is none
        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(ITestManagementService))
                return new TestManagementService(file);
            if (serviceType == typeof(WorkItemStore))
                return new WorkItemStore();
            return null;
        }
    }
}
