/*
 * Drives HelpViewerForm inside the test process against the sample-docs folder next to the test
 * assembly. Private controls are read, and private handlers are called, through reflection. The
 * tests cover building the contents tree from homepage.xml, selecting a page's node by docs path
 * or by browser address, title search, and the debug form's message list.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DIE.Framework.ApplicationModell.Help;
using Xunit;

namespace Tests
{
    public class HelpViewerTests
    {
        /// <summary>
        /// Path.Combine keeps the trailing slash, so the expected Tag paths can be formed by plain
        /// concatenation onto this base.
        /// </summary>
        private static readonly string SampleDocs = Programs.PathOf("sample-docs/");

        /// <summary>
        /// Looks up a private instance field by its exact name. If a field is renamed, GetField
        /// returns null and the test fails at GetValue.
        /// </summary>
        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        private static string[] Texts(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().Select(node => node.Text).ToArray();
        }

        [Fact]
        public void ShowDefaultReadsTheTreeWithSubTreesAndIcons()
        {
            using (HelpViewerForm form = new HelpViewerForm())
            {
                form.ShowDefault(SampleDocs, "homepage.xml");

                TreeNodeCollection top = Field<TreeView>(form, "_contentTree").Nodes;
                Assert.Equal(new[] { "Grundlagen", "Programme", "Northwind im Web" }, Texts(top));
                Assert.Equal(new[] { "Einführung", "Notizen" }, Texts(top[0].Nodes));
                Assert.Equal(new[] { "TimeServer" }, Texts(top[1].Nodes));
                Assert.Equal("https://www.northwind.example/docs/", top[2].Tag);

                // The first leaf's icon is identified by its pixel at (8,8), which is expected to
                // be pure red.
                Image icon = Field<ImageList>(form, "_imageList1").Images[top[0].Nodes[0].ImageIndex];
                Assert.Equal(Color.Red.ToArgb(), ((Bitmap)icon).GetPixel(8, 8).ToArgb());
            }
        }

        [Fact]
        public void ShowSpecificOnTheInstalledDocsPathSelectsThePagesNode()
        {
            using (HelpViewerForm form = new HelpViewerForm())
            {
                // The installed docs folder is written with backslashes, as GetHelpSystemDir gives it.
                form.ShowSpecific(SampleDocs.Replace('/', '\\'), "homepage.xml", "gfx_apps\\timeserver", "timeserver.html");

                Assert.Equal("TimeServer", Field<TreeView>(form, "_contentTree").SelectedNode.Text);
            }
        }

        [Fact]
        public void SyncSelectsTheNodeOfTheShownPage()
        {
            using (HelpViewerForm form = new HelpViewerForm())
            {
                // Like the installed docs path, the base holds a ".." segment; the browser's address does not.
                string docs = Programs.PathOf("sample-docs/../sample-docs/");
                form.ShowDefault(docs, "homepage.xml");
                TreeView tree = Field<TreeView>(form, "_contentTree");
                // The parameter-type list selects the Sync that takes one string.
                MethodInfo sync = typeof(HelpViewerForm).GetMethod("Sync", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(string) }, null);

                // Path.GetFullPath resolves the '..' segment, and the file URI keeps the trailing
                // slash. The relative page and its '#start' fragment still have to lead to the
                // TimeServer node.
                sync.Invoke(form, new object[] { new Uri(Path.GetFullPath(docs)) + "gfx_apps/timeserver/timeserver.html#start" });
                Assert.Equal("TimeServer", tree.SelectedNode.Text);
                // A web address is matched to the node whose Tag holds it, which is the third
                // top-level node.
                sync.Invoke(form, new object[] { "https://www.northwind.example/docs/" });
                Assert.Equal("Northwind im Web", tree.SelectedNode.Text);
            }
        }

        [Fact]
        public void SearchListsTheMatchingPagesByTitleWhateverTheCase()
        {
            using (HelpViewerForm form = new HelpViewerForm())
            {
                form.ShowDefault(SampleDocs, "homepage.xml");
                ListView results = Field<ListView>(form, "_searchResults");

                // Types the term into the toolbar box and calls the key-up handler with Return, as
                // pressing Enter would. It then returns the listed item texts in display order.
                string[] Search(string term)
                {
                    Field<ToolStripTextBox>(form, "_searchTextBox").Text = term;
                    typeof(HelpViewerForm).GetMethod("OnSearchBoxKeyUp", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(form, new object[] { null, new KeyEventArgs(Keys.Return) });
                    return results.Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();
                }

                // The capitalisation of the term differs from the expected matches, and three
                // pages are listed. 'Ohne Titel' is expected as the text of one of them.
                Assert.Equal(new[] { "einführung", "Ohne Titel", "timeserver" }, Search("ZeitServer"));
                // An item's Tag is the page path built on the docs base with forward slashes.
                Assert.Equal(SampleDocs + "grundlagen/einfuehrung.html", results.Items[0].Tag);
                Assert.Empty(Search("nirgends"));
            }
        }

        [Fact]
        public void DebugFormListsTheMessagesInOrder()
        {
            using (HelpViewerDebugForm form = new HelpViewerDebugForm())
            {
                form.AddMessage("erste");
                form.AddMessage("zweite");

                Assert.Equal(new object[] { "erste", "zweite" }, Field<ListBox>(form, "listBox1").Items.Cast<object>());
            }
        }
    }
}
