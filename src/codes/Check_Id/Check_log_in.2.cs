/*
 * Fills empty email and cell fields from a comma-separated config file, asks a remote directory
 * service for the address registered under the email, shows that address, then rewrites the config
 * while keeping the two saved flags. forminstance1 supplies only the executable folder, and
 * forminstance2 supplies the text boxes and the log. The result is true only when email, cell and
 * address are all filled and the address text is not "0". Any exception, including a malformed
 * file or reply, is logged and yields false.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Win32;
using static Microsoft.Win32.Registry;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using static System.Runtime.InteropServices.JavaScript.JSType;


namespace cctv7.codes.Check_Id
{
    public class Check_log_in
    {
        public Form1 forminstance2;
        public Form1 forminstance1;
        public Check_log_in(Form1 form1, Form1 form2)
        {
            forminstance1 = form1;
            forminstance2 = form2;
        }
        public async Task<bool> emailcheckfunc()
        {
            try
            {
                string folderPath = forminstance1.executablePathlocal + "\\config" ;
                if (!Directory.Exists(folderPath)) Directory.CreateDirectory(folderPath);
                string filePath = folderPath + "\\config001.cfg";

                if (File.Exists(filePath) )
                {
                    string fileContent = File.ReadAllText(filePath);
                    string[] values = fileContent.Split(',');
                    // Saved values are copied only when the email box is empty, so a typed email
                    // wins. A file with fewer than two comma-separated parts throws here, and the
                    // outer catch returns false.
                    if (forminstance2.emailtxt.Text == "")
                    {
                        forminstance2.emailtxt.Text = values[0];
                        forminstance2.cellltextBox11.Text = values[1];
                    }
                }

                if (forminstance2.emailtxt.Text != "")
                {
                    string email = forminstance2.emailtxt.Text;
                    using (HttpClient client = new HttpClient())
                    {
                        string apiUrl = "https://ipdirectory.example/ip/index.php?email=" + Uri.EscapeDataString(email) + "&port=8888&side=server";
                        string result = await client.GetStringAsync(apiUrl);
                        string ipString = result.Split(':')[1].Trim();
                        forminstance2.realipaddrtxt.Text = ipString;
                        // The saved choices are kept; a new file starts with both on.
                        string[] saved = File.Exists(filePath) ? File.ReadAllText(filePath).Split(',') : new string[0];
                        // bool.Parse accepts only "True" or "False" in any case; any other text
                        // throws and ends the method with false.
                        bool auto_connect = saved.Length > 2 ? bool.Parse(saved[2]) : true;
                        bool master_connect = saved.Length > 3 ? bool.Parse(saved[3]) : true;
                        // The field order email, cell, auto, master matches indices 0 to 3 read
                        // above and in the next call.
                        string contents = $"{forminstance2.emailtxt.Text},{forminstance2.cellltextBox11.Text},{auto_connect},{master_connect}";

                        try
                        {
                            File.WriteAllText(filePath, contents);
                             forminstance2.errorlog("\r\n 파일에 내용이 성공적으로 저장되었습니다: " + filePath + " \r\n");
                        }
                        catch (Exception ex)
                        {
                            forminstance2.errorlog("\r\n 파일 저장 중 오류 발생: " + ex.Message + " \r\n");
                        }
                    }
                }
            }
            catch (Exception ex) { forminstance2.errorlog(ex.ToString()); return false; }

            // An address of "0" counts as no address found.
            if (forminstance2.emailtxt.Text != "" && forminstance2.cellltextBox11.Text != "" && forminstance2.realipaddrtxt.Text != "0")
            {
                return true;
            }
            else { return false; }
        }
    }



}
