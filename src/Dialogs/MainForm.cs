/*
 * Lets a user connect to a SQL Server, lists each database whose top qp_ver row can be read, and
 * shows them in a checkbox tree grouped by that row's pv value. Two combo boxes bound the pv range
 * shown in the tree. Connecting fills dbWithVersions, which both the combo lists and RebuildTree
 * read. Execute collects the checked database nodes and runs the script text in each one, with one
 * transaction per database, through SqlScriptHelper. BeginOperation and EndOperation bracket each
 * long step, and the combo handlers act only while the form is enabled, so binding changes made
 * during an operation trigger no rebuild.
 */
#region Using Directives

using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using ValroLix.QPDatabaseSqlRunner.Helpers;

#endregion Using Directives

namespace ValroLix.QPDatabaseSqlRunner.Dialogs
{
	public class MainForm : Form
	{
		/// <summary>
		/// A single dialog instance is kept for the form's lifetime and shown on every connect.
		/// </summary>
		private ConnectDialog connectDialog = new ConnectDialog();

        /// <summary>
        /// These names match the column aliases in the per-database query in mnuConnect_Click;
        /// renaming one without the query breaks the tree and combo bindings.
        /// </summary>
        private const string DBColumnName = "db";
        private const string VersionColumnName = "v";
        private const string PVersionColumnName = "pv";

        private const string CR = "\r\n";

        /// <summary>
        /// One row per database: its name (db) and its qp_ver row with the highest pv. It is null
        /// after a failed connect, which RebuildTree treats as empty.
        /// </summary>
        private DataTable dbWithVersions;
        private string serverName;
        /// <summary>
        /// Kept so ExecuteScript can open its own connection later.
        /// </summary>
        private string connectionString;

		#region Methods

		public MainForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Disabling the form also makes both combo handlers return early, so data binding done
		/// during an operation does not rebuild the tree.
		/// </summary>
		private void BeginOperation()
		{
			Enabled = false;
			Cursor = Cursors.WaitCursor;

			txtLog.Clear();
			txtErrors.Clear();
			tabLog.SelectedTab = tabPageLog;
		}

		private void EndOperation()
		{
			Enabled = true;
			Cursor = Cursors.Default;
		}

		/// <summary>
		/// Nothing happens if the dialog is cancelled; the previous data and tree stay.
		/// </summary>
		private void mnuConnect_Click(object sender, EventArgs e)
		{
			if (DialogResult.OK == connectDialog.ShowDialog())
			{
				BeginOperation();

				try
				{
					// A new table on each connect keeps rows from an earlier server out; Fill
					// creates the db, v and pv columns from the first result it loads.
					dbWithVersions = new DataTable();
					connectionString = connectDialog.ConnectionString;
					using (var conn = new SqlConnection(connectionString))
					{
						// One command and adapter serve all databases; only CommandText changes
						// per database.
						var cmd = new SqlCommand { Connection = conn };
						var da = new SqlDataAdapter(cmd);

						conn.Open();
						serverName = String.Format("{0} (SQL Server {1})", conn.DataSource, conn.ServerVersion);

						foreach (DataRow row in conn.GetSchema("Databases").Rows)
						{
							try
							{
								string dbName = row["database_name"].ToString();
								// The name is escaped twice: as a string literal by doubling
								// single quotes, and as a bracketed identifier by doubling ]. For
								// a]b'c this gives 'a]b''c' and [a]]b'c].
								cmd.CommandText = String.Format("select top 1 '{0}' db, v, pv from [{1}].dbo.qp_ver order by pv desc", dbName.Replace("'", "''"), dbName.Replace("]", "]]"));
								da.Fill(dbWithVersions);
							}
							catch (SqlException)
							{
								// A database without a readable dbo.qp_ver raises SqlException and
								// is skipped; it adds no row.
								continue;
							}
						}
					}
					
					// filter duplicates
					if (dbWithVersions.Rows.Count > 0)
					{
						// Keyed by pv text, so databases sharing a pv collapse to one entry, and
						// the v written last for that key wins.
						var uniqueVersions = new Hashtable(dbWithVersions.Rows.Count);
						foreach (DataRow row in dbWithVersions.Rows)
						{
							uniqueVersions[row[PVersionColumnName].ToString()] = row[VersionColumnName].ToString();
						}

						// Clone copies only the schema. After db is removed the columns are v then
						// pv, which is the argument order Rows.Add uses below.
						var dtCombo = dbWithVersions.Clone();
						dtCombo.Columns.Remove(DBColumnName);
						foreach (var version in uniqueVersions.Keys)
						{
							dtCombo.Rows.Add(uniqueVersions[version], version);
						}

						// Each combo gets its own DataView, sorted by pv, so the start handler can
						// filter the end list alone.
						comboFilterStart.ComboBox.DataSource = new DataView(dtCombo, String.Empty, PVersionColumnName, DataViewRowState.CurrentRows);
						comboFilterStart.ComboBox.ValueMember = comboFilterEnd.ComboBox.ValueMember = PVersionColumnName;
						comboFilterEnd.ComboBox.DataSource = new DataView(dtCombo, String.Empty, PVersionColumnName, DataViewRowState.CurrentRows);
						comboFilterStart.ComboBox.DisplayMember = comboFilterEnd.ComboBox.DisplayMember = VersionColumnName;
						if (comboFilterEnd.ComboBox.Items.Count > 0)
						{
							// Selecting the last, highest pv makes the initial range reach the
							// top.
							comboFilterEnd.ComboBox.SelectedIndex = comboFilterEnd.ComboBox.Items.Count - 1;
						}
					}
				}
				catch (Exception ex)
				{
					// On any failure the data is dropped and the combos are unbound, so the
					// rebuild below leaves the tree empty.
					txtErrors.Text += ex.Message + CR;
					tabLog.SelectedTab = tabPageErrors;

					dbWithVersions = null;
					comboFilterStart.ComboBox.DataSource = comboFilterEnd.ComboBox.DataSource = null;
				}

				RebuildTree();

				EndOperation();
			}
		}

