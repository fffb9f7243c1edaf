using System;
using System.Collections;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using App.Controls.Common.Registration;
using App.Core;
using Xunit;

namespace App.Tests
{
	public class LeftoversTests
	{
		static void RunOnUiThread(ThreadStart body)
		{
			Exception error = null;
			Thread thread = new Thread(() => {
				try { body(); }
				catch (Exception e) { error = e; }
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			Assert.True(thread.Join(60000), "the form did not close");
			if (error != null)
				throw new Exception("UI thread failed", error);
		}

		static object Field(object owner, string name)
		{
			return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
		}

		/// <summary>The text of a message box: Mono's box paints it itself and keeps it in a field.</summary>
		static string MessageText(Form box)
		{
			FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
			return text != null ? (string)text.GetValue(box) : box.Text;
		}

		[Fact]
		public void RegisterRefusesTheSerialAndTheRunStaysEvaluation()
		{
			string keyBefore = Security.CurrentKey;
			string reported = null, typed = null;
			bool enabledWhileShort = true, enabledWhenComplete = false;
			RunOnUiThread(() => {
				RegistrationForm form = new RegistrationForm(typeof(Security).Assembly);
				bool clicked = false;
				EventHandler idle = (s, e) => {
					foreach (Form open in new ArrayList(Application.OpenForms)) {
						if (open != form && reported == null) {
							reported = MessageText(open);
							open.Close();
						}
					}
					if (!clicked && form.Visible) {
						clicked = true;
						Button register = (Button)Field(form, "m_RegisterButton");
						TextBox[] boxes = (TextBox[])Field(form, "m_TextBoxes");
						boxes[0].Text = "abcdefg";
						boxes[1].Text = "HIJKLMN";
						boxes[2].Text = "OPQRSTU";
						boxes[3].Text = "VWX";
						enabledWhileShort = register.Enabled;
						boxes[3].Text = "VWXYZ12";
						enabledWhenComplete = register.Enabled;
						typed = boxes[0].Text;
						register.PerformClick();
					}
					else if (reported != null && form.Visible)
						form.Close();
				};
				Application.Idle += idle;
				form.ShowDialog();
				Application.Idle -= idle;
				form.Dispose();
			});
			Assert.False(enabledWhileShort);
			Assert.True(enabledWhenComplete);
			Assert.Equal("ABCDEFG", typed);
			Assert.NotNull(reported);
			Assert.Contains("not accepted", reported);
			Assert.True(LicenseState.IsEvaluation());
			Assert.Equal(keyBefore, Security.CurrentKey);
			Assert.Null(LicenseStore.Key);
		}

		[Fact]
		public void DontShowAgainBoxCannotSetItsHookUnderMono()
		{
			// Mono has no SetWindowsHookEx in user32: Show fails before any box opens
			DontShowAgainMessageBox box = new DontShowAgainMessageBox();
			box.DontShowAgain = true;
			Assert.Throws<EntryPointNotFoundException>(() => box.Show("text", "caption"));
			Assert.Empty(Application.OpenForms);
			Assert.True(box.DontShowAgain);
		}
	}
}
