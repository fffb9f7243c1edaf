/*
 * Tests the main window's menus, toolbar and status bar, and the saved toolbar layouts and their
 * clones. Also tests shortcut dispatch through the menu bar, key routing between popup menus, the
 * focus left by a tooltip, and how the command control places near and far commands. ShortcutBar
 * opens the protected shortcut handling to the tests. Private state is set by reflection where no
 * public route exists.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using App.Controls.Commands;
using App.Controls.Common.Persistence;
using App.Designers.Layout;
using App.RecentFiles;
using App.Ui.Controls;
using Xunit;

namespace App.Tests
{
	public class MenuBarTests
	{
		/// <summary>
		/// Exposes ProcessShortcut, applied to the bar's top-level items.
		/// </summary>
		class ShortcutBar : MenuBar
		{
			public bool Press(Shortcut shortcut)
			{
				return ProcessShortcut(shortcut, Items);
			}
		}

		[Fact]
		public void MainWindowBuildsMenusToolbarAndStatusBar()
		{
			// Deleting the saved toolbar file makes the form build the default layout.
			File.Delete(MainForm.ToolbarFile);
			using (MainForm form = new MainForm())
			{
				string[] menus = new string[form.menuBar.Items.Count];
				for (int i = 0; i < menus.Length; i++)
					menus[i] = form.menuBar.Items[i].Text;
				Assert.Equal(new[] { "&File", "&Run", "&Options", "&View", "&Help" }, menus);
				// Grip plus the seven default buttons; with no document open, Run's commands are
				// disabled
				Assert.Equal(8, form.toolbar.Commands.Count);
				// Index 1 is the first button after the grip.
				Assert.Equal("Open Document", ((ButtonCommand)form.toolbar.Commands[1]).Text);
				Assert.True(form.toolbar.Commands[1].Enabled);
				CommandHost file = form.menuBar.Items[0];
				Assert.True(file.Items[file.Items.Count - 1].Enabled);
				// The fifth Run item is disabled while no document is open.
				Assert.False(form.menuBar.Items[1].Items[4].Enabled);
				Assert.True(form.Controls.Contains(form.statusBar));
			}
		}

		[Fact]
		public void ToolbarLayoutSurvivesSaveAndLoad()
		{
			string path = Path.GetTempFileName();
			MainToolbarConfiguration saved = new MainToolbarConfiguration();
			ArrayList layout = (ArrayList)saved.ButtonLayouts[MainToolbarConfiguration.MainToolbar];
			// The first layout entry is a bool. It is set to false and the rest are reversed, so
			// the loaded layout can only match if every position round-trips.
			layout[0] = false;
			layout.Reverse(1, layout.Count - 1);
			saved.Save(path);
			ToolbarConfiguration loaded = ToolbarConfiguration.Load(path);
			File.Delete(path);
			Assert.IsType<MainToolbarConfiguration>(loaded);
			Assert.Equal(layout.ToArray(), ((ArrayList)loaded.ButtonLayouts[MainToolbarConfiguration.MainToolbar]).ToArray());
		}

		[Fact]
		public void UnreadableToolbarFileLoadsAsNull()
		{
			string path = Path.GetTempFileName();
			File.WriteAllText(path, "not soap");
			Assert.Null(ToolbarConfiguration.Load(path));
			File.Delete(path);
			// A missing file also loads as null instead of throwing.
			Assert.Null(ToolbarConfiguration.Load(path));
		}

		[Fact]
		public void CloneAndResetLeaveTheOriginalLayout()
		{
			MainToolbarConfiguration original = new MainToolbarConfiguration();
			// Clearing the copy's list must leave the original's list untouched.
			ToolbarConfiguration copy = (ToolbarConfiguration)original.Clone();
			((ArrayList)copy.ButtonLayouts[MainToolbarConfiguration.MainToolbar]).Clear();
			ArrayList layout = (ArrayList)original.ButtonLayouts[MainToolbarConfiguration.MainToolbar];
			// One leading entry plus two per button after the first: with 7 button names that is 1
			// + 2 × 6 = 13.
			Assert.Equal(1 + 2 * (MainToolbarConfiguration.ButtonNames.Length - 1), layout.Count);
			copy.ResetToDefaults();
			Assert.Equal(layout.ToArray(), ((ArrayList)copy.ButtonLayouts[MainToolbarConfiguration.MainToolbar]).ToArray());
		}

		[Fact]
		public void ShortcutReachesOnlyEnabledItemsAfterTheirUpdate()
		{
			ShortcutBar bar = new ShortcutBar();
			int clicks = 0;
			// A click on the disabled item adds 100, so any such call shows up in the total.
			CommandHost disabled = new CommandHost("&Save", delegate { clicks += 100; }, Shortcut.CtrlS);
			disabled.Enabled = false;
			CommandHost late = new CommandHost("&Open", delegate { clicks++; }, Shortcut.CtrlO);
			late.Enabled = false;
			// Update runs before the shortcut is checked against Enabled, so the Open item becomes
			// reachable only through its handler. The total stays at 1.
			late.Update += delegate { late.Enabled = true; };
			CommandHost file = new CommandHost("&File");
			file.Items.AddRange(new CommandHost[] { disabled, late });
			bar.Items.Add(file);
			Assert.False(bar.Press(Shortcut.CtrlS));
			Assert.True(bar.Press(Shortcut.CtrlO));
			Assert.Equal(1, clicks);
			// The bar is removed as a message filter so it does not stay registered with the
			// application after the test.
			Application.RemoveMessageFilter(bar);
			bar.Dispose();
		}

		[Fact]
		public void AnOpenSubMenuTakesTheKeysBeforeItsParent()
		{
			using (PopupMenu parent = new PopupMenu())
			using (PopupMenu sub = new PopupMenu())
			{
				// Setting the private subMenu field makes the parent believe a submenu is open.
				typeof(PopupMenu).GetField("subMenu", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(parent, sub);
				// 0x100 is WM_KEYDOWN, here for the Escape key.
				Message key = Message.Create(IntPtr.Zero, 0x100, (IntPtr)Keys.Escape, IntPtr.Zero);
				// The parent passes the key on (false) while its submenu is open, and the submenu
				// handles it (true).
				Assert.False(parent.PreFilterMessage(ref key));
				Assert.True(sub.PreFilterMessage(ref key));
			}
		}

		[Fact]
		public void AToolbarTooltipLeavesTheFocusWithTheForm()
		{
			// The toolbar hot-tracks and shows tooltips only while its form has the focus
			using (Form form = new Form())
			using (TooltipPopup tip = new TooltipPopup())
			{
				TextBox box = new TextBox();
				form.Controls.Add(box);
				form.Show();
				box.Focus();
				tip.Text = "Transform";
				tip.ShowAt(new Point(10, 10));
				// Showing the tooltip must not take the focus away from the form's text box.
				Assert.True(form.ContainsFocus);
			}
		}

		[Fact]
		public void LayoutPlacesNearCommandsFromTheStartAndFarOnesAtTheEnd()
		{
			using (CommandControl control = new CommandControl())
			{
				control.Width = 300;
				ButtonCommand near = new ButtonCommand(new Bitmap(16, 16), null, null);
				ButtonCommand hidden = new ButtonCommand(new Bitmap(16, 16), null, null);
				hidden.Visible = false;
				ButtonCommand far = new ButtonCommand(new Bitmap(16, 16), null, null);
				far.Position = Position.Far;
				control.Commands.AddRange(new CommandBase[] { near, hidden, far });
				// The hidden command takes no room, so the computed width covers only the near and
				// far commands plus the border.
				int width = control.CalculateSize().Width;
				Rectangle nearBounds = control.GetCommandBounds(near);
				Rectangle farBounds = control.GetCommandBounds(far);
				Assert.Equal(control.BorderSize.Left, nearBounds.Left);
				Assert.Equal(300 - control.BorderSize.Right, farBounds.Right);
				Assert.Equal(Rectangle.Empty, control.GetCommandBounds(hidden));
				Assert.Equal(nearBounds.Width + farBounds.Width, width - control.BorderSize.Width);
			}
		}
	}
}
