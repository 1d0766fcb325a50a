using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace cctv7.Tests
{
    /// <summary>
    /// Every test starts from a Form2 just opened from Form1, with the settings files deleted
    /// first, so no saved state carries over between tests.
    /// </summary>
    public class SettingsTests : FormTest
    {
        /// <summary>
        /// The settings files live in Ui.Folder, beside the program, and are not read relative to
        /// the working directory.
        /// </summary>
        private static string File(string name) => Path.Combine(Ui.Folder, name);

        [Fact]
        public void TheCameraSetIsSavedAndRemoved()
        {
            Ui.AddCamera(form2, 1, 1);
            Ui.Raise(form2, "enviromentbtn_Click");
            // One camera per line, in the order device index, resolution index, location, save
            // flag, broadcast flag, closed by ':'. Trim drops the line end that follows.
            Assert.Equal(@"1,1,rec\%share\,True,False:", System.IO.File.ReadAllText(File("cctvset001")).Trim());

            // The file is deleted first, so checking the box has to write it again rather than
            // find an old copy.
            System.IO.File.Delete(File("cctvset001"));
            Check("savecctvsettingcheckBox1", true);
            Assert.True(System.IO.File.Exists(File("cctvset001")));
            Check("savecctvsettingcheckBox1", false);
            Assert.False(System.IO.File.Exists(File("cctvset001")));
            Assert.Contains("cctv setting save removed", Ui.Text(form2));
        }

        [Fact]
        public void LayoutIsSavedAndLoadedBack()
        {
            Ui.Raise(form2, "button4_Click");
            // This reads configcontv.txt relative to the working directory, not Ui.Folder.
            Assert.Contains("rebootbtn,", System.IO.File.ReadAllText("configcontv.txt"));
            Point place = Ui.Run(() => Control<Button>("rebootbtn").Location);
            // The button is moved away first, so loading has to put back the saved place.
            Ui.Run(() => Control<Button>("rebootbtn").Location = new Point(5, 5));
            Ui.Raise(form2, "button5_Click");
            Assert.Equal(place, Ui.Run(() => Control<Button>("rebootbtn").Location));
        }

        [Fact]
        public void ErrorRebootFlagKeepsTheSavedIdAndPassword()
        {
            Check("errorrebootcheckBox1", true);
            // With no id or password saved, the file holds placeholder words. Unchecking rewrites
            // only the flag and keeps the saved id and password.
            Assert.Equal("id_yet_typed,pw_yet_typed,True", System.IO.File.ReadAllText(File("autofix001")));
            System.IO.File.WriteAllText(File("autofix001"), "me,secret,True");
            Check("errorrebootcheckBox1", false);
            Assert.Equal("me,secret,False", System.IO.File.ReadAllText(File("autofix001")));
        }

        [Fact]
        public void RebootNeedsAllThreeSettingsFiles()
        {
            // The reboot checks config001, then autofix001, then cctvset001, and reports the first
            // one missing. Empty files count as present, and no shutdown is issued until all three
            // exist.
            Ui.Raise(form2, "rebootbtn_Click");
            Assert.Contains("window auto location setting not saved.", Ui.Text(form2));
            System.IO.File.WriteAllText(File("config001"), "");
            Ui.Raise(form2, "rebootbtn_Click");
            Assert.Contains("auto login and start setting not saved.", Ui.Text(form2));
            System.IO.File.WriteAllText(File("autofix001"), "");
            Ui.Raise(form2, "rebootbtn_Click");
            Assert.Contains("cctv setting not saved.", Ui.Text(form2));
            Assert.DoesNotContain("shutdown", Ui.LogText());

            System.IO.File.WriteAllText(File("cctvset001"), "");
            Ui.Raise(form2, "rebootbtn_Click");
            // The reboot shows up only as the command line written to the stub log.
            Assert.True(Ui.WaitFor(() => Ui.LogText().Contains("shutdown /r /f /t 0")));
        }

        [Fact]
        public void TimeLapsePanelCountsTowardsItsAim()
        {
            // The aim count is in seconds and is recomputed only on Enter. Empty minutes count as
            // 0 and the box is rewritten to "0", so 1 h gives 3600.
            Type("TLhourstxt", "1");
            Type("TLminutestxt", "");
            Ui.Raise(form2, "TLminutestxt_KeyDown", new KeyEventArgs(Keys.Enter));
            Assert.Equal(3600, Ui.Get<int>(form2, "TLAIMCNT"));
            Assert.Equal("0", Ui.Run(() => Control<TextBox>("TLminutestxt").Text));
            Type("TLminutestxt", "2");
            // A key other than Enter leaves the aim unchanged.
            Ui.Raise(form2, "TLhourstxt_KeyDown", new KeyEventArgs(Keys.A));
            Assert.Equal(3600, Ui.Get<int>(form2, "TLAIMCNT"));
            // 1 h 2 min = 3600 + 120 = 3720.
            Ui.Raise(form2, "TLhourstxt_KeyDown", new KeyEventArgs(Keys.Enter));
            Assert.Equal(3720, Ui.Get<int>(form2, "TLAIMCNT"));

            Ui.Raise(form2, "TLstartbtn_Click");
            Ui.Raise(form2, "timer2_Tick");
            Assert.StartsWith("1/3720", Ui.Run(() => Control<Label>("TLlabel5").Text));
            // The second click stops the time lapse, so the tick after it adds nothing and the
            // count stays at 1.
            Ui.Raise(form2, "TLstartbtn_Click");
            Ui.Raise(form2, "timer2_Tick");
            Assert.False(Ui.Get<bool>(form2, "TLrunningbool"));
            Assert.Equal(1, Ui.Get<int>(form2, "TLMOVCNT"));
            // Unreadable hours count as 0, which leaves only the 2 minutes: 120.
            Type("TLhourstxt", "x");
            Ui.Raise(form2, "TLhourstxt_KeyDown", new KeyEventArgs(Keys.Enter));
            Assert.Equal(120, Ui.Get<int>(form2, "TLAIMCNT"));

            Ui.Raise(form2, "TLselfolderbtn_Click");
            Assert.Equal(@"rec\", Ui.Get<string>(form2, "currentlocation"));
        }

        [Fact]
        public void SensitivityAndFrameRateTakeOnlyGoodValues()
        {
            Type("difftxt", "0.5");
            Assert.Equal(0.5f, Ui.Get<float>(form2, "sensevalue"));
            // Empty text gives 0 with no error logged.
            Type("difftxt", "");
            Assert.Equal(0f, Ui.Get<float>(form2, "sensevalue"));
            // Unreadable text logs a FormatException and resets both the box and the value to
            // 0.003.
            Type("difftxt", "much");
            Assert.Equal("0.003", Ui.Run(() => Control<TextBox>("difftxt").Text));
            Assert.Equal(0.003f, Ui.Get<float>(form2, "sensevalue"));
            Assert.Contains("FormatException", Ui.Text(form2));

            // The frame rate is clamped to 1..30, and timer1's interval is 1000 / fps in whole
            // milliseconds: 1000 / 30 = 33.
            Type("wishfpstxt", "50");
            Assert.Equal(30, Ui.Get<int>(form2, "wishfps"));
            Assert.Equal(33, Ui.Run(() => Control<System.Windows.Forms.Timer>("timer1").Interval));
            // 0 is raised to 1, which gives a 1000 ms interval.
            Type("wishfpstxt", "0");
            Assert.Equal(1, Ui.Get<int>(form2, "wishfps"));
            Assert.Equal(1000, Ui.Run(() => Control<System.Windows.Forms.Timer>("timer1").Interval));
            Type("wishfpstxt", "5");
            // Unreadable text ends at 1, not at the 5 typed before it.
            Type("wishfpstxt", "x");
            Assert.Equal(1, Ui.Get<int>(form2, "wishfps"));

            Ui.Raise(form2, "wishfpstxt_Click");
            Assert.Equal(1, Ui.Run(() => Control<TextBox>("wishfpstxt").SelectionLength));
        }

        [Fact]
        public void ChosenFolderBecomesTheLocation()
        {
            Ui.Run(() => Control<ComboBox>("comboBox3").SelectedIndex = 1);
            Assert.Equal(@"rec\", Ui.Run(() => Control<TextBox>("locationtextBox").Text));
        }

        [Fact]
        public void DisableTogglesTheControlsButItself()
        {
            Button disable = Control<Button>("disablebtn");
            // The button itself is passed as sender; Raise would pass the form.
            Ui.Run(() => Ui.Call(form2, "disablebtn_Click", disable, System.EventArgs.Empty));
            Assert.False(Ui.Run(() => Control<TextBox>("emailtxt").Enabled || Control<CheckBox>("sensorcheck").Enabled || Control<ComboBox>("comboBox1").Enabled || Control<Button>("rebootbtn").Enabled));
            // The disable button and labels stay enabled, so the toggle can be undone.
            Assert.True(Ui.Run(() => disable.Enabled && Control<Label>("TLlabel5").Enabled));
            Ui.Run(() => Ui.Call(form2, "disablebtn_Click", disable, System.EventArgs.Empty));
            Assert.True(Ui.Run(() => Control<TextBox>("emailtxt").Enabled && Control<Button>("rebootbtn").Enabled));

            // disablefunction(false) turns off the disable button too, unlike the click.
            Ui.Run(() => form2.disablefunction(false));
            Assert.False(Ui.Run(() => disable.Enabled || Control<TextBox>("emailtxt").Enabled));
            Ui.Run(() => form2.disablefunction(true));
            Assert.True(Ui.Run(() => disable.Enabled));
        }

        [Fact]
        public void RandomNameGivesTheWindowANewTitle()
        {
            // The title stays "cctv7" until randomname is checked. After that, every tick picks a
            // title different from the last.
            Ui.Raise(form2, "timer2_Tick");
            Assert.Equal("cctv7", Ui.Run(() => form2.Text));
            Check("randomname", true);
            Ui.Raise(form2, "timer2_Tick");
            string first = Ui.Run(() => form2.Text);
            Ui.Raise(form2, "timer2_Tick");
            Assert.NotEqual("cctv7", first);
            Assert.NotEqual(first, Ui.Run(() => form2.Text));
        }

        [Fact]
        public void SensorModeChoiceIsLogged()
        {
            Ui.Run(() => Control<ComboBox>("sensorcomboBox4").SelectedIndex = 2);
            // The chosen sensor mode index is logged on its own line.
            Assert.EndsWith("\n2\n", Ui.Text(form2));
        }
    }

    /// <summary>
    /// This class is not a FormTest, because the files and registry values must exist before the
    /// forms start.
    /// </summary>
    public class RestoreTests
    {
        private const string Winlogon = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Winlogon";
        private const string Run = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

        [Fact]
        public void SavedCamerasAndFlagsComeBackOnStart()
        {
            Ui.Clean();
            System.IO.File.WriteAllText(Path.Combine(Ui.Folder, "cctvset001"), "1,1,back%up,False,True:\n");
            System.IO.File.WriteAllText(Path.Combine(Ui.Folder, "autofix001"), "me,secret,True");
            var (form1, form2) = Ui.Start();
            Assert.True(Ui.WaitFor(() => Ui.Get<CheckBox>(form2, "checksave").Checked));
            // The one-line file must give exactly one camera.
            object state = Ui.Run(() => Ui.Get<IList>(form2, "customStateList").Cast<object>().Single());
            Assert.Equal(1, Ui.Get<int>(state, "deviceindex"));
            Assert.Equal(1, Ui.Get<int>(state, "deviceResolutionIndex"));
            // The '%' in the location survives the round trip.
            Assert.Equal("back%up", Ui.Get<string>(state, "location"));
            Assert.False(Ui.Get<bool>(state, "save"));
            Assert.True(Ui.Get<bool>(state, "broadcastbool"));
            Assert.True(Ui.Run(() => Ui.Get<CheckBox>(form2, "savecctvsettingcheckBox1").Checked && Ui.Get<CheckBox>(form2, "errorrebootcheckBox1").Checked));
            // No e-mail is set, so the broadcast server stays off.
            Assert.Null(Ui.Get(form2, "server"));
            Ui.Stop(form1, form2);
        }

        [Fact]
        public void StartWithWindowsAndAutoLoginComeBackFromTheRegistry()
        {
            Ui.Clean();
            // These keys are under LocalMachine, so the test needs rights to write there. The
            // finally block removes the values so auto-logon is not left set.
            using (RegistryKey run = Registry.LocalMachine.CreateSubKey(Run))
            using (RegistryKey winlogon = Registry.LocalMachine.CreateSubKey(Winlogon))
            {
                run.SetValue("cctvautostart", Path.Combine(Ui.Folder, "cctv7.exe"));
                winlogon.SetValue("AutoAdminLogon", "1");
                winlogon.SetValue("DefaultUsername", "me");
                winlogon.SetValue("DefaultPassword", "secret");
                try
                {
                    var (form1, form2) = Ui.Start();
                    Assert.True(Ui.Run(() => Ui.Get<CheckBox>(form2, "startwithwincheckBox2").Checked && Ui.Get<CheckBox>(form2, "win10autologoncheckbox").Checked));
                    // Ui.Folder has its trailing '/' trimmed, so it matches the path text the
                    // program logs.
                    Assert.Contains("executablePathlocal : " + Ui.Folder, Ui.Text(form2));
                    Ui.Stop(form1, form2);
                }
                finally
                {
                    run.DeleteValue("cctvautostart");
                    foreach (string name in new[] { "AutoAdminLogon", "DefaultUsername", "DefaultPassword" })
                        winlogon.DeleteValue(name);
                }
            }
        }
    }
}
