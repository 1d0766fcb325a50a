namespace cctv7
{
    partial class Form2
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBox2 = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.locationtextBox = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.comboBox3 = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.CCTVLISTCOMBOBOX = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.sensorcomboBox4 = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.motionthresholdtxt = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.updatebackgroundskiptxtbox = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.sensorbasedifftxt = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.difftxt = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.wishfpstxt = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.fpscounttxt = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.settingmillsectxt = new System.Windows.Forms.TextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.emailtxt = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.realipaddrtxt = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.listeningporttxt = new System.Windows.Forms.TextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.addhourtextbox = new System.Windows.Forms.TextBox();
            this.addmintextbox = new System.Windows.Forms.TextBox();
            this.localdelaytextbox = new System.Windows.Forms.TextBox();
            this.label18 = new System.Windows.Forms.Label();
            this.orgfpstxt = new System.Windows.Forms.TextBox();
            this.orgWidth = new System.Windows.Forms.TextBox();
            this.orgHeight = new System.Windows.Forms.TextBox();
            this.label19 = new System.Windows.Forms.Label();
            this.brightness = new System.Windows.Forms.TrackBar();
            this.label20 = new System.Windows.Forms.Label();
            this.contrast = new System.Windows.Forms.TrackBar();
            this.label21 = new System.Windows.Forms.Label();
            this.TLcctvtxt = new System.Windows.Forms.TextBox();
            this.label22 = new System.Windows.Forms.Label();
            this.TLhourstxt = new System.Windows.Forms.TextBox();
            this.TLminutestxt = new System.Windows.Forms.TextBox();
            this.label23 = new System.Windows.Forms.Label();
            this.TLfoldertxt = new System.Windows.Forms.TextBox();
            this.TLstartbtn = new System.Windows.Forms.Button();
            this.TLselfolderbtn = new System.Windows.Forms.Button();
            this.TLlabel5 = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.mainpicwidthtxt = new System.Windows.Forms.TextBox();
            this.mainpicheighttxt = new System.Windows.Forms.TextBox();
            this.mainpicresizebutton4 = new System.Windows.Forms.Button();
            this.settingcheck = new System.Windows.Forms.CheckBox();
            this.sensorcheck = new System.Windows.Forms.CheckBox();
            this.savepicturecheck = new System.Windows.Forms.CheckBox();
            this.addnowdatecheck = new System.Windows.Forms.CheckBox();
            this.reversedatecheckbox = new System.Windows.Forms.CheckBox();
            this.fpssettingcheck = new System.Windows.Forms.CheckBox();
            this.drawfaceCheckbox = new System.Windows.Forms.CheckBox();
            this.devichk = new System.Windows.Forms.CheckBox();
            this.errorrebootcheckBox1 = new System.Windows.Forms.CheckBox();
            this.savecctvsettingcheckBox1 = new System.Windows.Forms.CheckBox();
            this.checksave = new System.Windows.Forms.CheckBox();
            this.infoconnection = new System.Windows.Forms.CheckBox();
            this.randomname = new System.Windows.Forms.CheckBox();
            this.startwithwincheckBox2 = new System.Windows.Forms.CheckBox();
            this.win10autologoncheckbox = new System.Windows.Forms.CheckBox();
            this.emailcheckbtn = new System.Windows.Forms.Button();
            this.enviromentbtn = new System.Windows.Forms.Button();
            this.button4 = new System.Windows.Forms.Button();
            this.button5 = new System.Windows.Forms.Button();
            this.rebootbtn = new System.Windows.Forms.Button();
            this.disablebtn = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.restoreautobtn = new System.Windows.Forms.Button();
            this.historybtn = new System.Windows.Forms.Button();
            this.blockscreencapturebtn = new System.Windows.Forms.Button();
            this.corealabel = new System.Windows.Forms.Label();
            this.pictureBox5 = new System.Windows.Forms.PictureBox();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.resetCameraToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.testbuttonToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cameraDismissToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.boostfpsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.timeLapseSetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.beepSetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveSetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.broadcastToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.locationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openRecodedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.HorizonFormtoolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.boosttimer3 = new System.Windows.Forms.Timer(this.components);
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(1000, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(110, 20);
            this.label1.Text = "camera";
            // 
            // comboBox1
            // 
            this.comboBox1.Location = new System.Drawing.Point(1115, 10);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(120, 23);
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.DropDown += new System.EventHandler(this.comboBox1_DropDown);
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(1000, 40);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(110, 20);
            this.label2.Text = "resolution";
            // 
            // comboBox2
            // 
            this.comboBox2.Location = new System.Drawing.Point(1115, 37);
            this.comboBox2.Name = "comboBox2";
            this.comboBox2.Size = new System.Drawing.Size(120, 23);
            this.comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox2.SelectedIndexChanged += new System.EventHandler(this.comboBox2_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(1000, 67);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(110, 20);
            this.label3.Text = "location";
            // 
            // locationtextBox
            // 
            this.locationtextBox.Location = new System.Drawing.Point(1115, 64);
            this.locationtextBox.Name = "locationtextBox";
            this.locationtextBox.Size = new System.Drawing.Size(120, 23);
            this.locationtextBox.Text = "rec\\%share\\";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(1000, 94);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(110, 20);
            this.label4.Text = "save folders";
            // 
            // comboBox3
            // 
            this.comboBox3.Items.AddRange(new object[] { "rec\\%share\\", "rec\\", "share\\" });
            this.comboBox3.Location = new System.Drawing.Point(1115, 91);
            this.comboBox3.Name = "comboBox3";
            this.comboBox3.Size = new System.Drawing.Size(120, 23);
            this.comboBox3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox3.SelectedIndexChanged += new System.EventHandler(this.comboBox3_SelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(1000, 121);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(110, 20);
            this.label5.Text = "cameras";
            // 
            // CCTVLISTCOMBOBOX
            // 
            this.CCTVLISTCOMBOBOX.Location = new System.Drawing.Point(1115, 118);
            this.CCTVLISTCOMBOBOX.Name = "CCTVLISTCOMBOBOX";
            this.CCTVLISTCOMBOBOX.Size = new System.Drawing.Size(120, 23);
            this.CCTVLISTCOMBOBOX.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(1000, 148);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(110, 20);
            this.label6.Text = "sensor mode";
            // 
            // sensorcomboBox4
            // 
            this.sensorcomboBox4.Items.AddRange(new object[] { "aforge", "diff", "MAE", "affected pixel" });
            this.sensorcomboBox4.Location = new System.Drawing.Point(1115, 145);
            this.sensorcomboBox4.Name = "sensorcomboBox4";
            this.sensorcomboBox4.Size = new System.Drawing.Size(120, 23);
            this.sensorcomboBox4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.sensorcomboBox4.SelectedIndex = 0;
            this.sensorcomboBox4.SelectedIndexChanged += new System.EventHandler(this.sensorcomboBox4_SelectedIndexChanged);
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(1000, 175);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(110, 20);
            this.label7.Text = "motion threshold %";
            // 
            // motionthresholdtxt
            // 
            this.motionthresholdtxt.Location = new System.Drawing.Point(1115, 172);
            this.motionthresholdtxt.Name = "motionthresholdtxt";
            this.motionthresholdtxt.Size = new System.Drawing.Size(120, 23);
            this.motionthresholdtxt.Text = "1";
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(1000, 202);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(110, 20);
            this.label8.Text = "background skip %";
            // 
            // updatebackgroundskiptxtbox
            // 
            this.updatebackgroundskiptxtbox.Location = new System.Drawing.Point(1115, 199);
            this.updatebackgroundskiptxtbox.Name = "updatebackgroundskiptxtbox";
            this.updatebackgroundskiptxtbox.Size = new System.Drawing.Size(120, 23);
            this.updatebackgroundskiptxtbox.Text = "100";
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(1000, 229);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(110, 20);
            this.label9.Text = "diff threshold";
            // 
            // sensorbasedifftxt
            // 
            this.sensorbasedifftxt.Location = new System.Drawing.Point(1115, 226);
            this.sensorbasedifftxt.Name = "sensorbasedifftxt";
            this.sensorbasedifftxt.Size = new System.Drawing.Size(120, 23);
            this.sensorbasedifftxt.Text = "15";
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(1000, 256);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(110, 20);
            this.label10.Text = "sensitivity";
            // 
            // difftxt
            // 
            this.difftxt.Location = new System.Drawing.Point(1115, 253);
            this.difftxt.Name = "difftxt";
            this.difftxt.Size = new System.Drawing.Size(120, 23);
            this.difftxt.Text = "0.003";
            this.difftxt.TextChanged += new System.EventHandler(this.difftxt_TextChanged);
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(1000, 283);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(110, 20);
            this.label11.Text = "wish fps";
            // 
            // wishfpstxt
            // 
            this.wishfpstxt.Location = new System.Drawing.Point(1115, 280);
            this.wishfpstxt.Name = "wishfpstxt";
            this.wishfpstxt.Size = new System.Drawing.Size(120, 23);
            this.wishfpstxt.Text = "10";
            this.wishfpstxt.TextChanged += new System.EventHandler(this.wishfpstxt_TextChanged);
            this.wishfpstxt.Click += new System.EventHandler(this.wishfpstxt_Click);
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(1000, 310);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(110, 20);
            this.label12.Text = "frame limit";
            // 
            // fpscounttxt
            // 
            this.fpscounttxt.Location = new System.Drawing.Point(1115, 307);
            this.fpscounttxt.Name = "fpscounttxt";
            this.fpscounttxt.Size = new System.Drawing.Size(120, 23);
            this.fpscounttxt.Text = "0";
            // 
            // label13
            // 
            this.label13.Location = new System.Drawing.Point(1000, 337);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(110, 20);
            this.label13.Text = "forward ms";
            // 
            // settingmillsectxt
            // 
            this.settingmillsectxt.Location = new System.Drawing.Point(1115, 334);
            this.settingmillsectxt.Name = "settingmillsectxt";
            this.settingmillsectxt.Size = new System.Drawing.Size(120, 23);
            this.settingmillsectxt.Text = "0";
            // 
            // label14
            // 
            this.label14.Location = new System.Drawing.Point(1000, 364);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(110, 20);
            this.label14.Text = "e-mail";
            // 
            // emailtxt
            // 
            this.emailtxt.Location = new System.Drawing.Point(1115, 361);
            this.emailtxt.Name = "emailtxt";
            this.emailtxt.Size = new System.Drawing.Size(120, 23);
            this.emailtxt.Text = "";
            // 
            // label15
            // 
            this.label15.Location = new System.Drawing.Point(1000, 391);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(110, 20);
            this.label15.Text = "ip address";
            // 
            // realipaddrtxt
            // 
            this.realipaddrtxt.Location = new System.Drawing.Point(1115, 388);
            this.realipaddrtxt.Name = "realipaddrtxt";
            this.realipaddrtxt.Size = new System.Drawing.Size(120, 23);
            this.realipaddrtxt.Text = "";
            // 
            // label16
            // 
            this.label16.Location = new System.Drawing.Point(1000, 418);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(110, 20);
            this.label16.Text = "port";
            // 
            // listeningporttxt
            // 
            this.listeningporttxt.Location = new System.Drawing.Point(1115, 415);
            this.listeningporttxt.Name = "listeningporttxt";
            this.listeningporttxt.Size = new System.Drawing.Size(120, 23);
            this.listeningporttxt.Text = "8888";
            // 
            // label17
            // 
            this.label17.Location = new System.Drawing.Point(1000, 445);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(110, 20);
            this.label17.Text = "delay h/m/local";
            // 
            // addhourtextbox
            // 
            this.addhourtextbox.Location = new System.Drawing.Point(1115, 442);
            this.addhourtextbox.Name = "addhourtextbox";
            this.addhourtextbox.Size = new System.Drawing.Size(38, 23);
            this.addhourtextbox.Text = "0";
            // 
            // addmintextbox
            // 
            this.addmintextbox.Location = new System.Drawing.Point(1156, 442);
            this.addmintextbox.Name = "addmintextbox";
            this.addmintextbox.Size = new System.Drawing.Size(38, 23);
            this.addmintextbox.Text = "0";
            // 
            // localdelaytextbox
            // 
            this.localdelaytextbox.Location = new System.Drawing.Point(1197, 442);
            this.localdelaytextbox.Name = "localdelaytextbox";
            this.localdelaytextbox.Size = new System.Drawing.Size(38, 23);
            this.localdelaytextbox.Text = "0";
            // 
            // label18
            // 
            this.label18.Location = new System.Drawing.Point(1000, 472);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(110, 20);
            this.label18.Text = "device fps/w/h";
            // 
            // orgfpstxt
            // 
            this.orgfpstxt.Location = new System.Drawing.Point(1115, 469);
            this.orgfpstxt.Name = "orgfpstxt";
            this.orgfpstxt.Size = new System.Drawing.Size(38, 23);
            this.orgfpstxt.Text = "";
            // 
            // orgWidth
            // 
            this.orgWidth.Location = new System.Drawing.Point(1156, 469);
            this.orgWidth.Name = "orgWidth";
            this.orgWidth.Size = new System.Drawing.Size(38, 23);
            this.orgWidth.Text = "";
            // 
            // orgHeight
            // 
            this.orgHeight.Location = new System.Drawing.Point(1197, 469);
            this.orgHeight.Name = "orgHeight";
            this.orgHeight.Size = new System.Drawing.Size(38, 23);
            this.orgHeight.Text = "";
            // 
            // label19
            // 
            this.label19.Location = new System.Drawing.Point(1000, 499);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(110, 20);
            this.label19.Text = "brightness";
            // 
            // brightness
            // 
            this.brightness.AutoSize = false;
            this.brightness.Location = new System.Drawing.Point(1115, 496);
            this.brightness.Name = "brightness";
            this.brightness.Size = new System.Drawing.Size(120, 30);
            this.brightness.Minimum = -100;
            this.brightness.Maximum = 100;
            this.brightness.TickStyle = System.Windows.Forms.TickStyle.None;
            // 
            // label20
            // 
            this.label20.Location = new System.Drawing.Point(1000, 534);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(110, 20);
            this.label20.Text = "contrast";
            // 
            // contrast
            // 
            this.contrast.AutoSize = false;
            this.contrast.Location = new System.Drawing.Point(1115, 531);
            this.contrast.Name = "contrast";
            this.contrast.Size = new System.Drawing.Size(120, 30);
            this.contrast.Minimum = -100;
            this.contrast.Maximum = 100;
            this.contrast.TickStyle = System.Windows.Forms.TickStyle.None;
            // 
            // label21
            // 
            this.label21.Location = new System.Drawing.Point(1000, 569);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(110, 20);
            this.label21.Text = "time-lapse camera";
            // 
            // TLcctvtxt
            // 
            this.TLcctvtxt.Location = new System.Drawing.Point(1115, 566);
            this.TLcctvtxt.Name = "TLcctvtxt";
            this.TLcctvtxt.Size = new System.Drawing.Size(120, 23);
            this.TLcctvtxt.Text = "";
            // 
            // label22
            // 
            this.label22.Location = new System.Drawing.Point(1000, 596);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(110, 20);
            this.label22.Text = "time-lapse h/m";
            // 
            // TLhourstxt
            // 
            this.TLhourstxt.Location = new System.Drawing.Point(1115, 593);
            this.TLhourstxt.Name = "TLhourstxt";
            this.TLhourstxt.Size = new System.Drawing.Size(58, 23);
            this.TLhourstxt.Text = "0";
            this.TLhourstxt.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TLhourstxt_KeyDown);
            // 
            // TLminutestxt
            // 
            this.TLminutestxt.Location = new System.Drawing.Point(1177, 593);
            this.TLminutestxt.Name = "TLminutestxt";
            this.TLminutestxt.Size = new System.Drawing.Size(58, 23);
            this.TLminutestxt.Text = "0";
            this.TLminutestxt.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TLminutestxt_KeyDown);
            // 
            // label23
            // 
            this.label23.Location = new System.Drawing.Point(1000, 623);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(110, 20);
            this.label23.Text = "time-lapse folder";
            // 
            // TLfoldertxt
            // 
            this.TLfoldertxt.Location = new System.Drawing.Point(1115, 620);
            this.TLfoldertxt.Name = "TLfoldertxt";
            this.TLfoldertxt.Size = new System.Drawing.Size(120, 23);
            this.TLfoldertxt.Text = "rec\\";
            // 
            // TLstartbtn
            // 
            this.TLstartbtn.Location = new System.Drawing.Point(1000, 647);
            this.TLstartbtn.Name = "TLstartbtn";
            this.TLstartbtn.Size = new System.Drawing.Size(115, 23);
            this.TLstartbtn.Text = "time-lapse start";
            this.TLstartbtn.Click += new System.EventHandler(this.TLstartbtn_Click);
            // 
            // TLselfolderbtn
            // 
            this.TLselfolderbtn.Location = new System.Drawing.Point(1120, 647);
            this.TLselfolderbtn.Name = "TLselfolderbtn";
            this.TLselfolderbtn.Size = new System.Drawing.Size(115, 23);
            this.TLselfolderbtn.Text = "time-lapse folder";
            this.TLselfolderbtn.Click += new System.EventHandler(this.TLselfolderbtn_Click);
            // 
            // TLlabel5
            // 
            this.TLlabel5.Location = new System.Drawing.Point(1000, 677);
            this.TLlabel5.Name = "TLlabel5";
            this.TLlabel5.Size = new System.Drawing.Size(115, 20);
            this.TLlabel5.Text = "0/0";
            // 
            // label24
            // 
            this.label24.Location = new System.Drawing.Point(1000, 704);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(110, 20);
            this.label24.Text = "main picture w/h";
            // 
            // mainpicwidthtxt
            // 
            this.mainpicwidthtxt.Location = new System.Drawing.Point(1115, 701);
            this.mainpicwidthtxt.Name = "mainpicwidthtxt";
            this.mainpicwidthtxt.Size = new System.Drawing.Size(58, 23);
            this.mainpicwidthtxt.Text = "320";
            // 
            // mainpicheighttxt
            // 
            this.mainpicheighttxt.Location = new System.Drawing.Point(1177, 701);
            this.mainpicheighttxt.Name = "mainpicheighttxt";
            this.mainpicheighttxt.Size = new System.Drawing.Size(58, 23);
            this.mainpicheighttxt.Text = "240";
            // 
            // mainpicresizebutton4
            // 
            this.mainpicresizebutton4.Location = new System.Drawing.Point(1000, 728);
            this.mainpicresizebutton4.Name = "mainpicresizebutton4";
            this.mainpicresizebutton4.Size = new System.Drawing.Size(235, 23);
            this.mainpicresizebutton4.Text = "main picture size";
            this.mainpicresizebutton4.Click += new System.EventHandler(this.mainpicresizebutton4_Click);
            // 
            // settingcheck
            // 
            this.settingcheck.Location = new System.Drawing.Point(1240, 10);
            this.settingcheck.Name = "settingcheck";
            this.settingcheck.Size = new System.Drawing.Size(180, 23);
            this.settingcheck.Text = "setting";
            // 
            // sensorcheck
            // 
            this.sensorcheck.Location = new System.Drawing.Point(1240, 35);
            this.sensorcheck.Name = "sensorcheck";
            this.sensorcheck.Size = new System.Drawing.Size(180, 23);
            this.sensorcheck.Text = "sensor";
            // 
            // savepicturecheck
            // 
            this.savepicturecheck.Location = new System.Drawing.Point(1240, 60);
            this.savepicturecheck.Name = "savepicturecheck";
            this.savepicturecheck.Size = new System.Drawing.Size(180, 23);
            this.savepicturecheck.Text = "save picture";
            // 
            // addnowdatecheck
            // 
            this.addnowdatecheck.Location = new System.Drawing.Point(1240, 85);
            this.addnowdatecheck.Name = "addnowdatecheck";
            this.addnowdatecheck.Size = new System.Drawing.Size(180, 23);
            this.addnowdatecheck.Text = "add date";
            // 
            // reversedatecheckbox
            // 
            this.reversedatecheckbox.Location = new System.Drawing.Point(1240, 110);
            this.reversedatecheckbox.Name = "reversedatecheckbox";
            this.reversedatecheckbox.Size = new System.Drawing.Size(180, 23);
            this.reversedatecheckbox.Text = "date first";
            // 
            // fpssettingcheck
            // 
            this.fpssettingcheck.Location = new System.Drawing.Point(1240, 135);
            this.fpssettingcheck.Name = "fpssettingcheck";
            this.fpssettingcheck.Size = new System.Drawing.Size(180, 23);
            this.fpssettingcheck.Text = "frame limit";
            // 
            // drawfaceCheckbox
            // 
            this.drawfaceCheckbox.Location = new System.Drawing.Point(1240, 160);
            this.drawfaceCheckbox.Name = "drawfaceCheckbox";
            this.drawfaceCheckbox.Size = new System.Drawing.Size(180, 23);
            this.drawfaceCheckbox.Text = "draw faces";
            // 
            // devichk
            // 
            this.devichk.Location = new System.Drawing.Point(1240, 185);
            this.devichk.Name = "devichk";
            this.devichk.Size = new System.Drawing.Size(180, 23);
            this.devichk.Text = "auto recovery";
            // 
            // errorrebootcheckBox1
            // 
            this.errorrebootcheckBox1.Location = new System.Drawing.Point(1240, 210);
            this.errorrebootcheckBox1.Name = "errorrebootcheckBox1";
            this.errorrebootcheckBox1.Size = new System.Drawing.Size(180, 23);
            this.errorrebootcheckBox1.Text = "reboot on error";
            this.errorrebootcheckBox1.CheckedChanged += new System.EventHandler(this.errorrebootcheckBox1_CheckedChanged);
            // 
            // savecctvsettingcheckBox1
            // 
            this.savecctvsettingcheckBox1.Location = new System.Drawing.Point(1240, 235);
            this.savecctvsettingcheckBox1.Name = "savecctvsettingcheckBox1";
            this.savecctvsettingcheckBox1.Size = new System.Drawing.Size(180, 23);
            this.savecctvsettingcheckBox1.Text = "save cctv set";
            // 
            // checksave
            // 
            this.checksave.Location = new System.Drawing.Point(1240, 260);
            this.checksave.Name = "checksave";
            this.checksave.Size = new System.Drawing.Size(180, 23);
            this.checksave.Text = "cctv set saved";
            // 
            // infoconnection
            // 
            this.infoconnection.Location = new System.Drawing.Point(1240, 285);
            this.infoconnection.Name = "infoconnection";
            this.infoconnection.Size = new System.Drawing.Size(180, 23);
            this.infoconnection.Text = "info connection";
            // 
            // randomname
            // 
            this.randomname.Location = new System.Drawing.Point(1240, 310);
            this.randomname.Name = "randomname";
            this.randomname.Size = new System.Drawing.Size(180, 23);
            this.randomname.Text = "random title";
            // 
            // startwithwincheckBox2
            // 
            this.startwithwincheckBox2.Location = new System.Drawing.Point(1240, 335);
            this.startwithwincheckBox2.Name = "startwithwincheckBox2";
            this.startwithwincheckBox2.Size = new System.Drawing.Size(180, 23);
            this.startwithwincheckBox2.Text = "start with windows";
            // 
            // win10autologoncheckbox
            // 
            this.win10autologoncheckbox.Location = new System.Drawing.Point(1240, 360);
            this.win10autologoncheckbox.Name = "win10autologoncheckbox";
            this.win10autologoncheckbox.Size = new System.Drawing.Size(180, 23);
            this.win10autologoncheckbox.Text = "auto login";
            // 
            // emailcheckbtn
            // 
            this.emailcheckbtn.Location = new System.Drawing.Point(1240, 385);
            this.emailcheckbtn.Name = "emailcheckbtn";
            this.emailcheckbtn.Size = new System.Drawing.Size(180, 23);
            this.emailcheckbtn.Text = "email check";
            this.emailcheckbtn.Click += new System.EventHandler(this.emailcheckbtn_Click);
            // 
            // enviromentbtn
            // 
            this.enviromentbtn.Location = new System.Drawing.Point(1240, 412);
            this.enviromentbtn.Name = "enviromentbtn";
            this.enviromentbtn.Size = new System.Drawing.Size(180, 23);
            this.enviromentbtn.Text = "save environment";
            this.enviromentbtn.Click += new System.EventHandler(this.enviromentbtn_Click);
            // 
            // button4
            // 
            this.button4.Location = new System.Drawing.Point(1240, 439);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(180, 23);
            this.button4.Text = "save layout";
            this.button4.Click += new System.EventHandler(this.button4_Click);
            // 
            // button5
            // 
            this.button5.Location = new System.Drawing.Point(1240, 466);
            this.button5.Name = "button5";
            this.button5.Size = new System.Drawing.Size(180, 23);
            this.button5.Text = "load layout";
            this.button5.Click += new System.EventHandler(this.button5_Click);
            // 
            // rebootbtn
            // 
            this.rebootbtn.Location = new System.Drawing.Point(1240, 493);
            this.rebootbtn.Name = "rebootbtn";
            this.rebootbtn.Size = new System.Drawing.Size(180, 23);
            this.rebootbtn.Text = "reboot";
            this.rebootbtn.Click += new System.EventHandler(this.rebootbtn_Click);
            // 
            // disablebtn
            // 
            this.disablebtn.Location = new System.Drawing.Point(1240, 520);
            this.disablebtn.Name = "disablebtn";
            this.disablebtn.Size = new System.Drawing.Size(180, 23);
            this.disablebtn.Text = "disable";
            this.disablebtn.Click += new System.EventHandler(this.disablebtn_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(1240, 547);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(180, 23);
            this.button2.Text = "open port 8888";
            this.button2.Click += new System.EventHandler(this.button2_Click_1);
            // 
            // restoreautobtn
            // 
            this.restoreautobtn.Location = new System.Drawing.Point(1240, 574);
            this.restoreautobtn.Name = "restoreautobtn";
            this.restoreautobtn.Size = new System.Drawing.Size(180, 23);
            this.restoreautobtn.Text = "restore auto login";
            this.restoreautobtn.Click += new System.EventHandler(this.restoreautobtn_Click);
            // 
            // historybtn
            // 
            this.historybtn.Location = new System.Drawing.Point(1240, 601);
            this.historybtn.Name = "historybtn";
            this.historybtn.Size = new System.Drawing.Size(180, 23);
            this.historybtn.Text = "history";
            this.historybtn.Click += new System.EventHandler(this.historybtn_Click);
            // 
            // blockscreencapturebtn
            // 
            this.blockscreencapturebtn.Location = new System.Drawing.Point(1240, 628);
            this.blockscreencapturebtn.Name = "blockscreencapturebtn";
            this.blockscreencapturebtn.Size = new System.Drawing.Size(180, 23);
            this.blockscreencapturebtn.Text = "blockscreencapture";
            this.blockscreencapturebtn.Click += new System.EventHandler(this.blockscreencapturebtn_Click);
            // 
            // corealabel
            // 
            this.corealabel.Location = new System.Drawing.Point(1240, 658);
            this.corealabel.Name = "corealabel";
            this.corealabel.Size = new System.Drawing.Size(180, 20);
            this.corealabel.Text = "bravito.com";
            this.corealabel.Click += new System.EventHandler(this.corealabel_Click);
            // 
            // pictureBox5
            // 
            this.pictureBox5.Location = new System.Drawing.Point(1240, 682);
            this.pictureBox5.Name = "pictureBox5";
            this.pictureBox5.Size = new System.Drawing.Size(160, 120);
            this.pictureBox5.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox5.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            // 
            // richTextBox1
            // 
            this.richTextBox1.Location = new System.Drawing.Point(10, 510);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Size = new System.Drawing.Size(980, 270);
            this.richTextBox1.Text = "";
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.resetCameraToolStripMenuItem,
            this.testbuttonToolStripMenuItem,
            this.cameraDismissToolStripMenuItem,
            this.boostfpsToolStripMenuItem,
            this.timeLapseSetToolStripMenuItem,
            this.beepSetToolStripMenuItem,
            this.saveSetToolStripMenuItem,
            this.broadcastToolStripMenuItem,
            this.locationToolStripMenuItem,
            this.openRecodedToolStripMenuItem,
            this.HorizonFormtoolStripMenuItem1});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            // 
            // resetCameraToolStripMenuItem
            // 
            this.resetCameraToolStripMenuItem.Name = "resetCameraToolStripMenuItem";
            this.resetCameraToolStripMenuItem.Text = "reset camera";
            this.resetCameraToolStripMenuItem.Click += new System.EventHandler(this.resetCameraToolStripMenuItem_Click);
            // 
            // testbuttonToolStripMenuItem
            // 
            this.testbuttonToolStripMenuItem.Name = "testbuttonToolStripMenuItem";
            this.testbuttonToolStripMenuItem.Text = "test";
            this.testbuttonToolStripMenuItem.Click += new System.EventHandler(this.testbuttonToolStripMenuItem_Click);
            // 
            // cameraDismissToolStripMenuItem
            // 
            this.cameraDismissToolStripMenuItem.Name = "cameraDismissToolStripMenuItem";
            this.cameraDismissToolStripMenuItem.Text = "camera dismiss";
            this.cameraDismissToolStripMenuItem.Click += new System.EventHandler(this.cameraDismissToolStripMenuItem_Click);
            // 
            // boostfpsToolStripMenuItem
            // 
            this.boostfpsToolStripMenuItem.Name = "boostfpsToolStripMenuItem";
            this.boostfpsToolStripMenuItem.Text = "boost fps";
            this.boostfpsToolStripMenuItem.Click += new System.EventHandler(this.boostfpsToolStripMenuItem_Click);
            // 
            // timeLapseSetToolStripMenuItem
            // 
            this.timeLapseSetToolStripMenuItem.Name = "timeLapseSetToolStripMenuItem";
            this.timeLapseSetToolStripMenuItem.Text = "time-lapse set";
            this.timeLapseSetToolStripMenuItem.Click += new System.EventHandler(this.timeLapseSetToolStripMenuItem_Click);
            // 
            // beepSetToolStripMenuItem
            // 
            this.beepSetToolStripMenuItem.Name = "beepSetToolStripMenuItem";
            this.beepSetToolStripMenuItem.Text = "beep set";
            this.beepSetToolStripMenuItem.Click += new System.EventHandler(this.beepSetToolStripMenuItem_Click);
            // 
            // saveSetToolStripMenuItem
            // 
            this.saveSetToolStripMenuItem.Name = "saveSetToolStripMenuItem";
            this.saveSetToolStripMenuItem.Text = "save set";
            this.saveSetToolStripMenuItem.Click += new System.EventHandler(this.saveSetToolStripMenuItem_Click);
            // 
            // broadcastToolStripMenuItem
            // 
            this.broadcastToolStripMenuItem.Name = "broadcastToolStripMenuItem";
            this.broadcastToolStripMenuItem.Text = "broadcast";
            this.broadcastToolStripMenuItem.Click += new System.EventHandler(this.broadcastToolStripMenuItem_Click);
            // 
            // locationToolStripMenuItem
            // 
            this.locationToolStripMenuItem.Name = "locationToolStripMenuItem";
            this.locationToolStripMenuItem.Text = "location set";
            this.locationToolStripMenuItem.Click += new System.EventHandler(this.locationToolStripMenuItem_Click);
            // 
            // openRecodedToolStripMenuItem
            // 
            this.openRecodedToolStripMenuItem.Name = "openRecodedToolStripMenuItem";
            this.openRecodedToolStripMenuItem.Text = "open recorded";
            this.openRecodedToolStripMenuItem.Click += new System.EventHandler(this.openRecodedToolStripMenuItem_Click);
            // 
            // HorizonFormtoolStripMenuItem1
            // 
            this.HorizonFormtoolStripMenuItem1.Name = "HorizonFormtoolStripMenuItem1";
            this.HorizonFormtoolStripMenuItem1.Text = "HorizonForm";
            this.HorizonFormtoolStripMenuItem1.Click += new System.EventHandler(this.HorizonFormtoolStripMenuItem1_Click);
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 100;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // timer2
            // 
            this.timer2.Enabled = true;
            this.timer2.Interval = 1000;
            this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
            // 
            // boosttimer3
            // 
            this.boosttimer3.Tick += new System.EventHandler(this.boosttimer3_Tick);
            // 
            // Form2
            // 
            this.ClientSize = new System.Drawing.Size(1430, 790);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.comboBox2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.locationtextBox);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.comboBox3);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.CCTVLISTCOMBOBOX);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.sensorcomboBox4);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.motionthresholdtxt);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.updatebackgroundskiptxtbox);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.sensorbasedifftxt);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.difftxt);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.wishfpstxt);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.fpscounttxt);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.settingmillsectxt);
            this.Controls.Add(this.label14);
            this.Controls.Add(this.emailtxt);
            this.Controls.Add(this.label15);
            this.Controls.Add(this.realipaddrtxt);
            this.Controls.Add(this.label16);
            this.Controls.Add(this.listeningporttxt);
            this.Controls.Add(this.label17);
            this.Controls.Add(this.addhourtextbox);
            this.Controls.Add(this.addmintextbox);
            this.Controls.Add(this.localdelaytextbox);
            this.Controls.Add(this.label18);
            this.Controls.Add(this.orgfpstxt);
            this.Controls.Add(this.orgWidth);
            this.Controls.Add(this.orgHeight);
            this.Controls.Add(this.label19);
            this.Controls.Add(this.brightness);
            this.Controls.Add(this.label20);
            this.Controls.Add(this.contrast);
            this.Controls.Add(this.label21);
            this.Controls.Add(this.TLcctvtxt);
            this.Controls.Add(this.label22);
            this.Controls.Add(this.TLhourstxt);
            this.Controls.Add(this.TLminutestxt);
            this.Controls.Add(this.label23);
            this.Controls.Add(this.TLfoldertxt);
            this.Controls.Add(this.TLstartbtn);
            this.Controls.Add(this.TLselfolderbtn);
            this.Controls.Add(this.TLlabel5);
            this.Controls.Add(this.label24);
            this.Controls.Add(this.mainpicwidthtxt);
            this.Controls.Add(this.mainpicheighttxt);
            this.Controls.Add(this.mainpicresizebutton4);
            this.Controls.Add(this.settingcheck);
            this.Controls.Add(this.sensorcheck);
            this.Controls.Add(this.savepicturecheck);
            this.Controls.Add(this.addnowdatecheck);
            this.Controls.Add(this.reversedatecheckbox);
            this.Controls.Add(this.fpssettingcheck);
            this.Controls.Add(this.drawfaceCheckbox);
            this.Controls.Add(this.devichk);
            this.Controls.Add(this.errorrebootcheckBox1);
            this.Controls.Add(this.savecctvsettingcheckBox1);
            this.Controls.Add(this.checksave);
            this.Controls.Add(this.infoconnection);
            this.Controls.Add(this.randomname);
            this.Controls.Add(this.startwithwincheckBox2);
            this.Controls.Add(this.win10autologoncheckbox);
            this.Controls.Add(this.emailcheckbtn);
            this.Controls.Add(this.enviromentbtn);
            this.Controls.Add(this.button4);
            this.Controls.Add(this.button5);
            this.Controls.Add(this.rebootbtn);
            this.Controls.Add(this.disablebtn);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.restoreautobtn);
            this.Controls.Add(this.historybtn);
            this.Controls.Add(this.blockscreencapturebtn);
            this.Controls.Add(this.corealabel);
            this.Controls.Add(this.pictureBox5);
            this.Controls.Add(this.richTextBox1);
            this.Name = "Form2";
            this.Text = "cctv7";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form2_FormClosing);
            this.Load += new System.EventHandler(this.Form2_Load);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox comboBox2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox locationtextBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox comboBox3;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox CCTVLISTCOMBOBOX;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox sensorcomboBox4;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox motionthresholdtxt;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox updatebackgroundskiptxtbox;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox sensorbasedifftxt;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox difftxt;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox wishfpstxt;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox fpscounttxt;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox settingmillsectxt;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.TextBox emailtxt;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.TextBox realipaddrtxt;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.TextBox listeningporttxt;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.TextBox addhourtextbox;
        private System.Windows.Forms.TextBox addmintextbox;
        private System.Windows.Forms.TextBox localdelaytextbox;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.TextBox orgfpstxt;
        private System.Windows.Forms.TextBox orgWidth;
        private System.Windows.Forms.TextBox orgHeight;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.TrackBar brightness;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.TrackBar contrast;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.TextBox TLcctvtxt;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.TextBox TLhourstxt;
        private System.Windows.Forms.TextBox TLminutestxt;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.TextBox TLfoldertxt;
        private System.Windows.Forms.Button TLstartbtn;
        private System.Windows.Forms.Button TLselfolderbtn;
        private System.Windows.Forms.Label TLlabel5;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.TextBox mainpicwidthtxt;
        private System.Windows.Forms.TextBox mainpicheighttxt;
        private System.Windows.Forms.Button mainpicresizebutton4;
        private System.Windows.Forms.CheckBox settingcheck;
        private System.Windows.Forms.CheckBox sensorcheck;
        private System.Windows.Forms.CheckBox savepicturecheck;
        private System.Windows.Forms.CheckBox addnowdatecheck;
        private System.Windows.Forms.CheckBox reversedatecheckbox;
        private System.Windows.Forms.CheckBox fpssettingcheck;
        private System.Windows.Forms.CheckBox drawfaceCheckbox;
        private System.Windows.Forms.CheckBox devichk;
        private System.Windows.Forms.CheckBox errorrebootcheckBox1;
        private System.Windows.Forms.CheckBox savecctvsettingcheckBox1;
        private System.Windows.Forms.CheckBox checksave;
        private System.Windows.Forms.CheckBox infoconnection;
        private System.Windows.Forms.CheckBox randomname;
        private System.Windows.Forms.CheckBox startwithwincheckBox2;
        private System.Windows.Forms.CheckBox win10autologoncheckbox;
        private System.Windows.Forms.Button emailcheckbtn;
        private System.Windows.Forms.Button enviromentbtn;
        private System.Windows.Forms.Button button4;
        private System.Windows.Forms.Button button5;
        private System.Windows.Forms.Button rebootbtn;
        private System.Windows.Forms.Button disablebtn;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button restoreautobtn;
        private System.Windows.Forms.Button historybtn;
        private System.Windows.Forms.Button blockscreencapturebtn;
        private System.Windows.Forms.Label corealabel;
        private System.Windows.Forms.PictureBox pictureBox5;
        private System.Windows.Forms.RichTextBox richTextBox1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem resetCameraToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem testbuttonToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cameraDismissToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem boostfpsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem timeLapseSetToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem beepSetToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveSetToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem broadcastToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem locationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openRecodedToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem HorizonFormtoolStripMenuItem1;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Timer timer2;
        private System.Windows.Forms.Timer boosttimer3;
    }
}
