using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace cctv7.Tests
{
    public class NetworkTests : FormTest
    {
        /// <summary>
        /// Paths resolve in the program's folder, where the form reads and writes its files.
        /// </summary>
        private static string File(string name) => Path.Combine(Ui.Folder, name);

        [Fact]
        public void EmailCheckRegistersTheAddressAndIsRepeatedOnTheNextStart()
        {
            Type("emailtxt", "me@example.com");
            Ui.Raise(form2, "emailcheckbtn_Click");
            Assert.True(Ui.WaitFor(() => Control<TextBox>("realipaddrtxt").Text == "127.0.0.1"));
            Assert.Equal("8888", Ui.Run(() => Control<TextBox>("listeningporttxt").Text));
            // config001 is comma-separated: the address first, five fields in all.
            string[] saved = System.IO.File.ReadAllText(File("config001")).Split(',');
            Assert.Equal("me@example.com", saved[0]);
            Assert.Equal(5, saved.Length);
            Assert.True(Ui.WaitFor(() => Ui.LogText().Contains("netsh advfirewall firewall add rule name=cctv8888 dir=in action=allow protocol=TCP localport=8888")));
            // The forms are stopped so the file can be rewritten and read again by a fresh start.
            Ui.Stop(form1, form2);

            // The last two fields set the form's size, here 1000x700.
            System.IO.File.WriteAllText(File("config001"), "me@example.com,30,40,1000,700");
            var (again1, again2) = Ui.Start();
            Assert.Equal("me@example.com", Ui.Run(() => Ui.Get<TextBox>(again2, "emailtxt").Text));
            Assert.Equal(new System.Drawing.Size(1000, 700), Ui.Run(() => again2.Size));
            Assert.Equal("127.0.0.1", Ui.Run(() => Ui.Get<TextBox>(again2, "realipaddrtxt").Text));
            Ui.Stop(again1, again2);
        }

        [Fact]
        public void BroadcastServerSendsTheBroadcastCamerasPictures()
        {
            Ui.Stop(form1, form2);
            System.IO.File.WriteAllText(File("config001"), "me@example.com,0,0,1430,790");
            // Two cameras, each line ending in a colon; only the first has a last flag of True.
            System.IO.File.WriteAllText(File("cctvset001"), "0,0,rec%share,True,True:\n1,0,rec%share,True,False:\n");
            var (started1, started2) = Ui.Start();
            // The longer timeout covers camera start-up before the server listens.
            Assert.True(Ui.WaitFor(() => Ui.Text(started2).Contains("broadcast server listening on port 8888"), 20));

            byte[] picture = null;
            // The server may have no frame yet. A connection that ends before the length-prefixed
            // picture throws EndOfStreamException and is retried after 30 ms, up to 50 times.
            for (int attempt = 0; attempt < 50 && picture == null; attempt++)
            {
                using (var client = new TcpClient("127.0.0.1", 8888))
                using (var reader = new BinaryReader(client.GetStream()))
                {
                    try
                    {
                        picture = reader.ReadBytes(reader.ReadInt32());
                        // Only the one camera marked broadcast is sent.
                        Assert.Equal(-1, reader.Read());
                    }
                    catch (EndOfStreamException)
                    {
                        System.Threading.Thread.Sleep(30);
                    }
                }
            }
            // The picture is sent as JPEG, which starts with FF D8.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, picture.Take(2));

            Ui.Raise(started2, "HorizonFormtoolStripMenuItem1_Click");
            Assert.True(Ui.WaitFor(() => started2.IsDisposed));
            // Closing the form stops the listener, so a new connection is refused.
            Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", 8888));
            Ui.Run(() => started1.Close());
        }

        [Fact]
        public void HistoryFetchesTheViewerAndStartsItWithTheLocation()
        {
            // The log line holds the viewer's name, then the location as its argument.
            string started = @"cctvviewer.exe rec\%share\" + Environment.NewLine;
            Ui.Set(form2, "currentlocation", @"rec\%share\");
            // The viewer is fetched into the program's folder, whatever the working folder.
            string working = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Path.GetTempPath();
            try
            {
                // Post is used rather than Raise because the handler asks a question and would
                // block until Answer clicks Yes.
                Ui.Post(() => Ui.Call(form2, "historybtn_Click", form2, EventArgs.Empty));
                Ui.Answer("Yes");
                Assert.True(Ui.WaitFor(() => Ui.LogText().Contains(started)));
                Assert.True(System.IO.File.Exists(File("cctvviewer.exe")));
            }
            finally
            {
                Environment.CurrentDirectory = working;
            }
            Assert.Contains("serverDate : " + DateTime.Now.ToString("yyyyMMdd"), Ui.Text(form2));
            Assert.Contains("currentTime : 16010101", Ui.Text(form2));

            // Now the viewer is there and as new as the served one: it starts without a question.
            System.IO.File.WriteAllText(Ui.Log, "");
            Ui.Raise(form2, "historybtn_Click");
            Assert.True(Ui.WaitFor(() => Ui.LogText().Contains(started)));
            System.IO.File.WriteAllText(Ui.Log, "");
            Ui.Set(form2, "currentlocation", @"my rec\");
            Ui.Raise(form2, "openRecodedToolStripMenuItem_Click");
            Assert.True(Ui.WaitFor(() => Ui.LogText().Contains(@"cctvviewer.exe my rec\")));
        }

        [Fact]
        public void AutoLoginAsksForTheAccountAndHandsItToRegistset()
        {
            // CheckLater is used because the checkbox handler asks whether to fetch registset.exe.
            CheckLater("win10autologoncheckbox", true);
            Ui.Answer("Yes");
            Assert.True(Ui.WaitFor(() => System.IO.File.Exists(File("registset.exe"))));
            // The freshly served program starts with no argument.
            Assert.True(Ui.WaitFor(() => Ui.LogText().Split('\n').Contains("registset.exe")));
            // The dialog's boxes come in order: name, then password.
            Ui.Answer("확인", dialog =>
            {
                TextBox[] boxes = dialog.Controls.OfType<TextBox>().ToArray();
                boxes[0].Text = "me";
                boxes[1].Text = "secret";
            });
            // The name and password typed in the dialog are handed on, each value after its own name.
            Assert.True(Ui.WaitFor(() => Ui.LogText().Contains(@"registset.exe localmachine SOFTWARE\Microsoft\Windows NT\CurrentVersion\Winlogon set AutoAdminLogon 1 DefaultUsername me DefaultPassword secret DefaultDomainName " + Environment.MachineName + " WinStationsDisabled 1")));

            // autofix001 holds name, password and a flag. Unchecking writes empty values after the
            // names and deletes the file.
            System.IO.File.WriteAllText(File("autofix001"), "me,secret,False");
            Check("win10autologoncheckbox", false);
            Assert.True(Ui.WaitFor(() => Ui.LogText().Contains("AutoAdminLogon 0 DefaultUsername  DefaultPassword  DefaultDomainName " + Environment.MachineName + " WinStationsDisabled 1")));
            Assert.False(System.IO.File.Exists(File("autofix001")));

            // With autofix001 present, enabling start with Windows reports the existing auto login
            // instead.
            System.IO.File.WriteAllText(File("autofix001"), "me,secret,False");
            Check("startwithwincheckBox2", true);
            Assert.Contains("auto log in already setted. id : me", Ui.Text(form2));
        }

        [Fact]
        public void StartWithWindowsRegistersTheProgram()
        {
            CheckLater("startwithwincheckBox2", true);
            Ui.Answer("Yes");
            Assert.True(Ui.WaitFor(() => System.IO.File.Exists(File("registset.exe"))));
            Ui.Answer("확인");
            Assert.True(Ui.WaitFor(() => Ui.LogText().Contains(@"registset.exe localmachine SOFTWARE\Microsoft\Windows\CurrentVersion\Run set cctvautostart " + File("cctv7"))));
            Check("startwithwincheckBox2", false);
            Assert.True(Ui.WaitFor(() => Ui.LogText().Contains(@"Run del cctvautostart 0")));
        }

        [Fact]
        public void RestoreAutoLoginRunsCctvautologinAndForgetsTheAccount()
        {
            // Declined fetch: the missing program is logged and the account kept.
            System.IO.File.WriteAllText(File("autofix001"), "me,secret,False");
            Ui.Post(() => Ui.Call(form2, "restoreautobtn_Click", form2, EventArgs.Empty));
            Ui.Answer("No");
            Assert.True(Ui.WaitFor(() => Ui.Text(form2).Contains("Exception")));
            Assert.True(System.IO.File.Exists(File("autofix001")));
            System.IO.File.Delete(File("autofix001"));

            // With autofix001 deleted above, this run only fetches the program.
            Ui.Post(() => Ui.Call(form2, "restoreautobtn_Click", form2, EventArgs.Empty));
            Ui.Answer("Yes");
            Assert.True(Ui.WaitFor(() => System.IO.File.Exists(File("cctvautologin.exe"))));

            // Once the account file is present again, the program is run and the file is removed.
            System.IO.File.WriteAllText(File("autofix001"), "me,secret,False");
            Ui.Raise(form2, "restoreautobtn_Click");
            Assert.True(Ui.WaitFor(() => Ui.LogText().Contains("cctvautologin.exe removeprocess removeprocess cctvautostart 2 removeprocess")));
            Assert.False(System.IO.File.Exists(File("autofix001")));
        }

        [Fact]
        public void PortButtonAsksTheFirewallAndAFailedLinkIsLogged()
        {
            Ui.Raise(form2, "button2_Click_1");
            Assert.True(Ui.WaitFor(() => Ui.LogText().Contains("localport=8888")));
            // Mono 6.8 never hands a URL on to xdg-open, so the link's error path runs here.
            Ui.Raise(form2, "corealabel_Click");
            Assert.Contains("웹 브라우저를 열 수 없습니다", Ui.Text(form2));
        }

        [Fact]
        public void ScreenCaptureBlockSwapsItsText()
        {
            Ui.Raise(form2, "blockscreencapturebtn_Click");
            Assert.Equal("EnableScreenCapture", Ui.Run(() => Control<Button>("blockscreencapturebtn").Text));
            Assert.False(Ui.Get<bool>(form2, "capture"));
            Ui.Raise(form2, "blockscreencapturebtn_Click");
            Assert.Equal("disableScreenCapture", Ui.Run(() => Control<Button>("blockscreencapturebtn").Text));
            Assert.DoesNotContain("ScreenCapture failed", Ui.Text(form2));
        }
    }
}