		/// <summary>
		/// The tree is server → "Databases" → pv nodes → database nodes; only that fourth level is
		/// read. A checked pv node counts only through the children that AfterCheck checked. The
		/// method returns an empty array rather than null.
		/// </summary>
		private TreeNode[] GetCheckedNodes()
		{
			var result = new ArrayList();
			if (dbTree.Nodes.Count > 0)
			{
				// listing databases from tree
				if (dbTree.Nodes[0].Nodes.Count > 0)
				{
					foreach (TreeNode node in dbTree.Nodes[0].Nodes[0].Nodes)
					{
						foreach (TreeNode child in node.Nodes)
						{
							if (child.Checked)
							{
								result.Add(child);
							}
						}
					}
				}
			}

			return (result.Count == 0) ? new TreeNode[0] : (TreeNode[])result.ToArray(typeof(TreeNode));
		}

		private void ExecuteScript(TreeNode[] checkedNodes)
		{
			using (var conn = new SqlConnection(connectionString))
			{
				try
				{
                    // Server messages are appended to the log as they arrive, and DoEvents lets
                    // the log repaint during long scripts.
                    conn.InfoMessage += delegate(object s, SqlInfoMessageEventArgs sqlInfo)
                    {
                        txtLog.Text += sqlInfo.Message + CR;
                        Application.DoEvents();
                    };
                    conn.Open();

					tabLog.SelectedTab = tabPageLog;
					txtLog.Text = "Executing query..." + CR;

					foreach (TreeNode child in checkedNodes)
					{
						txtLog.Text += CR;

						// Each database gets its own transaction, so a SqlException rolls back
						// only that database's work.
						var tran = conn.BeginTransaction();
						try
						{
							// The leading USE batch switches the shared connection to the node's
							// database before the script's own batches run. rowsAffected is the
							// sum of positive counts.
							int rowsAffected = SqlScriptHelper.ExecuteScript(tran, String.Format("USE [{0}]\nGO\n{1}", child.Text.Replace("]", "]]"), txtScript.Text));
							tran.Commit();

							txtLog.Text += String.Format("Rows affected: {0}", rowsAffected);
						}
						catch (SqlException ex)
						{
							tran.Rollback();

							txtLog.Text += ex.Message;
							txtErrors.Text += String.Format("Database: {0}{1}{2}{1}", child.Text, CR, ex.Message);
						}

						txtLog.Text += CR;
                        Application.DoEvents();
                    }

					txtLog.Text += CR + "Query executed.";
				}
				catch (Exception ex)
				{
					// Non-SQL failures, such as failing to open the connection, land here and skip
					// any databases still left.
					txtErrors.Text += "Error: " + ex.Message + CR;
					txtErrors.Text += "Reload tree and try again." + CR;
				}
			}

			// txtErrors was cleared by BeginOperation, so any text here comes from this run.
			if (txtErrors.Text.Length > 0)
			{
				tabLog.SelectedTab = tabPageErrors;
			}
		}

