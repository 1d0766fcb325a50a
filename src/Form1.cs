using System;
using System.Windows.Forms;

namespace cctv7
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Hidden rather than closed, so Form2 can bring it back through ShowForm1.
            Hide();
            new Form2(this).Show();
        }

        public void ShowForm1()
        {
            Show();
        }
    }
}
