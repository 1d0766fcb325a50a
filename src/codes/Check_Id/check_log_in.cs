/*
 * Loads saved login settings into the second form, looks up an address for the entered email,
 * shows that address, and saves the settings back. The constructor stores both forms;
 * emailcheckfunc takes the executable path from the first form and reads and writes the second
 * form's controls. It returns true only when the email and cell boxes are filled and the shown
 * address is not "0".
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;



namespace cctv7.codes.Check_Id
{
    public class check_log_in
    {
        public Config_Form2 forminstance2;
        public Form1 forminstance1;
        public check_log_in(Form1 form1, Config_Form2 form2)
        {
            forminstance1 = form1;
            forminstance2 = form2;
        }

        public async Task<bool> emailcheckfunc()
        {
            try
            {
                // The config folder is created on first use, so the read and the write below both
                // target an existing directory.
                string configDirectory = $"{forminstance1.executablePathlocal}\\config";

                if (!Directory.Exists(configDirectory))
                {
                    Directory.CreateDirectory(configDirectory);
                }
                // 실행 파일이 위치한 디렉토리에 파일 내용 저장
                string filePath = configDirectory+ "\\config001.cfg";
                // 파일 존재 여부 확인
                if (File.Exists(filePath))
                {
                    // 파일에서 내용 읽기
                    string[] lines = File.ReadAllText(filePath).Split(',');
                    // Saved values fill the form only while the email box is empty, so typed text
                    // wins over the file. Fewer than four fields, or a third or fourth field that
                    // is not a boolean, throws and ends in the outer catch.
                    if ( forminstance2.email_textBox1.Text == "" )
                    { forminstance2.email_textBox1.Text = lines[0]; forminstance2.cell_textBox2.Text = lines[1]?? ""; forminstance2.Auto_whole_conn_checkBox1.Checked = bool.Parse(lines[2]); forminstance2.master_checkBox1.Checked = bool.Parse(lines[3]); }
                }

                // 이메일 텍스트 박스에 텍스트가 있는지 확인
                if (forminstance2.email_textBox1.Text != "")
                {
                    using (HttpClient client = new HttpClient())
                    {
                        string url = $"http://ip-lookup.example/ip/index.php?email={Uri.EscapeDataString(forminstance2.email_textBox1.Text)}&port=8888&side=server";
                        string res = await client.GetStringAsync(url);
                        string text = res.Split(':')[1].Trim();
                        forminstance2.realip_label1.Text = text;
                        bool autocheck =  forminstance2.Auto_whole_conn_checkBox1.Checked;
                        bool mastercheck = forminstance2.master_checkBox1.Checked;
                        // Uses the same comma order that the read above expects.
                        string content = $"{forminstance2.email_textBox1.Text},{forminstance2.cell_textBox2.Text},{autocheck},{mastercheck}";                                               

                        // 파일 저장
                        try
                        {
                            // 파일에 내용 저장
                            File.WriteAllText(filePath, content);

                            // A failed save is only logged and does not change the result.
                            forminstance2.errorlog($"\r\n 파일에 내용이 성공적으로 저장되었습니다: {filePath} \r\n");
                        }
                        catch (System.Exception ex)
                        {
                            // 파일 저장 중 오류 발생 시 처리
                            forminstance2.errorlog($"\r\n 파일 저장 중 오류 발생: {ex.Message} \r\n");
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Network and parse failures return false here.
                forminstance2.errorlog(ex.ToString());
                return false;
            }
            if (forminstance2.email_textBox1.Text != ""
                && forminstance2.cell_textBox2.Text != ""
                && forminstance2.realip_label1.Text != "0")
            {
                return true;
            }
            return false;
        }

    }
}
