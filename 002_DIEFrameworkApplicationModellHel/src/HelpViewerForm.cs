/*
 * Shows a help window with three parts: a contents tree read from an XML table of contents, an
 * embedded browser for the pages, and a list of full-text search results. On load, command-line
 * arguments choose the docs folder and the start page. InitDefault builds the tree once, and
 * InsertXmlDoc recurses into nested XML files while filling shared state: a URL-to-node map, an
 * image-index cache and the local URL list that Search reads from disk. Picking a tree node or a
 * search hit navigates the browser, and Sync maps the browser's address back to its tree node.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using System.Collections;
namespace DIE.Framework.ApplicationModell.Help
{
    internal sealed class HelpViewerForm : Form
    {
        /// <summary>
        /// Key is NAVIGATEURL exactly as written in the XML, relative or http; a later duplicate
        /// replaces the earlier node, and ShowSpecific and Sync look pages up here.
        /// </summary>
        private readonly Dictionary<string, TreeNode> _urlToNode = new Dictionary<string, TreeNode>();
        /// <summary>
        /// Keyed by backslash-normalized path, so one icon file is decoded once even when
        /// referenced with both slash styles.
        /// </summary>
        private readonly Dictionary<string, int> _pathToImageIndex = new Dictionary<string, int>();

        private IContainer components;
        private WebBrowser _browser;

        private TreeView _contentTree;
        private ImageList _imageList1;
        /// <summary>
        /// Set once by InitDefault and doubles as its already-built flag; relative URLs are
        /// appended to it by plain concatenation, so it needs a trailing separator.
        /// </summary>
        private string _baseUrl;
        private string _xmlUrl;

        public HelpViewerForm()
        {
            InitializeComponent();

            _browser.Navigated += OnNavigated;
            // Idle is a static event, so OnClosing removes this handler again so the application
            // stops holding a reference to the form.
            Application.Idle += ApplicationIdle;

            _reloadXmlButton.Visible = false;
            _sourceComboBox.Visible = false;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            String[] args = Environment.GetCommandLineArgs();
            // Exactly one argument of the form /load:<folder> overrides the docs folder, e.g.
            // "/load:C:\docs\" reads C:\docs\homepage.xml.
            if(args.Length == 2 && args[1].StartsWith("/load:") )
            {
                string docsFolder = args[1].Replace("/load:", string.Empty);
                ShowDefault(docsFolder, "homepage.xml");
            }
            else
            {
                string docsFolder = GetHelpSystemDir();
                // Only the literal argument TimeServer opens a specific page, lowercased into
                // folder gfx_apps\timeserver and file timeserver.html.
                if(args.Length == 2 && args[1] == "TimeServer")
                {
                    String folder = args[1].ToLower();
                    ShowSpecific(docsFolder, "homepage.xml", "gfx_apps\\" + folder, folder + ".html");
                }
                else
                    ShowDefault(docsFolder, "homepage.xml");
            }
        }

        private static string GetHelpSystemDir()
        {
            FileInfo fi = new FileInfo(Application.ExecutablePath);
            // Goes up two levels from the executable's folder, then into the installed German docs
            // tree; only slashes are normalized, and the ".." segments stay in the string.
            return NormalizedPath(fi.Directory + @"\..\..\Northwind Engineering\Baustatik\runtime\docs\de\");
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            Application.Idle -= ApplicationIdle;
        }

        void ApplicationIdle(object sender, EventArgs e)
        {
            // Idle fires whenever the message queue empties, so the buttons follow the history
            // after every navigation.
            _backButton.Enabled = _browser.CanGoBack;
            _forwardButton.Enabled = _browser.CanGoForward;
        }

        void OnNavigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            // Item 0 is the status bar's only label.
            _statusBar.Items[0].Text = e.Url.ToString();
        }

        private static string NormalizedPath(string source)
        {
            return source.Replace('/', '\\');
        }

        private int GetImageIndexFor(string path)
        {
            int result;
            // Both lookup and store use the normalized key, while the file is opened with the path
            // as given.
            if (!_pathToImageIndex.TryGetValue(NormalizedPath(path), out result))
            {
                // Opened through File, which also takes the installed docs' backslash paths.
                // The image list keeps its own copy, so file and bitmap are released here.
                using (Stream file = File.OpenRead(path))
                using (Bitmap bm = new Bitmap(file))
                    result = _imageList1.Images.Add(bm, Color.Teal);
                _pathToImageIndex[NormalizedPath(path)] = result;
            }


            return result;
        }

        private void InsertXmlDoc(string path, TreeNode root)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs or entities named in the XML are not fetched.
            doc.XmlResolver = null;

            try
            {
                doc.Load(path);
            }
            catch (Exception)
            {
                // An unreadable or malformed file is skipped silently, leaving this subtree empty;
                // when it is the top file, the whole tree is empty.
                return;
            }

            XmlNodeReader reader = new XmlNodeReader(doc);
            Stack nodeStack = new Stack();
            // The stack top is the parent for new TREENODE elements; root sits at the bottom and
            // is popped by the document element's own end tag.
            nodeStack.Push(root);
            while (reader.Read())
            {
                XmlNodeType nType = reader.NodeType;

                // if node type is an element
                if (nType == XmlNodeType.Element)
                {
                    if (reader.Name == "TREENODE")
                    {
                        string text = reader.GetAttribute("TEXT");
                        // A TREENODE without TEXT adds no node and pushes nothing.
                        if(text == null)
                            continue;

                        string url = reader.GetAttribute("NAVIGATEURL");
                        string treeUrl = reader.GetAttribute("TREENODESRC");
                        string imageUrl = reader.GetAttribute("IMAGEURL");

                        TreeNode node = new TreeNode(text);

                        if (imageUrl != null)
                        {
                            // The icon path is the base folder plus the attribute; a missing file
                            // leaves the node on the tree's default image index 0.
                            String imagePath = _baseUrl + imageUrl;
                            if (File.Exists(imagePath)){
                                node.ImageIndex = node.SelectedImageIndex = GetImageIndexFor(imagePath);
                            }
                        }

                        TreeNode current = (TreeNode)nodeStack.Peek();
                        current.Nodes.Add(node);

                        // A node is pushed when it can have children: a folder with no page of its
                        // own, or one whose children come from another file. XmlNodeReader reports
                        // no end tag for a self-closing element, so an unpushed self-closing leaf
                        // keeps the stack balanced.
                        if(url == null || treeUrl != null)
                        {
                            nodeStack.Push(node);
                        }


                        if (treeUrl != null)
                        {
                            // TREENODESRC names another XML file relative to the base folder; the
                            // recursion gets its own stack, so its nodes hang under this node, and
                            // it shares the maps, cache and URL list.
                            InsertXmlDoc(_baseUrl + treeUrl, node);
                        }

                        // Raw URL, or null for a folder; OnAfterSelect reads it.
                        node.Tag = url;
                        if (url != null)
                        {
                            _urlToNode[url] = node;
                            // Only local pages go to Search, which reads them from disk.
                            if(!url.StartsWith("http"))
                                _knownUrls.Add(url);
                        }
                    }
                }
                else if (nType == XmlNodeType.EndElement)
                {
                    nodeStack.Pop();
                }
            }
            reader.Close();
        }

        void OnAfterSelect(object sender, TreeViewEventArgs e)
        {
            string url = e.Node.Tag as String;
            if (url == null)
                return;

            String fullUrl;
            // Example: base C:\docs\ and url gfx_apps/a.html give C:\docs\gfx_apps/a.html, which
            // the browser accepts as a local path.
            if (url.StartsWith("http"))
                fullUrl = url;
            else
                fullUrl = _baseUrl + url;
            _browser.Navigate(fullUrl);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HelpViewerForm));
            this._statusBar = new System.Windows.Forms.StatusStrip();
            this._toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this._searchResults = new System.Windows.Forms.ListView();
            this._columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this._browser = new System.Windows.Forms.WebBrowser();
            this._contentTree = new System.Windows.Forms.TreeView();
            this._imageList1 = new System.Windows.Forms.ImageList(this.components);
            this._toolBar = new System.Windows.Forms.ToolStrip();
            this._backButton = new System.Windows.Forms.ToolStripButton();
            this._forwardButton = new System.Windows.Forms.ToolStripButton();
            this._homeButton = new System.Windows.Forms.ToolStripButton();
            this._toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this._syncButton = new System.Windows.Forms.ToolStripButton();
            this._toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this._toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this._searchTextBox = new System.Windows.Forms.ToolStripTextBox();
            this._reloadXmlButton = new System.Windows.Forms.ToolStripButton();
            this._sourceComboBox = new System.Windows.Forms.ToolStripComboBox();
            this._verticalSplitContainer = new System.Windows.Forms.SplitContainer();
            this._horizontalSplitContainer = new System.Windows.Forms.SplitContainer();
            this._browserPanel = new System.Windows.Forms.Panel();
            this._statusBar.SuspendLayout();
            this._toolBar.SuspendLayout();
            this._verticalSplitContainer.Panel1.SuspendLayout();
            this._verticalSplitContainer.Panel2.SuspendLayout();
            this._verticalSplitContainer.SuspendLayout();
            this._horizontalSplitContainer.Panel1.SuspendLayout();
            this._horizontalSplitContainer.Panel2.SuspendLayout();
            this._horizontalSplitContainer.SuspendLayout();
            this._browserPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _statusBar
            // 
            this._statusBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._toolStripStatusLabel1});
            this._statusBar.Location = new System.Drawing.Point(0, 474);
            this._statusBar.Name = "_statusBar";
            this._statusBar.Size = new System.Drawing.Size(734, 22);
            this._statusBar.TabIndex = 5;
            // 
            // _toolStripStatusLabel1
            // 
            this._toolStripStatusLabel1.AutoToolTip = true;
            this._toolStripStatusLabel1.Name = "_toolStripStatusLabel1";
            this._toolStripStatusLabel1.Size = new System.Drawing.Size(37, 17);
            this._toolStripStatusLabel1.Text = "Bereit";
            // 
            // _searchResults
            // 
            this._searchResults.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this._columnHeader1});
            this._searchResults.Dock = System.Windows.Forms.DockStyle.Fill;
            this._searchResults.FullRowSelect = true;
            this._searchResults.GridLines = true;
            this._searchResults.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this._searchResults.Location = new System.Drawing.Point(0, 0);
            this._searchResults.MultiSelect = false;
            this._searchResults.Name = "_searchResults";
            this._searchResults.Size = new System.Drawing.Size(486, 84);
            this._searchResults.TabIndex = 0;
            this._searchResults.UseCompatibleStateImageBehavior = false;
            this._searchResults.View = System.Windows.Forms.View.Details;
            this._searchResults.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
            // 
            // _columnHeader1
            // 
            this._columnHeader1.Text = "Suchergebnis";
            this._columnHeader1.Width = 400;
            // 
            // _browser
            // 
            this._browser.AllowWebBrowserDrop = false;
            this._browser.Dock = System.Windows.Forms.DockStyle.Fill;
            this._browser.Location = new System.Drawing.Point(0, 0);
            this._browser.Name = "_browser";
            this._browser.Size = new System.Drawing.Size(486, 361);
            this._browser.TabIndex = 0;
            this._browser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.OnDocumentCompleted);
            // 
            // _contentTree
            // 
            this._contentTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this._contentTree.FullRowSelect = true;
            this._contentTree.HideSelection = false;
            this._contentTree.HotTracking = true;
            this._contentTree.ImageIndex = 0;
            this._contentTree.ImageList = this._imageList1;
            this._contentTree.Location = new System.Drawing.Point(0, 0);
            this._contentTree.Name = "_contentTree";
            this._contentTree.SelectedImageIndex = 0;
            this._contentTree.Size = new System.Drawing.Size(244, 449);
            this._contentTree.TabIndex = 0;
            this._contentTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.OnAfterSelect);
            // 
            // _imageList1
            // 
            this._imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_imageList1.ImageStream")));
            this._imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this._imageList1.Images.SetKeyName(0, "");
            this._imageList1.Images.SetKeyName(1, "");
            this._imageList1.Images.SetKeyName(2, "");
            this._imageList1.Images.SetKeyName(3, "");
            this._imageList1.Images.SetKeyName(4, "");
            // 
            // _toolBar
            // 
            this._toolBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._backButton,
            this._forwardButton,
            this._homeButton,
            this._toolStripSeparator2,
            this._syncButton,
            this._toolStripSeparator3,
            this._toolStripLabel1,
            this._searchTextBox,
            this._reloadXmlButton,
            this._sourceComboBox});
            this._toolBar.Location = new System.Drawing.Point(0, 0);
            this._toolBar.Name = "_toolBar";
            this._toolBar.Size = new System.Drawing.Size(734, 25);
            this._toolBar.TabIndex = 2;
            this._toolBar.Text = "toolStrip1";
            // 
            // _backButton
            // 
            this._backButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._backButton.Image = ((System.Drawing.Image)(resources.GetObject("_backButton.Image")));
            this._backButton.ImageTransparentColor = System.Drawing.Color.Teal;
            this._backButton.Name = "_backButton";
            this._backButton.Size = new System.Drawing.Size(23, 22);
            this._backButton.Text = "Zurück";
            this._backButton.ToolTipText = "Zurück zur vorigen Seite";
            this._backButton.Click += new System.EventHandler(this.OnBackButtonClick);
            // 
            // _forwardButton
            // 
            this._forwardButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._forwardButton.Image = ((System.Drawing.Image)(resources.GetObject("_forwardButton.Image")));
            this._forwardButton.ImageTransparentColor = System.Drawing.Color.Teal;
            this._forwardButton.Name = "_forwardButton";
            this._forwardButton.Size = new System.Drawing.Size(23, 22);
            this._forwardButton.Text = "Vorwärts";
            this._forwardButton.ToolTipText = "Vorwärts zur letzten Seite";
            this._forwardButton.Click += new System.EventHandler(this.OnForwardButtonClick);
            // 
            // _homeButton
            // 
            this._homeButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._homeButton.Image = ((System.Drawing.Image)(resources.GetObject("_homeButton.Image")));
            this._homeButton.ImageTransparentColor = System.Drawing.Color.Teal;
            this._homeButton.Name = "_homeButton";
            this._homeButton.Size = new System.Drawing.Size(23, 22);
            this._homeButton.Text = "Startseite";
            this._homeButton.ToolTipText = "Startseite der Dokumentation";
            this._homeButton.Click += new System.EventHandler(this.OnHomeButtonClick);
            // 
            // _toolStripSeparator2
            // 
            this._toolStripSeparator2.Name = "_toolStripSeparator2";
            this._toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // _syncButton
            // 
            this._syncButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._syncButton.Image = ((System.Drawing.Image)(resources.GetObject("_syncButton.Image")));
            this._syncButton.ImageTransparentColor = System.Drawing.Color.Teal;
            this._syncButton.Name = "_syncButton";
            this._syncButton.Size = new System.Drawing.Size(23, 22);
            this._syncButton.Text = "Synchronisieren";
            this._syncButton.ToolTipText = "Synchronisiert Inhaltsverzeichnis und Text";
            this._syncButton.Click += new System.EventHandler(this.OnSyncButtonClick);
            // 
            // _toolStripSeparator3
            // 
            this._toolStripSeparator3.Name = "_toolStripSeparator3";
            this._toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // _toolStripLabel1
            // 
            this._toolStripLabel1.Name = "_toolStripLabel1";
            this._toolStripLabel1.Size = new System.Drawing.Size(49, 22);
            this._toolStripLabel1.Text = "Suchen:";
            // 
            // _searchTextBox
            // 
            this._searchTextBox.Name = "_searchTextBox";
            this._searchTextBox.Size = new System.Drawing.Size(100, 25);
            this._searchTextBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OnSearchBoxKeyUp);
            // 
            // _reloadXmlButton
            // 
            this._reloadXmlButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this._reloadXmlButton.Image = ((System.Drawing.Image)(resources.GetObject("_reloadXmlButton.Image")));
            this._reloadXmlButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._reloadXmlButton.Name = "_reloadXmlButton";
            this._reloadXmlButton.Size = new System.Drawing.Size(117, 22);
            this._reloadXmlButton.Text = "DEBUG: Reload XML";
            this._reloadXmlButton.Click += new System.EventHandler(this.OnReloadXmlButtonClick);
            // 
            // _sourceComboBox
            // 
            this._sourceComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._sourceComboBox.Items.AddRange(new object[] {
            "runtime\\docs",
            "runtime\\docs.test"});
            this._sourceComboBox.Name = "_sourceComboBox";
            this._sourceComboBox.Size = new System.Drawing.Size(121, 25);
            this._sourceComboBox.SelectedIndexChanged += new System.EventHandler(this.OnSourceSelectedIndexChanged);
            // 
            // _verticalSplitContainer
            // 
            this._verticalSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this._verticalSplitContainer.Location = new System.Drawing.Point(0, 25);
            this._verticalSplitContainer.Name = "_verticalSplitContainer";
            // 
            // _verticalSplitContainer.Panel1
            // 
            this._verticalSplitContainer.Panel1.Controls.Add(this._contentTree);
            // 
            // _verticalSplitContainer.Panel2
            // 
            this._verticalSplitContainer.Panel2.Controls.Add(this._horizontalSplitContainer);
            this._verticalSplitContainer.Size = new System.Drawing.Size(734, 449);
            this._verticalSplitContainer.SplitterDistance = 244;
            this._verticalSplitContainer.TabIndex = 6;
            // 
            // _horizontalSplitContainer
            // 
            this._horizontalSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this._horizontalSplitContainer.Location = new System.Drawing.Point(0, 0);
            this._horizontalSplitContainer.Name = "_horizontalSplitContainer";
            this._horizontalSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // _horizontalSplitContainer.Panel1
            // 
            this._horizontalSplitContainer.Panel1.Controls.Add(this._browserPanel);
            // 
            // _horizontalSplitContainer.Panel2
            // 
            this._horizontalSplitContainer.Panel2.Controls.Add(this._searchResults);
            this._horizontalSplitContainer.Size = new System.Drawing.Size(486, 449);
            this._horizontalSplitContainer.SplitterDistance = 361;
            this._horizontalSplitContainer.TabIndex = 0;
            // 
            // _browserPanel
            // 
            this._browserPanel.Controls.Add(this._browser);
            this._browserPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._browserPanel.ForeColor = System.Drawing.SystemColors.ControlText;
            this._browserPanel.Location = new System.Drawing.Point(0, 0);
            this._browserPanel.Name = "_browserPanel";
            this._browserPanel.Size = new System.Drawing.Size(486, 361);
            this._browserPanel.TabIndex = 1;
            // 
            // HelpViewerForm
            // 
            this.ClientSize = new System.Drawing.Size(734, 496);
            this.Controls.Add(this._verticalSplitContainer);
            this.Controls.Add(this._statusBar);
            this.Controls.Add(this._toolBar);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "HelpViewerForm";
            this.Text = "Northwind Engineering Dokumentation";
            this._statusBar.ResumeLayout(false);
            this._statusBar.PerformLayout();
            this._toolBar.ResumeLayout(false);
            this._toolBar.PerformLayout();
            this._verticalSplitContainer.Panel1.ResumeLayout(false);
            this._verticalSplitContainer.Panel2.ResumeLayout(false);
            this._verticalSplitContainer.ResumeLayout(false);
            this._horizontalSplitContainer.Panel1.ResumeLayout(false);
            this._horizontalSplitContainer.Panel2.ResumeLayout(false);
            this._horizontalSplitContainer.ResumeLayout(false);
            this._browserPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void InitDefault(string basePath, string xmlName)
        {
            // Runs only on the first call, so later calls keep the first base path and tree and
            // ignore the new arguments.
            if (_baseUrl == null)
            {
                Show(); // needs a valid window handle
                _baseUrl = basePath;
                _xmlUrl = basePath + xmlName;

                _contentTree.Nodes.Clear();
                _knownUrls = new List<string>();
                // InsertXmlDoc needs a TreeNode parent, so top-level entries are collected under a
                // throwaway root and then added to the TreeView.
                TreeNode tempRoot = new TreeNode("dummy");
                InsertXmlDoc(_xmlUrl, tempRoot);

                foreach (TreeNode node in tempRoot.Nodes)
                {
                    _contentTree.Nodes.Add(node);
                }
            }
        }

        public void ShowDefault(string basePath, string xmlName)
        {
            InitDefault(basePath, xmlName);
            BringToFront();
            // The start page is always homepage.html in the base folder, whatever xmlName names.
            string url = _baseUrl + "homepage.html";
            _browser.Navigate(url);
        }

        public void ShowSpecific(string basePath, string xmlName, string folder, string file)
        {
            InitDefault(basePath, xmlName);
            BringToFront();
            string url = "file://" + _baseUrl + folder + "\\" + file;
            _browser.Navigate(url);

            // The map is keyed by the XML's forward-slash relative URLs, so this page is looked up
            // as gfx_apps/timeserver/timeserver.html.
            string relUrl = folder + "/" + file;
            relUrl = relUrl.Replace('\\', '/');
            TreeNode node;
            if (_urlToNode.TryGetValue(relUrl, out node))
            {
                node.EnsureVisible();
                // Setting SelectedNode raises AfterSelect, which navigates to the node's page
                // again.
                _contentTree.SelectedNode = node;
            }
        }

        private void Sync()
        {
            Sync(_browser.Url.ToString());
        }

        private void Sync(string url)
        {
            // The browser reports the canonical address (no ".." segments); a page outside the
            // base, such as a web page, keeps its full address, as the tree's http entries do.
            string trunc = new Uri(_baseUrl).ToString();
            string rel = url;
            if (rel.StartsWith(trunc))
                rel = rel.Substring(trunc.Length);
            int hashpos = rel.IndexOf('#');
            if (hashpos != -1)
                rel = rel.Substring(0, hashpos);
            TreeNode node;
            if (_urlToNode.TryGetValue(rel, out node))
            {
                node.EnsureVisible();
                // As in ShowSpecific, this selection raises AfterSelect and navigates once more.
                _contentTree.SelectedNode = node;
            }
        }

        private static string GetTitle(string source)
        {
            // Plain text search on text that callers have lowercased; 7 is the length of
            // "<title>", so "<title>abc</title>" gives start 0, end 10 and "abc".
            int start = source.IndexOf("<title>");
            if (start > -1)
            {
                int end = source.IndexOf("</title>");
                return source.Substring(start + 7, (end - (start + 7)));
            }
            return "Ohne Titel";
        }

        /// <summary>
        /// Local page URLs relative to _baseUrl, in table-of-contents order and possibly
        /// duplicated; rebuilt by InitDefault and read by Search.
        /// </summary>
        List<string> _knownUrls;
        private ListView _searchResults;
        private SplitContainer _verticalSplitContainer;
        private ColumnHeader _columnHeader1;
        private SplitContainer _horizontalSplitContainer;
        private StatusStrip _statusBar;
        private ToolStripStatusLabel _toolStripStatusLabel1;
        private ToolStrip _toolBar;
        private ToolStripButton _backButton;
        private ToolStripButton _forwardButton;
        private ToolStripButton _homeButton;
        private ToolStripButton _reloadXmlButton;
        private ToolStripSeparator _toolStripSeparator2;
        private ToolStripButton _syncButton;
        private ToolStripSeparator _toolStripSeparator3;
        private ToolStripLabel _toolStripLabel1;
        private ToolStripTextBox _searchTextBox;
        private Panel _browserPanel;
        private ToolStripComboBox _sourceComboBox;


        private void Search(string term)
        {
            _searchResults.Items.Clear();
            // Case-insensitive substring match on the whole raw file, markup included, done by
            // lowercasing both sides; each search rereads every listed file.
            string lowerTerm = term.ToLower();
            foreach (string url in _knownUrls)
            {
                string fileUrl = _baseUrl + url;
                // A listed URL with no file on disk is skipped silently.
                if (File.Exists(fileUrl))
                {
                    StreamReader sr = File.OpenText(fileUrl);
                    string content = sr.ReadToEnd().ToLower();
                    sr.Close();
                    if (content.IndexOf(lowerTerm) > -1)
                    {
                        ListViewItem lvi = new ListViewItem(GetTitle(content));
                        // The full file path that OnSelectedIndexChanged navigates to; hits keep
                        // table-of-contents order and show the lowercased page title.
                        lvi.Tag = fileUrl;
                        _searchResults.Items.Add(lvi);
                    }
                }
            }
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // The event also fires when the selection is cleared, so an empty selection is
            // ignored.
            if (_searchResults.SelectedItems.Count > 0)
            {
                string url = (string)_searchResults.SelectedItems[0].Tag;
                _browser.Navigate(url);
            }
        }

        private void OnBackButtonClick(object sender, EventArgs e)
        {
            _browser.GoBack();
        }

        private void OnForwardButtonClick(object sender, EventArgs e)
        {
            _browser.GoForward();
        }

        private void OnHomeButtonClick(object sender, EventArgs e)
        {
            string url = _baseUrl + "homepage.html";
            _browser.Navigate(url);
        }

        private void OnSyncButtonClick(object sender, EventArgs e)
        {
            Sync();
        }

        private void OnReloadXmlButtonClick(object sender, EventArgs e)
        {
        }

        private void BeginShow()
        {
        }

        private void OnSourceSelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void OnSearchBoxKeyUp(object sender, KeyEventArgs e)
        {
            // A search runs only when Return is released, not on every keystroke.
            if (e.KeyCode == Keys.Return)
                Search(_searchTextBox.Text);
        }

        private void OnDocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
        }
    }
}
