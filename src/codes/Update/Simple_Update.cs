/*
 * Prepares the program's runtime files. checksystemfiles makes an RTSP folder beside the
 * executable, then fetches three file lists from the given server through
 * DownloadFileWithProgress. That method streams each response to disk and drives a progress bar
 * and label stored on the form; initializeProgress creates them, or UpdateUI rebuilds them when
 * they are missing. The bar and label are shared by all downloads and hidden after each completed
 * one. checkMovetoProgramFolder copies the running executable into a coreapp folder under Program
 * Files, launches the copy and ends this process.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.IO;
using System.Net.Http.Json;
using System.Text.Json;
using static System.Runtime.InteropServices.JavaScript.JSType;
using System.Net.NetworkInformation;
using System.Collections.Concurrent;
using System.Net.Sockets;


namespace cctv7.codes.Update
{
    public class Simple_Update
    {
        private Form1 forminstance;
        /// <summary>
        /// Names relative to the executable folder; each is downloaded and overwritten on every
        /// call, whether or not it already exists.
        /// </summary>
        public string[] requiredSystemFiles = new string[] {
  };
        /// <summary>
        /// Names relative to the RTSP folder, downloaded from the server's rtsp subfolder only when
        /// missing.
        /// </summary>
        public string[] requiredFiles = new string[] {
  };
        /// <summary>
        /// Saved into the RTSP folder but fetched from the server's base folder, and started once
        /// downloaded.
        /// </summary>
        public string[] soundsetFiles = new string[] {
  };

        /// <summary>
        /// One client is reused for every download made by this instance.
        /// </summary>
        public HttpClient client = new HttpClient();

        public Simple_Update(Form1 _forminstance)
        {
            forminstance = _forminstance;
        }

        public async Task checksystemfiles(string server)
        {

            System.Diagnostics.Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();
            var currentprpath = Path.GetDirectoryName(currentProcess.MainModule.FileName);

            // Stores the RTSP folder on the form; the later two loops build their target paths
            // from it, so this must run first.
            forminstance.ffmpegPath = currentprpath + "\\RTSP";
            if (!Directory.Exists(forminstance.ffmpegPath))
            {
                Directory.CreateDirectory(forminstance.ffmpegPath);
            }

            // A failed entry is logged and the loop moves on; any partial file it wrote is left in
            // place.
            foreach (var file in requiredSystemFiles)
            {
                var fullPath = Path.Combine(currentprpath ?? "", file);
                try
                {
                    forminstance.errorlog(" downloading.... " + fullPath + " ");
                    string url = "https://" + server + "/data/cctv7/" + file;
                    await DownloadFileWithProgress(url, fullPath);//원격서버파일명, 설치 경로
                }
                catch (Exception ex)
                {
                    forminstance.errorlog(ex.Message);
                }
            }


            foreach (var file in requiredFiles)
            {
                var fullPath = Path.Combine(forminstance.ffmpegPath, file);

                // Existence is the only check, with no size or content test, which is why a failed
                // download deletes its file below.
                if (!File.Exists(fullPath))
                {
                    try
                    {
                        forminstance.errorlog(" downloading.... " + fullPath + " ");

                        string url = "https://" + server + "/data/cctv7/rtsp/" + file;
                       await DownloadFileWithProgress(url, fullPath);
                    }
                    catch (Exception ex)
                    {
                        forminstance.errorlog(ex.Message);
                        // A partial file would be taken as downloaded on the next run.
                        File.Delete(fullPath);
                    }
                }
                else
                {
                    // Hides a bar left over from an earlier download when nothing needs fetching.
                    forminstance.progressBar1.Visible = false;
                    forminstance.progressBar1.Hide();
                    forminstance.progressBarlabel.Visible = false;
                    forminstance.progressBarlabel.Hide();
                }

            }


            foreach (var file in soundsetFiles)
            {
                var fullPath = Path.Combine(forminstance.ffmpegPath, file);

                if (!File.Exists(fullPath))
                {
                    try
                    {
                        forminstance.errorlog(" downloading.... " + fullPath + " ");

                        string url = "https://" + server + "/data/cctv7/" + file;
                        await DownloadFileWithProgress(url, fullPath);

                        if (File.Exists(fullPath))
                        {
                            // Runs only when the file is present after the download. An exception
                            // from starting it is caught by the same handler and deletes the file.
                            System.Diagnostics.Process.Start(@fullPath);
                        }
                    }
                    catch (Exception ex)
                    {
                        forminstance.errorlog(ex.Message);
                        // A partial file would be taken as downloaded on the next run.
                        File.Delete(fullPath);
                    }

                }
            }

        }


        /// <summary>
        /// Reading only the headers first lets the body be streamed in 8192-byte chunks rather than
        /// buffered. A non-success status throws before the destination file is opened.
        /// FileMode.Create truncates any existing file.
        /// </summary>
        public async Task DownloadFileWithProgress(string url, string destinationPath)
        {

            using (var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
            {
                response.EnsureSuccessStatusCode();

                // Without a Content-Length header the size is -1, so no progress is shown, but the
                // file is still written in full.
                var totalBytes = response.Content.Headers.ContentLength ?? -1;
                bool canReportProgress = totalBytes != -1 && forminstance.progressBar1 != null;

                using (var stream = await response.Content.ReadAsStreamAsync())
                using (var fileStream = new FileStream(destinationPath, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    var buffer = new byte[8192];
                    long totalRead = 0;
                    int read;

                    while ((read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        try
                        {
                            await fileStream.WriteAsync(buffer, 0, read);
                            totalRead += read;

                            if (canReportProgress)
                            {
                                // The multiplication is done in long before dividing. For example,
                                // 4096 of 16384 bytes gives 409600 / 16384 = 25 percent.
                                int percent = (int)((totalRead * 100) / totalBytes);
                                UpdateUI(destinationPath, percent, totalRead, totalBytes);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed write ends the download as a failure.
                            forminstance.errorlog(ex.Message); ;
                            // Rethrowing keeps the original exception for the caller, whose catch
                            // logs it and, in the missing-file loops, deletes the partial file.
                            throw;
                        }
                    }

                    // Hides both controls only once the whole stream has been copied; an exception
                    // skips this step.
                    if (forminstance.progressBar1 != null && forminstance.progressBarlabel != null)
                    {
                        forminstance.progressBar1.Visible = false;
                        forminstance.progressBar1.Hide();
                        forminstance.progressBarlabel.Visible = false;
                        forminstance.progressBarlabel.Hide();
                    }
                }
            }
        }



     

        /// <summary>
        /// Creates the controls only when the bar is null. The bar is a quarter of the client width
        /// and 50 high, centred, and the label sits 52 pixels below the bar's top. For a 1200×800
        /// client area, the bar is 300×50 at (450, 375) and the label is at (450, 427). The method
        /// contains no awaits, so it completes synchronously.
        /// </summary>
        public async Task initializeProgress()
        {
            try
            {
                if (forminstance.progressBar1 == null)
                {
                    forminstance.progressBar1 = new ProgressBar();
                    forminstance.progressBar1.Size = new System.Drawing.Size(forminstance.ClientSize.Width / 4, 50); // 너비, 높이 조정
                    forminstance.progressBar1.Location = new System.Drawing.Point((forminstance.ClientSize.Width - forminstance.progressBar1.Width) / 2, (forminstance.ClientSize.Height - forminstance.progressBar1.Height) / 2); forminstance.progressBar1.Name = "forminstance.progressBar1";
                    forminstance.progressBar1.TabIndex = 168;
                    forminstance.progressBar1.Tag = "loaded";
                    forminstance.Controls.Add(forminstance.progressBar1);
                    forminstance.progressBar1.Visible = true;
                    forminstance.progressBar1.Show();
                    forminstance.progressBar1.BringToFront();


                    forminstance.progressBarlabel = new Label();
                    forminstance.progressBarlabel.AutoSize = true;
                    forminstance.progressBarlabel.Location = new System.Drawing.Point((forminstance.ClientSize.Width - forminstance.progressBar1.Width) / 2 , (forminstance.ClientSize.Height - forminstance.progressBar1.Height) / 2+38 + 14);
                    forminstance.progressBarlabel.Name = "forminstance.progressBarlabel";
                    forminstance.progressBarlabel.Size = new System.Drawing.Size(51, 15);
                    forminstance.progressBarlabel.TabIndex = 9;
                    forminstance.progressBarlabel.Text = "wish fps";
                    forminstance.progressBarlabel.Tag = "loaded";
                    forminstance.Controls.Add(forminstance.progressBarlabel);
                    forminstance.progressBarlabel.BringToFront();
                    forminstance.progressBarlabel.Visible = true;
                    forminstance.progressBarlabel.Show();
                }
            }
            catch (Exception ex) { forminstance.errorlog(ex.ToString()); }
        }
        /// <summary>
        /// Called for each chunk while the size is known. When either control is missing, this call
        /// builds a new bar and label instead of showing progress, and the next chunk then updates
        /// them.
        /// </summary>
        public void UpdateUI(string destinationPath, int percent, long totalRead, long totalBytes)
        {
            try
            {
                if (forminstance.progressBar1 != null && forminstance.progressBarlabel != null)
                {
                    forminstance.progressBar1.Visible = true;
                    forminstance.progressBar1.Show();
                    forminstance.progressBarlabel.Visible = true;
                    forminstance.progressBarlabel.Show();

                    forminstance.progressBar1.BringToFront();
                    forminstance.progressBarlabel.BringToFront();

                    // Percent must lie in the bar's range, which is 0 to 100 for a bar built here.
                    forminstance.progressBar1.Value = percent;
                    forminstance.progressBarlabel.Text = $"대상파일: {destinationPath} \r\n 진행률: {percent}% {totalRead}/{totalBytes}";
                }
                else
                {
                    forminstance.progressBar1 = new ProgressBar();
                    forminstance.progressBar1.Size = new System.Drawing.Size(forminstance.ClientSize.Width / 4, 50); // 너비, 높이 조정
                    forminstance.progressBar1.Location = new System.Drawing.Point((forminstance.ClientSize.Width - forminstance.progressBar1.Width) / 2, (forminstance.ClientSize.Height - forminstance.progressBar1.Height) / 2); forminstance.progressBar1.Name = "forminstance.progressBar1";
                    forminstance.progressBar1.TabIndex = 168;
                    forminstance.progressBar1.Tag = "loaded";
                    forminstance.Controls.Add(forminstance.progressBar1);
                    forminstance.progressBar1.Visible = true;
                    forminstance.progressBar1.Show();
                    forminstance.progressBar1.BringToFront();


                    forminstance.progressBarlabel = new Label();
                    forminstance.progressBarlabel.AutoSize = true;
                    forminstance.progressBarlabel.Location = new System.Drawing.Point((forminstance.ClientSize.Width - forminstance.progressBar1.Width) / 2 , (forminstance.ClientSize.Height - forminstance.progressBar1.Height) / 2+38 + 14);
                    forminstance.progressBarlabel.Name = "forminstance.progressBarlabel";
                    forminstance.progressBarlabel.Size = new System.Drawing.Size(51, 15);
                    forminstance.progressBarlabel.TabIndex = 9;
                    forminstance.progressBarlabel.Text = "wish fps";
                    forminstance.progressBarlabel.Tag = "loaded";
                    forminstance.Controls.Add(forminstance.progressBarlabel);
                    forminstance.progressBarlabel.BringToFront();
                    forminstance.progressBarlabel.Visible = true;
                    forminstance.progressBarlabel.Show();
                }
            }
            catch (Exception ex) { forminstance.errorlog(ex.ToString()); }
        }



        /// <summary>
        /// Compares the current folder with Program Files\coreapp, ignoring case. When they differ,
        /// it creates the folder, overwrites any copy there, starts the copy through the shell and
        /// exits. Exceptions from the copy or start are not caught here and reach the caller.
        /// </summary>
        public async Task checkMovetoProgramFolder()
        {
            System.Diagnostics.Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();
            var currentprpath = Path.GetDirectoryName(currentProcess.MainModule.FileName);
            string targetFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "coreapp");
            if (!string.Equals(currentprpath, targetFolder, StringComparison.OrdinalIgnoreCase))
            {
                if (!Directory.Exists(targetFolder))
                {
                    Directory.CreateDirectory(targetFolder);
                }

                string currentExe = currentProcess.MainModule.FileName;
                string targetExe = Path.Combine(targetFolder, Path.GetFileName(currentExe));

                File.Copy(currentExe, targetExe, true);

                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = targetExe,
                    UseShellExecute = true
                });

                // The flag is set before Environment.Exit ends this process with exit code 0.
                forminstance.allowClose = true;
                Environment.Exit(0);
            }
        }

    }
}