		/// <summary>
		/// The script runs only when the script box has text and at least one database node is
		/// checked.
		/// </summary>
		private void mnuExecute_Click(object sender, EventArgs e)
		{
			bool bNothingToExecute = true;
			BeginOperation();

			if (txtScript.Text.Length > 0)
			{
				TreeNode[] checkedNodes = GetCheckedNodes();

				if (checkedNodes.Length > 0)
				{
					ExecuteScript(checkedNodes);
					bNothingToExecute = false;
				}
			}

			EndOperation();
			if (bNothingToExecute)
			{
				// Written after EndOperation, replacing whatever the log holds.
				txtLog.Text = "Nothing to execute";
			}
		}

		private void dbTree_AfterSelect(object sender, TreeViewEventArgs e)
		{
			statusLabel.Text = dbTree.SelectedNode.FullPath;
		}

		/// <summary>
		/// Setting Checked raises AfterCheck for each child as well, so the children end up in the
		/// same state through both paths.
		/// </summary>
		private static void CheckChildrenNodes(TreeNode node, bool check)
		{
			foreach (TreeNode child in node.Nodes)
			{
				child.Checked = check;
				CheckChildrenNodes(child, check);
			}
		}

		private void dbTree_AfterCheck(object sender, TreeViewEventArgs e)
		{
			CheckChildrenNodes(e.Node, e.Node.Checked);
		}

