using AForge.Video;
using AForge.Video.DirectShow;
using System.Data;
using System.Diagnostics;
using System.Net.Sockets;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Drawing.Imaging;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using NAudio.Dsp;
using System.Drawing;
using System.Text.RegularExpressions;

namespace cctv7
{
    public partial class Form2 : Form, ILoggable
    {
        private PictureBox GetPictureBoxByName(string name)
        {
            // Searches only direct children of the form, not controls inside containers. Returns
            // null when no PictureBox has that name.
            foreach (Control control in this.Controls)
            {
                if (control is PictureBox pictureBox && control.Name == name)
                    return pictureBox;
            }
            return null;
        }

        private void comboBox3_SelectedIndexChanged(object sender, EventArgs e)
        {
            locationtextBox.Text = comboBox3.SelectedItem.ToString();
        }

        private void TLhourstxt_KeyDown(object sender, KeyEventArgs e)
        {
            //accept enter
            if (e.KeyCode == Keys.Enter)
            {
                if (!int.TryParse(TLhourstxt.Text, out _))
                    TLhourstxt.Text = "0";
                if (!int.TryParse(TLminutestxt.Text, out _))
                    TLminutestxt.Text = "0";
                // Converts to seconds. For example, 2 hours and 30 minutes gives 2 * 3600 + 30 *
                // 60 = 9000. Fields that don't parse are reset to "0" first, so Parse here cannot
                // throw.
                TLAIMCNT = int.Parse(TLhourstxt.Text) * 60 * 60 + int.Parse(TLminutestxt.Text) * 60;
            }
        }

