/*
 * xUnit tests that drive MainForm through its private controls, reached by reflection, against a
 * StandIn server. xUnit makes a new instance, and so a new server and form, for each test. Every
 * database holds items with n = 1 and 2. Connect answers the connect dialog, Leaves and Tree read
 * the database nodes, and Execute ticks databases, sets the script and clicks Execute. Each test
 * therefore connects first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ValroLix.QPDatabaseSqlRunner.Dialogs;
using Xunit;

namespace ValroLix.QPDatabaseSqlRunner.Tests
{
	public class MainFormTests : IDisposable
	{
		private readonly StandIn server = new StandIn();
		private readonly MainForm form = new MainForm();

		public MainFormTests()
		{
			// Rows are (v, pv) pairs: alpha has ("0.9", 0) and ("1.0", 1), and the expected trees
			// put it under 1.0. nover has no qp_ver table and never appears.
			server.Database("alpha", "0.9", 0, "1.0", 1);
			server.Database("beta", "1.0", 1);
			server.Database("gamma", "2.0", 2);
			server.Database("nover");
		}

		public void Dispose()
		{
			form.Dispose();
			server.Dispose();
		}

		private static T Field<T>(object owner, string name)
		{
			// A wrong name makes GetField return null, and this line then throws
			// NullReferenceException.
			return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		private string Text(string name)
		{
			return Field<RichTextBox>(form, name).Text;
		}

		/// <summary>
		/// Answers the connect dialog as it becomes visible (Mono raises Shown only the first time); the
		/// first connect shows the form, which opens the dialog itself.
		/// </summary>
		private void Connect(string address, string button = "btnOK")
		{
			var dialog = Field<ConnectDialog>(form, "connectDialog");
			bool answered = false;
			EventHandler answer = null;
			// Acts on the first show only, ignoring hides, and unsubscribes itself. Clicking a
			// button whose DialogResult is set closes the dialog.
			answer = delegate
			{
				if (!dialog.Visible)
				{
					return;
				}
				dialog.VisibleChanged -= answer;
				answered = true;
				Field<TextBox>(dialog, "txtServer").Text = address;
				Field<TextBox>(dialog, "txtLogin").Text = "sa";
				Field<Button>(dialog, button).PerformClick();
			};
			dialog.VisibleChanged += answer;
			if (form.Visible)
			{
				Field<ToolStripMenuItem>(form, "mnuConnect").PerformClick();
			}
			else
			{
				form.Show();
				// Pumps messages until the dialog was answered and the form is enabled again, or
				// gives up after 60 seconds without failing.
				for (var until = DateTime.Now.AddSeconds(60); !(answered && form.Enabled) && DateTime.Now < until;)
				{
					Application.DoEvents();
				}
			}
		}

		private IEnumerable<TreeNode> Leaves()
		{
			var tree = Field<TreeView>(form, "dbTree");
			// Nodes[0] is the server node and its first child is Databases. The leaves are the
			// database nodes under each version node.
			return tree.Nodes.Count == 0 ? new TreeNode[0] : tree.Nodes[0].Nodes[0].Nodes.Cast<TreeNode>().SelectMany(version => version.Nodes.Cast<TreeNode>());
		}

		/// <summary>The tree below Databases, as "version:database,database version:...".</summary>
		private string Tree()
		{
			var tree = Field<TreeView>(form, "dbTree");
			return tree.Nodes.Count == 0 ? "" : String.Join(" ", tree.Nodes[0].Nodes[0].Nodes.Cast<TreeNode>().Select(version => version.Text + ":" + String.Join(",", version.Nodes.Cast<TreeNode>().Select(db => db.Text))));
		}

		private void Execute(string script, params string[] databases)
		{
			foreach (var leaf in Leaves())
			{
				leaf.Checked = databases.Contains(leaf.Text);
			}
			Field<RichTextBox>(form, "txtScript").Text = script;
			Field<ToolStripMenuItem>(form, "mnuExecute").PerformClick();
		}

		[Fact]
		public void ShownFormConnectsAndGroupsDatabasesByTheirNewestVersion()
		{
			Connect(server.Address);

			Assert.Equal("1.0:alpha,beta 2.0:gamma", Tree());
			Assert.StartsWith(server.Address + " (SQL Server ", Field<TreeView>(form, "dbTree").Nodes[0].Text);
			// One item per version group: 1.0 and 2.0.
			Assert.Equal(2, Field<ToolStripComboBox>(form, "comboFilterStart").Items.Count);
			Assert.Equal("", Text("txtErrors"));
		}

		[Fact]
		public void CancelChangesNothingAndAFailedConnectShowsItsErrorWithAnEmptyTree()
		{
			Connect(server.Address);
			// Nothing listens on port 1, so this connect would fail had it run. The unchanged tree
			// shows that Cancel skipped it.
			Connect("127.0.0.1,1", "btnCancel");
			Assert.Equal("1.0:alpha,beta 2.0:gamma", Tree());

			Connect("127.0.0.1,1");
			Assert.Equal("", Tree());
			Assert.NotEqual("", Text("txtErrors"));
			Assert.Same(Field<TabPage>(form, "tabPageErrors"), Field<TabControl>(form, "tabLog").SelectedTab);
		}

		[Fact]
		public void FromRestrictsToAndToRebuildsTheTree()
		{
			// Mono's fonts are wider than the designer's, so at 460 pixels the To combo overflows the tool
			// strip and gets no binding context; a user widens the panel, and so does the test.
			Field<SplitContainer>(form, "splitContainerVertical").SplitterDistance = 700;
			Connect(server.Address);
			var from = Field<ToolStripComboBox>(form, "comboFilterStart");
			var to = Field<ToolStripComboBox>(form, "comboFilterEnd");

			// To at its first item, 1.0, keeps only that group. From at 2.0 then leaves To one
			// item.
			to.SelectedIndex = 0;
			Assert.Equal("1.0:alpha,beta", Tree());

			from.SelectedIndex = 1;
			Assert.Single(to.Items);
			to.SelectedIndex = 0;
			Assert.Equal("2.0:gamma", Tree());

			// A two-digit version, one text for two versions and two texts (one quoted) for one version.
			server.Database("delta", "2.0", 10);
			server.Database("epsilon", "2.0 'final'", 2);
			Connect(server.Address);
			Assert.Equal("1.0:alpha,beta 2.0:delta 2.0 'final':epsilon,gamma", Tree());
			from.SelectedIndex = 1;
			Assert.Equal(2, to.Items.Count);
			to.SelectedIndex = 0;
			Assert.Equal("2.0 'final':epsilon,gamma", Tree());
		}

		[Fact]
		public void TickingANodeTicksItsSubtreeAndSelectingShowsItsPath()
		{
			Connect(server.Address);
			var tree = Field<TreeView>(form, "dbTree");
			var databases = tree.Nodes[0].Nodes[0];

			// Ticking Databases ticks every leaf. Unticking the 1.0 node unticks alpha and beta,
			// which leaves gamma.
			databases.Checked = true;
			Assert.All(Leaves(), leaf => Assert.True(leaf.Checked));
			databases.Nodes[0].Checked = false;
			Assert.Equal(new[] { "gamma" }, Leaves().Where(leaf => leaf.Checked).Select(leaf => leaf.Text));

			tree.SelectedNode = databases.Nodes[1].Nodes[0];
			Assert.Equal(tree.Nodes[0].Text + @"\Databases\2.0\gamma", Field<ToolStripStatusLabel>(form, "statusLabel").Text);
		}

		[Fact]
		public void ExecuteRunsTheScriptOnEachTickedDatabase()
		{
			Connect(server.Address);

			// Each ticked database logs 2 rows affected, and its sum goes from 3 to 23. Unticked
			// beta keeps 3.
			Execute("update items set n = n + 10\nGO\nPRINT 'items updated'", "alpha", "gamma");

			Assert.Equal(2, Regex.Matches(Text("txtLog"), "Rows affected: 2").Count);
			Assert.Contains("items updated", Text("txtLog"));
			Assert.Equal(23L, server.Run("select sum(n) from alpha..items"));
			Assert.Equal(3L, server.Run("select sum(n) from beta..items"));
			Assert.Equal(23L, server.Run("select sum(n) from gamma..items"));
		}

		[Fact]
		public void AFailingDatabaseIsRolledBackAndTheRunGoesOn()
		{
			server.Run("create table beta..done (n int)");
			Connect(server.Address);

			// alpha has no done table, so its insert fails and its update is rolled back, keeping
			// the sum at 3. beta's 2 updated rows plus 1 inserted row log as 3.
			Execute("update items set n = n + 10\nGO\ninsert into done values (1)", "alpha", "beta");

			Assert.StartsWith("Database: alpha", Text("txtErrors"));
			Assert.DoesNotContain("beta", Text("txtErrors"));
			Assert.Contains("Rows affected: 3", Text("txtLog"));
			Assert.Equal(3L, server.Run("select sum(n) from alpha..items"));
			Assert.Equal(23L, server.Run("select sum(n) from beta..items"));
		}

		[Fact]
		public void NothingToExecuteWithoutAScriptOrATickedDatabase()
		{
			Connect(server.Address);

			// Both an empty script and no tick only log this message. alpha's unchanged sum shows
			// that nothing ran.
			Execute("", "alpha");
			Assert.Equal("Nothing to execute", Text("txtLog"));

			Execute("update items set n = 0");
			Assert.Equal("Nothing to execute", Text("txtLog"));
			Assert.Equal(3L, server.Run("select sum(n) from alpha..items"));
		}
	}
}