		/// <summary>
		/// After the end list is refiltered, the old end value is restored if there was one;
		/// otherwise the last item is picked. Either change can raise the end combo's handler,
		/// which rebuilds the tree.
		/// </summary>
		private void comboStartVersion_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (Enabled)
			{
				var endValues = comboFilterEnd.ComboBox.DataSource as DataView;
				if (endValues != null)
				{
					object saveValue = comboFilterEnd.ComboBox.SelectedValue;
					// Restricts the end list to versions at or above the start, compared in
					// pv's own type, which keeps the range from being reversed.
					endValues.RowFilter = String.Format("pv >= '{0}'", comboFilterStart.ComboBox.SelectedValue);
					
					if (saveValue != null)
					{
						comboFilterEnd.ComboBox.SelectedValue = saveValue;
					}
					else
					{
						comboFilterEnd.ComboBox.SelectedIndex = comboFilterEnd.ComboBox.Items.Count - 1;
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the tree for the new end bound while the form is disabled.
		/// </summary>
		private void comboEndVersion_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (Enabled)
			{
				BeginOperation();

				RebuildTree();

				EndOperation();
			}
		}

		/// <summary>
		/// The tree is always cleared, then rebuilt from dbWithVersions limited to the combos'
		/// range. A null combo value leaves that side of the range open.
		/// </summary>
		private void RebuildTree()
		{
			dbTree.Nodes.Clear();

			if (dbWithVersions != null && dbWithVersions.Rows.Count > 0)
			{
				dbTree.BeginUpdate();

				var treeRoot = new TreeNode(serverName);
				dbTree.Nodes.Add(treeRoot);

				var databases = new TreeNode("Databases");
				treeRoot.Nodes.Add(databases);

				foreach (DataRow row in dbWithVersions.Rows)
				{
					string pv = row[PVersionColumnName].ToString();
					// pv is compared as the column's own type, so numbers compare as numbers.
					if ((comboFilterStart.ComboBox.SelectedValue == null || (0 >= Comparer.Default.Compare(comboFilterStart.ComboBox.SelectedValue, row[PVersionColumnName])))
						&& (comboFilterEnd.ComboBox.SelectedValue == null || (0 <= Comparer.Default.Compare(comboFilterEnd.ComboBox.SelectedValue, row[PVersionColumnName]))))
					{
						// The node Name dedupes pv values; a shared node shows the v of the first
						// row seen with that pv.
						if (!databases.Nodes.ContainsKey(pv))
						{
							var newNode = new TreeNode(row[VersionColumnName].ToString());
							newNode.Name = pv;
							databases.Nodes.Add(newNode);
						}
					}
				}

				var rowView = new DataView(dbWithVersions);
				foreach (TreeNode node in databases.Nodes)
				{
					// Databases are matched to nodes by pv, which the node Name holds.
					rowView.RowFilter = String.Format(@"{0} = '{1}'", PVersionColumnName, node.Name);
					foreach (DataRowView row in rowView)
					{
						node.Nodes.Add(row[DBColumnName].ToString());
					}
				}

				// Sort orders every level by node text, so pv nodes are ordered by their v text.
				dbTree.Sort();
				databases.Expand();
				treeRoot.Expand();

				dbTree.EndUpdate();
			}
		}

		/// <summary>
		/// Opens the connect dialog as soon as the form first appears.
		/// </summary>
		private void MainForm_Shown(object sender, EventArgs e)
		{
			mnuConnect_Click(this, EventArgs.Empty);
		}
		#endregion Methods

		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.mainMenu = new System.Windows.Forms.MenuStrip();
            this.mnuConnect = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuExecute = new System.Windows.Forms.ToolStripMenuItem();
            this.dbTree = new System.Windows.Forms.TreeView();
            this.status = new System.Windows.Forms.StatusStrip();
            this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.splitContainerHorizontal = new System.Windows.Forms.SplitContainer();
            this.txtScript = new System.Windows.Forms.RichTextBox();
            this.tabLog = new System.Windows.Forms.TabControl();
            this.tabPageLog = new System.Windows.Forms.TabPage();
            this.txtLog = new System.Windows.Forms.RichTextBox();
            this.tabPageErrors = new System.Windows.Forms.TabPage();
            this.txtErrors = new System.Windows.Forms.RichTextBox();
            this.splitContainerVertical = new System.Windows.Forms.SplitContainer();
            this.toolVersion = new System.Windows.Forms.ToolStrip();
            this.lblFilterStart = new System.Windows.Forms.ToolStripLabel();
            this.comboFilterStart = new System.Windows.Forms.ToolStripComboBox();
            this.lblFilterEnd = new System.Windows.Forms.ToolStripLabel();
            this.comboFilterEnd = new System.Windows.Forms.ToolStripComboBox();
            this.mainMenu.SuspendLayout();
            this.status.SuspendLayout();
            this.splitContainerHorizontal.Panel1.SuspendLayout();
            this.splitContainerHorizontal.Panel2.SuspendLayout();
            this.splitContainerHorizontal.SuspendLayout();
            this.tabLog.SuspendLayout();
            this.tabPageLog.SuspendLayout();
            this.tabPageErrors.SuspendLayout();
            this.splitContainerVertical.Panel1.SuspendLayout();
            this.splitContainerVertical.Panel2.SuspendLayout();
            this.splitContainerVertical.SuspendLayout();
            this.toolVersion.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this.mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuConnect,
            this.mnuExecute});
            this.mainMenu.Location = new System.Drawing.Point(0, 0);
            this.mainMenu.Name = "mainMenu";
            this.mainMenu.Size = new System.Drawing.Size(887, 24);
            this.mainMenu.TabIndex = 0;
            // 
            // mnuConnect
            // 
            this.mnuConnect.Image = ((System.Drawing.Image)(resources.GetObject("mnuConnect.Image")));
            this.mnuConnect.Name = "mnuConnect";
            this.mnuConnect.ShortcutKeyDisplayString = "";
            this.mnuConnect.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
            this.mnuConnect.Size = new System.Drawing.Size(75, 20);
            this.mnuConnect.Text = "Connect";
            this.mnuConnect.Click += new System.EventHandler(this.mnuConnect_Click);
            // 
            // mnuExecute
            // 
            this.mnuExecute.Image = ((System.Drawing.Image)(resources.GetObject("mnuExecute.Image")));
            this.mnuExecute.Name = "mnuExecute";
            this.mnuExecute.ShortcutKeys = System.Windows.Forms.Keys.F5;
            this.mnuExecute.Size = new System.Drawing.Size(74, 20);
            this.mnuExecute.Text = "Execute";
            this.mnuExecute.Click += new System.EventHandler(this.mnuExecute_Click);
            // 
            // dbTree
            // 
            this.dbTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dbTree.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.dbTree.CheckBoxes = true;
            this.dbTree.Location = new System.Drawing.Point(0, 25);
            this.dbTree.Name = "dbTree";
            this.dbTree.ShowLines = false;
            this.dbTree.Size = new System.Drawing.Size(460, 615);
            this.dbTree.TabIndex = 1;
            this.dbTree.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.dbTree_AfterCheck);
            this.dbTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.dbTree_AfterSelect);
            // 
            // status
            // 
            this.status.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusLabel});
            this.status.Location = new System.Drawing.Point(0, 667);
            this.status.Name = "status";
            this.status.Size = new System.Drawing.Size(887, 22);
            this.status.TabIndex = 2;
            // 
            // statusLabel
            // 
            this.statusLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(0, 17);
            // 
            // splitContainerHorizontal
            // 
            this.splitContainerHorizontal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerHorizontal.Location = new System.Drawing.Point(0, 0);
            this.splitContainerHorizontal.Name = "splitContainerHorizontal";
            this.splitContainerHorizontal.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainerHorizontal.Panel1
            // 
            this.splitContainerHorizontal.Panel1.Controls.Add(this.txtScript);
            // 
            // splitContainerHorizontal.Panel2
            // 
            this.splitContainerHorizontal.Panel2.Controls.Add(this.tabLog);
            this.splitContainerHorizontal.Size = new System.Drawing.Size(423, 643);
            this.splitContainerHorizontal.SplitterDistance = 482;
            this.splitContainerHorizontal.TabIndex = 3;
            // 
            // txtScript
            // 
            this.txtScript.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtScript.Location = new System.Drawing.Point(0, 0);
            this.txtScript.Name = "txtScript";
            this.txtScript.Size = new System.Drawing.Size(423, 482);
            this.txtScript.TabIndex = 0;
            this.txtScript.Text = "";
            this.txtScript.WordWrap = false;
            // 
            // tabLog
            // 
            this.tabLog.Controls.Add(this.tabPageLog);
            this.tabLog.Controls.Add(this.tabPageErrors);
            this.tabLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabLog.Location = new System.Drawing.Point(0, 0);
            this.tabLog.Name = "tabLog";
            this.tabLog.SelectedIndex = 0;
            this.tabLog.Size = new System.Drawing.Size(423, 157);
            this.tabLog.TabIndex = 1;
            // 
            // tabPageLog
            // 
            this.tabPageLog.Controls.Add(this.txtLog);
            this.tabPageLog.Location = new System.Drawing.Point(4, 22);
            this.tabPageLog.Name = "tabPageLog";
            this.tabPageLog.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageLog.Size = new System.Drawing.Size(415, 131);
            this.tabPageLog.TabIndex = 0;
            this.tabPageLog.Text = "Log";
            this.tabPageLog.UseVisualStyleBackColor = true;
            // 
            // txtLog
            // 
            this.txtLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtLog.Location = new System.Drawing.Point(3, 3);
            this.txtLog.Name = "txtLog";
            this.txtLog.ReadOnly = true;
            this.txtLog.Size = new System.Drawing.Size(409, 125);
            this.txtLog.TabIndex = 0;
            this.txtLog.Text = "";
            this.txtLog.WordWrap = false;
            // 
            // tabPageErrors
            // 
            this.tabPageErrors.Controls.Add(this.txtErrors);
            this.tabPageErrors.Location = new System.Drawing.Point(4, 22);
            this.tabPageErrors.Name = "tabPageErrors";
            this.tabPageErrors.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageErrors.Size = new System.Drawing.Size(415, 131);
            this.tabPageErrors.TabIndex = 1;
            this.tabPageErrors.Text = "Errors";
            this.tabPageErrors.UseVisualStyleBackColor = true;
            // 
            // txtErrors
            // 
            this.txtErrors.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtErrors.Location = new System.Drawing.Point(3, 3);
            this.txtErrors.Name = "txtErrors";
            this.txtErrors.ReadOnly = true;
            this.txtErrors.Size = new System.Drawing.Size(409, 125);
            this.txtErrors.TabIndex = 0;
            this.txtErrors.Text = "";
            this.txtErrors.WordWrap = false;
            // 
            // splitContainerVertical
            // 
            this.splitContainerVertical.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerVertical.Location = new System.Drawing.Point(0, 24);
            this.splitContainerVertical.Name = "splitContainerVertical";
            // 
            // splitContainerVertical.Panel1
            // 
            this.splitContainerVertical.Panel1.Controls.Add(this.toolVersion);
            this.splitContainerVertical.Panel1.Controls.Add(this.dbTree);
            // 
            // splitContainerVertical.Panel2
            // 
            this.splitContainerVertical.Panel2.Controls.Add(this.splitContainerHorizontal);
            this.splitContainerVertical.Size = new System.Drawing.Size(887, 643);
            this.splitContainerVertical.SplitterDistance = 460;
            this.splitContainerVertical.TabIndex = 4;
            // 
            // toolVersion
            // 
            this.toolVersion.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblFilterStart,
            this.comboFilterStart,
            this.lblFilterEnd,
            this.comboFilterEnd});
            this.toolVersion.Location = new System.Drawing.Point(0, 0);
            this.toolVersion.Name = "toolVersion";
            this.toolVersion.Size = new System.Drawing.Size(460, 25);
            this.toolVersion.TabIndex = 2;
            this.toolVersion.Text = "toolStrip1";
            // 
            // lblFilterStart
            // 
            this.lblFilterStart.Name = "lblFilterStart";
            this.lblFilterStart.Size = new System.Drawing.Size(171, 22);
            this.lblFilterStart.Text = "Filter databases by versions from:";
            // 
            // comboFilterStart
            // 
            this.comboFilterStart.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboFilterStart.Name = "comboFilterStart";
            this.comboFilterStart.Size = new System.Drawing.Size(121, 25);
            this.comboFilterStart.SelectedIndexChanged += new System.EventHandler(this.comboStartVersion_SelectedIndexChanged);
            // 
            // lblFilterEnd
            // 
            this.lblFilterEnd.Name = "lblFilterEnd";
            this.lblFilterEnd.Size = new System.Drawing.Size(21, 22);
            this.lblFilterEnd.Text = "to:";
            // 
            // comboFilterEnd
            // 
            this.comboFilterEnd.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboFilterEnd.Name = "comboFilterEnd";
            this.comboFilterEnd.Size = new System.Drawing.Size(121, 25);
            this.comboFilterEnd.SelectedIndexChanged += new System.EventHandler(this.comboEndVersion_SelectedIndexChanged);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(887, 689);
            this.Controls.Add(this.splitContainerVertical);
            this.Controls.Add(this.status);
            this.Controls.Add(this.mainMenu);
            this.MainMenuStrip = this.mainMenu;
            this.Name = "MainForm";
            this.Text = "QP Database SQL runner";
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.mainMenu.ResumeLayout(false);
            this.mainMenu.PerformLayout();
            this.status.ResumeLayout(false);
            this.status.PerformLayout();
            this.splitContainerHorizontal.Panel1.ResumeLayout(false);
            this.splitContainerHorizontal.Panel2.ResumeLayout(false);
            this.splitContainerHorizontal.ResumeLayout(false);
            this.tabLog.ResumeLayout(false);
            this.tabPageLog.ResumeLayout(false);
            this.tabPageErrors.ResumeLayout(false);
            this.splitContainerVertical.Panel1.ResumeLayout(false);
            this.splitContainerVertical.Panel1.PerformLayout();
            this.splitContainerVertical.Panel2.ResumeLayout(false);
            this.splitContainerVertical.ResumeLayout(false);
            this.toolVersion.ResumeLayout(false);
            this.toolVersion.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MenuStrip mainMenu;
        private System.Windows.Forms.ToolStripMenuItem mnuConnect;
        private System.Windows.Forms.ToolStripMenuItem mnuExecute;
        private System.Windows.Forms.TreeView dbTree;
        private System.Windows.Forms.StatusStrip status;
        private System.Windows.Forms.SplitContainer splitContainerHorizontal;
        private System.Windows.Forms.SplitContainer splitContainerVertical;
        private System.Windows.Forms.ToolStripStatusLabel statusLabel;
        private System.Windows.Forms.ToolStrip toolVersion;
        private System.Windows.Forms.ToolStripLabel lblFilterStart;
        private System.Windows.Forms.ToolStripComboBox comboFilterStart;
        private System.Windows.Forms.ToolStripLabel lblFilterEnd;
        private System.Windows.Forms.ToolStripComboBox comboFilterEnd;
        private System.Windows.Forms.TabControl tabLog;
        private System.Windows.Forms.TabPage tabPageErrors;
        private System.Windows.Forms.TabPage tabPageLog;
        private RichTextBox txtScript;
        private RichTextBox txtErrors;
        private RichTextBox txtLog;
	}
}