        private void TLminutestxt_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                if (!int.TryParse(TLhourstxt.Text, out _))
                    TLhourstxt.Text = "0";
                if (!int.TryParse(TLminutestxt.Text, out _))
                    TLminutestxt.Text = "0";
                TLAIMCNT = int.Parse(TLhourstxt.Text) * 60 * 60 + int.Parse(TLminutestxt.Text) * 60;
            }
        }

        private void TLstartbtn_Click(object sender, EventArgs e)
        {
            if (TLrunningbool == true)
            {
                TLrunningbool = false;
            }
            else
            {
                TLrunningbool = true;
            }
        }

        private void TLselfolderbtn_Click(object sender, EventArgs e)
        {
            currentlocation = TLfoldertxt.Text;
        }

        private void corealabel_Click(object sender, EventArgs e)
        {
            string url = "http://www.bravito.com/index.php?ct=bankinfo";
            LinkLauncher(url);
        }

        private void LinkLauncher(string url)
        {
            try
            {
                // UseShellExecute lets the URL open in the default browser. Without it, a URL is
                // treated as a file name to execute.
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                UpdateRichTextBox("웹 브라우저를 열 수 없습니다: " + ex.Message);
            }
        }

        private void historybtn_Click(object sender, EventArgs e)
        {
            string filePath = executablePathlocal + "\\cctvviewer.exe";
            string temp = getrootedpath("D", currentlocation);
            String temp2 = System.IO.Path.GetFullPath(temp);

            try
            {
                Upgraderoutine("cctvviewer", true, currentlocation);
            }
            catch (Exception ex)
            {
                richTextBox1.AppendText("upgarde server online yet...");
            }


            try
            {
                // Quoting and escaping keep a location with spaces or a trailing backslash as a
                // single argument.
                Process.Start(filePath, "\"" + EscapeArgument(currentlocation) + "\"");
            }
            catch (Exception ex)
            {
                UpdateRichTextBox("Error starting Form2 process: " + ex.Message);
            }
        }

        private bool Upgraderoutine(string progname, bool helperprogram, string startlocation)
        {
            WebClient wc = new WebClient();
            string result = "";
            try
            {
                string upgraderurl = $"http://www.jaltafen.com/upgrader.php?program={progname}";
                result = wc.DownloadString(upgraderurl);
                byte[] decodedBytes = Convert.FromBase64String(result);
                string decodedText = Encoding.UTF8.GetString(decodedBytes);
                richTextBox1.AppendText("version : " + decodedText + "\r\n");

                // Throws FormatException unless the reply is an eight-digit yyyyMMdd date. The
                // outer catch logs it, and no int comparison or upgrade happens.
                DateTime.ParseExact(decodedText, "yyyyMMdd", null);
                string currentFilePath = executablePathlocal;
                // For a helper, the date is taken from <progname>.exe beside this program.
                // Otherwise the path stays executablePathlocal as it is.
                if (helperprogram == true) currentFilePath = executablePathlocal + "\\" + progname + ".exe";
                FileInfo fileInfo = new FileInfo(currentFilePath);
                String currentdate = fileInfo.CreationTime.ToString("yyyyMMdd");

                richTextBox1.AppendText("System.DateTime.Now :" + System.DateTime.Now.ToString() + "\r\n");
                richTextBox1.AppendText("currentTime : " + currentdate + "\r\n");
                richTextBox1.AppendText("serverDate : " + decodedText + "\r\n");



                // Year, then month, then day as digits makes numeric order match calendar order.
                // An upgrade is offered only when the server date is strictly later than the local
                // creation date.
                if (int.Parse(currentdate) < int.Parse(decodedText))
                {
                    richTextBox1.AppendText("서버파일이 최신입니다. \r\n");
                    // 사용자에게 승인 받기 (Yes/No 버튼이 포함된 메시지 박스)
                    DialogResult answer = MessageBox.Show("서버파일이 최신입니다 업그레이드 하시겠습니까?", "업그레이드 알림",
                                                              MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (answer == DialogResult.Yes)
                    {
                        // The download and file swap run on a thread-pool thread. Upgraderoutine
                        // returns true without waiting for them.
                        Task.Run(() =>
                        {
                            try
                            {
                                upgraderurl = $"http://www.jaltafen.com/upgrader.php?program={progname}&upgrade=upgradenow";
                                result = wc.DownloadString(upgraderurl);
                                byte[] decodedBytes2 = Convert.FromBase64String(result);
                                string ext = Path.GetExtension(currentFilePath);
                                string programpath = currentFilePath.Replace(ext, ".exe");
                                string backuppath = currentFilePath.Replace(ext, "_b.exe");

                                try
                                {
                                    // 대상 파일이 이미 존재할 경우 덮어쓰기
                                    if (File.Exists(backuppath))
                                    {
                                        // File.Move throws if the destination exists, so any
                                        // earlier backup is removed first.
                                        File.Delete(backuppath);
                                    }
                                    // 파일을 지정한 디렉터리로 이동 (경로에서 디렉터리를 변경하는 것이 파일명 변경)
                                    File.Move(programpath, backuppath);
                                    Console.WriteLine("파일 이름이 변경되었습니다.");
                                }
                                catch (IOException ex)
                                {
                                    Console.WriteLine($"파일을 이동하는 중 오류가 발생했습니다: {ex.Message}");
                                }

                                System.IO.File.WriteAllBytes(programpath, decodedBytes2);
                                FileInfo fileInfo2 = new FileInfo(programpath);
                                // Stamps the install time as the creation date that the next
                                // version check compares against. Without it the new file can
                                // inherit the creation time of the file just renamed away.
                                fileInfo2.CreationTime = DateTime.Now;

                                // An empty start location passes no argument at all, rather than
                                // an empty quoted one.
                                Process.Start(programpath, startlocation == "" ? "" : "\"" + EscapeArgument(startlocation) + "\"");
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine("파일 실행 실패: " + ex.Message);
                            }
                            finally
                            {
                                // When the main program upgrades itself, this process always
                                // exits, even if the download or start failed. Helper programs
                                // leave the caller running.
                                if (helperprogram == false)
                                {
                                    Environment.Exit(0);
                                }
                            }
                        });

                    }
                    else
                    {
                        Console.WriteLine("업그레이드를 취소했습니다.");
                    }
                }
            }
            catch (Exception ex)
            {
                richTextBox1.AppendText(ex.ToString());
            }
            wc.Dispose();
            return true;
        }

        private static string EscapeArgument(string value)
        {
            // Doubles each run of backslashes that comes right before a quote or the end of the
            // string, and escapes the quote itself, so Windows command-line parsing gives the
            // value back unchanged inside surrounding quotes. For example, C:\dir\ becomes
            // C:\dir\\ so the closing quote is not swallowed, and a"b becomes a\"b. Backslashes
            // anywhere else stay as they are. Null is treated as empty.
            return Regex.Replace(value ?? "", @"(\\*)(""|$)",
                m => m.Groups[1].Value + m.Groups[1].Value + (m.Groups[2].Value.Length > 0 ? "\\\"" : ""));
        }

        public async void SetAutoLogin(string usernameno, string cctvautostartno, int del)
        {
            var filePath2 = executablePathlocal + "\\autofix001";
            String registsetPath = executablePathlocal + "\\registset.exe";

            Process currentProcess = Process.GetCurrentProcess();
            string exefilename = currentProcess.MainModule.FileName;

            // The registry helper is fetched only when missing. Upgraderoutine catches its own
            // errors, so this try rarely sees one.
            if (!System.IO.File.Exists(registsetPath))
            {
                try
                {
                    Upgraderoutine("registset", true, "");
                }
                catch (Exception ex)
                {
                    UpdateRichTextBox("upgarde server online yet...");
                }
            }

            // del == 2 means undo. It removes the autofix001 marker and clears the selected
            // entries, then returns before the dialog. The "no" arguments pick what is touched:
            // cctvautostartno == "no" acts on the Winlogon auto-logon values, and usernameno ==
            // "no" acts on the Run entry.
            if (del == 2)
            {
                if (System.IO.File.Exists(filePath2))
                    System.IO.File.Delete(filePath2);

                UpdateRichTextBox("luanch terminate auto login process. wait several secconds...");
                try
                {
                    if (cctvautostartno == "no")
                    {
                        // Runs the script with elevated privileges (UAC prompt)
                        ProcessStartInfo psi = new ProcessStartInfo();
                        psi.FileName = registsetPath;
                        // registset.exe takes hive, key path and action, then name/value pairs.
                        // The "runas" verb with shell execute shows a UAC prompt. A refusal
                        // throws, which the catch below logs.
                        psi.Arguments = $"\"localmachine\" \"SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Winlogon\" \"set\" " +
                        $"\"AutoAdminLogon\" \"0\" " +
                        $"\"DefaultUsername\" \"\" " +
                        $"\"DefaultPassword\" \"\" " +
                        $"\"DefaultDomainName\" \"{Environment.MachineName}\" " +
                        $"\"WinStationsDisabled\" \"1\"";
                        psi.Verb = "runas";
                        psi.UseShellExecute = true;
                        Process.Start(psi);
                    }

                    if (usernameno == "no")
                    {
                        // Runs the script with elevated privileges (UAC prompt)
                        ProcessStartInfo psi = new ProcessStartInfo();
                        psi.FileName = registsetPath;
                        psi.Arguments = "\"localmachine\" \"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run\" \"del\" \"cctvautostart\" \"0\"";
                        psi.Verb = "runas";
                        psi.UseShellExecute = true;
                        Process.Start(psi);
                    }
                }
                catch (Exception ex)
                {
                    UpdateRichTextBox(ex.ToString());
                }
                return;
            }


            if (System.IO.File.Exists(filePath2))
            {
                // autofix001 holds "id,pw,errorreboot". Its presence means setup was already done,
                // so nothing is asked again.
                var value2 = System.IO.File.ReadAllText(filePath2).Split(',');
                UpdateRichTextBox($"auto log in already setted. id : {value2[0]} pw : ******** if wrong uncheck and check again.. ");
                return;
            }
            UpdateRichTextBox("luanched setautologin");
            using (Form inputForm = new Form())
            {
                UpdateRichTextBox("using inputform");
                Label usernameLabel = new Label() { Text = "컴 로그인 id:", Location = new System.Drawing.Point(10, 10) };
                TextBox usernameTextBox = new TextBox() { Location = new System.Drawing.Point(140, 10) };
                Label passwordLabel = new Label() { Text = "비밀번호:", Location = new System.Drawing.Point(10, 40) };
                TextBox passwordTextBox = new TextBox() { Location = new System.Drawing.Point(140, 40), PasswordChar = '*' };
                Button okButton = new Button() { Text = "확인", Location = new System.Drawing.Point(10, 70), DialogResult = DialogResult.OK };

                inputForm.Controls.AddRange(new Control[] { usernameLabel, usernameTextBox, passwordLabel, passwordTextBox, okButton });
                inputForm.ClientSize = new System.Drawing.Size(250, 100);
                inputForm.StartPosition = FormStartPosition.CenterScreen;

                // The user name is only replaced by the typed text when usernameno is not "no".
                // The password always comes from the box.
                string username = usernameno, password = "";

                try
                {
                    RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Winlogon");
                    UpdateRichTextBox("regkey open" + key.ToString());

                    if (key != null)
                    {
                        if (key.GetValue("AutoAdminLogon") != null && key.GetValue("DefaultUsername") != null && key.GetValue("DefaultPassword") != null && key.GetValue("DefaultDomainName") != null && key.GetValue("WinStationsDisabled") != null)
                        {
                            UpdateRichTextBox(key.GetValue("AutoAdminLogon").ToString());
                            UpdateRichTextBox(key.GetValue("DefaultUsername").ToString());
                            UpdateRichTextBox("********");
                            UpdateRichTextBox(key.GetValue("DefaultDomainName").ToString());
                            UpdateRichTextBox(key.GetValue("WinStationsDisabled").ToString());
                        }
                        if (key.GetValue("DefaultUsername") != null || !(key.GetValue("DefaultUsername") == ""))
                        {

                            if (inputForm.ShowDialog() == DialogResult.OK)
                            {
                                if (cctvautostartno != "no")
                                    cctvautostartno = "cctvautostart";
                                if (username != "no")
                                {
                                    username = usernameTextBox.Text;
                                }
                                password = passwordTextBox.Text;
                                try
                                {
                                    if (cctvautostartno == "no")
                                    {
                                        // Runs the script with elevated privileges (UAC prompt)
                                        ProcessStartInfo psi = new ProcessStartInfo();
                                        psi.FileName = registsetPath;
                                        psi.Arguments = $"\"localmachine\" \"SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Winlogon\" \"set\" " +
                                        $"\"AutoAdminLogon\" \"1\" " +
                                        $"\"DefaultUsername\" \"{EscapeArgument(username)}\" " +
                                        $"\"DefaultPassword\" \"{EscapeArgument(password)}\" " +
                                        $"\"DefaultDomainName\" \"{Environment.MachineName}\" " +
                                        $"\"WinStationsDisabled\" \"1\"";
                                        psi.Verb = "runas";
                                        psi.UseShellExecute = true;
                                        Process.Start(psi);
                                    }

                                    if (usernameno == "no")
                                    {
                                        // Runs the script with elevated privileges (UAC prompt)
                                        ProcessStartInfo psi = new ProcessStartInfo();
                                        psi.FileName = registsetPath;
                                        // The Run value is the full path of this exe. LoadSettings
                                        // reads it back to locate the folder holding the config
                                        // files.
                                        psi.Arguments = "\"localmachine\" \"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run\" \"set\" \"cctvautostart\" \"" + exefilename + "\"";
                                        psi.Verb = "runas";
                                        psi.UseShellExecute = true;
                                        Process.Start(psi);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    UpdateRichTextBox(ex.ToString());
                                }
                            }
                        }
                        key.Close();
                    }

                }
                catch (Exception ex)
                {
                    UpdateRichTextBox(ex.ToString());
                }

            }
        }

        private async void restoreautobtn_Click(object sender, EventArgs e)
        {
            String autologinPath = executablePathlocal + "\\cctvautologin.exe";

            if (!System.IO.File.Exists(autologinPath))
            {
                try
                {
                    Upgraderoutine("cctvautologin", true, "");
                }
                catch (Exception ex)
                {
                    UpdateRichTextBox("upgarde server online yet...");
                }
            }

            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = autologinPath;
            psi.Arguments = "\"removeprocess\" \"removeprocess\" \"cctvautostart\" \"2\" \"removeprocess\"";
            psi.Verb = "runas";
            psi.UseShellExecute = true;
            try
            {
                Process.Start(psi);
                UpdateRichTextBox("자동 로그인 제거 프로세스를 시작했습니다.");
            }
            catch (Exception ex)
            {
                UpdateRichTextBox(ex.ToString());
                return;
            }
            // Reached only when the removal process started. If the UAC prompt is refused, the
            // return above keeps the marker file.
            string filePath = executablePathlocal + "\\autofix001";
            if (System.IO.File.Exists(filePath))
            {
                try
                {
                    System.IO.File.Delete(filePath);
                }
                catch (Exception ex)
                {
                    UpdateRichTextBox("upgarde server online yet...");
                }
            }
        }

        private async Task emailcheckfunc()
        {
            /////////////load email address/////////////
            var filePath2 = executablePathlocal + "\\config001";
            if (System.IO.File.Exists(filePath2))
            {
                var value = System.IO.File.ReadAllText(filePath2).Split(',');
                emailtxt.Text = value[0];
            }
            // The port request always starts from 8888. The port the reply returns replaces it.
            listeningporttxt.Text = "8888";

            if (emailtxt.Text != "")
            {
                using WebClient wc = new WebClient();
                string result = wc.DownloadString("http://bravito.com/ip/index.php?email=" + Uri.EscapeDataString(emailtxt.Text) + "&port=" + listeningporttxt.Text + "&side=server");
                // The reply is split on ':'. Text after the first colon up to '<' is the address,
                // and after the second colon up to '<' is the port. A reply with fewer than two
                // colons throws IndexOutOfRangeException.
                string ip = result.Split(':')[1].Split('<')[0].Trim();
                realipaddrtxt.Text = ip;
                listeningporttxt.Text = result.Split(':')[2].Split('<')[0].Trim();
                var filePath = executablePathlocal + "\\config001";
                // Rewrites config001 with the same five fields LoadSettings reads, capturing the
                // current window position and size.
                string content = emailtxt.Text + "," + this.Location.X + "," + this.Location.Y + "," + this.Size.Width + "," + this.Size.Height;
                System.IO.File.WriteAllText(filePath, content);
                portpermission(listeningporttxt.Text);
            }
        }
        public async void LoadSettings()
        {
            UpdateRichTextBox("LoadSettings start...");
            Process currentProcess = Process.GetCurrentProcess();
            // Starts from the running module's folder, then switches to the folder of the
            // registered autostart exe when that value is longer than 3 characters. Settings then
            // follow the registered copy.
            executablePathlocal = Path.GetDirectoryName(currentProcess.MainModule.FileName);

            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");
            if (key != null)
            {
                if (key.GetValue("cctvautostart") != null)
                {
                    if (key.GetValue("cctvautostart").ToString().Length > 3)
                    {
                        executablePathlocal = Path.GetDirectoryName(key.GetValue("cctvautostart").ToString());
                        startwithwincheckBox2.Checked = true;
                        UpdateRichTextBox("executablePathlocal : " + executablePathlocal);
                    }

                }
                key.Close();
                key.Dispose();
            }



            UpdateRichTextBox("Process filepath" + executablePathlocal);
            var filePath = executablePathlocal + "\\config001";
            if (System.IO.File.Exists(filePath))
            {
                // config001 is "email,x,y,width,height", as written by emailcheckfunc. int.Parse
                // throws if any field is missing or non-numeric.
                var values = System.IO.File.ReadAllText(filePath).Split(',');
                emailtxt.Text = values[0];
                this.Location = new Point(int.Parse(values[1]), int.Parse(values[2]));
                this.Size = new System.Drawing.Size(int.Parse(values[3]), int.Parse(values[4]));
                await emailcheckfunc();
            }
            else
            {
                UpdateRichTextBox("past window location and email not saved. need email enter and push emailcheck button.");
            }


            var filePath2 = executablePathlocal + "\\cctvset001";
            if (System.IO.File.Exists(filePath2))
            {
                int cnt = 1;
                int serverstartbool = 0;
                // read all content of file into string, then split by colons (':') into string array..
                var value = System.IO.File.ReadAllText(filePath2).Split(':');
                UpdateRichTextBox($"saved cctv Count : {value.Count()}");
                foreach (var cctvvalue in value)
                {
                    var cctvdetail = cctvvalue.Split(',');
                    if (cctvdetail.Count() > 4)
                    {
                        savecctvsettingcheckBox1.Checked = true;
                        await launchcctv(int.Parse(cctvdetail[0]), int.Parse(cctvdetail[1]), cctvdetail[2], bool.Parse(cctvdetail[3]), bool.Parse(cctvdetail[4]));
                        UpdateRichTextBox($"{cnt}'s cctv connection preparing... wait 2 secconds...");
                        cnt += 1;
                        // Waits 2 seconds between devices before starting the next one.
                        await Task.Delay(2000);
                        infoconnection.Checked = false;
                        checksave.Checked = true;
                        if (bool.Parse(cctvdetail[4]))
                            serverstartbool += 1;
                    }

                }
                // The server is started once, after all devices, if at least one record has
                // broadcast set and an email longer than 3 characters is known.
                if (serverstartbool > 0 && emailtxt.Text.Length > 3)
                    serverstartfunction();
            }
            else
            {
                UpdateRichTextBox("auto cctv list not saved.");
            }

            filePath = executablePathlocal + "\\autofix001";
            if (System.IO.File.Exists(filePath))
            {
                var autoed = System.IO.File.ReadAllText(filePath).Split(',');
                var errorreboot = bool.Parse(autoed[2]);
                UpdateRichTextBox($"auto log in setted. id : {autoed[0]} pw : ******** errorreboot : {errorreboot}");
                errorrebootcheckBox1.Checked = errorreboot;
                UpdateRichTextBox($"Auto recovery system initializing...");
            }
            else
            {
                win10autologoncheckbox.Checked = false;
            }
            RegistryKey key2 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Winlogon");
            if (key2 != null)
            {
                // The checkbox is set only when AutoAdminLogon is "1" and both user name and
                // password are non-empty.
                if (key2.GetValue("AutoAdminLogon") != null && key2.GetValue("DefaultUsername") != null && key2.GetValue("DefaultPassword") != null)
                {
                    if (key2.GetValue("AutoAdminLogon").ToString() == "1")
                    {
                        if (key2.GetValue("DefaultUsername").ToString().Length > 0)
                        {
                            if (key2.GetValue("DefaultPassword").ToString().Length > 0)
                            {
                                win10autologoncheckbox.Checked = true;
                            }
                        }
                    }
                }
                key2.Close();
                key2.Dispose();
            }
            // Handlers are attached only after loading, so the Checked values set above from files
            // and the registry don't fire save, delete or registry actions.
            savecctvsettingcheckBox1.CheckedChanged += new EventHandler(savecctvsettingcheckBox1_CheckedChanged);
            win10autologoncheckbox.CheckedChanged += new EventHandler(win10autologoncheckbox_CheckedChanged);
            startwithwincheckBox2.CheckedChanged += new EventHandler(startwithwincheckBox2_CheckedChanged);
        }

        public void PerformReboot()
        {
            var filePath = executablePathlocal + "\\config001";
            string temp = "";
            if (System.IO.File.Exists(filePath))
            {
                filePath = executablePathlocal + "\\autofix001";
                if (System.IO.File.Exists(filePath))
                {
                    filePath = executablePathlocal + "\\cctvset001";
                    if (System.IO.File.Exists(filePath))
                    {
                        // Forced, immediate restart: /f closes applications without prompting. It
                        // runs only when all three setting files exist. Otherwise the first
                        // missing one is logged.
                        Process.Start("shutdown", "/r /f /t 0");
                    }
                    else
                    {
                        temp += "cctv setting not saved. \r\n";
                    }
                }
                else
                {
                    temp += "auto login and start setting not saved. \r\n";
                }
            }
            else
            {
                temp += "window auto location setting not saved. \r\n";
            }
            UpdateRichTextBox(temp);
        }

        private void environmentsave(string rem)
        {
            // Only "remove" deletes. Any other value saves.
            if (rem == "remove")
            {
                var filePath2 = executablePathlocal + "\\cctvset001";
                if (System.IO.File.Exists(filePath2))
                {
                    System.IO.File.Delete(filePath2);
                    UpdateRichTextBox("cctv setting save removed");
                }
                else
                {

                }
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                // Overwrites the whole file with one record per running device state.
                foreach (CustomState currentState in customStateList)
                {
                    sb.AppendLine($"{currentState.deviceindex},{currentState.deviceResolutionIndex},{currentState.location},{currentState.save},{currentState.broadcastbool}:");
                }
                richTextBox1.AppendText(sb.ToString());

                var filePath = executablePathlocal + "\\cctvset001";
                System.IO.File.WriteAllText(filePath, sb.ToString());
            }

        }

        private void enviromentbtn_Click(object sender, EventArgs e)
        {
            environmentsave("save");
        }

        private void difftxt_TextChanged(object sender, EventArgs e)
        {
            if (difftxt.Text == "")
            {
                // Reassigning Text re-enters this handler once with "0". float.Parse follows the
                // current culture's decimal separator.
                difftxt.Text = "0";
            }
            try
            {
                sensevalue = float.Parse(difftxt.Text);
            }
            catch (Exception ex)
            {
                richTextBox1.AppendText(ex.ToString());
                // Falls back to 0.003 when the text is not a number. This also re-enters the
                // handler.
                difftxt.Text = "0.003";
            }
        }

        private void wishfpstxt_TextChanged(object sender, EventArgs e)
        {
            //accept only int number value 1 to 30
            if (!int.TryParse(wishfpstxt.Text, out _))
            {
                // Setting Text here raises TextChanged again. The replacement is already valid, so
                // the second pass changes nothing.
                wishfpstxt.Text = "1";
            }
            if (int.Parse(wishfpstxt.Text) <= 0)
            {
                wishfpstxt.Text = "1";
            }

            if (int.Parse(wishfpstxt.Text) > 30)
            {
                wishfpstxt.Text = "30";
            }

            wishfps = int.Parse(wishfpstxt.Text);
            // For example, 30 fps gives 1000 / 30 = 33 ms, less Elapsedtime. The clamp to 1..30
            // above keeps the divisor non-zero.
            timer1.Interval = (1000 / int.Parse(wishfpstxt.Text)) - Elapsedtime;
        }

        private void wishfpstxt_Click(object sender, EventArgs e)
        {
            wishfpstxt.SelectAll();
        }

        private void blockscreencapturebtn_Click(object sender, EventArgs e)
        {
            if (capture == true)
            {
                DisableScreenCapture();
                capture = false;
                blockscreencapturebtn.Text = "EnableScreenCapture";
            }
            else
            {
                EnableScreenCapture();
                capture = true;
                blockscreencapturebtn.Text = "disableScreenCapture";
            }
        }

        private void sensorcomboBox4_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateRichTextBox(sensorcomboBox4.SelectedIndex.ToString());
        }

        private void rebootbtn_Click(object sender, EventArgs e)
        {
            PerformReboot();
        }

        private void disablebtn_Click(object sender, EventArgs e)
        {
            // Each control flips its own state, so mixed states stay mixed. The sender is a Button
            // and is flipped too, which is why it is re-enabled after the loop.
            foreach (Control childControl in this.Controls)
            {
                if (childControl is Button || childControl is ComboBox || childControl is CheckBox || (childControl is TextBox && !childControl.Equals(sender)))
                {
                    if (childControl.Enabled == true)
                    {
                        childControl.Enabled = false;
                    }
                    else
                    {
                        childControl.Enabled = true;
                    }
                }
            }
            ((Button)sender).Enabled = true;
        }

        public void disablefunction(bool enabled)
        {
            foreach (Control childControl in this.Controls)
            {
                // Unlike the toggle above, this sets every matching control to the same state.
                if (childControl is Button || childControl is ComboBox || childControl is CheckBox || childControl is TextBox)
                {
                    childControl.Enabled = enabled;
                }
            }
        }

        private void savecctvsettingcheckBox1_CheckedChanged(object sender, EventArgs e)
        {
            if (savecctvsettingcheckBox1.Checked)
            {
                environmentsave("save");
            }
            else
            {
                environmentsave("remove");
            }
        }

        private void button2_Click_1(object sender, EventArgs e)
        {
            portpermission("8888");
        }

        private void startwithwincheckBox2_CheckedChanged(object sender, EventArgs e)
        {
            if (startwithwincheckBox2.Checked)
            {
                SetAutoLogin("no", "cctvautostart", 1);
            }
            else
            {
                SetAutoLogin("no", "cctvautostart", 2);
            }
        }

        private void win10autologoncheckbox_CheckedChanged(object sender, EventArgs e)
        {
            if (win10autologoncheckbox.Checked)
            {
                SetAutoLogin("yourname", "no", 1);
            }
            else
            {
                SetAutoLogin("yourname", "no", 2);
            }
        }

        private void errorrebootcheckBox1_CheckedChanged(object sender, EventArgs e)
        {
            string filePath2 = executablePathlocal + "\\autofix001";
            string temp = "";
            if (System.IO.File.Exists(filePath2))
            {
                var value = System.IO.File.ReadAllText(filePath2).Split(',');
                // Keeps the stored id and password and replaces only the third field. bool.Parse
                // in LoadSettings accepts the "True"/"False" text written here.
                temp = $"{value[0]},{value[1]},{errorrebootcheckBox1.Checked}";
            }
            else
            {
                // Placeholders keep the three-field layout so LoadSettings can still read index 2.
                temp = $"id_yet_typed,pw_yet_typed,{errorrebootcheckBox1.Checked}";
            }
            System.IO.File.WriteAllText(filePath2, temp);
        }

        //Cam searching list add into comboBox
        public async Task CamGetList(ComboBox combobox)
        {
            combobox.Items.Clear();
            // Only comboBox1 gets entries. Any other combo box is just cleared.
            if (combobox == comboBox1)
            {
                FilterInfoCollection videoDevices = new FilterInfoCollection(AForge.Video.DirectShow.FilterCategory.VideoInputDevice);
                if (videoDevices.Count == 0)
                {
                    UpdateRichTextBox("No video devices found.");
                    return;
                }
                foreach (FilterInfo device in videoDevices)
                {
                    combobox.Items.Add(device.Name);
                }
            }
        }

        private void CamGetResolution(ComboBox devicecombobox, ComboBox resolutioncombobox)
        {
            if (devicecombobox == comboBox1)
            {
                FilterInfoCollection videoDevices1 = new FilterInfoCollection(AForge.Video.DirectShow.FilterCategory.VideoInputDevice);
                // SelectedIndex is applied to a fresh device enumeration, so it assumes the device
                // order has not changed since the list was filled. Resolution entries keep
                // VideoCapabilities order, and launchcctv receives that index.
                VideoCaptureDevice videoDevice = new VideoCaptureDevice(videoDevices1[devicecombobox.SelectedIndex].MonikerString);
                resolutioncombobox.Items.Clear();
                foreach (VideoCapabilities capability in videoDevice.VideoCapabilities)
                {
                    resolutioncombobox.Items.Add($"{capability.FrameSize.Width}x{capability.FrameSize.Height}");
                }
            }
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboBox1.SelectedIndex >= 0)
            {
                CamGetResolution(comboBox1, comboBox2);
            }
        }

        private async void comboBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboBox1.SelectedIndex >= 0)
            {
                // Only one state per device index. A device already running is not launched again.
                foreach (CustomState state in customStateList)
                {
                    if (state.deviceindex == comboBox1.SelectedIndex)
                    {
                        return;
                    }
                }
                await launchcctv(comboBox1.SelectedIndex, comboBox2.SelectedIndex, locationtextBox.Text, true, broadcasting);
                // Resetting to -1 raises the selection events again. The SelectedIndex >= 0 checks
                // make those passes do nothing.
                comboBox1.SelectedIndex = -1;
                comboBox2.SelectedIndex = -1;
                comboBox1.Items.Clear();
                comboBox2.Items.Clear();
            }
        }
    }
}
